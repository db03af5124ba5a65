// Stand-in for Internet Explorer's DOM interop (mshtml), a Windows host that no registry serves.
// Only the members that the firewall web login calls are here. On Windows the WebBrowser control
// hands out the real COM objects behind these interfaces.
using System.Collections;

namespace mshtml
{
    public interface IHTMLElement
    {
        string tagName { get; }
        object getAttribute(string strAttributeName, int lFlags = 0);
        void click();
    }

    public interface IHTMLInputElement
    {
        string type { get; set; }
        string name { get; set; }
        string value { get; set; }
    }

    public interface IHTMLElementCollection : IEnumerable
    {
        int length { get; set; }
    }
}
