/*
 * Connects to Outlook through COM interop and presents one contacts folder to the sync host. The
 * host can list it by index, create, delete and fill contacts from a WSCard, and read contacts
 * back into a card. Init must run first: it sets m_OutlookApp, picks m_CurrFolder and fills the
 * m_Contacts snapshot, which GetContactCount and GetContactIDByIndex read. The other instance
 * methods find items by EntryID. CreateContact keeps each new item's live COM reference in
 * m_Created, so SetContactByCard and GetContactByCard look there before scanning the folder, and
 * SetContactByCard drops the item after saving it. The static helpers probe for an installation
 * through COM, the registry and PowerShell, and they do not need Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Management.Automation;
using Microsoft.Office.Interop.Outlook;
using MiriVio;
using System.Windows;
using System.Runtime.InteropServices;
using System.Threading;
using WCExpress;
using OutlookExport;

// The main program names the mail client's connector in the sync host's namespace.
namespace WSBSyncAPP
{
    /// <summary>
    /// WSAImp implementation backed by a single Outlook contacts folder. State is held per
    /// instance, so one instance serves one folder, chosen when Init runs.
    /// </summary>
    public class WSAOutlookImp : WSAImp
    {
        /// <summary>
        /// Snapshot built by Init, holding only ID, modification time and names per contact. Later
        /// folder changes are not reflected, except that DeleteContact removes the matching entry.
        /// </summary>
        private List<OutlookContact> m_Contacts = new List<OutlookContact>();
        /// <summary>
        /// The folder every item operation works on. It stays null if Init has not run or failed,
        /// and the methods that use it then return failure or skip their folder work.
        /// </summary>
        MAPIFolder m_CurrFolder;
        /// <summary>
        /// The COM application object, null until Init creates it. ActiveWindow and
        /// SelectContactFolder check for null; AddCate calls into it without checking.
        /// </summary>
        private Microsoft.Office.Interop.Outlook.Application m_OutlookApp;
        //已經使用程式寫入聯絡人
        private List<ContactItem> m_Created = new List<ContactItem>();
        //確認outlook是否支援聯絡人照片
        private Boolean m_bSupportPicture = false;
        /// <summary>
        /// The ref parameters are both input and output. On entry, strStoreID and strEntryID name a
        /// saved folder. On success with bKeepID set, all three are overwritten with the folder
        /// actually opened, so the caller can store them for the next run. Returns true only when a
        /// folder was opened and scanned; any exception is logged and gives false.
        /// </summary>
        public override bool Init(ref string strStoreID, ref string strEntryID, ref string strContactName, bool bKeepID = true)
        {
            DebugWriter.WriteLog("[OutlookExport]Init()...");
            try
            {

                DebugWriter.WriteLog("[OutlookExport]" + "WSAOutlookImp InitStep 1");
                // Creates the COM object registered under this class ID and casts it to the
                // Outlook Application interface. If the class is not registered, this throws, and
                // the catch at the end turns that into false.
                m_OutlookApp = (Microsoft.Office.Interop.Outlook.Application)
                       Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));
                DebugWriter.WriteLog("[OutlookExport]" + "WSAOutlookImp InitStep 2");

                int ver = int.Parse(m_OutlookApp.Version.Substring(0, 2));
                if (ver > 10)
                {
                    m_bSupportPicture = true;
                }

                DebugWriter.WriteLog("[OutlookExport]" + "WSAOutlookImp InitStep 3");
                // Both IDs are needed to reopen a saved folder. If either is null or empty, the
                // default Contacts folder of the session is used instead.
                if (!string.IsNullOrEmpty(strEntryID) && !string.IsNullOrEmpty(strStoreID))
                {
                    // If the saved IDs no longer resolve, GetFolderFromID throws. The catch then
                    // returns false rather than falling back to the default folder.
                    m_CurrFolder = m_OutlookApp.Session.GetFolderFromID(strEntryID, strStoreID);
                    DebugWriter.WriteLog("[OutlookExport]" + "WSAOutlookImp InitStep 3-1");
                }
                else
                {
                    m_CurrFolder = m_OutlookApp.Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts);
                    DebugWriter.WriteLog("[OutlookExport]" + "WSAOutlookImp InitStep 3-2");
                }

                DebugWriter.WriteLog("[OutlookExport]" + "WSAOutlookImp InitStep 4");
                string str = m_OutlookApp.Version;
                if (m_CurrFolder != null)
                {
                    DebugWriter.WriteLog("[OutlookExport]" + "WSAOutlookImp InitStep 5");
                    int nCt = 0;
                    // Only ContactItem entries are copied into the snapshot. Any other item type
                    // in the folder is skipped and does not advance nCt.
                    foreach (var obj in m_CurrFolder.Items)
                    {
                        if ( obj is ContactItem)
                        {
                            ContactItem item = (ContactItem)obj;
                            DebugWriter.WriteLog("[OutlookExport]" + "WSAOutlookImp Init, ID :" + item.EntryID);
                            OutlookContact c = new OutlookContact();
                            c.ContactID = item.EntryID;
                            c.LastMdyTime = item.LastModificationTime;
                            c.FirstName = item.FirstName;
                            c.LastName = item.LastName;
                            m_Contacts.Add(c);
                            // Each item is released as soon as its four fields are copied. This
                            // keeps COM references from piling up while a large folder is walked.
                            Marshal.ReleaseComObject(item);
                            // Post-increment tests the old value, so the pause and forced
                            // collection run before the 1st, 51st, 101st contact (nCt 0, 50, 100).
                            // The collection clears wrappers that were never released explicitly,
                            // such as the one for the Items collection.
                            if (nCt++ % 50 == 0)
                            {
                                Thread.Sleep(100);
                                GC.Collect();
                                GC.WaitForPendingFinalizers();
                            }
                        }
                    }

                    // One more pause and collection after the loop. It clears whatever the last
                    // partial batch of 50 left behind.
                    Thread.Sleep(100);
                    GC.Collect();
                    GC.WaitForPendingFinalizers();

                    DebugWriter.WriteLog("[OutlookExport]" + "WSAOutlookImp InitStep 6");
                    DebugWriter.WriteLog("[OutlookExport]" + "WSAOutlookImp InitStep 7 - " + "bKeepID = " + bKeepID.ToString());
                    // When the default folder was used as a fallback, this hands the default
                    // folder's IDs back to the caller, replacing the empty or missing ones passed
                    // in.
                    if (bKeepID == true)
                    {
                        strEntryID = m_CurrFolder.EntryID;
                        strStoreID = m_CurrFolder.StoreID;
                        strContactName = m_CurrFolder.AddressBookName;
                    }

                    if (m_Contacts != null)
                    {
                        DebugWriter.WriteLog("[OutlookExport]" + "WSAOutlookImp InitStep 8 - " + "true");
                        return true; // success initialize
                    }
                    else
                    {
                        DebugWriter.WriteLog("[OutlookExport]" + "WSAOutlookImp InitStep 8 - " + "false");
                        return false;
                    }
                }
                else
                {
                    DebugWriter.WriteLog("[OutlookExport]" + "WSAOutlookImp " + "Initm_CurrFolder == null");
                    return false; // failed initialize
                }
            }
            catch (System.Exception ex)
            {
                DebugWriter.WriteLog("[OutlookExport]" + "outlook Init - Exception" + ex.Message);
                return false; // failed initialize
            }
        }

        /// <summary>
        /// Calls ActiveWindow and ActiveExplorer on the application and discards both results.
        /// Before Init has set the application, it only logs.
        /// </summary>
        public void ActiveWindow()
        {
            DebugWriter.WriteLog("[OutlookExport]" + "ActiveWindow Step 1");
            if (m_OutlookApp != null)
            {
                DebugWriter.WriteLog("[OutlookExport]" + "ActiveWindow Step 2");
                m_OutlookApp.ActiveWindow();
                m_OutlookApp.ActiveExplorer();
                DebugWriter.WriteLog("[OutlookExport]" + "ActiveWindow Step 3");
            }
            else
            {
                DebugWriter.WriteLog("[OutlookExport]" + "ActiveWindow m_OutlookApp == null");
            }
        }

        /// <summary>
        /// Opens Outlook's folder picker. The out values are filled only when a folder is chosen
        /// and its default item type is contact; on every other path, including exceptions, all
        /// three stay null and false is returned. m_CurrFolder is not changed here, but the IDs
        /// have the form Init accepts.
        /// </summary>
        public bool SelectContactFolder(out string strEntryID, out string strStoreID, out string strContactName)
        {
            // The application is activated before the picker is shown, using the same null check
            // as this method.
            ActiveWindow();

            strEntryID = null;
            strStoreID = null;
            strContactName = null;
            try
            {
                DebugWriter.WriteLog("[OutlookExport]" + "SelectContactFolder Step 1");
                if (m_OutlookApp != null)
                {
                    DebugWriter.WriteLog("[OutlookExport]" + "SelectContactFolder Step 2");
                    // PickFolder's result is cast to MAPIFolder. A null result is treated below as
                    // no selection.
                    MAPIFolder mapifolder = (MAPIFolder)m_OutlookApp.Session.PickFolder();
                    if (mapifolder != null)
                    {
                        // Folders that hold other item types, such as mail or calendar folders,
                        // are rejected. In that case the out values stay null.
                        if (mapifolder.DefaultItemType != OlItemType.olContactItem)
                        {
                            DebugWriter.WriteLog("[OutlookExport]" + "SelectContactFolder Step 3-1");
                            return false;
                        }

                        DebugWriter.WriteLog("[OutlookExport]" + "SelectContactFolder Step 3-2");

                        // AddressBookName is returned as the display name, matching what Init
                        // reports for the folder it opens.
                        strStoreID = mapifolder.StoreID;
                        strContactName = mapifolder.AddressBookName;
                        strEntryID = mapifolder.EntryID;
                        return true;
                    }
                    else
                    {
                        DebugWriter.WriteLog("[OutlookExport]" +"SelectContactFolder mapifolder == null");
                        return false;
                    }
                }
                else
                {
                    DebugWriter.WriteLog("[OutlookExport]" + "SelectContactFolder m_OutlookApp == null");
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                DebugWriter.WriteLog("[OutlookExport]" + "SelectContactFolder - " + "Exception " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Get m_Contacts count
        /// </summary>
        /// <param name="out_Count"></param>
        /// <returns></returns>
        public override bool GetContactCount(out int out_Count)
        {
            // The count is the size of Init's snapshot minus any DeleteContact removals. Items
            // made with CreateContact are not in m_Contacts, so they are not counted.
            DebugWriter.WriteLog("[OutlookExport]" + "GetContactCount Step 1");
            if (m_Contacts == null)
            {
                DebugWriter.WriteLog("[OutlookExport]" + "GetContactCountm_Contacts == null");
                out_Count = 0;
                return false;
            }
            else
            {
                DebugWriter.WriteLog("[OutlookExport]" + "GetContactCountm_Contacts != null");
                DebugWriter.WriteLog("[OutlookExport]" + "GetContactCount" + m_Contacts.Count.ToString());
                // Callers iterate indexes 0 to out_Count - 1 through GetContactIDByIndex.
                out_Count = m_Contacts.Count;
            }
            return true;
        }

        /// <summary>
        /// Get ContactIDByIndex，saved at strID
        /// </summary>
        /// <param name="index"></param>
        /// <param name="strID"></param>
        /// <param name="updatetime"></param>
        /// <returns></returns>
        public override bool GetContactIDByIndex(int index, out string strID, out DateTime updatetime)
        {
            try
            {
                // Reading m_Contacts.Count for the log happens before the bounds test. Any
                // exception from that read goes to the catch, which returns "" and a default date.
                DebugWriter.WriteLog("[OutlookExport]" + "GetContactIDByIndex" + m_Contacts.Count.ToString());
                strID = null;
                updatetime = new DateTime();

                // Valid indexes run from 0 to Count - 1. With 3 contacts, index 3 or -1 returns
                // false with strID null and updatetime at DateTime's default value.
                if (index < m_Contacts.Count && index >= 0 && m_Contacts != null)
                {
                    strID = m_Contacts[index].ContactID;
                    // The time comes from Init's snapshot. It is not reread from Outlook, so edits
                    // made after Init are not seen here.
                    updatetime = m_Contacts[index].LastMdyTime;
                    DebugWriter.WriteLog("[OutlookExport]" + "GetContactIDByIndex ,index =  " + index.ToString() 
                        + " , ID:" + strID 
                        + " , FirstName:" + m_Contacts[index].FirstName 
                        + " , LastName:" + m_Contacts[index].LastName);
                    return true;
                }
                return false;
            }
            catch (System.Exception ex)
            {
                DebugWriter.WriteLog("[OutlookExport]" + "GetContactIDByIndex, Exception =  " + ex.Message);
                // The catch path reports an empty string rather than the null used by the normal
                // out-of-range path.
                strID = "";
                updatetime = new DateTime();
                return false;
            }
        }

        /// <summary>
        /// Adds a blank contact to the current folder and saves it immediately, so it has an
        /// EntryID to hand back as strTempID. Returns false with strTempID null when no folder is
        /// open or Outlook throws.
        /// </summary>
        public override bool CreateContact(out string strTempID)
        {
            try
            {
                DebugWriter.WriteLog("[OutlookExport]" + "CreateContact - Step 1");
                strTempID = null;
                if (m_CurrFolder != null)
                {

                    DebugWriter.WriteLog("[OutlookExport]" + "CreateContact - Step 2");
                    ContactItem item = (ContactItem)m_CurrFolder.Items.Add(OlItemType.olContactItem);
                    item.Save();
                    strTempID = item.EntryID;
                    // The live item is kept unreleased in m_Created so SetContactByCard can find
                    // it without scanning the folder. It is not added to m_Contacts, so
                    // GetContactCount does not include it.
                    m_Created.Add(item);
                    OutlookContact c = new OutlookContact();
                    c.ContactID = strTempID;
                    c.LastMdyTime = item.LastModificationTime;
                    DebugWriter.WriteLog("[OutlookExport]" + "Step 3 - strTempID" + strTempID);
                    return true; // success 
                }
                else
                {
                    DebugWriter.WriteLog("[OutlookExport]" + "CreateContact - m_CurrFolder == null");
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                DebugWriter.WriteLog("[OutlookExport]" + "CreateContact -" + "Exception  " + ex.Message);

                strTempID = null;
                return false; // failed
            }
        }

        /// <summary>
        /// Remove strID from m_Contacts and delete it from outlook 
        /// </summary>
        /// <param name="strID"></param>
        /// <returns></returns>
        public override eStatusMsg DeleteContact(string strID)
        {
            // Removes the first snapshot entry with this ID, then deletes the first ContactItem in
            // the folder with the same EntryID. The result is Success even when no entry matched
            // or no folder is open. m_Created is not searched or changed.
            DebugWriter.WriteLog("[OutlookExport]" + "DeleteContact - Step 1");
            for (int i = 0; i < m_Contacts.Count; i++)
            {
                if (m_Contacts[i].ContactID == strID)
                {
                    DebugWriter.WriteLog("[OutlookExport]" + "DeleteContact - Step 2 - " + "strID : " + strID);
                    // Only the first match is removed because of the break. Duplicate IDs in the
                    // snapshot would leave later copies in place.
                    m_Contacts.RemoveAt(i);
                    break;
                }
            }
            if (m_CurrFolder != null)
            {
                int ctn = 0;
                // ctn counts every item, not only contacts, and is incremented after the checks. A
                // pause and collection therefore happen at folder positions 0, 50, 100 when those
                // are contacts.
                foreach (var obj in m_CurrFolder.Items)
                {
                    if (obj is ContactItem)
                    {
                        ContactItem current = obj as ContactItem;
                        if (current.EntryID == strID)
                        {
                            // After Delete the item is still released below. The loop then stops,
                            // because only one item is expected per EntryID.
                            current.Delete();
                            if (ctn % 50 == 0)
                            {
                                Thread.Sleep(100);
                                GC.Collect();
                                GC.WaitForPendingFinalizers();
                            }

                            Marshal.ReleaseComObject(current);
                            break;
                        }
                        // Non-matching contacts are released at once so a long scan does not hold
                        // a COM reference per item.
                        Marshal.ReleaseComObject(current);
                        if (ctn % 50 == 0)
                        {
                            Thread.Sleep(100);
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                        }
                    }
                    ctn++;
                }
            }
            DebugWriter.WriteLog("[OutlookExport]" + "DeleteContact - Step 3 ");
            return eStatusMsg.Success;
        }
        /// <summary>
        /// Makes sure the session's master category list has an entry named strCate, adding it with
        /// a clock-derived colour when missing. A null or empty name returns at once.
        /// </summary>
        public void AddCate(string strCate)
        {
            DebugWriter.WriteLog("[OutlookExport]" + "AddCate - Step 1");
            if (string.IsNullOrEmpty(strCate))
                return;

            bool bFound = false;
            try
            {
                DebugWriter.WriteLog("[OutlookExport]" + "AddCate - Step 2");

                // The name test uses ordinal, case-sensitive string equality. "Work" and "work"
                // are therefore treated as different categories, and the second one is added.
                if (m_OutlookApp.Session.Categories.Count > 0)
                {
                    DebugWriter.WriteLog("[OutlookExport]" + "AddCate - Step 3");
                    foreach (Category cate in m_OutlookApp.Session.Categories)
                    {
                        if (cate.Name == strCate)
                        {
                            DebugWriter.WriteLog("[OutlookExport]" + "AddCate - Step 4");
                            bFound = true;
                            break;
                        }
                    }
                    DebugWriter.WriteLog("[OutlookExport]" + "AddCate - Step 6");
                }
                // Picks a colour position as the current second modulo the number of
                // OlCategoryColor values. For example, with 20 values, second 37 gives 37 % 20 =
                // 17. The colour therefore depends on when the call runs, not on the name.
                int nSel = (DateTime.Now).Second % (Enum.GetValues(typeof(OlCategoryColor)).Length);
                DebugWriter.WriteLog("[OutlookExport]" + "AddCate - Step 7 - nSel : " + nSel.ToString());
                // GetValue reads the enum value at that position from the array Enum.GetValues
                // returns.
                OlCategoryColor clr = (OlCategoryColor)(Enum.GetValues(typeof(OlCategoryColor)).GetValue(nSel));
                DebugWriter.WriteLog("[OutlookExport]" + "AddCate - Step 8 - bFound : " + bFound.ToString());
                if (!bFound)
                {
                    DebugWriter.WriteLog("[OutlookExport]" + "AddCate - Step 9");
                    // Categories.Add is reached only when no existing category had the same name,
                    // so repeated calls with one name add it once.
                    m_OutlookApp.Session.Categories.Add(strCate, clr, OlCategoryShortcutKey.olCategoryShortcutKeyNone
                       );
                    DebugWriter.WriteLog("[OutlookExport]" + "AddCate - Step 10");
                }
            }
            catch (System.AccessViolationException ex)
            {
                // Only AccessViolationException is caught in this method. Any other exception from
                // the Categories calls reaches the caller.
                DebugWriter.WriteLog("[OutlookExport]" + "outlook.AddCate - Exception" + ex.Message);
            }
        }

        /// <summary>
        /// set card to outlook
        /// </summary>
        /// <param name="strID"></param>
        /// <param name="rCard"></param>
        /// <param name="daUpdateTime"></param>
        /// <param name="IsKeepImg"></param>
        /// <returns></returns>
        public override bool SetContactByCard(string strID, WSCard rCard, ref DateTime daUpdateTime, bool IsKeepImg)
        {
            // Writes one card into the contact with EntryID strID, saves it and returns the new
            // modification time through daUpdateTime. Returns false when no matching contact is
            // found or any step throws; daUpdateTime is then left as passed in.
            ContactItem curContact = null;
            try
            {

                DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 1 - " + "strID: " +  strID);
                DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - " + "m_Created.Count: " +  m_Created.Count.ToString());
                //可能是剛才新增的，不會存在程式列表中
                for (int i = 0; i < m_Created.Count; i++)
                {
                    // Null slots in m_Created are skipped. The match is by EntryID, which each
                    // item received when CreateContact saved it.
                    if (m_Created[i] != null)
                    {
                        ContactItem item = m_Created[i];
                        if (item.EntryID == strID)
                        {
                            curContact = item; // found
                            break;
                        }
                    }
                }

                DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 2");
                // An item created in this session is found in m_Created without scanning the
                // folder. Only otherwise is the folder walked, comparing every ContactItem's
                // EntryID.
                if (curContact == null)
                {
                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 2-1");
                    //找原存在Outlook的聯絡人
                    if (m_CurrFolder != null)
                    {
                        int nCt = 0;
                        foreach (var obj in m_CurrFolder.Items)
                        {
                            if ( obj is ContactItem)
                            {
                                ContactItem item = obj as ContactItem;
                                // The matching item is kept unreleased because it is edited below.
                                // Each non-matching item is released at once.
                                if (item.EntryID == strID)
                                {
                                    curContact = item;
                                    if (nCt % 50 == 0)
                                    {
                                        Thread.Sleep(100);
                                        GC.Collect();
                                        GC.WaitForPendingFinalizers();
                                    }
                                    break;
                                }
                                else
                                {
                                    Marshal.ReleaseComObject(item);
                                    if (nCt % 50 == 0)
                                    {
                                        Thread.Sleep(100);
                                        GC.Collect();
                                        GC.WaitForPendingFinalizers();
                                    }
                                }
                            }
                            // nCt counts every folder item, so the pause and collection fall on
                            // positions 0, 50, 100 of the whole folder.
                            nCt++;
                        }
                    }
                }

                DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 3");
                if (curContact != null)
                {
                    // Each group below follows one rule: a field is written when the card's group
                    // is not full or the card value is non-empty. With Phone.IsFull false, an
                    // empty Office_TEL2 clears Business2TelephoneNumber. With Phone.IsFull true,
                    // an empty value leaves Outlook's number as it was.
                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 4 - " + "rCard.Name.Count: " + rCard.Name.Count.ToString());
                    string sValue = null;
                    //Fullname
                    if (rCard.Name.Count > 0)
                    {
                        DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - FirstName: " +  rCard.Name[0].FirstName + ", LastName: " + rCard.Name[0].LastName);
                        // Only the first name entry is used, and its first and last names are
                        // copied into the Yomi fields as well. If the card has no name entries,
                        // all name fields keep their Outlook values.
                        curContact.FirstName = rCard.Name[0].FirstName;
                        curContact.LastName = rCard.Name[0].LastName;
                        curContact.YomiFirstName = rCard.Name[0].FirstName;
                        curContact.YomiLastName = rCard.Name[0].LastName;
                        curContact.FileAs = rCard.Name[0].Name;
                    }
                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 5 - " + "rCard.Organization.Count: " + rCard.Organization.Count.ToString());
                    //Company、JobTitle
                    if (rCard.Organization.Count > 0)
                    {
                        // Only the first organisation entry is mapped. With none, company, title
                        // and department are left unchanged.
                        curContact.CompanyName = rCard.Organization[0].Company;
                        curContact.JobTitle = rCard.Organization[0].Position;
                        curContact.Department = rCard.Organization[0].Department;
                    }

                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 6");
                    //Office.Address
                    WSField f = rCard.Field(WCFieldID.Office_Address1);

                    
                    // When the group is not full and there is no Office_Address1 field, or the
                    // field has no bin info, all five business address parts are cleared. When the
                    // group is full and the field is absent, they are left as they are.
                    if (!rCard.Address.IsFull || f != null)
                    {
                        DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 7");
                        if (f != null && f.GetBinInfo() != null)
                        {
                            DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 7-1");
                            // GetBinInfo is called once per part. Each call must yield the same
                            // structure for the five parts to match.
                            curContact.BusinessAddressStreet = f.GetBinInfo().Street;
                            curContact.BusinessAddressCity = f.GetBinInfo().city;
                            curContact.BusinessAddressState = f.GetBinInfo().state;
                            curContact.BusinessAddressPostalCode = f.GetBinInfo().zip;
                            curContact.BusinessAddressCountry = f.GetBinInfo().country;
                        }
                        else
                        {
                            DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 7-2");
                            curContact.BusinessAddressStreet = "";
                            curContact.BusinessAddressCity = "";
                            curContact.BusinessAddressState = "";
                            curContact.BusinessAddressPostalCode = "";
                            curContact.BusinessAddressCountry = "";
                        }
                    }

                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 8");
                    //Home.Address
                    f = rCard.Field(WCFieldID.Home_Address1);
                    if (!rCard.Address.IsFull || f != null)
                    {
                        DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 9");
                        if (f != null && f.GetBinInfo() != null)
                        {
                            DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 9-1");
                            curContact.HomeAddressStreet = f.GetBinInfo().Street;
                            curContact.HomeAddressCity = f.GetBinInfo().city;
                            curContact.HomeAddressState = f.GetBinInfo().state;
                            curContact.HomeAddressPostalCode = f.GetBinInfo().zip;
                            curContact.HomeAddressCountry = f.GetBinInfo().country;
                        }
                        else
                        {
                            DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 9-2");
                            curContact.HomeAddressStreet = "";
                            curContact.HomeAddressCity = "";
                            curContact.HomeAddressState = "";
                            curContact.HomeAddressPostalCode = "";
                            curContact.HomeAddressCountry = "";
                        }
                    }

                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 10");
                    //Other.Address
                    f = rCard.Field(WCFieldID.Other_Address1);
                    if (!rCard.Address.IsFull || f != null)
                    {
                        DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 11");
                        if (f != null && f.GetBinInfo() != null)
                        {
                            DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 11-1");
                            curContact.OtherAddressStreet = f.GetBinInfo().Street;
                            curContact.OtherAddressCity = f.GetBinInfo().city;
                            curContact.OtherAddressState = f.GetBinInfo().state;
                            curContact.OtherAddressPostalCode = f.GetBinInfo().zip;
                            curContact.OtherAddressCountry = f.GetBinInfo().country;
                        }
                        else
                        {
                            DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 11-2");
                            curContact.OtherAddressStreet = "";
                            curContact.OtherAddressCity = "";
                            curContact.OtherAddressState = "";
                            curContact.OtherAddressPostalCode = "";
                            curContact.OtherAddressCountry = "";
                        }
                    }

                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 12");
                    // GetFieldString supplies the value. Under the group rule, an empty or null
                    // value is written straight into Outlook when Phone is not full.
                    sValue = rCard.GetFieldString(WCFieldID.Office_TEL1);
                    if (!rCard.Phone.IsFull || !string.IsNullOrEmpty(sValue))
                    {
                        DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 13 - " + sValue);
                        curContact.BusinessTelephoneNumber = sValue;
                    }

                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 14");
                    sValue = rCard.GetFieldString(WCFieldID.Office_TEL2);
                    if (!rCard.Phone.IsFull || !string.IsNullOrEmpty(sValue))
                    {
                        DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 14 - " + sValue);
                        curContact.Business2TelephoneNumber = sValue;
                    }

                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 15");
                    sValue = rCard.GetFieldString(WCFieldID.Home_TEL1);
                    if (!rCard.Phone.IsFull || !string.IsNullOrEmpty(sValue))
                    {
                        DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 16 - " + sValue);
                        curContact.HomeTelephoneNumber = sValue;
                    }

                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 17");
                    sValue = rCard.GetFieldString(WCFieldID.Home_TEL2);
                    if (!rCard.Phone.IsFull || !string.IsNullOrEmpty(sValue))
                    {
                        DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 18 - " + sValue);
                        curContact.Home2TelephoneNumber = sValue;
                    }

                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 19");
                    sValue = rCard.GetFieldString(WCFieldID.Other_TEL1);
                    if (!rCard.Phone.IsFull || !string.IsNullOrEmpty(sValue))
                    {
                        DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 20 - " + sValue);
                        curContact.OtherTelephoneNumber = sValue;
                    }

                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 21");
                    sValue = rCard.GetFieldString(WCFieldID.Company_Main_TEL1);
                    if (!rCard.Phone.IsFull || !string.IsNullOrEmpty(sValue))
                    {
                        DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 22 - " + sValue);
                        curContact.CompanyMainTelephoneNumber = sValue;
                    }

                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 23");
                    sValue = rCard.GetFieldString(WCFieldID.Primary_TEL1);
                    if (!rCard.Phone.IsFull || !string.IsNullOrEmpty(sValue))
                    {
                        curContact.PrimaryTelephoneNumber = sValue;
                    }

                    // The fax numbers and the pager number fall under Phone.IsFull, like the
                    // telephone numbers above.
                    sValue = rCard.GetFieldString(WCFieldID.Office_FAX1);
                    if (!rCard.Phone.IsFull || !string.IsNullOrEmpty(sValue))
                    {
                        DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 24 - " + sValue);
                        curContact.BusinessFaxNumber = sValue;
                    }

                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 25");
                    sValue = rCard.GetFieldString(WCFieldID.Home_FAX1);
                    if (!rCard.Phone.IsFull || !string.IsNullOrEmpty(sValue))
                    {
                        DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 26 - " + sValue);
                        curContact.HomeFaxNumber = sValue;
                    }

                    sValue = rCard.GetFieldString(WCFieldID.Other_FAX1);
                    if (!rCard.Phone.IsFull || !string.IsNullOrEmpty(sValue))
                    {
                        curContact.OtherFaxNumber = sValue;
                    }

                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 27");
                    sValue = rCard.GetFieldString(WCFieldID.Pager1);
                    if (!rCard.Phone.IsFull || !string.IsNullOrEmpty(sValue))
                    {
                        DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 28 - " + sValue);
                        curContact.PagerNumber = sValue;
                    }

                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 29");
                    sValue = rCard.GetFieldString(WCFieldID.Mobile1);
                    if (!rCard.Phone.IsFull || !string.IsNullOrEmpty(sValue))
                    {
                        DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 30 - " + sValue);
                        curContact.MobileTelephoneNumber = sValue;
                    }

                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 31");
                    // The three e-mail slots follow the EMail group's fullness flag, independently
                    // of the phone and address groups.
                    sValue = rCard.GetFieldString(WCFieldID.Office_Email1);
                    if (!rCard.EMail.IsFull || !string.IsNullOrEmpty(sValue))
                    {
                        DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 31 - " + sValue);
                        curContact.Email1Address = sValue;
                    }

                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 32");
                    sValue = rCard.GetFieldString(WCFieldID.Office_Email2);
                    if (!rCard.EMail.IsFull || !string.IsNullOrEmpty(sValue))
                    {
                        DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 32 - " + sValue);
                        curContact.Email2Address = sValue;
                    }

                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 33");
                    sValue = rCard.GetFieldString(WCFieldID.Office_Email3);
                    if (!rCard.EMail.IsFull || !string.IsNullOrEmpty(sValue))
                    {
                        DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 33 - " + sValue);
                        curContact.Email3Address = sValue;
                    }

                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 34");
                    sValue = rCard.GetFieldString(WCFieldID.Skype1);
                    // The card's Skype1 field is the only source for Outlook's IMAddress, under
                    // the Ims group flag.
                    if (!rCard.Ims.IsFull || !string.IsNullOrEmpty(sValue))
                    {
                        DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 34 - " + sValue);
                        curContact.IMAddress = sValue;
                    }

                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 35");
                    sValue = rCard.GetFieldString(WCFieldID.Office_Web1);
                    // The two web pages follow the Web group flag.
                    if (!rCard.Web.IsFull || !string.IsNullOrEmpty(sValue))
                    {
                        DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 35 - " + sValue);
                        curContact.BusinessHomePage = sValue;
                    }

                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 36");
                    sValue = rCard.GetFieldString(WCFieldID.Home_Web1);
                    if (!rCard.Web.IsFull || !string.IsNullOrEmpty(sValue))
                    {
                        DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 36 - " + sValue);
                        curContact.PersonalHomePage = sValue;
                    }

                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 37");
                    // Unlike the grouped fields, nickname, title, the four user fields, body and
                    // spouse are always overwritten, even with empty values.
                    curContact.NickName = rCard.GetFieldString(WCFieldID.Nick_Name);
                    curContact.Title = rCard.GetFieldString(WCFieldID.Prefix1);

                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 38");
                    curContact.User1 = rCard.GetFieldString(WCFieldID.User_Custom_Content1);
                    curContact.User2 = rCard.GetFieldString(WCFieldID.User_Custom_Content2);
                    curContact.User3 = rCard.GetFieldString(WCFieldID.User_Custom_Content3);
                    curContact.User4 = rCard.GetFieldString(WCFieldID.User_Custom_Content4);
                    // A CRLF is appended to the note. GetContactByCard trims trailing CR and LF,
                    // so the note "abc" is stored as "abc\r\n" and reads back as "abc". A note
                    // that itself ended in line breaks loses them on the way back.
                    curContact.Body = rCard.GetFieldString(WCFieldID.Note) + "\r\n";
                    curContact.Spouse = rCard.GetFieldString(WCFieldID.Spouse);
                    // Birthday and anniversary are set here first, then may be overwritten by the
                    // Date-group blocks below. Those later blocks win whenever they run.
                    curContact.Birthday = rCard.Birthday;
                    if (rCard.Date.GetField(WCFieldID.Anniversary1) != null)
                        curContact.Anniversary = rCard.Date.GetField(WCFieldID.Anniversary1).ToDateTimeValue();

                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 39");
                    //logo
                    if (IsKeepImg)
                    {
                        // rCard.Logo is passed as the file path that ContactItem.AddPicture takes.
                        // The call is skipped when Init found version 10 or lower, and any failure
                        // is swallowed so the rest of the contact is still saved.
                        if (!string.IsNullOrEmpty(rCard.Logo))
                        {
                            try
                            {
                                DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 39-1");
                                if (m_bSupportPicture)
                                {
                                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 39-2");
                                    curContact.AddPicture(rCard.Logo);
                                }
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                    }

                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 40");
                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 41");
                    f = rCard.GetField(WCFieldID.Birthday);
                    // If a Birthday field exists, its date is used. If the field is missing and
                    // the Date group is not full, the fixed string "4501/01/01" is parsed and
                    // stored. If the field is missing and the group is full, the value set from
                    // rCard.Birthday above remains.
                    if (!rCard.Date.IsFull || f != null)
                    {
                        DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 42");
                        if (f != null)
                        {
                            DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 42-1");
                            curContact.Birthday = f.ToDateTimeValue();
                        }
                        else
                        {
                            DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 42-2");
                            string s = "4501/01/01";
                            curContact.Birthday = Convert.ToDateTime(s);
                        }
                    }

                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 43");
                    f = rCard.GetField(WCFieldID.Anniversary1);
                    // The same three-way rule applies to the anniversary, using the Anniversary1
                    // field and the same fixed date string.
                    if (!rCard.Date.IsFull || f != null)
                    {
                        DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 44");
                        if (f != null)
                        {
                            DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 44-1");
                            curContact.Anniversary = f.ToDateTimeValue();
                        }
                        else
                        {
                            DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 44-2");
                            string s = "4501/01/01";
                            curContact.Anniversary = Convert.ToDateTime(s);
                        }
                    }
                    //save image to attachment

                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 45");
                    int aCt = 0;
                    if (IsKeepImg)
                    {
                        DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - " + "IsKeepImg == true");
                        // Attachments are indexed from 1, which the loop bounds follow. At most
                        // one attachment named FrontSideCardImage and one named BackSideCardImage
                        // is removed before the new images are added, so repeated syncs replace
                        // rather than stack them.
                        aCt = curContact.Attachments.Count;
                        if (aCt > 0)
                        {
                            for (int i = 1; i <= aCt; i++)
                            {
                                if (string.Compare(curContact.Attachments[i].DisplayName, "FrontSideCardImage") == 0)
                                {
                                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Deleate Attachments - FrontSideCardImage");
                                    curContact.Attachments[i].Delete();
                                    // The count is reread after the delete so the second loop
                                    // stays in range. Example: with 3 attachments and the front
                                    // image at 2, aCt becomes 2 and the back search checks indexes
                                    // 1 and 2.
                                    aCt = curContact.Attachments.Count;
                                    break;
                                }
                            }
                        }

                        if (aCt > 0)
                        {
                            for (int i = 1; i <= aCt; i++)
                            {
                                if (string.Compare(curContact.Attachments[i].DisplayName, "BackSideCardImage") == 0)
                                {
                                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Deleate Attachments - BackSideCardImage");
                                    curContact.Attachments[i].Delete();
                                    break;
                                }
                            }
                        }

                        DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 46");
                        // Each non-empty picture is attached by value under the display name the
                        // deletion loops search for, so the next sync can find and replace it.
                        // 1000 and 1001 are passed as the Position argument.
                        if (rCard.Front_Pic.Length > 0)
                        {
                            curContact.Attachments.Add(rCard.Front_Pic, (int)OlAttachmentType.olByValue, 1000, "FrontSideCardImage");
                            DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Attachment.Add Front_Pic");
                        }
                        if (rCard.Back_Pic.Length > 0)
                        {
                            curContact.Attachments.Add(rCard.Back_Pic, (int)OlAttachmentType.olByValue, 1001, "BackSideCardImage");
                            DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Attachment.Add Back_Pic");
                        }
                        DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 47");
                    }

                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 48");
                    // Saving comes before reading LastModificationTime, so daUpdateTime reflects
                    // this write. The item is then closed with save and released.
                    curContact.Save();
                    DebugWriter.WriteLog("[OutlookExport]" + "SetContactByCard - Step 49");
                    daUpdateTime = curContact.LastModificationTime;
                    curContact.Close(OlInspectorClose.olSave);
                    Marshal.ReleaseComObject(curContact);
                    // Removal from m_Created happens after release and matches by reference. An
                    // item that came from the folder scan was never in the list, so nothing is
                    // removed for it.
                    m_Created.Remove(curContact);
                }
                else
                {
                    DebugWriter.WriteLog("[OutlookExport]" + "Outlook.SetContactByCard Error, curContact == null");
                    return false;
                }

                return true; // success
            }
            catch (System.Exception ex)
            {
                DebugWriter.WriteLog("[OutlookExport]" + "Outlook.SetContactByCard, Error Msg: " + ex.Message);
                return false; // failed
            }
        }
        /// <summary>
        /// Reads the contact into the card: the name, organisation and the fields that
        /// SetContactByCard writes, each under the same card field.
        /// </summary>
        public override bool GetContactByCard(string strID, ref WSCard rCard, bool IsKeepCategoryInfo)
        {
            try
            {
                // Lookup order is the same as in SetContactByCard: first this session's created
                // items, then a scan of the folder's ContactItem entries by EntryID. Returns false
                // when neither has the ID or an exception is thrown.
                ContactItem item = m_Created.FirstOrDefault(c => c != null && c.EntryID == strID);
                if (item == null && m_CurrFolder != null)
                    item = m_CurrFolder.Items.OfType<ContactItem>().FirstOrDefault(c => c.EntryID == strID);
                if (item == null)
                    return false;
                // Only these string fields are read back. Addresses, birthday, anniversary,
                // pictures and attachments are not copied into the card.
                var vField = new Dictionary<WCFieldID, string>
                {
                    { WCFieldID.First_Name1, item.FirstName }, { WCFieldID.Last_Name1, item.LastName }, { WCFieldID.Company1, item.CompanyName },
                    { WCFieldID.Position1, item.JobTitle }, { WCFieldID.Department1, item.Department },
                    { WCFieldID.Office_TEL1, item.BusinessTelephoneNumber }, { WCFieldID.Office_TEL2, item.Business2TelephoneNumber },
                    { WCFieldID.Home_TEL1, item.HomeTelephoneNumber }, { WCFieldID.Home_TEL2, item.Home2TelephoneNumber },
                    { WCFieldID.Other_TEL1, item.OtherTelephoneNumber }, { WCFieldID.Company_Main_TEL1, item.CompanyMainTelephoneNumber },
                    { WCFieldID.Primary_TEL1, item.PrimaryTelephoneNumber }, { WCFieldID.Office_FAX1, item.BusinessFaxNumber },
                    { WCFieldID.Home_FAX1, item.HomeFaxNumber }, { WCFieldID.Other_FAX1, item.OtherFaxNumber }, { WCFieldID.Pager1, item.PagerNumber },
                    { WCFieldID.Mobile1, item.MobileTelephoneNumber }, { WCFieldID.Office_Email1, item.Email1Address },
                    { WCFieldID.Office_Email2, item.Email2Address }, { WCFieldID.Office_Email3, item.Email3Address }, { WCFieldID.Skype1, item.IMAddress },
                    { WCFieldID.Office_Web1, item.BusinessHomePage }, { WCFieldID.Home_Web1, item.PersonalHomePage }, { WCFieldID.Nick_Name, item.NickName },
                    { WCFieldID.Prefix1, item.Title }, { WCFieldID.User_Custom_Content1, item.User1 }, { WCFieldID.User_Custom_Content2, item.User2 },
                    { WCFieldID.User_Custom_Content3, item.User3 }, { WCFieldID.User_Custom_Content4, item.User4 },
                    { WCFieldID.Note, item.Body?.TrimEnd('\r', '\n') }, { WCFieldID.Spouse, item.Spouse },
                };
                // Empty or null Outlook values are skipped, so the card keeps whatever it already
                // held in those fields rather than being cleared.
                foreach (var field in vField)
                    if (!string.IsNullOrEmpty(field.Value))
                        rCard.SetFieldString(field.Key, field.Value);
                return true;
            }
            catch (System.Exception ex)
            {
                DebugWriter.WriteLog("[OutlookExport]" + "Outlook.GetContactByCard, Error Msg: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Probes for Outlook by creating its COM object with the same class ID Init uses. On
        /// success strStatus holds the application's version string; on failure it holds the
        /// exception message and false is returned.
        /// </summary>
        public static bool IsOutlookExist(out string strStatus)
        {
            DebugWriter.WriteLog("[OutlookExport]" + "IsOutlookExist()...");
            try
            {
                Microsoft.Office.Interop.Outlook.Application app = (Microsoft.Office.Interop.Outlook.Application)
                       Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));
                DebugWriter.WriteLog("[OutlookExport]" + "IsOutlookExist()...done, Outlook is Exist");
                strStatus = app.Version;
                return true;
            }
            catch (System.Exception ex)
            {
                DebugWriter.WriteLog("[OutlookExport]" + "IsOutlookExist()...done, Outlook is not Exist");
                strStatus = ex.Message;
                return false;
            }
        }

        /// <summary>The versions of the mail client that the registry lists as installed, such as 16.0.</summary>
        public static List<string> GetInstalledOutlookVersions()
        {
            // Lists subkey names under the Office key, such as "16.0", for which
            // Outlook\InstallRoot exists and has a Path value. Returns an empty list when the
            // Office key is missing. The registry view read is the one that matches the running
            // process's bitness.
            List<string> vVersion = new List<string>();
            using (Microsoft.Win32.RegistryKey office = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Office"))
            {
                if (office == null)
                    return vVersion;
                // Each version subkey is opened and disposed in turn, and versions without an
                // InstallRoot Path are left out.
                foreach (string strVersion in office.GetSubKeyNames())
                    using (Microsoft.Win32.RegistryKey root = office.OpenSubKey(strVersion + @"\Outlook\InstallRoot"))
                        if (root != null && root.GetValue("Path") != null)
                            vVersion.Add(strVersion);
            }
            return vVersion;
        }

        /// <summary>
        /// Looks for an installed app package whose listing contains "Microsoft.Office.Desktop".
        /// Returns false before Windows 10, when no package matches, or when PowerShell cannot be
        /// created or run; errors are only logged.
        /// </summary>
        public static bool IsOutlookUwpExist()
        {
            // Windows 10 only
            if (Environment.OSVersion.Version.Major < 10)
                return false;

            bool outlookExist = false;

            try
            {
                using (PowerShell ps = PowerShell.Create())
                {
                    try
                    {
                        // The script and Out-String form one pipeline, so the results are text
                        // blocks of the formatted table rather than package objects. The substring
                        // test therefore matches anywhere in that text.
                        ps.AddScript("Get-AppxPackage | ft Name, PackageFullName -AutoSize");
                        ps.AddCommand("Out-String");

                        foreach (PSObject obj in ps.Invoke())
                        {
                            if (obj == null) continue;

                            string str = obj.ToString();

                            if (string.IsNullOrEmpty(str)) continue;

                            // The loop stops at the first block containing the package name, and
                            // the result is set to true.
                            if (str.Contains("Microsoft.Office.Desktop"))
                            {
                                DebugWriter.WriteLog("[OutlookExport]" + "Found Microsoft.Office.Desktop installed.");
                                outlookExist = true;
                                break;
                            }
                        }                    
                    }
                    catch (System.Exception ex)
                    {
                        DebugWriter.WriteLog("[OutlookExport]" + "Error executing power shell: " + ex);
                    }
                }
            }
            catch (System.Exception ex)
            {
                DebugWriter.WriteLog("[OutlookExport]" + "Error creating power shell instance: " + ex);
            }

            return outlookExist;
        }

        public WMSystem.WSystem GetSystem()
        {
            return WMSystem.WSystem.GetSystem();
        }
    }
}
