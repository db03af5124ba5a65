/*
 * Holds a client health report as plain data: a HealthModel made of display strings and integer
 * indicators for each check, plus overall and access-control results and a list of per-source
 * results. Each HealthSourceResult wraps one HealthSource, which stores a Result next to a
 * RequiredMode. The classes have no logic, validation or change notification, so callers fill in
 * and read every member directly.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using MainApp.Constants.Health;

namespace MainApp.Models
{
    /// <summary>
    /// A new instance starts with every int indicator at 0 and every string at null. Reading an
    /// indicator alone therefore cannot show whether a check was never filled in or was reported
    /// with the value 0.
    /// </summary>
    public class HealthModel
    {
        #region public data client health indicators

        public string HealthStateText { get; set; }

        /// <summary>
        /// Each indicator and the texts named after it are separate properties. Nothing here ties
        /// them together, so setting one leaves the others unchanged.
        /// </summary>
        public int StatusIndicator { get; set; }

        public string StatusText { get; set; }

        public string AccessControlText { get; set; }

        public string ValidText { get; set; }

        public string WindowsActionCenterStateText { get; set; }

        public int ServiceIndicator { get; set; }

        public string ServiceText { get; set; }

        public string ServiceActionText { get; set; }

        public int FirewallIndicator { get; set; }

        public string FirewallText { get; set; }

        public string FirewallActionText { get; set; }

        public int WinUpdlIndicator { get; set; }

        public string WinUpdText { get; set; }

        public string WinUpdActionText { get; set; }

        public int VirusProtectionlIndicator { get; set; }

        public string VirusProtectionText { get; set; }

        public string VirusProtectionActionText { get; set; }

        public int SpywareProtectionIndicator { get; set; }

        public string SpywareProtectionText { get; set; }

        public string SpywareProtectionActionText { get; set; }

        public int InternetSecSettsIndicator { get; set; }

        public string InternetSecSettsText { get; set; }

        public string InternetSecSettsActionText { get; set; }

        public int UACIndicator { get; set; }

        public string UACText { get; set; }

        public string UACActionText { get; set; }

        public int DiskEncryptionIndicator { get; set; }

        public string DiskEncryptionText { get; set; }

        public string DiskEncryptionActionText { get; set; }

        public string HealthSuiteStateText { get; set; }

        public string VersionText { get; set; }

        public string VersionActionText { get; set; }

        public string BuildDateText { get; set; }

        public int ClientTypeIndicator { get; set; }

        public string ClientTypeText { get; set; }

        public int OverVPNIndicator { get; set; }

        public string OverVPNText { get; set; }

        public string RegistryCheckText { get; set; }

        public int RegistryCheckIndicator { get; set; }

        public string RegistryCheckActionText { get; set; }

        public int BarFirewallStatusIndicator { get; set; }

        public string BarFirewallStatusText { get; set; }

        public string BarFirewallActionText { get; set; }

        public string RulesetHashValueText { get; set; }

        public string QuarRulesetHashValueText { get; set; }

        public string RulesetText { get; set; }

        public int WindowsSystemStatusIndicator { get; set; }

        public string WindowsSystemStatusText { get; set; }

        public string WindowsSystemActionText { get; set; }

        public string MessageOfTheDay { get; set; }

        public string ImageOfTheDay { get; set; }

        public string DownloaderIPs { get; set; }

        public string ContactDownloader { get; set; }

        public string ClientOrigin { get; set; }

        public string Hostname { get; set; }

        public string Rulename { get; set; }

        public string Sid { get; set; }

        public string Username { get; set; }

        #endregion public data client health indicators

        /// <summary>
        /// Both results keep their type's default value until a caller assigns them.
        /// </summary>
        public PostureResult OverallResult { get; set; }

        public AccControlResult AccControlResult { get; set; }

        /// <summary>
        /// The result of each health source.
        /// </summary>
        public List<HealthSourceResult> SourceResults { get; set; } = new List<HealthSourceResult>();
    }

    /// <summary>
    /// Source refers to the HealthSource class below and stays null until it is assigned, so code
    /// that walks SourceResults should allow for a null Source.
    /// </summary>
    public class HealthSourceResult
    {
        public HealthSource Source { get; set; }
    }

    /// <summary>
    /// Pairs a Result with a RequiredMode. Any comparison between the two is done outside this
    /// class.
    /// </summary>
    public class HealthSource
    {
        public Result Result { get; set; }

        public ResultMode RequiredMode { get; set; }
    }
}
