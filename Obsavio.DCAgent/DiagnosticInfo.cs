/*
 * Gathers the agent's version, process start time, current time, settings and current logons into
 * one object that the diagnostic request serializes as indented JSON, with property names as keys.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Obsavio.DCAgent
{
  class DiagnosticInfo
  {
    public string version
    {
      get { return Global.ApplicationVersion; }
    }

    public DateTime start_time
    {
      get { return Process.GetCurrentProcess().StartTime; }
    }

    public DateTime current_time
    {
      get { return DateTime.Now; }
    }

    public Settings settings
    {
      get { return GlobalService.Settings; }
    }

    public List<Logon> logons
    {
      // Fetches the logons again on every read, so two serializations can list different logons.
      get { return GlobalService.LogonsGroups.GetLogons(); }
    }
  }
}
