using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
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
	[TypeIdentifier()]
	[Guid("00063007-0000-0000-C000-000000000046")]
	public interface Attachment
	{
		/// <summary>
		/// SupportByVersion Outlook, 15
		/// </summary>
		[DispId(12289)]
		string DisplayName { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(12289)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(12289)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

		/// <summary>
		/// SupportByVersion Outlook, 9
		/// </summary>
		[DispId(105)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Delete();
	}
}
