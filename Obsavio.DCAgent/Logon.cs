using System;
using System.Collections.Generic;

namespace Obsavio.DCAgent
{
  /// <summary>
  /// A user seen logging on at an address; what appliances fetch.
  /// </summary>
  public class Logon
  {
    public string UserName { get; set; }
    public string IPAddress { get; set; }
    public string ComputerName { get; set; }
    public string Domain { get; set; }
    public DateTime LogonDate { get; set; }
    public List<Group> Groups { get; set; } = new List<Group>();
  }
}
