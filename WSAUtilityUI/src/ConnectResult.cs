/*
 * Names the outcomes of a connection attempt; values start at 1, so 0 matches none of them.
 */
namespace WSAUtilityUI
{
    public enum ConnectResult
    {
        CNTR_SUCCESS = 1,
        CNTR_REFUSE,
        CNTR_TIMEOUT
    }
}
