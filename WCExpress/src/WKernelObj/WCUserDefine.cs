/*
 * Holds one user-defined field label: the field ID it applies to, a display name, a key, a
 * temporary flag and a usage kind. CheckValidate is the shared rule check that
 * Update(WCUserDefine) applies before copying. ToString falls back to the global display card's
 * field name when no name is set.
 */
using System;

namespace WKernelObj
{
    public class WCUserDefine
    {
        public WCFieldID FieldID { set; get; }
        public String Name { set; get; }
        public String Key { set; get; }
        public bool IsTemp
        {
            set;
            get;
        }
        public WCUDUserfor UserFor { set; get; }

        /// <summary>
        /// True only for a non-null, non-empty Name; Key and UserFor play no part here.
        /// </summary>
        public bool IsValidate()
        {
            if (Name != null && Name.Length > 0)
            {
                return true;
            }

            return false;
        }
        public WCUserDefine()
        {
            IsTemp = false;
        }

        /// <summary>
        /// A missing name is reported before a missing key. A key is required only for
        /// UD_SEARCHABLE and UD_WEBEXTRACT, so name "A" with an empty key and any other usage
        /// returns VUFSUCCESS.
        /// </summary>
        public static ValidateUsefor CheckValidate(String strName, String strKey, WCUDUserfor usfor)
        {
            if (strName != null && strName.Length > 0)
            {
                switch (usfor)
                {
                    case WCUDUserfor.UD_SEARCHABLE:
                    case WCUDUserfor.UD_WEBEXTRACT:
                    {
                        if (strKey == null || strKey.Length == 0)
                            return ValidateUsefor.VUFKEYEMPTY;
                    }
                    break;
                    default:
                        break;
                }
            }
            else
                return ValidateUsefor.VUFNAMEEMPTY;

            return ValidateUsefor.VUFSUCCESS;

        }

        public WCUserDefine Clone()
        {
            return new WCUserDefine() { FieldID = this.FieldID, Name = this.Name, UserFor = this.UserFor, Key = this.Key, IsTemp = this.IsTemp };
        }

        /// <summary>
        /// Throws before changing anything if other fails CheckValidate; copies FieldID, Name,
        /// UserFor and Key, but leaves IsTemp as it is.
        /// </summary>
        public void Update(WCUserDefine other)
        {
            if (WCUserDefine.CheckValidate(other.Name, other.Key, other.UserFor) != ValidateUsefor.VUFSUCCESS)
            {
                throw new Exception("not validate update fail");
            }
            FieldID = other.FieldID;
            Name = other.Name;
            UserFor = other.UserFor;
            Key = other.Key;
        }

        /// <summary>
        /// With an empty name, the label comes from the display card, with false passed for
        /// temporary entries and true otherwise.
        /// </summary>
        public override string ToString()
        {
            if (IsValidate())
                return Name;
            if (IsTemp)
                return XGlobalStorage.GetGlobalX().DisplayCard.FieldName(FieldID, false);
            else
                return XGlobalStorage.GetGlobalX().DisplayCard.FieldName(FieldID, true);
        }

        /// <summary>
        /// Assigns directly without CheckValidate, so an empty name or key can be stored this way.
        /// </summary>
        public void Update(string strName, string strKey, WCUDUserfor userfor)
        {
            Key = strKey;
            Name = strName;
            UserFor = userfor;
        }

    }
}
