/*
 * Holds one country key and a rule for showing the country in addresses. The rule starts as
 * CIAD_WITH_COUNTRY.
 */
namespace MiriVio
{
    /// <summary>
    /// 专门用来管理在地址中哪些地址不需要显示出来
    /// </summary>
    public class XAddress_Display
    {
        private COUNTRY_IN_ADDRESS_DISPLAY m_DisplayRune;
        private MLG_COUNTRYCODE.strID m_NoCountryID;
        public XAddress_Display()
        {
            m_DisplayRune = COUNTRY_IN_ADDRESS_DISPLAY.CIAD_WITH_COUNTRY;
        }

        /// <summary>
        /// Reads and writes m_NoCountryID. The constructor never sets it, so it keeps its type's
        /// default until assigned.
        /// </summary>
        public MLG_COUNTRYCODE.strID CountryKey
        {
            get
            {
                return m_NoCountryID;
            }
            set
            {
                m_NoCountryID = value;
            }
        }
        public COUNTRY_IN_ADDRESS_DISPLAY Rule
        {
            get
            {
                return m_DisplayRune;
            }
            set
            {
                m_DisplayRune = value;
            }
        }
    }
}
