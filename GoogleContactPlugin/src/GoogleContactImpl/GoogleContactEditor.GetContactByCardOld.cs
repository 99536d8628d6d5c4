/*
 * Fills a local card record from a Google contact entry that was opened earlier and is looked up
 * by URI. It overwrites names, user fields, organizations, flags, phones, websites, emails, IMs,
 * addresses, dates, categories and images. Each multi-value section stages fields in one shared
 * list and then replaces that card section with the list. Front and back images are compared with
 * ETags the caller passes by ref, and those ETags and times are updated when an image is stored. A
 * network failure on either image ends the call early, and the logo fetch at the end decides the
 * final result.
 */
using GoogleContactPlugin.GoogleContactInterface;
using Google.GData.Client;
using Google.GData.Contacts;
using Google.Contacts;
using Google.GData.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MiriVio;
using WSBUtility;
using WSBSystem;

namespace GoogleContactPlugin.GoogleContactImpl
{
    partial class GoogleContactEditor : IGoogleContactEditor
    {
        /// <summary>
        /// Returns GCR_FAIL without touching the card when the URI is not among the opened
        /// contacts. FrontEtag and BackEtag hold the photo ETags from the caller's last sync. A
        /// matching ETag skips that image's download. strAcnt and strPw are read only by the logo
        /// request at the end.
        /// </summary>
        public GetContactRtn GetContactByCardOld(string strURI, ref WSCard rCard, ref Feed<Group> rGroup, string strAcnt, string strPw, 
            ref bool bWithGoogleCate, ref string FrontEtag, ref string BackEtag, ref DateTime FrontTime, ref DateTime BackTime)
        {
            // Stays GCR_SUCCESS unless an image download reports GPR_NETFAIL; the logo step then
            // sets the final value.
            GetContactRtn rtn = GetContactRtn.GCR_SUCCESS;
            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Start To GetContactByCard Start");
            IGoogleContact oGC = new GoogleContact();
            // oGC is passed by ref so FindContact can replace it with the stored contact, whose
            // entry is read below.
            if (!openedContacts.FindContact(strURI, ref oGC))
                return GetContactRtn.GCR_FAIL;
            // Set to false here and not changed again anywhere in this method.
            bWithGoogleCate = false;
            ContactEntry rContact = oGC.GetContactEntry();
            //-----Name--TW30094-------------------------
            int nAddEmpty = 4 - rCard.Name.Count;
            if (nAddEmpty > 0)
            {
                for (int i = 0; i < nAddEmpty; i++)
                {
                    rCard.Name.AddEmpty();
                }
            }            
            // nIndex is the next name slot to fill. It only advances when a slot is written, so
            // empty sources leave no gaps and the unused tail is removed afterwards.
            int nIndex = 0;
            string strValue = null;
            //First Name
            if (rContact.Name != null)
            {
                // When the contact has a structured name, it fills slot 0. Without one, slot 0
                // goes to the first non-empty user-defined set below.
                rCard.Name[nIndex].FirstName = rContact.Name.GivenName;
                rCard.Name[nIndex].FirstNamePhonetic = rContact.Name.GivenNamePhonetics;
                rCard.Name[nIndex].LastName = rContact.Name.FamilyName;
                rCard.Name[nIndex].LastNamePhonetic = rContact.Name.FamilyNamePhonetics;
                rCard.Name[nIndex].Prefix = rContact.Name.NamePrefix;
                rCard.Name[nIndex].Suffix = rContact.Name.NameSuffix;
                rCard.Name[nIndex].MiddleName = rContact.Name.AdditionalName;
                ++nIndex;
            }
            //User define Field
            for (int i = 2; i <= Math.Min(4, rCard.Name.Count); ++i)
            {
                string strFN = "[fn" + i + "]";
                string strFNP = "[pfn" + i + "]";
                string strLastN = "[ln" + i + "]";
                string strLastNP = "[pln" + i + "]";
                string strPrefix = "[pf" + i + "]";
                string strSuffix = "[sf" + i + "]";
                string strMiddleName = "[mn" + i + "]";
                // GetUserDefineField replaces each tag string with the value the contact holds for
                // that tag.
                strFN = GetUserDefineField(rContact, strFN);
                strFNP = GetUserDefineField(rContact, strFNP);
                strLastN = GetUserDefineField(rContact, strLastN);
                strLastNP = GetUserDefineField(rContact, strLastNP);
                strPrefix = GetUserDefineField(rContact, strPrefix);
                strSuffix = GetUserDefineField(rContact, strSuffix);
                strMiddleName = GetUserDefineField(rContact, strMiddleName);
                // A set whose seven parts are all empty is skipped without using a slot. For
                // example, if Name is present, "[fn2]" is empty and "[fn3]" is set, the third set
                // lands in slot 1.
                if (String.IsNullOrEmpty(strFN) &&
                    String.IsNullOrEmpty(strFNP) &&
                    String.IsNullOrEmpty(strLastN) &&
                    String.IsNullOrEmpty(strLastNP) &&
                    String.IsNullOrEmpty(strPrefix) &&
                    String.IsNullOrEmpty(strSuffix) &&
                    String.IsNullOrEmpty(strMiddleName))
                    continue;
                rCard.Name[nIndex].FirstName = strFN;
                rCard.Name[nIndex].FirstNamePhonetic = strFNP;
                rCard.Name[nIndex].LastName = strLastN;
                rCard.Name[nIndex].LastNamePhonetic = strLastNP;
                rCard.Name[nIndex].Prefix = strPrefix;
                rCard.Name[nIndex].Suffix = strSuffix;
                rCard.Name[nIndex].MiddleName = strMiddleName;
                ++nIndex;
            }
            // Removes from the end so lower indexes stay valid. With 4 slots and nIndex 2, slot 3
            // and then slot 2 are removed. Any slots beyond four that the card already had are
            // removed too.
            for (int i = rCard.Name.Count - 1; i >= nIndex; --i)
            {
                rCard.Name.Remove(i);
            }
            //-----Name--TW30094-------------------------
            strValue = null;
            int nUserDefineCount = 0;
            // Custom fields are rebuilt from scratch from the tags "[ud1]" to "[ud16]".
            rCard.UserCustom.Clear();
            for (int i = 0; i < 16; ++i)
            {
                strValue = "[ud" + (i + 1) + "]";
                String strFN;
                String strFV;
                // The slot index advances only when a pair is found, so the stored pairs stay
                // contiguous. If only "[ud1]" and "[ud3]" exist, they become custom slots 0 and 1.
                if (GetUserDefinestring(rContact, strValue, out strFN, out strFV))
                {
                    WCFieldID fieldIDname = WSField.GetFieldID(WCFieldCateID.User_Custom_Head, nUserDefineCount);
                    WCFieldID fieldIDvalue = WSField.GetFieldID(WCFieldCateID.User_Custom_Content, nUserDefineCount);
                    rCard.SetFieldString(fieldIDname, strFN);
                    rCard.SetFieldString(fieldIDvalue, strFV);               
                    nUserDefineCount++;
                }    
            }
            // The corporation number is always replaced, even when the tag yields nothing.
            String strCSN = GetUserDefineField(rContact, "[csn]");
            rCard.CorprationNum = new WSField(WCFieldID.Corpate_Number, strCSN);
            //-----Organization--------------
            nAddEmpty = 6 - rCard.Organization.Count;
            if (nAddEmpty > 0)
            {
                for (int i = 0; i < nAddEmpty; i++)
                {
                    rCard.Organization.AddEmpty();
                }
            }
            // Walks from 5 down to 0 so that Remove(i) cannot shift a slot that has not been
            // visited yet. A slot is removed when the contact has no organization at that index or
            // its Rel is null. Contact organizations past index 5 are ignored.
            for (int i = 5; i >= 0; i--)
            {
                if (i < rContact.Organizations.Count)
                {
                    Google.GData.Extensions.Organization other = rContact.Organizations[i];
                    if (other != null && other.Rel != null)
                    {
                        WSOrgianGroup rOrg = null;
                        if (i < rCard.Organization.Count)
                        {
                            rOrg = rCard.Organization[i];
                        }
                        else
                        {
                            int nAdd = rCard.Organization.AddEmpty();
                            if (nAdd >= 0)
                                rOrg = rCard.Organization[nAdd];
                        }
                        rOrg = rCard.Organization.GetandInsert(i);
                        if (rOrg != null)
                        {
                            // Copies the phonetic company name, department, company name and title
                            // into the card slot.
                            rOrg.CompanyPhonetic = other.PhoneticNameX;
                            rOrg.Department = other.Department;
                            rOrg.Company = other.Name;
                            rOrg.Position = other.Title;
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

            //-----CardFavorite
            rCard.CardFavorite = CARD_FAVORITE.CF_FALSE;
            // Both flags start at their defaults, so a contact without a "[ppext1]" property ends
            // up not favorite and unread.
            rCard.CardStauts = CARD_STATUS.CC_UNREAD;
            // Properties are matched by substring. A name containing "[ppext1]" carries the flag
            // tag and the account id. Other names are checked for "[ppext2]" to "[ppext7]", which
            // go to the matching extension fields.
            foreach (ExtendedProperty item in rContact.ExtendedProperties)
            {
                if (item.Name != null)
                {
                    if (item.Name.IndexOf("[ppext1]") >= 0)
                    {
                        string strData = item.Value;
                        // The TAG entry is read out of the property value by ParserContent.
                        // Missing or empty tags keep the defaults.
                        string strTag = ParserContent(strData, "TAG");
                        if (!string.IsNullOrEmpty(strTag))
                        {
                            // Only an 8-character tag is used. Character 6 sets the favorite flag
                            // and character 7 sets the read state: '0' means false or unread, and
                            // any other character means true or read. For example, a tag ending
                            // "10" gives favorite and unread.
                            if (strTag.Length == 8)
                            {
                                if (strTag[6] == '0')
                                    rCard.CardFavorite = CARD_FAVORITE.CF_FALSE;
                                else
                                    rCard.CardFavorite = CARD_FAVORITE.CF_TRUE;
                                if (strTag[7] == '0')
                                    rCard.CardStauts = CARD_STATUS.CC_UNREAD;
                                else
                                    rCard.CardStauts = CARD_STATUS.CC_READ;
                            }
                            
                        }
                        // The account id is assigned whatever PPID yields, so an absent entry
                        // overwrites any earlier value.
                        string sPPId = ParserContent(strData, "PPID");
                        rCard.PPAcntID = sPPId;
                    }
                    else 
                    {
                        // Each of the tags 2 to 7 is tested separately, so a name holding several
                        // tags sets each matching field to the same value. The switch covers every
                        // value the loop produces.
                        for (int i = 2; i < 8; i++)
                        {
                            String strDataName = "[ppext" + i + "]";
                            if (item.Name.IndexOf(strDataName) >= 0)
                            {
                                WCFieldID fieldID = 0;
                                switch (i)
                                {
                                    case 2:
                                        fieldID = WCFieldID.GoogleExtentField2;
                                        break;
                                    case 3:
                                        fieldID = WCFieldID.GoogleExtentField3;
                                        break;
                                    case 4:
                                        fieldID = WCFieldID.GoogleExtentField4;
                                        break;
                                    case 5:
                                        fieldID = WCFieldID.GoogleExtentField5;
                                        break;
                                    case 6:
                                        fieldID = WCFieldID.GoogleExtentField6;
                                        break;
                                    case 7:
                                        fieldID = WCFieldID.GoogleExtentField7;
                                        break;
                                }
                                if (fieldID != 0)
                                {
                                    rCard.SetFieldString(fieldID, item.Value);
                                }
                            }
                          
                        }                  
                    }
                    
                }
            }
            //-----Category--------------
            int nFieldCount = 0;
            List<WCFieldCateID> fieldlist = new List<WCFieldCateID>();
            fieldlist.Clear();
            // One staging list is shared by the phone, web, email, IM and address sections, and it
            // is cleared before each one.
            List<WSField> fieldWSlist = new List<WSField>();
            fieldWSlist.Clear();
            // Each number's category comes from its Rel. The Label is consulted only when Rel is
            // null. Both "company_main" and "main" map to the company main phone. Unmatched values
            // leave the category at 0, and the check against WCFieldCateID.NULL below decides
            // whether the number is kept.
            foreach (PhoneNumber item in rContact.Phonenumbers)
            {
                WCFieldCateID fieldCateID = 0;

                if (item.Rel != null)
                {
                    switch (item.Rel)
                    {
                        case "http://schemas.google.com/g/2005#work":
                            fieldCateID = WCFieldCateID.Office_TEL;
                            break;
                        case "http://schemas.google.com/g/2005#work_fax":
                            fieldCateID = WCFieldCateID.Office_FAX;
                            break;
                        case "http://schemas.google.com/g/2005#mobile":
                            fieldCateID = WCFieldCateID.Mobile;
                            break;
                        case "http://schemas.google.com/g/2005#pager":
                            fieldCateID = WCFieldCateID.Pager;
                            break;
                        case "http://schemas.google.com/g/2005#company_main":
                        case "http://schemas.google.com/g/2005#main":
                            fieldCateID = WCFieldCateID.Company_Main_TEL;
                            break;
                        case "http://schemas.google.com/g/2005#other":
                            fieldCateID = WCFieldCateID.Other_TEL;
                            break;
                        case "http://schemas.google.com/g/2005#home":
                            fieldCateID = WCFieldCateID.Home_TEL;
                            break;
                        case "http://schemas.google.com/g/2005#home_fax":
                            fieldCateID = WCFieldCateID.Home_FAX;
                            break;
                    }
                }
                else
                {
                    if (item.Label != null)
                    {
                        switch (item.Label)
                        {
                            case "Other":
                                fieldCateID = WCFieldCateID.Other_TEL;
                                break;
                            case "iPhone":
                                fieldCateID = WCFieldCateID.IPhone;
                                break;
                            case "grandcentral":
                                fieldCateID = WCFieldCateID.GoogleVoice;
                                break;
                        }
                    }
                }
                // The slot index is the number of fields of the same category already staged. Two
                // mobile numbers get indexes 0 and 1, and a work number between them does not
                // change that count.
                int nFieldAppend = 0;
                foreach (WSField field in fieldWSlist)
                {
                    if (field.GetCateID() == fieldCateID)
                        nFieldAppend++;
                }
                // Numbers with an unmapped category or no value are dropped, because only staged
                // fields survive the clear below.
                if (fieldCateID != WCFieldCateID.NULL && item.Value != null)
                {
                    WCFieldID fieldID = WSField.GetFieldID(fieldCateID, nFieldAppend);
                    // An existing card field with the same ID is reused and given the new value,
                    // so whatever else that field object holds is kept. Otherwise a new field is
                    // built.
                    WSField oldField = rCard.Phone.GetField(fieldID);
                    if (oldField != null)
                    {
                        oldField.SetValue(item.Value);
                        fieldWSlist.Add(oldField);
                    }
                    else
                    {
                        WSField newField = new WSField(fieldID, item.Value);
                        fieldWSlist.Add(newField);
                    }
                    nFieldCount++;
                    fieldlist.Add(fieldCateID);
                }
            }
            // The clear must come after the loop, because the staged list holds field objects
            // taken from rCard.Phone. After this, the phone section holds exactly the staged
            // fields, in contact order.
            rCard.Phone.ClearField();
            foreach (WSField item in fieldWSlist)
            {               
                rCard.Phone.Add(item);
            }
            //fieldlist
            fieldlist.Clear();
            fieldWSlist.Clear();
            // Website Rel values are short words rather than schema URIs. When Rel is null, only
            // the label "Other" is recognized.
            foreach (Google.GData.Contacts.Website item in rContact.Websites)
            {
                WCFieldCateID fieldCateID = 0;
                if (item.Rel != null)
                {
                    switch (item.Rel)
                    {
                        case "home":
                            fieldCateID = WCFieldCateID.Home_Web;
                            break;
                        case "work":
                            fieldCateID = WCFieldCateID.Office_Web;
                            break;
                        case "other":
                            fieldCateID = WCFieldCateID.Other_Web;
                            break;
                        case "home-page":
                            fieldCateID = WCFieldCateID.HomePage;
                            break;
                        case "blog":
                            fieldCateID = WCFieldCateID.Blog;
                            break;
                        case "profile":
                            fieldCateID = WCFieldCateID.PersonInfo;
                            break;


                    }
                }
                else {
                    if (item.Label != null) {
                        switch (item.Label) {
                            case "Other":
                                fieldCateID = WCFieldCateID.Other_Web; 
                                break;

                        }
                    
                    }

                }
                int nFieldAppend = 0;
                foreach (WSField field in fieldWSlist)
                {
                    if (field.GetCateID() == fieldCateID)
                        nFieldAppend++;
                }
                // Websites without an Href are skipped, so they vanish from the card's web
                // section.
                if (fieldCateID != WCFieldCateID.NULL && item.Href != null)
                {
                    WCFieldID fieldID = WSField.GetFieldID(fieldCateID, nFieldAppend);
                    WSField oldField = rCard.Web.GetField(fieldID);
                    if (oldField != null)
                    {
                        oldField.SetValue(item.Href);
                        fieldWSlist.Add(oldField);
                    }
                    else
                    {
                        WSField newField = new WSField(fieldID, item.Href);
                        fieldWSlist.Add(newField);
                    }
                    nFieldCount++;
                }
            }
            // The card's web section is rebuilt before the thumbnail hrefs are rewritten below.
            // The card therefore keeps the hrefs as they were read.
            rCard.Web.ClearField();
            foreach (WSField item in fieldWSlist)
            {
                rCard.Web.Add(item);
            }
            //Thumb
            Google.GData.Contacts.Website frontThumb = null;
            Google.GData.Contacts.Website backThumb = null;
            int frontWsIndex = -1;
            int backWsIndex = -1;
            for (int j = 0; j < rContact.Websites.Count; j++)
            {
                if (rContact.Websites[j].Label != null)
                {
                    if (rContact.Websites[j].Label.IndexOf("[fci]") >= 0)
                    {
                        frontThumb = rContact.Websites[j];
                        frontWsIndex = j;
                    }
                    if (rContact.Websites[j].Label.IndexOf("[rci]") >= 0)
                    {
                        backThumb = rContact.Websites[j];
                        backWsIndex = j;
                    }
                }

            }
            // A thumbnail href containing the album prefix is rewritten in the contact entry
            // itself. The owner id and the text after the last '#' are turned into a photos
            // address, and that website is moved to the end of the contact's list.
            string Picasa_Href_Pre_String = "https://picasaweb.google.com/";
            string Picasa_Href_String = "";
            string PicasaAlumID = "";
            string PicasaPhotoID = "";
            string source = "";
            int end = 0;
            if (frontThumb != null && frontThumb.Href != null && frontThumb.Href.IndexOf(Picasa_Href_Pre_String) >= 0)
            {
                // Worked example: with "111/abc#222" after the prefix, the first '/' is at 3, so
                // the owner is "111". The last '#' is at 7, so the id is "222". The new href
                // carries pid=222 and oid=111.
                source = frontThumb.Href.Substring(Picasa_Href_Pre_String.Length);
                end = source.IndexOf("/");
                Picasa_Href_String = source.Substring(0, end);
                end = source.LastIndexOf("#");
                PicasaAlumID = source.Substring(end + 1);
                frontThumb.Href = "https://plus.google.com/photos?pid=" + PicasaAlumID + "&oid=" + Picasa_Href_String;
                rContact.Websites.RemoveAt(frontWsIndex);
                rContact.Websites.Add(frontThumb);
                

            }
            if (backThumb != null && backThumb.Href != null && backThumb.Href.IndexOf(Picasa_Href_Pre_String) >= 0)
            {
                // Same parsing as for the front thumbnail. Here the website is removed by
                // reference instead of by index.
                source = backThumb.Href.Substring(Picasa_Href_Pre_String.Length);
                end = source.IndexOf("/");
                Picasa_Href_String = source.Substring(0, end);
                end = source.LastIndexOf("#");
                PicasaAlumID = source.Substring(end + 1);
                backThumb.Href = "https://plus.google.com/photos?pid=" + PicasaAlumID + "&oid=" + Picasa_Href_String;
                rContact.Websites.Remove(backThumb);
                rContact.Websites.Add(backThumb);
                

            }

            //-----Category--------------
            fieldlist.Clear();
            fieldWSlist.Clear();
            nFieldCount = 0;
            // Emails have no Label fallback. A null Rel matches no case, which leaves the category
            // at 0.
            foreach (Google.GData.Extensions.EMail item in rContact.Emails)
            {
                WCFieldCateID fieldCateID = 0;
                switch (item.Rel)
                {
                    case "http://schemas.google.com/g/2005#home":
                        fieldCateID = WCFieldCateID.Home_Email;
                        break;
                    case "http://schemas.google.com/g/2005#work":
                        fieldCateID = WCFieldCateID.Office_Email;
                        break;
                    case "http://schemas.google.com/g/2005#other":
                        fieldCateID = WCFieldCateID.Other_Email;
                        break;
                }
                int nFieldAppend = 0;
                foreach (WSField field in fieldWSlist)
                {
                    if (field.GetCateID() == fieldCateID)
                        nFieldAppend++;
                }
                // Only emails with a mapped category and a non-null address are staged. The slot
                // index is counted per category as for phones.
                if (fieldCateID != WCFieldCateID.NULL)
                {
                    if (item.Address != null)
                    {
                        WCFieldID fieldID = WSField.GetFieldID(fieldCateID, nFieldAppend);
                        WSField oldField = rCard.EMail.GetField(fieldID);
                        if (oldField != null)
                        {
                            oldField.SetValue(item.Address);
                            fieldWSlist.Add(oldField);
                        }
                        else
                        {
                            WSField newField = new WSField(fieldID, item.Address);
                            fieldWSlist.Add(newField);
                        }
                        nFieldCount++;
                    }
                }
            }
            // Same replace step as for phones: the email section ends up holding only the staged
            // fields.
            rCard.EMail.ClearField();
            foreach (WSField item in fieldWSlist)
            {
                rCard.EMail.Add(item);
            }
            //-----Im--------------
            fieldlist.Clear();
            fieldWSlist.Clear();
            nFieldCount = 0;
            // IMs are mapped by their Protocol URI instead of Rel. Protocols that are not listed
            // are dropped from the card.
            foreach (IMAddress item in rContact.IMs)
            {
                WCFieldCateID fieldCateID = 0;
                switch (item.Protocol)
                {
                    case "http://schemas.google.com/g/2005#MSN":
                        fieldCateID = WCFieldCateID.Msn;
                        break;
                    case "http://schemas.google.com/g/2005#SKYPE":
                        fieldCateID = WCFieldCateID.Skype;
                        break;
                    case "http://schemas.google.com/g/2005#QQ":
                        fieldCateID = WCFieldCateID.QQ;
                        break;
                    case "http://schemas.google.com/g/2005#ICQ":
                        fieldCateID = WCFieldCateID.ICQ;
                        break;
                    case "http://schemas.google.com/g/2005#YAHOO":
                        fieldCateID = WCFieldCateID.YahooMessage;
                        break;
                    case "http://schemas.google.com/g/2005#JABBER":
                        fieldCateID = WCFieldCateID.Jabber;
                        break;
                    case "http://schemas.google.com/g/2005#GOOGLE_TALK":
                        fieldCateID = WCFieldCateID.Google_Talk;
                        break;
                    case "http://schemas.google.com/g/2005#AIM":
                        fieldCateID = WCFieldCateID.AIM;
                        break;
                }
                int nFieldAppend = 0;
                foreach (WSField field in fieldWSlist)
                {
                    if (field.GetCateID() == fieldCateID)
                        nFieldAppend++;
                }
                if (fieldCateID != WCFieldCateID.NULL)
                {
                    if (item.Address != null)
                    {
                        WCFieldID fieldID = WSField.GetFieldID(fieldCateID, nFieldAppend);
                        WSField oldField = rCard.Ims.GetField(fieldID);
                        if (oldField != null)
                        {
                            oldField.SetValue(item.Address);
                            fieldWSlist.Add(oldField);
                        }
                        else
                        {
                            WSField newField = new WSField(fieldID, item.Address);
                            fieldWSlist.Add(newField);
                        }
                        nFieldCount++;
                    }
                }
            }
            // Replaces the card's IM section with the staged fields, again after all lookups of
            // existing fields are done.
            rCard.Ims.ClearField();
            foreach (WSField item in fieldWSlist)
            {
                rCard.Ims.Add(item);
            }

            //-----address--TW30094-------------------
            fieldlist.Clear();
            fieldWSlist.Clear();
            nFieldCount = 0;
            // Addresses map by Rel, with only the label "Other" recognized when Rel is null. Every
            // mapped address is staged, even if all its parts are null.
            foreach (Google.GData.Extensions.StructuredPostalAddress item in rContact.PostalAddresses)
            {
                WCFieldCateID fieldCateID = 0;
                if (item.Rel != null)
                {
                    switch (item.Rel)
                    {
                        case "http://schemas.google.com/g/2005#home":
                            fieldCateID = WCFieldCateID.Home_Address;
                            break;
                        case "http://schemas.google.com/g/2005#work":
                            fieldCateID = WCFieldCateID.Office_Address;
                            break;
                        case "http://schemas.google.com/g/2005#other":
                            fieldCateID = WCFieldCateID.Other_Address;
                            break;
                    }
                }
                else
                {
                    if (item.Label != null)
                    {
                        switch (item.Label)
                        {
                            case "Other":
                                fieldCateID = WCFieldCateID.Other_Address; 
                                break;
                            
                        }
                    
                    }
                }
                int nFieldAppend = 0;
                foreach (WSField field in fieldWSlist)
                {
                    if (field.GetCateID() == fieldCateID)
                        nFieldAppend++;
                }
                if (fieldCateID != WCFieldCateID.NULL)
                {
                    // The parts go into the field's address record. Country is assigned after
                    // CheckAddrFmt, so that call sees the new city, street, state and zip, but not
                    // the new country.
                    WCFieldID fieldID = WSField.GetFieldID(fieldCateID, nFieldAppend);
                    WSField oldField = rCard.Address.GetField(fieldID);
                    if (oldField != null)
                    {
                        oldField.GetBinInfo().city = item.City;
                        oldField.GetBinInfo().Street = item.Street;
                        oldField.GetBinInfo().state = item.Region;
                        oldField.GetBinInfo().zip = item.Postcode;
                        oldField.GetBinInfo().CheckAddrFmt();
                        oldField.GetBinInfo().country = item.Country;
                        fieldWSlist.Add(oldField);
                    }
                    else
                    {
                        WSField newField = new WSField(fieldID);
                        newField.GetBinInfo().city = item.City;
                        newField.GetBinInfo().Street = item.Street;
                        newField.GetBinInfo().state = item.Region;
                        newField.GetBinInfo().zip = item.Postcode;
                        newField.GetBinInfo().CheckAddrFmt();
                        newField.GetBinInfo().country = item.Country;
                        fieldWSlist.Add(newField);
                    }
                    nFieldCount++;
                }
            }
            // The address section now holds only the staged addresses, so addresses that are
            // unmapped on the contact side are removed from the card.
            rCard.Address.ClearField();
            foreach (WSField item in fieldWSlist)
            {
                rCard.Address.Add(item);
            }

            //----other-------------------------------------------
            fieldlist.Clear();
            fieldWSlist.Clear();
            nFieldCount = 0;
            // The nickname is written unconditionally, so a contact without one overwrites the
            // card's nickname with whatever Nickname returns.
            rCard.SetFieldString(WCFieldID.Nick_Name, rContact.Nickname);

            // Without content, the note is set to empty instead of left unchanged.
            if (rContact.Content != null)
            {
                rCard.Note = rContact.Content.Content;
            }
            else rCard.Note = "";
            var WSDateCount = 0;
            // The birthday string goes through FixDate and is then parsed with a new
            // DateTimeFormatInfo, which is culture-independent. A parse failure is logged and the
            // birthday field is left as it was.
            if (rContact.Birthday != null)
            {
                try
                {
                    WSField dateField = new WSField(WCFieldID.Birthday);
                    string fixDateStr = FixDate(rContact.Birthday);
                    dateField.SetValue(Convert.ToDateTime(fixDateStr, new DateTimeFormatInfo()));

                    rCard.SetField(ref dateField);
                    WSDateCount++;
                
                }
                catch (Exception e1)
                {
                   WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.WARNING, "GetContactByCard Exception" + e1.Message);

                }
            }
            var AnnversaryCount = 0;
            var WSAnnaCount = 0;
            // Dates are rebuilt. Anniversaries and "other" events keep separate counters, so each
            // category is indexed from 0. A counter only advances after a successful parse, so a
            // bad date leaves no gap.
            rCard.Date.ClearField();
            for (int i = 0; i < rContact.Events.Count; i++)
            {
                Google.GData.Contacts.Event rEvent = rContact.Events[i];
                if (rEvent.Relation == "anniversary")
                {
                    try
                    {
                        WSField dateField = new WSField(WSField.GetFieldID(WCFieldCateID.Anniversary, AnnversaryCount));
                        dateField.SetValue(Convert.ToDateTime(rEvent.When.StartTime, new DateTimeFormatInfo()));
                        rCard.Date.SetField(ref dateField);
                        WSDateCount++;
                        AnnversaryCount++;
                    }
                    catch (Exception e1)
                    {
                        WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.WARNING, "RemoveContact" + e1.Message);
                    }
               
                }
                // This check is independent of the anniversary check, so an event with relation
                // "anniversary" and label "other" is stored in both categories.
                if (rEvent.Relation == "other" || rEvent.Label == "other" || rEvent.Label == "Other")
                {
                    try
                    {               
                        WSField dateField = new WSField(WSField.GetFieldID(WCFieldCateID.Other_Date, WSAnnaCount));
                        dateField.SetValue(Convert.ToDateTime(rEvent.When.StartTime, new DateTimeFormatInfo()));
                        rCard.Date.SetField(ref dateField);
                        WSDateCount++;
                        WSAnnaCount++;
                    }
                    catch (Exception e1)
                    {
                        WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.WARNING, "GetContactByCard Exception" + e1.Message);
                    }
                }

            }
            //-----Category--------------
            fieldlist.Clear();
            fieldWSlist.Clear();

            // Categories are rebuilt from the group memberships whose Deleted value is exactly the
            // string "false", keyed by the group href.
            rCard.Category.RemoveAll();
            foreach (Google.GData.Contacts.GroupMembership group in rContact.GroupMembership)
            {
                if (group.Deleted == "false")
                    rCard.Category.AddCate(group.HRef, null);
            }

            //-----Pic-------------------------------------
            string strPhotoID = null;
            // The id variable from the thumbnail rewrite is reset here so it can receive the front
            // photo's album id.
            PicasaAlumID = "";
            string strEtag = null;
            string strFilePath = null;

            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Prepare to check front Pic");
           
            // The front image comes from the album when both ids are found. When the photo's ETag
            // equals the caller's FrontEtag, nothing is downloaded, and the card image, FrontEtag
            // and FrontTime stay as they are.
            if (GetAlbumIDPhotoID(true, rContact, ref strPhotoID, ref PicasaAlumID) &&
                    !string.IsNullOrEmpty(strPhotoID) && !string.IsNullOrEmpty(PicasaAlumID))
            {
                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Contact have front Pic");
                if (GetPhotoEtag(ref strEtag, strPhotoID, PicasaAlumID) &&
                    !string.IsNullOrEmpty(strEtag))
                {
                    WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Get the front Etag");
                    if (string.Compare(strEtag, FrontEtag) == 0)
                    {
                        WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Same Etag - skip it");
                    }
                    else
                    {
                        // GPR_NOTEXIST, GPR_SUCCESS and GRP_FAIL share one branch. Each hands
                        // strFilePath to UpdateImage and records the new ETag and the current
                        // time. Only GPR_NETFAIL changes the return value.
                        switch (GetCardImageByID(true, strPhotoID, PicasaAlumID,
                            ref strFilePath))
                        {
                            case PicasaAlbum.GetPhotoRtn.GPR_NOTEXIST:

                            case PicasaAlbum.GetPhotoRtn.GPR_SUCCESS:
                                case PicasaAlbum.GetPhotoRtn.GRP_FAIL:
                                    WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Download front img");
                                    rCard.UpdateImage(strFilePath, WSCard.CardImageType.CIT_FRONT);
                                    WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "rCard Save the img");
                                    FrontEtag = strEtag;
                                    FrontTime = DateTime.Now;
                                    rCard.LastImgFrontModifytime = DateTime.Now;
                                break;
                            case PicasaAlbum.GetPhotoRtn.GPR_NETFAIL:
                                rtn = GetContactRtn.GCR_NETFAIL;
                                break;
                        }
                    }
                }
                else
                {
                    // Without an ETag, the image is fetched unconditionally, and FrontEtag
                    // receives the null or empty ETag that was read.
                    WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Not Get Etag");

                    switch (GetCardImageByID(true, strPhotoID, PicasaAlumID, ref strFilePath))
                    {
                        case PicasaAlbum.GetPhotoRtn.GPR_NOTEXIST:
                        case PicasaAlbum.GetPhotoRtn.GPR_SUCCESS:
                        case PicasaAlbum.GetPhotoRtn.GRP_FAIL:
                            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Download front img");
                            rCard.UpdateImage(strFilePath, WSCard.CardImageType.CIT_FRONT);
                            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "rCard Save the img");
                            FrontEtag = strEtag;
                            FrontTime = DateTime.Now;
                            rCard.LastImgFrontModifytime = DateTime.Now;
                            break;
                        case PicasaAlbum.GetPhotoRtn.GPR_NETFAIL:
                            rtn = GetContactRtn.GCR_NETFAIL;
                            break;
                    }
                }
            }
            else
            {
                // Without album ids, the front image is fetched from Google Drive instead. The
                // file id is the "FGDID" entry in extension field 2, and any exception, such as
                // one from directory creation or the download, is only logged.
                try { 
                    
                    String fileName = "";
                    strFilePath = tempPath;
                    if (!System.IO.Directory.Exists(strFilePath))
                        System.IO.Directory.CreateDirectory(strFilePath);
 

                    // The GUID name keeps repeated downloads from overwriting each other. It is
                    // appended directly, so tempPath must end with a separator for the file to
                    // land inside that folder.
                    strFilePath = strFilePath + Guid.NewGuid().ToString() + ".jpg";
                    fileName = this.ParserContent(rCard.GetField(WCFieldID.GoogleExtentField2).ToDBString(), "FGDID");
                    if (!String.IsNullOrEmpty(fileName))
                    {

                            DriveRestApiResult ret =  GoogleLoginInfo.DriveRestApi.DownloadFile(fileName, strFilePath);
                            if (ret.Success)
                            {
                                rCard.UpdateImage(strFilePath, WSCard.CardImageType.CIT_FRONT);
                                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "rCard Save the img");
                                // strEtag is still null on this path, so FrontEtag becomes null
                                // after a successful Drive download.
                                FrontEtag = strEtag;
                                FrontTime = DateTime.Now;
                                rCard.LastImgFrontModifytime = DateTime.Now;
                                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Img is not exist or GetID error");
                            }
                            else
                                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "DownloadFile CardImageType.CIT_FRONT　google drive fail");
                    }
                }
                catch (Exception ex) {
                    WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "DownloadFile CardImageType.CIT_FRONT google drive fail 1298: " + ex.Message);
                }
            }
            // A network failure on the front image returns before the back image and logo are
            // handled. Every card section above has already been overwritten by then.
            if (rtn == GetContactRtn.GCR_NETFAIL)
                return rtn;

            //BackImage
            strPhotoID = null;
            // All image variables are reset so the back lookup cannot reuse the front image's ids,
            // ETag or path.
            PicasaAlumID = null;
            strEtag = null;
            strFilePath = null;
            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Prepare to check Back Pic");
            // The back image follows the same rules as the front, using BackEtag, BackTime and the
            // back image slot.
            if (GetAlbumIDPhotoID(false, rContact, ref strPhotoID, ref PicasaAlumID) &&
                    !string.IsNullOrEmpty(strPhotoID) && !string.IsNullOrEmpty(PicasaAlumID))
            {
                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Contact have Back Pic");
                if (GetPhotoEtag(ref strEtag, strPhotoID, PicasaAlumID) &&
                    !string.IsNullOrEmpty(strEtag))
                {
                    WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Get the Back Etag");
                    if (string.Compare(strEtag, BackEtag) == 0)
                    {
                        WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Same Etag - skip it");
                    }
                    else
                    {
                        switch (GetCardImageByID(false, strPhotoID, PicasaAlumID, ref strFilePath))
                        {
                            case PicasaAlbum.GetPhotoRtn.GPR_NOTEXIST:
                            case PicasaAlbum.GetPhotoRtn.GPR_SUCCESS:
                            case PicasaAlbum.GetPhotoRtn.GRP_FAIL:
                                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Download back img");
                                rCard.UpdateImage(strFilePath, WSCard.CardImageType.CIT_BACK);
                                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "rCard Save the img");
                                BackEtag = strEtag;
                                BackTime = DateTime.Now;
                                rCard.LastImgBackModifytime = DateTime.Now;
                                break;
                            case PicasaAlbum.GetPhotoRtn.GPR_NETFAIL:
                                rtn = GetContactRtn.GCR_NETFAIL;
                                break;
                        }
                    }
                }
                else
                {
                    switch (GetCardImageByID(false, strPhotoID, PicasaAlumID, ref strFilePath))
                    {
                        case PicasaAlbum.GetPhotoRtn.GPR_NOTEXIST:
                        case PicasaAlbum.GetPhotoRtn.GPR_SUCCESS:
                        case PicasaAlbum.GetPhotoRtn.GRP_FAIL:
                            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Download back img");
                            rCard.UpdateImage(strFilePath, WSCard.CardImageType.CIT_BACK);
                            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "rCard Save the img");
                            BackEtag = strEtag;
                            BackTime = DateTime.Now;
                            rCard.LastImgBackModifytime = DateTime.Now;
                            break;
                        case PicasaAlbum.GetPhotoRtn.GPR_NETFAIL:
                            rtn = GetContactRtn.GCR_NETFAIL;
                            break;
                    }
                }
            }
            else
            {
                    // The Drive fallback for the back image reads the "BGDID" entry from the same
                    // extension field 2 used for the front.
                    try
                    {
                        String fileName = "";
                            strFilePath = tempPath;
                        if (!System.IO.Directory.Exists(strFilePath))
                            System.IO.Directory.CreateDirectory(strFilePath);
           

                            strFilePath = strFilePath + Guid.NewGuid().ToString() + ".jpg";
                        fileName = this.ParserContent(rCard.GetField(WCFieldID.GoogleExtentField2).ToDBString(), "BGDID");
                        if (!String.IsNullOrEmpty(fileName))
                        {

                            DriveRestApiResult ret = GoogleLoginInfo.DriveRestApi.DownloadFile(fileName, strFilePath);
                            if (ret.Success)
                            {
                                
                                rCard.UpdateImage(strFilePath, WSCard.CardImageType.CIT_BACK);
                                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "rCard Save the img");
                                BackEtag = strEtag;
                                BackTime = DateTime.Now;
                                rCard.LastImgBackModifytime = DateTime.Now;
                            }
                            else
                                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "DownloadFile CardImageType.CIT_BACK　google drive fail");
                        }
                    }
                    catch (Exception ex)
                    {
                        WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "DownloadFile CardImageType.CIT_BACK　google drive fail : " + ex.Message);
                    }
            }
            // A network failure on the back image returns before the logo step.
            if (rtn == GetContactRtn.GCR_NETFAIL)
                return rtn;
   
            //logo
            if (!string.IsNullOrEmpty(rContact.PhotoEtag))
            {
                try
                {
                    // A new request is built with the caller's account and password and an empty
                    // application name, then queried for the contact's photo URI.
                    RequestSettings setting = new RequestSettings("", strAcnt, strPw);

                    ContactsRequest cr = new ContactsRequest(setting);
                    System.IO.Stream oStream = cr.Service.Query(rContact.PhotoUri);
                    // The stream is decoded with System.Drawing and saved to a fixed file name in
                    // the project temp folder. Each call overwrites the previous logo file there.
                    System.Drawing.Image resizedImage = System.Drawing.Image.FromStream(oStream);
                    string strPath = WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_TEMP);
                    string filepath = strPath + "gldownlogo.jpg";
                    resizedImage.Save(filepath);
                    rCard.UpdateImage(filepath, WSCard.CardImageType.CIT_LOGO);
                    return GetContactRtn.GCR_SUCCESS;
                }
                catch (Exception e1)
                {
                    // Any failure here, including a decode or save error, is reported as
                    // GCR_NETFAIL even though the card fields were already updated.
                    WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.WARNING, "UpdateImage_Logo Exception" + e1.Message);
                    return GetContactRtn.GCR_NETFAIL;
                }
            }
            else
            {
                // Without a photo ETag, UpdateImage gets an empty path for the logo and the call
                // reports success.
                rCard.UpdateImage("", WSCard.CardImageType.CIT_LOGO);
                return GetContactRtn.GCR_SUCCESS;
            }
        }
    }
}
