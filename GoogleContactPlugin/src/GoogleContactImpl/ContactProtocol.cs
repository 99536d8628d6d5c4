/*
 * Shared constants and result codes for the Google contact plugin: GData instant-messaging
 * protocol URIs and small enums for fetch outcomes, hidden fields and card-save results.
 */
namespace GoogleContactPlugin.GoogleContactImpl
{
		/// <summary>
		/// Each value is a GData schema URI ending in a protocol fragment.
		/// </summary>
		public static class ContactProtocol
		{
				public const string IMProtocol_YAHOO = "http://schemas.google.com/g/2005#YAHOO";
				public const string IMProtocol_MSN = "http://schemas.google.com/g/2005#MSN";
				public const string IMProtocol_SKYPE = "http://schemas.google.com/g/2005#SKYPE";
				public const string IMProtocol_GoogleTalk = "http://schemas.google.com/g/2005#GOOGLE_TALK";
				public const string IMProtocol_AIM = "http://schemas.google.com/g/2005#AIM";
				public const string IMProtocol_QQ = "http://schemas.google.com/g/2005#QQ";
				public const string IMProtocol_Yahoo = "http://schemas.google.com/g/2005#SKYPE";
				public const string IMProtocol_ICQ = "http://schemas.google.com/g/2005#ICQ";
				public const string IMProtocol_Jabber = "http://schemas.google.com/g/2005#JABBER";
				public const string IMProtocol_other = "http://schemas.google.com/g/2005#other";
		}

		/// <summary>
		/// Values start at 1, so the default 0 of this enum matches no named result.
		/// </summary>
		public enum GetContactRtn
		{
				GCR_NETFAIL = 1,
				GCR_FAIL = 2,
				GCR_SUCCESS = 3,
		}

		public enum GoogleHidenField
		{
				ciid = 1,
				ppext1 = 2,
				ppext2 = 3,
		}

		/// <summary>
		/// Unlike the other enums, success here is 0.
		/// </summary>
		public enum RTN_SETCARD
		{
				RS_SUCCESS = 0,
				RS_FAIL = 1,
				RS_IMAGEFULL = 2,
				RS_CNTFAIL = 3,
		}
}
