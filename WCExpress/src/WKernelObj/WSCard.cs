/*
 * Holds one scanned business card as a set of typed field groups: names, organizations, phones,
 * e-mail, web, messaging, addresses, dates, user-defined fields, custom head/content pairs, a
 * normal-field bag and the picture-file group. GetShareGroupByCateID maps every field id's
 * category to one group, and SetField, GetField, RemoveFieldByFieldID and GetAllFieldID all
 * dispatch through that one table. Merge, split, replace and clone are built from group-level
 * calls plus UpdateImage, and most of them end in FinialCard, which compacts the groups and
 * recomputes the side type from the picture paths that remain. Recognition results arrive through
 * AddFieldFromRecog and the V6 adders. PackExtraInfo flattens their per-field binary data into one
 * string and RestoreExtraInfo reverses it. GetImagePixel normalizes a picture file and writes its
 * thumbnail and size-capped copy.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Drawing.Imaging;

using System.Text;


using System.Windows.Media.Imaging;

using System.Drawing;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using WKernelObj.board.razor;
using System.ComponentModel;

namespace WKernelObj
{
    /// <summary>
    /// Serialization runs through GetObjectData and the SerializationInfo constructor, so only the
    /// groups written there survive a BinaryFormatter round trip. Plain members such as
    /// IsTheSameCard, the check flag, IsFliped and IsVisibleForPhotoView come back at their
    /// defaults, and Clone depends on this.
    /// </summary>
    [Serializable]
    public class WSCard : WSCardBase, IComparable, ISerializable, INotifyPropertyChanged
    {
        /// <summary>
        /// Not part of the serialized data, so a card produced by Clone always starts with this
        /// flag false.
        /// </summary>
        public bool IsTheSameCard;
        /// <summary>
        /// Backing store for IsCheck. It is not serialized, so clones start unchecked.
        /// </summary>
        private bool m_bChcek;
        /// <summary>
        /// Decides whether IsValidate accepts the card and whether InitBasicField stamps times.
        /// GetObjectData writes it, but the deserializing constructor does not read it back, so a
        /// clone starts with the enum's default value.
        /// </summary>
        private CARD_USE_FOR m_stUserFor;
        /// <summary>
        /// Byte size above which GetImagePixel re-encodes the Google-named copy at reduced JPEG
        /// quality instead of copying the file as is; 153600 is 150 × 1024.
        /// </summary>
        private const int GOOGLEIMGMAXSIZE = 153600;

        /// <summary>
        /// Chains to the parameterless constructor first, so every group and the basic fields exist
        /// before the label, category, status, side type and create type are written into them.
        /// </summary>
        public WSCard(string stCateID, WCLabelID nLabelID, CARD_STATUS css, CARD_SIDE_TYPE cst, CARD_CREATE_TYPE cct)
            : this()
        {
            LabelID = nLabelID;
            // A null or empty category id adds no category, so the card starts with an empty
            // Category list.
            if (stCateID != null && stCateID.Length > 0)
            {
                Category.AddCate(stCateID, null);
            }
            CardStauts = css;
            CardSideType = cst;
            CreateType = cct;
            nDefaultMail = -1;
        }
        /// <summary>
        /// Builds every field group empty, with capacities that match GetFieldCateMaxCount: 4 name
        /// slots, 6 organizations, 16 user-defined, 16 custom groups and 7 picture fields. The
        /// normal bag gets -1, the same value that table returns for SG_NORMAL.
        /// </summary>
        public WSCard()
        {
            m_gsPhone = new WSGroupShare(SHARE_GROUP.SG_PHONE, SHARE_GROUP_MAX_COUNT.SGMC_PHONE);
            m_gsEmail = new WSGroupShare(SHARE_GROUP.SG_EMAIL, SHARE_GROUP_MAX_COUNT.SGMC_ADDRESS);
            m_gsWeb = new WSGroupShare(SHARE_GROUP.SG_WEB, SHARE_GROUP_MAX_COUNT.SGMC_ADDRESS);
            m_gsIms = new WSGroupShare(SHARE_GROUP.SG_IMS, SHARE_GROUP_MAX_COUNT.SGMC_IMS);
            m_gsAddr = new WSGroupShare(SHARE_GROUP.SG_ADDRESS, SHARE_GROUP_MAX_COUNT.SGMC_ADDRESS);
            m_gsDate = new WSGroupShare(SHARE_GROUP.SG_DATE, SHARE_GROUP_MAX_COUNT.SGMC_NAME);
            m_rNormalField = new WSMultiField(-1);
            m_NameGroups = new WSGroups<WSNameGroup>(4);
            m_nOrganizations = new WSGroups<WSOrgianGroup>(6);
            // A separate single-slot field. GetShareGroupByCateID routes Nick_Name to SG_NORMAL,
            // so GetField, SetField and the NickName property use m_rNormalField and never this
            // object. GetAllFieldID and ClearField still include it.
            m_NickName = new WSMultiField(1, WCFieldCateID.Nick_Name);
            m_UserDefine = new WSMultiField(16);
            m_UserCustomGroups = new WSGroups<WSUserCustomGroup>(16);
            m_gsCate = new WSCateField();
            m_gfPic = new WSMultiField(7);
            // Must run after the groups are built, because it writes each basic field through
            // SetField, and SetField dispatches into those groups.
            InitBasicField(true, true);
            nDefaultMail = -1;
        }

        #region INotifyPropertyChanged members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached. A card with no bound view pays
        /// nothing for IsCheck changes.
        /// </summary>
        protected void Notify(string propName)
        {
            if (this.PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
        #endregion

        #region
        /// <summary>
        /// Read from the shared global store on every call, so all cards compare on the same field
        /// and a change to the global setting affects the next sort.
        /// </summary>
        public WCFieldID SortField
        {
            get { return XGlobalStorage.GetGlobalX().SortField; }
        }

        public bool IsVisibleForPhotoView { get; set; }

        #region ischeck
        /// <summary>
        /// The setter always raises a change notification, even when the value is unchanged, so
        /// bound WPF check boxes refresh on every assignment.
        /// </summary>
        public bool IsCheck
        {
            get{return m_bChcek;}
            set { m_bChcek = value; Notify("IsCheck"); }
        }
        #endregion

        /// <summary>
        /// Compares two cards category by category, in each card's own category order. Each id is
        /// turned into a display name through rCate, and the first position where the names differ
        /// decides. A null rCate makes the cards equal.
        /// </summary>
        public static int CompareCategory(WSCard seleCard, WSCard otherCard, List<CategoryX> rCate)
        {
            int seq = 0;
            if (rCate == null)
                return seq;

            // No upper bound in the header. The loop ends when one position differs or when both
            // names are empty, and an id missing from rCate counts as an empty name.
            for (int i = 0; ; i++)
            {
                string seleCatName = "";
                string otherCatName = "";
                if (i < seleCard.Category.Count)
                {
                    foreach (CategoryX cx in rCate)
                    {
                        if (cx.CategoryID == seleCard.Category[i].ID)
                        {
                            seleCatName = cx.CategoryName;
                            break;
                        }
                    }
                }
                if (i < otherCard.Category.Count)
                {
                    foreach (CategoryX cx in rCate)
                    {
                        if (cx.CategoryID == otherCard.Category[i].ID)
                        {
                            otherCatName = cx.CategoryName;
                            break;
                        }
                    }
                }
                // Example: card A has categories [Work, Clients] and card B has [Work]. Position 0
                // compares Work with Work and gives 0. Position 1 compares Clients with an empty
                // name and gives 1, so B sorts before A.
                seq = ComparetoEx(seleCatName, otherCatName);
                if (seq != 0)
                    break;
                if (string.IsNullOrEmpty(seleCatName) && string.IsNullOrEmpty(otherCatName))
                    break;
            }
            return seq;
        }

        /// <summary>
        /// Sort key for list sorting. The global SortField picks a name slot, the category list, or
        /// any other field. Dates compare as DateTime values and everything else uses ComparetoEx.
        /// </summary>
        public int CompareTo(object obj)
        {
            // The as-cast yields null both for a non-card and for a null argument, and both cases
            // reach the ArgumentException below.
            WSCard other = obj as WSCard ;
            
            if (other!= null)
            {
                WCFieldCateID sortID = WSField.GetCateID(SortField);
                switch (sortID)
                {
                    case WCFieldCateID.Name:
                        {
                            string seleName = "";
                            string otherName = "";
                            // The sequence part of SortField chooses which name slot to compare. A
                            // card with fewer name slots, or a null name, compares as an empty
                            // string and therefore sorts first.
                            int nseq = WSField.GetFieldSeq(SortField);
                            if (nseq < this.Name.Count)
                            {
                                if (this.Name[nseq].Name != null)
                                    seleName = this.Name[nseq].Name;
                            }
                            if (nseq < other.Name.Count)
                            {
                                if (other.Name[nseq].Name != null)
                                    otherName = other.Name[nseq].Name;
                            }
                            return ComparetoEx(seleName, otherName);
                        }
                    case WCFieldCateID.CategoryID:
                        {
                            // Compares the whole joined category-name string, not category by
                            // category as CompareCategory does.
                            return ComparetoEx(this.Category.ToNameString(), other.Category.ToNameString());
                        }
                    default:
                        {
                            // Either card may lack the sort field. When both lack it, the code
                            // breaks out of the switch and returns 0.
                            WSField self = GetField(SortField);
                            WSField wother = other.GetField(SortField);
                            if (self != null || wother != null)
                            {
                                // Whether to compare as dates is decided from this card's field
                                // when present, otherwise from the other card's. The two cards are
                                // never checked for matching content types.
                                bool bDateTime = false; 
                                if (self != null)
                                {
                                    if (self.GetContentType() == FIELD_CONTENT_TYPE.FCT_DATETIME || self.GetContentType() == FIELD_CONTENT_TYPE.FCT_DATE)
                                        bDateTime = true;
                                }
                                else if (wother != null)
                                {
                                    if (wother.GetContentType() == FIELD_CONTENT_TYPE.FCT_DATETIME || wother.GetContentType() == FIELD_CONTENT_TYPE.FCT_DATE)
                                        bDateTime = true;
                                }

                                if (bDateTime)
                                {
                                    DateTime sdt;
                                    DateTime odt;
                                    // A missing date becomes tick 0, so in ascending order cards
                                    // without the date come before every dated card.
                                    if (self != null)
                                        sdt = self.ToDateTimeValue();
                                    else
                                        sdt = new DateTime(0);

                                    if (wother != null)
                                        odt = wother.ToDateTimeValue();
                                    else
                                        odt = new DateTime(0);
                                    return sdt.CompareTo(odt);

                                }
                                else
                                {
                                    string sf;
                                    if (self != null)
                                        sf = self.ToString();
                                    else
                                        sf = "";
                                    string osf;
                                    if (wother != null)
                                        osf = wother.ToString();
                                    else
                                        osf = "";
                                    return ComparetoEx(sf, osf);
                                }
                            }
                            break;
                        }
                }
                return 0;
            }
            else
                throw new ArgumentException("Object is not a CompareWSCard");
            
        }
        /// <summary>
        /// Orders two strings: empty or null sorts before any text, then the strings are compared
        /// character by character as UTF-16 code units after lowercasing, and a shared prefix is
        /// settled by length. Example: "abc" against "ABD" becomes "abc" against "abd", and 'c'
        /// (99) is less than 'd' (100), so the result is -1.
        /// </summary>
        private static int ComparetoEx(string Self, string Other)
        {
            if (String.IsNullOrEmpty(Self))
                if (String.IsNullOrEmpty(Other))
                    return 0; //All null values, so are common
                else
                    return -1; //We don't want records containig nulls, so by definiton null is always the smallest string
            else if (String.IsNullOrEmpty(Other))
                return 1;       //And notempty > null

            // The parameterless ToLower uses the current culture, so the case folding, and with it
            // the sort order, can vary with the thread culture.
            Self = Self.ToLower();
            Other = Other.ToLower();

            int BiggerLength;
            // The loop runs only to the shorter length. When one string is a prefix of the other,
            // the length comparison below decides.
            BiggerLength = Math.Min(Self.Length, Other.Length);
            for (int i = 0; i < BiggerLength; i++)
            {
                char selfc = Self[i];
                char otherc = Other[i];
                ushort selfcu = (ushort)selfc;
                ushort othercu = (ushort)otherc;
                if (selfcu > othercu)
                    return 1;
                else if (selfcu < othercu)
                    return -1;
            }
            // Example: "ab" against "abc" matches for two characters, then the shorter "ab"
            // returns -1.
            if (Self.Length > Other.Length)
                return 1;
            else if (Self.Length == Other.Length)
                return 0;
            else
                return -1;
            
        }
        #region for test
        /// <summary>
        /// Joins the three stored index strings with two spaces between them. An absent index field
        /// contributes an empty string through GetFieldString.
        /// </summary>
        public string IndexMark
        {
            get
            {
                return GetFieldString(WCFieldID.Index_FirstName) + "  " + GetFieldString(WCFieldID.Index_LastName) + "  " + GetFieldString(WCFieldID.Index_Company);
            }
        }
        /// <summary>
        /// Two passes: first a non-empty name tied to the front side, then a non-empty name not
        /// linked to any side. Returns null when neither exists, never an empty string.
        /// </summary>
        public string FrontName
        {
            get
            {
                string strret = null;
                if (m_NameGroups.Count > 0)
                {
                    for (int i = 0; i < m_NameGroups.Count; i++)
                    {
                        if (this.Name[i].Name != null && this.Name[i].Name.Length > 0)
                        {
                            if (Name[i].CardSide == CARDSIDE.CS_FRONT)
                                return Name[i].Name;
                        }
                    }
                    for (int i = 0; i < m_NameGroups.Count; i++)
                    {
                        if (this.Name[i].Name != null && this.Name[i].Name.Length > 0)
                        {
                            if (Name[i].CardSide == CARDSIDE.CS_NOLINK)
                                return Name[i].Name;
                        }
                    }
                }
                return strret;
            }

        }
        /// <summary>
        /// The same two-pass search as FrontName, looking for back-side names first and then
        /// unlinked names.
        /// </summary>
        public string BackName
        {
            get
            {
                string strret = null;
                if (m_NameGroups.Count > 0)
                {
                    for (int i = 0; i < m_NameGroups.Count; i++)
                    {
                        if (this.Name[i].Name != null && this.Name[i].Name.Length > 0)
                        {
                            if (Name[i].CardSide == CARDSIDE.CS_BACK)
                                return Name[i].Name;
                        }
                    }
                    for (int i = 0; i < m_NameGroups.Count; i++)
                    {
                        if (this.Name[i].Name != null && this.Name[i].Name.Length > 0)
                        {
                            if (Name[i].CardSide == CARDSIDE.CS_NOLINK)
                                return Name[i].Name;
                        }
                    }
                }
                return strret;
            }
        }
        /// <summary>
        /// Checks only name slot 0. A card whose first slot is blank but whose later slots hold
        /// names still counts as empty.
        /// </summary>
        public bool IsNameEmpty()
        {
            if (m_NameGroups.Count > 0)
            {
                if (!string.IsNullOrEmpty(this.Name[0].Name))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Company1 belongs to the SG_COMPANY category, so GetField reads it from the organization
        /// groups.
        /// </summary>
        public bool IsCompanyEmpty()
        {
            string strCompany = this.GetFieldString(WCFieldID.Company1);
            if (string.IsNullOrEmpty(strCompany))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Display label: the first non-empty name in slot order, otherwise the first organization
        /// whose ToString is non-empty, otherwise "". It never returns null, so MailSentCaption can
        /// concatenate it directly.
        /// </summary>
        public string Tag
        {
            get
            {
                if (m_NameGroups.Count > 0)
                {
                    for (int i = 0; i < m_NameGroups.Count; i++)
                    {
                        if (this.Name[i].Name != null && this.Name[i].Name.Length > 0)
                        {
                            return Name[i].Name;
                        }
                    }
                }
                for (int i = 0; i < m_nOrganizations.Count; i++)
                {
                    string strCom = m_nOrganizations[i].ToString();
                    if (strCom != null && strCom.Length > 0)
                    {
                        return strCom;
                    }
                }
                return "";
            }
        }
        /// <summary>
        /// Builds "Name(Company)" from the first non-empty name and the first non-empty
        /// organization. With only a company the null name concatenates as nothing, giving
        /// "(Acme)". With only a name the result is the bare name, and with neither it is null.
        /// </summary>
        public string TagFull
        {
            get
            {
                string strret = null;
                if (m_NameGroups.Count > 0)
                {
                    for (int i = 0; i < m_NameGroups.Count; i++)
                    {
                        if (this.Name[i].Name != null && this.Name[i].Name.Length > 0)
                        {
                            strret = Name[i].Name;
                            break;
                        }
                    }
                }
                string strret2 = null;
                for (int i = 0; i < m_nOrganizations.Count; i++)
                {
                    strret2 = m_nOrganizations[i].ToString();
                    if (strret2 != null && strret2.Length > 0)
                    {
                        break;
                    }
                }
                if (strret2 != null && strret2.Length > 0)
                    return strret + "(" + strret2 + ")";
                return strret;
            }
        }
        /// <summary>
        /// Concatenates each group's own ToText output. Any separators come from those group
        /// methods, not from here.
        /// </summary>
        public string ToSimpText()
        {
            string strret = "";
            strret += Name.ToText();
            strret += Organization.ToText();
            strret += Phone.ToText();
            strret += Address.ToText();
            return strret;
        }
        public string ToTip
        {
            get
            {
                return ToText();
            }
        }
        /// <summary>
        /// Maps each category id on the card to its name through the global local-category list and
        /// joins the names with a backslash, for example "Work\Clients". Ids not found in the list
        /// are skipped without a placeholder.
        /// </summary>
        public string GetCategoryString()
        {
            List<string> ncat = new List<string>();
            for (int i = 0; i < Category.Count; i++)
            {
                ncat.Add(Category[i].ID);
            }
            string strret = "";
            foreach (string strn in ncat)
            {
                foreach (CategoryX cx in XGlobalStorage.GetGlobalX().vLocalCategoryX)
                {
                    if (cx.CategoryID == strn)
                    {
                        if (strret.Length > 0)
                        {
                            strret = strret + '\\' + cx.CategoryName;
                            break;
                        }
                        else
                        {
                            strret = cx.CategoryName;
                            break;
                        }
                    }
                }
            }
            return strret;
        }
        /// <summary>
        /// Renders each requested field on its own CRLF-terminated line. Names and categories get a
        /// "Label: value" line, with the label taken from the global display settings. Other fields
        /// use their own ToText, and fields absent from the card produce no line.
        /// </summary>
        public string ToText(List<WCFieldID> lField)
        {
            string strret = "";
            foreach (WCFieldID nid in lField)
            {
                WCFieldCateID cid = WSField.GetCateID(nid);
                int nseq = WSField.GetFieldSeq(nid);
                switch (cid)
                {
                    case WCFieldCateID.Name:
                        {
                            if (nseq < this.Name.Count)
                            {
                                // A name sequence beyond the number of name slots is skipped
                                // instead of printing an empty line.
                                strret += XGlobalStorage.GetGlobalX().DisplayCard.FieldName(nid, true) + ": " + Name[nseq].Name + "\r\n";
                            }
                            break;
                        }
                    case WCFieldCateID.CategoryID:
                        {
                            strret += XGlobalStorage.GetGlobalX().DisplayCard.FieldName(nid, true) + ": " + GetCategoryString() + "\r\n";
                            break;
                        }
                    default:
                        {
                            WSField wf = GetField(nid);
                            if (wf != null)
                            {
                                strret += wf.ToText() + "\r\n";
                            }
                            break;
                        }
                }
            }
            return strret;
        }
        /// <summary>
        /// Fixed summary: the first name slot, then a set list of office, contact and time fields,
        /// each preceded by CRLF. A field missing from the card is skipped, so the output never has
        /// blank placeholders.
        /// </summary>
        public string ToText()
        {
            string strret = "";
            if (Name.Count > 0)
                strret += Name[0].ToText();
            WSField wf = GetField(WCFieldID.Company1);
            if (wf != null)
                strret = strret + "\r\n" + wf.ToText();
            wf = GetField(WCFieldID.Office_TEL1);
            if (wf != null)
                strret = strret + "\r\n" + wf.ToText();
            wf = GetField(WCFieldID.Office_Email1);
            if (wf != null)
                strret = strret + "\r\n" + wf.ToText();

            wf = GetField(WCFieldID.Department1);
            if (wf != null)
                strret = strret + "\r\n" + wf.ToText();
            wf = GetField(WCFieldID.Position1);
            if (wf != null)
                strret = strret + "\r\n" + wf.ToText();
            wf = GetField(WCFieldID.Office_Address1);
            if (wf != null)
                strret = strret + "\r\n" + wf.ToText();

            wf = GetField(WCFieldID.Office_FAX1);
            if (wf != null)
                strret = strret + "\r\n" + wf.ToText();
            wf = GetField(WCFieldID.Mobile1);
            if (wf != null)
                strret = strret + "\r\n" + wf.ToText();
            wf = GetField(WCFieldID.Office_Web1);
            if (wf != null)
                strret = strret + "\r\n" + wf.ToText();
            
            wf = GetField(WCFieldID.Mdy_Time);
            if (wf != null)
                strret = strret + "\r\n" + wf.ToText();
            wf = GetField(WCFieldID.Crt_Time);
            if (wf != null)
                strret = strret + "\r\n" + wf.ToText();

            // The custom-field text is always appended after one more CRLF, so the result ends
            // with a line break even when there are no custom fields.
            strret = strret + "\r\n" + UserCustom.ToText();

            return strret;
        }
        /// <summary>
        /// Full text dump of every group, followed by the corporate number, messaging, dates and
        /// note. It relies on each group's ToText for its own line breaks.
        /// </summary>
        public string ToTextEx()
        {
            string strret = "";
            strret += Name.ToText();
            strret += Organization.ToText();
            strret += Phone.ToText();
            strret += Address.ToText();
            strret += EMail.ToText();
            strret += Web.ToText();
            strret += m_NickName.ToText();

            WSField wf = this[WCFieldID.Corpate_Number];
            if (wf != null)
            {
                strret = strret + wf.ToText() + "\r\n";
            }
            strret += Ims.ToText();
            strret += Date.ToText();

            wf = this[WCFieldID.Note];
            if (wf != null)
            {
                strret = strret + "\r\n" + wf.ToText();
            }
            return strret;
        }
        #endregion

        /// <summary>
        /// "Tag(address)" for the e-mail currently chosen to send to, or "" when the card has no
        /// e-mail. A default index of -1 or 0 both use the first address.
        /// </summary>
        public string MailSentCaption
        {
            get
            {
                if (MailSentCount > 0)
                {
                    if (nDefaultMail <= 0)
                        return Tag + "(" + this.MailSentByIdx(0) + ")";
                    else
                        return Tag + "(" + this.MailSentByIdx(nDefaultMail) + ")";
                }
                else
                    return "";
                
            }
        }
        /// <summary>
        /// Counts every e-mail slot in the group, including home and other addresses, not only
        /// office ones.
        /// </summary>
        public int MailSentCount
        {
            get
            {
                return m_gsEmail.Count;
            }
        }
        /// <summary>
        /// Reads the e-mail group by position, not by field id, and returns "" when that slot
        /// yields no field.
        /// </summary>
        public string MailSentByIdx(int nIdx)
        {
            WSField wf = m_gsEmail[nIdx];
            if (wf != null)
            {
                return wf.ToString();
            }
            return "";
        }
        /// <summary>
        /// Cycles the chosen send-to address. With three addresses the default index moves -1, 0,
        /// 1, 2, then back to 0. With one address it is pinned to 0, and with none it is left
        /// alone.
        /// </summary>
        public void PlusMailSentIdx()
        {
            if (MailSentCount > 1)
            {
                if (nDefaultMail < MailSentCount - 1)
                {
                    nDefaultMail++;
                }
                else
                {
                    nDefaultMail = 0;
                }
            }
            else if (MailSentCount == 1)
            {
                nDefaultMail = 0;
            }
        }
        /// <summary>
        /// An index outside 0 to MailSentCount - 1 is ignored, so the previous choice stays.
        /// </summary>
        public void SetCurrMailSentIdx(int nIdx)
        {
            if (nIdx < MailSentCount && nIdx >= 0)
            {
                nDefaultMail = nIdx;
            }
        }
        /// <summary>
        /// Same choice rule as MailSentCaption but without the tag: an unset index (-1) or 0
        /// returns the first address.
        /// </summary>
        public string MailSent
        {
            get
            {
                if (MailSentCount > 0)
                {
                    if (nDefaultMail <= 0)
                        return this.MailSentByIdx(0);
                    else
                        return this.MailSentByIdx(nDefaultMail);
                }
                else
                    return "";
            }
        }
        public void RemoveAttmentFile()
        {

        }
        public string GetText()
        {
            return "";
        }
        /// <summary>
        /// Each key carries a "WSCard." prefix and must match the key read in the deserializing
        /// constructor. The name is also what ties data saved earlier to this class, so renaming a
        /// key breaks loading of that data.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext sc)
        {
            info.AddValue("WSCard.m_gsPhone", m_gsPhone);
            info.AddValue("WSCard.m_gsEmail", m_gsEmail);
            info.AddValue("WSCard.m_gsWeb", m_gsWeb);
            info.AddValue("WSCard.m_gsIms", m_gsIms);
            info.AddValue("WSCard.m_gsAddr", m_gsAddr);
            info.AddValue("WSCard.m_gsCate", m_gsCate);
            info.AddValue("WSCard.m_gsDate", m_gsDate);

            info.AddValue("WSCard.m_rNormalField", m_rNormalField);

            info.AddValue("WSCard.m_UserDefine", m_UserDefine);
            info.AddValue("WSCard.m_UserCustomGroups", m_UserCustomGroups);
            info.AddValue("WSCard.m_NickName", m_NickName);
            info.AddValue("WSCard.m_NameGroups", m_NameGroups);
            info.AddValue("WSCard.m_nOrganizations", m_nOrganizations);

            info.AddValue("WSCard.m_stUserFor", m_stUserFor);
            info.AddValue("WSCard.m_gfPic", m_gfPic);
        }
        /// <summary>
        /// Does not chain to the parameterless constructor, so InitBasicField never runs here. The
        /// field initializer still sets nDefaultMail to -1, and the check flag and UserFor take the
        /// type defaults.
        /// </summary>
        public WSCard(SerializationInfo info, StreamingContext ctxt)
        {
            m_gsPhone = (WSGroupShare)info.GetValue("WSCard.m_gsPhone", typeof(WSGroupShare));
            m_gsEmail = (WSGroupShare)info.GetValue("WSCard.m_gsEmail", typeof(WSGroupShare));
            m_gsWeb = (WSGroupShare)info.GetValue("WSCard.m_gsWeb", typeof(WSGroupShare));
            m_gsIms = (WSGroupShare)info.GetValue("WSCard.m_gsIms", typeof(WSGroupShare));
            m_gsAddr = (WSGroupShare)info.GetValue("WSCard.m_gsAddr", typeof(WSGroupShare));
            m_gsCate = (WSCateField)info.GetValue("WSCard.m_gsCate", typeof(WSCateField));
            m_gsDate = (WSGroupShare)info.GetValue("WSCard.m_gsDate", typeof(WSGroupShare));

            m_rNormalField = (WSMultiField)info.GetValue("WSCard.m_rNormalField", typeof(WSMultiField));
            m_UserDefine = (WSMultiField)info.GetValue("WSCard.m_UserDefine", typeof(WSMultiField));
            m_UserCustomGroups = (WSGroups<WSUserCustomGroup>)info.GetValue("WSCard.m_UserCustomGroups", typeof(WSGroups<WSUserCustomGroup>));
            m_NickName = (WSMultiField)info.GetValue("WSCard.m_NickName", typeof(WSMultiField));
            m_NameGroups = (WSGroups<WSNameGroup>)info.GetValue("WSCard.m_NameGroups", typeof(WSGroups<WSNameGroup>));
            m_nOrganizations = (WSGroups<WSOrgianGroup>)info.GetValue("WSCard.m_nOrganizations", typeof(WSGroups<WSOrgianGroup>));
            m_gfPic = (WSMultiField)info.GetValue("WSCard.m_gfPic", typeof(WSMultiField));
        }
        /// <summary>
        /// Copies another card's content over this one while keeping this card's identity. It takes
        /// rCard's non-empty pictures first, then clears non-image fields except Card_ID and
        /// Crt_Time, then copies every listed field except picture names, time stamps, account id
        /// and card id.
        /// </summary>
        public void ReplaceFromCard(WSCard rCard)
        {
            if (rCard.Front_Pic.Length > 0)
            {
                this.UpdateImage(rCard.Front_Pic, WSCard.CardImageType.CIT_FRONT);
            }
            if (rCard.Back_Pic.Length > 0)
            {
                this.UpdateImage(rCard.Back_Pic, WSCard.CardImageType.CIT_BACK);
            }
            if (rCard.Logo.Length > 0)
            {
                this.UpdateImage(rCard.Logo, WSCard.CardImageType.CIT_LOGO);
            }
            // bWithImageField false keeps the picture fields and CardSideType/CardSideLength just
            // updated. bClearID false keeps Card_ID and Crt_Time, which are not copied from rCard.
            this.ClearField(false, false);
            List<WCFieldID> allF = new List<WCFieldID>();
            // GetAllFieldID does not walk the name, organization or custom groups, so those parts
            // of rCard are not copied by this loop.
            rCard.GetAllFieldID(ref allF);
            foreach (WCFieldID n in allF)
            {
                WSField wf = rCard.GetField(n);
                bool bCon = false;
                switch (wf.GetCateID())
                {
                    case WCFieldCateID.Pic_Name:
                    case WCFieldCateID.Logo_Pic_Name:
                    case WCFieldCateID.Mdy_Time:
                    case WCFieldCateID.Crt_Time:
                    case WCFieldCateID.PP_ACNT_ID:
                    case WCFieldCateID.Card_ID:
                        bCon = true;
                        break;
                    default:
                        break;
                }
                if (bCon == false)
                {
                    if (wf != null)
                    {
                        this.SetField(ref wf);
                    }
                }
            }
        }
        /// <summary>
        /// Strips everything tied to one side: name and organization slots marked for that side,
        /// every field whose side matches, and every empty field whatever its side. It then removes
        /// that side's picture, deleting its files, and finalizes the card.
        /// </summary>
        public void ClearSideField(bool bFront)
        {
            // Walks from the end so removing slot i never shifts a slot that has not been visited
            // yet.
            for (int i = this.Name.Count - 1; i >= 0; i--)
            {                
                if (bFront)
                {
                    if (Name[i].CardSide == CARDSIDE.CS_FRONT)
                        Name.Remove(i);
                }
                else
                {
                    if (Name[i].CardSide == CARDSIDE.CS_BACK)
                        Name.Remove(i);
                }

            }
            for (int i = this.Organization.Count - 1; i >= 0; i--)
            {               
                if (bFront)
                {
                    if (Organization[i].CardSide == CARDSIDE.CS_FRONT)
                        Organization.Remove(i);
                }
                else
                {
                    if (Organization[i].CardSide == CARDSIDE.CS_BACK)
                        Organization.Remove(i);
                }
            }
            List<WCFieldID> ids = new List<WCFieldID>();
            this.GetAllFieldID(ref ids);
            // An empty field is removed even when it belongs to the other side. Only non-empty
            // fields of the other side survive.
            for (int i = ids.Count - 1; i >= 0; i--)
            {
                WCFieldID id = ids[i];
                WSField wf = GetField(id);
                if (wf != null)
                {
                    if (wf.IsEmpty(false))
                    {
                        this.RemoveFieldByFieldID(id);
                    }
                    if(bFront)
                    {
                        if (wf.Side == CARDSIDE.CS_FRONT)
                            this.RemoveFieldByFieldID(id);
                    }
                    else
                    {
                        if (wf.Side == CARDSIDE.CS_BACK)
                            this.RemoveFieldByFieldID(id);
                    }
                }
            }
            

            // An empty path sends UpdateImage down its delete branch, which deletes the side's
            // image, thumbnail and Google-copy files from disk and removes their fields.
            if (bFront)
                this.UpdateImage("", WSCard.CardImageType.CIT_FRONT);
            else
                this.UpdateImage("", WSCard.CardImageType.CIT_BACK);
            // Runs last so group compaction and the side-type recount see the card after all
            // removals.
            this.FinialCard();
        }
        /// <summary>
        /// Finalizes first so empty slots are compacted away before each remaining field swaps its
        /// side marker.
        /// </summary>
        public void ExchangeSide()
        {
            this.FinialCard();
            List<WCFieldID> ids = new List<WCFieldID>();
            this.GetAllFieldID(ref ids);
            foreach (WCFieldID id in ids)
            {
                WSField wf = GetField(id);
                if (wf != null)
                {
                    wf.ExchangSide();
                }
            }
        }
        /// <summary>
        /// Works only on a single-sided card. It re-marks every field to the target side, moves the
        /// lone picture to that side's slot and copies the recognition character set across, so a
        /// back-only card can become a front-only one and the reverse.
        /// </summary>
        public bool SwitchSide(bool bFront)
        {
            if (CardSideType != CARD_SIDE_TYPE.CST_SINGLE)
                return false;
            //switch the value for exist field.
            List<WCFieldID> ids = new List<WCFieldID>();
            this.GetAllFieldID(ref ids);
            foreach (WCFieldID id in ids)
            {
                // Ids come from GetAllFieldID, so each field exists at this point and the result
                // is used without a null check.
                GetField(id).SwitchSide(bFront);
            }
            // Moving to the front happens only when there is no front picture yet and a back one
            // exists. Moving to the back requires a front picture. In each case the source slot is
            // cleared through UpdateImage's delete branch.
            if (bFront)
            {
                if (this.Front_Pic.Length == 0)
                {
                    if (this.Back_Pic.Length > 0)
                    {
                        UpdateImage(this.Back_Pic, CardImageType.CIT_FRONT);
                        m_gfPic.RemoveField(WCFieldID.Back_Pic_Name);
                        UpdateImage("", CardImageType.CIT_BACK);
                    }
                }
            }
            else
            {
                if (this.Front_Pic.Length > 0)
                {
                    UpdateImage(this.Front_Pic, CardImageType.CIT_BACK);
                    m_gfPic.RemoveField(WCFieldID.Front_Pic_Name);
                    UpdateImage("", CardImageType.CIT_FRONT);
                }
            }
            // The character set follows the picture. Front takes the back value only when the
            // front value is absent, while back always takes the front value when one exists.
            WSField sourceF = this[WCFieldID.Recognize_charset_front];
            WSField desF = this[WCFieldID.Recognize_charset_back];
            if (bFront)
            {
                if (sourceF == null && desF != null)
                    this.FrontRecogCharSet = this.BackRecogCharSet;
            }
            else
            {
                if (sourceF != null)
                    this.BackRecogCharSet = this.FrontRecogCharSet;
            }
            return true;
        }
        /// <summary>
        /// Returns every messaging field, not only Skype ones, as a new list. Changing the list
        /// does not change the card.
        /// </summary>
        public List<WSField> GetSkypeField()
        {
            List<WSField> ret = new List<WSField>();
            for (int i = 0; i < this.Ims.Count; i++)
            {
                ret.Add(Ims[i]);
            }
            return ret;
        }
        /// <summary>
        /// Returns all phone fields in a new list, in group order.
        /// </summary>
        public List<WSField> GetSkypeFieldInIphone()
        {
            List<WSField> ret = new List<WSField>();
            for (int im = 0; im < Phone.Count; im++)
            {
                ret.Add(Phone[im]);
            }
            return ret;
        }

        #region get the field state
        /// <summary>
        /// True as soon as the e-mail group has any slot, even one whose value is empty.
        /// </summary>
        public bool IsEmailable
        {
            get
            {
                if (EMail.Count > 0)
                    return true;
                return false;
            }
        }
        public bool IsGoogleAddressable
        {
            get
            {
                if (Address.Count > 0)
                    return true;
                return false;
            }
        }
        public bool IsOpenBrowserable
        {
            get
            {
                if (Web.Count > 0)
                    return true;
                return false;
            }
        }
        #endregion

        #region card option.
        /// <summary>
        /// Two cards merge only if neither is already two-sided. CardSideType is derived from which
        /// picture paths are set, not from the stored field.
        /// </summary>
        public bool IsMergeable(WSCard otherCard)
        {
            if (this.CardSideType == CARD_SIDE_TYPE.CST_DOUBLE)
                return false;
            if (otherCard.CardSideType == CARD_SIDE_TYPE.CST_DOUBLE)
                return false;
            return true;
        }
        public bool IsSplitteable()
        {
            if (this.CardSideType == CARD_SIDE_TYPE.CST_DOUBLE)
                return true;
            return false;
        }
        /// <summary>
        /// Joins two one-sided cards: this one becomes the front and otherCard the back. Groups are
        /// merged, the logo and back picture come from otherCard, and merge messages go into the
        /// note. otherCard is itself changed by SwitchSide and by the logo-time removal.
        /// </summary>
        public bool MergeCard(WSCard otherCard)
        {
            if (!IsMergeable(otherCard))
                return false;
            // Re-marks sides before merging, so the merged groups can still tell which values came
            // from which card.
            SwitchSide(true);
            otherCard.SwitchSide(false);
            string strErr = null;

            this.Name.MergeGroup(otherCard.Name, ref strErr);
            this.Organization.MergeGroup(otherCard.Organization, ref strErr);
            this.Phone.MergeGroup(otherCard.Phone, ref strErr);
            this.Web.MergeGroup(otherCard.Web, ref strErr);
            this.Ims.MergeGroup(otherCard.Ims, ref strErr);
            
            this.EMail.MergeGroup(otherCard.EMail, ref strErr);
            this.Address.MergeGroup(otherCard.Address, ref strErr);
            this.Date.MergeGroup(otherCard.Date, ref strErr);



            // When this card has no logo it adopts otherCard's logo and drops its own local logo
            // time. Otherwise otherCard's local logo time is removed, so merging the normal fields
            // below cannot bring over a time for a logo that was not taken.
            if (this.Logo.Length == 0 && otherCard.Logo.Length > 0)
            {
                this.UpdateImage(otherCard.Logo, CardImageType.CIT_LOGO);
                m_rNormalField.RemoveField(WCFieldID.Logo_Pic_Local_Mdy_Time);
            }
            else
            {
                otherCard.m_rNormalField.RemoveField(WCFieldID.Logo_Pic_Local_Mdy_Time);
            }
            // otherCard was switched to the back side, so its picture now sits in Back_Pic and is
            // attached as this card's back.
            this.UpdateImage(otherCard.Back_Pic, CardImageType.CIT_BACK);
            m_rNormalField.MergeGroup(otherCard.m_rNormalField, ref strErr);
            this.UserDefine.MergeGroup(otherCard.UserDefine, ref strErr);
            this.UpdateTime();
            // The merge calls share one error string, and every message they collect is appended
            // to the note rather than reported to the caller.
            this.Note += strErr;
            this.FinialCard();

            return true;
        }
        /// <summary>
        /// Turns a two-sided card into two one-sided ones. This card keeps front data and a clone
        /// keeps back data, re-marked as its front. Name and organization slots stay on both
        /// because RemoveSideData does not touch them.
        /// </summary>
        public bool SplitCard(out WSCard otherCard)
        {
            if (!IsSplitteable())
            {
                otherCard = null;
                return false;
            }
            // The clone refers to the same picture files, so each card first drops the name field
            // of the side it gives up, and RemoveSideData then deletes no file the other card uses.
            otherCard = this.Clone(true);
            m_gfPic.RemoveField(WCFieldID.Back_Pic_Name);
            otherCard.m_gfPic.RemoveField(WCFieldID.Front_Pic_Name);
            this.RemoveSideData(CARDSIDE.CS_BACK);
            otherCard.RemoveSideData(CARDSIDE.CS_FRONT);
            otherCard.SwitchSide(true);
            return true;
        }
        /// <summary>
        /// Empties this card, keeping Card_ID and Crt_Time, then takes otherCard's content. Image
        /// fields are kept or replaced together, depending on bUpdateImage.
        /// </summary>
        public void ReplaceCard(WSCard otherCard, bool bUpdateImage)
        {
            ClearField(bUpdateImage, false);
            UpdateCard(otherCard, bUpdateImage);
            this.FinialCard();
        }
        /// <summary>
        /// Same as the other ReplaceCard, but logo, front and back are kept or replaced one by one.
        /// </summary>
        public void ReplaceCard(WSCard otherCard, bool bUpdateImageLogo, bool bUpdateImageFront, bool bUpdateImageBack)
        {
            ClearField(bUpdateImageLogo, bUpdateImageFront, bUpdateImageBack, false);
            UpdateCard(otherCard, bUpdateImageLogo, bUpdateImageFront, bUpdateImageBack);
            this.FinialCard();
        }
        /// <summary>
        /// Copies every group from otherCard, then the normal bag except card id and create time.
        /// Without bUpdateImage the side-type and side-length fields are kept too, so they stay in
        /// line with the unchanged pictures.
        /// </summary>
        public void UpdateCard(WSCard otherCard,bool bUpdateImage)
        {
            this.UserFor = otherCard.UserFor;
            
            this.Name.Update(otherCard.Name);
            this.Organization.Update(otherCard.Organization);
            this.Phone.Update(otherCard.Phone);
            this.Web.Update(otherCard.Web);
            this.Ims.Update(otherCard.Ims);
            this.Address.Update(otherCard.Address);
            this.EMail.Update(otherCard.EMail);
            this.Date.Update(otherCard.Date);

            this.UserDefine.Update(otherCard.UserDefine, null,null);
            this.UserCustom.Update(otherCard.UserCustom);
            this.Date.Update(otherCard.Date);

            List<WCFieldCateID> exceptCate = new List<WCFieldCateID>();
            exceptCate.Add(WCFieldCateID.Card_ID);
            exceptCate.Add(WCFieldCateID.Crt_Time);
            if (bUpdateImage == false)
            {
                exceptCate.Add(WCFieldCateID.CardSideType);
                exceptCate.Add(WCFieldCateID.CardSideLength);

            }
            m_rNormalField.Update(otherCard.m_rNormalField, exceptCate, null);

            if (bUpdateImage)
            {
                this.UpdateImage(otherCard.Front_Pic, CardImageType.CIT_FRONT);
                this.UpdateImage(otherCard.Back_Pic, CardImageType.CIT_BACK);
                this.UpdateImage(otherCard.Logo, CardImageType.CIT_LOGO);
            }
            
        }
        /// <summary>
        /// Per-image variant of UpdateCard. The account id is always kept, and for each image not
        /// being replaced its modify times and, for front and back, its pixel height and width stay
        /// as they are.
        /// </summary>
        public void UpdateCard(WSCard otherCard, bool bUpdateImageLogo, bool bUpdateImageFront, bool bUpdateImageBack)
        {
            this.UserFor = otherCard.UserFor;

            this.Name.Update(otherCard.Name);
            this.Organization.Update(otherCard.Organization);
            this.Phone.Update(otherCard.Phone);
            this.Web.Update(otherCard.Web);
            this.Ims.Update(otherCard.Ims);
            this.Address.Update(otherCard.Address);
            this.EMail.Update(otherCard.EMail);
            this.Date.Update(otherCard.Date);

            this.UserDefine.Update(otherCard.UserDefine, null, null);
            this.UserCustom.Update(otherCard.UserCustom);
            this.Date.Update(otherCard.Date);

            List<WCFieldCateID> exceptCate = new List<WCFieldCateID>();
            exceptCate.Add(WCFieldCateID.Card_ID);
            exceptCate.Add(WCFieldCateID.PP_ACNT_ID);
            exceptCate.Add(WCFieldCateID.Crt_Time);  

            List<WCFieldID> exceptField = new List<WCFieldID>();
            if (bUpdateImageLogo == false)
            {
                exceptField.Add(WCFieldID.Logo_Pic_Local_Mdy_Time);
                exceptField.Add(WCFieldID.Logo_Pic_Web_Mdy_Time);   
            }
            if (bUpdateImageFront == false)
            {
                exceptField.Add(WCFieldID.Front_Pic_Web_Mdy_Time);
                exceptField.Add(WCFieldID.Front_Pic_Local_Mdy_Time);
                exceptField.Add(WCFieldID.Front_CardHeight);
                exceptField.Add(WCFieldID.Front_CardWidth);
            }
            if (bUpdateImageBack == false)
            {
                exceptField.Add(WCFieldID.Back_Pic_Web_Mdy_Time);
                exceptField.Add(WCFieldID.Back_Pic_Local_Mdy_Time);
                exceptField.Add(WCFieldID.Back_CardHeight);
                exceptField.Add(WCFieldID.Back_CardWidth);   
            }
            m_rNormalField.Update(otherCard.m_rNormalField, exceptCate, exceptField);

            if (bUpdateImageLogo)
            {
                this.UpdateImage(otherCard.Logo, CardImageType.CIT_LOGO);
            }
            if (bUpdateImageFront)
            {
                this.UpdateImage(otherCard.Front_Pic, CardImageType.CIT_FRONT);
            }
            if (bUpdateImageBack)
            {
                this.UpdateImage(otherCard.Back_Pic, CardImageType.CIT_BACK);
            }
        }
        /// <summary>
        /// Drops one side's data from the phone, web, messaging, address, e-mail, date and
        /// user-defined groups, then deletes that side's picture. Names, organizations and custom
        /// fields are not touched.
        /// </summary>
        public void RemoveSideData(CARDSIDE cs)
        {
            this.Phone.RemoveSideData(cs);
            this.Web.RemoveSideData(cs);
            this.Ims.RemoveSideData(cs);
            this.Address.RemoveSideData(cs);
            this.EMail.RemoveSideData(cs);
            this.Date.RemoveSideData(cs);
            this.UserDefine.RemoveSideData(cs);
            if (cs == CARDSIDE.CS_BACK)
                UpdateImage("", CardImageType.CIT_BACK);
            if (cs == CARDSIDE.CS_FRONT)
                UpdateImage("", CardImageType.CIT_FRONT);
            if (CardSideType == CARD_SIDE_TYPE.CST_DOUBLE)
                CardSideType = CARD_SIDE_TYPE.CST_SINGLE;
        }
        #endregion
        /// <summary>
        /// Deletes every picture file the card refers to, including thumbnails and Google copies,
        /// but leaves the fields. All deletes share one try block, so the first failure skips the
        /// rest. A call with no arguments binds to this overload, not to the one with defaults.
        /// </summary>
        public void WasteCard()
        {
            try
            {
                if (Front_Pic.Length > 0)
                {
                    File.Delete(Front_Pic);
                }
                if (this.Back_Pic.Length > 0)
                {
                    File.Delete(this.Back_Pic);
                }
                if (this.Logo.Length > 0)
                {
                    File.Delete(this.Logo);
                }
                if (this.Front_Pic_Thumb.Length > 0)
                {
                    File.Delete(Front_Pic_Thumb);
                }
                if (this.Back_Pic_Thumb.Length > 0)
                {
                    File.Delete(this.Back_Pic_Thumb);
                }
                if (this.Front_Pic_Google.Length > 0)
                {
                    File.Delete(Front_Pic_Google);
                }
                if (this.Back_Pic_Google.Length > 0)
                {
                    File.Delete(this.Back_Pic_Google);
                }
            }
            catch (Exception ss)
            {
                ss.Message.ToString();
            }
        }
        /// <summary>
        /// Like the parameterless version, but each of front, back and logo can be left on disk.
        /// Any failure stops the remaining deletes and is swallowed.
        /// </summary>
        public void WasteCard(bool bLogo = true, bool bFront = true, bool bBack = true)
        {
            try
            {
                if (bFront)
                {
                    if (Front_Pic.Length > 0)
                    {
                        File.Delete(Front_Pic);
                    }
                    if (this.Front_Pic_Thumb.Length > 0)
                    {
                        File.Delete(Front_Pic_Thumb);
                    }
                    if (this.Front_Pic_Google.Length > 0)
                    {
                        File.Delete(Front_Pic_Google);
                    }
                }

                if (bBack)
                {
                    if (this.Back_Pic.Length > 0)
                    {
                        File.Delete(this.Back_Pic);
                    }
                    if (this.Back_Pic_Thumb.Length > 0)
                    {
                        File.Delete(this.Back_Pic_Thumb);
                    }
                    if (this.Back_Pic_Google.Length > 0)
                    {
                        File.Delete(this.Back_Pic_Google);
                    }
                }
                if (bLogo)
                {
                    if (this.Logo.Length > 0)
                    {
                        File.Delete(this.Logo);
                    }
                }
            }
            catch (Exception) 
            {
            }
        }
        /// <summary>
        /// Empties a picture-name field whose file no longer exists on disk, then recomputes the
        /// side type from the paths that remain: both means double, one means single, none means no
        /// card.
        /// </summary>
        private void CheckCardSide()
        {
            if (Front_Pic.Length > 0)
            {
                if (!File.Exists(this.Front_Pic))
                {
                    GetField(WCFieldID.Front_Pic_Name).SetValue("");
                }
            }
            if (Back_Pic.Length > 0)
            {
                if (!File.Exists(this.Back_Pic))
                {
                    GetField(WCFieldID.Back_Pic_Name).SetValue("");
                }
            }
            

            if (Front_Pic.Length > 0)
            {
                if (this.Back_Pic.Length > 0)
                {
                    CardSideType = CARD_SIDE_TYPE.CST_DOUBLE;
                }
                else
                {
                    CardSideType = CARD_SIDE_TYPE.CST_SINGLE;
                }
                return;
            }
            if (Back_Pic.Length > 0)
            {
                CardSideType = CARD_SIDE_TYPE.CST_SINGLE;
                return;
            }
            CardSideType = CARD_SIDE_TYPE.CST_NOCARD;

            
        }
        /// <summary>
        /// Compacts each group and drops empty normal fields, then rechecks the picture files. Most
        /// operations that change content call it last so the stored side type matches the
        /// pictures.
        /// </summary>
        private void FinialCard()
        {
            m_NameGroups.Finial();
            m_nOrganizations.Finial();
            m_gsPhone.Finial();
            m_gsAddr.Finial();
            m_gsDate.Finial();
            m_gsEmail.Finial();
            m_gsIms.Finial();
            m_gsWeb.Finial();
            m_UserDefine.Finial();
            m_rNormalField.ClearEmpty();
            this.CheckCardSide();
        }
        /// <summary>
        /// Index of the e-mail slot to send to. -1 means not chosen yet, and readers treat -1 and 0
        /// the same. It is not serialized, so clones reset to -1.
        /// </summary>
        private int nDefaultMail = -1;
        /// <summary>
        /// Makes a new card for a colleague at the same company: a clone without pictures, reduced
        /// to company-level fields. Returns null when cloning fails.
        /// </summary>
        public WSCard CloneSameCompany()
        {
            WSCard other = this.Clone(false);
            if (other == null)
                return null;
            other.RemoveNonCompanyField();
            return other;
        }
        /// <summary>
        /// Keeps company phone, fax, web and corporate-number values without their recognition
        /// data, and keeps office addresses without their rectangles. Bookkeeping fields stay,
        /// extra modify-time ids are dropped and everything else is removed. Then the card is reset
        /// to a typed, read, non-favorite card.
        /// </summary>
        private void RemoveNonCompanyField()
        {
            // Runs on a clone made with Clone(false), whose picture fields ClearImagePath emptied,
            // so every path here is "" and no image file is deleted.
            WasteCard();
            #region remover field
            List<WCFieldID> lids = new List<WCFieldID>();
            this.GetAllFieldID(ref lids);
            // Name, organization and custom groups are not in the list from GetAllFieldID, so they
            // pass through this filter unchanged.
            foreach (WCFieldID nnn in lids)
            {
                WCFieldCateID ncate = WSField.GetCateID(nnn);
                switch (ncate)
                {
                    case WCFieldCateID.Company:
                    case WCFieldCateID.Office_TEL:
                    case WCFieldCateID.Company_Main_TEL:
                    case WCFieldCateID.Office_FAX:
                    case WCFieldCateID.Office_Web:
                    case WCFieldCateID.Corpate_Number:
                        this.Field(nnn).ClearBinInfo();
                        break;
                    case WCFieldCateID.Office_Address:
                        this.Field(nnn).GetBinInfo().ClearRect();
                        break;
                    // Every modify-time category id other than Mdy_Time itself, such as the
                    // picture times, is removed, so the clone has no image timestamps.
                    case WCFieldCateID.Mdy_Time:
                        if (nnn != WCFieldID.Mdy_Time)
                            this.RemoveFieldByFieldID(nnn);
                        break;
                    case WCFieldCateID.Crt_Time:
                        break; 
                    case WCFieldCateID.Recognize_charset:
                        break;
                    case WCFieldCateID.Status:
                        break;
                    case WCFieldCateID.Favorite:
                        break;
                    case WCFieldCateID.PP_ACNT_ID:
                        break;
                    case WCFieldCateID.CategoryID:
                        break;
                    case WCFieldCateID.Card_ID:
                        break;
                    case WCFieldCateID.Create_Type:
                    case WCFieldCateID.CardSideType:
                        break;
                    case WCFieldCateID.LabelID:
                        break;
                    default:
                        this.RemoveFieldByFieldID(nnn);
                        break;
                }
            }
            #endregion
            CardSideType = CARD_SIDE_TYPE.CST_NOCARD;
            CreateType = CARD_CREATE_TYPE.CCT_TYPE;
            CardStauts = CARD_STATUS.CC_READ;
            CardFavorite = CARD_FAVORITE.CF_FALSE;
            // Fills the create time only if it is empty and always renews the modify time.
            UpdateTime(false, true);
        }
        /// <summary>
        /// Deep-copies the card through a BinaryFormatter round trip in memory, then gives the copy
        /// fresh times and its own picture references. Any failure during deserialization returns
        /// null.
        /// </summary>
        public WSCard Clone(bool bWithImage)
        {

            // The [Serializable] attribute on the class makes this check pass, so the final null
            // return is reached only if that attribute is removed.
            if (typeof(WSCard).IsSerializable == true)
            {
                BinaryFormatter bf = new BinaryFormatter();
                Stream ms = new MemoryStream();
                using (ms)
                {
                    bf.Serialize(ms, this);
                    ms.Seek(0, System.IO.SeekOrigin.Begin);
                    
                    try
                    {
                        WSCard reCard = (WSCard)bf.Deserialize(ms);
                        // Renews both create and modify times, so the copy counts as a new card.
                        reCard.UpdateTime(true, true);
                        // Drops the picture paths and pixel sizes copied from the source, so a
                        // later delete on the copy cannot remove the source's files.
                        reCard.ClearImagePath();
                        if (bWithImage)
                        {
                            
                            // Re-attaches the source's picture files through UpdateImage, which
                            // also recomputes the copy's side type.
                            reCard.UpdateImage(this.Front_Pic, CardImageType.CIT_FRONT);
                            reCard.UpdateImage(this.Back_Pic, CardImageType.CIT_BACK);
                            reCard.UpdateImage(this.Logo, CardImageType.CIT_LOGO);
                            reCard.UpdateTime(true, true);

                        }
                        else
                        {
                            // Without pictures, the logo, front and back local modify times are
                            // still stamped now.
                            reCard.UpdateTime(true, true, true, true, true);
                        }
                        ms.Close();
                        return reCard;
                    }
                    catch (System.Exception ee)
                    {
                        ee.Message.ToString();
                        return null;
                    }
                }
            }
            return null;
        }
        public CARD_USE_FOR UserFor
        {
            get
            {
                return m_stUserFor;
            }
            set
            {
                m_stUserFor = value;
            }
        }
        /// <summary>
        /// Creates the bookkeeping fields. Crt_Time and CardSideType are created only when absent,
        /// so existing values survive. The other fields are written as new fields through SetField
        /// each time. Times are stamped only for cards meant for database insertion when
        /// bUpdateTime is set.
        /// </summary>
        private void InitBasicField(bool bCreatID, bool bUpdateTime)
        {
            CreateField(WCFieldID.LabelID);            
            CreateField(WCFieldID.Mdy_Time);
            CreateField(WCFieldID.Crt_Time, true);
            CreateField(WCFieldID.Status);
            CreateField(WCFieldID.Favorite);
            CardFavorite = CARD_FAVORITE.CF_FALSE;
            CreateField(WCFieldID.CardSideType,true);
            CreateField(WCFieldID.Create_Type);

            
            if (m_stUserFor == CARD_USE_FOR.CUF_INSTER_TO_DB)
            {
                if (bUpdateTime)
                {
                    UpdateTime(false, true, true, true, true);
                }
            }
        }
        /// <summary>
        /// Stored as a normal field. Reads return "" when the field is absent. The setter creates
        /// the field on first write.
        /// </summary>
        public string CardID
        {
            get
            {
                return GetStringField(WCFieldID.Card_ID, "");
            }
            set
            {
                SetStringField(WCFieldID.Card_ID, value);
            }
        }
        public string PPAcntID
        {
            get
            {
                return GetStringField(WCFieldID.PP_ACNT_ID, "");
            }
            set
            {
                SetStringField(WCFieldID.PP_ACNT_ID, value);
            }
        }
       
        public WSMultiField UserDefine
        {
            get
            {
                return m_UserDefine;
            }
        }
        /// <summary>
        /// The setter passes the given field to SetField as is. A null value or a NULLFIELD id is
        /// ignored.
        /// </summary>
        public WSField CorprationNum
        {
            get
            {
                return this[WCFieldID.Corpate_Number];
            }
            set
            {
                WSField wf = value;
                SetField(ref wf);
            }
        }
        /// <summary>
        /// Nick_Name routes to the normal bag, so this reads and writes m_rNormalField, not
        /// m_NickName.
        /// </summary>
        public string NickName
        {
            get
            {
                return GetStringField(WCFieldID.Nick_Name, "");
            }
            set
            {
                SetStringField(WCFieldID.Nick_Name, value);
            }
        }
        public string Spouse
        {
            get
            {
                return GetStringField(WCFieldID.Spouse, "");
            }
            set
            {
                SetStringField(WCFieldID.Spouse, value);
            }
        }
        /// <summary>
        /// MergeCard appends its merge messages to this field.
        /// </summary>
        public string Note
        {
            get
            {
                return GetStringField(WCFieldID.Note, "");
            }
            set
            {
                SetStringField(WCFieldID.Note, value);
            }
        }
        /// <summary>
        /// Tick 0 when the card has no create-time field, so such cards sort before all timestamped
        /// ones.
        /// </summary>
        public DateTime CreateTime
        {
            get
            {
                WSField wf = this[WCFieldID.Crt_Time];
                if (wf != null)
                {
                    return wf.ToDateTimeValue();
                }
                return new DateTime(0);
            }
        }
        /// <summary>
        /// The setter reuses the existing Birthday field if there is one, otherwise builds a new
        /// one, and stores it through SetField either way.
        /// </summary>
        public DateTime Birthday
        {
            get
            {
                WSField wf = this[WCFieldID.Birthday];
                if (wf != null)
                {
                    return wf.ToDateTimeValue();
                }
                return new DateTime(0);
            }
            set
            {
                WSField wf = Field(WCFieldID.Birthday);
                if (wf == null)
                    wf = new WSField(WCFieldID.Birthday);
                wf.SetValue(value);
                SetField(ref wf);
            }
        }
        public DateTime Anniversary
        {
            get
            {
                WSField wf = this[WCFieldID.Anniversary1];
                if (wf != null)
                {
                    return wf.ToDateTimeValue();
                }
                return new DateTime(0);
            }
            set
            {
                WSField wf = Field(WCFieldID.Anniversary1);
                if (wf == null)
                    wf = new WSField(WCFieldID.Anniversary1);
                wf.SetValue(value);
                SetField(ref wf);
            }
        }
        public DateTime LastModifytime
        {
            get
            {
                WSField wf = this[WCFieldID.Mdy_Time];
                if (wf != null)
                {
                    return wf.ToDateTimeValue();
                }
                return new DateTime(0);
            }
        }
        /// <summary>
        /// The setter updates an existing field in place and adds a field only when none exists. A
        /// new picture time is stamped as soon as it is first set.
        /// </summary>
        public DateTime LastImgFrontModifytime
        {
            get
            {
                WSField wf = this[WCFieldID.Front_Pic_Local_Mdy_Time];
                if (wf != null)
                {
                    return wf.ToDateTimeValue();
                }
                return new DateTime(0);
            }
            set
            {
                WSField wf = this[WCFieldID.Front_Pic_Local_Mdy_Time];
                if (wf != null)
                {
                    wf.SetValue(value);
                }
                else
                {
                    wf = new WSField(WCFieldID.Front_Pic_Local_Mdy_Time);
                    wf.SetValue(value);
                    SetField(ref wf);
                }
            }
        }
        public DateTime LastLogoModifytime
        {
            get
            {
                WSField wf = this[WCFieldID.Logo_Pic_Local_Mdy_Time];
                if (wf != null)
                {
                    return wf.ToDateTimeValue();
                }
                return new DateTime(0);
            }
            set
            {
                WSField wf = this[WCFieldID.Logo_Pic_Local_Mdy_Time];
                if (wf != null)
                {
                    wf.SetValue(value);
                }
                else
                {
                    wf = new WSField(WCFieldID.Logo_Pic_Local_Mdy_Time);
                    wf.SetValue(value);
                    SetField(ref wf);
                }
            }
        }
        public DateTime LastImgBackModifytime
        {
            get
            {
                WSField wf = this[WCFieldID.Back_Pic_Local_Mdy_Time];
                if (wf != null)
                {
                    return wf.ToDateTimeValue();
                }
                return new DateTime(0);
            }
            set
            {
                WSField wf = this[WCFieldID.Back_Pic_Local_Mdy_Time];
                if (wf != null)
                {
                    wf.SetValue(value);
                }
                else
                {
                    wf = new WSField(WCFieldID.Back_Pic_Local_Mdy_Time);
                    wf.SetValue(value);
                    SetField(ref wf);
                }
            }
        }
        /// <summary>
        /// Falls back to LID_DEFAULT when the label field is absent. IsValidate rejects an insert
        /// whose label's numeric value is 0.
        /// </summary>
        public WCLabelID LabelID
        {
            get{return (WCLabelID)GetIntField(WCFieldID.LabelID, (int)WCLabelID.LID_DEFAULT);}
            set{SetIntField(WCFieldID.LabelID, (int)value);}
        }
        /// <summary>
        /// Stored as an int but narrowed to ushort on both read and write, so only the low 16 bits
        /// of a stored value make up the enum.
        /// </summary>
        public WRECOG_CharSet FrontRecogCharSet
        {
            get
            {
                return (WRECOG_CharSet)(ushort)GetIntField(WCFieldID.Recognize_charset_front, (ushort)WRECOG_CharSet.PP_CHARSET_DEFAULT);
            }
            set
            {
                SetIntField(WCFieldID.Recognize_charset_front, (ushort)value);
            }
        }
        public WRECOG_CharSet BackRecogCharSet
        {
            get
            {
                return (WRECOG_CharSet)(ushort)GetIntField(WCFieldID.Recognize_charset_back, (ushort)WRECOG_CharSet.PP_CHARSET_DEFAULT);
            }
            set
            {
                SetIntField(WCFieldID.Recognize_charset_back, (ushort)value);
            }
        }
        /// <summary>
        /// 0 when absent. Both sizes are 0 after ClearImagePath or a picture removal, and IsVert
        /// then reports the side as horizontal.
        /// </summary>
        public int FrontCardHeight
        {
            get
            {
                return GetIntField(WCFieldID.Front_CardHeight, 0);
            }
        }
        public int FrontCardWidth
        {
            get
            {
                return GetIntField(WCFieldID.Front_CardWidth, 0);
            }
        }
        public int BackCardHeight
        {
            get
            {
                return GetIntField(WCFieldID.Back_CardHeight, 0);
            }
        }
        public int BackCardWidth
        {
            get
            {
                return GetIntField(WCFieldID.Back_CardWidth, 0);
            }
        }
        public CARD_FAVORITE CardFavorite
        {
            get { return (CARD_FAVORITE)GetIntField(WCFieldID.Favorite, (int)CARD_FAVORITE.CF_FALSE); }
            set { SetIntField(WCFieldID.Favorite, (int)value); }
        }
        public CARD_STATUS CardStauts
        {
            get { return (CARD_STATUS)GetIntField(WCFieldID.Status, (int)CARD_STATUS.CC_READ); }
            set { SetIntField(WCFieldID.Status, (int)value); }
        }
        /// <summary>
        /// The getter ignores the stored field and derives the type from which picture paths are
        /// set. The setter only writes the stored field, which other readers of the card data see.
        /// </summary>
        public CARD_SIDE_TYPE CardSideType
        {
            get 
            {
                if (Front_Pic != null && Front_Pic.Length > 0)
                {
                    if (Back_Pic != null && Back_Pic.Length > 0)
                        return CARD_SIDE_TYPE.CST_DOUBLE;
                    else
                        return CARD_SIDE_TYPE.CST_SINGLE;
                }
                else
                {
                    if (Back_Pic != null && Back_Pic.Length > 0)
                        return CARD_SIDE_TYPE.CST_SINGLE;
                    else
                        return CARD_SIDE_TYPE.CST_NOCARD;
                }
                    
                
            }
            set {
                SetIntField(WCFieldID.CardSideType, (int)value);
                
            }
        }
        public CARD_CREATE_TYPE CreateType
        {
            get { return (CARD_CREATE_TYPE)GetIntField(WCFieldID.Create_Type, (int)CARD_CREATE_TYPE.CCT_TYPE); }
            set { SetIntField(WCFieldID.Create_Type, (int)value); }
        }
        #region private function
        /// <summary>
        /// The shared int getter behind the enum and size properties. Returns the default when the
        /// field is absent.
        /// </summary>
        private int GetIntField(WCFieldID fid, int nDefaultValue)
        {
            WSField wf = this[fid];
            if (wf != null)
            {
                return wf.ToValue();
            }
            return nDefaultValue;
        }
        /// <summary>
        /// Updates the field in place when it exists, otherwise creates it with the value and
        /// stores it through SetField.
        /// </summary>
        private void SetIntField(WCFieldID fid, int nValue)
        {
            WSField wf = this[fid];
            if (wf != null)
            {
                wf.SetValue(nValue);
            }
            else
            {
                wf = new WSField(fid);
                wf.SetValue(nValue);
                this.SetField(ref wf);
            }
        }
        private string GetStringField(WCFieldID fid, string nDefaultValue)
        {
            WSField wf = this[fid];
            if (wf != null)
            {
                return wf.ToString();
            }
            return nDefaultValue;
        }
        /// <summary>
        /// Like SetIntField, it creates the field on first write, even when the value is empty.
        /// </summary>
        private void SetStringField(WCFieldID fid, string nValue)
        {
            WSField wf = this[fid];
            if (wf != null)
            {
                wf.SetValue(nValue);
            }
            else
            {
                wf = new WSField(fid);
                wf.SetValue(nValue);
                this.SetField(ref wf);
            }
        }
        /// <summary>
        /// Returns "" rather than null for a missing field, so callers can concatenate the result
        /// directly.
        /// </summary>
        public string GetFieldString(WCFieldID fid)
        {
            WSField wf = Field(fid);
            if (wf != null)
            {
                return wf.ToString();
            }
            return "";
        }
        /// <summary>
        /// Empties the whole picture group and zeroes the four pixel sizes. The size fields are
        /// kept with value 0 rather than removed. Clone calls this so a copy never shares picture
        /// paths with its source.
        /// </summary>
        public void ClearImagePath()
        {
            this.m_gfPic.Clear(null, null);
            SetIntField(WCFieldID.Front_CardHeight, 0);
            SetIntField(WCFieldID.Front_CardWidth, 0);
            SetIntField(WCFieldID.Back_CardHeight, 0);
            SetIntField(WCFieldID.Back_CardWidth, 0);
        }
        /// <summary>
        /// With bReNew the field is always set to dt, created if missing. Without it an existing
        /// non-empty value is kept, and dt fills only a missing or empty field.
        /// </summary>
        private void UpdateTimeField(WCFieldID fid, DateTime dt, bool bReNew)
        {
            WSField wf = Field(fid);
            if (bReNew)
            {
                if (wf == null)
                {
                    wf = new WSField(fid);
                    wf.SetValue(dt);
                    SetField(ref wf);
                }
                else
                {
                    wf.SetValue(dt);
                    SetField(ref wf);
                }
            }
            else
            {
                if (wf == null)
                {
                    wf = new WSField(fid);
                    wf.SetValue(dt);
                    SetField(ref wf);
                }
                else
                {
                    if (wf.IsEmpty(false))
                    {
                        wf.SetValue(dt);
                    }
                }
            }
        }
        #endregion

        #region Image Process
        /// <summary>
        /// Computed by CardPicStatus from which pictures exist and from each side's stored height
        /// and width. A side is vertical only when it is taller than wide.
        /// </summary>
        public enum IMAGESTATUS
        {
            IS_NONE , //no card in file.
            IS_SINGLE_FRONT_V ,  //just have one front file.
            IS_SINGLE_FRONT_H,  //just have one front file.
            IS_SINGLE_BACK_V,   //just have one back file.
            IS_SINGLE_BACK_H,   //just have one back file.

            IS_DOUBLE_FRONT_V_BACK_H,
            IS_DOUBLE_FRONT_V_BACK_V,
            IS_DOUBLE_FRONT_H_BACK_H,
            IS_DOUBLE_FRONT_H_BACK_V,

        }
        #region time control
        /// <summary>
        /// Uses one timestamp for every field it touches. Example: UpdateTime() fills the create
        /// time only if it is empty and always renews the modify time. UpdateTime(true, true)
        /// renews both.
        /// </summary>
        public void UpdateTime(bool bReNew = false, bool bUpdate = true, bool bUpdateLogo = false, bool bUpdateFrontImg = false, bool bUpdateBackImg = false)
        {
            DateTime dtNow = DateTime.Now;
            UpdateTimeField(WCFieldID.Crt_Time, dtNow, bReNew);
            UpdateTimeField(WCFieldID.Mdy_Time, dtNow, bUpdate);

            if (bUpdateLogo)
                this.UpdateTimeField(WCFieldID.Logo_Pic_Local_Mdy_Time, dtNow, bUpdateLogo);
            if (bUpdateFrontImg)
                this.UpdateTimeField(WCFieldID.Front_Pic_Local_Mdy_Time, dtNow, bUpdateFrontImg);
            if (bUpdateBackImg)
                this.UpdateTimeField(WCFieldID.Back_Pic_Local_Mdy_Time, dtNow, bUpdateBackImg);
        }
        #endregion
        
        #region card google field
        /// <summary>
        /// Geocodes an address through the maps web service in CSV form, with the address escaped
        /// into the query. Network and read errors are not caught and reach the caller.
        /// </summary>
        public bool GetGPSInfoFromAddress(string straddress, ref string strlatitude, ref string strlongitude)
        {
            string output = "csv";
            string key = "YOUR_GOOGLE_MAPS_API_KEY";
            string url = string.Format(
                        "http://maps.google.com/maps/geo?q={0}&output={1}&key={2}",
                        Uri.EscapeDataString(straddress ?? ""),
                        output,
                        key);
            string data;
            using (WebClient wc = new WebClient())
            using (StreamReader sr = new StreamReader(
                wc.OpenRead(url),
                Encoding.UTF8))
            {
                data = sr.ReadToEnd();
            }
            // Items 2 and 3 of the comma-separated reply are taken as latitude and longitude.
            // Fewer than four items, or an empty coordinate, returns false and leaves the ref
            // arguments unchanged.
            string[] strArray = data.Split(',');
            if (strArray.Length >= 4)
            {
                strlatitude = strArray[2];
                strlongitude = strArray[3];
                if (strlongitude.Length > 0 && strlatitude.Length > 0)
                {
                    return true;
                }
            }
            return false;
        }
        public void CreateGPSInfo()
        {
        }
        #endregion

        #region AddFieldFromV6
        /// <summary>
        /// Adds a custom head/content pair from imported V6 data. The content carries the rectangle
        /// and side in its binary data, and the head carries the label text.
        /// </summary>
        public bool AddUserCustomFieldFromV6(string strContent, string strHead, WSRect recField, CARDSIDE cs = CARDSIDE.CS_NOLINK) 
        {
            WCFieldCateID nContentCate = WCFieldCateID.User_Custom_Content;
            WCFieldCateID nHeadCate = WCFieldCateID.User_Custom_Head;
            WCFieldID fContentID = GetNewIDbyCate(nContentCate);
            WCFieldID fHeadID = GetNewIDbyCate(nHeadCate);
            // Both ids use the larger of the two free sequences, so the head and content share one
            // index. Example: content free at 2 and head free at 3 gives both index 3.
            int fIndex = Math.Max(WSField.GetFieldSeq(fContentID), WSField.GetFieldSeq(fHeadID));
            fHeadID = WSField.GetFieldID(WCFieldCateID.User_Custom_Head, fIndex);
            fContentID = WSField.GetFieldID(WCFieldCateID.User_Custom_Content, fIndex);

            WSField wf = new WSField(fHeadID);
            WSField wfContent = new WSField(fContentID);
            wfContent.SetValue(strContent);
            wf.SetValue(strHead);
            WSBinField bf = new WSBinField();
            bf.WCID = (ulong)fContentID;
            bf.Rectangle = recField;
            bf.Side = cs;

            wfContent.SetBinData(bf);

            // The && stops after a failed head write, so the content is not stored without its
            // head.
            if (this.SetField(ref wf) && this.SetField(ref wfContent))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds one recognized field from V6 data under the first free id of its category. NULL and
        /// custom categories return null, the latter because they need a head and go through
        /// AddUserCustomFieldFromV6.
        /// </summary>
        public WSField AddFieldFromV6(string strField, WSRect recField, WCFieldCateID nCateID, CARDSIDE cs = CARDSIDE.CS_NOLINK,
            string strStreet = null, string strCity = null, string strState = null, string strZip = null, string strCountry = null )
        {
            if (nCateID == WCFieldCateID.NULL)
                return null;
            if (nCateID == WCFieldCateID.User_Custom_Content || nCateID == WCFieldCateID.User_Custom_Head)
                return null;
            WCFieldID fid = GetNewIDbyCate(nCateID);
            WSField wf = new WSField(fid);
            WSBinField bin = new WSBinField();
            bin.WCID = (ulong)fid;
            bin.Rectangle = recField;
            bin.Side = cs;

            // With no plain text the value is taken to be an address, so its parts are kept in the
            // binary data and the field's own value stays unset.
            if (String.IsNullOrEmpty(strField))
            {
                bin.Street = strStreet;
                bin.city = strCity;
                bin.state = strState;
                bin.zip = strZip;
                bin.country = strCountry;
            }
            else
            {
                wf.SetValue(strField);
            }
            wf.SetBinData(bin);
            if (this.SetField(ref wf))
            {
                return wf;
            }
            return null;
        }
        /// <summary>
        /// Stores one recognized field. Its category comes from the kernel id read as a work
        /// property. Custom categories also get a head whose text is the name of the matching entry
        /// in rUserDefine.
        /// </summary>
        public WSField AddFieldFromRecog(WSBinField aField, KernelID nType, WRECOG_CharSet rCharSet, string strField, List<WCUserDefine> rUserDefine)
        {
            if (aField == null)
                return null;
            WCFieldCateID nCateID = GetFieldCateIDbyKernelID(nType, FieldProp.PROP_WORK);
            if (nCateID == WCFieldCateID.NULL)
                return null;
            if (nCateID != WCFieldCateID.User_Custom_Content && nCateID != WCFieldCateID.User_Custom_Head)
            {
                WCFieldID fid = GetNewIDbyCate(nCateID);
                WSField wf = new WSField(fid);
                // Setting WCID lets RestoreExtraInfo later find the field that owns this binary
                // data.
                aField.WCID = (ulong)fid;
                wf.SetBinData(aField);
                wf.SetValue(strField);
                if (this.SetField(ref wf))
                {
                    return wf;
                }
                return null;
            }
            // A custom field needs the user-define list to name its head. Without that list, or
            // with a blank name, nothing is stored.
            if (rUserDefine == null || rUserDefine.Count == 0)
                return null;
            WCFieldID fidx = GetNewIDbyCate(nCateID);
            int fIndex = WSField.GetFieldSeq(fidx);
            // The offset of the kernel id inside its user-define or messaging range picks the list
            // entry. Example: the third user-define id gives 2, and so rUserDefine[2].Name.
            int nCustomIdx = GetFieldSeqbyKernelID(nType);
            if (nCustomIdx >= rUserDefine.Count)
                return null;
            string strHead = rUserDefine[nCustomIdx].Name;
            if (String.IsNullOrEmpty(strHead))
                return null;
            WSField wff = new WSField(fidx);
            aField.WCID = (ulong)fidx;
            wff.SetBinData(aField);
            wff.SetValue(strField);
            WCFieldID nHeadID = WSField.GetFieldID(WCFieldCateID.User_Custom_Head, fIndex);
            // The head is written through SetFieldString before the content, so it stays on the
            // card even if the content's SetField fails.
            SetFieldString(nHeadID, strHead);
            if (this.SetField(ref wff))
            {
                return wff;
            }
            return null;
        }

        #endregion

        #region Id control
        /// <summary>
        /// Finds the kernel id for a field category. User-define categories map by offset.
        /// Otherwise the first kernel id in enum order that any property maps to this category
        /// wins, and as a last resort the category's share group picks a generic id.
        /// </summary>
        public static KernelID GetKernelIDbyFieldCateID(WCFieldCateID nCateID)
        {
            int nTypeAllCount = Enum.GetValues(typeof(KernelID)).Length;
            // The offset from User_Define plus one is cast straight to KernelID, which assumes
            // those kernel ids follow the same order.
            if (nCateID >= WCFieldCateID.User_Define && nCateID <= WCFieldCateID.User_Define15)
            {
                return (KernelID)(nCateID - WCFieldCateID.User_Define + 1);
            }

            // Brute force over every kernel id and property pair, calling GetFieldCateIDbyKernelID
            // each time. Where several kernel ids map to one category, as for the English and
            // plain address ids, the one earlier in the enum wins.
            for (int i = 0; i < nTypeAllCount; i++)
            {
                KernelID nType = (KernelID)Enum.GetValues(typeof(KernelID)).GetValue(i);
                int nPropAllCount = Enum.GetValues(typeof(FieldProp)).Length;
                for (int j = 0; j < nPropAllCount; j++)
                {
                    FieldProp nProp = (FieldProp)Enum.GetValues(typeof(FieldProp)).GetValue(j);
                    if (GetFieldCateIDbyKernelID(nType, nProp) == nCateID)
                    {
                        return nType;
                    }
                }
            }


            
            // Reached only for categories no kernel id produces. Messaging categories other than
            // Skype, QQ, ICQ, Jabber and AIM fall to the messenger id.
            SHARE_GROUP gName = GetShareGroupByCateID(nCateID);
            switch (gName)
            {
                case SHARE_GROUP.SG_ADDRESS:
                    return KernelID.ICR_ADDRESS;
                case SHARE_GROUP.SG_EMAIL:
                    return KernelID.ICR_EMAIL;
                case SHARE_GROUP.SG_IMS:
                    {
                        switch (nCateID)
                        {
                            case WCFieldCateID.Skype:
                                return KernelID.ID_BCR_SKYPE;
                            case WCFieldCateID.QQ:
                            case WCFieldCateID.ICQ:
                            case WCFieldCateID.Jabber:
                            case WCFieldCateID.AIM:
                                return KernelID.ID_BCR_SKYPE;
                            case WCFieldCateID.Msn:
                            default:
                                return KernelID.ID_BCR_MESSENGER;
                        }
                    }
                case SHARE_GROUP.SG_PHONE:
                    return KernelID.ICR_PHONE;
                case SHARE_GROUP.SG_WEB:
                    return KernelID.ICR_HOMEPAGE;
                default:
                    return KernelID.ICR_OTHERS;
            }
        }
        /// <summary>
        /// Reverse of GetKernelLangIDbyRecogID: returns the first character set in enum order,
        /// other than CHINESE_AUTO and the zero value, that maps to the given language. No match
        /// returns ENGLISH_AUTO.
        /// </summary>
        public static WRECOG_CharSet GetRecogIDbyKernelLangID(KernelLangID KID)
        {
            int nTypeAllCount = Enum.GetValues(typeof(WRECOG_CharSet)).Length;
            for (int i = 0; i < nTypeAllCount; i++)
            {
                WRECOG_CharSet nType = (WRECOG_CharSet)Enum.GetValues(typeof(WRECOG_CharSet)).GetValue(i);
                if (nType != WRECOG_CharSet.PP_CHARSET_CHINESE_AUTO &&
                    (ushort)nType != 0 &&
                    GetKernelLangIDbyRecogID(nType) == KID)
                {
                    return nType;
                }
            }
            return WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO;
        }
        /// <summary>
        /// Character sets not listed keep the starting value B5_LANG, so a reverse search for
        /// B5_LANG can return any unlisted set that comes first in the enum.
        /// </summary>
        public static KernelLangID GetKernelLangIDbyRecogID(WRECOG_CharSet wcs)
        {
            KernelLangID vRet = KernelLangID.B5_LANG;
            switch (wcs)
            {
                case WRECOG_CharSet.PP_CHARSET_CHINESE_AUTO:
                case WRECOG_CharSet.PP_CHARSET_CHINESE_TAIWAN:
                    vRet = KernelLangID.B5_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_CHINESE_HK:
                    vRet = KernelLangID.HK_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_CHINESE_PRC:
                    vRet = KernelLangID.GB_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO:
                    vRet = KernelLangID.EN_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_DANISH_AUTO:
                    vRet = KernelLangID.DK_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_DUTCH_AUTO:
                    vRet = KernelLangID.NL_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_FINNISH_AUTO:
                    vRet = KernelLangID.FI_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_FRENCH_AUTO:
                    vRet = KernelLangID.FR_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_GERMAN_AUTO:
                    vRet = KernelLangID.DE_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_GREEK:
                    vRet = KernelLangID.GR_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_HUNGARIAN_AUTO:
                    vRet = KernelLangID.HU_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_ITALIAN_AUTO:
                    vRet = KernelLangID.IT_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_JAPANESE:
                    vRet = KernelLangID.JP_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_KOREAN:
                    vRet = KernelLangID.KS_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_NORWEGIAN_AUTO:
                    vRet = KernelLangID.NO_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_POLISH_AUTO:
                    vRet = KernelLangID.PL_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_PORTUGUESE_AUTO:
                    vRet = KernelLangID.PT_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_PORTUGUESE_BRAZIL:
                    vRet = KernelLangID.BR_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_RUSSIAN:
                    vRet = KernelLangID.RU_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_SLOVAK:
                    vRet = KernelLangID.SK_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_SPANISH_AUTO:
                    vRet = KernelLangID.ES_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_SPANISH_MEXICO:
                    vRet = KernelLangID.MX_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_SWEDISH_AUTO:
                    vRet = KernelLangID.SE_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_TURKISH_AUTO:
                    vRet = KernelLangID.TR_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_ARABIC:
                    vRet = KernelLangID.AE_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_CZECH:
                    vRet = KernelLangID.CZ_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_THAILAND:
                    vRet = KernelLangID.TH_LANG;
                    break;
            }
            return vRet;
        }
        public enum KernelLangID
        {
            B5_LANG = 0,
            HK_LANG = 1,
            GB_LANG = 2,
            EN_LANG = 3,
            DE_LANG = 4,
            FR_LANG = 5,
            IT_LANG = 6,
            ES_LANG = 7,
            NO_LANG = 8,
            HU_LANG = 9,
            PL_LANG = 10,
            SE_LANG = 11,
            NL_LANG = 12,
            TR_LANG = 13,
            RU_LANG = 14,
            JP_LANG = 15,
            KS_LANG = 16,
            DK_LANG = 17,
            FI_LANG = 18,
            PT_LANG = 19,
            GR_LANG = 20,
            BR_LANG = 21,
            MX_LANG = 22,
            CZ_LANG = 23,
            SK_LANG = 24,
            AE_LANG = 26,
            TH_LANG = 27
        }
        /// <summary>
        /// Chooses the picture fields UpdateImage works on. Only front and back have thumbnail and
        /// Google-copy fields. The logo has just its name field.
        /// </summary>
        public enum CardImageType
        {
            CIT_FRONT = 1,
            CIT_BACK = 2,
            CIT_LOGO = 3
        }
        public enum NameDepend
        {
            ND_FIRST_NAME = 1,
            ND_LAST_NAME = 2,
            ND_NONE = 3
        }

        /// <summary>
        /// The offset inside the user-define or messaging kernel range, for example
        /// ICR_USER_DEFINE1 + 4 gives 4. Ids outside both ranges give 0.
        /// </summary>
        public static int GetFieldSeqbyKernelID(KernelID nKernelID)
        {
            int nSeq = 0;
            if (nKernelID >= KernelID.ICR_USER_DEFINE1 && nKernelID <= KernelID.ICR_USER_DEFINE99)
            {
                nSeq = (int)nKernelID - (int)KernelID.ICR_USER_DEFINE1;
            }
            if (nKernelID >= KernelID.ID_BCR_IMS1 && nKernelID <= KernelID.ID_BCR_IMS99)
            {
                nSeq = (int)nKernelID - (int)KernelID.ID_BCR_IMS1;
            }
            return nSeq;
        }
        /// <summary>
        /// Maps a recognition kernel id and its property to a field category. English and plain
        /// variants share a category, and address, phone, fax, e-mail and web split by home, other,
        /// direct or main, with work as the default. Unknown ids give NULL.
        /// </summary>
        public static WCFieldCateID GetFieldCateIDbyKernelID(KernelID nKernelID, FieldProp nProp)
        {
            WCFieldCateID nCateID = WCFieldCateID.NULL;
            switch (nKernelID)
            {
                case KernelID.ICR_NAME:
                    nCateID = WCFieldCateID.Name;
                    break;
                case KernelID.ICR_FIRST_NAME:
                    nCateID = WCFieldCateID.First_Name;
                    break;
                case KernelID.ICR_LAST_NAME:
                    nCateID = WCFieldCateID.Last_Name;
                    break;
                case KernelID.ICR_POSITION:
                    nCateID = WCFieldCateID.Position;
                    break;
                case KernelID.ICR_ENG_NAME:
                    nCateID = WCFieldCateID.Name;
                    break;
                case KernelID.ICR_ENG_POSITION:
                    nCateID = WCFieldCateID.Position;
                    break;
                case KernelID.ICR_ENG_COMPANY:
                    nCateID = WCFieldCateID.Company;
                    break;
                case KernelID.ICR_ENG_ADDRESS:
                    {
                        switch (nProp)
                        {
                            case FieldProp.PROP_HOME:
                                nCateID = WCFieldCateID.Home_Address;
                                break;
                            case FieldProp.PROP_OTHER:
                                nCateID = WCFieldCateID.Other_Address;
                                break;
                            default:
                                nCateID = WCFieldCateID.Office_Address;
                                break;
                        }
                        break;
                    }
                case KernelID.ICR_COMPANY:
                    nCateID = WCFieldCateID.Company;
                    break;
                case KernelID.ICR_ADDRESS:
                    {
                        switch (nProp)
                        {
                            case FieldProp.PROP_HOME:
                                nCateID = WCFieldCateID.Home_Address;
                                break;
                            case FieldProp.PROP_OTHER:
                                nCateID = WCFieldCateID.Other_Address;
                                break;
                            default:
                                nCateID = WCFieldCateID.Office_Address;
                                break;
                        }
                        break;
                    }
                case KernelID.ICR_PHONE:
                    {
                        switch (nProp)
                        {
                            case FieldProp.PROP_DIRECT:
                                nCateID = WCFieldCateID.Primary_TEL;
                                break;
                            case FieldProp.PROP_MAIN:
                                nCateID = WCFieldCateID.Company_Main_TEL;
                                break;
                            case FieldProp.PROP_HOME:
                                nCateID = WCFieldCateID.Home_TEL;
                                break;
                            case FieldProp.PROP_OTHER:
                                nCateID = WCFieldCateID.Other_TEL;
                                break;
                            default:
                                nCateID = WCFieldCateID.Office_TEL;
                                break;
                        }
                        break;
                    }
                case KernelID.ICR_FAX:
                    {
                        switch (nProp)
                        {
                            case FieldProp.PROP_HOME:
                                nCateID = WCFieldCateID.Home_FAX;
                                break;
                            case FieldProp.PROP_OTHER:
                                nCateID = WCFieldCateID.Other_FAX;
                                break;
                            default:
                                nCateID = WCFieldCateID.Office_FAX;
                                break;
                        }
                        break;
                    }
                case KernelID.ICR_BBCALL:
                    nCateID = WCFieldCateID.Pager;
                    break;
                case KernelID.ICR_MOBILE:
                    nCateID = WCFieldCateID.Mobile;
                    break;
                case KernelID.ICR_EMAIL:
                    {
                        switch (nProp)
                        {
                            case FieldProp.PROP_HOME:
                                nCateID = WCFieldCateID.Home_Email;
                                break;
                            case FieldProp.PROP_OTHER:
                                nCateID = WCFieldCateID.Other_Email;
                                break;
                            default:
                                nCateID = WCFieldCateID.Office_Email;
                                break;
                        }
                        break;
                    }
                case KernelID.ICR_COMPANYNO:
                    nCateID = WCFieldCateID.Corpate_Number;
                    break;
                case KernelID.ICR_HOMEPAGE:
                    {
                        switch (nProp)
                        {
                            case FieldProp.PROP_HOME:
                                nCateID = WCFieldCateID.Home_Web;
                                break;
                            case FieldProp.PROP_OTHER:
                                nCateID = WCFieldCateID.Other_Web;
                                break;
                            default:
                                nCateID = WCFieldCateID.Office_Web;
                                break;
                        }
                        break;
                    }
                case KernelID.ID_BCR_MESSENGER:
                    nCateID = WCFieldCateID.Msn;
                    break;
                case KernelID.ID_BCR_SKYPE:
                    nCateID = WCFieldCateID.Skype;
                    break;
                case KernelID.ICR_DEPARTMENT:
                    nCateID = WCFieldCateID.Department;
                    break;
                case KernelID.ICR_ENG_DEPARTMENT:
                    nCateID = WCFieldCateID.Department;
                    break;
                case KernelID.ID_BCR_ENG_SURNAME:
                    nCateID = WCFieldCateID.Last_Name;
                    break;
                case KernelID.ID_BCR_ENG_1STNAME:
                    nCateID = WCFieldCateID.First_Name;
                    break;
                case KernelID.ID_BCR_ENG_MiddleNAME:
                    nCateID = WCFieldCateID.Middle_Name;
                    break;
                // Both the user-define range and the numbered messaging range map to custom
                // content, not to a messaging category. Callers then need a head name for them.
                default:
                    {
                        if (nKernelID >= KernelID.ICR_USER_DEFINE1 && nKernelID <= KernelID.ICR_USER_DEFINE99)
                        {
                            nCateID = WCFieldCateID.User_Custom_Content;
                        }
                        if (nKernelID >= KernelID.ID_BCR_IMS1 && nKernelID <= KernelID.ID_BCR_IMS99)
                        {
                            nCateID = WCFieldCateID.User_Custom_Content;
                        }
                        break;
                    }
            }
            return nCateID;
        }
        #endregion
        #region set field string to card
        /// <summary>
        /// Stores number and extension joined by '#', for example "5551234" and "12" become
        /// "5551234#12". An empty extension still leaves a trailing '#'.
        /// </summary>
        public void SetPhoneFieldString(WCFieldID fid, string strPhonePure, string strExt)
        {
            string strRetPhone = strPhonePure + "#" + strExt;
            SetFieldString(fid, strRetPhone);
        }
        /// <summary>
        /// An existing field takes the new value even when it is empty. A new field is created only
        /// for a non-empty value, so blank input never adds a field.
        /// </summary>
        public void SetFieldString(WCFieldID fid, string strValue)
        {
            WSField wf = this.GetField(fid);
            if (wf != null)
            {
                wf.SetValue(strValue);
            }
            else
            {
                if (!String.IsNullOrEmpty(strValue))
                {
                    wf = new WSField(fid);
                    wf.SetValue(strValue);
                    this.SetField(ref wf);
                }
            }
        }
        /// <summary>
        /// Writes the character set and the five address parts into the field's binary data,
        /// creating the field first if needed. The field's plain value is not set here.
        /// </summary>
        public void SetAddressFieldString(WCFieldID fid, string strStreet, string strCity, string strState, string strZip, string strCountry, WRECOG_CharSet charSet)
        {
            WSField wf = this.GetField(fid);
            if (wf != null)
            {
                wf.SetBinInfo_CharSet(charSet);
                wf.SetBinInfo(AddrID.ADDR_STREET, strStreet);

                wf.SetBinInfo(AddrID.ADDR_CITY, strCity);

                wf.SetBinInfo(AddrID.ADDR_STATE, strState);
                wf.SetBinInfo(AddrID.ADDR_ZIP, strZip);
                wf.SetBinInfo(AddrID.ADDR_COUNTRY, strCountry);
            }
            else
            {
                wf = new WSField(fid);
                wf.SetBinInfo_CharSet(charSet);
                wf.SetBinInfo(AddrID.ADDR_STREET, strStreet);

                wf.SetBinInfo(AddrID.ADDR_CITY, strCity);

                wf.SetBinInfo(AddrID.ADDR_STATE, strState);
                wf.SetBinInfo(AddrID.ADDR_ZIP, strZip);
                wf.SetBinInfo(AddrID.ADDR_COUNTRY, strCountry);


                this.SetField(ref wf);
            }
        }
        #endregion
        /// <summary>
        /// Routes a field into the group that owns its category, via GetShareGroupByCateID. A null
        /// field, a NULLFIELD id or a category with no group returns false without storing
        /// anything.
        /// </summary>
        public bool SetField(ref WSField rField)
        {
            if (rField == null)
                return false;
            if (rField.GetID() == WCFieldID.NULLFIELD)
                return false;
            WCFieldID nID = rField.GetID();
            #region field which can be redundance
            bool bRet = false;
            SHARE_GROUP gName = GetShareGroupByCateID(WSField.GetCateID(nID));
            int nSeq = WSField.GetFieldSeq(nID);
            switch (gName)
            {
                case SHARE_GROUP.SG_NAME:
                    {
                        bRet = m_NameGroups.SetField(ref rField);
                        break;
                    }
                case SHARE_GROUP.SG_COMPANY:
                    {
                        bRet = m_nOrganizations.SetField(ref rField);
                        break;
                    }
                case SHARE_GROUP.SG_PHONE:
                    {
                        bRet = m_gsPhone.SetField(ref rField);
                        break;
                    }
                case SHARE_GROUP.SG_EMAIL:
                    {
                        bRet = m_gsEmail.SetField(ref rField);
                        break;
                    }
                case SHARE_GROUP.SG_WEB:
                    {
                        bRet = m_gsWeb.SetField(ref rField);
                        break;
                    }
                case SHARE_GROUP.SG_IMS:
                    {
                        bRet = m_gsIms.SetField(ref rField);
                        break;
                    }
                // Categories live in the Category object, not in field storage, so this branch
                // stores nothing.
                case SHARE_GROUP.SG_CATEGORY:
                    {
                        bRet = false;
                        break;
                    }
                case SHARE_GROUP.SG_DATE:
                    {
                        bRet = this.m_gsDate.SetField(ref rField);
                        break;
                    }
                case SHARE_GROUP.SG_USERDEFINE:
                    {
                        bRet = this.m_UserDefine.SetField(ref rField);
                        break;
                    }
                case SHARE_GROUP.SG_USERCUSTOM:
                    {
                        bRet = this.m_UserCustomGroups.SetField(ref rField);
                        break;
                    }
                case SHARE_GROUP.SG_NORMAL:
                    {
                        bRet = this.m_rNormalField.SetField(ref rField);
                        break;
                    }
                case SHARE_GROUP.SG_ADDRESS:
                    {
                        bRet = m_gsAddr.SetField(ref rField);
                        break;
                    }
                case SHARE_GROUP.SG_IMAGEFILE:
                    {
                        bRet = m_gfPic.SetField(ref rField);
                        break;
                    }
            }
            #endregion
            return bRet;
        }
        /// <summary>
        /// With bCheckExist an existing field is left as it is. Otherwise a fresh empty field is
        /// stored through SetField whether or not one exists.
        /// </summary>
        private void CreateField(WCFieldID fID, bool bCheckExist = false)
        {
            if (bCheckExist)
            {
                if (GetField(fID) == null)
                {
                    WSField wf = new WSField(fID);
                    this.SetField(ref wf);
                }
            }
            else
            {
                WSField wf = new WSField(fID);
                this.SetField(ref wf);
            }
        }
        /// <summary>
        /// Removes a field from the group that owns its category. Names, organizations, custom
        /// fields and categories have no branch here and return false.
        /// </summary>
        public bool RemoveFieldByFieldID(WCFieldID fID)
        {
            SHARE_GROUP gName = GetShareGroupByCateID(WSField.GetCateID(fID));
            int nFieldSeq = WSField.GetFieldSeq(fID);
            #region field which anble to redundance

            bool bRet = false;

            switch (gName)
            {
                case SHARE_GROUP.SG_PHONE:
                    {
                        bRet = m_gsPhone.RemoveField(fID);
                        break;
                    }
                case SHARE_GROUP.SG_EMAIL:
                    {
                        bRet = m_gsEmail.RemoveField(fID);
                        break;
                    }
                case SHARE_GROUP.SG_WEB:
                    {
                        bRet = m_gsWeb.RemoveField(fID);
                        break;
                    }
                case SHARE_GROUP.SG_IMS:
                    {
                        bRet = m_gsIms.RemoveField(fID);
                        break;
                    }
                case SHARE_GROUP.SG_DATE:
                    {
                        bRet = this.m_gsDate.RemoveField(fID);
                        break;
                    }
                case SHARE_GROUP.SG_USERDEFINE:
                    {
                        bRet = this.m_UserDefine.RemoveField(fID);
                        break;
                    }
                case SHARE_GROUP.SG_NORMAL:
                    {
                        bRet = this.m_rNormalField.RemoveField(fID);
                        break;
                    }
                // The address and picture removals do not assign bRet, so these ids return false
                // even when a field was removed.
                case SHARE_GROUP.SG_ADDRESS:
                    {
                        m_gsAddr.RemoveField(fID);
                        break;
                    }
                case SHARE_GROUP.SG_IMAGEFILE:
                    {
                        m_gfPic.RemoveField(fID);
                        break;
                    }
            }
            #endregion
            return bRet;
        }
        /// <summary>
        /// Empties the content groups and the normal bag, then rebuilds the basic fields. bClearID
        /// false keeps Card_ID and Crt_Time. bWithImageField false keeps the picture group and the
        /// side-type and side-length fields. Names, organizations and custom groups are not cleared
        /// here.
        /// </summary>
        public void ClearField(bool bWithImageField = true, bool bClearID = true)
        {
            this.m_gsPhone.ClearField();
            this.m_gsEmail.ClearField();
            this.m_gsWeb.ClearField();
            this.m_gsIms.ClearField();
            this.m_gsAddr.ClearField();


            List<WCFieldCateID> lid = new List<WCFieldCateID>();
            if (!bClearID)
            {
                lid.Add(WCFieldCateID.Card_ID);
                lid.Add(WCFieldCateID.Crt_Time);
            }
            if (!bWithImageField)
            {
                lid.Add(WCFieldCateID.CardSideLength);
                lid.Add(WCFieldCateID.CardSideType);
            }
            this.m_rNormalField.Clear(lid, null);

            this.m_NickName.Clear(null, null);
            this.m_UserDefine.Clear(null, null);

            this.m_gsDate.ClearField();
            if (bWithImageField)
            {
                m_gfPic.Clear(null, null);
            }
            // Recreates status, label, favorite and the other basic fields emptied above, without
            // stamping new times.
            InitBasicField(false, false);
        }
        /// <summary>
        /// Per-image variant of ClearField. Each image not being cleared keeps its pixel sizes and
        /// modify times in the normal bag and its name, thumbnail and Google-copy fields in the
        /// picture group.
        /// </summary>
        public void ClearField(bool bWithLogoImageField ,bool bWithFrontImageField, bool bWithBackImageField, bool bClearID = true)
        {
            this.m_gsPhone.ClearField();
            this.m_gsEmail.ClearField();
            this.m_gsWeb.ClearField();
            this.m_gsIms.ClearField();
            this.m_gsAddr.ClearField();

            List<WCFieldCateID> lid = new List<WCFieldCateID>();
            List<WCFieldID> lfid = new List<WCFieldID>();
            if (!bClearID)
            {
                lid.Add(WCFieldCateID.Card_ID);
                lid.Add(WCFieldCateID.Crt_Time);
            }
            if (!bWithFrontImageField)
            {
                lfid.Add(WCFieldID.Front_CardHeight);
                lfid.Add(WCFieldID.Front_Pic_Local_Mdy_Time);
                lfid.Add(WCFieldID.Front_CardWidth);
                lfid.Add(WCFieldID.Front_Pic_Web_Mdy_Time);
            }
            if (!bWithBackImageField)
            {
                lfid.Add(WCFieldID.Back_CardHeight);
                lfid.Add(WCFieldID.Back_Pic_Local_Mdy_Time);
                lfid.Add(WCFieldID.Back_CardWidth);
                lfid.Add(WCFieldID.Back_Pic_Web_Mdy_Time);
            }
            this.m_rNormalField.Clear(lid, lfid);

            this.m_NickName.Clear(null, null);
            this.m_UserDefine.Clear(null, null);

            this.m_gsDate.ClearField();

            // When all three images are cleared the whole picture group is emptied. Otherwise only
            // the chosen images' fields are removed. Files on disk are never deleted here.
            if (bWithFrontImageField & bWithBackImageField & bWithLogoImageField)
            {
                m_gfPic.Clear(null, null);
            }
            else
            {
                if (bWithLogoImageField)
                    m_gfPic.RemoveField(WCFieldID.Logo_Pic_Name);
                if (bWithFrontImageField)
                {
                    m_gfPic.RemoveField(WCFieldID.Front_Pic_Name);
                    m_gfPic.RemoveField(WCFieldID.Front_Pic_Name_Thumb);
                    m_gfPic.RemoveField(WCFieldID.Front_Pic_Name_Google);
                }
                if (bWithBackImageField)
                {
                    m_gfPic.RemoveField(WCFieldID.Back_Pic_Name);
                    m_gfPic.RemoveField(WCFieldID.Back_Pic_Name_Thumb);
                    m_gfPic.RemoveField(WCFieldID.Back_Pic_Name_Google);
                }
            }
            InitBasicField(false, false);
        }
        /// <summary>
        /// Reads the ZIP from the address whose sequence matches fID. Index_Full_Name and
        /// Other_ZipCode use the office address and Index_Full_Name_Aaia the home address. Other
        /// categories, or a missing address, give "".
        /// </summary>
        public string GetZipCode(WCFieldID fID)
        {
            string strZip = "";
            WCFieldCateID wcCID = WSField.GetCateID(fID);
            ushort idx = WSField.GetFieldSeq(fID);
            WCFieldID nFID;
            switch (wcCID)
            {
                case WCFieldCateID.Index_Full_Name:
                    {
                        nFID = WSField.GetFieldID(WCFieldCateID.Office_Address, idx);
                        WSField wf = m_gsAddr.GetField(nFID);
                        if (wf != null)
                        {
                            strZip = wf.ToZip;
                        }
                        break;
                    }
                case WCFieldCateID.Index_Full_Name_Aaia:
                    nFID = WSField.GetFieldID(WCFieldCateID.Home_Address, idx);
                    {
                        WSField wf = m_gsAddr.GetField(nFID);
                        if (wf != null)
                        {
                            strZip = wf.ToZip;
                        }
                        break;
                    }
                case WCFieldCateID.Other_ZipCode:
                    {
                        nFID = WSField.GetFieldID(WCFieldCateID.Office_Address, idx);
                        WSField wf = m_gsAddr.GetField(nFID);
                        if (wf != null)
                        {
                            strZip = wf.ToZip;
                        }
                        break;
                    }
            }
            return strZip;
        }
        /// <summary>
        /// Finds a field by id in the group that owns its category. Custom, category and unmapped
        /// ids have no branch here and give null.
        /// </summary>
        public WSField GetField(WCFieldID fID)
        {
            SHARE_GROUP gName = GetShareGroupByCateID(WSField.GetCateID(fID));
            int nSeq = WSField.GetFieldSeq(fID);
            switch (gName)
            {
                case SHARE_GROUP.SG_NAME:
                    {
                        return m_NameGroups.GetField(fID);
                    }
                case SHARE_GROUP.SG_COMPANY:
                    {
                        return m_nOrganizations.GetField(fID);
                    }
                case SHARE_GROUP.SG_PHONE:
                    {
                        return m_gsPhone.GetField(fID);
                    }
                case SHARE_GROUP.SG_EMAIL:
                    {
                        return m_gsEmail.GetField(fID);
                    }
                case SHARE_GROUP.SG_WEB:
                    {
                        return m_gsWeb.GetField(fID);
                    }
                case SHARE_GROUP.SG_IMS:
                    {
                        return m_gsIms.GetField(fID);
                    }
                case SHARE_GROUP.SG_DATE:
                    {
                        return m_gsDate.GetField(fID);
                    }
                case SHARE_GROUP.SG_USERDEFINE:
                    {
                        return m_UserDefine.GetField(fID);
                    }
                case SHARE_GROUP.SG_NORMAL:
                    {
                        return m_rNormalField.GetField(fID);
                    }
                case SHARE_GROUP.SG_ADDRESS:
                    {
                        return m_gsAddr.GetField(fID);
                    }
                case SHARE_GROUP.SG_IMAGEFILE:
                    {
                        WSField wf = m_gfPic.GetField(fID);
                        return wf;
                    }
            }
            return null;
        }
        public WSField Field(WCFieldID nID)
        {
           return GetField(nID);
        }
        public WSField this[WCFieldID fID]
        {
            get
            {
                return Field(fID);
            }
        }
        #region IndexMark

        public enum IndexFieldType
        {
            IFT_FirstName = 0,
            IFT_LastName = 1,
            IFT_FullName = 2,
            IFT_Company = 3
        }
        public enum IndexFiledSettingType
        {
            IFST_Name = 0,
            IFST_Company = 1
        }

        /// <summary>
        /// Each value maps to a two-character marker in GetIndexMakeSignString. FindIndexValue
        /// depends on that length when it skips past a marker.
        /// </summary>
        public enum IndexMarkSign
        {
            IMS_ENGLISH = 1,
            IMS_ZY = 2,
            IMS_STOKE = 3,
            IMS_HANPAN = 4,
            IMS_KOREAN = 5,
            IMS_JAPAN = 6
        }
        private static string FindIndexValue(IndexMarkSign ims, string strField)
        {
            int nbegin = strField.IndexOf(GetIndexMakeSignString(ims));
            if (nbegin < 0)
                return "#";
            int nend = strField.IndexOf('@', nbegin + 1);
            if (nend < 0)
                nend = strField.Length;
            return strField.Substring(nbegin + 2, nend - nbegin - 2);
        }
        /// <summary>
        /// Both branches only break, so the method returns false for every input.
        /// </summary>
        public bool IsBelongIndex(IndexFiledSettingType ifst, IndexMarkSign ims, string strkey)
        {
            switch (ifst)
            {
                    #region name index
                case IndexFiledSettingType.IFST_Name:
                    {
                        break;
                    }
                    #endregion
                case IndexFiledSettingType.IFST_Company:
                    {
                        break;
                    }

            }
            return false;
        }

        /// <summary>
        /// Values outside the enum fall back to the English marker.
        /// </summary>
        public static string GetIndexMakeSignString(IndexMarkSign pms)
        {
            switch (pms)
            {
                case IndexMarkSign.IMS_ENGLISH:
                    {
                        return "@E";
                    }
                case IndexMarkSign.IMS_ZY:
                    {
                        return "@Z";
                    }
                case IndexMarkSign.IMS_STOKE:
                    {
                        return "@S";
                    }
                case IndexMarkSign.IMS_HANPAN:
                    {
                        return "@H";
                    }
                case IndexMarkSign.IMS_KOREAN:
                    {
                        return "@K";
                    }
                case IndexMarkSign.IMS_JAPAN:
                    {
                        return "@J";
                    }
            }
            return "@E";
        }
        public static string GetIndexOther(IndexMarkSign pms )
        {
            return GetIndexMakeSignString(pms) + "#";
        }
        private static string GetIndex(IndexMarkSign pms , string strName, bool bCompany)
        {
            switch (pms)
            {
                case IndexMarkSign.IMS_ENGLISH:
                    {
                        if (!string.IsNullOrEmpty(strName))
                        {
                            char c = strName.ToUpper()[0];
                            if (c >= 'A' && c <= 'Z')
                            {
                                return GetIndexMakeSignString(pms) + c;
                            }
                        }
                        return GetIndexOther(pms);
                    }
                case IndexMarkSign.IMS_STOKE:
                    {
                        if (!string.IsNullOrEmpty(strName))
                        {
                            char c = strName.ToUpper()[0];
                            if (c >= 'A' && c <= 'Z')
                            {
                                return GetIndexMakeSignString(pms) + c;
                            }
                        }
                        return GetIndexOther(pms);
                    }
                case IndexMarkSign.IMS_ZY:
                    {
                        return "";
                    }
                case IndexMarkSign.IMS_HANPAN:
                    {
                        if (!string.IsNullOrEmpty(strName))
                        {
                            char c = strName.ToUpper()[0];
                            if (c >= 'A' && c <= 'Z')
                            {
                                return GetIndexOther(pms);
                            }
                        }
                        return GetIndexOther(pms);
                    }
                case IndexMarkSign.IMS_KOREAN:
                    {
                        return "";
                    }
                case IndexMarkSign.IMS_JAPAN:
                    {
                        return "";
                    }
            }
            // Reached only for values outside the enum. It uses the same first-letter rule as
            // English.
            if (!string.IsNullOrEmpty(strName))
            {
                char c = strName.ToUpper()[0];
                if (c >= 'A' && c <= 'Z')
                {
                    return GetIndexMakeSignString(pms) + c;
                }
            }
            return GetIndexOther(pms);
        }
        private string MakeIndexString(string strName, bool bCompany)
        {
            return GetIndex(IndexMarkSign.IMS_ENGLISH, strName, bCompany)
                + GetIndex(IndexMarkSign.IMS_STOKE, strName, bCompany) +
                GetIndex(IndexMarkSign.IMS_ZY, strName, bCompany) +
                GetIndex(IndexMarkSign.IMS_HANPAN, strName, bCompany)+
                GetIndex(IndexMarkSign.IMS_KOREAN, strName, bCompany)+
                GetIndex(IndexMarkSign.IMS_JAPAN, strName, bCompany);
        }
        public void UpdateIndexing()
        {
            int nNameType = 0;
            string strName = "";
            string strfullIndex = "";

            if (nNameType == 0)
            {
                strName = null;
                strfullIndex = MakeIndexString(strName, false);
                this.SetFieldString(WCFieldID.Index_FirstName, strfullIndex);
                this.SetFieldString(WCFieldID.Index_LastName, strfullIndex);
            }

            strName = null;
            strfullIndex = MakeIndexString(strName, true);
            this.SetFieldString(WCFieldID.Index_Company, strfullIndex);
        }
        #endregion
        #region extra info
        /// <summary>
        /// Finalizes and reindexes the card, then serializes every field's binary data into one
        /// ';'-joined string stored in ExtraInfoBinary. RestoreExtraInfo reads it back later.
        /// </summary>
        public void PackExtraInfo()
        {
            this.FinialCard();
            UpdateIndexing();
            #region pack index mark

            this.IsBelongIndex(IndexFiledSettingType.IFST_Name, IndexMarkSign.IMS_ENGLISH, "C");
            #endregion
            #region

            // GetAllFieldID omits names, organizations and custom groups, so their binary data is
            // not packed here.
            List<WCFieldID> allFields = new List<WCFieldID>();
            this.GetAllFieldID(ref allFields);
            
            List<WSBinField> lself = new List<WSBinField>();
            string strWholeInfo = null;
            foreach (WCFieldID fid in allFields)
            {
                WSField wf = this.GetField(fid);
                if (wf != null)
                {
                    WSBinField wsBin = wf.GetBinInfo();
                    if (wsBin != null)
                    {
                        lself.Add(wsBin);
                        // A serial string that contains ';' would be cut into pieces by the split
                        // in RestoreExtraInfo, so the entries must not contain the separator.
                        if (strWholeInfo == null)
                            strWholeInfo = wsBin.GetSerialString();
                        else
                            strWholeInfo = strWholeInfo + ';' + wsBin.GetSerialString();
                    }
                }
            }
            // Written even when no field had binary data. The value is then null, and SetValue
            // receives null.
            WSField fNew = new WSField(WCFieldID.ExtraInfoBinary);
            fNew.SetValue(strWholeInfo);
            SetField(ref fNew);
            #endregion
        }
        #region restore old version data
        /// <summary>
        /// Puts the packed binary data back onto the fields. It uses the ';'-joined ExtraInfoBinary
        /// when that field exists, otherwise the XML list in ExtraInfo, and rechecks the picture
        /// files afterwards.
        /// </summary>
        public void RestoreExtraInfo()
        {
            #region new version
            WSField wf = Field(WCFieldID.ExtraInfoBinary);
            if (wf != null)
            {
                string strExtra = wf.ToString();
                if (!string.IsNullOrEmpty(strExtra))
                {
                    // Each entry is restored on its own, so one bad entry is skipped while the
                    // rest still load.
                    string[] nExtras = strExtra.Split(new char[] { ';' });
                    foreach (string strE in nExtras)
                    {
                        try
                        {
                            WSBinField wff = new WSBinField();
                            if (wff.RestorefromSerialString(strE))
                            {
                                // Entries whose WCID names a field no longer on the card are
                                // dropped.
                                WSField wfDes = GetField((WCFieldID)wff.WCID);
                                if (wfDes != null)
                                {
                                    wfDes.SetBinData(wff);
                                }
                            }
                        }
                        catch (Exception ss)
                        {
                            ss.Message.ToString();
                        }
                        
                    }
                }
                
            }
            #endregion
            #region old version
            else
            {
                WSField wfi = Field(WCFieldID.ExtraInfo);
                if (wfi != null)
                {
                    string strELocal = wfi.ToString();
                    if (!string.IsNullOrEmpty(strELocal))
                    {
                        try
                        {
                            XmlSerializer mySerializer = new XmlSerializer(typeof(List<WSBinField>));
                            StringReader stringReadNameCardInfoList = new StringReader(strELocal);
                            XmlReaderSettings readerSettings = new XmlReaderSettings();
                            // DTDs are prohibited and no resolver is set, so parsing the stored
                            // XML cannot fetch external entities.
                            readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                            readerSettings.XmlResolver = null;
                            XmlReader xmlReader = XmlReader.Create(stringReadNameCardInfoList, readerSettings);

                            List<WSBinField> wsBinFields = (List<WSBinField>)mySerializer.Deserialize(xmlReader);
                            xmlReader.Close();
                            stringReadNameCardInfoList.Close();
                            foreach (WSBinField bFieldLocal in wsBinFields)
                            {
                                WSField fDes = GetField((WCFieldID)bFieldLocal.WCID);
                                if (fDes != null)
                                {
                                    fDes.SetBinData(bFieldLocal);
                                }
                            }
                            // ExtraInfo is emptied only after a successful load. A failed parse
                            // leaves it as it was for a later attempt.
                            wfi.SetValue("");
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
            }
            #endregion
            // Runs on both paths so the side type matches the picture files actually on disk.
            this.CheckCardSide();
        }
        #endregion
        #endregion
        /// <summary>
        /// An insert needs a non-zero label and a card id. A full modify is always accepted. Reads
        /// from the database and any other mode are rejected.
        /// </summary>
        public bool IsValidate()
        {
            switch (m_stUserFor)
            {
                case CARD_USE_FOR.CUF_INSTER_TO_DB:
                    {
                        if ((int)LabelID == 0)
                            return false;
                        if (CardID.Length <= 0)
                            return false;
                        return true;
                    }
                case CARD_USE_FOR.CUF_MODIFY_ALL_TO_DB:
                    return true;
                case CARD_USE_FOR.CUF_GET_FROM_DB:
                    return false;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Scans every category value through GetShareGroupByCateID, so the result always matches
        /// the routing used by SetField and GetField.
        /// </summary>
        public static List<WCFieldCateID> GetCateIDbyShareGroup(SHARE_GROUP sg)
        {
            List<WCFieldCateID> ncates = new List<WCFieldCateID>();
            int nTypeAllCount = Enum.GetValues(typeof(WCFieldCateID)).Length;
            for (int i = 0; i < nTypeAllCount; i++)
            {
                WCFieldCateID nCid = (WCFieldCateID)Enum.GetValues(typeof(WCFieldCateID)).GetValue(i);
                if (sg == WSCard.GetShareGroupByCateID(nCid))
                {
                    ncates.Add(nCid);
                }
            }
            return ncates;
        }
        /// <summary>
        /// The single routing table behind field storage. Adding a category here decides which
        /// group stores it. Categories not listed get SG_NONE and cannot be stored or read.
        /// CategoryID goes to the normal bag, not to SG_CATEGORY.
        /// </summary>
        public static SHARE_GROUP GetShareGroupByCateID(WCFieldCateID fCateID)
        {
            SHARE_GROUP sh = SHARE_GROUP.SG_NONE;
            switch (fCateID)
            {
                case WCFieldCateID.Name:
                case WCFieldCateID.First_Name:
                case WCFieldCateID.Last_Name:
                case WCFieldCateID.Middle_Name:
                case WCFieldCateID.Pronu_First_Name:
                case WCFieldCateID.Pronu_Last_Name:
                case WCFieldCateID.Pronu_Name:
                case WCFieldCateID.Name_Asia:
                case WCFieldCateID.Prefix:
                case WCFieldCateID.Suffix:
                    sh = SHARE_GROUP.SG_NAME;
                    break;
                case WCFieldCateID.Company:
                case WCFieldCateID.Position:
                case WCFieldCateID.Department:
                case WCFieldCateID.Pronu_Company:
                    sh = SHARE_GROUP.SG_COMPANY;
                    break;
                case WCFieldCateID.Office_Address:
                case WCFieldCateID.Home_Address:
                case WCFieldCateID.Other_Address:
                    sh = SHARE_GROUP.SG_ADDRESS;
                    break;
                case WCFieldCateID.Office_TEL:
                case WCFieldCateID.Home_TEL:
                case WCFieldCateID.Company_Main_TEL:
                case WCFieldCateID.Primary_TEL:
                case WCFieldCateID.Office_FAX:
                case WCFieldCateID.Home_FAX:
                case WCFieldCateID.Other_FAX:
                case WCFieldCateID.Mobile:
                case WCFieldCateID.Pager:
                case WCFieldCateID.GoogleVoice:
                case WCFieldCateID.IPhone:
                case WCFieldCateID.Other_TEL:
                    sh = SHARE_GROUP.SG_PHONE;
                    break;
                case WCFieldCateID.Office_Email:
                case WCFieldCateID.Home_Email:
                case WCFieldCateID.Other_Email:
                    sh = SHARE_GROUP.SG_EMAIL;
                    break;
                case WCFieldCateID.Office_Web:
                case WCFieldCateID.Home_Web:
                case WCFieldCateID.Other_Web:
                case WCFieldCateID.HomePage:
                case WCFieldCateID.Blog:
                case WCFieldCateID.PersonInfo:
                    sh = SHARE_GROUP.SG_WEB;
                    break;
                case WCFieldCateID.Msn:
                case WCFieldCateID.Skype:
                case WCFieldCateID.QQ:
                case WCFieldCateID.YahooMessage:
                case WCFieldCateID.ICQ:
                case WCFieldCateID.Google_Talk:
                case WCFieldCateID.Jabber:
                case WCFieldCateID.AIM:
                    sh = SHARE_GROUP.SG_IMS;
                    break;
                case WCFieldCateID.Anniversary:
                case WCFieldCateID.Other_Date:
                    sh = SHARE_GROUP.SG_DATE;
                    break;
                case WCFieldCateID.User_Define:
                case WCFieldCateID.User_Define1:
                case WCFieldCateID.User_Define2:
                case WCFieldCateID.User_Define3:
                case WCFieldCateID.User_Define4:
                case WCFieldCateID.User_Define5:
                case WCFieldCateID.User_Define6:
                case WCFieldCateID.User_Define7:
                case WCFieldCateID.User_Define8:
                case WCFieldCateID.User_Define9:
                case WCFieldCateID.User_Define10:
                case WCFieldCateID.User_Define11:
                case WCFieldCateID.User_Define12:
                case WCFieldCateID.User_Define13:
                case WCFieldCateID.User_Define14:
                case WCFieldCateID.User_Define15:
                    sh = SHARE_GROUP.SG_USERDEFINE;
                    break;
                case WCFieldCateID.User_Custom_Head:
                case WCFieldCateID.User_Custom_Content:
                    sh = SHARE_GROUP.SG_USERCUSTOM;
                    break;
                case WCFieldCateID.Corpate_Number:
                case WCFieldCateID.Nick_Name:
                case WCFieldCateID.Spouse:
                case WCFieldCateID.Birthday:
                case WCFieldCateID.Note:
                case WCFieldCateID.Mdy_Time:
                case WCFieldCateID.Crt_Time:
                case WCFieldCateID.Recognize_charset:
                case WCFieldCateID.Status:
                case WCFieldCateID.Favorite:
                case WCFieldCateID.PP_ACNT_ID:
                case WCFieldCateID.GoogleExtentField:
                case WCFieldCateID.Card_ID:
                case WCFieldCateID.Index_FirstName:
                case WCFieldCateID.Index_LastName:
                case WCFieldCateID.Index_Company:
                case WCFieldCateID.CardSideType:
                case WCFieldCateID.LabelID:
                case WCFieldCateID.CardSideLength:
                case WCFieldCateID.Index_Full_Name:
                case WCFieldCateID.Index_Full_Name_Aaia:
                case WCFieldCateID.ExtraInfo:
                     sh = SHARE_GROUP.SG_NORMAL;
                     break;
                case WCFieldCateID.CategoryID:
                     sh = SHARE_GROUP.SG_NORMAL;
                     break;
                case WCFieldCateID.Pic_Name:
                case WCFieldCateID.Logo_Pic_Name:
                    sh = SHARE_GROUP.SG_IMAGEFILE;
                    break;
            }
            return sh;
        }
        /// <summary>
        /// Slot caps per group. They agree with the constructor capacities: -1 for the normal bag,
        /// 4 names, 6 organizations, 16 user-defined and custom, 7 picture fields. SG_NONE gives 0.
        /// </summary>
        public static int GetFieldCateMaxCount(WCFieldCateID cID)
        {
            SHARE_GROUP sh = GetShareGroupByCateID(cID);
            switch (sh)
            {
                case SHARE_GROUP.SG_NAME:
                    return 4;
                case SHARE_GROUP.SG_ADDRESS:
                    return 6;
                case SHARE_GROUP.SG_COMPANY:
                    return 6;
                case SHARE_GROUP.SG_CATEGORY:
                    return -1;
                case SHARE_GROUP.SG_EMAIL:
                    return 6;
                case SHARE_GROUP.SG_IMS:
                    return 10;
                case SHARE_GROUP.SG_DATE:
                    return 4;
                case SHARE_GROUP.SG_USERDEFINE:
                    return 16;
                case SHARE_GROUP.SG_USERCUSTOM:
                    return 16;
                case SHARE_GROUP.SG_NORMAL:
                    return -1;
                case SHARE_GROUP.SG_PHONE:
                    return 16;
                case SHARE_GROUP.SG_WEB:
                    return 6;
                case SHARE_GROUP.SG_IMAGEFILE:
                    return 7;
            }
            return 0;
        }
        /// <summary>
        /// Appends ids from the phone, e-mail, web, messaging, address, user-defined, nickname,
        /// normal, picture and date groups. Names, organizations and custom groups are not listed,
        /// so callers that walk this list skip them. A null list is replaced with a new one.
        /// </summary>
        public void GetAllFieldID(ref List<WCFieldID> lFieldID)
        {
            if (lFieldID == null)
                lFieldID = new List<WCFieldID>();
            this.m_gsPhone.GetAllFieldID(ref lFieldID);
            this.m_gsEmail.GetAllFieldID(ref lFieldID);
            this.m_gsWeb.GetAllFieldID(ref lFieldID);
            this.m_gsIms.GetAllFieldID(ref lFieldID);
            this.m_gsAddr.GetAllFieldID(ref lFieldID);

            this.m_UserDefine.GetAllField(ref lFieldID);
            this.m_NickName.GetAllField(ref lFieldID);

            this.m_rNormalField.GetAllField(ref lFieldID);

            m_gfPic.GetAllField(ref lFieldID);

            this.m_gsDate.GetAllFieldID(ref lFieldID);
        }
        /// <summary>
        /// Rebuilds the id list on every read, so it costs a full walk and, like GetAllFieldID,
        /// leaves out names, organizations and custom groups.
        /// </summary>
        public int Count
        {
            get
            {
                List<WCFieldID> vC = new List<WCFieldID>();
                GetAllFieldID(ref vC);
                return vC.Count;
            }
        }
        /// <summary>
        /// Returns the first sequence from 0 to 15 with no stored field. Example: with Mobile 0 and
        /// 1 taken, it returns the Mobile id with sequence 2. When all 16 are taken it returns
        /// NULLFIELD, which SetField refuses.
        /// </summary>
        public WCFieldID GetNewIDbyCate(WCFieldCateID nCateID)
        {
            for (ushort i = 0; i < 16; i++)
            {
                WCFieldID fValue = WSField.GetFieldID(nCateID, i);
                if (GetField(fValue) == null)
                    return fValue;
            }
            int ncount = Count;
            return WCFieldID.NULLFIELD;
        }
        /// <summary>
        /// Returns the live group, not a copy, so changes made through it bypass FinialCard until a
        /// later call.
        /// </summary>
        public WSGroups<WSNameGroup> Name
        {
            get
            {
                return m_NameGroups;
            }
        }
        public WSGroups<WSOrgianGroup> Organization
        {
            get
            {
                return m_nOrganizations;
            }
        }
        public WSGroupShare Phone
        {
            get
            {
                return m_gsPhone;
            }
        }
        public WSGroupShare Address
        {
            get
            {
                return m_gsAddr;
            }
        }
        public WSGroupShare Ims
        {
            get
            {
                return m_gsIms;
            }
        }
        public WSGroupShare Web
        {
            get
            {
                return m_gsWeb;
            }
        }
        public WSGroupShare EMail
        {
            get
            {
                return m_gsEmail;
            }
        }
        public WSGroupShare Date
        {
            get
            {
                return m_gsDate;
            }
        }
        public WSGroups<WSUserCustomGroup> UserCustom
        {
            get
            {
                return m_UserCustomGroups;
            }
        }
        #region call and send
        /// <summary>
        /// Returns false for every card.
        /// </summary>
        public bool IsSocialable
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// True when any messaging field or any phone field holds a value. Empty slots do not
        /// count.
        /// </summary>
        public bool IsSkypeable
        {
            get
            {
                for (int im = 0; im < Ims.Count; im++)
                {
                    if (!Ims[im].IsEmpty(false))
                        return true;
                }
                for (int im = 0; im < Phone.Count; im++)
                {
                    if (!Phone[im].IsEmpty(false))
                        return true;
                }
                return false;
            }

        }
        
        #endregion
        #region

        public bool IsFrontPicExist
        {
            get
            {
                if (string.IsNullOrEmpty(Front_Pic))
                {
                    return false;
                }
                return true;
            }
        }
        public bool IsBackPicExist
        {
            get
            {
                if (string.IsNullOrEmpty(Back_Pic))
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Uses the stored pixel sizes. Only a height strictly greater than the width counts as
        /// vertical, so equal or zero sizes give horizontal.
        /// </summary>
        public bool IsVert(bool bFront)
        {
            if (bFront)
            {
                if (FrontCardHeight > FrontCardWidth)
                    return true;
                return false;
            }
            else
            {
                if (BackCardHeight > BackCardWidth)
                    return true;
                return false;
            }
        }
        public bool IsFliped { get; set; }
        /// <summary>
        /// Example: a front at 1000 × 600 and a back with no size fields gives
        /// IS_DOUBLE_FRONT_H_BACK_H, because missing sizes read as 0 and count as horizontal.
        /// </summary>
        public IMAGESTATUS CardPicStatus
        {
            get
            {
                if (IsFrontPicExist)
                {
                    if (IsBackPicExist)
                    {
                        if (IsVert(true))
                        {
                            if (IsVert(false))
                            {
                                return IMAGESTATUS.IS_DOUBLE_FRONT_V_BACK_V;
                            }
                            else
                            {
                                return IMAGESTATUS.IS_DOUBLE_FRONT_V_BACK_H;
                            }
                        }
                        else
                        {
                            if (IsVert(false))
                            {
                                return IMAGESTATUS.IS_DOUBLE_FRONT_H_BACK_V;
                            }
                            else
                            {
                                return IMAGESTATUS.IS_DOUBLE_FRONT_H_BACK_H;
                            }
                        }
                    }
                    else
                    {
                        if (IsVert(true))
                            return IMAGESTATUS.IS_SINGLE_FRONT_V;
                        else
                            return IMAGESTATUS.IS_SINGLE_FRONT_H;
                    }
                }
                else
                {
                    if (IsBackPicExist)
                    {
                        if (IsVert(false))
                            return IMAGESTATUS.IS_SINGLE_BACK_V;
                        else
                            return IMAGESTATUS.IS_SINGLE_BACK_H;
                    }
                    else
                    {
                        return IMAGESTATUS.IS_NONE;
                    }
                }
            }
        }
        /// <summary>
        /// Returns "" both when the field is absent and when its value is empty, never null. Other
        /// code tests Length directly on these paths.
        /// </summary>
        public string Front_Pic
        {
            get
            {
                WSField wf = m_gfPic.GetField(WCFieldID.Front_Pic_Name);
                if (wf != null)
                {
                    string sdf = wf.ToString();
                    if (sdf != null && sdf.Length > 0)
                        return sdf;
                    return "";
                }
                return "";
            }
        }
        public string Front_Pic_Thumb
        {
            get
            {
                WSField wf = m_gfPic.GetField(WCFieldID.Front_Pic_Name_Thumb);
                if (wf != null)
                {
                    string sdf = wf.ToString();
                    if (sdf != null && sdf.Length > 0)
                        return sdf;
                    return "";
                }
                return "";
            }
        }
        public string Front_Pic_Google
        {
            get
            {
                WSField wf = m_gfPic.GetField(WCFieldID.Front_Pic_Name_Google);
                if (wf != null)
                {
                    string sdf = wf.ToString();
                    if (sdf != null && sdf.Length > 0)
                        return sdf;
                    return "";
                }
                return "";
            }
        }
        public string Back_Pic
        {
            get
            {
                WSField wf = m_gfPic.GetField(WCFieldID.Back_Pic_Name);
                if (wf != null)
                {
                    string sdf = wf.ToString();
                    if (sdf != null && sdf.Length > 0)
                        return sdf;
                    return "";
                }
                return "";
            }
        }
        public string Back_Pic_Thumb
        {
            get
            {
                WSField wf = m_gfPic.GetField(WCFieldID.Back_Pic_Name_Thumb);
                if (wf != null)
                {
                    string sdf = wf.ToString();
                    if (sdf != null && sdf.Length > 0)
                        return sdf;
                    return "";
                }
                return "";
            }
        }
        public string Back_Pic_Google
        {
            get
            {
                WSField wf = m_gfPic.GetField(WCFieldID.Back_Pic_Name_Google);
                if (wf != null)
                {
                    string sdf = wf.ToString();
                    if (sdf != null && sdf.Length > 0)
                        return sdf;
                    return "";
                }
                return "";
            }
        }
        public string Logo
        {
            get
            {
                WSField wf = m_gfPic.GetField(WCFieldID.Logo_Pic_Name);
                if (wf != null)
                {
                    string sdf = wf.ToString();
                    if (sdf != null && sdf.Length > 0)
                        return sdf;
                    return "";
                }
                return "";
            }
        }
        public WSCateField Category
        {
            get
            {
                return m_gsCate;
            }
        }
        public bool UpdateImage(byte[] buf, CardImageType cit)
        {
            if (buf != null)
            {
                WSField wf = null;
                WSField wfT = null;
                WSField wfGoogle = null;
                switch (cit)
                {
                    case CardImageType.CIT_FRONT:
                        {
                            wf = m_gfPic.GetField(WCFieldID.Front_Pic_Name);
                            WSField wfThumb = m_gfPic.GetField(WCFieldID.Front_Pic_Name_Thumb);
                            wfGoogle = m_gfPic.GetField(WCFieldID.Front_Pic_Name_Google);
                            if (wf == null)
                                wf = new WSField(WCFieldID.Front_Pic_Name);
                            if (wfThumb == null)
                                wfT = new WSField(WCFieldID.Front_Pic_Name_Thumb);
                            if (wfGoogle == null)
                                wfGoogle = new WSField(WCFieldID.Front_Pic_Name_Google);

                            break;
                        }
                    case CardImageType.CIT_BACK:
                        {
                            wf = m_gfPic.GetField(WCFieldID.Back_Pic_Name);
                            WSField wfThumb = m_gfPic.GetField(WCFieldID.Back_Pic_Name_Thumb);
                            wfGoogle = m_gfPic.GetField(WCFieldID.Back_Pic_Name_Google);
                            if (wf == null)
                                wf = new WSField(WCFieldID.Back_Pic_Name);
                            if (wfThumb == null)
                                wfT = new WSField(WCFieldID.Back_Pic_Name_Thumb);
                            if (wfGoogle == null)
                                wfGoogle = new WSField(WCFieldID.Back_Pic_Name_Google);
                            break;
                        }
                    case CardImageType.CIT_LOGO:
                        {
                            wf = m_gfPic.GetField(WCFieldID.Logo_Pic_Name);
                            if (wf == null)
                                wf = new WSField(WCFieldID.Logo_Pic_Name);
                            break;
                        }
                    default:
                        {
                            throw(new Exception("card insert type fail"));
                        }
                }
            }
            return false;
        }
        /// <summary>
        /// An empty or null path deletes the chosen image: for each of its name, thumbnail and
        /// Google-copy fields it resets the pixel sizes and modify time, deletes the file and
        /// removes the field. A non-empty path must name an existing file and goes to the insert
        /// branch.
        /// </summary>
        public bool UpdateImage(string strImgFile, CardImageType cit)
        {
            if (strImgFile == null || strImgFile.Length == 0)
            {
                #region Delete
                WSField wf = null;
                WSField wfT = null;
                WSField wfGoogle = null;
                switch (cit)
                {
                    case CardImageType.CIT_FRONT:
                        {
                            wf = m_gfPic.GetField(WCFieldID.Front_Pic_Name);
                            wfT = m_gfPic.GetField(WCFieldID.Front_Pic_Name_Thumb);
                            wfGoogle = m_gfPic.GetField(WCFieldID.Front_Pic_Name_Google);
                            break;
                        }
                    case CardImageType.CIT_BACK:
                        {
                            wf = m_gfPic.GetField(WCFieldID.Back_Pic_Name);
                            wfT = m_gfPic.GetField(WCFieldID.Back_Pic_Name_Thumb);
                            wfGoogle = m_gfPic.GetField(WCFieldID.Back_Pic_Name_Google);
                            break;
                        }
                    case CardImageType.CIT_LOGO:
                        {
                            wf = m_gfPic.GetField(WCFieldID.Logo_Pic_Name);
                            break;
                        }
                    default:
                        {
                            throw (new Exception("card insert type fail"));
                        }
                }

                string strPath = "";

                // Pixel sizes and the local modify time are reset before the delete, so they are
                // already cleared even if the delete then fails.
                if (wf != null)
                {
                    switch (cit)
                    {
                        case WSCard.CardImageType.CIT_FRONT:
                            {
                                SetIntField(WCFieldID.Front_CardHeight, 0);
                                SetIntField(WCFieldID.Front_CardWidth, 0);
                                this.RemoveFieldByFieldID(WCFieldID.Front_Pic_Local_Mdy_Time);
                                strPath = Front_Pic;
                                break;
                            }
                        case WSCard.CardImageType.CIT_BACK:
                            {
                                SetIntField(WCFieldID.Back_CardHeight, 0);
                                SetIntField(WCFieldID.Back_CardWidth, 0);
                                this.RemoveFieldByFieldID(WCFieldID.Back_Pic_Local_Mdy_Time);
                                strPath = Back_Pic;
                                break;
                            }
                        case WSCard.CardImageType.CIT_LOGO:
                            {
                                strPath = Logo;
                                this.RemoveFieldByFieldID(WCFieldID.Logo_Pic_Local_Mdy_Time);
                                break;
                            }
                    }

                    // File.Delete does nothing for a missing file but throws for an empty path or
                    // a locked file. On any throw the field is still removed, the side type is
                    // recomputed and false is returned, and the thumbnail and Google-copy fields
                    // are left untouched.
                    try
                    {
                        File.Delete(strPath);
                    }
                    catch (System.Exception e)
                    {
                        e.Message.ToString();
                        m_gfPic.RemoveField(wf.GetID());

                        this.UpdateCardSideType();
                        return false;
                    }
                    m_gfPic.RemoveField(wf.GetID());
                }
                // wfT and wfGoogle stay null for the logo, so these blocks only act on front and
                // back images.
                if (wfT != null)
                {
                    switch (cit)
                    {
                        case WSCard.CardImageType.CIT_FRONT:
                            {
                                SetIntField(WCFieldID.Front_CardHeight, 0);
                                SetIntField(WCFieldID.Front_CardWidth, 0);
                                strPath = Front_Pic_Thumb;
                                break;
                            }
                        case WSCard.CardImageType.CIT_BACK:
                            {
                                SetIntField(WCFieldID.Back_CardHeight, 0);
                                SetIntField(WCFieldID.Back_CardWidth, 0);
                                strPath = Back_Pic_Thumb;
                                break;
                            }
                    }

                    try
                    {
                        File.Delete(strPath);
                    }
                    catch (System.Exception)
                    {
                        m_gfPic.RemoveField(wfT.GetID());
                        this.UpdateCardSideType();
                        return false;
                    }
                    m_gfPic.RemoveField(wfT.GetID());
                }
                if (wfGoogle != null)
                {
                    switch (cit)
                    {
                        case WSCard.CardImageType.CIT_FRONT:
                            {
                                SetIntField(WCFieldID.Front_CardHeight, 0);
                                SetIntField(WCFieldID.Front_CardWidth, 0);
                                strPath = Front_Pic_Google;
                                break;
                            }
                        case WSCard.CardImageType.CIT_BACK:
                            {
                                SetIntField(WCFieldID.Back_CardHeight, 0);
                                SetIntField(WCFieldID.Back_CardWidth, 0);
                                strPath = Back_Pic_Google;
                                break;
                            }
                    }
                    try
                    {
                        File.Delete(strPath);
                    }
                    catch (System.Exception e)
                    {
                        e.Message.ToString();
                        m_gfPic.RemoveField(wfGoogle.GetID());
                        this.UpdateCardSideType();
                        return false;
                    }
                    m_gfPic.RemoveField(wfGoogle.GetID());
                }
               
                #endregion
            }
            else
            {
                #region Insert Update
                // A path to a file that does not exist returns false and leaves the card
                // unchanged.
                if (!File.Exists(strImgFile))
                    return false;

                string strName = strImgFile;
                WSField wf = null;
                WSField wfT = null;
                WSField wfGoogle = null;
                switch (cit)
                {
                    case CardImageType.CIT_FRONT:
                        {
                            wf = m_gfPic.GetField(WCFieldID.Front_Pic_Name);
                            if (wf == null)
                                wf = new WSField(WCFieldID.Front_Pic_Name);
                            if (wfT == null)
                                wfT = new WSField(WCFieldID.Front_Pic_Name_Thumb);
                            if (wfGoogle == null)
                                wfGoogle = new WSField(WCFieldID.Front_Pic_Name_Google);
                            break;
                        }
                    case CardImageType.CIT_BACK:
                        {
                            wf = m_gfPic.GetField(WCFieldID.Back_Pic_Name);
                            if (wf == null)
                                wf = new WSField(WCFieldID.Back_Pic_Name);
                            if (wfT == null)
                                wfT = new WSField(WCFieldID.Back_Pic_Name_Thumb);
                            if (wfGoogle == null)
                                wfGoogle = new WSField(WCFieldID.Back_Pic_Name_Google);
                            break;
                        }
                    case CardImageType.CIT_LOGO:
                        {
                            wf = m_gfPic.GetField(WCFieldID.Logo_Pic_Name);
                            if (wf == null)
                                wf = new WSField(WCFieldID.Logo_Pic_Name);
                            break;
                        }
                    // An image type outside the enum throws instead of silently writing nothing.
                    default:
                        {
                            throw (new Exception("card insert type fail"));
                        }
                }
                try
                {
                    wf.SetValue(strName);
                    m_gfPic.SetField(ref wf);
                    this.UpdateCardSideType();
                    return true;
                }
                catch (System.Exception e)
                {
                    e.Message.ToString();
                    this.UpdateCardSideType();
                    return false;
                }
                #endregion
            }
            // Reached only by the delete branch once all present fields were removed without
            // error.
            UpdateCardSideType();
            return true;
        }
        /// <summary>
        /// Stores the side type computed from which picture paths are non-empty, the same rule the
        /// CardSideType getter uses.
        /// </summary>
        private void UpdateCardSideType()
        {
            if (Front_Pic != null && Front_Pic.Length > 0)
            {
                if (Back_Pic != null && Back_Pic.Length > 0)
                    CardSideType = CARD_SIDE_TYPE.CST_DOUBLE;
                else
                    CardSideType = CARD_SIDE_TYPE.CST_SINGLE;
            }
            else
            {
                if (Back_Pic != null && Back_Pic.Length > 0)
                    CardSideType = CARD_SIDE_TYPE.CST_SINGLE;
                else
                    CardSideType = CARD_SIDE_TYPE.CST_NOCARD;
            }
        }
        /// <summary>
        /// Encodes the WPF image to BMP in memory, then copies it into a new Bitmap. GDI+ needs the
        /// stream of a stream-backed Bitmap to stay open, and the copy no longer depends on the
        /// stream disposed here.
        /// </summary>
        private Bitmap BitmapImage2Bitmap(BitmapImage bitmapImage)
        {
            using (MemoryStream outStream = new MemoryStream())
            {
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapImage));
                enc.Save(outStream);
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(outStream);

                return new Bitmap(bitmap);
            }
        }
        /// <summary>
        /// Scales by the smaller of the width and height ratios, so the image fits inside size and
        /// keeps its proportions. Example: 800 × 400 into 400 × 400 uses 0.5 and gives 400 × 200.
        /// </summary>
        private static System.Drawing.Image ResizeImage(System.Drawing.Image imgToResize, Size size)
        {
            int sourceWidth = imgToResize.Width;
            int sourceHeight = imgToResize.Height;

            float nPercent = 0;
            float nPercentW = 0;
            float nPercentH = 0;

            nPercentW = ((float)size.Width / (float)sourceWidth);
            nPercentH = ((float)size.Height / (float)sourceHeight);

            if (nPercentH < nPercentW)
                nPercent = nPercentH;
            else
                nPercent = nPercentW;

            int destWidth = (int)(sourceWidth * nPercent);
            int destHeight = (int)(sourceHeight * nPercent);

            Bitmap b = new Bitmap(destWidth, destHeight);
            Graphics g = Graphics.FromImage(b);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.DrawImage(imgToResize, 0, 0, destWidth, destHeight);
            // Free memory and return image
            g.Dispose();
            return b;
        }
        /// <summary>
        /// Linear search of the installed encoders by MIME type. Returns null when none matches.
        /// </summary>
        private static System.Drawing.Imaging.ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            int j;
            System.Drawing.Imaging.ImageCodecInfo[] encoders;
            encoders = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
            for (j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            return null;
        }
        /// <summary>
        /// Reads a picture's pixel size and writes its thumbnail and Google-named copy. It may
        /// rewrite the source file at 300 DPI first. When a thumbnail is made from a larger image,
        /// width and height return the thumbnail's size, not the source's.
        /// </summary>
        public bool GetImagePixel(string strFileName, ref int width, ref int height, string strThumbFileName, string strGoogleFileName, CardImageType cit)
        {
            width = 0;
            height = 0;
            Byte[] objData = null;
            int trycount = 0;
            // Retries the read up to 20 times, 300 ms apart, about six seconds in all, while
            // another process still holds the file.
            while (trycount < 20)
            {
                try
                {
                    BinaryReader fs = new BinaryReader(File.Open(strFileName, FileMode.Open, FileAccess.Read, FileShare.Read));
                    FileInfo fi = new FileInfo(strFileName);
                    objData = fs.ReadBytes((int)fi.Length);
                    fs.Close();
                }
                catch (System.Exception)
                {
                    trycount++;
                    System.Threading.Thread.Sleep(300);
                    continue;
                }
                break;
            }
            // When the file could never be read, both outputs are plain copies of the original,
            // and width and height stay 0.
            if (objData == null)
            {
                try
                {
                    File.Copy(strFileName, strThumbFileName, true);
                }
                catch (System.Exception)
                {
                    return false;
                }
                try
                {
                    File.Copy(strFileName, strGoogleFileName, true);
                }
                catch (System.Exception)
                {
                    return false;
                }
                return true;
            }
            if (objData != null)
            {
                BitmapImage bitmapImage = null;
                try
                {
                    // OnLoad decodes everything during EndInit, so later code does not depend on
                    // the memory stream staying open.
                    bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = new MemoryStream(objData);
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                    if (bitmapImage.DpiX != 300 || bitmapImage.DpiY != 300)
                    {
                        // Image.FromFile keeps the file locked until disposed. The copy is made
                        // and the source disposed before saving over the same path, and the file
                        // is saved as JPEG whatever its original format.
                        using (Bitmap srcBitmap = (Bitmap)System.Drawing.Image.FromFile(strFileName))
                        {
                            using (Bitmap dpiBitmap = new Bitmap(srcBitmap))
                            {
                                srcBitmap.Dispose();
                                dpiBitmap.SetResolution(300f, 300f);
                                dpiBitmap.Save(strFileName, ImageFormat.Jpeg);
                            }
                        }
                    }

                    // Pixel sizes come from the image decoded before any DPI rewrite. The rewrite
                    // keeps the pixels, so the sizes still hold. A decode failure leaves them at
                    // 0.
                    width = bitmapImage.PixelWidth;
                    height = bitmapImage.PixelHeight;
                }
                catch (System.Exception)
                {
                }
                if (strGoogleFileName != null && strGoogleFileName.Length > 0 && bitmapImage != null)
                {

                    FileInfo fi = new FileInfo(strFileName);
                    long maxsize = GOOGLEIMGMAXSIZE;
                    if (fi.Length > maxsize)
                    {
                        try
                        {
                            // The quality percentage is the size ratio capped at 30. Example: a
                            // 1,024,000-byte file gives floor(153600 / 1024000 × 100) = 15, and a
                            // 400,000-byte file gives 38, capped to 30.
                            int nper = (int)(Math.Floor(((double)maxsize / fi.Length) * 100));
                            if (nper > 30)
                                nper = 30;

                            // The target is the image's own size, so this step only re-encodes at
                            // lower JPEG quality and keeps every pixel. The size tested is the
                            // file after any DPI rewrite.
                            Size sz = new Size(width, height);
                            System.Drawing.Image tmpb;
                            using (Bitmap srcb = BitmapImage2Bitmap(bitmapImage))
                            {
                                tmpb = ResizeImage(srcb, sz);
                            }
                            System.Drawing.Imaging.EncoderParameters ep = new System.Drawing.Imaging.EncoderParameters(1);
                            ep.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)nper);

                            System.Drawing.Imaging.ImageCodecInfo codert = GetEncoderInfo("image/jpeg");

                            using (tmpb)
                            {
                                tmpb.Save(strGoogleFileName, codert, ep);
                            }
                        }
                        catch (System.Exception e)
                        {
                            e.Message.ToString();
                            try
                            {
                                File.Copy(strFileName, strGoogleFileName, true);
                            }
                            catch (System.Exception ee)
                            {
                                ee.Message.ToString();
                            }
                        }
                    }
                    else
                    {
                        try
                        {
                            File.Copy(strFileName, strGoogleFileName, true);
                        }
                        catch (System.Exception)
                        {

                        }
                        
                    }
                }
                // Images whose larger side is at most 400 pixels, including an undecoded one with
                // both sizes 0, are copied unchanged as the thumbnail.
                if (strThumbFileName != null && strThumbFileName.Length > 0)
                {
                    int bigger = Math.Max(width, height);
                    if (bigger > 400)
                    { 
                        try
                        {
                            // The larger side becomes 400 and the other is scaled by the same
                            // factor. Example: 1200 × 700 gives a factor of 3 and 400 × 233, 600 ×
                            // 1000 gives 240 × 400, and a square gives 400 × 400.
                            double per = bigger / 400d;
                            int newW, newH;
                            newW = 0;
                            newH = 0;
                            if (width > height)
                            {
                                newW = 400;
                                newH = (int)(height / per);
                            }
                            else if (width < height)
                            {
                                newH = 400;
                                newW = (int)((float)width / per);
                            }
                            else
                            {
                                newW = 400;
                                newH = 400;
                            }
                            // The ref outputs are overwritten with the thumbnail size here, which
                            // is what the caller receives.
                            width = newW;
                            height = newH;
                            Size sz = new Size(newW, newH);



                            System.Drawing.Image tmpb;
                            using (Bitmap srcb = BitmapImage2Bitmap(bitmapImage))
                            {
                                tmpb = ResizeImage(srcb, sz);
                            }
                          

                            

                            System.Drawing.Imaging.EncoderParameters ep = new System.Drawing.Imaging.EncoderParameters(1);
                            ep.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)40);
                            
                            System.Drawing.Imaging.ImageCodecInfo codert = GetEncoderInfo("image/jpeg");

                            using (tmpb)
                            {
                                tmpb.Save(strThumbFileName, codert, ep);
                            }
                        }
                        catch (System.Exception)
                        {
                            // When the resize or save fails, the original is copied as the
                            // thumbnail. Only a failed copy makes the method return false.
                            try
                            {
                                File.Copy(strFileName, strThumbFileName, true);
                            }
                            catch (System.Exception)
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        try
                        {
                            File.Copy(strFileName, strThumbFileName, true);
                        }
                        catch (System.Exception ee)
                        {
                            ee.Message.ToString();
                            return false;
                        }
                    }
                }
                return true;
            }
            return true;
        }
        #endregion

        #endregion

        #endregion
    }
}
