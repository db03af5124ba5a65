/*
 * Gathers the account name and refresh token of a cloud-service sign-in and turns them into a
 * checked session. Values arrive through either ProcessCookies overload: from cookie strings,
 * possibly read first with GetBrowserCookies, or from a URL query. IsCookiesValid then builds the
 * provider and session from the two stored values, and Session exposes the result. The account and
 * token fields are shared by all these methods, and each overload overwrites only what it finds.
 * So IsCookiesValid sees whatever the latest calls left, until ResetCookies clears the values or
 * EndBrowserSession drops the session.
 */
using Obsavio.NetworkAccessClient.Common.WebApi;
using HtmlAgilityPack;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;

namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    /// <summary>
    /// None is 0, so a default value means neither kind; Gateway and Site take 1 and 2.
    /// </summary>
    public enum CGWProfileTypeModel
    {
        None = 0,
        Gateway,
        Site
    };

    public class CloudServiceLoginDialogModel
    {
        #region private imp 
        
        private static NLog.Logger _Logger = NLog.LogManager.GetLogger("CloudServiceLoginDialogModel");
        /// <summary>
        /// Used both as the cookie prefix "vpnauth_name=" and as a query key in the URL overload.
        /// </summary>
        private static string VPNAUTH_NAME = "vpnauth_name";
        /// <summary>
        /// Used plainly as a query key, but in cookies it is searched in URL-encoded form, followed
        /// by "%3d".
        /// </summary>
        private static string REFRESH_TOKEN = "refreshToken";
        private IDataProvider _CloudServiceLogin = null;

        private string _AccessToken = null;
        private string _RefreshToken = null;
        private string _AccountName = null;
        private Uri _AuthURL = null;
        private CloudServiceSession _CloudServiceSession = null;
        
        /// <summary>
        /// Serves as the StringBuilder capacity and as the in/out length for InternetGetCookieEx;
        /// when the cookies need more room the call returns false and the list stays empty.
        /// </summary>
        private static int cookieSize = 8192;
        #endregion

        #region DllImports
        [DllImport("wininet.dll", SetLastError = true)]
        private static extern bool InternetSetOption(IntPtr hInternet,
            Int32 dwOption, IntPtr lpBuffer, Int32 dwBufferLength);

        //Return the cookie data
        [DllImport("wininet.dll", EntryPoint = "InternetGetCookieEx", SetLastError = true)]
        static extern bool InternetGetCookieEx(string pchURL, string pchCookieName,
               System.Text.StringBuilder pchCookieData,
               ref uint pcchCookieData, int flags, IntPtr pReserved);
        #endregion

        #region helper method imp
        public CloudServiceLoginDialogModel()
        {
            AuthURL = new Uri(CloudServiceURI.Login);
        }

        /// <summary>
        /// The cookies that the browser's cookie store (WinINet) holds for the address, as
        /// "name=value" strings; empty where there is none or no such store.
        /// </summary>
        public List<string> GetBrowserCookies(Uri url)
        {
            var cookies = new List<string>();
            // Only a missing DLL or entry point is caught, giving an empty list; other exceptions,
            // such as from a null url, propagate. On success the data is split on ';', trimmed and
            // stripped of empty parts, so "a=1; b=2;" yields "a=1" and "b=2".
            try
            {
                // size goes in as the buffer length and comes back as the length the call used.
                uint size = (uint)cookieSize;
                var data = new StringBuilder(cookieSize);
                // 0x2000: INTERNET_COOKIE_HTTPONLY, so the session cookies are read as well.
                if (InternetGetCookieEx(url.AbsoluteUri, null, data, ref size, 0x2000, IntPtr.Zero))
                    cookies.AddRange(data.ToString().Split(';').Select(c => c.Trim()).Where(c => c.Length > 0));
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                _Logger.Warn("No browser cookie store: {0}", ex.Message);
            }
            return cookies;
        }

        public Uri AuthURL
        {
            get { return _AuthURL; }
            private set { _AuthURL = value; }
        }

        public CloudServiceSession Session
        {
            get 
            {
                return _CloudServiceSession; 
            }
            private set
            {
                _CloudServiceSession = value;
            }
        }

        public void ProcessCookies(List<string> urlParamList)
        {
            // A null list changes nothing, so values stored earlier stay in place.
            if(urlParamList==null) 
            {
                return;
            }
            
            // Entries that match neither pattern are skipped, and a later match overwrites an
            // earlier one.
            foreach(string urlParam in urlParamList)
            {
                if(string.IsNullOrEmpty(urlParam))
                {
                    continue;
                }

                // The account comes as its own cookie, "vpnauth_name=<account>".
                if(urlParam.StartsWith(VPNAUTH_NAME + "="))
                {
                    // Takes everything after "vpnauth_name=" and trims trailing ';', so
                    // "vpnauth_name=x;" stores "x".
                    _AccountName = urlParam.Substring(VPNAUTH_NAME.Length + 1).TrimEnd(';');
                    continue;
                }

                var startTokenIndex = urlParam.IndexOf(REFRESH_TOKEN + "%3d");
                if(startTokenIndex > 0)
                {
                    int tokenLength = 0;
                    // Moves past "refreshToken%3d", which is 12 + 3 = 15 characters.
                    startTokenIndex += (REFRESH_TOKEN.Length + 3);
                    // The terminator is an encoded '&' (%26) whenever the string holds one
                    // anywhere, otherwise a plain '&'.
                    if(urlParam.Contains("%26"))
                    {
                        tokenLength = urlParam.IndexOf("%26", startTokenIndex) - startTokenIndex;
                    }
                    else
                    {
                        tokenLength = urlParam.IndexOf('&', startTokenIndex) - startTokenIndex;
                    }

                    // A negative length means no terminator follows the token, so it runs to the
                    // end: in "x=refreshToken%3dABC" the start is 2 + 15 = 17, no terminator is
                    // found, and the length becomes 20 - 17 = 3, giving "ABC".
                    if(tokenLength < 0)
                    {
                        tokenLength = urlParam.Length - startTokenIndex;
                    }

                    _RefreshToken = urlParam.Substring(startTokenIndex, tokenLength);
                    continue;
                }
            }
        }

        public void ProcessCookies(Uri url)
        {
            // ParseQueryString decodes the values, and keys that are missing or empty leave the
            // stored values untouched; a null url throws here.
            var query = HttpUtility.ParseQueryString(url.Query);
            if (query != null && query.Count > 0)
            {
                if (!string.IsNullOrEmpty(query[REFRESH_TOKEN]))
                {
                    _RefreshToken = query[REFRESH_TOKEN];
                }
                if (!string.IsNullOrEmpty(query[VPNAUTH_NAME]))
                {
                    _AccountName = query[VPNAUTH_NAME];
                }
            }
        }
        
        /// <summary>
        /// True once the cookies gave both the account and its token: the session is then built on
        /// the cloud WAN provider, which serves it from then on.
        /// </summary>
        public bool IsCookiesValid()
        {
            // If either value is missing, the result is false and Session is left as it was.
            if (string.IsNullOrEmpty(_AccountName) || string.IsNullOrEmpty(_RefreshToken))
            {
                return false;
            }

            // Every call that gets this far builds a new provider on the host of AuthURL and a new
            // Session, replacing the old one even when Validate then returns false.
            _CloudServiceLogin = new CloudGenWanProvider(AuthURL.Host);
            Session = new CloudServiceSession(_CloudServiceLogin, new CloudServiceAuthToken(_AccountName, _RefreshToken));
            // The session is constructed around the provider first and then handed back to it, so
            // the two refer to each other.
            _CloudServiceLogin.SetSession(Session);
            return Session.Validate();
        }

        public void ResetCookies()
        {
            // Only the gathered values are cleared; Session and the provider stay as they are.
            _AccessToken = null;
            _RefreshToken = null;
            _AccountName = null;
        }

        /// <summary>
        /// Also ends the browser's (WinINet) session, so its session cookies are dropped.
        /// </summary>
        public void EndBrowserSession()
        {
            // Session is cleared before the WinINet call, so it is null even when that call cannot
            // be made.
            _CloudServiceSession = null;
            try
            {
                // 42: INTERNET_OPTION_END_BROWSER_SESSION
                InternetSetOption(IntPtr.Zero, 42, IntPtr.Zero, 0);
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                // A missing wininet DLL or entry point is logged and otherwise ignored.
                _Logger.Warn("No browser session to end: {0}", ex.Message);
            }
        }
    }
    #endregion
}
