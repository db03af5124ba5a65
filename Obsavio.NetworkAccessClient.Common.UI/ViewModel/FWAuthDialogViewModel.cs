/*
 * Gives a login dialog's view a narrow surface over the model passed in. The view model keeps the
 * window title and URL itself and sends every other member to that model. The view hands it the
 * current page, as a parsed HtmlAgilityPack document or as live MSHTML input fields, and reads
 * back login flags and a script string. Title and URL setters raise no PropertyChanged, so a bound
 * view only sees values assigned before binding.
 */
using GalaSoft.MvvmLight;
using HtmlAgilityPack;
using mshtml;
using System;
using Obsavio.NetworkAccessClient.Common.UI.Model;

namespace Obsavio.NetworkAccessClient.Common.UI.ViewModel
{
    public class FWAuthDialogViewModel : ViewModelBase
    {
        #region "Public Members"
        /// <summary>
        /// The model is stored without a null check, so a null model fails on the first flag or
        /// call that uses it, not here.
        /// </summary>
        public FWAuthDialogViewModel(string windowTitle, Uri websiteURL, FWAuthDialogModel fwAuthDialogModel)
        {
            WindowTitle = windowTitle;
            WebsiteURL = websiteURL;
            _fwAuthDialogModel = fwAuthDialogModel;
        }

        public string WindowTitle
        {
            get
            {
                return _windowTitle;
            }
            set
            {
                _windowTitle = value;
            }
        }

        public Uri WebsiteURL
        {
            get
            {
                return _websiteURL;
            }
            set
            {
                _websiteURL = value;
            }
        }


        /// <summary>
        /// Each getter reads the model live on every access; nothing is cached in this class.
        /// </summary>
        public bool IsAutoLogin
        {
            get
            {
                return _fwAuthDialogModel.AutoLogin;
            }
        }

        public bool IsLoggedIn
        {
            get
            {
                return _fwAuthDialogModel.IsLoggedIn;
            }
        }

        public bool IsManualLogout
        {
            get
            {
                return _fwAuthDialogModel.IsManualLogout;
            }
        }

        public bool IsAutoLoginReady()
        {
            return _fwAuthDialogModel.IsAutoLoginReady();
        }

        /// <summary>
        /// Returns the model's script text unchanged; the void overload below, with the same name,
        /// passes MSHTML input fields instead.
        /// </summary>
        public string SubmitLoginCredentials()
        {
            return _fwAuthDialogModel.SubmitLoginCredentialsJS();
        }
        #endregion

        #region "Public Functions"
        /// <summary>
        /// Passes the parsed page through as is, so the model judges login state from whatever the
        /// view last supplied.
        /// </summary>
        public void SetCurrentBrowserState(HtmlDocument browserContent)
        {
            _fwAuthDialogModel.SetCurrentBrowserState(browserContent);
        }

        public void SubmitLoginCredentials(IHTMLElementCollection inputFields)
        {
            _fwAuthDialogModel.SubmitLoginCredentialsHTML(inputFields);
        }

        public void EndBrowserSession()
        {
            _fwAuthDialogModel.EndBrowserSession();
        }
        #endregion

        #region "Private Members"
        private FWAuthDialogModel _fwAuthDialogModel;
        private string _windowTitle;
        private Uri _websiteURL;
        #endregion

    }

}
