/*
 * Connects the card application's WSCard records with an Act contact database through the Act
 * framework SDK, loading the SDK assemblies from an ActLib\SDK_13 folder beside the executable. A
 * caller constructs the class, calls Init to create the framework object, signs in to a database
 * file, and calls GetContactCount to take a snapshot of all contacts. It then walks that snapshot
 * by index to get each contact's ID and edit date. Individual contacts are read into a card with
 * GetContactByCard, written back with SetContactByCard, and created or deleted by ID. Card notes,
 * logo and front and back images travel as Act notes whose plain text starts with a bracketed
 * WorldCard tag, while card categories map onto Act groups. Most failures are written to the
 * WMSync log and reported through return values rather than thrown.
 */
using System;
using System.Linq;
using System.IO;
using Act;
using Act.Framework;
using Act.Shared.Collections;
using Act.Framework.Contacts;
using Act.Framework.Notes;
using Act.Framework.MutableEntities;
using Act.Framework.Groups;
using WSBUtility;
using WSBGlobal;
using WSBSystem;
using MiriVio;
using Act.Framework.SupplementalFiles;
using System.Windows.Forms;
using static WSBSystem.ActCommmon;
using System.ComponentModel;
using Microsoft.Win32;
using System.Reflection;

namespace WSBActV13
{
    /// <summary>
    /// Most public methods dereference m_ActFramework, so Init must have succeeded before calling
    /// them. GetSignInInfo and ACTErrorMsg touch only the registry and UI strings, so they can run
    /// before any session exists.
    /// </summary>
    public class WsbActImp
    {
        /// <summary>
        /// Act session object created by Init. SignIn, SignOff and every contact, note and group
        /// call go through it, so it stays null until Init succeeds.
        /// </summary>
        private ActFramework m_ActFramework;
        /// <summary>
        /// Contact list filled by GetContactCount. GetContactIDByIndex reads from it by position,
        /// so it must have been filled first.
        /// </summary>
        private ContactList m_AllContacts;
        /// <summary>
        /// Folder the assembly resolver loads the SDK DLLs from, set once in the constructor from
        /// the application base directory.
        /// </summary>
        private String m_LibPath;
        /// <summary>
        /// Database file path of the last successful SignIn. It stays empty until then, and while
        /// it is empty GetContactByCard skips reading image notes and passes empty paths for all
        /// three images.
        /// </summary>
        private String m_DBPath = "";

        /// <summary>
        /// The resolver is attached to the process-wide AssemblyResolve event, which the runtime
        /// raises only after its normal probing fails to find an assembly, so the SDK DLLs need not
        /// sit next to the executable. Each new instance adds one more handler to that event.
        /// </summary>
        public WsbActImp()
        {
            String strAppPath = AppDomain.CurrentDomain.BaseDirectory;
            // BaseDirectory normally ends with a path separator, and this plain concatenation
            // relies on that. For example, a base of C:\App\ gives C:\App\ActLib\SDK_13.
            m_LibPath = strAppPath + @"ActLib\SDK_13";
            System.AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }

        /// <summary>
        /// Maps a requested Act SDK assembly name to a DLL in m_LibPath and loads it. For any other
        /// name, or when the load throws, it returns null so the runtime continues with its own
        /// failure handling.
        /// </summary>
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            String strAsmName = args.Name;
            String strAsmFullPath = "";
            // Each prefix includes the comma that follows the simple name in a full display name.
            // So "Act.Framework, Version=..." matches, while a longer name such as
            // "Act.Framework.Something, ..." does not.
            if (strAsmName.StartsWith("Act.Framework,"))
            {
                strAsmFullPath = Path.Combine(m_LibPath, "Act.Framework.dll");
            }
            else if (strAsmName.StartsWith("Act.Shared.Collections,"))
            {
                strAsmFullPath = Path.Combine(m_LibPath, "Act.Shared.Collections.dll");
            }
            else if (strAsmName.StartsWith("Act.Shared.Diagnostics,"))
            {
                strAsmFullPath = Path.Combine(m_LibPath, "Act.Shared.Diagnostics.dll");
            }
            else if (strAsmName.StartsWith("Act.Shared.Windows.Forms,"))
            {
                strAsmFullPath = Path.Combine(m_LibPath, "Act.Shared.Windows.Forms.dll");
            }
            else if (strAsmName.StartsWith("Act.Shared.Licensing,"))
            {
                strAsmFullPath = Path.Combine(m_LibPath, "Act.Shared.Licensing.dll");
            }
            else if (strAsmName.StartsWith("Act.Shared.Utilities,"))
            {
                strAsmFullPath = Path.Combine(m_LibPath, "Act.Shared.Utilities.dll");
            }
            else if (strAsmName.StartsWith("Act.Shared.Config"))
            {
                strAsmFullPath = Path.Combine(m_LibPath, "Act.Shared.Config.dll");
            }

            // An empty path means none of the known prefixes matched, so nothing is loaded.
            if (!String.IsNullOrEmpty(strAsmFullPath))
            {
                try
                {
                    // LoadFrom throws when the file is missing or is not a valid assembly, and the
                    // empty catch turns that into the null return below.
                    Assembly assemblyFile = Assembly.LoadFrom(strAsmFullPath);
                    if (assemblyFile != null)
                    {
                        return assemblyFile;
                    }
                }
                catch (Exception)
                {
                }
            }
            return null;
        }

        /// <summary>
        /// Thin wrapper around the shared system singleton. GetString checks its result for null
        /// before reading UI strings.
        /// </summary>
        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        /// <summary>
        /// Any exception while constructing the framework object is reported as AP_NotFound. On
        /// success m_ActFramework is set, but no database is open until SignIn.
        /// </summary>
        public eStatusMsg Init()
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.Init : Step 1");
            try
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.Init : Step 2");
                m_ActFramework = new ActFramework();
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.Init : Step 3");
                return eStatusMsg.Success;
            }
            catch (Exception e)
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV13.Init(Exception)" + e.Message);
                return eStatusMsg.AP_NotFound;
            }
        }

        /// <summary>
        /// Builds a composite format template with four placeholders: {0} contact, {1} field name,
        /// {2} version text and {3} error message. Each sits on its own line behind a localized
        /// label wrapped by AddBrackets, followed by a separator line. SyncACTException fills it
        /// with string.Format, so any literal brace added here would need doubling.
        /// </summary>
        public String ACTErrorMsg()
        {
            string strLine = "______________________________________________________________________________";
            return AddBrackets(GetString(MLG_WSBCARDFIELD.strID.ID_CONTACT)) + @"{0}" + Environment.NewLine +
                   AddBrackets(GetString(MLG_WSBCARDFIELD.strID.ID_FIELD_NAME)) + @"{1}" + Environment.NewLine +
                   AddBrackets(GetString(MLG_WSBCARDFIELD.strID.ID_VERSION)) + @"{2}" + Environment.NewLine +
                   AddBrackets(GetString(MLG_WSBCARDFIELD.strID.ID_ERROR_MSG)) + @"{3}。" + Environment.NewLine +
                   strLine + Environment.NewLine;
        }

        /// <summary>
        /// Reads the last used database path and user name stored under
        /// HKEY_CURRENT_USER\Software\ACT. Both outputs start as empty strings. False is returned
        /// when either key is missing or on any exception.
        /// </summary>
        public Boolean GetSignInInfo(out String UserName, out String DBPath)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetSignInInfo : Step 1");
            UserName = "";
            DBPath = "";
            try
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetSignInInfo : Step 2");
                using RegistryKey SoftwareKey = Registry.CurrentUser.OpenSubKey("Software");
                if (SoftwareKey == null) return false;

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetSignInInfo : Step 3");
                using RegistryKey ActKey = SoftwareKey.OpenSubKey("ACT");
                if (ActKey == null) return false;

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetSignInInfo : Step 4");
                // GetValue returns null when the value is absent, and calling ToString on null
                // throws. So a missing LastDBFileUsed value ends in the catch, which returns
                // false.
                DBPath = ActKey.GetValue("LastDBFileUsed").ToString();
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetSignInInfo : Step 5 -DBPath : " + DBPath);

                // If LastUser is missing the method returns false, but DBPath has already been
                // filled from the registry. DBPath can therefore hold a value even on a false
                // result.
                UserName = ActKey.GetValue("LastUser").ToString();
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetSignInInfo : Step 6 - UserName : " + UserName);
                return true;
            }
            catch (Exception ex)
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV13.GetSignInInfo" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Opens the database file at strKey with the given credentials, replacing any session
        /// already open on the shared framework object.
        /// </summary>
        public eStatusMsg SignIn(ref String strKey, ref String UserName, ref String PassWord)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SignIn : Step 1");
            try
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SignIn : Step 2");
                // Checked before touching the framework, so a bad path returns Path_Not_Found
                // without closing the current session.
                if (!File.Exists(strKey))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SignIn : Step 3 - strKey is not exist");
                    return eStatusMsg.Path_Not_Found;
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SignIn : Step 4");
                // The existing session is logged off first, so the framework holds only one
                // session at a time. If Init never succeeded, m_ActFramework is null, this
                // property access throws, and the catch reports Other_Error.
                if (m_ActFramework.IsLoggedOn)
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SignIn : Step 5 - m_ActFramework.IsLoggedOn == true");
                    m_ActFramework.LogOff();
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SignIn : Step 6 - LogOff");
                }
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SignIn : Step 7");
                m_ActFramework.LogOn(strKey, UserName, PassWord);

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SignIn : Step 8");
                // Stored only after LogOn returns without throwing. GetContactByCard uses the
                // folder part of this path when importing images.
                m_DBPath = strKey;
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SignIn : Step 9");

                return eStatusMsg.Success;
            }
            catch (Exception ex)
            {
                // Credential failures are told apart by searching the full exception text for the
                // SDK message; that text includes type names, inner exceptions and the stack
                // trace. Letter case is ignored, but any other change in the message wording would
                // turn wrong credentials into Other_Error.
                if (ex.ToString().IndexOf("Log on information is incorrect", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV13.SignIn (Wrong_ID_PW)" + ex.Message);
                    return eStatusMsg.Wrong_ID_PW;
                }
                else
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV13.SignIn(Other_Error)" + ex.Message);
                    return eStatusMsg.Other_Error;
                }
            }
        }

        /// <summary>
        /// Returns true both after a successful LogOff and when no session was open; only an
        /// exception from LogOff gives false. IsLoggedOn is read outside the try, so Init must have
        /// run first.
        /// </summary>
        public Boolean SignOff()
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SignOff : Step 1");
            if (m_ActFramework.IsLoggedOn)
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SignOff : Step 2");
                try
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SignOff : Step 3");
                    m_ActFramework.LogOff();
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SignOff : Step 4");
                    return true;
                }
                catch (Exception ex)
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.WARNING, "WSBActV13.SignOff" + ex.Message);
                    return false;
                }
            }
            else
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SignOff : Step 5");
                return true;
            }
        }

        /// <summary>
        /// Fetches every contact into m_AllContacts and reports the count. out_Count is -1 on
        /// failure, so callers can tell an error from an empty database, which gives 0 and true.
        /// </summary>
        public Boolean GetContactCount(out int out_Count)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactCount : Step 1");
            try
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactCount : Step 2");
                // This call also replaces the list used by GetContactIDByIndex, so indexes taken
                // from an earlier count can point to different contacts afterwards.
                m_AllContacts = m_ActFramework.Contacts.GetContacts(null);
                out_Count = 0;

                out_Count = m_AllContacts.Count;
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactCount : Step 3 - m_AllContacts.count " + out_Count.ToString());
                return true;
            }
            catch (Exception ex)
            {
                out_Count = -1;
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV13.GetContactCount(Exception)" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Valid indexes run from 0 to Count-1 of the list filled by GetContactCount. Any other
        /// index returns false, with strID null and updatetime at DateTime's default.
        /// GetContactCount must have been called first, because m_AllContacts is read outside any
        /// try.
        /// </summary>
        public Boolean GetContactIDByIndex(int index, out String strID, out DateTime updatetime)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactIDByIndex : Step 1");
            updatetime = new DateTime();
            strID = null;
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactIDByIndex : Step 2");
            if (((index < m_AllContacts.Count) && (index >= 0)))
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactIDByIndex : Step 3");
                // GetContactByID later parses strID back into a Guid, so it must keep the text
                // form produced here.
                strID = m_AllContacts[index].ID.ToString();
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactIDByIndex : Step 4 - strID : " + strID);
                // The edit date is read through a field descriptor rather than a property. A
                // contact with no edit date yields DateTime's default, 0001-01-01.
                updatetime = FillFieldDate((Contact)m_AllContacts[index], "TBL_CONTACT.EDITDATE");

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactIDByIndex  Step 5 - ID:" + strID + @",Time:" + updatetime.ToString());
                return true;
            }
            else
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactIDByIndex : Step 6 - false");
                return false;
            }
            
        }

        /// <summary>
        /// Looks up the field descriptor by its TABLE.COLUMN name and returns its read-only flag;
        /// UpdateFieldValue performs the same check inline. The ref parameter is only read.
        /// </summary>
        private Boolean IsReadOnlyField(ref String FieldName)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.IsReadOnlyField : Step 1");
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.IsReadOnlyField : Step 2");
            ContactFieldDescriptor CFD = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.IsReadOnlyField : Step 3");
            return CFD.IsReadOnly;
        }

        /// <summary>
        /// Parsing strID as a Guid throws FormatException for text that is not a Guid, and every
        /// caller in this class calls it inside a try. A well-formed ID that matches no contact
        /// gives null.
        /// </summary>
        private Contact GetContactByID(String strID)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByID : Step 1");
            Guid[] IDs = { new Guid(strID) };
            ContactList contactList = m_ActFramework.Contacts.GetContactsByID(null, IDs);
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByID : Step 2");
            // Only the first entry of the returned list is used.
            if (contactList.Count < 1)
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByID : Step 3 - null");
                return null;
            }
            else
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByID : Step 4");
                return contactList[0];
            }
        }

        /// <summary>
        /// Shared read path for FillFieldString and FillFieldDate. The descriptor is looked up by
        /// name on every call and then asked for the contact's value, which may be null for an
        /// unset field.
        /// </summary>
        private Object RetrieveFieldValue(Contact CurrentContact, String FieldName)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.RetrieveFieldValue(object) : Step 1");
            var contactField = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.RetrieveFieldValue(object) : Step 2");
            return (Object)contactField.GetValue(CurrentContact);
        }

        /// <summary>
        /// Only suitable for fields whose value is a string. Null becomes an empty string, but a
        /// value of another type makes the cast throw InvalidCastException, which aborts the
        /// caller's whole read.
        /// </summary>
        private String FillFieldString(Contact CurrentContact, String FieldName)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.RetrieveFieldValue(string) : Step 1");
            string tmp;
            object temp = RetrieveFieldValue(CurrentContact, FieldName);
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.RetrieveFieldValue(string) : Step 2");
            tmp = (temp) == null ? String.Empty : (String)temp;
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.RetrieveFieldValue(string) : Step 3");
            return tmp;
        }

        /// <summary>
        /// Null becomes default(DateTime), 0001-01-01 00:00, which GetContactByCard treats as no
        /// birthday. A value that is not a date makes the unboxing cast throw.
        /// </summary>
        private DateTime FillFieldDate(Contact CurrentContact, String FieldName)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.RetrieveFieldValue(DateTime) : Step 1");
            DateTime tmp;
            var temp = RetrieveFieldValue(CurrentContact, FieldName);
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.RetrieveFieldValue(DateTime) : Step 2");
            tmp = (temp) == null ? default(DateTime) : (DateTime)temp;
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.RetrieveFieldValue(DateTime) : Step 3");
            return tmp;
        }

        /// <summary>
        /// Copies one Act contact into rCard section by section, editing the card in place. It
        /// returns false when rCard is null, the contact is not found, or any step throws. Because
        /// fields are written as the method goes, a throw part-way leaves rCard partly updated.
        /// IsKeepCategoryInfo chooses between adding the contact's group names as categories and
        /// clearing the card's categories.
        /// </summary>
        public Boolean GetContactByCard(String strID, ref WSCard rCard, Boolean IsKeepCategoryInfo)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 1");
            if (rCard == null) return false;
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 2");
            Contact CurrentContact = null;
            try
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 3");
                CurrentContact = GetContactByID(strID);
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 4");
                if (CurrentContact == null) return false;
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 5");
                // Only slot 0 of the name and organization lists is read or written. An empty list
                // first gets one blank entry so that index 0 exists.
                if (rCard.Name.Count == 0) rCard.Name.AddEmpty();
                rCard.Name[0].FirstName = FillFieldString(CurrentContact, "TBL_CONTACT.FIRSTNAME");
                rCard.Name[0].MiddleName = FillFieldString(CurrentContact, "TBL_CONTACT.MIDDLENAME");
                rCard.Name[0].LastName = FillFieldString(CurrentContact, "TBL_CONTACT.LASTNAME");

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 6");
                if (rCard.Organization.Count == 0)
                {
                    rCard.Organization.AddEmpty();
                }
                // Company comes from the Contact property, unlike the other fields, which go
                // through descriptor lookups.
                rCard.Organization[0].Company = CurrentContact.Company;
                rCard.Organization[0].Department = FillFieldString(CurrentContact, "TBL_CONTACT.DEPARTMENT");
                rCard.Organization[0].Position = FillFieldString(CurrentContact, "TBL_CONTACT.JOBTITLE");
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 7 - rCard.Organization[0].Company" + rCard.Organization[0].Company);

                // Each Act phone field feeds one card phone slot, and an empty Act field is passed
                // on as an empty string.
                rCard.SetFieldString(WCFieldID.Office_TEL1, FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_PHONE"));
                rCard.SetFieldString(WCFieldID.Home_TEL1, FillFieldString(CurrentContact, "TBL_CONTACT.HOME_PHONE"));
                rCard.SetFieldString(WCFieldID.Mobile1, FillFieldString(CurrentContact, "TBL_CONTACT.MOBILE_PHONE"));
                rCard.SetFieldString(WCFieldID.Office_FAX1, FillFieldString(CurrentContact, "TBL_CONTACT.FAX_PHONE"));
                rCard.SetFieldString(WCFieldID.Pager1, FillFieldString(CurrentContact, "TBL_CONTACT.PAGER_PHONE"));
                rCard.SetFieldString(WCFieldID.Other_TEL1, FillFieldString(CurrentContact, "TBL_CONTACT.ALTERNATE_PHONE"));

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 8");

                //for Address
                WSField CurrField = null;
                // GetField may return null for a card with no business address, so a new field is
                // built. It becomes part of the card only through SetField below, after its
                // address info is filled.
                CurrField = rCard.GetField(WCFieldID.Office_Address1);
                if (CurrField == null)
                {
                    CurrField = new WSField(WCFieldID.Office_Address1);
                }
                // When the field has no address info object, the card's address is left unchanged.
                // The character set is taken from the product's current UI language each time.
                if (CurrField.GetBinInfo() != null)
                {
                    CurrField.GetBinInfo().RegCharSet = WSKernel.UICharsetToRegCharset(WSSystem.GetSystem().GetProduct().UILanguage);

                    CurrField.GetBinInfo().country = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME");
                    CurrField.GetBinInfo().city = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_CITY");
                    CurrField.GetBinInfo().state = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_STATE");
                    CurrField.GetBinInfo().zip = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_POSTALCODE");
                    CurrField.GetBinInfo().Street = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_LINE1");
                    // CheckAddrFmt runs after all five parts are set, so it works on the complete
                    // address before the field is stored.
                    CurrField.GetBinInfo().CheckAddrFmt();
                    rCard.SetField(ref CurrField);
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 9");
                // The home address follows the same steps as the business address, using the
                // HOME_* columns.
                CurrField = rCard.GetField(WCFieldID.Home_Address1);
                if (CurrField == null)
                {
                    CurrField = new WSField(WCFieldID.Home_Address1);
                }
                if (CurrField.GetBinInfo() != null)
                {
                    CurrField.GetBinInfo().RegCharSet = WSKernel.UICharsetToRegCharset(WSSystem.GetSystem().GetProduct().UILanguage);

                    CurrField.GetBinInfo().country = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_COUNTRYNAME");
                    CurrField.GetBinInfo().city = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_CITY");
                    CurrField.GetBinInfo().state = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_STATE");
                    CurrField.GetBinInfo().zip = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_POSTALCODE");
                    CurrField.GetBinInfo().Street = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_LINE1");
                    CurrField.GetBinInfo().CheckAddrFmt();
                    rCard.SetField(ref CurrField);
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 10");
                rCard.SetFieldString(WCFieldID.Office_Email1, FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_EMAIL"));
                rCard.SetFieldString(WCFieldID.Home_Email1, FillFieldString(CurrentContact, "TBL_CONTACT.PERSONAL_EMAIL"));
                rCard.SetFieldString(WCFieldID.Office_Web1, FillFieldString(CurrentContact, "TBL_CONTACT.CONTACTWEBADDRESS"));
                rCard.SetFieldString(WCFieldID.Skype1, FillFieldString(CurrentContact, "TBL_CONTACT.INSTANTMSGID"));

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 11");
                DateTime tmpDate = FillFieldDate(CurrentContact, "TBL_CONTACT.BIRTHDATE");
                // Act dates in year 4000 or later, or exactly 0001-01-01 (what FillFieldDate
                // returns for an empty field), count as no birthday, and the card field is
                // removed. For example, 1985-03-12 is stored, while 4712-01-01 or an unset date
                // removes the field.
                if ((tmpDate.Year >= 4000) || ((tmpDate.Year == 1) && (tmpDate.Month == 1) && (tmpDate.Day == 1)))
                {
                    rCard.RemoveFieldByFieldID(WCFieldID.Birthday);
                }
                else
                {
                    // An existing Birthday field is updated in place; otherwise a new one is
                    // created and added to the card.
                    CurrField = rCard.GetField(WCFieldID.Birthday);
                    if (CurrField != null)
                    {
                        CurrField.SetValue(tmpDate);
                    }
                    else
                    {
                        CurrField = new WSField(WCFieldID.Birthday);
                        CurrField.SetValue(tmpDate);
                        rCard.SetField(ref CurrField);
                    }
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 12");
                // USER1 to USER10 map one to one onto the ten custom content slots.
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

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 13");
                //精簡Note
                GetSystem().WriteLog("WMSync", LOG_LEVEL.INFO, "ActImp.GetContactByCard :GetNotes");
                // The same note list is used twice below, once for note text and once for image
                // attachments. Notes are stored as RTF, so each one is loaded into the RichTextBox
                // to get its plain text before its tag is checked.
                NoteList notes = m_ActFramework.Notes.GetNotes(null, CurrentContact);
                using RichTextBox NoteRichTextBox = new RichTextBox();
                String NoteString = "";
                // The text of every note whose plain text begins with [WorldCard_Note] is
                // concatenated in list order with no separator. Other notes and empty notes are
                // ignored.
                for (int I = 0; I < notes.Count; I++)
                {
                    if (!String.IsNullOrEmpty(notes[I].NoteText))
                    {
                        NoteRichTextBox.Rtf = notes[I].NoteText;
                        if ((NoteRichTextBox.Text.IndexOf(@"[WorldCard_Note]", StringComparison.OrdinalIgnoreCase) == 0))
                        {
                            // Substring(16) removes exactly the 16 characters of the tag. For
                            // example, a note reading [WorldCard_Note]Met at expo contributes Met
                            // at expo.
                            String noteText = NoteRichTextBox.Text.Substring(16);
                            NoteString = NoteString + noteText;
                        }
                    }
                } // for I
                // With no tagged notes, the card's note is set to an empty string.
                rCard.SetFieldString(WCFieldID.Note, NoteString);

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 14");
                //Transfer Images
                Boolean Front_Updated = false;
                Boolean Back_Updated = false;
                Boolean Logo_Updated = false;
                Boolean rtn_Update = false;
                // Image notes are read only once a database has been signed in; otherwise all
                // three images take the empty-path branch below.
                if (!String.IsNullOrEmpty(m_DBPath))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 15");
                    string DBTmpStr = "";
                    string TmpStr = "";
                    string PicTmpStr = "";
                    // Takes the folder part of the database path; for example,
                    // C:\Data\Contacts.pad gives C:\Data. A path without a backslash makes
                    // LastIndexOf return -1, Substring throws, and the whole method returns false.
                    DBTmpStr = m_DBPath.Substring(0, m_DBPath.LastIndexOf(@"\", StringComparison.OrdinalIgnoreCase));
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 16 - DBTmpStr : " + DBTmpStr);

                    for (int NoteAttImage = 0; NoteAttImage < notes.Count; NoteAttImage++)
                    {
                        // Only notes that have both an attachment and text are considered. The tag
                        // at the very start of the plain text decides which image slot the
                        // attachment fills.
                        if ((notes[NoteAttImage].HasAttachment) && (!String.IsNullOrEmpty(notes[NoteAttImage].NoteText)))
                        {
                            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 17 - NoteAttImage has Attachment");

                            NoteRichTextBox.Rtf = notes[NoteAttImage].NoteText;
                            if (NoteRichTextBox.Text.IndexOf((@"[WorldCard_Logo]"), StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 18 - WorldCard_Logo");
                                Attachment NoteAttachment = notes[NoteAttImage].Attachment;
                                // string.Compare is case-sensitive here, so only an extension of
                                // exactly .jpg is accepted; .JPG or .jpeg attachments are skipped.
                                if (string.Compare(NoteAttachment.FileExtension, @".jpg") == 0)
                                {
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 19 - WorldCard_Logo");
                                    TmpStr = NoteAttachment.FileName.Substring(2);             //將.\移除
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 20 - WorldCard_Logo TmpStr : " + TmpStr);

                                    int idx = TmpStr.IndexOf(@"\", StringComparison.OrdinalIgnoreCase);  //由開始尋找\的index, 因為ID就是第一個\之前的字串。
                                    PicTmpStr = TmpStr.Substring(idx);                          //去除ACTID, 剩下實值檔名。
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 21 - WorldCard_Logo PicTmpStr : " + PicTmpStr);

                                    // The attachment's FileName, not the trimmed PicTmpStr, is
                                    // what goes to UpdateImage. If no backslash follows the first
                                    // two characters, IndexOf gives -1 and Substring throws before
                                    // this call, ending the read with false. If there are several
                                    // logo notes, each calls UpdateImage, and the flag stays true
                                    // once any call succeeds.
                                    rtn_Update = rCard.UpdateImage(NoteAttachment.FileName, WSCard.CardImageType.CIT_LOGO);
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 22 - update logo rtn : " + rtn_Update.ToString());
                                    if (rtn_Update)
                                    {
                                        Logo_Updated = true;
                                    }
                                } // NoteAttachment.FileExtension is .jpg

                            } //notes[NoteAttImage].NoteText is [WorldCard_Logo]
                            else if (NoteRichTextBox.Text.IndexOf((@"[WorldCard_FrontImage]"), StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 23 - WorldCard_FrontImage ");
                                // The front image follows the same steps as the logo, setting
                                // Front_Updated only when UpdateImage reports success.
                                Attachment NoteAttachment = notes[NoteAttImage].Attachment;
                                if (string.Compare(NoteAttachment.FileExtension, @".jpg") == 0)
                                {
                                    TmpStr = NoteAttachment.FileName.Substring(2);             //將.\移除
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 24 - TmpStr : " + TmpStr);

                                    int idx = TmpStr.IndexOf(@"\", StringComparison.OrdinalIgnoreCase);  //由開始尋找\的index, 因為ID就是第一個\之前的字串。
                                    PicTmpStr = TmpStr.Substring(idx);                          //去除ACTID, 剩下實值檔名。
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 25 - PicTmpStr : " + PicTmpStr);

                                    rtn_Update = rCard.UpdateImage(NoteAttachment.FileName, WSCard.CardImageType.CIT_FRONT);
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 26 - update FrontImage rtn : " + rtn_Update.ToString());
                                    if (rtn_Update)
                                    {
                                        Front_Updated = true;
                                    }

                                } //NoteAttachment.FileExtension is .jpg

                            } // notes[NoteAttImage].NoteText is [WorldCard_FrontImage]
                            else if (NoteRichTextBox.Text.IndexOf((@"[WorldCard_BackImage]"), StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 27 - WorldCard_BackImage ");
                                // The back image follows the same steps, with CIT_BACK and
                                // Back_Updated.
                                Attachment NoteAttachment = notes[NoteAttImage].Attachment;
                                if (string.Compare(NoteAttachment.FileExtension, @".jpg") == 0)
                                {
                                    TmpStr = NoteAttachment.FileName.Substring(2);             //將.\移除
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 28 - TmpStr : " + TmpStr);

                                    int idx = TmpStr.IndexOf(@"\", StringComparison.OrdinalIgnoreCase);  //由開始尋找\的index, 因為ID就是第一個\之前的字串。
                                    PicTmpStr = TmpStr.Substring(idx);                          //去除ACTID, 剩下實值檔名。
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 29 - PicTmpStr : " + PicTmpStr);

                                    rtn_Update = rCard.UpdateImage(NoteAttachment.FileName, WSCard.CardImageType.CIT_BACK);
                                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 30 - update BackImage rtn : " + rtn_Update.ToString());
                                    if (rtn_Update)
                                    {
                                        Back_Updated = true;
                                    }

                                } //NoteAttachment.FileExtension is .jpg
                            } // notes[NoteAttImage].NoteText is [WorldCard_BackImage]
                        }
                    }
                }

                // Each slot that no note filled successfully is passed an empty path to
                // UpdateImage. This includes all three slots when the image loop was skipped.
                if (!Front_Updated)
                {
                    rtn_Update = rCard.UpdateImage("", WSCard.CardImageType.CIT_FRONT);
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 31 - update FrontPic to card, rtn : " + rtn_Update.ToString());
                }
                if (!Back_Updated)
                {
                    rtn_Update = rCard.UpdateImage("", WSCard.CardImageType.CIT_BACK);
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 32 - update BackPic to card, rtn : " + rtn_Update.ToString());
                }
                if (!Logo_Updated)
                {
                    rtn_Update = rCard.UpdateImage("", WSCard.CardImageType.CIT_LOGO);
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 33 - update Logo to card, rtn : " + rtn_Update.ToString());
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 34");
                //  Category
                if (IsKeepCategoryInfo)
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 35 , IsKeepCategoryInfo = true");
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 36 , Get CategoryInfo");
                    // The groups the contact belongs to statically are fetched sorted ascending by
                    // FULLNAME. Every non-empty group name is added as a category with no ID, and
                    // existing card categories are not cleared first.
                    SortCriteria[] scCompanyNameCriteria;
                    ContactFieldDescriptor CompanyNameField = m_ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.FULLNAME", true);
                    scCompanyNameCriteria = new SortCriteria[1] { new SortCriteria(CompanyNameField, System.ComponentModel.ListSortDirection.Ascending) };
                    GroupList groupList = m_ActFramework.Groups.GetGroupsByStaticContact(CurrentContact, scCompanyNameCriteria);
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 37 , GetGroupsByStaticContact");
                    for (int I = 0; I < groupList.Count; I++)
                    {
                        if (!String.IsNullOrEmpty(groupList[I].Name))
                        {
                            rCard.Category.AddCate(null, groupList[I].Name);
                        }
                    }
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 38");
                }
                else
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 39");
                    // Without IsKeepCategoryInfo, every category on the card is removed, so the
                    // card carries no category information from this read.
                    rCard.Category.RemoveAll();

                }
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.GetContactByCard : Step 40");
                return true;
            }
            catch (Exception ex)
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV13.GetContactByCard(Exception) : " + ex.Message);

                return false;
            }
        }


        /// <summary>
        /// Writes one field and saves the contact straight away. Null values leave the field
        /// untouched, and read-only fields are skipped without error. Otherwise the value is cast
        /// to the type named by type, passed to SetValue, and saved by Update. Because each call
        /// saves, a failure later in SetContactByCard leaves the fields already written stored in
        /// Act.
        /// </summary>
        private void UpdateFieldValue(ref Contact CurrentContact, String FieldName, Object FieldValue, FieldType type)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.UpdateFieldValue : Step 1");
            // Only null skips the field. An empty string is not null, so it does overwrite the Act
            // value with empty text.
            if (FieldValue == null) return;
            if ((type == FieldType.DateTime) && ((DateTime)FieldValue == default(DateTime))) FieldValue = null; // a default date is no date: the field is cleared
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.UpdateFieldValue : Step 2");
            ContactFieldDescriptor FieldDesc = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.UpdateFieldValue : Step 3");
            if (!FieldDesc.IsReadOnly)
            {
                // Each cast must match the runtime type of FieldValue; for example, passing an int
                // with FieldType.String throws InvalidCastException. DateTime is cast to a
                // nullable so that the null from the default-date rule reaches SetValue and clears
                // the field. The default case passes the object through uncast.
                switch (type)
                {
                    case FieldType.Boolean:
                        FieldDesc.SetValue(CurrentContact, (bool)FieldValue);
                        break;
                    case FieldType.DateTime:
                        FieldDesc.SetValue(CurrentContact, (DateTime?)FieldValue);
                        break;
                    case FieldType.Int32:
                        FieldDesc.SetValue(CurrentContact, (int)FieldValue);
                        break;
                    case FieldType.String:
                        FieldDesc.SetValue(CurrentContact, (String)FieldValue);
                        break;
                    default:
                        FieldDesc.SetValue(CurrentContact, FieldValue);
                        break;
                }
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.UpdateFieldValue : Step 4");
                // Update commits this single change, so SetContactByCard causes up to one save per
                // field it writes.
                CurrentContact.Update();
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.UpdateFieldValue : Step 5");
            }
        }

        /// <summary>
        /// Writes rCard into the existing Act contact strID: scalar fields, the card note,
        /// optionally the three images, and categories as groups. It then returns the contact's
        /// last-modified time in UpdateTime. When the contact is not found it returns false without
        /// touching ErrorMsg. Any exception instead appends a localized entry to ErrorMsg, naming
        /// the card and the section label last set in FieldErrMsg, and returns false.
        /// </summary>
        public Boolean SetContactByCard(String strID, WSCard rCard, ref DateTime UpdateTime, Boolean IsKeepImg, ref String ErrorMsg)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 1");
            string FieldErrMsg = "";
            try
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 2");
                Contact CurrentContact = GetContactByID(strID);
                if (CurrentContact == null) return false;
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 3");
                //Name
                string NewValue = "";
                // The three name parts are joined with single spaces and written to FULLNAME, and
                // an empty middle name still adds its spaces. For example, Ann, an empty middle
                // name and Lee give "Ann  Lee" with two spaces.
                if (rCard.Name.Count > 0)
                {
                    FieldErrMsg = "[Name]";
                    NewValue = rCard.Name[0].FirstName + " " + rCard.Name[0].MiddleName + " " + rCard.Name[0].LastName;
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.FULLNAME", NewValue, FieldType.String);
                }

                // Only the first organization entry is written. Empty strings clear the Act
                // fields, while a null value leaves them as they are.
                if (rCard.Organization.Count > 0)
                {
                    FieldErrMsg = "[Organization]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.COMPANYNAME", rCard.Organization[0].Company, FieldType.String);
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.DEPARTMENT", rCard.Organization[0].Department, FieldType.String);
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.JOBTITLE", rCard.Organization[0].Position, FieldType.String);
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 4");
                //TEL
                String ContactFieldStr;
                ContactFieldStr = rCard.GetFieldString(WCFieldID.Office_TEL1);
                FieldErrMsg = "[Office_TEL1]";
                // This rule applies to all six numbers. An empty card slot normally clears the Act
                // field, but when the card's phone list is full, the empty slot is skipped and Act
                // keeps its value. A non-empty value is written unless the Act field is read-only.
                if (rCard.Phone.IsFull && (String.IsNullOrEmpty(ContactFieldStr)))
                {
                    //很怪異跳出Phone2欄位無讀取權限,為避免error msg造成model在client crash改為skip掉ContactFieldStr為Empty的動作。
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 5 , Phone is full && Office_TEL1 is not exist");
                }
                else
                {
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_PHONE", ContactFieldStr, FieldType.String);
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 6");
                ContactFieldStr = rCard.GetFieldString(WCFieldID.Home_TEL1);
                FieldErrMsg = "[Home_TEL1]";
                if (rCard.Phone.IsFull && (String.IsNullOrEmpty(ContactFieldStr)))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 7 , Phone is full && Home_TEL1 is not exist");
                }
                else
                {
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_PHONE", ContactFieldStr, FieldType.String);
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 8");
                ContactFieldStr = rCard.GetFieldString(WCFieldID.Mobile1);
                FieldErrMsg = "[Mobile1]";
                if (rCard.Phone.IsFull && (String.IsNullOrEmpty(ContactFieldStr)))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 9 , Phone is full && Mobile1 is not exist");
                }
                else
                {
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.MOBILE_PHONE", ContactFieldStr, FieldType.String);
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 10");
                FieldErrMsg = "[Office_FAX1]";
                ContactFieldStr = rCard.GetFieldString(WCFieldID.Office_FAX1);
                if (rCard.Phone.IsFull && (String.IsNullOrEmpty(ContactFieldStr)))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 11 , Phone is full && Mobile1 is not exist");
                }
                else
                {
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.FAX_PHONE", ContactFieldStr, FieldType.String);
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 12");
                ContactFieldStr = rCard.GetFieldString(WCFieldID.Pager1);
                FieldErrMsg = "[Pager1]";
                if (rCard.Phone.IsFull && (String.IsNullOrEmpty(ContactFieldStr)))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 13 , Phone is full && Mobile1 is not exist");
                }
                else
                {
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.PAGER_PHONE", ContactFieldStr, FieldType.String);
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 14");
                ContactFieldStr = rCard.GetFieldString(WCFieldID.Other_TEL1);
                FieldErrMsg = "[Other_TEL1]";
                if (rCard.Phone.IsFull && (String.IsNullOrEmpty(ContactFieldStr)))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 15 , Phone is full && Other_TEL1 is not exist");
                }
                else
                {
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.ALTERNATE_PHONE", ContactFieldStr, FieldType.String);
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 16");
                // When the card's address list is full and has no business address, the Act
                // address is left alone. Otherwise, an address with address info is copied part by
                // part, and a missing address, or one without info, clears all five business
                // columns.
                WSField CurrentField = rCard.Field(WCFieldID.Office_Address1);
                FieldErrMsg = "[Office_Address1]";
                if (rCard.Address.IsFull && (CurrentField == null))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 17 , Address1 is full&& Office_Address1 is not exist");
                }
                else
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 18");
                    if ((CurrentField != null) && (CurrentField.GetBinInfo() != null))
                    {
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME", CurrentField.GetBinInfo().country, FieldType.String);
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_CITY", CurrentField.GetBinInfo().city, FieldType.String);
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_STATE", CurrentField.GetBinInfo().state, FieldType.String);
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_POSTALCODE", CurrentField.GetBinInfo().zip, FieldType.String);
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 19");
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_LINE1", CurrentField.GetBinInfo().Street, FieldType.String);
                    }
                    else
                    {
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME", "", FieldType.String);
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_CITY", "", FieldType.String);
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_STATE", "", FieldType.String);
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_POSTALCODE", "", FieldType.String);
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_LINE1", "", FieldType.String);
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 20");
                    }
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 21");
                // The home address follows the same rule, using the HOME_* columns.
                CurrentField = rCard.Field(WCFieldID.Home_Address1);
                FieldErrMsg = "[Home_Address1]";
                if (rCard.Address.IsFull && (CurrentField == null))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 22 , Address1 is full&& Home_Address1 is not exist");
                }
                else
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 23");
                    if ((CurrentField != null) && (CurrentField.GetBinInfo() != null))
                    {
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_COUNTRYNAME", CurrentField.GetBinInfo().country, FieldType.String);
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_CITY", CurrentField.GetBinInfo().city, FieldType.String);
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_STATE", CurrentField.GetBinInfo().state, FieldType.String);
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_POSTALCODE", CurrentField.GetBinInfo().zip, FieldType.String);
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_LINE1", CurrentField.GetBinInfo().Street, FieldType.String);
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 24");
                    }
                    else
                    {
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_COUNTRYNAME", "", FieldType.String);
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_CITY", "", FieldType.String);
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_STATE", "", FieldType.String);
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_POSTALCODE", "", FieldType.String);
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_LINE1", "", FieldType.String);
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 25");
                    }
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 26");
                // Email, web and instant-message IDs use the same full-list rule as the phones,
                // each checking its own list: EMail, Web or Ims.
                ContactFieldStr = rCard.GetFieldString(WCFieldID.Office_Email1);
                FieldErrMsg = "[Office_Email1]";
                if (rCard.EMail.IsFull && (String.IsNullOrEmpty(ContactFieldStr)))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 27 , Email is full && Office_Email1 is not exist");
                }
                else
                {
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_EMAIL", ContactFieldStr, FieldType.String);
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 28");
                ContactFieldStr = rCard.GetFieldString(WCFieldID.Home_Email1);
                FieldErrMsg = "[Home_Email1]";
                if (rCard.EMail.IsFull && (String.IsNullOrEmpty(ContactFieldStr)))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 29 , EMail is full && Home_Email1 is not exist");
                }
                else
                {
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.PERSONAL_EMAIL", ContactFieldStr, FieldType.String);
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 30");
                ContactFieldStr = rCard.GetFieldString(WCFieldID.Office_Web1);
                FieldErrMsg = "[Office_Web1]";
                if (rCard.Web.IsFull && (String.IsNullOrEmpty(ContactFieldStr)))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 31 , Web is full && Office_Web1 is not exist");
                }
                else
                {
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.CONTACTWEBADDRESS", ContactFieldStr, FieldType.String);
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 32");
                ContactFieldStr = rCard.GetFieldString(WCFieldID.Skype1);
                FieldErrMsg = "[Skype1]";
                if (rCard.Ims.IsFull && (String.IsNullOrEmpty(ContactFieldStr)))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 33 , Im is full && Skype1 is not exist");
                }
                else
                {
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.INSTANTMSGID", ContactFieldStr, FieldType.String);
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 34");
                // The birthday is skipped when the card's date list is full and has no birthday,
                // and written when present. Otherwise it is cleared by sending 0001/01/01.
                CurrentField = rCard.GetField(WCFieldID.Birthday);
                FieldErrMsg = "[Birthday]";
                if (rCard.Date.IsFull && (CurrentField == null))
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 35 , Date is full && Birthday1 is not exist");
                }
                else
                {
                    if (CurrentField != null)
                    {
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BIRTHDATE", CurrentField.ToDateTimeValue(), FieldType.DateTime);
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 36");
                    }
                    else
                    {
                        String tmpDateStr = "0001/01/01"; // 若箱子沒有Birthday, 則設定成0001-01-01
                        // When that text parses to 0001-01-01 00:00, it equals default(DateTime),
                        // so UpdateFieldValue turns it into null. The Act birthday is then cleared
                        // rather than set to year 1.
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BIRTHDATE", Convert.ToDateTime(tmpDateStr), FieldType.DateTime);
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 37");
                    }
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 38");
                // Each custom slot sets FieldErrMsg before its write, so a failure names the slot.
                // These ten are written whatever the state of the card's lists, and a non-null
                // empty value clears the Act field.
                FieldErrMsg = "[User_Custom_Content1]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER1", rCard.GetFieldString(WCFieldID.User_Custom_Content1), FieldType.String);
                FieldErrMsg = "[User_Custom_Content2]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER2", rCard.GetFieldString(WCFieldID.User_Custom_Content2), FieldType.String);
                FieldErrMsg = "[User_Custom_Content3]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER3", rCard.GetFieldString(WCFieldID.User_Custom_Content3), FieldType.String);
                FieldErrMsg = "[User_Custom_Content4]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER4", rCard.GetFieldString(WCFieldID.User_Custom_Content4), FieldType.String);
                FieldErrMsg = "[User_Custom_Content5]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER5", rCard.GetFieldString(WCFieldID.User_Custom_Content5), FieldType.String);
                FieldErrMsg = "[User_Custom_Content6]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER6", rCard.GetFieldString(WCFieldID.User_Custom_Content6), FieldType.String);
                FieldErrMsg = "[User_Custom_Content7]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER7", rCard.GetFieldString(WCFieldID.User_Custom_Content7), FieldType.String);
                FieldErrMsg = "[User_Custom_Content8]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER8", rCard.GetFieldString(WCFieldID.User_Custom_Content8), FieldType.String);
                FieldErrMsg = "[User_Custom_Content9]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER9", rCard.GetFieldString(WCFieldID.User_Custom_Content9), FieldType.String);
                FieldErrMsg = "[User_Custom_Content10]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER10", rCard.GetFieldString(WCFieldID.User_Custom_Content10), FieldType.String);

                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER10", rCard.GetFieldString(WCFieldID.User_Custom_Content10), FieldType.String);

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 39");
                //精簡Note
                //Not need criteria in V12, in V13, need set NoteSortCriteria(null) or else will have system exception
                NoteList notes = m_ActFramework.Notes.GetNotes(null, CurrentContact);
                using RichTextBox NoteRichTextBox = new RichTextBox();
                //Delete WorldCard_Note
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 40");
                // Every existing note whose plain text begins with [WorldCard_Note] is deleted, so
                // the card's note can be written back as one fresh note. Notes without that tag
                // are left alone.
                for (int I = 0; I < notes.Count; I++)
                {
                    if (!String.IsNullOrEmpty(notes[I].NoteText))
                    {
                        NoteRichTextBox.Rtf = notes[I].NoteText;
                        if (NoteRichTextBox.Text.IndexOf(@"[WorldCard_Note]", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            m_ActFramework.Notes.DeleteNote(notes[I]);
                        }
                        else
                        {
                            //Ignore other Notes
                        }//End if [WorldCard_Note]
                    }
                    else
                    {
                        //Ignore empty Notes
                    }//End if has Note top line
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 41");
                //add WorldCard Note by referncing ACT! UI to set note status.
                NoteType noteType = new NoteType(SystemNoteType.General);
                // One timestamp is shared by the text note and the image notes created in this
                // call.
                DateTime _now = DateTime.Now;
                FieldErrMsg = "[Note]";
                // No note is created for an empty card note, so clearing the card's note removes
                // the tagged notes from Act. Setting Text and then reading Rtf converts the tagged
                // plain text to RTF, the form GetContactByCard parses.
                if (!String.IsNullOrEmpty(rCard.GetFieldString(WCFieldID.Note)))
                {
                    NoteRichTextBox.Text = @"[WorldCard_Note]" + rCard.GetFieldString(WCFieldID.Note);
                    Note Latest_Note = m_ActFramework.Notes.CreateNote(noteType, NoteRichTextBox.Rtf, _now, false, CurrentContact);
                    Latest_Note.Update();
                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 42");
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 43");

                // Image notes are replaced only when IsKeepImg is true. Otherwise, existing Logo,
                // FrontImage and BackImage notes stay as they are and no new ones are made.
                if (IsKeepImg)
                {
                    //To avoid append duplicate Images at App, we need deleteNote(notes[i])
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 44 - IsKeepImg == true");
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 45 - Notes.Count" + notes.Count.ToString());
                    // All notes carrying any of the three image tags are deleted before new ones
                    // are created, so after the call there is at most one note per tag. The list
                    // is the one fetched before the deletions above, so entries for already
                    // deleted WorldCard_Note notes only reach the final else and are skipped.
                    for (int I = 0; I < notes.Count; I++)
                    {
                        if (!String.IsNullOrEmpty(notes[I].NoteText))
                        {
                            NoteRichTextBox.Rtf = notes[I].NoteText;
                            if (NoteRichTextBox.Text.IndexOf((@"[WorldCard_Logo]"), StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                m_ActFramework.Notes.DeleteNote(notes[I]);
                                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 46 - DeleteNoteWorldCard_Logo");
                            }
                            else if (NoteRichTextBox.Text.IndexOf((@"[WorldCard_FrontImage]"), StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                m_ActFramework.Notes.DeleteNote(notes[I]);
                                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 47 - DeleteNoteWorldCard_FrontImage");
                                continue;
                            }
                            else if (NoteRichTextBox.Text.IndexOf((@"[WorldCard_BackImage]"), StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                m_ActFramework.Notes.DeleteNote(notes[I]);
                                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 48 - DeleteNoteWorldCard_BackImage");
                                continue;
                            } //End if [WorldCard_Logo]
                            else
                            {
                                continue;
                            }//End if [WorldCard_Logo]or...
                        }
                        else
                        {
                            //Ignore empty Notes
                        }//End if has Note top line
                    }

                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 49");
                    // Each image note is created only when its source file exists on disk. A
                    // missing or empty path yields no note for that slot, so the slot stays
                    // without one after the deletions above. Each attachment gets a fixed display
                    // name per slot.
                    if (File.Exists(rCard.Logo))
                    {
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 50 - WorldCard_Logo");
                        NoteRichTextBox.Text = @"[WorldCard_Logo]";
                        Note Latest_Note = m_ActFramework.Notes.CreateNote(noteType, NoteRichTextBox.Rtf, _now, false, CurrentContact);
                        Latest_Note.Attachment = m_ActFramework.SupplementalFileManager.CreateAttachment(AttachmentMate.Note, rCard.Logo, "0", false);
                        Latest_Note.Attachment.DisplayName = "WorldCard_Logo.jpg";
                        Latest_Note.Update();
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 51 - WorldCard_Logo");
                    }

                    if (File.Exists(rCard.Front_Pic))
                    {
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 52 - WorldCard_FrontImage");
                        NoteRichTextBox.Text = @"[WorldCard_FrontImage]";
                        Note Latest_Note = m_ActFramework.Notes.CreateNote(noteType, NoteRichTextBox.Rtf, _now, false, CurrentContact);
                        Latest_Note.Attachment = m_ActFramework.SupplementalFileManager.CreateAttachment(AttachmentMate.Note, rCard.Front_Pic, "0", false);
                        Latest_Note.Attachment.DisplayName = "WorldCard_FrontImage.jpg";
                        Latest_Note.Update();
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 53 - WorldCard_FrontImage");
                    }

                    if (File.Exists(rCard.Back_Pic))
                    {
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 54 - WorldCard_BackImage");
                        NoteRichTextBox.Text = @"[WorldCard_BackImage]";
                        Note Latest_Note = m_ActFramework.Notes.CreateNote(noteType, NoteRichTextBox.Rtf, _now, false, CurrentContact);
                        Latest_Note.Attachment = m_ActFramework.SupplementalFileManager.CreateAttachment(AttachmentMate.Note, rCard.Back_Pic, "0", false);
                        Latest_Note.Attachment.DisplayName = "WorldCard_BackImage.jpg";
                        Latest_Note.Update();
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 55 - WorldCard_BackImage");
                    } //End of File.Exists

                }

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 56");
                // Categories are only added as group membership. This code never removes the
                // contact from a group, so removing a category on the card leaves the Act group
                // membership in place.
                if (rCard.Category.Count > 0)
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 57 - rCard.Category.Count > 0");
                    // The contact is wrapped in a one-item list because the group membership calls
                    // take lists. All groups are fetched once and reused for every category.
                    ContactList contactList = m_ActFramework.Contacts.GetContactAsContactList(CurrentContact);
                    SortCriteria[] scCompanyNameCriteria;
                    ContactFieldDescriptor CompanyNameField = m_ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.FULLNAME", true);
                    scCompanyNameCriteria = new SortCriteria[1] { new SortCriteria(CompanyNameField, System.ComponentModel.ListSortDirection.Ascending) };
                    GroupList groupList = m_ActFramework.Groups.GetGroups(scCompanyNameCriteria);

                    bool found = false;
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 58");
                    // In single-layer multi-category mode, a category maps to a group of the same
                    // name. The else branch maps each category to the name of its root category in
                    // the project's category tree.
                    if (GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate)
                    {
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 59 - UTM_SLayerMCate");
                        for (int i = 0; i < rCard.Category.Count; i++)
                        {
                            // Unfiled categories are skipped. Every group whose name equals the
                            // category name gets the contact appended and saved, and only when
                            // none matches is a new group created with that name and the contact.
                            // found is reset after each category, so a match for one category does
                            // not prevent a new group for the next.
                            if (WCSQLDB.WCSpecCategory.IsUnFiled(rCard.Category[i].ID)) continue;
                            for (int j = 0; j < groupList.Count; j++)
                            {
                                if (rCard.Category[i].Name.CompareTo(groupList[j].Name) == 0)
                                {
                                    found = true;
                                    groupList[j].AppendStaticContacts(contactList);
                                    groupList[j].Update();
                                }
                            } //End for groupList[j]
                            if (!found)
                            {
                                Group group = m_ActFramework.Groups.CreateGroup();
                                group.Name = rCard.Category[i].Name;
                                group.SetStaticContacts(contactList);
                                group.Update();
                            }
                            found = false;
                        }
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 59");
                    }
                    else // (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_MLayerSCate)
                    {
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 60 - UTM_MLayerSCate");
                        //Get Category Tree
                        WCSQLDB.WCTreeView DBTree = null;
                        // If the tree cannot be loaded, DBTree stays null and no groups are
                        // touched for any category.
                        WSSystem.GetSystem().GetDB().GetDBTree(WSSystem.GetSystem().GetCurrProject().DBID, (int)WSSystem.GetSystem().GetDefaultLabel(), out DBTree);
                        if (DBTree != null)
                        {
                            for (int i = 0; i < rCard.Category.Count; i++)
                            {
                                if (WCSQLDB.WCSpecCategory.IsUnFiled(rCard.Category[i].ID)) continue;
                                for (int j = 0; j < groupList.Count; j++)
                                {
                                    // Several subcategories under the same root all map to that
                                    // root's group, so the contact is appended to it once for each
                                    // such category.
                                    if (DBTree.GetRootCategoryName(rCard.Category[i].ID).CompareTo(groupList[j].Name) == 0)
                                    {
                                        found = true;
                                        groupList[j].AppendStaticContacts(contactList);
                                        groupList[j].Update();
                                    }
                                } //End for groupList[j]
                                if (!found)
                                {
                                    Group group = m_ActFramework.Groups.CreateGroup();
                                    group.Name = DBTree.GetRootCategoryName(rCard.Category[i].ID);
                                    group.SetStaticContacts(contactList);
                                    group.Update();
                                }
                                found = false;
                            }
                        }
                        WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 61");
                    } //end if(WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate)


                } // End if (rCard.Category.Count > 0)
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 62");
                // Final save after the note, image and group changes, so the LastModified value
                // read next reflects this call.
                CurrentContact.Update();

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 63");
                //return the latest modify timestamp;
                UpdateTime = CurrentContact.LastModified;
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.SetContactByCard : Step 64 - ID: " + strID + @" , Time :" + UpdateTime.ToString());
                return true;
            }
            catch (Exception ex)
            {
                // ErrorMsg is appended to, not replaced, so one string can collect entries for
                // several cards across calls.
                SyncACTException(ref ErrorMsg, rCard.BackName, FieldErrMsg, ex.Message, "ACT13");
                return false;
            }
        }

        /// <summary>
        /// Returns a localized label from the WSBCARDFIELD.MLG UI string table by its numeric ID.
        /// When the system object is unavailable it returns an empty string, and the label then
        /// shows as [] in the ACTErrorMsg template.
        /// </summary>
        private string GetString(MLG_WSBCARDFIELD.strID sID)
        {
            if (GetSystem() != null)
            {
                return WSSystem.GetSystem().GetUIString("WSBCARDFIELD.MLG", (int)sID);
            }
            else return "";
        }

        /// <summary>
        /// Wraps a label for the error template; for a label Contact it returns [Contact]: with the
        /// value following directly.
        /// </summary>
        private string AddBrackets(string strLanguage)
        {
            return string.Format(@"[{0}]:", strLanguage);
        }

        /// <summary>
        /// Formats one error entry and appends it to ErrorMsg, followed by an extra line break. It
        /// also logs the accumulated ErrorMsg, the raw exception message, and a second entry built
        /// from the fixed ErrString template.
        /// </summary>
        private void SyncACTException(ref String ErrorMsg, string BackName, String StrFieldName, String exMessage, string strActVersion)
        {
            string DbgString = "";
            String ErrString = @"聯絡人[{0}] 的欄位 {1} 資料有誤，[{2}]回傳的訊息：" + Environment.NewLine + 
                               "{3}。";

            string strErrorMsg = ACTErrorMsg();
            // Brackets are stripped from the section label in the user-facing text, so
            // [Office_TEL1] appears as Office_TEL1, while the log entry built from ErrString keeps
            // them. strActVersion fills {2}, and SetContactByCard passes ACT13.
            ErrorMsg = ErrorMsg + string.Format(strErrorMsg, BackName, StrFieldName.Replace("[", string.Empty).Replace("]", string.Empty), strActVersion, exMessage) + Environment.NewLine;

            DbgString = DbgString + string.Format(ErrString, BackName, StrFieldName, strActVersion, exMessage) + Environment.NewLine;
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV13.SetContactByCard(Exception) : ErrorMsg" + ErrorMsg);
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV13.SetContactByCard(Exception) : " + exMessage);
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV13.SetContactByCard(Exception) ErrorMsg :" + DbgString);
        } // SyncACTException(ref String ErrorMsg, string BackName, String StrFieldName, String exMessage)


        /// <summary>
        /// Creates an empty contact, reads its ID, and saves the contact so a later
        /// SetContactByCard with that ID can find it. strTempID is null whenever false is returned.
        /// </summary>
        public Boolean CreateContact(out String strTempID)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.CreateContact : Step 1");
            try
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.CreateContact : Step 2");
                strTempID = null;

                Contact CurrentContact = m_ActFramework.Contacts.CreateContact();
                strTempID = CurrentContact.ID.ToString();
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.CreateContact : Step 3 - strTempID" + strTempID);
                CurrentContact.Update();

                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.CreateContact : Step 4");
                return true;
            }
            catch (Exception ex)
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV13.CreateContact(Exception) : " + ex.Message);
                strTempID = null;
                return false;
            }
        }

        /// <summary>
        /// Only a record whose ContactType is Contact is deleted; any other type returns
        /// InsufficientPermissions without deleting. An ID that is not a Guid ends in the catch as
        /// Other_Error. So does an ID that matches no contact, because GetContactByID returns null
        /// and reading ContactType then throws.
        /// </summary>
        public eStatusMsg DeleteContact(String strID)
        {
            WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.DeleteContact : Step 1");
            try
            {
                Contact CurrentContact = GetContactByID(strID);
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.DeleteContact : Step 2");
                if (CurrentContact.ContactType == ContactType.Contact)
                {
                    m_ActFramework.Contacts.DeleteContact(CurrentContact);
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.DeleteContact(Success) : Step 3");
                    return eStatusMsg.Success;
                }
                else
                {
                    WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.DEBUG, "WSBActV13.DeleteContact(InsufficientPermissions) : Step 4");
                    return eStatusMsg.InsufficientPermissions;
                }
            }
            catch (Exception ex)
            {
                WSSystem.GetSystem().WriteLog("WMSync", LOG_LEVEL.ERROR, "WSBActV13.DeleteContact(Exception) : " + ex.Message);
                return eStatusMsg.Other_Error;
            }
        }
    }
}
