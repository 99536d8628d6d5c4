/*
 * Stores localized display names for card fields and decides which field categories appear on
 * screen and in manual CSV import. AddField and UpdateField fill a name table keyed by
 * MLG_WSBCARDFIELD.strID. The lookup methods turn an enum value into a string key, sometimes with
 * a prefix or suffix, resolve that key with GetIDByString, and search the table through FindName;
 * they return "" when nothing is found or when the lookup throws. Init rebuilds both category
 * lists from the display flags in the global storage, and ClearUserDefine and AddUserDefine then
 * adjust the user-defined entries. Because Init clears m_rCateList, user-defined categories added
 * before Init are lost, while the m_rUserDefine names are kept.
 */
using System;
using System.Collections.Generic;

namespace WKernelObj
{
    public class WDisplayCard
    {
        /// <summary>
        /// Ordered list of categories offered for manual CSV import; it is rebuilt by Init and read
        /// through CountCSVImportCate and CSVImportCate.
        /// </summary>
        List<WCFieldCateID> m_rCSVImportCateList = new List<WCFieldCateID>();
        /// <summary>
        /// Displayable categories, filled by Init and extended by AddUserDefine; Cate, CountCate
        /// and GetCatesByGroup read it in this order.
        /// </summary>
        List<WCFieldCateID> m_rCateList = new List<WCFieldCateID>(); //取得顯示用的欄位名稱
        /// <summary>
        /// Name table searched linearly. If an ID appears twice, FindName returns the first match
        /// while UpdateField rewrites every match.
        /// </summary>
        List<WDFieldName> m_rList = new List<WDFieldName>();
        /// <summary>
        /// Custom names for user-defined fields, matched by exact field ID in FieldName.
        /// </summary>
        List<WDUserdefineName> m_rUserDefine = new List<WDUserdefineName>();

        private XGlobalStorage GetGlobalX()
        {
            return XGlobalStorage.GetGlobalX();
        }

        /// <summary>
        /// Returns a new list that keeps m_rCateList order, so callers may change it freely; it is
        /// empty until Init or AddUserDefine has filled the category list.
        /// </summary>
        public List<WCFieldCateID> GetCatesByGroup(SHARE_GROUP sg)
        {
            List<WCFieldCateID> rList = new List<WCFieldCateID>();
            foreach (WCFieldCateID cate in m_rCateList)
            {
                if (WSCard.GetShareGroupByCateID(cate) == sg)
                    rList.Add(cate);
            }

            return rList;
        }

     
        //Init function for re-init CateList
        public void Init() //判斷是否要顯示名字欄位Middle_name.Corpate_Number
        {
            //update CateList in here
            m_rCateList.Clear();
            // Visits every defined category value once, in the order Enum.GetValues returns them,
            // so the display list follows enum value order.
            int nCount = Enum.GetValues(typeof(WCFieldCateID)).Length;
            for (int i = 0; i < nCount; i++)
            {
                // Index i picks the i-th defined value, not the value i, so gaps in the enum
                // numbering do no harm.
                WCFieldCateID cate = (WCFieldCateID)Enum.GetValues(typeof(WCFieldCateID)).GetValue(i);
                switch (cate)
                {
                    // All cases stacked here fall through to the single Add below; these
                    // categories are shown unconditionally.
                    case WCFieldCateID.Name:
                    case WCFieldCateID.First_Name:
                    case WCFieldCateID.Last_Name:
                    case WCFieldCateID.Company:
                    case WCFieldCateID.Position:
                    case WCFieldCateID.Department:
                        
                    case WCFieldCateID.Office_Address:
                    case WCFieldCateID.Home_Address:
                    case WCFieldCateID.Other_Address:
                        
                    case WCFieldCateID.Office_TEL:
                    case WCFieldCateID.Home_TEL:
                    case WCFieldCateID.Company_Main_TEL:
                    case WCFieldCateID.Primary_TEL:
                    case WCFieldCateID.Office_FAX:
                    case WCFieldCateID.Home_FAX:
                    case WCFieldCateID.Other_FAX:
                    case WCFieldCateID.Mobile:
                    case WCFieldCateID.Pager:

                    case WCFieldCateID.Office_Email:
                    case WCFieldCateID.Home_Email:
                    case WCFieldCateID.Other_Email:

                    case WCFieldCateID.Office_Web:
                    case WCFieldCateID.Home_Web:
                    case WCFieldCateID.Other_Web:
                        
                    case WCFieldCateID.Msn:
                    case WCFieldCateID.Skype:

                    case WCFieldCateID.User_Custom_Head:
                    case WCFieldCateID.User_Custom_Content:

                    case WCFieldCateID.Nick_Name:
                    case WCFieldCateID.Spouse:
                    case WCFieldCateID.Birthday:
                    case WCFieldCateID.Anniversary:
                    case WCFieldCateID.Note:
                    case WCFieldCateID.GoogleVoice:
                    case WCFieldCateID.IPhone:
                    case WCFieldCateID.QQ:
                    case WCFieldCateID.YahooMessage:
                    case WCFieldCateID.ICQ:
                    case WCFieldCateID.Google_Talk:
                    case WCFieldCateID.Jabber:
                    case WCFieldCateID.AIM:
                    case WCFieldCateID.Mdy_Time:
                    case WCFieldCateID.Crt_Time:
                    case WCFieldCateID.CategoryID:
                        m_rCateList.Add(cate);
                        break;

                    // Each flag-dependent category is added only when its global display flag is
                    // set at the time Init runs.
                    case WCFieldCateID.Middle_Name:
                        if (GetGlobalX().IsDisplayMiddleName == true)//判斷是否要顯示Middle_name
                            m_rCateList.Add(cate);
                        break;

                    case WCFieldCateID.Corpate_Number:
                        if (GetGlobalX().IsDislpayCorpateNum == true)//判斷是否要顯示Corpate_Number
                            m_rCateList.Add(cate);
                        break;

                    case WCFieldCateID.Pronu_Company:
                        if (GetGlobalX().IsDisplayJapanPhonetic == true)//名片夾內欄位, Pronu Company
                            m_rCateList.Add(cate);
                        break;

                    case WCFieldCateID.Pronu_First_Name:
                    case WCFieldCateID.Pronu_Last_Name:
                    case WCFieldCateID.Pronu_Name:
                        // The three phonetic name categories appear when either the Korean or the
                        // Japanese phonetic flag is set, while Pronu_Company needs the Japanese
                        // flag alone.
                        if (GetGlobalX().IsDisplayKoreanPhonetic == true || GetGlobalX().IsDisplayJapanPhonetic == true)
                            m_rCateList.Add(cate);
                        break;

                    default:
                        // Unlisted categories are added only when their numeric value lies in the
                        // inclusive range 1584 to 1590; every other unlisted category stays out of
                        // the display list.
                        if ((int)cate >= 1584 && (int)cate <= 1590)
                            m_rCateList.Add(cate);
                        break;
                }
            }

            //名片夾-手動編修匯入檔案欄位, UTB > 結合共用API與WCard編修
            m_rCSVImportCateList.Clear();
            // The CSV order is fixed here, and optional fields are inserted beside their related
            // fields. With Middle_Name off and only Japanese phonetic on, the list starts
            // First_Name, Last_Name, Pronu_First_Name, Pronu_Last_Name, Prefix, Suffix, Company,
            // Pronu_Company, Department.
            m_rCSVImportCateList.Add(WCFieldCateID.First_Name);
            if(GetGlobalX().IsDisplayMiddleName)
                m_rCSVImportCateList.Add(WCFieldCateID.Middle_Name);
            m_rCSVImportCateList.Add(WCFieldCateID.Last_Name);
            if (GetGlobalX().IsDisplayKoreanPhonetic || GetGlobalX().IsDisplayJapanPhonetic)
            {
                m_rCSVImportCateList.Add(WCFieldCateID.Pronu_First_Name);
                m_rCSVImportCateList.Add(WCFieldCateID.Pronu_Last_Name);
            }
            m_rCSVImportCateList.Add(WCFieldCateID.Prefix);
            m_rCSVImportCateList.Add(WCFieldCateID.Suffix);
            m_rCSVImportCateList.Add(WCFieldCateID.Company);
            if (GetGlobalX().IsDisplayJapanPhonetic)
                m_rCSVImportCateList.Add(WCFieldCateID.Pronu_Company);
            m_rCSVImportCateList.Add(WCFieldCateID.Department);
            m_rCSVImportCateList.Add(WCFieldCateID.Position);
            m_rCSVImportCateList.Add(WCFieldCateID.CategoryID);
            m_rCSVImportCateList.Add(WCFieldCateID.Office_TEL);
            m_rCSVImportCateList.Add(WCFieldCateID.Home_TEL);
            m_rCSVImportCateList.Add(WCFieldCateID.Company_Main_TEL);
            m_rCSVImportCateList.Add(WCFieldCateID.Primary_TEL);
            m_rCSVImportCateList.Add(WCFieldCateID.Office_FAX);
            m_rCSVImportCateList.Add(WCFieldCateID.Home_FAX);
            m_rCSVImportCateList.Add(WCFieldCateID.Other_FAX);
            m_rCSVImportCateList.Add(WCFieldCateID.Mobile);
            m_rCSVImportCateList.Add(WCFieldCateID.Pager);
            m_rCSVImportCateList.Add(WCFieldCateID.GoogleVoice);
            m_rCSVImportCateList.Add(WCFieldCateID.IPhone);
            m_rCSVImportCateList.Add(WCFieldCateID.Other_TEL);
            m_rCSVImportCateList.Add(WCFieldCateID.Office_Address);
            m_rCSVImportCateList.Add(WCFieldCateID.Home_Address);
            m_rCSVImportCateList.Add(WCFieldCateID.Other_Address);
            m_rCSVImportCateList.Add(WCFieldCateID.Office_Email);
            m_rCSVImportCateList.Add(WCFieldCateID.Home_Email);
            m_rCSVImportCateList.Add(WCFieldCateID.Other_Email);
            m_rCSVImportCateList.Add(WCFieldCateID.Office_Web);
            m_rCSVImportCateList.Add(WCFieldCateID.Home_Web);
            m_rCSVImportCateList.Add(WCFieldCateID.Other_Web);
            m_rCSVImportCateList.Add(WCFieldCateID.HomePage);
            m_rCSVImportCateList.Add(WCFieldCateID.Blog);
            m_rCSVImportCateList.Add(WCFieldCateID.PersonInfo);
            m_rCSVImportCateList.Add(WCFieldCateID.Msn);
            m_rCSVImportCateList.Add(WCFieldCateID.Skype);
            m_rCSVImportCateList.Add(WCFieldCateID.QQ);
            m_rCSVImportCateList.Add(WCFieldCateID.YahooMessage);
            m_rCSVImportCateList.Add(WCFieldCateID.ICQ);
            m_rCSVImportCateList.Add(WCFieldCateID.Google_Talk);
            m_rCSVImportCateList.Add(WCFieldCateID.Jabber);
            m_rCSVImportCateList.Add(WCFieldCateID.AIM);
            m_rCSVImportCateList.Add(WCFieldCateID.Anniversary);
            m_rCSVImportCateList.Add(WCFieldCateID.Other_Date);
            if (GetGlobalX().IsDislpayCorpateNum)
                m_rCSVImportCateList.Add(WCFieldCateID.Corpate_Number);
            m_rCSVImportCateList.Add(WCFieldCateID.Nick_Name);
            m_rCSVImportCateList.Add(WCFieldCateID.Birthday);
            m_rCSVImportCateList.Add(WCFieldCateID.Note);
            m_rCSVImportCateList.Add(WCFieldCateID.Spouse);
        }
        public void ClearUserDefine()
        {
            m_rUserDefine.Clear();

            // Walks backwards so that RemoveAt does not shift items that have not been visited
            // yet; walking forwards would skip the item after each removal.
            for (int i = m_rCateList.Count - 1; i >= 0; i--)
            {
                if (WSCard.GetShareGroupByCateID(m_rCateList[i]) == SHARE_GROUP.SG_USERDEFINE)
                    m_rCateList.RemoveAt(i);
            }
        }

        public void AddUserDefine(WCFieldID fID, string strName)
        {
            WDUserdefineName userDefine = new WDUserdefineName();
            userDefine.fID      = fID;
            userDefine.strName  = strName;
            m_rUserDefine.Add(userDefine);

            // No duplicate check is made, so adding the same field twice adds two names and two
            // category entries.
            m_rCateList.Add(WSField.GetCateID(fID));
        }

        public string AddressSearchKernelName(XGlobalStorage.AddressSearchKernel ask) //名稱對照表(extend function) 新增通訊錄搜尋
        {
            try
            {
                // The enum member name is used directly as the lookup key; any exception thrown
                // during lookup is turned into "".
                MLG_WSBCARDFIELD.strID ID = MLG_WSBCARDFIELD.GetIDByString(ask.ToString());
                return FindName(ID);
            }
            catch (Exception e)
            {
                return "";
            }
        }

        public string LabelName(WCLabelID lID)
        {
            try
            {
                MLG_WSBCARDFIELD.strID ID = MLG_WSBCARDFIELD.GetIDByString(lID.ToString());
                return FindName(ID);
            }
            catch (Exception e)
            {
                return "";
            }
        }

        public string SimpLabelName(WCLabelID lID)
        {
            try
            {
                string strSimpID = lID.ToString();
                // A label whose member is named X is looked up under the key "SIMP_X".
                strSimpID = "SIMP_" + strSimpID;
                MLG_WSBCARDFIELD.strID ID = MLG_WSBCARDFIELD.GetIDByString(strSimpID);
                return FindName(ID);
            }
            catch (Exception e)
            {
                return "";
            }
        }

        public string SimpExtendLabelName(WCLabelID lID)
        {
            try
            {
                string strSimpID = lID.ToString();
                // A label whose member is named X is looked up under the key "SIMP_EXTEND_X".
                strSimpID = "SIMP_EXTEND_" + strSimpID;
                MLG_WSBCARDFIELD.strID ID = MLG_WSBCARDFIELD.GetIDByString(strSimpID);
                return FindName(ID);
            }
            catch (Exception e)
            {
                return "";
            }
        }

        public string SpecCateName(WCSpecCate nCate)
        {
            try
            {
                // Uses the special category's member name as the key, with the same empty-string
                // fallback.
                MLG_WSBCARDFIELD.strID ID = MLG_WSBCARDFIELD.GetIDByString(nCate.ToString());
                return FindName(ID);
            }
            catch (Exception e)
            {
                return "";
            }
        }

        //WFieldID
        public int FieldCount { get { return Enum.GetValues(typeof(MLG_WSBCARDFIELD.strID)).Length; } }
        /// <summary>
        /// Maps an index to the nIdx-th defined value, not to the value nIdx; an index outside 0 to
        /// FieldCount - 1 makes Array.GetValue throw, and that exception is not caught here.
        /// </summary>
        public MLG_WSBCARDFIELD.strID GetFieldAt(int nIdx) { return (MLG_WSBCARDFIELD.strID)Enum.GetValues(typeof(MLG_WSBCARDFIELD.strID)).GetValue(nIdx); }
        
        public void AddField(MLG_WSBCARDFIELD.strID ID, string strName)
        {
            WDFieldName wdfieldName = new WDFieldName();
            // Converts between the two strID enums by their underlying numeric value.
            wdfieldName.ID = (WDFieldName.strID)ID;
            wdfieldName.strName = strName;
            
            m_rList.Add(wdfieldName);
        }

        public void UpdateField(MLG_WSBCARDFIELD.strID ID, string strName)
        {
            try
            {
                foreach(WDFieldName curwdfieldName in m_rList)
                {
                    // Compares by numeric value and renames every matching entry; when the ID is
                    // absent, nothing is added.
                    if ((int)ID == (int)curwdfieldName.ID)
                        curwdfieldName.strName = strName;
                }
            }
            catch (Exception e)
            { }
        }

        //WFieldCateID
        public int CountCate { get { return m_rCateList.Count; } }
        public int CountCSVImportCate { get { return m_rCSVImportCateList.Count; } }

        /// <summary>
        /// An index outside 0 to CountCSVImportCate - 1 throws ArgumentOutOfRangeException.
        /// </summary>
        public WCFieldCateID CSVImportCate(int nIdx)
        {
            return m_rCSVImportCateList[nIdx];
        }

        /// <summary>
        /// An index outside 0 to CountCate - 1 throws ArgumentOutOfRangeException.
        /// </summary>
        public WCFieldCateID Cate(int nIdx)
        {
            return m_rCateList[nIdx];
        }

        /// <summary>
        /// Shared by all name lookups: it returns the first entry with the same numeric ID, or ""
        /// when the table has no such ID.
        /// </summary>
        private string FindName(MLG_WSBCARDFIELD.strID id)
        {
            foreach (WDFieldName curName in m_rList)
            {
                if ((int)curName.ID == (int)id)
                    return curName.strName;
            }
            return "";
        }

        public string AddrName(AddrID addID)
        {
            try
            {
                // Zero serves as the "no mapping" value, so an AddrID without a case below yields
                // "" without searching the table.
                MLG_WSBCARDFIELD.strID ID = 0;
                switch (addID)
                {
                    case AddrID.ADDR_CITY: ID= MLG_WSBCARDFIELD.strID.City; break;
                    case AddrID.ADDR_COUNTRY: ID = MLG_WSBCARDFIELD.strID.Country; break;
                    case AddrID.ADDR_STATE: ID = MLG_WSBCARDFIELD.strID.State; break;
                    case AddrID.ADDR_ZIP: ID = MLG_WSBCARDFIELD.strID.Zip; break;
                    case AddrID.ADDR_STREET: ID = MLG_WSBCARDFIELD.strID.Street; break;
                    case AddrID.ADDR_DISTRICT: ID = MLG_WSBCARDFIELD.strID.DISTRICT; break;
                    default: break;
                }
                if (ID != 0)
                    return FindName(ID);
                else
                    return "";
            }
            catch (Exception e)
            {
                return "";
            }
        }

        public string CateName(WCFieldCateID CFID)
        {
            try
            {
                MLG_WSBCARDFIELD.strID ID = MLG_WSBCARDFIELD.GetIDByString(CFID.ToString());
                // Only a positive ID is searched; otherwise the result is "".
                if (ID > 0)
                    return FindName(ID);
                return "";
            }
            catch (Exception e)
            {
                return "";
            }
        }

        public string FieldName(WCFieldID fid, bool bUserDefined = true)
        {
            WCFieldCateID cate = WSField.GetCateID(fid);
            // Categories from User_Define through User_Define15 are named from custom names or
            // from a numbered generic label; all other categories use their own category name.
            if (cate >= WCFieldCateID.User_Define && cate <= WCFieldCateID.User_Define15)
            {
                if (bUserDefined)
                {
                    // When bUserDefined is true, a custom name registered for this exact field ID
                    // takes priority over the numbered generic label.
                    foreach (WDUserdefineName userdefindName in m_rUserDefine)
                    {
                        if (userdefindName.fID == fid)
                            return userdefindName.strName;
                    }
                }

                string strCateName = CateName(WCFieldCateID.User_Define);
                // The sequence is the category's offset from User_Define. Offset 0 gives the bare
                // generic name, and offset 2 gives the name followed by 3.
                int nSeq = (int)WSField.GetCateID(fid) - (int)WCFieldCateID.User_Define;
                if (strCateName != null && strCateName.Length > 0)
                {
                    //名稱對照表(extend function) 判斷是否為亞洲語系
                    if (GetGlobalX().IsAsia == true)
                    {
                        if (nSeq > 0)
                            return String.Format("{0}{1}", strCateName, nSeq + 1);
                        else
                            return strCateName;
                    }
                    else
                    {
                        if (nSeq > 0)
                            return String.Format("{0} {1}", strCateName, nSeq + 1);
                        else
                            return strCateName;
                    }
                }
                else
                    return "";
            }
            else
            {
                // For ordinary fields the number comes from the field's sequence within its
                // category. Sequence 0 shows the plain category name, and sequence 1 appends 2.
                int nSeq = WSField.GetFieldSeq(fid);
                string strCateName = CateName(cate);
                if (strCateName != null && strCateName.Length > 0)
                {
                    //名稱對照表(extend function) 判斷是否為亞洲語系
                    if (GetGlobalX().IsAsia == true)
                    {
                        if (nSeq > 0)
                            return String.Format("{0}{1}", strCateName, nSeq + 1);
                        else
                            return strCateName;
                    }
                    else
                    {
                        if (nSeq > 0)
                            return String.Format("{0} {1}", strCateName, nSeq + 1);
                        else
                            return strCateName;
                    }
                }
                else
                    return "";
            }
        }

        /// <summary>
        /// Counts the defined SHARE_GROUP values rather than the groups in use.
        /// </summary>
        public int GroupCount { get { return Enum.GetValues(typeof(SHARE_GROUP)).Length; } }

        public string GroupName(SHARE_GROUP sg)
        {
            try
            {
                // Uses the share group's member name as the lookup key.
                MLG_WSBCARDFIELD.strID ID = MLG_WSBCARDFIELD.GetIDByString(sg.ToString());
                return FindName(ID);
            }
            catch (Exception e)
            {
                return "";
            }
        }

        public string PIMFullName(APPID appid)
        {
            // Builds the key "PIM_" plus the upper-cased APPID name plus "_FULLNAME", so a member
            // named Abc becomes "PIM_ABC_FULLNAME".
            string strName = appid.ToString();
            strName = strName.ToUpper();
            strName = "PIM_" + strName + "_FULLNAME";

            try
            {
                MLG_WSBCARDFIELD.strID ID = MLG_WSBCARDFIELD.GetIDByString(strName);
                return FindName(ID);
            }
            catch (Exception e)
            {
                return "";
            }
        }

        public string PIMShortName(APPID appid)
        {
            // Follows the same key pattern as PIMFullName but with the "_SHORTNAME" suffix, so a
            // member named Abc becomes "PIM_ABC_SHORTNAME".
            string strName = appid.ToString();
            strName = strName.ToUpper();
            strName = "PIM_" + strName + "_SHORTNAME";

            try
            {
                MLG_WSBCARDFIELD.strID ID = MLG_WSBCARDFIELD.GetIDByString(strName);
                return FindName(ID);
            }
            catch (Exception e)
            {
                return "";
            }
        }
    }
}
