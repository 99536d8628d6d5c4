/*
 * IDs of the category part's strings in the string table "WSACATEGORY.MLG".
 */
namespace WSACategory
{
    public enum TransCode : uint
    {
        WSCATEGORY_RESSTRING_0018 = 18,
    }
}
