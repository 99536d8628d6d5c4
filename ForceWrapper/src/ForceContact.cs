/*
 * Models a Contact record as a plain property bag on top of ForceObject. The copy constructor
 * copies every contact field but leaves Id and the inherited timestamps unset, and CloneWithoutID
 * relies on that to give a copy with no Id. ValueEquals compares contents field by field rather
 * than identity. ToString gives a short slash-and-tab separated summary.
 */
using System;

namespace ForceWrapper
{
    public class ForceContact : ForceObject
    {
        /// <summary>
        /// Declared explicitly because adding the copy constructor removes C#'s implicit
        /// parameterless one, and the type must still be creatable empty.
        /// </summary>
        public ForceContact()
        {
        }

        /// <summary>
        /// Shallow copy: strings are shared, which is harmless because they are immutable, and
        /// Birthdate is copied by value. contact must not be null. Only the parameterless base
        /// constructor runs, so Id, CreatedDate and LastModifiedDate stay null.
        /// </summary>
        public ForceContact(ForceContact contact)
        {
            AccountId = contact.AccountId;
            LastName = contact.LastName;
            FirstName = contact.FirstName;
            Salutation = contact.Salutation;
            Title = contact.Title;
            Email = contact.Email;
            Phone = contact.Phone;
            HomePhone = contact.HomePhone;
            MobilePhone = contact.MobilePhone;
            OtherPhone = contact.OtherPhone;
            Fax = contact.Fax;
            Department = contact.Department;
            Description = contact.Description;
            Birthdate = contact.Birthdate;

            OtherStreet = contact.OtherStreet;
            OtherCity = contact.OtherCity;
            OtherState = contact.OtherState;
            OtherPostalCode = contact.OtherPostalCode;
            OtherCountry = contact.OtherCountry;

            MailingCity = contact.MailingCity;
            MailingCountry = contact.MailingCountry;
            MailingPostalCode = contact.MailingPostalCode;
            MailingState = contact.MailingState;
            MailingStreet = contact.MailingStreet;

            AssistantName = contact.AssistantName;
            AssistantPhone = contact.AssistantPhone;
        }

        public string AccountId { get; set; }
        public string Salutation { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string Title { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string HomePhone { get; set; }
        public string MobilePhone { get; set; }
        public string OtherPhone { get; set; }
        public string Fax { get; set; }
        public string Department { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Nullable so that a contact without a birthdate stays distinct from DateTime.MinValue.
        /// </summary>
        public DateTime? Birthdate { get; set; }
        public string OtherStreet { get; set; }
        public string OtherCity { get; set; }
        public string OtherState { get; set; }
        public string OtherPostalCode { get; set; }
        public string OtherCountry { get; set; }
        public string MailingStreet { get; set; }
        public string MailingCity { get; set; }
        public string MailingState { get; set; }
        public string MailingPostalCode { get; set; }
        public string MailingCountry { get; set; }
        public string AssistantName { get; set; }
        public string AssistantPhone { get; set; }

        /// <summary>
        /// Goes through the copy constructor, so the clone carries every contact field but a null
        /// Id and null timestamps.
        /// </summary>
        public override ForceObject CloneWithoutID()
        {
            return new ForceContact(this);
        }

        public override String ToString()
        {
            // Null fields render as empty text. For example, FirstName "A" with every other field
            // null gives "A /\t/\t/\t/\t".
            return this.FirstName + " " + this.LastName + "/\t" + this.Department + "/\t" + this.Title + "/\t" + this.Email + "/\t" + this.Phone;
        }

        /// <summary>
        /// Returns false for null and true for the same instance before comparing fields. Strings
        /// use ordinal, case-sensitive equality, so Department "Sales" and "sales" differ.
        /// Birthdate uses lifted nullable equality, so two nulls match but a null and a date do
        /// not. AccountId, Id and the inherited timestamps are not compared.
        /// </summary>
        public Boolean ValueEquals(ForceContact contact)
        {
            if (contact == null) return false;
            if (ReferenceEquals(this, contact)) return true;

            if (LastName != contact.LastName) return false;
            if (FirstName != contact.FirstName) return false;
            if (Salutation != contact.Salutation) return false;
            if (Title != contact.Title) return false;
            if (Email != contact.Email) return false;
            if (Phone != contact.Phone) return false;
            if (HomePhone != contact.HomePhone) return false;
            if (MobilePhone != contact.MobilePhone) return false;
            if (OtherPhone != contact.OtherPhone) return false;
            if (Fax != contact.Fax) return false;
            if (Department != contact.Department) return false;
            if (Description != contact.Description) return false;
            if (Birthdate != contact.Birthdate) return false;
            if (OtherStreet != contact.OtherStreet) return false;
            if (OtherCity != contact.OtherCity) return false;
            if (OtherState != contact.OtherState) return false;
            if (OtherPostalCode != contact.OtherPostalCode) return false;
            if (OtherCountry != contact.OtherCountry) return false;
            if (MailingCity != contact.MailingCity) return false;
            if (MailingCountry != contact.MailingCountry) return false;
            if (MailingPostalCode != contact.MailingPostalCode) return false;
            if (MailingState != contact.MailingState) return false;
            if (MailingStreet != contact.MailingStreet) return false;
            if (AssistantName != contact.AssistantName) return false;
            if (AssistantPhone != contact.AssistantPhone) return false;
            return true;
        }
    }
}
