using System;
using System.Windows;
using System.Windows.Controls;
using HtmlAgilityPack;
using Microsoft.Web.WebView2.Core;
using Obsavio.NetworkAccessClient.Common.UI.Model;
using Obsavio.NetworkAccessClient.Common.UI.ViewModel;

namespace Obsavio.NetworkAccessClient.Common.UI.View
{
    /// <summary>
    /// The firewall's web login page, in WebView2 where it is enabled, else in the WebBrowser
    /// control. Each page loaded is handed to the view model; on a blank login page the
    /// credentials are submitted, by script in WebView2 and through the form in WebBrowser. The
    /// browser session ends when the dialog closes.
    /// </summary>
    public partial class FWAuthDialog : Window
    {
        private static NLog.Logger logger = NLog.LogManager.GetLogger("FWAuthDialog");

        private Microsoft.Web.WebView2.Wpf.WebView2 webView;
        private WebBrowser webBrowser;

        public FWAuthDialog(FWAuthDialogViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        private FWAuthDialogViewModel ViewModel => (FWAuthDialogViewModel)DataContext;

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (new WebView2SettingProvider().IsWebView2Enabled())
            {
                webView = new Microsoft.Web.WebView2.Wpf.WebView2();
                webView.NavigationCompleted += WebView_NavigationCompleted;
                MainGrid.Children.Add(webView);
                try
                {
                    await webView.EnsureCoreWebView2Async(await CloudServiceLoginDialog.CreateWebView2EnvironmentAsync(false));
                    webView.Source = ViewModel.WebsiteURL;
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "WebView2 could not be started");
                    Close();
                }
            }
            else
            {
                webBrowser = new WebBrowser();
                webBrowser.LoadCompleted += WebBrowser_LoadCompleted;
                MainGrid.Children.Add(webBrowser);
                webBrowser.Navigate(ViewModel.WebsiteURL);
            }
        }

        private async void WebView_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            if (!e.IsSuccess)
                return;
            string html = Newtonsoft.Json.JsonConvert.DeserializeObject<string>(await webView.ExecuteScriptAsync("document.documentElement.outerHTML"));
            ViewModel.SetCurrentBrowserState(Parse(html));
            if (ViewModel.IsAutoLoginReady())
                await webView.ExecuteScriptAsync(ViewModel.SubmitLoginCredentials());
        }

        private void WebBrowser_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            if (!(webBrowser.Document is mshtml.IHTMLDocument3 document))
                return;
            ViewModel.SetCurrentBrowserState(Parse(document.documentElement.outerHTML));
            if (ViewModel.IsAutoLoginReady())
                ViewModel.SubmitLoginCredentials(document.getElementsByTagName("input"));
        }

        private static HtmlDocument Parse(string html)
        {
            var page = new HtmlDocument();
            page.LoadHtml(html ?? "");
            return page;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            ViewModel.EndBrowserSession();
            webView?.Dispose();
            webBrowser?.Dispose();
        }
    }
}
