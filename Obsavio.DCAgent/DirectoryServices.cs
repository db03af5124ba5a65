using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Obsavio.DCAgent
{
  /// <summary>
  /// Group lookups in the directory of one ADProfile: binds to its Host with its account, then
  /// finds a user by account name and reads the user's group memberships.
  /// </summary>
  public class DirectoryServices
  {
    readonly ADProfile _profile;
    readonly DirectoryEntry _entry;

    public DirectoryServices(ADProfile profile)
    {
      _profile = profile;
      // A DNS domain (example.com) names the search base (DC=example,DC=com).
      string path = "LDAP://" + profile.Host;
      if (!String.IsNullOrEmpty(profile.Domain) && profile.Domain.Contains("."))
      {
        path += "/DC=" + profile.Domain.Replace(".", ",DC=");
      }
      _entry = new DirectoryEntry(path, profile.AuthName, profile.AuthPassword, AuthenticationTypes.Secure);
      // Binds now, so that a wrong account or an unreachable host shows at once.
      _entry.RefreshCache();
    }

    /// <summary>
    /// The groups of a user, or null when this directory has no such user.
    /// </summary>
    public List<Group> GetUserGroups(string userName)
    {
      string filter = "(&(objectClass=user)(sAMAccountName=" + EscapeFilterValue(userName) + "))";
      // Not disposed: under Mono, Dispose closes the search's connection while its reader thread
      // may be between two reads, and that thread then dies of an ObjectDisposedException. A
      // collected connection closes while its reader waits, which that thread handles.
      var searcher = new DirectorySearcher(_entry, filter, new[] { "memberOf" });
      SearchResult user = searcher.FindOne();
      if (user == null)
      {
        return null;
      }
      var groups = new List<Group>();
      if (user.Properties.Contains("memberOf"))
      {
        foreach (object dn in user.Properties["memberOf"])
        {
          groups.Add(new Group { GroupName = CommonName(dn.ToString()), GroupDistinguishedName = dn.ToString() });
        }
      }
      return groups;
    }

    public string Host
    {
      get { return _profile.Host; }
    }

    /// <summary>
    /// The value of a DN's first part: Sales for CN=Sales,OU=Groups,DC=example,DC=com.
    /// </summary>
    static string CommonName(string distinguishedName)
    {
      return Regex.Match(distinguishedName, @"^[^=]*=((?:\\.|[^,])*)").Groups[1].Value.Replace("\\", "");
    }

    static string EscapeFilterValue(string value)
    {
      var escaped = new StringBuilder();
      foreach (char c in value)
      {
        escaped.Append("*()\\\0".IndexOf(c) >= 0 ? "\\" + ((int)c).ToString("x2") : c.ToString());
      }
      return escaped.ToString();
    }
  }
}
