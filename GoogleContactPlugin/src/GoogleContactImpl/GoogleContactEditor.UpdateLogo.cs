/*
 * Sets or removes the photo of a Google contact that is already open in this editor. It finds the
 * contact by the temporary URL first, falling back to the URI. When the card has a logo, it reads
 * that file and uploads it through UpdateProfilePhoto. With no logo, it deletes the contact's
 * existing photo and re-reads the contact. Both paths build a ContactsRequest from
 * GoogleLoginInfo.LoginInfo and report the service's update time through dtUpdateTime.
 */
using System;
using System.IO;
using MiriVio;
using Google.Contacts;
using Google.GData.Contacts;
using Google.GData.Client;
using Google.GData.Photos;
using Google.GData.Extensions;
using System.Threading;
using GoogleContactPlugin.GoogleContactInterface;
using WSBSystem;
using WSBUtility;

namespace GoogleContactPlugin.GoogleContactImpl
{
    partial class GoogleContactEditor : IGoogleContactEditor
    {
        /// <summary>
        /// Returns true when the photo was uploaded or deleted, and false when the contact is not
        /// found, login settings are missing, or a request fails.
        /// </summary>
        public bool UpdateLogo(string strURI, WSCard rCard, string strTmpurl, string strAcnt, string strPassword, ref DateTime dtUpdateTime)
        {
            string tempUri = null;
            // This placeholder is replaced through the ref argument when FindContact succeeds.
            IGoogleContact findedContact = new GoogleContact();
            //查找联系人
            if (!string.IsNullOrEmpty(strTmpurl))
            {
                // A non-empty strTmpurl takes precedence, so strURI is never searched when
                // strTmpurl is set. If both are empty, the method returns false.
                if (false == openedContacts.FindContact(strTmpurl, ref findedContact))
                {
                    return false;
                }
                tempUri = strTmpurl;
            }
            else
            {
                if (!string.IsNullOrEmpty(strURI))
                {
                    if (false == openedContacts.FindContact(strURI, ref findedContact))
                    {
                        return false;
                    }
                    tempUri = strURI;
                }
                else
                {
                    return false;
                }
            }
            // The entry is only read in the no-logo branch, for its PhotoUri and PhotoEtag.
            Google.GData.Contacts.ContactEntry contactEntry = findedContact.GetContactEntry();

            // Logo is used as a path to a local file that holds the new photo.
            if (!string.IsNullOrEmpty(rCard.Logo))
            {
                RequestSettings rs = GoogleLoginInfo.LoginInfo;
                if (rs == null)
                {
                    WSSystem.GetSystem().WriteLog("GooglePlugin",LOG_LEVEL.ERROR, "UpdateLogo2 Exception: rs = null");
                    return false;
                }
                ContactsRequest cr = new ContactsRequest(rs);
                if (cr == null)
                {
                    WSSystem.GetSystem().WriteLog("GooglePlugin",LOG_LEVEL.ERROR, "UpdateLogo2 Exception: cr = null");
                    return false;
                }
                // The stream is disposed only after the upload attempt has finished, whether it
                // succeeded or threw.
                FileStream ss = new FileStream(rCard.Logo,FileMode.Open,FileAccess.Read);
                if (ss == null)
                {
                    WSSystem.GetSystem().WriteLog("GooglePlugin",LOG_LEVEL.ERROR, "UpdateLogo2 Exception: ss = null");
                    return false;
                }
            

                // The upload targets strURI whenever it is set, even if the contact was found by
                // strTmpurl. For example, with strTmpurl "a" and strURI "b", the contact is looked
                // up by "a" but the photo goes to "b".
                if (!string.IsNullOrEmpty(strURI))
                    tempUri = strURI;
                System.Threading.Thread.Sleep(155);
                bool result = false;
                string strExcept = "";
                // Any exception from the upload becomes a false result. Its message is logged here
                // at debug level and again at error level below.
                try {
                    UpdateProfilePhoto(cr, new Uri(tempUri),ss, ref dtUpdateTime, rCard.Tag);
                    result = true;
                     WSSystem.GetSystem().WriteLog("GooglePlugin",LOG_LEVEL.DEBUG, "UpdateLogo2 success ");
                }catch(Exception e)
                {
                    result = false;
                     WSSystem.GetSystem().WriteLog("GooglePlugin",LOG_LEVEL.DEBUG, "UpdateProfilePhoto EXCEPT CARD=" + rCard.Tag + "ERR:" + e.Message);
                    strExcept = e.Message;
                }
                ss.Dispose();
                if (result)
                {
                    return true;
                }
                else
                {
                    WSSystem.GetSystem().WriteLog("GooglePlugin",LOG_LEVEL.ERROR, "UpdateLogo2 Exception"+ strExcept);
                    return false;
                }
            }
            else
            {
                // With no logo, a delete is attempted only when a URI was resolved and the contact
                // currently has a photo.
                if (!string.IsNullOrEmpty(tempUri))
                    {
                    if (contactEntry.PhotoUri != null)
                    {
                        try
                        {
                            RequestSettings rs = GoogleLoginInfo.LoginInfo;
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

                            if (contactEntry.PhotoUri == null)
                            {
                                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "UpdateLogo ExceptioncontactEntry.PhotoUri == null");
                                return false;
                            }
                            try
                            {
                                // The photo's etag is passed with the delete request.
                                cr.Delete(contactEntry.PhotoUri, contactEntry.PhotoEtag);

                                System.Threading.Thread.Sleep(155);
                                // The contact is fetched again after the delete, so dtUpdateTime
                                // carries the Updated value that the service assigned.
                                Contact updatedContact = cr.Retrieve<Contact>(new Uri(tempUri));
                                dtUpdateTime = updatedContact.Updated;
                            }
                            catch (Exception e)
                            {
                                WSSystem.GetSystem().WriteLog("GooglePlugin",LOG_LEVEL.ERROR, "UpdateLogo Exception" + e.Message.ToString());
                                return false;
                            }


                       
                            return true;
                        }
                        catch (Exception ex)
                        {
                            WSSystem.GetSystem().WriteLog("GooglePlugin",LOG_LEVEL.ERROR, "UpdateLogo Exception" + ex.Message);
                            return true;
                        }
                    }
                }
                
            }
            // Reached when there is no logo and the contact has no photo to delete.
            return false;
        }
    }
}
