/*
 * Stand-in for the mail client's object model (a host program reached over COM, not rebuilt): the
 * members that WCExpress calls beyond the declarations that it holds itself in
 * src/Microsoft/Office/Interop/Outlook. WCExpress compiles this file into its own assembly, beside those
 * declarations. These are plain interfaces, so no COM object casts to them: the program's check for
 * the client answers no, and adding a contact creates none and reports the card as failed.
 */
using System;
using System.Collections;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType
    {
        olContactItem = 2
    }

    public enum OlAttachmentType
    {
        olByValue = 1
    }

    public interface Application
    {
        string Version { get; }
        NameSpace Session { get; }
        object ActiveWindow();
        object ActiveExplorer();
    }

    public interface NameSpace
    {
        Categories Categories { get; }
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
        MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore);
        MAPIFolder PickFolder();
    }

    public interface Category
    {
        string Name { get; }
    }

    public interface Categories : IEnumerable
    {
        int Count { get; }
        Category Add(object Name, object Color, object ShortcutKey);
    }

    public interface Items : IEnumerable
    {
        object Add(object Type);
    }

    public interface ContactItem
    {
        string EntryID { get; }
        DateTime LastModificationTime { get; }
        Attachments Attachments { get; }
        string FirstName { get; set; }
        string LastName { get; set; }
        string YomiFirstName { get; set; }
        string YomiLastName { get; set; }
        string FileAs { get; set; }
        string NickName { get; set; }
        string Title { get; set; }
        string JobTitle { get; set; }
        string CompanyName { get; set; }
        string Department { get; set; }
        string BusinessTelephoneNumber { get; set; }
        string Business2TelephoneNumber { get; set; }
        string HomeTelephoneNumber { get; set; }
        string Home2TelephoneNumber { get; set; }
        string OtherTelephoneNumber { get; set; }
        string CompanyMainTelephoneNumber { get; set; }
        string PrimaryTelephoneNumber { get; set; }
        string MobileTelephoneNumber { get; set; }
        string PagerNumber { get; set; }
        string BusinessFaxNumber { get; set; }
        string HomeFaxNumber { get; set; }
        string OtherFaxNumber { get; set; }
        string BusinessAddressStreet { get; set; }
        string BusinessAddressCity { get; set; }
        string BusinessAddressState { get; set; }
        string BusinessAddressPostalCode { get; set; }
        string BusinessAddressCountry { get; set; }
        string HomeAddressStreet { get; set; }
        string HomeAddressCity { get; set; }
        string HomeAddressState { get; set; }
        string HomeAddressPostalCode { get; set; }
        string HomeAddressCountry { get; set; }
        string OtherAddressStreet { get; set; }
        string OtherAddressCity { get; set; }
        string OtherAddressState { get; set; }
        string OtherAddressPostalCode { get; set; }
        string OtherAddressCountry { get; set; }
        string Email1Address { get; set; }
        string Email2Address { get; set; }
        string Email3Address { get; set; }
        string IMAddress { get; set; }
        string BusinessHomePage { get; set; }
        string PersonalHomePage { get; set; }
        string User1 { get; set; }
        string User2 { get; set; }
        string User3 { get; set; }
        string User4 { get; set; }
        string Body { get; set; }
        string Spouse { get; set; }
        DateTime Birthday { get; set; }
        DateTime Anniversary { get; set; }
        void AddPicture(string Path);
        void Save();
        void Close(OlInspectorClose SaveMode);
        void Delete();
    }
}
