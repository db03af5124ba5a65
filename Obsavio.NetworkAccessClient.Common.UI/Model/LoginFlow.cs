namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    /// <summary>
    /// Where the firewall's web login page stands: its login form is shown, the user is logged in
    /// (the logout form is shown), or the page is neither.
    /// </summary>
    public enum LoginFlow
    {
        Unknown,
        LoginPage,
        LoggedIn
    }
}
