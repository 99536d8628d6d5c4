/*
 * Holds one person's name parts as WSField entries keyed by category, built on WSGroup. Its string
 * properties read and write those fields through GetFieldString and SetFieldString. Name composes
 * a display name from the first, middle and last parts. The order of the parts comes from a global
 * setting, and the spacing depends on whether WSUtility.IsBelongAsia matches any part. SetFullName
 * stores that composed value in the Name category, and Equals compares five parts. Serialization
 * writes only m_rField.
 */
using System;
using System.Collections.Generic;
using WSBUtility;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace MiriVio
{
	[Serializable]
	public class WSNameGroup : WSGroup, ISerializable
    {

		//reproduction
		public new void GetObjectData(SerializationInfo info, StreamingContext sc)
		{
			info.AddValue("WSNameGroup.m_rField", m_rField);
		}
		public WSNameGroup(SerializationInfo info, StreamingContext ctxt)
		{
			m_rField = (List<WSField>)info.GetValue("WSNameGroup.m_rField", typeof(List<WSField>));
		}


        public WSNameGroup() : base()
		{
            
		}

        /// <summary>
        /// Compares the first, middle and last names, prefix and suffix through the category
        /// indexer with ==. The full name and phonetic fields take no part in equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            WSNameGroup wsng = obj as WSNameGroup;
            if (wsng == null)
            {
                return false;
            }
            if( this[ WCFieldCateID.First_Name ] == wsng[WCFieldCateID.First_Name]
                && this[WCFieldCateID.Middle_Name] == wsng[WCFieldCateID.Middle_Name]
                && this[WCFieldCateID.Last_Name] == wsng[WCFieldCateID.Last_Name]
                && this[WCFieldCateID.Prefix] == wsng[WCFieldCateID.Prefix]
                && this[WCFieldCateID.Suffix] == wsng[WCFieldCateID.Suffix] )
            {
                return true;
            }
            return false;
        }

        public string FirstName
        {
            get { return GetFieldString(WCFieldCateID.First_Name); }
            set { SetFieldString(WCFieldCateID.First_Name, value); }
        }

        public string LastName
        {
            get { return GetFieldString(WCFieldCateID.Last_Name); }
            set { SetFieldString(WCFieldCateID.Last_Name, value); }
        }

        public string MiddleName
        {
            get { return GetFieldString(WCFieldCateID.Middle_Name); }
            set { SetFieldString(WCFieldCateID.Middle_Name, value); }
        }

        public string FullName
        {
            get { return GetFieldString(WCFieldCateID.Name); }
            set { SetFieldString(WCFieldCateID.Name, value); }
        }

        public string Prefix
        {
            get { return GetFieldString(WCFieldCateID.Prefix); }
            set { SetFieldString(WCFieldCateID.Prefix, value); }
        }

        public string Suffix
        {
            get { return GetFieldString(WCFieldCateID.Suffix); }
            set { SetFieldString(WCFieldCateID.Suffix, value); }
        }

        public string FirstNamePhonetic
        {
            get { return GetFieldString(WCFieldCateID.Pronu_First_Name); }
            set { SetFieldString(WCFieldCateID.Pronu_First_Name, value); }
        }

        public string LastNamePhonetic
        {
            get { return GetFieldString(WCFieldCateID.Pronu_Last_Name); }
            set { SetFieldString(WCFieldCateID.Pronu_Last_Name, value); }
        }

        public string NamePhonetic
        {
            get { return GetFieldString(WCFieldCateID.Pronu_Name); }
            set { SetFieldString(WCFieldCateID.Pronu_Name, value); }
        }

        /// <summary>
        /// Stores the name built from its parts (see Name) as the full name.
        /// </summary>
        public void SetFullName()
        {
            FullName = Name;
        }

        /// <summary>
        /// Tests the composed Name, not the stored parts, so an unrecognized global name
        /// arrangement also reports empty.
        /// </summary>
        public bool IsNameEmpty()
        {
            return string.IsNullOrEmpty(Name);
        }
        /// <summary>
        /// Asian names are concatenated without separators. Other names get a space only before a
        /// non-empty middle or trailing part. For example, First "Ann", Middle "" and Last "Lee"
        /// give "Ann Lee" for NA_FL and "Lee Ann" for NA_LF. Any other arrangement returns an empty
        /// string.
        /// </summary>
        public string GetFullName( bool bAsia, XGlobalStorage.NAME_ARRAY na)
        {
            if (bAsia)
            {
                switch (na)
                {
                    case XGlobalStorage.NAME_ARRAY.NA_FL:
                        return FirstName + MiddleName + LastName;
                    case XGlobalStorage.NAME_ARRAY.NA_LF:
                        return LastName + FirstName + MiddleName;

                }
            }else
            {
                switch (na)
                {
                    case XGlobalStorage.NAME_ARRAY.NA_FL:
                        string strFL = FirstName;
                        if (!string.IsNullOrEmpty(MiddleName))
                        {
                            strFL += " " + MiddleName;
                        }
                        if (!string.IsNullOrEmpty(LastName))
                        {
                            strFL += " " + LastName;
                        }
                        return strFL;

                    case XGlobalStorage.NAME_ARRAY.NA_LF:
                        string strLF = LastName;
                        if (!string.IsNullOrEmpty(MiddleName))
                        {
                            strLF += " " + MiddleName;
                        }
                        if (!string.IsNullOrEmpty(FirstName))
                        {
                            strLF += " " + FirstName;
                        }
                        return strLF;
                }
            }
            return "";
        }
        /// <summary>
        /// Same composition as the overload above, but the arrangement is read from the global
        /// storage setting for Asian or non-Asian names.
        /// </summary>
        public string GetFullName(bool bAsia)
        {
            if (bAsia)
            {
                switch (XGlobalStorage.GetGlobalX().AsiaFullNameArray)
                {
                    case XGlobalStorage.NAME_ARRAY.NA_FL:
                        return FirstName + MiddleName + LastName;

                    case XGlobalStorage.NAME_ARRAY.NA_LF:
                        return LastName + FirstName + MiddleName;

                    default:
                        break;
                }
            }
            else
            {
                switch (XGlobalStorage.GetGlobalX().unAsiaFullNameArray)
                {
                    case XGlobalStorage.NAME_ARRAY.NA_FL:
                        string strFL = FirstName;
                        if (!string.IsNullOrEmpty(MiddleName))
                        {
                            strFL += " " + MiddleName;
                        }
                        if (!string.IsNullOrEmpty(LastName))
                        {
                            strFL += " " + LastName;
                        }
                        return strFL;

                    case XGlobalStorage.NAME_ARRAY.NA_LF:
                        string strLF = LastName;
                        if (!string.IsNullOrEmpty(MiddleName))
                        {
                            strLF += " " + MiddleName;
                        }
                        if (!string.IsNullOrEmpty(FirstName))
                        {
                            strLF += " " + FirstName;
                        }
                        return strLF;

                    default:
                        break;
                }
            }
            return "";
        }
        public bool IsNameBelongAsia()
        {
            // Checks the first, last and middle names in turn and stops at the first that matches,
            // so one Asian part makes the whole name Asian.
            bool bR = WSUtility.IsBelongAsia( FirstName );
            if (!bR)
            {
                bR = WSUtility.IsBelongAsia(LastName);
            }
            if (!bR)
            {
                bR = WSUtility.IsBelongAsia( MiddleName);
            }
            return bR;
        }

        public string Name
        {
            get
            {
                // Recomputed on every read from the current parts and global settings, and never
                // cached.
                return GetFullName(IsNameBelongAsia());
            }
        }
    }
}
