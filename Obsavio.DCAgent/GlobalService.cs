using NLog;

namespace Obsavio.DCAgent
{
  static class GlobalService
  {
    private static Logger _log;

    static GlobalService()
    {
      // LogonsGroups exists before Initialize replaces it. Settings stays null until it is
      // assigned.
      _log = LogManager.GetCurrentClassLogger();
      LogonsGroups = new LogonsGroups();
    }

    public static Settings Settings { get; set; }
    public static LogonsGroups LogonsGroups { get; set; }

    /// <summary>
    /// Match logon against filtering list.
    /// <para>IP address and username combos in the filtering list will not be sent to Append-connected appliances to prevent unnecessary authentication.</para>
    /// </summary>
    /// <param name="logon">Logon to match.</param>
    /// <returns>True if logon matches filter list, false if it shouldn't be filtered.</returns>
    public static bool MatchesLogonFilter(Logon logon)
    {
      // Checks run in this order and the first match wins. Settings must be assigned before this
      // is called.
      IPFilter ipFilter = Settings.MatchesIPFilter(logon);
      if (ipFilter != null)
      {
        _log.Debug("Logon matches IP filter; skipping: {0} ({1})", ipFilter.UserEnteredAddress, ipFilter.Description);
        return true;
      }

      // A logon coming from an appliance's own address is filtered and logged as a warning rather
      // than debug.
      APProfile apProfile = Settings.GetAPProfileByIP(logon.IPAddress);
      if (apProfile != null)
      {
        _log.Warn("Logon matches appliance IP address; skipping: {0} ({1})", apProfile.IPAddress, apProfile.Description);
        return true;
      }

      UserFilter userFilter = Settings.MatchesUserFilter(logon);
      if (userFilter != null)
      {
        _log.Debug("Logon matches user filter; skipping: {0} ({1})", userFilter.User, userFilter.Description);
        return true;
      }

      return false;
    }
  }
}
