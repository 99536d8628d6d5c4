/*
 * Connects a card-sync program to a contact database through the Act framework SDK and converts
 * contacts to and from the program's WSCard records. The constructor hooks assembly resolution so
 * the SDK loads from a folder beside the program; Init must then create the framework before the
 * sign-in, contact, note and group members can be used. After SignIn, GetContactCount takes a
 * snapshot of all contacts, which GetContactIDByIndex walks by position to hand out IDs and edit
 * times. GetContactByCard and SetContactByCard copy field values, card notes, images and
 * categories in opposite directions. Card notes and images are stored as contact notes whose plain
 * text starts with a bracketed marker.
 */
using System;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;

using Microsoft.Win32;

using Act.Framework.Contacts;
using Act.Framework.Groups;
using Act.Framework.SupplementalFiles;
using Act.Framework.Notes;

using Act.Shared.Collections;
using MiriVio;

using Act.Framework;

using WSBSystem;


namespace WSBActV18
{
    public class WsbActImp
    {
        /// <summary>
        /// Created by Init. The sign-in, contact, note and group members all dereference it, so
        /// they fail until Init has returned Success.
        /// </summary>
        private ActFramework m_ActFramework;
        /// <summary>
        /// Snapshot of every contact, filled by GetContactCount and read by position in
        /// GetContactIDByIndex. It stays null until GetContactCount succeeds, and contacts added
        /// later are not in it until GetContactCount runs again.
        /// </summary>
        private ContactList m_AllContacts;
        /// <summary>
        /// Database file path stored by a successful SignIn. GetContactByCard only looks for image
        /// attachments when this is non-empty, so before sign-in every card image is cleared
        /// instead.
        /// </summary>
        private string m_DBPath = "";

        /// <summary>
        /// Folder that CurrentDomain_AssemblyResolve loads the SDK assemblies from.
        /// </summary>
        private string m_LibPath;
        public WsbActImp()
        {
            // The plain concatenation relies on the base directory ending in a separator: a base
            // of C:\App\ gives C:\App\ActLib\SDK_18.
            string curPath = System.AppDomain.CurrentDomain.BaseDirectory;
            m_LibPath = curPath + @"ActLib\SDK_18";
            // The handler is registered on the process-wide application domain and never removed,
            // so each new instance adds one more registration. It must be in place before Init
            // constructs the framework, because that is when the SDK assemblies are first
            // requested.
            System.AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }

        /// <summary>
        /// The runtime calls this only when it cannot find an assembly itself. The requested
        /// display name is matched against a fixed set of SDK assembly name prefixes, and a
        /// matching name is mapped to the file of that name in m_LibPath.
        /// </summary>
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            string assemblyFullName = args.Name;
            string strTrueDLLPath = "";
            // Every request is logged with its full name, including requests this handler does not
            // serve.
            WSSystem.GetSystem().WriteLog("ActTest18", WSBUtility.LOG_LEVEL.ERROR, "1 : " + assemblyFullName);
            //ACT.Framework.dll 
            if (assemblyFullName.StartsWith("Act.Framework,"))
            {
                // A display name has the form "Act.Framework, Version=..., Culture=...,
                // PublicKeyToken=...". The trailing comma in the prefix keeps a longer name such
                // as Act.Framework.Something from matching this branch.
                strTrueDLLPath = Path.Combine(m_LibPath, "Act.Framework.dll");
            }
            // ACT.Shared.Collections.dll
            else if (assemblyFullName.StartsWith("Act.Shared.Collections,"))
            {
                strTrueDLLPath = Path.Combine(m_LibPath, "Act.Shared.Collections.dll");
            }
            // ACT.Shared.Diagnostics.dll
            else if (assemblyFullName.StartsWith("Act.Shared.Diagnostics,"))
            {
                strTrueDLLPath = Path.Combine(m_LibPath, "Act.Shared.Diagnostics.dll");
            }
            // ACT.Shared.Windows.Forms.dll
            else if (assemblyFullName.StartsWith("Act.Shared.Windows.Forms,"))
            {
                strTrueDLLPath = Path.Combine(m_LibPath, "Act.Shared.Windows.Forms.dll");
            }
            // ACT.Shared.Licensing.dll
            else if (assemblyFullName.StartsWith("Act.Shared.Licensing,"))
            {
                strTrueDLLPath = Path.Combine(m_LibPath, "Act.Shared.Licensing.dll");
            }
            // ACT.Shared.Utilities.dll
            else if (assemblyFullName.StartsWith("Act.Shared.Utilities,"))
            {
                strTrueDLLPath = Path.Combine(m_LibPath, "Act.Shared.Utilities.dll");
            }
            // ACT.Shared.Config
            else if (assemblyFullName.StartsWith("Act.Shared.Config"))
            {
                strTrueDLLPath = Path.Combine(m_LibPath, "Act.Shared.Config.dll");
            }

            // An empty path means the name matched none of the prefixes. Control then falls
            // through to return null.
            if (!string.IsNullOrEmpty(strTrueDLLPath))
            {
                try
                {
                    // LoadFrom throws if the file is missing or is not a valid assembly. The empty
                    // catch turns any such failure into the null return below.
                    Assembly assemblyResult = Assembly.LoadFrom(strTrueDLLPath);

                    if (assemblyResult != null)
                        return assemblyResult;
                }
                catch (Exception)
                {

                }
            }

            // Null tells the runtime this handler could not supply the assembly. Other handlers
            // may still try, and otherwise the original load fails.
            return null;
        }

        /// <summary>
        /// Thin wrapper over the shared singleton. GetString uses it to test whether the system
        /// object exists before asking it for a string.
        /// </summary>
        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        ///=====	規劃層：讀取和寫入聯絡人的介面  ======
        /// <summary>
        /// 同名字串為 WSBActV18
        /// </summary>
        /// <returns></returns>
        public WSBSystem.ActCommmon.eStatusMsg Init()
        {
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.Init : Step 1");
            try
            {
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.Init : Step 2");
                // Constructing the framework is the first use of the SDK types, so this is where
                // the resolver's folder must hold the assemblies. Any exception here, including a
                // failed assembly load, is reported as AP_NotFound rather than rethrown.
                m_ActFramework = new ActFramework();
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.Init : Step 3");
                return WSBSystem.ActCommmon.eStatusMsg.Success;
            }
            catch (Exception ex)
            {
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.ERROR, "WSBActV18.Init(Exception)" + ex.Message);
                return WSBSystem.ActCommmon.eStatusMsg.AP_NotFound;
            }
        }
        /// <summary>
        /// 兩個名稱相同，功能不相同。一個是由 ACT 取得登入資訊 ( WSBActV18 )
        /// </summary>
        /// <param name="UserName"></param>
        /// <param name="DBPath"></param>
        /// <returns></returns>
        public bool GetSignInInfo(out string UserName, out string DBPath)
        {
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetSignInInfo : Step 1");
            // Both outputs are cleared first, so every early false return leaves them empty. The
            // exception path is the one exception to this, noted below.
            UserName = "";
            DBPath = "";
            try
            {
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetSignInInfo : Step 2");
                using RegistryKey softwareKey = Registry.CurrentUser.OpenSubKey("Software");
                // Reads under the current user's Software key. OpenSubKey returns null when a key
                // is absent, which is turned into false rather than an exception.
                if (softwareKey == null)
                    return false;

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetSignInInfo : Step 3");
                using RegistryKey actKey = softwareKey.OpenSubKey("ACT");
                if (actKey == null)
                    return false;

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetSignInInfo : Step 4");
                // GetValue returns null for a missing value, and ToString on that null throws. The
                // catch below then turns it into false.
                DBPath = actKey.GetValue("LastDBFileUsed").ToString();
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetSignInInfo : Step 5 -DBPath : " + DBPath);
                
                // If LastDBFileUsed exists but LastUser does not, the throw happens here. DBPath
                // has already been filled, so the caller gets a non-empty path together with a
                // false result.
                UserName = actKey.GetValue("LastUser").ToString();
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetSignInInfo : Step 6 - UserName : " + UserName);
                return true;
            }
            catch (System.Exception ex)
            {
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.ERROR, "WSBActV18.GetSignInInfo" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// strKey is the database file path, and it is passed to LogOn. None of the three ref
        /// parameters is assigned in the method, so callers get them back unchanged.
        /// </summary>
        public WSBSystem.ActCommmon.eStatusMsg SignIn(ref string strKey, ref string UserName, ref string PassWord)
        {
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SignIn : Step 1");
            try
            {
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SignIn : Step 2");
                // The file check runs before any framework call. A wrong path is therefore
                // reported as Path_Not_Found without attempting a logon or disturbing an open
                // session.
                if (!File.Exists(strKey))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SignIn : Step 3 - strKey is not exist");
                    return WSBSystem.ActCommmon.eStatusMsg.Path_Not_Found;
                }

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SignIn : Step 4");
                // Any open session is closed first, even when the same database is opened again,
                // so LogOn always starts from a logged-off framework.
                if (this.m_ActFramework.IsLoggedOn)
                {
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SignIn : Step 5 - m_ActFramework.IsLoggedOn == true");
                    this.m_ActFramework.LogOff();
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SignIn : Step 6 - LogOff");
                }

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SignIn : Step 7");
                // LogOn reports failure by throwing. Control then jumps to the catch and skips
                // storing m_DBPath.
                m_ActFramework.LogOn(strKey, UserName, PassWord);

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SignIn : Step 8");
                // Stored only after LogOn returns normally, so a failed sign-in leaves the
                // previous path in place.
                m_DBPath = strKey;
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SignIn : Step 9");
                return WSBSystem.ActCommmon.eStatusMsg.Success;
            }
            catch (System.Exception ex)
            {
                // Wrong credentials are told apart by searching the whole exception text,
                // including inner exceptions and stack, for a fixed phrase, ignoring case. Every
                // other failure becomes Other_Error, including a null m_ActFramework when Init has
                // not run.
                if (ex.ToString().IndexOf("Log on information is incorrect", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.ERROR, "WSBActV18.SignIn (Wrong_ID_PW)" + ex.Message);
                    return WSBSystem.ActCommmon.eStatusMsg.Wrong_ID_PW;
                }
                else
                {
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.ERROR, "WSBActV18.SignIn(Other_Error)" + ex.Message);
                    return WSBSystem.ActCommmon.eStatusMsg.Other_Error;
                }
            }
        }
        /// <summary>
        /// The IsLoggedOn test sits outside the try, so calling this before Init has created the
        /// framework throws to the caller instead of returning false.
        /// </summary>
        public bool SignOff()
        {
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SignOff : Step 1");
            if (m_ActFramework.IsLoggedOn)
            {
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SignOff : Step 2");
                try
                {
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SignOff : Step 3");
                    m_ActFramework.LogOff();
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SignOff : Step 4");
                    return true;
                }
                catch (System.Exception ex)
                {
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.WARNING, "WSBActV18.SignOff" + ex.Message);
                    return false;
                }
            }
            else
            {
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SignOff : Step 5");
                // With no session there is nothing to close, and the call counts as a success.
                return true; // 未登入時也 return true
            }
        }
        public bool GetContactCount(out int out_Count)
        {
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactCount : Step 1");
            try
            {
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactCount : Step 2");
                // The null argument asks for all contacts, with no filter or ordering supplied.
                // Each call replaces the previous snapshot, so indexes handed out earlier refer to
                // the old list.
                m_AllContacts = m_ActFramework.Contacts.GetContacts(null);
                out_Count = 0;
                out_Count = m_AllContacts.Count;
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactCount : Step 3 - m_AllContacts.count " + out_Count.ToString());

                return true;
            }
            catch (System.Exception ex)
            {
                // -1 marks failure, which keeps it distinct from an empty database that returns
                // true with a count of 0.
                out_Count = -1;
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.ERROR, "WSBActV18.GetContactCount(Exception)" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 依索引碼查詢ACT聯絡人中指定之聯絡人ID，搭配 > MiriVio.WSField.SetValue(object)  
        /// </summary>
        /// <param name="index"></param>
        /// <param name="strID"></param>
        /// <param name="updatetime"></param>
        /// <returns></returns>
        public bool GetContactIDByIndex(int index, out string strID, out DateTime updatetime)
        {
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactIDByIndex : Step 1");
            // Defaults for the false path are an empty DateTime and a null ID.
            updatetime = new DateTime();
            strID = null;
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactIDByIndex : Step 2");
            // Valid indexes are 0 to Count-1. With 3 contacts, indexes 0, 1 and 2 succeed, while 3
            // and -1 return false. m_AllContacts must already be filled by GetContactCount,
            // because nothing here catches a null list.
            if (index < m_AllContacts.Count && index >= 0)
            {
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactIDByIndex : Step 3");
                // The contact's Guid is returned in the default Guid string form, which
                // GetContactByID parses back.
                strID = m_AllContacts[index].ID.ToString();
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactIDByIndex : Step 4 - strID : " + strID);
                // The contact's edit date serves as the update time. A null edit date comes back
                // as the default DateTime through FillFieldDate.
                updatetime = FillFieldDate(m_AllContacts[index], "TBL_CONTACT.EDITDATE");
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactIDByIndex  Step 5 - ID:" + strID + ",Time:" + updatetime.ToString());
                return true;
            }
            else
            {
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactIDByIndex : Step 6 - false");
                return false;
            }
        }

        /// <summary>
        /// 檢查欄位是否為READONLY欄位
        /// </summary>
        /// <param name="FieldName"></param>
        /// <returns></returns>
        private bool IsReadOnlyField(ref string FieldName)
        {
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.IsReadOnlyField : Step 1");
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.IsReadOnlyField : Step 2");
            // Looks up the descriptor by its table-qualified field name and reports only its
            // read-only flag. The ref parameter is never reassigned.
            ContactFieldDescriptor cfd = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.IsReadOnlyField : Step 3");
            return cfd.IsReadOnly;
        }


        /// <summary>
        /// 依指定之聯絡人ID，傳回聯絡人，被呼叫的函式有   
        ///                                             WSBActV18.GetContactByCard 
        ///                                             WSBActV18.SetContactByCard
        ///                                             WSBActV18.DeleteContact
        /// </summary>
        /// <param name="strID"></param>
        /// <returns></returns>
        private Contact GetContactByID(string strID)
        {
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByID : Step 1");
            // The Guid constructor throws FormatException for text that is not a Guid and
            // ArgumentNullException for null. None of this is caught here, so it surfaces in the
            // calling method's catch.
            Guid[] ids = new Guid[1];
            ids[0] = new Guid(strID);

            // The lookup is by a one-element ID array, so at most the one requested contact is
            // expected.
            ContactList ConList = m_ActFramework.Contacts.GetContactsByID(null, ids);

            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByID : Step 2");

            // No match gives null, and callers test for it. Otherwise the first entry is returned.
            if (ConList.Count < 1)
            {
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByID : Step 3 - null");
                return null;
            }
            else
            {
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByID : Step 4");
                return ConList[0];
            }
        }

        /// <summary>
        /// 依指定之聯絡人，傳回聯絡人的欄位資料
        /// </summary>
        /// <param name="CurrentContact"></param>
        /// <param name="FieldName"></param>
        /// <returns></returns>
        private object RetrieveFieldValue(Contact CurrentContact, string FieldName)
        {
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.RetrieveFieldValue(object) : Step 1");
            // Each call looks up the field descriptor by name again and reads the value for the
            // given contact. An unknown field name is left to the framework to handle.
            ContactFieldDescriptor cfd = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.RetrieveFieldValue(object) : Step 2");
            return cfd.GetValue(CurrentContact);
        }

        /// <summary>
        /// 依指定之聯絡人，傳回聯絡人的欄位資料，  
        ///                                             WSBActV18.GetContactByCard
        /// </summary>
        /// <param name="CurrentContact"></param>
        /// <param name="FieldName"></param>
        /// <returns></returns>
        private string FillFieldString(Contact CurrentContact, string FieldName)
        {
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.RetrieveFieldValue(string) : Step 1");
            string strReturnValue;
            object oValue = RetrieveFieldValue(CurrentContact, FieldName);
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.RetrieveFieldValue(string) : Step 2");
            // A null field value becomes an empty string. A non-null value of another type makes
            // this direct cast throw InvalidCastException, which ends in the caller's catch.
            strReturnValue = oValue == null ? string.Empty : (string)oValue;
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.RetrieveFieldValue(string) : Step 3");
            return strReturnValue;
        }

        /// <summary>
        /// 依指定之聯絡人，傳回聯絡人的欄位資料，  
        /// </summary>
        /// <param name="CurrentContact"></param>
        /// <param name="FieldName"></param>
        /// <returns></returns>
        private DateTime FillFieldDate(Contact CurrentContact, string FieldName)
        {
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.RetrieveFieldValue(DateTime) : Step 1");
            DateTime datReturnValue;
            object oValue = RetrieveFieldValue(CurrentContact, FieldName);
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.RetrieveFieldValue(DateTime) : Step 2");
            // A null date field becomes the default DateTime, 0001-01-01. A non-DateTime value
            // fails the unboxing cast and throws.
            datReturnValue = (oValue == null ? new DateTime() : (DateTime)oValue);
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.RetrieveFieldValue(DateTime) : Step 3");
            return datReturnValue;
        }

        /// <summary>
        /// 依指定之聯絡人ID，轉換成WSCard回傳  
        /// </summary>
        /// <param name="strID"></param>
        /// <param name="rCard"></param>
        /// <param name="IsKeepCategoryInfo"></param>
        /// <returns></returns>
        public bool GetContactByCard(string strID, ref WSCard rCard, bool IsKeepCategoryInfo)
        {
            // A null card is rejected before the try, so nothing is logged as an error for it.
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 1");
            if (rCard == null) return false;
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 2");
            Contact CurrentContact = null;
            try
            {
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 3");
                // An unknown ID returns false before the card is touched. A failure after this
                // point can leave the card partly overwritten, because the fields are written one
                // by one.
                CurrentContact = GetContactByID(strID);
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 4");
                if (CurrentContact == null) return false;

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 5");
                // The name and organization sections are written at slot 0, so an empty section
                // first gets one blank entry.
                if (rCard.Name.Count == 0) rCard.Name.AddEmpty();

                rCard.Name[0].FirstName = FillFieldString(CurrentContact, "TBL_CONTACT.FIRSTNAME");
                rCard.Name[0].MiddleName = FillFieldString(CurrentContact, "TBL_CONTACT.MIDDLENAME");
                rCard.Name[0].LastName = FillFieldString(CurrentContact, "TBL_CONTACT.LASTNAME");

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 6");
                if (rCard.Organization.Count == 0)
                {
                    rCard.Organization.AddEmpty();
                }
                // Company comes from the contact's own property rather than from a field
                // descriptor like the other values.
                rCard.Organization[0].Company = CurrentContact.Company;
                rCard.Organization[0].Department = FillFieldString(CurrentContact, "TBL_CONTACT.DEPARTMENT");
                rCard.Organization[0].Position = FillFieldString(CurrentContact, "TBL_CONTACT.JOBTITLE");
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 7 - rCard.Organization[0].Company" + rCard.Organization[0].Company);

                // Each phone kind maps to one fixed card slot. An empty contact field writes an
                // empty string into the card.
                rCard.SetFieldString(WCFieldID.Office_TEL1, this.FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_PHONE"));
                rCard.SetFieldString(WCFieldID.Home_TEL1, this.FillFieldString(CurrentContact, "TBL_CONTACT.HOME_PHONE"));
                rCard.SetFieldString(WCFieldID.Mobile1, this.FillFieldString(CurrentContact, "TBL_CONTACT.MOBILE_PHONE"));
                rCard.SetFieldString(WCFieldID.Office_FAX1, this.FillFieldString(CurrentContact, "TBL_CONTACT.FAX_PHONE"));
                rCard.SetFieldString(WCFieldID.Pager1, this.FillFieldString(CurrentContact, "TBL_CONTACT.PAGER_PHONE"));
                rCard.SetFieldString(WCFieldID.Other_TEL1, this.FillFieldString(CurrentContact, "TBL_CONTACT.ALTERNATE_PHONE"));

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 8");

                //修正狀況：比對軟體製造出欄位[office Address1]無法比對之問題
                WSField fdAddress = null;
                // The card's existing office address field is reused if present, otherwise a new
                // one is built. In both cases it is only filled and stored back when it carries
                // address info from GetBinInfo.
                fdAddress = rCard.GetField(WCFieldID.Office_Address1);
                if (fdAddress == null)
                {
                    fdAddress = new WSField(WCFieldID.Office_Address1);
                }

                if (fdAddress.GetBinInfo() != null)
                {
                    WXAddressObject addrInfo = fdAddress.GetBinInfo();
                    // The address character set follows the product's UI language, not the
                    // contact's data.
                    addrInfo.RegCharSet = WSKernel.UICharsetToRegCharset(WSSystem.GetSystem().GetProduct().UILanguage);
                    addrInfo.country = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME");
                    addrInfo.city = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_CITY");
                    addrInfo.state = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_STATE");
                    addrInfo.zip = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_POSTALCODE");
                    addrInfo.Street = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_LINE1");
                    // CheckAddrFmt runs after all five parts are set and before SetField stores
                    // the field on the card.
                    addrInfo.CheckAddrFmt();
                    rCard.SetField(ref fdAddress);
                }


                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 9");

                //修正狀況：比對軟體製造出欄位[home Address1]無法比對之問題
                fdAddress = rCard.GetField(WCFieldID.Home_Address1);
                if (fdAddress == null)
                {
                    fdAddress = new WSField(WCFieldID.Home_Address1);
                }

                if (fdAddress.GetBinInfo() != null)
                {
                    WXAddressObject addrInfo = fdAddress.GetBinInfo();
                    addrInfo.RegCharSet = WSKernel.UICharsetToRegCharset(WSSystem.GetSystem().GetProduct().UILanguage);
                    addrInfo.country = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_COUNTRYNAME");
                    addrInfo.city = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_CITY");
                    addrInfo.state = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_STATE");
                    addrInfo.zip = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_POSTALCODE");
                    addrInfo.Street = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_LINE1");
                    addrInfo.CheckAddrFmt();
                    rCard.SetField(ref fdAddress);
                }

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 10");
                rCard.SetFieldString(WCFieldID.Office_Email1, FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_EMAIL"));
                rCard.SetFieldString(WCFieldID.Home_Email1, FillFieldString(CurrentContact, "TBL_CONTACT.PERSONAL_EMAIL"));
                rCard.SetFieldString(WCFieldID.Office_Web1, FillFieldString(CurrentContact, "TBL_CONTACT.CONTACTWEBADDRESS"));
                rCard.SetFieldString(WCFieldID.Skype1, FillFieldString(CurrentContact, "TBL_CONTACT.INSTANTMSGID"));

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 11");
                // A null birth date arrives as 0001-01-01 through FillFieldDate.
                DateTime birthday = this.FillFieldDate(CurrentContact, "TBL_CONTACT.BIRTHDATE");    //　生日

                //將0001/01/01設為空白狀態
                if (birthday.Year >= 4000 || (birthday.Year == 1 && birthday.Month == 1 && birthday.Day == 1))
                {
                    // Both 0001-01-01 and any year of 4000 or later are treated as no birthday.
                    // For example, an empty BIRTHDATE yields 0001-01-01 and removes the card's
                    // birthday field rather than storing that date.
                    rCard.RemoveFieldByFieldID(WCFieldID.Birthday);
                } 
                else
                {
                    // The fdAddress variable is reused here to hold the birthday field. An
                    // existing field is updated in place, and only a missing one is created and
                    // added with SetField.
                    fdAddress = rCard.GetField(WCFieldID.Birthday);
                    if (fdAddress != null)
                    {
                        fdAddress.SetValue(birthday);
                    }
                    else
                    {
                        fdAddress = new WSField(WCFieldID.Birthday);
                        fdAddress.SetValue(birthday);
                        rCard.SetField(ref fdAddress);
                    }
                }

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 12");
                // Custom contents 1 to 10 map one-to-one onto USER1 to USER10. SetContactByCard
                // writes them back with the same pairing.
                rCard.SetFieldString(WCFieldID.User_Custom_Content1, FillFieldString(CurrentContact, "TBL_CONTACT.USER1"));
                rCard.SetFieldString(WCFieldID.User_Custom_Content2, FillFieldString(CurrentContact, "TBL_CONTACT.USER2"));
                rCard.SetFieldString(WCFieldID.User_Custom_Content3, FillFieldString(CurrentContact, "TBL_CONTACT.USER3"));
                rCard.SetFieldString(WCFieldID.User_Custom_Content4, FillFieldString(CurrentContact, "TBL_CONTACT.USER4"));
                rCard.SetFieldString(WCFieldID.User_Custom_Content5, FillFieldString(CurrentContact, "TBL_CONTACT.USER5"));
                rCard.SetFieldString(WCFieldID.User_Custom_Content6, FillFieldString(CurrentContact, "TBL_CONTACT.USER6"));
                rCard.SetFieldString(WCFieldID.User_Custom_Content7, FillFieldString(CurrentContact, "TBL_CONTACT.USER7"));
                rCard.SetFieldString(WCFieldID.User_Custom_Content8, FillFieldString(CurrentContact, "TBL_CONTACT.USER8"));
                rCard.SetFieldString(WCFieldID.User_Custom_Content9, FillFieldString(CurrentContact, "TBL_CONTACT.USER9"));
                rCard.SetFieldString(WCFieldID.User_Custom_Content10, FillFieldString(CurrentContact, "TBL_CONTACT.USER10"));

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 13");
                NoteList AllNotes;
                int cntNotes = 0;
                using RichTextBox rtbox = new RichTextBox();
                string strNote = "";
                GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.INFO, "ActImp.GetContactByCard :GetNotes");
                // Fetches every note attached to this contact. The same list and count are used
                // again by the picture loop further down.
                AllNotes = m_ActFramework.Notes.GetNotes(null, CurrentContact);
                cntNotes = AllNotes.Count;
                for (int i = 0; i < cntNotes; i++)
                {
                    // Notes without text are skipped before the RTF conversion, because assigning
                    // an empty body to Rtf is not attempted.
                    if (string.IsNullOrEmpty(AllNotes[i].NoteText))
                        continue;
                    // Assigning the note body to Rtf and reading Text turns the stored RTF into
                    // plain text. A body that is not valid RTF makes the setter throw, which ends
                    // in the outer catch.
                    rtbox.Rtf = AllNotes[i].NoteText;
                    // Only a marker at position 0 counts, and case is ignored. Marker text found
                    // later in a note does not qualify.
                    if (rtbox.Text.IndexOf("[WorldCard_Note]", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // The marker is cut off and the rest is appended with no separator. Two
                        // marker notes with the texts abc and def therefore give the card note
                        // abcdef, in the order the framework returned the notes.
                        string strNoteTmp = rtbox.Text.Substring("[WorldCard_Note]".Length);
                        strNote += strNoteTmp;
                    }
                }

                // With no marker notes the string stays empty, so any earlier card note is
                // overwritten with an empty value.
                rCard.SetFieldString(WCFieldID.Note, strNote);

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 14");
                //============================Pic S========================================
                bool bHasFrontPic = false;
                bool bHasBackPic = false;
                bool bHasLogoPic = false;
                bool updateok = false;

                // Image notes are searched only after SignIn has recorded a database path. Without
                // one, every image flag stays false and all three card images are cleared below.
                if (!string.IsNullOrEmpty(m_DBPath))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 15");
                    string DBTmpStr = "";
                    string tmpStr = "";
                    string PicTmpStr = "";

                    // Cuts the path back to its folder. A path with no backslash gives -1 here,
                    // Substring then throws, and the method returns false.
                    DBTmpStr = m_DBPath.Substring(0, m_DBPath.LastIndexOf(@"\", StringComparison.OrdinalIgnoreCase));
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 16 - DBTmpStr : " + DBTmpStr);

                    for (int i = 0; i < cntNotes; i++)
                    {
                        // A note is considered for images only if it has both an attachment and
                        // text to hold the marker.
                        if (AllNotes[i].HasAttachment && !string.IsNullOrEmpty(AllNotes[i].NoteText))
                        {
                            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 17 - NoteAttImage has Attachment");
                            rtbox.Rtf = AllNotes[i].NoteText;
                            // The markers are tested in the order logo, front image, back image,
                            // and only the first one at the start of the text is acted on.
                            if (rtbox.Text.IndexOf("[WorldCard_Logo]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 18 - WorldCard_Logo");
                                Attachment myAttachment = AllNotes[i].Attachment;
                                // string.Compare with no options is case-sensitive, so only an
                                // extension of exactly .jpg is taken. An attachment ending in .JPG
                                // is ignored and its image is treated as absent.
                                if (string.Compare(myAttachment.FileExtension, ".jpg") == 0)
                                {
                                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 19 - WorldCard_Logo");
                                    // The first two characters are dropped, and the text from the
                                    // next backslash onward is kept. For example, C:\Data\a.jpg
                                    // gives \Data\a.jpg, and picLength is 0. A name with no
                                    // further backslash gives -1, and Substring then throws. The
                                    // image itself is loaded from the full FileName.
                                    tmpStr = myAttachment.FileName.Substring(2);
                                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 20 - WorldCard_Logo TmpStr : " + tmpStr);
                                    int picLength = tmpStr.IndexOf(@"\", StringComparison.OrdinalIgnoreCase);
                                    PicTmpStr = tmpStr.Substring(picLength);
                                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 21 - WorldCard_Logo PicTmpStr : " + PicTmpStr);
                                    // The logo counts as present only when UpdateImage reports
                                    // success.
                                    updateok = rCard.UpdateImage(myAttachment.FileName, WSCard.CardImageType.CIT_LOGO);
                                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 22 - update logo rtn : " + updateok.ToString());
                                    if (updateok)
                                    {
                                        bHasLogoPic = true;
                                    }
                                }
                            }
                            else if (rtbox.Text.IndexOf("[WorldCard_FrontImage]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 23 - WorldCard_FrontImage ");
                                Attachment myAttachment = AllNotes[i].Attachment;
                                if (string.Compare(myAttachment.FileExtension, ".jpg") == 0)
                                {
                                    tmpStr = myAttachment.FileName.Substring(2);
                                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 24 - TmpStr : " + tmpStr);
                                    int picLength = tmpStr.IndexOf(@"\", StringComparison.OrdinalIgnoreCase);
                                    PicTmpStr = tmpStr.Substring(picLength);
                                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 25 - PicTmpStr : " + PicTmpStr);
                                    // Same handling as the logo, for the front image slot.
                                    updateok = rCard.UpdateImage(myAttachment.FileName, WSCard.CardImageType.CIT_FRONT);
                                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 26 - update FrontImage rtn : " + updateok.ToString());
                                    if (updateok)
                                    {
                                        bHasFrontPic = true;
                                    }
                                }
                            }
                            else if (rtbox.Text.IndexOf("[WorldCard_BackImage]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 27 - WorldCard_BackImage ");
                                Attachment myAttachment = AllNotes[i].Attachment;
                                if (string.Compare(myAttachment.FileExtension, ".jpg") == 0)
                                {
                                    tmpStr = myAttachment.FileName.Substring(2);
                                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 28 - TmpStr : " + tmpStr);
                                    int picLength = tmpStr.IndexOf(@"\", StringComparison.OrdinalIgnoreCase);
                                    PicTmpStr = tmpStr.Substring(picLength);
                                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 29 - PicTmpStr : " + PicTmpStr);
                                    // Same handling again, for the back image slot.
                                    updateok = rCard.UpdateImage(myAttachment.FileName, WSCard.CardImageType.CIT_BACK);
                                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 30 - update BackImage rtn : " + updateok.ToString());
                                    if (updateok)
                                    {
                                        bHasBackPic = true;
                                    }
                                }
                            }
                        }
                    }
                }

                if (!bHasFrontPic)
                {
                    // An empty path clears an image kind that was not found or failed to load.
                    // After this step the card holds exactly the images the contact's notes
                    // supplied.
                    updateok = rCard.UpdateImage("", WSCard.CardImageType.CIT_FRONT);//remove Front Pic;
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 31 - update FrontPic to card, rtn : " + updateok.ToString());
                }
                if (!bHasBackPic)
                {
                    rCard.UpdateImage("", WSCard.CardImageType.CIT_BACK); //remove Back Pic;
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 32 - update BackPic to card, rtn : " + updateok.ToString());
                }
                if (!bHasLogoPic)
                {
                    rCard.UpdateImage("", WSCard.CardImageType.CIT_LOGO); //remove Logo Pic;
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 33 - update Logo to card, rtn : " + updateok.ToString());
                }
                //============================Pic E========================================

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 34");
                // True copies the contact's static group names into the card. False drops all of
                // the card's categories.
                if (IsKeepCategoryInfo)
                {
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 35 , IsKeepCategoryInfo = true");
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 36 , Get CategoryInfo");
                    //----------- Add Category Info S ----------------------------------------------
                    SortCriteria[] AttNameCriterias;

                    // Sort criteria on FULLNAME are built here only to pass to the group query
                    // below.
                    ContactFieldDescriptor cfdFullName = m_ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.FULLNAME", true);

                    AttNameCriterias = new SortCriteria[] { new SortCriteria(cfdFullName, ListSortDirection.Ascending) };

                    //此SDK是取回指定聯絡人的靜態群組
                    GroupList RelationGroups = m_ActFramework.Groups.GetGroupsByStaticContact(CurrentContact, AttNameCriterias);

                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 37 , GetGroupsByStaticContact");

                    // Groups come from the static-membership query, so a group the contact belongs
                    // to only through a dynamic query is not in this list.
                    int groupCount = RelationGroups.Count;
                    for (int i = 0; i < groupCount; i++)
                    {
                        // Unnamed groups are skipped. Each named group is added with a null
                        // parent, so it lands at the top level. Categories the card already had
                        // are not cleared first.
                        if (!string.IsNullOrEmpty(RelationGroups[i].Name))
                        {
                            //WC只有Level1
                            rCard.Category.AddCate(null, RelationGroups[i].Name);
                        }
                    }
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 38");
                    //----------- Add Category Info E ----------------------------------------------
                }
                else
                {
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 39");
                    // With category info not kept, every card category is removed, whatever groups
                    // the contact belongs to.
                    rCard.Category.RemoveAll();
                }

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.GetContactByCard : Step 40");
                return true;
            }
            catch (System.Exception ex)
            {
                // Any failure after the card check returns false. Fields written before the
                // failure stay on the card.
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.ERROR, "WSBActV18.GetContactByCard(Exception) : " + ex.Message);
                return false;
            }
        }

        //提供 - 更新聯絡人的欄位資料，被呼叫的函式有              
        //                  WSBActV18.SetContactByCard
        private void UpdateFieldValue(ref Act.Framework.Contacts.Contact CurrentContact, string FieldName, object FieldValue, WSBSystem.ActCommmon.FieldType type)
        {
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.UpdateFieldValue : Step 1");
            // A null value leaves the field untouched. An empty string, by contrast, is written
            // and clears the field.
            if (FieldValue == null) return;
            if (type == WSBSystem.ActCommmon.FieldType.DateTime)
            {
                if ((DateTime)FieldValue == new DateTime()) FieldValue = null; // a default date is no date: the field is cleared
            }
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.UpdateFieldValue : Step 2");
            // The descriptor is looked up again for every call, by its table-qualified name.
            ContactFieldDescriptor cfd = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.UpdateFieldValue : Step 3");
            // Read-only fields are skipped silently, so the caller gets no sign that the value was
            // not stored.
            if (!cfd.IsReadOnly)
            {
                // The casts follow the declared type. A value of another type throws
                // InvalidCastException, and the caller reports it under the field label it set
                // just before the call.
                switch (type)
                {
                    case ActCommmon.FieldType.Boolean:
                        cfd.SetValue(CurrentContact, (bool)FieldValue);
                        break;
                    case ActCommmon.FieldType.DateTime:
                        // The nullable cast accepts the null produced above for a default date,
                        // and that null clears the date field.
                        cfd.SetValue(CurrentContact, (DateTime?)FieldValue);
                        break;
                    case ActCommmon.FieldType.Int32:
                        cfd.SetValue(CurrentContact, (int)FieldValue);
                        break;
                    case ActCommmon.FieldType.String:
                        cfd.SetValue(CurrentContact, (string)FieldValue);
                        break;
                    default:
                        cfd.SetValue(CurrentContact, FieldValue);
                        break;
                }
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.UpdateFieldValue : Step 4");
                // Update runs after every single written field, so fields written before a failing
                // one have already been through Update when the exception arrives.
                CurrentContact.Update();
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.UpdateFieldValue : Step 5");
            }
        }

        /// <summary>
        /// 提供 - 依指定之WSCard，更新聯絡人的欄位資料
        /// </summary>
        /// <param name="strID"></param>
        /// <param name="rCard"></param>
        /// <returns></returns>
        public bool SetContactByCard(string strID, WSCard rCard, ref DateTime UpdateTime, bool IsKeepImg, ref string ErrorMsg, ref int ErrorCnt)
        {
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 1");
            // Holds a bracketed label for the field being written. If an exception occurs, the
            // label of the field that was in progress is passed into the error message.
            string StrFieldName = "";
            try
            {
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 2");
                Contact CurrentContact = GetContactByID(strID);
                // An unknown ID returns false without touching ErrorMsg.
                if (CurrentContact == null) return false;
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 3");

                string strValue = "";

                if (rCard.Name.Count > 0)
                {
                    StrFieldName = "[FULLNAME]";
                    // The three name parts are joined with single spaces whether or not they are
                    // empty. First John, no middle name and last Smith give "John  Smith", with
                    // two spaces.
                    strValue = rCard.Name[0].FirstName + " " + rCard.Name[0].MiddleName + " " + rCard.Name[0].LastName;
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.FULLNAME", strValue, WSBSystem.ActCommmon.FieldType.String);
                }

                if (rCard.Organization.Count > 0)
                {
                    StrFieldName = "[COMPANYNAME]";
                    // Company, department and position are written only when the card has an
                    // organization entry. Otherwise the contact keeps its current values.
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.COMPANYNAME", rCard.Organization[0].Company, WSBSystem.ActCommmon.FieldType.String);
                    StrFieldName = "[DEPARTMENT]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.DEPARTMENT", rCard.Organization[0].Department, WSBSystem.ActCommmon.FieldType.String);
                    StrFieldName = "[JOBTITLE]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.JOBTITLE", rCard.Organization[0].Position, WSBSystem.ActCommmon.FieldType.String);
                }

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 4");
                strValue = rCard.GetFieldString(WCFieldID.Office_TEL1);
                // The slot is skipped only when the card's phone list is full and this slot is
                // empty. In every other case the value is written, and an empty string clears the
                // contact's business phone.
                if (rCard.Phone.IsFull && string.IsNullOrEmpty(strValue))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 5 , Phone is full && Office_TEL1 is not exist");
                }
                else
                {
                    StrFieldName = "[BUSINESS_PHONE]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_PHONE", strValue, WSBSystem.ActCommmon.FieldType.String);
                }

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 6");
                // The same full-list rule applies to home, mobile, fax, pager and alternate
                // phones. Each is checked against its own card slot.
                strValue = rCard.GetFieldString(WCFieldID.Home_TEL1);
                if (rCard.Phone.IsFull && string.IsNullOrEmpty(strValue))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 7 , Phone is full && Home_TEL1 is not exist");
                }
                else
                {
                    StrFieldName = "[HOME_PHONE]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_PHONE", strValue, WSBSystem.ActCommmon.FieldType.String);
                }

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 8");
                strValue = rCard.GetFieldString(WCFieldID.Mobile1);
                if (rCard.Phone.IsFull && string.IsNullOrEmpty(strValue))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 9 , Phone is full && Mobile1 is not exist");
                }
                else
                {
                    StrFieldName = "[MOBILE_PHONE]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.MOBILE_PHONE", strValue, WSBSystem.ActCommmon.FieldType.String);
                }

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 10");
                strValue = rCard.GetFieldString(WCFieldID.Office_FAX1);
                if (rCard.Phone.IsFull && string.IsNullOrEmpty(strValue))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 11 , Phone is full && Mobile1 is not exist");
                }
                else
                {
                    StrFieldName = "[FAX_PHONE]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.FAX_PHONE", strValue, WSBSystem.ActCommmon.FieldType.String);
                }

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 12");
                strValue = rCard.GetFieldString(WCFieldID.Pager1);
                if (rCard.Phone.IsFull && string.IsNullOrEmpty(strValue))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 13 , Phone is full && Mobile1 is not exist");
                }
                else
                {
                    StrFieldName = "[PAGER_PHONE]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.PAGER_PHONE", strValue, WSBSystem.ActCommmon.FieldType.String);
                }

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 14");
                strValue = rCard.GetFieldString(WCFieldID.Other_TEL1);
                if (rCard.Phone.IsFull && string.IsNullOrEmpty(strValue))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 15 , Phone is full && Other_TEL1 is not exist");
                }
                else
                {
                    StrFieldName = "[ALTERNATE_PHONE]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.ALTERNATE_PHONE", strValue, WSBSystem.ActCommmon.FieldType.String);
                }

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 16");
                // The office address is handled as a group of five contact fields, taken from the
                // card field's address info.
                WSField field = rCard.Field(WCFieldID.Office_Address1);            //公司住址
                // The same skip rule as for phones: when the address list is full and this field
                // is absent, nothing is written.
                if (rCard.Address.IsFull && field == null)
                {
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 17 , Address1 is full&& Office_Address1 is not exist");
                }
                else
                {
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 18");
                    // A field with address info writes its five parts. A missing field, or one
                    // without info, falls to the branch below.
                    if (field != null && field.GetBinInfo() != null)
                    {
                        StrFieldName = "[BUSINESS_COUNTRYNAME]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME", field.GetBinInfo().country, WSBSystem.ActCommmon.FieldType.String);
                        StrFieldName = "[BUSINESS_CITY]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_CITY", field.GetBinInfo().city, WSBSystem.ActCommmon.FieldType.String);
                        StrFieldName = "[BUSINESS_STATE]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_STATE", field.GetBinInfo().state, WSBSystem.ActCommmon.FieldType.String);
                        StrFieldName = "[BUSINESS_POSTALCODE]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_POSTALCODE", field.GetBinInfo().zip, WSBSystem.ActCommmon.FieldType.String);
                        StrFieldName = "[BUSINESS_LINE1]";
                        WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 19");
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_LINE1", field.GetBinInfo().Street, WSBSystem.ActCommmon.FieldType.String);
                    }
                    else
                    {
                        StrFieldName = "[BUSINESS_COUNTRYNAME]";
                        // All five business address fields are set to empty strings, so the
                        // contact's office address is cleared.
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME", "", WSBSystem.ActCommmon.FieldType.String);
                        StrFieldName = "[BUSINESS_CITY]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_CITY", "", WSBSystem.ActCommmon.FieldType.String);
                        StrFieldName = "[BUSINESS_STATE]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_STATE", "", WSBSystem.ActCommmon.FieldType.String);
                        StrFieldName = "[BUSINESS_POSTALCODE]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_POSTALCODE", "", WSBSystem.ActCommmon.FieldType.String);

                        StrFieldName = "[BUSINESS_LINE1]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_LINE1", "", WSBSystem.ActCommmon.FieldType.String);
                        WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 20");
                    }
                }

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 21");
                // Same rules as the office address, applied to the home field and the HOME_
                // contact fields.
                field = rCard.Field(WCFieldID.Home_Address1);                   //住家住址
                if (rCard.Address.IsFull && field == null)
                {
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 22 , Address1 is full&& Home_Address1 is not exist");
                }
                else
                {
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 23");
                    if (field != null && field.GetBinInfo() != null)
                    {
                        StrFieldName = "[HOME_COUNTRYNAME]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_COUNTRYNAME", field.GetBinInfo().country, WSBSystem.ActCommmon.FieldType.String);
                        StrFieldName = "[HOME_CITY]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_CITY", field.GetBinInfo().city, WSBSystem.ActCommmon.FieldType.String);
                        StrFieldName = "[HOME_STATE]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_STATE", field.GetBinInfo().state, WSBSystem.ActCommmon.FieldType.String);
                        StrFieldName = "[HOME_POSTALCODE]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_POSTALCODE", field.GetBinInfo().zip, WSBSystem.ActCommmon.FieldType.String);
                        StrFieldName = "[HOME_LINE1]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_LINE1", field.GetBinInfo().Street, WSBSystem.ActCommmon.FieldType.String);
                        WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 24");
                    }
                    else
                    {
                        StrFieldName = "[HOME_COUNTRYNAME]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_COUNTRYNAME", "", WSBSystem.ActCommmon.FieldType.String);
                        StrFieldName = "[HOME_CITY]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_CITY", "", WSBSystem.ActCommmon.FieldType.String);
                        StrFieldName = "[HOME_STATE]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_STATE", "", WSBSystem.ActCommmon.FieldType.String);
                        StrFieldName = "[HOME_POSTALCODE]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_POSTALCODE", "", WSBSystem.ActCommmon.FieldType.String);
                        StrFieldName = "[HOME_LINE1]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_LINE1", "", WSBSystem.ActCommmon.FieldType.String);
                        WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 25");
                    }
                }

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 26");
                // Emails, web address and the instant-message ID follow the same full-list skip
                // rule, each checked against its own list.
                strValue = rCard.GetFieldString(WCFieldID.Office_Email1);        //公司email
                if (rCard.EMail.IsFull && string.IsNullOrEmpty(strValue))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 27 , Email is full && Office_Email1 is not exist");
                }
                else
                {
                    StrFieldName = "[BUSINESS_EMAIL]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_EMAIL", strValue, WSBSystem.ActCommmon.FieldType.String);
                }

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 28");
                strValue = rCard.GetFieldString(WCFieldID.Home_Email1);          //住家email
                if (rCard.EMail.IsFull && string.IsNullOrEmpty(strValue))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 29 , EMail is full && Home_Email1 is not exist");
                }
                else
                {
                    StrFieldName = "[PERSONAL_EMAIL]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.PERSONAL_EMAIL", strValue, WSBSystem.ActCommmon.FieldType.String);
                }

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 30");
                strValue = rCard.GetFieldString(WCFieldID.Office_Web1);          //網址
                if (rCard.Web.IsFull && string.IsNullOrEmpty(strValue))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 31 , Web is full && Office_Web1 is not exist");
                }
                else
                {
                    StrFieldName = "[CONTACTWEBADDRESS]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.CONTACTWEBADDRESS", strValue, WSBSystem.ActCommmon.FieldType.String);
                }

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 32");
                strValue = rCard.GetFieldString(WCFieldID.Skype1);               //skype
                if (rCard.Ims.IsFull && string.IsNullOrEmpty(strValue))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 33 , Im is full && Skype1 is not exist");
                }
                else
                {
                    StrFieldName = "[INSTANTMSGID]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.INSTANTMSGID", strValue, WSBSystem.ActCommmon.FieldType.String);
                }

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 34");
                // The birthday is skipped only when the date list is full and the card has no
                // birthday.
                field = rCard.GetField(WCFieldID.Birthday);
                if (rCard.Date.IsFull && field == null)
                {
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 35 , Date is full && Birthday1 is not exist");
                }
                else
                {
                    if (field != null)
                    {
                        StrFieldName = "[BIRTHDATE]";
                        // An existing birthday is converted to DateTime. If the conversion yields
                        // the default DateTime, UpdateFieldValue clears the field.
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BIRTHDATE", field.ToDateTimeValue(), WSBSystem.ActCommmon.FieldType.DateTime);
                        WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 36");
                    }
                    else
                    {
                        const string unused_time = "0001/01/01";
                        StrFieldName = "[BIRTHDATE]";
                        // Converting this constant is meant to produce 0001-01-01. That equals new
                        // DateTime(), so UpdateFieldValue turns it into null and the contact's
                        // birth date is cleared.
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BIRTHDATE", Convert.ToDateTime(unused_time), WSBSystem.ActCommmon.FieldType.DateTime);
                        WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 37");
                    }
                }
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 38");
                StrFieldName = "[User_Custom_Content1]";
                // Custom contents are always written, with no full-list check. An empty card value
                // clears the matching USER field, while a null one leaves it as it is.
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER1", rCard.GetFieldString(WCFieldID.User_Custom_Content1), WSBSystem.ActCommmon.FieldType.String);
                StrFieldName = "[User_Custom_Content2]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER2", rCard.GetFieldString(WCFieldID.User_Custom_Content2), WSBSystem.ActCommmon.FieldType.String);
                StrFieldName = "[User_Custom_Content3]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER3", rCard.GetFieldString(WCFieldID.User_Custom_Content3), WSBSystem.ActCommmon.FieldType.String);
                StrFieldName = "[User_Custom_Content4]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER4", rCard.GetFieldString(WCFieldID.User_Custom_Content4), WSBSystem.ActCommmon.FieldType.String);
                StrFieldName = "[User_Custom_Content5]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER5", rCard.GetFieldString(WCFieldID.User_Custom_Content5), WSBSystem.ActCommmon.FieldType.String);
                StrFieldName = "[User_Custom_Content6]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER6", rCard.GetFieldString(WCFieldID.User_Custom_Content6), WSBSystem.ActCommmon.FieldType.String);
                StrFieldName = "[User_Custom_Content7]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER7", rCard.GetFieldString(WCFieldID.User_Custom_Content7), WSBSystem.ActCommmon.FieldType.String);
                StrFieldName = "[User_Custom_Content8]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER8", rCard.GetFieldString(WCFieldID.User_Custom_Content8), WSBSystem.ActCommmon.FieldType.String);
                StrFieldName = "[User_Custom_Content9]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER9", rCard.GetFieldString(WCFieldID.User_Custom_Content9), WSBSystem.ActCommmon.FieldType.String);
                StrFieldName = "[User_Custom_Content10]";
                this.UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER10", rCard.GetFieldString(WCFieldID.User_Custom_Content10), WSBSystem.ActCommmon.FieldType.String);
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 39");
                //----------------刪除原來有的Notes S-------------
                NoteList AllNotes;
                // The notes are fetched once. The image block further down walks this same list
                // after the card-note markers have already been deleted.
                AllNotes = m_ActFramework.Notes.GetNotes(null, CurrentContact);

                using RichTextBox rtbox = new RichTextBox();
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 40");
                for (int i = 0; i < AllNotes.Count; i++)
                {
                    if (string.IsNullOrEmpty(AllNotes[i].NoteText))
                        continue;
                    // The RTF body is converted to plain text so the marker can be tested at its
                    // start.
                    rtbox.Rtf = AllNotes[i].NoteText;
                    if (rtbox.Text.IndexOf("[WorldCard_Note]", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Every old card-note marker note is deleted before the single new one is
                        // created, so repeated syncs do not pile up notes.
                        m_ActFramework.Notes.DeleteNote(AllNotes[i]);
                    }
                }
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 41");
                //----------------刪除原來有的Notes E-------------
                NoteType noteType = new NoteType(SystemNoteType.UserGenerated);
                DateTime dtTime = DateTime.Now;
                // An empty card note creates no note, which together with the deletions above
                // leaves the contact with no card note.
                if (!string.IsNullOrEmpty(rCard.GetFieldString(WCFieldID.Note)))
                {
                    // The marker and note are set as plain text, and reading Rtf back yields the
                    // RTF body the note is created with.
                    rtbox.Text = "[WorldCard_Note]" + rCard.GetFieldString(WCFieldID.Note);
                    // All notes created in this call share one timestamp, taken once at dtTime.
                    Note newNote = m_ActFramework.Notes.CreateNote(noteType, rtbox.Rtf, dtTime, false, CurrentContact);
                    newNote.Update();
                }

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 42");

                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 43");
                //================IsKeepImg true then files will keep, otherwise not===Start
                if (IsKeepImg)
                {
                    // When the flag is true, existing image marker notes are deleted and rebuilt
                    // from the card's files. When it is false, the contact's image notes are left
                    // exactly as they are.
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 44 - IsKeepImg == true");
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 45 - Notes.Count" + AllNotes.Count.ToString());
                    for (int i = 0; i < AllNotes.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(AllNotes[i].NoteText))
                        {
                            rtbox.Rtf = AllNotes[i].NoteText;
                            // The same position-0, case-insensitive marker test that
                            // GetContactByCard uses to find images.
                            if (rtbox.Text.IndexOf("[WorldCard_Logo]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                m_ActFramework.Notes.DeleteNote(AllNotes[i]);
                                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 46 - DeleteNoteWorldCard_Logo");
                            }
                            else if (rtbox.Text.IndexOf("[WorldCard_FrontImage]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                m_ActFramework.Notes.DeleteNote(AllNotes[i]);
                                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 47 - DeleteNoteWorldCard_FrontImage");
                            }
                            else if (rtbox.Text.IndexOf("[WorldCard_BackImage]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                m_ActFramework.Notes.DeleteNote(AllNotes[i]);
                                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 48 - DeleteNoteWorldCard_BackImage");
                            }
                        }
                    }

                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 49");
                    // File.Exists is false for a null or empty path, so a card without a logo file
                    // gets no logo note.
                    if (File.Exists(rCard.Logo))
                    {
                        WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 50 - WorldCard_Logo");
                        rtbox.Text = "[WorldCard_Logo]";
                        Note CurrentNote = m_ActFramework.Notes.CreateNote(noteType, rtbox.Rtf, dtTime, false, CurrentContact);
                        // The logo file is attached to the new note. The attachment's display name
                        // is then set to a fixed name, whatever the source file is called.
                        CurrentNote.Attachment = m_ActFramework.SupplementalFileManager.CreateAttachment(AttachmentMate.Note, rCard.Logo, "0", false);
                        CurrentNote.Attachment.DisplayName = "WorldCard_Logo.jpg";
                        // Update is called only after the attachment and display name are set, so
                        // the note is stored with its image.
                        CurrentNote.Update();
                        WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 51 - WorldCard_Logo");
                    }

                    // Same steps for the front image, using its own marker and display name.
                    if (File.Exists(rCard.Front_Pic))
                    {
                        WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 52 - WorldCard_FrontImage");
                        rtbox.Text = "[WorldCard_FrontImage]";
                        Note CurrentNote = m_ActFramework.Notes.CreateNote(noteType, rtbox.Rtf, dtTime, false, CurrentContact);
                        CurrentNote.Attachment = m_ActFramework.SupplementalFileManager.CreateAttachment(AttachmentMate.Note, rCard.Front_Pic, "0", false);
                        CurrentNote.Attachment.DisplayName = "WorldCard_FrontImage.jpg";
                        CurrentNote.Update();
                        WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 53 - WorldCard_FrontImage");
                    }

                    // Same steps for the back image.
                    if (File.Exists(rCard.Back_Pic))
                    {
                        WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 54 - WorldCard_BackImage");
                        rtbox.Text = "[WorldCard_BackImage]";
                        Note CurrentNote = m_ActFramework.Notes.CreateNote(noteType, rtbox.Rtf, dtTime, false, CurrentContact);
                        CurrentNote.Attachment = m_ActFramework.SupplementalFileManager.CreateAttachment(AttachmentMate.Note, rCard.Back_Pic, "0", false);
                        CurrentNote.Attachment.DisplayName = "WorldCard_BackImage.jpg";
                        CurrentNote.Update();
                        WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 55 - WorldCard_BackImage");
                    }
                }
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 56");
                // Categories only add group memberships. The contact is never removed from a group
                // here, and a card with no categories leaves memberships unchanged.
                if (rCard.Category.Count > 0)
                {
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 57 - rCard.Category.Count > 0");

                    ContactList ListCon;
                    //將這個聯絡人轉成ContactList
                    ListCon = m_ActFramework.Contacts.GetContactAsContactList(CurrentContact);


                    // All groups are fetched once, sorted by the FULLNAME descriptor, and matched
                    // by name below.
                    SortCriteria[] AttNameCriterias;
                    //產生 full name 的 field description
                    ContactFieldDescriptor cfdFullName = m_ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.FULLNAME", true);

                    //依 full name 排序
                    AttNameCriterias = new SortCriteria[] { new SortCriteria(cfdFullName, ListSortDirection.Ascending) };

                    //從ACT 取得 Group
                    GroupList AllGroups = m_ActFramework.Groups.GetGroups(AttNameCriterias);

                    // Records whether any existing group matched the current category. It is reset
                    // after each category.
                    bool AddtoGroup;
                    Group CurrentGroup;

                    AddtoGroup = false;

                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 58");
                    // The project's tree mode selects the name to match. Single-layer mode uses
                    // each category's own name, and the other mode uses its root category name.
                    if (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate)
                    {
                        WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 59 - UTM_SLayerMCate");
                        for (int i = 0; i < rCard.Category.Count; i++)
                        {
                            // The special unfiled category never becomes a group.
                            if (WCSQLDB.WCSpecCategory.IsUnFiled(rCard.Category[i].ID))
                                continue;

                            //逐一對每個 WORLDCARD的分類名稱，尋找ACT裡有無相同名稱的 Group 分類
                            for (int j = 0; j < AllGroups.Count; j++)
                            {
                                // CompareTo is culture-sensitive and case-sensitive, so Sales and
                                // sales are different groups. Every group with an equal name gets
                                // the contact, so duplicate group names all receive it.
                                if (rCard.Category[i].Name.CompareTo(AllGroups[j].Name) == 0)
                                {
                                    //修正現象：聯絡人有兩個id的情況會產生錯誤
                                    AddtoGroup = true;
                                    // The one-contact list is appended to the group's static
                                    // members, and the group is saved at once.
                                    AllGroups[j].AppendStaticContacts(ListCon);
                                    AllGroups[j].Update();
                                }
                            }
                            //如果沒有相同的Group，則還需要create
                            if (AddtoGroup == false)
                            {
                                // No group matched, so a new one is created with the category name
                                // and the contact as its only static member.
                                CurrentGroup = m_ActFramework.Groups.CreateGroup();
                                CurrentGroup.Name = rCard.Category[i].Name;
                                CurrentGroup.SetStaticContacts(ListCon);
                                CurrentGroup.Update();
                            }
                            AddtoGroup = false;
                        }
                        WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 59");
                    }
                    else
                    {
                        WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 60 - UTM_MLayerSCate");
                        WCSQLDB.WCTreeView tmpTree = null;
                        // Loads the category tree for the current project and its default label,
                        // so each category ID can be mapped to its root name.
                        WSSystem.GetSystem().GetDB().GetDBTree(WSSystem.GetSystem().GetCurrProject().DBID, (int)WSSystem.GetSystem().GetDefaultLabel(), out tmpTree);
                        // Without a tree, no group changes are made in this mode.
                        if (tmpTree != null)
                        {
                            for (int i = 0; i < rCard.Category.Count; i++)
                            {
                                if (WCSQLDB.WCSpecCategory.IsUnFiled(rCard.Category[i].ID))
                                    continue;

                                for (int j = 0; j < AllGroups.Count; j++)
                                {
                                    //這裡是以相同的WC分類名稱為基準
                                    if (tmpTree.GetRootCategoryName(rCard.Category[i].ID).CompareTo(AllGroups[j].Name) == 0)
                                    {
                                        // Matching is by root name, so several cards'
                                        // subcategories under one root all map to the same group.
                                        AddtoGroup = true;
                                        AllGroups[j].AppendStaticContacts(ListCon);
                                        AllGroups[j].Update();
                                    }
                                }

                                if (AddtoGroup == false)
                                {
                                    CurrentGroup = m_ActFramework.Groups.CreateGroup();
                                    // A new group is named after the root category, not the
                                    // subcategory itself.
                                    CurrentGroup.Name = tmpTree.GetRootCategoryName(rCard.Category[i].ID);
                                    CurrentGroup.SetStaticContacts(ListCon);
                                    CurrentGroup.Update();
                                }

                                AddtoGroup = false;
                            }
                        }
                        WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 61");
                    }
                }
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 62");
                // A final Update saves the contact after all field and group changes.
                CurrentContact.Update();
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 63");
                // The edit time after saving is handed back, so the caller can compare it with the
                // edit time that GetContactIDByIndex reports.
                UpdateTime = CurrentContact.LastModified;
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.SetContactByCard : Step 64 - ID: " + strID + " , Time :" + UpdateTime.ToString());
                return true;
            }
            catch (System.Exception ex)
            {
                // Any exception ends the method with false. The message is added to ErrorMsg under
                // the last field label set, and writes done before the failure are not undone.
                SyncACTException(ref ErrorMsg, rCard.BackName, StrFieldName, ex.Message, "ACT18");
                return false;
            }
        }

        private void SyncACTException(ref string ErrorMsg, string BackName, string StrFieldName, string exMessage, string strActVersion)
        {
            string strLog = "";
            // A format string with four placeholders, used only for the log line below.
            string strMsg1 = "聯絡人[{0}] 的欄位 {1} 資料有誤，[{2}]回傳的訊息：" + Environment.NewLine + "{3}。";
            // The user-facing template comes from ACTErrorMsg, with localized labels.
            string strMsg2 = ACTErrorMsg();
            // ErrorMsg is appended to, never replaced, so failures across many contacts build one
            // report. The brackets are stripped here: [BUSINESS_CITY] appears as BUSINESS_CITY.
            ErrorMsg = ErrorMsg + string.Format(strMsg2, BackName, StrFieldName.Replace("[", string.Empty).Replace("]", string.Empty), strActVersion, exMessage) + Environment.NewLine;
            // The log version keeps the bracketed field label.
            strLog = strLog + string.Format(strMsg1, BackName, StrFieldName, strActVersion, exMessage) + Environment.NewLine;

            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.ERROR, "WSBActV18.SetContactByCard(Exception) : ErrorMsgft" + strMsg2);
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.ERROR, "WSBActV18.SetContactByCard(Exception) : " + exMessage);
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.ERROR, "WSBActV18.SetContactByCard(Exception) ErrorMsg :" + strLog);
        }

        private string GetString(MLG_WSBCARDFIELD.strID sID)
        {
            // Returns an empty label when the system object is missing, instead of throwing.
            if (GetSystem() != null)
            {
                // Looks up the localized string by resource file name and the numeric value of the
                // ID.
                return WSSystem.GetSystem().GetUIString("WSBCARDFIELD.MLG", (int)sID);
            }
            else
                return "";
        }

        public string ACTErrorMsg()
        {
            // A fixed rule line that closes each error entry, keeping entries apart in the
            // accumulated ErrorMsg.
            string Line = "______________________________________________________________________________";
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.ERROR, "WSBActV18.SetContactByCard(Exception) GetString(MLG_WSBCARDFIELD.strID.ID_CONTACT) :" + GetString(MLG_WSBCARDFIELD.strID.ID_CONTACT));
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.ERROR, "WSBActV18.SetContactByCard(Exception) GetString(MLG_WSBCARDFIELD.strID.ID_CONTACT) :" + WSSystem.GetSystem().GetUIString("WSBCARDFIELD.MLG", (int)MLG_WSBCARDFIELD.strID.ID_CONTACT));
            // Builds four labeled lines for the contact, field, version and message placeholders
            // {0} to {3}, then the rule line. A label such as Field becomes "[Field]:{1}" on its
            // line.
            return AddBrackets(GetString(MLG_WSBCARDFIELD.strID.ID_CONTACT)) + @"{0}" + Environment.NewLine + AddBrackets(GetString(MLG_WSBCARDFIELD.strID.ID_FIELD_NAME)) + @"{1}" + Environment.NewLine +
                AddBrackets(GetString(MLG_WSBCARDFIELD.strID.ID_VERSION)) + @"{2}" + Environment.NewLine + AddBrackets(GetString(MLG_WSBCARDFIELD.strID.ID_ERROR_MSG)) + @"{3}。" + Environment.NewLine +
                Line + Environment.NewLine;
        }

        private string AddBrackets(string strLanguage)
        {
            // Wraps a label in brackets and adds a colon: Name gives "[Name]:".
            return string.Format("[{0}]:", strLanguage);
        }

        /// <summary>
        /// 提供 - 創建聯絡人
        /// </summary>
        /// <param name="strTempID"></param>
        /// <returns></returns>
        public bool CreateContact(out string strTempID)
        {
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.CreateContact : Step 1");
            try
            {
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.CreateContact : Step 2");
                strTempID = null;
                // The new contact is blank. Its ID is read before Update, and the caller then
                // fills it in with SetContactByCard.
                Contact CurrentContact = m_ActFramework.Contacts.CreateContact();
                strTempID = CurrentContact.ID.ToString();
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.CreateContact : Step 3 - strTempID" + strTempID);
                // Update saves the blank contact, so the returned ID refers to a stored record
                // that GetContactByID can find.
                CurrentContact.Update();
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.CreateContact : Step 4");
                return true;
            }
            catch (Exception ex)
            {
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.ERROR, "WSBActV18.CreateContact(Exception) : " + ex.Message);
                // The out value is null on failure, the same as its initial value.
                strTempID = null;
                return false;
            }
        }

        /// <summary>
        /// 提供 - 刪除聯絡人
        /// </summary>
        /// <param name="strID"></param>
        /// <returns></returns>
        public WSBSystem.ActCommmon.eStatusMsg DeleteContact(string strID)
        {
            WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.DeleteContact : Step 1");
            try
            {
                // An unknown ID makes this return null. The ContactType access below then throws,
                // and the result is Other_Error.
                Contact CurrentContact = GetContactByID(strID);
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.DeleteContact : Step 2");
                // Only records of the plain contact type are deleted. Any other contact type is
                // refused without calling the framework.
                if (CurrentContact.ContactType == ContactType.Contact)
                {
                    this.m_ActFramework.Contacts.DeleteContact(CurrentContact);
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.DeleteContact(Success) : Step 3");
                    return WSBSystem.ActCommmon.eStatusMsg.Success;
                }
                else
                {
                    WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "WSBActV18.DeleteContact(InsufficientPermissions) : Step 4");
                    // Reports the refusal as InsufficientPermissions rather than as an exception.
                    return WSBSystem.ActCommmon.eStatusMsg.InsufficientPermissions;
                }
            }
            catch (Exception ex)
            {
                WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.ERROR, "WSBActV18.DeleteContact(Exception) : " + ex.Message);
                // All failures, including a malformed ID, map to Other_Error.
                return WSBSystem.ActCommmon.eStatusMsg.Other_Error;
            }
        }
    }

}
