/*
 * Connects the program's card objects to an Act contact database through the Act.Framework SDK,
 * whose assemblies are loaded at run time from an ActLib\SDK_20 folder under the application's
 * base directory. Init must run first to create the framework object, and SignIn must then open a
 * database before any contact call; GetSignInInfo reads the last database path and user name from
 * the registry, and these fit SignIn's parameters. Reading goes through GetContactCount, which
 * caches the whole contact list, then GetContactIDByIndex over that cache and GetContactByCard for
 * each ID. Writing goes through CreateContact and SetContactByCard. Plain fields travel through
 * "TBL_CONTACT.*" field descriptors, while free text, images and categories travel as contact
 * notes that start with a bracketed marker and as static groups.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.ComponentModel;
using System.Windows;
using Microsoft.Win32;
using IO = System.IO;
using Act.Shared.Collections;
using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.Groups;
using Act.Framework.Notes;
using Act.Framework.SupplementalFiles;
using WSBSystem;
using WSBUtility;

namespace WSBActV20
{
    /// <summary>
    /// Holds one framework session and one cached contact list, so the instance is stateful: the
    /// order Init, SignIn, GetContactCount, then index and card calls matters. Every public method
    /// logs each step to the shared WSSystem log, and most of them turn exceptions into a false or
    /// status return instead of letting them escape.
    /// </summary>
    public class WsbActImp
    {
        /// <summary>
        /// Path of the database that last signed in successfully; it stays empty until SignIn
        /// succeeds. GetContactByCard reads it and only looks for image notes when it is non-empty.
        /// </summary>
        private string m_DBPath = "";
        /// <summary>
        /// Folder that the assembly resolver searches for the Act SDK assemblies; it is set once in
        /// the constructor and never changed after that.
        /// </summary>
        private string m_LibPath;
        /// <summary>
        /// Framework session object created by Init. Every other public method dereferences it, so
        /// calling them before a successful Init ends in a NullReferenceException, which most of
        /// them catch and report as a failure.
        /// </summary>
        ActFramework m_ActFramework;

        /// <summary>
        /// Snapshot of every contact, filled by GetContactCount. GetContactIDByIndex indexes into
        /// it, so its indexes stay valid only until the next GetContactCount call replaces the
        /// list.
        /// </summary>
        ContactList m_AllContacts;

        /// <summary>
        /// Only prepares how assemblies are loaded and does not touch the Act framework. Because of
        /// this, the Act types are resolved from the private folder the first time Init or another
        /// method needs them.
        /// </summary>
        public WsbActImp()
        {
            // BaseDirectory normally ends with a directory separator, which is why plain string
            // concatenation on the next line gives a valid path such as "<base>\ActLib\SDK_20".
            string strProductPath = AppDomain.CurrentDomain.BaseDirectory;
            // The SDK assemblies are expected in this fixed subfolder. If they are missing, Init
            // fails and returns AP_NotFound.
            m_LibPath = strProductPath + "ActLib\\SDK_20";
            // The handler is added to the whole AppDomain and is never removed, so each new
            // instance adds one more subscription. The runtime calls it only after its normal
            // probing has failed to find an assembly.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }
        //實作的方法v
        Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // args.Name is the full display name, for example "Act.Framework, Version=...,
            // Culture=..., PublicKeyToken=...". The prefix checks below match on the simple name
            // at its start.
            string DllName = args.Name;
            string dllPath = "";

            // Logs every resolve request at ERROR level, including requests for assemblies that
            // have nothing to do with Act. This makes the log useful for seeing which dependency
            // failed to load.
            WSSystem.GetSystem().WriteLog("ActTest20", LOG_LEVEL.ERROR, "1 : " + DllName);

            // The trailing comma in each prefix keeps "Act.Framework," from matching a longer name
            // such as "Act.Framework.Something". The Config check has no comma, so it matches any
            // name that starts with "Act.Shared.Config".
            if (DllName.StartsWith("Act.Framework,"))
            {
                dllPath = IO.Path.Combine(m_LibPath, "Act.Framework.dll");
            }
            else if (DllName.StartsWith("Act.Shared.Collections,"))
            {
                dllPath = IO.Path.Combine(m_LibPath, "Act.Shared.Collections.dll");
            }
            else if (DllName.StartsWith("Act.Shared.Diagnostics,"))
            {
                dllPath = IO.Path.Combine(m_LibPath, "Act.Shared.Diagnostics.dll");
            }
            else if (DllName.StartsWith("Act.Shared.Windows.Forms,"))
            {
                dllPath = IO.Path.Combine(m_LibPath, "Act.Shared.Windows.Forms.dll");
            }
            else if (DllName.StartsWith("Act.Shared.Licensing,"))
            {
                dllPath = IO.Path.Combine(m_LibPath, "Act.Shared.Licensing.dll");
            }
            else if (DllName.StartsWith("Act.Shared.Utilities,"))
            {
                dllPath = IO.Path.Combine(m_LibPath, "Act.Shared.Utilities.dll");
            }
            else if (DllName.StartsWith("Act.Shared.Config"))
            {
                // Only the seven listed simple names are mapped to a file. Any other request
                // leaves dllPath empty and falls through to return null, so the runtime goes on
                // with its usual failure for that assembly.
                dllPath = IO.Path.Combine(m_LibPath, "Act.Shared.Config.dll");
            }

            //當傳入的dllPath不為空白時
            if (!string.IsNullOrEmpty(dllPath))
            {
                // LoadFrom errors such as a missing or bad file are swallowed. The handler then
                // returns null, and the original load fails in the code that needed the type.
                try
                {
                    //載入dllPath路徑的程式集，存到myAssembly裡
                    Assembly myAssembly = Assembly.LoadFrom(dllPath);
                    //假如dllPath路徑的程式集存在時
                    if (myAssembly != null)
                        //返回myAssembly
                        return myAssembly;
                }
                catch (Exception)
                {
                }

            }
            //如果不存在傳回null
            return null;
        }

        /// <summary>
        /// Thin wrapper over the WSSystem singleton; GetString uses it for its null check.
        /// </summary>
        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        /// <summary>
        /// Creates the framework object that every later call depends on. Success means only that
        /// the SDK loaded and the object was built, not that any database is open.
        /// </summary>
        public ActCommmon.eStatusMsg Init()
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.Init : Step 1");
            try
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.Init : Step 2");
                
                // The first use of the ActFramework type happens here, which triggers resolution
                // of the SDK assemblies through CurrentDomain_AssemblyResolve.
                m_ActFramework = new ActFramework();
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.Init : Step 3");
                return ActCommmon.eStatusMsg.Success;
            }
            catch (Exception e)
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV20.Init(Exception)" + e.Message);
                // Any failure, including a missing SDK assembly, is mapped to AP_NotFound. The
                // exception message goes only to the log.
                return ActCommmon.eStatusMsg.AP_NotFound;
            }
        }


        /// <summary>
        /// Reads the values HKCU\Software\ACT\LastDBFileUsed and LastUser. Returns true only if
        /// both are present; the two out values fit SignIn's key and user arguments.
        /// </summary>
        public bool GetSignInInfo(out string UserName, out string DBPath)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetSignInInfo : Step 1");
            string companyKeyName = "ACT";
            // Both outputs start empty so that every false return leaves them defined. If
            // LastDBFileUsed is read but LastUser is missing, DBPath keeps the path while the
            // method returns false.
            UserName = "";
            DBPath = "";
            try
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetSignInInfo : Step 2");
                using RegistryKey regSoftware = Registry.CurrentUser.OpenSubKey("Software");
                // A missing key gives false without an exception; the using declarations close the
                // opened keys on every return path.
                if (regSoftware == null)
                    return false;

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetSignInInfo : Step 3");
                using RegistryKey regAct = regSoftware.OpenSubKey(companyKeyName);
                if (regAct == null)
                    return false;

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetSignInInfo : Step 4");
                // GetValue returns null for a missing value, and calling ToString on null throws.
                // That exception is caught below and becomes a false return.
                DBPath = regAct.GetValue("LastDBFileUsed").ToString();
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetSignInInfo : Step 5 -DBPath : " + DBPath);
                UserName = regAct.GetValue("LastUser").ToString();
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetSignInInfo : Step 6 - UserName : " + UserName);
                return true;
            }
            catch (Exception e)
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV20.GetSignInInfo" + e.Message);
                return false;
            }

        }


        /// <summary>
        /// Opens the database file named by strKey with the given credentials. The ref parameters
        /// are only read. It returns Path_Not_Found, Success, Wrong_ID_PW or Other_Error.
        /// </summary>
        public ActCommmon.eStatusMsg SignIn(ref string strKey, 
                                            ref string UserName, 
                                            ref string PassWord)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SignIn : Step 1");
            try
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SignIn : Step 2");
                // Checks the path before anything else, so a missing file never logs off a session
                // that is already open.
                if (!IO.File.Exists(strKey))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SignIn : Step 3 - strKey is not exist");
                    return ActCommmon.eStatusMsg.Path_Not_Found;
                }
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SignIn : Step 4");
                // Closes any open session first, so a second SignIn switches databases instead of
                // stacking sessions.
                if (m_ActFramework.IsLoggedOn)
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SignIn : Step 5 - m_ActFramework.IsLoggedOn == true");
                    m_ActFramework.LogOff();
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SignIn : Step 6 - LogOff");
                }
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SignIn : Step 7");
                // LogOn throws on failure, so the code below runs only after a successful logon.
                m_ActFramework.LogOn(strKey, UserName, PassWord);
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SignIn : Step 8");
                // The path is stored only after a successful logon; GetContactByCard later cuts
                // the folder part from it.
                m_DBPath = strKey;

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SignIn : Step 9");
                return ActCommmon.eStatusMsg.Success;
            }
            catch (Exception e)
            {
                // Tells wrong credentials apart from other errors by searching the full exception
                // text, which includes inner exceptions, for that phrase while ignoring case. Any
                // other text gives Other_Error.
                if (e.ToString().IndexOf("Log on information is incorrect", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV20.SignIn (Wrong_ID_PW)"+ e.Message);
                    return ActCommmon.eStatusMsg.Wrong_ID_PW;
                }
                else
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV20.SignIn(Other_Error)" + e.Message);
                    return ActCommmon.eStatusMsg.Other_Error;
                } 
            }
        }


        /// <summary>
        /// Returns true when no session is open or when LogOff succeeds. It returns false only if
        /// LogOff itself throws.
        /// </summary>
        public bool SignOff()
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SignOff : Step 1");
            if (m_ActFramework.IsLoggedOn)
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SignOff : Step 2");
                try
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SignOff : Step 3");
                    m_ActFramework.LogOff();
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SignOff : Step 4");
                    return true;
                }
                catch (Exception e)
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.WARNING, "WSBActV20.SignOff" + e.Message);            
                    return false;
                }
            }

            else
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SignOff : Step 5");
                return true;
            }
        }

       /// <summary>
       /// Loads all contacts (GetContacts with a null argument) into m_AllContacts and returns how
       /// many there are. On failure out_Count is -1 and the old cache is not replaced.
       /// </summary>
       public bool GetContactCount(out int out_Count)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactCount : Step 1");
            try
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactCount : Step 2");
                // Replaces the cached list on each call. Indexes handed out earlier refer to the
                // old list and may point to different contacts after this.
                m_AllContacts = m_ActFramework.Contacts.GetContacts(null);
                out_Count = 0;
                out_Count = m_AllContacts.Count;
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactCount : Step 3 - m_AllContacts.count " +
                                                                                out_Count.ToString());
                return true;
            }
            catch (Exception e)
            {
                out_Count = -1;
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV20.GetContactCount(Exception)" + e.Message);   
                return false;
            }
        }

        /// <summary>
        /// Gives the ID and edit time of the cached contact at index. It needs GetContactCount to
        /// have filled m_AllContacts first; if the cache is still null, the bounds check throws.
        /// </summary>
        public bool GetContactIDByIndex(int index, out string strID,out DateTime updatetime)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactIDByIndex : Step 1");
            // The outputs start as null and DateTime.MinValue, and an out-of-range index returns
            // them unchanged with false.
            updatetime = new DateTime();
            strID = null;
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactIDByIndex : Step 2");
            // Valid range is 0 to Count-1. For example, with 5 cached contacts, index 5 or -1
            // returns false.
            if (index < m_AllContacts.Count && index >= 0)
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactIDByIndex : Step 3");
                // The ID is the contact's Guid in its default string form. GetContactByID later
                // parses that form back with new Guid.
                strID = m_AllContacts[index].ID.ToString();
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactIDByIndex : Step 4 - strID : " + strID);
                // A contact with no edit date gives DateTime.MinValue through FillFieldDate's null
                // rule.
                updatetime = FillFieldDate(m_AllContacts[index],
                                            "TBL_CONTACT.EDITDATE");
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactIDByIndex  Step 5 - ID:" + strID + ",Time:" + updatetime.ToString());
                return true;
            }

            else
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactIDByIndex : Step 6 - false");
                return false;
            }
                
        }
        /// <summary>
        /// Looks up the field by its "TBL_CONTACT.*" name and reports the descriptor's read-only
        /// flag.
        /// </summary>
        private bool IsReadOnlyField(ref string FieldName)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.IsReadOnlyField : Step 1");
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.IsReadOnlyField : Step 2");
            ContactFieldDescriptor CurrPropDescriptor = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.IsReadOnlyField : Step 3");
            return CurrPropDescriptor.IsReadOnly;

        }
        /// <summary>
        /// Fetches a single contact by its Guid string, or null if none matches. A null or badly
        /// formed strID makes new Guid throw, and that exception goes back to the caller's catch.
        /// </summary>
        private Contact GetContactByID(string strID)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByID : Step 1");
            Guid[] contactIDs = new Guid[1];
            contactIDs[0] = new Guid(strID);
            // The first argument is null, as in the other list calls in this class.
            ContactList currContacts = m_ActFramework.Contacts.GetContactsByID(null, contactIDs);
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByID : Step 2");

            // An empty result is the only case that returns null. With a match, the first entry is
            // returned.
            if (currContacts.Count < 1)
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByID : Step 3 - null");
                return null;
            }

            else
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByID : Step 4");
                return currContacts[0];
            }
                
        }

        /// <summary>
        /// Reads one field as a raw object through its descriptor. FillFieldString and
        /// FillFieldDate convert the result to the type they need.
        /// </summary>
        private object RetrieveFieldValue(Contact CurrentContact, string FieldName)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.RetrieveFieldValue(object) : Step 1");
            ContactFieldDescriptor CurrPropDescriptor = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.RetrieveFieldValue(object) : Step 2");
            return CurrPropDescriptor.GetValue(CurrentContact);
        }

        /// <summary>
        /// Returns a field as a string, with null turned into an empty string. A non-string value
        /// makes the cast throw, which GetContactByCard's catch turns into a false return.
        /// </summary>
        private string FillFieldString(Contact CurrentContact, string FieldName)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.RetrieveFieldValue(string) : Step 1");
            string strRetValue;

            object Value = RetrieveFieldValue(CurrentContact, FieldName);
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.RetrieveFieldValue(string) : Step 2");
            strRetValue = Value == null ? string.Empty : (string)Value;
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.RetrieveFieldValue(string) : Step 3");
            return strRetValue;
        }

        /// <summary>
        /// Returns a date field, with null turned into DateTime.MinValue (0001-01-01).
        /// GetContactByCard and GetContactIDByIndex both rely on that value to mean "no date".
        /// </summary>
        private DateTime FillFieldDate(Contact CurrentContact, string FieldName)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.RetrieveFieldValue(DateTime) : Step 1");
            DateTime dRetValue;

            object Value = RetrieveFieldValue(CurrentContact, FieldName);
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.RetrieveFieldValue(DateTime) : Step 2");
            dRetValue = Value == null ? new DateTime() : (DateTime)Value;
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.RetrieveFieldValue(DateTime) : Step 3");
            return dRetValue;
        }

        /// <summary>
        /// Copies one Act contact into the given card: name, organisation, phones, two addresses,
        /// email, web, IM, birthday, ten user fields, note text, images and optionally categories.
        /// It returns false on a null card, an unknown ID or any exception, and in that case the
        /// card may be partly filled.
        /// </summary>
        public bool GetContactByCard(string strID, ref MiriVio.WSCard rCard, bool IsKeepCategoryInfo)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 1");
            if (rCard == null)
                return false;
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 2");

            // Declared outside the try block so the null check below can return false without
            // reaching the catch.
            Contact CurrContactDetail = null;
            try
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 3");
                CurrContactDetail = GetContactByID(strID);
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 4");
                if (CurrContactDetail == null)
                    return false;
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 5");

                //姓名
                if (rCard.Name.Count == 0)
                    rCard.Name.AddEmpty();
                // Only the first name entry is filled. The check above makes sure that entry
                // exists, even on a blank card.
                rCard.Name[0].FirstName = FillFieldString(CurrContactDetail, "TBL_CONTACT.FIRSTNAME");
                rCard.Name[0].MiddleName = FillFieldString(CurrContactDetail, "TBL_CONTACT.MIDDLENAME");
                rCard.Name[0].LastName = FillFieldString(CurrContactDetail, "TBL_CONTACT.LASTNAME");

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 6");
                //組織
                if (rCard.Organization.Count == 0)
                {
                    rCard.Organization.AddEmpty();
                }
                

                // Company comes from the contact's Company property, while the other organisation
                // fields go through descriptors.
                rCard.Organization[0].Company = CurrContactDetail.Company;
                rCard.Organization[0].Department = FillFieldString(CurrContactDetail, "TBL_CONTACT.DEPARTMENT");
                rCard.Organization[0].Position = FillFieldString(CurrContactDetail, "TBL_CONTACT.JOBTITLE");

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 7 - rCard.Organization[0].Company" +
                                                                                rCard.Organization[0].Company);
                //電話
                rCard.SetFieldString(MiriVio.WCFieldID.Office_TEL1, FillFieldString(CurrContactDetail, "TBL_CONTACT.BUSINESS_PHONE"));
                rCard.SetFieldString(MiriVio.WCFieldID.Home_TEL1, FillFieldString(CurrContactDetail, "TBL_CONTACT.HOME_PHONE"));
                rCard.SetFieldString(MiriVio.WCFieldID.Mobile1, FillFieldString(CurrContactDetail, "TBL_CONTACT.MOBILE_PHONE"));
                rCard.SetFieldString(MiriVio.WCFieldID.Office_FAX1, FillFieldString(CurrContactDetail, "TBL_CONTACT.FAX_PHONE"));
                rCard.SetFieldString(MiriVio.WCFieldID.Pager1, FillFieldString(CurrContactDetail, "TBL_CONTACT.PAGER_PHONE"));
                rCard.SetFieldString(MiriVio.WCFieldID.Other_TEL1, FillFieldString(CurrContactDetail, "TBL_CONTACT.ALTERNATE_PHONE"));

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 8");
                //公司地址
                MiriVio.WSField wsf = null;
                // Reuses the card's existing office address field so that its other parts are
                // kept. A new field is created only when the card has none.
                wsf = rCard.GetField(MiriVio.WCFieldID.Office_Address1);
                if(wsf == null)
                {
                    wsf = new MiriVio.WSField(MiriVio.WCFieldID.Office_Address1); 
                }
                // The address is written only when the field has an address object attached.
                // Without one, the office address step is skipped completely.
                if(wsf.GetBinInfo() != null)
                {
                    ((MiriVio.WXAddressObject)wsf.GetBinInfo()).RegCharSet = MiriVio.WSKernel.UICharsetToRegCharset(WSSystem.GetSystem().GetProduct().UILanguage);
                    ((MiriVio.WXAddressObject)wsf.GetBinInfo()).country = FillFieldString(CurrContactDetail, "TBL_CONTACT.BUSINESS_COUNTRYNAME");
                    ((MiriVio.WXAddressObject)wsf.GetBinInfo()).city = FillFieldString(CurrContactDetail, "TBL_CONTACT.BUSINESS_CITY");
                    ((MiriVio.WXAddressObject)wsf.GetBinInfo()).state = FillFieldString(CurrContactDetail, "TBL_CONTACT.BUSINESS_STATE");
                    ((MiriVio.WXAddressObject)wsf.GetBinInfo()).zip = FillFieldString(CurrContactDetail, "TBL_CONTACT.BUSINESS_POSTALCODE");
                    ((MiriVio.WXAddressObject)wsf.GetBinInfo()).Street = FillFieldString(CurrContactDetail, "TBL_CONTACT.BUSINESS_LINE1");
                    ((MiriVio.WXAddressObject)wsf.GetBinInfo()).CheckAddrFmt();
                    // SetField stores the edited field back into the card; for a field created
                    // above, this is what adds it.
                    rCard.SetField(ref wsf);
                }
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 9");
                //住家地址
                wsf = rCard.GetField(MiriVio.WCFieldID.Home_Address1);
                // The home address follows the same reuse-or-create steps as the office address
                // above.
                if (wsf == null)
                {
                    wsf = new MiriVio.WSField(MiriVio.WCFieldID.Home_Address1);
                }
                if (wsf.GetBinInfo() != null)
                {
                    ((MiriVio.WXAddressObject)wsf.GetBinInfo()).RegCharSet = MiriVio.WSKernel.UICharsetToRegCharset(WSSystem.GetSystem().GetProduct().UILanguage);
                    ((MiriVio.WXAddressObject)wsf.GetBinInfo()).country = FillFieldString(CurrContactDetail, "TBL_CONTACT.HOME_COUNTRYNAME");
                    ((MiriVio.WXAddressObject)wsf.GetBinInfo()).city = FillFieldString(CurrContactDetail, "TBL_CONTACT.HOME_CITY");
                    ((MiriVio.WXAddressObject)wsf.GetBinInfo()).state = FillFieldString(CurrContactDetail, "TBL_CONTACT.HOME_STATE");
                    ((MiriVio.WXAddressObject)wsf.GetBinInfo()).zip = FillFieldString(CurrContactDetail, "TBL_CONTACT.HOME_POSTALCODE");
                    ((MiriVio.WXAddressObject)wsf.GetBinInfo()).Street = FillFieldString(CurrContactDetail, "TBL_CONTACT.HOME_LINE1");
                    ((MiriVio.WXAddressObject)wsf.GetBinInfo()).CheckAddrFmt();
                    rCard.SetField(ref wsf);
                }
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 10");
                //Email
                rCard.SetFieldString(MiriVio.WCFieldID.Office_Email1, FillFieldString(CurrContactDetail, "TBL_CONTACT.BUSINESS_EMAIL"));
                rCard.SetFieldString(MiriVio.WCFieldID.Home_Email1, FillFieldString(CurrContactDetail, "TBL_CONTACT.PERSONAL_EMAIL"));
                //網站
                rCard.SetFieldString(MiriVio.WCFieldID.Office_Web1, FillFieldString(CurrContactDetail, "TBL_CONTACT.CONTACTWEBADDRESS"));
                //skype
                rCard.SetFieldString(MiriVio.WCFieldID.Skype1, FillFieldString(CurrContactDetail, "TBL_CONTACT.INSTANTMSGID"));
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 11");
                //生日
                DateTime dt = FillFieldDate(CurrContactDetail, "TBL_CONTACT.BIRTHDATE");
                // A year of 4000 or later, or 0001-01-01 (FillFieldDate's value for an empty
                // field), is treated as no birthday and removes the card's field. For example, an
                // Act birthdate of 4000-01-01 removes it, while 1985-06-01 is copied.
                if (dt.Year >= 4000 || (dt.Year == 1 && dt.Month == 1 && dt.Day == 1))
                    rCard.RemoveFieldByFieldID(MiriVio.WCFieldID.Birthday);
                else
                {
                    // Updates the existing birthday field in place when there is one; otherwise it
                    // creates the field and adds it.
                    wsf = rCard.GetField(MiriVio.WCFieldID.Birthday);
                    if (wsf != null)
                    {
                        wsf.SetValue(dt);
                    }
                    else
                    {
                        wsf = new MiriVio.WSField(MiriVio.WCFieldID.Birthday);
                        wsf.SetValue(dt);
                        rCard.SetField(ref wsf);
                    }
                    
                }
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 12");
                //user自訂
                rCard.SetFieldString(MiriVio.WCFieldID.User_Custom_Content1, FillFieldString(CurrContactDetail, "TBL_CONTACT.USER1"));
                // User fields USER1 to USER10 map in order onto the card's ten custom content
                // slots.
                rCard.SetFieldString(MiriVio.WCFieldID.User_Custom_Content2, FillFieldString(CurrContactDetail, "TBL_CONTACT.USER2"));
                rCard.SetFieldString(MiriVio.WCFieldID.User_Custom_Content3, FillFieldString(CurrContactDetail, "TBL_CONTACT.USER3"));
                rCard.SetFieldString(MiriVio.WCFieldID.User_Custom_Content4, FillFieldString(CurrContactDetail, "TBL_CONTACT.USER4"));
                rCard.SetFieldString(MiriVio.WCFieldID.User_Custom_Content5, FillFieldString(CurrContactDetail, "TBL_CONTACT.USER5"));
                rCard.SetFieldString(MiriVio.WCFieldID.User_Custom_Content6, FillFieldString(CurrContactDetail, "TBL_CONTACT.USER6"));
                rCard.SetFieldString(MiriVio.WCFieldID.User_Custom_Content7, FillFieldString(CurrContactDetail, "TBL_CONTACT.USER7"));
                rCard.SetFieldString(MiriVio.WCFieldID.User_Custom_Content8, FillFieldString(CurrContactDetail, "TBL_CONTACT.USER8"));
                rCard.SetFieldString(MiriVio.WCFieldID.User_Custom_Content9, FillFieldString(CurrContactDetail, "TBL_CONTACT.USER9"));
                rCard.SetFieldString(MiriVio.WCFieldID.User_Custom_Content10, FillFieldString(CurrContactDetail, "TBL_CONTACT.USER10"));

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 13");
                GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "ActImp.GetContactByCard :GetNotes");
                // Loads every note of the contact once; both the text pass and the image pass
                // below use this list.
                NoteList nList = m_ActFramework.Notes.GetNotes(null, CurrContactDetail);

                using RichTextBox CurNote = new RichTextBox();
                // Text from several marked notes is joined with no separator. For example, notes
                // "[WorldCard_Note]ab" and "[WorldCard_Note]cd" give "abcd".
                string strNote = "";
                for (int i = 0; i < nList.Count; i++)
                {
                    if (!string.IsNullOrEmpty(nList[i].NoteText))
                    {
                        // Note text is stored as RTF. Assigning it to the control's Rtf and then
                        // reading Text gives the plain text that the marker test needs.
                        CurNote.Rtf = nList[i].NoteText;

                        // The marker must sit at position 0, and case does not matter. A marker
                        // anywhere later in the text does not count.
                        if (CurNote.Text.IndexOf("[WorldCard_Note]", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // Removes the marker and keeps everything after it.
                            string strTmpStr = CurNote.Text.Substring("[WorldCard_Note]".Length);
                            strNote += strTmpStr;
                        }

                    }
                }

                // Always overwrites the card's note. If no marked note exists, the note becomes an
                // empty string.
                rCard.SetFieldString(MiriVio.WCFieldID.Note, strNote);
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 14");
                //取出卡片暫存路徑
                bool isCardImage = false;
                // These flags record which image kinds were loaded. After the loop, any kind that
                // was not found is cleared on the card.
                bool isCardImageFront = false;
                bool isCardImageBack = false;
                bool isCardImageLogo = false;
                // Image notes are read only after a successful SignIn. Otherwise all three images
                // are cleared below.
                if (!String.IsNullOrEmpty(m_DBPath))//要有資料庫
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 15");
                    string DBTmpStr = "";
                    string TmpStr = "";
                    string PicTmpStr = "";


                    // For example, "C:\Data\Contacts.pad" gives "C:\Data". A path with no
                    // backslash makes Substring get -1 and throw, so the whole method returns
                    // false.
                    DBTmpStr = m_DBPath.Substring(0, m_DBPath.LastIndexOf("\\",StringComparison.OrdinalIgnoreCase));//要cut掉dbname.act
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 16 - DBTmpStr : " + DBTmpStr);
                    
                    //讀取note中的img
                    for (int i = 0; i < nList.Count; i++)
                    {
                        //讀額外附加檔案
                        if (nList[i].HasAttachment && !String.IsNullOrEmpty(nList[i].NoteText))
                        {
                            // Only notes that have both an attachment and text are checked. The
                            // plain text's prefix decides which image it is.
                            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 17 - NoteAttImage has Attachment");
                            // The same RTF-to-text conversion as the note pass, and the marker is
                            // again checked only at position 0.
                            CurNote.Rtf = nList[i].NoteText;

                            //判斷Note是不是什麼圖
                            if (CurNote.Text.IndexOf("[WorldCard_Logo]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 18 - WorldCard_Logo");
                                // If several notes carry the same marker, each matching one is
                                // loaded in turn, so the last one that loads successfully is the
                                // image kept.
                                Attachment CurAtt = nList[i].Attachment;

                                //目前只支援JPG格式
                                if (String.Compare(CurAtt.FileExtension, ".jpg") == 0) 
                                {
                                    // String.Compare here is case-sensitive, so ".jpg" matches and
                                    // ".JPG" does not.
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 19 - WorldCard_Logo");
                                    // For example, "C:\Dir\a.jpg" gives "\Dir\a.jpg" after
                                    // dropping two characters, iPos is 0, and PicTmpStr is again
                                    // "\Dir\a.jpg". A name with no backslash after those two
                                    // characters makes Substring(-1) throw.
                                    TmpStr = CurAtt.FileName.Substring(2);
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 20 - WorldCard_Logo TmpStr : " + TmpStr);
                                    int iPos = TmpStr.IndexOf("\\", StringComparison.OrdinalIgnoreCase);
                                    PicTmpStr = TmpStr.Substring(iPos);
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 21 - WorldCard_Logo PicTmpStr : " + PicTmpStr);
                                    // The card gets the attachment's full FileName. PicTmpStr and
                                    // the folder cut from m_DBPath only go to the log.
                                    isCardImage = rCard.UpdateImage(CurAtt.FileName, MiriVio.WSCard.CardImageType.CIT_LOGO);
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 22 - update logo rtn : " + isCardImage.ToString());
                                    if (isCardImage)
                                    {
                                        isCardImageLogo = true;
                                    }
                                }

                            }

                            else if (CurNote.Text.IndexOf("[WorldCard_FrontImage]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 23 - WorldCard_FrontImage ");
                                // The front image follows the same rules as the logo: marker at
                                // position 0, case-sensitive ".jpg", and the full attachment path
                                // passed to UpdateImage.
                                Attachment CurAtt = nList[i].Attachment;
                                if (String.Compare(CurAtt.FileExtension, ".jpg") == 0)
                                {
                                    TmpStr = CurAtt.FileName.Substring(2);
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 24 - TmpStr : " + TmpStr);
                                    int iPos = TmpStr.IndexOf("\\", StringComparison.OrdinalIgnoreCase);
                                    PicTmpStr = TmpStr.Substring(iPos);
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 25 - PicTmpStr : " + PicTmpStr);
                                    isCardImage = rCard.UpdateImage(CurAtt.FileName, MiriVio.WSCard.CardImageType.CIT_FRONT);
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 26 - update FrontImage rtn : " + isCardImage.ToString());
                                    if (isCardImage)
                                    {
                                        isCardImageFront = true;
                                    }
                                }

                            }

                            else if (CurNote.Text.IndexOf("[WorldCard_BackImage]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 27 - WorldCard_BackImage ");
                                // The back image follows the same rules and sets isCardImageBack
                                // only when UpdateImage succeeds.
                                Attachment CurAtt = nList[i].Attachment;
                                if (String.Compare(CurAtt.FileExtension, ".jpg") == 0)
                                {
                                    TmpStr = CurAtt.FileName.Substring(2);
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 28 - TmpStr : " + TmpStr);
                                    int iPos = TmpStr.IndexOf("\\", StringComparison.OrdinalIgnoreCase);
                                    PicTmpStr = TmpStr.Substring(iPos);
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 29 - PicTmpStr : " + PicTmpStr);
                                    isCardImage = rCard.UpdateImage(CurAtt.FileName, MiriVio.WSCard.CardImageType.CIT_BACK);
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 30 - update BackImage rtn : " + isCardImage.ToString());
                                    if (isCardImage)
                                    {
                                        isCardImageBack = true;
                                    }
                                }

                            }
                        }
                    }// end of for image
                }
                //如果沒有尋找到image時
                if (!isCardImageFront)
                {
                    // An empty path clears that image on the card, so images that no longer exist
                    // in Act do not stay on the card.
                    isCardImage = rCard.UpdateImage("", MiriVio.WSCard.CardImageType.CIT_FRONT);
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 31 - update FrontPic to card, rtn : " + 
                                                                                isCardImage.ToString());
                }
                //如果沒有尋找到image時
                if (!isCardImageBack)
                {
                    // Clears the back image when no usable back-image note was found.
                    rCard.UpdateImage("", MiriVio.WSCard.CardImageType.CIT_BACK);
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 32 - update BackPic to card, rtn : " + 
                                                                                isCardImage.ToString());
                }
                //如果沒有尋找到image時
                if (!isCardImageLogo)
                {
                    // Clears the logo when no usable logo note was found.
                    rCard.UpdateImage("", MiriVio.WSCard.CardImageType.CIT_LOGO);
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 33 - update Logo to card, rtn : " + 
                                                                                isCardImage.ToString());
                }
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 34");
                //分類
                if (IsKeepCategoryInfo)
                {
                    // Adds the names of the static groups the contact belongs to. Existing card
                    // categories are not removed first.
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 35 , IsKeepCategoryInfo = true");
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 36 , Get CategoryInfo");
                    // Groups are returned sorted by the FULLNAME descriptor in ascending order, so
                    // categories are added in that order.
                    ContactFieldDescriptor FLDescriptor = m_ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.FULLNAME", true);
                    SortCriteria[] sorts = new SortCriteria[] { new SortCriteria(FLDescriptor, System.ComponentModel.ListSortDirection.Ascending) };
                    GroupList GrpList = m_ActFramework.Groups.GetGroupsByStaticContact(CurrContactDetail, sorts);
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 37 , GetGroupsByStaticContact");
                    // Each non-empty group name becomes a category with a null ID. Groups with an
                    // empty name are skipped.
                    for (int i = 0; i < GrpList.Count; i++)
                    {
                        if (!String.IsNullOrEmpty(GrpList[i].Name))
                        {
                            rCard.Category.AddCate(null, GrpList[i].Name);
                        }
                    }
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 38");
                }
                else
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 39");
                    // When categories are not to be kept, every category is removed from the card,
                    // even those that came from elsewhere.
                    rCard.Category.RemoveAll();
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.GetContactByCard : Step 40");
                return true;
            }
            catch (Exception e)
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV20.GetContactByCard(Exception) : " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Writes one field through its descriptor and commits the contact right away with Update,
        /// so each field change is saved on its own. A null value is skipped entirely, and a
        /// read-only field is silently left unchanged.
        /// </summary>
        private void UpdateFieldValue(ref Contact CurrentContact, string FieldName, object FieldValue, ActCommmon.FieldType type)
        {            
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.UpdateFieldValue : Step 1");
            // A null value returns before any lookup, so null means "leave as is", while an empty
            // string clears a text field.
            if (FieldValue == null)
                return;
            if (type == ActCommmon.FieldType.DateTime)
            {
                // Comparing with new DateTime() tests for 0001-01-01 00:00:00. SetContactByCard
                // passes that value when the card has no birthday.
                if ((DateTime)FieldValue == new DateTime())
                    FieldValue = null; // a default date is no date: the field is cleared
            }
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.UpdateFieldValue : Step 2");
 
            // A name that does not exist in the database makes this lookup or the descriptor
            // access throw. SetContactByCard catches that and reports the field named in
            // strACTField.
            ContactFieldDescriptor CurrPropDescriptor = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);

            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.UpdateFieldValue : Step 3");
            if (CurrPropDescriptor.IsReadOnly == false)
            {
                switch (type)
                {
                    case ActCommmon.FieldType.Boolean:
                        CurrPropDescriptor.SetValue(CurrentContact, (bool)FieldValue);
                        break;
                    case ActCommmon.FieldType.DateTime:
                        // The nullable cast accepts both a real date and the null set above, so
                        // one branch handles both setting and clearing.
                        CurrPropDescriptor.SetValue(CurrentContact, (DateTime?)FieldValue);
                        break;
                    case ActCommmon.FieldType.Int32:
                        CurrPropDescriptor.SetValue(CurrentContact, (int)FieldValue);
                        break;
                    case ActCommmon.FieldType.String:
                        CurrPropDescriptor.SetValue(CurrentContact, (string)FieldValue);
                        break;
                    default:
                        // Types that are not listed are passed through as plain objects.
                        CurrPropDescriptor.SetValue(CurrentContact, FieldValue);
                        break;
                }
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.UpdateFieldValue : Step 4");
                // Commits after each single field, so if a later field fails, the fields already
                // written stay saved.
                CurrentContact.Update();
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.UpdateFieldValue : Step 5");
            }

        }

        /// <summary>
        /// Writes a card back onto an existing Act contact: fields, note text, optionally images,
        /// and categories. It then reports LastModified through UpdateTime. On any exception it
        /// appends a formatted message to ErrorMsg and returns false, and fields written before the
        /// failure stay saved.
        /// </summary>
        public bool SetContactByCard(string strID, MiriVio.WSCard rCard,ref DateTime UpdateTime , bool IsKeepImg, ref string ErrorMsg,ref int ErrorCnt)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 1");
            // Set to a bracketed field label before each write, so the catch block can name the
            // field that was being written when the exception happened.
            string strACTField = "";
            try
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 2");
                Contact CurrContact = GetContactByID(strID);

                // An unknown ID returns false without touching ErrorMsg.
                if (CurrContact == null)
                    return false;

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 3");
                string strTemp = "";
                if (rCard.Name.Count > 0)
                {
                    strACTField = "[FULLNAME]";
                    // Joins the parts with single spaces and no trimming. For example, "Ann", ""
                    // and "Lee" give "Ann  Lee" with two spaces, which is written as FULLNAME.
                    strTemp = rCard.Name[0].FirstName + " " + rCard.Name[0].MiddleName + " " + rCard.Name[0].LastName;
                    UpdateFieldValue(ref CurrContact, "TBL_CONTACT.FULLNAME", strTemp, ActCommmon.FieldType.String);
                }
                //組織
                if (rCard.Organization.Count > 0)
                {


                    // Organisation values are written only when the card has at least one
                    // organisation entry, and only the first entry is used.
                    strACTField = "[COMPANYNAME]";
                    UpdateFieldValue(ref CurrContact, "TBL_CONTACT.COMPANYNAME", rCard.Organization[0].Company, ActCommmon.FieldType.String);
                    strACTField = "[DEPARTMENT]";
                    UpdateFieldValue(ref CurrContact, "TBL_CONTACT.DEPARTMENT", rCard.Organization[0].Department, ActCommmon.FieldType.String);
                    strACTField = "[JOBTITLE]";
                    UpdateFieldValue(ref CurrContact, "TBL_CONTACT.JOBTITLE", rCard.Organization[0].Position, ActCommmon.FieldType.String);
                }


                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 4");
                //電話
                strTemp = rCard.GetFieldString(MiriVio.WCFieldID.Office_TEL1);
                // The field is skipped only when the card's phone group reports full and this slot
                // is empty. In every other case the value is written, and an empty string clears
                // the Act field.
                if (rCard.Phone.IsFull && String.IsNullOrEmpty(strTemp))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 5 , Phone is full && Office_TEL1 is not exist");
                }
                else
                {
                    strACTField = "[BUSINESS_PHONE]";
                    UpdateFieldValue(ref CurrContact, "TBL_CONTACT.BUSINESS_PHONE", strTemp, ActCommmon.FieldType.String);
                }
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 6");
                strTemp = rCard.GetFieldString(MiriVio.WCFieldID.Home_TEL1);
                // The same skip rule applies to each of the other phone slots below.
                if (rCard.Phone.IsFull && String.IsNullOrEmpty(strTemp))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 7 , Phone is full && Home_TEL1 is not exist");
                }
                else
                {
                    strACTField = "[HOME_PHONE]";
                    UpdateFieldValue(ref CurrContact, "TBL_CONTACT.HOME_PHONE", strTemp, ActCommmon.FieldType.String);
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 8");
                strTemp = rCard.GetFieldString(MiriVio.WCFieldID.Mobile1);
                if (rCard.Phone.IsFull && String.IsNullOrEmpty(strTemp))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 9 , Phone is full && Mobile1 is not exist");
                }
                else
                {
                    strACTField = "[MOBILE_PHONE]";
                    UpdateFieldValue(ref CurrContact, "TBL_CONTACT.MOBILE_PHONE", strTemp, ActCommmon.FieldType.String);
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 10");
                strTemp = rCard.GetFieldString(MiriVio.WCFieldID.Office_FAX1);
                if (rCard.Phone.IsFull && String.IsNullOrEmpty(strTemp))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 11 , Phone is full && Mobile1 is not exist");
                }
                else
                {
                    strACTField = "[FAX_PHONE]";
                    UpdateFieldValue(ref CurrContact, "TBL_CONTACT.FAX_PHONE", strTemp, ActCommmon.FieldType.String);
                }
                
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 12");
                strTemp = rCard.GetFieldString(MiriVio.WCFieldID.Pager1);
                if (rCard.Phone.IsFull && String.IsNullOrEmpty(strTemp))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 13 , Phone is full && Mobile1 is not exist");
                }
                else
                {
                    strACTField = "[PAGER_PHONE]";
                    UpdateFieldValue(ref CurrContact, "TBL_CONTACT.PAGER_PHONE", strTemp, ActCommmon.FieldType.String);
                }
                
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 14");
                strTemp = rCard.GetFieldString(MiriVio.WCFieldID.Other_TEL1);
                if (rCard.Phone.IsFull && String.IsNullOrEmpty(strTemp))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 15 , Phone is full && Other_TEL1 is not exist");
                }
                else
                {
                    strACTField = "[ALTERNATE_PHONE]";
                    UpdateFieldValue(ref CurrContact, "TBL_CONTACT.ALTERNATE_PHONE", strTemp, ActCommmon.FieldType.String);
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 16");
                //公司地址
                MiriVio.WSField fd = rCard.Field(MiriVio.WCFieldID.Office_Address1);
                // The same rule applies to addresses: the write is skipped only when the address
                // group is full and the office address field is missing.
                if (rCard.Address.IsFull && fd == null)
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 17 , Address1 is full&& Office_Address1 is not exist");
                }
                else
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 18");
                    // With an attached address object, each part is copied. If the field or its
                    // object is missing, the else branch clears all five business address fields
                    // with empty strings.
                    if (fd != null && fd.GetBinInfo() != null)
                    {
                        strACTField = "[BUSINESS_COUNTRYNAME]";
                        UpdateFieldValue(ref CurrContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME", ((MiriVio.WXAddressObject)fd.GetBinInfo()).country, ActCommmon.FieldType.String);
                        strACTField = "[BUSINESS_CITY]";
                        UpdateFieldValue(ref CurrContact, "TBL_CONTACT.BUSINESS_CITY", ((MiriVio.WXAddressObject)fd.GetBinInfo()).city, ActCommmon.FieldType.String);
                        strACTField = "[BUSINESS_STATE]";
                        UpdateFieldValue(ref CurrContact, "TBL_CONTACT.BUSINESS_STATE", ((MiriVio.WXAddressObject)fd.GetBinInfo()).state, ActCommmon.FieldType.String);
                        strACTField = "[BUSINESS_POSTALCODE]";
                        UpdateFieldValue(ref CurrContact, "TBL_CONTACT.BUSINESS_POSTALCODE", ((MiriVio.WXAddressObject)fd.GetBinInfo()).zip, ActCommmon.FieldType.String);
                        strACTField = "[BUSINESS_LINE1]";
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 19");
                        UpdateFieldValue(ref CurrContact, "TBL_CONTACT.BUSINESS_LINE1", ((MiriVio.WXAddressObject)fd.GetBinInfo()).Street, ActCommmon.FieldType.String);
                    }
                    else
                    {
                        // Clearing uses empty strings, not null, because UpdateFieldValue ignores
                        // null.
                        strACTField = "[BUSINESS_COUNTRYNAME]";
                        UpdateFieldValue(ref CurrContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME", "", ActCommmon.FieldType.String);
                        strACTField = "[BUSINESS_CITY]";
                        UpdateFieldValue(ref CurrContact, "TBL_CONTACT.BUSINESS_CITY", "", ActCommmon.FieldType.String);
                        strACTField = "[BUSINESS_STATE]";
                        UpdateFieldValue(ref CurrContact, "TBL_CONTACT.BUSINESS_STATE", "", ActCommmon.FieldType.String);
                        strACTField = "[BUSINESS_POSTALCODE]";
                        UpdateFieldValue(ref CurrContact, "TBL_CONTACT.BUSINESS_POSTALCODE", "", ActCommmon.FieldType.String);
                        strACTField = "[BUSINESS_LINE1]";
                        UpdateFieldValue(ref CurrContact, "TBL_CONTACT.BUSINESS_LINE1", "", ActCommmon.FieldType.String);
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 20");
                    }
                }
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 21");
                //住家地址
                fd = rCard.Field(MiriVio.WCFieldID.Home_Address1);
                // The home address uses the same skip, copy or clear rule as the office address.
                if (rCard.Address.IsFull && fd == null)
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 22 , Address1 is full&& Home_Address1 is not exist");
                }
                else
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 23");
                    if (fd != null && fd.GetBinInfo() != null)
                    {
                        strACTField = "[HOME_COUNTRYNAME]";
                        UpdateFieldValue(ref CurrContact, "TBL_CONTACT.HOME_COUNTRYNAME", ((MiriVio.WXAddressObject)fd.GetBinInfo()).country, ActCommmon.FieldType.String);
                        strACTField = "[HOME_CITY]";
                        UpdateFieldValue(ref CurrContact, "TBL_CONTACT.HOME_CITY", ((MiriVio.WXAddressObject)fd.GetBinInfo()).city, ActCommmon.FieldType.String);
                        strACTField = "[HOME_STATE]";
                        UpdateFieldValue(ref CurrContact, "TBL_CONTACT.HOME_STATE", ((MiriVio.WXAddressObject)fd.GetBinInfo()).state, ActCommmon.FieldType.String);
                        strACTField = "[HOME_POSTALCODE]";
                        UpdateFieldValue(ref CurrContact, "TBL_CONTACT.HOME_POSTALCODE", ((MiriVio.WXAddressObject)fd.GetBinInfo()).zip, ActCommmon.FieldType.String);
                        strACTField = "[HOME_LINE1]";
                        UpdateFieldValue(ref CurrContact, "TBL_CONTACT.HOME_LINE1", ((MiriVio.WXAddressObject)fd.GetBinInfo()).Street, ActCommmon.FieldType.String);
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 24");
                    }
                    else
                    {
                        strACTField = "[HOME_COUNTRYNAME]";
                        UpdateFieldValue(ref CurrContact, "TBL_CONTACT.HOME_COUNTRYNAME", "", ActCommmon.FieldType.String);
                        strACTField = "[HOME_CITY]";
                        UpdateFieldValue(ref CurrContact, "TBL_CONTACT.HOME_CITY", "", ActCommmon.FieldType.String);
                        strACTField = "[HOME_STATE]";
                        UpdateFieldValue(ref CurrContact, "TBL_CONTACT.HOME_STATE", "", ActCommmon.FieldType.String);
                        strACTField = "[HOME_POSTALCODE]";
                        UpdateFieldValue(ref CurrContact, "TBL_CONTACT.HOME_POSTALCODE", "", ActCommmon.FieldType.String);
                        strACTField = "[HOME_LINE1]";
                        UpdateFieldValue(ref CurrContact, "TBL_CONTACT.HOME_LINE1", "", ActCommmon.FieldType.String);
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 25");
                    }
                }


                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 26");
                //Email
                strTemp = rCard.GetFieldString(MiriVio.WCFieldID.Office_Email1);
                // Email, web and IM fields each use their own group's full flag, in the same way
                // as the phones.
                if (rCard.EMail.IsFull && String.IsNullOrEmpty(strTemp))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 27 , Email is full && Office_Email1 is not exist");
                }
                else
                {
                    strACTField = "[BUSINESS_EMAIL]";
                    UpdateFieldValue(ref CurrContact, "TBL_CONTACT.BUSINESS_EMAIL", strTemp, ActCommmon.FieldType.String);
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 28");
                strTemp = rCard.GetFieldString(MiriVio.WCFieldID.Home_Email1);
                if (rCard.EMail.IsFull && String.IsNullOrEmpty(strTemp))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 29 , EMail is full && Home_Email1 is not exist");
                }
                else
                {
                    strACTField = "[PERSONAL_EMAIL]";
                    UpdateFieldValue(ref CurrContact, "TBL_CONTACT.PERSONAL_EMAIL", strTemp, ActCommmon.FieldType.String);
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 30");
                strTemp = rCard.GetFieldString(MiriVio.WCFieldID.Office_Web1);
                if (rCard.Web.IsFull && String.IsNullOrEmpty(strTemp))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 31 , Web is full && Office_Web1 is not exist");
                }
                else
                {
                    strACTField = "[CONTACTWEBADDRESS]";
                    UpdateFieldValue(ref CurrContact, "TBL_CONTACT.CONTACTWEBADDRESS", strTemp, ActCommmon.FieldType.String);
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 32");
                strTemp = rCard.GetFieldString(MiriVio.WCFieldID.Skype1);
                if (rCard.Ims.IsFull && String.IsNullOrEmpty(strTemp))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 33 , Im is full && Skype1 is not exist");
                }
                else
                {
                    strACTField = "[INSTANTMSGID]";
                    UpdateFieldValue(ref CurrContact, "TBL_CONTACT.INSTANTMSGID", strTemp, ActCommmon.FieldType.String);
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 34");
                //生日
                fd = rCard.GetField(MiriVio.WCFieldID.Birthday);
                // When the card has no birthday and its date group is not full, the else branch
                // below clears the Act birthdate.
                if (rCard.Date.IsFull && fd == null)
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 35 , Date is full && Birthday1 is not exist");
                }
                else
                {
                    if (fd != null)
                    {
                        strACTField = "[BIRTHDATE]";
                        // The field's value is passed as a DateTime. If that value is 0001-01-01,
                        // it also clears the birthdate, through UpdateFieldValue's default-date
                        // rule.
                        UpdateFieldValue(ref CurrContact, "TBL_CONTACT.BIRTHDATE", fd.ToDateTimeValue(), ActCommmon.FieldType.DateTime);
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 36");
                    }
                    else
                    {
                        
                        // Converted, this string gives 0001-01-01, the same value as new
                        // DateTime(), which UpdateFieldValue turns into null and so clears
                        // BIRTHDATE.
                        string strBirthDate = "0001/01/01";
                        strACTField = "[BIRTHDATE]";
                        UpdateFieldValue(ref CurrContact, "TBL_CONTACT.BIRTHDATE", 
                                        Convert.ToDateTime(strBirthDate), ActCommmon.FieldType.DateTime);
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 37");
                    }
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 38");
                //user自訂
                strACTField = "[User_Custom_Content1]";

                // The ten card custom slots are written back to USER1 to USER10 in order. Unlike
                // most fields above, they have no full-group skip.
                UpdateFieldValue(ref CurrContact, "TBL_CONTACT.USER1", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content1), ActCommmon.FieldType.String);
                strACTField = "[User_Custom_Content2]";
                UpdateFieldValue(ref CurrContact, "TBL_CONTACT.USER2", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content2), ActCommmon.FieldType.String);
                strACTField = "[User_Custom_Content3]";
                UpdateFieldValue(ref CurrContact, "TBL_CONTACT.USER3", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content3), ActCommmon.FieldType.String);
                strACTField = "[User_Custom_Content4]";

                UpdateFieldValue(ref CurrContact, "TBL_CONTACT.USER4", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content4), ActCommmon.FieldType.String);
                strACTField = "[User_Custom_Content5]";
                UpdateFieldValue(ref CurrContact, "TBL_CONTACT.USER5", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content5), ActCommmon.FieldType.String);
                strACTField = "[User_Custom_Content6]";
                UpdateFieldValue(ref CurrContact, "TBL_CONTACT.USER6", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content6), ActCommmon.FieldType.String);

                strACTField = "[User_Custom_Content7]";
                UpdateFieldValue(ref CurrContact, "TBL_CONTACT.USER7", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content7), ActCommmon.FieldType.String);
                strACTField = "[User_Custom_Content8]";
                UpdateFieldValue(ref CurrContact, "TBL_CONTACT.USER8", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content8), ActCommmon.FieldType.String);
                strACTField = "[User_Custom_Content9]";
                UpdateFieldValue(ref CurrContact, "TBL_CONTACT.USER9", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content9), ActCommmon.FieldType.String);
                strACTField = "[User_Custom_Content10]";
                UpdateFieldValue(ref CurrContact, "TBL_CONTACT.USER10", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content10), ActCommmon.FieldType.String);

                // USER10 is written a second time with the same value.
                strACTField = "[User_Custom_Content10]";
                UpdateFieldValue(ref CurrContact, "TBL_CONTACT.USER10", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content10), ActCommmon.FieldType.String);
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 39");

                //刪除舊的Note
                NoteList nList = m_ActFramework.Notes.GetNotes(null, CurrContact);
                using RichTextBox CurNote = new RichTextBox();
                // nList was read before any note is deleted or created. The deleted entries stay
                // in it, and notes created below are not in it.
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 40");
                for (int i = 0; i < nList.Count; i++)
                {
                    if (!String.IsNullOrEmpty(nList[i].NoteText))
                    {
                        // Old text notes are found by the same position-0, case-insensitive marker
                        // test that GetContactByCard uses for reading.
                        CurNote.Rtf = nList[i].NoteText;

                        if (CurNote.Text.IndexOf("[WorldCard_Note]", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // Every old text note is deleted before a new one is made, so repeated
                            // syncs do not pile up text notes.
                            m_ActFramework.Notes.DeleteNote(nList[i]);
                        }
                    }
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 41");
                // The same note type and timestamp are used for the text note and for every image
                // note created in this call.
                NoteType CurNoteType = new NoteType(SystemNoteType.SalesActivity);
                DateTime dTime = DateTime.Now;
                // An empty card note creates no new note, so after the deletion above the contact
                // has no text note.
                if(!String.IsNullOrEmpty( rCard.GetFieldString(MiriVio.WCFieldID.Note)))//如果有Qrcodestr
                {
                    // Setting the plain text and then reading Rtf turns the marker-prefixed text
                    // into the RTF form that Act stores. GetContactByCard reverses this when
                    // reading.
                    CurNote.Text = "[WorldCard_Note]" + rCard.GetFieldString(MiriVio.WCFieldID.Note);
                    Note CurNoteImage = m_ActFramework.Notes.CreateNote(CurNoteType, CurNote.Rtf, dTime, false, CurrContact);
                    CurNoteImage.Update();
                }
                
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 42");
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 43");

                // Images are changed only when IsKeepImg is true. Otherwise the existing image
                // notes stay untouched.
                if (IsKeepImg)//若要keep image
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 44 - IsKeepImg == true");
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 45 - Notes.Count" +
                                                                                nList.Count.ToString());
                    //把聯絡人的圖片note刪除
                    for (int i = 0; i < nList.Count; i++)
                    {
                        // Old image notes are found in the list loaded before the text-note
                        // changes; text notes already deleted there do not match any image marker
                        // here.
                        if (!String.IsNullOrEmpty(nList[i].NoteText))
                        {
                            CurNote.Rtf = nList[i].NoteText;

                            // Logo, front and back notes are all deleted before new ones are
                            // added, so each image kind ends up with at most one note from this
                            // call.
                            if (CurNote.Text.IndexOf("[WorldCard_Logo]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                m_ActFramework.Notes.DeleteNote(nList[i]);
                                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 46 - DeleteNoteWorldCard_Logo");
                            }

                            else if (CurNote.Text.IndexOf("[WorldCard_FrontImage]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                m_ActFramework.Notes.DeleteNote(nList[i]);
                                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 47 - DeleteNoteWorldCard_FrontImage");
                            }

                            else if (CurNote.Text.IndexOf("[WorldCard_BackImage]", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                m_ActFramework.Notes.DeleteNote(nList[i]);
                                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 48 - DeleteNoteWorldCard_BackImage");
                            }
                        }
                    }
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 49");
                    // A note is created only for an image path that exists on disk. A missing logo
                    // leaves the contact without a logo note after the deletion above.
                    if (IO.File.Exists(rCard.Logo))//如果有logo存在
                    {
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 50 - WorldCard_Logo");
                        //Logo
                        CurNote.Text = "[WorldCard_Logo]";
                        // The note body holds only the marker. GetContactByCard uses that marker
                        // to tell which image the attachment is.
                        Note CurNoteImage = m_ActFramework.Notes.CreateNote(CurNoteType, CurNote.Rtf, dTime, false, CurrContact);
                        // Attaches the card's image file to the note. AttachmentMate.Note ties the
                        // attachment to a note and not to another record type.
                        CurNoteImage.Attachment = m_ActFramework.SupplementalFileManager.CreateAttachment(AttachmentMate.Note, rCard.Logo, "0", false);
                        // The display names end in ".jpg", the same extension GetContactByCard
                        // checks when it reads images back.
                        CurNoteImage.Attachment.DisplayName = "WorldCard_Logo.jpg";
                        CurNoteImage.Update();
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 51 - WorldCard_Logo");
                    }

                    // The front and back images follow the same steps as the logo, each with its
                    // own marker and display name.
                    if (IO.File.Exists(rCard.Front_Pic))//如果有正面圖
                    {
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 52 - WorldCard_FrontImage");
                        //正面影像
                        CurNote.Text = "[WorldCard_FrontImage]";
                        Note CurNoteImage = m_ActFramework.Notes.CreateNote(CurNoteType, CurNote.Rtf, dTime, false, CurrContact);
                        CurNoteImage.Attachment = m_ActFramework.SupplementalFileManager.CreateAttachment(AttachmentMate.Note, rCard.Front_Pic, "0", false);
                        CurNoteImage.Attachment.DisplayName = "WorldCard_FrontImage.jpg";
                        CurNoteImage.Update();
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 53 - WorldCard_FrontImage");
                    }

                    if (IO.File.Exists(rCard.Back_Pic))//如果有反面圖
                    {
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 54 - WorldCard_BackImage");
                        //反面影像
                        CurNote.Text = "[WorldCard_BackImage]";
                        Note CurNoteImage = m_ActFramework.Notes.CreateNote(CurNoteType, CurNote.Rtf, dTime, false, CurrContact);
                        CurNoteImage.Attachment = m_ActFramework.SupplementalFileManager.CreateAttachment(AttachmentMate.Note, rCard.Back_Pic, "0", false);
                        CurNoteImage.Attachment.DisplayName = "WorldCard_BackImage.jpg";
                        CurNoteImage.Update();
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 55 - WorldCard_BackImage");
                    }
                }
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 56");
                //分類
                if (rCard.Category.Count > 0)
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 57 - rCard.Category.Count > 0");
                    // Group calls take a contact list, so the single contact is wrapped into one
                    // here.
                    ContactList contactList = m_ActFramework.Contacts.GetContactAsContactList(CurrContact);
                    ContactFieldDescriptor FLDescriptor = m_ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.FULLNAME", true);
                    SortCriteria[] sorts = new SortCriteria[] { new SortCriteria(FLDescriptor, System.ComponentModel.ListSortDirection.Ascending) };
                    // All groups are read once, before the loop. Groups created inside the loop
                    // are not added to GrpList, so two categories with the same name each create a
                    // new group.
                    GroupList GrpList = m_ActFramework.Groups.GetGroups(sorts);

                    // Reset after each category, so every category is checked against the groups
                    // on its own.
                    bool isFind = false;
                    
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 58");
                    // The project's tree mode decides the group name: in this mode it is the
                    // category's own name, and otherwise it is the name of the category's root
                    // category.
                    if (WSBSystem.WSSystem.GetSystem().GetCurrProject().UITreeMode == MiriVio.UI_TREEMODE.UTM_SLayerMCate)//多重階層
                    {
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 59 - UTM_SLayerMCate");
                        //把每一個分類再群組裡面查找，如果有則把聯絡人加到裡面。假如沒有則創立一新的群組
                        for (int j = 0; j < rCard.Category.Count; j++)
                        {
                            // Categories flagged as unfiled are skipped and never become groups.
                            if (WCSQLDB.WCSpecCategory.IsUnFiled(rCard.Category[j].ID) == true)
                            {

                            }
                            else
                            {
                                for (int i = 0; i < GrpList.Count; i++)
                                {
                                    // CompareTo uses a culture-sensitive, case-sensitive
                                    // comparison. Every group whose name matches gets the contact,
                                    // not only the first one.
                                    if (rCard.Category[j].Name.CompareTo(GrpList[i].Name) == 0)
                                    {
                                        isFind = true;
                                        // Each matching group is updated right away, before the
                                        // contact itself is saved at the end.
                                        GrpList[i].AppendStaticContacts(contactList);
                                        GrpList[i].Update();
                                    }
                                }

                                if (!isFind)
                                {
                                    // With no matching group, a new one is created whose only
                                    // static member is this contact.
                                    Group curGroup = m_ActFramework.Groups.CreateGroup();
                                    curGroup.Name = rCard.Category[j].Name;
                                    curGroup.SetStaticContacts(contactList);
                                    curGroup.Update();
                                }
                                isFind = false;
                            }
                        }
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 59");
                    }
                    else //單一階層
                    {
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 60 - UTM_MLayerSCate");
                        // The tree for the current project and default label is needed to map each
                        // category ID to its root category name.
                        WCSQLDB.WCTreeView TreeView = null;
                        WSSystem.GetSystem().GetDB().GetDBTree(WSBSystem.WSSystem.GetSystem().GetCurrProject().DBID, (int)WSSystem.GetSystem().GetDefaultLabel(), out TreeView);
                       
                        // Without a tree, no group is created or changed in this mode.
                        if (TreeView != null)
                        {
                            for (int j = 0; j < rCard.Category.Count; j++)
                            {
                                if (WCSQLDB.WCSpecCategory.IsUnFiled(rCard.Category[j].ID) == true)
                                {

                                }
                                else
                                {

                                    for (int i = 0; i < GrpList.Count; i++)
                                    {
                                        // Two categories under the same root give the same group
                                        // name, so the contact is added to that group once for
                                        // each of them.
                                        if (TreeView.GetRootCategoryName(rCard.Category[j].ID).CompareTo(GrpList[i].Name) == 0)
                                        {
                                            isFind = true;
                                            GrpList[i].AppendStaticContacts(contactList);
                                            GrpList[i].Update();
                                        }
                                    }

                                    if (!isFind)
                                    {
                                        Group curGroup = m_ActFramework.Groups.CreateGroup();
                                        // The new group takes the root category name, not the name
                                        // of the category on the card.
                                        curGroup.Name = TreeView.GetRootCategoryName(rCard.Category[j].ID);
                                        curGroup.SetStaticContacts(contactList);
                                        curGroup.Update();
                                    }
                                    isFind = false;
                                }
                            }
                        }
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 61");
                    }
                }
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 62");
                //沒有發生錯誤就更新
                CurrContact.Update();
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 63");
                // UpdateTime is taken only after the last save, so it matches the saved contact's
                // LastModified.
                UpdateTime = CurrContact.LastModified;
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.SetContactByCard : Step 64 - ID: "+strID +" , Time :" + UpdateTime.ToString());
                return true;
            }
            catch (Exception e)
            {
                // strACTField names the field last started, so the message points to the field
                // being written when the error happened, or stays empty if the error came earlier.
                SyncACTException(ref ErrorMsg, rCard.BackName, strACTField, e.Message ,"ACT20");
                return false;
            }
        }
        
        /// <summary>
        /// Appends one localized, multi-line entry to ErrorMsg and logs a fixed-language form of
        /// the same details. ErrorMsg grows with each failure, so one string can collect errors
        /// from several contacts.
        /// </summary>
        private void SyncACTException(ref string ErrorMsg, string BackName,string StrFieldName ,string exMessage, string strActVersion)
        {
            string strActErrorMsg = ""; 

            // Fixed-language template with the same four placeholders. Its output goes only to the
            // log.
            string ActErrorMsg = "聯絡人[{0}] 的欄位 {1} 資料有誤，[{2}]回傳的訊息：" + Environment.NewLine +
                                    "{3}。";

            // The localized template's placeholders {0} to {3} are the contact name, the field,
            // the Act version label and the exception message.
            string strMessage = ACTErrorMsg();

            // The field label loses its brackets for the localized message. For example,
            // "[HOME_CITY]" becomes "HOME_CITY".
            ErrorMsg += String.Format(strMessage, BackName, StrFieldName.Replace("[", string.Empty).Replace("]", string.Empty), strActVersion, exMessage) + Environment.NewLine;

            // Here the field label keeps its brackets.
            strActErrorMsg += String.Format(ActErrorMsg, BackName, StrFieldName, strActVersion, exMessage) + Environment.NewLine;

            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV20.SetContactByCard(Exception) : ErrorMsgft" + strMessage);
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV20.SetContactByCard(Exception) : " + exMessage);

            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV20.SetContactByCard(Exception) ErrorMsg :" + strActErrorMsg);
            }
        }

        /// <summary>
        /// Reads one localized label from the "WSBCARDFIELD.MLG" string table by its numeric ID, or
        /// returns "" if the system object is null.
        /// </summary>
        private string GetString(MiriVio.MLG_WSBCARDFIELD.strID sID)
        {
            if (GetSystem() != null)
            {
                return WSSystem.GetSystem().GetUIString("WSBCARDFIELD.MLG", (Int32)sID);
            }
            else
                return "";
        }

        /// <summary>
        /// Builds the localized error template: four "[label]:{n}" lines for contact, field name,
        /// version and error message, followed by a line of underscores. SyncACTException fills in
        /// the placeholders.
        /// </summary>
        public string ACTErrorMsg()
        {
            string strLine = "______________________________________________________________________________";

            // Logs the contact label once through GetString and once by reading the table
            // directly, which helps compare the two lookups.
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV20.SetContactByCard(Exception) GetString(MLG_WSBCARDFIELD.strID.ID_CONTACT) :"
                                                                + GetString(MiriVio.MLG_WSBCARDFIELD.strID.ID_CONTACT));
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV20.SetContactByCard(Exception) GetString(MLG_WSBCARDFIELD.strID.ID_CONTACT) :"
                                                               + WSSystem.GetSystem().GetUIString("WSBCARDFIELD.MLG" ,(int)MiriVio.MLG_WSBCARDFIELD.strID.ID_CONTACT));

            return AddBrackets(GetString(MiriVio.MLG_WSBCARDFIELD.strID.ID_CONTACT)) + "{0}" + Environment.NewLine +
                    AddBrackets(GetString(MiriVio.MLG_WSBCARDFIELD.strID.ID_FIELD_NAME)) + "{1}" + Environment.NewLine +
                    AddBrackets(GetString(MiriVio.MLG_WSBCARDFIELD.strID.ID_VERSION)) + "{2}" + Environment.NewLine +        
                    AddBrackets(GetString(MiriVio.MLG_WSBCARDFIELD.strID.ID_ERROR_MSG)) + "{3}。" + Environment.NewLine + strLine + Environment.NewLine;
        }

        /// <summary>
        /// For example, AddBrackets("X") returns "[X]:", the label format used by each line of the
        /// error template.
        /// </summary>
        private string AddBrackets(string strLanguage)
        {
            return string.Format("[{0}]:", strLanguage);
        }

        /// <summary>
        /// Creates an empty Act contact, saves it, and returns its Guid string. SetContactByCard
        /// can then fill it through that ID. On failure strTempID is null.
        /// </summary>
        public bool CreateContact(out string strTempID)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.CreateContact : Step 1");
            try
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.CreateContact : Step 2");
                strTempID = null;

                // The ID is read before Update. A failure in Update still returns false with a
                // null ID, even though one was assigned.
                Contact CurrContact = m_ActFramework.Contacts.CreateContact();
                strTempID = CurrContact.ID.ToString();
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.CreateContact : Step 3 - strTempID" + strTempID);
                
                // Saves the empty contact so that GetContactByID can find it afterward.
                CurrContact.Update();
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.CreateContact : Step 4");
                return true;
            }
            catch (Exception e)
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV20.CreateContact(Exception) : " + e.Message);
                strTempID = null;
                return false;
            }
        }

        /// <summary>
        /// Deletes the contact with the given ID only when it is an ordinary contact record. Any
        /// other contact type gives InsufficientPermissions.
        /// </summary>
        public ActCommmon.eStatusMsg DeleteContact(string strID)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.DeleteContact : Step 1");
            try
            {
                // An unknown ID gives null here, and reading ContactType on null throws. The catch
                // reports that as Other_Error.
                Contact CurrentContact = GetContactByID(strID);
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.DeleteContact : Step 2");
                // Only ContactType.Contact may be deleted. Every other type is refused without any
                // change.
                if (CurrentContact.ContactType == ContactType.Contact)
                {
                    m_ActFramework.Contacts.DeleteContact(CurrentContact);
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.DeleteContact(Success) : Step 3"); 
                    return ActCommmon.eStatusMsg.Success;
                }
                else
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "WSBActV20.DeleteContact(InsufficientPermissions) : Step 4"); 
                    return ActCommmon.eStatusMsg.InsufficientPermissions;
                }
                    
            }
            catch (Exception e)
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV20.DeleteContact(Exception) : " + e.Message); 
                // Bad IDs, missing contacts and framework errors all end here, with the message
                // kept only in the log.
                return ActCommmon.eStatusMsg.Other_Error;
            }
        }
        
    }
}
