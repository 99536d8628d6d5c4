/*
 * Names three options for closing, matched across assemblies by its TypeIdentifier.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using Microsoft.Office.Interop.Outlook;

namespace Microsoft.Office.Interop.Outlook
{
	/// <summary>SupportByVersion Outlook</summary>
	[TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlInspectorClose")]
	public enum OlInspectorClose
	{
		/// <summary>
		/// No values are written, so members take 0, 1 and 2 in order, and reordering them would
		/// change the integers passed out.
		/// </summary>
		olSave,
		olDiscard,
		olPromptForSave
	}
}
