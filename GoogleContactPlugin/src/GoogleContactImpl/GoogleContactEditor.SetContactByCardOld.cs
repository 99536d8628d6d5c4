/*
 * Copies a local card's fields into the Google contact entry that is already open for a URI, after
 * first uploading the front and back card images when they are newer than the stored times.
 * SetContactByCardOld looks the contact up in openedContacts and edits its ContactEntry in place,
 * reporting the outcome as an RTN_SETCARD code. Image uploads go through UpdateCardImage, which
 * also updates the front or back etag passed by reference. User-defined, packed and extended
 * values are written through SetUserDefineField, ParserContent and the entry's extended
 * properties, and ClearEmptyUserdefineHead runs last. The worker's cancel flag is checked between
 * stages, and apart from the image uploads the method only changes the in-memory entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml.Linq;
using System.Drawing;

using Google.Contacts;
using Google.GData.Contacts;
using Google.GData.Client;
using Google.GData.Extensions;
using Google.GData.Photos;

using MiriVio;
using WSBSystem;
using WSBUtility;

namespace GoogleContactPlugin.GoogleContactImpl
{
    partial class GoogleContactEditor : GoogleContactInterface.IGoogleContactEditor
    {
        /// <summary>
        /// Returns RS_FAIL when the URI is not open, on a cancel, on most upload failures or on any
        /// exception inside the field-mapping block; RS_IMAGEFULL and RS_CNTFAIL pass specific
        /// image outcomes up to the caller. FrontEtag, BackEtag and strMsg are ref so
        /// UpdateCardImage can hand back new etags and a message. Exceptions thrown before the try
        /// block, in the lookup or the uploads, are not caught by this method.
        /// </summary>
        public RTN_SETCARD SetContactByCardOld(
            string strURI, 
            ref WSCard rCard,
            ref Feed<Group> rGroup,
            ref ContactsRequest rContactRequset,
            ref List<GroupMembership> rAddGroup,
            ref string FrontEtag,
            ref string BackEtag,
            ref DateTime FrontTime,
            ref DateTime BackTime,
            ref XBackgroundWorkerEX worker,
            bool canCancel,
            ref string strMsg)
        {
            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "Start To SetContactByCard Start" );
            // A fresh GoogleContact is created only to give FindContact a ref target to fill; if
            // the URI is not among the opened contacts nothing else runs.
            GoogleContactInterface.IGoogleContact volContact = new GoogleContact();
            if (!openedContacts.FindContact(strURI, ref volContact))
                return RTN_SETCARD.RS_FAIL;

            // Every later step edits this entry object in place, so the mapping below changes the
            // opened contact's entry directly.
            ContactEntry vcEntry = volContact.GetContactEntry();
            // This first cancel check ignores canCancel, so a pending cancel always stops the call
            // before any image upload; the two later checks stop only when canCancel is true.
            if (worker.CancellationPending )
            {
                worker.IsRealCancel = true;
                return RTN_SETCARD.RS_FAIL;
            }

            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "check Front img update time" );
            // The front image is uploaded when the card's image time is later than FrontTime, or
            // when the card has no Front_Pic while FrontTime holds a real time (year after 1900,
            // so a default DateTime with year 1 does not count). Example: card time 10:05 against
            // FrontTime 10:00 gives Compare greater than 0 and triggers the upload.
            if ( (DateTime.Compare( rCard.LastImgFrontModifytime, FrontTime ) > 0)
                || (string.IsNullOrEmpty(rCard.Front_Pic)&&(FrontTime.Year>1900)) )
            {
                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "Card's LastImgFrontModifytime > Setting Files's Time" );
                // true selects the front side and FrontEtag is updated by reference. Each failure
                // code below returns at once, before any contact field has been touched.
                PicasaAlbum.AddPhotoFail rsFront = UpdateCardImage(rCard.Front_Pic_Google, true, vcEntry, ref FrontEtag, ref strMsg);
                if (rsFront == PicasaAlbum.AddPhotoFail.APF_FULL)
                    return RTN_SETCARD.RS_IMAGEFULL;
                if ( rsFront == PicasaAlbum.AddPhotoFail.APF_FAIL )
                    return RTN_SETCARD.RS_FAIL;
                if ( rsFront == PicasaAlbum.AddPhotoFail.APF_GOOGLE_DRIVE_NOT_ENOUGH_SPACE )
                {
                    WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "Upload Front Imgage GOOGLE DRIVE NOT ENOUGH SPACE");
                    return RTN_SETCARD.RS_FAIL;
                }
                // APF_CNTFAIL is passed up as its own code, while a full Drive and a general
                // failure both become RS_FAIL.
                if (rsFront == PicasaAlbum.AddPhotoFail.APF_CNTFAIL)
                    return RTN_SETCARD.RS_CNTFAIL;
                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "Upload Front Imgage" );
            }
            else
            {
                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "Not to Upload" );
            }

            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "Prepare to check back Exist" );
            // Between the two uploads a pending cancel stops the call only when canCancel is set;
            // the front image may already have been uploaded at this point.
            if (worker.CancellationPending && canCancel )
            {
                worker.IsRealCancel = true;
                return RTN_SETCARD.RS_FAIL;
            }

            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "check back img update time" );
            // Same rule as the front image, using BackTime, Back_Pic and BackEtag, with false
            // selecting the back side.
            if ( (DateTime.Compare( rCard.LastImgBackModifytime, BackTime ) > 0)
                || (string.IsNullOrEmpty(rCard.Back_Pic) && (BackTime.Year > 1900)) )
            {
                 WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "Card's LastImgBackModifytime > Setting Files's Time" );
                 PicasaAlbum.AddPhotoFail rsBack = UpdateCardImage(rCard.Back_Pic_Google, false, vcEntry, ref BackEtag, ref strMsg);
                if (rsBack == PicasaAlbum.AddPhotoFail.APF_FULL)
                    return RTN_SETCARD.RS_IMAGEFULL;
                if ( rsBack == PicasaAlbum.AddPhotoFail.APF_FAIL )
                    return RTN_SETCARD.RS_FAIL;
                if ( rsBack == PicasaAlbum.AddPhotoFail.APF_GOOGLE_DRIVE_NOT_ENOUGH_SPACE )
                {
                    WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.INFO, "Upload Front Imgage GOOGLE DRIVE NOT ENOUGH SPACE" );
                    return RTN_SETCARD.RS_FAIL;
                }
                if (rsBack == PicasaAlbum.AddPhotoFail.APF_CNTFAIL)
                    return RTN_SETCARD.RS_CNTFAIL;

                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "Upload Back Imgage" );
            }
            else
            {
                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "Not to Upload" );
            }

            // Last cancel point; after this the field mapping runs to the end or fails as a whole
            // in the catch.
            if (worker.CancellationPending && canCancel )
            {
                worker.IsRealCancel = true;
                return RTN_SETCARD.RS_FAIL;
            }

            // Any exception in the mapping below is logged and turned into RS_FAIL; edits already
            // made to vcEntry before the throw stay in place.
            try
            {
                //
                // Config Name
                //
                if (rCard.Name.Count > 0)
                {
                    // Name mapping runs only when the card has at least one name; with none, the
                    // entry's name element and the user-defined fields for names 2 to 4 are left
                    // untouched.
                    if (vcEntry.Name == null)
                    {
                        vcEntry.Name = new Google.GData.Extensions.Name();
                    }
                    // Family, given and middle names are only overwritten when the card value is
                    // non-null, while full name, prefix and suffix below are always copied, even
                    // when null.
                    if (rCard.Name[0].LastName != null)
                    {
                        vcEntry.Name.FamilyName = rCard.Name[0].LastName;
                        vcEntry.Name.FamilyNamePhonetics = rCard.Name[0].LastNamePhonetic;
                    }
                    if (rCard.Name[0].FirstName != null)
                    {
                        vcEntry.Name.GivenName = rCard.Name[0].FirstName;
                        vcEntry.Name.GivenNamePhonetics = rCard.Name[0].FirstNamePhonetic;
                    }
                    if (rCard.Name[0].MiddleName != null)
                    {
                        vcEntry.Name.AdditionalName = rCard.Name[0].MiddleName;
                    }
                    vcEntry.Name.FullName = rCard.Name[0].Name;
                    vcEntry.Name.NamePrefix = rCard.Name[0].Prefix;
                    vcEntry.Name.NameSuffix = rCard.Name[0].Suffix;

                    // first name 2 to 4
                    for (int i = 2; i <= 4; i++)
                    {
                        // Names 2 to 4 have no place in the Google name element, so each part goes
                        // to a user-defined field keyed like [fn2] with a label such as First
                        // Name2[fn2]; card name i sits at list index i-1.
                        if (i <= rCard.Name.Count)
                        {
                            string strKey = "[fn" + i.ToString() + "]";
                            string strValue = "First Name" + i.ToString() + strKey;
                            SetUserDefineField(vcEntry, strKey, strValue, rCard.Name[i - 1].FirstName);

                            strKey = "[pfn" + i.ToString() + "]";
                            strValue = "First Name Phonetic" + i.ToString() + strKey;
                            SetUserDefineField(vcEntry, strKey, strValue, rCard.Name[i - 1].FirstNamePhonetic);

                            strKey = "[mn" + i.ToString() + "]";
                            strValue = "Middle Name" + i.ToString() + strKey;
                            SetUserDefineField(vcEntry, strKey, strValue, rCard.Name[i - 1].MiddleName);

                            strKey = "[ln" + i.ToString() + "]";
                            strValue = "Last Name" + i.ToString() + strKey;
                            SetUserDefineField(vcEntry, strKey, strValue, rCard.Name[i - 1].LastName);

                            strKey = "[pln" + i.ToString() + "]";
                            strValue = "Last Name Phonetic" + i.ToString() + strKey;
                            SetUserDefineField(vcEntry, strKey, strValue, rCard.Name[i - 1].LastNamePhonetic);

                            strKey = "[pf" + i.ToString() + "]";
                            strValue = "Prefix" + i.ToString() + strKey;
                            SetUserDefineField(vcEntry, strKey, strValue, rCard.Name[i - 1].Prefix);

                            strKey = "[sf" + i.ToString() + "]";
                            strValue = "Suffix" + i.ToString() + strKey;
                            SetUserDefineField(vcEntry, strKey, strValue, rCard.Name[i - 1].Suffix);
                        }
                        else
                        {
                            // Slots beyond the card's name count are passed null rather than
                            // skipped, so all seven keys for each of indexes 2, 3 and 4 reach
                            // SetUserDefineField on every call. Example: with 2 card names, index
                            // 2 gets real values and indexes 3 and 4 get null.
                            string strKey = "[fn" + i.ToString() + "]";
                            string strValue = "First Name" + i.ToString() + strKey;
                            SetUserDefineField(vcEntry, strKey, strValue, null);

                            strKey = "[pfn" + i.ToString() + "]";
                            strValue = "First Name Phonetic" + i.ToString() + strKey;
                            SetUserDefineField(vcEntry, strKey, strValue, null);

                            strKey = "[mn" + i.ToString() + "]";
                            strValue = "Middle Name" + i.ToString() + strKey;
                            SetUserDefineField(vcEntry, strKey, strValue, null);

                            strKey = "[ln" + i.ToString() + "]";
                            strValue = "Last Name" + i.ToString() + strKey;
                            SetUserDefineField(vcEntry, strKey, strValue, null);

                            strKey = "[pln" + i.ToString() + "]";
                            strValue = "Last Name Phonetic" + i.ToString() + strKey;
                            SetUserDefineField(vcEntry, strKey, strValue, null);

                            strKey = "[pf" + i.ToString() + "]";
                            strValue = "Prefix" + i.ToString() + strKey;
                            SetUserDefineField(vcEntry, strKey, strValue, null);

                            strKey = "[sf" + i.ToString() + "]";
                            strValue = "Suffix" + i.ToString() + strKey;
                            SetUserDefineField(vcEntry, strKey, strValue, null);
                        }
                    }
                }

                //
                // Config PPEXT1
                //
                string strPPEXT1Value = null;
                // Finds the first extended property whose name contains [ppext1]; its old value is
                // kept because TAG and UDID1 to UDID3 are read back from it below.
                ExtendedProperty udFieldPPEXT1Value = null;
                foreach (ExtendedProperty udfield in vcEntry.ExtendedProperties)
                {
                    if (udfield.Name != null)
                    {
                        if (udfield.Name.IndexOf("[ppext1]") >= 0)
                        {
                            strPPEXT1Value = udfield.Value;
                            udFieldPPEXT1Value = udfield;
                            break;
                        }
                    }
                }

                // TAG is an 8-character flag string in which position 6 holds the favorite flag
                // and position 7 the read status; the first six characters are kept. Example: old
                // value 10100000 for a favorite, unread card becomes 10100010.
                string strTAGValue = ParserContent(strPPEXT1Value, "TAG");
                bool bFirtTag = false;
                if (!string.IsNullOrEmpty(strTAGValue))
                {
                    if (strTAGValue.Length == 8)
                    {
                        StringBuilder strBuilderTag = new StringBuilder(strTAGValue);
                        if (rCard.CardFavorite == CARD_FAVORITE.CF_TRUE)
                            strBuilderTag[6] = '1';
                        else
                            strBuilderTag[6] = '0';
                        if (rCard.CardStauts == CARD_STATUS.CC_READ)
                            strBuilderTag[7] = '1';
                        else
                            strBuilderTag[7] = '0';

                        bFirtTag = true;
                        strTAGValue = strBuilderTag.ToString();
                    }
                }
                // When there is no TAG or its length is not 8, the first six flags are reset to
                // zero and only the two card flags are appended, e.g. a favorite, read card gives
                // 00000011.
                if (!bFirtTag)
                {
                    strTAGValue = "000000";
                    if (rCard.CardFavorite == CARD_FAVORITE.CF_TRUE)
                        strTAGValue += "1";
                    else
                        strTAGValue += "0";
                    if (rCard.CardStauts == CARD_STATUS.CC_READ)
                        strTAGValue += "1";
                    else
                        strTAGValue += "0";
                }

                // The account ID is capped at 32 characters; a null or empty ID passes through and
                // becomes an empty PPID value when concatenated.
                string strPPAcntIDValue = rCard.PPAcntID;
                if (!string.IsNullOrEmpty(strPPAcntIDValue))
                {
                    if (strPPAcntIDValue.Length > 32)
                        strPPAcntIDValue = strPPAcntIDValue.Substring(0, 32);
                }

                // GetKernelLangIDbyRecogID turns each side's recognition charset into a kernel
                // language id, stored as decimal text under FLANG and RLANG.
                int nFrontLangAndCharSet = (int)WSCard.GetKernelLangIDbyRecogID(rCard.FrontRecogCharSet);
                string strFrontLangAndCharSet = nFrontLangAndCharSet.ToString();

                int nBackLangAndCharSet = (int)WSCard.GetKernelLangIDbyRecogID(rCard.BackRecogCharSet);
                string strBackLangAndCharSet = nBackLangAndCharSet.ToString();

                // UDID1 to UDID3 are not taken from the card; they are read from the old packed
                // value and written back as they were, and are whatever ParserContent returns when
                // no [ppext1] existed.
                string strUDID1 = ParserContent(strPPEXT1Value, "UDID1");
                string strUDID2 = ParserContent(strPPEXT1Value, "UDID2");
                string strUDID3 = ParserContent(strPPEXT1Value, "UDID3");

                // The packed value is a fixed-order sequence of &KEY=value* entries, and this
                // string is what ParserContent parses for TAG and the UDID keys the next time the
                // property is read. Example start: &TAG=00000011*&PPID=...*.
                strPPEXT1Value = "&" + "TAG" + "=" + strTAGValue + "*" +
                        "&" + "PPID" + "=" + strPPAcntIDValue + "*" +
                        "&" + "FLANG" + "=" + strFrontLangAndCharSet + "*" +
                        "&" + "RLANG" + "=" + strBackLangAndCharSet + "*" +
                        "&" + "UDID1" + "=" + strUDID1 + "*" +
                        "&" + "UDID2" + "=" + strUDID2 + "*" +
                        "&" + "UDID3" + "=" + strUDID3 + "*";

                // A new [ppext1] property is added only when none was found; otherwise the
                // existing one is updated in place.
                if (udFieldPPEXT1Value == null)
                {
                    ExtendedProperty udfield = new ExtendedProperty();
                    udfield.Name = "[ppext1]";
                    udfield.Value = strPPEXT1Value;
                    vcEntry.ExtendedProperties.Add(udfield);
                }
                else
                {
                    udFieldPPEXT1Value.Value = strPPEXT1Value;
                }
                //
                //end config PPEXT1
                //

                //
                // Config Extend PPEXT2 ~ PPEXT7
                //
                for (int i = 2; i < 8; i++)
                {
                    // Each i from 2 to 7 maps to the matching GoogleExtentField value, and the
                    // switch has a case for every i in that range.
                    string strPPEXTi = "[ppext" + i.ToString() + "]";
                    MiriVio.WCFieldID fieldID = WCFieldID.NULLFIELD;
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
                    string strPPEXTiValue = rCard.GetFieldString(fieldID);
                    // An empty card value skips the slot entirely, so an existing [ppextN]
                    // property keeps its old value. Matching uses IndexOf, so the first property
                    // whose name contains the key is updated; if none matches, a new property is
                    // added.
                    if (!string.IsNullOrEmpty(strPPEXTiValue))
                    {
                        bool bExist = false;
                        foreach (ExtendedProperty udfield in vcEntry.ExtendedProperties)
                        {
                            if (udfield.Name != null)
                            {
                                if (udfield.Name.IndexOf(strPPEXTi) >= 0)
                                {
                                    udfield.Value = strPPEXTiValue;
                                    bExist = true;
                                    break;
                                }
                            }
                        }                            
                        if(!bExist)
                        {
                            ExtendedProperty udfield = new ExtendedProperty();
                            udfield.Name = strPPEXTi;
                            udfield.Value = strPPEXTiValue;
                            vcEntry.ExtendedProperties.Add(udfield);
                        }
                    }
                }
                //
                // end Config Extend PPEXT2 ~ PPEXT7
                //



                //
                // Company
                //
                for (int i = 0; i < rCard.Organization.Count; ++i)
                {
                    Organization Org = null;
                    // Card organizations reuse existing entries by position; when the card has
                    // more, new ones are appended with rel work. The index returned by Add is used
                    // to fetch the stored item, and a negative index skips that organization.
                    if (i >= vcEntry.Organizations.Count)
                    {
                        Org = new Organization();
                        Org.Rel = ContactsRelationships.IsWork;
                        int idx = vcEntry.Organizations.Add(Org);
                        if (idx >= 0)
                            Org = vcEntry.Organizations[idx];
                        else
                            Org = null;
                    }
                    else
                        Org = vcEntry.Organizations[i];

                    if (Org != null)
                    {
                        Org.Department = rCard.Organization[i].Department;
                        Org.Title = rCard.Organization[i].Position;
                        Org.Name = rCard.Organization[i].Company;
                        // The phonetic company name is only written when a company name exists;
                        // otherwise the entry's old phonetic value stays.
                        if (!string.IsNullOrEmpty(rCard.Organization[i].Company))
                        {
                            Org.PhoneticNameX = rCard.Organization[i].CompanyPhonetic;
                        }
                        
                    }                    
                }

                // Trailing organizations beyond the card's count are removed from the end.
                // Example: 3 on the entry and 1 on the card removes indexes 2 and then 1.
                for (int i = vcEntry.Organizations.Count - 1;
                    i >= rCard.Organization.Count;
                    --i)
                {
                    vcEntry.Organizations.RemoveAt(i);
                }
                // A missing corporation number still calls SetUserDefineField for [csn], passing
                // null, the same way unused name slots are handled.
                if (rCard.CorprationNum != null)
                {
                    string strCorprationNumValue = rCard.CorprationNum.ToString();
                    SetUserDefineField(vcEntry, "[csn]", "Company SN" + "[csn]", strCorprationNumValue);
                }
                else
                {
                    SetUserDefineField(vcEntry, "[csn]", "Company SN" + "[csn]", null);
                }
                //
                // end Company
                //

                //
                // UseDefine
                //
                for (int i = 0; i < 16; ++i)
                {
                    // All 16 user-defined slots are written on every call, keyed [ud1] to [ud16];
                    // the label is the card's header text with the key appended, e.g. header Team
                    // in slot 0 gives Team[ud1].
                    WCFieldID udfid = WSField.GetFieldID(WCFieldCateID.User_Custom_Head, i);
                    WCFieldID udvid = WSField.GetFieldID(WCFieldCateID.User_Custom_Content, i);
                    string udfValue = rCard.GetFieldString(udfid);
                    string udvValue = rCard.GetFieldString(udvid);

                    string key = "[ud" + (i + 1).ToString() + "]";
                    string field = udfValue + key;
                    SetUserDefineField(vcEntry, key, field, udvValue);
                    
                }
                //
                //end User Define
                //


                //
                //  Phone
                //
                int PhoneIdx = 0;
                int UsedPhoneNum = 0;
                // Phones are rebuilt from scratch: the list is cleared, then each card phone whose
                // category is recognised becomes an entry in card order. Unrecognised categories
                // are dropped, and PhoneIdx counts only the kept ones.
                vcEntry.Phonenumbers.Clear();
                for (int i = 0; i < rCard.Phone.Count; ++i)
                {
                    string rel = null;
                    string lab = null;
                    switch (rCard.Phone[i].CateID)
                    {
                        case WCFieldCateID.Mobile:
                            rel = ContactsRelationships.IsMobile;
                            break;
                        case WCFieldCateID.Pager:
                            rel = ContactsRelationships.IsPager;
                            break;
                        case WCFieldCateID.Home_FAX:
                            rel = ContactsRelationships.IsHomeFax;
                            break;
                        case WCFieldCateID.Office_FAX:
                            rel = ContactsRelationships.IsWorkFax;
                            break;
                        case WCFieldCateID.Office_TEL:
                            rel = ContactsRelationships.IsWork;
                            break;
                        case WCFieldCateID.Company_Main_TEL:
                            rel = ContactsRelationships.IsMain;
                            break;
                        case WCFieldCateID.Other_TEL:
                            rel = ContactsRelationships.IsOther;
                            break;
                        case WCFieldCateID.Home_TEL:
                            rel = ContactsRelationships.IsHome;
                            break;
                        case WCFieldCateID.IPhone:
                            lab = "iPhone";
                            break;
                        case WCFieldCateID.GoogleVoice:
                            lab = "grandcentral";
                            break;
                    }
                    if (rel != null || lab != null)
                    {
                        // The switch sets either rel or lab but never both, so each recognised
                        // phone yields one entry, with a standard Rel or, for iPhone and
                        // GoogleVoice, a custom Label.
                        if (!string.IsNullOrEmpty(rel))
                        {
                            bool done = false;
                            if (PhoneIdx < vcEntry.Phonenumbers.Count)
                            {
                                PhoneNumber item = vcEntry.Phonenumbers[PhoneIdx];
                                if (item.Label == null)
                                {
                                    item.Rel = rel;
                                    item.Value = rCard.Phone[i].ToString();
                                    done = true;
                                }
                                else
                                    UsedPhoneNum++;
                            }

                            if (!done)
                            {
                                PhoneNumber item = new PhoneNumber(rCard.Phone[i].ToString() );
                                item.Rel = rel;
                                vcEntry.Phonenumbers.Add(item);
                            }
                        }

                        if (!string.IsNullOrEmpty(lab))
                        {
                            bool done = false;
                            if (PhoneIdx < vcEntry.Phonenumbers.Count)
                            {
                                PhoneNumber item = vcEntry.Phonenumbers[PhoneIdx];
                                if (item.Rel == null)
                                {
                                    item.Label = lab;
                                    item.Value = rCard.Phone[i].ToString();
                                    done = true;
                                }
                                else
                                    UsedPhoneNum++;
                            }

                            if (!done)
                            {
                                PhoneNumber item = new PhoneNumber(rCard.Phone[i].ToString() );
                                item.Label = lab;
                                vcEntry.Phonenumbers.Add(item);
                            }
                        }
                        PhoneIdx++;
                    }
                }

                for (int i = vcEntry.Phonenumbers.Count - 1;
                    i >= (PhoneIdx + UsedPhoneNum);
                    --i)
                {
                    vcEntry.Phonenumbers.RemoveAt(i);
                }
                //
                //end Phone
                //

                //
                //  Web Part
                //
                PhoneIdx = 0;
                // Card-image links, tagged [fci] for front and [rci] for back in their label, are
                // picked out before the websites are cleared so they can be re-added after the
                // card's own sites. If several carry the same tag, the last one found wins.
                Google.GData.Contacts.Website FSPWebElem = null;
                Google.GData.Contacts.Website BSPWebElem = null;
                foreach (Google.GData.Contacts.Website item in vcEntry.Websites)
                {
                    if (item.Label != null)
                    {
                        if (item.Label.IndexOf("[fci]") >= 0)
                        {
                            FSPWebElem = item;
                        }

                        if (item.Label.IndexOf("[rci]") >= 0)
                        {
                            BSPWebElem = item;
                        }
                    }
                }

                string googlePrefixStr = "https://picasaweb.google.com/";

                string googlePrefixValue = "";
                string oidValue = "";
                string pidValue = "";
                string sTmp = "";
                int nIndex;
                // A link that still contains the old album prefix is rewritten to a photos link.
                // The text after the prefix is split: oid is everything before the first '/', and
                // pid is everything after the last '#'. Example: suffix 123/Album#456 gives oid
                // 123 and pid 456. A suffix with no '/' makes Substring throw, and the catch turns
                // that into RS_FAIL.
                if (FSPWebElem != null)
                {
                    if (FSPWebElem.Href != null)
                    {
                        if (FSPWebElem.Href.IndexOf(googlePrefixStr) >= 0)
                        {
                            sTmp = FSPWebElem.Href.Substring(googlePrefixStr.Length);
							nIndex = sTmp.IndexOf("/");
							oidValue = sTmp.Substring(0, nIndex);

							nIndex = sTmp.LastIndexOf("#");
							pidValue = sTmp.Substring( nIndex + 1);
							FSPWebElem.Href = "https://plus.google.com/photos?" + "pid=" + pidValue + "&oid=" + oidValue;
                        }
                    }
                }
				
				// Same rewrite for the back-image link; oidValue and pidValue are simply
				// overwritten.
				if (BSPWebElem != null)
                {
                    if (BSPWebElem.Href != null)
                    {
                        if (BSPWebElem.Href.IndexOf(googlePrefixStr) >= 0)
                        {
                            sTmp = BSPWebElem.Href.Substring(googlePrefixStr.Length);
                            nIndex = sTmp.IndexOf("/");
                            oidValue = sTmp.Substring(0, nIndex);

                            nIndex = sTmp.LastIndexOf("#");
                            pidValue = sTmp.Substring( nIndex + 1);
                            BSPWebElem.Href = "https://plus.google.com/photos?" + "pid=" + pidValue + "&oid=" + oidValue;
                        }
                    }
                }

                // Websites are rebuilt like phones: the list is cleared, and each recognised
                // category is appended in card order with its rel string, while other categories
                // are dropped.
                vcEntry.Websites.Clear();
                for (int i = 0; i < rCard.Web.Count; ++i)
                {
                    string rel = null;
                    switch (rCard.Web[i].CateID)
                    {
                        case WCFieldCateID.Home_Web:
                            rel = "home";
                            break;
                        case WCFieldCateID.Office_Web:
                            rel = "work";
                            break;
                        case WCFieldCateID.Other_Web:
                            rel = "other";
                            break;
                        case WCFieldCateID.Blog:
                            rel = "blog";
                            break;
                        case WCFieldCateID.HomePage:
                            rel = "home-page";
                            break;
                        case WCFieldCateID.PersonInfo:
                            rel = "profile";
                            break;
                    }
                    if (rel != null)
                    {
                        if (PhoneIdx < vcEntry.Websites.Count)
                        {
                            Google.GData.Contacts.Website item = vcEntry.Websites[PhoneIdx];
                            item.Rel = rel;
                            item.Href = rCard.Web[i].ToString();
                        }
                        else
                        {
                            Google.GData.Contacts.Website item = new Google.GData.Contacts.Website();
                            item.Rel = rel;
                            item.Href = rCard.Web[i].ToString();
                            vcEntry.Websites.Add(item);
                        }
                        PhoneIdx++;
                    }
                }

                // The preserved image links are added back at the end, front before back, so they
                // follow the card's own sites.
                if (FSPWebElem != null)
                {
                    vcEntry.Websites.Add(FSPWebElem);
                }
                if (BSPWebElem != null)
                {
                    vcEntry.Websites.Add(BSPWebElem);
                }
                //
                //end Web Part
                //



                //
                //  email
                //
                PhoneIdx = 0;
                // Emails follow the same clear-and-append pattern; only the home, work and other
                // categories are kept.
                vcEntry.Emails.Clear();
                for (int i = 0; i < rCard.EMail.Count; ++i)
                {
                    string rel = null;
                    switch (rCard.EMail[i].CateID)
                    {
                        case WCFieldCateID.Home_Email:
                            rel = ContactsRelationships.IsHome;
                            break;
                        case WCFieldCateID.Office_Email:
                            rel = ContactsRelationships.IsWork;
                            break;
                        case WCFieldCateID.Other_Email:
                            rel = ContactsRelationships.IsOther;
                            break;
                    }
                    if (rel != null)
                    {
                        if (PhoneIdx < vcEntry.Emails.Count)
                        {
                            Google.GData.Extensions.EMail item = vcEntry.Emails[PhoneIdx];
                            item.Rel = rel;
                            item.Address = rCard.EMail[i].ToString();
                        }
                        else
                        {
                            Google.GData.Extensions.EMail item = new Google.GData.Extensions.EMail(rCard.EMail[i].ToString() );
                            item.Rel = rel;
                            vcEntry.Emails.Add(item);
                        }
                        PhoneIdx++;
                    }
                }
                //
                // end email
                //


                //
                //  im
                //
                PhoneIdx = 0;
                // IMs are rebuilt the same way; every entry gets rel other, and its category picks
                // the protocol, with QQ and AIM set from literal protocol strings.
                vcEntry.IMs.Clear();
                for (int i = 0; i < rCard.Ims.Count; ++i)
                {
                    string protocol = null;
                    switch (rCard.Ims[i].CateID)
                    {
                        case WCFieldCateID.Msn:
                            protocol = ContactsProtocols.IsMSN;
                            break;
                        case WCFieldCateID.Skype:
                            protocol = ContactsProtocols.IsSkype;
                            break;
                        case WCFieldCateID.QQ:
                            protocol = "http://schemas.google.com/g/2005#QQ";
                            break;
                        case WCFieldCateID.ICQ:
                            protocol = ContactsProtocols.IsICQ;
                            break;
                        case WCFieldCateID.YahooMessage:
                            protocol = ContactsProtocols.IsYahoo;
                            break;
                        case WCFieldCateID.Jabber:
                            protocol = ContactsProtocols.IsJabber;
                            break;
                        case WCFieldCateID.Google_Talk:
                            protocol = ContactsProtocols.IsGoogleTalk;
                            break;
                        case WCFieldCateID.AIM:
                            protocol = "http://schemas.google.com/g/2005#AIM";
                            break;
                    }
                    if (protocol != null)
                    {
                        if (PhoneIdx < vcEntry.IMs.Count)
                        {
                            IMAddress item = vcEntry.IMs[PhoneIdx];
                            item.Protocol = protocol;
                            item.Rel = ContactsRelationships.IsOther;
                            item.Address = rCard.Ims[i].ToString();
                        }
                        else
                        {
                            IMAddress item = new IMAddress(rCard.Ims[i].ToString());
                            item.Protocol = protocol;
                            item.Rel = ContactsRelationships.IsOther;
                            vcEntry.IMs.Add(item);
                        }
                        PhoneIdx++;
                    }
                }
                //
                //end IM
                //

                //
                //  birthday
                //
                WSField birthdayField = rCard.GetField( WCFieldID.Birthday );
                // DateTime.ToString(IFormatProvider) uses the general pattern, short date plus
                // long time, so the text starts with yyyy-MM-dd and its first 10 characters are
                // the date alone; e.g. 7 March 1985 gives 1985-03-07. A result shorter than 10
                // leaves the birthday unchanged, and a missing birthday field clears it.
                if (birthdayField != null)
                {
                    DateTimeFormatInfo WCDateTimeFormatInfo = new DateTimeFormatInfo();
                    WCDateTimeFormatInfo.ShortDatePattern = "yyyy-MM-dd";
                    WCDateTimeFormatInfo.DateSeparator = "-";
                    WCDateTimeFormatInfo.FullDateTimePattern = "yyyy-MM-dd";

                    string sBirthday = birthdayField.ToDateTimeValue().ToString(WCDateTimeFormatInfo);
                    if (sBirthday.Length >= 10)
                        vcEntry.Birthday = sBirthday.Substring(0, 10);
                }
                else
                {
                    vcEntry.Birthday = null;
                }

                //
                // events
                //
                PhoneIdx = 0;
                // Unlike the other lists, events are not cleared first: existing events are
                // updated in place by position, new ones are appended as all-day events, and the
                // trailing ones are removed below. Only anniversary and other dates are kept.
                // Example: 3 events on the entry and 1 anniversary on the card updates index 0 and
                // removes indexes 2 and 1.
                for (int i = 0; i < rCard.Date.Count; ++i)
                {
                    string rel = null;
                    switch (rCard.Date[i].CateID)
                    {
                        case WCFieldCateID.Anniversary:
                            rel = "anniversary";
                            break;
                        case WCFieldCateID.Other_Date:
                            rel = "other";
                            break;
                    }
                    if (rel != null)
                    {
                        if (PhoneIdx < vcEntry.Events.Count)
                        {
                            Google.GData.Contacts.Event item = vcEntry.Events[PhoneIdx];
                            item.Relation = rel;
                            // A reused event gets the same card date as start and end; its
                            // existing all-day setting is left as it was.
                            item.When.StartTime = rCard.Date[i].ToDateTimeValue();
                            item.When.EndTime = rCard.Date[i].ToDateTimeValue();
                        }
                        else
                        {
                            Google.GData.Contacts.Event item = new Google.GData.Contacts.Event();
                            item.Relation = rel;
                            item.When = new Google.GData.Extensions.When(rCard.Date[i].ToDateTimeValue(), rCard.Date[i].ToDateTimeValue(), true);
                            vcEntry.Events.Add(item);
                        }
                        PhoneIdx++;
                    }
                }
                for (int i = vcEntry.Events.Count - 1;
                    i >= PhoneIdx;
                    --i)
                {
                    vcEntry.Events.RemoveAt(i);
                }
                //
                // end events
                //

                //
                // Address
                //
                PhoneIdx = 0;
                // Addresses are rebuilt by clear and append; each entry copies street, city,
                // state, zip and country from GetBinInfo, plus the card's formatted text.
                vcEntry.PostalAddresses.Clear();
                for (int i = 0; i < rCard.Address.Count; ++i)
                {
                    string rel = null;
                    switch (rCard.Address[i].CateID)
                    {
                        case WCFieldCateID.Home_Address:
                            rel = ContactsRelationships.IsHome;
                            break;
                        case WCFieldCateID.Office_Address:
                            rel = ContactsRelationships.IsWork;
                            break;
                        case WCFieldCateID.Other_Address:
                            rel = ContactsRelationships.IsOther;
                            break;
                    }
                    if (rel != null)
                    {
                        if (PhoneIdx < vcEntry.PostalAddresses.Count)
                        {
                            StructuredPostalAddress item = vcEntry.PostalAddresses[PhoneIdx];
                            item.Rel = rel;
                            item.Street = rCard.Address[i].GetBinInfo().Street;
                            item.City = rCard.Address[i].GetBinInfo().city;
                            item.Region = rCard.Address[i].GetBinInfo().state;
                            item.Postcode = rCard.Address[i].GetBinInfo().zip;
                            item.Country = rCard.Address[i].GetBinInfo().country;
                            item.FormattedAddress = rCard.Address[i].ToString();
                        }
                        else
                        {
                            StructuredPostalAddress item = new StructuredPostalAddress();
                            item.Street = rCard.Address[i].GetBinInfo().Street;
                            item.City = rCard.Address[i].GetBinInfo().city;
                            item.Region = rCard.Address[i].GetBinInfo().state;
                            item.Postcode = rCard.Address[i].GetBinInfo().zip;
                            item.Country = rCard.Address[i].GetBinInfo().country;
                            item.FormattedAddress = rCard.Address[i].ToString();
                            item.Rel = rel;
                            vcEntry.PostalAddresses.Add(item);
                        }
                        PhoneIdx++;
                    }
                }
                //
                //end Addess
                //              

                //
                //  nickname
                //
                if (rCard.NickName != null)
                {
                    // A card without a nickname clears the entry's nickname.
                    vcEntry.Nickname = rCard.NickName.ToString();
                }
                else
                    vcEntry.Nickname = null;
                //
                // end nickname
                //
                                
                //
                //  Notes
                //
                if (rCard.Note.Length > 0)
                {
                    // A Content element is created only when a note exists; an empty note clears
                    // the existing text but keeps the element.
                    if (vcEntry.Content == null)
                    {
                        AtomContent item = new AtomContent();
                        item.Content = rCard.Note;
                        vcEntry.Content = item;
                    }
                    else
                    {
                        vcEntry.Content.Content = rCard.Note;
                    }
                }
                else
                {
                    if (vcEntry.Content != null)
                    {
                        vcEntry.Content.Content = null;
                    }
                }
                //
                // end notes
                //

                //
                //  Config Group
                //
                vcEntry.GroupMembership.Clear();
                // Group membership is replaced as a whole: each card category ID becomes one
                // membership href, so groups not on the card are dropped from the entry.
                for (int i = 0; i < rCard.Category.Count; ++i)
                {
                    GroupMembership item = new GroupMembership();
                    item.HRef = rCard.Category[i].ID;
                    vcEntry.GroupMembership.Add(item);
                }
                //
                // end config Group
                //

                ClearEmptyUserdefineHead(vcEntry);
    
                // Reached only after every mapping step and ClearEmptyUserdefineHead have
                // finished; no save of the entry is issued here.
                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "End To SetContactByCard Start" );
                return RTN_SETCARD.RS_SUCCESS;
            }
            catch ( Exception e )
            {
                 // Any exception in the mapping ends here with RS_FAIL, and the message is logged
                 // at error level; uploads and edits done before the throw are not undone.
                 WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "SetContactByCard Exception"+e.Message );
                return RTN_SETCARD.RS_FAIL;
            } 
        }
    }
}
