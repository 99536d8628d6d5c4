/*
 * Holds one scanned business card as typed fields kept in share groups: names, companies, phones,
 * e-mails, web, IMs, social links, dates, addresses, user-defined and user-custom entries, normal
 * fields and picture paths. SetField, GetField and RemoveFieldByFieldID route every field ID to
 * its group through GetShareGroupByCateID, and every higher operation (merge, split, replace,
 * clone, side switching, text export) is built on those calls. Images are copied or written under
 * the project picture folder with names built from CardID, and GetImagePixel derives the thumbnail
 * and size-capped copies, so a card needs its ID before any image is stored. The side type is
 * derived from which image paths are set, so image changes decide which merge, split and switch
 * operations are allowed. Sorting reads the global sort field in CompareTo, and UpdateIndexing
 * stores per-script index strings that GetIndexBelong parses later.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;

using WSBUtility;

namespace MiriVio
{
    /// <summary>
    /// Serialized through ISerializable with the explicit keys below, and raises PropertyChanged
    /// for IsCheck so a bound list can follow the check state. Field access always goes through the
    /// share group chosen by the field's category.
    /// </summary>
    [DebuggerDisplay("{FrontName,nq}, {BackName, nq}")]
    [Serializable]
    public class WSCard : WSCardBase,IComparable, ISerializable, INotifyPropertyChanged
    {
        public bool IsTheSameCard;
        /// <summary>
        /// Usage mode. IsValidate and InitBasicField branch on it, and only CUF_INSTER_TO_DB makes
        /// InitBasicField create a card ID and timestamps.
        /// </summary>
        private CARD_USE_FOR m_stUserFor;
        /// <summary>
        /// A file size in bytes: GetImagePixel compares the image file's length with it to decide
        /// between re-encoding the Google copy and copying the file unchanged.
        /// </summary>
        private const int GOOGLEIMGMAXSIZE = 153600;
        /// <summary>
        /// Index of the e-mail shown by MailSent and MailSentCaption. Both -1 and 0 select the
        /// first address, and PlusMailSentIdx cycles the value through the list.
        /// </summary>
        private int nDefaultMail = -1;

        #region Serialize
        /// <summary>
        /// Rebuilds a card from binary serialization, the path Clone takes. Each key string must
        /// match the one written in GetObjectData, otherwise GetValue throws for the missing entry.
        /// InitBasicField is not called, so fields come back exactly as saved, while the field
        /// initializers still reset nDefaultMail to -1 and IsCheck to false.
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
            m_gsSocial = (WSGroupShare)info.GetValue("WSCard.m_gsSocial", typeof(WSGroupShare));
            m_rNormalField = (WSMultiField)info.GetValue("WSCard.m_rNormalField", typeof(WSMultiField));
            m_UserDefine = (WSMultiField)info.GetValue("WSCard.m_UserDefine", typeof(WSMultiField));
            m_UserCustomGroups = (WSGroups<WSUserCustomGroup>)info.GetValue("WSCard.m_UserCustomGroups", typeof(WSGroups<WSUserCustomGroup>));
            m_NameGroups = (WSGroups<WSNameGroup>)info.GetValue("WSCard.m_NameGroups", typeof(WSGroups<WSNameGroup>));
            m_nOrganizations = (WSGroups<WSOrgianGroup>)info.GetValue("WSCard.m_nOrganizations", typeof(WSGroups<WSOrgianGroup>));
            m_stUserFor = (CARD_USE_FOR)info.GetValue("WSCard.m_stUserFor", typeof(CARD_USE_FOR));
            m_gfPic = (WSMultiField)info.GetValue("WSCard.m_gfPic", typeof(WSMultiField));
        }

        /// <summary>
        /// Writes each group under a fixed key with the 'WSCard.' prefix. Runtime-only state such
        /// as nDefaultMail, IsCheck, IsPhonetic and IsFliped is not saved, so a clone starts with
        /// default values for all of them.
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
            info.AddValue("WSCard.m_gsSocial", m_gsSocial);
            info.AddValue("WSCard.m_rNormalField", m_rNormalField);
            info.AddValue("WSCard.m_UserDefine", m_UserDefine);
            info.AddValue("WSCard.m_UserCustomGroups", m_UserCustomGroups);
            info.AddValue("WSCard.m_NameGroups", m_NameGroups);
            info.AddValue("WSCard.m_nOrganizations", m_nOrganizations);
            info.AddValue("WSCard.m_stUserFor", m_stUserFor);
            info.AddValue("WSCard.m_gfPic", m_gfPic);
        }

        #endregion Serialize

        /// <summary>
        /// Creates a card ready for insertion. The usage mode is fixed to CUF_INSTER_TO_DB here, so
        /// InitBasicField gives the card a new ID and creation and modification times. Label,
        /// optional category, status, favorite, side type and creation type are then written as
        /// fields.
        /// </summary>
        public WSCard(CARD_USE_FOR cuf, string stCateID, WCLabelID nLabelID, CARD_STATUS css, CARD_SIDE_TYPE cst, CARD_CREATE_TYPE cct)
        {
            m_stUserFor = CARD_USE_FOR.CUF_INSTER_TO_DB;

            #region create group object

            // Each group gets its type and capacity. The counts handed to WSMultiField and
            // WSGroups below (4 names, 6 organizations, 16 user-defined and 16 user-custom
            // entries, 7 picture fields) match GetFieldCateMaxCount.
            m_gsPhone = new WSGroupShare(SHARE_GROUP.SG_PHONE, SHARE_GROUP_MAX_COUNT.SGMC_PHONE);
            m_gsEmail = new WSGroupShare(SHARE_GROUP.SG_EMAIL, SHARE_GROUP_MAX_COUNT.SGMC_ADDRESS);
            m_gsWeb = new WSGroupShare(SHARE_GROUP.SG_WEB, SHARE_GROUP_MAX_COUNT.SGMC_ADDRESS);
            m_gsIms = new WSGroupShare(SHARE_GROUP.SG_IMS, SHARE_GROUP_MAX_COUNT.SGMC_IMS);
            m_gsAddr = new WSGroupShare(SHARE_GROUP.SG_ADDRESS, SHARE_GROUP_MAX_COUNT.SGMC_ADDRESS);
            m_gsDate = new WSGroupShare(SHARE_GROUP.SG_DATE, SHARE_GROUP_MAX_COUNT.SGMC_NAME);
            m_gsSocial = new WSGroupShare(SHARE_GROUP.SG_SOCIAL, SHARE_GROUP_MAX_COUNT.SGMC_IMGFILE);
            // A capacity of -1 leaves the normal-field group unbounded, matching SG_NORMAL in
            // GetFieldCateMaxCount.
            m_rNormalField = new WSMultiField(-1);
            m_NameGroups = new WSGroups<WSNameGroup>(4);
            m_nOrganizations = new WSGroups<WSOrgianGroup>(6);

            m_UserDefine = new WSMultiField(16);
            m_UserCustomGroups = new WSGroups<WSUserCustomGroup>(16);
            m_gsCate = new WSCateField();
            m_gfPic = new WSMultiField(7);

            #endregion create group object

            #region create basic field

            // Must run after every group exists, because it stores the basic fields through
            // SetField.
            InitBasicField(true, true);

            #endregion create basic field

            LabelID = nLabelID;

            // A null or empty category ID is skipped, so the card stays uncategorized.
            if (stCateID != null && stCateID.Length > 0)
                Category.AddCate(stCateID, null);

            CardStauts = css;
            CardFavorite = CARD_FAVORITE.CF_FALSE;
            // Writes the stored side type field. The CardSideType getter ignores that field and
            // derives the type from the image paths, so this value is only what gets persisted.
            CardSideType = cst;
            CreateType = cct;
            nDefaultMail = -1;
        }

        /// <summary>
        /// Creates an empty card for the given usage mode. Only CUF_INSTER_TO_DB makes
        /// InitBasicField assign an ID and timestamps; any other mode leaves both unset.
        /// </summary>
        public WSCard(CARD_USE_FOR cuf)
        {
            m_stUserFor = cuf;

            #region create group object

            // Same group layout as the other constructor. Both must stay in step with
            // GetFieldCateMaxCount and with the keys used in serialization.
            m_gsPhone = new WSGroupShare(SHARE_GROUP.SG_PHONE, SHARE_GROUP_MAX_COUNT.SGMC_PHONE);
            m_gsEmail = new WSGroupShare(SHARE_GROUP.SG_EMAIL, SHARE_GROUP_MAX_COUNT.SGMC_ADDRESS);
            m_gsWeb = new WSGroupShare(SHARE_GROUP.SG_WEB, SHARE_GROUP_MAX_COUNT.SGMC_ADDRESS);
            m_gsIms = new WSGroupShare(SHARE_GROUP.SG_IMS, SHARE_GROUP_MAX_COUNT.SGMC_IMS);
            m_gsAddr = new WSGroupShare(SHARE_GROUP.SG_ADDRESS, SHARE_GROUP_MAX_COUNT.SGMC_ADDRESS);
            m_gsDate = new WSGroupShare(SHARE_GROUP.SG_DATE, SHARE_GROUP_MAX_COUNT.SGMC_NAME);
            m_gsSocial = new WSGroupShare(SHARE_GROUP.SG_SOCIAL, SHARE_GROUP_MAX_COUNT.SGMC_IMGFILE);
            m_rNormalField = new WSMultiField(-1);
            m_NameGroups = new WSGroups<WSNameGroup>(4);
            m_nOrganizations = new WSGroups<WSOrgianGroup>(6);

            m_UserDefine = new WSMultiField(16);
            m_UserCustomGroups = new WSGroups<WSUserCustomGroup>(16);
            m_gsCate = new WSCateField();
            m_gfPic = new WSMultiField(7);

            #endregion create group object

            #region create basic field

            // Runs after m_stUserFor is set, because InitBasicField reads the mode to decide
            // whether to create the ID and times.
            InitBasicField(true, true);

            #endregion create basic field
            nDefaultMail = -1;
        }
        #region Event
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given property name; nothing happens when no handler is
        /// attached.
        /// </summary>
        protected void Notify(string propName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
        #endregion Event

        /// <summary>
        /// Read from global storage on every access, so all cards compare on the same field and a
        /// change to the global setting takes effect at the next sort.
        /// </summary>
        public WCFieldID SortField
        {
            get
            {
                return XGlobalStorage.GetGlobalX().SortField;
            }
        }
        #region INTERFACE the strcuture of tv

        public bool IsVisibleForPhotoView { set; get; }
        private bool m_bChcek = false;

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value does not
        /// change.
        /// </summary>
        public bool IsCheck
        {
            get { return m_bChcek; }
            set { this.m_bChcek = value; this.Notify("IsCheck"); }
        }

        /// <summary>
        /// Compares two cards by category name, position by position. The ID at index 0 of each
        /// card is mapped to its name through rCate, then index 1, and so on, until the names
        /// differ or both are empty. Example: categories A,B against A,C are equal at index 0 and
        /// give -1 at index 1. An ID missing from rCate counts as an empty name, and a null rCate
        /// gives 0.
        /// </summary>
        public static int CompareCategory(WSCard seleCard, WSCard otherCard,List<CategoryX> rCate)
        {
            int nTemp = 0;
            if (rCate != null)
            {
              
                int mIdx = 0;

                // The loop ends at the first difference, or when both cards have no mapped name at
                // the same index.
                while (true)
                {
                    string stSelect = "";
                    string stOther = "";
                    // An index past a card's category count leaves its name empty, so once the
                    // shared categories match, the card with fewer categories sorts first.
                    if (mIdx < seleCard.Category.Count)
                    {
                        foreach (CategoryX x in rCate)
                            if (x.CategoryID == seleCard.Category[mIdx].ID)
                            {
                                stSelect = x.CategoryName;
                                break;
                            }
                    }
                    if (mIdx < otherCard.Category.Count)
                    {
                        foreach (CategoryX x in rCate)
                            if (x.CategoryID == otherCard.Category[mIdx].ID)
                            {
                                stOther = x.CategoryName;
                                break;
                            }
                    }
                    nTemp = ComparetoEx(stSelect, stOther);
                    if (nTemp != 0 || string.IsNullOrEmpty(stSelect) && string.IsNullOrEmpty(stOther))
                        break;
                    mIdx++;
                }
            }

            return nTemp;
        }

        /// <summary>
        /// Orders cards by the global SortField. Name fields compare the name group at the field's
        /// sequence, the category field compares the joined category names, and any other field
        /// compares as a date when either card's field is a date type and as text otherwise. Any
        /// argument that is not a WSCard, null included, throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            WSCard other = obj as WSCard;
            if (other != null)
            {
                // The category part of the sort field picks the comparison mode; the sequence part
                // picks which instance of it is compared.
                WCFieldCateID cID = WSField.GetCateID(this.SortField);
                switch (cID)
                {
                    case WCFieldCateID.Name:
                        {
                            string stTemp1 = "";
                            string stTemp2 = "";
                            // The sequence selects which name group is compared. A card with fewer
                            // groups compares as empty, and ComparetoEx sorts empty first.
                            int seq = WSField.GetFieldSeq(this.SortField);
                            if (seq < Name.Count)
                                if (Name[seq].Name != null)
                                    stTemp1 = Name[seq].Name;
                            if (seq < other.Name.Count)
                                if (other.Name[seq].Name != null)
                                    stTemp2 = other.Name[seq].Name;

                            return ComparetoEx(stTemp1, stTemp2);
                        }

                    case WCFieldCateID.CategoryID:
                        {
                         // Compares the joined category names, so the order of categories in each
                         // card's list affects the result.
                         return  ComparetoEx(this.Category.ToNameString(), other.Category.ToNameString());
                        }
                    default:
                        {
                            // Both lookups use this card's SortField, so the two cards are always
                            // compared on the same field.
                            WSField thisField = this.GetField(this.SortField);
                            WSField otherField = other.GetField(this.SortField);
                            if (thisField != null || otherField != null)
                            {
                                // Date mode is decided by whichever field exists, looking at this
                                // card's field first.
                                bool bIsDate = false;
                                if (thisField != null)
                                {
                                    // FCT_DATETIME and FCT_DATE fields are compared in time order
                                    // rather than by their text form.
                                    if (thisField.GetContentType() ==
                                      FIELD_CONTENT_TYPE.FCT_DATETIME ||
                                      thisField.GetContentType() ==
                                      FIELD_CONTENT_TYPE.FCT_DATE)
                                        bIsDate = true;
                                }
                                else if (otherField != null)
                                {
                                    if (otherField.GetContentType() ==
                                       FIELD_CONTENT_TYPE.FCT_DATETIME ||
                                       otherField.GetContentType() ==
                                       FIELD_CONTENT_TYPE.FCT_DATE)
                                        bIsDate = true;
                                }

                                if (bIsDate)
                                {
                                    // A missing date becomes DateTime(0), the earliest possible
                                    // value, so cards without the date sort first.
                                    DateTime dtThis;
                                    if (thisField != null)
                                        dtThis = thisField.ToDateTimeValue();
                                    else
                                        dtThis = new DateTime(0);

                                    DateTime dtOther;
                                    if (otherField != null)
                                        dtOther = otherField.ToDateTimeValue();
                                    else
                                        dtOther = new DateTime(0);

                                    int ret = dtThis.CompareTo(dtOther);
                                    return ret;
                                }

                                // Non-date fields fall back to their string form compared through
                                // ComparetoEx.
                                string stThis;
                                if (thisField != null)
                                    stThis = thisField.ToString();
                                else
                                    stThis = "";
                                string stOther;
                                if (otherField != null)
                                    stOther = otherField.ToString();
                                else
                                    stOther = "";

                                int nRet = ComparetoEx(stThis, stOther);
                                return nRet;
                            }

                            // Neither card has the field, so they compare as equal.
                            return 0;
                        }
                }
            }

            throw new ArgumentException("Object is not a CompareWSCard");          
        }
        /// <summary>
        /// Case-insensitive ordinal comparison. Null or empty sorts before any text, characters are
        /// compared by UTF-16 code after ToLower, and when one string is a prefix of the other the
        /// shorter one comes first. Example: 'Abd' against 'abc' becomes 'abd' against 'abc' and
        /// returns 1 at the third character; 'ab' against 'abc' returns -1.
        /// </summary>
        private static int ComparetoEx(string Self,string Other)
        {
            if (string.IsNullOrEmpty(Self))
            {
                if (string.IsNullOrEmpty(Other))
                    return 0;
                return -1;
            }
            if (string.IsNullOrEmpty(Other))
                return 1;
            // ToLower uses the current culture, so the case folding can differ between locales.
            Self = Self.ToLower();
            Other = Other.ToLower();
            // Only the common prefix is compared character by character; after that the lengths
            // decide.
            int nLength = Math.Min(Self.Length, Other.Length);
            for(int i=0;i<nLength;i++)
            {
                ushort mTemp1 = Self[i];
                ushort nTemp2 = Other[i];
                if (mTemp1 > nTemp2)
                    return 1;
                else if (mTemp1 < nTemp2)
                    return -1;
               
            }

            if (Self.Length > Other.Length)
                return 1;
            else if (Self.Length == Other.Length)
                return 0;
            return -1;
        }
        /// <summary>
        /// Joins the stored first-name, last-name and company index strings with two spaces between
        /// them. A missing index field contributes an empty string.
        /// </summary>
        public string IndexMark
        {
            get
            {
                return GetFieldString(WCFieldID.Index_FirstName) + "  " + GetFieldString(WCFieldID.Index_LastName) + "  " + GetFieldString(WCFieldID.Index_Company);
            }
        }
        /// <summary>
        /// Returns the first non-empty name on the front side, else the first non-empty name not
        /// linked to any side, else null.
        /// </summary>
        public string FrontName
        {
            get
            {
                string retString = null;
                if (this.m_NameGroups.Count > 0)
                {
                    for (int i = 0; i < this.m_NameGroups.Count; i++)
                    {
                        if (this.Name[i].Name != null && this.Name[i].Name.Length > 0 && this.Name[i].CardSide == CARDSIDE.CS_FRONT)
                            return this.Name[i].Name;
                    }
                    for (int i = 0; i < this.m_NameGroups.Count; i++)
                    {
                        if (this.Name[i].Name != null && this.Name[i].Name.Length > 0 && this.Name[i].CardSide == CARDSIDE.CS_NOLINK)
                            return this.Name[i].Name;

                    }
                }
                return retString;
            }
        }

        /// <summary>
        /// Mirror of FrontName: a back-side name first, then a side-less name, else null.
        /// </summary>
        public string BackName
        {
            get
            {
                string retString = null;
                if (this.m_NameGroups.Count > 0)
                {
                    for (int i = 0; i < this.m_NameGroups.Count; i++)
                    {
                        if (this.Name[i].Name != null && this.Name[i].Name.Length > 0 && this.Name[i].CardSide == CARDSIDE.CS_BACK)
                            return this.Name[i].Name;
                    }
                    for (int i = 0; i < this.m_NameGroups.Count; i++)
                    {
                        if (this.Name[i].Name != null && this.Name[i].Name.Length > 0 && this.Name[i].CardSide == CARDSIDE.CS_NOLINK)
                            return this.Name[i].Name;
                    }
                }
                return retString;
            }
        }

        /// <summary>
        /// Only the first name group is checked; text in later groups does not count.
        /// </summary>
        public bool IsNameEmpty()
        {
            if (this.m_NameGroups.Count > 0)
            {
                if (!string.IsNullOrEmpty(Name[0].Name))
                    return false;
            }
            return true;
        }
        public bool IsEditNameEmpty()
        {
            if (this.m_NameGroups.Count > 0)
            {
                for (int i = 0; i <= this.Name.Count; i++)
                {
                    if (this.Name[i] != null)
                    {
                        if (!string.IsNullOrEmpty(Name[i].Name))
                            return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Checks only Company1, the first company field.
        /// </summary>
        public bool IsCompanyEmpty()
        {
            string stTemp = GetFieldString(WCFieldID.Company1);
            if(string.IsNullOrEmpty(stTemp))
                return true;

            return false;
        }
        /// <summary>
        /// In phonetic mode the company counts as empty if either the company name or its reading
        /// in Pronu_Company1 is missing; otherwise only Company1 matters.
        /// </summary>
        public bool IsEditCompanyEmpty()
        {
            string stTemp1 = GetFieldString(WCFieldID.Company1);
            string stTemp2 = GetFieldString(WCFieldID.Pronu_Company1);

            if (IsPhonetic)
            {
                if (string.IsNullOrEmpty(stTemp1)||
                    string.IsNullOrEmpty(stTemp2))
                    return true;

                return false;
            }
            else
            {
                if (string.IsNullOrEmpty(stTemp1))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Display label: the first non-empty name, else the first organization whose text form is
        /// non-empty, else an empty string.
        /// </summary>
        public string Tag
        {
            get
            {
                if (this.m_NameGroups.Count > 0)
                {
                    for (int i = 0; i < this.m_NameGroups.Count; i++)
                    {
                        if (this.Name[i].Name != null && this.Name[i].Name.Length > 0)
                            return this.Name[i].Name;
                    }
                }
                {
                    string stTag;
                    // Organizations are consulted only when no name group has text.
                    for (int i = 0; i < this.m_nOrganizations.Count; i++)
                    {
                        stTag = this.m_nOrganizations[i].ToString();
                        if (stTag != null && stTag.Length > 0)
                            return stTag;
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// Builds 'name(company)' from the first non-empty name and the first non-empty
        /// organization. With no name the result is '(company)', because concatenating null adds
        /// nothing; with no organization it is just the name, which is null when there is no name
        /// either.
        /// </summary>
        public string TagFull
        {
            get
            {
                string nameString = null;
                if (this.m_NameGroups.Count > 0)
                {
                    for (int i = 0; i < this.m_NameGroups.Count; i++)
                    {
                        if (this.Name[i].Name != null && this.Name[i].Name.Length > 0)
                        {
                            nameString = this.Name[i].Name;
                            break;
                        }
                    }
                }

                string orgString = null, s2 = null;
                for (int i = 0; i < this.m_nOrganizations.Count; i++)
                {
                    s2 = this.m_nOrganizations[i].ToString();
                    if (s2 != null && s2.Length > 0)
                    {
                        orgString = s2;
                        break;
                    }
                }
                if (orgString != null && orgString.Length > 0)
                    return nameString + "(" + orgString + ")";
                else
                    return nameString;
            }
        }

        /// <summary>
        /// Concatenates the group texts for names, organizations, phones and addresses, adding no
        /// separators of its own.
        /// </summary>
        public string ToSimpText()
        {
            string stRes = "";
            stRes += Name.ToText();
            stRes += this.Organization.ToText();
            stRes += Phone.ToText();
            stRes += Address.ToText();
            return stRes;
        }

        public string ToTip
        {
            get
            {
                return ToText();
            }
        }

        /// <summary>
        /// Maps each category ID of the card to its name from the global local-category list and
        /// joins the names with a backslash, giving for example 'Work\Clients'. IDs with no match
        /// are left out.
        /// </summary>
        public string GetCategoryString()
        {
            List<string> rCateID = new List<string>();
            for(int i=0;i<Category.Count;i++)
            {
                // IDs are gathered first and looked up in order, so the output follows the card's
                // category order.
                rCateID.Add(Category[i].ID);
            }
            string stTemp = "";
            foreach (string stID in rCateID)
            {
                // The break stops at the first matching entry, so a duplicate entry in the global
                // list does not repeat a name.
                foreach (CategoryX iter in XGlobalStorage.GetGlobalX().vLocalCategoryX)
                {
                    if (iter.CategoryID == stID)
                    {
                        {
                            if (stTemp.Length > 0)
                            {
                                stTemp = stTemp + "\\" + iter.CategoryName;
                                break;
                            }
                            else
                            {
                                stTemp = iter.CategoryName;
                                break;
                            }
                        }
                    }
                }
            }
            return stTemp;
        }

        /// <summary>
        /// Builds one 'caption: value' line per requested field, each ending in CRLF. Name fields
        /// past the card's name groups and other fields the card lacks are left out, while the
        /// category field always produces a line, even an empty one.
        /// </summary>
        public string ToText(List<WCFieldID> lField)
        {
            string stRet = "";
            foreach (WCFieldID fid in lField)
            {
                WCFieldCateID cID = WSField.GetCateID(fid);
                int nSeq = WSField.GetFieldSeq(fid);
                switch (cID)
                {
                    case WCFieldCateID.Name:
                        if (nSeq < Name.Count)
                        {
                            // Name fields print the group's full name after the display caption of
                            // the requested field.
                            stRet = stRet + XGlobalStorage.GetGlobalX().DisplayCard.FieldName(fid, true) + ": " + Name[nSeq].Name + "\r\n";
                        }
                        break;
                    case WCFieldCateID.CategoryID:
                        stRet = stRet + XGlobalStorage.GetGlobalX().DisplayCard.FieldName(fid, true) + ": " + GetCategoryString() + "\r\n";
                        break;
                    default:
                        {
                            WSField pField = this.GetField(fid);

                            if (pField != null)
                            {
                                stRet = stRet + pField.ToText(false) + "\r\n";
                            }
                        }
                        break;

                }
            }
            return stRet;
        }

        /// <summary>
        /// Fixed summary used by ToTip: the first name group, then company, office phone, e-mail,
        /// department, position, office address, fax, mobile, web, modification and creation times,
        /// each on a new line when present, and finally the user-custom text.
        /// </summary>
        public string ToText()
        {
            string sRet = "";

            if (this.Name.Count > 0)
            {
                // Only the first name group appears in this summary.
                sRet += Name[0].ToText();
            }

            WSField pField = this.GetField(WCFieldID.Company1);
            if (pField != null)
            {
                sRet = sRet + "\r\n" + pField.ToText(false);
            }

            pField = this.GetField(WCFieldID.Office_TEL1);
            if (pField != null)
            {
                sRet = sRet + "\r\n" + pField.ToText(false);
            }

            pField = this.GetField(WCFieldID.Office_Email1);
            if (pField != null)
            {
                sRet = sRet + "\r\n" + pField.ToText(false);
            }

            pField = this.GetField(WCFieldID.Department1);
            if (pField != null)
            {
                sRet = sRet + "\r\n" + pField.ToText(false);
            }

            pField = this.GetField(WCFieldID.Position1);
            if (pField != null)
            {
                sRet = sRet + "\r\n" + pField.ToText(false);
            }

            pField = this.GetField(WCFieldID.Office_Address1);
            if (pField != null)
            {
                sRet = sRet + "\r\n" + pField.ToText(false);
            }
            pField = this.GetField(WCFieldID.Office_FAX1);
            if (pField != null)
            {
                sRet = sRet + "\r\n" + pField.ToText(false);
            }

            pField = this.GetField(WCFieldID.Mobile1);
            if (pField != null)
            {
                sRet = sRet + "\r\n" + pField.ToText(false);
            }

            pField = this.GetField(WCFieldID.Office_Web1);
            if (pField != null)
            {
                sRet = sRet + "\r\n" + pField.ToText(false);
            }

            pField = this.GetField(WCFieldID.Mdy_Time);
            if (pField != null)
            {
                sRet = sRet + "\r\n" + pField.ToText(false);
            }
            pField = this.GetField(WCFieldID.Crt_Time);
            if (pField != null)
            {
                sRet = sRet + "\r\n" + pField.ToText(false);
            }
            // The user-custom text is always appended, preceded by a line break even when it is
            // empty.
            sRet = sRet + "\r\n" + this.UserCustom.ToText();
            return sRet;
        }

        /// <summary>
        /// Full text dump written by GeneralAttachmentText. The groups contribute their own lines,
        /// the corporate number is followed by CRLF and the note is preceded by one.
        /// </summary>
        public string ToTextEx()
        {
            string retString = "";
            retString += Name.ToText();
            retString += Organization.ToText();
            retString += Phone.ToText();
            retString += Address.ToText();
            retString += EMail.ToText();
            retString += Web.ToText();
            // The indexer returns null when the card has no corporate number, which skips the
            // line.
            WSField pField = this[WCFieldID.Corpate_Number];
            if (pField != null)
                retString += pField.ToText(false) + "\r\n";
            retString += Ims.ToText();
            retString += Social.ToText();
            retString += Date.ToText();
            pField = this[WCFieldID.Note];
            if (pField != null)
                retString = retString + "\r\n" + pField.ToText(false);
            return retString;
        }

        #region mail
        /// <summary>
        /// Returns 'Tag(address)' for the selected e-mail, or an empty string when the card has no
        /// e-mail.
        /// </summary>
        public string MailSentCaption
        {
            get
            {
                if (MailSentCount > 0)
                {
                    // An nDefaultMail of 0 or -1 both select the first address.
                    if (nDefaultMail <= 0)
                        return Tag + "(" + MailSentByIdx(0) + ")";
                    else
                        return Tag + "(" + MailSentByIdx(nDefaultMail) + ")";
                }
                return "";
            }
        }

        public int MailSentCount
        {
            get
            {
                return m_gsEmail.Count;
            }
        }

        /// <summary>
        /// Reads the e-mail group by position; a null entry gives an empty string.
        /// </summary>
        public string MailSentByIdx(int nIdx)
        {
            WSField pField = m_gsEmail[nIdx];
            if (pField != null)
                return pField.ToString();
            return "";
        }

        /// <summary>
        /// Advances the selected e-mail with wraparound. With three addresses the index goes -1, 0,
        /// 1, 2, 0; with one address it is set to 0; with none it stays as it is.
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
            else
            {
                if (MailSentCount == 1)
                {
                    nDefaultMail = 0;
                }
            }
        }

        /// <summary>
        /// Out-of-range indexes are ignored and the current selection is kept.
        /// </summary>
        public void SetCurrMailSentIdx(int nIdx)
        {
            if (nIdx < MailSentCount && nIdx >= 0)
                nDefaultMail = nIdx;
        }

        public string MailSent
        {
            get
            {
                if (MailSentCount > 0)
                {
                    if (nDefaultMail <= 0)
                        return MailSentByIdx(0);
                    else
                        return MailSentByIdx(nDefaultMail);
                }

                return "";
            }
        }

        public void RemoveAttmentFile()
        {
        }

        public string GetText()
        {
            string stRes = "";

            return stRes;
        }
        /// <summary>
        /// Caption in the form 'field-(address kind)', with both names taken from the global
        /// display settings.
        /// </summary>
        public string GetAddrCaption(WCFieldID fid, AddrID addrID)
        {
            return GetFieldCaption(fid) + "-(" + XGlobalStorage.GetGlobalX().DisplayCard.AddrName(addrID) + ")";
        }

        public string GetFieldCateCaption(WCFieldCateID Cateid)
        {
            return XGlobalStorage.GetGlobalX().DisplayCard.CateName(Cateid);
        }

        public string GetFieldCateCaption(WCFieldID fid)
        {
            return XGlobalStorage.GetGlobalX().DisplayCard.CateName(WSField.GetCateID(fid));
        }

        public string GetFieldCaption(WCFieldID fid)
        {
            return XGlobalStorage.GetGlobalX().DisplayCard.FieldName(fid, true);
        }

        /// <summary>
        /// The attachment path is ProjectPath directly followed by the card ID and '.txt', so
        /// ProjectPath must end with a path separator.
        /// </summary>
        public string AttachmentText
        {
            get
            {
                return XGlobalStorage.GetGlobalX().EnvirObj.ProjectPath
                             + this.CardID.ToString() + ".txt";
            }
        }

        /// <summary>
        /// Writes ToTextEx to the attachment path as UTF-16 (Encoding.Unicode). Any exception makes
        /// it return false.
        /// </summary>
        public bool GeneralAttachmentText()
        {

            try
            {
                // FileMode.Create replaces an existing file at that path.
                using (System.IO.FileStream fs = new FileStream(AttachmentText, System.IO.FileMode.Create))
                {
                    using (StreamWriter sw = new StreamWriter(fs, Encoding.Unicode))
                    {
                        sw.WriteLine(this.ToTextEx());
                        sw.Close();

                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text is read and discarded; the caller sees only false.
                ex.Message.ToString();
                return false;
            }
        }
        /// <summary>
        /// File.Delete does not throw for a file that does not exist, so only real failures such as
        /// locks or missing access rights reach the log.
        /// </summary>
        public void DeleteAttachmentText()
        {
            try
            {
                System.IO.File.Delete(AttachmentText);
            }
            catch (Exception e)
            {

                WSBUtility.WSLog.WriteLog(XGlobalStorage.GetGlobalX().EnvirObj, "baseobject", LOG_LEVEL.ERROR,
                            "DeleteAttachmentText" + e.Message);
            }
        }
        #endregion mail

        /// <summary>
        /// Takes over another card's content. Images are copied first, then this card's fields are
        /// cleared and every field of rCard is copied except picture names, timestamps, account ID
        /// and card ID. The image copies name the new files after this card's ID, and ClearField
        /// below is called with bClearID false, so Card_ID and Crt_Time are among the categories
        /// it spares.
        /// </summary>
        public void ReplaceFromCard(WSCard rCard)
        {

            // Only non-empty image paths are copied, so on a side where rCard has no image this
            // card keeps its own.
            if (rCard.Front_Pic.Length > 0)
                UpdateImage(rCard.Front_Pic, CardImageType.CIT_FRONT);
            if (rCard.Back_Pic.Length > 0)
                UpdateImage(rCard.Back_Pic, CardImageType.CIT_BACK);
            if (rCard.Logo.Length > 0)
                UpdateImage(rCard.Logo, CardImageType.CIT_LOGO);
            // bWithImageField false keeps the picture fields just written; bClearID false keeps
            // Card_ID and Crt_Time among the kept categories.
            ClearField(false, false);

            #region Normal

            List<WCFieldID> lstFiedID = new List<WCFieldID>();
            rCard.GetAllFieldID(ref lstFiedID);
            foreach (WCFieldID fid in lstFiedID)
            {
                WSField pField = rCard.GetField(fid);
                bool bContinue = false;
                // The excluded categories keep rCard's image paths, timestamps and identity from
                // overwriting this card's own.
                switch (pField.GetCateID())
                {
                    case WCFieldCateID.Pic_Name:
                    case WCFieldCateID.Logo_Pic_Name:
                    case WCFieldCateID.Mdy_Time:
                    case WCFieldCateID.Crt_Time:
                    case WCFieldCateID.PP_ACNT_ID:
                    case WCFieldCateID.Card_ID:
                        {
                            bContinue = true;
                        }
                        break;
                }
                if (!bContinue && pField != null)
                    SetField(ref pField);
            }

            #endregion Normal

        }

        /// <summary>
        /// Drops everything recognized from one side: name and organization groups on that side,
        /// every empty field, every field marked with that side, and that side's image files.
        /// FinialCard then normalizes the card.
        /// </summary>
        public void ClearSideField(bool bFront)
        {
            #region Name
            // Iterates backwards so removing an entry does not shift the indexes still to be
            // visited.
            for (int i = Name.Count - 1; i >= 0; i--)
            {
                {
                    if (bFront)
                    {
                        if (Name[i].CardSide == CARDSIDE.CS_FRONT)
                        {
                            this.Name.Remove(i);
                            continue;
                        }

                    }
                    else
                    {
                        if (Name[i].CardSide == CARDSIDE.CS_BACK)
                        {
                            this.Name.Remove(i);
                            continue;
                        }
                    }
                }

            }
            #endregion Name

            #region Organization
            for (int i = Organization.Count - 1; i >= 0; i--)
            {
                {
                    if (bFront)
                    {
                        if (Organization[i].CardSide == CARDSIDE.CS_FRONT)
                        {
                            this.Organization.Remove(i);
                            continue;
                        }

                    }
                    else
                    {
                        if (Organization[i].CardSide == CARDSIDE.CS_BACK)
                        {
                            this.Organization.Remove(i);
                            continue;
                        }
                    }
                }

            }
            #endregion Organization

            // Field IDs are collected first, because removal changes the groups while the loop
            // runs.
            List<WCFieldID> lFieldID = new List<WCFieldID>();
            GetAllFieldID(ref lFieldID);
            for (int i = lFieldID.Count - 1; i >= 0; i--)
            {
                WCFieldID fid = lFieldID[i];
                WSField pField = GetField(fid);
                if (pField != null)
                {
                    {
                        // Empty fields are removed whichever side they belong to; the side check
                        // below still runs on the same field object.
                        if (pField.IsEmpty(false))
                            RemoveFieldByFieldID(fid);
                    }

                    // The field's side marker decides removal; fields not linked to a side stay
                    // unless they are empty.
                    if (bFront)
                    {
                        if (pField.Side == CARDSIDE.CS_FRONT)
                        {
                            RemoveFieldByFieldID(fid);
                            continue;
                        }

                    }
                    else
                    {
                        if (pField.Side == CARDSIDE.CS_BACK)
                        {
                            RemoveFieldByFieldID(fid);
                            continue;
                        }
                    }
                }
            }

            // An empty path makes UpdateImage delete that side's image, thumbnail and Google copy.
            if (bFront)
            {
                this.UpdateImage("", CardImageType.CIT_FRONT);
            }
            else
            {
                this.UpdateImage("", CardImageType.CIT_BACK);
            }
            // FinialCard also rechecks the image files, so the side type reflects the removed
            // image.
            this.FinialCard();
        }

        /// <summary>
        /// Normalizes the card, then lets every field flip its own side marker. The image files are
        /// not moved.
        /// </summary>
        public void ExchangeSide()
        {
            FinialCard();
            List<WCFieldID> lFieldID = new List<WCFieldID>();
            GetAllFieldID(ref lFieldID);

            foreach (var fieldID in lFieldID)
            {
                WSField field = GetField(fieldID);
                if (field != null)
                {
                    field.ExchangSide();
                }
            }
        }

        /// <summary>
        /// Moves a single-sided card's data onto the given side. CardSideType is derived from the
        /// image paths, so this only works when exactly one image is present; a card with two
        /// images or none returns false unchanged. For bFront true a back-only image becomes the
        /// front image, and for false a front image becomes the back image.
        /// </summary>
        public bool SwitchSide(bool bFront)
        {
            if (CardSideType != CARD_SIDE_TYPE.CST_SINGLE)
                return false;
            List<WCFieldID> lFieldID = new List<WCFieldID>();
            GetAllFieldID(ref lFieldID);

            foreach (var fieldID in lFieldID)
            {
                WSField field = GetField(fieldID);
                field.SwitchSide(bFront);
            }

            if (bFront)
            {
                // The back file is copied under the front name before the back is cleared, because
                // clearing deletes the back file.
                if (Front_Pic.Length == 0 && Back_Pic.Length > 0)
                {
                    UpdateImage(Back_Pic, CardImageType.CIT_FRONT);
                    UpdateImage("", CardImageType.CIT_BACK);
                }
            }
            else
            {
                // Switching to back moves an existing front image; a card holding only a back
                // image already has it in place.
                if (Front_Pic.Length > 0)
                {
                    UpdateImage(Front_Pic, CardImageType.CIT_BACK);
                    UpdateImage("", CardImageType.CIT_FRONT);
                }
            }

            // Switching to the front copies the back charset only when the front has none;
            // switching to the back copies an existing front charset over the back one.
            WSField pFieldF = this[WCFieldID.Recognize_charset_front];
            WSField pFieldB = this[WCFieldID.Recognize_charset_back];
            if (bFront)
            {
                if (pFieldF == null && pFieldB != null)
                    FrontRecogCharSet = BackRecogCharSet;
            }
            else
            {
                if (pFieldF != null)
                    BackRecogCharSet = FrontRecogCharSet;
            }
            return true;
        }

        /// <summary>
        /// Collects the IM fields whose IDs IsBelongSkype accepts.
        /// </summary>
        public List<WSField> GetSkypeField()
        {
            List<WSField> ret = new List<WSField>();
            for (int i = 0; i < Ims.Count; i++)
            {
                if (WSField.IsBelongSkype(Ims[i].FieldID))
                    ret.Add(Ims[i]);
            }
            return ret;
        }

        /// <summary>
        /// Applies the same IsBelongSkype test to the phone group.
        /// </summary>
        public List<WSField> GetSkypeFieldInIphone()
        {
            List<WSField> ret = new List<WSField>();
            for (int i = 0; i < Phone.Count; i++)
            {
                if (WSField.IsBelongSkype(Phone[i].FieldID))
                    ret.Add(Phone[i]);
            }
            return ret;
        }

        #region Property of interface display
        /// <summary>
        /// True when at least one e-mail field is non-empty; IsEmailable below only checks that the
        /// group has entries.
        /// </summary>
        public bool IsEditEmailable
        {
            get
            {
                if (this.EMail.Count > 0)
                {
                    for (int i = 0; i <= this.EMail.Count - 1; i++)
                    {
                        if ((EMail[i] != null) && !EMail[i].IsEmpty(false))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True when at least one organization group has content.
        /// </summary>
        public bool IsEditOrganizationsable
        {
            get
            {
                if (this.Organization.Count > 0)
                {
                    for (int i = 0; i <= this.Organization.Count - 1; i++)
                    {
                        if (Organization[i] != null &&
                             !Organization[i].IsEmpty(false))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True when at least one user-custom group has content.
        /// </summary>
        public bool IsEditUserCustomGroupsable
        {
            get
            {
                if (this.UserCustom.Count > 0)
                {
                    for (int i = 0; i <= this.UserCustom.Count - 1; i++)
                    {
                        if (UserCustom[i] != null && !UserCustom[i].IsEmpty(false))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Checks only that the group has entries, empty ones included.
        /// </summary>
        public bool IsEmailable
        {
            get
            {
                if (this.EMail.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// True when any picture field holds a value.
        /// </summary>
        public bool IsEdifPic
        {
            get
            {
                if (this.m_gfPic.Count > 0)
                {
                    for (int i = 0; i <= this.m_gfPic.Count - 1; i++)
                    {
                        if (m_gfPic[i] != null && !m_gfPic[i].IsEmpty(false))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True when at least one date field is non-empty.
        /// </summary>
        public bool IsEditDateable
        {
            get
            {
                if (this.Date.Count > 0)
                {
                    for (int i = 0; i <= this.Date.Count - 1; i++)
                    {
                        if (Date[i] != null && !Date[i].IsEmpty(false))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True when at least one IM field is non-empty.
        /// </summary>
        public bool IsEditImsable
        {
            get
            {
                if (this.Ims.Count > 0)
                {
                    for (int i = 0; i <= this.Ims.Count - 1; i++)
                    {
                        if ((Ims[i] != null) && !Ims[i].IsEmpty(false))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True when at least one social field is non-empty.
        /// </summary>
        public bool IsEditSocialable
        {
            get
            {
                if (this.Social.Count > 0)
                {
                    for (int i = 0; i <= this.Social.Count - 1; i++)
                    {
                        if ((Social[i] != null) && !Social[i].IsEmpty(false))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True when at least one phone field is non-empty; IsPhoneable below counts entries only.
        /// </summary>
        public bool IsEditPhoneable
        {
            get
            {
                if (this.Phone.Count > 0)
                {
                    for (int i = 0; i <= this.Phone.Count - 1; i++)
                    {
                        if (Phone[i] != null && !Phone[i].IsEmpty(false))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
        public bool IsPhoneable
        {
            get
            {
                if (this.Phone.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// True when at least one address field is non-empty.
        /// </summary>
        public bool IsEditAddressable
        {
            get
            {
                if (this.Address.Count > 0)
                {
                    for (int i = 0; i <= this.Address.Count - 1; i++)
                    {
                        if ((Address[i] != null) && !Address[i].IsEmpty(false))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// In phonetic mode the phonetic parts of a name also count; otherwise only prefix, first,
        /// middle, last, full name and suffix are tested after trimming.
        /// </summary>
        public bool IsEditNameable
        {
            get
            {
                if (this.Name.Count > 0)
                {
                    for (int i = 0; i <= this.Name.Count - 1; i++)
                    {
                        if (IsPhonetic)
                        {
                            if (Name[i] != null &&
                                ((this.Name[i].Suffix.Trim().Length > 0
                             || Name[i].FirstName.Trim().Length > 0
                             || Name[i].FirstNamePhonetic.Trim().Length > 0
                             || Name[i].LastName.Trim().Length > 0
                             || Name[i].LastNamePhonetic.Trim().Length > 0
                             || Name[i].MiddleName.Trim().Length > 0
                             || Name[i].Name.Trim().Length > 0
                             || Name[i].NamePhonetic.Trim().Length > 0
                             || Name[i].Prefix.Trim().Length > 0
                             || Name[i].Suffix.Trim().Length > 0)))
                            {
                                return true;
                            }
                        }
                        else
                        {
                            if (Name[i] != null)
                            {
                                if ((this.Name[i].Suffix.Trim().Length > 0
                             || Name[i].FirstName.Trim().Length > 0
                             || Name[i].LastName.Trim().Length > 0
                             || Name[i].MiddleName.Trim().Length > 0
                             || Name[i].Name.Trim().Length > 0
                             || Name[i].Prefix.Trim().Length > 0
                             || Name[i].Suffix.Trim().Length > 0))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Checks only that the address group has entries.
        /// </summary>
        public bool IsAddressable
        {
            get
            {
                if (this.Address.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool IsImsable
        {
            get
            {
                if (this.Ims.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Checks only that the web group has entries.
        /// </summary>
        public bool IsWebable
        {
            get
            {
                if (this.Web.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Same test as IsAddressable.
        /// </summary>
        public bool IsGoogleAddressable
        {
            get
            {
                if (this.Address.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool IsEditOpenBrowserable
        {
            get
            {
                if (this.Web.Count > 0)
                {
                    for (int i = 0; i <= this.Web.Count; i++)
                    {
                        if ((Web[i] != null) && !string.IsNullOrEmpty(Web[i].ToString()))
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    return false;
                }
                return false;
            }
        }

        /// <summary>
        /// Checks only that the web group has entries.
        /// </summary>
        public bool IsOpenBrowserable
        {
            get
            {
                if (this.Web.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        #endregion Property of interface display

        #region operation

        /// <summary>
        /// Two cards can merge only if neither already has both images, since the side type comes
        /// from the image paths.
        /// </summary>
        public bool IsMergeable(WSCard otherCard)
        {
            if (CardSideType == CARD_SIDE_TYPE.CST_DOUBLE)
                return false;
            if (otherCard.CardSideType == CARD_SIDE_TYPE.CST_DOUBLE)
                return false;
            return true;
        }

        /// <summary>
        /// Only a card with both a front and a back image can be split.
        /// </summary>
        public bool IsSplitteable()
        {
            if (CardSideType == CARD_SIDE_TYPE.CST_DOUBLE)
                return true;
            return false;
        }
        /// <summary>
        /// True when this card already has both images and the other has at least a front image; in
        /// that case MergeCard keeps the image layout as it is.
        /// </summary>
        private bool Updateimageable(WSCard otherCard)
        {
            bool bRet = false;
            if (IsBackPicExist && IsFrontPicExist)
            {
                if (otherCard.IsFrontPicExist && otherCard.IsBackPicExist)
                    bRet = true;
                else if (otherCard.IsFrontPicExist)
                    bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// Folds a duplicate into this card and then deletes the duplicate's image files. If this
        /// card has one image, that image is moved to the front and the other card's newest image
        /// becomes the back; if it has none, it takes the other card's images; if it has both, they
        /// are kept. Field groups are merged, the merge's change text is appended to Note, and the
        /// modification time is renewed.
        /// </summary>
        public bool MergeCardForDuplicate(WSCard otherCard)
        {
            // Entered when this card is missing at least one side image.
            if (!IsBackPicExist || !IsFrontPicExist)
            {
                if (IsBackPicExist || IsFrontPicExist)
                {
                    // A back-only card first moves its image and fields to the front, so the other
                    // card's image can go to the back.
                    if (IsBackPicExist)
                    {
                        SwitchSide(true);
                    }
                    string strImage = string.Empty;
                    // When the other card has both images, the more recently modified one is
                    // chosen.
                    if (otherCard.IsFrontPicExist && otherCard.IsBackPicExist)
                    {
                        // Compares the other card's local image modification times, with the front
                        // winning a tie. A missing time reads as DateTime(0), so a side with a
                        // time beats a side without one.
                        if (DateTime.Compare(otherCard.LastImgFrontModifytime, otherCard.LastImgBackModifytime) >= 0)
                        {
                            strImage = otherCard.Front_Pic;
                        }
                        else
                        {
                            strImage = otherCard.Back_Pic;
                        }
                    }
                    else if (otherCard.IsFrontPicExist)
                        strImage = otherCard.Front_Pic;
                    else if (otherCard.IsBackPicExist)
                        strImage = otherCard.Back_Pic;

                    // Skips the copy when the chosen path is this card's current front image path.
                    if (strImage != Front_Pic)
                    {
                        if (!String.IsNullOrEmpty(strImage))
                            UpdateImage(strImage, CardImageType.CIT_BACK);
                    }

                }
                else
                {
                    if (otherCard.IsFrontPicExist)
                        UpdateImage(otherCard.Front_Pic, CardImageType.CIT_FRONT);
                    if (otherCard.IsBackPicExist)
                        UpdateImage(otherCard.Back_Pic, CardImageType.CIT_BACK);
                    // If only a back image came over, it is moved to the front so a lone image
                    // always sits on the front.
                    if (IsBackPicExist && !IsFrontPicExist)
                    {
                        SwitchSide(true);
                    }
                }
            }

            // stChanged is passed by reference through every merge and appended to Note at the
            // end. Starting from null, it stays null when no merge reports anything, and appending
            // null leaves Note unchanged.
            string stChanged = null;
            Name.MergeGroup(otherCard.Name, ref stChanged);
            Organization.MergeGroup(otherCard.Organization, ref stChanged);
            // Phones are merged with false as the third argument here, while MergeCard passes
            // true.
            Phone.MergeGroup(otherCard.Phone, ref stChanged, false);
            Web.MergeGroup(otherCard.Web, ref stChanged, false);
            Ims.MergeGroup(otherCard.Ims, ref stChanged, false);
            Social.MergeGroup(otherCard.Social, ref stChanged, false);
            EMail.MergeGroup(otherCard.EMail, ref stChanged, false);
            Address.MergeGroup(otherCard.Address, ref stChanged, false);
            Date.MergeGroup(otherCard.Date, ref stChanged, false);


            // A logo is taken only when this card has none. UpdateImage stamps this card's logo
            // modification time, and that field is removed again before the normal fields are
            // merged.
            if (Logo.Length == 0 && otherCard.Logo.Length > 0)
            {
                UpdateImage(otherCard.Logo, CardImageType.CIT_LOGO);
                m_rNormalField.RemoveField(WCFieldID.Logo_Pic_Local_Mdy_Time);
            }

            // Normal fields are merged after the logo handling, so the removed timestamp is absent
            // from this card when merging.
            m_rNormalField.MergeGroup(otherCard.m_rNormalField, ref stChanged);
            UserDefine.MergeGroup(otherCard.UserDefine, ref stChanged);
            UserCustom.MergeGroup(otherCard.UserCustom, ref stChanged);

            // Renews Mdy_Time only; Crt_Time is written only if it is missing or empty.
            UpdateTime(false, true, false, false, false);

            // Note is written through SetStringField, which creates the field when needed.
            Note += stChanged;
            FinialCard();
            // Runs after the image copies, because UpdateImage already wrote copies under this
            // card's ID; what is deleted here are the other card's own files.
            otherCard.WasteCard();

            return true;
        }
        /// <summary>
        /// Combines two scans into one card. Without bMarge both cards must pass IsMergeable and
        /// the image layout is always rebuilt: this card's image moves to the front, the other's to
        /// its back, and the other's back image is copied in as this card's back. Example: two
        /// front-only scans become one double-sided card. With bMarge the layout is kept when
        /// Updateimageable holds or when both cards are front-only. Unlike MergeCardForDuplicate,
        /// the other card's files are left in place.
        /// </summary>
        public bool MergeCard(WSCard otherCard, bool bMarge = false)
        {
            bool bImageable = false;
            if (!bMarge)
            {
                if (!IsMergeable(otherCard))
                {
                    return false;
                }
            }
            else
            {
                // With bMarge mergeability is not checked; Updateimageable decides whether the
                // images stay as they are.
                bImageable = Updateimageable(otherCard);
            }

            // Two front-only cards under bMarge keep their images as they are, and the other
            // card's front image is not copied.
            if (bMarge && IsFrontPicExist && !IsBackPicExist && otherCard.IsFrontPicExist && !otherCard.IsBackPicExist)
                bImageable = true;


            // SwitchSide returns false without any effect for a card that does not have exactly
            // one image.
            if (!bImageable)
            {
                SwitchSide(true);
                otherCard.SwitchSide(false);
            }

            string stChanged = null;
            Name.MergeGroup(otherCard.Name, ref stChanged);
            Organization.MergeGroup(otherCard.Organization, ref stChanged);
            // Phones are merged with true as the third argument here, false in
            // MergeCardForDuplicate.
            Phone.MergeGroup(otherCard.Phone, ref stChanged, true);
            Web.MergeGroup(otherCard.Web, ref stChanged, false);
            Ims.MergeGroup(otherCard.Ims, ref stChanged, false);
            Social.MergeGroup(otherCard.Social, ref stChanged, false);
            EMail.MergeGroup(otherCard.EMail, ref stChanged, false);
            Address.MergeGroup(otherCard.Address, ref stChanged, false);
            Date.MergeGroup(otherCard.Date, ref stChanged, false);


            // When this card keeps its own logo, the other card's logo time is removed, so it is
            // absent when the normal fields are merged below.
            if (Logo.Length == 0 && otherCard.Logo.Length > 0)
            {
                UpdateImage(otherCard.Logo, CardImageType.CIT_LOGO);
                m_rNormalField.RemoveField(WCFieldID.Logo_Pic_Local_Mdy_Time);
            }
            else
                otherCard.m_rNormalField.RemoveField(WCFieldID.Logo_Pic_Local_Mdy_Time);

            // Copies the other card's back image, placed there by SwitchSide, as this card's back.
            // An empty path here instead clears this card's back image.
            if (!bImageable)
            {
                UpdateImage(otherCard.Back_Pic, CardImageType.CIT_BACK);
            }
            m_rNormalField.MergeGroup(otherCard.m_rNormalField, ref stChanged);
            UserDefine.MergeGroup(otherCard.UserDefine, ref stChanged);
            UserCustom.MergeGroup(otherCard.UserCustom, ref stChanged);

            // Renews Mdy_Time and keeps an existing creation time.
            UpdateTime(false, true, false, false, false);

            Note += stChanged;
            FinialCard();
            return true;
        }

        /// <summary>
        /// Splits a double-sided card in two. A clone with copied images keeps only the back data,
        /// moved to its front, while this card keeps only its front data. The clone gets a new card
        /// ID from Clone. Returns false and a null card when this card lacks one of its images.
        /// </summary>
        public bool SplitCard(out WSCard otherCard)
        {
            if (!IsSplitteable())
            {
                otherCard = null;
                return false;
            }

            // Clone(true) gives the copy a new ID and its own image files, so removing one card's
            // side does not touch the other card's files.
            otherCard = Clone(true);

            // Dropping the back data also deletes this card's back image file.
            RemoveSideData(CARDSIDE.CS_BACK);
            otherCard.RemoveSideData(CARDSIDE.CS_FRONT);
            // After losing its front data the clone holds only its back image, so SwitchSide
            // succeeds and moves that image to the front.
            otherCard.SwitchSide(true);
            return true;
        }

        /// <summary>
        /// Clears this card while keeping its ID and creation time, copies the other card's fields
        /// and, when asked, its images, then normalizes the result.
        /// </summary>
        public void ReplaceCard(WSCard otherCard, bool bUpdateImage = false)
        {
            // bClearID false keeps Card_ID and Crt_Time, so the card keeps its identity while its
            // content is replaced.
            ClearField(bUpdateImage, false);
            UpdateCard(otherCard, bUpdateImage);
            FinialCard();
        }

        /// <summary>
        /// Per-image variant of ReplaceCard: each flag decides whether the logo, front or back
        /// image is replaced along with the fields.
        /// </summary>
        public void ReplaceCard(WSCard otherCard, bool bUpdateImageLogo, bool bUpdateImageFront, bool bUpdateImageBack)
        {
            ClearField(bUpdateImageLogo, bUpdateImageFront, bUpdateImageBack, false);
            UpdateCard(otherCard, bUpdateImageLogo, bUpdateImageFront, bUpdateImageBack);
            FinialCard();
        }
        /// <summary>
        /// Copies every group and the normal fields from the other card, including its usage mode,
        /// but never its card ID or creation time. Without bUpdateImage the side type and side
        /// length fields are kept too, and the images stay as they are.
        /// </summary>
        public void UpdateCard(WSCard otherCard, bool bUpdateImage)
        {
            this.m_stUserFor = otherCard.m_stUserFor;
            Name.Update(otherCard.Name);
            Organization.Update(otherCard.Organization);
            Phone.Update(otherCard.Phone);
            Web.Update(otherCard.Web);
            Ims.Update(otherCard.Ims);
            Social.Update(otherCard.Social);
            Address.Update(otherCard.Address);
            EMail.Update(otherCard.EMail);
            Date.Update(otherCard.Date);
            UserDefine.Update(otherCard.UserDefine, null, null);
            UserCustom.Update(otherCard.UserCustom);
            Date.Update(otherCard.Date);

            // Categories listed here are left untouched by the normal-field update.
            List<WCFieldCateID> lIgnoreCate = new List<WCFieldCateID>();
            lIgnoreCate.Add(WCFieldCateID.Card_ID);
            lIgnoreCate.Add(WCFieldCateID.Crt_Time);
            if (!bUpdateImage)
            {
                lIgnoreCate.Add(WCFieldCateID.CardSideType);
                lIgnoreCate.Add(WCFieldCateID.CardSideLength);
            }

            m_rNormalField.Update(otherCard.m_rNormalField, lIgnoreCate, null);

            if (bUpdateImage)
            {
                UpdateImage(otherCard.Front_Pic, CardImageType.CIT_FRONT);
                UpdateImage(otherCard.Back_Pic, CardImageType.CIT_BACK);
                UpdateImage(otherCard.Logo, CardImageType.CIT_LOGO);
            }
        }

        /// <summary>
        /// Per-image variant: for each image not being replaced, its timestamps and dimension
        /// fields are kept out of the copy, so they keep matching the file this card still owns.
        /// PP_ACNT_ID is never copied here either.
        /// </summary>
        public void UpdateCard(WSCard otherCard, bool bUpdateImageLogo, bool bUpdateImageFront, bool bUpdateImageBack)
        {
            this.m_stUserFor = otherCard.m_stUserFor;
            Name.Update(otherCard.Name);
            Organization.Update(otherCard.Organization);
            Phone.Update(otherCard.Phone);
            Web.Update(otherCard.Web);
            Ims.Update(otherCard.Ims);
            Social.Update(otherCard.Social);
            Address.Update(otherCard.Address);
            EMail.Update(otherCard.EMail);
            Date.Update(otherCard.Date);
            UserDefine.Update(otherCard.UserDefine, null, null);
            UserCustom.Update(otherCard.UserCustom);
            Date.Update(otherCard.Date);

            List<WCFieldCateID> lIgnoreCate = new List<WCFieldCateID>();
            lIgnoreCate.Add(WCFieldCateID.Card_ID);
            lIgnoreCate.Add(WCFieldCateID.PP_ACNT_ID);
            lIgnoreCate.Add(WCFieldCateID.Crt_Time);
            List<WCFieldID> lIgnoreField = new List<WCFieldID>();
            if (!bUpdateImageLogo)
            {
                lIgnoreField.Add(WCFieldID.Logo_Pic_Local_Mdy_Time);
                lIgnoreField.Add(WCFieldID.Logo_Pic_Web_Mdy_Time);
            }
            if (!bUpdateImageFront)
            {

                lIgnoreField.Add(WCFieldID.Front_Pic_Web_Mdy_Time);
                lIgnoreField.Add(WCFieldID.Front_Pic_Local_Mdy_Time);
                lIgnoreField.Add(WCFieldID.Front_CardHeight);
                lIgnoreField.Add(WCFieldID.Front_CardWidth);

            }

            if (!bUpdateImageBack)
            {

                lIgnoreField.Add(WCFieldID.Back_Pic_Web_Mdy_Time);
                lIgnoreField.Add(WCFieldID.Back_Pic_Local_Mdy_Time);
                lIgnoreField.Add(WCFieldID.Back_CardHeight);
                lIgnoreField.Add(WCFieldID.Back_CardWidth);
            }

            m_rNormalField.Update(otherCard.m_rNormalField, lIgnoreCate, lIgnoreField);

            if (bUpdateImageLogo)
            {
                UpdateImage(otherCard.Logo, CardImageType.CIT_LOGO);
            }

            if (bUpdateImageFront)
            {
                UpdateImage(otherCard.Front_Pic, CardImageType.CIT_FRONT);
            }

            if (bUpdateImageBack)
            {
                UpdateImage(otherCard.Back_Pic, CardImageType.CIT_BACK);
            }
        }

        /// <summary>
        /// Removes every group's data on one side and deletes that side's image, then lowers a
        /// double-sided marker to single.
        /// </summary>
        public void RemoveSideData(CARDSIDE cs)
        {
            Name.RemoveSideData(cs);
            Organization.RemoveSideData(cs);
            Phone.RemoveSideData(cs);
            Web.RemoveSideData(cs);
            Ims.RemoveSideData(cs);
            Social.RemoveSideData(cs);
            Address.RemoveSideData(cs);
            EMail.RemoveSideData(cs);
            Date.RemoveSideData(cs);
            UserDefine.RemoveSideData(cs);
            UserCustom.RemoveSideData(cs);
            if (cs == CARDSIDE.CS_BACK)
            {
                UpdateImage("", CardImageType.CIT_BACK);
            }
            if (cs == CARDSIDE.CS_FRONT)
            {
                UpdateImage("", CardImageType.CIT_FRONT);
            }
            // Only the stored side type field changes; the getter still derives the type from the
            // images that remain.
            if (CardSideType == CARD_SIDE_TYPE.CST_DOUBLE)
               CardSideType = CARD_SIDE_TYPE.CST_SINGLE;
        }

        /// <summary>
        /// Deletes every image file of this card: originals, thumbnails, Google copies and the
        /// logo. The fields keep their paths. All deletions share one try block, so the first
        /// exception ends the sequence and is only logged.
        /// </summary>
        public void WasteCard()
        {
            try
            {
                if (Front_Pic.Length > 0)
                    System.IO.File.Delete(Front_Pic);
                if (Back_Pic.Length > 0)
                    System.IO.File.Delete(Back_Pic);
                if (Logo.Length > 0)
                    System.IO.File.Delete(Logo);
                if (Front_Pic_Thumb.Length > 0)
                    System.IO.File.Delete(Front_Pic_Thumb);
                if (Back_Pic_Thumb.Length > 0)
                    System.IO.File.Delete(Back_Pic_Thumb);
                if (Front_Pic_Google.Length > 0)
                    System.IO.File.Delete(Front_Pic_Google);
                if (Back_Pic_Google.Length > 0)
                    System.IO.File.Delete(Back_Pic_Google);
            }
            catch (Exception e)
            {
                WSBUtility.WSLog.WriteLog(XGlobalStorage.GetGlobalX().EnvirObj, "baseobject", LOG_LEVEL.ERROR,
                            "WasteCard" + e.Message);
            }

        }

        /// <summary>
        /// Per-image variant. A call without arguments resolves to the parameterless overload
        /// above, so this one runs only when at least one flag is given.
        /// </summary>
        public void WasteCard(bool bLogo = true, bool bFront = true, bool bBack = true)
        {
            try
            {
                if (bFront)
                {
                    if (Front_Pic.Length > 0)
                        System.IO.File.Delete(Front_Pic);
                    if (Front_Pic_Thumb.Length > 0)
                        System.IO.File.Delete(Front_Pic_Thumb);
                    if (Front_Pic_Google.Length > 0)
                        System.IO.File.Delete(Front_Pic_Google);
                }

                if (bBack)
                {
                    if (Back_Pic.Length > 0)
                        System.IO.File.Delete(Back_Pic);
                    if (Back_Pic_Thumb.Length > 0)
                        System.IO.File.Delete(Back_Pic_Thumb);
                    if (Back_Pic_Google.Length > 0)
                        System.IO.File.Delete(Back_Pic_Google);
                }

                if (bLogo)
                {
                    if (Logo.Length > 0)
                        System.IO.File.Delete(Logo);
                }

            }
            catch (Exception e)
            {
                WSBUtility.WSLog.WriteLog(XGlobalStorage.GetGlobalX().EnvirObj, "baseobject", LOG_LEVEL.ERROR,
                            "WasteCard" + e.Message);
            }

        }

        /// <summary>
        /// Clears path fields whose files no longer exist, then sets the stored side type from the
        /// remaining paths: both gives double, one gives single, none gives no card.
        /// </summary>
        private void CheckCardSide()
        {
            if (Front_Pic.Length > 0)
            {
                if (!System.IO.File.Exists(Front_Pic))
                {
                    // Front_Pic is non-empty only when this field exists, so the field is never
                    // null here.
                    WSField pFrontPic = GetField(WCFieldID.Front_Pic_Name);
                    pFrontPic.SetValue("");
                }
            }
            if (Back_Pic.Length > 0)
            {
                if (!System.IO.File.Exists(Back_Pic))
                {
                    WSField pBackPic = GetField(WCFieldID.Back_Pic_Name);
                    pBackPic.SetValue("");
                }
            }

            if (Front_Pic.Length > 0)
            {
                if (Back_Pic.Length > 0)
                    CardSideType = CARD_SIDE_TYPE.CST_DOUBLE;
                else
                    CardSideType = CARD_SIDE_TYPE.CST_SINGLE;
            }
            else
            {
                if (Back_Pic.Length > 0)
                    CardSideType = CARD_SIDE_TYPE.CST_SINGLE;
                else
                    CardSideType = CARD_SIDE_TYPE.CST_NOCARD;
            }
        }

        /// <summary>
        /// Normalizes every group, drops empty normal fields and rechecks the image files and side
        /// type; called after each structural change.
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
            m_gsSocial.Finial();
            m_UserDefine.Finial();
            m_UserCustomGroups.Finial();
            // Empty normal fields are dropped here; the other groups are normalized by their own
            // Finial.
            m_rNormalField.ClearEmpty();
            CheckCardSide();
        }

        /// <summary>
        /// Makes a new card that keeps only company-related data: a clone without images, stripped
        /// by RemoveNonCompanyField. Returns null when cloning fails.
        /// </summary>
        public WSCard CloneSameCompany()
        {
            WSCard pRet;
            pRet = Clone(false);
            if (pRet == null)
            {
                return null;
            }
            pRet.RemoveNonCompanyField();
            return pRet;
        }

        /// <summary>
        /// Reached through CloneSameCompany after Clone(false) has cleared the picture fields, so
        /// WasteCard finds no paths and deletes no file belonging to the source card.
        /// </summary>
        private void RemoveNonCompanyField()
        {
            WasteCard();

            List<WCFieldID> lpFields = new List<WCFieldID>();
            GetAllFieldID(ref lpFields);

            // Company, phone, fax, web and corporate-number fields are kept; office addresses are
            // kept; other Mdy_Time-category fields are removed while Mdy_Time stays; card metadata
            // is kept; every other field, the names included, is removed.
            foreach (WCFieldID fid in lpFields)
            {
                WCFieldCateID cid = WSField.GetCateID(fid);
                switch (cid)
                {
                    case WCFieldCateID.Company:
                    case WCFieldCateID.Office_TEL:
                    case WCFieldCateID.Company_Main_TEL:
                    case WCFieldCateID.Office_FAX:
                    case WCFieldCateID.Office_Web:
                    case WCFieldCateID.Corpate_Number:
                        {
                            // Clearing the recognition record keeps the value but drops its
                            // position data, which the new card has no image for.
                            Field(fid).ClearBinInfo();
                        }
                        break;
                    case WCFieldCateID.Office_Address:
                        {
                            // Office addresses keep their recognition record except its rectangle.
                            this.Field(fid).GetBinInfo().ClearRect();
                        }
                        break;
                    case WCFieldCateID.Mdy_Time:
                        // Mdy_Time itself stays; any other field of its category is removed.
                        if (fid == WCFieldID.Mdy_Time)
                            continue;
                        RemoveFieldByFieldID(fid);
                        break;
                    case WCFieldCateID.Crt_Time:
                    case WCFieldCateID.Recognize_charset:
                    case WCFieldCateID.Status:
                    case WCFieldCateID.Favorite:
                    case WCFieldCateID.PP_ACNT_ID:
                    case WCFieldCateID.CategoryID:
                    case WCFieldCateID.Card_ID:
                    case WCFieldCateID.Create_Type:
                    case WCFieldCateID.CardSideType:
                    case WCFieldCateID.LabelID:
                        // Card metadata is kept here and reset below where needed.
                        break;
                    default:
                        RemoveFieldByFieldID(fid);
                        break;
                }

            }
            // Resets the clone to a typed, read, non-favorite card without images and renews its
            // modification time.
            this.CardSideType = CARD_SIDE_TYPE.CST_NOCARD;
            this.CreateType = CARD_CREATE_TYPE.CCT_TYPE;
            this.CardStauts = CARD_STATUS.CC_READ;
            this.CardFavorite = CARD_FAVORITE.CF_FALSE;
            UpdateTime(false, true, false, false, false);
        }

        /// <summary>
        /// Deep copy through BinaryFormatter and the ISerializable members. The copy gets a new
        /// card ID and new creation and modification times, and its picture fields are cleared so
        /// it never points at this card's files. With bWithImage the images are copied to files
        /// named after the new ID. Only deserialization and the fixups sit inside the try; a
        /// failure there is logged and returns null, while a serialization exception propagates.
        /// </summary>
        public WSCard Clone(bool bWithImage)
        {
            if (!typeof(WSCard).IsSerializable)
            {
                return null;
            }
            BinaryFormatter formatter = new BinaryFormatter();
            System.IO.Stream stream = new System.IO.MemoryStream();
            using (stream)
            {
                // Serialization goes through GetObjectData, so only the groups written there are
                // copied.
                formatter.Serialize(stream, this);
                stream.Seek(0, System.IO.SeekOrigin.Begin);
                WSCard obj;

                try
                {
                    obj = (WSCard)formatter.Deserialize(stream);

                    // CreateID must run before UpdateImage, which builds the copied file names
                    // from CardID and refuses to work with an empty ID.
                    obj.CreateID(true);
                    obj.UpdateTime(true, true, false, false);
                    // Without this the copy would reference, and could later delete, this card's
                    // image files.
                    obj.ClearImagePath();
                    // Copies the files under the new ID; without images the branch below stamps
                    // the logo, front and back modification times instead.
                    if (bWithImage)
                    {
                        obj.UpdateImage(Front_Pic, WSCard.CardImageType.CIT_FRONT);
                        obj.UpdateImage(Back_Pic, WSCard.CardImageType.CIT_BACK);
                        obj.UpdateImage(Logo, WSCard.CardImageType.CIT_LOGO);
                        obj.UpdateTime(true, true, false, false);
                    }
                    else
                        obj.UpdateTime(true, true, true, true, true);

                    stream.Close();
                    return obj;
                }
                catch (Exception e)
                {
                    WSBUtility.WSLog.WriteLog(XGlobalStorage.GetGlobalX().EnvirObj, "baseobject", LOG_LEVEL.ERROR,
                         "Clone" + e.Message);
                    return null;
                }
            }
        }

        #endregion operation

        #region property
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
        /// Ensures the fields every card needs exist. LabelID, Mdy_Time, Status, Favorite and
        /// Create_Type are handed to SetField as fresh fields on every call, while Crt_Time and
        /// CardSideType are created only when missing, so a creation time spared by ClearField
        /// survives. In CUF_INSTER_TO_DB mode it can also create an ID and stamp all times.
        /// </summary>
        private void InitBasicField(bool bCreatID, bool bUpdateTime)
        {
            #region CreateField

            CreateField(WCFieldID.LabelID);
            CreateField(WCFieldID.Mdy_Time);
            CreateField(WCFieldID.Crt_Time, true);
            CreateField(WCFieldID.Status);
            CreateField(WCFieldID.Favorite);
            // Favorite is set to false right after its field is created.
            CardFavorite = CARD_FAVORITE.CF_FALSE;
            CreateField(WCFieldID.CardSideType, true);
            CreateField(WCFieldID.Create_Type);
            // Only insert mode generates an ID and times here; other modes leave both as they are.
            CARD_USE_FOR nCUF = m_stUserFor;
            switch (nCUF)
            {
                case CARD_USE_FOR.CUF_INSTER_TO_DB:
                    {
                        if (bCreatID)
                            CreateID(false);
                        if (bUpdateTime)
                            UpdateTime(false, true, true, true, true);
                    }
                    break;
            }

            #endregion CreateField
        }

        /// <summary>
        /// Card identifier; an empty string when missing. Image file names and the attachment path
        /// are built from it.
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

        /// <summary>
        /// Exposes the user-defined group itself, so changes through it act on this card.
        /// </summary>
        public WSMultiField UserDefine
        {
            get
            {
                return m_UserDefine;
            }
        }
        /// <summary>
        /// Returns null when the card has no corporate number.
        /// </summary>
        public WSField CorprationNum
        {
            get
            {
                return this[WCFieldID.Corpate_Number];
            }
            set
            {
                // Stores the given field through SetField; the field's own ID decides where it
                // goes.
                this.SetField(ref value);
            }
        }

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
        /// <summary>
        /// Merges append their change text here; the setter creates the field if needed, even for
        /// an empty value.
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
        /// A missing creation time reads as DateTime(0).
        /// </summary>
        public DateTime CreateTime
        {
            get
            {
                WSField pField = this[WCFieldID.Crt_Time];
                if (pField != null)
                    return pField.ToDateTimeValue();
                return new DateTime(0);
            }
        }

        /// <summary>
        /// Reads DateTime(0) when missing; the setter reuses the existing field or creates one,
        /// then stores it through SetField.
        /// </summary>
        public DateTime Birthday
        {
            get
            {
                WSField pField = this[WCFieldID.Birthday];
                if (pField != null)
                    return pField.ToDateTimeValue();
                return new DateTime(0);
            }
            set
            {
                WSField pField = this.Field(WCFieldID.Birthday);
                if (pField == null)
                {
                    pField = new WSField(WCFieldID.Birthday);
                }
                pField.SetValue(value);
                this.SetField(ref pField);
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
        /// <summary>
        /// Reads DateTime(0) when the card has no modification time.
        /// </summary>
        public DateTime LastModifytime
        {
            get
            {
                WSField pField = this[WCFieldID.Mdy_Time];
                if (pField != null)
                    return pField.ToDateTimeValue();
                return new DateTime(0);
            }
        }
        /// <summary>
        /// Local modification time of the front image, which MergeCardForDuplicate compares with
        /// the back time. The setter updates an existing field in place and adds one otherwise.
        /// </summary>
        public DateTime LastImgFrontModifytime
        {
            get
            {
                WSField pField = this[WCFieldID.Front_Pic_Local_Mdy_Time];
                if (pField != null)
                    return pField.ToDateTimeValue();
                return new DateTime(0);
            }
            set
            {
                WSField pField = this[WCFieldID.Front_Pic_Local_Mdy_Time];
                if (pField != null)
                {
                    pField.SetValue(value);
                    return;
                }

                pField = new WSField(WCFieldID.Front_Pic_Local_Mdy_Time);
                pField.SetValue(value);
                SetField(ref pField);
            }
        }

        /// <summary>
        /// Local modification time of the logo; UpdateImage stamps it when a logo file is copied
        /// in.
        /// </summary>
        public DateTime LastLogoModifytime
        {
            get
            {
                WSField pField = this[WCFieldID.Logo_Pic_Local_Mdy_Time];
                if (pField != null)
                    return pField.ToDateTimeValue();
                return new DateTime(0);
            }
            set
            {
                WSField pField = this[WCFieldID.Logo_Pic_Local_Mdy_Time];
                if (pField != null)
                {
                    pField.SetValue(value);
                    return;
                }

                pField = new WSField(WCFieldID.Logo_Pic_Local_Mdy_Time);
                pField.SetValue(value);
                SetField(ref pField);
            }
        }

        /// <summary>
        /// Local modification time of the back image, same pattern as the front.
        /// </summary>
        public DateTime LastImgBackModifytime
        {
            get
            {
                WSField pField = this[WCFieldID.Back_Pic_Local_Mdy_Time];
                if (pField != null)
                    return pField.ToDateTimeValue();
                return new DateTime(0);
            }
            set
            {
                WSField pField = this[WCFieldID.Back_Pic_Local_Mdy_Time];
                if (pField != null)
                {
                    pField.SetValue(value);
                    return;
                }

                pField = new WSField(WCFieldID.Back_Pic_Local_Mdy_Time);
                pField.SetValue(value);
                SetField(ref pField);
            }
        }

        /// <summary>
        /// A missing field reads as LABEL_LOCAL; IsValidate rejects LABEL_ZERO for inserts.
        /// </summary>
        public WCLabelID LabelID
        {
            get
            {
                return (WCLabelID)GetIntField(WCFieldID.LabelID, (int)WCLabelID.LABEL_LOCAL);
            }
            set
            {
                SetIntField(WCFieldID.LabelID, (int)value);
            }
        }

        /// <summary>
        /// Stored as an int field and narrowed through ushort on read and write, so only the low 16
        /// bits survive; a missing field reads as 0.
        /// </summary>
        public WRECOG_CharSet FrontRecogCharSet
        {
            get
            {
                return (WRECOG_CharSet)((ushort)GetIntField(WCFieldID.Recognize_charset_front, 0));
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
                return (WRECOG_CharSet)((ushort)GetIntField(WCFieldID.Recognize_charset_back, 0));
            }
            set
            {
                SetIntField(WCFieldID.Recognize_charset_back, (ushort)value);
            }

        }
        /// <summary>
        /// Pixel sizes recorded by UpdateImage; 0 when there is no image of that side or after
        /// ClearImagePath.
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

        /// <summary>
        /// A missing field reads as CF_FALSE.
        /// </summary>
        public CARD_FAVORITE CardFavorite
        {
            get
            {
                return (CARD_FAVORITE)GetIntField(WCFieldID.Favorite, (int)CARD_FAVORITE.CF_FALSE);
            }
            set
            {
                SetIntField(WCFieldID.Favorite, (int)value);
            }
        }

        /// <summary>
        /// A missing field reads as CC_NEW.
        /// </summary>
        public CARD_STATUS CardStauts
        {
            get
            {
                return (CARD_STATUS)GetIntField(WCFieldID.Status, (int)CARD_STATUS.CC_NEW);
            }
            set
            {
                SetIntField(WCFieldID.Status, (int)value);
            }
        }

        /// <summary>
        /// The getter ignores the stored CardSideType field and derives the type from the image
        /// paths: both present gives double, either one single, none no card. The setter writes
        /// only the stored field, so an assignment never changes what the getter returns.
        /// </summary>
        public CARD_SIDE_TYPE CardSideType
        {
            get
            {
                {
                    if (!String.IsNullOrEmpty(Front_Pic))
                    {
                        if (!String.IsNullOrEmpty(Back_Pic))
                            return CARD_SIDE_TYPE.CST_DOUBLE;
                        else
                            return CARD_SIDE_TYPE.CST_SINGLE;
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(Back_Pic))
                            return CARD_SIDE_TYPE.CST_SINGLE;
                        else
                            return CARD_SIDE_TYPE.CST_NOCARD;
                    }
                }
            }
            set
            {
                SetIntField(WCFieldID.CardSideType, (int)value);
            }
        }

        /// <summary>
        /// A missing field reads as CCT_TYPE.
        /// </summary>
        public CARD_CREATE_TYPE CreateType
        {
            get
            {
                return (CARD_CREATE_TYPE)GetIntField(WCFieldID.Create_Type, (int)CARD_CREATE_TYPE.CCT_TYPE);
            }
            set
            {
                SetIntField(WCFieldID.Create_Type, (int)value);
            }
        }

        /// <summary>
        /// Returns the field's integer value, or the default when the field is missing.
        /// </summary>
        private int GetIntField(WCFieldID fid, int nDefaultValue)
        {
            WSField pField = this[fid];
            if (pField != null)
            {
                return pField.ToValue();
            }
            return nDefaultValue;
        }

        /// <summary>
        /// Updates an existing field in place, or creates one and adds it through SetField.
        /// </summary>
        private void SetIntField(WCFieldID fid, int nValue)
        {
            WSField pField = this[fid];
            if (pField != null)
            {
                pField.SetValue(nValue);
            }
            else
            {
                pField = new WSField(fid);
                pField.SetValue(nValue);
                SetField(ref pField);
            }
        }

        /// <summary>
        /// Returns the field's text, or the default when the field is missing.
        /// </summary>
        private string GetStringField(WCFieldID fid, string nDefaultValue)
        {
            WSField pField = this[fid];
            if (pField != null)
            {
                return pField.ToString();
            }
            return nDefaultValue;
        }

        /// <summary>
        /// Unlike SetFieldString, this creates a missing field even for an empty or null value.
        /// </summary>
        private void SetStringField(WCFieldID fid, string nValue)
        {
            WSField pField = this[fid];
            if (pField != null)
            {
                pField.SetValue(nValue);
            }
            else
            {
                pField = new WSField(fid);
                pField.SetValue(nValue);
                SetField(ref pField);
            }
        }

        /// <summary>
        /// An empty string when the field is missing.
        /// </summary>
        public string GetFieldString(WCFieldID fid)
        {
            WSField pField = Field(fid);
            if (pField != null)
            {
                return pField.ToString();
            }
            return "";
        }

        /// <summary>
        /// Forgets every picture path and zeroes the stored dimensions without deleting any file;
        /// Clone uses it so a copy does not share this card's files.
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
        /// With bReNew the field always receives dt; without it, dt is written only into a missing
        /// or empty field. Example: UpdateTime(false, true) keeps an existing creation time but
        /// always sets the modification time.
        /// </summary>
        private void UpdateTimeField(WCFieldID fid, DateTime dt, bool bReNew)
        {
            WSField pField = Field(fid);
            if (bReNew)
            {
                if (pField == null)
                {
                    pField = new WSField(fid);
                    pField.SetValue(dt);
                    SetField(ref pField);
                }
                else
                {
                    pField.SetValue(dt);
                    SetField(ref pField);
                }
            }
            else
            {
                if (pField == null)
                {
                    pField = new WSField(fid);
                    pField.SetValue(dt);
                    SetField(ref pField);
                }
                else
                {
                    if (pField.IsEmpty(false))
                        pField.SetValue(dt);
                }
            }
        }
        /// <summary>
        /// Overwrites both times with the given values.
        /// </summary>
        public void UpdateTime(DateTime createdDT, DateTime modifiedDT)
        {
            UpdateTimeField(WCFieldID.Crt_Time, createdDT, true);
            UpdateTimeField(WCFieldID.Mdy_Time, modifiedDT, true);
        }

        /// <summary>
        /// One DateTime.Now value is used for every field, so all times stamped in one call are
        /// equal. Image times are touched only when their flag is true, and are then always
        /// overwritten.
        /// </summary>
        public void UpdateTime(bool bReNew = false, bool bUpdate = true, bool bUpdateLogo = false, bool bUpdateFrontImg = false, bool bUpdateBackImg = false)
        {
            DateTime nTemp = DateTime.Now;
            UpdateTimeField(WCFieldID.Crt_Time, nTemp, bReNew);
            UpdateTimeField(WCFieldID.Mdy_Time, nTemp, bUpdate);
            if (bUpdateLogo)
                UpdateTimeField(WCFieldID.Logo_Pic_Local_Mdy_Time, nTemp, bUpdateLogo);
            if (bUpdateFrontImg)
                UpdateTimeField(WCFieldID.Front_Pic_Local_Mdy_Time, nTemp, bUpdateFrontImg);
            if (bUpdateBackImg)
                UpdateTimeField(WCFieldID.Back_Pic_Local_Mdy_Time, nTemp, bUpdateBackImg);
        }

        /// <summary>
        /// With bReNew a new ID always replaces the old one; otherwise one is generated only when
        /// CardID is empty.
        /// </summary>
        public void CreateID(bool bReNew = false)
        {
            if (bReNew)
            {
                CardID = WSBUtility.WSUtility.GetWCID();
            }
            else
            {
                if (CardID.Length == 0)
                    CardID = WSBUtility.WSUtility.GetWCID();
            }
        }

        /// <summary>
        /// Queries a geocoding web service synchronously for the address and splits the reply at
        /// commas; the third and fourth values become latitude and longitude. Example: a reply of
        /// '200,8,52.5,13.4' yields '52.5' and '13.4'. Returns false when fewer than four values
        /// arrive or either is empty; network errors propagate as exceptions.
        /// </summary>
        public bool GetGPSInfoFromAddress(String straddress, ref String strlatitude, ref String strlongitude)
        {

            String output = "csv";
            String key = "YOUR_MAPS_API_KEY";
            string request = string.Format("http://maps.google.com/maps/geo?q={0}&output={1}&key={2}", Uri.EscapeDataString(straddress ?? ""), output, key);

            string strinfo;
            using (WebClient cli = new WebClient())
            using (System.IO.Stream resp = cli.OpenRead(request))
            using (StreamReader recv = new StreamReader(resp, Encoding.UTF8))
            {
                strinfo = recv.ReadToEnd();
            }
            string[] strarr = strinfo.Split(new char[] { ',' });
            // Fewer than four values means the reply holds no usable coordinates.
            if (strarr.Length >= 4)
            {
                strlatitude = strarr[2];
                strlongitude = strarr[3];
                if (strlatitude.Length > 0 && strlongitude.Length > 0)
                    return true;
            }

            return false;
        }

        public void CreateGPSInfo()
        {
        }

        /// <summary>
        /// Adds a header and content pair for a custom field at one shared sequence. The first free
        /// sequence is looked up for each category and the larger one is used. Example: free
        /// content at 2 and free head at 3 put both at 3. The rectangle and side go only into the
        /// content's recognition record. Returns true only if both were stored; the content is not
        /// stored when the head fails.
        /// </summary>
        public bool AddUserCustomFieldFromV6(string strContent, string strHead,
                                   WSRect recField, CARDSIDE cs = CARDSIDE.CS_NOLINK)
        {
            WCFieldCateID nContentCateID = WCFieldCateID.User_Custom_Content;
            WCFieldCateID nHeadCateID = WCFieldCateID.User_Custom_Head;
            WCFieldID fidContent = GetNewIDbyCate(nContentCateID);
            WCFieldID fidHead = GetNewIDbyCate(nHeadCateID);
            int nSeq = Math.Max(WSField.GetFieldSeq(fidContent), WSField.GetFieldSeq(fidHead));

            fidHead = WSField.GetFieldID(WCFieldCateID.User_Custom_Head, nSeq);
            fidContent = WSField.GetFieldID(WCFieldCateID.User_Custom_Content, nSeq);
            WSField fieldHead;

            fieldHead = new WSField(fidHead);
            WSField fieldContent;

            fieldContent = new WSField(fidContent);
            fieldContent.SetValue(strContent);
            fieldHead.SetValue(strHead);

            WSBinField fieldBin = new WSBinField();
            // The recognition record carries the field ID as ulong, which RestoreExtraInfo uses to
            // find the field again.
            fieldBin.WCID = (ulong)fidContent;
            fieldBin.Rectangle = recField;
            fieldBin.Side = cs;

            fieldContent.SetBinData(fieldBin);

            if (SetField(ref fieldHead) && SetField(ref fieldContent))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds a recognized field of the given category at its first free sequence. NULL and
        /// user-custom categories return null, as does a category whose 16 sequences are all taken,
        /// because GetNewIDbyCate then gives NULLFIELD and SetField refuses it.
        /// </summary>
        public WSField AddFieldFromV6(string strField, WSRect recField, WCFieldCateID nCateID,
                                     CARDSIDE cs = CARDSIDE.CS_NOLINK,string strStreet=null,string strCity=null,string strState=null,string strZip=null,string strCountry=null)
        {

            switch (nCateID)
            {
                case WCFieldCateID.NULL:
                    break;
                case WCFieldCateID.User_Custom_Content:
                case WCFieldCateID.User_Custom_Head:
                    break;
                default:
                    WCFieldID fid;
                    fid = GetNewIDbyCate(nCateID);
                    WSField field;
                    field = new WSField(fid);
                    WSBinField fieldBin = new WSBinField();
                    fieldBin.WCID = (ulong)fid;
                    fieldBin.Rectangle = recField;
                    fieldBin.Side = cs;
                    // An empty strField means an address given in parts: the parts go into the
                    // recognition record, CheckAddrFmt runs on them, and the field value itself is
                    // not set.
                    if (String.IsNullOrEmpty(strField))
                    {
                        fieldBin.Street = strStreet;
                        fieldBin.city = strCity;
                        fieldBin.state = strState;
                        fieldBin.zip = strZip;
                        fieldBin.country = strCountry;
                        fieldBin.CheckAddrFmt();
                    }
                    else
                    {
                        field.SetValue(strField);
                    }
                    field.SetBinData(fieldBin);
                    if (SetField(ref field))
                        return field;
                    break;
            }
            return null;
        }

        /// <summary>
        /// Adds text at an exact field ID together with its rectangle and side; NULLFIELD or a
        /// refused field returns null.
        /// </summary>
        public WSField AddFieldFromV6(string strField, WSRect recField, WCFieldID nField = WCFieldID.NULLFIELD,
                CARDSIDE cs = CARDSIDE.CS_NOLINK)
        {
            if (nField != WCFieldID.NULLFIELD)
            {
                WSField field;
                field = new WSField(nField);
                WSBinField fieldBin = new WSBinField();
                fieldBin.WCID = (ulong)nField;
                fieldBin.Rectangle = recField;
                fieldBin.Side = cs;
                field.SetValue(strField);
                field.SetBinData(fieldBin);
                if (SetField(ref field))
                    return field;
            }
            return null;

        }

        /// <summary>
        /// Turns a recognizer result into a field. User-defined results need rUserDefine: the
        /// offset of the kernel ID inside its user-defined range picks the entry whose Name becomes
        /// the header, and the content goes to the next free custom sequence with the header at the
        /// same sequence. Example: a kernel ID two above OCR_UserDefine uses rUserDefine[2].Name.
        /// The passed aField is modified, its WCID set to the new field ID.
        /// </summary>
        public WSField AddFieldFromRecog(WSBinField aField, KernelID nType,
                                   WRECOG_CharSet rCharSet,
                                   string strField,
                                   List<WCUserDefine> rUserDefine)
        {
            if (aField != null)
            {
                // Recognizer results are always mapped with the work property.
                WCFieldCateID rCateID = GetFieldCateIDbyKernelID(nType, FieldProp.PROP_WORK);
                switch (rCateID)
                {
                    case WCFieldCateID.NULL:
                        break;
                    case WCFieldCateID.User_Custom_Content:
                    case WCFieldCateID.User_Custom_Head:
                        {
                            if (rUserDefine != null && rUserDefine.Count != 0)
                            {
                                WCFieldID fidContent = GetNewIDbyCate(rCateID);
                                int nSeq = WSField.GetFieldSeq(fidContent);
                                int nUserDefine = GetFieldSeqbyKernelID(nType);
                                // An out-of-range user-defined index returns null immediately.
                                if (nUserDefine < rUserDefine.Count)
                                {
                                    string stUserdefine = rUserDefine[nUserDefine].Name;
                                    if (!string.IsNullOrEmpty(stUserdefine))
                                    {
                                        WSField fieldContent = new WSField(fidContent);
                                        aField.WCID = (ulong)fidContent;
                                        fieldContent.SetBinData(aField);
                                        fieldContent.SetValue(strField);
                                        WCFieldID fidHead = WSField.GetFieldID(WCFieldCateID.User_Custom_Head, nSeq);
                                        // The header goes through SetFieldString, so an existing
                                        // header at that sequence is overwritten.
                                        this.SetFieldString(fidHead, stUserdefine);
                                        if (SetField(ref fieldContent))
                                            return fieldContent;
                                    }
                                }
                                else
                                    return null;
                            }
                        }
                        break;
                    default:
                        {
                            // Other categories go to their first free sequence; a full category
                            // gives NULLFIELD, which SetField refuses.
                            WCFieldID fid = GetNewIDbyCate(rCateID);
                            WSField field = new WSField(fid);
                            aField.WCID = (ulong)fid;
                            field.SetBinData(aField);
                            field.SetValue(strField);
                            if (SetField(ref field))
                                return field;
                        }
                        break;
                }
            }

            return null;
        }

        /// <summary>
        /// Reverse of GetFieldCateIDbyKernelID. Custom content categories 1 to 16 map by offset, so
        /// User_Custom_Content_3 becomes KernelID value 3. Otherwise every kernel ID and property
        /// pair is tried in enum order and the first pair producing the category wins, so a
        /// category shared by several kernel IDs returns the one declared first. Anything still
        /// unmatched falls back by share group, then to ICR_OTHERS.
        /// </summary>
        public static KernelID GetKernelIDbyFieldCateID(WCFieldCateID nCateID)
        {
            int iKernelIDLenth = Enum.GetValues(typeof(KernelID)).Length;
            if (nCateID >= WCFieldCateID.User_Custom_Content_1 && nCateID <= WCFieldCateID.User_Custom_Content_16)
            {
                return (KernelID)(nCateID - WCFieldCateID.User_Custom_Content_1 + 1);
            }
            for (int iKernelID = 0; iKernelID < iKernelIDLenth; iKernelID++)
            {
                KernelID kernelID = (KernelID)(Enum.GetValues(typeof(KernelID)).GetValue(iKernelID));
                int iPropLenth = Enum.GetValues(typeof(FieldProp)).Length;
                for (int iProp = 0; iProp < iPropLenth; iProp++)
                {
                    FieldProp nProp = (FieldProp)(Enum.GetValues(typeof(FieldProp)).GetValue(iProp));
                    WCFieldCateID rCateID = GetFieldCateIDbyKernelID(kernelID, nProp);
                    if (rCateID == nCateID)
                    {
                        return kernelID;
                    }
                }
            }
            SHARE_GROUP nGroup = GetShareGroupByCateID(nCateID);
            switch (nGroup)
            {
                case SHARE_GROUP.SG_ADDRESS:
                    return KernelID.ICR_ADDRESS;
                case SHARE_GROUP.SG_EMAIL:
                    return KernelID.ICR_EMAIL;
                // Skype, QQ, ICQ, Jabber and AIM are reported as the Skype kernel ID, every other
                // messenger as the messenger ID.
                case SHARE_GROUP.SG_IMS:
                    {
                        switch (nCateID)
                        {
                            case WCFieldCateID.Skype:
                            case WCFieldCateID.QQ:
                            case WCFieldCateID.ICQ:
                            case WCFieldCateID.Jabber:
                            case WCFieldCateID.AIM:
                                return KernelID.ID_BCR_SKYPE;
                            default:
                                return KernelID.ID_BCR_MESSENGER;

                        }
                    }
                case SHARE_GROUP.SG_PHONE:
                    return KernelID.ICR_PHONE;
                case SHARE_GROUP.SG_WEB:
                    return KernelID.ICR_HOMEPAGE;
            }
            return KernelID.ICR_OTHERS;
        }

        /// <summary>
        /// Returns the first charset in enum order whose language equals KID, skipping CHINESE_AUTO
        /// and the zero value. Several Chinese charsets map to B5_LANG, so B5_LANG returns
        /// whichever of them is declared first; an unmatched language gives English auto.
        /// </summary>
        public static WRECOG_CharSet GetRecogIDbyKernelLangID(KernelLangID KID)
        {
            int iKernelIDLenth = Enum.GetValues(typeof(WRECOG_CharSet)).Length;
            for (int iKernelID = 0; iKernelID < iKernelIDLenth; iKernelID++)
            {
                WRECOG_CharSet kernelID = (WRECOG_CharSet)(Enum.GetValues(typeof(WRECOG_CharSet)).GetValue(iKernelID));
                if (kernelID != WRECOG_CharSet.PP_CHARSET_CHINESE_AUTO && (int)kernelID != 0)
                {
                    if (KID == GetKernelLangIDbyRecogID(kernelID))
                        return kernelID;
                }
            }
            return WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO;
        }

        /// <summary>
        /// Charsets not listed keep the initial value, B5_LANG.
        /// </summary>
        public static KernelLangID GetKernelLangIDbyRecogID(WRECOG_CharSet wcs)
        {
            KernelLangID nLang = KernelLangID.B5_LANG;
            switch (wcs)
            {
                case WRECOG_CharSet.PP_CHARSET_CHINESE_AUTO:
                case WRECOG_CharSet.PP_CHARSET_CHINESE_SIMPLIFIED:
                case WRECOG_CharSet.PP_CHARSET_CHINESE_TRADITIONAL:
                    nLang = KernelLangID.B5_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_CHINESE_HK:
                    nLang = KernelLangID.HK_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_CHINESE_PRC:
                    nLang = KernelLangID.GB_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_CHINESE_TAIWAN:
                    nLang = KernelLangID.B5_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_CZECH:
                    nLang = KernelLangID.CZ_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_DANISH_AUTO:
                    nLang = KernelLangID.DK_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_DUTCH_AUTO:
                    nLang = KernelLangID.NL_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO:
                    nLang = KernelLangID.EN_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_FINNISH_AUTO:
                    nLang = KernelLangID.FI_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_FRENCH_AUTO:
                    nLang = KernelLangID.FR_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_GERMAN_AUTO:
                    nLang = KernelLangID.DE_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_GREEK:
                    nLang = KernelLangID.GR_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_HUNGARIAN_AUTO:
                    nLang = KernelLangID.HU_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_ITALIAN_AUTO:
                    nLang = KernelLangID.IT_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_JAPANESE:
                    nLang = KernelLangID.JP_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_KOREAN:
                    nLang = KernelLangID.KS_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_NORWEGIAN_AUTO:
                    nLang = KernelLangID.NO_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_POLISH_AUTO:
                    nLang = KernelLangID.PL_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_PORTUGUESE_AUTO:
                    nLang = KernelLangID.PT_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_PORTUGUESE_BRAZIL:
                    nLang = KernelLangID.BR_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_RUSSIAN:
                    nLang = KernelLangID.RU_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_SLOVAK:
                    nLang = KernelLangID.SK_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_SPANISH_AUTO:
                    nLang = KernelLangID.ES_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_SPANISH_MEXICO:
                    nLang = KernelLangID.MX_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_SWEDISH_AUTO:
                    nLang = KernelLangID.SE_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_TURKISH_AUTO:
                    nLang = KernelLangID.TR_LANG;
                    break;
                case WRECOG_CharSet.PP_CHARSET_ARABIC:
                    nLang = KernelLangID.AE_LANG;
                    break;

            }
            return nLang;
        }
        /// <summary>
        /// Offset of a user-defined kernel ID inside the OCR or CR user-defined range, computed on
        /// ushort values; any other kernel ID gives 0, which is also the offset of the first
        /// user-defined ID.
        /// </summary>
        public static int GetFieldSeqbyKernelID(KernelID nKernelID)
        {
            int nSeq = 0;
            if (nKernelID >= KernelID.OCR_UserDefine && nKernelID <= KernelID.OCR_UserDefine_99)
            {
                nSeq = ((ushort)nKernelID) - ((ushort)KernelID.OCR_UserDefine);
            }
            if (nKernelID >= KernelID.CR_UserDefine && nKernelID <= KernelID.CR_UserDefine_99)
            {
                nSeq = ((ushort)nKernelID) - ((ushort)KernelID.CR_UserDefine);
            }
            return nSeq;
        }

        /// <summary>
        /// Maps a recognizer kernel ID to a field category. The property selects home, other or
        /// main variants, and every other property falls to the office variant. English and local
        /// forms of name, position, company and department share one category each; unknown IDs
        /// give NULL.
        /// </summary>
        public static WCFieldCateID GetFieldCateIDbyKernelID(KernelID nKernelID, FieldProp nProp)
        {
            WCFieldCateID nID = WCFieldCateID.NULL;
            switch (nKernelID)
            {
                case KernelID.ICR_NAME:
                    nID = WCFieldCateID.Name;
                    break;
                case KernelID.ICR_FIRST_NAME:
                    nID = WCFieldCateID.First_Name;
                    break;
                case KernelID.ICR_LAST_NAME:
                    nID = WCFieldCateID.Last_Name;
                    break;
                case KernelID.ICR_POSITION:
                    nID = WCFieldCateID.Position;
                    break;
                case KernelID.ICR_ENG_NAME:
                    nID = WCFieldCateID.Name;
                    break;
                case KernelID.ICR_ENG_POSITION:
                    nID = WCFieldCateID.Position;
                    break;
                case KernelID.ICR_ENG_COMPANY:
                    nID = WCFieldCateID.Company;
                    break;
                case KernelID.ICR_ENG_ADDRESS:
                    switch (nProp)
                    {
                        default:
                            nID = WCFieldCateID.Office_Address;
                            break;
                        case FieldProp.PROP_HOME:
                            nID = WCFieldCateID.Home_Address;
                            break;
                        case FieldProp.PROP_OTHER:
                            nID = WCFieldCateID.Other_Address;
                            break;
                    }
                    break;
                case KernelID.ICR_COMPANY:
                    nID = WCFieldCateID.Company;
                    break;
                case KernelID.ICR_ADDRESS:
                    switch (nProp)
                    {
                        default:
                            nID = WCFieldCateID.Office_Address;
                            break;
                        case FieldProp.PROP_HOME:
                            nID = WCFieldCateID.Home_Address;
                            break;
                        case FieldProp.PROP_OTHER:
                            nID = WCFieldCateID.Other_Address;
                            break;
                    }
                    break;
                case KernelID.ICR_PHONE:
                    switch (nProp)
                    {
                        default:
                            nID = WCFieldCateID.Office_TEL;
                            break;
                        case FieldProp.PROP_HOME:
                            nID = WCFieldCateID.Home_TEL;
                            break;
                        case FieldProp.PROP_OTHER:
                            nID = WCFieldCateID.Other_TEL;
                            break;
                        case FieldProp.PROP_MAIN:
                            nID = WCFieldCateID.Company_Main_TEL;
                            break;
                    }
                    break;
                // Fax has only home and office categories, so any property other than home gives
                // office.
                case KernelID.ICR_FAX:
                    if (nProp == FieldProp.PROP_HOME)
                        nID = WCFieldCateID.Home_FAX;
                    else
                        nID = WCFieldCateID.Office_FAX;
                    break;
                case KernelID.ICR_BBCALL:
                    nID = WCFieldCateID.Pager;
                    break;
                case KernelID.ICR_MOBILE:
                    nID = WCFieldCateID.Mobile;
                    break;
                case KernelID.ICR_EMAIL:
                    switch (nProp)
                    {
                        default:
                            nID = WCFieldCateID.Office_Email;
                            break;
                        case FieldProp.PROP_HOME:
                            nID = WCFieldCateID.Home_Email;
                            break;
                        case FieldProp.PROP_OTHER:
                            nID = WCFieldCateID.Other_Email;
                            break;
                    }
                    break;
                case KernelID.ICR_COMPANYNO:
                    nID = WCFieldCateID.Corpate_Number;
                    break;
                case KernelID.ICR_HOMEPAGE:
                    switch (nProp)
                    {
                        default:
                            nID = WCFieldCateID.Office_Web;
                            break;
                        case FieldProp.PROP_HOME:
                            nID = WCFieldCateID.Home_Web;
                            break;
                        case FieldProp.PROP_OTHER:
                            nID = WCFieldCateID.Other_Web;
                            break;
                    }
                    break;
                case KernelID.ID_BCR_MESSENGER:
                    nID = WCFieldCateID.Msn;
                    break;
                case KernelID.ID_BCR_SKYPE:
                    nID = WCFieldCateID.Skype;
                    break;
                case KernelID.ICR_DEPARTMENT:
                    nID = WCFieldCateID.Department;
                    break;
                case KernelID.ICR_ENG_DEPARTMENT:
                    nID = WCFieldCateID.Department;
                    break;
                case KernelID.ID_BCR_ENG_SURNAME:
                    nID = WCFieldCateID.Last_Name;
                    break;
                case KernelID.ID_BCR_ENG_1STNAME:
                    nID = WCFieldCateID.First_Name;
                    break;
                case KernelID.ID_BCR_ENG_MiddleNAME:
                    nID = WCFieldCateID.Middle_Name;
                    break;
                default:
                    if (nKernelID >= KernelID.OCR_UserDefine && nKernelID <= KernelID.OCR_UserDefine_99)
                        nID = WCFieldCateID.User_Custom_Content;
                    else if (nKernelID >= KernelID.CR_UserDefine && nKernelID <= KernelID.CR_UserDefine_99)
                        nID = WCFieldCateID.User_Custom_Content;
                    break;
            }
            return nID;
        }

        /// <summary>
        /// Stores number and extension joined by '#': '5551234' and '12' give '5551234#12'; an
        /// empty extension still leaves a trailing '#'.
        /// </summary>
        public void SetPhoneFieldString(WCFieldID fid, string strPhonePure, string strExt)
        {
            string sValue = strPhonePure + "#" + strExt;
            SetFieldString(fid, sValue);
        }

        /// <summary>
        /// Updates an existing field even to an empty value, but creates a missing field only for a
        /// non-empty value, so clearing a field that never existed adds nothing.
        /// </summary>
        public void SetFieldString(WCFieldID fid, string strValue)
        {
            WSField field = GetField(fid);
            if (field != null)
            {
                field.SetValue(strValue);
            }
            else
            {
                if (!string.IsNullOrEmpty(strValue))
                {
                    field = new WSField(fid);
                    field.SetValue(strValue);
                    this.SetField(ref field);
                }
            }
        }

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

        /// <summary>
        /// Routes a field to its group by category. Null fields, NULLFIELD, category-group fields
        /// and categories with no share group are refused with false. The field is passed on by
        /// reference to the group's SetField.
        /// </summary>
        public bool SetField(ref WSField rField)
        {
            if (rField == null)
                return false;
            if (rField.GetID() == WCFieldID.NULLFIELD)
                return false;
            {
                WCFieldID nFieldID = rField.GetID();
                bool bRet = false;
                WCFieldCateID rCateID = WSField.GetCateID(nFieldID);
                SHARE_GROUP nGroup = GetShareGroupByCateID(rCateID);
                UInt16 seq = WSField.GetFieldSeq(nFieldID);
                switch (nGroup)
                {
                    case SHARE_GROUP.SG_NAME:
                        bRet = m_NameGroups.SetField(ref rField);
                        break;
                    case SHARE_GROUP.SG_COMPANY:
                        bRet = m_nOrganizations.SetField(ref rField);
                        break;
                    case SHARE_GROUP.SG_PHONE:
                        bRet = m_gsPhone.SetField(ref rField);
                        break;
                    case SHARE_GROUP.SG_EMAIL:
                        bRet = m_gsEmail.SetField(ref rField);
                        break;
                    case SHARE_GROUP.SG_WEB:
                        bRet = m_gsWeb.SetField(ref rField);
                        break;
                    case SHARE_GROUP.SG_SOCIAL:
                        bRet = m_gsSocial.SetField(ref rField);
                        break;
                    case SHARE_GROUP.SG_IMS:
                        bRet = m_gsIms.SetField(ref rField);
                        break;
                    case SHARE_GROUP.SG_CATEGORY:
                        bRet = false;
                        break;
                    case SHARE_GROUP.SG_DATE:
                        bRet = m_gsDate.SetField(ref rField);
                        break;
                    case SHARE_GROUP.SG_USERDEFINE:
                        bRet = m_UserDefine.SetField(ref rField);
                        break;
                    case SHARE_GROUP.SG_USERCUSTOM:
                        bRet = m_UserCustomGroups.SetField(ref rField);
                        break;
                    case SHARE_GROUP.SG_NORMAL:
                        bRet = m_rNormalField.SetField(ref rField);
                        break;
                    case SHARE_GROUP.SG_ADDRESS:
                        bRet = m_gsAddr.SetField(ref rField);
                        break;
                    case SHARE_GROUP.SG_IMAGEFILE:
                        bRet = m_gfPic.SetField(ref rField);
                        break;
                }
                return bRet;
            }
        }

        /// <summary>
        /// With bCheckExist an existing field is left untouched; without it a fresh empty field is
        /// always handed to SetField.
        /// </summary>
        private void CreateField(WCFieldID fID, bool bCheckExist = false)
        {
            if (bCheckExist)
            {
                WSField pField = GetField(fID);
                if (pField == null)
                {
                    WSField field = new WSField(fID);
                    SetField(ref field);
                }
            }
            else
            {
                WSField field = new WSField(fID);
                SetField(ref field);
            }
        }

        /// <summary>
        /// Removal routed by share group, mirroring SetField and GetField.
        /// </summary>
        public bool RemoveFieldByFieldID(WCFieldID fID)
        {
            WCFieldCateID rCateID = WSField.GetCateID(fID);
            SHARE_GROUP nGroup = GetShareGroupByCateID(rCateID);
            UInt16 seq = WSField.GetFieldSeq(fID);
            bool bRet = false;
            switch (nGroup)
            {
                case SHARE_GROUP.SG_NAME:
                    bRet = m_NameGroups.RemoveField(fID);
                    break;
                case SHARE_GROUP.SG_COMPANY:
                    bRet = m_nOrganizations.RemoveField(fID);
                    break;
                case SHARE_GROUP.SG_PHONE:
                    bRet = m_gsPhone.RemoveField(fID);
                    break;
                case SHARE_GROUP.SG_EMAIL:
                    bRet = m_gsEmail.RemoveField(fID);
                    break;
                case SHARE_GROUP.SG_WEB:
                    bRet = m_gsWeb.RemoveField(fID);
                    break;
                case SHARE_GROUP.SG_IMS:
                    bRet = m_gsIms.RemoveField(fID);
                    break;
                case SHARE_GROUP.SG_SOCIAL:
                    bRet = m_gsSocial.RemoveField(fID);
                    break;
                case SHARE_GROUP.SG_DATE:
                    bRet = m_gsDate.RemoveField(fID);
                    break;
                case SHARE_GROUP.SG_USERDEFINE:
                    bRet = m_UserDefine.RemoveField(fID);
                    break;
                case SHARE_GROUP.SG_USERCUSTOM:
                    bRet = m_UserCustomGroups.RemoveField(fID);
                    break;
                case SHARE_GROUP.SG_NORMAL:
                    bRet = m_rNormalField.RemoveField(fID);
                    break;
                case SHARE_GROUP.SG_ADDRESS:
                    m_gsAddr.RemoveField(fID);
                    break;
                case SHARE_GROUP.SG_IMAGEFILE:
                    m_gfPic.RemoveField(fID);
                    break;
            }
            return bRet;
        }

        /// <summary>
        /// Empties every group and the normal fields, then recreates the basic fields without a new
        /// ID or new times. lstCate lists normal categories to spare: with bClearID false the card
        /// ID and creation time survive, and with bWithImageField false the side type and side
        /// length survive together with the picture fields.
        /// </summary>
        public void ClearField(bool bWithImageField = true, bool bClearID = true)
        {
            this.m_gsPhone.ClearField();
            this.m_gsEmail.ClearField();
            this.m_gsWeb.ClearField();
            this.m_gsIms.ClearField();
            this.m_gsAddr.ClearField();
            this.m_gsSocial.ClearField();

            List<WCFieldCateID> lstCate = new List<WCFieldCateID>();
            if (!bClearID)
            {
                lstCate.Add(WCFieldCateID.Card_ID);
                lstCate.Add(WCFieldCateID.Crt_Time);
            }
            if (!bWithImageField)
            {
                lstCate.Add(WCFieldCateID.CardSideLength);
                lstCate.Add(WCFieldCateID.CardSideType);
            }
            this.m_rNormalField.Clear(lstCate, null);

            this.m_NameGroups.Clear();
            this.m_nOrganizations.Clear();
            this.m_UserDefine.Clear(null, null);
            this.m_UserCustomGroups.Clear();
            this.m_gsDate.ClearField();
            this.m_gsSocial.ClearField();

            // The picture group is emptied only when images go too; no file is deleted here.
            if (bWithImageField)
                m_gfPic.Clear(null, null);
            // A spared Crt_Time is not replaced, because InitBasicField creates it only when
            // missing.
            InitBasicField(false, false);
        }

        /// <summary>
        /// Per-image variant: each side that is not cleared keeps its dimensions and its local and
        /// web modification times, and only the picture fields of the cleared sides are removed.
        /// </summary>
        public void ClearField(bool bWithLogoImageField, bool bWithFrontImageField, bool bWithBackImageField, bool bClearID = true)
        {
            this.m_gsPhone.ClearField();
            this.m_gsEmail.ClearField();
            this.m_gsWeb.ClearField();
            this.m_gsIms.ClearField();
            this.m_gsAddr.ClearField();
            this.m_gsSocial.ClearField();

            List<WCFieldCateID> lstCate = new List<WCFieldCateID>();
            List<WCFieldID> lstField = new List<WCFieldID>();
            if (!bClearID)
            {
                lstCate.Add(WCFieldCateID.Card_ID);
                lstCate.Add(WCFieldCateID.Crt_Time);
            }
            if (!bWithFrontImageField)
            {
                lstField.Add(WCFieldID.Front_CardHeight);
                lstField.Add(WCFieldID.Front_Pic_Local_Mdy_Time);
                lstField.Add(WCFieldID.Front_CardWidth);
                lstField.Add(WCFieldID.Front_Pic_Web_Mdy_Time);
            }
            if (!bWithBackImageField)
            {
                lstField.Add(WCFieldID.Back_CardHeight);
                lstField.Add(WCFieldID.Back_Pic_Local_Mdy_Time);
                lstField.Add(WCFieldID.Back_CardWidth);
                lstField.Add(WCFieldID.Back_Pic_Web_Mdy_Time);
            }
            this.m_rNormalField.Clear(lstCate, lstField);

            this.m_NameGroups.Clear();
            this.m_nOrganizations.Clear();
            this.m_UserDefine.Clear(null, null);
            this.m_UserCustomGroups.Clear();
            this.m_gsDate.ClearField();

            // The non-short-circuit & combines the flags; only when all three are true is the
            // whole picture group cleared at once.
            if (bWithFrontImageField & bWithBackImageField & bWithLogoImageField)
                m_gfPic.Clear(null, null);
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
        /// Reads the zip code of an address chosen by the category of fID, at fID's sequence:
        /// Index_Full_Name and Other_ZipCode read the office address, Index_Full_Name_Aaia the home
        /// address. Any other category, or a missing address, gives an empty string.
        /// </summary>
        public string GetZipCode(WCFieldID fID)
        {
            string retZip = "";
            WCFieldCateID rCateID = WSField.GetCateID(fID);

            UInt16 seq = WSField.GetFieldSeq(fID);
            WCFieldID fidInvert;
            switch (rCateID)
            {
                case WCFieldCateID.Index_Full_Name:
                    {
                        fidInvert = WSField.GetFieldID(WCFieldCateID.Office_Address, seq);
                        WSField fieldInvert = this.m_gsAddr.GetField(fidInvert);
                        if (fieldInvert != null)
                        {
                            retZip = fieldInvert.ToZip;
                        }
                    }
                    break;
                case WCFieldCateID.Index_Full_Name_Aaia:
                    {
                        fidInvert = WSField.GetFieldID(WCFieldCateID.Home_Address, seq);
                        WSField fieldInvert = this.m_gsAddr.GetField(fidInvert);
                        if (fieldInvert != null)
                        {
                            retZip = fieldInvert.ToZip;
                        }

                    }
                    break;
                case WCFieldCateID.Other_ZipCode:
                    {
                        fidInvert = WSField.GetFieldID(WCFieldCateID.Office_Address, seq);
                        WSField fieldInvert = this.m_gsAddr.GetField(fidInvert);
                        if (fieldInvert != null)
                        {
                            retZip = fieldInvert.ToZip;
                        }
                    }
                    break;
            }
            return retZip;
        }
        /// <summary>
        /// Returns the field from the group its category belongs to, or null for a category without
        /// a share group.
        /// </summary>
        public WSField GetField(WCFieldID fID)
        {
            WCFieldCateID rCateID = WSField.GetCateID(fID);
            SHARE_GROUP nGroup = GetShareGroupByCateID(rCateID);
            UInt16 seq = WSField.GetFieldSeq(fID);
            switch (nGroup)
            {
                case SHARE_GROUP.SG_NAME:
                    return m_NameGroups.GetField(fID);
                case SHARE_GROUP.SG_COMPANY:
                    return m_nOrganizations.GetField(fID);
                case SHARE_GROUP.SG_PHONE:
                    return m_gsPhone.GetField(fID);
                case SHARE_GROUP.SG_EMAIL:
                    return m_gsEmail.GetField(fID);
                case SHARE_GROUP.SG_WEB:
                    return m_gsWeb.GetField(fID);
                case SHARE_GROUP.SG_IMS:
                    return m_gsIms.GetField(fID);
                case SHARE_GROUP.SG_DATE:
                    return this.m_gsDate.GetField(fID);
                case SHARE_GROUP.SG_USERDEFINE:
                    return m_UserDefine.GetField(fID);
                case SHARE_GROUP.SG_USERCUSTOM:
                    return m_UserCustomGroups.GetField(fID);
                case SHARE_GROUP.SG_NORMAL:
                    return m_rNormalField.GetField(fID);
                case SHARE_GROUP.SG_ADDRESS:
                    return m_gsAddr.GetField(fID);
                case SHARE_GROUP.SG_IMAGEFILE:
                    return m_gfPic.GetField(fID);
                case SHARE_GROUP.SG_SOCIAL:
                    return m_gsSocial.GetField(fID);
            }
            return null;
        }

        public WSField Field(WCFieldID nID)
        {
            return GetField(nID);
        }

        /// <summary>
        /// Read-only indexer; it returns null for a missing field, and callers test for that before
        /// use.
        /// </summary>
        public WSField this[WCFieldID fID]
        {
            get
            {
                return Field(fID);
            }
        }

        /// <summary>
        /// First phonetic candidate for the text, or null for empty input or when there are no
        /// candidates.
        /// </summary>
        private string GetPhnetic(string strInput, Phonetic.Phonetic_Lang lType, bool bCompany = false)
        {
            if (!string.IsNullOrEmpty(strInput))
            {
                List<String> lStr = Phonetic.ConvertToPhonetic(strInput, lType, bCompany);
                if (lStr != null && lStr.Count > 0)
                {
                    return lStr[0];
                }

            }
            return null;
        }

        private static string FindIndexValue(IndexMarkSign ims, string strField)
        {
            int seq = strField.IndexOf(GetIndexMakeSignString(ims));
            if (seq < 0)
                return "#";
            int next = strField.IndexOf('@', seq + 1);
            if (next < 0)
                next = strField.Length;
            return strField.Substring(seq + 2, next - seq - 2);
        }

        /// <summary>
        /// Which name part leads, as chosen by the global name-order settings.
        /// </summary>
        public enum NameDepend//name和organization的依赖关系
        {
            ND_FIRST_NAME = 1,
            ND_LAST_NAME,
            ND_NONE

        }
        /// <summary>
        /// Picks the Asian or non-Asian order setting by the first name group; first-last gives
        /// ND_FIRST_NAME, last-first gives ND_LAST_NAME, and any other value or no names gives
        /// ND_NONE.
        /// </summary>
        private NameDepend GetNameDepend()
        {
            if (Name.Count > 0)
            {
                NameDepend bRet = NameDepend.ND_NONE;
                if (Name[0].IsNameBelongAsia())
                {
                    XGlobalStorage.NAME_ARRAY nType = XGlobalStorage.GetGlobalX().AsiaFullNameArray;//主姓在前或主姓在后
                    switch (nType)
                    {
                        case XGlobalStorage.NAME_ARRAY.NA_FL:
                            bRet = NameDepend.ND_FIRST_NAME;
                            break;
                        case XGlobalStorage.NAME_ARRAY.NA_LF:
                            bRet = NameDepend.ND_LAST_NAME;
                            break;

                    }
                }
                else
                {
                    XGlobalStorage.NAME_ARRAY nType = XGlobalStorage.GetGlobalX().unAsiaFullNameArray;
                    switch (nType)
                    {
                        case XGlobalStorage.NAME_ARRAY.NA_FL:
                            bRet = NameDepend.ND_FIRST_NAME;
                            break;
                        case XGlobalStorage.NAME_ARRAY.NA_LF:
                            bRet = NameDepend.ND_LAST_NAME;
                            break;
                    }
                }
                return bRet;
            }
            else
                return NameDepend.ND_NONE;
        }

        /// <summary>
        /// Tells whether the card falls under the index key strkey for the given script. Names use
        /// the full-name index, companies the company index.
        /// </summary>
        public bool IsBelongIndex(IndexFiledSettingType ifst,IndexMarkSign ims, string strkey)
        {
            switch (ifst)
            {
                case IndexFiledSettingType.IFST_Name:
                    {
                        string stTemp = GetIndexBelong(ims, IndexFieldType.IFT_FullName);
                        // Upper-casing both sides makes the match case-insensitive, so 'c' matches
                        // 'C'.
                        if(stTemp.ToUpper()==strkey.ToUpper())
                            return true;
                        return false;
                    }
                case IndexFiledSettingType.IFST_Company:
                    {
                        string stTemp = GetIndexBelong(ims, IndexFieldType.IFT_Company);
                        if (stTemp.ToUpper() == strkey.ToUpper())
                            return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Returns the card's index key for one script. For names the order setting, Asian or not
        /// by the first name group, decides whether the first- or last-name index is read, and an
        /// empty preferred part switches to the other one. Example: with first-last order and no
        /// First_Name1, Index_LastName is parsed. Under the Swedish script 'W' is reported as 'V'
        /// when the global setting sorts W as V. No names gives '#'.
        /// </summary>
        public string GetIndexBelong(IndexMarkSign ims, IndexFiledSettingType ifst)
        {//查询当前名片，在特定排序方法下，属于的Key

            string stField = null;
            string markString = "#";
            switch (ifst)
            {
                case IndexFiledSettingType.IFST_Name:
                    {
                        if (Name.Count > 0)
                        {
                            // Which ordering setting applies is decided by the first name group
                            // only.
                            if (Name[0].IsNameBelongAsia())
                            {
                                XGlobalStorage.NAME_ARRAY nType = XGlobalStorage.GetGlobalX().AsiaFullNameArray;
                                switch (nType)
                                {
                                    case XGlobalStorage.NAME_ARRAY.NA_FL:
                                        {
                                            string nTemp = GetFieldString(WCFieldID.First_Name1);
                                            if (!string.IsNullOrEmpty(nTemp))
                                                stField = GetFieldString(WCFieldID.Index_FirstName);
                                            else
                                                stField = GetFieldString(WCFieldID.Index_LastName);
                                        }
                                        break;
                                    case XGlobalStorage.NAME_ARRAY.NA_LF:
                                        {
                                            string nTemp = GetFieldString(WCFieldID.Last_Name1);
                                            if (!string.IsNullOrEmpty(nTemp))
                                                stField = GetFieldString(WCFieldID.Index_LastName);
                                            else
                                                stField = GetFieldString(WCFieldID.Index_FirstName);
                                        }
                                        break;
                                }
                            }
                            else
                            {
                                XGlobalStorage.NAME_ARRAY nType = XGlobalStorage.GetGlobalX().unAsiaFullNameArray;
                                switch (nType)
                                {
                                    case XGlobalStorage.NAME_ARRAY.NA_FL:
                                        {
                                            string nTemp = GetFieldString(WCFieldID.First_Name1);
                                            if (!string.IsNullOrEmpty(nTemp))
                                                stField = GetFieldString(WCFieldID.Index_FirstName);
                                            else
                                                stField = GetFieldString(WCFieldID.Index_LastName); ;
                                        }
                                        break;
                                    case XGlobalStorage.NAME_ARRAY.NA_LF:
                                        {
                                            string nTemp = GetFieldString(WCFieldID.Last_Name1);
                                            if (!string.IsNullOrEmpty(nTemp))
                                                stField = GetFieldString(WCFieldID.Index_LastName);
                                            else
                                                stField = GetFieldString(WCFieldID.Index_FirstName);
                                        }
                                        break;
                                }
                            }
                            if (!string.IsNullOrEmpty(stField))
                            {
                                markString = FindIndexValue(ims, stField);
                                if (ims == IndexMarkSign.IMS_SWEDISH)
                                {

                                    if (XGlobalStorage.GetGlobalX().IsWsortAsV == true)
                                    {
                                        if (markString == "W")
                                        {
                                            markString = "V";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                markString = "#";
                            }
                        }
                        break;
                    }
                case IndexFiledSettingType.IFST_Company:
                    // A missing company index reads as an empty string, for which FindIndexValue
                    // returns '#'.
                    stField = GetFieldString(WCFieldID.Index_Company);
                    markString = FindIndexValue(ims, stField);
                    if (ims == IndexMarkSign.IMS_SWEDISH)
                    {

                        if (XGlobalStorage.GetGlobalX().IsWsortAsV == true)
                        {
                            if (markString == "W")
                            {
                                markString = "V";
                            }
                        }
                    }
                    break;
            }
            return markString;
        }

        /// <summary>
        /// First, last and full name all use the name setting; only IFT_Company reads the company
        /// index.
        /// </summary>
        public string GetIndexBelong(IndexMarkSign ims, IndexFieldType ift)
        {
            IndexFiledSettingType nIndex;
            switch (ift)
            {
                case IndexFieldType.IFT_FirstName:
                case IndexFieldType.IFT_LastName:
                case IndexFieldType.IFT_FullName:
                default:
                    nIndex = IndexFiledSettingType.IFST_Name;
                    break;
                case IndexFieldType.IFT_Company:
                    nIndex = IndexFiledSettingType.IFST_Company;
                    break;
            }
            return GetIndexBelong(ims,nIndex);
        }

        public enum IndexFieldType
        {
            IFT_FirstName = 0,
            IFT_LastName,
            IFT_FullName,
            IFT_Company
        }

        public enum IndexFiledSettingType
        {
            IFST_Name = 0,
            IFST_Company
        }

        /// <summary>
        /// One value per indexing script; GetIndexMakeSignString gives each its marker, and
        /// MakeIndexString stores them in a fixed order.
        /// </summary>
        public enum IndexMarkSign
        {
            IMS_ENGLISH = 1,
            IMS_ZY,
            IMS_STOKE,
            IMS_HANPAN,
            IMS_KOREAN,
            IMS_JAPAN,
            IMS_SWEDISH

        }

        /// <summary>
        /// Recognizer language IDs with explicit numbers; GetKernelLangIDbyRecogID maps charsets
        /// onto them.
        /// </summary>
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

        public static string GetIndexMakeSignString(IndexMarkSign pms)
        {
            switch (pms)
            {
                default:
                    return "@E";
                case IndexMarkSign.IMS_ZY:
                    return "@Z";
                case IndexMarkSign.IMS_STOKE:
                    return "@S";
                case IndexMarkSign.IMS_HANPAN:
                    return "@H";
                case IndexMarkSign.IMS_KOREAN:
                    return "@K";
                case IndexMarkSign.IMS_JAPAN:
                    return "@J";
                case IndexMarkSign.IMS_SWEDISH:
                    return "@Å";
            }
        }
        /// <summary>
        /// The marker followed by '#', the bucket for text that fits no index letter.
        /// </summary>
        public static string GetIndexOther(IndexMarkSign pms)
        {
            return GetIndexMakeSignString(pms) + "#";
        }

        private static string GetIndex(IndexMarkSign pms, string strName, bool bCompany)
        {
            switch (pms)
            {
                default:
                    char rTemp;
                    {
                        if (!string.IsNullOrEmpty(strName))
                        {
                            // Only the first character is tested; accented Latin letters such as
                            // 'é' fall outside A to Z and land in '#'.
                            rTemp = strName.ToUpper()[0];
                            if (rTemp >= 'A' && rTemp <= 'Z')
                            {
                                return GetIndexMakeSignString(pms) + rTemp;
                            }
                        }
                        else
                        {
                            return GetIndexOther(pms);
                        }
                        return GetIndexOther(pms);
                    }
                case IndexMarkSign.IMS_HANPAN:
                    {
                        // Text starting with a Latin letter goes straight to '#' in this script;
                        // only a one-character GetHanpin result becomes the key.
                        int iIndexType = 0;
                        if (!string.IsNullOrEmpty(strName))
                        {
                            rTemp = strName.ToUpper()[0];
                            if (rTemp >= 'A' && rTemp <= 'Z')
                            {
                                return GetIndexOther(pms);
                            }
                            string p = Phonetic.GetHanpin(strName, out iIndexType);
                            if (!string.IsNullOrEmpty(p))
                            {
                                if (p.Length == 1)
                                    return GetIndexMakeSignString(pms) + p.ToUpper();
                            }
                            else
                            {
                                rTemp = strName.ToUpper()[0];
                                if (rTemp >= 'A' && rTemp <= 'Z')
                                {
                                    return GetIndexMakeSignString(pms) + rTemp;
                                }
                            }
                        }
                        return GetIndexOther(pms);
                    }
                case IndexMarkSign.IMS_JAPAN:
                    {
                        // Converts the name to hiragana and keeps the index character that
                        // IsBelongJAPAN_HIRAGANA reports for its first character.
                        if (!string.IsNullOrEmpty(strName))
                        {
                            List<String> lpStr = Phonetic.ConvertToPhonetic(strName, Phonetic.Phonetic_Lang.Japan, bCompany);
                            string p = null;
                            if (lpStr.Count > 0)
                                p = lpStr[0];
                            if (!string.IsNullOrEmpty(p))
                            {
                                char rRef = '\0';
                                if (Phonetic.IsBelongJAPAN_HIRAGANA(p[0], out rRef))
                                {
                                    return GetIndexMakeSignString(pms).ToString() + rRef;
                                }
                                else
                                {
                                    GetIndexOther(pms);
                                }
                            }
                        }
                        return GetIndexOther(pms);
                    }
                case IndexMarkSign.IMS_KOREAN:
                    {
                        if (!string.IsNullOrEmpty(strName))
                        {
                            int iIndexType = 0;
                            string p = Phonetic.GetHangulJamo(strName, out iIndexType);

                            if (!string.IsNullOrEmpty(p))
                            {
                                // Only a first character that IsBelongJamo accepts becomes the
                                // key.
                                if (Phonetic.IsBelongJamo(p[0]))
                                {
                                    return GetIndexMakeSignString(pms).ToString() + p[0];
                                }
                                else
                                    return GetIndexOther(pms);
                            }
                        }
                        return GetIndexOther(pms);
                    }
                case IndexMarkSign.IMS_ZY:
                    {
                        if (!string.IsNullOrEmpty(strName))
                        {
                            int iIndexType = 0;
                            string p = Phonetic.GetZhuyin(strName, out iIndexType);
                            // Only a single-character zhuyin result that IsBelongZuhyin accepts
                            // becomes the key.
                            if (!string.IsNullOrEmpty(p) && p.Length == 1)
                            {
                                if (Phonetic.IsBelongZuhyin(p[0]))
                                {
                                    return GetIndexMakeSignString(pms) + p;
                                }
                                else
                                    return GetIndexOther(pms);
                            }
                        }
                        return GetIndexOther(pms);
                    }
                case IndexMarkSign.IMS_STOKE:
                    {
                        if (!string.IsNullOrEmpty(strName))
                        {
                            // The stroke count is accepted only from 0 to 99 and only if
                            // IsBelongStoke accepts its decimal text, so a key can have two
                            // digits, as in '@S12'.
                            int iStrokeType = Phonetic.GetStrokes(strName);
                            if (iStrokeType >= 0 && iStrokeType < 100)
                            {
                                if (Phonetic.IsBelongStoke(iStrokeType.ToString()))
                                {
                                    return GetIndexMakeSignString(pms) + iStrokeType.ToString();
                                }
                                else
                                    return GetIndexOther(pms);
                            }
                        }
                        return GetIndexOther(pms);
                    }
                case IndexMarkSign.IMS_SWEDISH:
                    {
                        // A negative index from GetSwedishIndex or an empty result gives '#'.
                        if (!string.IsNullOrEmpty(strName))
                        {
                            int iIndex = 0;
                            string result = Phonetic.GetSwedishIndex(strName, out iIndex);
                            if (iIndex >= 0 && !string.IsNullOrEmpty(result))
                            {
                                return GetIndexMakeSignString(pms) + result;
                            }
                        }
                        return GetIndexOther(pms);
                    }

            }
        }

        private string MakeIndexString(string strName, bool bCompany)
        {
            string stTemp = GetIndex(IndexMarkSign.IMS_ENGLISH, strName, bCompany);
            stTemp += GetIndex(IndexMarkSign.IMS_STOKE, strName, bCompany);
            stTemp += GetIndex(IndexMarkSign.IMS_ZY, strName, bCompany);
            stTemp += GetIndex(IndexMarkSign.IMS_HANPAN, strName, bCompany);
            stTemp += GetIndex(IndexMarkSign.IMS_KOREAN, strName, bCompany);
            stTemp += GetIndex(IndexMarkSign.IMS_JAPAN, strName, bCompany);
            stTemp += GetIndex(IndexMarkSign.IMS_SWEDISH, strName, bCompany);

            return stTemp;
        }
        /// <summary>
        /// Recomputes Index_FirstName, Index_LastName and Index_Company from the first name group
        /// with a first or last name and the first organization with a company. When a phonetic
        /// reading exists, the Japanese segment comes from the reading instead of the written text.
        /// Without any such name or company, the all-'#' index string is stored.
        /// </summary>
        public void UpdateIndexing()
        {
            bool b = false;
            {
                string strTemp = "";
                string strFildName = "";
                string stIndex = "";
                int pos = 0;
                char c = '0';
                bool bIn = false;
                int nNext = 0;
                string strTail = "";
                if (Name.Count > 0)
                {
                    for (int i = 0; i < Name.Count; i++)
                    {

                        // The first name group with a first or last name decides both name
                        // indexes; later groups are ignored.
                        if (!string.IsNullOrEmpty(Name[i].FirstName) || !string.IsNullOrEmpty(Name[i].LastName))
                        {
                            if (string.IsNullOrWhiteSpace(Name[i].FirstNamePhonetic))
                            {
                                strFildName = Name[i].FirstName;
                                stIndex = MakeIndexString(strFildName, false);
                            }
                            else
                            {
                                strFildName = Name[i].FirstName;
                                stIndex = MakeIndexString(strFildName, false);

                                // The string is cut right after '@J', the reading's kana index,
                                // or '#', is appended, and the segments after the Japanese one
                                // are added back.
                                pos = stIndex.IndexOf("@J");
                                nNext = stIndex.IndexOf('@', pos + 2);
                                strTail = nNext < 0 ? "" : stIndex.Substring(nNext);
                                strTemp = stIndex.Substring(0, pos + 2);
                                stIndex = "";
                                stIndex = strTemp;
                                // Only the first character of the reading matters; a character
                                // that IsBelongJAPAN_HIRAGANA rejects gives '#'.
                                bIn = Phonetic.IsBelongJAPAN_HIRAGANA(Name[i].FirstNamePhonetic[0], out c);
                                if (bIn)
                                {
                                    strTemp = c.ToString();
                                }
                                else
                                {
                                    strTemp = "#";
                                }
                                stIndex = stIndex + strTemp + strTail;
                            }

                            SetFieldString(WCFieldID.Index_FirstName, stIndex);

                            if (string.IsNullOrWhiteSpace(Name[i].LastNamePhonetic))
                            {
                                strFildName = Name[i].LastName;
                                stIndex = MakeIndexString(strFildName, false);
                            }
                            else
                            {
                                strFildName = Name[i].LastName;
                                stIndex = MakeIndexString(strFildName, false);

                                pos = stIndex.IndexOf("@J");
                                nNext = stIndex.IndexOf('@', pos + 2);
                                strTail = nNext < 0 ? "" : stIndex.Substring(nNext);
                                strTemp = stIndex.Substring(0, pos + 2);
                                stIndex = "";
                                stIndex = strTemp;
                                bIn = Phonetic.IsBelongJAPAN_HIRAGANA(Name[i].LastNamePhonetic[0], out c);
                                if (bIn)
                                {
                                    strTemp = c.ToString();
                                }
                                else
                                {
                                    strTemp = "#";
                                }
                                stIndex = stIndex + strTemp + strTail;
                            }
                            SetFieldString(WCFieldID.Index_LastName, stIndex);
                            b = true;
                            break;
                        }

                    }
                }
                // No name group qualified, so both name indexes get the all-'#' string produced
                // for a null name.
                if (!b)
                {
                    strFildName = null;
                    stIndex = MakeIndexString(strFildName, false);
                    strTemp = "";
                    stIndex = strTemp + stIndex;
                    SetFieldString(WCFieldID.Index_FirstName, stIndex);
                    SetFieldString(WCFieldID.Index_LastName, stIndex);
                }
                b = false;

                if (Organization.Count > 0)
                {
                    for (var i = 0; i < Organization.Count; i++)
                    {
                        // The first organization with a company name decides the company index,
                        // passed to the helpers as company text.
                        if (!string.IsNullOrEmpty(Organization[i].Company))
                        {
                            if (string.IsNullOrWhiteSpace(Organization[i].CompanyPhonetic))
                            {
                                strFildName = Organization[i].Company;
                                stIndex = MakeIndexString(strFildName, true);
                            }
                            else
                            {
                                strFildName = Organization[i].Company;
                                stIndex = MakeIndexString(strFildName, true);

                                pos = stIndex.IndexOf("@J");
                                nNext = stIndex.IndexOf('@', pos + 2);
                                strTail = nNext < 0 ? "" : stIndex.Substring(nNext);
                                strTemp = stIndex.Substring(0, pos + 2);
                                stIndex = "";
                                stIndex = strTemp;
                                bIn = Phonetic.IsBelongJAPAN_HIRAGANA(Organization[i].CompanyPhonetic[0], out c);
                                if (bIn)
                                {
                                    strTemp = c.ToString();
                                }
                                else
                                {
                                    strTemp = "#";
                                }
                                stIndex = stIndex + strTemp + strTail;
                            }
                            SetFieldString(WCFieldID.Index_Company, stIndex);
                            b = true;
                            break;
                        }
                    }
                }
                if (!b)
                {
                    strFildName = null;
                    stIndex = MakeIndexString(strFildName, true);
                    strTemp = "";
                    stIndex = strTemp + stIndex;
                    SetFieldString(WCFieldID.Index_Company, stIndex);
                }

            }
        }

        /// <summary>
        /// Fills first-name, last-name and company readings when the global display settings ask
        /// for them. The Japanese pass writes hiragana and the Korean pass Hangul; with both
        /// enabled the Korean pass runs second and its values remain. Readings are replaced even
        /// when the helper returns null.
        /// </summary>
        public void GeneralPhonetic()
        {
            #region Generate IndexPhonetic
            if (XGlobalStorage.GetGlobalX().IsDisplayJapanPhonetic) //生成片假名的 取第一个
            {
                Phonetic.Phonetic_Lang tl = Phonetic.Phonetic_Lang.Japan;
                for (int i = 0; i < Name.Count; i++)
                {
                    WSNameGroup name = Name[i];
                    string str = GetPhnetic(name.FirstName, tl);
                    name.FirstNamePhonetic = str;
                    str = GetPhnetic(name.LastName, tl);
                    name.LastNamePhonetic = str;
                }

                for (int i = 0; i < Organization.Count; i++)
                {
                    WSOrgianGroup org = Organization[i];
                    string str = GetPhnetic(org.Company, tl, true);
                    org.CompanyPhonetic = str;
                }


            }
            if (XGlobalStorage.GetGlobalX().IsDisplayKoreanPhonetic) //生成生成谚文的 取第一个
            {
                Phonetic.Phonetic_Lang tl = Phonetic.Phonetic_Lang.Korean;
                for (int i = 0; i < Name.Count; i++)
                {
                    WSNameGroup name = Name[i];
                    string str = GetPhnetic(name.FirstName, tl);
                    name.FirstNamePhonetic = str;
                    str = GetPhnetic(name.LastName, tl);
                    name.LastNamePhonetic = str;
                }

                for (int i = 0; i < Organization.Count; i++)
                {
                    WSOrgianGroup org = Organization[i];
                    string str = GetPhnetic(org.Company, tl, true);
                    org.CompanyPhonetic = str;
                }


            }
            #endregion Generate IndexPhonetic
        }
        /// <summary>
        /// For each name group writes three derived fields at the group's sequence: Name from both
        /// word orders of the full name joined by one space, Name_Asia the same for the Asian form,
        /// and Pronu_Name from NamePhonetic. Each field gets a fresh recognition record holding
        /// only the group's card side, so any earlier rectangle data on these fields is replaced.
        /// </summary>
        public void GeneralFullName()
        {
            #region GenerateFullName - 从主姓生成name
            for (int i = 0; i < this.Name.Count; i++)
            {
                string firstLastEn = Name[i].GetFullName(false, XGlobalStorage.NAME_ARRAY.NA_FL);
                string lastFirstEn = Name[i].GetFullName(false, XGlobalStorage.NAME_ARRAY.NA_LF);
                // Skipped when the group yields no full name in either order.
                if (!string.IsNullOrEmpty(firstLastEn) || !string.IsNullOrEmpty(lastFirstEn))
                {
                    string fullnameEn = firstLastEn + " " + lastFirstEn;
                    WSField pField = this.GetField(WSField.GetFieldID(WCFieldCateID.Name, (UInt16)i));
                    if (pField == null)
                    {
                        var pFieldname = new WSBinField();
                        pFieldname.Side = Name[i].CardSide;//保持card side
                        pField = new WSField(WCFieldCateID.Name, (UInt16)i, fullnameEn);//保持card side
                        pField.SetBinData(pFieldname);
                    }
                    else
                    {
                        var pFieldname = new WSBinField();//保持当前card side
                        pFieldname.Side = Name[i].CardSide;
                        pField.SetValue(fullnameEn);
                        pField.SetBinData(pFieldname);
                    }
                    this.SetField(ref pField);
                }
                //build Name_Aaia
                string firstLastA = Name[i].GetFullName(true, XGlobalStorage.NAME_ARRAY.NA_FL);
                string lastFirstA = Name[i].GetFullName(true, XGlobalStorage.NAME_ARRAY.NA_LF);
                if (!string.IsNullOrEmpty(firstLastA) || !string.IsNullOrEmpty(lastFirstA))
                {
                    string fullnameA = firstLastA + " " + lastFirstA;
                    WSField pField = this.GetField(WSField.GetFieldID(WCFieldCateID.Name_Asia, (UInt16)i));
                    if (pField == null)
                    {
                        var pFieldname = new WSBinField();
                        pFieldname.Side = Name[i].CardSide;
                        pField = new WSField(WCFieldCateID.Name_Asia, (UInt16)i, fullnameA);//保持card side
                        pField.SetBinData(pFieldname);
                    }
                    else
                    {
                        var pFieldname = new WSBinField();
                        pFieldname.Side = Name[i].CardSide;//保持当前card side
                        pField.SetValue(fullnameA);
                        pField.SetBinData(pFieldname);
                    }
                    this.SetField(ref pField);
                }

                if (!string.IsNullOrEmpty(Name[i].NamePhonetic))
                {
                    WSField pField =
                        this.GetField(WSField.GetFieldID(WCFieldCateID.Pronu_Name, (UInt16)i));
                    if (pField == null)
                    {
                        pField = new WSField(WCFieldCateID.Pronu_Name, (UInt16)i, Name[i].NamePhonetic);//保持card side
                        var pFieldname = new WSBinField();
                        pFieldname.Side = Name[i].CardSide;
                        pField.SetBinData(pFieldname);
                    }
                    else
                    {
                        var pFieldname = new WSBinField();
                        pFieldname.Side = Name[i].CardSide;//保持当前card side
                        pField.SetValue(Name[i].NamePhonetic);
                        pField.SetBinData(pFieldname);
                    }
                    this.SetField(ref pField);
                }
            }


            #endregion GenerateFullName

        }
        /// <summary>
        /// string.Normalize uses Unicode form C, so composed and decomposed spellings of a name
        /// become identical.
        /// </summary>
        public void NormalizeName()
        {
            for (int i = 0; i < Name.Count; i++)
            {
                if (!string.IsNullOrEmpty(Name[i].FirstName))
                    Name[i].FirstName = Name[i].FirstName.Normalize();
                if (!string.IsNullOrEmpty(Name[i].MiddleName))
                    Name[i].MiddleName = Name[i].MiddleName.Normalize();
                if (!string.IsNullOrEmpty(Name[i].LastName))
                    Name[i].LastName = Name[i].LastName.Normalize();
            }
        }

        /// <summary>
        /// Strips U+FEFF, the zero-width no-break space also used as a byte order mark, from the
        /// name parts.
        /// </summary>
        public void RemoveNameSpace()
        {
            char cTemp = '\uFEFF';
            for (int i = 0; i < Name.Count; i++)
            {
                if (!string.IsNullOrEmpty(Name[i].FirstName) && Name[i].FirstName.Contains(cTemp))
                    Name[i].FirstName = Name[i].FirstName.Replace(cTemp.ToString(), "");
                if (!string.IsNullOrEmpty(Name[i].MiddleName) && Name[i].MiddleName.Contains(cTemp))
                    Name[i].MiddleName = Name[i].MiddleName.Replace(cTemp.ToString(), "");
                if (!string.IsNullOrEmpty(Name[i].LastName) && Name[i].LastName.Contains(cTemp))
                    Name[i].LastName = Name[i].LastName.Replace(cTemp.ToString(), "");
            }
        }

        /// <summary>
        /// Prepares a card for saving: cleans the names, normalizes the groups, regenerates full
        /// names and indexes, then packs every field's recognition record into ExtraInfoBinary as
        /// serial strings joined by ';'. RestoreExtraInfo splits on ';', so a serial string must
        /// not contain ';' itself. With no records the stored value is null.
        /// </summary>
        public void PackExtraInfo()
        {
            // Name cleanup runs before FinialCard and the derived fields, so full names and
            // indexes are built from cleaned text.
            RemoveNameSpace();
            NormalizeName();
            this.FinialCard();
            GeneralFullName();
            UpdateIndexing();

            bool bIndexCheck = IsBelongIndex(IndexFiledSettingType.IFST_Name, IndexMarkSign.IMS_ENGLISH, "C");


            #region InfoMergeAdd
            List<WCFieldID> lpFields = new List<WCFieldID>();
            GetAllFieldID(ref lpFields);
            List<WSBinField> lNormalFields = new List<WSBinField>();
            string strSerial = null;
            foreach (WCFieldID fid in lpFields)
            {
                WSField pField = GetField(fid);
                if (pField != null)
                {
                    WSBinField pBin = pField.GetBinInfo();
                    if(pBin!=null)
                    { 
                        lNormalFields.Add(pBin);
                        if (strSerial == null)
                        {
                            strSerial = pBin.GetSerialString();
                        }
                        else
                        {
                            strSerial = strSerial + ";" + pBin.GetSerialString();
                        }
                     }
                }
            }

            // A new field object is created each time and stored through SetField.
            WSField pFieldExtraInfo = new WSField(WCFieldID.ExtraInfoBinary);
            pFieldExtraInfo.SetValue(strSerial);
            SetField(ref pFieldExtraInfo);
            #endregion InfoMergeAdd
        }

        /// <summary>
        /// Reattaches saved recognition records to their fields after loading. ExtraInfoBinary is
        /// preferred, and each ';'-separated entry is parsed on its own, so one bad entry is logged
        /// while the rest still apply. Otherwise ExtraInfo is read as an XML list of records.
        /// Records for fields the card no longer has are dropped.
        /// </summary>
        public void RestoreExtraInfo()
        {
            WSField pField = Field(WCFieldID.ExtraInfoBinary);
            if (pField != null)//2.5.8以后保存名片采用的方式
            {
                string stSerial = pField.ToString();
                if (!string.IsNullOrEmpty(stSerial))
                {
                    // Split on the same ';' that PackExtraInfo put between entries.
                    string[] stSplit = stSerial.Split(';');
                    foreach (string stTemp in stSplit)
                    {
                        try
                        {
                            WSBinField pBin = new WSBinField();
                            if (pBin.RestorefromSerialString(stTemp))
                            {
                                WSField pSub = GetField((WCFieldID)(pBin.WCID));
                                if (pSub != null)
                                    pSub.SetBinData(pBin);
                            }
                        }
                        catch (Exception x)
                        {
                            WSBUtility.WSLog.WriteLog(XGlobalStorage.GetGlobalX().EnvirObj,
                                      "baseobject", LOG_LEVEL.ERROR,
                                      "RestoreExtraInfo" + x.Message);

                        }
                    }
                }
            }
            else//之前的保存01名片采用的方式
            {
                pField = Field(WCFieldID.ExtraInfo);
                if (pField != null)
                {
                    string strValue = pField.ToString();
                    if (!String.IsNullOrEmpty(strValue))
                    {

                        try
                        {


                            XmlSerializer xMl = new XmlSerializer(typeof(List<WSBinField>));
                            StringReader reader = new StringReader(strValue);
                            List<WSBinField> lNormalFields = (List<WSBinField>)(xMl.Deserialize(reader));
                            reader.Close();
                            foreach (WSBinField normalField in lNormalFields)
                            {
                                WSField pSub = GetField((WCFieldID)((int)(normalField.WCID)));
                                if (pSub != null)
                                    pSub.SetBinData(normalField);
                            }
                            // Blanking the value after a successful read keeps it from being
                            // applied again on the next load.
                            pField.SetValue("");
                        }
                        catch (Exception x)
                        {
                            WSBUtility.WSLog.WriteLog(XGlobalStorage.GetGlobalX().EnvirObj,
                                        "WSysCard", LOG_LEVEL.ERROR, "LabelName" + x.Message);
                        }
                    }
                }
            }
            // Image paths may point to files that no longer exist; CheckCardSide clears them and
            // sets the side type.
            CheckCardSide();
        }

        /// <summary>
        /// Insert mode needs a known label and a card ID; full modification is always valid, and
        /// cards read from the database or in any other mode are not.
        /// </summary>
        public bool IsValidate()
        {
            switch (m_stUserFor)
            {
                case CARD_USE_FOR.CUF_INSTER_TO_DB://add
                    {
                        if (LabelID == WCLabelID.LABEL_ZERO)
                            return false;
                        if (CardID.Length <= 0)
                            return false;
                        return true;
                    }
                case CARD_USE_FOR.CUF_MODIFY_ALL_TO_DB:
                    return true;
                case CARD_USE_FOR.CUF_GET_FROM_DB:
                    return false;
            }
            return false;
        }
        #region group function

        /// <summary>
        /// Scans every category value and keeps those that GetShareGroupByCateID assigns to sg.
        /// </summary>
        public static List<WCFieldCateID> GetCateIDbyShareGroup(SHARE_GROUP sg)
        {
            List<WCFieldCateID> lIDs = new List<WCFieldCateID>();
            int iLen = Enum.GetValues(typeof(WCFieldCateID)).Length;

            for (int iCateID = 0; iCateID < iLen; iCateID++)
            {
                WCFieldCateID cateID = (WCFieldCateID)(Enum.GetValues(typeof(WCFieldCateID)).GetValue(iCateID));
                if (sg == GetShareGroupByCateID(cateID))
                    lIDs.Add(cateID);
            }
            return lIDs;
        }
        /// <summary>
        /// Routing table used by SetField, GetField, RemoveFieldByFieldID and the counts.
        /// Categories not listed get SG_NONE and are ignored by those methods. The picture-name
        /// categories form the image group.
        /// </summary>
        public static SHARE_GROUP GetShareGroupByCateID(WCFieldCateID fCateID)
        {
            SHARE_GROUP fgroup = SHARE_GROUP.SG_NONE;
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
                    fgroup = SHARE_GROUP.SG_NAME;
                    break;
                case WCFieldCateID.Company:
                case WCFieldCateID.Position:
                case WCFieldCateID.Department:
                case WCFieldCateID.Pronu_Company:
                    fgroup = SHARE_GROUP.SG_COMPANY;
                    break;
                case WCFieldCateID.Office_Address:
                case WCFieldCateID.Home_Address:
                case WCFieldCateID.Other_Address:
                    fgroup = SHARE_GROUP.SG_ADDRESS;
                    break;
                case WCFieldCateID.Office_TEL:
                case WCFieldCateID.Home_TEL:
                case WCFieldCateID.Company_Main_TEL:
                case WCFieldCateID.Office_FAX:
                case WCFieldCateID.Home_FAX:
                case WCFieldCateID.Mobile:
                case WCFieldCateID.Pager:
                case WCFieldCateID.GoogleVoice:
                case WCFieldCateID.IPhone:
                case WCFieldCateID.Other_TEL:
                    fgroup = SHARE_GROUP.SG_PHONE;
                    break;
                case WCFieldCateID.Office_Email:
                case WCFieldCateID.Home_Email:
                case WCFieldCateID.Other_Email:
                    fgroup = SHARE_GROUP.SG_EMAIL;
                    break;
                case WCFieldCateID.Office_Web:
                case WCFieldCateID.Home_Web:
                case WCFieldCateID.Other_Web:
                case WCFieldCateID.HomePage:
                case WCFieldCateID.Blog:
                    case WCFieldCateID.PersonInfo:
                    fgroup = SHARE_GROUP.SG_WEB;
                    break;
                case WCFieldCateID.Msn:
                case WCFieldCateID.Skype:
                case WCFieldCateID.QQ:
                case WCFieldCateID.YahooMessage:
                case WCFieldCateID.ICQ:
                case WCFieldCateID.Google_Talk:
                case WCFieldCateID.Jabber:
                case WCFieldCateID.AIM:
                    fgroup = SHARE_GROUP.SG_IMS;
                    break;
                case WCFieldCateID.Anniversary:
                case WCFieldCateID.Other_Date:
                    fgroup = SHARE_GROUP.SG_DATE;
                    break;
                case WCFieldCateID.Twitter:
                case WCFieldCateID.Facebook:
                case WCFieldCateID.Flicker:
                case WCFieldCateID.LinkedIn:
                case WCFieldCateID.Myspace:
                case WCFieldCateID.SinaWeibo:
                case WCFieldCateID.OtherSocial:
                    fgroup = SHARE_GROUP.SG_SOCIAL;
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
                    fgroup = SHARE_GROUP.SG_USERDEFINE;
                    break;
                case WCFieldCateID.User_Custom_Head:
                case WCFieldCateID.User_Custom_Content:
                    fgroup = SHARE_GROUP.SG_USERCUSTOM;
                    break;



                case WCFieldCateID.Corpate_Number:
                case WCFieldCateID.Nick_Name:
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
                    fgroup = SHARE_GROUP.SG_NORMAL;
                    break;
                case WCFieldCateID.CategoryID://category不统计fieldid
                    fgroup = SHARE_GROUP.SG_NORMAL;
                    break;
                case WCFieldCateID.Pic_Name:
                case WCFieldCateID.Logo_Pic_Name:
                    fgroup = SHARE_GROUP.SG_IMAGEFILE;
                    break;

            }
            return fgroup;
        }

        /// <summary>
        /// Capacity per share group, such as 6 addresses, 10 IM entries and 4 dates; -1 marks the
        /// unbounded normal and category groups, and 0 a category without a group.
        /// </summary>
        public static int GetFieldCateMaxCount(WCFieldCateID cID)
        {
            SHARE_GROUP fgroup = GetShareGroupByCateID(cID);
            switch (fgroup)
            {
                case SHARE_GROUP.SG_NAME:
                    return 4;
                case SHARE_GROUP.SG_ADDRESS:
                    return 3 * 2;
                case SHARE_GROUP.SG_COMPANY:
                    return (6);
                case SHARE_GROUP.SG_CATEGORY:
                    return (-1);
                case SHARE_GROUP.SG_EMAIL:
                    return (3 * 2);
                case SHARE_GROUP.SG_IMS:
                    return (5 * 2);
                case SHARE_GROUP.SG_DATE:
                    return (2 * 2);
                case SHARE_GROUP.SG_USERDEFINE:
                    return (16);
                case SHARE_GROUP.SG_USERCUSTOM:
                    return (16);
                case SHARE_GROUP.SG_NORMAL:
                    return (-1);
                case SHARE_GROUP.SG_PHONE:
                    return (16);
                case SHARE_GROUP.SG_WEB:
                    return 6;
                case SHARE_GROUP.SG_IMAGEFILE:
                    return 7;
                case SHARE_GROUP.SG_SOCIAL:
                    return 7;
            }
            return 0;

        }

        /// <summary>
        /// Appends the IDs of every stored field, group by group, without clearing the list first,
        /// so callers pass a new list; a null list is replaced by a new one.
        /// </summary>
        public void GetAllFieldID(ref List<WCFieldID> lFieldID)
        {
            if (lFieldID == null)
                lFieldID = new List<WCFieldID>();
            m_NameGroups.GetAllFieldID(ref lFieldID);
            m_nOrganizations.GetAllFieldID(ref lFieldID);
            m_gsPhone.GetAllFieldID(ref lFieldID);
            m_gsEmail.GetAllFieldID(ref lFieldID);
            m_gsWeb.GetAllFieldID(ref lFieldID);
            m_gsIms.GetAllFieldID(ref lFieldID);
            m_gsAddr.GetAllFieldID(ref lFieldID);
            m_UserDefine.GetAllField(ref lFieldID);
            m_UserCustomGroups.GetAllFieldID(ref lFieldID);
            m_rNormalField.GetAllField(ref lFieldID);
            m_gfPic.GetAllField(ref lFieldID);
            m_gsDate.GetAllFieldID(ref lFieldID);
            m_gsSocial.GetAllFieldID(ref lFieldID);
        }

        /// <summary>
        /// Counts every stored field by building the full ID list on each access.
        /// </summary>
        public int Count
        {
            get
            {
                List<WCFieldID> lpFields = new List<WCFieldID>();
                GetAllFieldID(ref lpFields);
                return lpFields.Count;
            }
        }

        /// <summary>
        /// First unused sequence in the category, trying 0 to 15. Example: with sequences 0 and 1
        /// taken it returns sequence 2; with all 16 taken it returns NULLFIELD, which SetField
        /// refuses.
        /// </summary>
        public WCFieldID GetNewIDbyCate(WCFieldCateID nCateID)
        {
            int nMaxCount = 16;
            for (int i = 0; i < nMaxCount; i++)
            {
                WCFieldID fid = WSField.GetFieldID(nCateID, (UInt16)i);
                if (GetField(fid) == null)
                {
                    return fid;
                }
            }

            return WCFieldID.NULLFIELD;
        }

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

        public WSGroupShare Social
        {
            get
            {
                return m_gsSocial;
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

        #endregion group function

        #region Special field

        /// <summary>
        /// True when the card has a name group or an e-mail entry.
        /// </summary>
        public bool IsSocialable
        {
            get
            {
                if (Name.Count > 0)
                {
                    return true;
                }
                if (EMail.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Looks for a non-empty Skype-type entry in the IM group, then in the phone group.
        /// </summary>
        public bool IsSkypeable
        {
            get
            {
                for (int i = 0; i < Ims.Count; i++)
                {
                    if (WSField.IsBelongSkype(Ims[i].FieldID) && !Ims[i].IsEmpty(false))
                        return true;
                }

                for (int i = 0; i < Phone.Count; i++)
                {
                    if (WSField.IsBelongSkype(Phone[i].FieldID) && !Phone[i].IsEmpty(false))
                        return true;
                }

                return false;
            }
        }
        /// <summary>
        /// Tests only that a path is recorded; whether the file exists is checked by CheckCardSide.
        /// </summary>
        public bool IsFrontPicExist
        {
            get
            {
                if (string.IsNullOrEmpty(Front_Pic))
                    return false;
                return true;
            }
        }

        public bool IsBackPicExist
        {
            get
            {
                if (string.IsNullOrEmpty(Back_Pic))
                    return false;
                return true;
            }
        }
        /// <summary>
        /// Portrait when height exceeds width; a square or unmeasured image (0 by 0) counts as
        /// landscape.
        /// </summary>
        public bool IsVert(bool bFront)
        {
            if(bFront)
            {
                if (FrontCardHeight > FrontCardWidth)
                    return true;
                else
                    return false;
            }
            {
                if (BackCardHeight > BackCardWidth)
                    return true;
                else
                    return false;
            }

        }

        /// <summary>
        /// Runtime switch read by IsEditCompanyEmpty and IsEditNameable; not serialized.
        /// </summary>
        public bool IsPhonetic
        {
            get;
            set;
        }

        public bool IsFliped
        {
            get;
            set;
        }

        /// <summary>
        /// Image presence and orientation combined; V is portrait and H landscape as decided by
        /// IsVert.
        /// </summary>
        public enum IMAGESTATUS
        {
            IS_NONE = 0,
            IS_SINGLE_FRONT_V,
            IS_SINGLE_FRONT_H,
            IS_SINGLE_BACK_V,
            IS_SINGLE_BACK_H,
            IS_DOUBLE_FRONT_V_BACK_H,
            IS_DOUBLE_FRONT_V_BACK_V,
            IS_DOUBLE_FRONT_H_BACK_H,
            IS_DOUBLE_FRONT_H_BACK_V,
        }
        /// <summary>
        /// Combines IsFrontPicExist, IsBackPicExist and IsVert for each side; no images gives
        /// IS_NONE.
        /// </summary>
        public IMAGESTATUS CardPicStatus
        {
            get
            {
                IMAGESTATUS statu;
                if (IsFrontPicExist)
                {
                    if (IsBackPicExist)
                    {
                        if (IsVert(true))
                        {
                            if (IsVert(false))
                                statu = IMAGESTATUS.IS_DOUBLE_FRONT_V_BACK_V;
                            else
                                statu = IMAGESTATUS.IS_DOUBLE_FRONT_V_BACK_H;
                        }
                        else
                        {
                            if (IsVert(false))
                                statu = IMAGESTATUS.IS_DOUBLE_FRONT_H_BACK_V;
                            else
                                statu = IMAGESTATUS.IS_DOUBLE_FRONT_H_BACK_H;
                        }
                    }
                    else
                    {
                        if (IsVert(true))
                            statu = IMAGESTATUS.IS_SINGLE_FRONT_V;
                        else
                            statu = IMAGESTATUS.IS_SINGLE_FRONT_H;
                    }
                }
                else
                {
                    if (IsBackPicExist)
                    {
                        if (IsVert(false))
                            statu = IMAGESTATUS.IS_SINGLE_BACK_V;
                        else
                            statu = IMAGESTATUS.IS_SINGLE_BACK_H;
                    }
                    else
                        statu = IMAGESTATUS.IS_NONE;
                }
                return statu;
            }
        }

        /// <summary>
        /// The picture fields hold paths relative to the project folder (PicPath plus file name);
        /// this returns them with ProjectPath prepended, or an empty string when no image is set.
        /// </summary>
        public string Front_Pic
        {
            get
            {
                WSField pField = m_gfPic.GetField(WCFieldID.Front_Pic_Name);
                if (pField != null)
                {
                    string stTemp = pField.ToString();
                    if (stTemp != null && stTemp.Length > 0)
                    {
                        stTemp = XGlobalStorage.GetGlobalX().EnvirObj.ProjectPath + stTemp;
                        return stTemp;
                    }
                    else
                        return "";
                }
                else
                    return "";
            }
        }

        /// <summary>
        /// Same relative-to-absolute rule as Front_Pic, for the front thumbnail.
        /// </summary>
        public string Front_Pic_Thumb
        {
            get
            {
                WSField pField = m_gfPic.GetField(WCFieldID.Front_Pic_Name_Thumb);
                if (pField != null)
                {
                    string stTemp = pField.ToString();
                    if (stTemp != null && stTemp.Length > 0)
                    {
                        stTemp = XGlobalStorage.GetGlobalX().EnvirObj.ProjectPath + stTemp;
                        return stTemp;
                    }
                    else
                        return "";
                }
                else
                    return "";
            }
        }

        /// <summary>
        /// Same rule, for the front Google copy.
        /// </summary>
        public string Front_Pic_Google
        {
            get
            {
                WSField pField = m_gfPic.GetField(WCFieldID.Front_Pic_Name_Google);
                if (pField != null)
                {
                    string stTemp = pField.ToString();
                    if (stTemp != null && stTemp.Length > 0)
                    {
                        stTemp = XGlobalStorage.GetGlobalX().EnvirObj.ProjectPath + stTemp;
                        return stTemp;
                    }
                    else
                        return "";
                }
                else
                    return "";
            }
        }
        /// <summary>
        /// Same rule, for the back image.
        /// </summary>
        public string Back_Pic
        {
            get
            {
                WSField pField = m_gfPic.GetField(WCFieldID.Back_Pic_Name);
                if (pField != null)
                {
                    string stTemp = pField.ToString();
                    if (stTemp != null && stTemp.Length > 0)
                    {
                        stTemp = XGlobalStorage.GetGlobalX().EnvirObj.ProjectPath + stTemp;
                        return stTemp;
                    }
                    else
                        return "";
                }
                else
                    return "";
            }
        }

        /// <summary>
        /// Same rule, for the back thumbnail.
        /// </summary>
        public string Back_Pic_Thumb
        {
            get
            {
                WSField pField = m_gfPic.GetField(WCFieldID.Back_Pic_Name_Thumb);
                if (pField != null)
                {
                    string stTemp = pField.ToString();
                    if (stTemp != null && stTemp.Length > 0)
                    {
                        stTemp = XGlobalStorage.GetGlobalX().EnvirObj.ProjectPath + stTemp;
                        return stTemp;
                    }
                    else
                        return "";
                }
                else
                    return "";
            }
        }

        /// <summary>
        /// Same rule, for the back Google copy.
        /// </summary>
        public string Back_Pic_Google
        {
            get
            {
                WSField pField = m_gfPic.GetField(WCFieldID.Back_Pic_Name_Google);
                if (pField != null)
                {
                    string stTemp = pField.ToString();
                    if (stTemp != null && stTemp.Length > 0)
                    {
                        stTemp = XGlobalStorage.GetGlobalX().EnvirObj.ProjectPath + stTemp;
                        return stTemp;
                    }
                    else
                        return "";
                }
                else
                    return "";
            }
        }

        /// <summary>
        /// Same rule, for the logo.
        /// </summary>
        public string Logo
        {
            get
            {
                WSField pField = m_gfPic.GetField(WCFieldID.Logo_Pic_Name);
                if (pField != null)
                {
                    string stTemp = pField.ToString();
                    if (stTemp != null && stTemp.Length > 0)
                    {
                        stTemp = XGlobalStorage.GetGlobalX().EnvirObj.ProjectPath + stTemp;
                        return stTemp;
                    }
                    else
                        return "";
                }
                else
                    return "";
            }
        }

        /// <summary>
        /// Exposes the category field object itself.
        /// </summary>
        public WSCateField Category
        {
            get
            {
                return m_gsCate;
            }
        }
        /// <summary>
        /// Stores image bytes as this card's front, back or logo file named from CardID with the
        /// suffix _f, _b or _l, deleting the files the fields pointed to before. The file is
        /// rescaled so its longer side is at most 720 pixels, then GetImagePixel makes the
        /// thumbnail (_fs, _bs) and Google copy (_fg, _bg) and reports the size. Unlike the path
        /// overload it neither stamps modification times nor updates the side type. A null buffer
        /// returns false; an unknown type throws.
        /// </summary>
        public bool UpdateImage(byte[] buf, CardImageType cit)
        {
            WSField pField = null;
            WSField pFieldThumb = null;
            WSField pFieldGoogle = null;
            string strPath;
            string thumbnailPath = null;
            string googlePath = null;
            string stCopyPath = null;
            string stCopyPath_copy = null;
            string stCopyPath_google = null;
            if (buf != null)
            {
                switch (cit)
                {
                    case CardImageType.CIT_FRONT:
                        strPath = XGlobalStorage.GetGlobalX().EnvirObj.ProjectPath
                                      + XGlobalStorage.GetGlobalX().EnvirObj.PicPath + CardID + "_f.jpg";
                        thumbnailPath = XGlobalStorage.GetGlobalX().EnvirObj.ProjectPath
                                    + XGlobalStorage.GetGlobalX().EnvirObj.PicPath + this.CardID + "_fs.jpg";
                        googlePath = XGlobalStorage.GetGlobalX().EnvirObj.ProjectPath
                                      + XGlobalStorage.GetGlobalX().EnvirObj.PicPath + this.CardID + "_fg.jpg";

                        // Two forms of each path: the absolute ones are written to disk, while the
                        // stCopyPath values, relative to ProjectPath, go into the fields.
                        stCopyPath = XGlobalStorage.GetGlobalX().EnvirObj.PicPath + CardID + "_f.jpg";
                        stCopyPath_copy = XGlobalStorage.GetGlobalX().EnvirObj.PicPath + CardID + "_fs.jpg";
                        stCopyPath_google = XGlobalStorage.GetGlobalX().EnvirObj.PicPath + CardID + "_fg.jpg";

                        pField = m_gfPic.GetField(WCFieldID.Front_Pic_Name);
                        pFieldThumb = m_gfPic.GetField(WCFieldID.Front_Pic_Name_Thumb);
                        pFieldGoogle = m_gfPic.GetField(WCFieldID.Front_Pic_Name_Google);
                        if (pField == null)
                        {
                            pField = new WSField(WCFieldID.Front_Pic_Name);
                        }
                        if (pFieldThumb == null)
                        {
                            pFieldThumb = new WSField(WCFieldID.Front_Pic_Name_Thumb);
                        }
                        if (pFieldGoogle == null)
                        {
                            pFieldGoogle = new WSField(WCFieldID.Front_Pic_Name_Google);
                        }
                        break;
                    case CardImageType.CIT_BACK:
                        strPath = XGlobalStorage.GetGlobalX().EnvirObj.ProjectPath
                                     + XGlobalStorage.GetGlobalX().EnvirObj.PicPath + CardID + "_b.jpg";
                        thumbnailPath = XGlobalStorage.GetGlobalX().EnvirObj.ProjectPath
                                     + XGlobalStorage.GetGlobalX().EnvirObj.PicPath + this.CardID + "_bs.jpg";
                        googlePath = XGlobalStorage.GetGlobalX().EnvirObj.ProjectPath
                                      + XGlobalStorage.GetGlobalX().EnvirObj.PicPath + this.CardID + "_bg.jpg";

                        stCopyPath = XGlobalStorage.GetGlobalX().EnvirObj.PicPath + CardID + "_b.jpg";
                        stCopyPath_copy = XGlobalStorage.GetGlobalX().EnvirObj.PicPath + CardID + "_bs.jpg";
                        stCopyPath_google = XGlobalStorage.GetGlobalX().EnvirObj.PicPath + CardID + "_bg.jpg";

                        pField = m_gfPic.GetField(WCFieldID.Back_Pic_Name);
                        pFieldThumb = m_gfPic.GetField(WCFieldID.Back_Pic_Name_Thumb);
                        pFieldGoogle = m_gfPic.GetField(WCFieldID.Back_Pic_Name_Google);
                        if (pField == null)
                        {
                            pField = new WSField(WCFieldID.Back_Pic_Name);
                        }
                        if (pFieldThumb == null)
                        {
                            pFieldThumb = new WSField(WCFieldID.Back_Pic_Name_Thumb);
                        }
                        if (pFieldGoogle == null)
                        {
                            pFieldGoogle = new WSField(WCFieldID.Back_Pic_Name_Google);
                        }
                        break;
                    // Logos have no thumbnail or Google copy, so those paths and fields stay null.
                    case CardImageType.CIT_LOGO:
                        strPath = XGlobalStorage.GetGlobalX().EnvirObj.ProjectPath
                                     + XGlobalStorage.GetGlobalX().EnvirObj.PicPath + CardID + "_l.jpg";

                        stCopyPath = XGlobalStorage.GetGlobalX().EnvirObj.PicPath + CardID + "_l.jpg";
                        pField = m_gfPic.GetField(WCFieldID.Logo_Pic_Name);
                        if (pField == null)
                        {
                            pField = new WSField(WCFieldID.Logo_Pic_Name);
                        }
                        break;
                    default:
                        // Only the three image types are supported.
                        throw new System.Exception("card insert type fail");
                }

                try
                {
                    // Old files are found through the stored relative paths, so they are removed
                    // even when their names differ from the ones about to be written.
                    if (pField.ToString().Length > 0)
                    {
                        System.IO.File.Delete(XGlobalStorage.GetGlobalX().EnvirObj.ProjectPath + pField.ToString());
                    }
                    if (pFieldGoogle != null && pFieldGoogle.ToString().Length > 0)
                    {
                        System.IO.File.Delete(XGlobalStorage.GetGlobalX().EnvirObj.ProjectPath + pFieldGoogle.ToString());
                    }
                    if (pFieldThumb != null && pFieldThumb.ToString().Length > 0)
                    {
                        System.IO.File.Delete(XGlobalStorage.GetGlobalX().EnvirObj.ProjectPath + pFieldThumb.ToString());
                    }

                    bool bRet = false;
                    using (System.IO.FileStream fs = new System.IO.FileStream(strPath,
                                      System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write))
                    {
                        using (System.IO.BinaryWriter m_bw = new System.IO.BinaryWriter(fs))
                        {
                            m_bw.Write(buf);
                            bRet = true;
                        }
                    }
                    Point ptSource = new Point(0, 0);
                    // Example: a 1440x900 picture is rewritten at 720x450; smaller pictures are
                    // re-encoded at their own size.
                    ConvertImgSize(strPath, 720, ref ptSource, true);
                    if (bRet)
                    {
                        // The field stores the relative path, which Front_Pic and the other
                        // getters prefix with ProjectPath.
                        pField.SetValue(stCopyPath);
                        m_gfPic.SetField(ref pField);
                        int nImgheight = 0, nImgwidth = 0;

                        if (GetImagePixel(strPath, ref nImgwidth, ref nImgheight,
                            thumbnailPath, googlePath, cit))
                        {
                            if (pFieldThumb != null && !string.IsNullOrEmpty(thumbnailPath))
                            {
                                pFieldThumb.SetValue(stCopyPath_copy);
                                m_gfPic.SetField(ref pFieldThumb);
                            }

                            if (pFieldGoogle != null && !string.IsNullOrEmpty(googlePath))
                            {
                                pFieldGoogle.SetValue(stCopyPath_google);
                                m_gfPic.SetField(ref pFieldGoogle);
                            }


                            // Dimensions are stored for front and back only; logos have no size
                            // fields.
                            switch (cit)
                            {
                                case CardImageType.CIT_FRONT:
                                    SetIntField(WCFieldID.Front_CardHeight, nImgheight);
                                    SetIntField(WCFieldID.Front_CardWidth, nImgwidth);

                                    break;
                                case CardImageType.CIT_BACK:
                                    SetIntField(WCFieldID.Back_CardHeight, nImgheight);
                                    SetIntField(WCFieldID.Back_CardWidth, nImgwidth);
                                    break;
                            }
                        }
                        return true;
                    }
                }
                catch (Exception e)
                {                   
                    // Any exception returns false; files deleted earlier in the try are not
                    // restored.
                    return false;
                }
            }
            return false;
        }
        /// <summary>
        /// Decodes the bytes directly at the requested pixel size, with OnLoad caching so the
        /// stream is fully read during EndInit.
        /// </summary>
        private BitmapImage ResizeImg(byte[] bytes, int inewWidth, int inewHeight)
        {
            if (bytes != null)
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.StreamSource = new System.IO.MemoryStream(bytes);
                image.DecodePixelWidth = inewWidth;
                image.DecodePixelHeight = inewHeight;
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.EndInit();
                return image;
            }
            return null;
        }

        /// <summary>
        /// Reads an image file, downsizes it so its longer side is at most maxLength, optionally
        /// overwrites the file as JPEG, reports the final pixel size in ptSource and returns it
        /// wrapped in a TransformedBitmap. Example: 3000x2000 with a limit of 720 gives scale 0.24
        /// and 720x480. An empty path, an empty file or any exception returns null.
        /// </summary>
        public System.Windows.Media.Imaging.TransformedBitmap ConvertImgSize(string path, uint maxLength, ref Point ptSource, bool bSave = false)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            try
            {

                System.IO.BinaryReader m_bry = new System.IO.BinaryReader(System.IO.File.Open(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read));
                System.IO.FileInfo m_fo = new System.IO.FileInfo(path);
                // The file is read fully into memory and closed before decoding, so the same path
                // can be overwritten below.
                byte[] bytes = m_bry.ReadBytes((int)m_fo.Length);
                m_bry.Close();
                m_bry.Dispose();
                if (m_fo.Length == 0)
                {
                    m_fo = null;
                    m_bry = null;
                    return null;
                }
                m_fo = null;
                m_bry = null;
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad decodes the whole stream during EndInit.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new System.IO.MemoryStream(bytes);
                image.EndInit();
                double maxPixelLength = Math.Max(image.PixelWidth, image.PixelHeight);
                if (maxPixelLength > maxLength)
                {
                    // This is a double division, because maxPixelLength is double.
                    double fScale = maxLength / maxPixelLength;
                    image = ResizeImg(bytes, Convert.ToInt32(image.PixelWidth * fScale), Convert.ToInt32(image.PixelHeight * fScale));
                }

                if (bSave)
                {
                    System.Windows.Media.Imaging.JpegBitmapEncoder jpegEncoder = new System.Windows.Media.Imaging.JpegBitmapEncoder();
                    jpegEncoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(image));
                    using (System.IO.FileStream fStream = new System.IO.FileStream(path, System.IO.FileMode.Create))
                    {
                        jpegEncoder.Save(fStream);
                    }
                }

                ptSource.X = image.PixelWidth;
                ptSource.Y = image.PixelHeight;

                // Clone gives the TransformedBitmap its own copy before the image's stream source
                // is dropped.
                TransformedBitmap txf = new System.Windows.Media.Imaging.TransformedBitmap();
                txf.BeginInit();
                txf.Source = image.Clone();
                txf.EndInit();
                image.StreamSource = null;
                image = null;
                return txf;
            }
            catch (Exception)
            {
            }

            return null;
        }
        /// <summary>
        /// An empty path removes the image: dimensions are zeroed, the local modification time is
        /// removed, and the main, thumbnail and Google files are deleted together with their fields
        /// (a logo has only the main file). A non-empty path copies that file under this card's
        /// name, builds the thumbnail and Google copies, records the size and stamps the local
        /// modification time. The side type is recomputed on every return except a missing source
        /// file or missing card ID, which return false at once.
        /// </summary>
        public bool UpdateImage(string strImgFile, CardImageType cit)
        {
            if (strImgFile == null || strImgFile.Length == 0)
            {
                WSField pField = null;
                WSField pFieldThumb = null;
                WSField pFieldGoogle = null;
                switch (cit)
                {
                    case CardImageType.CIT_FRONT:
                        pField = m_gfPic.GetField(WCFieldID.Front_Pic_Name);
                        pFieldThumb = m_gfPic.GetField(WCFieldID.Front_Pic_Name_Thumb);
                        pFieldGoogle = m_gfPic.GetField(WCFieldID.Front_Pic_Name_Google);
                        break;
                    case CardImageType.CIT_BACK:
                        pField = m_gfPic.GetField(WCFieldID.Back_Pic_Name);
                        pFieldThumb = m_gfPic.GetField(WCFieldID.Back_Pic_Name_Thumb);
                        pFieldGoogle = m_gfPic.GetField(WCFieldID.Back_Pic_Name_Google);
                        break;
                    case CardImageType.CIT_LOGO:
                        pField = m_gfPic.GetField(WCFieldID.Logo_Pic_Name);

                        break;
                    default:
                        throw new System.Exception("card insert type fail");
                }
                string strFile = "";
                if (pField != null)
                {
                    switch (cit)
                    {
                        case CardImageType.CIT_FRONT:
                            // Front dimensions are zeroed and its local modification time removed
                            // along with the file.
                            SetIntField(WCFieldID.Front_CardHeight, 0);
                            SetIntField(WCFieldID.Front_CardWidth, 0);


                            RemoveFieldByFieldID(WCFieldID.Front_Pic_Local_Mdy_Time);
                            strFile = Front_Pic;
                            break;
                        case CardImageType.CIT_BACK:
                            SetIntField(WCFieldID.Back_CardHeight, 0);
                            SetIntField(WCFieldID.Back_CardWidth, 0);

                            RemoveFieldByFieldID(WCFieldID.Back_Pic_Local_Mdy_Time);
                            strFile = Back_Pic;
                            break;
                        case CardImageType.CIT_LOGO:
                            strFile = Logo;
                            RemoveFieldByFieldID(WCFieldID.Logo_Pic_Local_Mdy_Time);
                            break;
                    }
                    // If deletion fails the field is removed anyway, so the card stops pointing at
                    // the file, and false is returned.
                    try
                    {
                        System.IO.File.Delete(strFile);
                    }
                    catch (System.Exception)
                    {
                        m_gfPic.RemoveField(pField.GetID());
                        UpdateCardSideType();
                        return false;
                    }
                    m_gfPic.RemoveField(pField.GetID());
                }

                // The thumbnail and Google blocks repeat the dimension reset; for logos they do
                // nothing, since those fields stay null.
                if (pFieldThumb != null)
                {
                    switch (cit)
                    {
                        case CardImageType.CIT_FRONT:
                            SetIntField(WCFieldID.Front_CardHeight, 0);
                            SetIntField(WCFieldID.Front_CardWidth, 0);
                            strFile = Front_Pic_Thumb;
                            break;
                        case CardImageType.CIT_BACK:
                            SetIntField(WCFieldID.Back_CardHeight, 0);
                            SetIntField(WCFieldID.Back_CardWidth, 0);
                            strFile = Back_Pic_Thumb;
                            break;
                    }

                    try
                    {
                        System.IO.File.Delete(strFile);
                    }
                    catch (System.Exception)
                    {
                        m_gfPic.RemoveField(pFieldThumb.GetID());
                        UpdateCardSideType();
                        return false;
                    }
                    m_gfPic.RemoveField(pFieldThumb.GetID());
                }

                if (pFieldGoogle != null)
                {
                    switch (cit)
                    {
                        case CardImageType.CIT_FRONT:
                            SetIntField(WCFieldID.Front_CardHeight, 0);
                            SetIntField(WCFieldID.Front_CardWidth, 0);
                            strFile = Front_Pic_Google;
                            break;
                        case CardImageType.CIT_BACK:
                            SetIntField(WCFieldID.Back_CardHeight, 0);
                            SetIntField(WCFieldID.Back_CardWidth, 0);
                            strFile = Back_Pic_Google;
                            break;
                    }

                    try
                    {
                        System.IO.File.Delete(strFile);
                    }
                    catch (System.Exception)
                    {
                        m_gfPic.RemoveField(pFieldGoogle.GetID());
                        UpdateCardSideType();
                        return false;
                    }
                    m_gfPic.RemoveField(pFieldGoogle.GetID());
                }
            }
            else
            {
                if (!System.IO.File.Exists(strImgFile))
                    return false;
                // Every file name is built from CardID, so a card without an ID cannot take an
                // image.
                if (CardID.Length == 0)
                    return false;
                string strPath;
                string thumbnailPath = null;
                string googlePath = null;
                string stCopyPath = null;
                string stCopyPath_copy = null;
                string stCopyPath_google = null;
                WSField pField = null;
                WSField pFieldThumb = null;
                WSField pFieldGoogle = null;
                switch (cit)
                {
                    case CardImageType.CIT_FRONT:
                        strPath = XGlobalStorage.GetGlobalX().EnvirObj.ProjectPath
                                      + XGlobalStorage.GetGlobalX().EnvirObj.PicPath + CardID + "_f.jpg";

                        thumbnailPath = XGlobalStorage.GetGlobalX().EnvirObj.ProjectPath
                                      + XGlobalStorage.GetGlobalX().EnvirObj.PicPath + this.CardID + "_fs.jpg";
                        googlePath = XGlobalStorage.GetGlobalX().EnvirObj.ProjectPath
                                      + XGlobalStorage.GetGlobalX().EnvirObj.PicPath + this.CardID + "_fg.jpg";

                        stCopyPath = XGlobalStorage.GetGlobalX().EnvirObj.PicPath + CardID + "_f.jpg";
                        stCopyPath_copy = XGlobalStorage.GetGlobalX().EnvirObj.PicPath + CardID + "_fs.jpg";
                        stCopyPath_google = XGlobalStorage.GetGlobalX().EnvirObj.PicPath + CardID + "_fg.jpg";

                        pField = m_gfPic.GetField(WCFieldID.Front_Pic_Name);
                        if (pField == null)
                        {
                            pField = new WSField(WCFieldID.Front_Pic_Name);
                        }
                        // The thumbnail and Google fields are created new here rather than looked
                        // up.
                        if (pFieldThumb == null)
                        {
                            pFieldThumb = new WSField(WCFieldID.Front_Pic_Name_Thumb);
                        }
                        if (pFieldGoogle == null)
                        {
                            pFieldGoogle = new WSField(WCFieldID.Front_Pic_Name_Google);
                        }
                        break;
                    case CardImageType.CIT_BACK:
                        strPath = XGlobalStorage.GetGlobalX().EnvirObj.ProjectPath
                                      + XGlobalStorage.GetGlobalX().EnvirObj.PicPath + CardID + "_b.jpg";

                        thumbnailPath = XGlobalStorage.GetGlobalX().EnvirObj.ProjectPath
                                      + XGlobalStorage.GetGlobalX().EnvirObj.PicPath + this.CardID + "_bs.jpg";
                        googlePath = XGlobalStorage.GetGlobalX().EnvirObj.ProjectPath
                                      + XGlobalStorage.GetGlobalX().EnvirObj.PicPath + this.CardID + "_bg.jpg";

                        stCopyPath = XGlobalStorage.GetGlobalX().EnvirObj.PicPath + CardID + "_b.jpg";
                        stCopyPath_copy = XGlobalStorage.GetGlobalX().EnvirObj.PicPath + CardID + "_bs.jpg";
                        stCopyPath_google = XGlobalStorage.GetGlobalX().EnvirObj.PicPath + CardID + "_bg.jpg";
                        pField = m_gfPic.GetField(WCFieldID.Back_Pic_Name);
                        if (pField == null)
                        {
                            pField = new WSField(WCFieldID.Back_Pic_Name);
                        }
                        if (pFieldThumb == null)
                        {
                            pFieldThumb = new WSField(WCFieldID.Back_Pic_Name_Thumb);
                        }
                        if (pFieldGoogle == null)
                        {
                            pFieldGoogle = new WSField(WCFieldID.Back_Pic_Name_Google);
                        }

                        break;
                    case CardImageType.CIT_LOGO:
                        strPath = XGlobalStorage.GetGlobalX().EnvirObj.ProjectPath
                                      + XGlobalStorage.GetGlobalX().EnvirObj.PicPath + CardID + "_l.jpg";

                        stCopyPath = XGlobalStorage.GetGlobalX().EnvirObj.PicPath + CardID + "_l.jpg";
                        pField = m_gfPic.GetField(WCFieldID.Logo_Pic_Name);
                        if (pField == null)
                        {
                            pField = new WSField(WCFieldID.Logo_Pic_Name);
                        }
                        break;
                    default:
                        throw new System.Exception("card insert type fail");
                }

                try
                {
                    // Deletes the file the field pointed to before copying the new one.
                    if (pField.ToString().Length > 0)
                    {
                        System.IO.File.Delete(XGlobalStorage.GetGlobalX().EnvirObj.ProjectPath + pField.ToString());
                    }
                    try
                    {
                        // Overwrites any file already at the target name; a failed copy drops the
                        // field, whose old file is already gone, and returns false.
                        System.IO.File.Copy(strImgFile, strPath, true);
                    }
                    catch (Exception)
                    {
                        m_gfPic.RemoveField(pField.GetID());
                        UpdateCardSideType();
                        return false;
                    }


                    pField.SetValue(stCopyPath);
                    m_gfPic.SetField(ref pField);
                    int nImgheight = 0, nImgwidth = 0;
                    if (GetImagePixel(strPath, ref nImgwidth, ref nImgheight,
                                      thumbnailPath, googlePath, cit))
                    {
                        if (!string.IsNullOrEmpty(thumbnailPath) && pFieldThumb != null)
                        {
                            pFieldThumb.SetValue(stCopyPath_copy);
                            m_gfPic.SetField(ref pFieldThumb);
                        }
                        if (!string.IsNullOrEmpty(googlePath) && pFieldGoogle != null)
                        {
                            pFieldGoogle.SetValue(stCopyPath_google);
                            m_gfPic.SetField(ref pFieldGoogle);
                        }
                        switch (cit)
                        {
                            case CardImageType.CIT_FRONT:
                                SetIntField(WCFieldID.Front_CardHeight, nImgheight);
                                SetIntField(WCFieldID.Front_CardWidth, nImgwidth);
                                // Image modification times are stamped only after GetImagePixel
                                // succeeds.
                                LastImgFrontModifytime = DateTime.Now;
                                break;
                            case CardImageType.CIT_BACK:
                                SetIntField(WCFieldID.Back_CardHeight, nImgheight);
                                SetIntField(WCFieldID.Back_CardWidth, nImgwidth);
                                LastImgBackModifytime = DateTime.Now;
                                break;
                            case CardImageType.CIT_LOGO:
                                LastLogoModifytime = DateTime.Now;
                                break;
                        }
                        UpdateCardSideType();
                        return true;
                    }
                }
                catch (System.Exception e)
                {
                    // On any exception the side type is still recomputed before false is returned.
                    UpdateCardSideType();
                    return false;
                }
            }
            UpdateCardSideType();
            return true;
        }

        /// <summary>
        /// Writes the stored side type field from the image paths, the same rule the CardSideType
        /// getter applies, so the persisted value agrees with the derived one.
        /// </summary>
        private void UpdateCardSideType()
        {
            {
                if (!string.IsNullOrEmpty(Front_Pic))
                {
                    if (!string.IsNullOrEmpty(Back_Pic))
                        CardSideType = CARD_SIDE_TYPE.CST_DOUBLE;
                    else
                        CardSideType = CARD_SIDE_TYPE.CST_SINGLE;
                }
                else
                {
                    if (!string.IsNullOrEmpty(Back_Pic))
                        CardSideType = CARD_SIDE_TYPE.CST_SINGLE;
                    else
                        CardSideType = CARD_SIDE_TYPE.CST_NOCARD;
                }
            }
        }

        /// <summary>
        /// Converts a WPF bitmap to GDI+ by encoding it as BMP in memory. The final new
        /// Bitmap(bitmap) copies the pixels, because a GDI+ Bitmap built from a stream needs that
        /// stream for its whole lifetime, and this stream is disposed on return.
        /// </summary>
        private System.Drawing.Bitmap BitmapImage2Bitmap(BitmapImage bitmapImage)
        {
            using (System.IO.MemoryStream outStream = new System.IO.MemoryStream())
            {
                System.Windows.Media.Imaging.BitmapEncoder enc = new System.Windows.Media.Imaging.BmpBitmapEncoder();
                enc.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmapImage));
                enc.Save(outStream);
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(outStream);

                return new System.Drawing.Bitmap(bitmap);
            }
        }

        /// <summary>
        /// Scales uniformly to fit inside size, using the smaller of the two ratios and bicubic
        /// interpolation. Example: 1000x500 into 400x400 gives ratios 0.4 and 0.8, so 0.4 and a
        /// 400x200 result. The int casts truncate, which can lose a pixel.
        /// </summary>
        private static System.Drawing.Image ResizeImage(System.Drawing.Image imgToResize, System.Drawing.Size size)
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

            System.Drawing.Bitmap b = new System.Drawing.Bitmap(destWidth, destHeight);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(b);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.DrawImage(imgToResize, 0, 0, destWidth, destHeight);
            g.Dispose();

            return b;
        }

        /// <summary>
        /// Finds the installed GDI+ encoder for a MIME type such as 'image/jpeg'; null when none
        /// matches.
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            int j;
            ImageCodecInfo[] encoders;
            encoders = ImageCodecInfo.GetImageEncoders();
            for (j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            return null;
        }

        /// <summary>
        /// The file stream is left open, as Image.FromStream needs it for the image's lifetime, and
        /// FileShare.ReadWrite lets others write the file meanwhile. The caller owns the returned
        /// image.
        /// </summary>
        public System.Drawing.Image OpenImage(string previewFile)
        {
            System.IO.FileStream fileStream = new System.IO.FileStream(previewFile, System.IO.FileMode.Open,
                 System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);

            System.Drawing.Image backgroundImage = System.Drawing.Image.FromStream(fileStream);
            return backgroundImage;
        }

        /// <summary>
        /// Writes the bitmap as JPEG, replacing any file at savePath. Exceptions are caught and
        /// kept only in a local string, so the caller cannot tell whether the save worked.
        /// </summary>
        private void SaveImage(string savePath, BitmapImage bitmapImage)
        {
            string errmessage = null;
            try
            {
                System.Windows.Media.Imaging.JpegBitmapEncoder jpegEncoder = new System.Windows.Media.Imaging.JpegBitmapEncoder();
                jpegEncoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmapImage));
                using (System.IO.FileStream fStream = new System.IO.FileStream(savePath, System.IO.FileMode.Create))
                {
                    jpegEncoder.Save(fStream);
                    fStream.Close();
                }
            }
            catch (System.IO.IOException ie)
            {
                errmessage = ie.Message;
            }
            catch (System.Exception e)
            {
                errmessage = e.Message;

            }
        }

        /// <summary>
        /// The 'new' modifier marks it as hiding any inherited member of that name; the values
        /// choose front, back or logo in UpdateImage.
        /// </summary>
        public new enum CardImageType
        {
            CIT_FRONT = 1,
            CIT_BACK = 2,
            CIT_LOGO = 3
        }
        /// <summary>
        /// Measures an image file and derives its side files. It reads the file with retries,
        /// resaves it at 300 DPI when needed, writes the Google copy, caps logos at the global
        /// LogoMaxLength and writes a thumbnail whose longer side is at most 400 pixels. width and
        /// height return the original size, or the scaled size when a logo or thumbnail was
        /// resized. If the file cannot be read at all, plain copies serve as thumbnail and Google
        /// copy and true is returned with a zero size.
        /// </summary>
        public bool GetImagePixel(string strFileName,ref int width,ref int height,string strThumbFileName,string strGoogleFileName,
            CardImageType cit)
        {//用其他方法生成新的文件，而且宽高范围改变
            width = 0;
            height = 0;
            byte[] bytes = null;
            // Up to 20 attempts 300 ms apart, about 6 seconds in all, cover a file another process
            // still holds open; only the last failure is logged.
            for (int i = 0; i < 20; i++)
            {
                try
                {
                    System.IO.BinaryReader m_bry = new System.IO.BinaryReader(System.IO.File.Open(strFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read));
                    System.IO.FileInfo m_fo = new System.IO.FileInfo(strFileName);
                    bytes = m_bry.ReadBytes((int)m_fo.Length);
                    m_bry.Close();
                    m_bry.Dispose();
                }
                catch (Exception e)
                {
                    if(i>=19)
                        WSLog.WriteLog(XGlobalStorage.GetGlobalX().EnvirObj,
                                          "Kernel", LOG_LEVEL.ERROR,
                    ".GetImagePixel make open fail " + e.Message);
                    Thread.Sleep(300);
                    continue;
                }
                break;
            }

            // Reached only when every read attempt failed.
            if (bytes == null)
            {
                try
                {
                    System.IO.File.Copy(strFileName, strThumbFileName, true);
                }
                catch (Exception e1)
                {
                    return false;
                }

                try
                {
                    System.IO.File.Copy(strFileName, strGoogleFileName, true);
                }
                catch (Exception e2)
                {
                    return false;
                }

                WSLog.WriteLog(XGlobalStorage.GetGlobalX().EnvirObj,
                                          "Kernel", LOG_LEVEL.ERROR,
                                          ".GetImagePixel make thumb fail pbye = null");
                return true;
            }

            if (bytes != null)
            {
                BitmapImage imageOriginal = null;
                try
                {
                    imageOriginal = new BitmapImage();
                    imageOriginal.BeginInit();
                    imageOriginal.StreamSource = new System.IO.MemoryStream(bytes);
                    imageOriginal.CacheOption = BitmapCacheOption.OnLoad;
                    imageOriginal.EndInit();
                    bytes = null;

                    // Images not at 300 DPI are resaved with 300 DPI metadata. GDI+ locks a file
                    // it loads, so the pixels are copied into newImage and the original is
                    // disposed before saving over the same path. The pixel size is read from the
                    // bytes decoded above and does not change.
                    if (imageOriginal.DpiX != 300 || imageOriginal.DpiY != 300)
                    {
                        using (System.Drawing.Bitmap img = (System.Drawing.Bitmap)System.Drawing.Image.FromFile(strFileName))
                        {
                            using (Bitmap newImage = new Bitmap(img))
                            {
                                img.Dispose();
                                newImage.SetResolution(300, 300);
                                newImage.Save(strFileName, System.Drawing.Imaging.ImageFormat.Jpeg);
                                newImage.Dispose();
                            }

                        }
                    }
                    width = imageOriginal.PixelWidth;
                    height = imageOriginal.PixelHeight;
                    GC.Collect();
                }
                catch(Exception e)
                {
                    WSLog.WriteLog(XGlobalStorage.GetGlobalX().EnvirObj,
                                          "Kernel", LOG_LEVEL.WARNING,
                                          ".GetImagePixel make thumb fail resize image error msg : " + e.Message);
                    WSLog.WriteLog(XGlobalStorage.GetGlobalX().EnvirObj,
                                          "Kernel", LOG_LEVEL.ERROR,
                                          ".GetImagePixel make thumb fail resize image " + strGoogleFileName);
                }

                // The size test uses the file as it is now, after any DPI resave.
                if (!string.IsNullOrEmpty(strGoogleFileName) && imageOriginal != null)
                {
                    System.IO.FileInfo m_fiGoole = new System.IO.FileInfo(strFileName);
                    if (m_fiGoole.Length > WSCard.GOOGLEIMGMAXSIZE)
                    {
                        try
                        {
                            // JPEG quality is the allowed size as a percentage of the file size,
                            // floored and capped at 30. Example: a 614400-byte file gives 25; a
                            // 307200-byte file gives 50, capped to 30. The pixel size stays the
                            // same, only the quality drops.
                            int upL = (int)Math.Floor((WSCard.GOOGLEIMGMAXSIZE/(double)m_fiGoole.Length) * 100);
                            if (upL > 30)
                                upL = 30;
                            System.Drawing.Size newSize = new System.Drawing.Size(width, height);
                            using (System.Drawing.Bitmap srcBmp = this.BitmapImage2Bitmap(imageOriginal))
                            using (System.Drawing.Image compressBmp = ResizeImage(srcBmp, newSize))
                            {
                                System.Drawing.Imaging.EncoderParameters parameters = new System.Drawing.Imaging.EncoderParameters(1);
                                parameters.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, upL);//压缩程度选择大约在30左右比较合适
                                System.Drawing.Imaging.ImageCodecInfo codecInfo = GetEncoderInfo("image/jpeg");
                                compressBmp.Save(strGoogleFileName, codecInfo, parameters);
                            }



                        }
                        catch (Exception e)
                        {
                            // If re-encoding fails, a plain copy of the original serves as the
                            // Google copy.
                            try
                            {
                                System.IO.File.Copy(strFileName, strGoogleFileName, true);
                                WSLog.WriteLog(XGlobalStorage.GetGlobalX().EnvirObj,
                                          "Kernel", LOG_LEVEL.ERROR,
                                          ".GetImagePixel make thumb fail zip google " + strGoogleFileName);
                            }
                            catch (Exception e2)
                            {
                                WSLog.WriteLog(XGlobalStorage.GetGlobalX().EnvirObj,
                                          "Kernel", LOG_LEVEL.ERROR,
                                          ".GetImagePixel make thumb fail zip google copy fail " + strGoogleFileName);
                            }
                        }
                    }
                    else
                    {
                        // Files within the size limit are copied unchanged.
                        try
                        {
                            System.IO.File.Copy(strFileName, strGoogleFileName, true);
                        }
                        catch (Exception e2)
                        {
                            WSLog.WriteLog(XGlobalStorage.GetGlobalX().EnvirObj,
                                          "Kernel", LOG_LEVEL.ERROR,
                                          ".GetImagePixel make thumb fail a copy google" + strGoogleFileName);
                        }
                    }
                }

                // Logos whose longer side exceeds LogoMaxLength are scaled down in place. Example:
                // with a limit of 200, an 800x400 logo gives fScale 4 and becomes 200x100; width
                // and height take the new size.
                if (cit == CardImageType.CIT_LOGO)//logo文件大小
                {
                    double maxLogo = XGlobalStorage.GetGlobalX().LogoMaxLength;
                    int maxLength = Math.Max(width, height);
                    if (maxLength > maxLogo)
                    {
                        try
                        {
                            double fScale = maxLength/maxLogo;
                            int newWidth = 0;
                            int newHeight = 0;
                            if (width > height)
                            {
                                newWidth = (int)maxLogo;
                                newHeight = (int)(height / fScale);

                            }
                            else if (width < height)
                            {

                                newHeight = (int)maxLogo;
                                newWidth = (int)((float)width / fScale);
                            }
                            else
                            {
                                newWidth = (int)maxLogo;
                                newHeight = (int)maxLogo;
                            }

                            width = newWidth;
                            height = newHeight;
                            System.Drawing.Size newSize = new System.Drawing.Size(newWidth, newHeight);
                            // The logo is re-encoded over its own file at the new size.
                            using (System.Drawing.Bitmap srcBmp = this.BitmapImage2Bitmap(imageOriginal))
                            using (System.Drawing.Image compressBmp = ResizeImage(srcBmp, newSize))
                            {
                                System.Drawing.Imaging.EncoderParameters parameters = new System.Drawing.Imaging.EncoderParameters(1);
                                parameters.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 40L);//压缩程度选择大约在30左右比较合适
                                System.Drawing.Imaging.ImageCodecInfo codecInfo = GetEncoderInfo("image/jpeg");
                                compressBmp.Save(strFileName, codecInfo, parameters);
                            }
                        }
                        catch (Exception e)
                        {
                            try
                            {
                                WSLog.WriteLog(XGlobalStorage.GetGlobalX().EnvirObj,
                                          "Kernel", LOG_LEVEL.ERROR,
                                          ".GetImagePixel make thumb fail real" + strThumbFileName + e.Message);
                                System.IO.File.Copy(strFileName, strThumbFileName, true);
                                
                            }
                            catch (Exception e1)
                            {
                                WSLog.WriteLog(XGlobalStorage.GetGlobalX().EnvirObj,
                                              "Kernel", LOG_LEVEL.ERROR,
                                              ".GetImagePixel make thumb fail 2" + strThumbFileName + e1.Message);
                                return false;
                            }
                        }
                    }
                }
                // Thumbnail: the longer side is brought to 400 pixels. Example: 1200x800 gives
                // fScale 3 and 400x266, the height truncated from 266.7. Smaller images are copied
                // unchanged as their own thumbnail. After scaling, width and height hold the
                // thumbnail's size, and that is what the caller receives.
                if (!string.IsNullOrEmpty(strThumbFileName))
                {

                    int maxLength = Math.Max(width, height);
                    if (maxLength > 400)
                    {
                        try
                        {
                            double fScale = maxLength / 400.0;
                            int newWidth = 0;
                            int newHeight = 0;
                            if (width > height)
                            {
                                newWidth = 400;
                                newHeight = (int)(height / fScale);

                            }
                            else if (width < height)
                            {

                                newHeight = 400;
                                newWidth = (int)((float)width / fScale);
                            }
                            else
                            {
                                newWidth = 400;
                                newHeight = 400;
                            }

                            width = newWidth;
                            height = newHeight;
                            System.Drawing.Size newSize = new System.Drawing.Size(newWidth, newHeight);
                            // The thumbnail is scaled from the decoded original, not from the file
                            // on disk.
                            using (System.Drawing.Bitmap srcBmp = this.BitmapImage2Bitmap(imageOriginal))
                            using (System.Drawing.Image compressBmp = ResizeImage(srcBmp, newSize))
                            {
                                System.Drawing.Imaging.EncoderParameters parameters = new System.Drawing.Imaging.EncoderParameters(1);
                                parameters.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 40L);//压缩程度选择大约在30左右比较合适
                                System.Drawing.Imaging.ImageCodecInfo codecInfo = GetEncoderInfo("image/jpeg");
                                compressBmp.Save(strThumbFileName, codecInfo, parameters);
                            }
                        }
                        catch (Exception e)
                        {
                            try
                            {
                                WSLog.WriteLog(XGlobalStorage.GetGlobalX().EnvirObj,
                                          "Kernel", LOG_LEVEL.ERROR,
                                          ".GetImagePixel make thumb fail real" + strThumbFileName + e.Message);
                                System.IO.File.Copy(strFileName, strThumbFileName, true);

                            }
                            catch (Exception e1)
                            {
                                WSLog.WriteLog(XGlobalStorage.GetGlobalX().EnvirObj,
                                              "Kernel", LOG_LEVEL.ERROR,
                                              ".GetImagePixel make thumb fail 2" + strThumbFileName + e1.Message);
                                return false;
                            }
                        }
                    }
                    else
                    {
                        try
                        {
                            System.IO.File.Copy(strFileName, strThumbFileName, true);
                            WSLog.WriteLog(XGlobalStorage.GetGlobalX().EnvirObj,
                                              "Kernel", LOG_LEVEL.ERROR,
                                              ".GetImagePixel make thumb fail 3" + strThumbFileName);
                        }
                        catch (Exception e1)
                        {
                            WSLog.WriteLog(XGlobalStorage.GetGlobalX().EnvirObj,
                                              "Kernel", LOG_LEVEL.ERROR,
                                              ".GetImagePixel make thumb fail 4" + strThumbFileName + e1.Message);
                            return false;
                        }
                    }
                }

                // Releases the memory stream behind the decoded image.
                imageOriginal.StreamSource.Dispose();

                return true;
            }
            return true;
        }
        #endregion Special field
        #endregion
        #endregion
    }

}
