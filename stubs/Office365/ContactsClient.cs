/*
 * Stand-in for the Office 365 / Outlook.com contacts service, an outside service that is not
 * rebuilt. Each account's contacts are vCard files in one folder on this machine: the
 * OFFICE365_LOCAL_STORE environment variable or else LocalApplicationData\Office365LocalStore,
 * then the account name.
 */
using System;
using System.IO;

namespace Office365
{
    public class ContactsClient
    {
        private readonly string folder;

        public ContactsClient(string account)
        {
            string store = Environment.GetEnvironmentVariable("OFFICE365_LOCAL_STORE");
            if (string.IsNullOrEmpty(store))
                store = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Office365LocalStore");
            folder = Path.Combine(store, account);
            Directory.CreateDirectory(folder);
        }

        /// <summary>Adds a contact given as a vCard record; returns its ID.</summary>
        public string AddContact(string vCard)
        {
            string id = Guid.NewGuid().ToString("N");
            File.WriteAllText(Path.Combine(folder, id + ".vcf"), vCard);
            return id;
        }
    }
}
