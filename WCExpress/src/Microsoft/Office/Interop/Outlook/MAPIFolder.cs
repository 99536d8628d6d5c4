using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using Microsoft.Office.Interop.Outlook;

namespace Microsoft.Office.Interop.Outlook
{
	/// <summary>
	/// SupportByVersion Outlook ,15
	/// </summary>
	[ComImport]
	[TypeIdentifier]
	[Guid("00063006-0000-0000-C000-000000000046")]
	public interface MAPIFolder
	{
		/// <summary>
		/// SupportByVersion Outlook, 9, 10, 11, 12, 14, 15
		/// </summary>
		[DispId(12550)]
		OlItemType DefaultItemType { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(12550)] get; }

		/// <summary>
		/// SupportByVersion Outlook, 9, 10, 11, 12, 14, 15
		/// </summary>
		[DispId(61470)]
		string EntryID { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(61470)] [return: MarshalAs(UnmanagedType.BStr)] get; }

		/// <summary>
		/// SupportByVersion Outlook, 9, 10, 11, 12, 14, 15
		/// </summary>
		[DispId(12544)]
		Items Items { [DispId(12544)] [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

		/// <summary>
		/// SupportByVersion Outlook, 9, 10, 11, 12, 14, 15
		/// </summary>
		[DispId(12552)]
		string StoreID { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(12552)] [return: MarshalAs(UnmanagedType.BStr)] get; }

		/// <summary>
		/// SupportByVersion Outlook, 9, 10, 11, 12, 14, 15
		/// </summary>
		[DispId(64110)]
		string AddressBookName { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(64110)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(64110)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }
	}
}
