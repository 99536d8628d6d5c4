/*
 * Pairs a card field identifier with its display name.
 */
using WSBUtility;
namespace MiriVio
{
    public class WDFieldName
    {
        public MLG_WSBCARDFIELD.strID ID;
        public string strName;
    }

}
