/*
 * Defines three named result codes, numbered 1 to 3.
 */
namespace WCSevenX {
	/// <summary>
	/// A default-initialized value is 0, which matches no named member.
	/// </summary>
	public enum RegActiveResult {
		RAR_PASS = 1,
		RAR_FAIL = 2,
		RAR_OFFLINE = 3
	}
}
