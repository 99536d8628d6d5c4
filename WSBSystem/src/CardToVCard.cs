/*
 * The vCard 3.0 record of one card, as CardToZIPFileDlg writes it for each card it exports: moved
 * out of the window so that exports with no window (the data exchange) write the same records.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using MiriVio;
using WSBUtility;

namespace WSBSystem
{
    public class CardToVCard
    {
        /// <summary>
        /// Charset name inserted into every CHARSET parameter.
        /// </summary>
        public string m_strEncoding = "";
        /// <summary>
        /// Writes one vCard 3.0 record to writeFile property by property, skipping empty values;
        /// every text property carries CHARSET set to m_strEncoding, which DoWork must assign
        /// before the call. Any exception is logged and returns false, leaving the lines already
        /// written in the file without END:VCARD.
        /// </summary>
        public bool WriteaCard(ref TextWriter writeFile, WSCard aCard)
        {
            try
            {
                writeFile.WriteLine("BEGIN:VCARD");
                //vCard version 3.0
                writeFile.WriteLine("VERSION:3.0");
                string szLine = "";
                string sz = "";

                // Only the first name entry is exported; FN holds the display name and N holds
                // last, first, middle, prefix and suffix separated by semicolons, each passed
                // through PreCheckField, which quotes values containing commas.
                if (aCard.Name.Count > 0)
                {
                    szLine = "FN;CHARSET=" + m_strEncoding + ":" + PreCheckField(aCard.Name[0].Name);
                    writeFile.WriteLine(szLine);
                    szLine = "N;CHARSET=" + m_strEncoding + ":" + PreCheckField(aCard.Name[0].LastName) + ";" + PreCheckField(aCard.Name[0].FirstName) + ";" + PreCheckField(aCard.Name[0].MiddleName) + ";" + PreCheckField(aCard.Name[0].Prefix) + ";" + PreCheckField(aCard.Name[0].Suffix);
                    writeFile.WriteLine(szLine);
                }

                if (!String.IsNullOrEmpty(aCard.NickName))
                {
                    szLine = "NICKNAME;CHARSET=" + m_strEncoding + ":" + PreCheckField(aCard.NickName);
                    writeFile.WriteLine(szLine);
                }

                // Each numbered group assumes its enum values run consecutively from _1 to the
                // last slot. Slots are read in order and the loop stops at the first empty one, so
                // with slots 1 and 3 filled and slot 2 empty only slot 1 is written; every
                // numbered loop below follows the same rule.
                for (int i = (int)WCFieldID.Office_Email1; i <= (int)WCFieldID.Office_Email6; i++)
                {
                    sz = aCard.GetFieldString((WCFieldID)i);

                    if (!String.IsNullOrEmpty(sz))
                    {
                        // Unlike the name parts, these values are written as they are, not through
                        // PreCheckField.
                        szLine = "EMAIL;TYPE=WORK;CHARSET=" + m_strEncoding + ":" + sz;
                        writeFile.WriteLine(szLine);
                        szLine = "";
                    }
                    else
                    {
                        break;
                    }
                }
                for (int i = (int)WCFieldID.Home_Email1; i <= (int)WCFieldID.Home_Email6; i++)
                {
                    sz = aCard.GetFieldString((WCFieldID)i);
                    if (!String.IsNullOrEmpty(sz))
                    {
                        szLine = "EMAIL;TYPE=HOME;CHARSET=" + m_strEncoding + ":" + sz;
                        writeFile.WriteLine(szLine);
                        szLine = "";
                    }
                    else
                    {
                        break;
                    }
                }
                for (int i = (int)WCFieldID.Other_Email1; i <= (int)WCFieldID.Other_Email6; i++)
                {
                    sz = aCard.GetFieldString((WCFieldID)i);
                    if (!String.IsNullOrEmpty(sz))
                    {
                        szLine = "EMAIL;CHARSET=" + m_strEncoding + ":" + sz;
                        writeFile.WriteLine(szLine);
                        szLine = "";
                    }
                    else
                    {
                        break;
                    }
                }

                for (int i = (int)WCFieldID.Office_TEL1; i <= (int)WCFieldID.Office_TEL8; i++)
                {
                    sz = aCard.GetFieldString((WCFieldID)i);
                    if (!String.IsNullOrEmpty(sz))
                    {
                        szLine = "TEL;TYPE=WORK;CHARSET=" + m_strEncoding + ":" + sz;
                        writeFile.WriteLine(szLine);
                        szLine = "";
                    }
                    else
                    {
                        break;
                    }
                }

                // The single company phone is written as TYPE=MAIN outside the loops, so it
                // appears between the office and home numbers.
                sz = aCard.GetFieldString(WCFieldID.Company_Main_TEL1);
                if (!String.IsNullOrEmpty(sz))
                {
                    szLine = "TEL;TYPE=MAIN;CHARSET=" + m_strEncoding + ":" + sz;
                    writeFile.WriteLine(szLine);
                    szLine = "";
                }

                for (int i = (int)WCFieldID.Home_TEL1; i <= (int)WCFieldID.Home_TEL8; i++)
                {
                    sz = aCard.GetFieldString((WCFieldID)i);
                    if (!String.IsNullOrEmpty(sz))
                    {
                        szLine = "TEL;TYPE=HOME;CHARSET=" + m_strEncoding + ":" + sz;
                        writeFile.WriteLine(szLine);
                        szLine = "";
                    }
                    else
                    {
                        break;
                    }
                }

                for (int i = (int)WCFieldID.Mobile1; i <= (int)WCFieldID.Mobile8; i++)
                {
                    sz = aCard.GetFieldString((WCFieldID)i);
                    if (!String.IsNullOrEmpty(sz))
                    {
                        szLine = "TEL;TYPE=CELL;CHARSET=" + m_strEncoding + ":" + sz;
                        writeFile.WriteLine(szLine);
                        szLine = "";
                    }
                    else
                    {
                        break;
                    }
                }

                for (int i = (int)WCFieldID.Pager1; i <= (int)WCFieldID.Pager8; i++)
                {
                    sz = aCard.GetFieldString((WCFieldID)i);
                    if (!String.IsNullOrEmpty(sz))
                    {
                        szLine = "TEL;TYPE=PAGER;CHARSET=" + m_strEncoding + ":" + sz;
                        writeFile.WriteLine(szLine);
                        szLine = "";
                    }
                    else
                    {
                        break;
                    }
                }

                for (int i = (int)WCFieldID.Office_FAX1; i <= (int)WCFieldID.Office_FAX8; i++)
                {
                    sz = aCard.GetFieldString((WCFieldID)i);
                    if (!String.IsNullOrEmpty(sz))
                    {
                        szLine = "TEL;TYPE=FAX;CHARSET=" + m_strEncoding + ":" + sz;
                        writeFile.WriteLine(szLine);
                        szLine = "";
                    }
                    else
                    {
                        break;
                    }
                }

                // This range spans several enum values, all written with TYPE=VOICE, and it also
                // stops at the first empty one.
                for (int i = (int)WCFieldID.Other_TEL1; i <= (int)WCFieldID.Other_TEL16; i++)
                {
                    sz = aCard.GetFieldString((WCFieldID)i);
                    if (!String.IsNullOrEmpty(sz))
                    {
                        szLine = "TEL;TYPE=VOICE;CHARSET=" + m_strEncoding + ":" + sz;
                        writeFile.WriteLine(szLine);
                        szLine = "";
                    }
                    else
                    {
                        break;
                    }
                }

                // Only the first organization entry is used; Company becomes ORG and Position
                // becomes TITLE, each written only when non-empty.
                if (aCard.Organization != null)
                {
                    if (aCard.Organization.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(aCard.Organization[0].Company))
                        {
                            szLine = "ORG;CHARSET=" + m_strEncoding + ":" + aCard.Organization[0].Company;
                            writeFile.WriteLine(szLine);
                        }
                        if (!string.IsNullOrEmpty(aCard.Organization[0].Position))
                        {
                            szLine = "TITLE;CHARSET=" + m_strEncoding + ":" + aCard.Organization[0].Position;
                            writeFile.WriteLine(szLine);
                        }
                        szLine = "";
                    }
                }


                // A non-null field is enough to emit a line; its binary info must be an address
                // object, otherwise the cast throws and the outer catch ends this card.
                for (int i = (int)WCFieldID.Office_Address1; i <= (int)WCFieldID.Office_Address6; i++)
                {
                    WSField pfield = aCard.Field((WCFieldID)i);
                    if (pfield != null)
                    {
                        // The two leading semicolons leave the post office box and extended
                        // address empty, then street, city, state, zip and country fill the
                        // remaining ADR components in order.
                        szLine = "ADR;TYPE=WORK;CHARSET=" + m_strEncoding + ":" +
                            ";;" +
                            pfield.GetBinInfo().Street + ";" +
                            pfield.GetBinInfo().city + ";" +
                            pfield.GetBinInfo().state + ";" +
                            pfield.GetBinInfo().zip + ";" +
                            pfield.GetBinInfo().country;
                        writeFile.WriteLine(szLine);
                        szLine = "";
                    }
                    else
                    {
                        break;
                    }
                }

                // Home and other addresses repeat the work pattern, differing only in the TYPE
                // parameter, which other addresses omit.
                for (int i = (int)WCFieldID.Home_Address1; i <= (int)WCFieldID.Home_Address6; i++)
                {
                    WSField pfield = aCard.Field((WCFieldID)i);
                    if (pfield != null)
                    {
                        szLine = "ADR;TYPE=HOME;CHARSET=" + m_strEncoding + ":" +
                            ";;" +
                            pfield.GetBinInfo().Street + ";" +
                            pfield.GetBinInfo().city + ";" +
                            pfield.GetBinInfo().state + ";" +
                            pfield.GetBinInfo().zip + ";" +
                            pfield.GetBinInfo().country;
                        writeFile.WriteLine(szLine);
                        szLine = "";
                    }
                    else
                    {
                        break;
                    }
                }

                for (int i = (int)WCFieldID.Other_Address1; i <= (int)WCFieldID.Other_Address6; i++)
                {
                    WSField pfield = aCard.Field((WCFieldID)i);
                    if (pfield != null)
                    {
                        szLine = "ADR;CHARSET=" + m_strEncoding + ":" +
                            ";;" +
                            pfield.GetBinInfo().Street + ";" +
                            pfield.GetBinInfo().city + ";" +
                            pfield.GetBinInfo().state + ";" +
                            pfield.GetBinInfo().zip + ";" +
                            pfield.GetBinInfo().country;
                        writeFile.WriteLine(szLine);
                        szLine = "";
                    }
                    else
                    {
                        break;
                    }
                }


                // Web addresses follow the same first-gap rule in the order work, home, then the
                // company list with no TYPE.
                for (int i = (int)WCFieldID.Office_Web1; i <= (int)WCFieldID.Office_Web6; i++)
                {
                    sz = aCard.GetFieldString((WCFieldID)i);

                    if (!String.IsNullOrEmpty(sz))
                    {
                        szLine = "URL;TYPE=WORK;CHARSET=" + m_strEncoding + ":" + sz;
                        writeFile.WriteLine(szLine);
                        szLine = "";
                    }
                    else
                    {
                        break;
                    }
                }
                for (int i = (int)WCFieldID.Home_Web1; i <= (int)WCFieldID.Home_Web6; i++)
                {
                    sz = aCard.GetFieldString((WCFieldID)i);
                    if (!String.IsNullOrEmpty(sz))
                    {
                        szLine = "URL;TYPE=HOME;CHARSET=" + m_strEncoding + ":" + sz;
                        writeFile.WriteLine(szLine);
                        szLine = "";
                    }
                    else
                    {
                        break;
                    }
                }

                for (int i = (int)WCFieldID.Other_Web1; i <= (int)WCFieldID.Other_Web6; i++)
                {
                    sz = aCard.GetFieldString((WCFieldID)i);
                    if (!String.IsNullOrEmpty(sz))
                    {
                        szLine = "URL;CHARSET=" + m_strEncoding + ":" + sz;
                        writeFile.WriteLine(szLine);
                        szLine = "";
                    }
                    else
                    {
                        break;
                    }
                }

                // BDAY carries no CHARSET; the field's DateTime is formatted as yyyy-MM-dd with no
                // time part.
                DateTime dt = new DateTime();
                WSField field = aCard.GetField(WCFieldID.Birthday);
                if (field != null)
                {
                    dt = field.ToDateTimeValue();
                    sz = String.Format("{0:yyyy-MM-dd}", dt);
                    szLine = "BDAY:" + sz;
                    writeFile.WriteLine(szLine);
                    szLine = "";
                }
                sz = aCard.GetFieldString(WCFieldID.Note);
                if (!String.IsNullOrEmpty(sz))
                {
                    szLine = "NOTE;CHARSET=" + m_strEncoding + ":" + sz;
                    writeFile.WriteLine(szLine);
                    szLine = "";
                }

                // Messenger identifiers go out as X- extension properties, each only when its
                // field is non-empty.
                sz = aCard.GetFieldString(WCFieldID.Skype1);
                if (!String.IsNullOrEmpty(sz))
                {
                    szLine = "X-SKYPE;CHARSET=" + m_strEncoding + ":" + sz;
                    writeFile.WriteLine(szLine);
                    szLine = "";
                }
                sz = aCard.GetFieldString(WCFieldID.QQ1);
                if (!String.IsNullOrEmpty(sz))
                {
                    szLine = "X-QQ;CHARSET=" + m_strEncoding + ":" + sz;
                    writeFile.WriteLine(szLine);
                    szLine = "";
                }
                sz = aCard.GetFieldString(WCFieldID.YahooMessage1);
                if (!String.IsNullOrEmpty(sz))
                {
                    szLine = "X-YAHOO;CHARSET=" + m_strEncoding + ":" + sz;
                    writeFile.WriteLine(szLine);
                    szLine = "";
                }
                sz = aCard.GetFieldString(WCFieldID.Msn1);
                if (!String.IsNullOrEmpty(sz))
                {
                    szLine = "X-MSN;CHARSET=" + m_strEncoding + ":" + sz;
                    writeFile.WriteLine(szLine);
                    szLine = "";
                }
                sz = aCard.GetFieldString(WCFieldID.Jabber1);
                if (!String.IsNullOrEmpty(sz))
                {
                    szLine = "X-JABBER;CHARSET=" + m_strEncoding + ":" + sz;
                    writeFile.WriteLine(szLine);
                    szLine = "";
                }
                sz = aCard.GetFieldString(WCFieldID.Google_Talk1);
                if (!String.IsNullOrEmpty(sz))
                {
                    szLine = "X-GTALK;CHARSET=" + m_strEncoding + ":" + sz;
                    writeFile.WriteLine(szLine);
                    szLine = "";
                }
                sz = aCard.GetFieldString(WCFieldID.ICQ1);
                if (!String.IsNullOrEmpty(sz))
                {
                    szLine = "X-ICQ;CHARSET=" + m_strEncoding + ":" + sz;
                    writeFile.WriteLine(szLine);
                    szLine = "";
                }
                sz = aCard.GetFieldString(WCFieldID.AIM1);
                if (!String.IsNullOrEmpty(sz))
                {
                    szLine = "X-AIM;CHARSET=" + m_strEncoding + ":" + sz;
                    writeFile.WriteLine(szLine);
                    szLine = "";
                }

                //Category ==> Group
                if (aCard.Category != null)
                {
                    // Category IDs are resolved through the current project's tree for the default
                    // label and joined with commas; if that tree cannot be loaded, the CATEGORIES
                    // line is still written with an empty value.
                    if (aCard.Category.Count > 0)
                    {
                        sz = "";
                        WCSQLDB.WCTreeView categoryTreeType = null;
                        WSSystem.GetSystem().GetDB().GetDBTree(
                            WSSystem.GetSystem().GetCurrProject().DBID,
                            (int)WSSystem.GetSystem().GetDefaultLabel(), out categoryTreeType);
                        if (categoryTreeType != null)
                        {
                            for (int i = 0; i < aCard.Category.Count; i++)
                            {
                                if (!String.IsNullOrEmpty(sz))
                                    sz += ",";
                                sz += categoryTreeType.GetRootCategoryName(aCard.Category[i].ID);
                            }
                        }
                        szLine = "CATEGORIES;CHARSET=" + m_strEncoding + ":" + sz;
                        writeFile.WriteLine(szLine);
                        szLine = "";
                    }
                }

                //Logo
                if (!string.IsNullOrEmpty(aCard.Logo))
                {
                    // Loads the logo from its file path; a missing or unreadable file throws and
                    // ends the card through the catch.
                    System.Drawing.Image imgBasic = System.Drawing.Image.FromFile(aCard.Logo);
                    string jpg = ImageToBase64(imgBasic);

                    // The whole base64 text goes on one line with no folding.
                    szLine = "PHOTO;TYPE=" + "JPEG" + ";ENCODING=BASE64" + ":" + jpg;
                    writeFile.WriteLine(szLine);
                    szLine = "";
                }

                // END:VCARD closes the record, and the blank line after it separates records.
                writeFile.WriteLine("END:VCARD");
                writeFile.WriteLine("");
                return true;
            }
            catch (Exception exp)
            {
                // The log entry joins the location tag and the message with no separator between
                // them.
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR,
                    "vCardExport.WriteaCard" + exp.Message);
                return false;
            }

        }


        /// <summary>
        /// Returns an empty string for null or empty input; otherwise it copies the value and, when
        /// the value contains a comma, wraps the whole result in double quotes, so Doe, J becomes
        /// "Doe, J".
        /// </summary>
        private string PreCheckField(string str)
        {

            string retstr = "";
            if (!string.IsNullOrEmpty(str))
            {
                bool bsign = false;
                foreach (char s in str)
                {
                    if (s == '"')
                    {
                        retstr += "\"" + s + "\"";
                    }
                    if (s == ',') bsign = true;
                    retstr += s;
                }
                if (bsign)
                {
                    retstr = '"' + retstr + '"';
                }
            }
            return retstr;
        }

        /// <summary>
        /// Re-encodes the image in the format detected by GetImageFormat and returns its bytes as
        /// one base64 string without line breaks.
        /// </summary>
        string ImageToBase64(System.Drawing.Image image)
        {
            MemoryStream ms = new MemoryStream();
            ImageFormat imgf = GetImageFormat(image);
            image.Save(ms, imgf);
            byte[] arr2 = ms.ToArray();

            // Base64 produces 4 characters for every 3 bytes, so a 30,000-byte image becomes a
            // 40,000-character line.
            string strRes = Convert.ToBase64String(arr2);

            return strRes;
        }
        /// <summary>
        /// Compares the image's RawFormat with each known format in turn and returns the first
        /// match; a format that matches none of them falls through to Wmf.
        /// </summary>
        static ImageFormat GetImageFormat(System.Drawing.Image img)
        {
            if (img.RawFormat.Equals(ImageFormat.Jpeg))
                return ImageFormat.Jpeg;

            if (img.RawFormat.Equals(ImageFormat.Bmp))
                return ImageFormat.Bmp;

            if (img.RawFormat.Equals(ImageFormat.Png))
                return ImageFormat.Png;

            if (img.RawFormat.Equals(ImageFormat.Emf))
                return ImageFormat.Emf;

            if (img.RawFormat.Equals(ImageFormat.Exif))
                return ImageFormat.Exif;

            if (img.RawFormat.Equals(ImageFormat.Gif))
                return ImageFormat.Gif;

            if (img.RawFormat.Equals(ImageFormat.Icon))
                return ImageFormat.Icon;

            if (img.RawFormat.Equals(ImageFormat.MemoryBmp))
                return ImageFormat.MemoryBmp;

            if (img.RawFormat.Equals(ImageFormat.Tiff))
                return ImageFormat.Tiff;

            else
                return ImageFormat.Wmf;
        }
    }
}
