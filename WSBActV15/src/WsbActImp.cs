/*
 * Bridges MiriVio.WSCard records and contacts in an Act! database through the Act.Framework SDK.
 * It signs in to a database file, lists contacts, copies a contact's fields, notes, attached
 * images and group memberships onto a card, and writes a card back onto a contact. The constructor
 * hooks assembly resolution so the Act SDK DLLs load from the ActLib\SDK_15 folder under the
 * application directory, and Init must then create the ActFramework object that every later call
 * uses. SignIn stores the database path that GetContactByCard needs for image attachments, and
 * GetContactCount caches the contact list that GetContactIDByIndex indexes into. Card note text
 * and images live in Act notes whose plain text begins with a bracketed marker, and both
 * directions find them by that prefix.
 */
using System;
using System.ComponentModel;
using System.Linq;

using System.Windows.Forms;

using Microsoft.Win32;

using Act.Shared;
using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.Groups;
using Act.Framework.Notes;
using Act.Framework.SupplementalFiles;

using Act.Shared.Collections;

using WSBSystem;
using static WSBSystem.ActCommmon;
using WSBUtility;

using System.IO;
using System.Reflection;

using WCSQLDB;

namespace WSBActV15
{
    /// <summary>
    /// Holds one Act session per instance. The three fields below are filled by Init,
    /// GetContactCount and SignIn and read by the other methods. Most public methods log each step
    /// to the WMSync log and turn exceptions into a false or eStatusMsg result instead of letting
    /// them reach the caller.
    /// </summary>
    public class WsbActImp
    {
        /// <summary>
        /// Created by Init. Every contact, note, group and session call in this class goes through
        /// it, so it is null until Init succeeds.
        /// </summary>
        ActFramework m_ActFramework;        
        /// <summary>
        /// Contact list taken by the most recent GetContactCount call; GetContactIDByIndex reads
        /// positions from it.
        /// </summary>
        ContactList m_AllContacts;
        /// <summary>
        /// Path of the database file from the last successful SignIn. It is empty until then, and
        /// GetContactByCard reads no image attachments while it is empty.
        /// </summary>
        string m_DBPath = "";

        /// <summary>
        /// Folder from which the assembly resolver loads the Act SDK DLLs.
        /// </summary>
        string m_LibPath;

        /// <summary>
        /// Registers the resolver before any Act type is used, because the runtime raises
        /// AssemblyResolve only after its own lookup fails. Init, which first creates an
        /// ActFramework, therefore has to run after construction.
        /// </summary>
        public WsbActImp()
        {
            string appDomain = System.AppDomain.CurrentDomain.BaseDirectory;
            // Plain string concatenation: no separator is inserted between the base directory and
            // ActLib.
            m_LibPath = appDomain + @"ActLib\SDK_15";

            System.AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
        }

        /// <summary>
        /// Maps a requested assembly's display name to a DLL in m_LibPath. Names arrive in the form
        /// "Act.Framework, Version=..., Culture=..., PublicKeyToken=...", so testing the simple
        /// name plus a trailing comma matches Act.Framework but not a longer name such as
        /// Act.Framework.Extra. Returning null tells the runtime that this handler could not
        /// resolve the name, and the original load failure proceeds.
        /// </summary>
        Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // 根據組件名稱,決定返回哪個dll

            // 取得現在要找的組件名稱
            var asmName = args.Name;

            //判斷是那個dll才要自行決定返回哪個
            var dllPath = "";
            if (asmName.StartsWith("Act.Framework,"))
            {
                dllPath = Path.Combine(m_LibPath, "Act.Framework.dll");
            }
            else if (asmName.StartsWith("Act.Shared.Collections,"))
            {
                dllPath = Path.Combine(m_LibPath, "Act.Shared.Collections.dll");
            }
            else if (asmName.StartsWith("Act.Shared.Diagnostics,"))
            {
                dllPath = Path.Combine(m_LibPath, "Act.Shared.Diagnostics.dll");
            }
            else if (asmName.StartsWith("Act.Shared.Windows.Forms,"))
            {
                dllPath = Path.Combine(m_LibPath, "Act.Shared.Windows.Forms.dll");
            }
            else if (asmName.StartsWith("Act.Shared.Licensing,"))
            {
                dllPath = Path.Combine(m_LibPath, "Act.Shared.Licensing.dll");
            }
            else if (asmName.StartsWith("Act.Shared.Utilities,"))
            {
                dllPath = Path.Combine(m_LibPath, "Act.Shared.Utilities.dll");
            }
            else if (asmName.StartsWith("Act.Shared.Config"))
            {
                // Unlike the other tests, this prefix has no trailing comma, so any name that
                // begins with Act.Shared.Config resolves to this file.
                dllPath = Path.Combine(m_LibPath, "Act.Shared.Config.dll");
            }

            // An empty path means the name is not one of the listed Act assemblies; such requests
            // are left to the runtime's normal failure.
            if (!string.IsNullOrEmpty(dllPath))
            {
                try
                {
                    // LoadFrom throws for a missing or unloadable file. The empty catch swallows
                    // that, so the handler falls through to return null instead of raising from
                    // inside assembly resolution.
                    var asm = System.Reflection.Assembly.LoadFrom(dllPath);
                    if (asm != null)
                    {
                        return asm;
                    }
                }
                catch (Exception) { }
            }

            return null;
        }

        /// <summary>
        /// Shared accessor for the WSBSystem singleton, used here for logging, UI strings, product
        /// settings and the project database.
        /// </summary>
        private WSBSystem.WSSystem GetSystem()
        {
            return WSBSystem.WSSystem.GetSystem();
        }
                

        /// <summary>
        /// Creates the ActFramework object. Any exception thrown inside the try is reported as
        /// AP_NotFound; different causes are not told apart.
        /// </summary>
        public eStatusMsg Init()
        {
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.Init : Step 1");
            try
            {

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.Init : Step 2");

                m_ActFramework = new ActFramework();

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.Init : Step 3");

                // Success only means the framework object exists. No database is open until
                // SignIn.
                return eStatusMsg.Success;
            }
            catch (Exception ex)
            {
                 GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV15.Init(Exception)" + ex.Message);
                 return eStatusMsg.AP_NotFound;                    
            }
        }
        /// <summary>
        ///  從registry中讀出最近一次的登入訊息
        /// </summary>
        /// <param name="UserName"></param>
        /// <param name="DBPath"></param>
        /// <returns></returns>
        public bool GetSignInInfo(out string UserName , out string DBPath)
        {
            // Reads the values LastDBFileUsed and LastUser under HKEY_CURRENT_USER\Software\ACT.
            // Both outputs start as empty strings. A missing key returns false at once. A missing
            // value comes back from GetValue as null, its ToString throws, and the catch returns
            // false. The using declarations dispose both registry keys when the method exits.
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetSignInInfo : Step 1");

            UserName = "";
            DBPath = "";
            try
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetSignInInfo : Step 2");

                using RegistryKey KeySoftware = Registry.CurrentUser.OpenSubKey(@"Software");

                // OpenSubKey returns null for an absent key rather than throwing, hence the
                // explicit null checks.
                if (KeySoftware == null)
                    return false;

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetSignInInfo : Step 3");

                using RegistryKey KeyCompony = KeySoftware.OpenSubKey(@"ACT");

                if (KeyCompony == null)
                    return false;

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetSignInInfo : Step 4");

                // This value is read before LastUser. If only LastUser is missing, DBPath keeps
                // the path while the method still returns false.
                DBPath = KeyCompony.GetValue("LastDBFileUsed").ToString();

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetSignInInfo : Step 5 -DBPath : " + DBPath);

                UserName = KeyCompony.GetValue("LastUser").ToString();

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetSignInInfo : Step 6 - UserName : " + UserName);

                return true;
            }
            catch (Exception ex)
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV15.GetSignInInfo" + ex.Message);
                return false;
            }

        }

        public eStatusMsg SignIn(ref string strKey , ref string UserName , ref string PassWord)
        {
            // Opens the database file named by strKey with the given credentials, logging off any
            // existing session first. On success the path is kept in m_DBPath for later image
            // lookups. The ref parameters are only read, never assigned. Errors are split by
            // message text: an exception whose full text contains "Log on information is
            // incorrect", in any case, becomes Wrong_ID_PW, and every other exception becomes
            // Other_Error.
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SignIn : Step 1");
            try
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SignIn : Step 2");

                //找不到key 檔案
                if(!File.Exists(strKey))
                {
                    // A missing file is reported before the framework is touched, so the caller
                    // gets Path_Not_Found instead of an Act error.
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SignIn : Step 3 - strKey is not exist");
                    return eStatusMsg.Path_Not_Found;
                }

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SignIn : Step 4");

                // An open session is closed before the new LogOn. If LogOff throws, the catch
                // below returns Other_Error and no new logon is attempted.
                if (m_ActFramework.IsLoggedOn)
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SignIn : Step 5 - m_ActFramework.IsLoggedOn == true");

                    m_ActFramework.LogOff();

                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SignIn : Step 6 - LogOff");
                }

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SignIn : Step 7");

                m_ActFramework.LogOn(strKey, UserName, PassWord);

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SignIn : Step 8");

                // Set only after LogOn returns, so a failed sign-in leaves the previous path in
                // place.
                m_DBPath = strKey;

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SignIn : Step 9");

                return eStatusMsg.Success;
            }
            catch (Exception ex)
            {
                // ex.ToString() includes the type, message, stack trace and inner exceptions, so
                // the phrase is found even when it sits in a wrapped inner exception.
                if (ex.ToString().IndexOf("Log on information is incorrect", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV15.SignIn (Wrong_ID_PW)" + ex.Message);
                    return eStatusMsg.Wrong_ID_PW;
                }
                else
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV15.SignIn(Other_Error)" + ex.Message);
                    return eStatusMsg.Other_Error;
                }
            }
        }

        public bool SignOff()
        {
            // Returns true when no session is open or when LogOff succeeds, and false only when
            // LogOff throws. The IsLoggedOn check sits outside the try, so this method requires
            // Init to have run first.
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SignOff : Step 1");

            if (m_ActFramework.IsLoggedOn)
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SignOff : Step 2");                
                try
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SignOff : Step 3");

                    m_ActFramework.LogOff();

                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SignOff : Step 4");

                    return true;
                }
                catch (Exception ex)
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.WARNING, "WSBActV15.SignOff" + ex.Message);
                    return false;
                }
            }
            else
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SignOff : Step 5");

                return true;
            }
        }

        public bool GetContactCount( out int out_Count)
        {
            // Fetches all contacts with GetContacts(null), stores the list in m_AllContacts for
            // GetContactIDByIndex, and returns its size. On failure out_Count is -1. If
            // GetContacts itself throws, the stored list stays as it was before the call.
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactCount : Step 1");
            
            try
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactCount : Step 2");

                m_AllContacts = m_ActFramework.Contacts.GetContacts(null);
                out_Count = 0;
                out_Count = m_AllContacts.Count;

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactCount : Step 3 - m_AllContacts.count " + out_Count.ToString());

                return true;
            }
            catch (Exception ex)
            {
                out_Count = -1;

                GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV15.GetContactCount(Exception)" + ex.Message);
                return false;
            }
        }

        
        public bool GetContactIDByIndex(int index, out string strID, out DateTime updatetime)
        {

            // Returns the GUID string and last edit time of the contact at a given position in the
            // list stored by GetContactCount. An index outside 0..Count-1 returns false, with
            // strID null and updatetime at DateTime's default. For example, with 5 stored
            // contacts, index 5 or -1 returns false and index 4 returns the last one. There is no
            // try block, so GetContactCount must have run first, and any error from reading the
            // edit date reaches the caller.
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactIDByIndex : Step 1");

            updatetime = new DateTime();
            strID = null;

            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactIDByIndex : Step 2");

            if (index < m_AllContacts.Count && index >= 0)
            {
                
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactIDByIndex : Step 3");

                // The ID is a Guid; its default string form is the one GetContactByID parses back
                // with new Guid.
                strID = m_AllContacts[index].ID.ToString();                

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactIDByIndex : Step 4 - strID : " + strID);               
                                                   
                // EDITDATE is read through the field descriptor. A contact with no edit date gives
                // 0001-01-01 from FillFieldDate.
                updatetime = FillFieldDate(m_AllContacts[index], "TBL_CONTACT.EDITDATE");

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactIDByIndex  Step 5 - ID:" + strID + ",Time:" + updatetime.ToString());

                return true;
                
            }
            
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactIDByIndex : Step 6 - false");

            return false;

        }
        
        /// <summary>
        /// 判斷FIELD是否為唯讀
        /// </summary>
        /// <param name="FieldName"></param>
        /// <returns></returns>
        private bool IsReadOnlyField(ref string FieldName)
        {

            // Looks up the descriptor for a table-qualified field name such as
            // TBL_CONTACT.FIRSTNAME and returns its read-only flag. UpdateFieldValue makes the
            // same check inline before writing.
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.IsReadOnlyField : Step 1");

            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.IsReadOnlyField : Step 2");

            ContactFieldDescriptor objDescriptor = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);

            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.IsReadOnlyField : Step 3");

            return objDescriptor.IsReadOnly;

        }

        private Contact GetContactByID(string strID)
        {
            // Puts the GUID string into a one-item ID array and fetches the matching contacts,
            // returning null when none match. A string that is not a GUID makes the Guid
            // constructor throw FormatException, which the try blocks in GetContactByCard,
            // SetContactByCard and DeleteContact catch.
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByID : Step 1");

            Guid[] ContactIDContacts = new Guid[] { new Guid(strID) };

            ContactList oneContacts = m_ActFramework.Contacts.GetContactsByID(null, ContactIDContacts);

            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByID : Step 2");

            if (oneContacts.Count < 1)
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByID : Step 3 - null");               
                return null;
            }

            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByID : Step 4");

            // Only the first entry of the result list is returned.
            return oneContacts[0];
        }

        private object RetrieveFieldValue(Contact CurrentContact, string FieldName)
        {
            // Reads one contact field by its table-qualified name through a ContactFieldDescriptor
            // and returns the raw value, which may be null. FillFieldString and FillFieldDate cast
            // the result.
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.RetrieveFieldValue(object) : Step 1");

            ContactFieldDescriptor objDescriptor = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);

            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.RetrieveFieldValue(object) : Step 2");

            return objDescriptor.GetValue(CurrentContact);
        }

        private string FillFieldString(Contact CurrentContact, string FieldName)
        {
            // Returns the field as a string, with null mapped to an empty string so card setters
            // never receive null. The direct cast throws InvalidCastException if the field holds a
            // value that is not a string. The log tags here read RetrieveFieldValue(string), not
            // this method's name.
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.RetrieveFieldValue(string) : Step 1");

            string FieldString = "";

            object objValue = RetrieveFieldValue(CurrentContact, FieldName);

            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.RetrieveFieldValue(string) : Step 2");

            FieldString = objValue == null ? string.Empty : (string)objValue;

            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.RetrieveFieldValue(string) : Step 3");

            return FieldString;
        }

        private DateTime FillFieldDate(Contact CurrentContact, string FieldName)
        {
            // Returns the field as a DateTime, with null mapped to new DateTime(), which is
            // 0001-01-01 00:00. Callers treat that value as "no date"; for example,
            // GetContactByCard removes the card's birthday when it sees it.
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.RetrieveFieldValue(DateTime) : Step 1");

            DateTime FieldDate = new DateTime();

            object objValue = RetrieveFieldValue(CurrentContact, FieldName);

            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.RetrieveFieldValue(DateTime) : Step 2");

            FieldDate = objValue == null ? new DateTime() : (DateTime)objValue;

            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.RetrieveFieldValue(DateTime) : Step 3");

            return FieldDate;
        }

        public bool GetContactByCard( string strID , ref MiriVio.WSCard rCard, bool IsKeepCategoryInfo)
        {
            // Fills rCard from the contact with GUID strID: name, company, phones, two addresses,
            // emails, web, IM, birthday, ten custom fields, note text, three images and,
            // optionally, categories. Returns false if rCard is null, if the contact is not found,
            // or if any step throws; after a throw the card keeps whatever was written before the
            // failure. Every string field passes through FillFieldString, so an empty contact
            // field reaches the card as an empty string, not as null.
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 1");

            if (rCard == null)
                return false;

            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 2");

            Contact CurrentContact = null;
            MiriVio.WSField tempField = null;

            try
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 3");
                CurrentContact = GetContactByID(strID);

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 4");
                if (CurrentContact == null)
                    return false;

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 5");
                #region //姓名欄位

                // The card's name and organization lists may be empty. One empty entry is added so
                // that index 0 exists before it is assigned, and only entry 0 is filled.
                if (rCard.Name.Count == 0)
                    rCard.Name.AddEmpty();

                rCard.Name[0].FirstName = FillFieldString(CurrentContact, "TBL_CONTACT.FIRSTNAME");
                rCard.Name[0].MiddleName = FillFieldString(CurrentContact, "TBL_CONTACT.MIDDLENAME");
                rCard.Name[0].LastName = FillFieldString(CurrentContact, "TBL_CONTACT.LASTNAME");

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 6");

                #endregion

                #region //公司欄位

                if (rCard.Organization.Count == 0)
                {
                    rCard.Organization.AddEmpty();
                }
                // Company comes from the Contact.Company property; the other contact fields in
                // this method go through a descriptor lookup.
                rCard.Organization[0].Company = CurrentContact.Company;

                rCard.Organization[0].Department = FillFieldString(CurrentContact, "TBL_CONTACT.DEPARTMENT");
                rCard.Organization[0].Position = FillFieldString(CurrentContact, "TBL_CONTACT.JOBTITLE");

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 7 - rCard.Organization[0].Company"+ rCard.Organization[0].Company);

                #endregion

                #region //電話欄位
                               
                // Six phone columns map one-to-one to card field IDs. SetContactByCard writes the
                // same pairs in the other direction.
                rCard.SetFieldString(MiriVio.WCFieldID.Office_TEL1, FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_PHONE"));
                rCard.SetFieldString(MiriVio.WCFieldID.Home_TEL1, FillFieldString(CurrentContact, "TBL_CONTACT.HOME_PHONE"));
                rCard.SetFieldString(MiriVio.WCFieldID.Mobile1, FillFieldString(CurrentContact, "TBL_CONTACT.MOBILE_PHONE"));
                rCard.SetFieldString(MiriVio.WCFieldID.Office_FAX1, FillFieldString(CurrentContact, "TBL_CONTACT.FAX_PHONE"));
                rCard.SetFieldString(MiriVio.WCFieldID.Pager1, FillFieldString(CurrentContact, "TBL_CONTACT.PAGER_PHONE"));
                rCard.SetFieldString(MiriVio.WCFieldID.Other_TEL1, FillFieldString(CurrentContact, "TBL_CONTACT.ALTERNATE_PHONE"));
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 8");

                #endregion

                #region //地址欄位
                // Uses the card's existing business address field if present, otherwise a new
                // field. The Act columns are copied only when GetBinInfo returns an address
                // object, and SetField stores the field back on the card only inside that branch.
                // RegCharSet is taken from the product's UI language before the five parts are
                // set, and CheckAddrFmt runs after all five are assigned.
                tempField = rCard.GetField(MiriVio.WCFieldID.Office_Address1);
                if (tempField == null)
                {
                    tempField = new MiriVio.WSField(MiriVio.WCFieldID.Office_Address1);
                }
                if (tempField.GetBinInfo() != null)
                {
                    ((MiriVio.WXAddressObject)tempField.GetBinInfo()).RegCharSet = MiriVio.WSKernel.UICharsetToRegCharset(GetSystem().GetProduct().UILanguage);

                    ((MiriVio.WXAddressObject)tempField.GetBinInfo()).country = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME");
                    ((MiriVio.WXAddressObject)tempField.GetBinInfo()).city = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_CITY");
                    ((MiriVio.WXAddressObject)tempField.GetBinInfo()).state = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_STATE");
                    ((MiriVio.WXAddressObject)tempField.GetBinInfo()).zip = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_POSTALCODE");
                    ((MiriVio.WXAddressObject)tempField.GetBinInfo()).Street = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_LINE1");


                    ((MiriVio.WXAddressObject)tempField.GetBinInfo()).CheckAddrFmt();
                    rCard.SetField(ref tempField);
                }

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 9");

                // Same steps for the home address, using the HOME_ columns.
                tempField = rCard.GetField(MiriVio.WCFieldID.Home_Address1);
                if (tempField == null)
                {
                    tempField = new MiriVio.WSField(MiriVio.WCFieldID.Home_Address1);
                }

                if (tempField.GetBinInfo() != null)
                {
                    ((MiriVio.WXAddressObject)tempField.GetBinInfo()).RegCharSet = MiriVio.WSKernel.UICharsetToRegCharset(GetSystem().GetProduct().UILanguage);

                    ((MiriVio.WXAddressObject)tempField.GetBinInfo()).country = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_COUNTRYNAME");
                    ((MiriVio.WXAddressObject)tempField.GetBinInfo()).city = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_CITY");
                    ((MiriVio.WXAddressObject)tempField.GetBinInfo()).state = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_STATE");
                    ((MiriVio.WXAddressObject)tempField.GetBinInfo()).zip = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_POSTALCODE");
                    ((MiriVio.WXAddressObject)tempField.GetBinInfo()).Street = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_LINE1");

                    ((MiriVio.WXAddressObject)tempField.GetBinInfo()).CheckAddrFmt();
                    rCard.SetField(ref tempField);
                }

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 10");

                #endregion

                #region //其他欄位
                // Email, web and IM columns map one-to-one to card fields; INSTANTMSGID goes to
                // Skype1.
                rCard.SetFieldString(MiriVio.WCFieldID.Office_Email1, FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_EMAIL"));
                rCard.SetFieldString(MiriVio.WCFieldID.Home_Email1, FillFieldString(CurrentContact, "TBL_CONTACT.PERSONAL_EMAIL"));
                rCard.SetFieldString(MiriVio.WCFieldID.Office_Web1, FillFieldString(CurrentContact, "TBL_CONTACT.CONTACTWEBADDRESS"));                
                rCard.SetFieldString(MiriVio.WCFieldID.Skype1, FillFieldString(CurrentContact, "TBL_CONTACT.INSTANTMSGID"));
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 11");

                // An unset birthday comes back from FillFieldDate as 0001-01-01.
                DateTime date = FillFieldDate(CurrentContact, "TBL_CONTACT.BIRTHDATE");

                // A date is kept only if its year is below 4000 and it is not 0001-01-01. For
                // example, 1985-07-20 is written to the Birthday field, which is created when the
                // card has none. A value of 0001-01-01, or any date in year 4000 or later, removes
                // the card's Birthday field instead.
                if(!(date.Year >= 4000 || (date.Year == 0001 && date.Month == 1 && date.Day == 1)))
                {
                    tempField = rCard.GetField(MiriVio.WCFieldID.Birthday);
                    if (tempField != null)
                    {
                        tempField.SetValue(date);
                    }
                    else
                    {
                        tempField = new MiriVio.WSField(MiriVio.WCFieldID.Birthday);
                        tempField.SetValue(date);
                        rCard.SetField(ref tempField);
                    }

                }
                else
                {
                    rCard.RemoveFieldByFieldID(MiriVio.WCFieldID.Birthday);
                }
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 12");

                // Act columns USER1 to USER10 map in order to the ten custom content fields.
                rCard.SetFieldString(MiriVio.WCFieldID.User_Custom_Content1, FillFieldString(CurrentContact, "TBL_CONTACT.USER1"));
                rCard.SetFieldString(MiriVio.WCFieldID.User_Custom_Content2, FillFieldString(CurrentContact, "TBL_CONTACT.USER2"));
                rCard.SetFieldString(MiriVio.WCFieldID.User_Custom_Content3, FillFieldString(CurrentContact, "TBL_CONTACT.USER3"));
                rCard.SetFieldString(MiriVio.WCFieldID.User_Custom_Content4, FillFieldString(CurrentContact, "TBL_CONTACT.USER4"));
                rCard.SetFieldString(MiriVio.WCFieldID.User_Custom_Content5, FillFieldString(CurrentContact, "TBL_CONTACT.USER5"));
                rCard.SetFieldString(MiriVio.WCFieldID.User_Custom_Content6, FillFieldString(CurrentContact, "TBL_CONTACT.USER6"));
                rCard.SetFieldString(MiriVio.WCFieldID.User_Custom_Content7, FillFieldString(CurrentContact, "TBL_CONTACT.USER7"));
                rCard.SetFieldString(MiriVio.WCFieldID.User_Custom_Content8, FillFieldString(CurrentContact, "TBL_CONTACT.USER8"));
                rCard.SetFieldString(MiriVio.WCFieldID.User_Custom_Content9, FillFieldString(CurrentContact, "TBL_CONTACT.USER9"));
                rCard.SetFieldString(MiriVio.WCFieldID.User_Custom_Content10, FillFieldString(CurrentContact, "TBL_CONTACT.USER10"));

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 13");

                GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, @"ActImp.GetContactByCard :GetNotes");

                // All notes of the contact are read once here, and both the note-text loop and the
                // image loop below use this list. The RichTextBox serves only as a converter:
                // assigning Rtf and then reading Text gives the note's plain text. The using
                // declaration disposes it when the method exits.
                NoteList notes = m_ActFramework.Notes.GetNotes(null, CurrentContact);
                using RichTextBox tempBox = new RichTextBox();

                // Text from every matching note is appended in list order with no separator. For
                // example, notes "[WorldCard_Note]Met at fair" and "[WorldCard_Note] call back"
                // give "Met at fair call back".
                string notestring = "";
                for (int i = 0; i < notes.Count; i++)
                {
                    if (!string.IsNullOrEmpty(notes[i].NoteText))
                    {
                        tempBox.Rtf = notes[i].NoteText;

                        // The marker must sit at position 0 of the plain text and is compared
                        // without regard to case; notes without it are ignored here.
                        if (tempBox.Text.IndexOf("[WorldCard_Note]", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // 16 is the length of "[WorldCard_Note]", so only the text after the
                            // marker is kept.
                            string tempstr = tempBox.Text.Substring(16);
                            notestring = notestring + tempstr;
                        }
                    }
                }

                // The note field is set even when no card notes exist, in which case it receives
                // an empty string.
                rCard.SetFieldString(MiriVio.WCFieldID.Note, notestring);

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 14");

                // Each flag records whether an image of that kind was loaded onto the card. Kinds
                // still false after the loop get an UpdateImage call with an empty path below.
                bool IsExistFrontPic = false;
                bool IsExistBackPic = false;
                bool IsExistLogoPic = false;
                bool IsSuccess = false;

                // Attachments are read only after SignIn has stored a database path.
                if (!string.IsNullOrEmpty(m_DBPath))
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 15");

                    string DBTmpStr = "";
                    string TmpStr = "";
                    string PicTmpStr = "";

                    // Directory part of the database path; for example, C:\Data\MyDb gives
                    // C:\Data. The value goes only to the log. A path with no backslash makes
                    // LastIndexOf return -1, Substring throws, and the whole method returns false.
                    DBTmpStr = m_DBPath.Substring(0, m_DBPath.LastIndexOf(@"\", StringComparison.OrdinalIgnoreCase));

                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 16 - DBTmpStr : " + DBTmpStr);

                    // Second pass over the same note list, this time for image attachments.
                    for (int i = 0; i < notes.Count; i++)
                    {
                        // Only notes that carry an attachment and have text are examined; the text
                        // decides which image kind the attachment is.
                        if (notes[i].HasAttachment && !string.IsNullOrEmpty(notes[i].NoteText))
                        {
                            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 17 - NoteAttImage has Attachment");

                            tempBox.Rtf = notes[i].NoteText;

                            // Markers are tested in the order logo, front, back, each required at
                            // the start of the plain text, so a note matches at most one kind.
                            if (tempBox.Text.IndexOf("[WorldCard_Logo]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 18 - WorldCard_Logo");

                                Attachment attachment = notes[i].Attachment;

                                // string.Compare here is culture-aware and case-sensitive, so only
                                // an extension of exactly ".jpg" is used; ".JPG" or ".jpeg"
                                // attachments are skipped.
                                if (string.Compare(attachment.FileExtension, ".jpg") == 0)
                                {
                                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 19 - WorldCard_Logo");

                                    // TmpStr and PicTmpStr only feed the log; the card receives
                                    // the full attachment.FileName. For example, C:\Att\logo.jpg
                                    // gives TmpStr "\Att\logo.jpg", and PicTmpStr is the same. If
                                    // no backslash follows the first two characters, IndexOf
                                    // returns -1, Substring(-1) throws, and the method returns
                                    // false.
                                    TmpStr = attachment.FileName.Substring(2);

                                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 20 - WorldCard_Logo TmpStr : " + TmpStr );

                                    int index = TmpStr.IndexOf(@"\", StringComparison.OrdinalIgnoreCase);

                                    PicTmpStr = TmpStr.Substring(index);

                                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 21 - WorldCard_Logo PicTmpStr : " + PicTmpStr);

                                    // The return value decides the flag. A failed load leaves the
                                    // logo flag false, so the empty-path call below still runs for
                                    // the logo.
                                    IsSuccess = rCard.UpdateImage( attachment.FileName,  MiriVio.WSCard.CardImageType.CIT_LOGO);

                                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 22 - update logo rtn : " + IsSuccess.ToString());

                                    if (IsSuccess)
                                    {
                                        IsExistLogoPic = true;
                                    }
                                }
                            }
                            else if (tempBox.Text.IndexOf("[WorldCard_FrontImage]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 23 - WorldCard_FrontImage ");

                                Attachment attachment = notes[i].Attachment;

                                if (string.Compare(attachment.FileExtension, ".jpg") == 0)
                                {
                                    // Same path handling as the logo branch; only the image kind
                                    // and its flag differ.
                                    TmpStr = attachment.FileName.Substring(2);

                                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 24 - TmpStr : " + TmpStr);

                                    int index = TmpStr.IndexOf(@"\", StringComparison.OrdinalIgnoreCase);

                                    PicTmpStr = TmpStr.Substring(index);

                                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 25 - PicTmpStr : " + PicTmpStr);

                                    IsSuccess = rCard.UpdateImage(attachment.FileName, MiriVio.WSCard.CardImageType.CIT_FRONT);

                                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 26 - update FrontImage rtn : " + IsSuccess.ToString());


                                    if (IsSuccess)
                                    {
                                        IsExistFrontPic = true;
                                    }
                                }
                            }
                            else if (tempBox.Text.IndexOf("[WorldCard_BackImage]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 27 - WorldCard_BackImage ");

                                Attachment attachment = notes[i].Attachment;

                                if (string.Compare(attachment.FileExtension, ".jpg") == 0)
                                {
                                    TmpStr = attachment.FileName.Substring(2);

                                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 28 - TmpStr : " + TmpStr);

                                    int index = TmpStr.IndexOf(@"\", StringComparison.OrdinalIgnoreCase);

                                    PicTmpStr = TmpStr.Substring(index);

                                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 29 - PicTmpStr : " + PicTmpStr);

                                    IsSuccess = rCard.UpdateImage(attachment.FileName, MiriVio.WSCard.CardImageType.CIT_BACK);

                                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 30 - update BackImage rtn : " + IsSuccess.ToString());

                                    if (IsSuccess)
                                    {
                                        IsExistBackPic = true;
                                    }
                                }
                            }
                        }
                    }
                }
                // These calls run whether or not m_DBPath was set. With no signed-in path, all
                // three kinds get the empty-path call.
                if (!IsExistFrontPic)
                {
                    IsSuccess = rCard.UpdateImage("", MiriVio.WSCard.CardImageType.CIT_FRONT);
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 31 - update FrontPic to card, rtn : " + IsSuccess.ToString());
                }
                if (!IsExistBackPic)
                {
                    rCard.UpdateImage("", MiriVio.WSCard.CardImageType.CIT_BACK);
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 32 - update BackPic to card, rtn : " + IsSuccess.ToString());
                }
                if (!IsExistLogoPic)
                {
                    rCard.UpdateImage("", MiriVio.WSCard.CardImageType.CIT_LOGO);
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 33 - update Logo to card, rtn : " + IsSuccess.ToString());
                }


                #endregion

                #region //類別欄位

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 34");

                // With IsKeepCategoryInfo, the name of each Act group that holds the contact as a
                // static member is added as a card category; categories already on the card are
                // not removed first. Without it, every category on the card is removed.
                if (IsKeepCategoryInfo)
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 35 , IsKeepCategoryInfo = true");

                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 36 , Get CategoryInfo");

                    // Groups are fetched with an ascending sort criterion built from the FULLNAME
                    // descriptor; categories are added in the order the groups are returned.
                    ContactFieldDescriptor descriptor = m_ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.FULLNAME", true);
                    Act.Shared.Collections.SortCriteria[] sorting = new Act.Shared.Collections.SortCriteria[] { new Act.Shared.Collections.SortCriteria(descriptor, ListSortDirection.Ascending) };
                    Act.Framework.Groups.GroupList m_myGroupList = m_ActFramework.Groups.GetGroupsByStaticContact(CurrentContact, sorting);

                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 37 , GetGroupsByStaticContact");

                    for (int j = 0; j < m_myGroupList.Count; j++)
                    {
                        // Groups with a null or empty name are skipped.
                        if (!string.IsNullOrEmpty(m_myGroupList[j].Name))
                        {
                            rCard.Category.AddCate(null, m_myGroupList[j].Name);
                        }
                    }

                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 38");
                }
                else
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 39");
                    rCard.Category.RemoveAll();
                }
                #endregion

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.GetContactByCard : Step 40");

                return true;

            }
            catch (Exception ex)
            {

                // Any exception ends the fill with false; fields already set on rCard stay set.
                GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV15.GetContactByCard(Exception) : " + ex.Message);
                return false;

            }
        }


        /// <summary>
        /// 更新聯絡人欄位的值
        /// </summary>
        /// <param name="CurrentContact">要被更新的聯絡人</param>
        /// <param name="FieldName">FIELD名稱</param>
        /// <param name="FieldValue">值內容</param>
        private void UpdateFieldValue(ref Contact CurrentContact, string FieldName, object FieldValue , FieldType type)
        {
            // Writes one value to one contact field through its descriptor and calls Update on the
            // contact right away, so each write is saved on its own even if a later field in
            // SetContactByCard fails. Null values are ignored, read-only fields are skipped
            // without an error, and the type argument selects the cast passed to SetValue. The
            // contact is passed by ref, but this method never replaces the reference.
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.UpdateFieldValue : Step 1");

            if (FieldValue == null)
                return;

            // The comparison uses the whole value, so 0001-01-01 with a non-zero time is written
            // as a real date. When type is DateTime the value must be a boxed DateTime, or the
            // cast throws.
            if (type == FieldType.DateTime && (DateTime)FieldValue == new DateTime())
                FieldValue = null; // a default date is no date: the field is cleared

            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.UpdateFieldValue : Step 2");

            // 透過描述器制定要修改的欄位名稱
            ContactFieldDescriptor descriptor = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);

            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.UpdateFieldValue : Step 3");

            // Read-only fields are left untouched and raise no error, so card data meant for them
            // is dropped.
            if (descriptor.IsReadOnly == false)           //為可修改欄位
            {
                // 如果資料內容寫入
                switch (type)
                {
                    // Each cast must match the boxed value's runtime type. Otherwise an
                    // InvalidCastException reaches SetContactByCard's catch, which reports the
                    // field named in StrFieldName.
                    case FieldType.Boolean:
                        descriptor.SetValue(CurrentContact, (bool)FieldValue);
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.UpdateFieldValue : Step 3 FieldType.Boolean");
                        break;
                    case FieldType.DateTime:
                        // The nullable cast lets a null from the default-date rule above reach
                        // SetValue.
                        descriptor.SetValue(CurrentContact, (DateTime?)FieldValue);
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.UpdateFieldValue : Step 3 FieldType.DateTime");
                        break;
                    case FieldType.Int32:
                        descriptor.SetValue(CurrentContact, (Int32)FieldValue);
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.UpdateFieldValue : Step 3 FieldType.Int32");
                        break;
                    case FieldType.String:
                        descriptor.SetValue(CurrentContact, (string)FieldValue);
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.UpdateFieldValue : Step 3 FieldType.String");
                        break;
                    default:
                        // Other types pass the object to SetValue unchanged.
                        descriptor.SetValue(CurrentContact, FieldValue);
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.UpdateFieldValue : Step 3 default");
                        break;
                }
                
                // Update runs once per written field, so one card sync saves the contact many
                // times, and the order of field writes decides which of them are already saved
                // when a later one throws.
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.UpdateFieldValue : Step 4");

                // 這邊是回寫到ACT!目標聯絡人欄位
                CurrentContact.Update();

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.UpdateFieldValue : Step 5");
            }
        }


        /// <summary>
        /// Writes rCard onto the contact with GUID strID: fields, a note holding the card's note
        /// text, optionally the three images as note attachments, and group memberships. A
        /// bracketed label is put in StrFieldName before each field write; when any step throws,
        /// SyncACTException appends a localized message naming the last label set and the Act
        /// exception text to ErrorMsg, and false is returned. For the note, image and group steps
        /// that label is still [User_Custom_Content10]. A missing contact returns false without a
        /// message. On success UpdateTime receives LastModified after a final Update; ErrorCnt is
        /// never touched.
        /// </summary>
        public bool SetContactByCard(string strID, MiriVio.WSCard rCard, ref DateTime UpdateTime, bool IsKeepImg, ref string ErrorMsg, ref int ErrorCnt)
        {

            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 1");

            string StrFieldName = "";

            try
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 2");

                // 依照所選UUID取得ACT!聯絡人
                Contact CurrentContact = GetContactByID(strID);

                if (CurrentContact == null)
                    return false;

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 3");

                string ContactItemValue = "";   

                #region //填入姓名欄位

                if (rCard.Name.Count > 0)
                {
                    // The three parts are joined with single spaces even when one is empty; for
                    // example, "Ann", "" and "Lee" give "Ann  Lee" with two spaces. The result
                    // goes to FULLNAME, not to the separate name columns that GetContactByCard
                    // reads.
                    ContactItemValue = rCard.Name[0].FirstName + " " + rCard.Name[0].MiddleName + " " + rCard.Name[0].LastName;
                    StrFieldName = "[FULLNAME]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.FULLNAME", ContactItemValue , FieldType.String);

                }

                #endregion

                #region //填入公司欄位
                // Only organization entry 0 is written. A card with no organization leaves the
                // three company columns unchanged.
                if (rCard.Organization.Count > 0)
                {
                    StrFieldName = "[COMPANYNAME]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.COMPANYNAME", rCard.Organization[0].Company , FieldType.String);

                    StrFieldName = "[DEPARTMENT]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.DEPARTMENT", rCard.Organization[0].Department, FieldType.String);

                    StrFieldName = "[JOBTITLE]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.JOBTITLE", rCard.Organization[0].Position, FieldType.String);
                }

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 4");

                #endregion


                #region //電話欄位
                // Every phone follows the same rule. When the card's phone list IsFull and this
                // field is empty, the Act column is left alone. Otherwise the card value is
                // written, including an empty string, though a null is ignored by
                // UpdateFieldValue. So with a list that is not full, an empty Office_TEL1 blanks
                // BUSINESS_PHONE, while with a full list BUSINESS_PHONE keeps its value.
                ContactItemValue = rCard.GetFieldString(MiriVio.WCFieldID.Office_TEL1);
                if (rCard.Phone.IsFull && string.IsNullOrEmpty(ContactItemValue))                
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 5 , Phone is full && Office_TEL1 is not exist");

                }
                else
                {
                    StrFieldName = "[Office_TEL1]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_PHONE", ContactItemValue, FieldType.String);                    
                }


                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 6");

                ContactItemValue = rCard.GetFieldString(MiriVio.WCFieldID.Home_TEL1);
                if (rCard.Phone.IsFull && string.IsNullOrEmpty(ContactItemValue))               
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 7 , Phone is full && Home_TEL1 is not exist");

                }
                else
                {
                    StrFieldName = "[Home_TEL1]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_PHONE", ContactItemValue, FieldType.String);                    
                }


                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 8");

                ContactItemValue = rCard.GetFieldString(MiriVio.WCFieldID.Mobile1);
                if (rCard.Phone.IsFull && string.IsNullOrEmpty(ContactItemValue))                
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 9 , Phone is full && Mobile1 is not exist");

                }
                else
                {
                    StrFieldName = "[Mobile1]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.MOBILE_PHONE", ContactItemValue, FieldType.String);                    
                }


                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 10");

                ContactItemValue = rCard.GetFieldString(MiriVio.WCFieldID.Office_FAX1);
                if (rCard.Phone.IsFull && string.IsNullOrEmpty(ContactItemValue))                
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 11 , Phone is full && Mobile1 is not exist");

                }
                else
                {
                    StrFieldName = "[Office_FAX1]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.FAX_PHONE", ContactItemValue, FieldType.String);                    
                }


                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 12");

                ContactItemValue = rCard.GetFieldString(MiriVio.WCFieldID.Pager1);
                if (rCard.Phone.IsFull && string.IsNullOrEmpty(ContactItemValue))                
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 13 , Phone is full && Mobile1 is not exist");

                }
                else
                {
                    StrFieldName = "[PAGER_PHONE]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.PAGER_PHONE", ContactItemValue, FieldType.String);                    
                }


                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 14");

                ContactItemValue = rCard.GetFieldString(MiriVio.WCFieldID.Other_TEL1);
                if (rCard.Phone.IsFull && string.IsNullOrEmpty(ContactItemValue))                
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 15 , Phone is full && Other_TEL1 is not exist");

                }
                else
                {
                    StrFieldName = "[Other_TEL1]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.ALTERNATE_PHONE", ContactItemValue, FieldType.String);                                   
                }


                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 16");

                #endregion

                #region //地址欄位

                // Addresses follow a variant of the phone rule. When the card's address list
                // IsFull and this field is absent, the business columns are kept. Otherwise they
                // are written from the address object, or all five are blanked when the field or
                // its address object is missing.
                MiriVio.WSField tempField = rCard.Field(MiriVio.WCFieldID.Office_Address1);
                if (rCard.Address.IsFull && tempField == null)
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 17 , Address1 is full&& Office_Address1 is not exist");

                }
                else
                {

                    StrFieldName = "[Office_Address1]";

                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 18");

                    if (tempField != null && tempField.GetBinInfo() != null)
                    {
                        StrFieldName = "[BUSINESS_COUNTRYNAME]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME", ((MiriVio.WXAddressObject)tempField.GetBinInfo()).country, FieldType.String);

                        StrFieldName = "[BUSINESS_CITY]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_CITY", ((MiriVio.WXAddressObject)tempField.GetBinInfo()).city, FieldType.String);

                        StrFieldName = "[BUSINESS_STATE]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_STATE", ((MiriVio.WXAddressObject)tempField.GetBinInfo()).state, FieldType.String);

                        StrFieldName = "[BUSINESS_POSTALCODE]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_POSTALCODE", ((MiriVio.WXAddressObject)tempField.GetBinInfo()).zip, FieldType.String);

                        StrFieldName = "[BUSINESS_LINE1]";
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 19");
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_LINE1", ((MiriVio.WXAddressObject)tempField.GetBinInfo()).Street, FieldType.String);
                    }
                    else
                    {
                        // Empty strings rather than null are passed, so UpdateFieldValue writes
                        // them and the columns are cleared.
                        StrFieldName = "[BUSINESS_COUNTRYNAME]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME", "", FieldType.String);

                        StrFieldName = "[BUSINESS_CITY]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_CITY", "", FieldType.String);

                        StrFieldName = "[BUSINESS_STATE]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_STATE", "", FieldType.String);

                        StrFieldName = "[BUSINESS_POSTALCODE]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_POSTALCODE", "", FieldType.String);

                        StrFieldName = "[BUSINESS_LINE1]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_LINE1", "", FieldType.String);

                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 20");
                    }
                }


                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 21");

                // Same rule, applied to the home address columns.
                tempField = rCard.Field(MiriVio.WCFieldID.Home_Address1);
                if (rCard.Address.IsFull && tempField == null)
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 22 , Address1 is full&& Home_Address1 is not exist");

                }
                else
                {
                    StrFieldName = "[Home_Address1]";

                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 23");

                    if (tempField != null  && tempField.GetBinInfo() != null)
                    {
                        StrFieldName = "[HOME_COUNTRYNAME]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_COUNTRYNAME", ((MiriVio.WXAddressObject)tempField.GetBinInfo()).country, FieldType.String);

                        StrFieldName = "[HOME_CITY]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_CITY", ((MiriVio.WXAddressObject)tempField.GetBinInfo()).city, FieldType.String);

                        StrFieldName = "[HOME_STATE]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_STATE", ((MiriVio.WXAddressObject)tempField.GetBinInfo()).state, FieldType.String);

                        StrFieldName = "[HOME_POSTALCODE]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_POSTALCODE", ((MiriVio.WXAddressObject)tempField.GetBinInfo()).zip, FieldType.String);

                        StrFieldName = "[HOME_LINE1]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_LINE1", ((MiriVio.WXAddressObject)tempField.GetBinInfo()).Street, FieldType.String);
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 24");
                    }
                    else
                    {
                        StrFieldName = "[HOME_COUNTRYNAME]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_COUNTRYNAME", "", FieldType.String);

                        StrFieldName = "[HOME_CITY]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_CITY", "", FieldType.String);

                        StrFieldName = "[HOME_STATE]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_STATE", "", FieldType.String);

                        StrFieldName = "[HOME_POSTALCODE]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_POSTALCODE", "", FieldType.String);

                        StrFieldName = "[HOME_LINE1]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_LINE1", "", FieldType.String);
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 25");
                    }
                }


                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 26");

                #endregion

                #region //Email欄位
                // Emails, web and IM repeat the phone rule, each checked against its own list's
                // IsFull flag.
                ContactItemValue = rCard.GetFieldString(MiriVio.WCFieldID.Office_Email1);
                if (rCard.EMail.IsFull && string.IsNullOrEmpty(ContactItemValue))            
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 27 , Email is full && Office_Email1 is not exist");

                }
                else
                {
                    StrFieldName = "[Office_Email1]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_EMAIL", ContactItemValue, FieldType.String);
                   
                }

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 28");

                ContactItemValue = rCard.GetFieldString(MiriVio.WCFieldID.Home_Email1);
                if (rCard.EMail.IsFull && string.IsNullOrEmpty(ContactItemValue))                
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 29 , EMail is full && Home_Email1 is not exist");

                }
                else
                {
                    StrFieldName = "[Home_Email1]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.PERSONAL_EMAIL", ContactItemValue, FieldType.String);                    

                }

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 30");

                #endregion

                #region //聯絡網站欄位
                ContactItemValue = rCard.GetFieldString(MiriVio.WCFieldID.Office_Web1);
                if (rCard.Web.IsFull && string.IsNullOrEmpty(ContactItemValue))                
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 31 , Web is full && Office_Web1 is not exist");

                }
                else
                {
                    StrFieldName = "[Office_Web1]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.CONTACTWEBADDRESS", ContactItemValue, FieldType.String);                    
                }

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 32");

                #endregion

                #region //IM帳號欄位
                ContactItemValue = rCard.GetFieldString(MiriVio.WCFieldID.Skype1);
                if (rCard.Ims.IsFull && string.IsNullOrEmpty(ContactItemValue))            
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 33 , Im is full && Skype1 is not exist");

                }
                else
                {
                    StrFieldName = "[Skype1]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.INSTANTMSGID", ContactItemValue, FieldType.String);                    

                }
                #endregion

                #region //生日欄位

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 34");

                // Birthday: with a full date list and no Birthday field, BIRTHDATE is kept; a
                // Birthday field present on the card is written through ToDateTimeValue; an absent
                // field clears BIRTHDATE.
                tempField = rCard.GetField(MiriVio.WCFieldID.Birthday);
                if (rCard.Date.IsFull && tempField == null)
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 35 , Date is full && Birthday1 is not exist");

                }
                else
                {
                    if (tempField != null)
                    {
                        StrFieldName = "[BIRTHDATE]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BIRTHDATE", tempField.ToDateTimeValue(), FieldType.DateTime);

                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 36");
                    }
                    else
                    {
                        // Converts to 0001-01-01 00:00, which equals new DateTime(), so
                        // UpdateFieldValue replaces it with null and the birthday is cleared.
                        string dateStr = "0001/01/01";

                        StrFieldName = "[BIRTHDATE]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BIRTHDATE", Convert.ToDateTime(dateStr), FieldType.DateTime);

                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 37");

                    }

                }

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 38");
                #endregion

                #region //其他自定義欄位

                // Custom fields are written without any IsFull check.
                StrFieldName = "[User_Custom_Content1]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER1", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content1), FieldType.String);

                StrFieldName = "[User_Custom_Content2]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER2", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content2), FieldType.String);

                StrFieldName = "[User_Custom_Content3]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER3", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content3), FieldType.String);

                StrFieldName = "[User_Custom_Content4]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER4", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content4), FieldType.String);

                StrFieldName = "[User_Custom_Content5]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER5", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content5), FieldType.String);

                StrFieldName = "[User_Custom_Content6]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER6", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content6), FieldType.String);

                StrFieldName = "[User_Custom_Content7]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER7", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content7), FieldType.String);

                StrFieldName = "[User_Custom_Content8]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER8", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content8), FieldType.String);

                StrFieldName = "[User_Custom_Content9]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER9", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content9), FieldType.String);

                StrFieldName = "[User_Custom_Content10]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER10", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content10), FieldType.String);

                StrFieldName = "[User_Custom_Content10]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER10", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content10), FieldType.String);

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 39");

                #endregion                

                //刪除工商資訊
                NoteList notes = m_ActFramework.Notes.GetNotes(null, CurrentContact);
                using RichTextBox tempBox = new RichTextBox();

                // Old card-note text is deleted before the new note is created, so a sync replaces
                // the note rather than adding another. The note list read just above is also the
                // one the image loop below walks.
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 40");

                for (int i = 0; i < notes.Count; i++)
                {
                    if (!string.IsNullOrEmpty(notes[i].NoteText))
                    {
                        // Assigning Rtf converts the stored note body to plain text for the marker
                        // test. A body that is not valid RTF makes the setter throw, which ends
                        // the sync in the catch.
                        tempBox.Rtf = notes[i].NoteText;

                        //非工商資料備註都不刪
                        if (tempBox.Text.IndexOf("[WorldCard_Note]", StringComparison.OrdinalIgnoreCase) == 0)
                            m_ActFramework.Notes.DeleteNote(notes[i]);

                    }
                }

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 41");

                // One note type and one timestamp are shared by every note created in this call.
                NoteType notetype = new NoteType(SystemNoteType.Note);

                DateTime date = DateTime.Now;

                #region //工商資訊

                // The note is written only when the card has note text. Assigning Text and then
                // reading Rtf turns the marker plus the text into an RTF body, the form
                // GetContactByCard reads back. For example, the card note "Met at fair" is stored
                // as RTF for "[WorldCard_Note]Met at fair".
                if (!string.IsNullOrEmpty(rCard.GetFieldString(MiriVio.WCFieldID.Note)))
                {
                    tempBox.Text = "[WorldCard_Note]" + rCard.GetFieldString(MiriVio.WCFieldID.Note);

                    Note note = m_ActFramework.Notes.CreateNote(notetype, tempBox.Rtf, date, false, CurrentContact);
                    note.Update();
                }
                #endregion
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 42");
                #region //影像資訊

                // With IsKeepImg, every existing logo, front and back image note is deleted first,
                // and notes are then recreated from whichever card image files exist. Without it,
                // the contact's image notes are left as they are.
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 43");
                //新增影像資訊

                if (IsKeepImg)
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 44 - IsKeepImg == true");

                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 45 - Notes.Count" + notes.Count.ToString());


                    for (int i = 0; i < notes.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(notes[i].NoteText))
                        {
                            tempBox.Rtf = notes[i].NoteText;

                            // Markers are tested at the start of the plain text in the order logo,
                            // front, back; a note with any of the three is deleted.
                            if (tempBox.Text.IndexOf("[WorldCard_Logo]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                m_ActFramework.Notes.DeleteNote(notes[i]);
                                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 46 - DeleteNoteWorldCard_Logo");

                            }
                            else if (tempBox.Text.IndexOf("[WorldCard_FrontImage]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                m_ActFramework.Notes.DeleteNote(notes[i]);
                                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 47 - DeleteNoteWorldCard_FrontImage");

                            }
                            else if (tempBox.Text.IndexOf("[WorldCard_BackImage]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                m_ActFramework.Notes.DeleteNote(notes[i]);
                                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 48 - DeleteNoteWorldCard_BackImage");
                            }
                        }
                    }

                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 49");


                    // An image is attached only if its file exists on disk, so a card with no logo
                    // file ends up with no logo note after the deletions above. The note body is
                    // the marker alone, which GetContactByCard matches at position 0.
                    if (File.Exists(rCard.Logo))
                    {
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 50 - WorldCard_Logo");

                        tempBox.Text = "[WorldCard_Logo]";

                        Note note = m_ActFramework.Notes.CreateNote(notetype, tempBox.Rtf, date, false, CurrentContact);

                        // CreateAttachment receives the note attachment kind, the image path, "0"
                        // and false. The display name is then set to WorldCard_Logo.jpg whatever
                        // the source file is called.
                        note.Attachment = m_ActFramework.SupplementalFileManager.CreateAttachment(AttachmentMate.Note, rCard.Logo, "0", false);
                        note.Attachment.DisplayName = "WorldCard_Logo.jpg";
                        note.Update();

                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 51 - WorldCard_Logo");

                    }
                    // Same pattern for the front image, shown as WorldCard_FrontImage.jpg.
                    if (File.Exists(rCard.Front_Pic))
                    {
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 52 - WorldCard_FrontImage");
                        tempBox.Text = "[WorldCard_FrontImage]";

                        Note note = m_ActFramework.Notes.CreateNote(notetype, tempBox.Rtf, date, false, CurrentContact);

                        note.Attachment = m_ActFramework.SupplementalFileManager.CreateAttachment(AttachmentMate.Note, rCard.Front_Pic, "0", false);
                        note.Attachment.DisplayName = "WorldCard_FrontImage.jpg";
                        note.Update();

                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 53 - WorldCard_FrontImage");



                    }
                    // Same pattern for the back image, shown as WorldCard_BackImage.jpg.
                    if (File.Exists(rCard.Back_Pic))
                    {
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 54 - WorldCard_BackImage");

                        tempBox.Text = "[WorldCard_BackImage]";

                        Note note = m_ActFramework.Notes.CreateNote(notetype, tempBox.Rtf, date, false, CurrentContact);

                        note.Attachment = m_ActFramework.SupplementalFileManager.CreateAttachment(AttachmentMate.Note, rCard.Back_Pic, "0", false);
                        note.Attachment.DisplayName = "WorldCard_BackImage.jpg";
                        note.Update();

                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 55 - WorldCard_BackImage");

                    }
                }

                #endregion

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 56");


                #region //類別欄位
                // Memberships are only added here: the contact is appended to one group per card
                // category, and no existing membership is removed. A card with no categories skips
                // this block.
                if (rCard.Category.Count > 0)
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 57 - rCard.Category.Count > 0");

                    // The contact wrapped in a one-item ContactList, the form that
                    // AppendStaticContacts and SetStaticContacts take.
                    ContactList myContactList = m_ActFramework.Contacts.GetContactAsContactList(CurrentContact);

                    #region ////新增目標聯絡人到類別中(如果沒此類別就新增)
                    ContactFieldDescriptor descriptor = m_ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.FULLNAME", true);
                    Act.Shared.Collections.SortCriteria[] sorting = new Act.Shared.Collections.SortCriteria[] { new Act.Shared.Collections.SortCriteria(descriptor, ListSortDirection.Ascending) };
                    // All groups are read once, before either loop, with the FULLNAME sort
                    // criterion.
                    Act.Framework.Groups.GroupList mygroupList = m_ActFramework.Groups.GetGroups(sorting);
                    bool isFound = false;

                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 58");

                    // The project's tree mode decides which name is matched: in UTM_SLayerMCate
                    // mode, the card category's own name; otherwise, the name of its root category
                    // in the project's category tree.
                    if (WSBSystem.WSSystem.GetSystem().GetCurrProject().UITreeMode == MiriVio.UI_TREEMODE.UTM_SLayerMCate)
                    {
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 59 - UTM_SLayerMCate");


                        for (int i = 0; i < rCard.Category.Count; i++)
                        {
                            // Unfiled categories are skipped. Every existing group whose name
                            // equals the category name exactly (CompareTo returns 0) gets the
                            // contact appended and is saved. If no group matches, a new group with
                            // that name is created holding only this contact.
                            if (!WCSpecCategory.IsUnFiled(rCard.Category[i].ID))
                            {
                                //對所有 STAG

                                for (int j = 0; j < mygroupList.Count; j++)
                                {
                                    //i為此名片上的類別,j為已存在STAG中的類別
                                    if (rCard.Category[i].Name.CompareTo(mygroupList[j].Name) == 0)
                                    {
                                        isFound = true;
                                        mygroupList[j].AppendStaticContacts(myContactList);
                                        mygroupList[j].Update();
                                    }
                                }

                                if (!isFound)
                                {
                                    Group group = m_ActFramework.Groups.CreateGroup();

                                    group.Name = rCard.Category[i].Name;
                                    group.SetStaticContacts(myContactList);
                                    group.Update();
                                }

                                isFound = false; //reset
                            }
                        }

                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 59");
                    }
                    else
                    {
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 60 - UTM_MLayerSCate");

                        WCSQLDB.WCTreeView cTree = null;

                        // Loads the category tree for the current project's database and default
                        // label. When it comes back null, no groups are touched in this mode.
                        WSSystem.GetSystem().GetDB().GetDBTree(WSSystem.GetSystem().GetCurrProject().DBID,(int)WSSystem.GetSystem().GetDefaultLabel(), out cTree);

                        if (cTree != null)
                        {
                                for (int i = 0; i < rCard.Category.Count; i++)
                                {
                                    if (!WCSpecCategory.IsUnFiled(rCard.Category[i].ID))       
                                    {
                                            for (int j = 0; j < mygroupList.Count; j++)
                                            {
                                                // GetRootCategoryName maps a category ID to the name
                                                // of its root, so categories that share a root all
                                                // map to the group named after that root.
                                                if (cTree.GetRootCategoryName(rCard.Category[i].ID).CompareTo(mygroupList[j].Name) == 0)
                                                {
                                                    isFound = true;
                                                    mygroupList[j].AppendStaticContacts(myContactList);
                                                    mygroupList[j].Update();
                                                }
                                            }

                                            if (!isFound)
                                            {
                                                Group group = m_ActFramework.Groups.CreateGroup();

                                                group.Name = cTree.GetRootCategoryName(rCard.Category[i].ID);
                                                group.SetStaticContacts(myContactList);
                                                group.Update();
                                            }


                                            isFound = false; //reset
                                    }
                                }

                        }
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 61");
                    }

                    #endregion


                }
                #endregion
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 62");

                // Final save of the contact after all field, note and group changes.
                CurrentContact.Update();

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 63");


                // Read after this save, so the caller gets the timestamp Act now holds for the
                // contact.
                UpdateTime = CurrentContact.LastModified;
                
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.SetContactByCard : Step 64 - ID: " + strID + " , Time :" + UpdateTime.ToString());
                                
                return true;
            }
            catch (Exception ex)
            {         
               // BackName identifies the contact in the message, and "ACT15" fills the version
               // slot.
               SyncACTException( ref ErrorMsg , rCard.BackName , StrFieldName , ex.Message ,"ACT15");
               return false;
            }

        }

        /// <summary>
        /// Builds two forms of the error. A localized block from ACTErrorMsg is appended to
        /// ErrorMsg for the caller, and a fixed-text line goes only to the log. Both take the
        /// contact name, field label, version string and exception message in slots {0} to {3}.
        /// </summary>
        private void SyncACTException(ref string ErrorMsg , string BackName , string StrFieldName , string exMessage,string strActVersion)
        {
            string tmpStr = "";

            string tmpErrorMsg = "聯絡人[{0}] 的欄位 {1} 資料有誤，[{2}]回傳的訊息：" + Environment.NewLine +
                                 "{3}。";

            string EFormateString = ACTErrorMsg();

            // Brackets are stripped from the label in the text the user sees; for example,
            // "[BUSINESS_CITY]" becomes "BUSINESS_CITY". ErrorMsg grows by one block per failure,
            // each block followed by a newline.
            ErrorMsg += string.Format(EFormateString, BackName, StrFieldName.Replace("[", string.Empty).Replace("]", string.Empty), strActVersion, exMessage) + Environment.NewLine;

            // The log copy keeps the brackets around the field label.
            tmpStr += string.Format(tmpErrorMsg, BackName, StrFieldName, strActVersion, exMessage) + Environment.NewLine;

            GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV15.SetContactByCard(Exception) : ErrorMsgft" + EFormateString);
            GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV15.SetContactByCard(Exception) : " + exMessage);
            GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV15.SetContactByCard(Exception) ErrorMsg :" + tmpStr);
        }

        /// <summary>
        /// Looks up a localized label by ID in the WSBCARDFIELD.MLG string table, returning an
        /// empty string when no system object is available.
        /// </summary>
        private string GetString(MiriVio.MLG_WSBCARDFIELD.strID sID)
        {
            if (GetSystem() != null)
            {
                return GetSystem().GetUIString("WSBCARDFIELD.MLG", (int)sID);
            }
            else
                return "";
        }

        /// <summary>
        /// Returns a format string of four labeled lines, for contact, field name, version and
        /// error message in slots {0} to {3}, followed by a separator line. Each label is localized
        /// through GetString and wrapped by AddBrackets; for example, a label "Contact" gives the
        /// line "[Contact]:{0}".
        /// </summary>
        public string ACTErrorMsg()
        {
            string LINE = "______________________________________________________________________________";

            return AddBrackets(GetString(MiriVio.MLG_WSBCARDFIELD.strID.ID_CONTACT)) + @"{0}" + Environment.NewLine +
                    AddBrackets(GetString(MiriVio.MLG_WSBCARDFIELD.strID.ID_FIELD_NAME)) + @"{1}" + Environment.NewLine +
                    AddBrackets(GetString(MiriVio.MLG_WSBCARDFIELD.strID.ID_VERSION)) + @"{2}" + Environment.NewLine +
                    AddBrackets(GetString(MiriVio.MLG_WSBCARDFIELD.strID.ID_ERROR_MSG)) + @"{3}。" + Environment.NewLine + LINE + Environment.NewLine;
           
        }

        /// <summary>
        /// Wraps a label as "[label]:"; an empty label gives "[]:".
        /// </summary>
        private string AddBrackets(string strLanguage)
        {
            // 方括弧[]
            return string.Format("[{0}]:", strLanguage);
        }

        public bool CreateContact(out string strTempID)
        {
            // Creates a new empty Act contact, saves it with Update, and returns its GUID string,
            // which SetContactByCard and the other ID-based calls accept. The ID is read before
            // the save; on any exception the ID output is null and false is returned.
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.CreateContact : Step 1");            
            try
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.CreateContact : Step 2");
                
                strTempID = null;

                // New聯絡人
                Contact NewContact = m_ActFramework.Contacts.CreateContact();

                strTempID = NewContact.ID.ToString();

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.CreateContact : Step 3 - strTempID" + strTempID);

                // 修改
                NewContact.Update();

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.CreateContact : Step 4");

                return true;
            }
            catch (Exception ex)
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV15.CreateContact(Exception) : " + ex.Message);
                strTempID = null;
                return false;
            }
        }
        public eStatusMsg DeleteContact(string strID)
        {
            // Deletes the contact with GUID strID only when its ContactType is Contact; any other
            // type returns InsufficientPermissions and nothing is deleted. An ID with no match
            // leaves TheContact null, the type check throws, and the catch returns Other_Error. An
            // invalid GUID string or a failed delete ends the same way.
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.DeleteContact : Step 1");

            try
            {
                Contact TheContact = GetContactByID(strID);

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.DeleteContact : Step 2");

                // 判斷是否為聯絡人型態
                if (TheContact.ContactType == ContactType.Contact)
                {
                    m_ActFramework.Contacts.DeleteContact(TheContact);

                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.DeleteContact(Success) : Step 3");

                    return eStatusMsg.Success;
                }
                else
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV15.DeleteContact(InsufficientPermissions) : Step 4");

                    // 無權刪除聯絡人
                    return eStatusMsg.InsufficientPermissions;
                }
            }
            catch (Exception ex)
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV15.DeleteContact(Exception) : " + ex.Message);
                return eStatusMsg.Other_Error;
            }
        }
    }
}
