/*
 * Moves contact data between this program's card objects (WSCard) and an Act contact database,
 * using the Act framework SDK loaded from a folder under the application directory. Construction
 * hooks assembly resolution, and Init creates the framework object. SignIn opens a database and
 * remembers its path; GetSignInInfo can first read the last used database and user from the
 * registry. Contacts are enumerated by taking a full snapshot with GetContactCount and then
 * reading IDs by index. GetContactByCard copies fields, tagged notes, image attachments and group
 * names into a card; SetContactByCard writes them back one field at a time, replacing tagged notes
 * and adding the contact to groups. Failures are logged and returned as a bool or status code
 * rather than thrown.
 */
using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.Groups;
using Act.Framework.MutableEntities;
using Act.Framework.Notes;
using Act.Framework.SupplementalFiles;
using Act.Shared.Collections;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using WCSQLDB;
using WSBActV16;
using MiriVio;
using WSBSystem;
using WSBUtility;

namespace WSBActV16
{
    /// <summary>
    /// Holds one Act framework session, a cached contact list and the signed-in database path.
    /// Calls depend on order: construct, Init, SignIn, then the contact methods, with
    /// GetContactCount called before GetContactIDByIndex.
    /// </summary>
    public class WsbActImp
    {
        /// <summary>
        /// Created by Init and used by every other Act call, so if Init failed it stays null and
        /// those calls throw; most of them catch it and return a failure value.
        /// </summary>
        private ActFramework m_ActFramework;
        /// <summary>
        /// Snapshot taken by GetContactCount. GetContactIDByIndex indexes into it, so positions
        /// hold only until the next GetContactCount call replaces the list.
        /// </summary>
        private ContactList m_AllContacts;
        /// <summary>
        /// Folder the assembly resolver looks in for the Act SDK assemblies, fixed in the
        /// constructor.
        /// </summary>
        private string m_LibPath;
        /// <summary>
        /// Database file path of the last successful SignIn. It is empty until then, and
        /// GetContactByCard scans image notes only when it is set.
        /// </summary>
        private string m_DBPath = "";

        public WsbActImp()
        {
            string strAppPath = AppDomain.CurrentDomain.BaseDirectory;
            // The subfolder is appended with no separator of its own, so the path relies on
            // BaseDirectory already ending in one.
            m_LibPath = strAppPath + @"ActLib\SDK_16";
            // Registered here, before Init creates the ActFramework, so that when the runtime
            // cannot locate an Act assembly by itself it calls CurrentDomain_AssemblyResolve,
            // which loads the file from m_LibPath.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }

        /// <summary>
        /// Maps a requested assembly name to a DLL in m_LibPath by prefix, loads it with
        /// Assembly.LoadFrom and returns it; null is returned for any other name or when loading
        /// fails.
        /// </summary>
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            string strAssemblyName = args.Name;
            string fileName = "";

            // args.Name is a full display name such as "Act.Framework, Version=..., Culture=...,
            // PublicKeyToken=...", so the trailing comma in each prefix stops a longer name that
            // merely begins with the same text from matching.
            if (strAssemblyName.StartsWith("Act.Framework,"))
            {
                fileName = Path.Combine(m_LibPath, "Act.Framework.dll");
            }
            else if (strAssemblyName.StartsWith("Act.Shared.Collections,"))
            {
                fileName = Path.Combine(m_LibPath, "Act.Shared.Collections.dll");
            }
            else if (strAssemblyName.StartsWith("Act.Shared.Diagnostics,"))
            {
                fileName = Path.Combine(m_LibPath, "Act.Shared.Diagnostics.dll");
            }
            else if (strAssemblyName.StartsWith("Act.Shared.Windows.Forms,"))
            {
                fileName = Path.Combine(m_LibPath, "Act.Shared.Windows.Forms.dll");
            }
            else if (strAssemblyName.StartsWith("Act.Shared.Licensing,"))
            {
                fileName = Path.Combine(m_LibPath, "Act.Shared.Licensing.dll");
            }
            else if (strAssemblyName.StartsWith("Act.Shared.Utilities,"))
            {
                fileName = Path.Combine(m_LibPath, "Act.Shared.Utilities.dll");
            }
            else if (strAssemblyName.StartsWith("Act.Shared.Config"))
            {
                fileName = Path.Combine(m_LibPath, "Act.Shared.Config.dll");
            }

            // An empty fileName means the request is not one of the listed Act assemblies;
            // returning null then lets the runtime try other handlers or report its usual load
            // failure.
            if (!string.IsNullOrEmpty(fileName))
            {
                // A missing or unloadable file is swallowed here and also ends in null, so the
                // handler itself never throws.
                try
                {
                    Assembly tempAssemby = Assembly.LoadFrom(fileName);
                    if (tempAssemby != null)
                    {
                        return tempAssemby;
                    }
                }
                catch (Exception)
                {
                }
            }
            return null;
        }

        /// <summary>
        /// Creates the ActFramework object that every later call uses. Any failure, such as the Act
        /// assemblies not resolving, is logged and reported as AP_NotFound rather than thrown, and
        /// m_ActFramework then stays null.
        /// </summary>
        public ActCommmon.eStatusMsg Init()
        {
            try
            {
                m_ActFramework = new ActFramework();
                return (ActCommmon.eStatusMsg.Success);
            }
            catch (Exception e)
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "ActImp.Init" + e.Message);
                return ActCommmon.eStatusMsg.AP_NotFound;
            }
        }


        // 取得上次登入的使用者名稱與資料庫路徑
        public bool GetSignInInfo(out string UserName, out string DBPath)
        {
            // Both outputs start empty, so every false return hands back empty strings (or a
            // filled DBPath with an empty UserName, see below).
            UserName = "";
            DBPath = "";
            // Reads HKEY_CURRENT_USER\Software\ACT; a missing Software or ACT key returns false
            // without logging.
            try
            {
                using RegistryKey regUser = Registry.CurrentUser.OpenSubKey("Software");


                if (regUser == null)
                {
                    return false;
                }

                using RegistryKey regAct = regUser.OpenSubKey("ACT");

                if (regAct == null)
                {
                    return false;
                }


                // GetValue returns null for an absent value and ToString on that throws; the catch
                // then logs and returns false. DBPath is read first, so if only LastUser is
                // missing, DBPath may already hold the path when false comes back.
                DBPath = regAct.GetValue("LastDBFileUsed").ToString();
                UserName = regAct.GetValue("LastUser").ToString();
                return true;
            }
            catch (Exception e)
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "ActImp.GetSignInInfo" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Sign In DB
        /// </summary>
        /// <param name="strKey"></param>
        /// <param name="UserName"></param>
        /// <param name="PassWord"></param>
        /// <returns></returns>
        public ActCommmon.eStatusMsg SignIn(ref string strKey, ref string UserName, ref string PassWord)
        {
            // Opens the database file named by strKey with the given user and password; the ref
            // parameters are only read, never changed.
            try
            {
                // Checked first, so a missing file gives Path_Not_Found without touching the
                // current session.
                if (!File.Exists(strKey))
                {
                    return ActCommmon.eStatusMsg.Path_Not_Found;
                }

                // An open session is closed before logging on, so LogOn always starts from a
                // logged-off framework; if LogOn then fails, the earlier session is not restored.
                if (m_ActFramework.IsLoggedOn)
                {
                    m_ActFramework.LogOff();
                }

                m_ActFramework.LogOn(strKey, UserName, PassWord);
                // Recorded only after LogOn returns, so a failed sign-in keeps the previous path.
                m_DBPath = strKey;
                return ActCommmon.eStatusMsg.Success;
            }
            catch (Exception e)
            {
                // e.ToString() includes the message, the stack and any inner exceptions, so the
                // phrase is found even when the Act error is wrapped; the match ignores case. Only
                // this phrase maps to Wrong_ID_PW, and every other failure becomes Other_Error.
                if (e.ToString().IndexOf("Log on information is incorrect", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "ActImp.SignIn" + e.Message);
                    return ActCommmon.eStatusMsg.Wrong_ID_PW;
                }
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "ActImp.SignIn" + e.Message);
                return ActCommmon.eStatusMsg.Other_Error;
            }
        }

        /// <summary>
        /// Log off
        /// </summary>
        /// <returns></returns>
        public bool SignOff()
        {
            // Returns true when no session is open or LogOff succeeds; a failing LogOff is logged
            // as a warning and gives false. The IsLoggedOn check sits outside the try, so Init
            // must have succeeded first.
            bool bSuccess;
            if (m_ActFramework.IsLoggedOn)
            {
                try
                {
                    m_ActFramework.LogOff();
                    bSuccess = true;
                }
                catch (Exception e)
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.WARNING, "ActImp.SignOff" + e.Message);
                    bSuccess = false;
                }
            }
            else
                return true;

            return bSuccess;
        }

        /// <summary>
        /// get Contact count in Act
        /// </summary>
        /// <param name="out_Count"></param>
        /// <returns></returns>
        public bool GetContactCount(out int out_Count)
        {
            try
            {
                // GetContacts(null) loads every contact and replaces the cached list that
                // GetContactIDByIndex reads. On failure the old list is kept, out_Count is -1 and
                // false is returned.
                m_AllContacts = m_ActFramework.Contacts.GetContacts(null);
                out_Count = m_AllContacts.Count;
                return true;
            }
            catch (Exception e)
            {
                out_Count = -1;
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "ActImp.GetContactCount" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// 取得聯絡人id
        /// </summary>
        /// <param name="index"></param>
        /// <param name="strID"></param>
        /// <returns></returns>
        public bool GetContactIDByIndex(int index, out string strID, out DateTime updatetime)
        {
            // Values handed back with false: a null ID and DateTime.MinValue.
            updatetime = new DateTime();
            strID = null;
            // Needs m_AllContacts filled by GetContactCount. Valid indexes run from 0 to Count-1,
            // so with 5 contacts index 5 or -1 returns false instead of throwing.
            if (index < m_AllContacts.Count && index >= 0)
            {
                strID = m_AllContacts[index].ID.ToString();
                // The edit date is read through its field descriptor; an empty edit date comes
                // back as DateTime.MinValue from FillFieldDate.
                updatetime = FillFieldDate(m_AllContacts[index], "TBL_CONTACT.EDITDATE");
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "ActImp.GetContactIDByIndex  ID:" + strID + ",Time:" + updatetime.ToString());
                return true;
            }
            else
                return false;
        }


        /// <summary>
        /// Asks the Act descriptor for the named field whether it can be written. An unknown name
        /// ends in an exception rather than in false, either from the lookup or from reading
        /// IsReadOnly on its result.
        /// </summary>
        private bool IsReadOnlyField(ref string FieldName)
        {
            return m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true).IsReadOnly;
        }

        // Get Contact,用ID去檢索
        private Contact GetContactByID(string strID)
        {
            // The lookup takes an array of IDs, so the single ID is wrapped in a one-element
            // array. new Guid throws FormatException for text that is not a GUID, and each
            // caller's catch handles that.
            Guid[] ContactID = new Guid[1];
            ContactID[0] = new Guid(strID);
            ContactList ListContact = m_ActFramework.Contacts.GetContactsByID(null, ContactID);
            // No match gives null. GetContactByCard and SetContactByCard turn that into false;
            // DeleteContact dereferences it and lands in its catch.
            if (ListContact.Count < 1)
            {
                return null;
            }
            return ListContact[0];
        }

        // 搜尋聯絡人的欄位值
        private object RetrieveFieldValue(Contact CurrentContact, string FieldName)
        {
            // Returns the raw value the descriptor reads from the contact. It may be null, which
            // the two Fill helpers below map to defaults.
            return m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true).GetValue(CurrentContact);
        }

        // 搜尋聯絡人欄位並取得值
        private string FillFieldString(Contact CurrentContact, string FieldName)
        {
            // Null becomes an empty string. A non-string value makes the cast throw
            // InvalidCastException, which reaches the caller's catch.
            object objValue = RetrieveFieldValue(CurrentContact, FieldName);
            if (objValue != null)
            {
                return (string)objValue;
            }
            else
            {
                return String.Empty;
            }
        }

        private DateTime FillFieldDate(Contact CurrentContact, string FieldName)
        {
            // Null becomes new DateTime() (0001-01-01), the value GetContactByCard treats as no
            // birthday. A non-DateTime value throws on the cast.
            object objValue = RetrieveFieldValue(CurrentContact, FieldName);
            if (objValue == null)
            {
                return new DateTime();
            }
            else
            {
                return (DateTime)objValue;
            }
        }

        /// <summary>
        /// 輸入一個ID後，輸出一個已經加入資料的rCard
        /// <param name="IsKeepCategoryInfo">是否要保持類別</param>
        /// <param name="strID">GUID 為 36 碼以上</param>
        /// </summary>
        public bool GetContactByCard(string strID, ref WSCard rCard, bool IsKeepCategoryInfo)
        {
            // A null card is rejected before any lookup; an unknown contact ID also returns false,
            // and any exception later on is logged and returns false.
            if (rCard == null)
            {
                return false;
            }

            // Declared outside the try so that the catch can put the contact's full name into the
            // log.
            Contact SeletedContact = null;

            try
            {
                SeletedContact = GetContactByID(strID);
                if (SeletedContact == null)
                {
                    return false;
                }

                //姓名
                if (rCard.Name.Count == 0)
                {
                    // The card may hold several names; only the first is filled, after adding an
                    // empty one when the list is empty.
                    rCard.Name.AddEmpty();
                }
                rCard.Name[0].FirstName = FillFieldString(SeletedContact, "TBL_CONTACT.FIRSTNAME");
                rCard.Name[0].MiddleName = FillFieldString(SeletedContact, "TBL_CONTACT.MIDDLENAME");
                rCard.Name[0].LastName = FillFieldString(SeletedContact, "TBL_CONTACT.LASTNAME");

                //名片上的公司，部門，位置xp                
                if (rCard.Organization.Count == 0)
                {
                    // Same rule for organizations: only entry 0 is filled, and Company comes from
                    // the Contact property while department and job title go through field
                    // descriptors.
                    rCard.Organization.AddEmpty();
                }
                rCard.Organization[0].Company = SeletedContact.Company;
                rCard.Organization[0].Department = FillFieldString(SeletedContact, "TBL_CONTACT.DEPARTMENT");
                rCard.Organization[0].Position = FillFieldString(SeletedContact, "TBL_CONTACT.JOBTITLE");



                // 電話
                rCard.SetFieldString(WCFieldID.Office_TEL1, FillFieldString(SeletedContact, "TBL_CONTACT.BUSINESS_PHONE"));
                // Together with the business phone just above, each of these card phone slots gets
                // the Act value, or an empty string when the Act field is empty, so card numbers
                // are always overwritten from the contact.
                rCard.SetFieldString(WCFieldID.Home_TEL1, FillFieldString(SeletedContact, "TBL_CONTACT.HOME_PHONE"));
                rCard.SetFieldString(WCFieldID.Mobile1, FillFieldString(SeletedContact, "TBL_CONTACT.MOBILE_PHONE"));
                rCard.SetFieldString(WCFieldID.Office_FAX1, FillFieldString(SeletedContact, "TBL_CONTACT.FAX_PHONE"));
                rCard.SetFieldString(WCFieldID.Pager1, FillFieldString(SeletedContact, "TBL_CONTACT.PAGER_PHONE"));
                rCard.SetFieldString(WCFieldID.Other_TEL1, FillFieldString(SeletedContact, "TBL_CONTACT.ALTERNATE_PHONE"));



                //Address
                WSField CurrField = null;
                // The business address is edited in place when the card already has the field, or
                // on a fresh WSField otherwise; if the field has no bin info, the whole block is
                // skipped and the card address is left unchanged.
                CurrField = rCard.GetField(WCFieldID.Office_Address1);
                if (CurrField == null)
                {
                    CurrField = new WSField(WCFieldID.Office_Address1);
                }
                if (CurrField.GetBinInfo() != null)
                {
                    // The character set is derived from the product's UI language before the
                    // address parts are filled.
                    CurrField.GetBinInfo().RegCharSet = WSKernel.UICharsetToRegCharset(WSBSystem.WSSystem.GetSystem().GetProduct().UILanguage);
                    CurrField.GetBinInfo().country = FillFieldString(SeletedContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME");
                    CurrField.GetBinInfo().city = FillFieldString(SeletedContact, "TBL_CONTACT.BUSINESS_CITY");
                    CurrField.GetBinInfo().state = FillFieldString(SeletedContact, "TBL_CONTACT.BUSINESS_STATE");
                    CurrField.GetBinInfo().zip = FillFieldString(SeletedContact, "TBL_CONTACT.BUSINESS_POSTALCODE");
                    CurrField.GetBinInfo().Street = FillFieldString(SeletedContact, "TBL_CONTACT.BUSINESS_LINE1");
                    // CheckAddrFmt runs only after all five parts are set, and SetField is then
                    // called with the filled field.
                    CurrField.GetBinInfo().CheckAddrFmt();
                    rCard.SetField(ref CurrField);
                }

                // Same steps for the home address, reading the HOME_ columns instead of the
                // BUSINESS_ ones.
                CurrField = rCard.GetField(WCFieldID.Home_Address1);
                if (CurrField == null)
                {
                    CurrField = new WSField(WCFieldID.Home_Address1);
                }
                if (CurrField.GetBinInfo() != null)
                {
                    CurrField.GetBinInfo().RegCharSet = WSKernel.UICharsetToRegCharset(WSBSystem.WSSystem.GetSystem().GetProduct().UILanguage);
                    CurrField.GetBinInfo().country = FillFieldString(SeletedContact, "TBL_CONTACT.HOME_COUNTRYNAME");
                    CurrField.GetBinInfo().city = FillFieldString(SeletedContact, "TBL_CONTACT.HOME_CITY");
                    CurrField.GetBinInfo().state = FillFieldString(SeletedContact, "TBL_CONTACT.HOME_STATE");
                    CurrField.GetBinInfo().zip = FillFieldString(SeletedContact, "TBL_CONTACT.HOME_POSTALCODE");
                    CurrField.GetBinInfo().Street = FillFieldString(SeletedContact, "TBL_CONTACT.HOME_LINE1");
                    CurrField.GetBinInfo().CheckAddrFmt();
                    rCard.SetField(ref CurrField);
                }

                // Business and personal email, web address and instant message ID map one to one
                // onto card slots, with empty strings written for empty Act fields.
                rCard.SetFieldString(WCFieldID.Office_Email1, FillFieldString(SeletedContact, "TBL_CONTACT.BUSINESS_EMAIL"));
                rCard.SetFieldString(WCFieldID.Home_Email1, FillFieldString(SeletedContact, "TBL_CONTACT.PERSONAL_EMAIL"));
                rCard.SetFieldString(WCFieldID.Office_Web1, FillFieldString(SeletedContact, "TBL_CONTACT.CONTACTWEBADDRESS"));
                rCard.SetFieldString(WCFieldID.Skype1, FillFieldString(SeletedContact, "TBL_CONTACT.INSTANTMSGID"));

                //Birthday
                DateTime date = FillFieldDate(SeletedContact, "TBL_CONTACT.BIRTHDATE");
                // DateTime.MinValue (0001-01-01, what FillFieldDate returns for an empty field) or
                // any year of 4000 or later counts as no birthday, so the card's birthday field is
                // removed. For example, 4000-01-01 is removed while 1999-05-20 is set on the card.
                if ((date.Year >= 4000) || ((date.Year == 1) && (date.Month == 1) && (date.Day == 1)))
                {
                    rCard.RemoveFieldByFieldID(WCFieldID.Birthday);
                }
                else
                {
                    CurrField = rCard.GetField(WCFieldID.Birthday);
                    if (CurrField != null) // already has Date field
                    {
                        // set new value into the existing Date field
                        CurrField.SetValue(date);
                    }
                    else //not exist
                    {
                        // create a new Date field
                        CurrField = new WSField(WCFieldID.Birthday);
                        // set value into the new Date field
                        CurrField.SetValue(date);
                        // add the new Date field to Card object
                        rCard.SetField(ref CurrField);
                    }
                }


                //User Define
                rCard.SetFieldString(WCFieldID.User_Custom_Content1, FillFieldString(SeletedContact, "TBL_CONTACT.USER1"));
                // Together with the line above, USER1 to USER10 map one to one onto the ten custom
                // content fields, and each is overwritten.
                rCard.SetFieldString(WCFieldID.User_Custom_Content2, FillFieldString(SeletedContact, "TBL_CONTACT.USER2"));
                rCard.SetFieldString(WCFieldID.User_Custom_Content3, FillFieldString(SeletedContact, "TBL_CONTACT.USER3"));
                rCard.SetFieldString(WCFieldID.User_Custom_Content4, FillFieldString(SeletedContact, "TBL_CONTACT.USER4"));
                rCard.SetFieldString(WCFieldID.User_Custom_Content5, FillFieldString(SeletedContact, "TBL_CONTACT.USER5"));
                rCard.SetFieldString(WCFieldID.User_Custom_Content6, FillFieldString(SeletedContact, "TBL_CONTACT.USER6"));
                rCard.SetFieldString(WCFieldID.User_Custom_Content7, FillFieldString(SeletedContact, "TBL_CONTACT.USER7"));
                rCard.SetFieldString(WCFieldID.User_Custom_Content8, FillFieldString(SeletedContact, "TBL_CONTACT.USER8"));
                rCard.SetFieldString(WCFieldID.User_Custom_Content9, FillFieldString(SeletedContact, "TBL_CONTACT.USER9"));
                rCard.SetFieldString(WCFieldID.User_Custom_Content10, FillFieldString(SeletedContact, "TBL_CONTACT.USER10"));

                // Fetched once and reused by both the text loop and the image loop below; the
                // RichTextBox only turns each note's RTF into plain text.
                NoteList notelist = m_ActFramework.Notes.GetNotes(null, SeletedContact);
                using RichTextBox rtfNote = new RichTextBox();

                //Note
                string strNoteText = "";
                // Each note whose plain text starts with [WorldCard_Note] contributes the text
                // after the tag, joined in list order with no separator between notes.
                for (int i = 0; i < notelist.Count; i++)
                {
                    if (!String.IsNullOrEmpty(notelist[i].NoteText))
                    {
                        rtfNote.Rtf = notelist[i].NoteText;
                        if (rtfNote.Text.IndexOf("[WorldCard_Note]", StringComparison.OrdinalIgnoreCase) == 0)
                        {

                            // 16 is the length of "[WorldCard_Note]", so a note reading
                            // "[WorldCard_Note]Met at fair" contributes "Met at fair".
                            string Note = rtfNote.Text.Substring(16);
                            strNoteText = strNoteText + Note;
                        }
                    }
                }
                // Written even when empty, so the card note is emptied when no tagged note exists.
                rCard.SetFieldString(WCFieldID.Note, strNoteText);



                //圖片
                bool bHasLogo = false;
                // These flags record which image slots were matched, so that the unmatched ones
                // can be set to an empty path after the loop.
                bool bHasFrontImage = false;
                bool bHasBackImage = false;
                // Image notes are scanned only after a successful SignIn has set m_DBPath;
                // otherwise all three slots get an empty path below.
                if (!string.IsNullOrEmpty(m_DBPath))
                {
                    string strDBFolder = m_DBPath.Substring(0, m_DBPath.LastIndexOf(@"\", StringComparison.OrdinalIgnoreCase));
                    for (int i = 0; i < notelist.Count; i++)
                    {
                        // Only notes with both an attachment and text qualify; the tag at the very
                        // start of the plain text decides which image slot the attachment fills.
                        if (notelist[i].HasAttachment && !String.IsNullOrEmpty(notelist[i].NoteText))
                        {
                            rtfNote.Rtf = notelist[i].NoteText;

                            if (rtfNote.Text.IndexOf("[WorldCard_Logo]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                Attachment file = notelist[i].Attachment;


                                // This comparison is case-sensitive, so an extension of ".JPG"
                                // does not match, and that slot is emptied unless another note
                                // matches.
                                if (string.Compare(file.FileExtension, ".jpg") == 0)
                                {
                                    string strWCImageName = file.FileName.Substring(2);
                                    int iIndex = strWCImageName.IndexOf(@"\", StringComparison.OrdinalIgnoreCase);
                                    string strWCImagePath = strWCImageName.Substring(iIndex);
                                    //set into rCard
                                    rCard.UpdateImage(file.FileName, WSCard.CardImageType.CIT_LOGO);
                                    bHasLogo = true;
                                }


                            }
                            else if (rtfNote.Text.IndexOf("[WorldCard_FrontImage]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                // When several notes carry the same tag, each match calls
                                // UpdateImage again, in list order.
                                Attachment file = notelist[i].Attachment;
                                if (string.Compare(file.FileExtension, ".jpg") == 0)
                                {

                                    string strWCImageName = file.FileName.Substring(2);
                                    int iIndex = strWCImageName.IndexOf(@"\", StringComparison.OrdinalIgnoreCase);
                                    string strWCImagePath = strWCImageName.Substring(iIndex);

                                    //set into rCard
                                    rCard.UpdateImage(file.FileName, WSCard.CardImageType.CIT_FRONT);

                                    bHasFrontImage = true;
                                }

                            }
                            else if (rtfNote.Text.IndexOf("[WorldCard_BackImage]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                Attachment file = notelist[i].Attachment;
                                if (string.Compare(file.FileExtension, ".jpg") == 0)
                                {

                                    string strWCImageName = file.FileName.Substring(2);
                                    int iIndex = strWCImageName.IndexOf(@"\", StringComparison.OrdinalIgnoreCase);
                                    string strWCImagePath = strWCImageName.Substring(iIndex);
                                    //set into rCard
                                    rCard.UpdateImage(file.FileName, WSCard.CardImageType.CIT_BACK);

                                    bHasBackImage = true;
                                }
                            }
                        }
                    }
                }
                // Every slot without a matching .jpg note is given an empty path, so all three
                // image slots are set on every successful call.
                if (bHasFrontImage == false)
                {
                    rCard.UpdateImage("", WSCard.CardImageType.CIT_FRONT);
                }
                if (bHasBackImage == false)
                {
                    rCard.UpdateImage("", WSCard.CardImageType.CIT_BACK);
                }
                if (bHasLogo == false)
                {
                    rCard.UpdateImage("", WSCard.CardImageType.CIT_LOGO);
                }

                // With IsKeepCategoryInfo, the names of all groups that statically contain the
                // contact are added to the card's categories, skipping empty names and keeping any
                // categories the card already has. Without it, every card category is removed.
                if (IsKeepCategoryInfo)
                {
                    //Category
                    SortCriteria[] criteria =
                new SortCriteria[] {new SortCriteria(
                m_ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.FULLNAME", true),
                ListSortDirection.Ascending)};
                    // The criteria array passed to the group lookup holds one ascending sort on
                    // the contact's full-name field.
                    GroupList grouplistName = m_ActFramework.Groups.GetGroupsByStaticContact(SeletedContact, criteria);
                    for (int i = 0; i < grouplistName.Count; i++)
                    {
                        if (!String.IsNullOrEmpty(grouplistName[i].Name))
                        {
                            rCard.Category.AddCate(null, grouplistName[i].Name);
                        }
                    }
                }
                else
                {
                    rCard.Category.RemoveAll();
                }

                return true;
            }
            catch (Exception e)
            {
                // The contact's name is added to the log only when the lookup got that far;
                // otherwise an empty string stands in its place.
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "ActImp.GetContactByCard :" + (SeletedContact != null ? SeletedContact.FullName : "") + e.Message);
                return false;
            }
        }

        /// <summary>
        /// 更新聯絡人欄位
        /// </summary>
        /// <param name="CurrentContact"></param>
        /// <param name="FieldName"></param>
        /// <param name="FieldValue"></param>
        /// <param name="type"></param>
        private void UpdateFieldValue(ref Contact CurrentContact, string FieldName, object FieldValue, WSBSystem.ActCommmon.FieldType type)
        {
            // Writes one typed value to the named Act field and calls Update on the contact. A
            // null value means nothing to write, and the Act field keeps its current value.
            if (FieldValue == null)
            {
                return;
            }
            // For dates, the cast assumes FieldValue really is a DateTime whenever type says so.
            if (type == WSBSystem.ActCommmon.FieldType.DateTime)
            {
                if ((DateTime)FieldValue == new DateTime())
                {
                    FieldValue = null; // a default date is no date: the field is cleared
                }
            }

            // Read-only fields are skipped silently, so callers cannot tell a skipped field from
            // one that was written.
            ContactFieldDescriptor CurrentFieldDescriptor = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);
            if (CurrentFieldDescriptor.IsReadOnly)
            {
                return;
            }
            // The typed casts pick the matching SetValue overload. A value whose runtime type
            // differs from type throws InvalidCastException, which the caller's catch reports with
            // the current SynString.
            switch (type)
            {
                case WSBSystem.ActCommmon.FieldType.Boolean:
                    CurrentFieldDescriptor.SetValue(CurrentContact, (bool)FieldValue);
                    break;
                case WSBSystem.ActCommmon.FieldType.DateTime:
                    // Casting a null object to DateTime? gives an empty nullable, which is how a
                    // default date clears the Act field.
                    CurrentFieldDescriptor.SetValue(CurrentContact, (DateTime?)FieldValue);
                    break;
                case WSBSystem.ActCommmon.FieldType.Int32:
                    CurrentFieldDescriptor.SetValue(CurrentContact, (int)FieldValue);
                    break;
                case WSBSystem.ActCommmon.FieldType.String:
                    CurrentFieldDescriptor.SetValue(CurrentContact, (String)FieldValue);
                    break;
                default:
                    CurrentFieldDescriptor.SetValue(CurrentContact, FieldValue);
                    break;

            }
            // Update runs after every single field, so when a later field fails, the fields before
            // it have already been through Update.
            CurrentContact.Update();
        }

        /// <summary>
        /// 以名片資料更新聯絡人
        /// </summary>
        /// <param name="strID"></param>
        /// <param name="rCard"></param>
        /// <param name="UpdateTime"></param>
        /// <param name="ErrorMsg"></param>
        /// <returns></returns>
        public bool SetContactByCard(string strID, WSCard rCard, ref DateTime UpdateTime, bool IsKeepImg, ref string ErrorMsg)
        {
            // Holds the bracketed name of the field being written; it is set just before each
            // write so that the catch can report which field failed.
            string SynString = "";
            try
            {
                // An unknown ID returns false without adding to ErrorMsg, while a malformed ID
                // throws and goes through the catch.
                Contact SeletedContact = GetContactByID(strID);
                if (SeletedContact == null)
                {
                    return false;
                }

                string strValue = "";

                //姓名:Full Name，First Name，Middle Name，Last Name
                if (rCard.Name.Count > 0)
                {
                    // FULLNAME is built from the three name parts with single spaces, so "Ann", ""
                    // and "Lee" give "Ann  Lee" with two spaces.
                    strValue = rCard.Name[0].FirstName + " " + rCard.Name[0].MiddleName + " " + rCard.Name[0].LastName;
                    SynString = "[FULLNAME]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.FULLNAME", strValue, ActCommmon.FieldType.String);
                }

                //單位與部門
                if (rCard.Organization.Count > 0)
                {
                    // Company, department and job title come from the first organization only;
                    // nothing is written when the card has no organization.
                    SynString = "[COMPANYNAME]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.COMPANYNAME", rCard.Organization[0].Company, ActCommmon.FieldType.String);
                    SynString = "[DEPARTMENT]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.DEPARTMENT", rCard.Organization[0].Department, ActCommmon.FieldType.String);
                    SynString = "[JOBTITLE]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.JOBTITLE", rCard.Organization[0].Position, ActCommmon.FieldType.String);
                }
                //3個電話:商務電話，住家電話，手機
                strValue = rCard.GetFieldString(WCFieldID.Office_TEL1);
                // The rule used for each single-value field below: when the card's collection
                // reports IsFull and this slot is empty, the Act field is left untouched;
                // otherwise the card value, even an empty string, is written over it.
                if (rCard.Phone.IsFull && string.IsNullOrEmpty(strValue))
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "Act.SetContactByCardPhone is full && Office_TEL1 is not exist");
                }
                else
                {
                    SynString = "[BUSINESS_PHONE]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.BUSINESS_PHONE", strValue, ActCommmon.FieldType.String);
                }

                strValue = rCard.GetFieldString(WCFieldID.Home_TEL1);
                if (rCard.Phone.IsFull && string.IsNullOrEmpty(strValue))
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "Act.SetContactByCardPhone is full && Home_TEL1 is not exist");
                }
                else
                {
                    SynString = "[HOME_PHONE]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.HOME_PHONE", strValue, ActCommmon.FieldType.String);
                }

                strValue = rCard.GetFieldString(WCFieldID.Mobile1);
                if (rCard.Phone.IsFull && string.IsNullOrEmpty(strValue))
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "Act.SetContactByCardPhone is full && Mobile1 is not exist");
                }
                else
                {
                    SynString = "[MOBILE_PHONE]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.MOBILE_PHONE", strValue, ActCommmon.FieldType.String);
                }
                //FAX
                strValue = rCard.GetFieldString(WCFieldID.Office_FAX1);
                if (rCard.Phone.IsFull && string.IsNullOrEmpty(strValue))
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "Act.SetContactByCardPhone is full && Mobile1 is not exist");
                }
                else
                {
                    SynString = "[FAX_PHONE]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.FAX_PHONE", strValue, ActCommmon.FieldType.String);
                }

                //Pager
                strValue = rCard.GetFieldString(WCFieldID.Pager1);
                if (rCard.Phone.IsFull && string.IsNullOrEmpty(strValue))
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "Act.SetContactByCardPhone is full && Mobile1 is not exist");
                }
                else
                {
                    SynString = "[PAGER_PHONE]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.PAGER_PHONE", strValue, ActCommmon.FieldType.String);
                }

                //OTHER
                strValue = rCard.GetFieldString(WCFieldID.Other_TEL1);
                if (rCard.Phone.IsFull && string.IsNullOrEmpty(strValue))
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "Act.SetContactByCardPhone is full && Other_TEL1 is not exist");
                }
                else
                {
                    SynString = "[ALTERNATE_PHONE]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.ALTERNATE_PHONE", strValue, ActCommmon.FieldType.String);
                }


                //Address
                WSField CurrField = rCard.Field(WCFieldID.Office_Address1);
                // Three cases: collection full and no business address, so the Act fields are left
                // untouched; address present with bin info, so its five parts are copied; anything
                // else clears the five Act parts.
                if (rCard.Address.IsFull && CurrField == null)
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "Act.SetContactByCardAddress1 is full&& Office_Address1 is not exist");
                }
                else if (CurrField != null && CurrField.GetBinInfo() != null)
                {
                    SynString = "[BUSINESS_COUNTRYNAME]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME", CurrField.GetBinInfo().country, ActCommmon.FieldType.String);
                    SynString = "[BUSINESS_CITY]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.BUSINESS_CITY", CurrField.GetBinInfo().city, ActCommmon.FieldType.String);
                    SynString = "[BUSINESS_STATE]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.BUSINESS_STATE", CurrField.GetBinInfo().state, ActCommmon.FieldType.String);
                    SynString = "[BUSINESS_POSTALCODE]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.BUSINESS_POSTALCODE", CurrField.GetBinInfo().zip, ActCommmon.FieldType.String);
                    SynString = "[BUSINESS_LINE1]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.BUSINESS_LINE1", CurrField.GetBinInfo().Street, ActCommmon.FieldType.String);
                }
                else
                {
                    // No usable business address on the card: each of the five Act parts is set to
                    // an empty string.
                    SynString = "[BUSINESS_COUNTRYNAME]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME", "", ActCommmon.FieldType.String);
                    SynString = "[BUSINESS_CITY]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.BUSINESS_CITY", "", ActCommmon.FieldType.String);
                    SynString = "[BUSINESS_STATE]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.BUSINESS_STATE", "", ActCommmon.FieldType.String);
                    SynString = "[BUSINESS_POSTALCODE]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.BUSINESS_POSTALCODE", "", ActCommmon.FieldType.String);
                    SynString = "[BUSINESS_LINE1]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.BUSINESS_LINE1", "", ActCommmon.FieldType.String);
                }

                CurrField = rCard.Field(WCFieldID.Home_Address1);

                // Same three cases for the home address and its HOME_ columns.
                if (rCard.Address.IsFull && CurrField == null)
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "Act.SetContactByCardAddress1 is full&& Home_Address1 is not exist");
                }
                else if (CurrField != null && CurrField.GetBinInfo() != null)
                {
                    SynString = "[HOME_COUNTRYNAME]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.HOME_COUNTRYNAME", CurrField.GetBinInfo().country, ActCommmon.FieldType.String);
                    SynString = "[HOME_CITY]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.HOME_CITY", CurrField.GetBinInfo().city, ActCommmon.FieldType.String);
                    SynString = "[HOME_STATE]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.HOME_STATE", CurrField.GetBinInfo().state, ActCommmon.FieldType.String);
                    SynString = "[HOME_POSTALCODE]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.HOME_POSTALCODE", CurrField.GetBinInfo().zip, ActCommmon.FieldType.String);
                    SynString = "[HOME_LINE1]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.HOME_LINE1", CurrField.GetBinInfo().Street, ActCommmon.FieldType.String);
                }
                else
                {
                    SynString = "[HOME_COUNTRYNAME]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.HOME_COUNTRYNAME", "", ActCommmon.FieldType.String);
                    SynString = "[HOME_CITY]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.HOME_CITY", "", ActCommmon.FieldType.String);
                    SynString = "[HOME_STATE]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.HOME_STATE", "", ActCommmon.FieldType.String);
                    SynString = "[HOME_POSTALCODE]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.HOME_POSTALCODE", "", ActCommmon.FieldType.String);
                    SynString = "[HOME_LINE1]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.HOME_LINE1", "", ActCommmon.FieldType.String);
                }

                //Email
                strValue = rCard.GetFieldString(WCFieldID.Office_Email1);
                // Email, web address and instant message ID below follow the same IsFull rule,
                // each checked against its own card collection.
                if (rCard.EMail.IsFull && string.IsNullOrEmpty(strValue))
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "Act.SetContactByCardEMail is full && Office_Email1 is not exist");
                }
                else
                {
                    SynString = "[BUSINESS_EMAIL]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.BUSINESS_EMAIL", strValue, ActCommmon.FieldType.String);
                }
                strValue = rCard.GetFieldString(WCFieldID.Home_Email1);
                if (rCard.EMail.IsFull && string.IsNullOrEmpty(strValue))
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "Act.SetContactByCardEMail is full && Home_Email1 is not exist");
                }
                else
                {
                    SynString = "[PERSONAL_EMAIL]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.PERSONAL_EMAIL", strValue, ActCommmon.FieldType.String);
                }

                //WEB
                strValue = rCard.GetFieldString(WCFieldID.Office_Web1);
                if (rCard.Web.IsFull && string.IsNullOrEmpty(strValue))
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "Act.SetContactByCardWeb is full && Office_Web1 is not exist");
                }
                else
                {
                    SynString = "[CONTACTWEBADDRESS]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.CONTACTWEBADDRESS", strValue, ActCommmon.FieldType.String);
                }

                //IM
                strValue = rCard.GetFieldString(WCFieldID.Skype1);
                if (rCard.Ims.IsFull && string.IsNullOrEmpty(strValue))
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "Act.SetContactByCardIm is full && Skype1 is not exist");
                }
                else
                {
                    SynString = "[INSTANTMSGID]";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.INSTANTMSGID", strValue, ActCommmon.FieldType.String);
                }

                //Birthday
                CurrField = rCard.GetField(WCFieldID.Birthday);

                // Birthday follows the IsFull rule as well, but on a missing field rather than an
                // empty string: no field and a full collection leaves Act alone, a present field
                // is written, and no field otherwise clears the Act birthday.
                if (rCard.Date.IsFull && CurrField == null)
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "Act.SetContactByCardDate is full && Birthday1 is not exist");
                }
                else if (CurrField != null)
                {
                    SynString = "[BIRTHDATE]";
                    // A returned value equal to new DateTime() is turned into null by
                    // UpdateFieldValue and clears the Act field, like the branch below.
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.BIRTHDATE", CurrField.ToDateTimeValue(), ActCommmon.FieldType.DateTime);
                }
                else
                {
                    SynString = "[BIRTHDATE]";
                    // When this parses to 0001-01-01, which equals new DateTime(),
                    // UpdateFieldValue turns it into null and the Act birthday is cleared.
                    string strDateTime = "0001/01/01";
                    UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.BIRTHDATE", Convert.ToDateTime(strDateTime), ActCommmon.FieldType.DateTime);
                }

                //User Define
                SynString = "[USER1]";
                // The ten custom fields are written without any IsFull check, so an empty card
                // value always overwrites the Act value.
                UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.USER1", rCard.GetFieldString(WCFieldID.User_Custom_Content1), ActCommmon.FieldType.String);
                SynString = "[USER2]";
                UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.USER2", rCard.GetFieldString(WCFieldID.User_Custom_Content2), ActCommmon.FieldType.String);
                SynString = "[USER3]";
                UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.USER3", rCard.GetFieldString(WCFieldID.User_Custom_Content3), ActCommmon.FieldType.String);
                SynString = "[USER4]";
                UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.USER4", rCard.GetFieldString(WCFieldID.User_Custom_Content4), ActCommmon.FieldType.String);
                SynString = "[USER5]";
                UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.USER5", rCard.GetFieldString(WCFieldID.User_Custom_Content5), ActCommmon.FieldType.String);
                SynString = "[USER6]";
                UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.USER6", rCard.GetFieldString(WCFieldID.User_Custom_Content6), ActCommmon.FieldType.String);
                SynString = "[USER7]";
                UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.USER7", rCard.GetFieldString(WCFieldID.User_Custom_Content7), ActCommmon.FieldType.String);
                SynString = "[USER8]";
                UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.USER8", rCard.GetFieldString(WCFieldID.User_Custom_Content8), ActCommmon.FieldType.String);
                SynString = "[USER9]";
                UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.USER9", rCard.GetFieldString(WCFieldID.User_Custom_Content9), ActCommmon.FieldType.String);
                SynString = "[USER10]";
                UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.USER10", rCard.GetFieldString(WCFieldID.User_Custom_Content10), ActCommmon.FieldType.String);

                SynString = "[USER10]";
                UpdateFieldValue(ref SeletedContact, "TBL_CONTACT.USER10", rCard.GetFieldString(WCFieldID.User_Custom_Content10), ActCommmon.FieldType.String);

                // Fetched before the new note is created below, so the new note is not in this
                // list and the later image loop cannot delete it.
                NoteList notelist = m_ActFramework.Notes.GetNotes(null, SeletedContact);
                using RichTextBox rtfNote = new RichTextBox();
                //Note
                for (int i = 0; i < notelist.Count; i++)
                {
                    // Each existing note starting with [WorldCard_Note] is deleted, so after the
                    // call the contact holds at most the one tagged text note created below.
                    if (!String.IsNullOrEmpty(notelist[i].NoteText))
                    {
                        rtfNote.Rtf = notelist[i].NoteText;
                        if (rtfNote.Text.IndexOf("[WorldCard_Note]", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            m_ActFramework.Notes.DeleteNote(notelist[i]);
                        }
                    }
                }

                // One note type and time stamp are shared by all notes created in this call.
                NoteType noteType = new NoteType(SystemNoteType.Note);
                DateTime currentTime = DateTime.Now;
                string strWCNote = rCard.GetFieldString(WCFieldID.Note);
                // A null or empty card note creates nothing, which after the deletions above
                // leaves the contact with no tagged text note.
                if (strWCNote != null && !string.IsNullOrEmpty(strWCNote))
                {
                    //Note
                    rtfNote.Text = "[WorldCard_Note]" + rCard.GetFieldString(WCFieldID.Note);
                    // Setting Text and then reading Rtf turns the tag plus text into RTF, the form
                    // the reading loops in GetContactByCard convert back.
                    m_ActFramework.Notes.CreateNote(noteType, rtfNote.Rtf, currentTime, false, SeletedContact).Update();
                }

                // With IsKeepImg the image notes are replaced: old tagged ones are deleted, then a
                // new one is created for each card image file that exists on disk. Without it, the
                // image notes are left as they are.
                if (IsKeepImg)
                {
                    for (int i = 0; i < notelist.Count; i++)
                    {
                        if (!String.IsNullOrEmpty(notelist[i].NoteText))
                        {
                            rtfNote.Rtf = notelist[i].NoteText;
                            if (rtfNote.Text.IndexOf("[WorldCard_Logo]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                m_ActFramework.Notes.DeleteNote(notelist[i]);

                            }
                            else if (rtfNote.Text.IndexOf("[WorldCard_FrontImage]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                m_ActFramework.Notes.DeleteNote(notelist[i]);
                            }
                            else if (rtfNote.Text.IndexOf("[WorldCard_BackImage]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                m_ActFramework.Notes.DeleteNote(notelist[i]);
                            }
                        }
                    }

                    // A missing file, or a null path, for which File.Exists returns false, skips
                    // that slot, so after the deletions the contact has no note for it.
                    bool bLogo = System.IO.File.Exists(rCard.Logo);
                    bool bFront = System.IO.File.Exists(rCard.Front_Pic);
                    bool bBack = System.IO.File.Exists(rCard.Back_Pic);

                    if (bLogo)
                    {
                        // Logo
                        rtfNote.Text = "[WorldCard_Logo]";
                        Note note = m_ActFramework.Notes.CreateNote(noteType, rtfNote.Rtf, currentTime, false, SeletedContact);
                        // The card's image file is attached to the new note, and DisplayName gets
                        // a fixed name per slot before Update saves the note.
                        note.Attachment = m_ActFramework.SupplementalFileManager.CreateAttachment(AttachmentMate.Note, rCard.Logo, "0", false);
                        note.Attachment.DisplayName = "WorldCard_Logo.jpg";
                        note.Update();
                    }

                    if (bFront)
                    {
                        //frontimage
                        rtfNote.Text = "[WorldCard_FrontImage]";
                        Note note = m_ActFramework.Notes.CreateNote(noteType, rtfNote.Rtf, currentTime, false, SeletedContact);
                        note.Attachment = m_ActFramework.SupplementalFileManager.CreateAttachment(AttachmentMate.Note, rCard.Front_Pic, "0", false);
                        note.Attachment.DisplayName = "WorldCard_FrontImage.jpg";
                        note.Update();
                    }
                    if (bBack)
                    {
                        //BackImage
                        rtfNote.Text = "[WorldCard_BackImage]";
                        Note note = m_ActFramework.Notes.CreateNote(noteType, rtfNote.Rtf, currentTime, false, SeletedContact);
                        note.Attachment = m_ActFramework.SupplementalFileManager.CreateAttachment(AttachmentMate.Note, rCard.Back_Pic, "0", false);
                        note.Attachment.DisplayName = "WorldCard_BackImage.jpg";
                        note.Update();
                    }

                }

                //Category
                if (rCard.Category.Count > 0)
                {
                    // Category handling runs only when the card has categories, and it only adds
                    // the contact to groups, never removing it from one.
                    ContactList scl = m_ActFramework.Contacts.GetContactAsContactList(SeletedContact);
                    SortCriteria[] criteria =
                    new SortCriteria[] {new SortCriteria(
                        m_ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.FULLNAME", true),
                        ListSortDirection.Ascending)};
                    // All groups are fetched once; groups created during the loop are not in this
                    // list, so two card categories with the same new name each create their own
                    // group.
                    GroupList grouplist = m_ActFramework.Groups.GetGroups(criteria);
                    bool isSame = false;
                    // In this tree mode a category is matched to a group by its own name; in the
                    // other mode by tv.GetRootCategoryName for the category's ID.
                    if (WSBSystem.WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate)
                    {
                        for (int i = 0; i < rCard.Category.Count; i++)
                        {
                            // Unfiled categories never become groups.
                            if (!WCSpecCategory.IsUnFiled(rCard.Category[i].ID))
                            {
                                for (int j = 0; j < grouplist.Count; j++)
                                {
                                    // CompareTo is culture-sensitive and case-sensitive. Every
                                    // group with an equal name gets the contact appended, so
                                    // duplicate group names each receive it.
                                    if (rCard.Category[i].Name.CompareTo(grouplist[j].Name) == 0)
                                    {
                                        isSame = true;
                                        grouplist[j].AppendStaticContacts(scl);
                                        grouplist[j].Update();
                                    }
                                }

                                // No group matched, so a new group holding only this contact is
                                // created; isSame is then reset for the next category.
                                if (!isSame)
                                {
                                    Group groupNew = m_ActFramework.Groups.CreateGroup();
                                    groupNew.Name = rCard.Category[i].Name;
                                    groupNew.SetStaticContacts(scl);
                                    groupNew.Update();
                                }
                                isSame = false;
                            }
                        }
                    }
                    else
                    {
                        WCTreeView tv = null;
                        // GetDBTree fills tv through an out parameter; a null tree skips the whole
                        // category step for this mode.
                        WSBSystem.WSSystem.GetSystem().GetDB().GetDBTree(WSBSystem.WSSystem.GetSystem().GetCurrProject().DBID, (int)WSBSystem.WSSystem.GetSystem().GetDefaultLabel(), out tv);
                        if (tv != null)
                        {
                            for (int i = 0; i < rCard.Category.Count; i++)
                            {
                                if (!WCSpecCategory.IsUnFiled(rCard.Category[i].ID))
                                {
                                    for (int j = 0; j < grouplist.Count; j++)
                                    {
                                        // Here the name compared with each group is the root
                                        // category name returned for the category's ID, not the
                                        // category's own name.
                                        if (tv.GetRootCategoryName(rCard.Category[i].ID).CompareTo(grouplist[j].Name) == 0)
                                        {
                                            isSame = true;
                                            grouplist[j].AppendStaticContacts(scl);
                                            grouplist[j].Update();
                                        }
                                    }

                                    if (!isSame)
                                    {
                                        Group groupNew = m_ActFramework.Groups.CreateGroup();
                                        groupNew.Name = tv.GetRootCategoryName(rCard.Category[i].ID);
                                        groupNew.SetStaticContacts(scl);
                                        groupNew.Update();
                                    }
                                    isSame = false;
                                }
                            }
                        }
                    }


                }

                // A final Update after all field, note and group work; LastModified read after it
                // is returned as UpdateTime and logged.
                SeletedContact.Update();
                UpdateTime = SeletedContact.LastModified;
                WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "ActImp.SetContactByCard  ID:" + strID + ",Time:" + UpdateTime.ToString());
                return true;
            }
            catch (Exception e)
            {
                // rCard.BackName names the contact in the message, and SynString names the field
                // being written when the exception was thrown, or is empty if it came before the
                // first write.
                SyncACTException(ref ErrorMsg, rCard.BackName, SynString, e.Message, "ACT16");
                return false;
            }
        }

        private void SyncACTException(ref string ErrorMsg, string BackName, string StrFieldName, string exMessage, string strActVersion)
        {
            // Builds two messages from the same four values: a localized one appended to the
            // caller's ErrorMsg, and one from the fixed format below that is only logged.
            string rtnErrorMsg = "";
            string strMsg = "聯絡人[{0}] 的欄位 {1} 資料有誤，[{2}]回傳的訊息：" + Environment.NewLine + "{3}。";
            string strErrorMsgft = ACTErrorMsg();
            // Brackets are stripped for the caller's message, so "[BUSINESS_CITY]" becomes
            // "BUSINESS_CITY", while the logged message keeps them. ErrorMsg is appended to, so a
            // caller reusing it across contacts collects one block per failure.
            ErrorMsg = ErrorMsg + string.Format(strErrorMsgft, BackName, StrFieldName.Replace("[", string.Empty).Replace("]", string.Empty), strActVersion, exMessage) + Environment.NewLine;
            rtnErrorMsg = rtnErrorMsg + string.Format(strMsg, BackName, StrFieldName, strActVersion, exMessage) + Environment.NewLine;
            WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV16.SetContactByCard(Exception) : ErrorMsgft" + strErrorMsgft);
            WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV16.SetContactByCard(Exception) : " + exMessage);
            WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV16.SetContactByCard(Exception) ErrorMsg :" + rtnErrorMsg);
        }

        private WSSystem GetSystem() { return WSSystem.GetSystem(); }
        /// <summary>
        /// Looks up a UI string by ID in the WSBCARDFIELD.MLG table, returning an empty string when
        /// no system object exists.
        /// </summary>
        private string GetString(MLG_WSBCARDFIELD.strID sID)
        {
            if (GetSystem() != null)
                return WSBSystem.WSSystem.GetSystem().GetUIString("WSBCARDFIELD.MLG", (int)sID);
            else
                return "";
        }

        /// <summary>
        /// Returns a composite format string, not a finished message: four labeled lines with {0}
        /// contact, {1} field, {2} version and {3} error text, then a divider line. With the label
        /// "Contact" the first line reads "[Contact]:{0}".
        /// </summary>
        public string ACTErrorMsg()
        {
            string strLine = "______________________________________________________________________________";

            return AddBrackets(GetString(MLG_WSBCARDFIELD.strID.ID_CONTACT)) + "{0}" + Environment.NewLine +
            AddBrackets(GetString(MLG_WSBCARDFIELD.strID.ID_FIELD_NAME)) + "{1}" + Environment.NewLine + AddBrackets(GetString(MLG_WSBCARDFIELD.strID.ID_VERSION)) + "{2}" + Environment.NewLine +
            AddBrackets(GetString(MLG_WSBCARDFIELD.strID.ID_ERROR_MSG)) + "{3}。" + Environment.NewLine + strLine + Environment.NewLine;
        }

        private string AddBrackets(string strLanguage)
        {
            // For example, "Field" becomes "[Field]:", and an empty label gives "[]:".
            return string.Format("[{0}]:", strLanguage);
        }

        /// <summary>
        /// 建立聯絡人
        /// </summary>
        /// <param name="strTempID"></param>
        /// <returns></returns>
        public bool CreateContact(out string strTempID)
        {
            try
            {
                // The ID is read from the new object before Update and is the GUID text that
                // GetContactByID later parses. On any failure strTempID is null.
                strTempID = null;
                Contact newContact = m_ActFramework.Contacts.CreateContact();
                strTempID = newContact.ID.ToString();
                newContact.Update();
                return true;
            }
            catch (Exception e)
            {
                WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "ActImp.CreateContact" + e.Message);
                strTempID = null;
                return false;
            }
        }


        public ActCommmon.eStatusMsg DeleteContact(string strID)
        {
            try
            {
                // A malformed ID, or no contact for the ID, ends in the catch with Other_Error.
                Contact SeletedContact = GetContactByID(strID);

                // Only records whose ContactType is Contact are deleted; any other type is
                // reported as InsufficientPermissions and left in place.
                if (SeletedContact.ContactType == ContactType.Contact)
                {
                    m_ActFramework.Contacts.DeleteContact(SeletedContact);
                    return ActCommmon.eStatusMsg.Success;
                }
                else
                {
                    return ActCommmon.eStatusMsg.InsufficientPermissions;
                }
            }
            catch (Exception e)
            {
                WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "ActImp.DeleteContact" + e.Message);
                return ActCommmon.eStatusMsg.Other_Error;
            }
        }
    }
}
