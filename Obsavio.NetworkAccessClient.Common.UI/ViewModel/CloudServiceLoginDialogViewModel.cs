/*
 * MVVM Light view model for the cloud sign-in dialog. It owns one login model, created in the
 * constructor, and passes every cookie, validation, reset and session-end call straight through to
 * it. The window title and the sign-in address are copied once at construction. Neither setter
 * raises a property change, so a bound view does not see later assignments.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Obsavio.NetworkAccessClient.Common.UI.ViewModel
{
    public class CloudServiceLoginDialogViewModel : ViewModelBase
    {
        private Model.CloudServiceLoginDialogModel _loginDialogModel;
        private string _windowTitle;
        private Uri _authURL;

        public CloudServiceLoginDialogViewModel(string serviceName)
        {
            _loginDialogModel = new Model.CloudServiceLoginDialogModel();
            // A null serviceName still yields " Sign-In", since string concatenation treats null
            // as empty.
            WindowTitle = _windowTitle = serviceName + " Sign-In";
            // Must follow creation of the model, whose constructor builds the sign-in address.
            _authURL = _loginDialogModel.AuthURL;
        }

        public string WindowTitle
        {
            get 
            {
                return _windowTitle;
            }
            set 
            {
                // Equal values return early; neither path raises a property change.
                if (_windowTitle == value)
                    return;

                _windowTitle = value;
            }
        }
    
        public Uri AuthURL
        {
            get 
            {
                return _authURL;
            }
            set
            {
                // Changing this does not change the model's AuthURL, whose host is the one
                // IsCookiesValid uses for the provider.
                _authURL = value;
            }
        }

        public void ProcessCookies(List<string> urlParamList)
        {
            _loginDialogModel.ProcessCookies(urlParamList);
        }

        /// <summary>
        /// The cookies that the WebBrowser control's cookie store holds for the address.
        /// </summary>
        public List<string> GetBrowserCookies(Uri url)
        {
            return _loginDialogModel.GetBrowserCookies(url);
        }

        /// <summary>
        /// url must not be null, because the model reads its Query directly.
        /// </summary>
        public void ProcessCookies(Uri url)
        {
            _loginDialogModel.ProcessCookies(url);
        }

        public bool IsCookiesValid
        {
            get
            {
                // Each read calls the model anew, so when both values are present every read
                // builds and checks a fresh session.
                return _loginDialogModel.IsCookiesValid();
            }
        }

        public void ResetCookies()
        {
            _loginDialogModel.ResetCookies();
        }

        public WebApi.CloudServiceSession Session
        {
            get
            {
                // Null until a read of IsCookiesValid finds both values, and null again after
                // EndBrowserSession.
                return _loginDialogModel.Session;
            }
        }

        public void EndBrowserSession()
        {
            _loginDialogModel.EndBrowserSession();
        }
    }
}
