using System.Runtime.InteropServices;

namespace mshtml
{
    // The HTML document's base COM interface, which IHTMLDocument2 extends; nothing calls it directly.
    [ComImport]
    [Guid("626FC520-A41E-11CF-A731-00A0C9082637")]
    [TypeIdentifier]
    public interface IHTMLDocument
    {
    }
}
