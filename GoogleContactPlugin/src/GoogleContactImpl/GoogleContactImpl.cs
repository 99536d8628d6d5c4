using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WSBUtility;
using MiriVio;
using Google.GData.Client;
using Google.GData.Contacts;
using Google.GData.Photos;
using Google.Contacts;

namespace GoogleContactPlugin.GoogleContactImpl
{
    using GoogleContactPlugin.GoogleContactInterface;
    using GoogleContactPlugin.GoogleContactUtility;

    [System.Runtime.InteropServices.Guid("BE707C3F-9177-49ae-933C-5C48D489B3D1")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None), System.Runtime.InteropServices.ComSourceInterfaces(typeof(WorldCard_Events))]
    public class GoogleContactImpl : IGoogleContactInterface
    {

        private string m_strAccount = null;
        private string m_strPassword = null;

        public GoogleContactImpl()
        {
            this.bIsContactRefreshed = false;
            this.bIsContactURIRefreshed = false;
            this.contactsService = new Google.GData.Contacts.ContactsService("Worldcard - Google Communicating Service ");
            this.openedContacts = new GoogleContactPool();
            ((GDataRequestFactory)this.contactsService.RequestFactory).KeepAlive = false;
            this.contactCreator = new GoogleContactCreator();
            this.contactEditor = new GoogleContactEditor();
            this.contactURIList = new System.Collections.ArrayList();
            this.util = new Utility();
            this.lastErrorCode = 0UL;
        }
        ContactsService contactsService;
        IGoogleConnector googleConnector;
        IGoogleContactSaver contactSaver;
        IGoogleContactEditor contactEditor;
        IGoogleContactCreator contactCreator;
        IGoogleContactRemover contactRemover;
        IGoogleContactOpener contactOpener;
        bool bIsContactURIRefreshed, bIsContactRefreshed;
        IGoogleContactPool openedContacts;
        System.Collections.ArrayList contactURIList;
        Utility util;
        ulong lastErrorCode;
        public bool LogOn(string strMailAddress, string strPassword, bool bLoginPicasa = true)
        {
            try
            {
                if (strMailAddress.IndexOf('@') < 0)
                    strMailAddress += "@gmail.com";
                this.googleConnector = new GoogleConnector(this.contactsService, strMailAddress);
                this.contactOpener = new GoogleContactOpener(this.googleConnector);
                this.contactsService.setUserCredentials(strMailAddress, strPassword);
                string strs = this.contactsService.QueryClientLoginToken();
                if (strs == null)
                {
                    this.lastErrorCode = 2UL;
                    return false;
                }
                // As in the token sign-in: an account with no album keeps its card pictures on Drive.
                if (bLoginPicasa)
                    this.contactEditor.LoginPicasa(strMailAddress, strPassword);
                //store values to member variables
                m_strAccount = strMailAddress;
                m_strPassword = strPassword;

                this.contactSaver = new GoogleContactSaver(this.googleConnector);
                this.contactRemover = new GoogleContactRemover(this.googleConnector);

                RequestSettings settings = new RequestSettings("GOOGLE TEST", strMailAddress, strPassword);
                settings.AutoPaging = true;
                GoogleLoginInfo.LoginInfo = settings;

                m_crContactRequest = new ContactsRequest(settings);
                m_rGroup = m_crContactRequest.GetGroups();

            }
            catch (AuthenticationException authEx)
            {
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "AuthenticationException" + authEx.Message);
                this.lastErrorCode = 2UL;
                return false;
            }
            catch (Exception ex)
            {
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "Logon exception" + ex.Message);
                this.lastErrorCode = 1UL;
                return false;
            }
            return true;
        }

        public bool LogOff()
        {
            return true;
        }

        /// <summary>
        /// Retrieve the URLs of the contacts for iteration
        /// can only call once in each session
        /// </summary>
        /// <param name="index">index</param>
        /// <param name="strURI">url</param>
        /// <param name="updatetime">modified time in GMT timezeone</param>
        /// <param name="IsDeleded">is deleted in gmail</param>
        /// <returns></returns>
        public bool GetContactURIByIndex(int index,
                                          out string strURI,
                                          out System.DateTime updatetime,
                                          out bool IsDeleded,
                                          ref XBackgroundWorkerEX worker)
        {
            if (!bIsContactURIRefreshed)
            {
                System.ComponentModel.BackgroundWorker bw = worker;
                bool boolGetAllContactURI = contactOpener.GetAllContactURI(ref contactURIList, ref bw);
                if (boolGetAllContactURI)
                    bIsContactURIRefreshed = true;
                else
                {
                    strURI = string.Empty;
                    updatetime = DateTime.MinValue;
                    IsDeleded = false;
                    WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "GetContactURIByIndex() is cancelled.");
                    return false;
                }
            }
            try
            {
                this.bIsContactURIRefreshed = true;
                if (index >= this.contactURIList.Count)
                {
                    strURI = "";
                    updatetime = new System.DateTime(0);
                    IsDeleded = false;
                    this.lastErrorCode = 5UL;
                    WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, string.Format("GetContactURIByIndex() index ({0}) out of bound ({1}).", index, this.contactURIList.Count));
                    return false;
                }
                else
                {
                    if (this.contactURIList[index] is GoogleSyncItem)
                    {
                        strURI = ((GoogleSyncItem)this.contactURIList[index]).strContactURL;
                        updatetime = ((GoogleSyncItem)this.contactURIList[index]).dtUpdateTime;
                        IsDeleded = ((GoogleSyncItem)this.contactURIList[index]).IsDeleted;
                        return true;
                    }
                    else
                    {
                        strURI = "";
                        IsDeleded = false;
                        updatetime = new System.DateTime(0);
                        return false;
                    }
                }
            }
            catch (AuthenticationException authEx)
            {
                strURI = "";
                this.lastErrorCode = 5UL;
                updatetime = new System.DateTime(0);
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR,
                 "GetContactURIByIndex AuthenticationException" + authEx.Message);
                IsDeleded = true;
                return false;
            }
            catch (Exception ex)
            {
                strURI = "";
                this.lastErrorCode = 5UL;
                updatetime = new System.DateTime(0);
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "GetContactURIByIndex exception" + ex.Message);
                IsDeleded = true;
                return false;
            }
        }

        /// <summary>
        /// Delete a contact for the Google Contact based on the URI(URI returns saved contact or GetContactURIByIndex method)
        /// </summary>
        /// <param name="strURI">Contact URI used to delete the contact</param>
        /// <returns>true if the delete the group successfully</returns>
        public bool DeleteGroupOld(string strURI)
        {
            Group group = null;

            m_rGroup = m_crContactRequest.GetGroups();

            foreach (Group g in m_rGroup.Entries)
            {
                if (g.Id == strURI)
                {
                    group = g;
                    break;
                }
            }

            if (group != null)
            {
                this.m_crContactRequest.Delete(group);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// 修改 Google 帳戶中群組聯絡人
        /// </summary>
        /// <param name="strURI">Contact URI used to modify the contact</param>
        /// <param name="strNewName">New Title</param>
        /// <param name="dtUpdate">The result of the modified group updated time</param>
        /// <returns>true if the group is modified successfully</returns>
        public bool ModifyGroupOld(string strURI, string strNewName, out System.DateTime dtUpdate)
        {
            Google.Contacts.Group sourGroup = null;

            // find the group to modify
            foreach (Google.Contacts.Group g in m_rGroup.Entries)
            {
                if (g.Id == strURI)
                {
                    sourGroup = g;
                    sourGroup.Title = strNewName;
                    break;
                }
            }

            //modify new title
            if (sourGroup != null)
            {
                Google.Contacts.Group retGrp = this.m_crContactRequest.Update(sourGroup);
                if (retGrp != null)
                {
                    System.Threading.Thread.Sleep(500);
                    strURI = retGrp.Id;
                    dtUpdate = retGrp.Updated;
                    return true;
                }
                else
                    dtUpdate = System.DateTime.Now;
            }
            else
                dtUpdate = System.DateTime.Now;

            return false;
        }

        /// <summary>
        /// 創建 Google 帳戶中群組聯絡人
        /// </summary>
        /// <param name="strURI">The result of the created group</param>
        /// <param name="strName">New Title</param>
        /// <param name="dtUpdate">The result of the created group updated time</param>
        /// <returns>true if the group is created successfully</returns>
        public bool CreateGroupOld(out string strURI, string strName, out System.DateTime dtUpdate)
        {
            strURI = null;

            Google.Contacts.Group newGroup = new Google.Contacts.Group();
            newGroup.Title = strName;
            newGroup.ExtendedProperties.Add(new Google.GData.Extensions.ExtendedProperty(strName, "Create by Sollano"));

            Google.Contacts.Group createGrp = this.m_crContactRequest.Insert(new System.Uri("https://www.google.com/m8/feeds/groups/default/full"), newGroup);

            if (createGrp != null)
            {
                System.Threading.Thread.Sleep(500);
                strURI = createGrp.Id;
                dtUpdate = createGrp.Updated;

                return true;
            }
            else
            {
                dtUpdate = System.DateTime.Now;

                return false;
            }
        }

        /// <summary>
        /// Create a new Google Contact and set the settings
        /// </summary>
        /// <param name="strURI">Contact URI used to create the contact</param>
        /// <returns>true if the contact is created successfully</returns>
        public bool CreateContactOld(out string strURI)
        {
            string tempUrl = "";
            IGoogleContact tmpContact = new GoogleContact();
            bool result = this.contactCreator.CreateContact(ref tempUrl, ref tmpContact);
            if (result)
            {
                strURI = tempUrl;
                this.contactEditor.AddEditingContact(tmpContact);
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "googleContactImpl CreateContact true");
                return true;
            }
            else
            {
                strURI = "";
                this.lastErrorCode = 12UL;
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "googleContactImpl CreateContact false");
                return false;
            }
        }

        /// <summary>
        /// Open or Switch a Google Contact based on the URI(URI returns saved contact or GetContactURIByIndex method)
        ///   if no any Google Contact is opened then open it else switch this contact
        /// </summary>
        /// <param name="strURI">Contact URI used to open the contact</param>
        /// <returns>true if the contact is created successfully</returns>
        public bool OpenContactByURIOld(string strURI)
        {
            if (!this.bIsContactRefreshed)
            {
                System.Collections.ArrayList tmpulst = new System.Collections.ArrayList();
                bool ifgetall = this.contactOpener.RetrieveAllContactsFromServer(ref tmpulst);
                this.openedContacts.ResetContactPool(tmpulst);
                this.bIsContactRefreshed = true;
            }

            this.util.DebugMessage("strURI:" + strURI);
            IGoogleContact tmpcont = new GoogleContact();
            bool result = this.openedContacts.FindContact(strURI, ref tmpcont);
            if (result == false)
            {
                AtomEntry tmpatom = this.contactsService.Get(strURI);
                if (tmpatom != null)
                {
                    result = true;
                    tmpcont = new GoogleContact((ContactEntry)tmpatom);
                }
            }
            this.util.DebugMessage("FindContact over:");
            if (result)
            {
                this.contactEditor.AddEditingContact(tmpcont);
                return true;
            }
            else
            {
                this.lastErrorCode = 6UL;
                return false;
            }
        }

        /// <summary>
        /// save the contact changed to google server with strURI, dtUpdateTime, eTag.
        /// </summary>
        /// <param name="strURI">the contact URL on google server, save the google contact URI to BCR </param>
        /// <param name="bIsNewContact">is a new contact or not.</param>
        /// <param name="dtUpdateTime">update time of google contact.</param>
        /// <param name="eTag">eTag of google contact.</param>
        /// <returns></returns>
        public bool SaveContact(string strURI, out string strRealURI, bool bIsNewContact, 
                                              ref System.DateTime dtUpdateTime, ref string eTag)
        {
            WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "SaveContact tmpurl=" + strURI);
            
            bool result;
            string tmpurl = strURI;
            IGoogleContact tmpcont = new GoogleContact();
            if (this.contactEditor.IsCurrentEditingContact(tmpurl))
            {
                this.contactEditor.GetEditingContact(tmpurl, ref tmpcont);
            }
            else
            {
                this.util.DebugMessage("IsCurrentEditingContact : false");
            }
            if (bIsNewContact)
            {
                result = this.contactSaver.SaveCreatedContact(ref tmpurl, ref dtUpdateTime, tmpcont, ref eTag);
                this.bIsContactRefreshed = false;
                strRealURI = tmpurl;
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "SaveContact tmpurl aftersave=" + strRealURI);
                this.contactURIList.Add(strRealURI);
            }
            else
            {
                result = this.contactSaver.SaveEditingContact(tmpcont, ref dtUpdateTime, ref eTag);
                this.bIsContactRefreshed = false;
                strRealURI = "";
            }
            if (result)
            {
                return true;
            }
            else
            {
                this.lastErrorCode = 8UL;
                return false;
            }
        }

        /// <summary>
        /// Delete a contact for the Google Contact based on the URI(URI returns saved contact or GetContactURIByIndex method)
        /// </summary>
        /// <param name="strURI">Contact URI used to delete the contact</param>
        /// <returns>true if the delete the contact successfully</returns>
        public bool DeleteContact(string strURI)
        {
            if (OpenContactByURI(strURI))
            {
                contactEditor.DeleteAllPhoto(strURI);
                CloseContact(strURI);
            }
            bool result = contactRemover.RemoveContact(strURI);
            if (result)
            {
                this.bIsContactRefreshed = false;
                this.contactURIList.Remove(strURI);
                return true;
            }
            else
            {
                lastErrorCode = 13UL;
                return false;
            }
        }

        public bool CloseContact(string strURI)
        {
            bool result = contactEditor.RemoveEditingContact(strURI);
            if (!result)
            {
                this.lastErrorCode = 19UL;
            }
            return result;
        }

        /// <summary>
        /// Refresh all the contact and Get the total amount of a Google account/number address account
        /// </summary>
        /// <param name="out_Count">Total amount of the Contact</param>
        /// <param name="bDifferentMode">true if the Get 30days Different contact</param>
        /// <param name="dtStartTime">The starttime if bDifferentMode is true </param>
        /// <returns>true if the Operation was executed sucessfully </returns>
        bool GetContactCountOld(out int out_Count, bool bDifferentMode, System.DateTime dtStartTime)
        {
            try
            {
                bool boolget = true;
                if (!bIsContactRefreshed)
                {
                    System.DateTime ss = new System.DateTime(2014, 1, 1, 1, 1, 1);
                    System.Collections.ArrayList tmpulst = new System.Collections.ArrayList();
                    if (bDifferentMode)
                        boolget = contactOpener.Retrieve30dayContactsFromServer(ref tmpulst, ss);
                    else
                        boolget = contactOpener.RetrieveAllContactsFromServer(ref tmpulst);
                    openedContacts.ResetContactPool(tmpulst);
                    bIsContactRefreshed = true;
                }
                out_Count = openedContacts.GetContactCount();
                if (boolget)
                {
                    return true;
                }
                else
                {
                    lastErrorCode = 19UL;
                    return false;
                }

            }
            catch (Exception)
            {
                out_Count = 0;
                lastErrorCode = 19UL;
                return false;
            }
        }

        /// <summary>
        /// Get the contact by rCard.Front.IEURI for the Google Contact based on the URI(URI gets from BCRSaveCard.strOtherInfo or 
        /// GetContactURIByIndex method)
        /// </summary>
        /// <param name="strURI">Contact URI used to get the contact</param>
        /// <param name="rCard">Contact card info for BCR</param>
        /// <param name="bWithGoogleCate">is contact has category</param>
        /// <param name="FrontEtag">Etag of the front card</param>
        /// <param name="BackEtag">Etag of the back card</param>
        /// <param name="FrontTime">Added time of the front card</param>
        /// <param name="BackTime">Added time of the back card</param>
        /// <returns>true if getting contact successfully</returns>
        public GetContactRtn GetContactByCard(string strURI, ref MiriVio.WSCard rCard, ref bool bWithGoogleCate,
                                              ref string FrontEtag, ref string BackEtag, ref System.DateTime FrontTime, ref System.DateTime BackTime)
        {
            GetContactRtn rtn = GetContactRtn.GCR_FAIL;
            try
            {
                ContactsRequest crContactRequest = new ContactsRequest(GoogleLoginInfo.LoginInfo);
                m_rGroup = crContactRequest.GetGroups();

                rtn = contactEditor.GetContactByCard(strURI, ref rCard, ref m_rGroup, m_strAccount, m_strPassword,
                                           ref bWithGoogleCate, ref FrontEtag, ref BackEtag, ref FrontTime, ref BackTime);
            }
            catch (Exception err)
            {
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "GetContactByCard Exception: " + err.ToString());
                lastErrorCode = 4UL;
                return GetContactRtn.GCR_FAIL;
            }

            if (rtn == GetContactRtn.GCR_SUCCESS)
            {
                return rtn;
            }
            else
            {
                lastErrorCode = 4UL;
                return rtn;
            }
        }

        /// <summary>
        /// Get the current edit entry (BackLog #78) added GetEtag for processing ETag problem
        /// </summary>
        /// <returns>contact eTag</returns>
        public string GetEtag(string strURI, ref System.DateTime dtUpdateTime)
        {
            WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.WARNING, "GetEtag()...");
            string eTag = "";

            try
            {
                eTag = contactEditor.GetEtag(strURI, ref dtUpdateTime);
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "ETag : " + eTag);
            }
            catch (Exception e)
            {
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "GetEtag Exception: " + e.Message);
                return eTag;
            }

            WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.WARNING, "GetEtag()...done");
            return eTag;
        }

        /// <summary>
        /// Google 連絡人影像更新與排序
        /// </summary>
        /// <param name="strURI">Edit Contact URI for get album URI</param>
        /// <param name="rCard">Contain logo info</param>
        /// <param name="strTmpurl">Logo temp path</param>
        /// <param name="dtUpdateTime">Updated Time</param>
        /// <returns>true if update successfully</returns>
        public bool UpdateLogo(string strURI, WSCard rCard, string strTmpurl, ref DateTime dtUpdateTime)
        {
            WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.WARNING, "UpdateLogo()...");

            bool bRes = false;
            try
            {
                bRes = contactEditor.UpdateLogo(strURI, rCard, strTmpurl, m_strAccount, m_strPassword, ref dtUpdateTime);
            }
            catch (Exception e)
            {
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "UpdateLogo Exception: " + e.Message);
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "UpdateLogo() return false...done");
                return false;
            }

            if (bRes)
            {
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.WARNING, "UpdateLogo() return true...done");
                return true;
            }
            else
            {
                this.lastErrorCode = 7UL;
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "UpdateLogo this.lastErrorCode: " + lastErrorCode);
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "UpdateLogo() return false...done");
                return false;
            }
        }

        /// <summary>
        /// Get groups setting in current Google login account.
        /// </summary>
        /// <returns>List of GoogleGroup.</returns>
        private List<GoogleGroup> GetGoogleGroupOld()
        {
            Feed<Group> m_rGroup = this.m_crContactRequest.GetGroups();
            List<GoogleGroup> ret = new List<GoogleGroup>();

            foreach (Group g in m_rGroup.Entries)
            {
                GoogleGroup t = new GoogleGroup();
                if (!string.IsNullOrEmpty(g.SystemGroup))
                {
                    t.IsSystem = true;
                    t.ID = g.Id;
                    t.Name = g.SystemGroup;
                    t.LastModifyTime = g.Updated;
                }
                else
                {
                    t.IsSystem = false;
                    t.ID = g.Id;
                    t.Name = g.Title;
                    t.LastModifyTime = g.Updated;
                }

                ret.Add(t);
            }

            return ret;
        }

        /// <summary>
        /// 設定 Google 連絡人影像(更換影像的群組)
        /// </summary>
        /// <param name="strURI">Edit Contact URI</param>
        /// <param name="bModify">Is the edit by group modify dialog</param>
        /// <returns>RTN_SETCARD</returns>
        public RTN_SETCARD SetContactLink(string strURI, ref bool bModify)
        {
            WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "SetContactLink()...");
            try
            {
                ContactsRequest crContactRequest = new ContactsRequest(GoogleLoginInfo.LoginInfo);
                m_rGroup = crContactRequest.GetGroups();

                List<GroupMembership> m_rMembership = new List<GroupMembership>();

                RTN_SETCARD ret = contactEditor.SetContactLink(strURI, ref bModify);

                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "SetContactLink result : " + ret.ToString());
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "SetContactLink()...done");
                return ret;
            }
            catch (Exception e)
            {
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "Exception : " + e.Message);
                return RTN_SETCARD.RS_FAIL;
            }
        }

        /// <summary>
        /// 由Card轉換為Google聯絡人
        /// </summary>
        /// <param name="strURI">temp URI for saving contact, we don't use the one.</param>
        /// <param name="rCard">Contact card info for BCR</param>
        /// <param name="FrontEtag">Etag of the front card</param>
        /// <param name="BackEtag">Etag of the back card</param>
        /// <param name="FrontTime">Added time of the front card</param>
        /// <param name="BackTime">Added time of the back card</param>
        /// <param name="worker">Use to cancel operation</param>
        /// <param name="canCancel">Is this running in a thread can be canceled</param>
        /// <returns>RTN_SETCARD</returns>
        public RTN_SETCARD SetContactByCard(string strURI, ref MiriVio.WSCard rCard, ref string FrontEtag, ref string BackEtag,
                                                  ref System.DateTime FrontTime, ref System.DateTime BackTime, ref XBackgroundWorkerEX worker,
                                                  bool canCancel, ref string strMsg)
        {
            WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "SetContactByCard()...");
            try
            {
                ContactsRequest crContactRequest = new ContactsRequest(GoogleLoginInfo.LoginInfo);
                m_rGroup = crContactRequest.GetGroups();

                List<GroupMembership> m_rMembership = new List<GroupMembership>();

                RTN_SETCARD res = this.contactEditor.SetContactByCard(strURI, ref rCard, ref m_rGroup, ref this.m_crContactRequest, ref m_rMembership,
                                                                 ref FrontEtag, ref BackEtag, ref FrontTime, ref BackTime, ref worker, canCancel, ref strMsg);
                if (res == RTN_SETCARD.RS_SUCCESS)
                {
                    bool bAllModified = true;

                    int nSec = 0;
                    while (true)
                    {
                        this.m_rGroup = crContactRequest.GetGroups();

                        bAllModified = true;
                        foreach (GroupMembership rmembership in m_rMembership)
                        {
                            bool bExist = false;

                            foreach (Group g in m_rGroup.Entries)
                            {
                                if (g.Id == rmembership.HRef)
                                {
                                    bExist = true;
                                    break;
                                }
                            }

                            if (bExist == false)
                            {
                                bAllModified = false;
                                break;
                            }
                        }

                        if (bAllModified)
                        {
                            break;
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(55);
                            nSec++;
                            //if over 100*55ms = 5500ms, break
                            if (nSec > 100)
                            {
                                break;
                            }
                        }
                    }

                    this.lastErrorCode = 0UL;
                    WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "SetContactByCard() return " + res.ToString() + "...done");
                    return res;
                }
                else
                {
                    return res;
                }
            }
            catch (Exception e)
            {
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "googleContactImpl SetContactByCard Exception " + e.ToString());
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "SetContactByCard() return RS_FAIL...done");
                return RTN_SETCARD.RS_FAIL;
            }
        }

        /// <summary>
        /// Get the full Google photo url for front and back of the contact
        /// </summary>
        /// <param name="strURI">Contact URI</param>
        /// <param name="strFront">Out param> for front contact photo full url</param>
        /// <param name="strBack">Out param> back contact photo full url</param>
        public bool GetGoogleContactPhotoLink(string strURI, out string strFront, out string strBack)
        {
            IGoogleContact contact = new GoogleContact();
            strFront = "";
            strBack = "";
            if (!openedContacts.FindContact(strURI, ref contact))
            {
                util.DebugMessage("error to find contact, uri:" + contact.GetTempURI());
                return false;

            }
            ContactEntry mContactEntry = contact.GetContactEntry();
            foreach (Website item in mContactEntry.Websites)
            {
                if (item.Rel != null)
                {
                    switch (item.Rel)
                    {
                        case "Front Side Image[fci]":
                            strFront = item.Href;
                            break;
                        case "Back Side Image[rci]":
                            strBack = item.Href;
                            break;
                    }
                }
                else
                {
                    if (item.Label != null)
                    {
                        if (item.Label.IndexOf("[fci]", 0) > 0)
                        {
                            strFront = item.Href;
                        }
                        else if (item.Label.IndexOf("[rci]", 0) > 0)
                        {
                            strBack = item.Href;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// To Get probable DateTime type from GoogleServer
        /// </summary>
        /// <param name="strURI">Contact URI</param>
        /// <param name="googleFieldID">please use in: GoogleFieldEnum.gfeNoteAddDate and GoogleFieldEnum.gfeNoteLastModDate</param>
        /// <param name="out_timeValue">the result time</param>
        /// <returns>true if Event Type is Anniversary and successful to get specific Date Time Value</returns>
        public bool GetContactDateTimeField(string strURI, ulong googleFieldID, out System.DateTime out_timeValue)
        {
            bool ret;
            System.DateTime tmpvalue = new System.DateTime();
            tmpvalue = new DateTime();
            ret = this.contactEditor.GetGoogleContactField(strURI, googleFieldID, ref tmpvalue);
            out_timeValue = tmpvalue;
            if (ret)
            {
                return true;
            }
            else
            {
                this.lastErrorCode = 9UL;
                return false;
            }
        }

        /// <summary>
        /// Get last error id 
        /// </summary>
        /// <param name="errorCodeID"></param>
        public void GetLastErrorCode(out ulong errorCodeID)
        {
            errorCodeID = this.lastErrorCode;
        }

        public void TestAll()
        {
        }

        ContactsRequest m_crContactRequest;
        Feed<Group> m_rGroup;

        #region for Picasa

        /// <summary>
        /// Get Google Groups Fro Clients
        /// </summary>
        /// <returns></returns>
        public List<GoogleGroup> GetGoogleGroup()
        {
            List<GoogleGroup> ret = null;

            if (GoogleLoginInfo.LoginInfo != null)
            {
                ContactsRequest crContactRequest = new ContactsRequest(GoogleLoginInfo.LoginInfo);
                Feed<Group> m_rGroup = crContactRequest.GetGroups();

                ret = new List<GoogleGroup>();

                foreach (Group g in m_rGroup.Entries)
                {
                    GoogleGroup t = new GoogleGroup();
                    if (!string.IsNullOrEmpty(g.SystemGroup))
                    {
                        t.IsSystem = true;
                        t.ID = g.Id;
                        t.Name = g.SystemGroup;
                        t.LastModifyTime = g.Updated;
                    }
                    else
                    {
                        t.IsSystem = false;
                        t.ID = g.Id;
                        t.Name = g.Title;
                        t.LastModifyTime = g.Updated;
                    }

                    ret.Add(t);
                }
            }

            return ret;
        }

        /// <summary>
        /// Create a new Google Contact and set the settings
        /// </summary>
        /// <param name="strURI">Contact URI used to create the contact</param>
        /// <returns>true if the contact is created successfully</returns>
        public bool CreateContact(out string strURI)
        {
            WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "CreateContact()...");
            string tempUrl = "";
            IGoogleContact tmpContact = new GoogleContact();
            bool result = this.contactCreator.CreateContact(ref tempUrl, ref tmpContact);

            if (result)
            {
                strURI = tempUrl;
                this.contactEditor.AddEditingContact(tmpContact);
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "strURI : " + strURI);
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "CreateContact() return true...done");
                return true;
            }
            else
            {
                strURI = "";
                this.lastErrorCode = 12UL;
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "CreateContact() return false...done");
                return false;
            }
        }

        /// <summary>
        /// Refresh all the contact and Get the total amount of a Google account/number address account
        /// </summary>
        /// <param name="out_Count">Total amount of the Contact</param>
        /// <param name="bDifferentMode">true if the Get 30days Different contact</param>
        /// <param name="dtStartTime">The starttime if bDifferentMode is true </param>
        /// <returns>true if the Operation was executed sucessfully </returns>
        public bool GetContactCount(out int out_Count, bool bDifferentMode, System.DateTime dtStartTime)
        {
            try
            {
                bool boolget = true;
                if (!bIsContactRefreshed)
                {
                    System.DateTime ss = new System.DateTime(2014, 1, 1, 1, 1, 1);
                    System.Collections.ArrayList tmpulst = new System.Collections.ArrayList();
                    if (bDifferentMode)
                        boolget = contactOpener.Retrieve30dayContactsFromServer(ref tmpulst, dtStartTime);
                    else
                        boolget = contactOpener.RetrieveAllContactsFromServer(ref tmpulst);
                    openedContacts.ResetContactPool(tmpulst);
                    bIsContactRefreshed = true;
                }
                out_Count = openedContacts.GetContactCount();

                if (boolget)
                {
                    return true;
                }
                else
                {
                    lastErrorCode = 19UL;
                    WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "GetContactCount() error: " + "MSG_CLOSE_CONTACT_ERROR.");
                    return false;
                }

            }
            catch (Exception e)
            {
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "GetContactCount() error: " + e.Message);
                out_Count = 0;
                lastErrorCode = 19UL;
                return false;
            }
        }

        async public Task<bool> LogOn(bool bLoginPicasa = true, bool showUi = true)
        {
            bool tokenResult = await GoogleLoginInfo.GetToken(true, showUi);

            if (tokenResult == false)
                return false;

            if (GoogleLoginInfo.LoginInfo == null)
                return false;

            this.contactOpener = new GoogleContactOpener();
            this.contactSaver = new GoogleContactSaver();
            this.contactRemover = new GoogleContactRemover();

            if (bLoginPicasa)
            {
                this.contactEditor.LoginPicasa(GoogleLoginInfo.StrMailAddress);
            }
            return true;
        }

        /// <summary>
        /// Open or Switch a Google Contact based on the URI(URI returns saved contact or GetContactURIByIndex method)
        ///   if no any Google Contact is opened then open it else switch this contact
        /// </summary>
        /// <param name="strURI">Contact URI used to open the contact</param>
        /// <returns>true if the contact is created successfully</returns>
        public bool OpenContactByURI(string strURI)
        {
            if (this.bIsContactRefreshed == false)
            {
                System.Collections.ArrayList tmpulst = new System.Collections.ArrayList();
                bool ifgetall = this.contactOpener.RetrieveAllContactsFromServer(ref tmpulst);
                this.openedContacts.ResetContactPool(tmpulst);
                this.bIsContactRefreshed = true;
            }

            IGoogleContact tmpcont = new GoogleContact();
            bool result = this.openedContacts.FindContact(strURI, ref tmpcont);

            if (result == false)
            {
                try
                {
                    ContactsRequest crContactRequest = new ContactsRequest(GoogleLoginInfo.LoginInfo);
                    Uri url = new Uri(strURI);

                    Contact contact = crContactRequest.Retrieve<Contact>(url);
                    if (contact != null)
                    {
                        result = true;
                        tmpcont = new GoogleContact(contact);
                    }
                }
                catch (Exception e)
                {
                    if (e.InnerException != null)
                    {
                        WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "OpenContactByURI InnerException: " + e.InnerException.ToString());
                    }
                    else
                    {
                        WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "OpenContactByURI Exception: " + e.Message);
                    }

                    return false;
                }
            }

            this.util.DebugMessage("FindContact over:");

            if (result)
            {
                this.contactEditor.AddEditingContact(tmpcont);
                return true;
            }
            else
            {
                this.lastErrorCode = 6UL;
                return false;
            }
        }

        /// <summary>
        /// 創建 Google 帳戶中群組聯絡人
        /// </summary>
        /// <param name="strURI">The result of the created group</param>
        /// <param name="strName">New Title</param>
        /// <param name="dtUpdate">The result of the created group updated time</param>
        /// <returns>true if the group is created successfully</returns>
        public bool CreateGroup(out string strURI, string strName, out System.DateTime dtUpdate)
        {
            WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "CreateGroup()...");
            strURI = null;

            Google.Contacts.Group newGroup = new Google.Contacts.Group();
            newGroup.Title = strName;
            newGroup.ExtendedProperties.Add(new Google.GData.Extensions.ExtendedProperty(strName, "Create by Sollano"));

            ContactsRequest crContactRequest = new ContactsRequest(GoogleLoginInfo.LoginInfo);

            Google.Contacts.Group createGrp = crContactRequest.Insert(new System.Uri("https://www.google.com/m8/feeds/groups/default/full"), newGroup);

            if (createGrp != null)
            {
                System.Threading.Thread.Sleep(500);
                strURI = createGrp.Id;
                dtUpdate = createGrp.Updated;
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "strURI : " + strURI + ", dtUpdate : " + dtUpdate.ToString());
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "CreateGroup(), return true...done");
                return true;
            }
            else
            {
                dtUpdate = System.DateTime.Now;
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "CreateGroup(), return false...done");
                return false;
            }
        }

        /// <summary>
        /// Delete a contact for the Google Contact based on the URI(URI returns saved contact or GetContactURIByIndex method)
        /// </summary>
        /// <param name="strURI">Contact URI used to delete the contact</param>
        /// <returns>true if the delete the group successfully</returns>
        public bool DeleteGroup(string strURI)
        {
            WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "DeleteGroup()...");
            ContactsRequest crContactRequest = new ContactsRequest(GoogleLoginInfo.LoginInfo);
            Google.Contacts.Group group = null;

            this.m_rGroup = crContactRequest.GetGroups();

            foreach (Group g in m_rGroup.Entries)
            {
                if (g.Id == strURI)
                {
                    group = g;
                    break;
                }
            }

            if (group != null)
            {
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "strURI : " + group.Id);
                crContactRequest.Delete(group);
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "DeleteGroup() return true...done");
                return true;
            }
            else
            {
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "DeleteGroup() return false...done");
                return false;
            }
        }

        /// <summary>
        /// 修改 Google 帳戶中群組聯絡人
        /// </summary>
        /// <param name="strURI">Contact URI used to modify the contact</param>
        /// <param name="strNewName">New Title</param>
        /// <param name="dtUpdate">The result of the modified group updated time</param>
        /// <returns>true if the group is modified successfully</returns>
        public bool ModifyGroup(string strURI, string strNewName, out System.DateTime dtUpdate)
        {
            WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "ModifyGroup()...");
            ContactsRequest crContactRequest = new ContactsRequest(GoogleLoginInfo.LoginInfo);

            this.m_rGroup = crContactRequest.GetGroups();
            Google.Contacts.Group sourGroup = null;

            //find the group to modify
            foreach (Group g in m_rGroup.Entries)
            {
                if (g.Id == strURI)
                {
                    sourGroup = g;
                    sourGroup.Title = strNewName;
                    break;
                }
            }

            //modify new title
            if (sourGroup != null)
            {
                Group retGrp = crContactRequest.Update(sourGroup);
                if (retGrp != null)
                {
                    System.Threading.Thread.Sleep(500);
                    strURI = retGrp.Id;
                    dtUpdate = retGrp.Updated;
                    WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "strURI : " + strURI);
                    WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "dtUpdate : " + dtUpdate.ToString());
                    WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "Title : " + sourGroup.Title);
                    WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "ModifyGroup() return true...done");
                    return true;
                }
                else
                    dtUpdate = System.DateTime.Now;
            }
            else
                dtUpdate = System.DateTime.Now;

            WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", LOG_LEVEL.ERROR, "ModifyGroup() return false...done");
            return false;
        }

        #endregion for Picasa
    }

}
