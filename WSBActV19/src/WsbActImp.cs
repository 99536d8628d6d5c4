/*
 * Connects a business-card program to an Act contact database through Act.Framework, loading the
 * SDK assemblies from an ActLib\SDK_19 folder under the program's base directory. A caller
 * constructs the object, which hooks assembly resolution, then calls Init to create the framework
 * and SignIn with a database file path; GetSignInInfo can supply that path from the registry.
 * GetContactCount caches every contact in m_AllContacts so GetContactIDByIndex can walk them by
 * position, while GetContactByCard and SetContactByCard copy fields in one direction or the other
 * between a WSCard and the contact found by GUID. Tagged notes carry the card's note text and its
 * logo, front and back images, and Act groups stand in for card categories. CreateContact and
 * DeleteContact add or remove contacts, and a SetContactByCard failure becomes a localized message
 * appended to the caller's ErrorMsg.
 */
namespace WSBActV19
{
    using System;
    using System.Reflection;
    using System.IO;
    using System.Windows.Forms;
    using Microsoft.Win32;
    using WSBSystem;
    using MiriVio;
    using Act.Framework;
    using Act.Framework.Contacts;
    using Act.Framework.Groups;
    using Act.Framework.Notes;
    using Act.Shared.Collections;
    using Act.Framework.MutableEntities;
    using System.ComponentModel;
    using Act.Framework.SupplementalFiles;
    using WSBUtility;
    using WCSQLDB;

    /// <summary>
    /// One instance holds one framework session: m_ActFramework, the cached contact list and the
    /// signed-in database path are shared by all public methods, so the sequence is constructor,
    /// Init, SignIn, and then the contact calls.
    /// </summary>
    public class WsbActImp
    {
        /// <summary>
        /// Database file path from the last successful SignIn. It stays empty until then, and while
        /// it is empty GetContactByCard skips its image-attachment scan.
        /// </summary>
        private string m_DBPath = string.Empty;
        /// <summary>
        /// Created by Init and used by every Act call below, so a method that reaches it before
        /// Init runs hits a null reference; the methods wrapped in try blocks report that as a
        /// failure result.
        /// </summary>
        private ActFramework m_ActFramework;
        /// <summary>
        /// Snapshot of all contacts taken by GetContactCount. GetContactIDByIndex reads positions
        /// from it, and CreateContact or DeleteContact do not refresh it, so indexes refer to the
        /// list as of the last count.
        /// </summary>
        private ContactList m_AllContacts;
        /// <summary>
        /// Folder that CurrentDomain_AssemblyResolve loads the Act SDK assemblies from; it is set
        /// once in the constructor.
        /// </summary>
        string m_LibPath=null;

        /// <summary>
        /// Hooks the resolver in the constructor so it is already in place when Init creates the
        /// ActFramework, which is the first point where the Act assemblies must be loaded.
        /// </summary>
        public WsbActImp()
        {
            // BaseDirectory normally ends with a directory separator, so appending the relative
            // folder name directly gives a path such as <base>\ActLib\SDK_19.
            String strPath = AppDomain.CurrentDomain.BaseDirectory;
            m_LibPath = strPath + "ActLib\\SDK_19";
            // The handler is attached to the whole AppDomain, so it also sees assembly requests
            // that come from other code in the process; names it does not recognise get null back.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }
        /// <summary>
        /// The runtime calls this only after its normal probing has failed. The requested display
        /// name is mapped to one DLL file in m_LibPath, that file is loaded, and the result is
        /// returned to the runtime.
        /// </summary>
        Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            string assemblyName = args.Name;
            string DLL_FileName = "";
            // Every request is logged at ERROR level under the ActTest19 tag, including requests
            // for assemblies this handler does not serve, so the log records all failed probes.
            WSSystem.GetSystem().WriteLog("ActTest19", LOG_LEVEL.ERROR, "1 : " + assemblyName);
            // A display name has the form "Act.Framework, Version=..., Culture=...", so a prefix
            // ending in a comma matches that simple name exactly and not a longer name such as
            // Act.Framework.Something.
            if (assemblyName.StartsWith("Act.Framework,"))
            {
                DLL_FileName = Path.Combine(m_LibPath, "Act.Framework.dll");
            }
            else if (assemblyName.StartsWith("Act.Shared.Collections,"))
            {
                DLL_FileName = Path.Combine(m_LibPath, "Act.Shared.Collections.dll");
            }
            else if (assemblyName.StartsWith("Act.Shared.Diagnostics,"))
            {
                DLL_FileName = Path.Combine(m_LibPath, "Act.Shared.Diagnostics.dll");
            }
            else if (assemblyName.StartsWith("Act.Shared.Windows.Forms,"))
            {
                DLL_FileName = Path.Combine(m_LibPath, "Act.Shared.Windows.Forms.dll");
            }
            else if (assemblyName.StartsWith("Act.Shared.Licensing,"))
            {
                DLL_FileName = Path.Combine(m_LibPath, "Act.Shared.Licensing.dll");
            }

            else if (assemblyName.StartsWith("Act.Shared.Utilities,"))
            {
                DLL_FileName = Path.Combine(m_LibPath, "Act.Shared.Utilities.dll");
            }
            else if (assemblyName.StartsWith("Act.Shared.Config"))
            {
                // This prefix has no trailing comma, so any assembly whose name starts with
                // Act.Shared.Config resolves to Act.Shared.Config.dll.
                DLL_FileName = Path.Combine(m_LibPath, "Act.Shared.Config.dll");
            }
            // An empty file name means none of the prefixes matched, so nothing is loaded and the
            // method falls through to return null.
            if (!string.IsNullOrEmpty(DLL_FileName))
            {
                try
                {
                    // LoadFrom loads the file from the SDK folder itself. A missing or unreadable
                    // file throws, the empty catch swallows it, and the method returns null.
                    Assembly loadedAssembly = Assembly.LoadFrom(DLL_FileName);

                    if (loadedAssembly != null)
                    {
                        return loadedAssembly;
                    }
                }
                catch (Exception)
                {
                }
            }
            // Returning null tells the runtime this handler could not supply the assembly, so the
            // original load failure surfaces to the code that needed it.
            return null;
        }
        /// <summary>
        /// 取得系統的實體物件
        /// </summary>
        /// <returns></returns>
        private WSSystem GetSystem()
        {
            // Thin wrapper over the process-wide WSSystem instance, used here for logging, UI
            // strings and product settings.
            return WSSystem.GetSystem();
        }
        /// <summary>
        /// 初始化WorldSBackUP物件,並發生連線.
        /// </summary>
        /// <returns></returns>
        public WSBSystem.ActCommmon.eStatusMsg Init()
        {
            // Init only constructs the ActFramework. It does not open a database; SignIn does that
            // afterwards.
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.Init : Step 1");
            try
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.Init : Step 2");
                // Constructing ActFramework is where the Act assemblies are first needed, so a
                // failure to find or load them shows up as an exception at this point.
                m_ActFramework = new ActFramework();
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.Init : Step 3");
                return WSBSystem.ActCommmon.eStatusMsg.Success;
            }
            catch (Exception ex)
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV19.Init(Exception)" + ex.Message);
                // Any construction failure is reported as AP_NotFound, leaving m_ActFramework
                // null, so later calls cannot use the framework.
                return WSBSystem.ActCommmon.eStatusMsg.AP_NotFound;
            }
        }

        /// <summary>
        /// 取得登入ACT的資訊
        /// </summary>
        /// <param name="UserName"></param>
        /// <param name="DBPath"></param>
        /// <returns></returns>
        public bool GetSignInInfo(out string UserName, out string DBPath)
        {
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetSignInInfo : Step 1");
            // Both outputs start empty so that every early false return still hands defined values
            // back to the caller.
            UserName = string.Empty;
            DBPath = string.Empty;
            try
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetSignInInfo : Step 2");
                // Reads HKEY_CURRENT_USER\Software\ACT. A missing Software or ACT key returns
                // false without throwing.
                using (RegistryKey tmpReg1 = Registry.CurrentUser.OpenSubKey("Software"))
                {
                    if (tmpReg1 == null) return false;
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetSignInInfo : Step 3");
                    using (RegistryKey tmpReg2 = tmpReg1.OpenSubKey("ACT"))
                    {
                        if (tmpReg2 == null) return false;
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetSignInInfo : Step 4");
                        // GetValue returns null for a missing value, and ToString on it throws and
                        // lands in the catch. If LastDBFileUsed exists but LastUser does not,
                        // DBPath is already filled when the method returns false.
                        DBPath = tmpReg2.GetValue("LastDBFileUsed").ToString();
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetSignInInfo : Step 5 -DBPath : " + DBPath);
                        UserName = tmpReg2.GetValue("LastUser").ToString();
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetSignInInfo : Step 6 - UserName : " + UserName);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV19.GetSignInInfo" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Sign in the Act DB.
        /// </summary>
        /// <returns></returns>
        public WSBSystem.ActCommmon.eStatusMsg SignIn(ref string strKey, ref string UserName, ref string PassWord)
        {
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SignIn : Step 1");
            try
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SignIn : Step 2");
                // strKey is the database file path handed to LogOn; a missing file returns
                // Path_Not_Found before the framework is touched.
                if (!File.Exists(strKey))
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SignIn : Step 3 - strKey is not exist");
                    return WSBSystem.ActCommmon.eStatusMsg.Path_Not_Found;
                }
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SignIn : Step 4");
                // An existing session is closed first, so signing in to a second database replaces
                // the first session instead of layering onto it.
                if (m_ActFramework.IsLoggedOn == true)
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SignIn : Step 5 - m_ActFramework.IsLoggedOn == true");
                    m_ActFramework.LogOff();
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SignIn : Step 6 - LogOff");
                }
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SignIn : Step 7");
                // UserName and PassWord are passed by ref but are only read here; the method never
                // changes them.
                m_ActFramework.LogOn(strKey, UserName, PassWord);
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SignIn : Step 8");
                // m_DBPath is set only after LogOn returns without throwing, so a failed sign-in
                // leaves the previous path in place.
                m_DBPath = strKey;
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SignIn : Step 9");
                return WSBSystem.ActCommmon.eStatusMsg.Success;
            }
            catch (Exception ex)
            {
                // Wrong credentials are recognised only by this message text appearing anywhere in
                // ex.ToString(), which also covers inner exceptions. Every other failure,
                // including a null m_ActFramework, is reported as Other_Error.
                if (ex.ToString().IndexOf("Log on information is incorrect", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV19.SignIn (Wrong_ID_PW)" + ex.Message);
                    return WSBSystem.ActCommmon.eStatusMsg.Wrong_ID_PW;
                }
                else
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV19.SignIn(Other_Error)" + ex.Message);
                    return WSBSystem.ActCommmon.eStatusMsg.Other_Error;
                }
            }
        }

        /// <summary>
        /// SignOff the Act DB.
        /// </summary>
        /// <returns></returns>
        public bool SignOff()
        {
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SignOff : Step 1");
            // Not being logged on already counts as success; false is returned only when LogOff
            // itself throws.
            if (m_ActFramework.IsLoggedOn == true)
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SignOff : Step 2");
                try
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SignOff : Step 3");
                    m_ActFramework.LogOff();
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SignOff : Step 4");
                    return true;
                }
                catch (Exception ex)
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.WARNING, "WSBActV19.SignOff" + ex.Message);
                    return false;
                }
            }
            else
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SignOff : Step 5");
                return true;
            }
        }

        /// <summary>
        /// 取得聯絡人數量
        /// </summary>
        /// <param name="out_Count"></param>
        /// <returns></returns>
        public bool GetContactCount(out int out_Count)
        {
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactCount : Step 1");
            try
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactCount : Step 2");
                // GetContacts(null) replaces the cached list with every contact, and this refresh
                // is what GetContactIDByIndex depends on, so GetContactCount must be called before
                // any index walk.
                m_AllContacts = m_ActFramework.Contacts.GetContacts(null);
                out_Count = 0;
                out_Count = m_AllContacts.Count;
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactCount : Step 3 - m_AllContacts.count " + out_Count.ToString());
                return true;
            }
            catch (Exception ex)
            {
                // On failure the count is -1 and m_AllContacts keeps whatever the failed call left
                // in it.
                out_Count = -1;
                GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV19.GetContactCount(Exception)" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 依序取得 ContactID
        /// </summary>
        /// <param name="index"></param>
        /// <param name="strID"></param>
        /// <param name="updatetime"></param>
        /// <returns></returns>
        public bool GetContactIDByIndex(int index, out string strID, out DateTime updatetime)
        {
            // Needs m_AllContacts already filled by GetContactCount, and unlike most methods here
            // it has no catch around the list access.
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactIDByIndex : Step 1");
            updatetime = new DateTime();
            strID = null;
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactIDByIndex : Step 2");
            // Valid positions run from 0 to Count - 1; with 5 cached contacts, indexes 0 to 4
            // return true, while 5 or -1 return false with strID null and updatetime at its
            // default.
            if (index < m_AllContacts.Count && index >= 0)
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactIDByIndex : Step 3");
                // The contact's Guid is returned in its string form, which GetContactByID later
                // parses back.
                strID = m_AllContacts[index].ID.ToString();
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactIDByIndex : Step 4 - strID : " + strID);
                // EDITDATE comes back as a DateTime, with a null value turned into
                // default(DateTime) by FillFieldDate, so callers can compare modification times.
                updatetime = FillFieldDate(m_AllContacts[index], "TBL_CONTACT.EDITDATE");
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactIDByIndex  Step 5 - ID:" + strID + ",Time:" + updatetime.ToString());
                return true;
            }
            else
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactIDByIndex : Step 6 - false");
                return false;
            }
        }

       
        /// <summary>
        /// Is The Field Read Only Field.
        /// </summary>
        /// <param name="FieldName"></param>
        /// <returns></returns>
        private bool IsReadOnlyField(ref string FieldName)
        {
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.IsReadOnlyField : Step 1");
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.IsReadOnlyField : Step 2");
            // Resolves the field descriptor by its TBL_CONTACT.* name and reports only its
            // IsReadOnly flag; the ref parameter is never reassigned.
            ContactFieldDescriptor tmpContactfield = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.IsReadOnlyField : Step 3");
            return tmpContactfield.IsReadOnly;
        }

        /// <summary>
        /// get the contact by ID.
        /// </summary>
        /// <param name="strID"></param>
        /// <returns></returns>
        private Contact GetContactByID(string strID)
        {
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByID : Step 1");
            // new Guid throws for a null or non-GUID string, so callers only reach the lookup with
            // a well-formed ID and otherwise end in their own catch blocks.
            Guid[] contactIDs = { new Guid(strID) };
            ContactList contactList = m_ActFramework.Contacts.GetContactsByID(null, contactIDs);
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByID : Step 2");
            // An empty result means no contact has that ID, and the null return is what
            // GetContactByCard and SetContactByCard check to fail early.
            if (contactList.Count < 1)
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByID : Step 3 - null");
                return null;
            }
            else
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByID : Step 4");
                // Only one ID is requested, so the first entry is the wanted contact.
                return contactList[0];
            }
        }

        private object RetrieveFieldValue(Contact CurrentContact, string FieldName)
        {
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.RetrieveFieldValue(object) : Step 1");
            // Every field read in this class goes through this descriptor lookup by TBL_CONTACT.*
            // name, and GetValue returns the stored value boxed as object, or null.
            ContactFieldDescriptor tmpContactfield = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.RetrieveFieldValue(object) : Step 2");
            return (tmpContactfield.GetValue(CurrentContact));
        }

        private string FillFieldString(Contact CurrentContact, string FieldName)
        {
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.RetrieveFieldValue(string) : Step 1");
            string strtmp;
            object objvalue = RetrieveFieldValue(CurrentContact, FieldName);
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.RetrieveFieldValue(string) : Step 2");
            // Null becomes an empty string, so callers never receive null. A non-null value must
            // be a string, or the cast throws InvalidCastException.
            strtmp = ((objvalue == null) ? string.Empty : (string)objvalue);
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.RetrieveFieldValue(string) : Step 3");
            return strtmp;
        }

        private DateTime FillFieldDate(Contact CurrentContact, string FieldName)
        {
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.RetrieveFieldValue(DateTime) : Step 1");
            DateTime dttmp;
            object objvalue = RetrieveFieldValue(CurrentContact, FieldName); 
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.RetrieveFieldValue(DateTime) : Step 2");
            // Null becomes default(DateTime), which is 1 January of year 1. GetContactByCard
            // treats that date as "no birthday", and UpdateFieldValue turns the same value back
            // into a cleared field.
            dttmp = ((objvalue == null) ? new DateTime() : (DateTime)objvalue);
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.RetrieveFieldValue(DateTime) : Step 3");
            return dttmp;
        }

        /// <summary>
        /// Get Contact information by ID.
        /// </summary>
        /// <param name="strID"></param>
        /// <param name="rCard"></param>
        /// <param name="IsKeepCategoryInfo"></param>
        /// <returns></returns>
        public bool GetContactByCard(string strID, ref WSCard rCard, bool IsKeepCategoryInfo)
        {
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 1");
            // rCard must be an existing card; its collections are filled in place and the same
            // object is returned through the ref parameter.
            if (rCard == null) return false;
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 2");
            //因為是讀取，所以不管UI的credo是Readonly還是NonReadonly都可以讀出聯絡人資料
            Contact CurrentContact = null;
            try
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 3");
                // A malformed ID throws inside GetContactByID and is caught below, while an
                // unknown ID yields null and the false return on the next check.
                CurrentContact = GetContactByID(strID);
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 4");
                //如果取不到指定的聯絡人，就以失敗回復
                if (CurrentContact == null) return false;

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 5");
                // Slot 0 is created when the card has no name entry, so the three assignments
                // below always have a target; other name entries are left untouched.
                if (rCard.Name.Count == 0) rCard.Name.AddEmpty();
                rCard.Name[0].FirstName = FillFieldString(CurrentContact, "TBL_CONTACT.FIRSTNAME");
                rCard.Name[0].MiddleName = FillFieldString(CurrentContact, "TBL_CONTACT.MIDDLENAME");
                rCard.Name[0].LastName = FillFieldString(CurrentContact, "TBL_CONTACT.LASTNAME");

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 6");
                if (rCard.Organization.Count == 0)
                {
                    rCard.Organization.AddEmpty();
                }
                // The company comes from the Contact.Company property rather than through a field
                // descriptor like the other values.
                rCard.Organization[0].Company = CurrentContact.Company;
                rCard.Organization[0].Department = FillFieldString(CurrentContact, "TBL_CONTACT.DEPARTMENT");
                rCard.Organization[0].Position = FillFieldString(CurrentContact, "TBL_CONTACT.JOBTITLE");
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 7 - rCard.Organization[0].Company" + rCard.Organization[0].Company);
                // OfficeFax using WSCard OTHER_Fax1 Acted as business fax.
                rCard.SetFieldString(WCFieldID.Office_TEL1, FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_PHONE"));
                // FillFieldString never yields null, so Act fields that hold nothing reach the
                // card as empty strings.
                rCard.SetFieldString(WCFieldID.Home_TEL1, FillFieldString(CurrentContact, "TBL_CONTACT.HOME_PHONE"));
                rCard.SetFieldString(WCFieldID.Mobile1, FillFieldString(CurrentContact, "TBL_CONTACT.MOBILE_PHONE"));
                rCard.SetFieldString(WCFieldID.Office_FAX1, FillFieldString(CurrentContact, "TBL_CONTACT.FAX_PHONE"));
                rCard.SetFieldString(WCFieldID.Pager1, FillFieldString(CurrentContact, "TBL_CONTACT.PAGER_PHONE"));
                rCard.SetFieldString(WCFieldID.Other_TEL1, FillFieldString(CurrentContact, "TBL_CONTACT.ALTERNATE_PHONE"));
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 8");
                WSField wsField = null;
                // The card's existing business-address field is reused when present; otherwise a
                // fresh field with the same ID is built and later stored with SetField.
                wsField = rCard.GetField(WCFieldID.Office_Address1);
                if (wsField == null)
                {
                    wsField = new WSField(WCFieldID.Office_Address1);
                }
                // Address parts are written only when the field exposes address data through
                // GetBinInfo; if it does not, the card's business address is left as it was.
                if (wsField.GetBinInfo() != null)
                {
                    // The character set is taken from the product's UI language through WSKernel,
                    // so it follows the program's UI language rather than the contact's data.
                    wsField.GetBinInfo().RegCharSet = WSKernel.UICharsetToRegCharset(GetSystem().GetProduct().UILanguage);
                    wsField.GetBinInfo().country = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME");
                    wsField.GetBinInfo().city = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_CITY");
                    wsField.GetBinInfo().state = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_STATE");
                    wsField.GetBinInfo().zip = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_POSTALCODE");
                    wsField.GetBinInfo().Street = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_LINE1");
                    // CheckAddrFmt runs only after all five parts are set, so it sees the complete
                    // address.
                    wsField.GetBinInfo().CheckAddrFmt(); 
                    // SetField takes the field by ref and stores it back on the card, which covers
                    // the case where the field was newly created above.
                    rCard.SetField(ref wsField);
                }

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 9");
                // The home address follows the same reuse-or-create and GetBinInfo rules as the
                // business address, using the HOME_* columns.
                wsField = rCard.GetField(WCFieldID.Home_Address1);
                if (wsField == null)
                {
                    wsField = new WSField(WCFieldID.Home_Address1);
                }
                if (wsField.GetBinInfo() != null)
                {
                    wsField.GetBinInfo().RegCharSet = WSKernel.UICharsetToRegCharset(GetSystem().GetProduct().UILanguage);
                    wsField.GetBinInfo().country = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_COUNTRYNAME");
                    wsField.GetBinInfo().city = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_CITY");
                    wsField.GetBinInfo().state = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_STATE");
                    wsField.GetBinInfo().zip = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_POSTALCODE");
                    wsField.GetBinInfo().Street = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_LINE1");
                    wsField.GetBinInfo().CheckAddrFmt();
                    rCard.SetField(ref wsField);
                }

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 10");
                rCard.SetFieldString(WCFieldID.Office_Email1, FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_EMAIL"));
                rCard.SetFieldString(WCFieldID.Home_Email1, FillFieldString(CurrentContact, "TBL_CONTACT.PERSONAL_EMAIL"));
                rCard.SetFieldString(WCFieldID.Office_Web1, FillFieldString(CurrentContact, "TBL_CONTACT.CONTACTWEBADDRESS"));
                rCard.SetFieldString(WCFieldID.Skype1, FillFieldString(CurrentContact, "TBL_CONTACT.INSTANTMSGID"));
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 11");

                //Birthday1       
                DateTime BirthDayDateTime = FillFieldDate(CurrentContact, "TBL_CONTACT.BIRTHDATE");
                // Year 4000 or later, or exactly 0001-01-01 (the default FillFieldDate gives for
                // null), counts as no birthday, and the card's birthday field is removed. For
                // example 1985-03-02 is kept, while 4100-01-01 is dropped.
                if ((BirthDayDateTime.Year >= 4000) || ((BirthDayDateTime.Year == 1) && (BirthDayDateTime.Month == 1) && (BirthDayDateTime.Day == 1)))
                {
                    rCard.RemoveFieldByFieldID(WCFieldID.Birthday);
                }
                else
                {
                    // An existing birthday field is updated in place; otherwise a new one is
                    // created, set and attached with SetField.
                    wsField = rCard.GetField(WCFieldID.Birthday);
                    if (wsField != null)
                    {
                        wsField.SetValue(BirthDayDateTime);
                    }
                    else
                    {
                        wsField = new WSField(WCFieldID.Birthday);
                        wsField.SetValue(BirthDayDateTime);
                        rCard.SetField(ref wsField);
                    }
                }

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 12");
                //User_Custom_Content1
                rCard.SetFieldString(WCFieldID.User_Custom_Content1, FillFieldString(CurrentContact, "TBL_CONTACT.USER1"));
                // The ten Act columns USER1 to USER10 map one-to-one onto User_Custom_Content1 to
                // User_Custom_Content10.
                rCard.SetFieldString(WCFieldID.User_Custom_Content2, FillFieldString(CurrentContact, "TBL_CONTACT.USER2"));
                rCard.SetFieldString(WCFieldID.User_Custom_Content3, FillFieldString(CurrentContact, "TBL_CONTACT.USER3"));
                rCard.SetFieldString(WCFieldID.User_Custom_Content4, FillFieldString(CurrentContact, "TBL_CONTACT.USER4"));
                rCard.SetFieldString(WCFieldID.User_Custom_Content5, FillFieldString(CurrentContact, "TBL_CONTACT.USER5"));
                rCard.SetFieldString(WCFieldID.User_Custom_Content6, FillFieldString(CurrentContact, "TBL_CONTACT.USER6"));
                rCard.SetFieldString(WCFieldID.User_Custom_Content7, FillFieldString(CurrentContact, "TBL_CONTACT.USER7"));
                rCard.SetFieldString(WCFieldID.User_Custom_Content8, FillFieldString(CurrentContact, "TBL_CONTACT.USER8"));
                rCard.SetFieldString(WCFieldID.User_Custom_Content9, FillFieldString(CurrentContact, "TBL_CONTACT.USER9"));
                rCard.SetFieldString(WCFieldID.User_Custom_Content10, FillFieldString(CurrentContact, "TBL_CONTACT.USER10"));
                #region 讀取名片Note ---Start
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 13");
                GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "ActImp.GetContactByCard :GetNotes");
                // Fetches all notes attached to this contact, and the same list is read twice:
                // once here for note text and again below for images.
                NoteList allnote = m_ActFramework.Notes.GetNotes(null, CurrentContact);
                // The RichTextBox serves only to turn the RTF stored in NoteText into plain text
                // so the tag can be checked. It is disposed after the image section.
                RichTextBox RTB = new RichTextBox();
                string CardNote = "";
                for (int i = 0; i < allnote.Count; i++)
                {
                    if (!string.IsNullOrEmpty(allnote[i].NoteText))
                    {
                        // Assigning Rtf parses the RTF, and RTB.Text then holds the plain text.
                        RTB.Rtf = allnote[i].NoteText;
                        // A note counts only when its plain text starts with the tag, compared
                        // case-insensitively; the tag anywhere else in the text is ignored.
                        if (RTB.Text.IndexOf("[WorldCard_Note]", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // The tag "[WorldCard_Note]" is 16 characters long, so Substring(16)
                            // keeps everything after it. Several tagged notes are joined in list
                            // order with no separator.
                            string NoteString = RTB.Text.Substring(16);
                            CardNote += NoteString;
                        }
                    }
                }
                // CardNote stays empty when no tagged note exists, so the card's Note field is
                // always overwritten by this read.
                rCard.SetFieldString(WCFieldID.Note, CardNote);   //卡片資訊的Note部分
                #endregion
                #region 讀取名片的 Attachement 圖檔 ---Start
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 14");
                bool bGetFrontOK = false;
                bool bGetBackOK = false;
                bool bGetLogoOK = false;
                bool bRtn = false;
                // Without a signed-in database path the image scan is skipped, and all three image
                // slots then go through the fallback calls below.
                if (!string.IsNullOrEmpty(m_DBPath))
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 15");
                    String DBTmpStr = "";
                    String TmpStr = "";
                    String PicTmpStr = "";
                    // Cuts m_DBPath at its last backslash to get the database folder; a path with
                    // no backslash makes Substring throw, and the outer catch then returns false.
                    DBTmpStr = m_DBPath.Substring(0, m_DBPath.LastIndexOf("\\", StringComparison.OrdinalIgnoreCase));
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 16 - DBTmpStr : " + DBTmpStr);

                    Attachment mAttach;
                    for (int i = 0; i < allnote.Count; i++)
                    {
                        // Only notes that have both an attachment and text can carry an image tag.
                        if (allnote[i].HasAttachment && !string.IsNullOrEmpty(allnote[i].NoteText))
                        {
                            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 17 - NoteAttImage has Attachment");
                            RTB.Rtf = allnote[i].NoteText;
                            // The three image tags are checked in turn at position 0 of the plain
                            // text, so one note feeds at most one image slot.
                            if (RTB.Text.IndexOf("[WorldCard_Logo]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 18 - WorldCard_Logo");
                                mAttach = allnote[i].Attachment;
                                // The extension must equal ".jpg" exactly, case-sensitively, so
                                // attachments ending in ".JPG" or ".jpeg" are skipped.
                                if (string.Compare(mAttach.FileExtension, ".jpg") == 0)
                                {
                                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 19 - WorldCard_Logo");
                                    // For a file name of the form "C:\dir\x.jpg", Substring(2)
                                    // gives "\dir\x.jpg", and the first backslash is at 0, so
                                    // PicTmpStr is that same string. A name with no backslash
                                    // after its first two characters makes Substring(-1) throw.
                                    TmpStr = mAttach.FileName.Substring(2);
                                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 20 - WorldCard_Logo TmpStr : " + TmpStr);
                                    int Index = TmpStr.IndexOf("\\", StringComparison.OrdinalIgnoreCase);
                                    PicTmpStr = TmpStr.Substring(Index);
                                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 21 - WorldCard_Logo PicTmpStr : " + PicTmpStr);
                                    // The card image is loaded from the attachment's full
                                    // FileName, and the slot counts as filled only when
                                    // UpdateImage returns true. A later logo note may replace an
                                    // earlier one.
                                    bRtn = rCard.UpdateImage(mAttach.FileName, WSCard.CardImageType.CIT_LOGO);
                                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 22 - update logo rtn : " + bRtn.ToString());
                                    if (bRtn)
                                    {
                                        bGetLogoOK = true;
                                    }
                                }
                            }
                            else if (RTB.Text.IndexOf("[WorldCard_FrontImage]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                // The front-image branch follows the same extension check and path
                                // steps as the logo, filling the CIT_FRONT slot.
                                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 23 - WorldCard_FrontImage ");
                                mAttach = allnote[i].Attachment;
                                if (string.Compare(mAttach.FileExtension, ".jpg") == 0)
                                {
                                    TmpStr = mAttach.FileName.Substring(2);
                                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 24 - TmpStr : " + TmpStr);
                                    int Index = TmpStr.IndexOf("\\", StringComparison.OrdinalIgnoreCase);
                                    PicTmpStr = TmpStr.Substring(Index);
                                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 25 - PicTmpStr : " + PicTmpStr);
                                    bRtn = rCard.UpdateImage(mAttach.FileName, WSCard.CardImageType.CIT_FRONT);
                                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 26 - update FrontImage rtn : " + bRtn.ToString());
                                    if (bRtn)
                                    {
                                        bGetFrontOK = true;
                                    }
                                }
                            }
                            else if (RTB.Text.IndexOf("[WorldCard_BackImage]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                // The back-image branch follows the same extension check and path
                                // steps, filling the CIT_BACK slot.
                                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 27 - WorldCard_BackImage ");
                                mAttach = allnote[i].Attachment;
                                if (string.Compare(mAttach.FileExtension, ".jpg") == 0)
                                {
                                    TmpStr = mAttach.FileName.Substring(2);
                                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 28 - TmpStr : " + TmpStr);
                                    int Index = TmpStr.IndexOf("\\", StringComparison.OrdinalIgnoreCase);
                                    PicTmpStr = TmpStr.Substring(Index);
                                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 29 - PicTmpStr : " + PicTmpStr);
                                    bRtn = rCard.UpdateImage(mAttach.FileName, WSCard.CardImageType.CIT_BACK);
                                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 30 - update BackImage rtn : " + bRtn.ToString());
                                    if (bRtn)
                                    {
                                        bGetBackOK = true;
                                    }
                                }
                            }
                            else
                            {
                            }
                        }
                        else
                        {
                        }
                    }
                }

                // Each slot that no matching note filled still gets an UpdateImage call, with an
                // empty string given in place of a file path.
                if (bGetFrontOK == false)
                {
                    bRtn = rCard.UpdateImage("", WSCard.CardImageType.CIT_FRONT);
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 31 - update FrontPic to card, rtn : " + bRtn.ToString());
                }
                if (bGetBackOK == false)
                {
                    rCard.UpdateImage("", WSCard.CardImageType.CIT_BACK);
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 32 - update BackPic to card, rtn : " + bRtn.ToString());
                }
                if (bGetLogoOK == false)
                {
                    rCard.UpdateImage("", WSCard.CardImageType.CIT_LOGO);
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 33 - update Logo to card, rtn : " + bRtn.ToString());
                }
                // RTB is disposed only on this success path, after both note passes have finished
                // with it.
                RTB.Dispose();
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 34");
                #endregion
                #region 取得聯絡人在所屬Act GroupName ---Start

                // When category info is kept, the names of the contact's Act groups are added to
                // whatever categories the card already holds.
                if (IsKeepCategoryInfo)
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 35 , IsKeepCategoryInfo = true");
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 36 , Get CategoryInfo");
                    SortCriteria[] sortInfo;
                    // The sort order is built from the FULLNAME field descriptor and passed with
                    // the group query.
                    ContactFieldDescriptor tmpContactfield = m_ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.FULLNAME", true);
                    sortInfo = new SortCriteria[] { new SortCriteria(tmpContactfield, ListSortDirection.Ascending) };
                    // Only groups where the contact is a static member are returned, so contacts
                    // that appear in a group only through a dynamic query are not counted.
                    GroupList mGroup = m_ActFramework.Groups.GetGroupsByStaticContact(CurrentContact, sortInfo);
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 37 , GetGroupsByStaticContact");
                    for (int i = 0; i < mGroup.Count; i++)
                    {
                        // Groups with an empty name are not turned into categories.
                        if (!string.IsNullOrEmpty(mGroup[i].Name))
                        {
                            rCard.Category.AddCate(null, mGroup[i].Name);
                        }
                    }
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 38");
                }
                else
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 39");
                    // When category info is not kept, every category on the card is cleared.
                    rCard.Category.RemoveAll();
                }

                #endregion
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.GetContactByCard : Step 40");
                return true;
            }
            catch (Exception ex)
            {
                // Any exception after the card was partly filled returns false, leaving the card
                // holding whatever fields were already written.
                GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV19.GetContactByCard(Exception) : " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Update the field value.
        /// </summary>
        /// <param name="CurrentContact"></param>
        /// <param name="FieldName"></param>
        /// <param name="FieldValue"></param>
        /// <param name="type"></param>
        private void UpdateFieldValue(ref Contact CurrentContact, string FieldName, object FieldValue, ActCommmon.FieldType type)
        {
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.UpdateFieldValue : Step 1");
            // A null value returns without touching the field, so callers cannot clear a field by
            // passing null; an empty string or a default date clears it.
            if (FieldValue == null)
                return;

            // Only the DateTime path checks for the default value, and the FieldValue cast here
            // assumes a DateTime was passed with that type.
            if (type == ActCommmon.FieldType.DateTime)
            {
                if ((DateTime)FieldValue == new DateTime())
                    FieldValue = null; // a default date is no date: the field is cleared
            }

            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.UpdateFieldValue : Step 2");
            // The descriptor is looked up by the TBL_CONTACT.* name on every call.
            ContactFieldDescriptor tmpContactfield = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.UpdateFieldValue : Step 3");
            // Read-only fields are skipped silently, with no exception and no log entry beyond
            // step 3, so the caller cannot tell that the write was skipped.
            if (tmpContactfield.IsReadOnly == false)
            {
                // Each case casts FieldValue to the SetValue overload for that type; passing a
                // value whose runtime type does not match the declared FieldType throws
                // InvalidCastException.
                switch (type)
                {
                    case ActCommmon.FieldType.Boolean:
                        tmpContactfield.SetValue(CurrentContact, (bool)FieldValue);
                        break;
                    case ActCommmon.FieldType.DateTime:
                        // Casting to DateTime? lets the null produced for a default date pass
                        // through, which clears the field.
                        tmpContactfield.SetValue(CurrentContact, (DateTime?)FieldValue);
                        break;
                    case ActCommmon.FieldType.Int32:
                        tmpContactfield.SetValue(CurrentContact, (int)FieldValue);
                        break;
                    case ActCommmon.FieldType.String:
                        tmpContactfield.SetValue(CurrentContact, (string)FieldValue);
                        break;
                    default:
                        // Any other FieldType uses the untyped SetValue overload with the value as
                        // it is.
                        tmpContactfield.SetValue(CurrentContact, FieldValue);
                        break;
                }
                // The contact is saved after every field write, so a failure on a later field
                // leaves the earlier fields already stored in Act.
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.UpdateFieldValue : Step 4");
                ((MutableEntity)CurrentContact).Update();
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.UpdateFieldValue : Step 5");
            }
        }
        #region 寫入聯絡人資訊

        /// <summary>
        /// Copies a WSCard onto an existing Act contact field by field, then rewrites its tagged
        /// notes, optionally its image notes, and its group memberships. UpdateTime receives the
        /// contact's stored modification time, and failures append a message to ErrorMsg.
        /// </summary>
        public bool SetContactByCard(string strID, WSCard rCard, ref DateTime UpdateTime, bool IsKeepImg, ref string ErrorMsg, ref int ErrorCnt)
        {
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 1");
            // StrFieldName is set just before each field write, so when an exception reaches the
            // catch it names the field that was being written.
            string StrFieldName = "";
            try
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 2");
                // A missing contact returns false without adding anything to ErrorMsg; a malformed
                // ID throws and is reported through the catch.
                Contact mCurrentContact = GetContactByID(strID);
                if (mCurrentContact == null) return false;
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 3");
                string TmpStr = "";

                // The three name parts are joined with single spaces into FULLNAME, so "Ann", ""
                // and "Lee" give "Ann  Lee" with two spaces. FIRSTNAME, MIDDLENAME and LASTNAME
                // are not written directly.
                if (rCard.Name.Count > 0)
                {
                    StrFieldName = "[FULLNAME]";
                    TmpStr = rCard.Name[0].FirstName + " " + rCard.Name[0].MiddleName + " " + rCard.Name[0].LastName;
                    UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.FULLNAME", TmpStr, ActCommmon.FieldType.String);
                }
                // Company, department and position come from organization slot 0, and only when
                // the card has at least one organization.
                if (rCard.Organization.Count > 0)
                {
                    StrFieldName = "[COMPANYNAME]";
                    UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.COMPANYNAME", rCard.Organization[0].Company, ActCommmon.FieldType.String);
                    StrFieldName = "[DEPARTMENT]";
                    UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.DEPARTMENT", rCard.Organization[0].Department, ActCommmon.FieldType.String);
                    StrFieldName = "[JOBTITLE]";
                    UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.JOBTITLE", rCard.Organization[0].Position, ActCommmon.FieldType.String);
                }
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 4");
                //處理 WSCard Officetel1
                TmpStr = rCard.GetFieldString(WCFieldID.Office_TEL1);
                // When the card's phone collection reports IsFull and this slot is empty, the Act
                // field is left as it is; in every other case the card value is written, so an
                // empty string clears the Act field.
                if (rCard.Phone.IsFull && (string.IsNullOrEmpty(TmpStr)))
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 5 , Phone is full && Office_TEL1 is not exist");
                }
                else
                {
                    StrFieldName = "[BUSINESS_PHONE]";
                    UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.BUSINESS_PHONE", TmpStr, ActCommmon.FieldType.String);
                }
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 6");
                //處理 WSCard Hometel1
                TmpStr = rCard.GetFieldString(WCFieldID.Home_TEL1);
                if (rCard.Phone.IsFull && (string.IsNullOrEmpty(TmpStr)))
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 7 , Phone is full && Home_TEL1 is not exist");
                }
                else
                {
                    StrFieldName = "[HOME_PHONE]";
                    UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.HOME_PHONE", TmpStr, ActCommmon.FieldType.String);
                }
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 8");
                //處理 WSCard Mobile1
                TmpStr = rCard.GetFieldString(WCFieldID.Mobile1);
                if (rCard.Phone.IsFull && (string.IsNullOrEmpty(TmpStr)))
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 9 , Phone is full && Mobile1 is not exist");
                }
                else
                {
                    StrFieldName = "[MOBILE_PHONE]";
                    UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.MOBILE_PHONE", TmpStr, ActCommmon.FieldType.String);
                }
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 10");
                //處理 WSCard OFFFax1
                TmpStr = rCard.GetFieldString(WCFieldID.Office_FAX1);
                // Office_FAX1 maps to FAX_PHONE, the same pairing used when reading, so a fax
                // number round-trips through the same slot.
                if (rCard.Phone.IsFull && (string.IsNullOrEmpty(TmpStr)))
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 11 , Phone is full && Mobile1 is not exist");
                }
                else
                {
                    StrFieldName = "[FAX_PHONE]";
                    UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.FAX_PHONE", TmpStr, ActCommmon.FieldType.String);
                }
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 12");
                //處理 WSCard Mobile2
                TmpStr = rCard.GetFieldString(WCFieldID.Pager1);
                // Pager1 maps to PAGER_PHONE under the same IsFull rule as the other phone slots.
                if (rCard.Phone.IsFull && (string.IsNullOrEmpty(TmpStr)))
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 13 , Phone is full && Mobile1 is not exist");
                }
                else
                {
                    StrFieldName = "[PAGER_PHONE]";
                    UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.PAGER_PHONE", TmpStr, ActCommmon.FieldType.String);
                }
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 14");
                //處理 WSCard OtherTel4
                TmpStr = rCard.GetFieldString(WCFieldID.Other_TEL1);
                // Other_TEL1 maps to ALTERNATE_PHONE, completing the six phone slots that
                // GetContactByCard also reads.
                if (rCard.Phone.IsFull && (string.IsNullOrEmpty(TmpStr)))
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 15 , Phone is full && Other_TEL1 is not exist");
                }
                else
                {
                    StrFieldName = "[ALTERNATE_PHONE]";
                    UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.ALTERNATE_PHONE", TmpStr, ActCommmon.FieldType.String);
                }
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 16");
                //處理 WSCARD Office_Address1
                WSField wsField = rCard.Field(WCFieldID.Office_Address1);
                // Addresses follow the same IsFull rule, tested on the card's address collection:
                // a full collection with no business address leaves the Act business columns
                // untouched.
                if (rCard.Address.IsFull && (wsField == null))
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 17 , Address1 is full&& Office_Address1 is not exist");
                }
                else
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 18");
                    // With address data present, all five business columns are copied from it;
                    // without it, the else branch writes empty strings to all five, clearing them.
                    if ((wsField != null) && (wsField.GetBinInfo() != null))
                    {
                        StrFieldName = "[BUSINESS_COUNTRYNAME]";
                        UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME", wsField.GetBinInfo().country, ActCommmon.FieldType.String);
                        StrFieldName = "[BUSINESS_CITY]";
                        UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.BUSINESS_CITY", wsField.GetBinInfo().city, ActCommmon.FieldType.String);
                        StrFieldName = "[BUSINESS_STATE]";
                        UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.BUSINESS_STATE", wsField.GetBinInfo().state, ActCommmon.FieldType.String);
                        StrFieldName = "[BUSINESS_POSTALCODE]";
                        UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.BUSINESS_POSTALCODE", wsField.GetBinInfo().zip, ActCommmon.FieldType.String);
                        StrFieldName = "[BUSINESS_LINE1]";
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 19");
                        UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.BUSINESS_LINE1", wsField.GetBinInfo().Street, ActCommmon.FieldType.String);
                    }
                    else
                    {
                        // Empty strings rather than nulls are passed here because UpdateFieldValue
                        // ignores null and would leave the old address in place.
                        StrFieldName = "[BUSINESS_COUNTRYNAME]";
                        UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME", "", ActCommmon.FieldType.String);
                        StrFieldName = "[BUSINESS_CITY]";
                        UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.BUSINESS_CITY", "", ActCommmon.FieldType.String);
                        StrFieldName = "[BUSINESS_STATE]";
                        UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.BUSINESS_STATE", "", ActCommmon.FieldType.String);
                        StrFieldName = "[BUSINESS_POSTALCODE]";
                        UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.BUSINESS_POSTALCODE", "", ActCommmon.FieldType.String);
                        StrFieldName = "[BUSINESS_LINE1]";
                        UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.BUSINESS_LINE1", "", ActCommmon.FieldType.String);
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 20");
                    }
                }
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 21");
                //處理 WSCARD Home_Address1
                wsField = rCard.Field(WCFieldID.Home_Address1);
                // The home address uses the same rule, reading the card's Home_Address1 field into
                // the HOME_* columns.
                if (rCard.Address.IsFull && (wsField == null))
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 22 , Address1 is full&& Home_Address1 is not exist");
                }
                else
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 23");
                    if ((wsField != null) && (wsField.GetBinInfo() != null))
                    {
                        StrFieldName = "[HOME_COUNTRYNAME]";
                        UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.HOME_COUNTRYNAME", wsField.GetBinInfo().country, ActCommmon.FieldType.String);
                        StrFieldName = "[HOME_CITY]";
                        UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.HOME_CITY", wsField.GetBinInfo().city, ActCommmon.FieldType.String);
                        StrFieldName = "[HOME_STATE]";
                        UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.HOME_STATE", wsField.GetBinInfo().state, ActCommmon.FieldType.String);
                        StrFieldName = "[HOME_POSTALCODE]";
                        UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.HOME_POSTALCODE", wsField.GetBinInfo().zip, ActCommmon.FieldType.String);
                        StrFieldName = "[HOME_LINE1]";
                        UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.HOME_LINE1", wsField.GetBinInfo().Street, ActCommmon.FieldType.String);
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 24");
                    }
                    else
                    {
                        StrFieldName = "[HOME_COUNTRYNAME]";
                        UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.HOME_COUNTRYNAME", "", ActCommmon.FieldType.String);
                        StrFieldName = "[HOME_CITY]";
                        UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.HOME_CITY", "", ActCommmon.FieldType.String);
                        StrFieldName = "[HOME_STATE]";
                        UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.HOME_STATE", "", ActCommmon.FieldType.String);
                        StrFieldName = "[HOME_POSTALCODE]";
                        UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.HOME_POSTALCODE", "", ActCommmon.FieldType.String);
                        StrFieldName = "[HOME_LINE1]";
                        UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.HOME_LINE1", "", ActCommmon.FieldType.String);
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 25");
                    }
                }
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 26");
                //處理 WSCard Email1
                TmpStr = rCard.GetFieldString(WCFieldID.Office_Email1);
                // E-mail slots use the EMail collection's IsFull flag with the same skip-or-write
                // rule as the phones.
                if (rCard.EMail.IsFull && (string.IsNullOrEmpty(TmpStr)))
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 27 , Email is full && Office_Email1 is not exist");
                }
                else
                {
                    StrFieldName = "[BUSINESS_EMAIL]";
                    UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.BUSINESS_EMAIL", TmpStr, ActCommmon.FieldType.String);
                }
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 28");
                //處理 WSCard HOMEEmail
                TmpStr = rCard.GetFieldString(WCFieldID.Home_Email1);
                if (rCard.EMail.IsFull && (string.IsNullOrEmpty(TmpStr)))
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 29 , EMail is full && Home_Email1 is not exist");
                }
                else
                {
                    StrFieldName = "[PERSONAL_EMAIL]";
                    UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.PERSONAL_EMAIL", TmpStr, ActCommmon.FieldType.String);
                }
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 30");
                //處理 WSCard OFFWeb1
                TmpStr = rCard.GetFieldString(WCFieldID.Office_Web1);
                // The web address follows the same rule, tested on the card's Web collection.
                if (rCard.Web.IsFull && (string.IsNullOrEmpty(TmpStr)))
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 31 , Web is full && Office_Web1 is not exist");
                }
                else
                {
                    StrFieldName = "[CONTACTWEBADDRESS]";
                    UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.CONTACTWEBADDRESS", TmpStr, ActCommmon.FieldType.String);
                }
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 32");
                //處理 WSCard SKYPE1
                TmpStr = rCard.GetFieldString(WCFieldID.Skype1);
                // The instant-messaging ID comes from the card's Skype1 slot, tested against the
                // Ims collection's IsFull flag.
                if (rCard.Ims.IsFull && (string.IsNullOrEmpty(TmpStr)))
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 33 , Im is full && Skype1 is not exist");
                }
                else
                {
                    StrFieldName = "[INSTANTMSGID]";
                    UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.INSTANTMSGID", TmpStr, ActCommmon.FieldType.String);
                }
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 34");
                //處理 WSCARD  Birthday 
                wsField = rCard.GetField(WCFieldID.Birthday);
                // Birthdays follow the same rule on the Date collection: a full collection without
                // a birthday field leaves BIRTHDATE untouched.
                if (rCard.Date.IsFull && (wsField == null))
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 35 , Date is full && Birthday1 is not exist");
                }
                else
                {
                    if (wsField != null)
                    {
                        StrFieldName = "[BIRTHDATE]";
                        // The card's date is written as a DateTime; if ToDateTimeValue yields
                        // default(DateTime), UpdateFieldValue turns it into null and the birthday
                        // is cleared.
                        UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.BIRTHDATE", wsField.ToDateTimeValue(), ActCommmon.FieldType.DateTime);
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 36");
                    }
                    else
                    {
                        // When this string parses to 1 January of year 1, the value of new
                        // DateTime(), UpdateFieldValue turns it into null, so a card without a
                        // birthday clears BIRTHDATE.
                        String emptyDate = "0001/01/01";
                        StrFieldName = "[BIRTHDATE]";
                        UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.BIRTHDATE", Convert.ToDateTime(emptyDate), ActCommmon.FieldType.DateTime);
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 37");
                    }
                }

                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 38");
                #region user define fields ---Start
                //User_Custom_Content1
                StrFieldName = "[User_Custom_Content1]";
                // The ten custom slots are written without any IsFull check, so an empty custom
                // slot on the card clears the matching USER column.
                UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.USER1", rCard.GetFieldString(WCFieldID.User_Custom_Content1), ActCommmon.FieldType.String);
                StrFieldName = "[User_Custom_Content2]";
                UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.USER2", rCard.GetFieldString(WCFieldID.User_Custom_Content2), ActCommmon.FieldType.String);
                StrFieldName = "[User_Custom_Content3]";
                UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.USER3", rCard.GetFieldString(WCFieldID.User_Custom_Content3), ActCommmon.FieldType.String);
                StrFieldName = "[User_Custom_Content4]";
                UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.USER4", rCard.GetFieldString(WCFieldID.User_Custom_Content4), ActCommmon.FieldType.String);
                StrFieldName = "[User_Custom_Content5]";
                UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.USER5", rCard.GetFieldString(WCFieldID.User_Custom_Content5), ActCommmon.FieldType.String);
                StrFieldName = "[User_Custom_Content6]";
                UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.USER6", rCard.GetFieldString(WCFieldID.User_Custom_Content6), ActCommmon.FieldType.String);
                StrFieldName = "[User_Custom_Content7]";
                UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.USER7", rCard.GetFieldString(WCFieldID.User_Custom_Content7), ActCommmon.FieldType.String);
                StrFieldName = "[User_Custom_Content8]";
                UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.USER8", rCard.GetFieldString(WCFieldID.User_Custom_Content8), ActCommmon.FieldType.String);
                StrFieldName = "[User_Custom_Content9]";
                UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.USER9", rCard.GetFieldString(WCFieldID.User_Custom_Content9), ActCommmon.FieldType.String);
                StrFieldName = "[User_Custom_Content10]";
                UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.USER10", rCard.GetFieldString(WCFieldID.User_Custom_Content10), ActCommmon.FieldType.String);
                StrFieldName = "[User_Custom_Content10]";
                UpdateFieldValue(ref mCurrentContact, "TBL_CONTACT.USER10", rCard.GetFieldString(WCFieldID.User_Custom_Content10), ActCommmon.FieldType.String);
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 39");
                #endregion

                #region 寫入聯絡人Note ---Start
                // The note list is read once, before any note is deleted or created, so the notes
                // created below are never in it and are not deleted by the later image pass.
                NoteList OldContactNote = m_ActFramework.Notes.GetNotes(null, mCurrentContact);
                RichTextBox RTB = new RichTextBox();
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 40");
                for (int i = 0; i < OldContactNote.Count; i++)
                {
                    if (!string.IsNullOrEmpty(OldContactNote[i].NoteText))
                    {
                        RTB.Rtf = OldContactNote[i].NoteText;
                        // Every note whose plain text starts with the note tag is deleted, so the
                        // card's note replaces all earlier tagged notes instead of adding another
                        // copy.
                        if (RTB.Text.IndexOf("[WorldCard_Note]", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            m_ActFramework.Notes.DeleteNote(OldContactNote[i]);//刪除原名片註記
                        }
                        else
                        {
                        }
                    }
                    else
                    {
                    }
                }

                // Designate the type of the note to be created
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 41");
                // One NoteType built from a fixed numeric SystemNoteType value is shared by the
                // text note and all three image notes created below.
                NoteType NoteTypeWSB = new NoteType((SystemNoteType)100);
                // All notes created in this call share one timestamp taken here.
                DateTime ActTime = DateTime.Now;
                // An empty card note creates nothing; since the tagged notes were already deleted
                // above, the contact is then left with no tagged note.
                if (!string.IsNullOrEmpty(rCard.GetFieldString(WCFieldID.Note)))
                {
                    //give a tag "[WorldCard_Note]" in front of the note of the card record content, then these kind of notes can be recoginized when retrieving the notes of contact.
                    //This is to solve the late-in issue that several different notes can be contained in one note record.
                    //So when update the card content into WorldCard, the note in WorldCard can also be overwritten.
                    RTB.Text = "[WorldCard_Note]" + rCard.GetFieldString(WCFieldID.Note);


                    Note mNote = m_ActFramework.Notes.CreateNote(NoteTypeWSB, RTB.Rtf, ActTime, false, mCurrentContact);
                    mNote.Update();
                }
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 42");
                #endregion
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 43");
            #region 寫入聯絡人Attachment檔案 ---Start

            // Image notes are replaced only when IsKeepImg is true; otherwise existing logo and
            // picture notes are left as they are.
            if (IsKeepImg)
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 44 - IsKeepImg == true");
                    //Insert the note and attachment into worldcard database
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 45 - Notes.Count" + OldContactNote.Count.ToString());
                    // The same pre-fetched list is walked again. Notes deleted as text notes are
                    // still in it, but their plain text starts with the note tag, so none of the
                    // image branches match them again.
                    for (int i = 0; i < OldContactNote.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(OldContactNote[i].NoteText))
                        {
                            RTB.Rtf = OldContactNote[i].NoteText;
                            if (RTB.Text.IndexOf("[WorldCard_Logo]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                m_ActFramework.Notes.DeleteNote(OldContactNote[i]);
                                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 46 - DeleteNoteWorldCard_Logo");
                            }
                            else if (RTB.Text.IndexOf("[WorldCard_FrontImage]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                m_ActFramework.Notes.DeleteNote(OldContactNote[i]);
                                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 47 - DeleteNoteWorldCard_FrontImage");
                            }
                            else if (RTB.Text.IndexOf("[WorldCard_BackImage]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                m_ActFramework.Notes.DeleteNote(OldContactNote[i]);
                                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 48 - DeleteNoteWorldCard_BackImage");
                            }
                            else
                            {
                            }
                        }
                        else
                        {
                        }
                    }

                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 49");
                    // File.Exists gives false for a null, empty or missing path, so an absent logo
                    // creates no note, and since the old logo note was just deleted, the contact
                    // ends with no logo note.
                    if (File.Exists(rCard.Logo))
                    {
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 50 - WorldCard_Logo");
                        // The tag text is what GetContactByCard later recognises to route this
                        // attachment into the logo slot.
                        RTB.Text = "[WorldCard_Logo]";
                        //Insert the note and attachment into destination worldcard database
                        Note myNote = m_ActFramework.Notes.CreateNote(NoteTypeWSB, RTB.Rtf, ActTime, false, mCurrentContact);

                        // The image file at rCard.Logo becomes the note's attachment, so the note
                        // is created first and the attachment is then set on it.
                        myNote.Attachment =
                        m_ActFramework.SupplementalFileManager.CreateAttachment(AttachmentMate.Note, rCard.Logo, "0", false);
                        // The display name is fixed per slot and keeps a ".jpg" ending, which
                        // matches the extension check GetContactByCard applies when reading.
                        myNote.Attachment.DisplayName = "WorldCard_Logo.jpg";
                        // Update saves the note together with its new attachment.
                        myNote.Update();
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 51 - WorldCard_Logo");
                    }
                    // The front image follows the same create-note, attach and save steps, tagged
                    // for the CIT_FRONT slot.
                    if (File.Exists(rCard.Front_Pic))
                    {
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 52 - WorldCard_FrontImage");
                        RTB.Text = "[WorldCard_FrontImage]";
                        //Insert the note and attachment into destination worldcard database
                        Note myNote = m_ActFramework.Notes.CreateNote(NoteTypeWSB, RTB.Rtf, ActTime, false, mCurrentContact);
                        myNote.Attachment =
                        m_ActFramework.SupplementalFileManager.CreateAttachment(AttachmentMate.Note, rCard.Front_Pic, "0", false);
                        myNote.Attachment.DisplayName = "WorldCard_FrontImage.jpg";
                        myNote.Update();
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 53 - WorldCard_FrontImage");
                    }
                    // The back image follows the same steps, tagged for the CIT_BACK slot.
                    if (File.Exists(rCard.Back_Pic))
                    {
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 54 - WorldCard_BackImage");
                        RTB.Text = "[WorldCard_BackImage]";
                        //Insert the note and attachment into destination worldcard database
                        Note myNote = m_ActFramework.Notes.CreateNote(NoteTypeWSB, RTB.Rtf, ActTime, false, mCurrentContact);
                        myNote.Attachment =
                        m_ActFramework.SupplementalFileManager.CreateAttachment(AttachmentMate.Note, rCard.Back_Pic, "0", false);
                        myNote.Attachment.DisplayName = "WorldCard_BackImage.jpg";
                        myNote.Update();
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 55 - WorldCard_BackImage");
                    }
               
            }
            #endregion
                // RTB is disposed here, after both note passes and all note creation are done with
                // it.
                RTB.Dispose();
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 56");
                #region 將WSCard DB的聯絡人群組換到ACT的Group裡
                // Group membership is only added here, never removed, so a contact stays in groups
                // that no longer match any of the card's categories.
                if (rCard.Category.Count > 0)
                {
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 57 - rCard.Category.Count > 0");
                    // The contact is wrapped as a one-entry ContactList because the group
                    // membership calls take a list.
                    ContactList mList = m_ActFramework.Contacts.GetContactAsContactList(mCurrentContact);
                    SortCriteria[] sortInfo;
                    ContactFieldDescriptor tmpContactfield = m_ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.FULLNAME", true);
                    sortInfo = new SortCriteria[] { new SortCriteria(tmpContactfield, ListSortDirection.Ascending) };
                    // All groups are read once, sorted by the criteria built from the FULLNAME
                    // descriptor, before any category is handled.
                    GroupList mGroup = m_ActFramework.Groups.GetGroups(sortInfo);
                    bool matchfound = false;
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 58");
                    // The project's tree mode decides the group name: in this mode each card
                    // category name is used as it is; in the other mode it is mapped to its root
                    // category name through the database tree.
                    if (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate)
                    {
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 59 - UTM_SLayerMCate");
                        for (int i = 0; i < rCard.Category.Count; i++)
                        {
                            // Unfiled categories are skipped, so they never create or join an Act
                            // group.
                            if (WCSpecCategory.IsUnFiled(rCard.Category[i].ID))
                            {
                                //nothing todo
                            }
                            else
                            {
                                for (int j = 0; j < mGroup.Count; j++)
                                {
                                    // Names are compared with CompareTo, a culture-sensitive
                                    // comparison, and every group whose name matches gets the
                                    // contact, so duplicate group names all receive it.
                                    if (rCard.Category[i].Name.CompareTo(mGroup[j].Name) == 0)
                                    {
                                        matchfound = true;
                                        mGroup[j].AppendStaticContacts(mList);
                                        mGroup[j].Update();
                                    }

                                }// for (int j = 0; j < mGroup.Count; j++)
                                // When no existing group matched, a new group with the category's
                                // name is created and the contact is set as its only static
                                // member.
                                if (matchfound == false)
                                {
                                    Group mWCSGroup = m_ActFramework.Groups.CreateGroup();
                                    mWCSGroup.Name = rCard.Category[i].Name;
                                    mWCSGroup.SetStaticContacts(mList);
                                    mWCSGroup.Update();
                                }

                                // The flag is cleared before the next category so that one match
                                // does not suppress group creation for later categories.
                                matchfound = false;
                            }
                        }
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 59");
                    }
                    else   //SCated
                    {
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 60 - UTM_MLayerSCate");
                        WCTreeView tmpTreeView = null;
                        // Loads the category tree for the current project's database and default
                        // label; the root name looked up in it is what gets matched against group
                        // names.
                        WSSystem.GetSystem().GetDB().GetDBTree(WSSystem.GetSystem().GetCurrProject().DBID, (int)(WSSystem.GetSystem().GetDefaultLabel()), out tmpTreeView);
                        // If no tree could be loaded, no group changes are made in this mode.
                        if (tmpTreeView != null)
                        {
                            for (int i = 0; i < rCard.Category.Count; i++)
                            {
                                //1.
                                if (WCSpecCategory.IsUnFiled(rCard.Category[i].ID))
                                {
                                    //nothing todo
                                }
                                else
                                {
                                    //2.
                                    for (int j = 0; j < mGroup.Count; j++)
                                    {
                                        // Each category ID is mapped to the name of its root
                                        // category, so categories under the same root all land in
                                        // the same group.
                                        if (tmpTreeView.GetRootCategoryName(rCard.Category[i].ID).CompareTo(mGroup[j].Name) == 0)
                                        {
                                            matchfound = true;
                                            mGroup[j].AppendStaticContacts(mList);
                                            mGroup[j].Update();
                                        }
                                    } 
                                    //3.
                                    if (matchfound == false)
                                    {
                                        Group mWCSGroup = m_ActFramework.Groups.CreateGroup();
                                        mWCSGroup.Name = tmpTreeView.GetRootCategoryName(rCard.Category[i].ID);
                                        mWCSGroup.SetStaticContacts(mList);
                                        mWCSGroup.Update();
                                    }
                                    matchfound = false;
                                }
                            }
                        }
                        GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 61");
                    }

                }

                #endregion
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 62");
                // A final save after all field, note and group changes, and it happens before the
                // modification time is read.
                mCurrentContact.Update();
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 63");
                // LastModified is read after the final save, so the caller gets the time Act
                // stored for this update and can compare it later with EDITDATE.
                UpdateTime = mCurrentContact.LastModified;
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.SetContactByCard : Step 64 - ID: " + strID + " , Time :" + UpdateTime.ToString());
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including one from GetContactByID or a note call, is reported
                // with the card's BackName and the last StrFieldName set, and then false is
                // returned.
                SyncACTException(ref ErrorMsg, rCard.BackName, StrFieldName, ex.Message, "ACT19");
                return false;
            }
        }

        /// <summary>
        /// Builds two messages from the same facts: a localized one appended to ErrorMsg for the
        /// caller, and a fixed-language one written only to the log.
        /// </summary>
        private void SyncACTException(ref string ErrorMsg, string BackName, string StrFieldName, string exMessage, string strActVersion)
        {
            string TmpStr = "";
            // The fixed template keeps the field name with its brackets and is used only for the
            // log line.
            string strReportErrormsg = "聯絡人[{0}] 的欄位 {1} 資料有誤，[{2}]回傳的訊息：" + Environment.NewLine + "{3}。";
            string ErrorMsg_t = ACTErrorMsg();
            // Brackets are stripped for the caller's message, so "[BUSINESS_CITY]" appears as
            // BUSINESS_CITY. The new text is appended to ErrorMsg, so messages from several failed
            // cards add up in one string.
            ErrorMsg = ErrorMsg + string.Format(ErrorMsg_t, BackName, StrFieldName.Replace("[", string.Empty).Replace("]", string.Empty), strActVersion, exMessage) + Environment.NewLine;
            TmpStr = TmpStr + string.Format(strReportErrormsg, BackName, StrFieldName, strActVersion, exMessage) + Environment.NewLine;
            GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV19.SetContactByCard(Exception) : ErrorMsgft" + ErrorMsg_t);
            GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV19.SetContactByCard(Exception) : " + exMessage);
            GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV19.SetContactByCard(Exception) ErrorMsg :" + TmpStr);
        }

        /// <summary>
        /// Returns the localized label with this ID from the WSBCARDFIELD.MLG string table, or an
        /// empty string when no system object is available.
        /// </summary>
        private string GetString(MLG_WSBCARDFIELD.strID sID)
        {
            if (GetSystem() != null)
            {
                return WSSystem.GetSystem().GetUIString("WSBCARDFIELD.MLG", (int)sID);
            }
            return "";
        }
        /// <summary>
        /// Builds the format template with placeholders {0} for the contact, {1} for the field, {2}
        /// for the version and {3} for the message, each on its own line after a localized label,
        /// and ends it with a separator line.
        /// </summary>
        public string ACTErrorMsg()
        {
            string split = "______________________________________________________________________________";
            GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV19.SetContactByCard(Exception) GetString(MLG_WSBCARDFIELD.strID.ID_CONTACT) :" + GetString(MLG_WSBCARDFIELD.strID.ID_CONTACT));
            GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV19.SetContactByCard(Exception) GetString(MLG_WSBCARDFIELD.strID.ID_CONTACT) :" + WSSystem.GetSystem().GetUIString("WSBCARDFIELD.MLG", (int)MLG_WSBCARDFIELD.strID.ID_CONTACT));
            // Each label is passed through AddBrackets, so a label X becomes "[X]:" directly in
            // front of its placeholder.
            return AddBrackets(GetString(MLG_WSBCARDFIELD.strID.ID_CONTACT)) + "{0}" + Environment.NewLine
            + AddBrackets(GetString(MLG_WSBCARDFIELD.strID.ID_FIELD_NAME)) + "{1}" + Environment.NewLine
           + AddBrackets(GetString(MLG_WSBCARDFIELD.strID.ID_VERSION)) + "{2}" + Environment.NewLine
           + AddBrackets(GetString(MLG_WSBCARDFIELD.strID.ID_ERROR_MSG)) + "{3}。" + Environment.NewLine + split+Environment.NewLine;
        }
        /// <summary>
        /// Wraps a label as "[label]:" to prefix one line of the error template.
        /// </summary>
        private string AddBrackets(string strLanguage)
        {
            return (string.Format("[{0}]:", strLanguage));
        }

        #endregion
        /// <summary>
        /// 新增聯絡人(只有編輯就會回傳一個暫時性的ID,因此因為第二次按save時會將modify該人,因此必須判斷是否lastmodify與CreateTime相同,如果不同才能寫入,否則會有兩個相同name的聯絡人)
        /// </summary>
        /// <param name="strTempID"></param>
        /// <returns></returns>
        public bool CreateContact(out string strTempID)
        {
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.CreateContact : Step 1");
            try
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.CreateContact : Step 2");
                strTempID = null;
                // CreateContact gives a contact with default values; its ID exists before saving
                // and is captured first.
                Contact mCurrentContact = m_ActFramework.Contacts.CreateContact();
                //Create a contact with default values
                strTempID = mCurrentContact.ID.ToString();
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.CreateContact : Step 3 - strTempID" + strTempID);
                // Update saves the new contact, so the returned ID refers to a stored record that
                // SetContactByCard can then fill.
                mCurrentContact.Update();
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.CreateContact : Step 4");
                return true;
            }
            catch (Exception ex)
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV19.CreateContact(Exception) : " + ex.Message);
                // On failure strTempID is null, which is also what it holds when CreateContact
                // itself throws.
                strTempID = null;
                return false;
            }
        }
        /// <summary>
        /// 刪除聯絡人
        /// </summary>
        /// <param name="strID"></param>
        /// <returns></returns>
        public WSBSystem.ActCommmon.eStatusMsg DeleteContact(string strID)
        {
            GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.DeleteContact : Step 1");
            try
            {
                Contact myContact = GetContactByID(strID);
                // An unknown ID makes myContact null, so the ContactType check throws and the
                // catch returns Other_Error. Only records of type ContactType.Contact are deleted;
                // any other type returns InsufficientPermissions.
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.DeleteContact : Step 2");
                //make sure the permissiion to delete the contact
                if (myContact.ContactType == ContactType.Contact)
                {
                    // Delete the contact
                    m_ActFramework.Contacts.DeleteContact(myContact);
                    GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.DeleteContact(Success) : Step 3");
                    return WSBSystem.ActCommmon.eStatusMsg.Success;
                }
                // Reached only when the record is not of type ContactType.Contact; the contact is
                // left in place.
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV19.DeleteContact(InsufficientPermissions) : Step 4");
                return WSBSystem.ActCommmon.eStatusMsg.InsufficientPermissions;
            }
            catch (Exception ex)
            {
                GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV19.DeleteContact(Exception) : " + ex.Message);
                return WSBSystem.ActCommmon.eStatusMsg.Other_Error;
            }
        }
    }
}
