/*
 * Declares access to a GData contacts service, mail address, contacts feed and query.
 */
namespace GoogleContactPlugin.GoogleContactInterface
{
		using Google.GData.Contacts;

		interface IGoogleConnector
		{
				ContactsService GetGoogleContactService();
				string GetMailAddress();
				ContactsFeed GetContactsFeed();
				ContactsQuery GetContactsQuery();
		}
}
