/*
 * Manages the photo and photo-link data of Google contacts that are already held in the shared
 * openedContacts cache. Each public method looks up a contact by URI and takes its ContactEntry.
 * It then either reads its ETag, uploads a local image file as the contact photo with retries,
 * deletes the existing photo, or rewrites the website entries labelled "[fci]" and "[rci]" from
 * the picasaweb form into the plus.google.com photo form. Where the server is contacted, the
 * caller's ref DateTime receives the contact's Updated time as re-read after the change.
 */
using Google.Contacts;
using Google.GData.Client;
using Google.GData.Contacts;
using Google.GData.Photos;
using GoogleContactPlugin.GoogleContactInterface;
using Newtonsoft.Json;
using static GoogleContactPlugin.GoogleContactImpl.PicasaAlbum;
using System;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Threading;
using System.Web;
using MiriVio;
using WSBSystem;
using WSBUtility;

namespace GoogleContactPlugin.GoogleContactImpl
{
    partial class GoogleContactEditor : IGoogleContactEditor
    {
        /// <summary>
        /// Null or empty input is returned unchanged. Otherwise the digits are counted, and only a
        /// value with exactly four digits that starts with "--" is changed: a "--MM-DD" value
        /// becomes the current year, a dash and "MM-DD". Four digits imply a length of at least
        /// four, so Substring(0,2) cannot overrun. Replace swaps every "--" in the string, not only
        /// the leading one.
        /// </summary>
        private string FixDate(string strDate)
        {
            if (String.IsNullOrEmpty(strDate))
                return strDate;
            else
            {
                var nMax = strDate.Length;
                var nCount = 0;
                foreach (char c in strDate)
                {
                    if (char.IsDigit(c))
                        nCount++;
                }
                if (nCount == 4)
                {
                    if (strDate.Substring(0,2)=="--")
                    {
                        return strDate.Replace("--", DateTime.Now.Year.ToString() + "-");
                    }
                }
                return strDate;
            }
        }

        /// <summary>
        /// Returns "" and leaves dtUpdateTime untouched when the URI is empty or the contact is not
        /// in openedContacts. Otherwise it reports the cached entry's ETag and Updated time without
        /// contacting the server.
        /// </summary>
        public String GetEtag(String strURI, ref DateTime dtUpdateTime)
        {
            String strEtag = "";
            String strTmpURI = null;
            IGoogleContact _rContact = new GoogleContact();


            if (!string.IsNullOrEmpty(strURI))
            {
                if (!openedContacts.FindContact(strURI, ref _rContact))
                    return strEtag;
                strTmpURI = strURI;
            }
            else
                return strEtag;

            var ce = _rContact.GetContactEntry();

            if (ce != null)
            {
                dtUpdateTime = ce.Updated;
                return ce.Etag;
            }
            else
                return "";
        }

        /// <summary>
        /// A non-empty strTmpurl takes priority over strURI for the cache lookup. If the card has a
        /// Logo path, that file is uploaded as the photo. Otherwise the existing photo is deleted.
        /// Returns false if the lookup fails or the server call fails.
        /// </summary>
        public bool UpdateLogoOld(String strURI, WSCard rCard, String strTmpurl, String strAcnt, String strPassword, ref DateTime dtUpdateTime)
        {
            String strUrl = null;
            IGoogleContact _rContact = new GoogleContact();


            if (!string.IsNullOrEmpty(strTmpurl))
            {
                if (!openedContacts.FindContact(strTmpurl, ref _rContact))
                    return false;
                strUrl = strTmpurl;
            }
            else
            {
                if (!string.IsNullOrEmpty(strURI))
                {
                    if (!openedContacts.FindContact(strURI, ref _rContact))
                        return false;
                    strUrl = strURI;
                }
                else
                    return false;
            }
            var ce = _rContact.GetContactEntry();


            // A non-empty Logo is treated as a local file path and opened for reading below.
            if (!String.IsNullOrEmpty(rCard.Logo))
            {


                RequestSettings rs = new RequestSettings("", strAcnt, strPassword);


                if (rs == null)
                {
                    WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "UpdateLogo2 Exception: rs = null");
                    return false;
                }

                ContactsRequest cr = new ContactsRequest(rs);

                if (cr == null)
                {
                    WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "UpdateLogo2 Exception: cr = null");
                    return false;
                }

                FileStream ss = new FileStream(rCard.Logo, FileMode.Open, FileAccess.Read);

                if (ss == null)
                {
                    WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "UpdateLogo2 Exception: ss = null");
                    return false;
                }

                // The upload targets strURI whenever it is given, even if the cached entry was
                // found through strTmpurl.
                if (!String.IsNullOrEmpty(strURI))
                    strUrl = strURI;

               
                Thread.Sleep(155);


                bool bGotErr = false;
                String strEx = "";
                try
                {
                    // UpdateProfilePhoto rethrows only after five failed attempts, so reaching the
                    // catch here means every retry was used up.
                    UpdateProfilePhoto(cr, new System.Uri(strUrl), ss, ref dtUpdateTime,rCard.Tag);
                    bGotErr = false;
                    WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "UpdateLogo2 success ");
                }
                catch (Exception ex)
                {
                    bGotErr = true;
                    WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "UpdateProfilePhoto EXCEPT CARD="+rCard.Tag +"ERR:"+ ex.Message);
                    strEx = ex.Message;
                    
                }

                // The file stream is released on both the success and failure paths before
                // returning.
                ss.Dispose();

                if (bGotErr)
                {
                    WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "UpdateLogo2 Exception" + strEx);
                    return false;
                }
                else
                    return true;

              
            }
            else
            {
                // With no Logo, there is only something to delete when the cached entry has a
                // PhotoUri. Otherwise false is returned without any request.
                if (!string.IsNullOrEmpty(strUrl) && ce.PhotoUri != null)
                {
                    try
                    {

                        RequestSettings rs = new RequestSettings("", strAcnt, strPassword);
                        if (rs == null)
                        {
                            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "UpdateLogo Exceptionrs == null");

                            return false;
                        }

                        ContactsRequest cr = new ContactsRequest(rs);

                        if (cr == null)
                        {
                            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "UpdateLogo Exceptioncr == null");
                            return false;
                        }
                        if (ce.PhotoUri == null)
                        {
                            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "UpdateLogo ExceptioncontactEntry.PhotoUri == null");
                            return false;
                        }

                        try
                        {

                            // The delete passes the photo's ETag, so it applies to the photo
                            // version held in the cached entry.
                            cr.Delete(ce.PhotoUri, ce.PhotoEtag);
                            Thread.Sleep(155);

                            // The contact is read back from the server only to report its new
                            // Updated time to the caller.
                            Google.Contacts.Contact c = cr.Retrieve<Google.Contacts.Contact>(new System.Uri(strUrl));
                            dtUpdateTime = c.Updated;
                        }
                        catch (Exception ex)
                        {

                            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "UpdateLogo Exception" + ex.Message.ToString());
                            return false;
                        }
                        return true;

                    }
                    catch (Exception ex)
                    {
                        WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "UpdateLogo Exception" + ex.Message);
                        return true;
                    }
                }
                else
                    return false;

            }

        }

        /// <summary>
        /// Makes up to five attempts. Each attempt re-retrieves the contact and rewinds the stream
        /// to the position it had on entry, so a retry resends the whole image. For a stream that
        /// cannot seek, no rewind happens. Trace: failures 1 to 4 raise nCount to 4 and loop again;
        /// a fifth failure makes nCount 5 and rethrows that exception. After a success the contact
        /// is read once more for its Updated time. A failure there is only logged, and dtUpdateTime
        /// keeps its old value.
        /// </summary>
        public static void UpdateProfilePhoto(ContactsRequest cr, Uri profileURL, Stream photoStream, ref DateTime dtUpdateTime,string strTag)
        {
            var bGotErr = false;
            int nCount = 0;
            // The starting position is recorded once, before any attempt has read from the stream.
            long nStartPos = photoStream.CanSeek ? photoStream.Position : 0;

            while (nCount < 5)
            {
                try
                {

                    Contact contactToModify = cr.Retrieve<Google.Contacts.Contact>(profileURL);
                    if (photoStream.CanSeek)
                        photoStream.Position = nStartPos;
                    cr.SetPhoto(contactToModify, photoStream);
                    bGotErr = false;
                }
                catch (Exception ex)
                {
                    bGotErr = true;
                    WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "UpdateProfilePhoto Exception card="+strTag+"err:" +ex.Message );
                    nCount++;
                    if (nCount >= 5)
                        throw;
                    continue;
                }

                // The loop is left here only after SetPhoto returned without throwing.
                break;
            }


            if (!bGotErr)
            {
                try
                {
                    Google.Contacts.Contact contactToModify = cr.Retrieve<Google.Contacts.Contact>(profileURL);
                    if (contactToModify != null)
                        dtUpdateTime = contactToModify.Updated;
                }
                catch (Exception ex)
                {
                  
                    WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "Exception : "+ex.Message);
                }

            }
        }
        /// <summary>
        /// Calls UpdateCardImage with no image, first with the flag true and then false, sharing
        /// strUrl and the error text between both calls. It stops with false at the first result
        /// other than APF_SUCCESS.
        /// </summary>
        public bool DeleteAllPhoto(String strURI)
        {
            IGoogleContact _rContact = new GoogleContact();
            String strUrl = null;
            if (!openedContacts.FindContact(strURI, ref _rContact))
                return false;

            var ce = _rContact.GetContactEntry();
            String strOutErrMsg = "";

            if (UpdateCardImage(null, true, ce, ref strUrl, ref strOutErrMsg) != AddPhotoFail.APF_SUCCESS)
                return false;

            if (UpdateCardImage(null, false, ce, ref strUrl, ref strOutErrMsg) != AddPhotoFail.APF_SUCCESS)
                return false;

            return true;
        }

       /// <summary>
       /// Extracts the value of "&amp;key=" up to the next "*". nOri skips the "&amp;", the key and
       /// the "=". Example: source "a&amp;id=42*x" with key "id" finds the mark at 1 and "*" at 7.
       /// nOri is 1+2+2=5, so "42" is returned. Returns "" when either input is empty, the mark or
       /// the "*" is missing, or the value is empty.
       /// </summary>
       private string ParserContent(String strSrc,String strKey)
        {
            if (!String.IsNullOrEmpty(strSrc))
            {
                if (!String.IsNullOrEmpty(strKey))
                {
                    String strMark = "&"+strKey+"=";
                    int nFind = strSrc.IndexOf(strMark );

                    if (nFind >= 0)
                    {

                        int nFind2 = strSrc.IndexOf("*", nFind);

                        if (nFind2 > nFind)
                        {
                            int nOri = nFind + 2+strKey.Length;

                            if (nFind2 > nOri)
                            {
                                return strSrc.Substring(nOri, nFind2 - nOri);
                            }

                        }

                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Scans every website entry, so if several carry the same label, the last one wins. A
        /// field with no matching entry keeps the value the caller passed in. One entry whose label
        /// holds both markers fills both fields.
        /// </summary>
        public void GetPhotoLinkField(ContactEntry Contact, ref string strFrontField, ref string strBackField)
        {
            foreach (Google.GData.Contacts.Website wb in Contact.Websites)
            {
                if (wb.Label != null && wb.Label.IndexOf("[fci]")>=0)
                {
                    strFrontField = wb.Href;

                }

                if (wb.Label != null && wb.Label.IndexOf("[rci]") >=0)
                {
                    strBackField = wb.Href;
                }
            }
        }

        /// <summary>
        /// Converts the first "[fci]" entry and the first "[rci]" entry whose Href contains the
        /// picasaweb prefix. Only the in-memory ContactEntry is changed, and bModify is set to true
        /// when something was rewritten. Returns RS_FAIL only when the contact is not cached, and
        /// RS_SUCCESS otherwise.
        /// </summary>
        public RTN_SETCARD SetContactLinkOld(String strURI, ref bool bModify)
        {

            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "Start To SetContactByCard Start");

            IGoogleContact _rContact = new GoogleContact();

            if (!openedContacts.FindContact(strURI, ref _rContact))
                return RTN_SETCARD.RS_FAIL;

            var ce = _rContact.GetContactEntry();

            Google.GData.Contacts.Website wbFront = null;
            Google.GData.Contacts.Website wbBack = null;

            const String gmail_head = "https://picasaweb.google.com/";

            String strProflmg = "";
            String strProfalb = "";
            String strCover = "";
            String strMatch = "";
            int nMatch = 0;
            for (int i = 0; i < ce.Websites.Count; i++)
            {

                if (ce.Websites[i].Label != null)
                {
                    if (ce.Websites[i].Label.IndexOf("[fci]") >= 0)
                    {
                        wbFront = ce.Websites[i];

                        if (wbFront != null && wbFront.Href != null)
                        {
                            if (wbFront.Href.IndexOf(gmail_head) >= 0)
                            {
                                // The part after the prefix holds the owner id before the first
                                // "/" and the photo id after the last "#". Example:
                                // "123/Album#456" gives pid=456 and oid=123. Without a "#",
                                // LastIndexOf returns -1 and the whole remainder becomes the pid.
                                strCover = wbFront.Href.Substring(gmail_head.Length);

                                nMatch = strCover.IndexOf("/");
                                // An entry with no "/" after the prefix is skipped, and the search
                                // goes on to the next entry.
                                if (nMatch < 0)
                                    continue;
                                strProflmg = strCover.Substring(0, nMatch);

                                nMatch = strCover.LastIndexOf("#");
                                strProfalb = strCover.Substring(nMatch + 1);
                                wbFront.Href = "https://plus.google.com/photos?pid=" + strProfalb + "&oid=" + strProflmg;

                                // The rewritten entry is moved to the end of the list. The break
                                // is needed because the list was just reordered under the running
                                // index.
                                ce.Websites.RemoveAt(i);
                                ce.Websites.Add(wbFront);

                                bModify = true;
                                break;
                            }
                        }
                    }
                }
            }

            // The same conversion is repeated for the back-side "[rci]" entry, in a separate pass
            // over the already reordered list.
            for (int i = 0; i < ce.Websites.Count; i++)
            {

                if (ce.Websites[i].Label != null)
                {
                    if (ce.Websites[i].Label.IndexOf("[rci]") >= 0)
                    {
                        wbBack = ce.Websites[i];

                        if (wbBack != null && wbBack.Href != null)
                        {
                            if (wbBack.Href.IndexOf(gmail_head) >= 0)
                            {
                                strCover = wbBack.Href.Substring(gmail_head.Length);

                                nMatch = strCover.IndexOf("/");
                                if (nMatch < 0)
                                    continue;
                                strProflmg = strCover.Substring(0, nMatch);

                                nMatch = strCover.LastIndexOf("#");
                                strProfalb = strCover.Substring(nMatch + 1);
                                wbBack.Href = "https://plus.google.com/photos?pid=" + strProfalb + "&oid=" + strProflmg;

                                ce.Websites.RemoveAt(i);
                                ce.Websites.Add(wbBack);

                                bModify = true;
                                break;


                            }
                        }
                    }
                }
            }


            return RTN_SETCARD.RS_SUCCESS;

        }
    }
}
