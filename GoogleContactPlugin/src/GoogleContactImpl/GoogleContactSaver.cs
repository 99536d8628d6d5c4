/*
 * Writes contacts to the Google Contacts server, inserting new ones or updating existing ones. It
 * hands back, through ref parameters, the saved entry's edit URI, server Updated time and ETag.
 * The Old methods send the contact's ContactEntry through the connector's ContactsService; the
 * others send its Google.Contacts.Contact through a ContactsRequest built from
 * GoogleLoginInfo.LoginInfo on each call. Each method returns true on success and false on a
 * caught failure, logging through util.DebugMessage or the system log.
 */
using System;
using GoogleContactPlugin.GoogleContactInterface;
using GoogleContactPlugin.GoogleContactUtility;

using Google.GData.Client;
using Google.GData.Extensions;
using Google.GData.Contacts;
using WSBSystem;
using WSBUtility;


namespace GoogleContactPlugin.GoogleContactImpl
{
    class GoogleContactSaver : IGoogleContactSaver
    {
        /// <summary>
        /// The connector fields are set only by the first constructor; the parameterless one leaves
        /// them null, so the Old methods need the connector constructor.
        /// </summary>
        private IGoogleConnector googleConnector;
        private ContactsQuery contactsQuery;
        private ContactsFeed contactsFeed;
        private ContactsService contactsService;
        private Utility util;

        public GoogleContactSaver(IGoogleConnector googleConnector)
        {
            this.googleConnector = googleConnector;
            this.contactsFeed = this.googleConnector.GetContactsFeed();
            this.contactsService = this.googleConnector.GetGoogleContactService();
            this.contactsQuery = this.googleConnector.GetContactsQuery();
            this.util = new Utility();
        }

        public GoogleContactSaver()
        {
            this.util = new Utility();
        }

        public bool SaveCreatedContactOld(ref string strURI, ref DateTime dtupdateTime, IGoogleContact currentContact, ref string eTag)
        {
            ContactEntry newEntry = null;

            try
            {
                // The re-queried feed replaces contactsFeed before the insert. A
                // GDataRequestException here is handled like one from the insert; other exception
                // types reach the caller.
                ContactsFeed newfeed = contactsService.Query(contactsQuery);
                contactsFeed = newfeed;
                Uri postUri = new Uri(ContactsQuery.CreateContactsUri("default"));
                ContactEntry createEntry = currentContact.GetContactEntry();
                // strURI is logged with its incoming value, before the insert overwrites it.
                util.DebugMessage("SaveCreatedContact: contact uri " + strURI);
                util.DebugMessage("SaveCreatedContact: contact temp uri " + currentContact.GetTempURI());

                newEntry = contactsService.Insert<ContactEntry>(postUri, createEntry);
                // On success the caller's strURI is replaced with the edit URI the server assigned
                // to the new entry.
                strURI = newEntry.EditUri.ToString();

                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.WARNING, "SaveCreatedContact tmpurl after insert=" + strURI);
                dtupdateTime = newEntry.Updated;
                eTag = newEntry.Etag;
                return true;

            }
            catch (GDataRequestException gdre)
            {
                // When Insert itself failed, newEntry is still null, so the log text carries no
                // contact name.
                util.DebugMessage(gdre.InnerException != null ? gdre.InnerException.Message : gdre.Message);

                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.WARNING,
                    "SaveCreatedContact tmpurl after insert=" + GetGDataRequestExceptionString(gdre, newEntry));

                return false;
            }
           
        }

        public bool SaveEditingContactOld(IGoogleContact currentContact, ref DateTime dtUpdateTime, ref string eTag)
        {
            ContactEntry newEntry = null;

            try
            {
                ContactsFeed newfeed = contactsService.Query(contactsQuery);
                contactsFeed = newfeed;
                Uri postUri = new Uri(ContactsQuery.CreateContactsUri("default"));
                ContactEntry updateEntry = currentContact.GetContactEntry();
                // eTag is overwritten with the local entry's ETag before the update. A failed
                // update therefore still leaves the caller with that value instead of the one
                // passed in.
                eTag = updateEntry.Etag;
                // Only GDataRequestException is caught; other exception types from the query or
                // the update reach the caller.
                newEntry = contactsService.Update<ContactEntry>(updateEntry);
                dtUpdateTime = newEntry.Updated;
                eTag = newEntry.Etag;
                return true;
            }
            catch (GDataRequestException gdre)
            {
                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.WARNING,
                    "SaveEditingContact exception" + GetGDataRequestExceptionString(gdre, newEntry));

                return false;
            }
        }

        /// <summary>
        /// Get Detail Information of Exception between Google.
        /// If we can not get dada from server, we will get the exception of ContactsService
        /// </summary>
        private string GetGDataRequestExceptionString(GDataRequestException gdre, ContactEntry newEntry)
        {
            // Builds one log line from the exception message, then appends the server response
            // body, the inner exception message and the contact's full name, each only when
            // present. An example result is "msg  ResponseString :body InnerException :inner".
            string strLogMessage = gdre.Message;
            if (gdre.ResponseString != null)
                strLogMessage = strLogMessage + "  ResponseString :" + gdre.ResponseString;
            if (gdre.InnerException != null && gdre.InnerException.Message != null)
                strLogMessage = strLogMessage + " InnerException :" + gdre.InnerException.Message;
            if (newEntry != null && newEntry.Name != null && newEntry.Name.FullName != null)
                strLogMessage = strLogMessage + " " + newEntry.Name.FullName;

            return strLogMessage;
        }

        /// <summary>
        /// Unlike the Old variant, every exception is caught. A GDataRequestException goes only to
        /// util.DebugMessage, while other exceptions go to the system log.
        /// </summary>
        public bool SaveCreatedContact(ref string strURI, ref DateTime dtupdateTime, IGoogleContact currentContact, ref string eTag)
        {
            
            Google.Contacts.Contact newEntry = null;

            try
            {

                Google.Contacts.Contact createEntry = currentContact.GetContact();
                Uri postUri = new Uri(ContactsQuery.CreateContactsUri("default"));
                Google.Contacts.ContactsRequest cr = new Google.Contacts.ContactsRequest(GoogleLoginInfo.LoginInfo);
                // Posts to the signed-in user's default feed. The returned Contact is the server's
                // copy, and its ContactEntry supplies the outputs.
                newEntry = cr.Insert<Google.Contacts.Contact>(postUri, createEntry);
                // If anything throws before this point, strURI keeps its incoming value.
                strURI = newEntry.ContactEntry.EditUri.ToString();

                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.WARNING, "SaveCreatedContact tmpurl after insert=" + strURI);
                dtupdateTime = newEntry.ContactEntry.Updated;
                eTag = newEntry.ContactEntry.Etag;
                return true;

            }
            catch (GDataRequestException gdre)
            {
                util.DebugMessage(gdre.InnerException != null ? gdre.InnerException.Message : gdre.Message);

                return false;
            }
            catch (Exception ex)
            {

                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.WARNING, "SaveCreatedContact exception" + ex.Message);
                return false;
            }

        }

        /// <summary>
        /// Sends the contact as an update and, on success, returns the server's new Updated time
        /// and ETag. Unlike the Old variant, it leaves eTag unchanged on failure.
        /// </summary>
        public bool SaveEditingContact(IGoogleContact currentContact, ref DateTime dtUpdateTime, ref string eTag)
        {
            Google.Contacts.Contact newEntry = null;

            try
            {
                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "SaveEditingContact 1");
                Google.Contacts.Contact updateEntry = currentContact.GetContact();
                Google.Contacts.ContactsRequest cr = new Google.Contacts.ContactsRequest(GoogleLoginInfo.LoginInfo);
                // The DEBUG lines before and after this call bracket the request, so a log showing
                // only the first line shows where the update stopped.
                newEntry = cr.Update<Google.Contacts.Contact>(updateEntry);
                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.DEBUG, "SaveEditingContact 2");
                dtUpdateTime = newEntry.ContactEntry.Updated;
                eTag = newEntry.ContactEntry.Etag;
                return true;
            }
            catch (GDataRequestException gdre)
            {
                // Both catch branches log at WARNING and return false, and dtUpdateTime and eTag
                // keep the caller's values.
                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.WARNING,
                    "SaveEditingContact GDataRequestException " + gdre.Message);

                return false;
            }
            catch (Exception ex)
            {
                WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.WARNING,
                    "SaveEditingContact exception " + ex.Message);

                return false;
            }
        }

    }
}
