/*
 * Connects a card-sync component to a contact database built on the Act framework. It loads the
 * framework's assemblies from a private folder, signs in, lists contacts by index, and copies data
 * both ways between a framework Contact and a WSCard. The call order is: construct the object,
 * call Init, then SignIn, then GetContactCount before GetContactIDByIndex. The card read and write
 * methods, CreateContact and DeleteContact all find contacts by the ID string that
 * GetContactIDByIndex or CreateContact returns. Card notes and card images travel as contact notes
 * whose plain text starts with a bracketed tag, and categories travel as static groups. Most
 * failures are logged and come back as false or as a status code rather than as exceptions.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

using WSBGlobal;

namespace WSBActV14
{
	/// <summary>
	/// Holds one framework session: the framework object, the signed-in database path and a cached
	/// contact list. Every public method after the constructor relies on Init having set
	/// m_ActFramework.
	/// </summary>
	public class WsbActImp
	{
        /// <summary>
        /// Null until Init succeeds, and set back to null when Init fails. SignIn, SignOff and the
        /// contact methods call members on it directly, so Init must run and succeed before them.
        /// </summary>
        private Act.Framework.ActFramework m_ActFramework;
        /// <summary>
        /// Snapshot filled only by GetContactCount. GetContactIDByIndex indexes into it, so indexes
        /// stay valid only until the next GetContactCount call replaces the list.
        /// </summary>
        private Act.Framework.Contacts.ContactList m_AllContacts;
        /// <summary>
        /// Folder that the AssemblyResolve handler searches for the framework DLLs; it is fixed in
        /// the constructor.
        /// </summary>
        private string m_LibPath;
        /// <summary>
        /// Set only after LogOn returns without throwing. GetContactByCard scans image notes only
        /// when this is non-empty, so before a successful SignIn no images are read.
        /// </summary>
        private string m_DBPath = "";

        public WsbActImp()
		{
			// The library path is built by plain concatenation, so it relies on the base directory
			// ending in a separator, e.g. C:\App\ plus ActLib\SDK_14 gives C:\App\ActLib\SDK_14.
			string tmpPath = AppDomain.CurrentDomain.BaseDirectory; //取得目前程式集位置
			m_LibPath =  tmpPath + @"ActLib\SDK_14";
            // The handler is registered here, before Init first touches framework types, so that
            // assembly loads which normal probing cannot satisfy are redirected to m_LibPath. Each
            // new instance adds one more handler to the same AppDomain.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
		}

        //手動解決組件問題
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // args.Name is the full display name, e.g. "Act.Framework, Version=..., Culture=...,
            // PublicKeyToken=...". The trailing comma in most prefixes keeps "Act.Framework," from
            // matching a longer name such as "Act.Framework.X".
            string assemblyName = args.Name;
            string assemblyFilename = "";

            // Only the simple name is compared; the requested version is ignored, and whatever DLL
            // of that name sits in m_LibPath is returned.
            if (assemblyName.StartsWith("Act.Framework,"))
            {
                assemblyFilename = Path.Combine(m_LibPath, "Act.Framework.dll");
            }
            else if (assemblyName.StartsWith("Act.Shared.Collections,"))
            {
                assemblyFilename = Path.Combine(m_LibPath, "Act.Shared.Collections.dll");
            }
            else if (assemblyName.StartsWith("Act.Shared.Diagnostics,"))
            {
                assemblyFilename = Path.Combine(m_LibPath, "Act.Shared.Diagnostics.dll");
            }
            else if (assemblyName.StartsWith("Act.Shared.Windows.Forms,"))
            {
                assemblyFilename = Path.Combine(m_LibPath, "Act.Shared.Windows.Forms.dll");
            }
            else if (assemblyName.StartsWith("Act.Shared.Licensing,"))
            {
                assemblyFilename = Path.Combine(m_LibPath, "Act.Shared.Licensing.dll");
            }
            else if (assemblyName.StartsWith("Act.Shared.Utilities,"))
            {
                assemblyFilename = Path.Combine(m_LibPath, "Act.Shared.Utilities.dll");
            }
            else if (assemblyName.StartsWith("Act.Shared.Config"))
            {
                // Unlike the other tests, this prefix has no trailing comma, so any assembly name
                // that begins with these characters maps to this one file.
                assemblyFilename = Path.Combine(m_LibPath, "Act.Shared.Config.dll");
            }

            // A name outside the list leaves assemblyFilename empty, so the handler skips loading
            // and falls through to return null.
            if (!string.IsNullOrEmpty(assemblyFilename))
            {
                try
                {
                    // LoadFrom throws when the file is missing or is not a valid assembly; the
                    // empty catch swallows that, and the method then returns null.
                    Assembly assembly = Assembly.LoadFrom(assemblyFilename);
                    if (assembly != null)
                    {
                        return assembly;
                    }
                }
                catch (Exception)
                {
                }
            }

            // Returning null tells the runtime that this handler could not resolve the name, so
            // the original load fails with the runtime's usual error.
            return null;
        }

        //初始化ACT
        public WSBSystem.ActCommmon.eStatusMsg Init()
		{
			// Creating the framework object is the step that first needs the redirected
			// assemblies. On success the object is kept for the session; any exception clears the
			// field and is reported as AP_NotFound.
			try 
			{
				// get a reference to the global Act! object 
				m_ActFramework = new Act.Framework.ActFramework();
				return WSBSystem.ActCommmon.eStatusMsg.Success;
			}
			catch(Exception e)
			{
				m_ActFramework = null;
                // The method name is joined directly to the exception message with no separator,
                // e.g. "ActImp.Init" + "x" logs "ActImp.Initx".
                WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.ERROR, "ActImp.Init" + e.Message);
                return WSBSystem.ActCommmon.eStatusMsg.AP_NotFound;
            }
            
		}

        /// <summary>
        /// Reads the database file and user name last used by the framework from the current user's
        /// registry branch. It returns false when either key is missing or a read throws; both out
        /// values start as empty strings.
        /// </summary>
        public bool GetSignInInfo(out string UserName,out string DBPath)
        {

             UserName = "";
             DBPath = "";
                try
                {
                    // OpenSubKey with one argument opens the key read-only and returns null when
                    // the key is absent, which the next line turns into a plain false.
                    using (RegistryKey softwareKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software"))//20150819 改成HKEY_CURRENT_USER
                    {
                        if (softwareKey == null) return false;
                        using (RegistryKey actKey = softwareKey.OpenSubKey("ACT"))
                        {
                            if (actKey == null) return false;
                            // GetValue returns null for a missing value, and ToString on it throws
                            // into the catch. If LastDBFileUsed exists but LastUser does not,
                            // DBPath keeps the path that was read while the method returns false.
                            DBPath = actKey.GetValue("LastDBFileUsed").ToString();
                            UserName = actKey.GetValue("LastUser").ToString();
                            return true;
                        }
                    }
                }
                catch (Exception e)
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.ERROR, "ActImp.GetSignInInfo" + e.Message);
                    return false;
                }
        }

        //登入ACT
        public WSBSystem.ActCommmon.eStatusMsg SignIn(ref String strKey, ref String UserName, ref String PassWord)
		{
			// strKey is the database file path; UserName and PassWord are only read, even though
			// they are passed by ref. Any exception, including a null m_ActFramework, ends in the
			// catch below.
			try 
			{
                //20161128沒檢查檔案檢查
                if (!File.Exists(strKey))
                {
                    return WSBSystem.ActCommmon.eStatusMsg.Path_Not_Found;
                }

                // log on to ACT! DB 先判斷是否登入其它database
                if (m_ActFramework.IsLoggedOn) { m_ActFramework.LogOff(); }
                // An existing session is logged off first, so each instance holds at most one open
                // database. If LogOn then throws, the object is left logged off.
                m_ActFramework.LogOn(strKey, UserName, PassWord);

                // The path is stored only after LogOn succeeds; GetContactByCard derives the image
                // folder from it.
                m_DBPath = strKey;

                return WSBSystem.ActCommmon.eStatusMsg.Success;
			}
			catch(Exception e)
			{
                // The whole exception text (type, message, stack and inner exceptions) is searched
                // case-insensitively for the credential failure phrase. Any other failure maps to
                // Other_Error; both cases are logged.
                if (e.ToString().IndexOf("Log on information is incorrect", System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.ERROR, "ActImp.SignIn" + e.Message);
                    return WSBSystem.ActCommmon.eStatusMsg.Wrong_ID_PW;
                }
                else
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.ERROR, "ActImp.SignIn" + e.Message);
                    return WSBSystem.ActCommmon.eStatusMsg.Other_Error;
                }
			}
		}

        /// <summary>
        /// Returns true when no session is open or when LogOff succeeds, and false only when LogOff
        /// throws; that failure is logged as a warning rather than an error.
        /// </summary>
        public bool SignOff()
        {
            if (m_ActFramework.IsLoggedOn )
            {

                try
                {
                    m_ActFramework.LogOff();
                    return true;
                }
                catch (Exception e)
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.WARNING, "ActImp.SignOff" + e.Message);
                    return false;
                }
            }
            return true;
        }
        // Get contact
        public bool GetContactCount(out int out_Count)
        {
            try
            {
                // Replaces the cached list with a fresh query; its order defines the indexes used
                // later. If the query throws, the old cache stays in place and the count comes
                // back as -1.
                m_AllContacts = m_ActFramework.Contacts.GetContacts(null); 
                out_Count = m_AllContacts.Count;
                return true;
            }
            catch (Exception e)
            {
                out_Count = -1;
                WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.ERROR, "ActImp.GetContactCount" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Requires GetContactCount to have filled m_AllContacts. The range check accepts 0 through
        /// Count-1, e.g. with 3 contacts index 3 returns false with strID null and updatetime at
        /// its default of DateTime.MinValue.
        /// </summary>
        public bool GetContactIDByIndex(Int32 index, out String strID, out System.DateTime updatetime)
        {
            updatetime = new System.DateTime();
            strID = null;

            if (index < m_AllContacts.Count && index >= 0)
            {
                // The ID is turned into a string that GetContactByID later parses back with new
                // Guid.
                strID = m_AllContacts[index].ID.ToString();
                // An unset edit date comes back from FillFieldDate as DateTime.MinValue.
                updatetime = FillFieldDate(m_AllContacts[index], "TBL_CONTACT.EDITDATE");
                WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "ActImp.GetContactIDByIndex  ID:" + strID + ",Time:" + updatetime.ToString());

                return true;
            }
            return false;
        }

        // Read only field will cause exception while setvalue.
        private bool IsReadOnlyField(ref string FieldName)
        {
            // Looks up the field descriptor by its table-qualified name, e.g. "TBL_CONTACT.USER1",
            // and reports its read-only flag; UpdateFieldValue performs the same check inline
            // before writing.
            Act.Framework.Contacts.ContactFieldDescriptor ContactFieldDesc = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);
            return ContactFieldDesc.IsReadOnly;

        }

        //由ID取得Contact
        private Act.Framework.Contacts.Contact GetContactByID(string strID)
        {
            // new Guid throws on a null or malformed string; the public callers catch that and
            // report failure.
            Guid[] contactsGuid = new Guid[] { new Guid(strID) };
            Act.Framework.Contacts.ContactList ConList = m_ActFramework.Contacts.GetContactsByID(null, contactsGuid);
            // An ID with no match yields an empty list, which becomes null here; callers treat
            // null as contact not found.
            if (ConList.Count < 1)
            {
                return null;
            }
            return ConList[0];
        }
        //由聯絡人取得欄位
        private Object RetrieveFieldValue(Act.Framework.Contacts.Contact CurrentContact, string FieldName)
        {
            // The descriptor is looked up again on every call, and its GetValue returns the raw
            // stored object, which may be null.
            Act.Framework.Contacts.ContactFieldDescriptor FieldDescriptor = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);
            return FieldDescriptor.GetValue(CurrentContact);
        }

        //欄位Value設置成String 
        private String FillFieldString(Act.Framework.Contacts.Contact CurrentContact, string FieldName)
        {
            String result;
	
		    Object FieldValue = RetrieveFieldValue(CurrentContact, FieldName);
            // A null value becomes an empty string. The direct cast throws for a non-string value,
            // so this helper only fits text fields.
            result = FieldValue == null ? string.Empty : (string)FieldValue;
            return result;
        }
        //設置時間
        private System.DateTime FillFieldDate(Act.Framework.Contacts.Contact CurrentContact, string FieldName)
        {
            System.DateTime result; 
            Object FieldValue = RetrieveFieldValue(CurrentContact, FieldName);
            // A null value becomes DateTime.MinValue, i.e. 0001-01-01. GetContactByCard treats
            // exactly that date as no birthday.
            result = (FieldValue == null ? System.DateTime.MinValue:(System.DateTime)FieldValue);
            return result;
        }

        //將ACT資料,輸出WSCard (輸出含Category)(取得聯絡人資料)
        public bool GetContactByCard(string strID, ref MiriVio.WSCard rCard, bool IsKeepCategoryInfo)
        {
            // Fills rCard in place from the contact. It returns false for a null card, an unknown
            // ID or any exception; when an exception occurs the card may already be partly filled.
            if (rCard == null) return false;
            Act.Framework.Contacts.Contact CurrentContact = null;           
            try
            {
                CurrentContact = GetContactByID(strID);
                if (CurrentContact == null) return false;

                //20170512修改name取始設定順序
                if (rCard.Name.Count == 0) rCard.Name.AddEmpty();
                rCard.Name[0].FirstName = FillFieldString(CurrentContact, "TBL_CONTACT.FIRSTNAME");
                rCard.Name[0].MiddleName = FillFieldString(CurrentContact, "TBL_CONTACT.MIDDLENAME");
                rCard.Name[0].LastName = FillFieldString(CurrentContact, "TBL_CONTACT.LASTNAME");

                if (rCard.Organization.Count == 0)
                {
                    rCard.Organization.AddEmpty();
                }
               
                // Company is read through the Contact property, while the other organization parts
                // go through field descriptors.
                rCard.Organization[0].Company = CurrentContact.Company;
                rCard.Organization[0].Department = FillFieldString(CurrentContact, "TBL_CONTACT.DEPARTMENT");
                rCard.Organization[0].Position = FillFieldString(CurrentContact, "TBL_CONTACT.JOBTITLE");

                // Each framework phone field maps to the first slot of one card phone type. An
                // unset field arrives as an empty string, which is still passed to SetFieldString.
                rCard.SetFieldString(MiriVio.WCFieldID.Office_TEL1, FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_PHONE"));
                rCard.SetFieldString(MiriVio.WCFieldID.Home_TEL1, FillFieldString(CurrentContact, "TBL_CONTACT.HOME_PHONE"));
                rCard.SetFieldString(MiriVio.WCFieldID.Mobile1, FillFieldString(CurrentContact, "TBL_CONTACT.MOBILE_PHONE"));
                rCard.SetFieldString(MiriVio.WCFieldID.Office_FAX1, FillFieldString(CurrentContact, "TBL_CONTACT.FAX_PHONE"));
                rCard.SetFieldString(MiriVio.WCFieldID.Pager1, FillFieldString(CurrentContact, "TBL_CONTACT.PAGER_PHONE"));
                rCard.SetFieldString(MiriVio.WCFieldID.Other_TEL1, FillFieldString(CurrentContact, "TBL_CONTACT.ALTERNATE_PHONE"));

                MiriVio.WSField field = null;

                // The card's existing office address field is reused when present; otherwise a new
                // one is built. It is filled only when GetBinInfo returns an object, which the
                // casts below treat as a WXAddressObject.
                field = rCard.GetField(MiriVio.WCFieldID.Office_Address1);

                if (field == null)
                {
                    field = new MiriVio.WSField(MiriVio.WCFieldID.Office_Address1);
                }
               
                if (field.GetBinInfo() != null)
                {
                    //20150727 add
                    ((MiriVio.WXAddressObject)(field.GetBinInfo())).RegCharSet = MiriVio.WSKernel.UICharsetToRegCharset(WSBSystem.WSSystem.GetSystem().GetProduct().UILanguage);

                    ((MiriVio.WXAddressObject)(field.GetBinInfo())).country = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME");
                    ((MiriVio.WXAddressObject)(field.GetBinInfo())).city = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_CITY");
                    ((MiriVio.WXAddressObject)(field.GetBinInfo())).state = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_STATE");
                    ((MiriVio.WXAddressObject)(field.GetBinInfo())).zip = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_POSTALCODE");
                    ((MiriVio.WXAddressObject)(field.GetBinInfo())).Street = FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_LINE1");
                    ((MiriVio.WXAddressObject)(field.GetBinInfo())).CheckAddrFmt();

                    // The filled field is handed back through SetField; a freshly constructed
                    // field needs this step to reach the card.
                    rCard.SetField(ref field);
                }

                // Same steps as the office address, using the contact's HOME_* columns.
                field = rCard.GetField(MiriVio.WCFieldID.Home_Address1);

                if (field == null)
                {
                    field = new MiriVio.WSField(MiriVio.WCFieldID.Home_Address1);
                }
               

                if (field.GetBinInfo() != null)
                {

                    //20150727 add
                    ((MiriVio.WXAddressObject)(field.GetBinInfo())).RegCharSet = MiriVio.WSKernel.UICharsetToRegCharset(WSBSystem.WSSystem.GetSystem().GetProduct().UILanguage);

                    ((MiriVio.WXAddressObject)(field.GetBinInfo())).country = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_COUNTRYNAME");
                    ((MiriVio.WXAddressObject)(field.GetBinInfo())).city = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_CITY");
                    ((MiriVio.WXAddressObject)(field.GetBinInfo())).state = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_STATE");
                    ((MiriVio.WXAddressObject)(field.GetBinInfo())).zip = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_POSTALCODE");
                    ((MiriVio.WXAddressObject)(field.GetBinInfo())).Street = FillFieldString(CurrentContact, "TBL_CONTACT.HOME_LINE1");
                    ((MiriVio.WXAddressObject)(field.GetBinInfo())).CheckAddrFmt();

                    rCard.SetField(ref field);
                }

                rCard.SetFieldString(MiriVio.WCFieldID.Office_Email1, FillFieldString(CurrentContact, "TBL_CONTACT.BUSINESS_EMAIL"));
                rCard.SetFieldString(MiriVio.WCFieldID.Home_Email1, FillFieldString(CurrentContact, "TBL_CONTACT.PERSONAL_EMAIL"));
                rCard.SetFieldString(MiriVio.WCFieldID.Office_Web1, FillFieldString(CurrentContact, "TBL_CONTACT.CONTACTWEBADDRESS"));

                rCard.SetFieldString(MiriVio.WCFieldID.Skype1, FillFieldString(CurrentContact, "TBL_CONTACT.INSTANTMSGID"));

                // A missing birthday reads back as 0001-01-01 through FillFieldDate.
                DateTime tempDay = FillFieldDate(CurrentContact, "TBL_CONTACT.BIRTHDATE");

                // Years of 4000 or later, and exactly 0001-01-01, count as no birthday and remove
                // the card's field. For example an unset birthday gives 0001-01-01, so the field
                // is removed; 1980-05-02 is kept.
                if (tempDay.Year >= 4000 || (tempDay.Year == 1 && tempDay.Month == 1 && tempDay.Day == 1))
                {
                    rCard.RemoveFieldByFieldID(MiriVio.WCFieldID.Birthday);
                }
                else
                {
                    // An existing birthday field is updated in place; otherwise a new field is
                    // created, set and attached through SetField.
                    field = rCard.GetField(MiriVio.WCFieldID.Birthday);
                    if (field != null)
                    {
                        field.SetValue(tempDay);
                    }
                    else
                    {
                        field = new MiriVio.WSField(MiriVio.WCFieldID.Birthday);
                        field.SetValue(tempDay);
                        rCard.SetField(ref field);
                    }

                }

                // USER1 to USER10 map in order onto the ten custom content slots.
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

                // One query returns all notes attached to this contact; both the note pass and the
                // image pass below read this same list.
                Act.Framework.Notes.NoteList noteList = m_ActFramework.Notes.GetNotes(null, CurrentContact);
                // The RichTextBox only converts between forms: assigning a note's Rtf and reading
                // Text gives its plain text. It is disposed when the block ends. Note text that is
                // not valid RTF makes the Rtf setter throw, and the whole call then returns false.
                using (RichTextBox SnippetsTextBox = new RichTextBox())
                {
                string Notes = "";
                // Only notes whose plain text starts at index 0 with the note tag are used.
                // Several tagged notes are joined in list order with no separator.
                for (int i = 0; i < noteList.Count; i++)
                {
                    //併入認定 
                    if (!string.IsNullOrEmpty(noteList[i].NoteText))
                    {
                        SnippetsTextBox.Rtf = noteList[i].NoteText;
                        if (SnippetsTextBox.Text.IndexOf("[WorldCard_Note]", System.StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // 16 is the length of the note tag, so only the text after the tag is
                            // kept, e.g. tag + "Met at expo" gives "Met at expo".
                            string strNote = SnippetsTextBox.Text.Substring(16);
                            Notes += strNote;
                        }
                    }
                }

                // The Note field is always written, even with an empty string when no tagged note
                // exists.
                rCard.SetFieldString(MiriVio.WCFieldID.Note, Notes);

                // These flags record which image types were found, so that the types without a
                // matching note can be reset after the scan.
                bool bIsFrontImage = false;
                bool bIsBackImage = false;
                bool bIsLogoImage = false;

                if (!string.IsNullOrEmpty(m_DBPath))
                {
                    string strImagepath = "";
                    string strAttachPath = "";
                    string strPath = "";
                    // Takes the folder part of the database path, e.g. C:\Data\Crm.pad gives
                    // C:\Data. A path with no backslash makes LastIndexOf return -1, Substring
                    // throws, and the call returns false.
                    strImagepath = m_DBPath.Substring(0, m_DBPath.LastIndexOf("\\", System.StringComparison.OrdinalIgnoreCase));
                    for (int i = 0; i < noteList.Count; i++)
                    {
                        // Image notes must carry both an attachment and text, because the image
                        // type is read from the tag at the start of the plain text.
                        if (noteList[i].HasAttachment && !string.IsNullOrEmpty(noteList[i].NoteText))
                        {
                            SnippetsTextBox.Rtf = noteList[i].NoteText;
                            if (SnippetsTextBox.Text.IndexOf("[WorldCard_Logo]", System.StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                Act.Framework.SupplementalFiles.Attachment attach = noteList[i].Attachment;
                                // string.Compare with two arguments is case-sensitive, so an
                                // attachment whose extension is ".JPG" is not taken.
                                if (string.Compare(attach.FileExtension, ".jpg") == 0)
                                {
                                    // Everything from the first backslash after the two-character
                                    // prefix is kept, e.g. X:\att\logo.jpg gives \att\logo.jpg. If
                                    // no backslash is found, IndexOf returns -1 and Substring
                                    // throws into the outer catch.
                                    strAttachPath = attach.FileName.Substring(2); // skip "S:" alike prefix
                                    int pos = strAttachPath.IndexOf("\\", System.StringComparison.OrdinalIgnoreCase);
                                    strPath = strAttachPath.Substring(pos);
                                    // The card receives the attachment's full FileName. When
                                    // several logo notes match, UpdateImage is called once for
                                    // each, in list order.
                                    rCard.UpdateImage(attach.FileName, MiriVio.WSCard.CardImageType.CIT_LOGO);
                                    bIsLogoImage = true;
                                }

                            }
                            else if (SnippetsTextBox.Text.IndexOf("[WorldCard_FrontImage]", System.StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                Act.Framework.SupplementalFiles.Attachment attach = noteList[i].Attachment;
                                if (string.Compare(attach.FileExtension, ".jpg") == 0)
                                {
                                    strAttachPath = attach.FileName.Substring(2); // skip "S:" alike prefix
                                    int pos = strAttachPath.IndexOf("\\", System.StringComparison.OrdinalIgnoreCase);
                                    strPath = strAttachPath.Substring(pos);
                                    rCard.UpdateImage(attach.FileName, MiriVio.WSCard.CardImageType.CIT_FRONT);
                                    bIsFrontImage = true;
                                }
                            }
                            else if (SnippetsTextBox.Text.IndexOf("[WorldCard_BackImage]", System.StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                Act.Framework.SupplementalFiles.Attachment attach = noteList[i].Attachment;
                                if (string.Compare(attach.FileExtension, ".jpg") == 0)
                                {
                                    strAttachPath = attach.FileName.Substring(2); // skip "S:" alike prefix
                                    int pos = strAttachPath.IndexOf("\\", System.StringComparison.OrdinalIgnoreCase);
                                    strPath = strAttachPath.Substring(pos);
                                    rCard.UpdateImage(attach.FileName, MiriVio.WSCard.CardImageType.CIT_BACK);
                                    bIsBackImage = true;
                                }
                            }
                            else
                            {
                            }

                        }
                    }
                }

                // Any image type with no matching .jpg note, or every type when no database path
                // is set, gets UpdateImage with an empty path.
                if (!bIsFrontImage)
                {
                    rCard.UpdateImage("", MiriVio.WSCard.CardImageType.CIT_FRONT);
                }
                if (!bIsBackImage)
                {
                    rCard.UpdateImage("", MiriVio.WSCard.CardImageType.CIT_BACK);
                }
                if (!bIsLogoImage)
                {
                    rCard.UpdateImage("", MiriVio.WSCard.CardImageType.CIT_LOGO);
                }

                }
                // When categories are kept, each non-empty name of a group holding the contact
                // statically is added with a null ID, without clearing the existing categories
                // first. Otherwise all categories are removed.
                if (IsKeepCategoryInfo)
                {
                    
                    Act.Shared.Collections.SortCriteria[] sc;
                    // The sort criteria use the contact full-name descriptor in ascending order
                    // and are passed to the group query.
                    Act.Framework.Contacts.ContactFieldDescriptor FieldDescriptor = m_ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.FULLNAME", true);
                    sc = new Act.Shared.Collections.SortCriteria[] { new Act.Shared.Collections.SortCriteria(FieldDescriptor, System.ComponentModel.ListSortDirection.Ascending) };
                    Act.Framework.Groups.GroupList groupList = m_ActFramework.Groups.GetGroupsByStaticContact(CurrentContact, sc);

                    for (int i = 0; i < groupList.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(groupList[i].Name))
                        {
                            rCard.Category.AddCate(null, groupList[i].Name);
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
                // The contact's full name is logged when the lookup got that far; otherwise an
                // empty string is used.
                WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.ERROR, "ActImp.GetContactByCard :" + (CurrentContact != null ? CurrentContact.FullName : "") + e.Message);
                return false;
            }

        }

        //更新欄位Value
        private void UpdateFieldValue(ref Act.Framework.Contacts.Contact CurrentContact, string FieldName, object FieldValue, WSBSystem.ActCommmon.FieldType type)
        {

            // A null value leaves the field untouched. This check runs before the date conversion
            // below, so only DateTime.MinValue, not null, clears a date field.
            if (FieldValue == null) return;

            if (type == WSBSystem.ActCommmon.FieldType.DateTime)
            {
                if ((System.DateTime)FieldValue == System.DateTime.MinValue) FieldValue = null; // a default date is no date: the field is cleared
            }
            // A read-only field is skipped silently, so the caller still sees success for it.
            Act.Framework.Contacts.ContactFieldDescriptor FieldDescriptor = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);
            if (FieldDescriptor.IsReadOnly) 
                return;

            // The declared type must match the value's runtime type, or the cast throws
            // InvalidCastException; SetContactByCard's catch then names the field from
            // StrFieldName.
            switch (type)
            {
                case WSBSystem.ActCommmon.FieldType.Boolean:
                    FieldDescriptor.SetValue(CurrentContact, (bool)FieldValue);
                    break;
                case WSBSystem.ActCommmon.FieldType.DateTime:
                    // Casting a null object to DateTime? gives null, which clears the field; a
                    // boxed DateTime becomes a value.
                    FieldDescriptor.SetValue(CurrentContact, (System.DateTime?)FieldValue);
                    break;
                case WSBSystem.ActCommmon.FieldType.Int32:
                    FieldDescriptor.SetValue(CurrentContact, (int)FieldValue);
                    break;
                case WSBSystem.ActCommmon.FieldType.String:
                    FieldDescriptor.SetValue(CurrentContact, (string)FieldValue);
                    break;
                default:
                    FieldDescriptor.SetValue(CurrentContact, FieldValue);
                    break;
            }
            // Each field write is saved at once, so when a later field throws, the fields already
            // written stay saved.
            CurrentContact.Update();
        }
        //設置聯絡人的值
        public bool SetContactByCard(string strID, MiriVio.WSCard rCard, ref System.DateTime UpdateTime, bool IsKeepImg, ref string ErrorMsg)
        {
            //設置失敗時把錯誤傳出去
            string StrFieldName = "";
            // StrFieldName is set before each write, so the catch can name the field that was
            // being written when the exception came.
            try
            {
                //由ID找出聯絡人
                Act.Framework.Contacts.Contact CurrentContact = GetContactByID(strID);
                // An unknown ID returns false without adding anything to ErrorMsg.
                if (CurrentContact == null) return false;

                if (rCard.Name.Count > 0)
                {
                    // The three name parts are joined with single spaces into FULLNAME, e.g.
                    // "Ann", "" and "Lee" give "Ann  Lee". The read path reads FIRSTNAME,
                    // MIDDLENAME and LASTNAME separately.
                    string strFullname = rCard.Name[0].FirstName + " " + rCard.Name[0].MiddleName + " " + rCard.Name[0].LastName;
                    StrFieldName = "[FULLNAME]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.FULLNAME", strFullname, WSBSystem.ActCommmon.FieldType.String);
                }
                if (rCard.Organization.Count > 0)
                {

                    StrFieldName = "[COMPANYNAME]";
                    // Null organization parts are skipped by UpdateFieldValue, so they leave the
                    // contact's value unchanged.
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.COMPANYNAME", rCard.Organization[0].Company, WSBSystem.ActCommmon.FieldType.String);
                    StrFieldName = "[DEPARTMENT]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.DEPARTMENT", rCard.Organization[0].Department, WSBSystem.ActCommmon.FieldType.String);
                    StrFieldName = "[JOBTITLE]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.JOBTITLE", rCard.Organization[0].Position, WSBSystem.ActCommmon.FieldType.String);
                }

                // A phone write is skipped only when the card's phone list is full and this slot
                // is empty; then just a debug line is logged. If the list is not full, an empty
                // slot writes an empty string over the contact's field.
                String StrOffice_TEL1 = rCard.GetFieldString(MiriVio.WCFieldID.Office_TEL1);
                if (rCard.Phone.IsFull && string.IsNullOrEmpty(StrOffice_TEL1))
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "Act.SetContactByCardPhone is full && Office_TEL1 is not exist");
                }
                else
                {
                    StrFieldName = "[BUSINESS_PHONE]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_PHONE", StrOffice_TEL1, WSBSystem.ActCommmon.FieldType.String);
                }

                // Home, mobile, fax, pager and alternate phones below follow the same
                // full-and-empty rule as the office phone.
                String StrHome_TEL1 = rCard.GetFieldString(MiriVio.WCFieldID.Home_TEL1);
                if (rCard.Phone.IsFull && string.IsNullOrEmpty(StrHome_TEL1))
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "Act.SetContactByCardPhone is full && Home_TEL1 is not exist");
                }
                else
                {
                    StrFieldName = "[HOME_PHONE]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_PHONE", StrHome_TEL1, WSBSystem.ActCommmon.FieldType.String);
                }

                String StrMobile = rCard.GetFieldString(MiriVio.WCFieldID.Mobile1);
                if (rCard.Phone.IsFull && string.IsNullOrEmpty(StrMobile))
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "Act.SetContactByCardPhone is full && Mobile1 is not exist");
                }
                else
                {
                    StrFieldName = "[MOBILE_PHONE]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.MOBILE_PHONE", StrMobile, WSBSystem.ActCommmon.FieldType.String);
                }

                String StrOffice_Fax = rCard.GetFieldString(MiriVio.WCFieldID.Office_FAX1);
                if (rCard.Phone.IsFull && string.IsNullOrEmpty(StrOffice_Fax))
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "Act.SetContactByCardPhone is full && Mobile1 is not exist");
                }
                else
                {
                    StrFieldName = "[FAX_PHONE]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.FAX_PHONE", StrOffice_Fax, WSBSystem.ActCommmon.FieldType.String);
                }

                String StrPager = rCard.GetFieldString(MiriVio.WCFieldID.Pager1);
                if (rCard.Phone.IsFull && string.IsNullOrEmpty(StrPager))
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "Act.SetContactByCardPhone is full && Mobile1 is not exist");
                }
                else
                {
                    StrFieldName = "[PAGER_PHONE]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.PAGER_PHONE", StrPager, WSBSystem.ActCommmon.FieldType.String);
                }

                String StrOther_TEL1 = rCard.GetFieldString(MiriVio.WCFieldID.Other_TEL1);
                if (rCard.Phone.IsFull && string.IsNullOrEmpty(StrOther_TEL1))
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "Act.SetContactByCardPhone is full && Other_TEL1 is not exist");
                }
                else
                {
                    StrFieldName = "[ALTERNATE_PHONE]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.ALTERNATE_PHONE", StrOther_TEL1, WSBSystem.ActCommmon.FieldType.String);
                }

                // 設置公司地址資訊
                MiriVio.WSField field1 = rCard.Field(MiriVio.WCFieldID.Office_Address1);

                // There are three outcomes: the card's address list is full and the office address
                // is absent, so nothing changes; the field exists with address data, so five parts
                // are written; otherwise all five contact parts are set to empty strings.
                if (rCard.Address.IsFull && field1 == null)//三個皆是
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "Act.SetContactByCardAddress1 is full&& Office_Address1 is not exist");
                }
                else
                {
                    if (field1 != null && field1.GetBinInfo() != null)
                    {
                        StrFieldName = "[BUSINESS_COUNTRYNAME]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME", ((MiriVio.WXAddressObject)field1.GetBinInfo()).country, WSBSystem.ActCommmon.FieldType.String);
                        StrFieldName = "[BUSINESS_CITY]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_CITY", ((MiriVio.WXAddressObject)field1.GetBinInfo()).city, WSBSystem.ActCommmon.FieldType.String);
                        StrFieldName = "[BUSINESS_STATE]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_STATE", ((MiriVio.WXAddressObject)field1.GetBinInfo()).state, WSBSystem.ActCommmon.FieldType.String);
                        StrFieldName = "[BUSINESS_POSTALCODE]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_POSTALCODE", ((MiriVio.WXAddressObject)field1.GetBinInfo()).zip, WSBSystem.ActCommmon.FieldType.String);
                        StrFieldName = "[BUSINESS_LINE1]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_LINE1", ((MiriVio.WXAddressObject)field1.GetBinInfo()).Street, WSBSystem.ActCommmon.FieldType.String);
                    }
                    else
                    {
                        StrFieldName = "[BUSINESS_COUNTRYNAME]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME", "", WSBSystem.ActCommmon.FieldType.String);
                        StrFieldName = "[BUSINESS_CITY]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_CITY", "", WSBSystem.ActCommmon.FieldType.String);
                        StrFieldName = "[BUSINESS_STATE]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_STATE", "", WSBSystem.ActCommmon.FieldType.String);
                        StrFieldName = "[BUSINESS_POSTALCODE]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_POSTALCODE", "", WSBSystem.ActCommmon.FieldType.String);
                        StrFieldName = "[BUSINESS_LINE1]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_LINE1", "", WSBSystem.ActCommmon.FieldType.String);

                    }
                }

                //設置個人通訊資訊
                field1 = rCard.Field(MiriVio.WCFieldID.Home_Address1);

                // Same three outcomes as the office address, applied to the HOME_* columns.
                if (rCard.Address.IsFull && field1 == null)//三個皆是
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "Act.SetContactByCardAddress1 is full&& Home_Address1 is not exist");
                }
                else
                {
                    if (field1 != null && field1.GetBinInfo() != null)
                    {
                        StrFieldName = "[HOME_COUNTRYNAME]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_COUNTRYNAME", ((MiriVio.WXAddressObject)field1.GetBinInfo()).country, WSBSystem.ActCommmon.FieldType.String);
                        StrFieldName = "[HOME_CITY]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_CITY", ((MiriVio.WXAddressObject)field1.GetBinInfo()).city, WSBSystem.ActCommmon.FieldType.String);
                        StrFieldName = "[HOME_STATE]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_STATE", ((MiriVio.WXAddressObject)field1.GetBinInfo()).state, WSBSystem.ActCommmon.FieldType.String);
                        StrFieldName = "[HOME_POSTALCODE]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_POSTALCODE", ((MiriVio.WXAddressObject)field1.GetBinInfo()).zip, WSBSystem.ActCommmon.FieldType.String);
                        StrFieldName = "[HOME_LINE1]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.HOME_LINE1", ((MiriVio.WXAddressObject)field1.GetBinInfo()).Street, WSBSystem.ActCommmon.FieldType.String);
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

                    }
                }

                // Emails, web address and instant-message ID use the same skip rule as phones,
                // each checked against its own card list's IsFull.
                String Office_Email1 = rCard.GetFieldString(MiriVio.WCFieldID.Office_Email1);
                if (rCard.EMail.IsFull && string.IsNullOrEmpty(Office_Email1))
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "Act.SetContactByCardEMail is full && Office_Email1 is not exist");
                }
                else
                {
                    StrFieldName = "[BUSINESS_EMAIL]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BUSINESS_EMAIL", Office_Email1, WSBSystem.ActCommmon.FieldType.String);
                }

                String Home_Email1 = rCard.GetFieldString(MiriVio.WCFieldID.Home_Email1);
                if (rCard.EMail.IsFull && string.IsNullOrEmpty(Home_Email1))
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "Act.SetContactByCardEMail is full && Home_Email1 is not exist");
                }
                else
                {
                    StrFieldName = "[PERSONAL_EMAIL]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.PERSONAL_EMAIL", Home_Email1, WSBSystem.ActCommmon.FieldType.String);
                }

                String Office_Web1 = rCard.GetFieldString(MiriVio.WCFieldID.Office_Web1);
                if (rCard.Web.IsFull && string.IsNullOrEmpty(Office_Web1))
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "Act.SetContactByCardWeb is full && Office_Web1 is not exist");
                }
                else
                {
                    StrFieldName = "[CONTACTWEBADDRESS]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.CONTACTWEBADDRESS", Office_Web1, WSBSystem.ActCommmon.FieldType.String);
                }

                String Skype = rCard.GetFieldString(MiriVio.WCFieldID.Skype1);
                if (rCard.Ims.IsFull && string.IsNullOrEmpty(Skype))
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "Act.SetContactByCardIm is full && Skype1 is not exist");
                }
                else
                {
                    StrFieldName = "[INSTANTMSGID]";
                    UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.INSTANTMSGID", Skype, WSBSystem.ActCommmon.FieldType.String);
                }

                // A present birthday is written as converted. An absent one, when the date list is
                // not full, writes 0001/01/01, which Convert.ToDateTime parses under the current
                // culture; for cultures that read it as year 1 that value equals
                // DateTime.MinValue, and UpdateFieldValue turns it into a cleared field.
                field1 = rCard.GetField(MiriVio.WCFieldID.Birthday);
                if (rCard.Date.IsFull && field1 == null)
                {
                    WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "Act.SetContactByCardDate is full && Birthday1 is not exist");
                }
                else
                {

                    if (field1 != null)
                    {
                        StrFieldName = "[BIRTHDATE]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BIRTHDATE", field1.ToDateTimeValue(), WSBSystem.ActCommmon.FieldType.DateTime);
                    }
                    else
                    {
                        string tempDay = "0001/01/01";
                        StrFieldName = "[BIRTHDATE]";
                        UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.BIRTHDATE", Convert.ToDateTime(tempDay), WSBSystem.ActCommmon.FieldType.DateTime);
                    }
                }


                // The ten custom fields have no IsFull check; each is written whenever
                // GetFieldString returns a non-null string.
                StrFieldName = "[USER1]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER1", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content1), WSBSystem.ActCommmon.FieldType.String);
                StrFieldName = "[USER2]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER2", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content2), WSBSystem.ActCommmon.FieldType.String);
                StrFieldName = "[USER3]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER3", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content3), WSBSystem.ActCommmon.FieldType.String);
                StrFieldName = "[USER4]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER4", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content4), WSBSystem.ActCommmon.FieldType.String);
                StrFieldName = "[USER5]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER5", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content5), WSBSystem.ActCommmon.FieldType.String);
                StrFieldName = "[USER6]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER6", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content6), WSBSystem.ActCommmon.FieldType.String);
                StrFieldName = "[USER7]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER7", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content7), WSBSystem.ActCommmon.FieldType.String);
                StrFieldName = "[USER8]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER8", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content8), WSBSystem.ActCommmon.FieldType.String);
                StrFieldName = "[USER9]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER9", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content9), WSBSystem.ActCommmon.FieldType.String);
                StrFieldName = "[USER10]";
                UpdateFieldValue(ref CurrentContact, "TBL_CONTACT.USER10", rCard.GetFieldString(MiriVio.WCFieldID.User_Custom_Content10), WSBSystem.ActCommmon.FieldType.String);


                //刪除聯絡人備註
                Act.Framework.Notes.NoteList noteList = m_ActFramework.Notes.GetNotes(null, CurrentContact);
                // The RichTextBox converts plain text to RTF for new notes and RTF to plain text
                // for tag tests. noteList was read before any deletion or creation, so notes
                // created below are not in it.
                using (RichTextBox SnippetsTextBox = new RichTextBox())
                {
                //藉由NoteText title，刪除聯絡人mergepic和csv的內容。
                for (int i = 0; i < noteList.Count; i++)
                {
                    // Every existing note whose plain text starts with the note tag is deleted,
                    // whether or not the card now has note text.
                    if (!string.IsNullOrEmpty(noteList[i].NoteText))
                    {
                        SnippetsTextBox.Rtf = noteList[i].NoteText;
                        if (SnippetsTextBox.Text.IndexOf("[WorldCard_Note]", System.StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            m_ActFramework.Notes.DeleteNote(noteList[i]);
                        }
                        else
                        {
                        }
                    }
                    else
                    {
                    }

                }

                // All notes created in this call share this History type and this single
                // timestamp.
                Act.Framework.Notes.NoteType mergeNoteType = new Act.Framework.Notes.NoteType(Act.Framework.Notes.SystemNoteType.History);
                System.DateTime now = System.DateTime.Now;

                //新增Snippets               
                if (!string.IsNullOrEmpty(rCard.GetFieldString(MiriVio.WCFieldID.Note)))
                {
                    // Setting Text and then reading Rtf gives RTF for the tag plus the card's note
                    // text, which is what GetContactByCard later strips back off.
                    SnippetsTextBox.Text = "[WorldCard_Note]" + rCard.GetFieldString(MiriVio.WCFieldID.Note);
                    Act.Framework.Notes.Note CreateMergeNote = m_ActFramework.Notes.CreateNote(mergeNoteType, SnippetsTextBox.Rtf, now, false, CurrentContact);
                    CreateMergeNote.Update();
                }

                // When IsKeepImg is false, existing image notes are left as they are. When it is
                // true, every logo, front and back note is deleted and is recreated only for image
                // paths that exist on disk; File.Exists is false for null or empty paths.
                if (IsKeepImg)
                {
                    //刪除聯絡人圖片備註 
                    for (int i = 0; i < noteList.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(noteList[i].NoteText))
                        {
                            SnippetsTextBox.Rtf = noteList[i].NoteText;
                            if (SnippetsTextBox.Text.IndexOf("[WorldCard_Logo]", System.StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                m_ActFramework.Notes.DeleteNote(noteList[i]);
                            }

                            else if (SnippetsTextBox.Text.IndexOf("[WorldCard_FrontImage]", System.StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                m_ActFramework.Notes.DeleteNote(noteList[i]);
                            }
                            else if (SnippetsTextBox.Text.IndexOf("[WorldCard_BackImage]", System.StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                m_ActFramework.Notes.DeleteNote(noteList[i]);
                            }
                            else
                            {
                            }
                        }
                        else
                        {
                        }

                    }
                    //新增聯絡人圖片備註
                    if (File.Exists(rCard.Logo))
                    {
                        SnippetsTextBox.Text = "[WorldCard_Logo]";
                        Act.Framework.Notes.Note CreateMergeNote = m_ActFramework.Notes.CreateNote(mergeNoteType, SnippetsTextBox.Rtf, now, false, CurrentContact);
                        // Each image is attached from its source path under a fixed display name.
                        // GetContactByCard finds images by the tag in the note text and reads one
                        // back only when the attachment's FileExtension is exactly .jpg.
                        CreateMergeNote.Attachment =m_ActFramework.SupplementalFileManager.CreateAttachment(Act.Framework.SupplementalFiles.AttachmentMate.Note,rCard.Logo, "0", false);
                        CreateMergeNote.Attachment.DisplayName = "WorldCard_Logo.jpg";
                        CreateMergeNote.Update();
                    }

                    if (File.Exists(rCard.Front_Pic))
                    {
                        SnippetsTextBox.Text = "[WorldCard_FrontImage]";
                        Act.Framework.Notes.Note CreateMergeNote = m_ActFramework.Notes.CreateNote(mergeNoteType, SnippetsTextBox.Rtf, now, false, CurrentContact);
                        CreateMergeNote.Attachment =m_ActFramework.SupplementalFileManager.CreateAttachment(Act.Framework.SupplementalFiles.AttachmentMate.Note,rCard.Front_Pic, "0", false);
                        CreateMergeNote.Attachment.DisplayName = "WorldCard_FrontImage.jpg";
                        CreateMergeNote.Update();
                    }
                    if (File.Exists(rCard.Back_Pic))
                    {
                        SnippetsTextBox.Text = "[WorldCard_BackImage]";
                        Act.Framework.Notes.Note CreateMergeNote = m_ActFramework.Notes.CreateNote(mergeNoteType, SnippetsTextBox.Rtf, now, false, CurrentContact);
                        CreateMergeNote.Attachment =m_ActFramework.SupplementalFileManager.CreateAttachment(Act.Framework.SupplementalFiles.AttachmentMate.Note,rCard.Back_Pic, "0", false);
                        CreateMergeNote.Attachment.DisplayName = "WorldCard_BackImage.jpg";
                        CreateMergeNote.Update();
                    }

                }

                }
                //附加群組部分
                if (rCard.Category.Count > 0)
                {
                    // Groups are matched by name against one list fetched before the loop. A group
                    // created for one category is therefore not in that list, so two categories
                    // with the same name create two groups. The contact is only ever added to
                    // groups here, never removed from one.
                    Act.Framework.Contacts.ContactList CurrentContactAsContactList =m_ActFramework.Contacts.GetContactAsContactList(CurrentContact);
                    Act.Shared.Collections.SortCriteria[] sc;
                    Act.Framework.Contacts.ContactFieldDescriptor FieldDescriptor = m_ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.FULLNAME", true);
                    sc = new Act.Shared.Collections.SortCriteria[] { new Act.Shared.Collections.SortCriteria(FieldDescriptor, System.ComponentModel.ListSortDirection.Ascending) };
                    Act.Framework.Groups.GroupList groupList = m_ActFramework.Groups.GetGroups(sc);
                    bool IsNewGroup = false;

                    // In this tree mode each category's own name is matched; in the other mode the
                    // category ID is mapped to its root category name first.
                    if (WSBSystem.WSSystem.GetSystem().GetCurrProject().UITreeMode == MiriVio.UI_TREEMODE.UTM_SLayerMCate)
                    {
                        for (int i = 0; i < rCard.Category.Count; i++)// 逐筆增加聯絡人
                        {
                            // Categories that IsUnFiled reports are skipped, so they never become
                            // groups.
                            if (WCSQLDB.WCSpecCategory.IsUnFiled(rCard.Category[i].ID))
                            {
                                //不做新增群組
                            }
                            else
                            {
                                for (int j = 0; j < groupList.Count; j++)
                                {
                                    // CompareTo is a culture-sensitive, case-sensitive comparison;
                                    // every group whose name compares equal gets the contact
                                    // appended and saved, and the flag records that at least one
                                    // matched.
                                    if (rCard.Category[i].Name.CompareTo(groupList[j].Name) == 0)
                                    {
                                        IsNewGroup = true;
                                        groupList[j].AppendStaticContacts(CurrentContactAsContactList);
                                        groupList[j].Update();//20170511修改為Update功能
                                    }
                                }
                                // With no matching group, a new group named after the category is
                                // created with this contact as its only static member; the flag is
                                // then reset for the next category.
                                if (!IsNewGroup)
                                {
                                    Act.Framework.Groups.Group newGroup = m_ActFramework.Groups.CreateGroup();
                                    newGroup.Name = rCard.Category[i].Name;
                                    newGroup.SetStaticContacts(CurrentContactAsContactList);
                                    newGroup.Update();
                                }
                                IsNewGroup = false;
                            }

                        }
                    }
                    else
                    {
                        WCSQLDB.WCTreeView wcvCategoryCB = null;
                        // The category tree for the current project's database and default label
                        // comes back through the out parameter; if it is null, no groups are
                        // touched in this mode.
                        WSBSystem.WSSystem.GetSystem().GetDB().GetDBTree(WSBSystem.WSSystem.GetSystem().GetCurrProject().DBID, (Int32)WSBSystem.WSSystem.GetSystem().GetDefaultLabel(), out wcvCategoryCB);

                        if (wcvCategoryCB != null)
                        {
                            for (int i = 0; i < rCard.Category.Count; i++)// 逐筆增加聯絡人
                            {
                                if (WCSQLDB.WCSpecCategory.IsUnFiled(rCard.Category[i].ID))
                                {
                                    //不做新增群組
                                }
                                else
                                {
                                    for (int j = 0; j < groupList.Count; j++)
                                    {
                                        // Subcategories map to their root's name, so two
                                        // categories under the same root both join that one group.
                                        if (wcvCategoryCB.GetRootCategoryName(rCard.Category[i].ID).CompareTo(groupList[j].Name) == 0)
                                        {
                                            IsNewGroup = true;
                                            groupList[j].AppendStaticContacts(CurrentContactAsContactList);
                                            groupList[j].Update();//20170511修改為Update功能
                                        }
                                    }
                                    if (!IsNewGroup)
                                    {
                                        Act.Framework.Groups.Group newGroup = m_ActFramework.Groups.CreateGroup();
                                        newGroup.Name = wcvCategoryCB.GetRootCategoryName(rCard.Category[i].ID);
                                        newGroup.SetStaticContacts(CurrentContactAsContactList);
                                        newGroup.Update();
                                    }
                                    IsNewGroup = false;
                                }
                            }
                        }
                    }
                }

                // A final save follows, then the contact's LastModified is returned through
                // UpdateTime for the caller to compare with later.
                CurrentContact.Update();
                UpdateTime = CurrentContact.LastModified;
                WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.DEBUG, "ActImp.SetContactByCard  ID:" + strID + ",Time:" + UpdateTime.ToString());


                return true;
            }
            catch (Exception e)//設置時的異常
            {
                // The framework version label and the card's BackName go into the message, which
                // is appended to ErrorMsg; the method then returns false.
                SyncACTException(ref ErrorMsg, rCard.BackName, StrFieldName, e.Message, "ACT14");
                return false;
            }

        }

        /// <summary>
        /// Formats one failure two ways. ErrorMsg accumulates a localized block with the brackets
        /// stripped from the field name, e.g. "[HOME_CITY]" becomes "HOME_CITY". The log gets a
        /// fixed-language line that keeps the brackets.
        /// </summary>
        private void SyncACTException(ref string ErrorMsg, string BackName, string StrFieldName, string exMessage, string strActVersion)
        {
            string LocalSyncErrorMsg = "";
            // Placeholders: {0} contact name, {1} field, {2} version label, {3} exception message;
            // ACTErrorMsg uses the same order.
            string tmpStr1 = "聯絡人[{0}] 的欄位 {1} 資料有誤，[{2}]回傳的訊息：" + Environment.NewLine + "{3}。";
            string LocalSyncErrorMsgString = ACTErrorMsg();
            // This logs the unfilled template returned by ACTErrorMsg, before any values are
            // inserted.
            WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.ERROR, "WSBActV14.SetContactByCard(Exception) : ErrorMsgft" + LocalSyncErrorMsgString);

            // add info into MainView error message web browser
            ErrorMsg = ErrorMsg + String.Format(LocalSyncErrorMsgString, BackName, StrFieldName.Replace("[", "").Replace("]", ""), strActVersion, exMessage) + Environment.NewLine;

            // add info into local sync log
            LocalSyncErrorMsg = LocalSyncErrorMsg + String.Format(tmpStr1, BackName, StrFieldName, strActVersion, exMessage) + Environment.NewLine;

            // LocalSyncErrorMsg starts empty on each call, so this log entry holds only the
            // current failure, while ErrorMsg grows across calls.
            WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.ERROR, "WSBActV14.SetContactByCard(Exception) : " + exMessage);
            WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.ERROR, "WSBActV14.SetContactByCard(Exception) ErrorMsg :" + LocalSyncErrorMsg);
        }

        //新增聯絡人
        public bool CreateContact(out String strTempID)
        {
            try
            {
                strTempID = null;
                // The new contact's ID is read before Update saves it; the returned string is the
                // form that GetContactByID parses.
                Act.Framework.Contacts.Contact CurrentContact = m_ActFramework.Contacts.CreateContact();
                strTempID = CurrentContact.ID.ToString();
                CurrentContact.Update();
                return true;
            }
            catch (Exception e)
            {
                WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.ERROR, "ActImp.CreateContact" + e.Message);
                strTempID = null;
                return false;
            }
        }

        /// <summary>
        /// Thin wrapper over the shared system singleton, used here only for the null check in
        /// GetString.
        /// </summary>
        private WSBSystem.WSSystem GetSystem()
        {
            return WSBSystem.WSSystem.GetSystem();
        }

        //取得多語系字串
        private string GetString(MiriVio.MLG_WSBCARDFIELD.strID sID)
        {
            // Returns an empty label when the system object is null; otherwise the string with
            // this ID is looked up in the WSBCARDFIELD.MLG resource.
            if (GetSystem() != null)
            {
                return WSBSystem.WSSystem.GetSystem().GetUIString("WSBCARDFIELD.MLG", (int)sID);
            }
            return "";
        }

        //組合同步錯誤訊息格式
        public string ACTErrorMsg()
        {
            // Builds a four-line composite format string plus a divider line, e.g. a label
            // "Contact" becomes "[Contact]:{0}". Labels are inserted verbatim, so a brace in a
            // translated label would be read as a format item by String.Format in
            // SyncACTException.
            string strLine = "______________________________________________________________________________";
            return AddBrackets(GetString(MiriVio.MLG_WSBCARDFIELD.strID.ID_CONTACT)) + "{0}" + Environment.NewLine
                + AddBrackets(GetString(MiriVio.MLG_WSBCARDFIELD.strID.ID_FIELD_NAME)) + "{1}" + Environment.NewLine
                + AddBrackets(GetString(MiriVio.MLG_WSBCARDFIELD.strID.ID_VERSION)) + "{2}" + Environment.NewLine
                + AddBrackets(GetString(MiriVio.MLG_WSBCARDFIELD.strID.ID_ERROR_MSG)) + "{3}。" + Environment.NewLine
                + strLine + Environment.NewLine;
        }

        private string AddBrackets(string strLanguage)
        {
            // Wraps a label as "[label]:", e.g. "Field" gives "[Field]:".
            return String.Format("[{0}]:", strLanguage);
        }

        //刪除聯絡人
        public WSBSystem.ActCommmon.eStatusMsg DeleteContact(string strID)
        {
            // A malformed ID throws, and an ID that finds no contact leaves CurrentContact null;
            // both end in the catch and return Other_Error.
            try
            {
                Act.Framework.Contacts.Contact CurrentContact = GetContactByID(strID);
                // Only records whose ContactType is Contact are deleted; any other type returns
                // InsufficientPermissions without deleting anything.
                if (CurrentContact.ContactType == Act.Framework.Contacts.ContactType.Contact)
                {
                    m_ActFramework.Contacts.DeleteContact(CurrentContact);
                    return WSBSystem.ActCommmon.eStatusMsg.Success;
                }
                return WSBSystem.ActCommmon.eStatusMsg.InsufficientPermissions; //20150904                
            }
            catch (Exception e)
            {
                WSBSystem.WSSystem.GetSystem().WriteLog("WMSync", WSBUtility.LOG_LEVEL.ERROR, "ActImp.DeleteContact" + e.Message);
                return WSBSystem.ActCommmon.eStatusMsg.Other_Error;
            }
        }
	}
}
