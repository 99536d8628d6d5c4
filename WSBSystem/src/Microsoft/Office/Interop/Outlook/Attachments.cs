/*
 * Declares the Outlook Attachments COM interface locally as an embedded interop type so that its
 * Add method can be called.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    [ComImport]
    [DefaultMember("Item")]
    [Guid("0006303C-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    public interface Attachments : IEnumerable
    {
        /// <summary>
        /// Dispatch ID 101 adds Source as an attachment; Type, Position and DisplayName are
        /// optional.
        /// </summary>
        [DispId(101)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Attachment Add([In][MarshalAs(UnmanagedType.Struct)] object Source, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Type, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Position, [In][Optional][MarshalAs(UnmanagedType.Struct)] object DisplayName);
    }
}
