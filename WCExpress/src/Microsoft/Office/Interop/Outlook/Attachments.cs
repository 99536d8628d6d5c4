using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using Microsoft.Office.Interop.Outlook;
using System.Collections;

namespace Microsoft.Office.Interop.Outlook
{
	/// <summary>
	/// SupportByVersion Outlook ,15
	/// </summary>
	[ComImport]
	[TypeIdentifier()]
	[Guid("0006303C-0000-0000-C000-000000000046")]
	public interface Attachments : IEnumerable
	{
		/// <summary>
		/// SupportByVersion Outlook, 9, 11, 12, 14, 15
		/// </summary>
		[DispId(80)]
		int Count { [DispId(80)] [MethodImpl(MethodImplOptions.InternalCall)] get; }

		/// <summary>
		/// SupportByVersion Outlook, 9, 11, 12, 14, 15
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(101)]
		[return: MarshalAs(UnmanagedType.Interface)]
		Attachment Add([In] [MarshalAs(UnmanagedType.Struct)] object Source, [Optional] [In] [MarshalAs(UnmanagedType.Struct)] object Type, [Optional] [In] [MarshalAs(UnmanagedType.Struct)] object Position, [Optional] [In] [MarshalAs(UnmanagedType.Struct)] object DisplayName);

		/// <summary>
		/// SupportByVersion Outlook, 9, 11, 12, 14, 15
		/// </summary>
		[DispId(0)]
		Attachment this[[In][MarshalAs(UnmanagedType.Struct)] object Index] { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0)] [return: MarshalAs(UnmanagedType.Interface)] get; }
	}
}
