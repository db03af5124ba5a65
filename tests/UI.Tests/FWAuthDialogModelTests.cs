using System.Collections;
using System.Collections.Generic;
using HtmlAgilityPack;
using mshtml;
using Obsavio.NetworkAccessClient.Common.Config.Utils;
using Obsavio.NetworkAccessClient.Common.UI.Model;
using Xunit;

namespace UI.Tests
{
    public class FWAuthDialogModelTests
    {
        private const string LoginPage = "<html><body><form><input type='text' name='u' value='{0}'><input type='password' name='p'><input type='submit' value='Log in'></form></body></html>";

        private static HtmlDocument Page(string html)
        {
            var page = new HtmlDocument();
            page.LoadHtml(html);
            return page;
        }

        /// <summary>
        /// A page's input field, as the WebBrowser's DOM hands it out.
        /// </summary>
        private class Input : IHTMLElement, IHTMLInputElement
        {
            public string type { get; set; }
            public string value { get; set; }
            public string outerHTML { get; set; }
            public bool Clicked;
            public void click() => Clicked = true;
        }

        private class Inputs : List<Input>, IHTMLElementCollection
        {
        }

        [Fact]
        public void AutoLogin_OnABlankLoginPage_ThenLoggedInOnTheNextPage()
        {
            int loggedIn = 0;
            var model = new FWAuthDialogModel(() => loggedIn++, false, "jane", "pw".FromUnsecureString());
            Assert.True(model.AutoLogin);
            Assert.False(model.IsAutoLoginReady());

            model.SetCurrentBrowserState(Page(string.Format(LoginPage, "")));
            Assert.True(model.IsAutoLoginReady());
            Assert.False(model.IsLoggedIn);

            model.SetCurrentBrowserState(Page("<html><body>Welcome <form><input type='submit' value='Logout'></form></body></html>"));
            Assert.True(model.IsLoggedIn);
            Assert.Equal(1, loggedIn);

            model.EndBrowserSession();
            Assert.False(model.IsLoggedIn);
        }

        [Fact]
        public void NoAutoLogin_AfterAFailedLogin_ManualLogout_LogoutDialogOrNoCredentials()
        {
            var model = new FWAuthDialogModel(() => { }, false, "jane", "pw".FromUnsecureString());
            model.SetCurrentBrowserState(Page(string.Format(LoginPage, "jane")));
            Assert.False(model.IsAutoLoginReady());

            model.SetCurrentBrowserState(Page(string.Format(LoginPage, "")));
            model.IsManualLogout = true;
            Assert.False(model.IsAutoLoginReady());

            var logout = new FWAuthDialogModel(() => { }, true, "jane", "pw".FromUnsecureString());
            logout.SetCurrentBrowserState(Page(string.Format(LoginPage, "")));
            Assert.False(logout.IsAutoLoginReady());

            var anonymous = new FWAuthDialogModel(() => { });
            anonymous.SetCurrentBrowserState(Page(string.Format(LoginPage, "")));
            Assert.False(anonymous.IsAutoLoginReady());
            Assert.Null(anonymous.SubmitLoginCredentialsJS());
        }

        [Fact]
        public void Submit_ByScriptEscapesTheCredentials_ByFormFillsAndClicks()
        {
            var model = new FWAuthDialogModel(() => { }, false, "o'neil", "p\"w'\\".FromUnsecureString());
            string script = model.SubmitLoginCredentialsJS();
            Assert.Contains(@"u.value='o\u0027neil'", script);
            Assert.Contains(@"w\u0027\\';", script);

            var inputs = new Inputs { new Input { type = "hidden", value = "token" }, new Input { type = "text" }, new Input { type = "password" }, new Input { type = "submit" } };
            model.SubmitLoginCredentialsHTML(inputs);
            Assert.Equal(new[] { "token", "o'neil", "p\"w'\\", null }, inputs.ConvertAll(i => i.value));
            Assert.True(inputs[3].Clicked);
        }
    }
}
