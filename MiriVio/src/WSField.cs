/*
 * Holds one contact-card field: a numeric ID that packs a category and a sequence number, a raw
 * string value, and an optional WSBinField that carries recognized data such as address parts and
 * card side. The content type derived from the ID's category decides how the value is set,
 * formatted, parsed, compared, stored for the database and tested for emptiness. Date handling
 * switches the thread culture to en-US while parsing or formatting whenever the current culture
 * name contains "ar", then restores it. The same namespace also holds small helper types for
 * categories, index tables, user-defined field labels and recognition charsets.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using System.IO;
using WSBUtility;

namespace MiriVio
{
    /// <summary>
    /// The class implements ISerializable, so GetObjectData and the serialization constructor must
    /// use the same three keys and types. Renaming a key or field on one side only stops stored
    /// data from reading back.
    /// </summary>
    [Serializable()]
    public class WSField:ISerializable,IComparable
    {
        /// <summary>
        /// The category and sequence are packed as category * 16 + seq, so seq must stay within
        /// 0..15. For example, category 3 with seq 2 gives 50, which decodes back to 50 / 16 = 3
        /// and 50 % 16 = 2.
        /// </summary>
        WCFieldID m_nID;
        /// <summary>
        /// This is the raw value. Date and datetime values are kept in the sortable "s" format
        /// (yyyy-MM-ddTHH:mm:ss) by SetValue(DateTime) and SetStringFromDB, and ToDateTimeValue
        /// parses them back.
        /// </summary>
        string m_strValue;
        /// <summary>
        /// The constructors create this only for the three address categories. SetBinData, Update
        /// and deserialization can also set it. While it is null, IsReadOnly returns true and Side
        /// reads CS_NOLINK.
        /// </summary>
        WSBinField m_rBinField;

        /// <summary>
        /// This writes the ID, the value and the bin object under keys that the serialization
        /// constructor reads back by the same names.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext sc)
        {
            info.AddValue("m_nID", m_nID);
            info.AddValue("m_strValue", m_strValue);
            info.AddValue("m_rBinField", m_rBinField);
        }

        /// <summary>
        /// This reads back the three keys written by GetObjectData. A stream that lacks any of them
        /// makes GetValue throw.
        /// </summary>
        public WSField(SerializationInfo info, StreamingContext ctxt)
        {
            m_nID = (WCFieldID)info.GetValue("m_nID", typeof(WCFieldID));
            m_strValue = (string)info.GetValue("m_strValue", typeof(string));
            m_rBinField = (WSBinField)info.GetValue("m_rBinField", typeof(WSBinField));
        }
        /// <summary>
        /// Only the sequence part changes and the category is kept. Values of 16 or more are
        /// ignored because they would carry into the category: category 3 with seq 16 would give
        /// 64, which decodes as category 4 seq 0.
        /// </summary>
        public void SetSeq(int nseq)
        {
            if (nseq < 16)
            {
                m_nID = WSField.GetFieldID(GetCateID(m_nID), nseq);
            }
        }
        //为了和display card对应
        public void SwitchSide(bool bFront) 
        {
            if (m_rBinField != null)
            {
                if (bFront)
                {
                    if (m_rBinField.Side == CARDSIDE.CS_BACK)
                    {
                        m_rBinField.Side = CARDSIDE.CS_FRONT;
                    }
                }
                else
                {
                    if (m_rBinField.Side == CARDSIDE.CS_FRONT)
                    {
                        m_rBinField.Side = CARDSIDE.CS_BACK;
                    }
                }
            }
        }
        /// <summary>
        /// This goes through the Side property. Without a bin, Side reads CS_NOLINK, so neither
        /// branch runs and nothing changes.
        /// </summary>
        public void ExchangSide()
        {
            if (Side == CARDSIDE.CS_FRONT)
            {
                Side = CARDSIDE.CS_BACK;
            }
            else if (Side == CARDSIDE.CS_BACK)
            {
                Side = CARDSIDE.CS_FRONT;
            }
        }
        /// <summary>
        /// This delegates to the bin returned by GetBinInfo. Reading without a bin gives CS_NOLINK,
        /// and writing without a bin is silently dropped.
        /// </summary>
        public CARDSIDE Side
        {
            get 
            {
                if (GetBinInfo() != null)
                {
                    return GetBinInfo().Side;
                }
                return CARDSIDE.CS_NOLINK;
            }
            set 
            {
                if (GetBinInfo() != null)
                {
                    GetBinInfo().Side = value;
                }
            }
        }
        /// <summary>
        /// Copying happens only when both fields have the same ID and their string values differ.
        /// Equal values skip the bin copy too, even if the bins differ. When the other field has no
        /// bin, this field keeps its own. Otherwise the bin is replaced with the result of
        /// WSUtility.Clone.
        /// </summary>
        public void Update(WSField otherField)
        {
            if (GetID() == otherField.GetID() 
                && m_strValue != otherField.m_strValue
                )
            {
                m_strValue = otherField.m_strValue;

                if (otherField.m_rBinField != null)
                {
                    m_rBinField = WSBUtility.WSUtility.Clone<WSBinField>(otherField.m_rBinField);
                }
            }
        }

        /// <summary>
        /// The ID is changed only when the new category maps to the same content type as the
        /// current one, so the stored value keeps its meaning. For example, First_Name to Company
        /// (both FCT_RECOGDATA) succeeds, while First_Name to Birthday (FCT_DATE) returns false and
        /// leaves the ID unchanged.
        /// </summary>
        public bool ChangeFieldID(WCFieldID fid)
        {
            if (GetContentTypebyCateID(WSField.GetCateID(fid)) == GetContentTypebyCateID(this.GetCateID()))
            {
                m_nID = fid;
                return true;
            }
            return false;
        }
        /// <summary>
        /// This orders fields by their integer ID, which sorts them by category first and then by
        /// sequence within the category. Null or any non-WSField argument fails the type test and
        /// throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
		{ 
		    if (obj is WSField) 
		    { 
		        WSField otherTemp = (WSField)obj;
                int nSelfID = (int)this.GetID();
                int nOtherID = (int)otherTemp.GetID();

                return nSelfID.CompareTo(nOtherID);
		    }    
		    else 
		    { 
		        throw new ArgumentException("Object is not a CompareTo"); 
		    } 
		}

        /// <summary>
        /// BIN 转为支持Google 的网络查询格式字符串
        /// </summary>
        /// <returns></returns>
        public string ToGoogleAddressText()
        {
            // Without a bin there is nothing to format, so an empty string is returned.
            if (GetBinInfo() != null)
            {
                return GetBinInfo().toGoogleAddress();
            }
            return "";
        }
        /// <summary>
        /// BIN 转为支持Google地图的URL字符串
        /// </summary>
        /// <returns></returns>
        public string ToGoogleAddressURL()
        {
            // The map service comes from the global AddressSearchKernel setting. Baidu or Google
            // is used when set explicitly. AUTO, and any other value, chooses by country code: a
            // missing code falls back to the UI charset, where simplified Chinese picks Baidu and
            // anything else picks Google. A code of "cn" in any case, such as "CN", picks Baidu,
            // and other codes pick Google.
            if (GetBinInfo() != null)
            {
                switch (XGlobalStorage.GetGlobalX().CurrentAddressSearchKernel)
                {
                    case MiriVio.XGlobalStorage.AddressSearchKernel.ASK_Baidu:
                        return GetBinInfo().ToBaiduURL();
                    case MiriVio.XGlobalStorage.AddressSearchKernel.ASK_Google:
                        return GetBinInfo().ToGoogleURL();
                    case MiriVio.XGlobalStorage.AddressSearchKernel.ASK_AUTO:
                    default:
                        if (string.IsNullOrEmpty(GetBinInfo().strCountryCode))
                        {
                            if (XGlobalStorage.GetGlobalX().ProductUICharSet == WCUI_CharSet.CHINESE_SC)
                            {
                                return GetBinInfo().ToBaiduURL();
                            }
                            else
                            {
                                return GetBinInfo().ToGoogleURL();
                            }
                        }
                        else if (GetBinInfo().strCountryCode.ToLower() == "cn")
                            {
                                return GetBinInfo().ToBaiduURL();
                            }
                            else
                            {
                                return GetBinInfo().ToGoogleURL();
                            }
                              
                }
            }
            // A field without a bin has no address to link, so the URL is empty.
            return "";
        }
        /// <summary>
        /// 阿拉伯语Grid表中将数据传递到两个列中。
        /// </summary>
        /// <param name="strTitle"></param>
        /// <param name="strValue"></param>
        public void ToTextArabic(out string strTitle, out string strValue)
        {
            // The title and the value are returned separately so they can fill two grid columns.
            // The value goes through ToString, so dates and addresses get their type-specific
            // formatting.
            strTitle = XGlobalStorage.GetGlobalX().DisplayCard.FieldName(GetID(),true);
            strValue = this.ToString();
        }
        public string ToText(bool isArabic=false)
        {
            
             // This joins the localized caption and the formatted value with ": ". For example,
             // caption "Name" and value "Li" give "Name: Li".
             return XGlobalStorage.GetGlobalX().DisplayCard.FieldName(GetID(),true) + ": " + this.ToString();

        }
        
        /// <summary>
        /// Two references to the same object, including two nulls, are equal, and exactly one null
        /// is unequal. The field IDs are not compared, so fields of different categories with the
        /// same text compare equal. Address fields compare their formatted bin text, because their
        /// text lives in the bin rather than in m_strValue.
        /// </summary>
        public static bool operator==(WSField aField, WSField otherField)
        {
            if ((object)aField == (object)otherField)
            {
                return true;
            }
            if ((object)aField == (object)null ||(object)otherField == (object)null)
            {
                return false;
            }

            if (aField.GetContentType() == FIELD_CONTENT_TYPE.FCT_RECOGDATA_ADDR)
            {
                if (aField.ToString().CompareTo(otherField.ToString()) == 0)
                {
                    return true;
                }
            }
            else
            {//非识别用字符比较做法
                if (aField.m_strValue == otherField.m_strValue)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// This mirrors operator== branch for branch with the results inverted. Both operators must
        /// be changed together or a == b and a != b can disagree.
        /// </summary>
        public static bool operator!=(WSField aField, WSField otherField)
        {
            if ((object)aField == (object)otherField)
            {
                return false;
            }
            if ((object)aField == (object)null || (object)otherField == (object)null)
            {
                return true;
            }

            if (aField.GetContentType() == FIELD_CONTENT_TYPE.FCT_RECOGDATA_ADDR)
            {
                if (aField.ToString().CompareTo(otherField.ToString()) != 0)
                {
                    return true;
                }
            }
            else
            {//非识别用字符比较做法
                if (aField.m_strValue != otherField.m_strValue)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Clear BIN Information , will not recongize same phone loss again
        /// </summary>
        public void ClearBinInfo()
        {
            // Once the bin is gone, GetBinInfo returns null, Side reads CS_NOLINK, IsReadOnly
            // returns true, and the Google text and URL methods return empty strings.
            m_rBinField = null;
        }

        /// <summary>
        /// BinInfo DisplayCard need it
        /// </summary>
        /// <returns></returns>
        public WSBinField GetBinInfo()
        { 
            // The bin's WCID is restamped with the current field ID on every call, so it follows
            // ID changes made by SetSeq, Finial or ChangeFieldID. Callers should use this method
            // rather than the field when they need the WCID.
            if (m_rBinField != null)
            {
                m_rBinField.WCID = (ulong)m_nID;
                return m_rBinField;
            }
            return null;
        }

        /// <summary>
        /// This writes one address part chosen by addrID, and unknown parts are ignored. The bin
        /// must already exist, as it does for fields built with an address category.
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
        /// Like SetBinInfo, this writes directly into the bin, so the bin must already exist.
        /// </summary>
        public void SetBinInfo_CharSet(WRECOG_CharSet value)
        {
            m_rBinField.RegCharSet = value;
        }

        #region Gets and Sets
        /// <summary>
        /// 获得FieldID
        /// </summary>
        /// <returns></returns>
        public WCFieldID FieldID
        {
            get
            {
                return m_nID;
            }
        }
        /// <summary>
        /// Set new Seq
        /// </summary>
        /// <param name="nSeq"></param>
        public void Finial(int nSeq)
        {
            m_nID = GetFieldID(GetCateID(m_nID), nSeq);
        }
        /// <summary>
        /// 获得类别ID
        /// </summary>
        public WCFieldCateID CateID
        {
            get 
            {
               // This is the same division by 16 as the static GetCateID, done through ulong.
               return (WCFieldCateID)((ulong)m_nID / 16);
            }
        }
        /// <summary>
        /// The field's own state is not used. The text is parsed as XML and the content of the
        /// first ADDFMT element, at any depth, is returned, or "" when there is none. Malformed XML
        /// makes the reader throw.
        /// </summary>
        public string GetAddrStringBySrc(string strSrc)
        {
            string strXML = strSrc;
            using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(new System.IO.StringReader(strXML)))
            {
                string strRet = "";
                if (reader.ReadToFollowing("ADDFMT"))
                {
                    strRet = reader.ReadElementContentAsString();
                }
                return strRet;
            }
        }

        /// <summary>
        /// 获得本地化后的名字
        /// </summary>
        public string ToCaption
        {
            get
            {
                return XGlobalStorage.GetGlobalX().DisplayCard.FieldName(GetID(), true);
            }
        }
        /// <summary>
        /// 得到邮编
        /// </summary>
        /// <returns></returns>
        public string ToZip
        {
            get
            {
                // Only address fields have a zip, taken from the bin. Every other type returns "".
                if (GetContentType() == FIELD_CONTENT_TYPE.FCT_RECOGDATA_ADDR)
                {
                    return m_rBinField.zip;

                }
                return "";
            }
        }
        /// <summary>
        /// 获得去掉邮编和FIPS后的地址 
        /// </summary>
        public string ToNoZipAddress
        {
            get
            {
                // For address fields the bin builds the text; other types return "".
                if (GetContentType() == FIELD_CONTENT_TYPE.FCT_RECOGDATA_ADDR)
                {
                    return m_rBinField.GetAddrStrNoZip();
                }
                return "";
            }
        }
        /// <summary>
        /// 获得去掉邮编和FIPS后并且不带国家名字的地址
        /// </summary>
        public string ToNoZipNoCountryAddress
        {
            get
            {
                // This is the same rule as ToNoZipAddress, using the bin's variant that also
                // leaves out the country.
                if (GetContentType() == FIELD_CONTENT_TYPE.FCT_RECOGDATA_ADDR)
                {
                    return m_rBinField.GetAddrStrNoZipNoCountry();
                }
                return "";
            }
        }

        /// <summary>
        /// Phone number without extension
        /// </summary>
        public string ToPhoneNumberPure
        {
            get 
            {
                // For phone categories (see IsBelongPhone), the formatted value is split by
                // KernelAddressPhone.GetPhoneNumberExt and the number part is returned. Other
                // categories return their full text unchanged.
                if (IsBelongPhone(GetCateID()))
                {
                    string strPure = this.ToString();
                    string strName;
                    string strExt;

                    KernelAddressPhone.GetPhoneNumberExt(strPure, out strName, out strExt);
                    return strName;
                }
                return this.ToString(); 
            }
        }
        /// <summary>
        /// This returns the extension part for phone categories. Non-phone categories return the
        /// whole value, not an empty string.
        /// </summary>
        public string ToPhoneNumberExtented
        {
            get 
            {

                if (IsBelongPhone(GetCateID()))
                {
                    string strPure = this.ToString();
                    string strName;
                    string strExt;
                    KernelAddressPhone.GetPhoneNumberExt(strPure, out strName, out strExt);
                    return strExt;
                }
                return this.ToString(); }
        }
        #endregion
        /// <summary>
        /// Convert the arabic date to English date
        /// </summary>
        /// <returns></returns>
        public DateTime GetArabicDate()
        {
            // Only FCT_DATE fields are parsed, using the current thread culture. Parse failures
            // and every other content type, including FCT_DATETIME, return DateTime.Now, so a
            // caller cannot tell a failure from a real value.
            FIELD_CONTENT_TYPE fct = this.GetContentType();

            if (fct == FIELD_CONTENT_TYPE.FCT_DATE)
            {
                try
                {
                    DateTime result = DateTime.Parse(m_strValue);

                    return result;
                }
                catch
                {

                }
            }
            return DateTime.Now;

        }
        /// <summary>
        /// 获得字段值
        /// </summary>
        public string ToOutput
        {
            get
            {
                return this.ToString();
            }
        }
        /// <summary>
        /// 获得识别字段值，无正反面的区别
        /// </summary>
        public override string ToString()
        {
            // Date and datetime values are reformatted from the parsed DateTime, and address
            // fields are built from the bin. FCT_INT and all other types fall to the default
            // branch and return the raw text, with null turned into "".
            switch (GetContentType())
            { 
                case FIELD_CONTENT_TYPE.FCT_DATETIME:
                    {
                        return ToDateTimeString();
                    }
                case FIELD_CONTENT_TYPE.FCT_DATE:
                    {
                        return ToDateString();
                    }
                case FIELD_CONTENT_TYPE.FCT_STRING:
                case FIELD_CONTENT_TYPE.FCT_RECOGDATA:
                default:
                    {
                        if (m_strValue != null)
                            return m_strValue;
                        else
                            return "";
                    }
                case FIELD_CONTENT_TYPE.FCT_RECOGDATA_ADDR:
                    {
                        return ToAddressString();
                    }
            }
        }
        string ToDateString()
        {
            // When the culture name contains "ar", as in "ar-SA", en-US is used for formatting and
            // the old culture is put back afterwards. The short date pattern therefore follows
            // en-US for Arabic cultures and the current culture otherwise.
            System.Globalization.CultureInfo OldCultere = System.Threading.Thread.CurrentThread.CurrentCulture;
            if (OldCultere.ToString().Contains("ar"))
            {
                System.Globalization.CultureInfo newCultere = new System.Globalization.CultureInfo("en-us");
                System.Threading.Thread.CurrentThread.CurrentCulture = newCultere;
                string result = this.ToDateTimeValue().ToShortDateString();
                System.Threading.Thread.CurrentThread.CurrentCulture = OldCultere;
                return result;
            }
            else
            {
                return this.ToDateTimeValue().ToShortDateString();
            }
        }
        string ToDateTimeString()
        {
            // This takes the first string from the 'g' format (general short date with short time)
            // in the current culture.
            return this.ToDateTimeValue().GetDateTimeFormats('g')[0].ToString();
        }
        string ToAddressString()
        {
            // The address text comes from the bin's own ToString. Non-address fields return "".
            if(GetContentType() == FIELD_CONTENT_TYPE.FCT_RECOGDATA_ADDR)
            {
                return m_rBinField.ToString();
            }
            return "";
        }
        /// <summary>
        /// 获得数据库标准字符
        /// </summary>
        public string ToDBString()
        {
            // An address with a bin is stored as the bin's DB string. A datetime is converted to
            // UTC and written in the "s" format, which SetStringFromDB turns back into local time.
            // Everything else, including an address field with no bin, stores m_strValue as is,
            // which may be null.
            if (GetContentType() == FIELD_CONTENT_TYPE.FCT_RECOGDATA_ADDR
                && this.m_rBinField != null)
            {

                return this.m_rBinField.ToDBString();

            }
            if (this.GetContentType() == FIELD_CONTENT_TYPE.FCT_DATETIME)
            {
                DateTime dtCache = this.ToDateTimeValue();
                return dtCache.ToUniversalTime().ToString("s");
            }
            return m_strValue;
        }
        public Int32 ToValue()
        {
            // Only FCT_INT fields are parsed. Null, empty, non-numeric or out-of-range text, and
            // all other types, give 0. For example, "42" gives 42 and "abc" gives 0.
            try
            {
                if (GetContentType() == FIELD_CONTENT_TYPE.FCT_INT)
                {
                    if (m_strValue != null && m_strValue.Length > 0)
                    {
                        return Int32.Parse(m_strValue);
                    }
                    else
                        return 0;
                }
                else
                    return 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }
        public DateTime ToDateTimeValue()
        {
            // Empty or null text and unparsable text all give DateTime.MinValue (new DateTime(0)),
            // which IsEmpty treats as "no date". Under a culture whose name contains "ar", parsing
            // is done under en-US and the culture is restored in finally. A failure then retries
            // TryParse under en-US before falling back to the same sentinel.
            if (m_strValue != null && m_strValue.Length > 0)
            {
                try
                {
                    System.Globalization.CultureInfo OldCultere = System.Threading.Thread.CurrentThread.CurrentCulture;
                    if (OldCultere.ToString().Contains("ar"))
                    {
                        System.Globalization.CultureInfo newCultere = new System.Globalization.CultureInfo("en-us");
                        System.Threading.Thread.CurrentThread.CurrentCulture = newCultere;
                        DateTime result;
                        try
                        {
                            result = DateTime.Parse(m_strValue);
                        }
                        finally
                        {
                            System.Threading.Thread.CurrentThread.CurrentCulture = OldCultere;
                        }
                        return result;
                    }
                    else
                    {
                        return DateTime.Parse(m_strValue);
                    }
                }
                catch (Exception)
                {
                    System.Globalization.CultureInfo OldCultere = System.Threading.Thread.CurrentThread.CurrentCulture;
                    if (OldCultere.ToString().Contains("ar"))
                    {
                        System.Globalization.CultureInfo newCultere = new System.Globalization.CultureInfo("en-us");
                        System.Threading.Thread.CurrentThread.CurrentCulture = newCultere;
                        DateTime result;
                        if (!DateTime.TryParse(m_strValue, out result))
                        {
                            result = new DateTime(0);
                        }
                        System.Threading.Thread.CurrentThread.CurrentCulture = OldCultere;
                        return result;
                    }
                    else
                    {
                        return new DateTime(0);
                    }
                }
            }
            else
            {
                return new DateTime(0);
            }
        }

        /// <summary>
        /// A datetime from the database is parsed and converted to local time; an "s" string
        /// without an offset parses as Unspecified, which ToLocalTime treats as UTC. It is then
        /// stored back in "s" format. A parse failure under a culture containing "ar" retries under
        /// en-US and lets a second failure propagate. Under other cultures the raw text is kept.
        /// Empty input stores null, and other types store the raw text.
        /// </summary>
        public void SetStringFromDB(string strRawString)
        {
            if (GetContentType() == FIELD_CONTENT_TYPE.FCT_DATETIME)
            {
               if (!string.IsNullOrEmpty(strRawString))
               {
                   try
                   {
                       DateTime inputTime = DateTime.Parse(strRawString);
                       DateTime toTime = inputTime.ToLocalTime();
                       m_strValue = toTime.ToString("s");
                   }
                   catch (Exception)
                   {
                       System.Globalization.CultureInfo OldCultere = System.Threading.Thread.CurrentThread.CurrentCulture;
                       if (OldCultere.ToString().Contains("ar"))
                       {
                           System.Globalization.CultureInfo newCultere = new System.Globalization.CultureInfo("en-us");
                           System.Threading.Thread.CurrentThread.CurrentCulture = newCultere;
                           try
                           {
                               DateTime inputTime = DateTime.Parse(strRawString);
                               DateTime toTime = inputTime.ToLocalTime();
                               m_strValue = toTime.ToString("s");
                           }
                           finally
                           {
                               System.Threading.Thread.CurrentThread.CurrentCulture = OldCultere;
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
                   m_strValue = null;
               }
            }
            else
            {
                m_strValue = strRawString;
            }
        }

        #region 设置字段状态码和值
        /// <summary>
        /// 设置字段整数值
        /// </summary>
        public void SetValue(int nValue)
        {
            // This is ignored unless the category maps to FCT_INT.
            if (this.GetContentType() == FIELD_CONTENT_TYPE.FCT_INT)
            {
                m_strValue = nValue.ToString();
            }
        }
        /// <summary>
        /// 设置字段时间值
        /// </summary>
        public void SetValue(DateTime dt)
        {
            // The value is stored in "s" format as given, with no time-zone conversion; only date
            // and datetime fields accept it.
            if(GetContentType() == FIELD_CONTENT_TYPE.FCT_DATETIME
            || GetContentType()== FIELD_CONTENT_TYPE.FCT_DATE)
                m_strValue = dt.ToString("s");
        }
        /// <summary>
        /// 设置字段字符串值
        /// </summary>
        public void SetValue(string stValue)
        {
            // Only string, recognized-data and index types accept text. Date, integer and address
            // fields silently ignore it, which also applies to the constructors that pass a value
            // through here.
            if (GetContentType() == FIELD_CONTENT_TYPE.FCT_STRING
            || GetContentType() == FIELD_CONTENT_TYPE.FCT_RECOGDATA
            || GetContentType() == FIELD_CONTENT_TYPE.FCT_INDEX)
            {
                m_strValue = stValue;
            }
        }
        #endregion
        /// <summary>
        /// 获取某类下最大Seq
        /// </summary>
        /// <returns></returns>
        static public int GetCateMaxCount(WCFieldCateID nCate)
        {
            // The enum values are walked in order, counting the consecutive members that fall in
            // nCate and stopping at the first non-member after the run. The result is the number
            // of members the enum declares for that category, not 16. For example, a category with
            // members for seq 0..3 gives 4, and an unknown category gives 0.
            int count = 0;
            int nIdsCount = System.Enum.GetValues(typeof(WCFieldID)).Length;

            for (int i = 0; i < nIdsCount; ++i)
            {
                WCFieldID nTemp = (WCFieldID)System.Enum.GetValues(typeof(WCFieldID)).GetValue(i);
                if(GetCateID(nTemp) == nCate)
                {
                   count++;
                }
                else if(count != 0)
                {
                    break;
                }
            }
            return count;
        }
        static public WCFieldID GetFieldID(WCFieldCateID nCateID,int Seq)
        {
            // For example, category 5 with seq 2 gives 5 * 16 + 2 = 82. Seq must be within 0..15
            // or the result lands in another category.
            return (WCFieldID)((int)nCateID * 16 + Seq);
        }
        static public WCFieldCateID GetCateID(WCFieldID nID)
        {
            // This is the inverse of GetFieldID: 82 / 16 = 5.
            return (WCFieldCateID)((int)nID / 16);
        }
        static public ushort GetFieldSeq(WCFieldID nID)
        {
            // The remainder gives the sequence: 82 % 16 = 2.
            return (ushort)((ushort)nID % 16);
        }

        
       public static bool IsBelongSkype(WCFieldCateID cateID)
          {
              // This covers office, home, mobile and other telephone, plus Msn and Skype. It
              // differs from IsBelongPhone, which adds fax, pager and other numbers but leaves out
              // Msn and Skype.
              switch(cateID)
              {
                  case WCFieldCateID.Office_TEL:
                  case WCFieldCateID.Home_TEL:
                  case WCFieldCateID.Mobile:
                      case WCFieldCateID.Msn:
                      case WCFieldCateID.Skype:
                      case WCFieldCateID.Other_TEL:
                      return true;
              
              }
                return false;
          }
           public static bool IsBelongSkype(WCFieldID fID)
          {
              return IsBelongSkype(GetCateID(fID));
          }

        public static bool IsBelongPhone(WCFieldCateID cateID)
           {
              // These ten categories are treated as phone numbers by ToPhoneNumberPure and
              // ToPhoneNumberExtented for number and extension splitting.
              switch(cateID)
              {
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
                     return true;
              }
                return false;
          }
           public static bool IsBelongAddress(WCFieldCateID cateID)
           {
              // These are the same three categories for which the constructors create a bin and
              // GetContentTypebyCateID returns FCT_RECOGDATA_ADDR.
              switch(cateID)
              {
                 case WCFieldCateID.Office_Address:
                 case WCFieldCateID.Home_Address:
                 case WCFieldCateID.Other_Address:
                      return true;
              
              }
                return false;
           
           }

        #region private functions
        FIELD_CONTENT_TYPE GetContentTypebyCateID(WCFieldCateID nCate)
        {
            // This table drives all type-dependent behaviour. Names, phones, mails, webs and
            // social accounts give FCT_RECOGDATA, the three addresses give FCT_RECOGDATA_ADDR, and
            // Other_Date, Birthday and Anniversary give FCT_DATE. Modify and create times give
            // FCT_DATETIME, status-like flags give FCT_INT, and prefix, suffix, picture, index and
            // unknown categories give FCT_STRING. Moving a category between types changes how its
            // stored text is read.
            switch (nCate)
            {
                case WCFieldCateID.First_Name:			//CT_STRING
                case WCFieldCateID.Last_Name:			//CT_STRING
                case WCFieldCateID.Middle_Name:			//CT_STRING
                case WCFieldCateID.Company:
                case WCFieldCateID.Position:
                case WCFieldCateID.Department:
                case WCFieldCateID.Office_TEL:		//CT_PHONE
                case WCFieldCateID.Home_TEL:		//CT_PHONE
                case WCFieldCateID.Company_Main_TEL:	//CT_PHONE
                case WCFieldCateID.Office_FAX:		//CT_PHONE
                case WCFieldCateID.Home_FAX:		//CT_PHONE
                case WCFieldCateID.Mobile:			//CT_PHON
                case WCFieldCateID.Pager:			//CT_PHONE
                
                case WCFieldCateID.Office_Email:	//CT_MAIL
                case WCFieldCateID.Home_Email:		//CT_MAIL
                case WCFieldCateID.Other_Email:		//CT_MAIL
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
                case WCFieldCateID.GoogleVoice:		//CT_STRING

                case WCFieldCateID.IPhone:	//CT_PHONE
                case WCFieldCateID.QQ:
                case WCFieldCateID.YahooMessage:
                case WCFieldCateID.ICQ:
                case WCFieldCateID.Google_Talk:
                case WCFieldCateID.Jabber:
                case WCFieldCateID.AIM:
                case WCFieldCateID.Twitter:
                case WCFieldCateID.Facebook:
                case WCFieldCateID.Flicker:
                case WCFieldCateID.LinkedIn:
                case WCFieldCateID.Myspace:
                case WCFieldCateID.SinaWeibo:
                case WCFieldCateID.OtherSocial:
                    return FIELD_CONTENT_TYPE.FCT_RECOGDATA;

                case WCFieldCateID.Office_Address:		//CT_ADDR
                case WCFieldCateID.Home_Address:		//CT_ADDR
                case WCFieldCateID.Other_Address:		//CT_ADDR
                    return FIELD_CONTENT_TYPE.FCT_RECOGDATA_ADDR;

                case WCFieldCateID.Other_TEL:			//CT_PHONE
                case WCFieldCateID.HomePage:
                case WCFieldCateID.Blog:
                case WCFieldCateID.PersonInfo:
                    return FIELD_CONTENT_TYPE.FCT_RECOGDATA;

                case WCFieldCateID.Prefix:			//CT_STRING
                case WCFieldCateID.Suffix:			//CT_STRING
                case WCFieldCateID.User_Custom_Head:
                    return FIELD_CONTENT_TYPE.FCT_STRING;

                case WCFieldCateID.Other_Date:
                case WCFieldCateID.Birthday:
                case WCFieldCateID.Anniversary:
                    return FIELD_CONTENT_TYPE.FCT_DATE;

                case WCFieldCateID.Mdy_Time:
                case WCFieldCateID.Crt_Time:
                    return FIELD_CONTENT_TYPE.FCT_DATETIME;
                case WCFieldCateID.Pic_Name:
                case WCFieldCateID.Logo_Pic_Name:
                    return FIELD_CONTENT_TYPE.FCT_STRING;
                case WCFieldCateID.Recognize_charset:
                case WCFieldCateID.Status:
                case WCFieldCateID.Favorite:
                case WCFieldCateID.CardSideType:
                case WCFieldCateID.LabelID:
                case WCFieldCateID.CardSideLength:
                    return FIELD_CONTENT_TYPE.FCT_INT;
                case WCFieldCateID.Index_FirstName:
                case WCFieldCateID.Index_LastName:
                case WCFieldCateID.Index_Company:
                case WCFieldCateID.Index_Full_Name:
                case WCFieldCateID.Index_Full_Name_Aaia:
                    return FIELD_CONTENT_TYPE.FCT_STRING;
                case WCFieldCateID.Create_Type:
                default:
                    return FIELD_CONTENT_TYPE.FCT_STRING;
            }
        }
        #endregion

        public FIELD_CONTENT_TYPE GetContentType()
        {
            // The type is recomputed from the ID on every call, so changing the ID through SetSeq,
            // Finial or ChangeFieldID also changes how the value is handled.
            WCFieldCateID nCateID = GetCateID(m_nID);
            return GetContentTypebyCateID(nCateID);
        }

        public WSField(WCFieldID wfID)
        {
            // Address categories get a new empty bin so that the address accessors and SetBinInfo
            // have an object to work on. All other categories start without a bin.
            m_nID = wfID;
            if (WSField.GetCateID(wfID) == WCFieldCateID.Home_Address
                || WSField.GetCateID(wfID) == WCFieldCateID.Other_Address
                || WSField.GetCateID(wfID) == WCFieldCateID.Office_Address)
            {
                m_rBinField = new WSBinField();
            }
            else
            {
                m_rBinField = null;
            }
        }

        /// <summary>
        /// 索引字段专用构造
        /// </summary>
        /// <param name="nCateID"></param>
        /// <param name="nSeq"></param>
        /// <param name="strValue"></param>
        public WSField(WCFieldCateID nCateID,int nSeq, string strValue)
        {
            // The ID is built as nCateID * 16 + nSeq. The value goes through SetValue(string), so
            // it is kept only when the category's type accepts strings.
            m_nID = WSField.GetFieldID(nCateID, nSeq);
            if (nCateID == WCFieldCateID.Home_Address
                || nCateID == WCFieldCateID.Other_Address
                || nCateID == WCFieldCateID.Office_Address)
            {
                m_rBinField = new WSBinField();
            }
            else
            {
                m_rBinField = null;
            }
            this.SetValue(strValue);
        }
        public WSField(WCFieldID fid, string strValue)
        {
            // This matches the constructor above but takes a ready-made ID. The value is again
            // filtered by SetValue(string).
            m_nID = fid;
            if (WSField.GetCateID(fid) == WCFieldCateID.Home_Address
                || WSField.GetCateID(fid) == WCFieldCateID.Other_Address
                || WSField.GetCateID(fid) == WCFieldCateID.Office_Address)
            {
                m_rBinField = new WSBinField();
            }
            else
            {
                m_rBinField = null;
            }
            this.SetValue(strValue);
        }
        public WCFieldID GetID()
        {
            return m_nID;
        }
        public string GetIDString()
        {
            string strIDw = "";

            // This is the enum member name of the ID, or its number as text when the value is not
            // a declared member.
            strIDw = this.m_nID.ToString();

            return strIDw;
        }
        public bool IsEmpty(bool bIncSpace = false)
        {
            // Address fields are empty when their formatted bin text is empty. Date and datetime
            // fields are empty when ToDateTimeValue returns its sentinel, so unparsable text also
            // counts as empty. Other types check for null or "", plus
            // WSUtility.IsStringNullOrEmpty when bIncSpace is set.
            switch (this.GetContentType())
            {
                case FIELD_CONTENT_TYPE.FCT_RECOGDATA_ADDR:
                    if (string.IsNullOrEmpty(this.ToAddressString()))
                    {
                        return true;
                    }
                    else
                    {
                        return false;

                    }
                case FIELD_CONTENT_TYPE.FCT_DATETIME:
                case FIELD_CONTENT_TYPE.FCT_DATE:
                    {
                        DateTime dtCache = ToDateTimeValue();
                        if (dtCache == new DateTime(0))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                default:
                    {
                        if (string.IsNullOrEmpty(m_strValue))
                        {
                            return true;
                        }
                        //是否空格也识别为空
                        if (bIncSpace && WSUtility.IsStringNullOrEmpty(m_strValue))
                        {
                            return true;
                        }
                        return false;
                    }

            }
        }



        public bool IsReadOnly()
        {
            // The result is true exactly when there is no bin, so plain text fields with no
            // recognition data report read-only.
            if (this.m_rBinField == null)
                return true;
            else
                return false;
        }
        public void SetBinData(WSBinField rBinField)
        {
            // Only recognized-data and address types keep the passed object, by reference; every
            // other type ignores it. Later changes made through SetBinInfo or Side affect the
            // caller's object as well.
            switch (this.GetContentType())
            {
                case FIELD_CONTENT_TYPE.FCT_RECOGDATA:
                    {
                        m_rBinField = rBinField;
                    }
                    break;
                case FIELD_CONTENT_TYPE.FCT_RECOGDATA_ADDR:
                    {
                        m_rBinField = rBinField;
                    }
                    break;
                default:
                    break;
            }
        }

        public WCFieldCateID GetCateID()
        {
            // This is the instance form of GetCateID(WCFieldID), dividing the packed ID by 16.
            return (WCFieldCateID)((ulong)m_nID / 16);
        }
        public int GetSeq()
        {
            // This is the sequence within the category, from 0 to 15.
            return (int)m_nID % 16;
        }
    }


    #region Category
    /// <summary>
    /// This is a plain holder of string properties that describe a category node: its ID, name,
    /// tree path and parent ID.
    /// </summary>
    public class CategoryX
        {
            public string CategoryID { get; set; }
            public string CategoryName { get; set; }
            public string CategoryTreePath { get; set; }
            public string ParentID { get; set; }
            public CategoryX()
            {
            }
        }
#endregion


    public class WCIndex
    {
        /// <summary>
        /// One is returned for every index type; the argument is not read.
        /// </summary>
        public uint GetIndexCount( INDEX_TYPE IT)
        {
            return 1;
        }

        #region Hardcode Table
      
        /// <summary>
        /// This holds 36 codes: the lowercase letters a to z in order, then the digits 0 to 9.
        /// </summary>
        static ushort[] HANYIN_TABLE = new ushort []
	    {
		    (ushort)'a', (ushort)'b', (ushort)'c', (ushort)'d', (ushort)'e',(ushort)'f', 
            (ushort)'g', (ushort)'h', (ushort)'i', (ushort)'j', (ushort)'k',(ushort)'l', 
            (ushort)'m', (ushort)'n', (ushort)'o', (ushort)'p', (ushort)'q',(ushort)'r',
            (ushort)'s', (ushort)'t', (ushort)'u', (ushort)'v', (ushort)'w',(ushort)'x', 
		    (ushort)'y', (ushort)'z', (ushort)'0', (ushort)'1', (ushort)'2',(ushort)'3', 
            (ushort)'4', (ushort)'5', (ushort)'6', (ushort)'7', (ushort)'8',(ushort)'9',
	    };
	    // JAMO 韩语音索引
	    static ushort[] JAMO_TABLE = new ushort []
	    {
		    0x3131, 0x3132, 0x3134, 0x3137, 0x3138, 0x3139, 0x3141, 0x3142,
		    0x3143, 0x3145, 0x3146, 0x3147, 0x3148, 0x3149, 0x314a, 0x314b, 
            0x314c, 0x314d, 0x314e,
	    };
	    // 异体字-注音索引
	    static ushort[] ZHUYIN_TABLE = new ushort []
	    {
		    0x3105, 0x3106, 0x3107, 0x3108, 0x3109, 0x310a, 0x310b, 0x310c,
		    0x310d, 0x310e, 0x310f, 0x3110, 0x3111, 0x3112, 0x3113, 0x3114, 
            0x3115, 0x3116, 0x3117, 0x3118, 0x3119,	0x311a,	0x311b,	0x311c,
		    0x311d, 0x311e, 0x311f, 0x3120,	0x3121,	0x3122,	0x3123,	0x3124,	
            0x3125, 0x3126,	0x3127,	0x3128,	0x3129
	    };

#endregion
    }

    #region UserDefine
    /// <summary>
    /// This describes a user-defined field label: which field ID it names, its display name, what
    /// it is used for, an optional key, and a temporary flag that changes how the default name is
    /// looked up.
    /// </summary>
    public class WCUserDefine
    {
        WCFieldID m_nFieldID;
        string m_strName;
        bool m_bTemp;
        WCUDUserfor m_eUserfor;
        string m_strKey;  //比如对于texttospeech 是BCP47 codes zh-CN, eg.
        /// <summary>
        /// The temporary flag starts false, so ToString falls back to the field name lookup with
        /// the flag set to true.
        /// </summary>
        public WCUserDefine()
        {
            IsTemp = false;
        }
        public WCFieldID FieldID
        {
            get
            {
                return m_nFieldID;
            }
            set
            {
                m_nFieldID = value;
            }
        }
        public bool IsTemp
        {
            get
            {
                return m_bTemp;
            }
            set
            {
                m_bTemp = value;
            }
        }
           public string Key
        {
            get
            {
                return m_strKey;
            }
               set
               {
                   m_strKey = value;
            }
        }
        public string Name
        {
            get
            {
                return m_strName;
            }
            set
            {
                m_strName = value;
            }
        }
        public WCUDUserfor UserFor
        {
            get
            {
                return m_eUserfor;
            }
            set
            {
                m_eUserfor = value;
            }

        }
        /// <summary>
        /// An empty or null name fails first with VUFNAMEEMPTY. Text-to-speech and translation uses
        /// also need a non-empty key, otherwise VUFKEYEMPTY. For example, name "A", key null and
        /// UD_TEXTTOSPEECH give VUFKEYEMPTY, while the same with another use gives VUFSUCCESS.
        /// </summary>
        static public ValidateUsefor CheckValidate(string strName, string strKey,WCUDUserfor usfor)
        {
            if (strName != null && strName.Length > 0)
            {
                switch (usfor)
                {
                    case WCUDUserfor.UD_TEXTTOSPEECH:
                    case WCUDUserfor.UD_TRANSLATEION:
                        {
                            if (strKey == null || strKey.Length <= 0)
                            {
                                 return ValidateUsefor.VUFKEYEMPTY;
                            }
                        }
                        break;
                }
            }
            else
            {
                 return ValidateUsefor.VUFNAMEEMPTY;
            }
            return ValidateUsefor.VUFSUCCESS;   
        }
        public WCUserDefine Clone()
        {
            // All five fields are copied into a new instance; the strings are shared, which is
            // harmless since strings are immutable.
            WCUserDefine ud = new WCUserDefine();
            ud.FieldID = m_nFieldID;
            ud.Name = m_strName;
            ud.UserFor = m_eUserfor;
            ud.Key = m_strKey;
            ud.IsTemp = m_bTemp;

            return ud;
        }
        public bool IsValidate()
        {
            // Only the name is checked here; the key rule of CheckValidate is not applied.
            if(m_strName != null && m_strName.Length >0)
            {
                return true;
            }

            return false;
        }
        public override string ToString()
        {
            // An explicit name wins. Otherwise the localized field name is looked up, passing
            // false for temporary labels and true for all others.
            if ( IsValidate())
            {
                return m_strName;
            }
            if (m_bTemp == true)
            {
                return XGlobalStorage.GetGlobalX().DisplayCard.FieldName(m_nFieldID, false);
            }
            
            return XGlobalStorage.GetGlobalX().DisplayCard.FieldName(m_nFieldID, true);
        }
        public void Update(WCUserDefine other)
        {
            // The other label is validated first, and nothing is copied when it fails, so the
            // exception leaves this instance unchanged. IsTemp is not taken from the other label.
            if (WCUserDefine.CheckValidate(other.Name, other.Key, other.UserFor) == ValidateUsefor.VUFSUCCESS )
            {
                FieldID = other.FieldID;
                Name = other.Name;
                UserFor = other.UserFor;
                Key = other.Key;
            }
            else
            {
                throw new System.Exception("not validate update fail");
            }
        }
        /// <summary>
        /// This assigns without any validation and leaves FieldID and IsTemp unchanged.
        /// </summary>
        public void Update(string strName, string strKey, WCUDUserfor userfor)
        {
            Key = strKey;
            Name = strName;
            UserFor = userfor;
        }
    }
    #endregion



    #region CharSet




    /// <summary>
    /// This pairs a display name with a recognition charset value. ToString returns Name, which may
    /// be null, so the charset shows by name in lists.
    /// </summary>
    public class WSCharSet
    {
        public string Name
        {
            get;
            set;
        }
        //单片机中的值
        public WRECOG_CharSet uID;
        public override string ToString()
        {
            return Name;
        }
    }
    #endregion
}
