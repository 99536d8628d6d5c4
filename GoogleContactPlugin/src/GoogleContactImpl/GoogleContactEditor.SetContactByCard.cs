/*
 * Copies one local card onto the Google contact entry that is already open under a given URI,
 * field group by field group, and reports the outcome as an RTN_SETCARD code. It first finds the
 * entry, then uploads the front and back card images only when their stored timestamps show they
 * changed, and checks for cancellation between these stages. After that it rewrites names, the
 * "[ppext1]" tag and id string, extension properties, organizations, user-defined fields, phones,
 * websites, emails, IMs, birthday, events, addresses, nickname, note and group membership. Most
 * repeated fields are rebuilt in card order. Card entries whose category has no Google mapping are
 * skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MiriVio;
using WSBUtility;
using Google.Contacts;
using Google.GData.Extensions;
using Google.GData.Contacts;
using Google.GData.Client;
using WSBSystem;
using System.Text.RegularExpressions;
using Group = Google.Contacts.Group;
using System.Globalization;
namespace GoogleContactPlugin.GoogleContactImpl
{
    partial class GoogleContactEditor : GoogleContactInterface.IGoogleContactEditor
    {
        /// <summary>
        /// Writes rCard into the open entry for strURI and returns RS_SUCCESS, RS_FAIL,
        /// RS_IMAGEFULL or RS_CNTFAIL. FrontEtag, BackEtag and strMsg are passed by ref into
        /// UpdateCardImage. FrontTime and BackTime are only read here, as the last recorded image
        /// times. The card itself also changes: "[ppext2]" values read back after an image upload
        /// are stored into its GoogleExtentField2. Cancellation is honoured only before the
        /// field-copy stage starts.
        /// </summary>
        public RTN_SETCARD SetContactByCard(string strURI, ref WSCard rCard, ref Feed<Group> rGroup, ref ContactsRequest rContactRequset, ref List<GroupMembership> rAddGroup, ref string FrontEtag, ref string BackEtag, ref DateTime FrontTime, ref DateTime BackTime, ref XBackgroundWorkerEX worker, bool canCancel, ref string strMsg)
        {
            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "Start To SetContactByCard Start");
            // This instance is only a holder for the ref argument; FindContact replaces it with
            // the opened contact when it succeeds.
            GoogleContactInterface.IGoogleContact rContact = new GoogleContact();
            // Without an open contact for this URI there is no entry to edit, so the method stops
            // before touching the card or any image.
            if (!openedContacts.FindContact(strURI, ref rContact))
            {
                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "FindContact failed, return RS_FAIL!!!");
                return RTN_SETCARD.RS_FAIL;
            }
            ContactEntry rContactEntry = rContact.GetContactEntry();
            // This first cancellation check ignores canCancel, so a pending cancel always aborts
            // here, before any upload. The later checks require canCancel as well.
            if (worker.CancellationPending)
            {
                worker.IsRealCancel = true;
                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "Cancel, return RS_FAIL!!!");
                return RTN_SETCARD.RS_FAIL;
            }
            //Check Front img update time
            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "check Front img update time");
            // The front image is uploaded when the card's front image time is later than
            // FrontTime, or when the card has no front picture and FrontTime is a real recorded
            // time. A default DateTime (year 1) does not pass the Year > 1900 test. Example: card
            // time 2 h later than FrontTime → upload; Front_Pic empty and FrontTime still default
            // → no upload.
            if ((DateTime.Compare(rCard.LastImgFrontModifytime, FrontTime) > 0) || (string.IsNullOrEmpty(rCard.Front_Pic) && FrontTime.Year > 1900))
            {
                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "Card's LastImgFrontModifytime > Setting Files's Time");
                // The upload uses Front_Pic_Google, not Front_Pic; the true argument selects the
                // front side. FrontEtag and strMsg may be updated by the call.
                PicasaAlbum.AddPhotoFail uploadResult = UpdateCardImage(rCard.Front_Pic_Google, true, rContactEntry, ref FrontEtag, ref strMsg);
                // After the upload, every extended property whose name contains "[ppext2]" is
                // copied into the card's GoogleExtentField2. If several names match, the last one
                // processed is the value left on the card. This runs before the result is checked,
                // so it also happens when the upload failed.
                foreach (ExtendedProperty ep in rContactEntry.ExtendedProperties)
                {
                    if (ep.Name.IndexOf("[ppext2]") >= 0)
                    {
                        WSField rOrganField = new WSField(WCFieldID.GoogleExtentField2);
                        rOrganField.SetValue(ep.Value);
                        rCard.SetField(ref rOrganField);
                    }
                }
                // Upload failures end the whole method at once, so no text fields are written for
                // this card. A full album maps to RS_IMAGEFULL, a count failure to RS_CNTFAIL, and
                // both plain failure and lack of Drive space to RS_FAIL.
                switch (uploadResult)
                {
                    case PicasaAlbum.AddPhotoFail.APF_FULL:
                        return RTN_SETCARD.RS_IMAGEFULL;
                    case PicasaAlbum.AddPhotoFail.APF_FAIL:
                        return RTN_SETCARD.RS_FAIL;
                    case PicasaAlbum.AddPhotoFail.APF_GOOGLE_DRIVE_NOT_ENOUGH_SPACE:
                        WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.WARNING, "Upload Front Imgage GOOGLE DRIVE NOT ENOUGH SPACE");
                        return RTN_SETCARD.RS_FAIL;
                    case PicasaAlbum.AddPhotoFail.APF_CNTFAIL:
                        return RTN_SETCARD.RS_CNTFAIL;
                    // Any other result, including those not listed, counts as success, and
                    // processing goes on to the back image.
                    default:
                        WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "Upload Front Imgage");
                        break;
                }
            }
            else
            {
                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "Not to Upload");
            }

            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "Prepare to check back Exist");
            // From here on, a pending cancel aborts only when the caller allowed cancelling. A
            // front image already uploaded stays uploaded.
            if (worker.CancellationPending && canCancel)
            {
                worker.IsRealCancel = true;
                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "Cancel, return RS_FAIL!!!");
                return RTN_SETCARD.RS_FAIL;
            }
            //Check back img update time
            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "check back img update time");
            // Same rule as for the front image, using LastImgBackModifytime, Back_Pic and
            // BackTime.
            if ((DateTime.Compare(rCard.LastImgBackModifytime, BackTime) > 0) || (string.IsNullOrEmpty(rCard.Back_Pic) && BackTime.Year > 1900))
            {
                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "Card's LastImgBackModifytime > Setting Files's Time");
                // The false argument selects the back side; BackEtag is the etag updated for this
                // upload.
                PicasaAlbum.AddPhotoFail uploadResult = UpdateCardImage(rCard.Back_Pic_Google, false, rContactEntry, ref BackEtag, ref strMsg);
                // The "[ppext2]" value is copied back to the card after the back upload as well,
                // so a value changed by that upload is what the card ends with.
                foreach (ExtendedProperty ep in rContactEntry.ExtendedProperties)
                {
                    if (ep.Name.IndexOf("[ppext2]") >= 0)
                    {
                        WSField rOrganField = new WSField(WCFieldID.GoogleExtentField2);
                        rOrganField.SetValue(ep.Value);
                        rCard.SetField(ref rOrganField);
                    }
                }
                // Same mapping of results to return codes as for the front image. This log line
                // reuses the front wording even though the back upload failed.
                switch (uploadResult)
                {
                    case PicasaAlbum.AddPhotoFail.APF_FULL:
                        return RTN_SETCARD.RS_IMAGEFULL;
                    case PicasaAlbum.AddPhotoFail.APF_FAIL:
                        return RTN_SETCARD.RS_FAIL;
                    case PicasaAlbum.AddPhotoFail.APF_GOOGLE_DRIVE_NOT_ENOUGH_SPACE:
                        WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.WARNING, "Upload Front Imgage GOOGLE DRIVE NOT ENOUGH SPACE");
                        return RTN_SETCARD.RS_FAIL;
                    case PicasaAlbum.AddPhotoFail.APF_CNTFAIL:
                        return RTN_SETCARD.RS_CNTFAIL;
                    default:
                        WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "Upload Back Imgage");
                        break;
                }
            }
            else
            {
                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "Not to Upload");
            }

            // This is the last cancellation point. Once field copying begins, the method runs to
            // the end or to an exception.
            if (worker.CancellationPending && canCancel)
            {
                worker.IsRealCancel = true;
                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "Cancel, return RS_FAIL!!!");
                return RTN_SETCARD.RS_FAIL;
            }
            // Any exception in the field copy is logged and turned into RS_FAIL. Changes already
            // made to rContactEntry before the exception stay on the entry object.
            try
            {
                //===Name===
                if (rCard.Name.Count > 0)
                {
                    // Only the card's first name record maps to the entry's structured Name. It is
                    // created here when the entry has none, so the assignments below have a
                    // target.
                    if (rContactEntry.Name == null)
                    {
                        rContactEntry.Name = new Name();
                    }
                    // A phonetic family name is written only together with a non-empty last name.
                    // When the card's last name is empty, only FamilyName is cleared and
                    // FamilyNamePhonetics is left as it was. GivenName follows the same rule
                    // below.
                    if (rCard.Name[0].LastName.Length > 0)
                    {
                        rContactEntry.Name.FamilyName = rCard.Name[0].LastName;
                        rContactEntry.Name.FamilyNamePhonetics = rCard.Name[0].LastNamePhonetic;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(rContactEntry.Name.FamilyName))
                            rContactEntry.Name.FamilyName = null; ;
                    }
                    if (rCard.Name[0].FirstName.Length > 0)
                    {
                        rContactEntry.Name.GivenName = rCard.Name[0].FirstName;
                        rContactEntry.Name.GivenNamePhonetics = rCard.Name[0].FirstNamePhonetic;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(rContactEntry.Name.GivenName))
                            rContactEntry.Name.GivenName = null;
                    }
                    // AdditionalName takes the middle name, or is cleared when the card has none
                    // and the entry had one.
                    if (rCard.Name[0].MiddleName.Length > 0)
                    {
                        rContactEntry.Name.AdditionalName = rCard.Name[0].MiddleName;
                    }
                    else if (!string.IsNullOrEmpty(rContactEntry.Name.AdditionalName) &&
                        string.IsNullOrEmpty(rCard.Name[0].MiddleName))
                    {
                        rContactEntry.Name.AdditionalName = null;
                    }
                    // FullName, NamePrefix and NameSuffix mirror the card directly. An empty or
                    // null card value clears the entry value.
                    if (string.IsNullOrEmpty(rCard.Name[0].Name))
                    {
                        rContactEntry.Name.FullName = null;
                    }
                    else
                    {
                        rContactEntry.Name.FullName = rCard.Name[0].Name;
                    }
                    if (string.IsNullOrEmpty(rCard.Name[0].Prefix))
                    {
                        rContactEntry.Name.NamePrefix = null;
                    }
                    else
                    {
                        rContactEntry.Name.NamePrefix = rCard.Name[0].Prefix;
                    }
                    if (string.IsNullOrEmpty(rCard.Name[0].Suffix))
                    {
                        rContactEntry.Name.NameSuffix = null;
                    }
                    else
                    {
                        rContactEntry.Name.NameSuffix = rCard.Name[0].Suffix;
                    }
                    // Name records 2 to 4 go into user-defined fields, one field per name part.
                    // Example: with Name.Count = 2, i = 2 writes parts of Name[1], while i = 3 and
                    // 4 fall to the else branch and pass null. Records past the fourth are not
                    // written.
                    for (int i = 2; i <= 4; i++)
                    {
                        if (i <= rCard.Name.Count)
                        {
                            // Each field has a bracketed header used for lookup and a label that
                            // ends in that header. For i = 2 the header is "[fn2]" and the label
                            // is "First Name2[fn2]".
                            string strHeader = "[fn" + i.ToString() + "]";
                            string strdef = "First Name" + i.ToString() + strHeader;
                            SetUserDefineField(rContactEntry, strHeader, strdef, rCard.Name[i - 1].FirstName);
                            strHeader = "[pfn" + i.ToString() + "]";
                            strdef = "First Name Phonetic" + i.ToString() + strHeader;
                            SetUserDefineField(rContactEntry, strHeader, strdef, rCard.Name[i - 1].FirstNamePhonetic);
                            strHeader = "[mn" + i.ToString() + "]";
                            strdef = "Middle Name" + i.ToString() + strHeader;
                            SetUserDefineField(rContactEntry, strHeader, strdef, rCard.Name[i - 1].MiddleName);
                            strHeader = "[ln" + i.ToString() + "]";
                            strdef = "Last Name" + i.ToString() + strHeader;
                            SetUserDefineField(rContactEntry, strHeader, strdef, rCard.Name[i - 1].LastName);
                            strHeader = "[pln" + i.ToString() + "]";
                            strdef = "Last Name Phonetic" + i.ToString() + strHeader;
                            SetUserDefineField(rContactEntry, strHeader, strdef, rCard.Name[i - 1].LastNamePhonetic);
                            strHeader = "[pf" + i.ToString() + "]";
                            strdef = "Prefix" + i.ToString() + strHeader;
                            SetUserDefineField(rContactEntry, strHeader, strdef, rCard.Name[i - 1].Prefix);
                            strHeader = "[sf" + i.ToString() + "]";
                            strdef = "Suffix" + i.ToString() + strHeader;
                            SetUserDefineField(rContactEntry, strHeader, strdef, rCard.Name[i - 1].Suffix);
                        }
                        else
                        {
                            // Slots the card does not fill get null for every part. This gives
                            // SetUserDefineField the chance to blank values left over from an
                            // earlier, longer name list.
                            string strHeader = "[fn" + i.ToString() + "]";
                            string strdef = "First Name" + i.ToString() + strHeader;
                            SetUserDefineField(rContactEntry, strHeader, strdef, null);
                            strHeader = "[pfn" + i.ToString() + "]";
                            strdef = "First Name Phonetic" + i.ToString() + strHeader;
                            SetUserDefineField(rContactEntry, strHeader, strdef, null);
                            strHeader = "[mn" + i.ToString() + "]";
                            strdef = "Middle Name" + i.ToString() + strHeader;
                            SetUserDefineField(rContactEntry, strHeader, strdef, null);
                            strHeader = "[ln" + i.ToString() + "]";
                            strdef = "Last Name" + i.ToString() + strHeader;
                            SetUserDefineField(rContactEntry, strHeader, strdef, null);
                            strHeader = "[pln" + i.ToString() + "]";
                            strdef = "Last Name Phonetic" + i.ToString() + strHeader;
                            SetUserDefineField(rContactEntry, strHeader, strdef, null);
                            strHeader = "[pf" + i.ToString() + "]";
                            strdef = "Prefix" + i.ToString() + strHeader;
                            SetUserDefineField(rContactEntry, strHeader, strdef, null);
                            strHeader = "[sf" + i.ToString() + "]";
                            strdef = "Suffix" + i.ToString() + strHeader;
                            SetUserDefineField(rContactEntry, strHeader, strdef, null);
                        }
                    }
                }
                else
                {
                    // A card with no name records removes the entry's structured Name entirely.
                    // The numbered name fields are then left untouched.
                    rContactEntry.Name = null;
                }
                //===name===

                string strTheOtherContect = null;
                // The first extended property whose name contains "[ppext1]" holds the packed tag
                // and id string. It is kept so it can be updated in place. If none is found,
                // strTheOtherContect stays null when it is parsed below.
                ExtendedProperty foundSEPproperty = null;
                foreach (ExtendedProperty ep in rContactEntry.ExtendedProperties)
                {
                    if (null != ep.Name)
                    {
                        if (ep.Name.IndexOf("[ppext1]") >= 0)
                        {
                            strTheOtherContect = ep.Value;
                            foundSEPproperty = ep;
                            break;
                        }
                    }
                }
                #region === Extention1 ====
                // PPID
                // Language ID
                // TAG
                string strTag = ParserContent(strTheOtherContect, "TAG");
                // An existing TAG keeps its first six characters only when it is exactly 8 long.
                // Index 6 becomes the favorite flag and index 7 the read flag. Example: "00000000"
                // on a favorite, unread card becomes "00000010".
                bool foundTag = false;
                if (!string.IsNullOrEmpty(strTag))
                {
                    if (strTag.Length == 8)
                    {
                        StringBuilder rbuilder = new StringBuilder(strTag);
                        if (rCard.CardFavorite == CARD_FAVORITE.CF_TRUE)
                            rbuilder[6] = '1';
                        else rbuilder[6] = '0';
                        if (rCard.CardStauts == CARD_STATUS.CC_UNREAD)
                            rbuilder[7] = '0';
                        else rbuilder[7] = '1';
                        foundTag = true;
                        strTag = rbuilder.ToString();
                    }
                }
                if (!foundTag)
                {
                    // Without a usable tag, one is built from six zeros plus the favorite and read
                    // flags. Example: a favorite card with status CC_READ gives "00000011". Here
                    // the read flag is '1' only for CC_READ, while the rewrite above uses '0' only
                    // for CC_UNREAD.
                    strTag = "000000";
                    if (rCard.CardFavorite == CARD_FAVORITE.CF_TRUE)
                        strTag += "1";
                    else strTag += "0";
                    if (rCard.CardStauts == CARD_STATUS.CC_READ)
                        strTag += "1";
                    else strTag += "0";
                }
                //AcntID 
                string gPPID = rCard.PPAcntID;
                // The account id is cut to at most 32 characters before it goes into the packed
                // string. A null or empty id is stored as empty.
                if (!string.IsNullOrEmpty(gPPID))
                {
                    if (gPPID.Length > 32)
                        gPPID = gPPID.Substring(0, 32);
                }
                // The front and back recognition character sets are turned into kernel language
                // ids, and these are stored as decimal text under FLANG and RLANG.
                int tLangID = (int)WSCard.GetKernelLangIDbyRecogID(rCard.FrontRecogCharSet);

                string strfrontLang = tLangID.ToString();
                int backLangId = (int)WSCard.GetKernelLangIDbyRecogID(rCard.BackRecogCharSet);
                string strbackLang = backLangId.ToString();
                // UDID1
                string strURI1 = ParserContent(strTheOtherContect, "UDID1");
                // UDID2
                string strURI2 = ParserContent(strTheOtherContect, "UDID2");
                // UDID3
                string strURI3 = ParserContent(strTheOtherContect, "UDID3");

                // The packed format is "&KEY=value*" repeated in a fixed order: TAG, PPID, FLANG,
                // RLANG, UDID1, UDID2, UDID3. Example start: "&TAG=00000011*&PPID=abc*&FLANG=…".
                // ParserContent reads these keys back out of the same string.
                strTheOtherContect = "&TAG=" + strTag + "*" + "&PPID=" + gPPID + "*"
                   + "&FLANG=" + strfrontLang + "*" + "&RLANG=" + strbackLang + "*"
                   + "&UDID1=" + strURI1 + "*" + "&UDID2=" + strURI2 + "*" + "&UDID3=" + strURI3 + "*";
                // The property is updated in place when one was found, so only one "[ppext1]"
                // property is kept. A new one is added only when none existed.
                if (null == foundSEPproperty)
                {
                    ExtendedProperty epp = new ExtendedProperty();
                    epp.Name = "[ppext1]";
                    epp.Value = strTheOtherContect;
                    rContactEntry.ExtendedProperties.Add(epp);
                }
                else
                {
                    foundSEPproperty.Value = strTheOtherContect;
                }


                #endregion // for extention 1

                #region ==== Extends ====
                // Card fields GoogleExtentField2 to GoogleExtentField7 are stored in properties
                // named "[ppext2]" to "[ppext7]". The switch sets the field id that matches each
                // loop number.
                for (int extint = 2; extint < 8; extint++)
                {
                    string hanpExtend = "[ppext" + extint.ToString() + "]";
                    WCFieldID fieldextID = WCFieldID.GoogleExtentField2;
                    switch (extint)
                    {
                        case 2:
                            fieldextID = WCFieldID.GoogleExtentField2;
                            break;
                        case 3:
                            fieldextID = WCFieldID.GoogleExtentField3;
                            break;
                        case 4:
                            fieldextID = WCFieldID.GoogleExtentField4;
                            break;
                        case 5:
                            fieldextID = WCFieldID.GoogleExtentField5;
                            break;
                        case 6:
                            fieldextID = WCFieldID.GoogleExtentField6;
                            break;
                        case 7:
                            fieldextID = WCFieldID.GoogleExtentField7;
                            break;
                    }
                    string strFieldValue = rCard.GetFieldString(fieldextID);
                    // An empty card value is skipped, so an existing property with that name keeps
                    // its old value and is never removed here.
                    if (!string.IsNullOrEmpty(strFieldValue))
                    {
                        bool foundprop = false;
                        // The first property whose name contains the header gets the new value.
                        // The match is by substring, like the other lookups in this method.
                        foreach (ExtendedProperty ep in rContactEntry.ExtendedProperties)
                        {
                            if (null != ep.Name)
                            {
                                if (ep.Name.IndexOf(hanpExtend) >= 0)
                                {
                                    ep.Value = strFieldValue;
                                    foundprop = true;
                                    break;
                                }
                            }
                        }
                        // A new property is added only when no name contains the header, so values
                        // for an existing property are never duplicated.
                        if (!foundprop)
                        {
                            ExtendedProperty aep = new ExtendedProperty();
                            aep.Name = hanpExtend;
                            aep.Value = strFieldValue;
                            rContactEntry.ExtendedProperties.Add(aep);
                        }
                    }
                }
                #endregion //+++ for other extend  +++
                //===Company Name/Job Title/Department===
                for (int i = 0; i < rCard.Organization.Count; i++)
                {
                    Organization thisOrg = null;
                    // Organizations are paired by index. Existing entries are reused, and card
                    // organizations beyond them get a new entry marked as work.
                    if (i >= rContactEntry.Organizations.Count)
                    {
                        thisOrg = new Organization();
                        thisOrg.Rel = ContactsRelationships.IsWork;
                        // The entry is fetched again by the index that Add returns. A negative
                        // index leaves thisOrg null, and that card organization is skipped.
                        int newindex = rContactEntry.Organizations.Add(thisOrg);
                        if (newindex >= 0)
                            thisOrg = rContactEntry.Organizations[newindex];
                        else
                            thisOrg = null;
                    }
                    else thisOrg = rContactEntry.Organizations[i];
                    if (null != thisOrg)
                    {
                        // Department, title and name are overwritten even when the card value is
                        // empty. The phonetic company name is set only when a company name exists.
                        thisOrg.Department = rCard.Organization[i].Department;
                        thisOrg.Title = rCard.Organization[i].Position;
                        thisOrg.Name = rCard.Organization[i].Company;

                        if (!string.IsNullOrEmpty(rCard.Organization[i].Company))
                        {
                            thisOrg.PhoneticNameX = rCard.Organization[i].CompanyPhonetic;

                        }
                    }
                }
                // Entry organizations beyond the card's count are removed from the end backwards,
                // so the lower indices stay valid while removing. Example: 3 on the entry and 1 on
                // the card → indices 2 and 1 are removed.
                for (int i = rContactEntry.Organizations.Count - 1; i >= rCard.Organization.Count; i--)
                {
                    rContactEntry.Organizations.RemoveAt(i);
                }
                // The company serial number goes to the user-defined field "[csn]" as text. A null
                // value on the card passes null.
                if (rCard.CorprationNum != null)
                {
                    string strCompSN = rCard.CorprationNum.ToString();
                    SetUserDefineField(rContactEntry, "[csn]", "Company SN[csn]", strCompSN);
                }
                else
                {
                    SetUserDefineField(rContactEntry, "[csn]", "Company SN[csn]", null);
                }

                // There are 16 custom head/content pairs, and each is stored as one user-defined
                // field. The card's head text plus the bracketed header forms the label, and the
                // content is the value.
                for (int i = 0; i < 16; i++)
                {
                    WCFieldID fidx;
                    WCFieldID fidy;
                    fidx = WSField.GetFieldID(WCFieldCateID.User_Custom_Head, i);
                    fidy = WSField.GetFieldID(WCFieldCateID.User_Custom_Content, i);
                    string strud1 = rCard.GetFieldString(fidx);
                    string strud2 = rCard.GetFieldString(fidy);
                    // Slots are numbered from 1. Example: i = 0 uses header "[ud1]" and label
                    // headText + "[ud1]".
                    string strhead = "[ud" + (i + 1).ToString() + "]";
                    SetUserDefineField(rContactEntry, strhead,
                        strud1 + strhead,
                        strud2);
                }
                //===Phone number===
                int keeppos = 0;
                int deletepos = 0;
                // The phone list is emptied first. Since each mapped number adds exactly one
                // entry, keeppos equals the list count at every step, and numbers are appended in
                // card order.
                rContactEntry.Phonenumbers.Clear();
                for (int i = 0; i < rCard.Phone.Count; i++)
                {
                    string strType = null;
                    string strLabel = null;
                    // Standard categories map to a Google relation. iPhone and GoogleVoice map to
                    // a label instead, because a phone number carries either a relation or a
                    // label. Any other category is skipped.
                    switch (rCard.Phone[i].CateID)
                    {
                        case WCFieldCateID.Mobile:
                            strType = ContactsRelationships.IsMobile;
                            break;
                        case WCFieldCateID.Pager:
                            strType = ContactsRelationships.IsPager;
                            break;
                        case WCFieldCateID.Home_FAX:
                            strType = ContactsRelationships.IsHomeFax;
                            break;
                        case WCFieldCateID.Office_FAX:
                            strType = ContactsRelationships.IsWorkFax;
                            break;
                        case WCFieldCateID.Office_TEL:
                            strType = ContactsRelationships.IsWork;
                            break;
                        case WCFieldCateID.Company_Main_TEL:
                            strType = ContactsRelationships.IsMain;
                            break;
                        case WCFieldCateID.Other_TEL:
                            strType = ContactsRelationships.IsOther;
                            break;
                        case WCFieldCateID.Home_TEL:
                            strType = ContactsRelationships.IsHome;
                            break;
                        case WCFieldCateID.IPhone:
                            strLabel = "iPhone";
                            break;
                        case WCFieldCateID.GoogleVoice:
                            strLabel = "grandcentral";
                            break;
                    }
                    if (strType != null || strLabel != null)
                    {
                        if (!string.IsNullOrEmpty(strType))
                        {
                            bool exit = false;
                            // This branch reuses an existing slot only when it has no label, and
                            // counts a labeled slot in deletepos. After the Clear above, keeppos
                            // is never below the count here, so the number is appended.
                            if (keeppos < rContactEntry.Phonenumbers.Count)
                            {
                                PhoneNumber pn = rContactEntry.Phonenumbers[keeppos];
                                if (pn.Label == null)
                                {
                                    pn.Rel = strType;
                                    pn.Value = rCard.Phone[i].ToString();
                                    exit = true;
                                }
                                else deletepos++;
                            }
                            if (!exit)
                            {
                                PhoneNumber pn = new PhoneNumber(rCard.Phone[i].ToString());
                                pn.Rel = strType;
                                rContactEntry.Phonenumbers.Add(pn);
                            }
                        }
                        // The label branch mirrors the relation branch. It reuses only slots
                        // without a relation.
                        if (!string.IsNullOrEmpty(strLabel))
                        {
                            bool exit = false;
                            if (keeppos < rContactEntry.Phonenumbers.Count)
                            {
                                PhoneNumber pn = rContactEntry.Phonenumbers[keeppos];
                                if (pn.Rel == null)
                                {
                                    pn.Label = strLabel;
                                    pn.Value = rCard.Phone[i].ToString();
                                    exit = true;
                                }
                                else deletepos++;
                            }
                            if (!exit)
                            {
                                PhoneNumber pn = new PhoneNumber(rCard.Phone[i].ToString());
                                pn.Label = strLabel;
                                rContactEntry.Phonenumbers.Add(pn);
                            }
                        }
                        // keeppos counts every phone written, whichever branch wrote it.
                        keeppos++;
                    }
                    else
                    {
                    }
                }
                // Removal starts from keeppos + deletepos, so entries below that index are kept.
                for (int i = rContactEntry.Phonenumbers.Count - 1; i >= keeppos + deletepos; i--)
                {
                    rContactEntry.Phonenumbers.RemoveAt(i);
                }

                // Websites whose label contains "[fci]" or "[rci]" are the front and back
                // card-image links. They are saved before the website list is cleared so they can
                // be added back.
                keeppos = 0;
                Website FEBC = null;
                Website REBC = null;
                // If several websites have the same marker, the last one in the list is kept.
                foreach (Website web in rContactEntry.Websites)
                {
                    if (web.Label != null)
                    {
                        if (web.Label.IndexOf("[fci]") >= 0)
                        {
                            FEBC = web;
                        }
                        if (web.Label.IndexOf("[rci]") >= 0)
                        {
                            REBC = web;
                        }
                    }
                }
                string cisFDomain = "https://picasaweb.google.com/";
                string cisFUser = "";
                string cisFPhoto = "";
                string cisFPath = "";
                int cisFindex = 0;
                // An old album link is rewritten into the photos link with pid and oid. Example: a
                // path after the domain of "USER/album#PHOTO" gives oid "USER" and pid "PHOTO".
                // The text before the first "/" is the user, and the text after the last "#" is
                // the photo.
                if (null != FEBC && null != FEBC.Href && FEBC.Href.IndexOf(cisFDomain) >= 0)
                {
                    cisFPath = FEBC.Href.Substring(cisFDomain.Length);
                    cisFindex = cisFPath.IndexOf("/");
                    cisFUser = cisFPath.Substring(0, cisFindex);
                    cisFindex = cisFPath.LastIndexOf("#");
                    cisFPhoto = cisFPath.Substring(cisFindex + 1);
                    FEBC.Href = @"https://plus.google.com/photos?pid=" + cisFPhoto + @"&oid=" + cisFUser;
                }
                // The back image link is rewritten the same way.
                if (null != REBC && null != REBC.Href && REBC.Href.IndexOf(cisFDomain) >= 0)
                {
                    cisFPath = REBC.Href.Substring(cisFDomain.Length);
                    cisFindex = cisFPath.IndexOf("/");
                    cisFUser = cisFPath.Substring(0, cisFindex);
                    cisFindex = cisFPath.LastIndexOf("#");
                    cisFPhoto = cisFPath.Substring(cisFindex + 1);
                    REBC.Href = @"https://plus.google.com/photos?pid=" + cisFPhoto + @"&oid=" + cisFUser;
                }
                //===Web Site===
                rContactEntry.Websites.Clear();
                // Websites are rebuilt from the card in card order with fixed relation strings.
                // Categories not listed in the switch are dropped.
                for (int i = 0; i < rCard.Web.Count; i++)
                {
                    string strType = null;
                    switch (rCard.Web[i].CateID)
                    {
                        case WCFieldCateID.Home_Web:
                            strType = "home";
                            break;
                        case WCFieldCateID.Office_Web:
                            strType = "work";
                            break;
                        case WCFieldCateID.Other_Web:
                            strType = "other";
                            break;
                        case WCFieldCateID.Blog:
                            strType = "blog";
                            break;
                        case WCFieldCateID.HomePage:
                            strType = "home-page";
                            break;
                        case WCFieldCateID.PersonInfo:
                            strType = "profile";
                            break;

                    }
                    if (strType != null)
                    {
                        // The list was cleared above, so keeppos equals the count and each site is
                        // appended.
                        if (keeppos < rContactEntry.Websites.Count)
                        {
                            Website ws = rContactEntry.Websites[keeppos];
                            ws.Rel = strType;
                            ws.Href = rCard.Web[i].ToString();
                        }
                        else
                        {
                            Website ws = new Website();
                            ws.Rel = strType;
                            ws.Href = rCard.Web[i].ToString();
                            rContactEntry.Websites.Add(ws);
                        }
                        keeppos++;
                    }
                    else
                    {
                    }
                }
                // The saved image links go back after the card's own sites, front first, so they
                // always end up last in the list.
                if (null != FEBC)
                {
                    rContactEntry.Websites.Add(FEBC);
                }
                if (null != REBC)
                {
                    rContactEntry.Websites.Add(REBC);
                }
                //===Email===
                keeppos = 0;
                // Emails are cleared and rebuilt. Only home, work and other categories carry over,
                // each with its matching relation.
                rContactEntry.Emails.Clear();
                for (int i = 0; i < rCard.EMail.Count; i++)
                {
                    string strType = null;
                    switch (rCard.EMail[i].CateID)
                    {
                        case WCFieldCateID.Home_Email:
                            strType = ContactsRelationships.IsHome;
                            break;
                        case WCFieldCateID.Office_Email:
                            strType = ContactsRelationships.IsWork;
                            break;
                        case WCFieldCateID.Other_Email:
                            strType = ContactsRelationships.IsOther;
                            break;
                    }
                    if (strType != null)
                    {
                        // After the Clear, keeppos matches the count, so each address is appended
                        // in card order.
                        if (keeppos < rContactEntry.Emails.Count)
                        {
                            EMail ws = rContactEntry.Emails[keeppos];
                            ws.Rel = strType;
                            ws.Address = rCard.EMail[i].ToString();
                        }
                        else
                        {
                            EMail ws = new EMail(rCard.EMail[i].ToString());
                            ws.Rel = strType;
                            rContactEntry.Emails.Add(ws);
                        }
                        keeppos++;
                    }
                    else
                    {
                    }
                }
                //===Instant Message===
                keeppos = 0;
                // IMs are cleared and rebuilt. The card category sets the protocol URI, and the
                // relation is always "other".
                rContactEntry.IMs.Clear();
                for (int i = 0; i < rCard.Ims.Count; i++)
                {
                    string strProtocol = null;
                    switch (rCard.Ims[i].CateID)
                    {
                        case WCFieldCateID.Msn:
                            strProtocol = "http://schemas.google.com/g/2005#MSN";
                            break;
                        case WCFieldCateID.Skype:
                            strProtocol = "http://schemas.google.com/g/2005#SKYPE";
                            break;
                        case WCFieldCateID.QQ:
                            strProtocol = "http://schemas.google.com/g/2005#QQ";
                            break;
                        case WCFieldCateID.ICQ:
                            strProtocol = "http://schemas.google.com/g/2005#ICQ";
                            break;
                        case WCFieldCateID.YahooMessage:
                            strProtocol = "http://schemas.google.com/g/2005#YAHOO";
                            break;
                        case WCFieldCateID.Jabber:
                            strProtocol = "http://schemas.google.com/g/2005#JABBER";
                            break;
                        case WCFieldCateID.Google_Talk:
                            strProtocol = "http://schemas.google.com/g/2005#GOOGLE_TALK";
                            break;
                        case WCFieldCateID.AIM:
                            strProtocol = "http://schemas.google.com/g/2005#AIM";
                            break;

                    }
                    // Unmapped IM categories are skipped without advancing keeppos, so the written
                    // IMs have no gaps.
                    if (strProtocol != null)
                    {
                        if (keeppos < rContactEntry.IMs.Count)
                        {
                            IMAddress ws = rContactEntry.IMs[keeppos];
                            ws.Protocol = strProtocol;
                            ws.Rel = ContactsRelationships.IsOther;
                            ws.Address = rCard.Ims[i].ToString();
                        }
                        else
                        {
                            IMAddress ws = new IMAddress(rCard.Ims[i].ToString());
                            ws.Protocol = strProtocol;
                            ws.Rel = ContactsRelationships.IsOther;
                            rContactEntry.IMs.Add(ws);
                        }
                        keeppos++;
                    }
                    else
                    {
                    }
                }
                //===Birthday===

                WSField tbirthdayField = rCard.GetField(WCFieldID.Birthday);
                // With no format string, ToString(ftf) uses the general pattern: the short date
                // "yyyy-MM-dd" followed by the time. Taking the first 10 characters keeps only the
                // date, for example "1980-03-07 00:00:00" → "1980-03-07". A result shorter than 10
                // characters leaves the birthday unchanged.
                if (tbirthdayField != null)
                {
                    DateTimeFormatInfo ftf = new DateTimeFormatInfo();
                    ftf.ShortDatePattern = "yyyy-MM-dd";
                    ftf.DateSeparator = @"-";
                    ftf.FullDateTimePattern = "yyyy-MM-dd";
                    string strBDay = tbirthdayField.ToDateTimeValue().ToString(ftf);
                    if (strBDay.Length >= 10)
                        rContactEntry.Birthday = strBDay.Substring(0, 10);
                }
                else
                {
                    // A card with no birthday field clears the entry's birthday.
                    rContactEntry.Birthday = null;
                }
                //===Date/ Event===
                keeppos = 0;
                // Unlike the other lists, events are not cleared first. Existing events are reused
                // by position, so attributes this code does not set stay as they were. Only
                // anniversary and other dates are written.
                for (int i = 0; i < rCard.Date.Count; i++)
                {
                    string strType = null;
                    switch (rCard.Date[i].CateID)
                    {
                        case WCFieldCateID.Anniversary:
                            strType = "anniversary";
                            break;
                        case WCFieldCateID.Other_Date:
                            strType = "other";
                            break;
                    }
                    if (strType != null)
                    {
                        // A reused event gets the same start and end time, both taken from the
                        // card date.
                        if (keeppos < rContactEntry.Events.Count)
                        {
                            Event ws = rContactEntry.Events[keeppos];
                            ws.Relation = strType;
                            ws.When.StartTime = rCard.Date[i].ToDateTimeValue();
                            ws.When.EndTime = rCard.Date[i].ToDateTimeValue();
                        }
                        else
                        {
                            Event ws = new Event();
                            ws.Relation = strType;
                            // A new event gets a When with equal start and end and the all-day
                            // flag set.
                            ws.When = new When(rCard.Date[i].ToDateTimeValue(), rCard.Date[i].ToDateTimeValue(), true);

                            rContactEntry.Events.Add(ws);
                        }
                        keeppos++;
                    }
                    else
                    {
                    }
                }
                // Events past the last written position are removed from the end, so the event
                // count equals the number of mapped card dates.
                for (int i = rContactEntry.Events.Count - 1; i >= keeppos; i--)
                {
                    rContactEntry.Events.RemoveAt(i);
                }
                //===Address===
                keeppos = 0;
                // Postal addresses are cleared and rebuilt from the card. GetBinInfo supplies the
                // structured parts, and the card's ToString gives the formatted address.
                rContactEntry.PostalAddresses.Clear();
                for (int i = 0; i < rCard.Address.Count; i++)
                {
                    string strRel = null;
                    switch (rCard.Address[i].CateID)
                    {
                        case WCFieldCateID.Home_Address:
                            strRel = "http://schemas.google.com/g/2005#home";
                            break;
                        case WCFieldCateID.Office_Address:
                            strRel = "http://schemas.google.com/g/2005#work";
                            break;
                        case WCFieldCateID.Other_Address:
                            strRel = "http://schemas.google.com/g/2005#other";
                            break;
                    }
                    if (strRel != null)
                    {
                        // After the Clear, keeppos always equals the count, so each address goes
                        // through the append branch.
                        if (keeppos < rContactEntry.PostalAddresses.Count)
                        {
                            StructuredPostalAddress ws = rContactEntry.PostalAddresses[keeppos];
                            ws.Rel = strRel;
                            ws.Street = rCard.Address[i].GetBinInfo().Street;
                            ws.City = rCard.Address[i].GetBinInfo().city;
                            ws.Region = rCard.Address[i].GetBinInfo().state;
                            ws.Postcode = rCard.Address[i].GetBinInfo().zip;
                            ws.Country = rCard.Address[i].GetBinInfo().country;
                            ws.FormattedAddress = rCard.Address[i].ToString();
                        }
                        else
                        {
                            StructuredPostalAddress ws = new StructuredPostalAddress();
                            ws.Street = rCard.Address[i].GetBinInfo().Street;
                            ws.City = rCard.Address[i].GetBinInfo().city;
                            ws.Region = rCard.Address[i].GetBinInfo().state;
                            ws.Postcode = rCard.Address[i].GetBinInfo().zip;
                            ws.Country = rCard.Address[i].GetBinInfo().country;
                            ws.FormattedAddress = rCard.Address[i].ToString();
                            ws.Rel = strRel;
                            rContactEntry.PostalAddresses.Add(ws);
                        }
                        keeppos++;
                    }
                    else
                    {
                    }
                }
                //nick name
                if (!string.IsNullOrEmpty(rCard.NickName))
                {
                    // An empty or null nickname clears the entry's nickname.
                    rContactEntry.Nickname = rCard.NickName.ToString();
                }
                else rContactEntry.Nickname = null;
                //===Note===
                if (rCard.Note.Length > 0)
                {
                    // An AtomContent object is created only when the entry has none. Otherwise its
                    // text is replaced in place.
                    if (rContactEntry.Content == null)
                    {
                        AtomContent rContactEntryContent = new AtomContent();
                        rContactEntryContent.Content = rCard.Note;
                        rContactEntry.Content = rContactEntryContent;
                    }
                    else
                    {
                        rContactEntry.Content.Content = rCard.Note;
                    }
                }
                else
                {
                    // An empty note clears the content text but keeps the AtomContent object.
                    if (rContactEntry.Content != null)
                    {
                        rContactEntry.Content.Content = null;
                    }
                }
                //===Category/Group ===
                rContactEntry.GroupMembership.Clear();
                // Group membership is replaced completely. Each card category ID is used as the
                // group HRef, so groups not on the card are dropped.
                for (int i = 0; i < rCard.Category.Count; i++)
                {
                    GroupMembership groupMembership = new GroupMembership();
                    groupMembership.HRef = rCard.Category[i].ID;
                    rContactEntry.GroupMembership.Add(groupMembership);
                }

                // ClearEmptyUserdefineHead runs after every user-defined field above has been set,
                // so it acts on the final set of fields.
                ClearEmptyUserdefineHead(rContactEntry);
                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "End To SetContactByCard Start");
                // Success means only that the in-memory entry was updated without an exception.
                return RTN_SETCARD.RS_SUCCESS;
            }
            catch (Exception e)
            {
                // The exception message is logged, and the same RS_FAIL code used for upload and
                // lookup failures is returned.
                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "SetContactByCard Exception : " + e.Message + ", return RS_FAIL!!!");
                return RTN_SETCARD.RS_FAIL;
            }
        }
    }

}
