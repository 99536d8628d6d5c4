/*
 * Declares the Outlook Attachment and Inspector COM interfaces locally as embedded interop types,
 * as the types that Attachments.Add and _MailItem.GetInspector return; no member of them is called.
 */
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    [ComImport]
    [TypeIdentifier]
    [Guid("00063007-0000-0000-C000-000000000046")]
    public interface Attachment
    {
    }

    [ComImport]
    [TypeIdentifier]
    [Guid("00063005-0000-0000-C000-000000000046")]
    public interface Inspector
    {
    }
}
