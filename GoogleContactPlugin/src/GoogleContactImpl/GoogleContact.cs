/*
 * Wraps a single contact of the contacts library behind IGoogleContact and defines the numeric
 * field identifiers used to address its fields. A wrapper is either built around an existing entry
 * or contact, or made new through GoogleContactCreator. A new one has no edit link yet, so it gets
 * a GUID as a temporary identifier and a created-but-not-saved flag. Callers use GetURI for stored
 * contacts and GetTempURI for new ones.
 */
using System;
using Google.GData.Contacts;
using Google.GData.Client;
using Google.GData.Extensions;
using System.Threading;
using System.Runtime.InteropServices;
using Google.Contacts;

namespace GoogleContactPlugin.GoogleContactImpl
{
    public class GoogleContact :GoogleContactInterface.IGoogleContact
    {
        /// <summary>
        /// Fields that can repeat share a block and number their extra instances one after another,
        /// for example Work_Phone 0xB0, Work_Phone_2 0xB1, up to Work_Phone_6 0xB5.
        /// </summary>
        public enum GoogleContactFieldID : ulong
        {

            GoogleContact_Name = 0x10,
            GoogleContact_First_Name = 0x20,
            GoogleContact_Last_Name = 0x30,
            GoogleContact_Middle_Name = 0x40,
            GoogleContact_Company = 0x50,
            GoogleContact_Title = 0x60,
            GoogleContact_Department = 0x70,

            GoogleContact_Work_Address = 0x80,
            GoogleContact_Work_Address_2 = 0x81,
            GoogleContact_Work_Address_3 = 0x82,

            GoogleContact_Personal_Address = 0x90,
            GoogleContact_Personal_Address_2 = 0x91,
            GoogleContact_Personal_Address_3 = 0x92,

            GoogleContact_Other_Address = 0xA0,

            GoogleContact_Work_Phone = 0xB0,
            GoogleContact_Work_Phone_2 = 0xB1,
            GoogleContact_Work_Phone_3 = 0xB2,
            GoogleContact_Work_Phone_4 = 0xB3,
            GoogleContact_Work_Phone_5 = 0xB4,
            GoogleContact_Work_Phone_6 = 0xB5,

            GoogleContact_Personal_Phone = 0xC0,
            GoogleContact_Personal_Phone_2 = 0xC1,
            GoogleContact_Personal_Phone_3 = 0xC2,
            GoogleContact_Personal_Phone_4 = 0xC3,
            GoogleContact_Personal_Phone_5 = 0xC4,
            GoogleContact_Personal_Phone_6 = 0xC5,

            GoogleContact_Other_Phone = 0xD0,

            GoogleContact_Work_Fax = 0x100,
            GoogleContact_Work_Fax_2 = 0x101,
            GoogleContact_Work_Fax_3 = 0x102,
            GoogleContact_Work_Fax_4 = 0x103,
            GoogleContact_Work_Fax_5 = 0x104,
            GoogleContact_Work_Fax_6 = 0x105,

            GoogleContact_Personal_Fax = 0x110,
            GoogleContact_Personal_Fax_2 = 0x111,
            GoogleContact_Personal_Fax_3 = 0x112,
            GoogleContact_Personal_Fax_4 = 0x113,
            GoogleContact_Personal_Fax_5 = 0x114,
            GoogleContact_Personal_Fax_6 = 0x115,

            GoogleContact_Mobile = 0x130,
            GoogleContact_Mobile_2 = 0x131,
            GoogleContact_Mobile_3 = 0x132,
            GoogleContact_Mobile_4 = 0x133,
            GoogleContact_Mobile_5 = 0x134,
            GoogleContact_Mobile_6 = 0x135,

            GoogleContact_Pager = 0x140,

            GoogleContact_Work_EMail = 0x150,
            GoogleContact_Work_EMail_2 = 0x151,
            GoogleContact_Work_EMail_3 = 0x152,

            GoogleContact_Personal_EMail = 0x160,
            GoogleContact_Personal_EMail_2 = 0x161,
            GoogleContact_Personal_EMail_3 = 0x162,

            GoogleContact_Other_EMail = 0x170,

            GoogleContact_Office_Web = 0x180,
            GoogleContact_Office_Web_2 = 0x181,
            GoogleContact_Office_Web_3 = 0x182,

            GoogleContact_Home_Web = 0x190,
            GoogleContact_Home_Web_2 = 0x191,
            GoogleContact_Home_Web_3 = 0x192,

            GoogleContact_OTHER_WEB = 0x1A0,

            GoogleContact_Frist_Name_Pronu = 0x210,
            GoogleContact_Last_Name_Pronu = 0x220,
            GoogleContact_Middle_Name_Pronu = 0x230,
            GoogleContact_Compony_Pronu = 0x240,

            GoogleContact_HomePage = 0x620,
            GoogleContact_Ftp = 0x630,
            GoogleContact_Blog = 0x640,
            GoogleContact_Personal_Info = 0x650,

            GoogleContact_Msn = 0x1C0,
            GoogleContact_Skype = 0x1D0,
            GoogleContact_GoogleTalk = 0x720,
            GoogleContact_AIM = 0x730,
            GoogleContact_QQ = 0x740,
            GoogleContact_Yahoo = 0x750,
            GoogleContact_ICQ = 0x760,
            GoogleContact_Jabber = 0x770,

            GoogleContact_NickName = 0x2010,

            GoogleContact_Spouse = 0x2020,
            GoogleContact_Child = 0x2090,
            GoogleContact_Mother = 0x2110,
            GoogleContact_Father = 0x2120,
            GoogleContact_Parent = 0x2130,
            GoogleContact_Brother = 0x2140,
            GoogleContact_Sister = 0x2150,
            GoogleContact_Friend = 0x2160,
            GoogleContact_Relative = 0x2170,
            GoogleContact_Domestic_partner = 0x2180,
            GoogleContact_Manager = 0x2190,
            GoogleContact_Assistant = 0x21A0,
            GoogleContact_Partner = 0x21B0,
            GoogleContact_Referred_by = 0x21C0,


            GoogleContact_Notes = 0x2100,
            GoogleContact_Update_Time = 0x5050,

            /// <summary>
            /// CATEGORY and CATEGORY_Field both have the value 0x5100, so they are one value: a
            /// switch cannot have a case for each, and turning 0x5100 into text may give either
            /// name.
            /// </summary>
            GoogleContact_CATEGORY = 0x5100,
            GoogleContact_CATEGORY_Field = 0x5100,
            GoogleContact_GROUP = 0x5101,

            GoogleContact_Birthday = 0x2050,
            GoogleContact_ANNIVERSARY = 0x2210,
            GoogleContact_Other_Event = 0x2220,

            GoogleContact_PIC_ID_FRONT = 0x5000,
            GoogleContact_PIC_ID_BACK = 0x5001,

        };

        /// <summary>
        /// A separate numbering for groups of shared fields; the values 1 to 5 do not match any
        /// GoogleContactFieldID.
        /// </summary>
        public enum GoogleContactShareFieldID : ulong
        {
            GCSF_PHONE = 1,
            GCSF_ADDRESS = 2,
            GCSF_IMS = 3,
            GCSF_WEB = 4,
            GCSF_EMAIL = 5

        }
        private enum GoogleContactFieldType
        {
            String,
            DateTime,
            Boolean,
            Int32,
            Currency,
            ByteArray
        };



        /// <summary>
        /// Always set by every constructor; GetURI reads its EditUri.
        /// </summary>
        private Google.GData.Contacts.ContactEntry contactEntry;
        /// <summary>
        /// Null when the wrapper was built from a bare ContactEntry, so GetContact then returns
        /// null.
        /// </summary>
        private Google.Contacts.Contact mContact = null;

        /// <summary>
        /// Set only by the parameterless constructor; it stays null for wrappers around existing
        /// contacts.
        /// </summary>
        System.String strTempURI;

        private bool bIsCreatedbutNotSaved;
        /// <summary>
        /// Wraps an existing entry only: there is no Contact object and no temporary URI, and the
        /// object does not count as unsaved.
        /// </summary>
        public GoogleContact(ContactEntry contactEntry)
        {
            this.contactEntry = contactEntry;
        }

        public GoogleContact(Google.Contacts.Contact contact)
        {
            mContact = contact;
            this.contactEntry = contact.ContactEntry;
        }

        /// <summary>
        /// Builds a new, empty contact. The family name is cleared and the calling thread then
        /// checks every 100 ms until the contact exposes its entry.
        /// </summary>
        public GoogleContact()
        {
            mContact = new Google.Contacts.Contact();
            mContact.Name.FamilyName = null;


            contactEntry = mContact.ContactEntry;
            while (contactEntry == null)
            {
                contactEntry = mContact.ContactEntry;
                System.Threading.Thread.Sleep(100);
            }

            // A new GUID stands in as the identifier until the contact has an edit link of its
            // own.
            Guid g = Guid.NewGuid();
            strTempURI = g.ToString();

            bIsCreatedbutNotSaved = true;
        }

        public ContactEntry GetContactEntry()
        {
            return this.contactEntry;
        }

        public Google.Contacts.Contact GetContact()
        {
            return this.mContact;
        }

        /// <summary>
        /// Gives an empty string rather than null when the entry has no edit link.
        /// </summary>
        public string GetURI()
        {
            if (contactEntry.EditUri != null)
                return contactEntry.EditUri.ToString();
            else
                return "";
        }

        public bool IsContactCreatedButNotSaved()
        {
            return bIsCreatedbutNotSaved;
        }

        public string GetTempURI()
        {
            return strTempURI;
        }
    }

    class GoogleContactCreator : GoogleContactInterface.IGoogleContactCreator
    {
        /// <summary>
        /// Always succeeds. It hands back a fresh unsaved GoogleContact and its GUID temporary URI
        /// through the ref parameters, and any previous values of those parameters are overwritten.
        /// </summary>
        public bool CreateContact(ref System.String strURI, ref GoogleContactInterface.IGoogleContact newContact)
        {
            newContact = (GoogleContactInterface.IGoogleContact)new GoogleContact();
            strURI = newContact.GetTempURI();

            return true;
        }
    }
}
