/*
 * Copies one opened Google contact into a local card, section by section: names, custom fields,
 * organizations, flags stored in extended properties, phones, websites, e-mail, IM, postal
 * addresses, nickname, note, dates and categories, then the front, back and logo images. The
 * contact is found by URI in the editor's openedContacts, and the card arrives by ref and is
 * overwritten in place. Each multi-value section is first gathered into a temporary list, reusing
 * card fields that already carry the same field ID, and then replaces the whole section. Front and
 * back images are compared by ETag with values the caller passes in, and the refreshed ETags and
 * times go back out through the ref parameters. A network failure on the front image returns
 * before the back image and logo are touched.
 */
using Google.Contacts;
using Google.GData.Client;
using Google.GData.Contacts;
using Google.GData.Extensions;
using GoogleContactPlugin.GoogleContactInterface;
using static GoogleContactPlugin.GoogleContactImpl.PicasaAlbum;
using System;
using System.Collections.Generic;
using System.IO;
using MiriVio;
using WSBSystem;
using WSBUtility;

namespace GoogleContactPlugin.GoogleContactImpl
{
    internal partial class GoogleContactEditor : IGoogleContactEditor
    {
        /// <summary>
        /// Fills rCard from the opened contact whose URI is strURI. FrontEtag and BackEtag carry in
        /// the ETags of the images the card already holds and carry out the ETags of any image just
        /// stored. FrontTime and BackTime are set to the current time when that side's image is
        /// replaced. Returns GCR_FAIL when no opened contact matches, GCR_NETFAIL when an album
        /// image or the logo cannot be fetched, and GCR_SUCCESS otherwise. bWithGoogleCate is
        /// always set to false here.
        /// </summary>
        public GetContactRtn GetContactByCard(string strURI, ref WSCard rCard, ref Feed<Group> rGroup, string strAcnt, string strPw, ref bool bWithGoogleCate, ref string FrontEtag, ref string BackEtag, ref DateTime FrontTime, ref DateTime BackTime)
        {
            // Holds the result across the front and back image steps, so each step can end the
            // method early with GCR_NETFAIL.
            GetContactRtn gcr = GetContactRtn.GCR_SUCCESS;

            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Start To GetContactByCard Start");
            // A placeholder passed by ref to FindContact; when FindContact returns false, the card
            // is left untouched and GCR_FAIL is returned at once.
            GoogleContactPlugin.GoogleContactInterface.IGoogleContact _openedContact = new GoogleContact();

            if (!openedContacts.FindContact(strURI, ref _openedContact))
                return GetContactRtn.GCR_FAIL;
            bWithGoogleCate = false;
            // The GData entry that every section below reads from; the website step further down
            // also reorders and edits its Websites list.
            ContactEntry GD_Contact = _openedContact.GetContact().ContactEntry;
            // Pads the name list to four sets: one for the structured name and up to three extra
            // sets. Example: Count 1 gives i_Count 3, so three empty entries are added; with Count
            // 5, i_Count is negative and nothing is added.
            int i_Count = 4 - rCard.Name.Count;
            if (i_Count > 0)
            {
                for (int i = 0; i < i_Count; i++)
                {
                    rCard.Name.AddEmpty();
                }
            }

            // Index of the next name slot to write. Filled sets are packed toward the front, so no
            // empty set is left between two filled ones.
            int i_NameChanged = 0;
            // With no structured name on the Google side, slot 0 stays free for the first extra
            // set that has content.
            if (GD_Contact.Name != null)
            {
                rCard.Name[i_NameChanged].FirstName = GD_Contact.Name.GivenName;
                rCard.Name[i_NameChanged].FirstNamePhonetic = GD_Contact.Name.GivenNamePhonetics;
                rCard.Name[i_NameChanged].LastName = GD_Contact.Name.FamilyName;
                rCard.Name[i_NameChanged].LastNamePhonetic = GD_Contact.Name.FamilyNamePhonetics;
                rCard.Name[i_NameChanged].Prefix = GD_Contact.Name.NamePrefix;
                rCard.Name[i_NameChanged].Suffix = GD_Contact.Name.NameSuffix;
                rCard.Name[i_NameChanged].MiddleName = GD_Contact.Name.AdditionalName;
                i_NameChanged++;
            }

            // After the padding the loop visits sets 2, 3 and 4. Each extra set is stored as
            // user-defined fields whose keys carry the set number, e.g. "[fn3]" and "[ln3]" for
            // set 3.
            for (int i = 2; i <= Math.Min(4, rCard.Name.Count); i++)
            {
                string strTemp = "[fn" + i.ToString() + "]";
                string strFN = GetUserDefineField(GD_Contact, strTemp);
                strTemp = "[pfn" + i.ToString() + "]";
                string strPFN = GetUserDefineField(GD_Contact, strTemp);
                strTemp = "[ln" + i.ToString() + "]";
                string strLN = GetUserDefineField(GD_Contact, strTemp);
                strTemp = "[pln" + i.ToString() + "]";
                string strPLN = GetUserDefineField(GD_Contact, strTemp);
                strTemp = "[pf" + i.ToString() + "]";
                string strPrefix = GetUserDefineField(GD_Contact, strTemp);
                strTemp = "[sf" + i.ToString() + "]";
                string strSuffix = GetUserDefineField(GD_Contact, strTemp);
                strTemp = "[mn" + i.ToString() + "]";
                string strMiddle = GetUserDefineField(GD_Contact, strTemp);

                // A set is taken only when at least one of its seven parts is non-empty; an empty
                // set is skipped and later sets move up. Example: a structured name, an empty set
                // 2 and a set 3 with only a last name give slot 0 = structured name and slot 1 =
                // set 3, and i_NameChanged ends at 2.
                if (!(string.IsNullOrEmpty(strFN) && string.IsNullOrEmpty(strPFN) && string.IsNullOrEmpty(strLN)
                    && string.IsNullOrEmpty(strPLN) && string.IsNullOrEmpty(strPrefix) && string.IsNullOrEmpty(strSuffix) && string.IsNullOrEmpty(strMiddle)))
                {
                    rCard.Name[i_NameChanged].FirstName = strFN;
                    rCard.Name[i_NameChanged].FirstNamePhonetic = strPFN;
                    rCard.Name[i_NameChanged].LastName = strLN;
                    rCard.Name[i_NameChanged].LastNamePhonetic = strPLN;
                    rCard.Name[i_NameChanged].Prefix = strPrefix;
                    rCard.Name[i_NameChanged].Suffix = strSuffix;
                    rCard.Name[i_NameChanged].MiddleName = strMiddle;
                    i_NameChanged++;
                }
            }

            // Drops every slot past the last one filled, walking backward so the indices still to
            // be removed stay valid. With i_NameChanged 2 and Count 4, slots 3 and then 2 are
            // removed. With no name at all, the list ends empty.
            for (int i = rCard.Name.Count - 1; i >= i_NameChanged; i--)
            {
                rCard.Name.Remove(i);
            }

            string strSearch = null;

            int i_Count2 = 0;
            // Custom head/content pairs are rebuilt on every call, so entries that no longer exist
            // on the Google side vanish from the card.
            rCard.UserCustom.Clear();

            // Looks up "[ud1]" to "[ud16]". i_Count2 counts only the hits, so they are packed: if
            // only ud2 and ud9 exist, they become custom index 0 and index 1.
            for (int i = 0; i < 16; i++)
            {
                strSearch = "[ud" + (i + 1).ToString() + "]";
                string strTitle = null;
                string strContent = null;
                if (GetUserDefinestring(GD_Contact, strSearch, out strTitle, out strContent))
                {
                    MiriVio.WCFieldID fTitle = WSField.GetFieldID(WCFieldCateID.User_Custom_Head, i_Count2);
                    MiriVio.WCFieldID fContent = WSField.GetFieldID(WCFieldCateID.User_Custom_Content, i_Count2);
                    rCard.SetFieldString(fTitle, strTitle);
                    rCard.SetFieldString(fContent, strContent);
                    i_Count2++;
                }
            }

            // The corporate number comes from the "[csn]" user field, and a new field replaces the
            // old one on each call.
            string strPro = GetUserDefineField(GD_Contact, "[csn]");
            rCard.CorprationNum = new WSField(WCFieldID.Corpate_Number, strPro);

            // Pads the organization list to six slots, one for each Google organization index from
            // 0 to 5.
            i_Count = 6 - rCard.Organization.Count;
            if (i_Count > 0)
            {
                for (int i = 0; i < i_Count; i++)
                {
                    rCard.Organization.AddEmpty();
                }
            }

            // Walks from 5 down to 0, so each Remove(i) shifts only slots already visited. A slot
            // survives only when Google has an organization at the same index with a non-null Rel.
            // Example: two such organizations remove slots 5 to 2 and fill slots 1 and 0.
            // Organizations past index 5 are never read.
            for (int i = 5; i >= 0; i--)
            {
                if (i < GD_Contact.Organizations.Count)
                {
                    Organization org = GD_Contact.Organizations[i];
                    if (org != null && org.Rel != null)
                    {
                        WSOrgianGroup wOrg = null;
                        if (i >= rCard.Organization.Count)
                        {
                            int i_InsertIndex = rCard.Organization.AddEmpty();
                            if (i_InsertIndex >= 0)
                                wOrg = rCard.Organization[i_InsertIndex];
                        }
                        else
                            wOrg = rCard.Organization[i];

                        // The organization written below is the one GetandInsert(i) returns,
                        // whatever the lines above picked.
                        wOrg = rCard.Organization.GetandInsert(i);
                        if (wOrg != null)
                        {
                            // Copies the phonetic company name, department, company name and
                            // title; other parts of the card's organization entry are left as they
                            // were.
                            wOrg.CompanyPhonetic = org.PhoneticNameX;
                            wOrg.Department = org.Department;
                            wOrg.Company = org.Name;
                            wOrg.Position = org.Title;
                        }
                    }
                    else
                    {
                        rCard.Organization.Remove(i);
                    }
                }
                else
                {
                    rCard.Organization.Remove(i);
                }
            }

            // Each side's flag stays true unless a "[ciid]" property names both an album ID and a
            // photo ID for that side. A side still flagged true has its local picture files
            // deleted below.
            bool bCheckFront = true;
            bool bCheckBack = true;
            // Resets the card to not favorite and unread. Only a well-formed "[ppext1]" TAG can
            // change these values.
            rCard.CardFavorite = CARD_FAVORITE.CF_FALSE;
            rCard.CardStauts = CARD_STATUS.CC_UNREAD;
            foreach (ExtendedProperty ex in GD_Contact.ExtendedProperties)
            {
                // Names are matched with IndexOf, so the tag may sit anywhere in the property
                // name. "[ciid]" is tested first, then "[ppext1]", then "[ppext2]" to "[ppext7]".
                if (ex.Name != null)
                {
                    if (ex.Name.IndexOf("[ciid]") >= 0)
                    {
                        string s = ex.Value;
                        // Pulls the front and back album and photo IDs out of the keyed values
                        // packed into this property's value.
                        string FrontAlbumID = ParserContent(s, "FAID");
                        string FrontPhotoID = ParserContent(s, "FPID");
                        string sBackAlbumID = ParserContent(s, "BAID");
                        string sBackPhotoID = ParserContent(s, "BPID");

                        if (!string.IsNullOrEmpty(FrontAlbumID) && !string.IsNullOrEmpty(FrontPhotoID))
                        {
                            bCheckFront = false;
                        }

                        if (!string.IsNullOrEmpty(sBackAlbumID) && !string.IsNullOrEmpty(sBackPhotoID))
                        {
                            bCheckBack = false;
                        }
                    }
                    else if (ex.Name.IndexOf("[ppext1]") >= 0)
                    {
                        string s = ex.Value;
                        string PPTag = ParserContent(s, "TAG");
                        if (!string.IsNullOrEmpty(PPTag))
                        {
                            // Only a TAG of exactly eight characters is read. The character at
                            // index 6 is the favorite flag and the one at index 7 the read flag;
                            // '0' means off and any other character means on. Example: a TAG
                            // ending in "10" gives favorite and unread. Any other length keeps the
                            // defaults set above.
                            if (PPTag.Length == 8)
                            {
                                if (PPTag[6] == '0')
                                {
                                    rCard.CardFavorite = CARD_FAVORITE.CF_FALSE;
                                }
                                else
                                {
                                    rCard.CardFavorite = CARD_FAVORITE.CF_TRUE;
                                }

                                if (PPTag[7] == '0')
                                {
                                    rCard.CardStauts = CARD_STATUS.CC_UNREAD;
                                }
                                else
                                {
                                    rCard.CardStauts = CARD_STATUS.CC_READ;
                                }
                            }
                        }

                        // PPAcntID is assigned from PPID whenever a "[ppext1]" property exists,
                        // even when TAG is missing or badly formed.
                        string PPID = ParserContent(s, "PPID");
                        rCard.PPAcntID = PPID;
                    }
                    else
                    {
                        // Raw values of "[ppext2]" to "[ppext7]" go into GoogleExtentField2 to
                        // GoogleExtentField7. GoogleExtentField2 is read again below for the
                        // Google Drive IDs of the card images.
                        for (int i = 2; i < 8; i++)
                        {
                            string strMAtt = "[ppext" + i.ToString() + "]";
                            if (ex.Name.IndexOf(strMAtt) >= 0)
                            {
                                WCFieldID fId = 0;
                                switch (i)
                                {
                                    case 2:
                                        fId = WCFieldID.GoogleExtentField2;
                                        break;
                                    case 3:
                                        fId = WCFieldID.GoogleExtentField3;
                                        break;
                                    case 4:
                                        fId = WCFieldID.GoogleExtentField4;
                                        break;
                                    case 5:
                                        fId = WCFieldID.GoogleExtentField5;
                                        break;
                                    case 6:
                                        fId = WCFieldID.GoogleExtentField6;
                                        break;
                                    case 7:
                                        fId = WCFieldID.GoogleExtentField7;
                                        break;
                                }

                                if (fId != 0)
                                {
                                    rCard.SetFieldString(fId, ex.Value);
                                }
                            }
                        }
                    }
                }
            }

            // With no complete front reference in "[ciid]", the card's front original, Google copy
            // and thumbnail files are deleted. Only the files are removed; the card's path
            // properties are not changed here.
            if (bCheckFront)
            {
                if (!string.IsNullOrEmpty(rCard.Front_Pic))
                {
                    File.Delete(rCard.Front_Pic);
                }

                if (!string.IsNullOrEmpty(rCard.Front_Pic_Google))
                {
                    File.Delete(rCard.Front_Pic_Google);
                }

                if (!string.IsNullOrEmpty(rCard.Front_Pic_Thumb))
                {
                    File.Delete(rCard.Front_Pic_Thumb);
                }
            }

            // Applies the same rule to the back side, using the back IDs from "[ciid]".
            if (bCheckBack)
            {
                if (!string.IsNullOrEmpty(rCard.Back_Pic))
                {
                    File.Delete(rCard.Back_Pic);
                }

                if (!string.IsNullOrEmpty(rCard.Back_Pic_Google))
                {
                    File.Delete(rCard.Back_Pic_Google);
                }

                if (!string.IsNullOrEmpty(rCard.Back_Pic_Thumb))
                {
                    File.Delete(rCard.Back_Pic_Thumb);
                }
            }

            // lstWsTemp gathers the fields of one section at a time and is cleared before the next
            // section starts.
            int i_Temp = 0;
            List<WCFieldCateID> lstDeal = new List<WCFieldCateID>();
            lstDeal.Clear();
            List<WSField> lstWsTemp = new List<WSField>();
            lstWsTemp.Clear();

            // Phone kinds come from the standard GData rel URIs. Only when Rel is absent is the
            // free-text label tried instead.
            foreach (PhoneNumber pn in GD_Contact.Phonenumbers)
            {
                WCFieldCateID cateID = 0;

                if (pn.Rel != null)
                {
                    switch (pn.Rel)
                    {
                        case "http://schemas.google.com/g/2005#work":
                            cateID = WCFieldCateID.Office_TEL;
                            break;
                        case "http://schemas.google.com/g/2005#work_fax":
                            cateID = WCFieldCateID.Office_FAX;
                            break;
                        case "http://schemas.google.com/g/2005#mobile":
                            cateID = WCFieldCateID.Mobile;
                            break;
                        case "http://schemas.google.com/g/2005#pager":
                            cateID = WCFieldCateID.Pager;
                            break;
                        case "http://schemas.google.com/g/2005#company_main":
                        case "http://schemas.google.com/g/2005#main":
                            cateID = WCFieldCateID.Company_Main_TEL;
                            break;
                        case "http://schemas.google.com/g/2005#other":
                            cateID = WCFieldCateID.Other_TEL;
                            break;
                        case "http://schemas.google.com/g/2005#home":
                            cateID = WCFieldCateID.Home_TEL;
                            break;
                        case "http://schemas.google.com/g/2005#home_fax":
                            cateID = WCFieldCateID.Home_FAX;
                            break;
                    }
                }
                else
                {
                    // Only the labels "Other", "iPhone" and "grandcentral" are recognized. Any
                    // other label leaves cateID at 0, and the number is dropped.
                    if (pn.Label != null)
                    {
                        switch (pn.Label)
                        {
                            case "Other":
                                cateID = WCFieldCateID.Other_TEL;
                                break;

                            case "iPhone":
                                cateID = WCFieldCateID.IPhone;
                                break;

                            case "grandcentral":
                                cateID = WCFieldCateID.GoogleVoice;
                                break;
                        }
                    }
                }

                // wFind counts fields already gathered in the same category and becomes the index
                // within that category. Example: mobile, work, mobile map to Mobile 0, Office_TEL
                // 0, Mobile 1.
                int wFind = 0;
                foreach (WSField wFd in lstWsTemp)
                {
                    if (wFd.GetCateID() == cateID)
                        wFind++;
                }

                // Numbers of an unknown kind or with a null value are skipped and use up no index.
                if (cateID != 0 && pn.Value != null)
                {
                    WCFieldID fieldId = WSField.GetFieldID(cateID, wFind);
                    // If the card already has a field with this ID, that same object is kept and
                    // only its value is replaced; otherwise a new field is made.
                    WSField wField = rCard.Phone.GetField(fieldId);
                    if (wField != null)
                    {
                        wField.SetValue(pn.Value);
                        lstWsTemp.Add(wField);
                    }
                    else
                    {
                        WSField wTemp = new WSField(fieldId, pn.Value);
                        lstWsTemp.Add(wTemp);
                    }

                    i_Temp++;
                    lstDeal.Add(cateID);
                }
            }

            // The phone section is replaced by the gathered list. Numbers deleted on Google
            // disappear from the card, and the order follows Google's order.
            rCard.Phone.ClearField();
            foreach (WSField wTemp in lstWsTemp)
            {
                rCard.Phone.Add(wTemp);
            }

            lstDeal.Clear();
            lstWsTemp.Clear();

            // Website Rel values here are short words rather than URIs; the label fallback knows
            // only "Other".
            foreach (Website ws in GD_Contact.Websites)
            {
                WCFieldCateID cateID = 0;

                if (ws.Rel != null)
                {
                    switch (ws.Rel)
                    {
                        case "home":
                            cateID = WCFieldCateID.Home_Web;
                            break;

                        case "work":
                            cateID = WCFieldCateID.Office_Web;
                            break;

                        case "other":
                            cateID = WCFieldCateID.Other_Web;
                            break;

                        case "home-page":
                            cateID = WCFieldCateID.HomePage;
                            break;

                        case "blog":
                            cateID = WCFieldCateID.Blog;
                            break;

                        case "profile":
                            cateID = WCFieldCateID.PersonInfo;
                            break;
                    }
                }
                else
                {
                    if (ws.Label != null)
                    {
                        switch (ws.Label)
                        {
                            case "Other":
                                cateID = WCFieldCateID.Other_Web;
                                break;
                        }
                    }
                }

                int wFind = 0;
                foreach (WSField wFd in lstWsTemp)
                {
                    if (wFd.GetCateID() == cateID)
                        wFind++;
                }

                // Uses the same per-category indexing as phones. Entries with a null Href, or a
                // kind left at 0, are skipped.
                if (cateID != 0 && ws.Href != null)
                {
                    WCFieldID fieldId = WSField.GetFieldID(cateID, wFind);
                    WSField wField = rCard.Web.GetField(fieldId);
                    if (wField != null)
                    {
                        wField.SetValue(ws.Href);
                        lstWsTemp.Add(wField);
                    }
                    else
                    {
                        WSField wTemp = new WSField(fieldId, ws.Href);
                        lstWsTemp.Add(wTemp);
                    }

                    i_Temp++;
                }
            }

            // The web section is rebuilt here, before the image links below are rewritten. The
            // rewritten links therefore reach only the Google entry, not rCard.Web, in this call.
            rCard.Web.ClearField();
            foreach (WSField wTemp in lstWsTemp)
            {
                rCard.Web.Add(wTemp);
            }

            Website sFront = null;
            Website sBack = null;
            int sFrontindex = -1;
            int sBackindex = -1;

            // Finds the website entries whose label contains "[fci]" (front image) or "[rci]"
            // (back image). If several entries match, the last one wins.
            for (int i = 0; i < GD_Contact.Websites.Count; i++)
            {
                if (GD_Contact.Websites[i].Label != null)
                {
                    if (GD_Contact.Websites[i].Label.IndexOf("[fci]") >= 0)
                    {
                        sFront = GD_Contact.Websites[i];
                        sFrontindex = i;
                    }

                    if (GD_Contact.Websites[i].Label.IndexOf("[rci]") >= 0)
                    {
                        sBack = GD_Contact.Websites[i];
                        sBackindex = i;
                    }
                }
            }

            string Primeitive = "https://picasaweb.google.com/";
            string _userIDorEmail = "";
            string _photoID = "";
            string _path = "";
            int iStart = 0;

            // For a Picasa Web link, the text after the prefix is split: the part before the first
            // '/' is the owner and the part after the last '#' is the photo ID. The href is then
            // rebuilt as a photos link with pid and oid. Example: the remainder "u1/a2#77" gives
            // owner "u1" and photo "77".
            if (sFront != null && sFront.Href != null)
            {
                if (sFront.Href.IndexOf(Primeitive) >= 0)
                {
                    _path = sFront.Href.Substring(Primeitive.Length);
                    iStart = _path.IndexOf("/");
                    _userIDorEmail = _path.Substring(0, iStart);
                    iStart = _path.LastIndexOf("#");
                    _photoID = _path.Substring(iStart + 1);
                    sFront.Href = "https://plus.google.com/photos?pid=" + _photoID + "&oid=" + _userIDorEmail;
                    // Moves the rewritten entry to the end of GD_Contact.Websites. This edits the
                    // cached Google entry only.
                    GD_Contact.Websites.RemoveAt(sFrontindex);
                    GD_Contact.Websites.Add(sFront);
                }
            }

            if (sBack != null && sBack.Href != null)
            {
                if (sBack.Href.IndexOf(Primeitive) >= 0)
                {
                    _path = sBack.Href.Substring(Primeitive.Length);
                    iStart = _path.IndexOf("/");
                    _userIDorEmail = _path.Substring(0, iStart);
                    iStart = _path.LastIndexOf("#");
                    _photoID = _path.Substring(iStart + 1);
                    sBack.Href = "https://plus.google.com/photos?pid=" + _photoID + "&oid=" + _userIDorEmail;
                    // Removed by reference rather than by index, so the index shift caused by
                    // moving the front entry does not matter here.
                    GD_Contact.Websites.Remove(sBack);
                    GD_Contact.Websites.Add(sBack);
                }
            }

            lstDeal.Clear();
            lstWsTemp.Clear();
            i_Temp = 0;

            // E-mail kinds come straight from Rel. A null or unknown Rel matches no case, so that
            // address is dropped, as is any address with a null value.
            foreach (EMail email in GD_Contact.Emails)
            {
                WCFieldCateID cateID = 0;

                switch (email.Rel)
                {
                    case "http://schemas.google.com/g/2005#home":
                        cateID = WCFieldCateID.Home_Email;
                        break;

                    case "http://schemas.google.com/g/2005#work":
                        cateID = WCFieldCateID.Office_Email;
                        break;

                    case "http://schemas.google.com/g/2005#other":
                        cateID = WCFieldCateID.Other_Email;
                        break;
                }

                int wFind = 0;
                foreach (WSField wFd in lstWsTemp)
                {
                    if (wFd.GetCateID() == cateID)
                        wFind++;
                }

                if (cateID != 0)
                {
                    if (email.Address != null)
                    {
                        WCFieldID fieldId = WSField.GetFieldID(cateID, wFind);
                        WSField wField = rCard.EMail.GetField(fieldId);
                        if (wField != null)
                        {
                            wField.SetValue(email.Address);
                            lstWsTemp.Add(wField);
                        }
                        else
                        {
                            WSField wTemp = new WSField(fieldId, email.Address);
                            lstWsTemp.Add(wTemp);
                        }

                        i_Temp++;
                    }
                }
            }

            rCard.EMail.ClearField();
            foreach (WSField wTemp in lstWsTemp)
            {
                rCard.EMail.Add(wTemp);
            }

            lstDeal.Clear();
            lstWsTemp.Clear();
            i_Temp = 0;

            // IM kinds come from the GData protocol URIs; any other protocol is dropped.
            foreach (IMAddress im in GD_Contact.IMs)
            {
                WCFieldCateID cateID = 0;

                switch (im.Protocol)
                {
                    case "http://schemas.google.com/g/2005#MSN":
                        cateID = WCFieldCateID.Msn;
                        break;

                    case "http://schemas.google.com/g/2005#SKYPE":
                        cateID = WCFieldCateID.Skype;
                        break;

                    case "http://schemas.google.com/g/2005#QQ":
                        cateID = WCFieldCateID.QQ;
                        break;

                    case "http://schemas.google.com/g/2005#ICQ":
                        cateID = WCFieldCateID.ICQ;
                        break;

                    case "http://schemas.google.com/g/2005#YAHOO":
                        cateID = WCFieldCateID.YahooMessage;
                        break;

                    case "http://schemas.google.com/g/2005#JABBER":
                        cateID = WCFieldCateID.Jabber;
                        break;

                    case "http://schemas.google.com/g/2005#GOOGLE_TALK":
                        cateID = WCFieldCateID.Google_Talk;
                        break;

                    case "http://schemas.google.com/g/2005#AIM":
                        cateID = WCFieldCateID.AIM;
                        break;
                }

                int wFind = 0;
                foreach (WSField wFd in lstWsTemp)
                {
                    if (wFd.GetCateID() == cateID)
                        wFind++;
                }

                if (cateID != 0)
                {
                    if (im.Address != null)
                    {
                        WCFieldID fieldId = WSField.GetFieldID(cateID, wFind);
                        WSField wField = rCard.Ims.GetField(fieldId);
                        if (wField != null)
                        {
                            wField.SetValue(im.Address);
                            lstWsTemp.Add(wField);
                        }
                        else
                        {
                            WSField wTemp = new WSField(fieldId, im.Address);
                            lstWsTemp.Add(wTemp);
                        }

                        i_Temp++;
                    }
                }
            }

            // The IM section is replaced by the gathered list, in Google's order.
            rCard.Ims.ClearField();
            foreach (WSField wTemp in lstWsTemp)
            {
                rCard.Ims.Add(wTemp);
            }

            lstDeal.Clear();
            lstWsTemp.Clear();
            i_Temp = 0;

            // Addresses use Rel URIs, with the label "Other" as the only fallback. Unlike phones,
            // an address is kept even when all of its parts are null.
            foreach (StructuredPostalAddress add in GD_Contact.PostalAddresses)
            {
                WCFieldCateID cateID = 0;

                if (add.Rel != null)
                {
                    switch (add.Rel)
                    {
                        case "http://schemas.google.com/g/2005#home":
                            cateID = WCFieldCateID.Home_Address;
                            break;

                        case "http://schemas.google.com/g/2005#work":
                            cateID = WCFieldCateID.Office_Address;
                            break;

                        case "http://schemas.google.com/g/2005#other":
                            cateID = WCFieldCateID.Other_Address;
                            break;
                    }
                }
                else
                {
                    if (add.Label != null)
                    {
                        switch (add.Label)
                        {
                            case "Other":
                                cateID = WCFieldCateID.Other_Address;
                                break;
                        }
                    }
                }

                int wFind = 0;
                foreach (WSField wFd in lstWsTemp)
                {
                    if (wFd.GetCateID() == cateID)
                        wFind++;
                }

                if (cateID != 0)
                {
                    WCFieldID fieldId = WSField.GetFieldID(cateID, wFind);
                    WSField wField = rCard.Address.GetField(fieldId);
                    if (wField != null)
                    {
                        // CheckAddrFmt runs after city, street, region and postcode are set but
                        // before the country is assigned, for both reused and new fields.
                        wField.GetBinInfo().city = add.City;
                        wField.GetBinInfo().Street = add.Street;
                        wField.GetBinInfo().state = add.Region;
                        wField.GetBinInfo().zip = add.Postcode;
                        wField.GetBinInfo().CheckAddrFmt();
                        wField.GetBinInfo().country = add.Country;
                        lstWsTemp.Add(wField);
                    }
                    else
                    {
                        WSField wTemp = new WSField(fieldId);
                        wTemp.GetBinInfo().city = add.City;
                        wTemp.GetBinInfo().Street = add.Street;
                        wTemp.GetBinInfo().state = add.Region;
                        wTemp.GetBinInfo().zip = add.Postcode;
                        wTemp.GetBinInfo().CheckAddrFmt();
                        wTemp.GetBinInfo().country = add.Country;
                        lstWsTemp.Add(wTemp);
                    }
                    i_Temp++;
                }
            }

            // The address section is replaced by the gathered list.
            rCard.Address.ClearField();
            foreach (WSField wTemp in lstWsTemp)
            {
                rCard.Address.Add(wTemp);
            }

            lstDeal.Clear();
            lstWsTemp.Clear();

            // Nickname and note are copied on every call. A contact without content clears the
            // note to an empty string.
            rCard.SetFieldString(WCFieldID.Nick_Name, GD_Contact.Nickname);

            if (GD_Contact.Content != null)
            {
                rCard.Note = GD_Contact.Content.Content;
            }
            else
                rCard.Note = "";

            // nDate is incremented for each date stored.
            int nDate = 0;
            if (GD_Contact.Birthday != null)
            {
                // FixDate first reshapes the birthday text. Convert.ToDateTime then parses it with
                // a fresh DateTimeFormatInfo, which is culture-independent rather than the current
                // culture. A parse failure is only logged, and a null Birthday leaves the card's
                // birthday field as it was.
                try
                {

                    WSField wTemp = new WSField(WCFieldID.Birthday);
                    string strBir = FixDate(GD_Contact.Birthday);
                    wTemp.SetValue(Convert.ToDateTime(strBir, new System.Globalization.DateTimeFormatInfo()));
                    rCard.SetField(ref wTemp);
                    nDate++;
                }
                catch (Exception ex)
                {
                    WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.WARNING, "GetContactByCard Exception" + ex.Message);
                }
            }

            int nDate2 = 0;
            int nDate3 = 0;

            // The date section is emptied before Google events are added back.
            rCard.Date.ClearField();
            for (int i = 0; i < GD_Contact.Events.Count; i++)
            {
                Google.GData.Contacts.Event dateEvent = GD_Contact.Events[i];

                // Anniversaries get consecutive Anniversary indices from nDate2. The index moves
                // on only after a successful parse, so an unreadable event leaves no gap.
                if (dateEvent.Relation == "anniversary")
                {
                    try
                    {

                        WSField wTemp = new WSField(WSField.GetFieldID(WCFieldCateID.Anniversary, nDate2));
                        wTemp.SetValue(Convert.ToDateTime(dateEvent.When.StartTime, new System.Globalization.DateTimeFormatInfo()));
                        rCard.Date.SetField(ref wTemp);
                        nDate++;
                        nDate2++;
                    }
                    catch (Exception ex)
                    {
                        WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.WARNING, "RemoveContact" + ex.Message);
                    }
                }

                // Relation "other" or label "other"/"Other" maps to Other_Date, numbered by
                // nDate3. This test is separate from the anniversary one, so an event that matches
                // both is stored twice.
                if (dateEvent.Relation == "other" || dateEvent.Label == "other" || dateEvent.Label == "Other")
                {
                    try
                    {

                        WSField wTemp = new WSField(WSField.GetFieldID(WCFieldCateID.Other_Date, nDate3));
                        wTemp.SetValue(Convert.ToDateTime(dateEvent.When.StartTime, new System.Globalization.DateTimeFormatInfo()));
                        rCard.Date.SetField(ref wTemp);
                        nDate++;
                        nDate3++;
                    }
                    catch (Exception ex)
                    {
                        WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.WARNING, "GetContactByCard Exception" + ex.Message);
                    }
                }
            }

            lstDeal.Clear();
            lstWsTemp.Clear();

            // Categories are rebuilt from group memberships. Only memberships whose Deleted value
            // is exactly "false" are added, each under its group HRef.
            rCard.Category.RemoveAll();
            foreach (GroupMembership membership in GD_Contact.GroupMembership)
            {
                if (membership.Deleted == "false")
                    rCard.Category.AddCate(membership.HRef, null);
            }

            // image
            string FrontAlbum = null;
            string FrontPhoto = "";
            string ChkFrontEtag = null;
            string FrontFile = null;
            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Prepare to check front Pic");
            // The album path is used only when GetAlbumIDPhotoID succeeds and yields both a
            // non-empty album ID and a non-empty photo ID. Otherwise the Google Drive fallback
            // below is tried.
            if (GetAlbumIDPhotoID(true, GD_Contact, ref FrontAlbum, ref FrontPhoto) && !string.IsNullOrEmpty(FrontAlbum) && !string.IsNullOrEmpty(FrontPhoto))
            {
                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Contact have front Pic");
                if (GetPhotoEtag(ref ChkFrontEtag, FrontAlbum, FrontPhoto) && !string.IsNullOrEmpty(ChkFrontEtag))
                {
                    WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Get the front Etag");
                    // An ETag equal to the caller's FrontEtag means the image is unchanged:
                    // nothing is downloaded, and the ref outputs keep their values.
                    if (string.Compare(ChkFrontEtag, FrontEtag) == 0)
                    {
                        WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Same Etag - skip it");
                    }
                    else
                    {
                        GetPhotoRtn gprFront = GetCardImageByID(true, FrontAlbum, FrontPhoto, ref FrontFile);
                        // Not-exist, success and fail all lead to UpdateImage with FrontFile and
                        // stamp the new ETag and times. Only GPR_NETFAIL records a network
                        // failure, which leaves the card image and FrontEtag alone.
                        switch (gprFront)
                        {
                            case GetPhotoRtn.GPR_NOTEXIST:
                            case GetPhotoRtn.GPR_SUCCESS:
                            case GetPhotoRtn.GRP_FAIL:
                                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Download front img");
                                rCard.UpdateImage(FrontFile, WSCard.CardImageType.CIT_FRONT);
                                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "rCard Save the img");
                                FrontEtag = ChkFrontEtag;
                                FrontTime = DateTime.Now;
                                rCard.LastImgFrontModifytime = DateTime.Now;
                                break;

                            case GetPhotoRtn.GPR_NETFAIL:
                                gcr = GetContactRtn.GCR_NETFAIL;
                                break;
                        }
                    }
                }
                else
                {
                    // When no ETag can be read, the image is downloaded anyway, and FrontEtag
                    // takes whatever ChkFrontEtag holds after the failed lookup.
                    WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Not Get Etag");
                    GetPhotoRtn gprFront = GetCardImageByID(true, FrontAlbum, FrontPhoto, ref FrontFile);
                    switch (gprFront)
                    {
                        case GetPhotoRtn.GPR_NOTEXIST:
                        case GetPhotoRtn.GPR_SUCCESS:
                        case GetPhotoRtn.GRP_FAIL:
                            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Download front img");
                            rCard.UpdateImage(FrontFile, WSCard.CardImageType.CIT_FRONT);
                            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "rCard Save the img");
                            FrontEtag = ChkFrontEtag;
                            FrontTime = DateTime.Now;
                            rCard.LastImgFrontModifytime = DateTime.Now;
                            break;

                        case GetPhotoRtn.GPR_NETFAIL:
                            gcr = GetContactRtn.GCR_NETFAIL;
                            break;
                    }
                }
            }
            else
            {
                // Google Drive fallback: builds a unique .jpg path directly under tempPath,
                // creating the folder if needed. The Drive file ID is read from the "FGDID" key of
                // GoogleExtentField2, which was filled from "[ppext2]" above.
                try
                {
                    string strGoogleDriveID = "";
                    FrontFile = tempPath;
                    if (!System.IO.Directory.Exists(FrontFile))
                        System.IO.Directory.CreateDirectory(FrontFile);
                    FrontFile = FrontFile + Guid.NewGuid().ToString() + ".jpg";
                    if (rCard.GetField(WCFieldID.GoogleExtentField2) != null)
                        strGoogleDriveID = ParserContent(rCard.GetField(WCFieldID.GoogleExtentField2).ToDBString(), "FGDID");
                    if (strGoogleDriveID != string.Empty)
                    {
                        // Only a successful download updates the card. Failures and exceptions are
                        // just logged and leave gcr unchanged, so this path never yields
                        // GCR_NETFAIL.
                        var hRtnDriveRestApi = GoogleLoginInfo.DriveRestApi.DownloadFile(strGoogleDriveID, FrontFile);
                        if (hRtnDriveRestApi.Success)
                        {
                            rCard.UpdateImage(FrontFile, WSCard.CardImageType.CIT_FRONT);
                            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "rCard Save the img");
                            // ChkFrontEtag is never assigned on this path, so FrontEtag comes back
                            // null after a Google Drive download.
                            FrontEtag = ChkFrontEtag;
                            FrontTime = DateTime.Now;
                            rCard.LastImgFrontModifytime = DateTime.Now;
                        }
                        else
                            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "DownloadFile CardImageType.CIT_FRONT　google drive fail");
                    }
                }
                catch (Exception ex)
                {
                    WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "DownloadFile CIT_FRONT google drive fail 8354: " + ex.Message);
                }
            }

            // A front network failure returns here and skips the back image and logo. Everything
            // copied into the card so far stays.
            if (gcr == GetContactRtn.GCR_NETFAIL)
                return GetContactRtn.GCR_NETFAIL;

            string BackAlbumID = null;
            string BackPhotoID = null;
            string ChkBackEtag = null;
            string BackFile = null;

            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Prepare to check Back Pic");
            // The back side mirrors the front: GetAlbumIDPhotoID with false, comparison against
            // BackEtag, the CIT_BACK image type and the "BGDID" key for Google Drive.
            if (GetAlbumIDPhotoID(false, GD_Contact, ref BackAlbumID, ref BackPhotoID) && !string.IsNullOrEmpty(BackAlbumID) && !string.IsNullOrEmpty(BackPhotoID))
            {
                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Contact have Back Pic");
                if (GetPhotoEtag(ref ChkBackEtag, BackAlbumID, BackPhotoID) && !string.IsNullOrEmpty(ChkBackEtag))
                {
                    WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Get the Back Etag");
                    if (string.Compare(ChkBackEtag, BackEtag) == 0)
                    {
                        WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Same Etag - skip it");
                    }
                    else
                    {
                        GetPhotoRtn gprBack = GetCardImageByID(false, BackAlbumID, BackPhotoID, ref BackFile);
                        switch (gprBack)
                        {
                            case GetPhotoRtn.GPR_NOTEXIST:
                            case GetPhotoRtn.GPR_SUCCESS:
                            // As on the front, not-exist, success and fail all store BackFile and
                            // stamp BackEtag, BackTime and the card's back time.
                            case GetPhotoRtn.GRP_FAIL:
                                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Download back img");
                                rCard.UpdateImage(BackFile, WSCard.CardImageType.CIT_BACK);
                                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "rCard Save the img");
                                BackEtag = ChkBackEtag;
                                BackTime = DateTime.Now;
                                rCard.LastImgBackModifytime = DateTime.Now;
                                break;

                            case GetPhotoRtn.GPR_NETFAIL:
                                gcr = GetContactRtn.GCR_NETFAIL;
                                break;
                        }
                    }
                }
                else
                {
                    GetPhotoRtn gprBack = GetCardImageByID(false, BackAlbumID, BackPhotoID, ref BackFile);
                    switch (gprBack)
                    {
                        case GetPhotoRtn.GPR_NOTEXIST:
                        case GetPhotoRtn.GPR_SUCCESS:
                        case GetPhotoRtn.GRP_FAIL:
                            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Download back img");
                            rCard.UpdateImage(BackFile, WSCard.CardImageType.CIT_BACK);
                            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "rCard Save the img");
                            BackEtag = ChkBackEtag;
                            BackTime = DateTime.Now;
                            rCard.LastImgBackModifytime = DateTime.Now;
                            break;

                        case GetPhotoRtn.GPR_NETFAIL:
                            gcr = GetContactRtn.GCR_NETFAIL;
                            break;
                    }
                }
            }
            else
            {
                try
                {
                    string strGoogleDriveID = "";
                    // Back-image Google Drive fallback, using a new unique file name under
                    // tempPath.
                    BackFile = tempPath;
                    if (!System.IO.Directory.Exists(BackFile))
                        System.IO.Directory.CreateDirectory(BackFile);
                    BackFile = BackFile + Guid.NewGuid().ToString() + ".jpg";
                    if (rCard.GetField(WCFieldID.GoogleExtentField2) != null)
                        strGoogleDriveID = ParserContent(rCard.GetField(WCFieldID.GoogleExtentField2).ToDBString(), "BGDID");
                    if (strGoogleDriveID!=string.Empty)
                    {
                        var hRtnDriveRestApi = GoogleLoginInfo.DriveRestApi.DownloadFile(strGoogleDriveID, BackFile);
                        if (hRtnDriveRestApi.Success)
                        {
                            rCard.UpdateImage(BackFile, WSCard.CardImageType.CIT_BACK);
                            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "rCard Save the img");
                            // ChkBackEtag is still null on this path, so BackEtag comes back null.
                            BackEtag = ChkBackEtag;
                            BackTime = DateTime.Now;
                            rCard.LastImgBackModifytime = DateTime.Now;
                        }
                        else
                            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "DownloadFile CardImageType.CIT_BACK google drive fail");
                    }
                }
                catch (Exception ex)
                {
                    WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "DownloadFile CardImageType.CIT_BACK google drive fail" + ex);
                }
            }

            // A back network failure returns before the logo is fetched.
            if (gcr == GetContactRtn.GCR_NETFAIL)
                return GetContactRtn.GCR_NETFAIL;

            // A non-empty PhotoEtag is taken to mean the contact has a photo. It is fetched from
            // PhotoUri through the Contacts service, decoded with System.Drawing and saved under
            // the fixed name gldownlogo.jpg in the project temp folder, overwriting the previous
            // download. It then becomes the card logo.
            if (!string.IsNullOrEmpty(GD_Contact.PhotoEtag))
            {
                try
                {
                    var request = new ContactsRequest(GoogleLoginInfo.LoginInfo);
                    var stream = request.Service.Query(GD_Contact.PhotoUri);
                    var img = System.Drawing.Image.FromStream(stream);
                    string str = WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_TEMP) + @"gldownlogo.jpg";
                    img.Save(str);
                    rCard.UpdateImage(str, WSCard.CardImageType.CIT_LOGO);
                    return GetContactRtn.GCR_SUCCESS;
                }
                catch (Exception ex)
                {
                    // Any failure while querying, decoding or saving the photo is reported as
                    // GCR_NETFAIL. The fields and images already applied stay on the card.
                    WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.WARNING, "UpdateImage_Logo Exception" + ex.Message);
                    return GetContactRtn.GCR_NETFAIL;
                }
            }
            else
            {
                // With no photo, the logo is cleared by passing an empty path to UpdateImage.
                rCard.UpdateImage("", WSCard.CardImageType.CIT_LOGO);
                return GetContactRtn.GCR_SUCCESS;
            }
        }
    }
}
