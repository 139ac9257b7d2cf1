// Stand-in for the interop assembly of Internet Explorer's HTML document COM interfaces (mshtml), which is
// not served here: the members 037's sign-in browser control calls. Compile-only: there is no such browser
// on this machine, and nothing here implements the interfaces.
namespace mshtml
{
    public interface HTMLDocumentEvents_Event
    {
        object oncontextmenu { get; set; }
    }

    public interface IHTMLEventObj
    {
        object returnValue { get; set; }
    }

    public interface IHTMLStyle
    {
        void setAttribute(string strAttributeName, object AttributeValue, int lFlags);
    }

    public interface IHTMLElement
    {
        IHTMLStyle style { get; }
    }
}
