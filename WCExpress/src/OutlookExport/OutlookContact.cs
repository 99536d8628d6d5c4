using System;

namespace OutlookExport
{
    /// <summary>
    /// Internal class to store information about contacts.
    /// </summary>
    internal class OutlookContact
    {
        public string ContactID { get; set; }
        public DateTime LastMdyTime { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}
