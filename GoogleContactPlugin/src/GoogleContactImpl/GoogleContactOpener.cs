/*
 * Fetches the user's contacts from the Google Contacts service, either as full GoogleContact
 * wrappers or as light GoogleSyncItem records that hold each entry's edit URI, update time and
 * deleted flag. The methods ending in Old use the ContactsService and ContactsQuery taken from a
 * connector at construction, while the others build a new ContactsQuery and a ContactsRequest from
 * GoogleLoginInfo.LoginInfo on every call. Retrieve30dayContactsFromServer and
 * RetrieveAllContactsFromServer leave state in mdtStartTime and mIsRetrieveAllContacts, and
 * GetAllContactURI reads that state to pick its query, so one of them should run first on the same
 * instance. The methods without the Old suffix switch the thread culture to en-US when its name
 * contains "ar" and restore it on every exit; they log failures and return false.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Threading;
using WSBSystem;
using WSBUtility;

using Google.GData.Client;
using Google.GData.Contacts;
using Google.GData.Extensions;

using GoogleContactPlugin.GoogleContactInterface;

namespace GoogleContactPlugin.GoogleContactImpl
{
    /// <summary>
    /// One server entry reduced to what a sync comparison needs: the edit URI as text, the server's
    /// Updated time and the entry's deleted flag.
    /// </summary>
    class GoogleSyncItem
    {
        public string strContactURL;
        public DateTime dtUpdateTime;
        public bool IsDeleted;
    }
    class GoogleContactOpener : IGoogleContactOpener
    {
        /// <summary>
        /// Filled only by the connector constructor. contactsService and contactsQuery are read
        /// only by the Old methods, which therefore need that constructor.
        /// </summary>
        private ContactsService contactsService;
        private ContactsQuery contactsQuery;
        private ContactsFeed contactsFeed;
        /// <summary>
        /// Start date saved by Retrieve30dayContactsFromServer so that GetAllContactURI can ask for
        /// the same range later.
        /// </summary>
        private DateTime mdtStartTime;
        /// <summary>
        /// Set to true by RetrieveAllContactsFromServer and never set back. Once any full retrieve
        /// has run, GetAllContactURI on this instance keeps using the all-contacts query.
        /// </summary>
        private bool mIsRetrieveAllContacts = false;
        public GoogleContactOpener(IGoogleConnector googleConnector)
        {
            this.contactsService = googleConnector.GetGoogleContactService();
            this.contactsQuery = googleConnector.GetContactsQuery();
            this.contactsFeed = googleConnector.GetContactsFeed();
        }

        /// <summary>
        /// Retreive contacts from post days to current date 
        /// </summary>
        public bool Retrieve30dayContactsFromServerOld(ref ArrayList out_ContactList, DateTime dtStartTime)
        {
            // A null list is replaced with a new one returned through ref; an existing list is
            // appended to, not cleared.
            if (out_ContactList == null)
                out_ContactList = new ArrayList();
            // These settings change the connector's shared query object in place. The 10000 cap,
            // the deleted entries and the start date therefore also apply to later queries made
            // with it, such as the one in GetAllContactURIOld.
            contactsQuery.NumberToRetrieve = 10000;
            contactsQuery.ShowDeleted = true;
            contactsQuery.StartDate = dtStartTime;
            try
            {
                ContactsFeed feed = contactsService.Query(contactsQuery);
                for (int i = 0; i < feed.Entries.Count; i++)
                {
                    // The cast throws if an entry isn't a ContactEntry, and the catch below turns
                    // that into false.
                    IGoogleContact googleContact = new GoogleContact((Google.GData.Contacts.ContactEntry)feed.Entries[i]);

                    out_ContactList.Add(googleContact);
                }

                return true;
            }
            catch (Exception)
            {
                // Nothing is logged here, and contacts added before the failure stay in the
                // caller's list.
                return false;
            }
        }

        /// <summary>
        /// There is no try/catch, so a failed query reaches the caller as an exception rather than
        /// as false.
        /// </summary>
        public bool RetrieveAllContactsFromServerOld(ref ArrayList out_ContactList)
        {
            if (out_ContactList == null)
                out_ContactList = new ArrayList();
            contactsQuery.NumberToRetrieve = 10000;
            DateTime now = DateTime.Now;
            ContactsFeed feed = contactsService.Query(contactsQuery);
            DateTime then = DateTime.Now;
            TimeSpan duration = then - now;
            for (int i = 0; i < feed.Entries.Count; i++)
            {
                IGoogleContact googleContact = new GoogleContact((Google.GData.Contacts.ContactEntry)feed.Entries[i]);

                out_ContactList.Add(googleContact);
            }

            return true;
        }


        /// <summary>
        /// Results go into a fresh list that replaces the caller's list only after every entry is
        /// read, so a thrown exception leaves the caller's list untouched. The query carries
        /// whatever settings the other Old methods left on it.
        /// </summary>
        public bool GetAllContactURIOld(ref ArrayList out_ContactURIList)
        {
            ArrayList tempList = new ArrayList();
            ContactsFeed feed = contactsService.Query(contactsQuery);
            int count = feed.Entries.Count;
            for (int i = 0; i < count; i++)
            {
                GoogleSyncItem googleItem = new GoogleSyncItem();
                googleItem.strContactURL = feed.Entries[i].EditUri.ToString();
                googleItem.dtUpdateTime = feed.Entries[i].Updated;
                googleItem.IsDeleted = ((ContactEntry)feed.Entries[i]).Deleted;
                tempList.Add(googleItem);
            }

            out_ContactURIList = tempList;
            return true;
        }

        /// <summary>
        /// Leaves the connector fields null, so only the methods that build their own request work
        /// on such an instance.
        /// </summary>
        public GoogleContactOpener()
        {

        }

        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        /// <summary>
        /// Retreive contacts from post days to current date 
        /// </summary>
        public bool Retrieve30dayContactsFromServer(ref ArrayList out_ContactList, DateTime dtStartTime)
        {
            // Kept so that every exit path can put the caller's culture back.
            System.Globalization.CultureInfo cur = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Globalization.CultureInfo english = new System.Globalization.CultureInfo("en-us");
            if (out_ContactList == null)
                out_ContactList = new ArrayList();

            try
            {
                // Substring test on the culture name, such as "ar-SA". A match runs the request
                // and its parsing under en-US rules.
                if (cur.ToString().Contains("ar"))
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = english;
                }

                // Saved before the request, so GetAllContactURI uses this date even if the
                // retrieve below fails.
                mdtStartTime = dtStartTime;
                // A new query for the signed-in user's feed, built separately from the connector's
                // shared query.
                Google.GData.Contacts.ContactsQuery query = new ContactsQuery(ContactsQuery.CreateContactsUri("default"));

                query.StartDate = dtStartTime;
                // Asks for up to 65535 entries starting from the first, since GData indices start
                // at 1. There is no paging loop here, unlike in GetAllContactURI.
                query.NumberToRetrieve = 65535;
                query.StartIndex = 1;
                // Deleted entries are included so that removals since the start date reach the
                // caller.
                query.ShowDeleted = true;
                Google.Contacts.ContactsRequest cr = new Google.Contacts.ContactsRequest(GoogleLoginInfo.LoginInfo);
                Google.GData.Client.Feed<Google.Contacts.Contact> feed = cr.Get<Google.Contacts.Contact>(query);
                foreach (Google.Contacts.Contact c in feed.Entries)
                {
                    IGoogleContact googleContact = new GoogleContact(c);

                    out_ContactList.Add(googleContact);

                }

                // The culture is only touched when it was actually switched above.
                if ((System.Threading.Thread.CurrentThread.CurrentCulture != cur))
                    System.Threading.Thread.CurrentThread.CurrentCulture = cur;

                return true;
            }
            catch (Exception ex)
            {
                if ((System.Threading.Thread.CurrentThread.CurrentCulture != cur))
                    System.Threading.Thread.CurrentThread.CurrentCulture = cur;

                // Contacts added before the exception stay in the list.
                GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.ERROR, "Retrieve30dayContactsFromServer Exception " + ex.Message);
                return false;
            }
        }


        public bool RetrieveAllContactsFromServer(ref ArrayList out_ContactList)
        {
            System.Globalization.CultureInfo cur = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Globalization.CultureInfo english = new System.Globalization.CultureInfo("en-us");
            // Set before the request, so it stays true even when this retrieve fails.
            mIsRetrieveAllContacts = true;
            if (out_ContactList == null)
                out_ContactList = new ArrayList();
            try
            {
                if (cur.ToString().Contains("ar"))
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = english;
                }

                Google.GData.Contacts.ContactsQuery query = new ContactsQuery(ContactsQuery.CreateContactsUri("default"));
                query.NumberToRetrieve = 65535;
                query.StartIndex = 1;
                // Unlike the 30-day variant, this query leaves out deleted entries and sets no
                // start date, so the result is the current live contacts.
                query.ShowDeleted = false;
                Google.Contacts.ContactsRequest cr = new Google.Contacts.ContactsRequest(GoogleLoginInfo.LoginInfo);
                Google.GData.Client.Feed<Google.Contacts.Contact> feed = cr.Get<Google.Contacts.Contact>(query);
                foreach (Google.Contacts.Contact c in feed.Entries)
                {
                    IGoogleContact googleContact = new GoogleContact(c);
                    out_ContactList.Add(googleContact);

                }

                if ((System.Threading.Thread.CurrentThread.CurrentCulture != cur))
                    System.Threading.Thread.CurrentThread.CurrentCulture = cur;


                return true;
            }
            catch (Exception ex)
            {
                if ((System.Threading.Thread.CurrentThread.CurrentCulture != cur))
                    System.Threading.Thread.CurrentThread.CurrentCulture = cur;

                GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.ERROR, "RetrieveAllContactsFromServer Exception " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Collects a GoogleSyncItem for every contact, pages through the feed itself and checks
        /// the worker for cancellation before each entry. On cancellation or exception it returns
        /// false and the caller's list keeps its old reference; on success the caller's list is
        /// replaced by the new one.
        /// </summary>
        public bool GetAllContactURI(ref ArrayList out_ContactURIList, ref BackgroundWorker worker)
        {

            ArrayList tempList = new ArrayList();
            System.Globalization.CultureInfo cur = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Globalization.CultureInfo english = new System.Globalization.CultureInfo("en-us");
            try
            {
                if (cur.ToString().Contains("ar"))
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = english;
                }

                Google.Contacts.ContactsRequest cr = new Google.Contacts.ContactsRequest(GoogleLoginInfo.LoginInfo);
                ContactsQuery query = null;
                query = new ContactsQuery(ContactsQuery.CreateContactsUri("default"));
                // Chooses the query from earlier calls on this instance. After
                // RetrieveAllContactsFromServer it asks for live contacts updated since a fixed
                // start date. Otherwise it uses the start date from
                // Retrieve30dayContactsFromServer and includes deleted entries; when neither has
                // run, that date is DateTime's default.
                if (mIsRetrieveAllContacts)
                {
                    query.StartDate = new DateTime(2010, 1, 1);
                    query.NumberToRetrieve = 65535;
                    query.ShowDeleted = false;
                }
                else
                {
                    query.StartDate = mdtStartTime;
                    query.NumberToRetrieve = 65535;
                    query.StartIndex = 1;
                    query.ShowDeleted = true;
                }

                // Holds one more than the number of entries collected so far, which is also the
                // 1-based index of the next entry to fetch.
                int iIndex = 1;
                bool bGetAgainFlag = false;
                Google.GData.Client.Feed<Google.Contacts.Contact> feed = cr.Get<Google.Contacts.Contact>(query);


                do
                {
                    bGetAgainFlag = false;
                    foreach (Google.Contacts.Contact c in feed.Entries)
                    {
                        if (worker.CancellationPending)
                        {
                            GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.WARNING, "GetAllContactURI() is cancelled.");
                            if ((System.Threading.Thread.CurrentThread.CurrentCulture != cur))
                                System.Threading.Thread.CurrentThread.CurrentCulture = cur;
                            return false;
                        }

                        // Contacts without an underlying entry are skipped and don't advance
                        // iIndex.
                        if (c.ContactEntry != null)
                        {
                            GoogleSyncItem googleItem = new GoogleSyncItem();
                            googleItem.strContactURL = c.ContactEntry.EditUri.ToString();
                            googleItem.dtUpdateTime = c.ContactEntry.Updated;
                            googleItem.IsDeleted = c.ContactEntry.Deleted;
                            tempList.Add(googleItem);

                            iIndex++;
                        }

                        // Refetch trigger, for example with PageSize 25 and TotalResults 60.
                        // iIndex reaches 25 after 24 entries, so the next page starts at entry 25,
                        // and that entry is then read from the new page. The same happens at 50.
                        // After 60 entries iIndex is 61, which fails the modulo test and lets the
                        // loop finish.
                        if (iIndex % feed.PageSize == 0 && iIndex <= feed.TotalResults)
                        {
                            GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.INFO, "Need Get Contacts again!!!");
                            GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.INFO, "PageSize : " + feed.PageSize.ToString() + " TotalResults : " + feed.TotalResults.ToString());

                            query.StartIndex = iIndex;
                            // The break below leaves the foreach over the old feed, and the
                            // do-while restarts it on this new feed.
                            feed = cr.Get<Google.Contacts.Contact>(query);

                            bGetAgainFlag = true;
                            break;
                        }
                    }
                } while (bGetAgainFlag);

                // tempList.Count here is always iIndex minus one.
                GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.INFO, "tempList.Count : " + tempList.Count.ToString() + ", iIndex : " + iIndex.ToString());

                out_ContactURIList = tempList;
                if ((System.Threading.Thread.CurrentThread.CurrentCulture != cur))
                    System.Threading.Thread.CurrentThread.CurrentCulture = cur;

            }
            catch (Exception ex)
            {

                GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.ERROR, "GetAllContactURI Exception " + ex.Message);

                if ((System.Threading.Thread.CurrentThread.CurrentCulture != cur))
                    System.Threading.Thread.CurrentThread.CurrentCulture = cur;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the same records as GetAllContactURI but from a single request, with a fixed
        /// start date and deleted entries included. It ignores the state left by the retrieve
        /// methods and cannot be cancelled.
        /// </summary>
        public bool GetAllContactURIV2(ref ArrayList out_ContactURIList)
        {

            ArrayList tempList = new ArrayList();
            System.Globalization.CultureInfo cur = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Globalization.CultureInfo english = new System.Globalization.CultureInfo("en-us");
            try
            {
                if (cur.ToString().Contains("ar"))
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = english;
                }

                Google.GData.Contacts.ContactsQuery query = new ContactsQuery(ContactsQuery.CreateContactsUri("default"));

                query.StartDate = new DateTime(2010, 1, 1);
                query.NumberToRetrieve = 65535;
                query.StartIndex = 1;
                query.ShowDeleted = true;


                Google.Contacts.ContactsRequest cr = new Google.Contacts.ContactsRequest(GoogleLoginInfo.LoginInfo);
                Google.GData.Client.Feed<Google.Contacts.Contact> feed = cr.Get<Google.Contacts.Contact>(query);
                foreach (Google.Contacts.Contact c in feed.Entries)
                {
                    if (c.ContactEntry != null)
                    {
                        GoogleSyncItem googleItem = new GoogleSyncItem();
                        googleItem.strContactURL = c.ContactEntry.EditUri.ToString();
                        googleItem.dtUpdateTime = c.ContactEntry.Updated;
                        googleItem.IsDeleted = c.ContactEntry.Deleted;             

                        tempList.Add(googleItem);
                    }


                }

                // The caller's list is replaced only on this success path; after an exception it
                // keeps its old reference.
                out_ContactURIList = tempList;
                if ((System.Threading.Thread.CurrentThread.CurrentCulture != cur))
                    System.Threading.Thread.CurrentThread.CurrentCulture = cur;

            }
            catch (Exception ex)
            {
                GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.ERROR, "GetAllContactURIV2 Exception " + ex.Message);
                if ((System.Threading.Thread.CurrentThread.CurrentCulture != cur))
                    System.Threading.Thread.CurrentThread.CurrentCulture = cur;
                return false;
            }
            return true;
        }

    }
}
