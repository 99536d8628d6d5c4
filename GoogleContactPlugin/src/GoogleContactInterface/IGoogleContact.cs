/*
 * Declares how a contact exposes its URIs, GData entry and contact, and created-but-unsaved state.
 */
namespace GoogleContactPlugin.GoogleContactInterface
{
		using Google.GData.Contacts;

		/// <summary>
		/// Googleアクセス上の名刺を表すコンタクト
		/// </summary>
		public interface IGoogleContact
		{
				string GetURI();
				string GetTempURI();
				ContactEntry GetContactEntry();
				Google.Contacts.Contact GetContact();
				bool IsContactCreatedButNotSaved();
		}
}
