using GalaSoft.MvvmLight;
using HtmlAgilityPack;
using mshtml;
using Obsavio.NetworkAccessClient.Common.Config.Utils;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Web;

#nullable enable
namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    public partial class FWAuthDialogModel : ObservableObject
    {
        private static NLog.Logger logger = NLog.LogManager.GetLogger("FWAuthDialogModel");

        private LoginFlow currentBrowserState;
        private readonly Action callback;
        private bool IsFWLogout;
        private HtmlNodeCollection? currentInputNodes;

        /// <summary>
        /// Credentials to log in with are at hand, and the user did not log out by hand.
        /// </summary>
        public bool AutoLogin
        {
            get => !IsManualLogout && !string.IsNullOrEmpty(userName) && userPassword != null && userPassword.Length > 0;
            set => IsManualLogout = !value;
        }

        private string? userName;
        public string? UserName
        {
            get => userName;
            set => Set(ref userName, value);
        }

        private SecureString? userPassword;
        public SecureString? UserPassword
        {
            get => userPassword;
            set => Set(ref userPassword, value);
        }

        private bool isLoggedIn;
        public bool IsLoggedIn
        {
            get => isLoggedIn;
            set => Set(ref isLoggedIn, value);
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

        /// <summary>
        /// The login page is shown with its fields still blank (a page that comes back filled in
        /// is a failed login, which is not tried again), and the dialog is not one for logging out.
        /// </summary>
        public bool IsAutoLoginReady()
        {
            return AutoLogin && !IsFWLogout && currentBrowserState == LoginFlow.LoginPage
                && currentInputNodes != null && AllInputDataBlank(currentInputNodes);
        }

        /// <summary>
        /// True when no node has a non-blank value in the attribute that attributeName names.
        /// </summary>
        private bool AllInputNodesBlank(HtmlNodeCollection inputNodes, string attributeName)
        {
            return inputNodes.All(node => string.IsNullOrWhiteSpace(node.GetAttributeValue(attributeName, "")));
        }

        private bool AllInputDataBlank(HtmlNodeCollection inputNodes)
        {
            var credentialNodes = new HtmlNodeCollection(null);
            foreach (HtmlNode node in inputNodes.Where(IsCredentialInput))
                credentialNodes.Add(node, false);
            return AllInputNodesBlank(credentialNodes, "value");
        }

        private static bool IsCredentialInput(HtmlNode node)
        {
            string type = node.GetAttributeValue("type", "text").ToLowerInvariant();
            return type == "text" || type == "email" || type == "password";
        }

        /// <summary>
        /// A page with a password field is the login page; the first page without one after it
        /// means the login went through, which is handed on to the callback.
        /// </summary>
        public void SetCurrentBrowserState(HtmlDocument html)
        {
            currentInputNodes = html.DocumentNode.SelectNodes("//input");
            bool isLoginPage = currentInputNodes != null && currentInputNodes.Any(n => n.GetAttributeValue("type", "").Equals("password", StringComparison.OrdinalIgnoreCase));
            if (isLoginPage)
            {
                currentBrowserState = LoginFlow.LoginPage;
                IsLoggedIn = false;
            }
            else if (currentBrowserState == LoginFlow.LoginPage)
            {
                currentBrowserState = LoginFlow.LoggedIn;
                IsLoggedIn = true;
                logger.Info("Logged in at the firewall");
                callback?.Invoke();
            }
            else if (currentBrowserState != LoginFlow.LoggedIn)
            {
                currentBrowserState = LoginFlow.Unknown;
            }
        }

        /// <summary>
        /// A script (for WebView2) that fills the login form's user and password fields and sends
        /// it; null without credentials.
        /// </summary>
        public string? SubmitLoginCredentialsJS()
        {
            string? password = userPassword?.ToUnsecureString();
            if (string.IsNullOrEmpty(userName) || password == null)
                return null;
            return "(function(){var p=document.querySelector('input[type=password]');if(!p)return;var f=p.form||document;"
                + "var u=f.querySelector('input[type=text],input[type=email],input:not([type])');if(u)u.value='" + HttpUtility.JavaScriptStringEncode(userName) + "';"
                + "p.value='" + HttpUtility.JavaScriptStringEncode(password) + "';"
                + "var s=f.querySelector('input[type=submit],button[type=submit],button');if(s)s.click();else if(p.form)p.form.submit();})();";
        }

        /// <summary>
        /// Fills the page's input fields (for WebBrowser): the first text field with the user name,
        /// the password field with the password; then clicks the submit button.
        /// </summary>
        public void SubmitLoginCredentialsHTML(IHTMLElementCollection? inputFields)
        {
            string? password = userPassword?.ToUnsecureString();
            if (inputFields == null || string.IsNullOrEmpty(userName) || password == null)
                return;
            bool userNameSet = false;
            IHTMLElement? submit = null;
            foreach (object field in inputFields)
            {
                if (!(field is IHTMLInputElement input))
                    continue;
                string type = (input.type ?? "text").ToLowerInvariant();
                if (!userNameSet && (type == "text" || type == "email"))
                {
                    input.value = userName;
                    userNameSet = true;
                }
                else if (type == "password")
                    input.value = password;
                else if (type == "submit" && submit == null)
                    submit = field as IHTMLElement;
            }
            submit?.click();
        }

        /// <summary>
        /// Ends the browser's (WinINet) session, which drops its session cookies, and so the
        /// firewall login.
        /// </summary>
        public void EndBrowserSession()
        {
            currentBrowserState = LoginFlow.Unknown;
            IsLoggedIn = false;
            try
            {
                // 42: INTERNET_OPTION_END_BROWSER_SESSION
                InternetSetOption(0, 42, 0, 0);
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                logger.Warn("No browser session to end: {0}", ex.Message);
            }
        }
    }
}
