using System;
using System.Collections.Generic;
using MiriVio;
using System.Runtime.InteropServices;
using System.ComponentModel;
using WSBSystem;
using Google.GData.Contacts;
using Google.Contacts;
using GoogleContactPlugin.GoogleContactImpl;
using Google.GData.Client;
using System.Threading.Tasks;
using System.Collections;

namespace GoogleContactPlugin.GoogleContactInterface
{
    [Guid("0E87AA4E-087C-4754-80D2-3A451066D5E7")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IGoogleContactInterface
    {

        bool LogOn(string userId , string userPassword, bool bLoginPicasa = true);
        bool LogOff();
        bool OpenContactByURI(string strURI);
        bool SaveContact(string strURI, out string strRealURI,
                  bool bIsNewContact, ref DateTime dtUpdateTime, ref string eTag);

        /// <summary>
        /// 换logo
        /// </summary>
        /// <returns></returns>
        bool UpdateLogo(string strURI,WSCard rCard, string strTmpurl, ref DateTime dtUpdateTime);

        string GetEtag(string strURI, ref DateTime dtUpdateTime);
        bool GetContactURIByIndex(int index, out string strURI, out DateTime updatetime, out bool IsDeleded,ref XBackgroundWorkerEX worker);

        bool GetGoogleContactPhotoLink(string strURI, out string strFront, out string strBack);

        bool CreateContact(out string strTempURI);

        /// <summary>
        /// Create a new googleGroup.
        /// </summary>
        /// <param name="strURI">new Google Group URI</param>
        /// <param name="strName">The name of Google Goole</param>
        /// <param name="dtUpdate">The UpdateTime of Google Group</param> 
        /// <returns>if ok,it will be true,otherwise false;</returns>
        /// 
        bool CreateGroup(out string strURI, string strName,out DateTime dtUpdate);

        /// <summary>
        /// Modify an existed googlegroup. 
        /// </summary>
        /// <param name="strURI">The uri of the google group.</param>
        /// <param name="strNewName">Modified Name</param>
        /// <param name="dtUpdate">Google group's updateTime</param>
        /// <returns>if ok,it will be true,otherwise false;</returns>
        /// 
        bool ModifyGroup(string strURI, string strNewName,out DateTime dtUpdate);

        /// <summary>
        /// Delete a google group by comdition of id
        /// </summary>
        /// <param name="strURI">The uri of a google group</param>
        /// <returns>if ok,it will be true,otherwise false;</returns>
        /// 
        bool DeleteGroup(string strURI);

        /// <summary>
        /// delete a google contact by comdition of id
        /// </summary>
        /// <param name="strURI">The uri of google contact</param>
        /// <returns>return if ok</returns>
        bool DeleteContact(string strURI);

        /// <summary>
        /// Close a contact by comdition of id
        /// </summary>
        /// <param name="strURI">the contact uri</param>
        /// <returns>return if ok</returns>
        bool CloseContact(string strURI);

        // 获取远端的联系人个数。在Open之后，才能用此方法。
        bool GetContactCount(out int out_Count, bool bDifferentMode, DateTime dtStartTime);

        /// <summary>
        /// Get the Groups with IDs and names which is in the google account.
        /// </summary>
        /// <returns></returns>
        List<GoogleGroup> GetGoogleGroup();

        /// <summary>
        /// 将Contact的日志可以转成以下信息，Value为DateTime
        ///  GOOGLEFIELD_EDITDATE,（日志修改时间）,GOOGLEFIELD_SUBMITDATE,（日志创建时间）
        /// </summary>
        //ONLY DATE FOR UPDATE LOGO!!!!
        bool GetContactDateTimeField(string strURI, ulong googleFieldID, out DateTime out_timeValue);


        // 将名片信息转成google名片。外部先Open后，内部做commit
        RTN_SETCARD SetContactByCard(string strURI, ref WSCard rCard, ref string FrontEtag, ref string BackEtag, ref DateTime FrontTime, ref DateTime BackTime,
                               ref XBackgroundWorkerEX worker, bool canCancel, ref string strMsg);

        // 只做Link的换绑
        RTN_SETCARD SetContactLink(string strURI, ref bool bModify);

        /// <summary>
        /// Get a card contact by contact uri
        /// </summary>
        /// <param name="strURI">the uri of contact</param>
        /// <param name="rCard">out card which will be assigned</param>
        /// <param name="bWithGoogleCate">out whether the contact contains a google cate</param>
        /// <returns></returns>
        GetContactRtn GetContactByCard(string strURI, ref WSCard rCard, ref bool bWithGoogleCate, ref string FrontEtag, ref string BackEtag, ref DateTime FrontTime, ref DateTime BackTime);

        void GetLastErrorCode(out ulong errorCodeID);

        // --------------------------for test purpose-----------------------
        void TestAll();
        Task<bool> LogOn(bool bLoginPicasa = true, bool showUi = true);
    }

    //--------------------------------------------------------------------

    interface IGoogleContactPool
    {
        // To find whether the contact with specific URI exists
        bool FindContact(string strURI, ref IGoogleContact googleContact);

        // To add a contact
        bool AddContact(IGoogleContact googleContact);

        // To remove a contact
        void RemoveContact(string strURI);

        // To reset whole pool with new contacts
        bool ResetContactPool(ArrayList newContacts);

        // To get the count of contact which is finished created in Google ServerSide in this time.
        int GetContactCount();
    }


    interface IGoogleContactOpener
    {
        /// <summary>
        /// 登陆后，调用可以从picasa上获取所有的联系人信息。在callback里更新Progress
        /// </summary>
        bool GetAllContactURI(ref ArrayList out_ContactURIList, ref BackgroundWorker worker);

        bool RetrieveAllContactsFromServer(ref ArrayList out_ContactList);

        bool Retrieve30dayContactsFromServer(ref ArrayList out_ContactList, DateTime dtStartTime);
    }

    /// <summary>
    /// 此interface可以根据uri来删除一个contact，用于删除操作
    /// </summary>
    interface IGoogleContactRemover
    {
        bool RemoveContact(string strURI);
    }

    /// <summary>
    /// 保存contact的interface
    /// </summary>
    interface IGoogleContactSaver
    {
        /// <summary>
        /// 保存一个新创建的类 
        /// dt就是updated time，契约要求传出来
        /// </summary>
        /// <param name="strURI"></param>
        /// <param name="currentContact"></param>
        bool SaveCreatedContact(ref string strURI, ref DateTime dtUpdateTime, IGoogleContact currentContact, ref string eTag);

        /// <summary>
        /// 保存一个正在编辑的类，在Save按钮手动调用
        /// </summary>
        /// <param name="strURI"></param>
        /// <param name="currentContact"></param>
        bool SaveEditingContact(IGoogleContact currentContact, ref DateTime dtUpdateTime, ref string eTag);
    }
}
