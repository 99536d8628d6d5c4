/*
 * Defines three focus-panel values, numbered one through three.
 */
using WSBGlobal;

namespace WSBGlobal
{
    /// <summary>
    /// A default-initialized value is 0, which matches no member.
    /// </summary>
    public enum UI_Focus_Panel { UIFP_CATEGORY = 1, UIFP_LIST_OR_IMAGE = 2, UIFP_OTHER = 3 };
}
