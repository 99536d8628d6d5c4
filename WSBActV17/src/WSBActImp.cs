/*
 * Connects a card-sync program to an Act framework contact database and copies contact data both
 * ways between Act contacts and WSCard objects. The constructor hooks assembly resolution so the
 * Act SDK assemblies load from a folder beside the executable, Init creates the framework object,
 * and SignIn logs on and keeps the database path whose presence enables image lookup.
 * GetContactCount takes a snapshot of all contacts that GetContactIDByIndex then walks by index,
 * so the count call has to come first. GetContactByCard and SetContactByCard locate a contact
 * through GetContactByID and move fields through the descriptor helpers, storing card notes,
 * images and categories as marker-tagged Act notes and groups. Most public methods catch
 * exceptions and report them as false or as an eStatusMsg value.
 */
using System;
using System.Data.OleDb;
using System.ComponentModel;
using System.IO;
using System.Data;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WCSQLDB;
using MiriVio;
using WSBSystem;
using static WSBSystem.ActCommmon;
using Microsoft.Win32;
using WSBUtility;
using Act;
using Act.Shared;
using Act.Shared.Collections;
using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.MutableEntities;
using Act.Framework.Notes;
using Act.Framework.Groups;
using Act.Framework.SupplementalFiles;

namespace WSBActV17
{
   // ACT! SDK version 17 ISWsbAct Implement
    public class WsbActImp
    {      
        #region class variable

        /// <summary>
        /// Act framework session object created by Init and used by every sign-in and contact
        /// method below, so Init has to succeed before any of them is called.
        /// </summary>
        ActFramework m_ActFramework;
        
        /// <summary>
        /// Snapshot of every contact taken by GetContactCount; GetContactIDByIndex indexes into it,
        /// so positions stay stable only until the next GetContactCount call replaces it.
        /// </summary>
        ContactList m_AllContacts;
        
        /// <summary>
        /// ACT17 db path
        /// </summary>
        private String m_DBPath = "";

        /// <summary>
        /// Folder from which the assembly resolver loads the Act SDK DLLs; fixed once in the
        /// constructor and never changed afterwards.
        /// </summary>
        private string m_LibPath;

        #endregion

        #region Public method
        /// <summary>
        /// Only prepares assembly loading; no Act object is created here, so Init still has to be
        /// called before signing in.
        /// </summary>
        public WsbActImp()
        {
            // BaseDirectory is the folder the running application was started from, which is where
            // the SDK subfolder is expected.
            String strAssemblyPath = AppDomain.CurrentDomain.BaseDirectory;

            // Plain concatenation with no separator added, so the result depends on BaseDirectory
            // ending in a backslash; for example a base of C:\App\ gives C:\App\ActLib\SDK_17.
            m_LibPath = strAssemblyPath + @"ActLib\SDK_17";

            // The handler is attached to the whole AppDomain, so it is consulted for every failed
            // assembly load in the process for as long as the process runs; each new instance adds
            // another handler.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }

        /// <summary>
        /// Called by the runtime when normal probing cannot find an assembly; it maps known Act
        /// assembly names to DLL files in m_LibPath and returns null for anything else, which lets
        /// the runtime raise its usual load failure.
        /// </summary>
        Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // args.Name is the full display name, such as a simple name followed by version,
            // culture and public key token, which is why the checks below test prefixes.
            string requestName = args.Name;
            
            string dllPath = "";

            WSSystem.GetSystem().WriteLog("ActTest17", LOG_LEVEL.ERROR, "1 : " + requestName);
            // The trailing comma makes each prefix match the exact simple name only; for example
            // "Act.Framework, Version=..." maps to Act.Framework.dll, while
            // "Act.Framework.Contacts, ..." matches none of these branches.
            if (requestName.StartsWith("Act.Framework,"))
            {
                dllPath = Path.Combine(m_LibPath, "Act.Framework.dll");
            }
            else if (requestName.StartsWith("Act.Shared.Collections,"))
            {
                dllPath = Path.Combine(m_LibPath, "Act.Shared.Collections.dll");

            }
            else if (requestName.StartsWith("Act.Shared.Diagnostics,"))
            {
                dllPath = Path.Combine(m_LibPath, "Act.Shared.Diagnostics.dll");
            }
            else if (requestName.StartsWith("Act.Shared.Windows.Forms,"))
            {
                dllPath = Path.Combine(m_LibPath, "Act.Shared.Windows.Forms.dll");
            }
            else if (requestName.StartsWith("Act.Shared.Licensing,"))
            {
                dllPath = Path.Combine(m_LibPath, "Act.Shared.Licensing.dll");
            }
            else if (requestName.StartsWith("Act.Shared.Utilities,"))
            {
                dllPath = Path.Combine(m_LibPath, "Act.Shared.Utilities.dll");
            }
            else if (requestName.StartsWith("Act.Shared.Config"))
            {
                // This prefix has no trailing comma, so any requested name beginning with
                // Act.Shared.Config, including longer names, is mapped to this one DLL.
                dllPath = Path.Combine(m_LibPath, "Act.Shared.Config.dll");
            }


            // An empty dllPath means the request was not one of the listed Act assemblies, so
            // nothing is loaded and the method falls through to return null.
            if (!String.IsNullOrEmpty(dllPath))
            {
                try
                {

                    // LoadFrom loads the file at the given path; if the file is missing or cannot
                    // be loaded the exception is caught and the method still returns null.
                    Assembly assembly = Assembly.LoadFrom(dllPath);

                    if (assembly != null)
                        return assembly;
                }
                catch (Exception ex)
                {

                }

            }

           

            // Returning null tells the runtime this handler could not supply the assembly.
            return null;
        }

        /// <summary>
        /// Shorthand for the shared system singleton, used by GetString and a log call in
        /// GetContactByCard.
        /// </summary>
        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }
        /// <summary>
        /// Act Init
        /// </summary>
        /// <returns></returns>
        public eStatusMsg Init()
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.Init : Step 1");
            try
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.Init : Step 2");
                
                // Creating the framework object is the only real work; any exception while doing
                // so is logged and reported to the caller as AP_NotFound rather than thrown.
                m_ActFramework = new ActFramework();

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.Init : Step 3");

                return eStatusMsg.Success;
            }
            catch (Exception ex)
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV17.Init(Exception)" + ex.Message);
                return eStatusMsg.AP_NotFound;
            }

        }
        
        /// <summary>
        /// Reads the last signed-in user and last database file from HKEY_CURRENT_USER\Software\ACT
        /// so a caller can prefill a sign-in form; returns true only when both values were read.
        /// </summary>
        public bool GetSignInInfo(out string UserName, out string DBPath)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetSignInInfo : Step 1");
            // Both outs are set to empty first so every return path, including the early false
            // returns and the catch, leaves them defined.
            UserName = "";
            DBPath = "";
            try
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetSignInInfo : Step 2");
                //Retrieve last UserName & Database path which user logged in
                using RegistryKey software = Registry.CurrentUser.OpenSubKey("Software");
                // The using declarations dispose each registry key when the method exits, on early
                // returns as well as on exceptions.
                if (software == null) return false;

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetSignInInfo : Step 3");

                using RegistryKey ACT = software.OpenSubKey("ACT");
                // A missing ACT key returns false with both outs still empty.
                if (ACT == null) return false;

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetSignInInfo : Step 4");

                //ACT! 17 db path
                DBPath = ACT.GetValue("LastDBFileUsed").ToString();
                // If LastDBFileUsed is absent, GetValue yields null and ToString throws into the
                // catch, so the method returns false with empty outs.
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetSignInInfo : Step 5 -DBPath : " + DBPath);

                // If only LastUser is absent, the exception happens after DBPath was already
                // filled, so the caller gets false with DBPath set and UserName empty.
                UserName = ACT.GetValue("LastUser").ToString();
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetSignInInfo : Step 6 - UserName : " + UserName);
                return true;
            }
            catch (Exception ex)
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV17.GetSignInInfo" + ex.Message);
                // Any registry or conversion failure is logged and reported as false.
                return false;
            }
        }

        /// <summary>
        /// Act Login
        /// </summary>
        /// <param name="strKey"></param>
        /// <param name="UserName"></param>
        /// <param name="PassWord"></param>
        /// <returns></returns>
        public eStatusMsg SignIn(ref String strKey, ref String UserName, ref String PassWord)
        {
            // strKey carries the database file path: it is checked with File.Exists, passed to
            // LogOn as the database argument, and kept in m_DBPath; the ref parameters are not
            // modified here.
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SignIn : Step 1");
            try
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SignIn : Step 2");
                
                //Check Key File
                if (!File.Exists(strKey))
                {
                    // A missing database file is reported as Path_Not_Found before any sign-out
                    // happens, so an existing session stays open in that case.
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SignIn : Step 3 - strKey is not exist");
                   return eStatusMsg.Path_Not_Found;
                }

                //ACT Sign out first（when ACT is already signing in to another db).
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SignIn : Step 4");

                // Any open session is closed first so LogOn always starts from a logged-off
                // framework, for instance when switching from one database to another.
                if (m_ActFramework.IsLoggedOn)
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SignIn : Step 5 - m_ActFramework.IsLoggedOn == true");

                    m_ActFramework.LogOff();
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SignIn : Step 6 - LogOff");

                }

                //ACT Sign in
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SignIn : Step 7");
                // LogOn throws on failure, which sends control to the catch below; nothing after
                // it runs in that case.
                m_ActFramework.LogOn(strKey, UserName, PassWord);
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SignIn : Step 8");
                // The path is stored only after a successful LogOn, so a failed sign-in leaves the
                // previous m_DBPath value in place even though the earlier session was logged off.
                m_DBPath = strKey;
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SignIn : Step 9");
                return eStatusMsg.Success;
            }
            catch (Exception ex)
            {
                // Wrong credentials are recognised by a case-insensitive search for that phrase in
                // ex.ToString(), which includes the message, inner exceptions and stack trace; any
                // other failure becomes Other_Error.
                if (ex.ToString().IndexOf("Log on information is incorrect", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV17.SignIn (Wrong_ID_PW)" + ex.Message);
                    return eStatusMsg.Wrong_ID_PW;
                }
                else
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV17.SignIn(Other_Error)" + ex.Message);
                    return eStatusMsg.Other_Error;
                }
            }            
        }

        /// <summary>
        /// Act Logout
        /// </summary>
        public bool SignOff()
        {
            // Returns true after a successful LogOff and also when no session is open, so false
            // means only that LogOff itself threw.
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SignOff : Step 1");
            
            // IsLoggedOn is read outside the try block, so this check relies on Init having
            // created m_ActFramework.
            if (m_ActFramework.IsLoggedOn)
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SignOff : Step 2");
                try
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SignOff : Step 3");
                    m_ActFramework.LogOff();
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SignOff : Step 4");
                    return true;
                }
                catch (Exception ex)
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.WARNING, "WSBActV17.SignOff" + ex.Message);
                    return false;
                }
            }
            else
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SignOff : Step 5");
                // Not being logged on counts as success because the desired end state, no open
                // session, already holds.
                return true;
            }
        }

        /// <summary>
        /// Get Contact Count
        /// </summary>
        /// <param name="out_Count"></param>
        /// <returns></returns>
        public bool GetContactCount(out int out_Count)
        {

            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactCount : Step 1");
            try
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactCount : Step 2");

                // GetContacts(null) fetches every contact and replaces the snapshot in
                // m_AllContacts; GetContactIDByIndex depends on this snapshot, so this call is the
                // first step of any enumeration.
                m_AllContacts = m_ActFramework.Contacts.GetContacts(null);

                // The out parameter must be assigned on every path; it is set to 0 here and then
                // overwritten with the real count.
                out_Count = 0;

                out_Count = m_AllContacts.Count;
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactCount : Step 3 - m_AllContacts.count " + out_Count.ToString());

                return true;
            }
            catch (Exception ex)
            {
                // -1 marks failure; if GetContacts threw, m_AllContacts still holds whatever
                // snapshot an earlier call left there.
                out_Count = -1;
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV17.GetContactCount(Exception)" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns the Guid string and last-edit time of the contact at position index in the
        /// snapshot from GetContactCount; for example with 5 contacts, indexes 0 to 4 succeed,
        /// while -1 or 5 return false with a null ID and a default DateTime.
        /// </summary>
        public bool GetContactIDByIndex(int index, out string strID, out DateTime updatetime)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactIDByIndex : Step 1");

            // Outs are given defaults first so the out-of-range path returns well-defined values.
            updatetime = new DateTime();
            strID = null;
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactIDByIndex : Step 2");

            // The range check reads m_AllContacts directly and has no try block, so
            // GetContactCount must have succeeded at least once before this is called.
            if (index < m_AllContacts.Count && index >= 0)
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactIDByIndex : Step 3");

                // The Guid is returned in its standard string form, which is exactly the form
                // GetContactByID parses back.
                strID = m_AllContacts[index].ID.ToString();

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactIDByIndex : Step 4 - strID : " + strID);

                // The edit date comes through the field descriptor; a null value is returned as
                // the default DateTime (year 1, January 1) by FillFieldDate.
                updatetime = FillFieldDate(m_AllContacts[index], "TBL_CONTACT.EDITDATE");
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactIDByIndex  Step 5 - ID:" + strID + ",Time:" + updatetime.ToString());

                return true;
            }
            else
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactIDByIndex : Step 6 - false");
                return false;
            }
        }


        /// <summary>
        /// 判斷該欄位是否System欄位
        /// </summary>
        /// <param name="FieldName"></param>
        /// <returns></returns>
        private bool IsReadOnlyField(ref String FieldName)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.IsReadOnlyField : Step 1");

            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.IsReadOnlyField : Step 2");
            // The descriptor is looked up by its table-qualified name with the same true second
            // argument used by every descriptor lookup in this class.
            ContactFieldDescriptor fieldDescriptor = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);

            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.IsReadOnlyField : Step 3");

            // The descriptor's read-only flag is the answer; UpdateFieldValue applies the same
            // flag to skip writes.
            return fieldDescriptor.IsReadOnly;
        }        

        private Contact GetContactByID(String strID)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByID : Step 1");

            // new Guid throws on a null or malformed string; every caller shown runs this inside a
            // try block, so such input ends as a failed result there.
            Guid[] IDArray = { new Guid(strID) };
            // The lookup asks for a single ID, so the result holds at most the one matching
            // contact.
            ContactList contacts = m_ActFramework.Contacts.GetContactsByID(null, IDArray);

            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByID : Step 2");
            // No match returns null rather than throwing, and each caller checks for null before
            // using the contact.
            if (contacts.Count < 1)
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByID : Step 3 - null");
                return null;
            }
            else
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByID : Step 4");
                return contacts[0];
            }
        }

        private object RetrieveFieldValue(Contact CurrentContact, string FieldName)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.RetrieveFieldValue(object) : Step 1");

            // Reads one field by its table-qualified name, for example TBL_CONTACT.FIRSTNAME, and
            // returns the raw value object, which can be null; FillFieldString and FillFieldDate
            // convert it.
            ContactFieldDescriptor fieldDescriptor = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);

            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.RetrieveFieldValue(object) : Step 2");

            // The descriptor reads the value from the given contact object, so it reflects that
            // object's current in-memory state.
            return fieldDescriptor.GetValue(CurrentContact);
        }

        private String FillFieldString(Contact CurrentContact, string FieldName)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.RetrieveFieldValue(string) : Step 1");

            String _RetStr;

            // The raw field value is fetched first and converted below.
            object _RetObj = RetrieveFieldValue(CurrentContact, FieldName);

            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.RetrieveFieldValue(string) : Step 2");
            // null becomes an empty string; any other value is cast directly, so a field whose
            // value is not a string makes the cast throw InvalidCastException.
            _RetStr = _RetObj == null ? string.Empty : (string)_RetObj;

            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.RetrieveFieldValue(string) : Step 3");

            return _RetStr;
        }

        private DateTime FillFieldDate(Contact CurrentContact, string FieldName)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.RetrieveFieldValue(DateTime) : Step 1");

            DateTime _RetDt;

            // The same raw fetch as the string helper, converted to a date below.
            object _RetObj = RetrieveFieldValue(CurrentContact, FieldName);

            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.RetrieveFieldValue(DateTime) : Step 2");

            // null becomes the default DateTime, year 1 January 1; GetContactByCard treats exactly
            // that value as no birthday.
            _RetDt = _RetObj == null ? new DateTime() : (DateTime)_RetObj;

            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.RetrieveFieldValue(DateTime) : Step 3");

            return _RetDt;

        }
        
        /// <summary>
        /// Get Card
        /// </summary>
        /// <param name="strID"></param>
        /// <param name="rCard"></param>
        /// <param name="IsKeepCategoryInfo"></param>
        /// <returns></returns>
        public bool GetContactByCard(String strID, ref WSCard rCard, bool IsKeepCategoryInfo)
        {
            // Fills rCard in place from the contact with ID strID: name, organization, phones, two
            // addresses, e-mails, web, instant message, birthday, ten user fields, marked notes,
            // images and optionally categories; an exception returns false and can leave the card
            // partly filled.
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 1");
            // A null card is rejected before any Act call is made.
            if (rCard == null)
                return false;

            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 2");

            Contact CurrentContact = null;
            try
            {
               WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 3");

               // An unknown ID returns null here, and a malformed one throws into the catch; both
               // end with false.
               CurrentContact = GetContactByID(strID);

               WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 4");

               if (CurrentContact == null)
                    return false;

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 5");

                // Only the first name entry is used; an empty list receives one blank entry so
                // that index 0 exists before it is written.
                if (rCard.Name.Count == 0)
                    rCard.Name.AddEmpty();

                // The three name parts are copied separately; an empty Act field becomes an empty
                // string on the card, not a missing entry.
                rCard.Name[0].FirstName = FillFieldString(CurrentContact, "TBL_CONTACT.FIRSTNAME");
                rCard.Name[0].MiddleName = FillFieldString(CurrentContact, "TBL_CONTACT.MIDDLENAME");
                rCard.Name[0].LastName = FillFieldString(CurrentContact, "TBL_CONTACT.LASTNAME");

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 6");

                if (rCard.Organization.Count == 0)
                {
                    rCard.Organization.AddEmpty();
                }

                // Company is read through the contact's Company property, while department and job
                // title go through field descriptors.
                rCard.Organization[0].Company = CurrentContact.Company;
                rCard.Organization[0].Department = FillFieldString(CurrentContact, "TBL_CONTACT.DEPARTMENT");
                rCard.Organization[0].Position = FillFieldString(CurrentContact, "TBL_CONTACT.JOBTITLE");


                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 7 - rCard.Organization[0].Company" + rCard.Organization[0].Company);


                // Each Act phone field fills the first card slot of one kind, for example the
                // business phone goes to Office_TEL1 and the alternate phone to Other_TEL1; empty
                // Act values are passed as empty strings.
                rCard.SetFieldString(WCFieldID.Office_TEL1, FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_PHONE"));
                rCard.SetFieldString(WCFieldID.Home_TEL1, FillFieldString(CurrentContact, "TBL_CONTACT.HOME_PHONE"));
                rCard.SetFieldString(WCFieldID.Mobile1, FillFieldString(CurrentContact, "TBL_CONTACT.MOBILE_PHONE"));
                rCard.SetFieldString(WCFieldID.Office_FAX1, FillFieldString(CurrentContact, "TBL_CONTACT.FAX_PHONE"));
                rCard.SetFieldString(WCFieldID.Pager1, FillFieldString(CurrentContact, "TBL_CONTACT.PAGER_PHONE"));
                rCard.SetFieldString(WCFieldID.Other_TEL1, FillFieldString(CurrentContact, "TBL_CONTACT.ALTERNATE_PHONE"));

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 8");

                //Address
                WSField fld = null;
                // The card's existing office address field is reused when present; otherwise a new
                // field object is created for this ID.
                fld = rCard.GetField(WCFieldID.Office_Address1);
                if (fld == null)
                {
                    fld = new WSField(WCFieldID.Office_Address1);
                }
                // A field without bin info is skipped entirely, so the card's office address is
                // left untouched in that case.
                if (fld.GetBinInfo() != null)
                {
                    // The address charset is derived from the product's current UI language before
                    // the address parts are set.
                    fld.GetBinInfo().RegCharSet = WSKernel.UICharsetToRegCharset(WSSystem.GetSystem().GetProduct().UILanguage);
                    fld.GetBinInfo().country = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME");
                    fld.GetBinInfo().city = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_CITY");
                    fld.GetBinInfo().state = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_STATE");
                    fld.GetBinInfo().zip = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_POSTALCODE");
                    fld.GetBinInfo().Street = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_LINE1");
                    // CheckAddrFmt runs after all five parts are set, and SetField then stores the
                    // field on the card.
                    fld.GetBinInfo().CheckAddrFmt();
                    rCard.SetField(ref fld);
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 9");

                // The home address follows the same steps as the office address, reading the HOME_
                // Act fields.
                fld = rCard.GetField(WCFieldID.Home_Address1);
                if (fld == null)
                {
                    fld = new WSField(WCFieldID.Home_Address1);
                }
                if (fld.GetBinInfo() != null)
                {
                    fld.GetBinInfo().RegCharSet = WSKernel.UICharsetToRegCharset(WSSystem.GetSystem().GetProduct().UILanguage);
                    fld.GetBinInfo().country = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_COUNTRYNAME");
                    fld.GetBinInfo().city = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_CITY");
                    fld.GetBinInfo().state = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_STATE");
                    fld.GetBinInfo().zip = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_POSTALCODE");
                    fld.GetBinInfo().Street = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_LINE1");
                    fld.GetBinInfo().CheckAddrFmt();
                    rCard.SetField(ref fld);
                }
                
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 10");

                // Business and personal e-mail fill the first office and home e-mail slots on the
                // card.
                rCard.SetFieldString(WCFieldID.Office_Email1, FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_EMAIL"));
                rCard.SetFieldString(WCFieldID.Home_Email1, FillFieldString(CurrentContact, "TBL_CONTACT.PERSONAL_EMAIL"));
               
                // The contact web address fills the card's first office web slot.
                rCard.SetFieldString(WCFieldID.Office_Web1, FillFieldString(CurrentContact, "TBL_CONTACT.CONTACTWEBADDRESS"));

                // The Act instant-message ID goes to the card's first instant-message field.
                rCard.SetFieldString(WCFieldID.Skype1, FillFieldString(CurrentContact, "TBL_CONTACT.INSTANTMSGID"));

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 11");

                // The birthday is read as a DateTime; a null Act value arrives here as year 1
                // January 1.
                DateTime tmpDate = FillFieldDate(CurrentContact, "TBL_CONTACT.BIRTHDATE");

                // A year of 4000 or later, or exactly year 1 January 1, counts as no birthday and
                // removes the card field; any other date is stored on the card.
                if (tmpDate.Year >= 4000 || (tmpDate.Year == 1 && tmpDate.Month == 1 && tmpDate.Day == 1))
                    rCard.RemoveFieldByFieldID(WCFieldID.Birthday);
                else
                {
                    // An existing birthday field is updated in place; otherwise a new field is
                    // created, set and added to the card.
                    fld = rCard.GetField(WCFieldID.Birthday);
                    if (fld != null)
                    {
                        fld.SetValue(tmpDate);
                    }
                    else
                    {
                        fld = new WSField(WCFieldID.Birthday);
                        fld.SetValue(tmpDate);
                        rCard.SetField(ref fld);
                    }
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 12");

                // The ten Act user fields map one-to-one to the ten custom content fields, USER1
                // to User_Custom_Content1 and so on.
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

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 13");

                //Get Notes
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "ActImp.GetContactByCard :GetNotes");
                // Notes are fetched for this contact only and reused by both note loops below.
                NoteList notes = m_ActFramework.Notes.GetNotes(null, CurrentContact);
                using RichTextBox NoteTxBox = new RichTextBox();
                // The RichTextBox only converts RTF note bodies to plain text and is disposed when
                // the method returns; both loops reuse it.
                string noteText = "";
                // Collects the text of every note whose plain text starts with the 16-character
                // note marker and concatenates it in list order with no separator; two marked
                // notes with text A and B give AB.
                for (int ii = 0; ii < notes.Count; ii++)
                {
                    if (!String.IsNullOrEmpty(notes[ii].NoteText))
                    {
                        NoteTxBox.Rtf = notes[ii].NoteText;
                        // The marker has to be at position 0 and is matched case-insensitively; a
                        // marker that appears later in the text does not count.
                        if (NoteTxBox.Text.IndexOf("[WorldCard_Note]", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // Substring(16) drops the 16-character marker so only the user's note
                            // text is kept.
                            string tmpStr = NoteTxBox.Text.Substring(16);
                            noteText += tmpStr;
                        }
                    }
                }

                // The card note is overwritten every time, with an empty string when no marked
                // note exists.
                rCard.SetFieldString(WCFieldID.Note, noteText);

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 14");
                // get logo, front back images
                bool bFrontImgDownloaded = false;
                // Each flag records whether an image of that kind was set from an Act attachment;
                // kinds still false after the loop are passed an empty path below.
                bool bBackImgDownloaded = false;
                bool bLogoImgDownloaded = false;
                bool rtn = false;

                // The attachment scan runs only after SignIn has stored a database path; without
                // one, all three image kinds get an empty path.
                if (!String.IsNullOrEmpty(m_DBPath))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 15");
                    String DBTmpStr = "";
                    String TmpStr = "";
                    String PicTmpStr = "";
                    // DBTmpStr is the database folder, the text before the last backslash; for
                    // example a database file D:\Data\Db.pad gives D:\Data.
                    DBTmpStr = m_DBPath.Substring(0, m_DBPath.LastIndexOf(@"\", StringComparison.OrdinalIgnoreCase));
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 16 - DBTmpStr : " + DBTmpStr);
                    // The same note list is scanned again, this time for image markers.
                    for (int i = 0; i < notes.Count; i++)
                    {
                        // Only notes that have an attachment and non-empty text are examined; the
                        // marker at the start of the plain text chooses logo, front or back image.
                        if (notes[i].HasAttachment && !String.IsNullOrEmpty(notes[i].NoteText))
                        {
                            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 17 - NoteAttImage has Attachment");
                            NoteTxBox.Rtf = notes[i].NoteText;
                            // Like the note marker, each image marker must begin the plain text
                            // and is matched case-insensitively.
                            if (NoteTxBox.Text.IndexOf("[WorldCard_Logo]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 18 - WorldCard_Logo");
                                Attachment attach = notes[i].Attachment;
                                // The extension comparison is exact and case-sensitive, so an
                                // attachment ending .JPG is skipped.
                                if (string.Compare(attach.FileExtension, ".jpg") == 0)
                                {
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 19 - WorldCard_Logo");

                                    // Substring(2) drops the first two characters; for a file name
                                    // \\srv\share\a.jpg this gives srv\share\a.jpg, and the cut at
                                    // the next backslash below leaves \share\a.jpg.
                                    TmpStr = attach.FileName.Substring(2);
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 20 - WorldCard_Logo TmpStr : " + TmpStr);
                                    int slashIndex = TmpStr.IndexOf(@"\", StringComparison.OrdinalIgnoreCase);
                                    PicTmpStr = TmpStr.Substring(slashIndex);//To delete network path
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 21 - WorldCard_Logo PicTmpStr : " + PicTmpStr);
                                    // The trimmed path is only written to the log; UpdateImage
                                    // receives the full attachment file name.
                                    rtn = rCard.UpdateImage(attach.FileName, WSCard.CardImageType.CIT_LOGO);
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 22 - update logo rtn : " + rtn.ToString());
                                    if (rtn)
                                    {
                                        bLogoImgDownloaded = true;
                                    }
                                }
                            }
                            else if (NoteTxBox.Text.IndexOf("[WorldCard_FrontImage]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                // The front image branch follows the same steps as the logo branch
                                // and sets bFrontImgDownloaded on success.
                                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 23 - WorldCard_FrontImage ");
                                Attachment attach = notes[i].Attachment;
                                if (string.Compare(attach.FileExtension, ".jpg") == 0)
                                {
                                    TmpStr = attach.FileName.Substring(2);
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 24 - TmpStr : " + TmpStr);
                                    int slashIndex = TmpStr.IndexOf(@"\", StringComparison.OrdinalIgnoreCase);
                                    PicTmpStr = TmpStr.Substring(slashIndex);//To delete network path
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 25 - PicTmpStr : " + PicTmpStr);
                                    rtn = rCard.UpdateImage(attach.FileName, WSCard.CardImageType.CIT_FRONT);
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 26 - update FrontImage rtn : " + rtn.ToString());
                                    if (rtn)
                                    {
                                        bFrontImgDownloaded = true;
                                    }
                                }
                            }
                            else if (NoteTxBox.Text.IndexOf("[WorldCard_BackImage]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                // The back image branch follows the same steps and sets
                                // bBackImgDownloaded on success.
                                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 27 - WorldCard_BackImage ");
                                Attachment attach = notes[i].Attachment;
                                if (string.Compare(attach.FileExtension, ".jpg") == 0)
                                {
                                    TmpStr = attach.FileName.Substring(2);
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 28 - TmpStr : " + TmpStr);
                                    int slashIndex = TmpStr.IndexOf(@"\", StringComparison.OrdinalIgnoreCase);
                                    PicTmpStr = TmpStr.Substring(slashIndex);//To delete network path
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 29 - PicTmpStr : " + PicTmpStr);
                                    rtn = rCard.UpdateImage(attach.FileName, WSCard.CardImageType.CIT_BACK);
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 30 - update BackImage rtn : " + rtn.ToString());
                                    if (rtn)
                                    {
                                        bBackImgDownloaded = true;
                                    }
                                }
                            }
                        }
                    }
                }
             
                // Each image kind that was not set from an attachment is passed an empty path,
                // including every kind when no database path is stored.
                if (!bFrontImgDownloaded)
                {
                    rtn = rCard.UpdateImage("", WSCard.CardImageType.CIT_FRONT);
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 31 - update FrontPic to card, rtn : " + rtn.ToString());
                }

                if (!bBackImgDownloaded)
                {
                    rCard.UpdateImage("", WSCard.CardImageType.CIT_BACK);
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 32 - update BackPic to card, rtn : " + rtn.ToString());
                }

                if (!bLogoImgDownloaded)
                {
                    rCard.UpdateImage("", WSCard.CardImageType.CIT_LOGO);
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 33 - update Logo to card, rtn : " + rtn.ToString());
                }
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 34");
                // category encapsulated
                if (IsKeepCategoryInfo)
                {
                    // With IsKeepCategoryInfo, every named group that statically contains the
                    // contact is added to the card as a category; existing card categories are not
                    // cleared first.
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 35 , IsKeepCategoryInfo = true");

                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 36 , Get CategoryInfo");
                    SortCriteria[] CriteriaCollection;
                    // The group lookup takes sort criteria, so a single ascending sort on the
                    // full-name field is built here.
                    ContactFieldDescriptor fieldDescriptor = m_ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.FULLNAME", true);
                    CriteriaCollection = new SortCriteria[]{
                                                             new SortCriteria(fieldDescriptor, ListSortDirection.Ascending)
                                                            };

                    // Only static membership is queried, so groups whose membership is computed
                    // some other way are not included.
                    Act.Framework.Groups.GroupList grps = m_ActFramework.Groups.GetGroupsByStaticContact(CurrentContact, CriteriaCollection);


                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 37 , GetGroupsByStaticContact");
                    for (int i = 0; i < grps.Count; i++)
                    {
                        // Groups with an empty name are skipped.
                        if (!String.IsNullOrEmpty(grps[i].Name))//No ID here
                        {
                            rCard.Category.AddCate(null, grps[i].Name);
                        }
                    }

                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 38");
                }
                else
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 39");
                    // Without IsKeepCategoryInfo, all categories on the card are removed.
                    rCard.Category.RemoveAll();
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.GetContactByCard : Step 40");

                return true;

            }
            catch (Exception ex)
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV17.GetContactByCard(Exception) : " + ex.Message);

                return false;
            }
        }
        
        /// <summary>
        /// Update Contact Field
        /// </summary>
        /// <param name="CurrentContact"></param>
        /// <param name="FieldName"></param>
        /// <param name="FieldValue"></param>
        /// <param name="type"></param>
        private void UpdateFieldValue(ref Contact CurrentContact, string FieldName, object FieldValue, FieldType type)
        {
            // Writes one contact field by name and saves the contact at once; a null value is a
            // no-op, a default DateTime clears a date field, and read-only fields are skipped
            // without error.
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.UpdateFieldValue : Step 1");
            // null means leave the Act field unchanged, which differs from an empty string, which
            // overwrites it.
            if (FieldValue == null)
                return;
            // For example SetContactByCard's missing-birthday branch passes year 1 January 1,
            // which equals new DateTime() and is turned into null here.
            if (type == FieldType.DateTime)
            {
                if ((DateTime)FieldValue == new DateTime())
                    FieldValue = null; // a default date is no date: the field is cleared
            }

            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.UpdateFieldValue : Step 2");
            // The descriptor lookup throws if the name is unknown, and that exception propagates
            // to the caller's catch.
            ContactFieldDescriptor fieldDescriptor = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);

            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.UpdateFieldValue : Step 3");
            // Read-only fields are skipped silently, so no exception or error message is produced
            // for them.
            if (!fieldDescriptor.IsReadOnly)
            {
                // The cast chooses the SetValue overload matching the declared type; a value of
                // another type throws InvalidCastException, for example a string passed with
                // FieldType.Int32.
                switch (type)
                {
                    case FieldType.Boolean:
                        fieldDescriptor.SetValue(CurrentContact, (bool)FieldValue);
                        break;
                    case FieldType.DateTime:
                        // Casting to DateTime? accepts both a boxed DateTime and null, so a
                        // cleared date reaches SetValue as null.
                        fieldDescriptor.SetValue(CurrentContact, (DateTime?)FieldValue);
                        break;
                    case FieldType.Int32:
                        fieldDescriptor.SetValue(CurrentContact, (int)FieldValue);
                        break;
                    case FieldType.String:
                        fieldDescriptor.SetValue(CurrentContact, (string)FieldValue);
                        break;
                    default:
                        // Other field types pass the value uncast to the object overload.
                        fieldDescriptor.SetValue(CurrentContact, FieldValue);
                        break;
                }


                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.UpdateFieldValue : Step 4");
                // Update runs after every single field write, so fields written before a later
                // exception in SetContactByCard have already gone through Update.
                CurrentContact.Update();

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.UpdateFieldValue : Step 5");
            }
        }
        
        /// <summary>
        /// Update Contact
        /// </summary>
        /// <param name="strID"></param>
        /// <param name="rCard"></param>
        /// <param name="UpdateTime"></param>
        /// <param name="IsKeepImg"></param>
        /// <param name="ErrorMsg"></param>
        /// <param name="ErrorCnt"></param>
        /// <returns></returns>
        public bool SetContactByCard(String strID, WSCard rCard, ref DateTime UpdateTime, bool IsKeepImg, ref string ErrorMsg, ref int ErrorCnt)
        {
            // Writes rCard into the contact with ID strID field by field, then notes, images and
            // categories; returns the contact's new modification time through UpdateTime and
            // appends a localized message to ErrorMsg on failure.
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 1");
            // Holds the bracketed Act field name currently being written; it is set just before
            // each write so the catch block can name the field that failed.
            string card_actBase_StrFieldName = "";
            try
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 2");
                // An unknown ID returns false without touching ErrorMsg.
                Contact CurrentContact = GetContactByID(strID);

                if (CurrentContact == null)
                    return false;

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 3");

            #region  Name
                // strTemp is reused as scratch for each string value written below.
                string strTemp = "";
                if (rCard.Name.Count > 0)
                {
                    card_actBase_StrFieldName = "[FULLNAME]";
                    // The full name is built as first, space, middle, space, last with no
                    // trimming; parts A, empty, B give "A  B" with two spaces.
                    strTemp = rCard.Name[0].FirstName + " " + rCard.Name[0].MiddleName + " " + rCard.Name[0].LastName;

                    // Only the full name is written back; the separate first, middle and last Act
                    // fields read by GetContactByCard are not set here.
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.FULLNAME", strTemp, FieldType.String);
                }
            #endregion
                
                //Organization
            #region  Organization
                if (rCard.Organization.Count > 0)
                {
                    // Company, department and job title come from the first organization entry; a
                    // null value leaves the Act field unchanged, an empty one clears it.
                    card_actBase_StrFieldName = "[COMPANYNAME]";
                    
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.COMPANYNAME", rCard.Organization[0].Company, FieldType.String);
                    
                    card_actBase_StrFieldName = "[DEPARTMENT]";
                    
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.DEPARTMENT", rCard.Organization[0].Department, FieldType.String);
                    
                    card_actBase_StrFieldName = "[JOBTITLE]";
                    
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.JOBTITLE", rCard.Organization[0].Position, FieldType.String);

                }
            #endregion                

            #region  Phone
                //Phone
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 4");
                // For each phone, the Act field is left alone when rCard.Phone.IsFull is true and
                // this slot is empty; otherwise the value is written, so an empty slot on a card
                // whose list is not full clears the Act phone.
                strTemp = rCard.GetFieldString(WCFieldID.Office_TEL1);
                if(rCard.Phone.IsFull && String.IsNullOrEmpty(strTemp))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 5 , Phone is full && Office_TEL1 is not exist");
                }
                else
                {
                    card_actBase_StrFieldName = "[BUSINESS_PHONE]";
                    // The bracketed name set first identifies this field if the write throws.
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_PHONE", strTemp, FieldType.String);

                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 6");
                // Home phone uses the same rule with Home_TEL1.
                strTemp = rCard.GetFieldString(WCFieldID.Home_TEL1);
                if(rCard.Phone.IsFull && String.IsNullOrEmpty(strTemp))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 7 , Phone is full && Home_TEL1 is not exist");
                }
                else
                {
                    card_actBase_StrFieldName = "[HOME_PHONE]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_PHONE", strTemp, FieldType.String);

                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 8");
                // Mobile phone uses the same rule with Mobile1.
                strTemp = rCard.GetFieldString(WCFieldID.Mobile1);
                if (rCard.Phone.IsFull && String.IsNullOrEmpty(strTemp))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 9 , Phone is full && Mobile1 is not exist");
                }
                else
                {
                    card_actBase_StrFieldName = "[MOBILE_PHONE]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.MOBILE_PHONE", strTemp, FieldType.String);

                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 10");
                // Fax uses the same rule with Office_FAX1.
                strTemp = rCard.GetFieldString(WCFieldID.Office_FAX1);
                if (rCard.Phone.IsFull && String.IsNullOrEmpty(strTemp))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 11 , Phone is full && Mobile1 is not exist");
                }
                else
                {
                    card_actBase_StrFieldName = "[FAX_PHONE]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.FAX_PHONE", strTemp, FieldType.String);

                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 12");
                // Pager uses the same rule with Pager1.
                strTemp = rCard.GetFieldString(WCFieldID.Pager1);
                if (rCard.Phone.IsFull && String.IsNullOrEmpty(strTemp))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 13 , Phone is full && Mobile1 is not exist");
                }
                else
                {
                    card_actBase_StrFieldName = "[PAGER_PHONE]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.PAGER_PHONE", strTemp, FieldType.String);

                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 14");
                // Alternate phone uses the same rule with Other_TEL1.
                strTemp = rCard.GetFieldString(WCFieldID.Other_TEL1);
                if (rCard.Phone.IsFull && String.IsNullOrEmpty(strTemp))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 15 , Phone is full && Other_TEL1 is not exist");
                }
                else
                {
                    card_actBase_StrFieldName = "[ALTERNATE_PHONE]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.ALTERNATE_PHONE", strTemp, FieldType.String);
                }
                
            #endregion
                
                //Address
            #region  Address 1            
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 16");
                // The office address decides between three outcomes: Address full and field
                // missing leaves Act unchanged, a field with bin info copies five parts, and
                // anything else clears the five business address parts.
                WSField fld = rCard.Field(WCFieldID.Office_Address1);//Address0

                // This check uses rCard.Address.IsFull, the address counterpart of the phone rule
                // above.
                if (rCard.Address.IsFull && fld == null)
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 17 , Address1 is full&& Office_Address1 is not exist");
                }
                else
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 18");

                    // Country, city, state, postal code and first street line are copied from the
                    // field's bin info.
                    if (fld != null && fld.GetBinInfo() != null)
                    {
                        card_actBase_StrFieldName = "[BUSINESS_COUNTRYNAME]";
                        
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME", fld.GetBinInfo().country, FieldType.String);
                        
                        card_actBase_StrFieldName = "[BUSINESS_CITY]";
                        
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_CITY", fld.GetBinInfo().city, FieldType.String);
                        
                        card_actBase_StrFieldName = "[BUSINESS_STATE]";
                        
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_STATE", fld.GetBinInfo().state, FieldType.String);
                        
                        card_actBase_StrFieldName = "[BUSINESS_POSTALCODE]";
                        
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_POSTALCODE", fld.GetBinInfo().zip, FieldType.String);
                        card_actBase_StrFieldName = "[BUSINESS_LINE1]";
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 19");
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_LINE1", fld.GetBinInfo().Street, FieldType.String);                        
                    }
                    else
                    {
                        // Clearing writes empty strings rather than null, because null would make
                        // UpdateFieldValue skip the field.
                        card_actBase_StrFieldName = "[BUSINESS_COUNTRYNAME]";
                        
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME", "", FieldType.String);
                       
                        card_actBase_StrFieldName = "[BUSINESS_CITY]";
                        
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_CITY", "", FieldType.String);
                        
                        card_actBase_StrFieldName = "[BUSINESS_STATE]";
                        
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_STATE", "", FieldType.String);
                        
                        card_actBase_StrFieldName = "[BUSINESS_POSTALCODE]";
                        
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_POSTALCODE", "", FieldType.String);
                        
                        card_actBase_StrFieldName = "[BUSINESS_LINE1]";
                        
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_LINE1", "", FieldType.String);
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 20");
                    }      
                }
                
            #endregion
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 21");
                //Address 1(ONLY 2 addresses for business card)
                fld = rCard.Field(WCFieldID.Home_Address1);//Address1

                // The home address follows the same three-way rule using the HOME_ Act fields.
                if (rCard.Address.IsFull && fld == null)
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 22 , Address1 is full&& Home_Address1 is not exist");
                }
                else
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 23");
                    // Bin info parts map to HOME_COUNTRYNAME, HOME_CITY, HOME_STATE,
                    // HOME_POSTALCODE and HOME_LINE1.
                    if (fld != null && fld.GetBinInfo() != null)
                    {
                    
                        card_actBase_StrFieldName = "[HOME_COUNTRYNAME]";
                        
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_COUNTRYNAME", fld.GetBinInfo().country, FieldType.String);
                        
                        card_actBase_StrFieldName = "[HOME_CITY]";
                        
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_CITY", fld.GetBinInfo().city, FieldType.String);
                        
                        card_actBase_StrFieldName = "[HOME_STATE]";
                        
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_STATE", fld.GetBinInfo().state, FieldType.String);
                        
                        card_actBase_StrFieldName = "[HOME_POSTALCODE]";
                        
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_POSTALCODE", fld.GetBinInfo().zip, FieldType.String);
                        
                        card_actBase_StrFieldName = "[HOME_LINE1]";
                        
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_LINE1", fld.GetBinInfo().Street, FieldType.String);

                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 24");
                    }
                    else
                    {
                        // Home address parts are cleared with empty strings for the same reason as
                        // the business parts.
                        card_actBase_StrFieldName = "[HOME_COUNTRYNAME]";
                        
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_COUNTRYNAME", "", FieldType.String);
                        
                        card_actBase_StrFieldName = "[HOME_CITY]";
                       
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_CITY", "", FieldType.String);
                        
                        card_actBase_StrFieldName = "[HOME_STATE]";
                        
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_STATE", "", FieldType.String);
                        
                        card_actBase_StrFieldName = "[HOME_POSTALCODE]";
                        
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_POSTALCODE", "", FieldType.String);
                        
                        card_actBase_StrFieldName = "[HOME_LINE1]";
                        
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_LINE1", "", FieldType.String);
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 25");
                    }     
                }

            #region Email

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 26");
                // E-mail follows the phone rule using rCard.EMail.IsFull; the office slot maps to
                // BUSINESS_EMAIL.
                strTemp = rCard.GetFieldString(WCFieldID.Office_Email1);
                // When the e-mail list is full and this slot is empty, BUSINESS_EMAIL keeps its
                // current Act value.
                if (rCard.EMail.IsFull && String.IsNullOrEmpty(strTemp))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 27 , Email is full && Office_Email1 is not exist");
                }
                else
                {
                    card_actBase_StrFieldName = "[BUSINESS_EMAIL]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_EMAIL", strTemp, FieldType.String);

                }
              
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 28");
                strTemp = rCard.GetFieldString(WCFieldID.Home_Email1);
                if (rCard.EMail.IsFull && String.IsNullOrEmpty(strTemp))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 29 , EMail is full && Home_Email1 is not exist");
                }
                else
                {
                    card_actBase_StrFieldName = "[PERSONAL_EMAIL]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.PERSONAL_EMAIL", strTemp , FieldType.String);

                }
                                                
            #endregion
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 30");
            #region Web

                // Web follows the same rule using rCard.Web.IsFull and writes CONTACTWEBADDRESS.
                strTemp = rCard.GetFieldString(WCFieldID.Office_Web1);
                if (rCard.Web.IsFull && String.IsNullOrEmpty(strTemp))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 31 , Web is full && Office_Web1 is not exist");
                }
                else
                {
                    card_actBase_StrFieldName = "[CONTACTWEBADDRESS]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.CONTACTWEBADDRESS", strTemp, FieldType.String);

                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 32");

            #endregion

            #region IM

                // The instant-message field follows the same rule using rCard.Ims.IsFull and
                // writes INSTANTMSGID.
                strTemp = rCard.GetFieldString(WCFieldID.Skype1);
                if (rCard.Ims.IsFull && String.IsNullOrEmpty(strTemp))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 33 , Im is full && Skype1 is not exist");
                }
                else
                {
                    card_actBase_StrFieldName = "[INSTANTMSGID]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.INSTANTMSGID", strTemp, FieldType.String);

                }
                
            #endregion
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 34");
            #region Birthday
              
                // Birthday: a present card field is written, a missing one clears the Act
                // birthdate unless rCard.Date.IsFull, in which case Act is left unchanged.
                fld = rCard.GetField(WCFieldID.Birthday);
                if (rCard.Date.IsFull && fld == null)
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 35 , Date is full && Birthday1 is not exist");
                }
                else
                {
                    if (fld != null)
                    {
                        card_actBase_StrFieldName = "[BIRTHDATE]";
                        
                        // ToDateTimeValue supplies the date; if it returns the default DateTime,
                        // UpdateFieldValue clears the Act field the same way as the missing-field
                        // branch.
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BIRTHDATE", fld.ToDateTimeValue(), FieldType.DateTime);
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 36");
                    }
                    else
                    {
                        // This string parsed with the current culture gives year 1 January 1, the
                        // value UpdateFieldValue treats as no date.
                        string strDate = "0001/01/01";
                        card_actBase_StrFieldName = "[BIRTHDATE]";
                        
                        // Passing this date with FieldType.DateTime makes UpdateFieldValue set the
                        // birthdate to null.
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BIRTHDATE", Convert.ToDateTime(strDate), FieldType.DateTime);

                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 37");

                    } 
                }
                
            #endregion
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 38");
                //Custom
            #region Custom

                card_actBase_StrFieldName = "[User_Custom_Content1]";
                // The ten custom fields are written with no IsFull check; each Act USER field
                // takes the matching card value, with null values skipped by UpdateFieldValue.
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER1", rCard.GetFieldString(WCFieldID.User_Custom_Content1), FieldType.String);
                card_actBase_StrFieldName = "[User_Custom_Content2]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER2", rCard.GetFieldString(WCFieldID.User_Custom_Content2), FieldType.String);
                card_actBase_StrFieldName = "[User_Custom_Content3]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER3", rCard.GetFieldString(WCFieldID.User_Custom_Content3), FieldType.String);
                card_actBase_StrFieldName = "[User_Custom_Content4]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER4", rCard.GetFieldString(WCFieldID.User_Custom_Content4), FieldType.String);
                card_actBase_StrFieldName = "[User_Custom_Content5]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER5", rCard.GetFieldString(WCFieldID.User_Custom_Content5), FieldType.String);
                card_actBase_StrFieldName = "[User_Custom_Content6]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER6", rCard.GetFieldString(WCFieldID.User_Custom_Content6), FieldType.String);
                card_actBase_StrFieldName = "[User_Custom_Content7]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER7", rCard.GetFieldString(WCFieldID.User_Custom_Content7), FieldType.String);
                card_actBase_StrFieldName = "[User_Custom_Content8]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER8", rCard.GetFieldString(WCFieldID.User_Custom_Content8), FieldType.String);
                card_actBase_StrFieldName = "[User_Custom_Content9]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER9", rCard.GetFieldString(WCFieldID.User_Custom_Content9), FieldType.String);
                card_actBase_StrFieldName = "[User_Custom_Content10]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER10", rCard.GetFieldString(WCFieldID.User_Custom_Content10), FieldType.String);
                card_actBase_StrFieldName = "[User_Custom_Content10]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER10", rCard.GetFieldString(WCFieldID.User_Custom_Content10), FieldType.String);
            #endregion
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 39");
                //Notes
            #region Notes
                //For Notes
                NoteList notes = m_ActFramework.Notes.GetNotes(null, CurrentContact);
                using RichTextBox NoteTxBox = new RichTextBox();
                // notes was read before any note below is created, so both deletion passes work on
                // this same snapshot of existing notes.
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 40");
                //Delete the notes written by WorldCard
                for (int i = 0; i < notes.Count; i++)
                {
                    // Every note whose plain text begins with the note marker is deleted before a
                    // fresh one is written, so one sync leaves at most one marked note from this
                    // step.
                    if (!String.IsNullOrEmpty(notes[i].NoteText))
                    {
                        NoteTxBox.Rtf = notes[i].NoteText;
                        // The match is case-insensitive and must be at position 0, the same test
                        // GetContactByCard uses when reading notes back.
                        if (NoteTxBox.Text.IndexOf("[WorldCard_Note]", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            m_ActFramework.Notes.DeleteNote(notes[i]);
                        }
                    }
                }
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 41");
                // Record named notes, because of need to update image.
                NoteType noteType = new NoteType(SystemNoteType.Note);
                // The note written here and any image notes created below share this timestamp and
                // the plain note type.
                DateTime dateNow = DateTime.Now;
                // An empty card note creates no new note, so after the deletion above the contact
                // has no marked note at all.
                if (!String.IsNullOrEmpty(rCard.GetFieldString(WCFieldID.Note)))
                {
                    // Setting Text and then reading Rtf turns marker plus note text into an RTF
                    // body; GetContactByCard reverses this and strips the marker.
                    NoteTxBox.Text = "[WorldCard_Note]" + rCard.GetFieldString(WCFieldID.Note);
                    // CreateNote attaches the note to CurrentContact, and Update saves it.
                    Note noteupdated = m_ActFramework.Notes.CreateNote(noteType, NoteTxBox.Rtf, dateNow, false, CurrentContact);
                    noteupdated.Update();                    
                }
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 42");
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 43");
                // Only with IsKeepImg are old image notes deleted and new ones created; with
                // IsKeepImg false, existing image notes on the contact stay as they are.
                if (IsKeepImg)
                {
                    //Save Images as attachments for Notes
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 44 - IsKeepImg == true");
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 45 - Notes.Count" + notes.Count.ToString());
                    // Image notes are matched by the logo, front and back markers, tested in that
                    // order.
                    for (int i = 0; i < notes.Count; i++)
                    {
                        if (!String.IsNullOrEmpty(notes[i].NoteText))
                        {
                            NoteTxBox.Rtf = notes[i].NoteText;
                            if (NoteTxBox.Text.IndexOf("[WorldCard_Logo]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                m_ActFramework.Notes.DeleteNote(notes[i]);
                                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 46 - DeleteNoteWorldCard_Logo");
                            }
                            else if (NoteTxBox.Text.IndexOf("[WorldCard_FrontImage]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                m_ActFramework.Notes.DeleteNote(notes[i]);
                                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 47 - DeleteNoteWorldCard_FrontImage");
                            }
                            else if (NoteTxBox.Text.IndexOf("[WorldCard_BackImage]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                m_ActFramework.Notes.DeleteNote(notes[i]);
                                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 48 - DeleteNoteWorldCard_BackImage");
                            }
                        }
                    }
                    // After the old image notes are removed, one new note is created for each
                    // image file that exists.
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 49");

                    //WorldCard_Logo
                    if (File.Exists(rCard.Logo))
                    {
                        // File.Exists is false for a null, empty or missing path, so a card
                        // without a logo simply creates no logo note.
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 50 - WorldCard_Logo");
                        // The note body is only the marker, which is how GetContactByCard later
                        // tells the three image kinds apart.
                        NoteTxBox.Text = "[WorldCard_Logo]";
                        Note noteInserted = m_ActFramework.Notes.CreateNote(noteType, NoteTxBox.Rtf, dateNow, false, CurrentContact);
                        // The attachment is built from the card's logo file and cast to Attachment
                        // before being set on the note.
                        noteInserted.Attachment = (Attachment)m_ActFramework.SupplementalFileManager.CreateAttachment(Act.Framework.SupplementalFiles.AttachmentMate.Note, rCard.Logo, "0", false);
                        // The display name is fixed per image kind, so every synced logo shows the
                        // same name in Act.
                        noteInserted.Attachment.DisplayName = "WorldCard_Logo.jpg";
                        // Update saves the note together with its attachment.
                        noteInserted.Update();
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 51 - WorldCard_Logo");
                    }

                    //WorldCard_FrontImage
                    if (File.Exists(rCard.Front_Pic))
                    {
                        // The front image note follows the same steps with the front marker and
                        // rCard.Front_Pic.
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 52 - WorldCard_FrontImage");
                        NoteTxBox.Text = "[WorldCard_FrontImage]";
                        Note noteInserted = m_ActFramework.Notes.CreateNote(noteType, NoteTxBox.Rtf, dateNow, false, CurrentContact);
                        noteInserted.Attachment = (Attachment)m_ActFramework.SupplementalFileManager.CreateAttachment(Act.Framework.SupplementalFiles.AttachmentMate.Note, rCard.Front_Pic, "0", false);
                        noteInserted.Attachment.DisplayName = "WorldCard_FrontImage.jpg";
                        noteInserted.Update();
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 53 - WorldCard_FrontImage");
                    }

                    //WorldCard_BackImage
                    if (File.Exists(rCard.Back_Pic))
                    {
                        // The back image note follows the same steps with the back marker and
                        // rCard.Back_Pic.
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 54 - WorldCard_BackImage");
                        NoteTxBox.Text = "[WorldCard_BackImage]";
                        Note noteInserted = m_ActFramework.Notes.CreateNote(noteType, NoteTxBox.Rtf, dateNow, false, CurrentContact);
                        noteInserted.Attachment = (Attachment)m_ActFramework.SupplementalFileManager.CreateAttachment(Act.Framework.SupplementalFiles.AttachmentMate.Note, rCard.Back_Pic, "0", false);
                        noteInserted.Attachment.DisplayName = "WorldCard_BackImage.jpg";
                        noteInserted.Update();
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 55 - WorldCard_BackImage");
                    }
                }
                 
            #endregion
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 56");
            #region  Category
                // Categories only add the contact to groups; this block removes no existing group
                // membership, and a card with no categories skips it.
                if (rCard.Category.Count > 0)
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 57 - rCard.Category.Count > 0");

                    // The contact is wrapped in a one-item list because the group membership calls
                    // take contact lists.
                    ContactList tmpContacts = m_ActFramework.Contacts.GetContactAsContactList(CurrentContact);
                    //find all groups
                    SortCriteria[] CriteriaCollection;
                    // GetGroups takes sort criteria, so an ascending full-name sort is built as in
                    // GetContactByCard.
                    ContactFieldDescriptor fieldDescriptor = m_ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.FULLNAME", true);
                    CriteriaCollection = new SortCriteria[]{
                                                                new SortCriteria(fieldDescriptor, ListSortDirection.Ascending)
                                                            };

                    // All groups are loaded once and this list is used for every category below.
                    GroupList grps = m_ActFramework.Groups.GetGroups(CriteriaCollection);
                    // findgroup records whether any existing group matched the current category
                    // and is reset after each category.
                    bool findgroup = false;
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 58");

                    //add contact to group if it match specific naming
                    if (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate)
                    {
                        // In this tree mode each category name is matched directly against group
                        // names.
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 59 - UTM_SLayerMCate");
                        // For example, with categories X and Y and an existing group X, the
                        // contact is appended to X and a new group Y is created containing it.
                        for (int i = 0; i < rCard.Category.Count; i++)
                        {
                            // Categories whose ID WCSpecCategory.IsUnFiled accepts are skipped and
                            // never become groups.
                            if (WCSpecCategory.IsUnFiled(rCard.Category[i].ID))
                                continue;
                            // Every group with an equal name gets the contact appended, not only
                            // the first match.
                            for (int j = 0; j < grps.Count; j++)
                            {
                                // CompareTo is a culture-sensitive, case-sensitive comparison, so
                                // names that differ only in case do not match.
                                if (rCard.Category[i].Name.CompareTo(grps[j].Name) == 0)
                                {
                                    findgroup = true;
                                    // Each matching group is saved right after the contact is
                                    // appended.
                                    grps[j].AppendStaticContacts(tmpContacts);
                                    grps[j].Update();
                                }
                            }
                            // When no group matched, a new group named after the category is
                            // created with the contact as its only static member.
                            if (!findgroup)
                            {
                                Group groupClass = m_ActFramework.Groups.CreateGroup();
                                groupClass.Name = rCard.Category[i].Name;
                                groupClass.SetStaticContacts(tmpContacts);
                                groupClass.Update();
                            }

                            // The flag is reset so the next category starts unmatched.
                            findgroup = false;
                        }

                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 59");

                    }
                    else
                    {

                        // In the other tree mode each category is mapped to its root category
                        // name, and that root name is matched against groups.
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 60 - UTM_MLayerSCate");
                        //M Layer - S Layer
                        WCTreeView mastercategory = null;
                        // The category tree for the current project's database and default label
                        // is loaded into mastercategory.
                        WSSystem.GetSystem().GetDB().GetDBTree(WSSystem.GetSystem().GetCurrProject().DBID, (int)WSSystem.GetSystem().GetDefaultLabel(), out mastercategory);

                        // If the tree cannot be loaded, mastercategory stays null and no category
                        // is applied to groups.
                        if (mastercategory != null)
                        {
                            // For example, a category whose root is named R adds the contact to a
                            // group R, or creates R when no such group exists.
                            for (int i = 0; i < rCard.Category.Count; i++)
                            {
                                if (WCSpecCategory.IsUnFiled(rCard.Category[i].ID))
                                    continue;
                                for (int j = 0; j < grps.Count; j++)
                                {
                                    // The root name is looked up for each group comparison;
                                    // matching works as in the other mode.
                                    if (mastercategory.GetRootCategoryName(rCard.Category[i].ID).CompareTo(grps[j].Name) == 0)
                                    {
                                        findgroup = true;
                                        grps[j].AppendStaticContacts(tmpContacts);
                                        grps[j].Update();
                                    }
                                }
                                if (!findgroup)
                                {
                                    Group groupClass = m_ActFramework.Groups.CreateGroup();
                                    // A newly created group takes the root category name, not the
                                    // category's own name.
                                    groupClass.Name = mastercategory.GetRootCategoryName(rCard.Category[i].ID);
                                    groupClass.SetStaticContacts(tmpContacts);
                                    groupClass.Update();
                                }

                                findgroup = false;
                            }
                        }
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 61");
                    }
                }
            #endregion                               
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 62");
                // A final save of the contact after notes and groups, although every field write
                // above was already saved through UpdateFieldValue.
                CurrentContact.Update();
                
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 63");
                // The caller receives LastModified as read after this final Update.
                UpdateTime = CurrentContact.LastModified;
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.SetContactByCard : Step 64 - ID: " + strID + " , Time :" + UpdateTime.ToString());
                return true;

            }
            catch (Exception ex)
            {
                // BackName labels the contact in the message; the field name is the last one set
                // before the failure, or empty if the failure happened before any field write, for
                // example inside GetContactByID.
                SyncACTException(ref ErrorMsg, rCard.BackName, card_actBase_StrFieldName, ex.Message, "ACT17");
                return false;
            }
        }

        /// <summary>
        /// Appends one localized error block to ErrorMsg so failures from many cards accumulate,
        /// and writes three log lines with the raw exception text.
        /// </summary>
        private void SyncACTException(ref string ErrorMsg, string BackName, string StrFieldName, string exMessage, string strActVersion)
        {
            // logMsg is written only to the log, never to ErrorMsg.
            string logMsg = "";
            // A log-only format with four placeholders: contact name, field name, version tag and
            // exception message.
            string msg = "聯絡人[{0}] 的欄位 {1} 資料有誤，[{2}]回傳的訊息：" + Environment.NewLine + "{3}。";

            // The UI format string comes from ACTErrorMsg and uses the same four placeholders in
            // the same order.
            string errorDescription = ACTErrorMsg();
            // Brackets are removed from the field name for the UI text, so [BUSINESS_PHONE]
            // appears as BUSINESS_PHONE, and a newline ends each block.
            ErrorMsg += string.Format(errorDescription, BackName, StrFieldName.Replace("[", string.Empty).Replace("]", string.Empty), strActVersion, exMessage) + Environment.NewLine;
            // The log copy keeps the brackets around the field name.
            logMsg += string.Format(msg, BackName, StrFieldName, strActVersion, exMessage) + Environment.NewLine;
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV17.SetContactByCard(Exception) : ErrorMsgft" + errorDescription);
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV17.SetContactByCard(Exception) : "+ exMessage);
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV17.SetContactByCard(Exception) ErrorMsg :" + logMsg);

        }

        // error message to UI
        private string GetString(MLG_WSBCARDFIELD.strID sID)
        {
            // Looks up sID in the WSBCARDFIELD.MLG UI string table; when the system singleton is
            // null, an empty label is returned.
            if (GetSystem() != null)
                return GetSystem().GetUIString("WSBCARDFIELD.MLG", (int)sID);
            else
                return "";
        }
        /// <summary>
        /// Builds a composite format string with four labeled lines, {0} contact, {1} field, {2}
        /// version and {3} message, followed by a separator line; SyncACTException fills it with
        /// string.Format.
        /// </summary>
        public string ACTErrorMsg()
        {
            // A fixed underline separating consecutive error blocks in ErrorMsg.
            string strLine = "______________________________________________________________________________";
            // Each localized label is wrapped by AddBrackets before its placeholder, so the label
            // text ends up inside brackets and is followed by a colon.
            return AddBrackets(GetString(MLG_WSBCARDFIELD.strID.ID_CONTACT)) + "{0}" + Environment.NewLine +
                   AddBrackets(GetString(MLG_WSBCARDFIELD.strID.ID_FIELD_NAME)) + "{1}" + Environment.NewLine +
                   AddBrackets(GetString(MLG_WSBCARDFIELD.strID.ID_VERSION)) + "{2}" + Environment.NewLine +
                   AddBrackets(GetString(MLG_WSBCARDFIELD.strID.ID_ERROR_MSG)) + "{3}。" + Environment.NewLine +
                   strLine + Environment.NewLine;
        }

        /// <summary>
        /// Wraps a label in square brackets and appends a colon; for example "Field" becomes
        /// "[Field]:".
        /// </summary>
        private string AddBrackets(string strLanguage)
        {
            // string.Format is used only to insert the label between the fixed brackets and colon.
            return (string.Format("[{0}]:", strLanguage));
        }

        /// <summary>
        /// Create Act! Contact
        /// </summary>
        /// <param name="strTempID"></param>
        /// <returns></returns>
        public bool CreateContact(out string strTempID)
        {
            // Creates an empty Act contact, saves it and returns its ID string, which
            // GetContactByID, SetContactByCard and DeleteContact accept; on any failure the ID is
            // null and false is returned.
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.CreateContact : Step 1");
            try
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.CreateContact : Step 2");
               
                // The out parameter is cleared first so it is defined even if CreateContact
                // throws.
                strTempID = null;
                // The ID is read before the contact is saved; if the save that follows throws, the
                // catch still returns false and a null ID.
                Contact CurrentContact = m_ActFramework.Contacts.CreateContact();
                strTempID = CurrentContact.ID.ToString();//After createdm there is no empty, but no update is exectued.
                
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.CreateContact : Step 3 - strTempID" + strTempID);
                
                //Important
                CurrentContact.Update();
                
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.CreateContact : Step 4");
                return true;
            }
            catch (Exception ex)
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV17.CreateContact(Exception) : " + ex.Message);
                // The out value is reset because an ID may already have been assigned before the
                // failure.
                strTempID = null;
                return false;
            }
        }

        /// <summary>
        /// Delete Contacts
        /// </summary>
        /// <param name="strID"></param>
        public eStatusMsg  DeleteContact(String strID)
        {
            // Deletes the contact only when its ContactType is ContactType.Contact; any other type
            // returns InsufficientPermissions and deletes nothing.
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.DeleteContact : Step 1");
            try
            { 
                // An unknown or malformed ID leads into the catch below and is reported as
                // Other_Error.
                Contact CurrentContact = GetContactByID(strID); 
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.DeleteContact : Step 2");
                // The type check happens before DeleteContact is called, so only ordinary contacts
                // are ever deleted here.
                if (CurrentContact.ContactType == ContactType.Contact)
                {
                    m_ActFramework.Contacts.DeleteContact(CurrentContact);
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.DeleteContact(Success) : Step 3");
                    return eStatusMsg.Success;
                }
                else
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV17.DeleteContact(InsufficientPermissions) : Step 4");
                    // This status only reports that the contact type was not eligible; no Act
                    // permission check is made here.
                    return eStatusMsg.InsufficientPermissions;
                }
            }
            catch (Exception ex)
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV17.DeleteContact(Exception) : " + ex.Message);
                // Any exception during lookup or deletion becomes Other_Error after being logged.
                return eStatusMsg.Other_Error;
            }
            
        }

        #endregion
    }
}
