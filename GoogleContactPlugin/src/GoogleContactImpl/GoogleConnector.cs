/*
 * Holds one contacts service together with the account's mail address, and builds from them the
 * contacts query and an empty feed that the rest of the add-on fetches through the getters.
 */
using Google.GData.Client;
using Google.GData.Contacts;
using Google.GData.Extensions;

using Google.Contacts;

namespace GoogleContactPlugin.GoogleContactImpl
{
    class GoogleConnector : GoogleContactInterface.IGoogleConnector
    {
        Google.GData.Contacts.ContactsService   contactsService;
        string                                  strMailAddress;
        Google.GData.Contacts.ContactsFeed      contactsfeed;
        Google.GData.Contacts.ContactsQuery     contactsQuery;

        public GoogleConnector(Google.GData.Contacts.ContactsService contactsService, string strMailAddress)
        {
            this.contactsService = contactsService;
            this.strMailAddress = strMailAddress;
            // The query targets the contacts URI made from the mail address given to the
            // constructor.
            contactsQuery = new ContactsQuery(ContactsQuery.CreateContactsUri(this.strMailAddress));
            // The feed is created with an empty URI and attached to the same service.
            contactsfeed = new ContactsFeed(string.Empty, this.contactsService);
            ((GDataRequestFactory)this.contactsService.RequestFactory).KeepAlive = false;
        }

        public ContactsService GetGoogleContactService()
        {
            return contactsService;
        }
        public string GetMailAddress()
        {
            return strMailAddress;
        }
        public ContactsFeed GetContactsFeed()
        {
            return contactsfeed;
        }
        public ContactsQuery GetContactsQuery()
        {
            return contactsQuery;
        }
    }
}
