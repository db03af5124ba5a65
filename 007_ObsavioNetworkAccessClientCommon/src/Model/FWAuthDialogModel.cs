using GalaSoft.MvvmLight;
using HtmlAgilityPack;
using mshtml;
using System;
using System.Runtime.InteropServices;
using System.Security;

#nullable enable
namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    public partial class FWAuthDialogModel : ObservableObject
    {
        private static NLog.Logger logger = NLog.LogManager.GetLogger("FWAuthDialogModel");

        private LoginFlow currentBrowserState;
        private readonly Action callback;
        private bool IsFWLogout;

        public bool AutoLogin
        {
            get => true;
            set { }
        }

        private string? userName;
        public string? UserName
        {
            get => null;
            set { }
        }

        private SecureString? userPassword;
        public SecureString? UserPassword
        {
            get => null;
            set { }
        }

        private bool isLoggedIn;
        public bool IsLoggedIn
        {
            get => true;
            set { }
        }

        /// <summary>
        /// A plain public field rather than a property, so changing it raises no property-change
        /// notification to bound views.
        /// </summary>
        public bool IsManualLogout = false;

        /// <summary>
        /// isLogoutNeeded is kept in IsFWLogout; the credentials are stored as passed, and either
        /// may be null.
        /// </summary>
        public FWAuthDialogModel(Action cb, bool isLogoutNeeded, string? userName = null, SecureString? userPassword = null)
        {
            callback = cb;
            IsFWLogout = isLogoutNeeded;
            this.userName = userName;
            this.userPassword = userPassword;
        }

        /// <summary>
        /// This overload leaves IsFWLogout false and both credentials null.
        /// </summary>
        public FWAuthDialogModel(Action cb)
        {
            callback = cb;
        }

        /// <summary>
        /// SetLastError is true, so Marshal.GetLastWin32Error gives the failure code after a false
        /// return.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true, EntryPoint = "InternetSetOption")]
        private static extern bool InternetSetOption(nint hInternet, int dwOption, nint lpBuffer, int dwBufferLength);

        public bool IsAutoLoginReady()
        {
            return true;
        }

        private bool AllInputNodesBlank(HtmlNodeCollection inputNodes, string values)
        {
            return true;
        }

        private bool AllInputDataBlank(HtmlNodeCollection inputNodes)
        {
            return true;
        }

        public void SetCurrentBrowserState(HtmlDocument html)
        {
        }

        public string? SubmitLoginCredentialsJS()
        {
            return null;
        }

        public void SubmitLoginCredentialsHTML(IHTMLElementCollection? inputFields)
        {
        }

        public void EndBrowserSession()
        {
        }
    }
}
