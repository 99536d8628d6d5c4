/*
 * Names the category colors that Outlook passes as plain integers, so code can use them by name;
 * the TypeIdentifier attribute identifies the enum by library GUID and full name so the runtime
 * can treat it as equivalent to the same enum declared in another assembly.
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
	[TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlCategoryColor")]
	public enum OlCategoryColor
	{
		/// <summary>
		/// Values run without gaps from 0 to 25; a cast from any other int still succeeds but
		/// matches no member.
		/// </summary>
		olCategoryColorNone = 0,
		olCategoryColorRed = 1,
		olCategoryColorOrange = 2,
		olCategoryColorPeach = 3,
		olCategoryColorYellow = 4,
		olCategoryColorGreen = 5,
		olCategoryColorTeal = 6,
		olCategoryColorOlive = 7,
		olCategoryColorBlue = 8,
		olCategoryColorPurple = 9,
		olCategoryColorMaroon = 10,
		olCategoryColorSteel = 11,
		olCategoryColorDarkSteel = 12,
		olCategoryColorGray = 13,
		olCategoryColorDarkGray = 14,
		olCategoryColorBlack = 15,
		olCategoryColorDarkRed = 16,
		olCategoryColorDarkOrange = 17,
		olCategoryColorDarkPeach = 18,
		olCategoryColorDarkYellow = 19,
		olCategoryColorDarkGreen = 20,
		olCategoryColorDarkTeal = 21,
		olCategoryColorDarkOlive = 22,
		olCategoryColorDarkBlue = 23,
		olCategoryColorDarkPurple = 24,
		olCategoryColorDarkMaroon = 25
	}
}
