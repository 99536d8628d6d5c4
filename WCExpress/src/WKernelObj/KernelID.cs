/*
 * Declares numeric field IDs, some counting up from a fixed start and some fixed one by one.
 */
using System.Windows;

namespace WKernelObj
{
    public enum KernelID
    {
        ICR_NAME = 5051,
        ICR_POSITION,
        ICR_COMPANY,
        ICR_ADDRESS,
        ICR_PHONE,
        ICR_FAX,
        ICR_BBCALL,
        ICR_MOBILE,
        ICR_EMAIL,
        ICR_COMPANYNO,
        ICR_HOMEPAGE,
        ICR_OTHERS,
        ICR_ENG_NAME,
        ICR_ENG_POSITION,
        ICR_ENG_COMPANY,
        ICR_ENG_ADDRESS,

        //BCR_Sales 5066 - 5070
        ICR_DEPARTMENT = ICR_ENG_ADDRESS + 5,
        /// <summary>
        /// ICR_ENG_ADDRESS counts up to 5066, so ICR_DEPARTMENT above is 5071 and this member is
        /// 5072.
        /// </summary>
        ICR_ENG_DEPARTMENT,

        //--BCR_Service
        ID_BCR_ENG_SURNAME = 5076,
        ID_BCR_ENG_1STNAME = 5077,

        /// <summary>
        /// 5069 and 5070 fall in the gap between 5066 and 5071, so they clash with no counted ID.
        /// </summary>
        ID_BCR_SKYPE = 5069,
        ID_BCR_MESSENGER = 5070,

        /// <summary>
        /// Each title ID here is its field ID plus 100.
        /// </summary>
        ID_BCR_TITLE_SKYPE = 5169,
        ID_BCR_TITLE_MESSENGER = 5170,

        ID_BCR_ENG_MiddleNAME = 5078,

        ICR_FIRST_NAME = 5082,
        ICR_LAST_NAME = 5081,

    }
}
