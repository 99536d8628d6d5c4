// Stand-in for the contact manager SDK's contacts (Act.Framework.Contacts): contacts, their lists,
// the descriptors of their TBL_CONTACT fields and the manager that reads, creates and deletes them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Act.Framework.MutableEntities;
using Act.Shared.Collections;

namespace Act.Framework.Contacts
{
    public enum ContactType
    {
        Contact,
        User
    }

    public class Contact : MutableEntity
    {
        private readonly ContactManager manager;
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        internal Contact(ContactManager manager, Guid id, ContactType type, DateTime lastModified)
        {
            this.manager = manager;
            ID = id;
            ContactType = type;
            LastModified = lastModified;
        }

        public Guid ID { get; }
        public ContactType ContactType { get; }
        public DateTime LastModified { get; internal set; }

        public string Company
        {
            get { return (string)manager.GetContactFieldDescriptor("TBL_CONTACT.COMPANYNAME", true).GetValue(this); }
        }

        public string FullName
        {
            get { return (string)manager.GetContactFieldDescriptor("TBL_CONTACT.FULLNAME", true).GetValue(this); }
        }

        public override void Update()
        {
            manager.Save(this);
        }
    }

    public class ContactList
    {
        private readonly List<Contact> items;

        internal ContactList(List<Contact> items)
        {
            this.items = items;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public Contact this[int index]
        {
            get { return items[index]; }
        }

        internal IEnumerable<Contact> Items
        {
            get { return items; }
        }
    }

    public class ContactFieldDescriptor
    {
        private const string FullNameField = "TBL_CONTACT.FULLNAME";
        private const string EditDateField = "TBL_CONTACT.EDITDATE";
        private static readonly string[] NameParts = { "TBL_CONTACT.FIRSTNAME", "TBL_CONTACT.MIDDLENAME", "TBL_CONTACT.LASTNAME" };

        internal static readonly Dictionary<string, ContactFieldDescriptor> All = new[]
        {
            "FULLNAME", "FIRSTNAME", "MIDDLENAME", "LASTNAME", "COMPANYNAME", "DEPARTMENT", "JOBTITLE",
            "BUSINESS_PHONE", "HOME_PHONE", "MOBILE_PHONE", "FAX_PHONE", "PAGER_PHONE", "ALTERNATE_PHONE",
            "BUSINESS_COUNTRYNAME", "BUSINESS_CITY", "BUSINESS_STATE", "BUSINESS_POSTALCODE", "BUSINESS_LINE1",
            "HOME_COUNTRYNAME", "HOME_CITY", "HOME_STATE", "HOME_POSTALCODE", "HOME_LINE1",
            "BUSINESS_EMAIL", "PERSONAL_EMAIL", "CONTACTWEBADDRESS", "INSTANTMSGID",
            "USER1", "USER2", "USER3", "USER4", "USER5", "USER6", "USER7", "USER8", "USER9", "USER10"
        }.Select(n => new ContactFieldDescriptor("TBL_CONTACT." + n, typeof(string)))
         .Concat(new[] { new ContactFieldDescriptor("TBL_CONTACT.BIRTHDATE", typeof(DateTime)), new ContactFieldDescriptor(EditDateField, typeof(DateTime)) })
         .ToDictionary(d => d.Name, StringComparer.OrdinalIgnoreCase);

        private readonly Type type;

        private ContactFieldDescriptor(string name, Type type)
        {
            Name = name;
            this.type = type;
        }

        public string Name { get; }

        public bool IsReadOnly
        {
            get { return Name == EditDateField; }
        }

        public object GetValue(Contact contact)
        {
            if (Name == EditDateField)
                return contact.LastModified;
            if (Name == FullNameField)
                return string.Join(" ", NameParts.Select(p => All[p].GetValue(contact) as string).Where(s => !string.IsNullOrWhiteSpace(s)));
            object value;
            return contact.Values.TryGetValue(Name, out value) ? value : null;
        }

        public void SetValue(Contact contact, object value)
        {
            if (IsReadOnly)
                throw new InvalidOperationException("The field " + Name + " is read-only.");
            if (Name == FullNameField)
            {
                // The first word is the first name, the last one the last name, those between the middle name.
                string[] words = ((string)value ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                contact.Values[NameParts[0]] = words.Length > 0 ? words[0] : "";
                contact.Values[NameParts[1]] = words.Length > 2 ? string.Join(" ", words, 1, words.Length - 2) : "";
                contact.Values[NameParts[2]] = words.Length > 1 ? words[words.Length - 1] : "";
                return;
            }
            contact.Values[Name] = value == null ? null : Convert.ChangeType(value, type);
        }

        internal string ToText(object value)
        {
            return value == null ? null : type == typeof(DateTime) ? ActStore.Date((DateTime)value) : (string)value;
        }

        internal object FromText(string text)
        {
            return text == null ? null : type == typeof(DateTime) ? (object)ActStore.Date(text) : text;
        }
    }

    public class ContactManager
    {
        private readonly ActFramework framework;

        internal ContactManager(ActFramework framework)
        {
            this.framework = framework;
        }

        public ContactFieldDescriptor GetContactFieldDescriptor(string name, bool tableQualified)
        {
            ContactFieldDescriptor descriptor;
            if (!ContactFieldDescriptor.All.TryGetValue(name, out descriptor))
                throw new ArgumentException("No contact field is named " + name + ".", "name");
            return descriptor;
        }

        public ContactList GetContacts(SortCriteria[] sortCriteria)
        {
            return Load(sortCriteria, framework.Store.Query("SELECT ID FROM Contact").Select(r => (string)r[0]));
        }

        public ContactList GetContactsByID(SortCriteria[] sortCriteria, Guid[] ids)
        {
            return Load(sortCriteria, ids.Select(id => id.ToString()));
        }

        public ContactList GetContactAsContactList(Contact contact)
        {
            return new ContactList(new List<Contact> { contact });
        }

        public Contact CreateContact()
        {
            return new Contact(this, Guid.NewGuid(), ContactType.Contact, DateTime.Now);
        }

        public void DeleteContact(Contact contact)
        {
            ActStore store = framework.Store;
            string id = contact.ID.ToString();
            foreach (object[] note in store.Query("SELECT NoteID FROM NoteContact WHERE ContactID = $p0", id))
                framework.Notes.Delete((string)note[0]);
            store.Execute("DELETE FROM GroupContact WHERE ContactID = $p0", id);
            store.Execute("DELETE FROM ContactField WHERE ContactID = $p0", id);
            store.Execute("DELETE FROM Contact WHERE ID = $p0", id);
        }

        internal void Save(Contact contact)
        {
            ActStore store = framework.Store;
            string id = contact.ID.ToString();
            contact.LastModified = DateTime.Now;
            store.Execute("INSERT OR REPLACE INTO Contact (ID, ContactType, EditDate) VALUES ($p0, $p1, $p2)", id, (int)contact.ContactType, ActStore.Date(contact.LastModified));
            foreach (KeyValuePair<string, object> field in contact.Values)
                store.Execute("INSERT OR REPLACE INTO ContactField (ContactID, Field, Value) VALUES ($p0, $p1, $p2)", id, field.Key, ContactFieldDescriptor.All[field.Key].ToText(field.Value));
        }

        private ContactList Load(SortCriteria[] sortCriteria, IEnumerable<string> ids)
        {
            ActStore store = framework.Store;
            List<Contact> contacts = new List<Contact>();
            foreach (string id in ids)
            {
                object[] row = store.Query("SELECT ContactType, EditDate FROM Contact WHERE ID = $p0", id).FirstOrDefault();
                if (row == null)
                    continue;
                Contact contact = new Contact(this, new Guid(id), (ContactType)Convert.ToInt32(row[0]), ActStore.Date(row[1]));
                foreach (object[] field in store.Query("SELECT Field, Value FROM ContactField WHERE ContactID = $p0", id))
                    contact.Values[(string)field[0]] = ContactFieldDescriptor.All[(string)field[0]].FromText((string)field[1]);
                contacts.Add(contact);
            }
            foreach (SortCriteria sort in Enumerable.Reverse(sortCriteria ?? new SortCriteria[0]))
            {
                ContactFieldDescriptor field = (ContactFieldDescriptor)sort.Field;
                contacts = (sort.Direction == ListSortDirection.Ascending
                    ? contacts.OrderBy(c => field.GetValue(c))
                    : contacts.OrderByDescending(c => field.GetValue(c))).ToList();
            }
            return new ContactList(contacts);
        }
    }
}
