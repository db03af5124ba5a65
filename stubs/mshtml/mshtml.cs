// Stand-in for Internet Explorer's DOM interop (mshtml), a Windows host that no registry serves.
// Only the members that the firewall web login (007's FWAuthDialog and FWAuthDialogModel) calls
// are here, as plain interfaces for the build; on Windows the system's own interop assembly
// (Microsoft.mshtml) goes in its place, and the WebBrowser control hands out its COM objects.
using System.Collections;

namespace mshtml
{
    public interface IHTMLElement
    {
        string outerHTML { get; }
        void click();
    }

    public interface IHTMLInputElement
    {
        string type { get; }
        string value { get; set; }
    }

    public interface IHTMLElementCollection : IEnumerable
    {
    }

    public interface IHTMLDocument3
    {
        IHTMLElement documentElement { get; }
        IHTMLElementCollection getElementsByTagName(string v);
    }
}
