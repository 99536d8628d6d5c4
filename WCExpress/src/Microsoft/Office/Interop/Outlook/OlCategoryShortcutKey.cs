/*
 * Names the category shortcut key settings as integers, with type equivalence coming from the
 * TypeIdentifier attribute as in the other enums here.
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
	[TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlCategoryShortcutKey")]
	public enum OlCategoryShortcutKey
	{
		/// <summary>
		/// Zero means no key, and each later member is one above the last, so CtrlFn has value n
		/// minus 1; for example, CtrlF5 is 4 and CtrlF12 is 11.
		/// </summary>
		olCategoryShortcutKeyNone = 0,
		olCategoryShortcutKeyCtrlF2 = 1,
		olCategoryShortcutKeyCtrlF3 = 2,
		olCategoryShortcutKeyCtrlF4 = 3,
		olCategoryShortcutKeyCtrlF5 = 4,
		olCategoryShortcutKeyCtrlF6 = 5,
		olCategoryShortcutKeyCtrlF7 = 6,
		olCategoryShortcutKeyCtrlF8 = 7,
		olCategoryShortcutKeyCtrlF9 = 8,
		olCategoryShortcutKeyCtrlF10 = 9,
		olCategoryShortcutKeyCtrlF11 = 10,
		olCategoryShortcutKeyCtrlF12 = 11
	}
}
