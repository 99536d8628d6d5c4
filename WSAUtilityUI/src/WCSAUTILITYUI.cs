/*
 * IDs of entries in the string table "WSAUTILITYUI.mlg" that other parts read by number.
 */
namespace WSAUtilityUI
{
    public enum WCSAUTILITYUI
    {
        WSCTRIGHTMENUIITEM_PASTE = 84,
    }
}
