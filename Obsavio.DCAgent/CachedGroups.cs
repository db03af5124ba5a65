using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Obsavio.DCAgent;

using NLog;

namespace Obsavio.DCAgent
{
  /// <summary>
  /// Class to allow caching of group membershipts based on timeout.
  /// </summary>
  class CachedGroups : List<Group>
  {
    /// <summary>
    /// Set when the cache entry is created.
    /// </summary>
    public DateTime LastUpdate = DateTime.Now;

    /// <summary>
    /// Copies the given groups into this list.
    /// </summary>
    public CachedGroups(List<Group> groups)
      : base(groups)
    {
    }
  }
}
