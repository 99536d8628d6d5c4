/*
 * Keeps a pool of contacts opened for editing, plus helpers that read and write the websites and
 * user-defined fields of a Google ContactEntry. Callers register contacts with AddEditingContact
 * and then look them up by URI string. The photo update and removal paths work only on contacts
 * already in the pool. User-defined fields are matched when their key contains a given substring:
 * the readers return the first match, the social reader gathers every match into WSField entries
 * numbered per category, and the writer updates, deletes or appends a field. The modifying helpers
 * log exceptions through the system log instead of rethrowing them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Google.GData.Contacts;
using Google.GData.Extensions;
using Google.GData.Client;
using MiriVio;
using GoogleContactPlugin.GoogleContactInterface;

namespace GoogleContactPlugin.GoogleContactImpl
{
    internal partial class GoogleContactEditor:IGoogleContactEditor
    {
        /// <summary>
        /// Pool of contacts being edited, looked up by URI string; it is created in the
        /// constructor, so it is not null afterwards.
        /// </summary>
        private IGoogleContactPool openedContacts = null;
        private GoogleContactUtility.Utility util = null;
        /// <summary>
        /// Created on the first LoginPicasa call and reused by later calls.
        /// </summary>
        private PicasaAlbum m_album = null;
        private readonly string tempPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Penpower\Worldcard8\temp\";
        public GoogleContactEditor()
        {
            openedContacts = new GoogleContactPool();
            util = new GoogleContactUtility.Utility();
        }

        #region IGoogleContactEditor 成员

        /// <summary>
        /// Always reports success; how a repeated URI is handled is left to the pool's AddContact.
        /// </summary>
        public bool AddEditingContact(IGoogleContact editingContact)
        {
            openedContacts.AddContact(editingContact);
            return true;
        }

        public bool GetEditingContact(string strURI, ref IGoogleContact editingContact)
        {
            return openedContacts.FindContact(strURI, ref editingContact);
        }

        public bool RemoveEditingContact(string strURI)
        {
            // The pool is changed only when IsCurrentEditingContact accepts the URI; otherwise
            // nothing is removed and false is returned.
            if( IsCurrentEditingContact(strURI) )
            {
                openedContacts.RemoveContact(strURI);
                return true;
            }
            return false;
        }

        public bool LoginPicasa(string strUserID, string strPassword)
        {
            if (m_album == null)
                m_album = new PicasaAlbum();

            // Every call reopens the same album object with the given credentials and returns
            // Open's result.
            return m_album.Open(strUserID, strPassword, "WorldCard");//For complete UI contents
        }

        public bool SetContactPhotoField(ContactsService constactservice, string strURI, ulong googleFieldID, string stfFileName)
        {
            // A fresh instance gives the ref parameter an initial object before the pool lookup.
            IGoogleContact editingContact = new GoogleContact();
            // An unknown URI returns false before any service call is made.
            if (!openedContacts.FindContact(strURI, ref editingContact))
                return false;
            ContactEntry entry = editingContact.GetContactEntry();
            // Only this field ID triggers the network round trip; any other ID falls through and
            // returns true with no change.
            if (googleFieldID == 20480ul)
            {
                Uri photoUrl = entry.PhotoUri;

                // The current photo is read from PhotoUri and the same stream is sent back as an
                // update, so it must stay open until StreamSend returns, which the using block
                // ensures.
                using (Stream imageStream = constactservice.Query(photoUrl))
                {
                    GDataRequestType requestType = GDataRequestType.Update;

                    constactservice.StreamSend(photoUrl, imageStream, requestType, "dd", "dda");
                }
            }
            // True is returned whether or not the field ID matched.
            return true;
        }
        #endregion
        #region information tools

        //为获取 google 联系人的 web 字段的值
        private string GetWebField(ContactEntry contactEntry, string strKey)
        {
            // Labels are matched by substring, and the first website whose label contains strKey
            // wins; websites with a null label are skipped.
            foreach (Website web in contactEntry.Websites)
            {
                if (web.Label != null)
                {
                    if (web.Label.IndexOf(strKey) >= 0)
                        return web.Href;
                }
            }

            return null;
        }
        
        private bool GetUserDefinestring(ContactEntry contactEntry, string strKey, out string strHead, out string strContent)
        {
            foreach (UserDefinedField userDef in contactEntry.UserDefinedFields)
            {
                if (userDef.Key != null)
                {
                    if (userDef.Key.IndexOf(strKey) >= 0)
                    {
                        strHead = userDef.Key;
                        if (!String.IsNullOrEmpty(strHead))
                        {
                            // Replace strips every occurrence of strKey, not only a leading one:
                            // key "Tel_Home" with strKey "Tel_" gives head "Home", and "A_xA_"
                            // with "A_" gives "x".
                            strHead = strHead.Replace(strKey, ""); ;
                            strContent = userDef.Value;
                            return true;
                        }
                    }
                }
            }

            // Out parameters must be assigned on every path, so a miss yields two empty strings
            // and false.
            strHead = "";
            strContent = "";
            return false;
        }

        //User Define Fields
        private string GetUserDefineField(ContactEntry contactEntry, string strKey)
        {
            // Returns the value of the first field whose key contains strKey, or null when none
            // does.
            foreach (UserDefinedField userDef in contactEntry.UserDefinedFields)
            {
                if (userDef.Key != null)
                {
                    if (userDef.Key.IndexOf(strKey) >= 0)
                    {
                        return userDef.Value;
                    }
                }
            }
            
            return null;
        }

        //find title ,Contents Separated by green numbers
        private string GetUserDefineTitle(ContactEntry contactEntry, string strKey)
        {
            // User Fields
            foreach (UserDefinedField userDef in contactEntry.UserDefinedFields)
            {
                if (userDef.Key != null)
                {
                    if (userDef.Key.IndexOf(strKey) >= 0)
                    {
                        // The title is the matched key with strKey removed, e.g. "Note_Hobby" with
                        // "Note_" gives "Hobby".
                        String sTitle = userDef.Key;
                        if (!String.IsNullOrEmpty(sTitle))
                        {
                           sTitle = sTitle.Replace(strKey, ""); ;
                        }
                        return sTitle;
                    }
                }
            }
            return null;
        }

        //為取得 Google聯絡人 UserDefinedFields-Social相關欄位的值
        private void GetUserDefineSocial(ContactEntry contactEntry, ref List<WSField> socialFields)
        {
            WSField wsFiled = null;
            // Each category keeps its own counter, so indexes restart at 0 per network; two
            // Twitter keys and one Facebook key give Twitter 0 and 1, and Facebook 0.
            int nTwitter = 0, nFacebook = 0, nFlickr = 0, nLinkedIn = 0, nMyspace = 0, nSinaWeibo = 0, nOther = 0;
            // The caller's list is emptied first, so earlier contents are discarded even when no
            // social key is found.
            socialFields.Clear();
            foreach (UserDefinedField userDef in contactEntry.UserDefinedFields)
            {
                // The tests run in order and stop at the first hit, so a key that contains two
                // tags is counted only under the earlier one.
                if (userDef.Key != null)
                {
                    if (userDef.Key.IndexOf("Social_Twitter") >= 0)
                    {
                        wsFiled = new WSField(WCFieldCateID.Twitter, nTwitter, userDef.Value);
                        socialFields.Add(wsFiled);
                        nTwitter++;
                    }
                    else if (userDef.Key.IndexOf("Social_Facebook") >= 0)
                    {
                        wsFiled = new WSField(WCFieldCateID.Facebook, nFacebook, userDef.Value);
                        socialFields.Add(wsFiled);
                        nFacebook++;
                    }
                    else if (userDef.Key.IndexOf("Social_Flicker") >= 0)
                    {
                        wsFiled = new WSField(WCFieldCateID.Flicker, nFlickr, userDef.Value);
                        socialFields.Add(wsFiled);
                        nFlickr++;
                    }
                    else if (userDef.Key.IndexOf("Social_LinkedIn") >= 0)
                    {
                        wsFiled = new WSField(WCFieldCateID.LinkedIn, nLinkedIn, userDef.Value);
                        socialFields.Add(wsFiled);
                        nLinkedIn++;
                    }
                    else if (userDef.Key.IndexOf("Social_Myspace") >= 0)
                    {
                        wsFiled = new WSField(WCFieldCateID.Myspace, nMyspace, userDef.Value);
                        socialFields.Add(wsFiled);
                        nMyspace++;
                    }
                    else if (userDef.Key.IndexOf("Social_SinaWeibo") >= 0)
                    {
                        wsFiled = new WSField(WCFieldCateID.SinaWeibo, nSinaWeibo, userDef.Value);
                        socialFields.Add(wsFiled);
                        nSinaWeibo++;
                    }
                    else if (userDef.Key.IndexOf("Social_OtherSocial") >= 0)
                    {
                        wsFiled = new WSField(WCFieldCateID.OtherSocial, nOther, userDef.Value);
                        socialFields.Add(wsFiled);
                        nOther++;
                    }
                }
            }
        }
        #endregion information tools
        #region modify function
        // 將表頭或內容為空字串的 userdefine 欄位刪除
        private void ClearEmptyUserdefineHead(ContactEntry contactEntry)
        {
            try {
                //reset
                int nUDI = contactEntry.UserDefinedFields.Count;
                // Walks backwards so that RemoveAt does not shift indexes still to be visited;
                // with three fields, removing index 2 leaves 0 and 1 in place.
                for (int i = nUDI - 1; i >= 0; i--)
                {
                    UserDefinedField userDef = contactEntry.UserDefinedFields[i];
                    if (String.IsNullOrEmpty(userDef.Key) || String.IsNullOrEmpty(userDef.Value))
                    {
                        contactEntry.UserDefinedFields.RemoveAt(i);
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, and fields removed before the failure
                // stay removed.
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.ERROR, "ClearEmptyUserdefineHead exception" + e.Message);
            }
        }

        //为修改 google 联系人的 userdefinefield 字段的值
        private bool SetUserDefineField(ContactEntry contactEntry, string strKey, string strFullField, string strValue)
        {
            try
            {
                //set
                bool bExist = false;
                foreach (UserDefinedField userDef in contactEntry.UserDefinedFields)
                {
                    if (userDef.Key != null)
                    {
                        // The first field whose key contains strKey is the one changed, and its
                        // key is rewritten to strFullField.
                        if (userDef.Key.IndexOf(strKey) >= 0)
                        {
                            if (!String.IsNullOrEmpty(strValue))
                            {
                                userDef.Value = strValue;
                                userDef.Key = strFullField;
                            }
                            else
                            {
                                // An empty strValue deletes the matched field instead of storing
                                // an empty value.
                                contactEntry.UserDefinedFields.Remove(userDef);
                            }
                            bExist = true;
                            // Breaking straight after Remove ends the enumeration before the
                            // changed collection is iterated again.
                            break;
                        }
                    }
                }
                //before add a new item to contactEntry,you must check whether the item have exist or not .
                if (!bExist)
                {
                    // With no match and an empty value nothing is added, but true is still
                    // returned.
                    if (!String.IsNullOrEmpty(strValue))
                    {
                        UserDefinedField userdefine = new UserDefinedField();
                        userdefine.Key = strFullField;
                        userdefine.Value = strValue;
                        contactEntry.UserDefinedFields.Add(userdefine);
                    }
                    return true;

                }
                return true;
            }
            catch (Exception e)
            {
                WSBSystem.WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.ERROR, "SetUserDefineField exception" + e.Message);
                // False is returned only when an exception was caught and logged.
                return false;
            }
        }
        #endregion modify function
    }
}
