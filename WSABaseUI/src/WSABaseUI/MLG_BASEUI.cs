using System;
using MiriVio;
using WSBSystem;

namespace WSABaseUI
{
    /// <summary>
    /// Base of the per-part string tables. A table class MLG_X reads the string file "X.MLG" by the
    /// number of the member of its part's MLG_X.strID enum that the key names; an unknown key or an
    /// empty string gives the key back.
    /// </summary>
    public class MLG_BASEUI
    {
        public string this[string strKey]
        {
            get
            {
                string strName = GetType().Name;
                Type idType = GetType().Assembly.GetType(GetType().Namespace + "." + strName + "+strID");
                if (GetSystem() == null)
                    return "";
                if (idType == null || !Enum.IsDefined(idType, strKey))
                    return strKey;
                string str = GetSystem().GetUIString(strName.Substring(strName.IndexOf('_') + 1) + ".MLG",
                                                     Convert.ToInt32(Enum.Parse(idType, strKey)));
                return string.IsNullOrEmpty(str) ? strKey : str;
            }
        }

        /// <summary>
        /// The field category name that a resource key stands for, or null when the key names no field category.
        /// </summary>
        public string GetWCfieldName_ByResourceName(string strKey)
        {
            return Enum.IsDefined(typeof(WCFieldCateID), strKey) ? strKey : null;
        }

        public static WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }
    }
}
