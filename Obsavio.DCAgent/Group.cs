namespace Obsavio.DCAgent
{
  /// <summary>
  /// A directory group of a user. JSON carries the name or the distinguished name, as
  /// Global.GroupOption asks.
  /// </summary>
  public class Group
  {
    public string GroupName { get; set; }
    public string GroupDistinguishedName { get; set; }

    public bool ShouldSerializeGroupName()
    {
      return Global.GroupOption != GroupOption.DistinguishedName;
    }

    public bool ShouldSerializeGroupDistinguishedName()
    {
      return Global.GroupOption == GroupOption.DistinguishedName;
    }
  }
}
