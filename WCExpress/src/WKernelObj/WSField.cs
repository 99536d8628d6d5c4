/*
 * Represents one business-card field as an ID that packs a category and a sequence (category * 16
 * + sequence), a string value and, for recognized data, an optional WSBinField. The category
 * decides the content type, and that type gates every setter, chooses how ToString renders the
 * value, and decides how equality and emptiness are judged. Dates and times are stored as strings
 * and parsed on demand, with a temporary switch to the en-US culture when the thread culture name
 * contains "ar". The binary part carries the card side and the address parts, and GetBinInfo
 * stamps it with the current ID each time it is handed out.
 */
using obmeLin.Recog.Extract.Address;
using System;
using System.Linq;
using System.IO;
using System.Xml;
using System.Runtime.Serialization;

namespace WKernelObj
{
    [Serializable]
    public class WSField : ISerializable, IComparable
    {
        /// <summary>
        /// The three keys written here must match the ones read by the deserialization constructor;
        /// renaming one breaks round-tripping.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext sc)
        {
            info.AddValue("m_nID", m_nID);
            info.AddValue("m_strValue", m_strValue);
            info.AddValue("m_rBinField", m_rBinField);
        }

        WCFieldID m_nID;
        string m_strValue = "";

        WSBinField m_rBinField;

        //反序列化
        public WSField(SerializationInfo info, StreamingContext ctxt)
        {
            m_nID = (WCFieldID)info.GetValue("m_nID", typeof(WCFieldID));
            m_strValue = (string)info.GetValue("m_strValue", typeof(string));
            m_rBinField = (WSBinField)info.GetValue("m_rBinField",
              typeof(WSBinField));

        }
        public string GetValue()
        {
            return m_strValue;
        }

        /// <summary>
        /// Values of 16 or more are ignored because they would spill into the next category:
        /// category 3 with sequence 16 gives 64, which decodes as category 4, sequence 0.
        /// </summary>
        public void SetSeq(int nseq)
        {
            if (nseq < 16)
                m_nID = GetFieldID(GetCateID(m_nID), nseq);
        }
        /// <summary>
        /// Moves the side only from the opposite side, so a side that is neither front nor back
        /// stays untouched; with no bin field, nothing happens.
        /// </summary>
        public void SwitchSide(bool bFront)
        {
            if (m_rBinField != null)
            {
                if (bFront)
                {
                    if (m_rBinField.Side == CARDSIDE.CS_BACK)
                        m_rBinField.Side = CARDSIDE.CS_FRONT;
                }
                else
                {
                    if (m_rBinField.Side == CARDSIDE.CS_FRONT)
                        m_rBinField.Side = CARDSIDE.CS_BACK;
                }
            }
        }

        /// <summary>
        /// Toggles between front and back through the Side property; any other side value,
        /// including CS_NOLINK, is left as it is.
        /// </summary>
        public void ExchangSide()
        {
            if (Side == CARDSIDE.CS_FRONT)
                Side = CARDSIDE.CS_BACK;
            else if(Side== CARDSIDE.CS_BACK)
            {
                Side = CARDSIDE.CS_FRONT;
            }
        }

        /// <summary>
        /// Reports CS_NOLINK when there is no bin field, and setting the side then has no effect.
        /// </summary>
        public CARDSIDE Side
        {
            get{
                if(GetBinInfo()!=null)
                {
                    return GetBinInfo().Side;
                }
                return CARDSIDE.CS_NOLINK;
            }
            set{
                if(GetBinInfo()!=null)
                {
                    GetBinInfo().Side = value;
                }
            }
        }
        /// <summary>
        /// Acts only when both fields have the same ID and their strings differ. The bin field is
        /// then cloned from the other field only if it has one, so a null on the other side keeps
        /// this field's own binary data. When the strings are equal, a differing bin field is not
        /// copied.
        /// </summary>
        public void Update(WSField otherField)
        {
            if (GetID() == otherField.GetID())
            {
                if (m_strValue != otherField.m_strValue)
                {
                    m_strValue = otherField.m_strValue;
                    if(otherField.m_rBinField!=null)
                        m_rBinField = WSBUtility.WSUtility.Clone<WSBinField>(otherField.m_rBinField); 
                }
            }
        }

        /// <summary>
        /// The ID may change only within the same content type: Office_TEL to Mobile (both
        /// FCT_RECOGDATA) succeeds, while Office_TEL to Home_Address (FCT_RECOGDATA_ADDR) returns
        /// false and leaves the ID unchanged.
        /// </summary>
        public Boolean ChangeFieldID(WCFieldID fid)
        {
            if (GetContentTypebyCateID(WSField.GetCateID(fid)) == GetContentType())
            {
                m_nID = fid;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Orders fields by their numeric ID, which sorts by category first and then by sequence;
        /// anything that is not a WSField, including null, throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            WSField field = obj as WSField;
            if (field != null)
            {
                int s = (int)GetID();
                int o = (int)field.GetID();
                return s.CompareTo(o);
            }
            else
                throw new ArgumentException("Object is not a CompareTo");
        }
        

        /// <summary>
        /// Gives the rendered value followed by the field's display caption.
        /// </summary>
        public string ToText()
        {
            return ToString() + ": " + XGlobalStorage.GetGlobalX().DisplayCard.FieldName(GetID(), true);
        }


        /// <summary>
        /// The ID is not compared, only the content. Address fields compare their rendered address
        /// text, and all other fields compare the raw string. This operator and != below must stay
        /// exact opposites.
        /// </summary>
        public static bool operator ==(WSField aField, WSField otherField)
        {
            if (System.Object.ReferenceEquals(aField, otherField))
                return true;
            if (((object)aField == null) || ((object)otherField == null))
                return false;
            if (aField.GetContentType() == FIELD_CONTENT_TYPE.FCT_RECOGDATA_ADDR)
            {
                 if (aField.ToString().CompareTo(otherField.ToString()) == 0)
                     return true;
            }
            else
            {
                if (aField.m_strValue == otherField.m_strValue)
                    return true;
            }
            return false;
        }

        public static bool operator !=(WSField aField, WSField otherField)
        {
            if (System.Object.ReferenceEquals(aField, otherField))
                return false;
            if (((object)aField == null) || ((object)otherField == null))
                return true;
            if (aField.GetContentType() == FIELD_CONTENT_TYPE.FCT_RECOGDATA_ADDR)
            {
                if (aField.ToString().CompareTo(otherField.ToString()) != 0)
                    return true;
            }
            else
            {
                if (aField.m_strValue != otherField.m_strValue)
                    return true;
            }

            return false;
        }

        public void ClearBinInfo()
        {
            m_rBinField = null;
        }
        /// <summary>
        /// Before returning, the bin field's WCID is overwritten with the current ID, so it follows
        /// any change made by SetSeq, Finial or ChangeFieldID.
        /// </summary>
        public WSBinField GetBinInfo()
        {
            if (m_rBinField == null)
                return null;
            else
            {
                m_rBinField.WCID = (UInt64)m_nID;
                return m_rBinField;
            }
        }

        /// <summary>
        /// Writes into the existing bin field, so it needs one to be present; the constructors
        /// create one only for the three address categories. Unlisted address parts are ignored.
        /// </summary>
        public void SetBinInfo(AddrID addrID, string value)
        {
            switch (addrID)
            {
                case AddrID.ADDR_STREET:
                    m_rBinField.Street = value;
                    break;
                case AddrID.ADDR_CITY:
                    m_rBinField.city = value;
                    break;
                case AddrID.ADDR_STATE:
                    m_rBinField.state = value;
                    break;
                case AddrID.ADDR_ZIP:
                    m_rBinField.zip = value;
                    break;
                case AddrID.ADDR_COUNTRY:
                    m_rBinField.country = value;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Like SetBinInfo, this requires a bin field to be present.
        /// </summary>
        public void SetBinInfo_CharSet(WRECOG_CharSet value)
        {
            m_rBinField.RegCharSet = value;
        }

        public WCFieldID FieldID
        {
            get{
                return m_nID;
            }
        }

        /// <summary>
        /// Unlike SetSeq, nSeq is not range-checked here.
        /// </summary>
        public void Finial(int nSeq)
        {
            m_nID = GetFieldID(GetCateID(m_nID), nSeq);
        }

        public WCFieldCateID CateID
        {
            get{
                // Dividing by 16 drops the sequence part, matching the static GetCateID.
                return (WCFieldCateID)((UInt64)m_nID / 16);
            }
        }

        /// <summary>
        /// Parses strSrc as XML and returns the text of the first ADDFMT element found in document
        /// order.
        /// </summary>
        public string GetAddrStringBySrc(String strSrc)
        {
            XmlReader xmlreader = XmlReader.Create(new StringReader(strSrc));
            xmlreader.ReadToFollowing("ADDFMT");
            return xmlreader.ReadString();

        }

        public string ToCaption
        {
            get
            {
                return XGlobalStorage.GetGlobalX().DisplayCard.FieldName(GetID(), true);
            }
        }

        /// <summary>
        /// Non-address fields give an empty string; address fields read the zip straight from the
        /// bin field.
        /// </summary>
        public string ToZip
        {
            get
            {
                if (GetContentType() == FIELD_CONTENT_TYPE.FCT_RECOGDATA_ADDR)
                {
                    return m_rBinField.zip;
                }
                return "";
            }
        }

        public string ToNoZipAddress
        {
            get
            {
                if (GetContentType() == FIELD_CONTENT_TYPE.FCT_RECOGDATA_ADDR)
                {
                    return m_rBinField.GetAddrStrNoZip();
                }
                return "";
            }
        }
        public string ToNoZipNoCountryAddress
        {
            get
            {
                if (GetContentType() == FIELD_CONTENT_TYPE.FCT_RECOGDATA_ADDR)
                {
                    return m_rBinField.GetAddrStrNoZipNoCountry();
                }
                return "";
            }
        }

        public string ToOutput
        {
            get
            {
                return ToString();
            }
        }

        /// <summary>
        /// FCT_INT and any unlisted type fall into the default branch and return the raw string,
        /// with null mapped to "".
        /// </summary>
        public override string ToString()
        {
            switch (GetContentType())
            {
                case FIELD_CONTENT_TYPE.FCT_DATETIME:
                    return ToDateTimeString();
                case FIELD_CONTENT_TYPE.FCT_DATE:
                    return ToDateString();
                case FIELD_CONTENT_TYPE.FCT_STRING:
                case FIELD_CONTENT_TYPE.FCT_RECOGDATA:
                default:
                    if (m_strValue != null)
                        return m_strValue;
                    else
                        return "";
                case FIELD_CONTENT_TYPE.FCT_RECOGDATA_ADDR:
                    return ToAddressString();
            }
        }

        /// <summary>
        /// Under an "ar" culture, the thread culture is set to en-US around the formatting and then
        /// restored. The nested ToDateTimeValue call then sees en-US and parses directly.
        /// </summary>
        private string ToDateString()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            if (culture.ToString().Contains("ar"))
            {
                
                var culture1 = new System.Globalization.CultureInfo("en-us");
                System.Threading.Thread.CurrentThread.CurrentCulture = culture1;
                var conv = ToDateTimeValue().ToShortDateString();
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                return conv;
            }
            else
            {
                return ToDateTimeValue().ToShortDateString();
            }
        }

        /// <summary>
        /// Takes the first of the culture's 'g' patterns, which is the short date with a short
        /// time.
        /// </summary>
        private string ToDateTimeString()
        {
            return ToDateTimeValue().GetDateTimeFormats('g')[0].ToString();
        }

        private string ToAddressString()
        {
            if (GetContentType() == FIELD_CONTENT_TYPE.FCT_RECOGDATA_ADDR)
            {
                return m_rBinField.ToString();
            }
            return "";
        }

        /// <summary>
        /// Only FCT_INT fields yield a number. Empty, non-numeric or out-of-range text gives 0
        /// through the catch: "12a" gives 0, and so does "2147483648".
        /// </summary>
        public int ToValue()
        {
            try
            {
                if (GetContentType() == FIELD_CONTENT_TYPE.FCT_INT)
                {
                    if (m_strValue != null && m_strValue.Length > 0)
                        return int.Parse(m_strValue);
                    else
                        return (int)0;
                }
                else
                    return (int)0;
            }
            catch (Exception e)
            {
                e.Message.ToString();
                return (int)0;
            }
        }

        /// <summary>
        /// An empty or unparsable value gives new DateTime(0), which equals default(DateTime);
        /// IsEmpty relies on that to treat such dates as empty.
        /// </summary>
        public DateTime ToDateTimeValue()
        {
            if (m_strValue != null && m_strValue.Length > 0)
            {
                try
                {
                    var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
                    // Under an "ar" culture, parsing is done in en-US and the finally block
                    // restores the original culture, even if Parse throws.
                    if (culture.ToString().Contains("ar"))
                    {

                        var culture1 = new System.Globalization.CultureInfo("en-us");
                        System.Threading.Thread.CurrentThread.CurrentCulture = culture1;
                        try
                        {
                            var conv = DateTime.Parse(m_strValue);
                            return conv;
                        }
                        finally
                        {
                            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                        }
                    }
                    else
                    {
                        return DateTime.Parse(m_strValue);
                    }
                }
                catch (Exception)
                {
                    // The culture is read again here, after the finally above has restored it. An
                    // "ar" culture gets a second, non-throwing attempt in en-US, while any other
                    // culture falls back to DateTime(0).
                    var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
                    if (culture.ToString().Contains("ar"))
                    {

                        var culture1 = new System.Globalization.CultureInfo("en-us");
                        System.Threading.Thread.CurrentThread.CurrentCulture = culture1;
                        DateTime conv;
                        if (!DateTime.TryParse(m_strValue, out conv))
                            conv = new DateTime(0);
                        System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                        return conv;
                    }
                    else
                    {
                        return new DateTime(0);
                    }
                }
                
            }
            return new DateTime(0);
        }

        /// <summary>
        /// Only FCT_DATETIME values are normalized. They are parsed, converted to local time and
        /// stored in the sortable "s" pattern (yyyy-MM-ddTHH:mm:ss). A raw value without an offset
        /// is treated as UTC by ToLocalTime. Every other type, FCT_DATE included, is stored exactly
        /// as given.
        /// </summary>
        public void SetStringFromDB(string strRawString)
        {
            if (GetContentType() == FIELD_CONTENT_TYPE.FCT_DATETIME)
            {
                if (!String.IsNullOrEmpty(strRawString))
                {
                    try
                    {
                        DateTime dt = DateTime.Parse(strRawString);
                        DateTime dtLocal = dt.ToLocalTime();
                        m_strValue = dtLocal.ToString("s");
                    }
                    catch (Exception )
                    {
                        // A first parse failure is retried in en-US only under an "ar" culture,
                        // and a second failure is not caught here. Under any other culture, the
                        // raw text is kept unchanged.
                        var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
                        if (culture.ToString().Contains("ar"))
                        {

                            var culture1 = new System.Globalization.CultureInfo("en-us");
                            System.Threading.Thread.CurrentThread.CurrentCulture = culture1;
                            try
                            {
                                DateTime dt = DateTime.Parse(strRawString);
                                DateTime dtLocal = dt.ToLocalTime();
                                m_strValue = dtLocal.ToString("s");
                            }
                            finally
                            {
                                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                            }
                        }
                        else
                        {
                            m_strValue = strRawString;
                        }
                    }
                      
                }
                else
                {
                	  // An empty raw value clears the field to null rather than to "".
                	  m_strValue = null;
                    return;
                }
            }
            else
            {
                m_strValue = strRawString; 
            }
        }
        /// <summary>
        /// Each SetValue overload is gated on the content type, and a mismatch is silently ignored.
        /// </summary>
        public void SetValue(Int32 nValue)
        {
            if (GetContentType() == FIELD_CONTENT_TYPE.FCT_INT)
            {
                m_strValue = nValue.ToString();
            }
        }

        /// <summary>
        /// Both date types are stored in the sortable "s" pattern, so a date-only field also keeps
        /// a time part of 00:00:00.
        /// </summary>
        public void SetValue(DateTime dt)
        {
            if ((GetContentType() == FIELD_CONTENT_TYPE.FCT_DATETIME)||(GetContentType() == FIELD_CONTENT_TYPE.FCT_DATE))
            {
                m_strValue = dt.ToString("s");
            }
        }

        /// <summary>
        /// Integer and date fields reject strings here. The string constructors therefore leave a
        /// Birthday field at its initial "" value, whatever text they are given.
        /// </summary>
        public void SetValue(String stValue)
        {
            if (GetContentType() == FIELD_CONTENT_TYPE.FCT_STRING
                || GetContentType() == FIELD_CONTENT_TYPE.FCT_RECOGDATA_ADDR
                || GetContentType() == FIELD_CONTENT_TYPE.FCT_RECOGDATA
                || GetContentType() == FIELD_CONTENT_TYPE.FCT_INDEX)
            {
                m_strValue = stValue;
            }
        }

        /// <summary>
        /// Walks the WCFieldID values in sorted order and counts one unbroken run of IDs in the
        /// category, stopping at the first non-matching value after the run starts. This relies on
        /// each category's IDs being adjacent in that order, and a category with no IDs gives 0.
        /// </summary>
        public static int GetCateMaxCount(WCFieldCateID nCate)
        {
            int nCount = 0;
            int nMax = Enum.GetValues(typeof(WCFieldID)).Length;
            for (int i=0;i<nMax;++i)
            {
                if (WSField.GetCateID((WCFieldID)Enum.GetValues(typeof(WCFieldID)).GetValue(i)) == nCate)
                    nCount++;
                else if (nCount != 0)
                    break;
            }
            return nCount;
        }

        /// <summary>
        /// Packs the two parts as category * 16 + Seq: category 3 with Seq 2 gives ID 50, which
        /// GetCateID and GetFieldSeq split back into 3 and 2.
        /// </summary>
        public static WCFieldID GetFieldID(WCFieldCateID nCateID, int Seq)
        {
            return (WCFieldID)((int)nCateID * 16 + (int)Seq);
        }

        public static WCFieldCateID GetCateID(WCFieldID nID)
        {
            return (WCFieldCateID)((int)nID / 16);
        }

        public static UInt16 GetFieldSeq(WCFieldID nID)
        {
            return (UInt16)((ushort)nID % 16);
        }

        /// <summary>
        /// Primary_TEL and Other_FAX are not in this list, even though both map to recognized data.
        /// </summary>
        public static bool IsBelongPhone(WCFieldCateID cateID)
        {
            switch (cateID)
            {
                case WCFieldCateID.Office_TEL:
                case WCFieldCateID.Home_TEL:
                case WCFieldCateID.Company_Main_TEL:
                case WCFieldCateID.Office_FAX:
                case WCFieldCateID.Home_FAX:
                case WCFieldCateID.Mobile:
                case WCFieldCateID.Pager:
                case WCFieldCateID.Other_TEL:
                    return true;
            }
            return false;
        }

        public static bool IsBelongAddress(WCFieldCateID cateID)
        {
            switch (cateID)
            {
                case WCFieldCateID.Office_Address:
                case WCFieldCateID.Home_Address:
                case WCFieldCateID.Other_Address:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Categories not listed here default to FCT_STRING, and no category maps to FCT_INDEX.
        /// </summary>
        FIELD_CONTENT_TYPE GetContentTypebyCateID(WCFieldCateID nCate)
        {
            switch (nCate)
            {
                case WCFieldCateID.Name:
                case WCFieldCateID.First_Name:
                case WCFieldCateID.Last_Name:
                case WCFieldCateID.Middle_Name:
                case WCFieldCateID.Company:
                case WCFieldCateID.Position:
                case WCFieldCateID.Department:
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
                case WCFieldCateID.Pronu_First_Name:
                case WCFieldCateID.Pronu_Last_Name:
                case WCFieldCateID.Pronu_Company:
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
                case WCFieldCateID.User_Custom_Content:
                case WCFieldCateID.Corpate_Number:
                case WCFieldCateID.Nick_Name:
                case WCFieldCateID.GoogleVoice:
                case WCFieldCateID.IPhone:
                case WCFieldCateID.QQ:
                case WCFieldCateID.YahooMessage:
                case WCFieldCateID.ICQ:
                case WCFieldCateID.Google_Talk:
                case WCFieldCateID.Jabber:
                case WCFieldCateID.AIM:
                case WCFieldCateID.Other_TEL:
                case WCFieldCateID.HomePage:
                case WCFieldCateID.Blog:
                case WCFieldCateID.PersonInfo:
                    return FIELD_CONTENT_TYPE.FCT_RECOGDATA;
                case WCFieldCateID.Office_Address:
                case WCFieldCateID.Home_Address:
                case WCFieldCateID.Other_Address:
                    return FIELD_CONTENT_TYPE.FCT_RECOGDATA_ADDR;
                case WCFieldCateID.User_Custom_Head:
                case WCFieldCateID.Spouse:
                case WCFieldCateID.Pronu_Name:
                case WCFieldCateID.Create_Type:
                case WCFieldCateID.ExtraInfo:
                case WCFieldCateID.Prefix:
                case WCFieldCateID.Suffix:
                case WCFieldCateID.Name_Asia:
                case WCFieldCateID.Note:
                case WCFieldCateID.Pic_Name:
                case WCFieldCateID.Logo_Pic_Name:
                    return FIELD_CONTENT_TYPE.FCT_STRING;
                case WCFieldCateID.CardSideType:
                case WCFieldCateID.Recognize_charset:
                case WCFieldCateID.LabelID:
                case WCFieldCateID.CardSideLength:
                case WCFieldCateID.Status:
                case WCFieldCateID.Favorite:
                    return FIELD_CONTENT_TYPE.FCT_INT;
                case WCFieldCateID.Other_Date:
                case WCFieldCateID.Birthday:
                case WCFieldCateID.Anniversary:
                    return FIELD_CONTENT_TYPE.FCT_DATE;
                case WCFieldCateID.Mdy_Time:
                case WCFieldCateID.Crt_Time:
                    return FIELD_CONTENT_TYPE.FCT_DATETIME;
                case WCFieldCateID.Index_FirstName:
                case WCFieldCateID.Index_LastName:
                case WCFieldCateID.Index_Company:
                case WCFieldCateID.Index_Full_Name:
                case WCFieldCateID.Index_Full_Name_Aaia:
                    return FIELD_CONTENT_TYPE.FCT_STRING;
                default:
                    break;
            }

            return FIELD_CONTENT_TYPE.FCT_STRING;
        }
        public FIELD_CONTENT_TYPE GetContentType()
        {
            WCFieldCateID nCate = WSField.GetCateID(m_nID);
            return GetContentTypebyCateID(nCate);
        }


        /// <summary>
        /// Each constructor creates an empty bin field only for Office, Home and Other addresses.
        /// Every other field starts without one and reports IsReadOnly.
        /// </summary>
        public WSField(WCFieldID wfID)
        {
            m_nID = wfID;
            if (GetCateID(wfID) == WCFieldCateID.Home_Address || GetCateID(wfID) == WCFieldCateID.Other_Address ||
                GetCateID(wfID) == WCFieldCateID.Office_Address)
            {
                m_rBinField = new WSBinField();
            }
            else
                m_rBinField = null;
        }

        /// <summary>
        /// The bin field is prepared before SetValue, and SetValue applies the type gate, so a
        /// value given for an integer or date category is dropped.
        /// </summary>
        public WSField(WCFieldCateID nCateID, int nSeq, string strValue)
        {
            m_nID = GetFieldID(nCateID, nSeq);
            if (nCateID == WCFieldCateID.Home_Address || nCateID == WCFieldCateID.Other_Address ||
                nCateID == WCFieldCateID.Office_Address)
            {
                m_rBinField = new WSBinField();
            }
            else
                m_rBinField = null;
            SetValue(strValue);
        }
        public WSField(WCFieldID fid, string strValue)
        {
            m_nID = fid;
            if (GetCateID(fid) == WCFieldCateID.Home_Address || GetCateID(fid) == WCFieldCateID.Other_Address||
                GetCateID(fid) == WCFieldCateID.Office_Address)
            {
                m_rBinField = new WSBinField();
            }
            else
                m_rBinField = null;
            SetValue(strValue);
        }

        public WCFieldID GetID()
        {
            return m_nID;
        }

        public string GetIDString()
        {
            return m_nID.ToString();
        }

        /// <summary>
        /// Address fields are empty when their bin field renders to an empty string. Date fields
        /// are empty when the value parses to default, so unparsable text also counts as empty. For
        /// every other type, the raw string is checked, and with bIncSpace it is also passed
        /// through WSUtility.IsStringNullOrEmpty.
        /// </summary>
        public Boolean IsEmpty(bool bIncSpace = false)
        {
            switch (GetContentType())
            {
                case FIELD_CONTENT_TYPE.FCT_RECOGDATA_ADDR:
                    if (String.IsNullOrEmpty(ToAddressString()))
                        return true;
                    return false;
                case FIELD_CONTENT_TYPE.FCT_DATETIME:
                case FIELD_CONTENT_TYPE.FCT_DATE:
                    if (ToDateTimeValue() == default(DateTime))
                        return true;
                    return false;
                default:
                    if (String.IsNullOrEmpty(m_strValue))
                        return true;
                    if (bIncSpace && WSBUtility.WSUtility.IsStringNullOrEmpty(m_strValue))
                        return true;
                    return false;
            }
        }

        /// <summary>
        /// Read-only simply means that no bin field is attached.
        /// </summary>
        public Boolean IsReadOnly()
        {
            if (m_rBinField == null)
                return true;
            return false;
        }

        /// <summary>
        /// Only recognized-data and address fields accept a bin field; for other types the call
        /// does nothing.
        /// </summary>
        public void SetBinData(WSBinField rBinField)
        {
            FIELD_CONTENT_TYPE fieldtype = GetContentType();
            if (fieldtype == FIELD_CONTENT_TYPE.FCT_RECOGDATA||fieldtype==FIELD_CONTENT_TYPE.FCT_RECOGDATA_ADDR)
                m_rBinField = rBinField;
        }
        public WCFieldCateID GetCateID()
        {
            return (WCFieldCateID)((UInt64)m_nID / 16);
        }

        /// <summary>
        /// The cast binds before the modulo, so this is the ID's low four bits as an int, the same
        /// value that GetFieldSeq returns.
        /// </summary>
        public Int32 GetSeq()
        {
            return (Int32)m_nID % 16;
        }
    }
}
