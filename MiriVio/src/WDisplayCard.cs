/*
 * Resolves localized display names for card fields, categories, share groups, labels and export
 * applications, and builds the category lists used to show a card and to offer spreadsheet import.
 * Names live in m_rList as ID and string pairs, filled by AddField and changed by UpdateField.
 * Every lookup turns an enum member's name into an MLG_WSBCARDFIELD.strID through GetIDByString,
 * then searches m_rList with FindName, and returns an empty string when nothing matches or the
 * lookup throws. Init must run before the category lists are read. AddUserDefine should follow
 * Init, because Init clears the card category list.
 */
using System;
using System.Collections.Generic;

namespace MiriVio
{
    public class WDisplayCard
    {
        public WDisplayCard()
        {
        }

        /// <summary>
        /// Number of categories now in the card list, which bounds the index passed to Cate.
        /// </summary>
        public int CountCate
        {
            get { return m_rCateList.Count; }
        }

        /// <summary>
        /// Number of categories in the import list, which bounds the index passed to CSVImportCate.
        /// </summary>
        public int CountCSVImportCate
        {
            get { return m_rCSVImportCateList.Count; }
        }

        /// <summary>
        /// Counts every member of the strID enumeration, so valid indexes for GetFieldAt run from 0
        /// to FieldCount - 1.
        /// </summary>
        public int FieldCount
        {
            get
            {
                Array allRows = Enum.GetValues(typeof(MLG_WSBCARDFIELD.strID));
                return allRows.Length;
            }
        }

        /// <summary>
        /// Counts SHARE_GROUP members including SG_NONE, which gives 15 with the members declared
        /// in globaltype.cs.
        /// </summary>
        public int GroupCount
        {
            get
            {
                Array allRows = Enum.GetValues(typeof(SHARE_GROUP));
                return allRows.Length;
            }
        }

        /// <summary>
        /// Appends without checking for an existing ID. FindName returns the first entry with a
        /// matching ID, while UpdateField rewrites every match.
        /// </summary>
        public void AddField(MLG_WSBCARDFIELD.strID ID, string strName)
        {
			WDFieldName name = new WDFieldName();
			name.ID = ID;
			name.strName = strName;
			m_rList.Add(name);
        }

        /// <summary>
        /// The enum member's name is the lookup key, so renaming an AddressSearchKernel member
        /// changes which label is found.
        /// </summary>
        public string AddressSearchKernelName(XGlobalStorage.AddressSearchKernel ask)
        {
            try
            {
                string strName = ask.ToString();
                MLG_WSBCARDFIELD.strID ID = MLG_WSBCARDFIELD.GetIDByString(strName);
                return FindName(ID);
            }
            catch (Exception e)
            {
                // Any exception from the lookup is logged and becomes an empty label, so lookup
                // failures reach callers as an empty string.
                WSBUtility.WSLog.WriteLog(XGlobalStorage.GetGlobalX().EnvirObj,"WSysCard",WSBUtility.LOG_LEVEL.ERROR, "LabelName" + e.Message); 
                return "";
            }
        }

        public string AddrName(AddrID addID)
        {
            try
            {
                // Starts at 0 so that an AddrID the switch does not handle, such as an integer
                // outside 1..6 cast to AddrID, falls through to the empty result below.
                MLG_WSBCARDFIELD.strID ID = 0;
                switch (addID)
                {
                    case AddrID.ADDR_CITY:
                        ID = MLG_WSBCARDFIELD.strID.City;
                        break;
                    case AddrID.ADDR_COUNTRY:
                        ID = MLG_WSBCARDFIELD.strID.Country;
                        break;
                    case AddrID.ADDR_STATE:
                        ID = MLG_WSBCARDFIELD.strID.State;
                        break;
                    case AddrID.ADDR_ZIP:
                        ID = MLG_WSBCARDFIELD.strID.Zip;
                        break;
                    case AddrID.ADDR_STREET:
                        ID = MLG_WSBCARDFIELD.strID.Street;
                        break;
                    case AddrID.ADDR_DISTRICT:
                        ID = MLG_WSBCARDFIELD.strID.DISTRICT;
                        break;
                }

                if (ID != 0)
                {
                    return FindName(ID);
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                WSBUtility.WSLog.WriteLog(XGlobalStorage.GetGlobalX().EnvirObj,"WSysCard",WSBUtility.LOG_LEVEL.ERROR, "UpdateField" + e.Message); 
                return "";
            }
        }

		/// <summary>
		/// Records the custom label for FieldName and adds the field's category to the card list.
		/// Call it after Init, since Init clears that list. Adding the same field twice appends two
		/// labels and two categories.
		/// </summary>
		public void AddUserDefine(WCFieldID fID,string strName)
		{
			WDUserdefineName uDefine = new WDUserdefineName();
			uDefine.fID = fID;
            uDefine.strName = strName;
            // 記錄
            m_rUserDefine.Add(uDefine);

            // 新增欄位與欄位類別之間對應
            m_rCateList.Add(WSField.GetCateID(fID));
		}

		/// <summary>
		/// Indexes m_rCateList directly, so an index outside 0..CountCate - 1 throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public WCFieldCateID Cate(int nIdx)
		{
			return m_rCateList[nIdx];
		}

		/// <summary>
		/// 根據cateID傳Name 
		/// </summary>
		/// <param name="CFID"></param>
		/// <returns></returns>
		public string CateName(WCFieldCateID CFID)
		{
			try
			{
				string strName = CFID.ToString();
				MLG_WSBCARDFIELD.strID ID = MLG_WSBCARDFIELD.GetIDByString(strName);

				// Only positive IDs are looked up. Zero or a negative ID gives an empty name
				// without searching m_rList.
				if (ID > 0)
				{
					return FindName(ID);
				}
				else
				{
					return "";
				}
			}
			catch (Exception e)
			{
				WSBUtility.WSLog.WriteLog(XGlobalStorage.GetGlobalX().EnvirObj,"WSysCard",WSBUtility.LOG_LEVEL.ERROR, "CateName" + e.Message); 
				return "";
			}
		}

        /// <summary>
        /// 清除已存在的 User Define 資料及取消與欄位之間的對應( 制定卡片時使用 )
        /// </summary>
		public void ClearUserDefine()
		{
            m_rUserDefine.Clear();

            // 取消與欄位之間對應
            for (int i = m_rCateList.Count - 1; i >= 0; i--)
            {
                // The loop walks from the end so that RemoveAt never shifts an entry that has not
                // been checked yet. Categories from other share groups stay in place and keep
                // their order.
                if (WSCard.GetShareGroupByCateID(m_rCateList[i]) == SHARE_GROUP.SG_USERDEFINE)
                {
                    m_rCateList.RemoveAt(i);
                }
            }
		}

		/// <summary>
		/// Indexes the import list directly, so an index outside 0..CountCSVImportCate - 1 throws.
		/// </summary>
		public WCFieldCateID CSVImportCate(int nIdx)
		{
			return m_rCSVImportCateList[nIdx];
		}

		/// <summary>
		/// For user-defined categories, a custom label stored by AddUserDefine wins when
		/// bUserDefined is true. Otherwise the User_Define category name gets a sequence suffix.
		/// Other fields use their own category name plus WSField.GetFieldSeq. A sequence of 0 adds
		/// nothing and a sequence of n adds n + 1, joined directly in Asian layouts and with a
		/// space elsewhere.
		/// </summary>
		public string FieldName(WCFieldID fid, bool bUserDefined = true)
		{
			WCFieldCateID CID = WSField.GetCateID(fid);
			//是User_Define之類的欄位
			if (CID >= WCFieldCateID.User_Define && CID <= WCFieldCateID.User_Define15) 
			{
				if (bUserDefined)
				{
					foreach (WDUserdefineName uName in m_rUserDefine)
					{
						if (uName.fID == fid)
                        {
							return uName.strName;
                        }
                    }
				}

				string strName = CateName(WCFieldCateID.User_Define);
				// Counts from User_Define. A field whose category is two above it gives nSeq 2, so
				// a base name "Custom" becomes "Custom3" in Asian layouts and "Custom 3"
				// elsewhere.
				int nSeq = (int)WSField.GetCateID(fid) - (int)WCFieldCateID.User_Define;
				// An empty base name returns an empty string rather than a bare number.
				if (strName != null && strName.Length > 0)
                {
					if (GetGlobalX().IsAsia)
                    {
						if (nSeq > 0)
                        {
							return strName + (nSeq + 1).ToString();
                        }
						return strName;
                    }
                    
                    if (nSeq > 0)
                    {
						return strName + " " + (nSeq + 1).ToString();
                    }
					return strName;
                }
				else
                {
					return "";
                }
			}
            // 其餘非User_Define的欄位
			int nSeqInList = WSField.GetFieldSeq(fid);
			
			// nSeqInList tells repeated fields of one category apart: 0 keeps the plain name, and
			// 1 turns "Phone" into "Phone2" or "Phone 2".
			string pstrName = CateName(CID);
			if (pstrName != null && pstrName.Length > 0)
            {
				if (GetGlobalX().IsAsia)
                {
					if (nSeqInList > 0)
                    {
						return pstrName + (nSeqInList + 1).ToString();	
                    }
					return pstrName;
                }
               
                if (nSeqInList > 0)
                {
					return pstrName + " " + (nSeqInList + 1).ToString();	
                }
				return pstrName;
            }
			else
            {
				return "";
            }
		}

		/// <summary>
		/// Copies matching categories into a new list, in card-list order. Callers may change the
		/// result without touching m_rCateList, and an unused group yields an empty list.
		/// </summary>
		public List<WCFieldCateID> GetCatesByGroup(SHARE_GROUP sg)
		{
            List<WCFieldCateID> Vary = new List<WCFieldCateID>();

            foreach (WCFieldCateID v in m_rCateList)
            {
                if (WSCard.GetShareGroupByCateID(v) == sg)
                {
                    Vary.Add(v);
                }
            }

            return Vary;
		}

		public MLG_WSBCARDFIELD.strID GetFieldAt(int nIdx)
		{
			// Position nIdx counts through the members sorted by value, as Enum.GetValues returns
			// them, not through declaration order. An index of FieldCount or more throws.
			return (MLG_WSBCARDFIELD.strID)Enum.GetValues(typeof(MLG_WSBCARDFIELD.strID)).GetValue(nIdx);
		}

		public string GroupName(SHARE_GROUP sg)
		{
			try
			{
				string strName = sg.ToString();
				MLG_WSBCARDFIELD.strID ID = MLG_WSBCARDFIELD.GetIDByString(strName);

                // Unlike most other lookups here, failures are swallowed without logging.
                return FindName(ID);
			}
			catch
			{
				return "";
			}
		}

        /// <summary>
        /// Rebuilds both category lists from the current global display settings, so calling it
        /// again after those settings change updates the lists. It also discards categories added
        /// by AddUserDefine.
        /// </summary>
        public void Init()
        {
            m_rCateList.Clear();

            int nCateCnt = Enum.GetValues(typeof(WCFieldCateID)).Length;
            for (int i = 0; i < nCateCnt; i++)
            {
                // Categories arrive in the order Enum.GetValues returns them. Any category the
                // switch does not name, such as Prefix, Suffix, Other_TEL, Other_Date or the
                // User_Define range, is left out of the card list.
                WCFieldCateID cateID = (WCFieldCateID)Enum.GetValues(typeof(WCFieldCateID)).GetValue(i);
                switch (cateID)
                {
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
                    case WCFieldCateID.Office_FAX:
                    case WCFieldCateID.Home_FAX:
                    case WCFieldCateID.Mobile:
                    case WCFieldCateID.Pager:
                    case WCFieldCateID.Office_Email:
                    case WCFieldCateID.Home_Email:
                    case WCFieldCateID.Other_Email:
                    case WCFieldCateID.Office_Web:
                    case WCFieldCateID.Home_Web:
                    case WCFieldCateID.Other_Web:
                    case WCFieldCateID.Working_Web:
                    case WCFieldCateID.Msn:
                    case WCFieldCateID.Skype:
                    case WCFieldCateID.User_Custom_Head:
                    case WCFieldCateID.User_Custom_Content:
                    case WCFieldCateID.Nick_Name:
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

                    case WCFieldCateID.Twitter:
                    case WCFieldCateID.Facebook:
                    case WCFieldCateID.Flicker:
                    case WCFieldCateID.LinkedIn:
                    case WCFieldCateID.Myspace:

                    case WCFieldCateID.HomePage:
                    case WCFieldCateID.Blog:
                    case WCFieldCateID.PersonInfo:
						m_rCateList.Add(cateID);
                        break;
                    
                    // These categories appear only when the matching global option is on. The
                    // phonetic name parts accept either the Korean or the Japanese option, while
                    // Pronu_Company needs the Japanese one.
                    case WCFieldCateID.Middle_Name:
                        if (GetGlobalX().IsDisplayMiddleName)
                            m_rCateList.Add(cateID);
                        break;
                    case WCFieldCateID.Corpate_Number:
                        if (GetGlobalX().IsDislpayCorpateNum)
                            m_rCateList.Add(cateID);
                        break;
                    case WCFieldCateID.Pronu_Company:
                        if (GetGlobalX().IsDisplayJapanPhonetic)
                            m_rCateList.Add(cateID);
                        break;
                    case WCFieldCateID.Pronu_First_Name:
                    case WCFieldCateID.Pronu_Last_Name:
                    case WCFieldCateID.Pronu_Name:
                        if( GetGlobalX().IsDisplayKoreanPhonetic || GetGlobalX().IsDisplayJapanPhonetic)
						    m_rCateList.Add(cateID);
                        break;
                }
            }

            // The import list is written out by hand, so its order is the order offered for
            // import. It includes Prefix, Suffix, Other_TEL and Other_Date, which the card list
            // omits, and its optional entries follow the same global options as above.
            m_rCSVImportCateList.Clear();
            m_rCSVImportCateList.Add(WCFieldCateID.Name);
            m_rCSVImportCateList.Add(WCFieldCateID.First_Name);
            if (GetGlobalX().IsDisplayMiddleName)
                m_rCSVImportCateList.Add(WCFieldCateID.Middle_Name);
            m_rCSVImportCateList.Add(WCFieldCateID.Last_Name);
            if(GetGlobalX().IsDisplayKoreanPhonetic || GetGlobalX().IsDisplayJapanPhonetic)
            {
                m_rCSVImportCateList.Add(WCFieldCateID.Pronu_First_Name);
                m_rCSVImportCateList.Add(WCFieldCateID.Pronu_Last_Name);
            }
            m_rCSVImportCateList.Add(WCFieldCateID.Prefix);
            m_rCSVImportCateList.Add(WCFieldCateID.Suffix);
            m_rCSVImportCateList.Add(WCFieldCateID.Company);
            if(GetGlobalX().IsDisplayJapanPhonetic)
                m_rCSVImportCateList.Add(WCFieldCateID.Pronu_Company);
            m_rCSVImportCateList.Add(WCFieldCateID.Department);
            m_rCSVImportCateList.Add(WCFieldCateID.Position);
            m_rCSVImportCateList.Add(WCFieldCateID.CategoryID);
            m_rCSVImportCateList.Add(WCFieldCateID.Office_TEL);
            m_rCSVImportCateList.Add(WCFieldCateID.Home_TEL);
            m_rCSVImportCateList.Add(WCFieldCateID.Company_Main_TEL);
            m_rCSVImportCateList.Add(WCFieldCateID.Office_FAX);
            m_rCSVImportCateList.Add(WCFieldCateID.Home_FAX);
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
            m_rCSVImportCateList.Add(WCFieldCateID.Mdy_Time);
            m_rCSVImportCateList.Add(WCFieldCateID.Crt_Time);
        }

		/// <summary>
		/// 取得索引名稱
		/// </summary>
		/// <param name="lID"></param>
		/// <returns></returns>
		public string LabelName(WCLabelID lID)
		{
			try
			{
				string strName = lID.ToString();
				MLG_WSBCARDFIELD.strID ID = MLG_WSBCARDFIELD.GetIDByString(strName);

                return FindName(ID);
			}
			catch (Exception e)
			{
				WSBUtility.WSLog.WriteLog(XGlobalStorage.GetGlobalX().EnvirObj,"WSysCard",WSBUtility.LOG_LEVEL.ERROR, "LabelName" + e.Message); 
				return "";
			}
		}

		/// <summary>
		/// Builds the key from the upper-cased APPID name, so APPID.WindowsContact looks up
		/// "PIM_WINDOWSCONTACT_FULLNAME". An undefined value such as (APPID)3 formats as "3" and
		/// gives "PIM_3_FULLNAME".
		/// </summary>
		public string PIMFullName(APPID appid)
		{
			string strName = appid.ToString();
			strName = strName.ToUpper();
			strName = "PIM_" + strName + "_FULLNAME";
			try
			{
				MLG_WSBCARDFIELD.strID ID = MLG_WSBCARDFIELD.GetIDByString(strName);

                return FindName(ID);
			}
			catch
			{
				return "";
			}
		}

		/// <summary>
		/// Same key scheme as PIMFullName with a _SHORTNAME suffix, so APPID.CSV gives
		/// "PIM_CSV_SHORTNAME".
		/// </summary>
		public string PIMShortName(APPID appid)
		{
			string strName = appid.ToString();
			strName = strName.ToUpper();
			strName = "PIM_" + strName + "_SHORTNAME";
			try
			{
				MLG_WSBCARDFIELD.strID ID = MLG_WSBCARDFIELD.GetIDByString(strName);
				return FindName(ID);
			}
			catch
			{
				return "";
			}
		}

		/// <summary>
		/// 對應繁體中文，時修顯示訊息用
		/// 取得擴充索引名稱。
		/// </summary>
		/// <param name="lID"></param>
		/// <returns></returns>
		public string SimpExtendLabelName(WCLabelID lID)
		{
			try
			{
				string strName = lID.ToString();
				// A WCLabelID member X is looked up as "SIMP_EXTEND_X", a separate entry from the
				// plain key and the SIMP_ key.
				strName = "SIMP_EXTEND_" + strName;
				MLG_WSBCARDFIELD.strID ID = MLG_WSBCARDFIELD.GetIDByString(strName);

                return FindName(ID);
			}
			catch (Exception e)
			{
				WSBUtility.WSLog.WriteLog(XGlobalStorage.GetGlobalX().EnvirObj,"WSysCard",WSBUtility.LOG_LEVEL.ERROR, "SimpExtendLabelName" + e.Message); 
				return "";
			}
		}

		/// <summary>
		/// 對應繁體中文，時修顯示訊息用
		/// </summary>
		/// <param name="lID"></param>
		/// <returns></returns>
		public string SimpLabelName(WCLabelID lID)
		{
			try
			{
				string strName = lID.ToString();
				// A WCLabelID member X is looked up as "SIMP_X", kept apart from the name
				// LabelName finds for the same member.
				strName = "SIMP_"+ strName;
				MLG_WSBCARDFIELD.strID ID = MLG_WSBCARDFIELD.GetIDByString(strName);

                return FindName(ID);
			}
			catch (Exception e)
			{
				WSBUtility.WSLog.WriteLog(XGlobalStorage.GetGlobalX().EnvirObj,"WSysCard",WSBUtility.LOG_LEVEL.ERROR, "SimpLabelName" + e.Message); 
				return "";
			}
		}

		/// <summary>
		/// 非常態的欄位名稱
		/// </summary>
		/// <param name="nCate"></param>
		/// <returns></returns>
		public string SpecCateName(WCSpecCate nCate)
		{
			try
			{
				// WCSpecCate names share the strID key space with the other enums, so a member
				// whose name matches another enum's member resolves to the same label.
				string strName = nCate.ToString();
				MLG_WSBCARDFIELD.strID ID = MLG_WSBCARDFIELD.GetIDByString(strName);

                return FindName(ID);
			}
			catch (Exception e)
			{
				WSBUtility.WSLog.WriteLog(XGlobalStorage.GetGlobalX().EnvirObj,"WSysCard",WSBUtility.LOG_LEVEL.ERROR, "SpecCateName" + e.Message); 
				return "";
			}
		}

		/// <summary>
		/// Changes every entry with this ID but adds nothing when none exists, so a name must first
		/// be registered with AddField before it can be updated.
		/// </summary>
		public void UpdateField(MLG_WSBCARDFIELD.strID ID,string strName)
		{
			try
			{
				foreach (WDFieldName name in m_rList)
				{
                    if (ID == name.ID)
                    {
                        name.strName = strName;
                    }
				}
			}
			catch (Exception e)
			{
				WSBUtility.WSLog.WriteLog(XGlobalStorage.GetGlobalX().EnvirObj,"WSysCard",WSBUtility.LOG_LEVEL.ERROR, "UpdateField" + e.Message); 
			}
		}

        /// <summary>
        /// Linear search that returns the first match. An unregistered ID gives an empty string,
        /// which the public lookups pass on unchanged.
        /// </summary>
        private string FindName(MLG_WSBCARDFIELD.strID id)
        {
            foreach (WDFieldName name in m_rList)
            {
                if (name.ID == id)
                {
                    return name.strName;
                }
            }
            return "";
        }

        /// <summary>
        /// Reads the global settings on every call, so display options are taken at the moment Init
        /// or FieldName runs.
        /// </summary>
        private XGlobalStorage GetGlobalX()
        {
            return XGlobalStorage.GetGlobalX();
        }

        /// <summary>
        /// Categories shown on a card. Init fills it, AddUserDefine extends it, and ClearUserDefine
        /// removes its SG_USERDEFINE entries.
        /// </summary>
        private List<WCFieldCateID> m_rCateList = new List<WCFieldCateID>();
        /// <summary>
        /// Categories offered for spreadsheet import. In this class only Init changes it.
        /// </summary>
        private List<WCFieldCateID> m_rCSVImportCateList = new List<WCFieldCateID>();
        /// <summary>
        /// Localized names keyed by strID, and the source for every name lookup through FindName.
        /// </summary>
        private List<WDFieldName> m_rList = new List<WDFieldName>();
        /// <summary>
        /// Custom labels for user-defined fields, searched first by FieldName.
        /// </summary>
        private List<WDUserdefineName> m_rUserDefine = new List<WDUserdefineName>();
	}

	/// <summary>
	/// Pairs a user-defined field with the label given to it, which FieldName returns in place of
	/// the numbered default.
	/// </summary>
	public class WDUserdefineName
	{
		public WCFieldID	fID;
		public string		strName;
	}
}
