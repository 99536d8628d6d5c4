/*
 * Part of the stand-in for the old Google Data client, which no registry serves and whose servers are
 * retired: the contact and group entries with their extension elements (namespaces
 * Google.GData.Contacts, Google.GData.Extensions) and the typed contacts request (Google.Contacts).
 * Requests go to LocalStore on this machine.
 */
using System;
using System.IO;
using Google.GData.Client;
using Google.GData.Extensions;
using Newtonsoft.Json;

namespace Google.GData.Extensions
{
    public class Name
    {
        public string FullName { get; set; }
        public string GivenName { get; set; }
        public string AdditionalName { get; set; }
        public string FamilyName { get; set; }
        public string GivenNamePhonetics { get; set; }
        public string FamilyNamePhonetics { get; set; }
        public string NamePrefix { get; set; }
        public string NameSuffix { get; set; }
    }

    public class Organization
    {
        public string Name { get; set; }
        public string PhoneticNameX { get; set; }
        public string Department { get; set; }
        public string Title { get; set; }
        public string Rel { get; set; }
        public string Label { get; set; }
    }

    public class PhoneNumber
    {
        public PhoneNumber(string value) { Value = value; }

        public string Value { get; set; }
        public string Rel { get; set; }
        public string Label { get; set; }
    }

    public class EMail
    {
        public EMail(string address) { Address = address; }

        public string Address { get; set; }
        public string Rel { get; set; }
        public string Label { get; set; }
    }

    public class IMAddress
    {
        public IMAddress(string address) { Address = address; }

        public string Address { get; set; }
        public string Protocol { get; set; }
        public string Rel { get; set; }
        public string Label { get; set; }
    }

    public class StructuredPostalAddress
    {
        public string Street { get; set; }
        public string City { get; set; }
        public string Region { get; set; }
        public string Postcode { get; set; }
        public string Country { get; set; }
        public string FormattedAddress { get; set; }
        public string Rel { get; set; }
        public string Label { get; set; }
    }

    public class When
    {
        public When(DateTime startTime, DateTime endTime, bool allDay)
        {
            StartTime = startTime;
            EndTime = endTime;
            AllDay = allDay;
        }

        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public bool AllDay { get; set; }
    }

    public class ExtendedProperty
    {
        public ExtendedProperty() { }

        public ExtendedProperty(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public string Value { get; set; }
    }
}

namespace Google.GData.Contacts
{
    public static class ContactsRelationships
    {
        public const string IsHome = "http://schemas.google.com/g/2005#home";
        public const string IsHomeFax = "http://schemas.google.com/g/2005#home_fax";
        public const string IsMain = "http://schemas.google.com/g/2005#main";
        public const string IsMobile = "http://schemas.google.com/g/2005#mobile";
        public const string IsOther = "http://schemas.google.com/g/2005#other";
        public const string IsPager = "http://schemas.google.com/g/2005#pager";
        public const string IsWork = "http://schemas.google.com/g/2005#work";
        public const string IsWorkFax = "http://schemas.google.com/g/2005#work_fax";
    }

    public static class ContactsProtocols
    {
        public const string IsGoogleTalk = "http://schemas.google.com/g/2005#GOOGLE_TALK";
        public const string IsICQ = "http://schemas.google.com/g/2005#ICQ";
        public const string IsJabber = "http://schemas.google.com/g/2005#JABBER";
        public const string IsMSN = "http://schemas.google.com/g/2005#MSN";
        public const string IsSkype = "http://schemas.google.com/g/2005#SKYPE";
        public const string IsYahoo = "http://schemas.google.com/g/2005#YAHOO";
    }

    public class Event
    {
        public string Label { get; set; }
        public string Relation { get; set; }
        public When When { get; set; }
    }

    public class GroupMembership
    {
        public string HRef { get; set; }
        public string Deleted { get; set; }
    }

    public class UserDefinedField
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public class Website
    {
        public string Href { get; set; }
        public string Label { get; set; }
        public string Rel { get; set; }
    }

    public class ContactEntry : AtomEntry
    {
        public Name Name { get; set; }
        public string Nickname { get; set; }
        public string Birthday { get; set; }
        public bool Deleted { get; set; }
        public Uri PhotoUri { get; set; }
        public string PhotoEtag { get; set; }
        public ExtensionCollection<EMail> Emails { get; } = new ExtensionCollection<EMail>();
        public ExtensionCollection<PhoneNumber> Phonenumbers { get; } = new ExtensionCollection<PhoneNumber>();
        public ExtensionCollection<IMAddress> IMs { get; } = new ExtensionCollection<IMAddress>();
        public ExtensionCollection<Organization> Organizations { get; } = new ExtensionCollection<Organization>();
        public ExtensionCollection<StructuredPostalAddress> PostalAddresses { get; } = new ExtensionCollection<StructuredPostalAddress>();
        public ExtensionCollection<Website> Websites { get; } = new ExtensionCollection<Website>();
        public ExtensionCollection<Event> Events { get; } = new ExtensionCollection<Event>();
        public ExtensionCollection<UserDefinedField> UserDefinedFields { get; } = new ExtensionCollection<UserDefinedField>();
        public ExtensionCollection<ExtendedProperty> ExtendedProperties { get; } = new ExtensionCollection<ExtendedProperty>();
        public ExtensionCollection<GroupMembership> GroupMembership { get; } = new ExtensionCollection<GroupMembership>();

        [JsonProperty]
        internal byte[] Photo { get; set; }
    }

    public class GroupEntry : AtomEntry
    {
        public string SystemGroup { get; set; }
        public ExtensionCollection<ExtendedProperty> ExtendedProperties { get; } = new ExtensionCollection<ExtendedProperty>();
    }

    public class ContactsQuery : FeedQuery
    {
        public ContactsQuery(string uri) : base(uri) { }

        public bool ShowDeleted { get; set; }

        public static string CreateContactsUri(string user) => "https://www.google.com/m8/feeds/contacts/" + user + "/full";
    }

    public class ContactsFeed : AtomFeed
    {
        public ContactsFeed(string uri, Service service) : base(uri, service) { }
    }

    public class ContactsService : Service
    {
        public ContactsService(string applicationName) : base(applicationName) { }

        public ContactsFeed Query(FeedQuery query) => (ContactsFeed)Query(query, new ContactsFeed(query.Uri.ToString(), this));
    }
}

namespace Google.Contacts
{
    using Google.GData.Contacts;

    public class Contact : Entry
    {
        public Contact()
        {
            AtomEntry = new ContactEntry { Name = new Name() };
        }

        public ContactEntry ContactEntry => (ContactEntry)AtomEntry;
        public Name Name => ContactEntry.Name;
    }

    public class Group : Entry
    {
        public Group()
        {
            AtomEntry = new GroupEntry();
        }

        public string SystemGroup => ((GroupEntry)AtomEntry).SystemGroup;
        public ExtensionCollection<ExtendedProperty> ExtendedProperties => ((GroupEntry)AtomEntry).ExtendedProperties;
    }

    public class ContactsRequest : FeedRequest
    {
        public ContactsRequest(RequestSettings settings) : base(settings) { }

        public ContactsService Service => new ContactsService(Settings.Application);

        public Feed<T> Get<T>(FeedQuery query) where T : Entry, new() => Get<T>(query, 25);

        public Feed<Group> GetGroups() => Get<Group>(new FeedQuery("https://www.google.com/m8/feeds/groups/default/full"), 25);

        /// <summary>Deletes what the address names (an entry, or a contact's photo).</summary>
        public void Delete(Uri uri, string etag)
        {
            LocalStore.Delete(uri);
        }

        public void SetPhoto(Contact contact, Stream photo)
        {
            var buffer = new MemoryStream();
            photo.CopyTo(buffer);
            LocalStore.SetMedia(contact.ContactEntry.PhotoUri, buffer.ToArray());
        }
    }
}
