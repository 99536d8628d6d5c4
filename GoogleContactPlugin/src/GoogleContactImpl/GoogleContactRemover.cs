/*
 * Deletes one contact on the Google Contacts server given its edit URI, returning true when it is
 * deleted. RemoveContactOld scans the connector's contact feed for an entry whose edit URI equals
 * the target, and falls back to fetching that URI directly. RemoveContact retrieves the contact
 * with a new ContactsRequest built from GoogleLoginInfo.LoginInfo and deletes it; it also counts a
 * not-found response as success.
 */
using System;
using System.Net;
using Google.GData.Client;
using Google.GData.Contacts;
using GoogleContactPlugin.GoogleContactInterface;
using GoogleContactPlugin.GoogleContactUtility;
using System.Collections;
using WSBSystem;
using WSBUtility;


namespace GoogleContactPlugin.GoogleContactImpl
{
    class GoogleContactRemover : IGoogleContactRemover
    {
        private ContactsService contactsService;
        private ContactsQuery contactsQuery;
        private ContactsFeed contactsFeed;
        private Utility uriUtility;

        public GoogleContactRemover(IGoogleConnector googleConnector)
        {
            this.contactsService = googleConnector.GetGoogleContactService();
            this.contactsQuery = googleConnector.GetContactsQuery();
            this.contactsFeed = googleConnector.GetContactsFeed();
            this.uriUtility = new Utility();
        }
        /// <summary>
        /// The feed query runs before the try, so its failures reach the caller as exceptions.
        /// </summary>
        public bool RemoveContactOld(string strURI)
        {
            ArrayList tempList = new ArrayList();
            ContactsFeed feed = contactsService.Query(contactsQuery);
            int iTotalCount = feed.Entries.Count;
            try
            {
                for (int i = 0; i < iTotalCount; i++)
                {
                    string str1 = feed.Entries[i].EditUri.ToString();
                    // The URIs are compared as Uri objects rather than raw strings. A null or
                    // malformed strURI throws at the first entry and ends in false.
                    Uri uri1 = new Uri(str1);
                    Uri uri2 = new Uri(strURI);
                    if (uri1 == uri2)
                    {
                        feed.Entries[i].Delete();
                        return true;
                    }
                }

                if (!string.IsNullOrEmpty(strURI))
                {
                    // Reached when no feed entry matches. It returns true even when Get yields
                    // null and nothing is deleted.
                    AtomEntry entry = contactsService.Get(strURI);
                    if (entry != null)
                    {
                        entry.Delete();
                    }
                    return true;
                }

                return false;
            }
            catch (Exception e)
            {
                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.WARNING, "RemoveContact" + e.Message);
                return false;
            }
        }

        public GoogleContactRemover()
        {


        }

        public bool RemoveContact(string strURI)
        {
            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.WARNING, "RemoveContact()...");

            try
            {
                Google.Contacts.ContactsRequest cr = new Google.Contacts.ContactsRequest(GoogleLoginInfo.LoginInfo);
                // A null or malformed strURI throws here and, having no inner exception, is logged
                // and ends in false.
                Uri uri = new Uri(strURI);
                Google.Contacts.Contact contact = cr.Retrieve<Google.Contacts.Contact>(uri);

                // A null result skips the delete and falls through to false.
                if (contact != null)
                {
                    if (!string.IsNullOrEmpty(contact.Title))
                    {
                        WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.WARNING, "Contact.Title : " + contact.Title);
                    }

                    cr.Delete<Google.Contacts.Contact>(contact);
                    WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.WARNING, "RemoveContact() return true...done");
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Searches the text of the inner exception for "404" and counts only a match after
                // the first character. A contact that is already gone on the server then counts as
                // removed.
                if (ex.InnerException != null && ex.InnerException.ToString().IndexOf("404") > 0)
                {
                    WSSystem.GetSystem().WriteLog("GoogleContactRemove", LOG_LEVEL.ERROR, "RemoveContact  HttpStatusCode.NotFound");
                    return true;
                }
                else
                {
                    WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "RemoveContact" + ex.Message);
                }

            }
            WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.WARNING, "RemoveContact() return false...done");
            return false;
        }

    }
}
