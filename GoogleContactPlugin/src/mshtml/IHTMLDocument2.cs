/*
 * Embeds the MSHTML IHTMLDocument2 COM interface for interop and exposes only its title property;
 * ComImport with TypeIdentifier lets it match the real type by its GUID.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport]
    [Guid("332C4425-26CB-11D0-B483-00C04FD90119")]
    [TypeIdentifier]
    public interface IHTMLDocument2 : IHTMLDocument
    {
        [DispId(1012)]
        string title { [MethodImpl(MethodImplOptions.InternalCall), DispId(1012)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(1012)] [param: MarshalAs(UnmanagedType.BStr), In] set; }
    }
}
