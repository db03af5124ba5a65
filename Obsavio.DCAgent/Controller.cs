using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Net.NetworkInformation;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text;

using Newtonsoft.Json;
using NLog;

namespace Obsavio.DCAgent
{
  class Controller : ServiceCommand
  {
    #region Class fields
    static Logger _log = LogManager.GetCurrentClassLogger();
    static ServiceHost _host;
    static List<WMIListener> _wmiListeners;
    static NPSListener _npsListener;
    static APListener _apListener;
    static readonly object _reloadLock = new object();
    #endregion

    #region Public Methods

    /// <summary>
    /// Start the service.
    /// </summary>
    public void Start()
    {
      // Prepare our logging
      Logging.Headers = FormatLogHeaders();
      Logging.LogToConsole = System.Environment.UserInteractive;
      Logging.InitializeLogging(LogLevel.Debug);

      // Log out our host info
      _log.Info("BEGINNING EXECUTION: " + FormatDiagnosticInfo());

      // Load settings and create everything else we when we start
      Initialize();

      // Listen for commands from our UI
      SetupServiceCommands();            
    }
    #endregion

    /// <summary>
    /// Dump the headers to describe our environment.
    /// </summary>
    string FormatDiagnosticInfo()
    {
      try
      {
        StringBuilder message = new StringBuilder();
        message.AppendLine(string.Format("{0} ({1})", Global.ApplicationPath, Global.ApplicationVersion));
        message.AppendLine(string.Format("{0} ({1}) ({2} ({3}))", System.Environment.OSVersion.VersionString, System.Environment.Is64BitOperatingSystem ? "x64" : "x86", CultureInfo.CurrentUICulture.DisplayName, CultureInfo.CurrentUICulture.LCID));
        message.AppendFormat("Host IP address: {0}", Global.GetLocalIPAddress());
        return message.ToString();
      }
      catch (Exception ex)
      {
        return "Error formatting diagnostic information: " + ex.ToString();
      }
    }

    /// <summary>
    /// Build log headers to describe our environment.
    /// </summary>
    /// <returns>Headers in string form.</returns>
    string FormatLogHeaders()
    {
      return FormatDiagnosticInfo() + Environment.NewLine + Logging.HorizontalRule;
    }

    /// <summary>
    /// Set up everything in the dependency chain for our service.
    /// </summary>
    void Initialize()
    {
      // Load DC Agent settings
      try
      {
        GlobalService.Settings = Settings.Load();

        // Now that we have user-specified property loaded, init logging again
        Logging.InitializeLogging(GlobalService.Settings.LogLevel);

        // Output JSON for review
        _log.Info("Settings loaded:");
        _log.Info(JsonConvert.SerializeObject(GlobalService.Settings, Formatting.None));
      }
      catch (Exception ex)
      {
        // Settings could not load, so create a default set
        GlobalService.Settings = new Settings();

        // Now that we have user-specified property loaded, init logging again
        Logging.InitializeLogging(GlobalService.Settings.LogLevel);

        _log.Error("Unable to load settings: " + ex.ToString());
        throw;
      }

#if !POWERSHELL
      // Create our logon managemer
      GlobalService.LogonsGroups = new LogonsGroups();

      // Start the listeners and wait for events
      StartListeners();
#endif      
    }

    /// <summary>
    /// Start all listeners on profiles, NPS (if applicable), and the Append listener.
    /// </summary>
    void StartListeners()
    {
      _log.Info("Starting listeners");

#if !POWERSHELL
      // Start all listeners for AD Profiles
      _wmiListeners = new List<WMIListener>();
      foreach (ADProfile adProfile in GlobalService.Settings.ADProfiles)
      {
        var wmiListener = new WMIListener();
        wmiListener.WMIListenerError += new WMIListener.WMIListenerErrorHandler(wmiListener_WMIListenerError);
        wmiListener.WMIListenerLogonEvent += new WMIListener.WMIListenerLogonEventHandler(wmiListener_WMIListenerLogonEvent);
        wmiListener.Start(adProfile);
        _wmiListeners.Add(wmiListener);
      }

      // Only start the NPS listener if NPS is actually installed
      if (IsNPSInstalled())
      {
        _npsListener = new NPSListener();
        _npsListener.NPSListenerLogonEvent += new NPSListener.NPSListenerLogonEventHandler(npsListener_NPSListenerLogonEvent);
        _npsListener.Start();
      }
      else
      {
        _log.Info("NPS not installed (IAS service not found); not monitoring NPS logs");
      }

      // Start our Append listener
      _apListener = new APListener();
      _apListener.Start(GlobalService.Settings.APListeningPort);
#endif
    }

    /// <summary>
    /// Configure a listener for requests from our UI.
    /// </summary>
    void SetupServiceCommands()
    {
#if !POWERSHELL
      // Close previous host upon start unless our WCF API forced this anyway
      if (_host != null)
      {
        _host.Close();
      }

      // Set up our communication channel with the DC Agent UI
      const int myPort = 32388;
      
      // Debug / Diagnostics
      _log.Debug("DCAgent service starting");

      // Work around when this fails silently
      if (!Global.IsPortAvailable(myPort))
      {
        _log.Warn("Port 32388 in use"); // Not fatal since service could have been restarted
      }

      _log.Debug("Setup communications channel on port " + myPort.ToString());

      // Now create and launch our service to listen
      try
      {
        // Transport security with Windows credentials: only an authenticated caller is served.
        NetTcpBinding netTcpBinding = new NetTcpBinding();
        netTcpBinding.Security.Mode = SecurityMode.Transport;

        _host = new ServiceHost(typeof(Controller), new Uri[] { });
        _host.AddServiceEndpoint(typeof(ServiceCommand), netTcpBinding, "net.tcp://127.0.0.1:" + myPort.ToString() + "/GetADProfiles");
        _host.AddServiceEndpoint(typeof(ServiceCommand), netTcpBinding, "net.tcp://127.0.0.1:" + myPort.ToString() + "/GetAPProfiles");
        _host.AddServiceEndpoint(typeof(ServiceCommand), netTcpBinding, "net.tcp://127.0.0.1:" + myPort.ToString() + "/SettingsChanged");

        // A fault tells the caller only that the call failed, not why
        _host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = false;
        _host.Open();
      }
      catch (Exception ex)
      {
        _log.Error("Error starting communication channel: " + ex.ToString());
        return;
      }
#endif
    }

    #region Events

    // Event delegate is called when a new logon is detected by WMI
    void wmiListener_WMIListenerLogonEvent(Logon newLogon)
    {
      GlobalService.LogonsGroups.AddNewLogon(newLogon);
    }

    void wmiListener_WMIListenerError(string host, string message)
    {
      ADProfile adProfile = GlobalService.Settings.GetADProfileByHost(host);
      adProfile.CurrentStatus = ADProfile.Status.Error;
      adProfile.LastErrorMessage = message;
    }

    // Event delegate is called when a new logon is detected in NPS
    void npsListener_NPSListenerLogonEvent(Logon newLogon)
    {
      GlobalService.LogonsGroups.AddNewLogon(newLogon);
    }

    #endregion

    #region Service Commands

    /// <summary>
    /// Called from the UI to get the AD profiles.
    /// </summary>
    /// <returns>List of all Active Directory profiles.</returns>
    public List<ADProfile> GetADProfiles()
    {
      return GlobalService.Settings.ADProfiles;
    }

    /// <summary>
    /// Called from the UI to get the Append profiles.
    /// </summary>
    /// <returns>List of all non-localhost appliance profiles.</returns>
    public List<APProfile> GetAPProfiles()
    {
      return GlobalService.Settings.APProfiles;
    }

    /// <summary>
    /// Called as a notification from the UI when new settings are changed.
    /// </summary>
    public void SettingsChanged()
    {
      // The UI's call and the settings file watcher may both ask at once.
      lock (_reloadLock)
      {
        _log.Info("Settings changed; reloading");

        // Stop our previous configuration
        Stop();

        // Start a new one
        Initialize();
      }
    }
    #endregion

    #region Remaining Service Details
    //
    // Remaining Service Details
    //

    /// <summary>
    /// Stop the service.
    /// </summary>
    public void Stop()
    {
      _log.Info("Stopping listeners");

      // stop Append listener
      _apListener.Stop();
      
      // stop WMI listeners
      foreach (WMIListener wmiListener in _wmiListeners)
      {
        wmiListener.Stop();
      }

      // stop NPS listener
      if (_npsListener != null)
      {
        _npsListener.Stop();
      }
    }

    /// <summary>
    /// Check to see if IAS service is running (as in NPS installed and working).
    /// <para>Note:  Installed means the service exists, not that it's running.</para>
    /// </summary>
    /// <returns>True if installed, false otherwise.</returns>
    static bool IsNPSInstalled()
    { 
      try
      {
        ServiceController[] serviceControllers = ServiceController.GetServices();
        foreach (ServiceController sc in serviceControllers)
        {
          if (sc.ServiceName.Equals("IAS", StringComparison.OrdinalIgnoreCase))
          {
            if (sc.Status != ServiceControllerStatus.Running)
            {
              _log.Warn("IAS service is installed but not running");
            }

            return true;
          }
        }
      }
      catch (Exception ex)
      {
        _log.Warn("Unable to determine if NPS is installed: " + ex.Message);
      }

      return false;
    }
    #endregion
  }
}
