/*
 * Names which password prompt field gets focus first; UserName is the default.
 */
namespace Obsavio.NetworkAccessClient.Common.UI.ViewModel
{
    public enum GenericPasswordPromptInputDefaultFocus
    {
        UserName,
        UserPassword,
        OneTimePassword
    }
}
