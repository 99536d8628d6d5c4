/*
 * Holds a rectangle, a numeric ID and a CARDSIDE value on top of the address parts it inherits,
 * and moves all of that state in and out of two formats. GetObjectData and the matching
 * constructor serve .NET binary serialization through named values. GetSerialString packs the same
 * state into a tagged binary record and returns it as uppercase hex text. RestorefromSerialString
 * parses such text back into this instance. The record is a 6-byte header followed by
 * tag/length/value entries keyed by SERIALTYPE, and FillString and GetStringLength write and size
 * its string entries.
 */
using System;
using System.Text;

namespace MiriVio
{
    [Serializable]
    public class WSBinField : WXAddressObject, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Null means no rectangle. GetSerialString then leaves out the rectangle entry and its 20
        /// bytes, and ClearRect returns to this state.
        /// </summary>
        WSRect           m_rect          = null;
        /// <summary>
        /// Written as 8 bytes by GetSerialString. IsBelongAddress casts it to WCFieldID to decide
        /// its category.
        /// </summary>
        public ulong     WCID            { get; set; }
        /// <summary>
        /// CS_NOLINK is both the starting value and the value ClearRect restores.
        /// </summary>
        CARDSIDE         m_cardSide      = CARDSIDE.CS_NOLINK;

        /// <summary>
        /// Saves this class's three fields and the inherited address state under fixed names. The
        /// names must match those read by the deserialization constructor, but their order does not
        /// matter. strCountry is saved directly rather than through the country property.
        /// </summary>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext sc) {
            info.AddValue("m_rect", m_rect);
            info.AddValue("WCID", WCID);
            info.AddValue("m_cardSide", m_cardSide);
            info.AddValue("Street", Street);
            info.AddValue("city", city);
            info.AddValue("state", state);
            info.AddValue("zip", zip);
            info.AddValue("Fmt", Fmt);
            info.AddValue("m_RegCharset", m_RegCharset);
            info.AddValue("strCountry", strCountry);
            info.AddValue("strCountryCode", strCountryCode);
        }

        public WSBinField() { }
        /// <summary>
        /// Rebuilds an instance from the names written by GetObjectData. Fields are assigned
        /// directly, so the country setter's lookup in the global country table does not run and
        /// the saved country text is kept as it was. The base constructor still runs first and sets
        /// Fmt, which is then overwritten here.
        /// </summary>
        public WSBinField(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt) {
            m_rect = (WSRect)info.GetValue("m_rect", typeof(WSRect));
            WCID = (ulong)info.GetValue("WCID", typeof(ulong));
            m_cardSide = (CARDSIDE)info.GetValue("m_cardSide", typeof(CARDSIDE));
            Street = (string)info.GetValue("Street", typeof(string));
            city = (string)info.GetValue("city", typeof(string));
            state = (string)info.GetValue("state", typeof(string));
            zip = (string)info.GetValue("zip", typeof(string));
            strCountry = (string)info.GetValue("strCountry", typeof(string));
            strCountryCode = (string)info.GetValue("strCountryCode", typeof(string));
            m_RegCharset = (WRECOG_CharSet)info.GetValue("m_RegCharset", typeof(WRECOG_CharSet));
            Fmt = (ADDR_FMT)info.GetValue("Fmt", typeof(ADDR_FMT));
        }

        /// <summary>
        /// Drops the rectangle and resets the side, leaving WCID and the address untouched.
        /// </summary>
        public void ClearRect() {
            m_rect = null;
            m_cardSide = CARDSIDE.CS_NOLINK;
        }

        /// <summary>
        /// Parses text from GetSerialString into this instance and returns true. It returns false
        /// before assigning anything when the text is null, empty or of odd length, or has the
        /// wrong header or version. Entries found are assigned over current values, while members
        /// with no entry keep theirs, so an existing rectangle stays when the text has no rectangle
        /// entry.
        /// </summary>
        public bool RestorefromSerialString(string strSerial) {
            if (string.IsNullOrEmpty(strSerial)) {
                return false;
            }

            if (strSerial.Length % 2 != 0) {
                return false;
            }

            // Each pair of hex digits becomes one byte, e.g. "DAAD" gives bytes 0xDA, 0xAD. A pair
            // that is not hex makes Convert.ToByte throw a FormatException rather than return
            // false.
            int nLength = strSerial.Length / 2;
            byte[] byBuf = new byte[nLength];
            for (int i = 0; i < nLength; i++) {
                byBuf[i] = Convert.ToByte(strSerial.Substring(i * 2, 2), 16);
            }

            int nPos = 0;

            // BitConverter reads in the machine's byte order, the same order GetSerialString wrote
            // in, so bytes DA AD read back as 0xADDA on a little-endian machine.
            ushort  usHeader = (ushort)BitConverter.ToInt16(byBuf, nPos);
            nPos = nPos + 2;
            if (usHeader != 0xadda) {
                return false;
            }

            // Only the first of the four version bytes is compared. The next statement skips all
            // four, so the first entry tag starts at offset 6.
            uint uiVersion = Convert.ToUInt32(byBuf[nPos]);
            nPos = nPos + 4;
            if (uiVersion != 1) {
                return false;
            }

            // Each entry is a 2-byte tag, a 2-byte length and a value. Entries may come in any
            // order, and a later entry with the same tag overwrites an earlier one.
            while (nPos < nLength) {
                SERIALTYPE sr = (SERIALTYPE)BitConverter.ToUInt16(byBuf, nPos);
                nPos = nPos + 2;
                switch (sr) {
                    case SERIALTYPE.ST_RECT: {
                        if (m_rect == null) {
                            m_rect = new WSRect();
                        }
                        // The rectangle is read as four 4-byte values in the order left, right,
                        // top, bottom, matching GetSerialString. The stored length is read only to
                        // step past it.
                        ushort NowLength = BitConverter.ToUInt16(byBuf, nPos); nPos = nPos + 2;
                        m_rect.left = (int)BitConverter.ToUInt32(byBuf, nPos); nPos = nPos + 4;
                        m_rect.right = (int)BitConverter.ToUInt32(byBuf, nPos); nPos = nPos + 4;
                        m_rect.top = (int)BitConverter.ToUInt32(byBuf, nPos); nPos = nPos + 4;
                        m_rect.bottom = (int)BitConverter.ToUInt32(byBuf, nPos); nPos = nPos + 4;
                    }
                    break;
                    case SERIALTYPE.ST_WCID: {
                        ushort NowLength = BitConverter.ToUInt16(byBuf, nPos); nPos = nPos + 2;
                        WCID = BitConverter.ToUInt64(byBuf, nPos); nPos = nPos + 8;
                    }
                    break;
                    case SERIALTYPE.ST_CARDSIDE: {
                        ushort NowLength = BitConverter.ToUInt16(byBuf, nPos); nPos = nPos + 2;
                        m_cardSide = (CARDSIDE)BitConverter.ToUInt16(byBuf, nPos); nPos = nPos + 2;                       
                    }
                    break;
                    case SERIALTYPE.ST_STREET: {
                        ushort NowLength = BitConverter.ToUInt16(byBuf, nPos); nPos = nPos + 2;
                        // The length is a byte count of UTF-16 little-endian text, so a
                        // two-character street carries 4.
                        Street = System.Text.Encoding.Unicode.GetString(byBuf, nPos, NowLength); nPos = nPos + NowLength;
                    }
                    break;
                    case SERIALTYPE.ST_CITY: {
                        ushort NowLength = BitConverter.ToUInt16(byBuf, nPos); nPos = nPos + 2;
                        city = System.Text.Encoding.Unicode.GetString(byBuf, nPos, NowLength); nPos = nPos + NowLength;
                    }
                    break;
                    case SERIALTYPE.ST_STATE: {
                        ushort NowLength = BitConverter.ToUInt16(byBuf, nPos); nPos = nPos + 2;
                        state = System.Text.Encoding.Unicode.GetString(byBuf, nPos, NowLength); nPos = nPos + NowLength;
                    }
                    break;
                    case SERIALTYPE.ST_ZIP: {
                        ushort NowLength = BitConverter.ToUInt16(byBuf, nPos); nPos = nPos + 2;
                        zip = System.Text.Encoding.Unicode.GetString(byBuf, nPos, NowLength); nPos = nPos + NowLength;
                    }
                    break;
                    case SERIALTYPE.ST_COUNTRYCODE: {
                        ushort NowLength = BitConverter.ToUInt16(byBuf, nPos); nPos = nPos + 2;
                        strCountryCode = System.Text.Encoding.Unicode.GetString(byBuf, nPos, NowLength); nPos = nPos + NowLength;
                    }
                    break;

                    case SERIALTYPE.ST_COUNTRY: {
                        ushort NowLength = BitConverter.ToUInt16(byBuf, nPos); nPos = nPos + 2;
                        strCountry = System.Text.Encoding.Unicode.GetString(byBuf, nPos, NowLength); nPos = nPos + NowLength;
                    }
                    break;

                    case SERIALTYPE.ST_FMT: {
                        ushort NowLength = BitConverter.ToUInt16(byBuf, nPos); nPos = nPos + 2;
                        Fmt = (ADDR_FMT)BitConverter.ToUInt16(byBuf, nPos); nPos = nPos + 2;
                    }
                    break;

                    case SERIALTYPE.ST_REGCHARET: {
                        ushort NowLength = BitConverter.ToUInt16(byBuf, nPos); nPos = nPos + 2;
                        m_RegCharset = (WRECOG_CharSet)BitConverter.ToUInt16(byBuf, nPos); nPos = nPos + 2;
                    }
                    break;

                    // Tags not decoded here, including ST_NULL, are skipped by their stated length
                    // so that later entries can still be read.
                    default: {
                        ushort NowLength = BitConverter.ToUInt16(byBuf, nPos); nPos = nPos + 2;
                        nPos = nPos + NowLength;
                    }
                    break;
                }

            }
            return true;
        }

        /// <summary>
        /// These are the tag values, written to the stream as 16-bit numbers. Changing a number
        /// makes existing serial strings decode into the wrong member.
        /// </summary>
        public enum SERIALTYPE : int {
            ST_NULL = 0,
            ST_RECT = 1,
            ST_WCID = 2,
            ST_CARDSIDE = 3,
            ST_STREET = 4,
            ST_CITY = 5,
            ST_STATE = 6,
            ST_ZIP = 7,
            ST_FMT = 8,
            ST_REGCHARET = 9,
            ST_COUNTRY = 10,
            ST_COUNTRYCODE = 11,
        };

        /// <summary>
        /// Appends one string entry at nTargetPos and moves nTargetPos past it; null or empty
        /// strings write nothing. For "Ab" it writes the tag, length 4 and bytes 41 00 62 00, 8
        /// bytes in all. That is exactly what GetStringLength reports, so a buffer sized from it is
        /// filled without gaps.
        /// </summary>
        public static void FillString(string strField, SERIALTYPE nType, ref int nTargetPos,ref byte[] byBuf) {
            if (!string.IsNullOrEmpty(strField)) {
                ushort len = (ushort)System.Text.Encoding.Unicode.GetByteCount(strField);
                Buffer.BlockCopy(BitConverter.GetBytes((ushort)nType), 0, byBuf, nTargetPos, 2);
                nTargetPos = nTargetPos + 2;
                Buffer.BlockCopy(BitConverter.GetBytes(len), 0, byBuf, nTargetPos, 2);
                nTargetPos = nTargetPos + 2;
                Buffer.BlockCopy(System.Text.Encoding.Unicode.GetBytes(strField), 0, byBuf, nTargetPos, System.Text.Encoding.Unicode.GetByteCount(strField));
                nTargetPos = nTargetPos + System.Text.Encoding.Unicode.GetByteCount(strField);
            }
        }

        /// <summary>
        /// Gives the size of the entry FillString writes: 4 bytes of tag and length plus the UTF-16
        /// byte count, or 0 when FillString would skip the string.
        /// </summary>
        public static int GetStringLength(string strField) {
            if (!string.IsNullOrEmpty(strField)) {
                return System.Text.Encoding.Unicode.GetByteCount(strField) + 4;
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Builds the tagged record and returns it as uppercase hex, two characters per byte. The
        /// fixed 36 bytes cover the 6-byte header and the four entries that are always present:
        /// WCID 12, card side 6, format 6 and charset 6. A rectangle adds 4 plus 16. Every copy
        /// below goes into a buffer of exactly this computed size, so the writes must stay in step
        /// with it.
        /// </summary>
        public string GetSerialString() {
            byte[] byHeader = new byte[6];
            byHeader[0] = 0xad; byHeader[1] = 0xda;
            // 44506 is 0xADDA, the header RestorefromSerialString checks. This copy writes it over
            // bytes 0 and 1 in the machine's byte order.
            Buffer.BlockCopy(BitConverter.GetBytes((ushort)44506), 0, byHeader, 0, 2);
            // Writes version 1, the only version the reader accepts.
            Buffer.BlockCopy(BitConverter.GetBytes((uint)1), 0, byHeader, 2, 4);

            int nLength = 36;
            if (m_rect != null) {
                nLength += 20;
            }

            nLength += GetStringLength(Street);
            nLength += GetStringLength(city);
            nLength += GetStringLength(state);
            nLength += GetStringLength(zip);
            // The country property returns strCountry, so this sizes the same text that FillString
            // writes under the ST_COUNTRY tag.
            nLength += GetStringLength(country);
            nLength += GetStringLength(strCountryCode);
            byte[] byBuf = new byte[nLength];
            int nBufPos = 0;
            //Head
            Buffer.BlockCopy(byHeader, 0, byBuf, nBufPos, 6);
            nBufPos += 6;
            
            //Rect
            UInt16 length = 16;
            if (m_rect != null) {
                Buffer.BlockCopy(BitConverter.GetBytes((ushort)SERIALTYPE.ST_RECT), 0, byBuf, nBufPos, 2);
                nBufPos += 2;
                Buffer.BlockCopy(BitConverter.GetBytes(length), 0, byBuf, nBufPos, 2);
                nBufPos += 2;
                Buffer.BlockCopy(BitConverter.GetBytes((uint)m_rect.left), 0, byBuf, nBufPos, 4);
                nBufPos += 4;
                Buffer.BlockCopy(BitConverter.GetBytes((uint)m_rect.right), 0, byBuf, nBufPos, 4);
                nBufPos += 4;
                Buffer.BlockCopy(BitConverter.GetBytes((uint)m_rect.top), 0, byBuf, nBufPos, 4);
                nBufPos += 4;
                Buffer.BlockCopy(BitConverter.GetBytes((uint)m_rect.bottom), 0, byBuf, nBufPos, 4);
                nBufPos += 4;
            }

            //WCID
            length = 8;
            Buffer.BlockCopy(BitConverter.GetBytes((ushort)SERIALTYPE.ST_WCID), 0, byBuf, nBufPos, 2);
            nBufPos += 2;
            Buffer.BlockCopy(BitConverter.GetBytes(length), 0, byBuf, nBufPos, 2);
            nBufPos += 2;
            Buffer.BlockCopy(BitConverter.GetBytes(WCID), 0, byBuf, nBufPos, 8);
            nBufPos += 8;

            //CardSide
            length = 2;
            Buffer.BlockCopy(BitConverter.GetBytes((ushort)SERIALTYPE.ST_CARDSIDE), 0, byBuf, nBufPos, 2);
            nBufPos += 2;
            Buffer.BlockCopy(BitConverter.GetBytes(length), 0, byBuf, nBufPos, 2);
            nBufPos += 2;
            Buffer.BlockCopy(BitConverter.GetBytes((ushort)m_cardSide), 0, byBuf, nBufPos, 2);
            nBufPos += 2;

            //Addr Format
            length = 2;
            Buffer.BlockCopy(BitConverter.GetBytes((ushort)SERIALTYPE.ST_FMT), 0, byBuf, nBufPos, 2);
            nBufPos += 2;
            Buffer.BlockCopy(BitConverter.GetBytes(length), 0, byBuf, nBufPos, 2);
            nBufPos += 2;
            Buffer.BlockCopy(BitConverter.GetBytes((ushort)Fmt), 0, byBuf, nBufPos, 2);
            nBufPos += 2;

            //Reg CharSet
            length = 2;
            Buffer.BlockCopy(BitConverter.GetBytes((ushort)SERIALTYPE.ST_REGCHARET), 0, byBuf, nBufPos, 2);
            nBufPos += 2;
            Buffer.BlockCopy(BitConverter.GetBytes(length), 0, byBuf, nBufPos, 2);
            nBufPos += 2;
            Buffer.BlockCopy(BitConverter.GetBytes((ushort)m_RegCharset), 0, byBuf, nBufPos, 2);
            nBufPos += 2;

            FillString(Street, SERIALTYPE.ST_STREET, ref nBufPos, ref byBuf);
            FillString(city, SERIALTYPE.ST_CITY, ref nBufPos, ref byBuf);
            FillString(state, SERIALTYPE.ST_STATE, ref nBufPos, ref byBuf);
            FillString(zip, SERIALTYPE.ST_ZIP, ref nBufPos, ref byBuf);
            FillString(country, SERIALTYPE.ST_COUNTRY, ref nBufPos, ref byBuf);
            FillString(strCountryCode, SERIALTYPE.ST_COUNTRYCODE, ref nBufPos, ref byBuf);

            string strResult = "";
            // The text is twice the buffer length. A record with no rectangle and no strings is 36
            // bytes, or 72 hex characters.
            foreach (byte bytemp in byBuf) {
                strResult += string.Format("{0:X2}", bytemp);
            }
            return strResult;
        }

        public WSRect Rectangle {
            get {
                return m_rect;
            }
            set {
                m_rect = value;
            }
        }

        public CARDSIDE Side {
            get {
                return m_cardSide;
            }
            set {
                m_cardSide = value;
            }
        }

        public void AddCharByIdx(string strCand, WSRect rct) {
            WSChar waChar = new WSChar();
            waChar.m_rect = rct;
            waChar.m_strCand = strCand;
        }

        /// <summary>
        /// True when WSField.GetCateID, given WCID as a WCFieldID, returns the home, office or
        /// other address category.
        /// </summary>
        public bool IsBelongAddress() {
            if((WSField.GetCateID((WCFieldID)this.WCID) == WCFieldCateID.Home_Address) || 
                (WSField.GetCateID((WCFieldID)this.WCID) == WCFieldCateID.Office_Address) || 
                (WSField.GetCateID((WCFieldID)this.WCID) == WCFieldCateID.Other_Address)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses WXAddressObject.ToString, so the text is the address shaped by the global display
        /// rule, without the rectangle, side or ID.
        /// </summary>
        public override string ToString() {
            return base.ToString();
        }

        /// <summary>
        /// Builds diagnostic text with the rectangle (when set), the side and the ID. The address
        /// part is added only when IsValidate finds at least one non-null address part.
        /// </summary>
        public string ToDetailString() {
            string strOutput = "";
            if(Rectangle != null) {
                strOutput += "Rect=" + Rectangle.ToString();
            }
            strOutput += " Side =" + Side.ToString();
            strOutput += " ID=" + WCID.ToString();
            if(IsValidate()) {
                strOutput += " Address =" + base.ToDetailString();
            }
            return strOutput;
        }
    }
}
