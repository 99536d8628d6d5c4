/*
 * Bridges a card application to a contact database through the Act.Framework SDK: it loads the SDK
 * assemblies from a private folder, signs on to a database, lists contacts, and copies contacts to
 * and from WSCard objects, including notes, images and groups. Call order matters: construct
 * (installs the assembly resolver), Init (creates the framework object), SignIn, then
 * GetContactCount before any GetContactIDByIndex. Card notes and the logo, front and back images
 * are stored as notes whose plain text starts with a bracketed WorldCard tag, and the read and
 * write paths find them by that prefix. Most public methods catch exceptions, log them through
 * WSSystem and return false or an error status instead of throwing.
 */
using System;
using System.IO;
using System.Reflection;
using WSBGlobal;
using Microsoft.Win32;
using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.Groups;
using Act.Framework.MutableEntities;
using Act.Framework.Notes;
using Act.Framework.SupplementalFiles;
using Act.Shared.Collections;
using WSBUtility;
using WSBSystem;
using MiriVio;
using System.Windows.Forms;
using System.ComponentModel;

namespace WSBActV21
{
	/// <summary>
	/// Holds one SDK session and a contact snapshot. Both are shared by every public method, so an
	/// instance should be used for one signed-in database at a time.
	/// </summary>
	public class WsbActImp
	{
		/// <summary>
		/// Created by Init. Every other public method dereferences it, so Init must have succeeded
		/// before SignIn, SignOff or any contact call.
		/// </summary>
		private ActFramework m_ActFramework;
		/// <summary>
		/// Filled by GetContactCount and only read by GetContactIDByIndex. Indexes therefore refer
		/// to the list as it was at the last count, not to the live database.
		/// </summary>
		private ContactList m_AllContacts;
		/// <summary>
		/// Set only after LogOn succeeds in SignIn, and stays empty until then. GetContactByCard
		/// reads card images from note attachments only when this is non-empty.
		/// </summary>
		private string m_DBPath = "";
		/// <summary>
		/// Folder that CurrentDomain_AssemblyResolve loads the SDK DLLs from. It is fixed in the
		/// constructor.
		/// </summary>
		private string m_LibPath = "";

		public WsbActImp()
		{
			// No separator is inserted before the subfolder, so this relies on the base directory
			// ending with one, as AppDomain returns it for a normal application.
			string strPath = AppDomain.CurrentDomain.BaseDirectory;

			m_LibPath = strPath + @"ActLib\SDK_21";
			// The resolver is hooked here, before Init first uses ActFramework, so the SDK
			// assemblies that the runtime cannot find beside the executable are looked up in
			// m_LibPath.
			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
		}

		#region override Method
		/// <summary>
		/// Single access point to the shared WSSystem object. It is used for logging, the product
		/// UI language, localized strings, the current project and the card database.
		/// </summary>
		private WSSystem GetSystem()
		{
			return WSSystem.GetSystem();
		}

		/// <summary>
		/// Maps a requested SDK assembly to a DLL in m_LibPath by the start of its display name.
		/// Any other request returns null, so the runtime goes on with its normal resolution and
		/// failure.
		/// </summary>
		private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			String assemblyName = args.Name;
			String assemblyFile = "";

			// Every resolve request is logged, including requests for assemblies this handler does
			// not serve.
			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.ERROR, "1 : " + assemblyName);

			// The trailing comma ends the simple name. "Act.Framework, Version=…" matches, but a
			// name such as "Act.Framework.Extra, …" does not, because its next character is a dot.
			if (assemblyName.StartsWith("Act.Framework,"))
			{
				assemblyFile = Path.Combine(m_LibPath, "Act.Framework.dll");
			}
			else if (assemblyName.StartsWith("Act.Shared.Collections,"))
			{
				assemblyFile = Path.Combine(m_LibPath, "Act.Shared.Collections.dll");
			}
			else if (assemblyName.StartsWith("Act.Shared.Diagnostics,"))
			{
				assemblyFile = Path.Combine(m_LibPath, "Act.Shared.Diagnostics.dll");
			}
			else if (assemblyName.StartsWith("Act.Shared.Windows.Forms,"))
			{
				assemblyFile = Path.Combine(m_LibPath, "Act.Shared.Windows.Forms.dll");
			}
			else if (assemblyName.StartsWith("Act.Shared.Licensing,"))
			{
				assemblyFile = Path.Combine(m_LibPath, "Act.Shared.Licensing.dll");
			}
			else if (assemblyName.StartsWith("Act.Shared.Utilities,"))
			{
				assemblyFile = Path.Combine(m_LibPath, "Act.Shared.Utilities.dll");
			}
			else if (assemblyName.StartsWith("Act.Shared.Config"))
			{
				assemblyFile = Path.Combine(m_LibPath, "Act.Shared.Config.dll");
			}

			// An empty path means the request is not one of the SDK assemblies listed above.
			if (!string.IsNullOrEmpty(assemblyFile))
			{
				try
				{
					// LoadFrom loads from the explicit path. A missing or unreadable file throws,
					// which is caught below, and the handler then returns null.
					Assembly assembly = Assembly.LoadFrom(assemblyFile);

					if (assembly != null)
					{
						return assembly;
					}
				}
				catch (Exception ex)
				{
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.ERROR, "AssemblyResolve error: " + ex);
				}
			}

			// Returning null tells the runtime this handler could not supply the assembly, so the
			// original load error reaches the code that needed it.
			return null;
		}

		/// <summary>
		/// Constructing ActFramework is the first use of the SDK here. Any exception from that
		/// construction is logged and reported as AP_NotFound rather than thrown.
		/// </summary>
		public ActCommmon.eStatusMsg Init() //初始化
		{
			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.Init : Step 1");
			try
			{
				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.Init : Step 2");
				m_ActFramework = new ActFramework();

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.Init : Step 3");		
				return ActCommmon.eStatusMsg.Success;
			}
			catch (Exception ex)
			{
				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.ERROR, "ActV20.1.Init(Exception)" + ex.Message);
				return ActCommmon.eStatusMsg.AP_NotFound;
			}
		}

		/// <summary>
		/// Reads the last database file and user from HKCU\Software\ACT. It returns false if either
		/// key is missing or a read throws. A missing value makes GetValue return null and ToString
		/// throw, so with LastDBFileUsed present and LastUser absent the result is false, DBPath is
		/// filled and UserName is "".
		/// </summary>
		public bool GetSignInInfo(out string UserName, out string DBPath) //取得已Login的帳號密碼,db路徑
		{
			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetSignInInfo : Step 1");
			UserName = "";
			DBPath = "";
			try
			{
				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetSignInInfo : Step 2");
				using RegistryKey softwareKey = Registry.CurrentUser.OpenSubKey("Software");
				// The using declarations dispose both registry keys when the method returns, on
				// every path.
				if (softwareKey == null)
					return false;

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetSignInInfo : Step 3");
				using RegistryKey actKey = softwareKey.OpenSubKey("ACT");
				if(actKey == null)
					return false;

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetSignInInfo : Step 4");
				DBPath = actKey.GetValue("LastDBFileUsed").ToString();
				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetSignInInfo : Step 5 -DBPath : " + DBPath);
				UserName = actKey.GetValue("LastUser").ToString();
				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetSignInInfo : Step 6 - UserName : " + UserName);
				return true;
			}
			catch (Exception ex)
			{
				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.ERROR, "ActV20.1.GetSignInInfo" + ex.Message);
				return false;
			}
		}

		/// <summary>
		/// strKey is the database file path; it must exist on disk or Path_Not_Found is returned
		/// before the framework is touched. The ref parameters are only read, never changed.
		/// </summary>
		public ActCommmon.eStatusMsg SignIn(ref string strKey, ref string UserName, ref string PassWord)//登入
		{
			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SignIn : Step 1");			
			try
			{
				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SignIn : Step 2");
				if(System.IO.File.Exists(strKey) == false)
				{
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SignIn : Step 3 - strKey is not exist");
					return ActCommmon.eStatusMsg.Path_Not_Found;
				}				

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SignIn : Step 4");
				// Any current session is closed first, so LogOn always starts from a logged-off
				// framework.
				if (m_ActFramework.IsLoggedOn)
				{
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SignIn : Step 5 - m_ActFramework.IsLoggedOn == true" );
					m_ActFramework.LogOff();
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SignIn : Step 6 - LogOff" );
				}

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SignIn : Step 7");
				m_ActFramework.LogOn(strKey, UserName, PassWord);

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SignIn : Step 8");
				// The path is stored only after LogOn returns without throwing. A failed sign-in
				// leaves m_DBPath with its previous value.
				m_DBPath = strKey;

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SignIn : Step 9");
				return ActCommmon.eStatusMsg.Success;
			}
			catch (Exception ex)
			{
				// Failures are sorted by text. ToString includes the exception type, message,
				// inner exceptions and stack, and the phrase is searched case-insensitively. A
				// match gives Wrong_ID_PW; anything else gives Other_Error.
				if (ex.ToString().IndexOf("Log on information is incorrect", StringComparison.OrdinalIgnoreCase) >= 0)
				{
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.ERROR, "ActV20.1.SignIn (Wrong_ID_PW)" + ex.Message);
					return ActCommmon.eStatusMsg.Wrong_ID_PW;
				}
				else
				{
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.ERROR, "ActV20.1.SignIn(Other_Error)" + ex.Message);
					return ActCommmon.eStatusMsg.Other_Error;
				}
			}		
		}

		/// <summary>
		/// Returns true when no session is open, since there is nothing to close, and false only
		/// when LogOff throws. IsLoggedOn is read before the try block, so Init must have run.
		/// </summary>
		public bool SignOff()//登出
		{
			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SignOff : Step 1");
			if (m_ActFramework.IsLoggedOn)
			{
				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SignOff : Step 2");
				try
				{
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SignOff : Step 3");
					m_ActFramework.LogOff();

					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SignOff : Step 4");
					return true;					
				}
				catch (Exception ex)
				{
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.ERROR, "ActV20.1.SignOff" + ex.Message);
					return false;
				}
			}
			else
			{
				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SignOff : Step 5");
				return true;
			}
		}

		/// <summary>
		/// Replaces m_AllContacts with a fresh list of all contacts and returns its size. On
		/// failure out_Count is -1 and the previous snapshot may already have been replaced or left
		/// as it was, depending on where the exception arose.
		/// </summary>
		public bool GetContactCount(out int out_Count) //取得All Contact
		{
			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactCount : Step 1");
			try
			{
				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactCount : Step 2");
				m_AllContacts = m_ActFramework.Contacts.GetContacts(null);
				out_Count = 0;
				out_Count = m_AllContacts.Count;	
				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactCount : Step 3 - m_AllContacts.count " + out_Count.ToString());
				return true;
			}
			catch(Exception ex)
			{				
				out_Count = -1;
				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.ERROR, "ActV20.1.GetContactCount(Exception)" +ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Reads one entry of the snapshot from GetContactCount, which must have run first because
		/// this method has no try block. With Count 5, indexes 0 to 4 succeed; 5 or -1 return false
		/// with strID null and updatetime at DateTime's default.
		/// </summary>
		public bool GetContactIDByIndex(int index, out string strID, out DateTime updatetime)//by Index Get ID,Time
		{
			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactIDByIndex : Step 1");
			updatetime = new DateTime();
			strID = null;
			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactIDByIndex : Step 2");
			if(index < m_AllContacts.Count && index >=0)
			{
				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactIDByIndex : Step 3");
				// The ID is the Guid in string form, which GetContactByID can parse back.
				strID = m_AllContacts[index].ID.ToString();

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactIDByIndex : Step 4 - strID : " + strID);
				// The edit date is read through FillFieldDate, so a contact with no EDITDATE
				// reports 0001-01-01 00:00.
				updatetime = (DateTime)FillFieldDate(m_AllContacts[index], "TBL_CONTACT.EDITDATE");
				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactIDByIndex  Step 5 - ID:" + strID + ",Time:" + updatetime.ToString());
				return true;
			}
				
			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactIDByIndex : Step 6 - false");
			return false;
		}

		/// <summary>
		/// Looks up the field descriptor by its table-qualified name, such as
		/// "TBL_CONTACT.FIRSTNAME", and reports whether the SDK marks it read-only. The ref
		/// argument is not modified.
		/// </summary>
		private bool IsReadOnlyField(ref string FieldName)
		{
			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.IsReadOnlyField : Step 1");
			Act.Framework.Contacts.ContactFieldDescriptor contactFieldDescriptor;

			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.IsReadOnlyField : Step 2");
			contactFieldDescriptor = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);
			
			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.IsReadOnlyField : Step 3");		
			return contactFieldDescriptor.IsReadOnly;
		}

		/// <summary>
		/// new Guid throws FormatException for a string that is not a GUID. Callers catch this in
		/// their own try blocks.
		/// </summary>
		private Act.Framework.Contacts.Contact GetContactByID(string strID)
		{
			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByID : Step 1");
			System.Guid[] contactIDs = new System.Guid[] { new System.Guid(strID) };

			// The search is by ID only. Zero results give null, and otherwise the first contact in
			// the result list is returned.
			ContactList searchResult = m_ActFramework.Contacts.GetContactsByID(null, contactIDs);

			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByID : Step 2");
			if (searchResult.Count < 1)
			{
				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByID : Step 3 - null");
				return null;
			}

			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByID : Step 4");
			return searchResult[0];
		}

		/// <summary>
		/// Shared lookup behind FillFieldString and FillFieldDate. It resolves the descriptor for
		/// the field name each time and reads that field's raw value from the contact.
		/// </summary>
		private object RetrieveFieldValue(Act.Framework.Contacts.Contact CurrentContact, string FieldName)
		{
			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.RetrieveFieldValue(object) : Step 1");
			Act.Framework.Contacts.ContactFieldDescriptor contactFieldDescriptor;
			contactFieldDescriptor = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);

			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.RetrieveFieldValue(object) : Step 2");
			return contactFieldDescriptor.GetValue(CurrentContact);
		}
		/// <summary>
		/// A null value becomes String.Empty, so callers always get a non-null string. A value of
		/// another type makes the cast throw InvalidCastException.
		/// </summary>
		private string FillFieldString(Act.Framework.Contacts.Contact CurrentContact, string FieldName)
		{
			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.RetrieveFieldValue(string) : Step 1");
			Object ObjField = RetrieveFieldValue(CurrentContact, FieldName);

			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.RetrieveFieldValue(string) : Step 2");
			string result = (ObjField == null) ? String.Empty : (string)ObjField;

			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.RetrieveFieldValue(string) : Step 3");
			return result;
		}
		/// <summary>
		/// A null value becomes the default DateTime (0001-01-01), which GetContactByCard treats as
		/// "no birthday" and GetContactIDByIndex returns as the edit time.
		/// </summary>
		private DateTime FillFieldDate(Act.Framework.Contacts.Contact CurrentContact, string FieldName)
		{
			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.RetrieveFieldValue(DateTime) : Step 1");
			Object ObjField = RetrieveFieldValue(CurrentContact, FieldName);

			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.RetrieveFieldValue(DateTime) : Step 2");
			DateTime result = (ObjField == null) ? new DateTime() : (DateTime)ObjField;

			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.RetrieveFieldValue(DateTime) : Step 3");
			return result;
		}

		/// <summary>
		/// Overwrites an existing card in place with the contact's data: names, organization,
		/// phones, two addresses, email, web, IM, birthday, ten custom fields, tagged notes, images
		/// and optionally groups. It returns false for a null card, an unknown or malformed ID, or
		/// any exception. After an exception the card may be partly updated.
		/// </summary>
		public bool GetContactByCard(string strID, ref WSCard rCard, bool IsKeepCategoryInfo)//依ID取Card
		{
			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 1");
			if (rCard == null)
			{
				return false;
			}

			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 2");

			Act.Framework.Contacts.Contact searchContact = null;
			try
			{
				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 3");
				searchContact = GetContactByID(strID);

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 4");
				if (searchContact == null)
				{
					return false;
				}

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 5");
				// Only entry 0 of Name is written. An empty collection gets one blank entry first
				// so the index exists.
				if (rCard.Name.Count == 0)
				{
					rCard.Name.AddEmpty();
				}

				rCard.Name[0].FirstName = FillFieldString(searchContact, "TBL_CONTACT.FIRSTNAME");
				rCard.Name[0].MiddleName = FillFieldString(searchContact, "TBL_CONTACT.MIDDLENAME");
				rCard.Name[0].LastName = FillFieldString(searchContact, "TBL_CONTACT.LASTNAME");

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 6");
				// Organization follows the same rule as Name: one blank entry is added when the
				// list is empty, and only entry 0 is filled.
				if (rCard.Organization.Count == 0)
				{
					rCard.Organization.AddEmpty();
				}

				// Company is taken from the contact's property rather than through a field
				// descriptor like the other values.
				rCard.Organization[0].Company = searchContact.Company;
				rCard.Organization[0].Department = FillFieldString(searchContact, "TBL_CONTACT.DEPARTMENT");
				rCard.Organization[0].Position = FillFieldString(searchContact, "TBL_CONTACT.JOBTITLE");

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 7 - rCard.Organization[0].Company" + rCard.Organization[0].Company);
				rCard.SetFieldString(WCFieldID.Office_TEL1, FillFieldString(searchContact, "TBL_CONTACT.BUSINESS_PHONE")); //Office_TEL1
				rCard.SetFieldString(WCFieldID.Home_TEL1, FillFieldString(searchContact, "TBL_CONTACT.HOME_PHONE")); //Home_TEL1
				rCard.SetFieldString(WCFieldID.Mobile1, FillFieldString(searchContact, "TBL_CONTACT.MOBILE_PHONE"));
				rCard.SetFieldString(WCFieldID.Office_FAX1, FillFieldString(searchContact, "TBL_CONTACT.FAX_PHONE"));
				rCard.SetFieldString(WCFieldID.Pager1, FillFieldString(searchContact, "TBL_CONTACT.PAGER_PHONE"));
				rCard.SetFieldString(WCFieldID.Other_TEL1, FillFieldString(searchContact, "TBL_CONTACT.ALTERNATE_PHONE"));

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 8");
				// The business address is edited on the card's existing field when there is one.
				// Otherwise a new field is built, and it is added to the card only through
				// SetField below.
				WSField rField = null;
				rField = rCard.GetField(WCFieldID.Office_Address1);
				if (rField == null)
				{
					rField = new WSField(WCFieldID.Office_Address1);
				}
				// Fields whose GetBinInfo is null are neither filled nor stored, so the card keeps
				// whatever it had for that address.
				if (rField.GetBinInfo() != null)
				{
					// The charset comes from the product's UI language and is set before the
					// parts. CheckAddrFmt runs only after all five parts are assigned, and
					// SetField then writes the field back into the card.
					rField.GetBinInfo().RegCharSet = WSKernel.UICharsetToRegCharset(GetSystem().GetProduct().UILanguage);
					rField.GetBinInfo().country = FillFieldString(searchContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME"); //Office_Address1
					rField.GetBinInfo().city = FillFieldString(searchContact, "TBL_CONTACT.BUSINESS_CITY");
					rField.GetBinInfo().state = FillFieldString(searchContact, "TBL_CONTACT.BUSINESS_STATE");					
					rField.GetBinInfo().zip = FillFieldString(searchContact, "TBL_CONTACT.BUSINESS_POSTALCODE");
					rField.GetBinInfo().Street = FillFieldString(searchContact, "TBL_CONTACT.BUSINESS_LINE1");
					rField.GetBinInfo().CheckAddrFmt();
					rCard.SetField(ref rField);
				}

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 9");
				// Same steps as the business address, using the HOME_* fields for the home
				// address.
				rField = rCard.GetField(WCFieldID.Home_Address1);
				if (rField == null)
				{
					rField = new WSField(WCFieldID.Home_Address1);
				}
				if (rField.GetBinInfo() != null)
				{
					rField.GetBinInfo().RegCharSet = WSKernel.UICharsetToRegCharset(GetSystem().GetProduct().UILanguage);
					rField.GetBinInfo().country = FillFieldString(searchContact, "TBL_CONTACT.HOME_COUNTRYNAME"); //Home_Address1
					rField.GetBinInfo().city = FillFieldString(searchContact, "TBL_CONTACT.HOME_CITY");
					rField.GetBinInfo().state = FillFieldString(searchContact, "TBL_CONTACT.HOME_STATE");
					rField.GetBinInfo().zip = FillFieldString(searchContact, "TBL_CONTACT.HOME_POSTALCODE");
					rField.GetBinInfo().Street = FillFieldString(searchContact, "TBL_CONTACT.HOME_LINE1");
					rField.GetBinInfo().CheckAddrFmt();
					rCard.SetField(ref rField);
				}

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 10");
				rCard.SetFieldString(WCFieldID.Office_Email1, FillFieldString(searchContact, "TBL_CONTACT.BUSINESS_EMAIL")); //Office_Email1
				rCard.SetFieldString(WCFieldID.Home_Email1, FillFieldString(searchContact, "TBL_CONTACT.PERSONAL_EMAIL")); //Home_Email1
				rCard.SetFieldString(WCFieldID.Office_Web1, FillFieldString(searchContact, "TBL_CONTACT.CONTACTWEBADDRESS")); //Other_Web1
				rCard.SetFieldString(WCFieldID.Skype1, FillFieldString(searchContact, "TBL_CONTACT.INSTANTMSGID")); //Skype1

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 11");
				// A default date (0001-01-01, which FillFieldDate also returns for an empty field)
				// or any year of 4000 or later removes the birthday from the card, so an empty Act
				// field never shows as a real date.
				DateTime dt = FillFieldDate(searchContact, "TBL_CONTACT.BIRTHDATE");
				if (dt.Year >= 4000 || (dt.Year == 1 && dt.Month == 1 && dt.Day == 1))
				{
					rCard.RemoveFieldByFieldID(WCFieldID.Birthday);//生日;
				}
				else
				{
					// A birthday the card already has is updated in place. Otherwise a new field
					// is created and added.
					rField = rCard.GetField(WCFieldID.Birthday);
					if (rField != null)
					{
						rField.SetValue(dt);
					}
					else
					{
						rField = new WSField(WCFieldID.Birthday);
						rField.SetValue(dt);
						rCard.SetField(ref rField);
					}
				}

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 12");
				rCard.SetFieldString(WCFieldID.User_Custom_Content1, FillFieldString(searchContact, "TBL_CONTACT.USER1"));
				rCard.SetFieldString(WCFieldID.User_Custom_Content2, FillFieldString(searchContact, "TBL_CONTACT.USER2"));
				rCard.SetFieldString(WCFieldID.User_Custom_Content3, FillFieldString(searchContact, "TBL_CONTACT.USER3"));
				rCard.SetFieldString(WCFieldID.User_Custom_Content4, FillFieldString(searchContact, "TBL_CONTACT.USER4"));
				rCard.SetFieldString(WCFieldID.User_Custom_Content5, FillFieldString(searchContact, "TBL_CONTACT.USER5"));
				rCard.SetFieldString(WCFieldID.User_Custom_Content6, FillFieldString(searchContact, "TBL_CONTACT.USER6"));
				rCard.SetFieldString(WCFieldID.User_Custom_Content7, FillFieldString(searchContact, "TBL_CONTACT.USER7"));
				rCard.SetFieldString(WCFieldID.User_Custom_Content8, FillFieldString(searchContact, "TBL_CONTACT.USER8"));
				rCard.SetFieldString(WCFieldID.User_Custom_Content9, FillFieldString(searchContact, "TBL_CONTACT.USER9"));
				rCard.SetFieldString(WCFieldID.User_Custom_Content10, FillFieldString(searchContact, "TBL_CONTACT.USER10"));

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 13");
				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.INFO, "ActImp.GetContactByCard :GetNotes");
				// The contact's notes are fetched once and reused below for both the text notes
				// and the image notes. The RichTextBox turns each note's RTF into plain text so
				// the tag can be tested.
				NoteList notes = m_ActFramework.Notes.GetNotes(null, searchContact);
				using RichTextBox oRichTextBox = new RichTextBox();

				// Text from every matching note is concatenated in list order with no separator.
				// With no tagged note the card's note is set to an empty string, which clears any
				// older value.
				string NoteTemp = "";
				for (int iNoteIndex = 0; iNoteIndex < notes.Count; iNoteIndex++)
				{
					if (!string.IsNullOrEmpty(notes[iNoteIndex].NoteText))
					{
						oRichTextBox.Rtf = notes[iNoteIndex].NoteText;

						// The tag must be at position 0 and matches case-insensitively. Text that
						// contains the tag elsewhere is ignored.
						if (oRichTextBox.Text.IndexOf("[WorldCard_" + "Note]", StringComparison.OrdinalIgnoreCase) == 0) //If Notes.Content's StartWith [WorldCard_Note] then get
						{
							// 16 is the length of "[WorldCard_Note]", so "[WorldCard_Note]Hello"
							// yields "Hello".
							string TmpStr = oRichTextBox.Text.Substring(16);
							NoteTemp = NoteTemp + TmpStr;
						}
					}
				}

				rCard.SetFieldString(WCFieldID.Note, NoteTemp);
				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 14");

				bool bIsFrontImg = false;
				bool bIsBackImg = false;
				bool bIsLogo = false;
				bool bIsLocked = false;

				// Images are read only after a successful SignIn has set m_DBPath. Otherwise all
				// three images are cleared by the steps after this block.
				if (!string.IsNullOrEmpty(m_DBPath))
				{
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 15");
					string DBTmpStr = "";
					string TmpStr = "";
					string PicTmpStr = "";

					// The folder part of the database path, so "C:\Data\My.pad" gives "C:\Data". A
					// path with no backslash makes LastIndexOf return -1 and Substring throw, and
					// the method then returns false.
					DBTmpStr = m_DBPath.Substring(0, m_DBPath.LastIndexOf(@"\", StringComparison.OrdinalIgnoreCase));
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 16 - DBTmpStr : " + DBTmpStr);
					
					for (int iNoteIndex = 0; iNoteIndex < notes.Count; iNoteIndex++)
					{
						// Only notes that have both an attachment and text are tested for image
						// tags. The tags are checked in the order Logo, FrontImage, BackImage.
						if (notes[iNoteIndex].HasAttachment && !string.IsNullOrEmpty(notes[iNoteIndex].NoteText))
						{
							GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 17 - NoteAttImage has Attachment");
							oRichTextBox.Rtf = notes[iNoteIndex].NoteText;
							
							if (oRichTextBox.Text.IndexOf("[WorldCard_" + "Logo]", StringComparison.OrdinalIgnoreCase) == 0) //If Notes.Content's StartWith [WorldCard_Logo] then get
							{
								GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 18 - WorldCard_Logo");
								Attachment attachment = notes[iNoteIndex].Attachment;
								// string.Compare here is case-sensitive, so an attachment with
								// extension ".JPG" is skipped and its image is cleared later.
								if (string.Compare(attachment.FileExtension, ".jpg") == 0) //SelfCard is only support .jpg
								{
									GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 19 - WorldCard_Logo");
									// The first two characters of the attachment path are dropped
									// and the rest is cut at its first backslash: "C:\Att\x.jpg"
									// gives "\Att\x.jpg". A path with no backslash after them
									// makes Substring(-1) throw.
									TmpStr = attachment.FileName.Substring(2);
									GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 20 - WorldCard_Logo TmpStr : " + TmpStr);
									int PicIndex = TmpStr.IndexOf(@"\", StringComparison.OrdinalIgnoreCase);
									PicTmpStr = TmpStr.Substring(PicIndex);
									GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 21 - WorldCard_Logo PicTmpStr : " + PicTmpStr);

									// The card takes its logo from the attachment's file path.
									// Only a true result sets bIsLogo; a false result leaves the
									// logo to be cleared after the loop.
									bIsLocked = rCard.UpdateImage(attachment.FileName, WSCard.CardImageType.CIT_LOGO);
									GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 22 - update logo rtn : " + bIsLocked.ToString());

									if (bIsLocked)
									{
										bIsLogo = true;
									}  
								} //EndOf Support ext!=jpg
							}//EndOf Logo
							else if (oRichTextBox.Text.IndexOf("[WorldCard_" + "FrontImage]", StringComparison.OrdinalIgnoreCase) == 0) //If Notes.Content's StartWith [WorldCard_FrontImage] then get
							{
								GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 23 - WorldCard_FrontImage ");
								Attachment attachment = notes[iNoteIndex].Attachment;

								if (string.Compare(attachment.FileExtension, ".jpg") == 0) //SelfCard is only support .jpg
								{
									TmpStr = attachment.FileName.Substring(2);
									GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 24 - TmpStr : " + TmpStr);
									int PicIndex = TmpStr.IndexOf(@"\", StringComparison.OrdinalIgnoreCase);
									PicTmpStr = TmpStr.Substring(PicIndex);
									GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 25 - PicTmpStr : " + PicTmpStr);

									// As with the logo, a true result from UpdateImage is what
									// marks the front image as found.
									bIsLocked = rCard.UpdateImage(attachment.FileName, WSCard.CardImageType.CIT_FRONT);
									GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 26 - update FrontImage rtn : " + bIsLocked.ToString());

									if (bIsLocked)
									{
										bIsFrontImg = true;
									}
								}
							}
							else if (oRichTextBox.Text.IndexOf("[WorldCard_" + "BackImage]", StringComparison.OrdinalIgnoreCase) == 0) //If Notes.Content's StartWith [WorldCard_BackImage] then get
							{
								GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 27 - WorldCard_BackImage ");
								Attachment attachment = notes[iNoteIndex].Attachment;
								if (string.Compare(attachment.FileExtension, ".jpg") == 0) //SelfCard is only support .jpg
								{
									TmpStr = attachment.FileName.Substring(2);
									GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 28 - TmpStr : " + TmpStr);
									int PicIndex = TmpStr.IndexOf(@"\", StringComparison.OrdinalIgnoreCase);
									PicTmpStr = TmpStr.Substring(PicIndex);
									GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 29 - PicTmpStr : " + PicTmpStr);

									// As with the logo, a true result from UpdateImage is what
									// marks the back image as found.
									bIsLocked = rCard.UpdateImage(attachment.FileName, WSCard.CardImageType.CIT_BACK);
									GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 30 - update BackImage rtn : " + bIsLocked.ToString());

									if (bIsLocked)
									{
										bIsBackImg = true;
									}
								}
							}
						}//EndOf HasAttachment
					}//EndOf Notes
				}// EndOf m_DBPath

				// Any image not loaded from a tagged attachment is reset with an empty path, so
				// the card never keeps an image the contact no longer has.
				if (!bIsFrontImg)
				{
					bIsLocked = rCard.UpdateImage("", WSCard.CardImageType.CIT_FRONT);
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 31 - update FrontPic to card, rtn : " + bIsLocked.ToString());
				}
				if (!bIsBackImg)
				{
					rCard.UpdateImage("", WSCard.CardImageType.CIT_BACK);
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 32 - update BackPic to card, rtn : " + bIsLocked.ToString());
				}
				if (!bIsLogo)
				{
					rCard.UpdateImage("", WSCard.CardImageType.CIT_LOGO);
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 33 - update Logo to card, rtn : " + bIsLocked.ToString());
				}

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 34");
				// When true, the name of each static group that contains the contact is added to
				// the card's categories, sorted by the FULLNAME field and skipping empty names.
				// Categories the card already has are not removed first. When false, all
				// categories are removed.
				if (IsKeepCategoryInfo)
				{
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 35 , IsKeepCategoryInfo = true");
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 36 , Get CategoryInfo");
					SortCriteria[] scCriteria;
					Act.Framework.Contacts.ContactFieldDescriptor cfdContactFieldDescriptor;
					cfdContactFieldDescriptor = m_ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.FULLNAME", true);
					scCriteria = new SortCriteria[] { new SortCriteria(cfdContactFieldDescriptor, ListSortDirection.Ascending) };
					GroupList groups = m_ActFramework.Groups.GetGroupsByStaticContact(searchContact, scCriteria);

					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 37 , GetGroupsByStaticContact");
					for (int i = 0; i < groups.Count; i++)
					{
						if (!string.IsNullOrEmpty(groups[i].Name))
						{
							rCard.Category.AddCate(null, groups[i].Name);
						}
					}
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 38");
				}
				else
				{
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 39");
					rCard.Category.RemoveAll();
				}

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.GetContactByCard : Step 40");
				return true;
			}
			catch (Exception ex)
			{
				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.ERROR, "ActV20.1.GetContactByCard(Exception) : " + ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Writes one field and saves the contact at once. A null value returns without writing, so
		/// null means "leave as is" while "" clears the field. A default DateTime is turned into
		/// null, which clears a date field. Read-only fields are skipped silently. A value whose
		/// runtime type does not match the given type makes the cast throw.
		/// </summary>
		private void UpdateFieldValue(
			ref Act.Framework.Contacts.Contact CurrentContact,
			string FieldName,
			object FieldValue,
			ActCommmon.FieldType type)
		{
			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.UpdateFieldValue : Step 1");
			if (FieldValue == null)
			{
				return;
			}

			if (type == ActCommmon.FieldType.DateTime)
			{
				if ((DateTime)FieldValue == new DateTime())
				{
					FieldValue = null; // a default date is no date: the field is cleared
				}
			}

			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.UpdateFieldValue : Step 2");
			Act.Framework.Contacts.ContactFieldDescriptor oContactFieldDescriptor;
			oContactFieldDescriptor = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);

			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.UpdateFieldValue : Step 3");
			// The descriptor is looked up by name on every call. A name the SDK does not know
			// fails here and ends the caller's whole update.
			if (oContactFieldDescriptor.IsReadOnly == false)
			{
				switch (type)
				{
					case ActCommmon.FieldType.Boolean:
						oContactFieldDescriptor.SetValue(CurrentContact, (bool)FieldValue);
						break;
					case ActCommmon.FieldType.DateTime:
						oContactFieldDescriptor.SetValue(CurrentContact, (DateTime?)FieldValue);
						break;
					case ActCommmon.FieldType.Int32:
						oContactFieldDescriptor.SetValue(CurrentContact, (Int32)FieldValue);
						break;
					case ActCommmon.FieldType.String:
						oContactFieldDescriptor.SetValue(CurrentContact, (string)FieldValue);
						break;
					default:
						oContactFieldDescriptor.SetValue(CurrentContact, FieldValue);
						break;
				}
				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.UpdateFieldValue : Step 4");
				// Each field is saved on its own, so fields written before a failing one stay
				// saved even though SetContactByCard then returns false.
				CurrentContact.Update();
				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.UpdateFieldValue : Step 5");
			}
		}

		/// <summary>
		/// Writes a card back to an existing contact, one field at a time through UpdateFieldValue,
		/// then notes, images if IsKeepImg is set, and groups. It saves the contact and returns its
		/// LastModified in UpdateTime. It returns false for an unknown ID. On an exception it
		/// stops, appends a localized message to ErrorMsg and returns false, with earlier fields
		/// already saved.
		/// </summary>
		public bool SetContactByCard(string strID, WSCard rCard, ref DateTime UpdateTime, bool IsKeepImg, ref string ErrorMsg, ref int ErrorCnt)//依ID更新Card
		{
			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 1");
			// Holds the bracketed tag of the field being written. It is set before each write so
			// the catch block can name the field that failed, and it stays empty if the failure
			// comes before the first field.
			string strActCommaVersion = "";

			try
			{
				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 2");
				Act.Framework.Contacts.Contact oCurrentContact = GetContactByID(strID);
				if (oCurrentContact == null)
				{
					return false;
				}

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 3");
				string NameTmp = "";
				if (rCard.Name.Count > 0)
				{
					strActCommaVersion = "[FULLNAME]";
					// The three parts are joined with single spaces whether or not they are empty,
					// so "Ann", "", "Lee" becomes "Ann  Lee" with two spaces. A card with no Name
					// entry leaves FULLNAME unchanged.
					NameTmp = rCard.Name[0].FirstName + " " + rCard.Name[0].MiddleName + " " + rCard.Name[0].LastName;
					UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.FULLNAME", NameTmp, ActCommmon.FieldType.String);
				}

				// Only Organization entry 0 is written. A card with none leaves company,
				// department and job title unchanged.
				if (rCard.Organization.Count > 0)
				{
					strActCommaVersion = "[COMPANYNAME]";
					UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.COMPANYNAME", rCard.Organization[0].Company, ActCommmon.FieldType.String);
					strActCommaVersion = "[DEPARTMENT]";
					UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.DEPARTMENT", rCard.Organization[0].Department, ActCommmon.FieldType.String);
					strActCommaVersion = "[JOBTITLE]";
					UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.JOBTITLE", rCard.Organization[0].Position, ActCommmon.FieldType.String);
				}

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 4");
				NameTmp = rCard.GetFieldString(WCFieldID.Office_TEL1);

				// When rCard.Phone.IsFull is true and this slot is empty on the card, the Act
				// field keeps its value. In every other case the card value is passed on, and a
				// null result leaves the field as is in UpdateFieldValue. The same rule repeats
				// for each phone below.
				if (rCard.Phone.IsFull && string.IsNullOrEmpty(NameTmp))
				{
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 5 , Phone is full && Office_TEL1 is not exist");
				}
				else
				{
					strActCommaVersion = "[BUSINESS_PHONE]";
					UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.BUSINESS_PHONE", NameTmp, ActCommmon.FieldType.String);
				}

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 6");
				NameTmp = rCard.GetFieldString(WCFieldID.Home_TEL1);

				if (rCard.Phone.IsFull && string.IsNullOrEmpty(NameTmp))
				{
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 7 , Phone is full && Home_TEL1 is not exist");
				}
				else
				{
					strActCommaVersion = "[HOME_PHONE]";
					UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.HOME_PHONE", NameTmp, ActCommmon.FieldType.String);
				}

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 8");
				NameTmp = rCard.GetFieldString(WCFieldID.Mobile1);

				if (rCard.Phone.IsFull && string.IsNullOrEmpty(NameTmp))
				{
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 9 , Phone is full && Mobile1 is not exist");
				}
				else
				{
					strActCommaVersion = "[MOBILE_PHONE]";
					UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.MOBILE_PHONE", NameTmp, ActCommmon.FieldType.String);
				}

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 10");
				NameTmp = rCard.GetFieldString(WCFieldID.Office_FAX1);

				if (rCard.Phone.IsFull && string.IsNullOrEmpty(NameTmp))
				{
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 11 , Phone is full && Mobile1 is not exist");
				}
				else
				{
					strActCommaVersion = "[FAX_PHONE]";
					UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.FAX_PHONE", NameTmp, ActCommmon.FieldType.String);
				}

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 12");
				NameTmp = rCard.GetFieldString(WCFieldID.Pager1);

				if (rCard.Phone.IsFull && string.IsNullOrEmpty(NameTmp))
				{
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 13 , Phone is full && Mobile1 is not exist");
				}
				else
				{
					strActCommaVersion = "[PAGER_PHONE]";
					UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.PAGER_PHONE", NameTmp, ActCommmon.FieldType.String);
				}

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 14");
				NameTmp = rCard.GetFieldString(WCFieldID.Other_TEL1);

				if (rCard.Phone.IsFull && string.IsNullOrEmpty(NameTmp))
				{
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 15 , Phone is full && Other_TEL1 is not exist");
				}
				else
				{
					strActCommaVersion = "[ALTERNATE_PHONE]";
					UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.ALTERNATE_PHONE", NameTmp, ActCommmon.FieldType.String);
				}

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 16");
				// When rCard.Address.IsFull is true and the card has no business address, the Act
				// address is kept. Otherwise the five parts are copied from the card's field, or
				// all five are blanked when the field or its GetBinInfo is missing.
				WSField rField = rCard.Field(WCFieldID.Office_Address1);
				if (rCard.Address.IsFull && rField == null)
				{
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 17 , Address1 is full&& Office_Address1 is not exist");
				}
				else
				{
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 18");
					if (rField != null && rField.GetBinInfo() != null)
					{
						strActCommaVersion = "[BUSINESS_COUNTRYNAME]";
						UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME", rField.GetBinInfo().country, ActCommmon.FieldType.String);
						strActCommaVersion = "[BUSINESS_CITY]";
						UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.BUSINESS_CITY", rField.GetBinInfo().city, ActCommmon.FieldType.String);
						strActCommaVersion = "[BUSINESS_STATE]";
						UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.BUSINESS_STATE", rField.GetBinInfo().state, ActCommmon.FieldType.String);
						strActCommaVersion = "[BUSINESS_POSTALCODE]";
						UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.BUSINESS_POSTALCODE", rField.GetBinInfo().zip, ActCommmon.FieldType.String);
						strActCommaVersion = "[BUSINESS_LINE1]";
						GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 19");
						UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.BUSINESS_LINE1", rField.GetBinInfo().Street, ActCommmon.FieldType.String);
					}
					else
					{
						// These are empty strings, not null, so UpdateFieldValue really writes
						// them and clears the stored business address.
						strActCommaVersion = "[BUSINESS_COUNTRYNAME]";
						UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME", "", ActCommmon.FieldType.String);
						strActCommaVersion = "[BUSINESS_CITY]";
						UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.BUSINESS_CITY", "", ActCommmon.FieldType.String);
						strActCommaVersion = "[BUSINESS_STATE]";
						UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.BUSINESS_STATE", "", ActCommmon.FieldType.String);
						strActCommaVersion = "[BUSINESS_POSTALCODE]";
						UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.BUSINESS_POSTALCODE", "", ActCommmon.FieldType.String);
						strActCommaVersion = "[BUSINESS_LINE1]";
						UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.BUSINESS_LINE1", "", ActCommmon.FieldType.String);

						GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 20");
					}
				}

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 21");
				// Home address follows the same three-way rule as the business address, using the
				// HOME_* fields.
				rField = rCard.Field(WCFieldID.Home_Address1);
				if (rCard.Address.IsFull && rField == null)
				{
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 22 , Address1 is full&& Home_Address1 is not exist");
				}
				else
				{
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 23");
					if (rField != null && rField.GetBinInfo() != null)
					{
						strActCommaVersion = "[HOME_COUNTRYNAME]";
						UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.HOME_COUNTRYNAME", rField.GetBinInfo().country, ActCommmon.FieldType.String);
						strActCommaVersion = "[HOME_CITY]";
						UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.HOME_CITY", rField.GetBinInfo().city, ActCommmon.FieldType.String);
						strActCommaVersion = "[HOME_STATE]";
						UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.HOME_STATE", rField.GetBinInfo().state, ActCommmon.FieldType.String);
						strActCommaVersion = "[HOME_POSTALCODE]";
						UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.HOME_POSTALCODE", rField.GetBinInfo().zip, ActCommmon.FieldType.String);
						strActCommaVersion = "[HOME_LINE1]";
						UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.HOME_LINE1", rField.GetBinInfo().Street, ActCommmon.FieldType.String);

						GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 24");
					}
					else
					{
						strActCommaVersion = "[HOME_COUNTRYNAME]";
						UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.HOME_COUNTRYNAME", "", ActCommmon.FieldType.String);
						strActCommaVersion = "[HOME_CITY]";
						UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.HOME_CITY", "", ActCommmon.FieldType.String);
						strActCommaVersion = "[HOME_STATE]";
						UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.HOME_STATE", "", ActCommmon.FieldType.String);
						strActCommaVersion = "[HOME_POSTALCODE]";
						UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.HOME_POSTALCODE", "", ActCommmon.FieldType.String);
						strActCommaVersion = "[HOME_LINE1]";
						UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.HOME_LINE1", "", ActCommmon.FieldType.String);
						GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 25");
					}
				}

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 26");
				NameTmp = rCard.GetFieldString(WCFieldID.Office_Email1);

				// Emails, web address and IM use the same IsFull rule as the phones, each checked
				// against its own card collection (EMail, Web, Ims).
				if (rCard.EMail.IsFull && string.IsNullOrEmpty(NameTmp))
				{
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 27 , Email is full && Office_Email1 is not exist");
				}
				else
				{
					strActCommaVersion = "[BUSINESS_EMAIL]";
					UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.BUSINESS_EMAIL", NameTmp, ActCommmon.FieldType.String);
				}

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 28");
				NameTmp = rCard.GetFieldString(WCFieldID.Home_Email1);

				if (rCard.EMail.IsFull && string.IsNullOrEmpty(NameTmp))
				{
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 29 , EMail is full && Home_Email1 is not exist");
				}
				else
				{
					strActCommaVersion = "[PERSONAL_EMAIL]";
					UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.PERSONAL_EMAIL", NameTmp, ActCommmon.FieldType.String);
				}

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 30");
				NameTmp = rCard.GetFieldString(WCFieldID.Office_Web1);

				if (rCard.Web.IsFull && string.IsNullOrEmpty(NameTmp))
				{
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 31 , Web is full && Office_Web1 is not exist");
				}
				else
				{
					strActCommaVersion = "[CONTACTWEBADDRESS]";
					UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.CONTACTWEBADDRESS", NameTmp, ActCommmon.FieldType.String);
				}

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 32");
				NameTmp = rCard.GetFieldString(WCFieldID.Skype1);

				if (rCard.Ims.IsFull && string.IsNullOrEmpty(NameTmp))
				{
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 33 , Im is full && Skype1 is not exist");
				}
				else
				{
					strActCommaVersion = "[INSTANTMSGID]";
					UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.INSTANTMSGID", NameTmp, ActCommmon.FieldType.String);
				}

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 34");
				// Three cases. The Act birthday is kept when rCard.Date.IsFull is true and the
				// card has no birthday; the card's date is written when it has one; otherwise the
				// default date is sent to clear it.
				rField = rCard.GetField(WCFieldID.Birthday);
				if (rCard.Date.IsFull && rField == null)
				{
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 35 , Date is full && Birthday1 is not exist");
				}
				else if (rField != null)
				{
					strActCommaVersion = "[BIRTHDATE]";
					// A card date equal to the default DateTime is turned into null by
					// UpdateFieldValue, so it clears the birthday as well.
					UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.BIRTHDATE", rField.ToDateTimeValue(), ActCommmon.FieldType.DateTime);
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 36");					
				}
				else
				{
					// When this string parses to the default DateTime (0001-01-01 00:00),
					// UpdateFieldValue converts it to null and the Act birthday is cleared.
					string Default_DT = "0001/01/01";
					strActCommaVersion = "[BIRTHDATE]";
					UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.BIRTHDATE", Convert.ToDateTime(Default_DT), ActCommmon.FieldType.DateTime); 
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 37");
				}

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 38");
				// Custom contents 1 to 10 map to USER1 to USER10. A null from GetFieldString
				// leaves that Act field unchanged.
				strActCommaVersion = "[User_Custom_Content1]";
				UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.USER1", rCard.GetFieldString(WCFieldID.User_Custom_Content1), ActCommmon.FieldType.String);
				strActCommaVersion = "[User_Custom_Content2]";
				UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.USER2", rCard.GetFieldString(WCFieldID.User_Custom_Content2), ActCommmon.FieldType.String);
				strActCommaVersion = "[User_Custom_Content3]";
				UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.USER3", rCard.GetFieldString(WCFieldID.User_Custom_Content3), ActCommmon.FieldType.String);
				strActCommaVersion = "[User_Custom_Content4]";
				UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.USER4", rCard.GetFieldString(WCFieldID.User_Custom_Content4), ActCommmon.FieldType.String);
				strActCommaVersion = "[User_Custom_Content5]";
				UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.USER5", rCard.GetFieldString(WCFieldID.User_Custom_Content5), ActCommmon.FieldType.String);
				strActCommaVersion = "[User_Custom_Content6]";
				UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.USER6", rCard.GetFieldString(WCFieldID.User_Custom_Content6), ActCommmon.FieldType.String);
				strActCommaVersion = "[User_Custom_Content7]";
				UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.USER7", rCard.GetFieldString(WCFieldID.User_Custom_Content7), ActCommmon.FieldType.String);
				strActCommaVersion = "[User_Custom_Content8]";
				UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.USER8", rCard.GetFieldString(WCFieldID.User_Custom_Content8), ActCommmon.FieldType.String);
				strActCommaVersion = "[User_Custom_Content9]";
				UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.USER9", rCard.GetFieldString(WCFieldID.User_Custom_Content9), ActCommmon.FieldType.String);
				strActCommaVersion = "[User_Custom_Content10]";
				UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.USER10", rCard.GetFieldString(WCFieldID.User_Custom_Content10), ActCommmon.FieldType.String);
				strActCommaVersion = "[User_Custom_Content10]";
				UpdateFieldValue(ref oCurrentContact, "TBL_CONTACT.USER10", rCard.GetFieldString(WCFieldID.User_Custom_Content10), ActCommmon.FieldType.String);

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 39");
				// Every note tagged as a card note is deleted before the new one is created, so
				// after this step the contact holds at most one such note.
				NoteList notes = m_ActFramework.Notes.GetNotes(null, oCurrentContact);
				using RichTextBox oRichTextBox = new RichTextBox();

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 40");
				for (int iNoteIndex = 0; iNoteIndex < notes.Count; iNoteIndex++)
				{
					if (!string.IsNullOrEmpty(notes[iNoteIndex].NoteText))
					{
						oRichTextBox.Rtf = notes[iNoteIndex].NoteText;

						if (oRichTextBox.Text.IndexOf("[WorldCard_" + "Note]", StringComparison.OrdinalIgnoreCase) == 0) //If Notes.Content's StartWith [WorldCard_Note] then delete
						{
							m_ActFramework.Notes.DeleteNote(notes[iNoteIndex]);
						}
					}
				}

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 41");
				// One note type and one creation time are shared by the text note and all image
				// notes created in this call.
				NoteType oNoteType = new NoteType(SystemNoteType.Note);
				
				DateTime TimeCreated = DateTime.Now; //Sets what time the note was created.
				if (!string.IsNullOrEmpty(rCard.GetFieldString(WCFieldID.Note)))
				{
					// Setting Text and then reading Rtf turns the plain string into RTF. The tag
					// is placed at position 0 so GetContactByCard will find it. An empty card note
					// creates no note, which leaves the contact with none.
					oRichTextBox.Text = "[WorldCard_" + "Note]" + rCard.GetFieldString(WCFieldID.Note);
					m_ActFramework.Notes.CreateNote(oNoteType, oRichTextBox.Rtf, TimeCreated, false, oCurrentContact).Update();
				}

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 42");
				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 43");
				// With IsKeepImg false, existing image notes are left as they are. With it true,
				// all tagged image notes are deleted and one note is rebuilt for each card image
				// file that exists, so a card with only a front image leaves just a front-image
				// note.
				if (IsKeepImg)
				{
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 44 - IsKeepImg == true");
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 45 - Notes.Count" + notes.Count.ToString());

					for (int iNoteIndex = 0; iNoteIndex < notes.Count; iNoteIndex++)
					{
						if (!string.IsNullOrEmpty(notes[iNoteIndex].NoteText))
						{
							oRichTextBox.Rtf = notes[iNoteIndex].NoteText;
							if (oRichTextBox.Text.IndexOf("[WorldCard_" + "Logo]", StringComparison.OrdinalIgnoreCase) == 0) //If Notes.Content's StartWith [WorldCard_Logo] then delete
							{
								m_ActFramework.Notes.DeleteNote(notes[iNoteIndex]);
								GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 46 - DeleteNoteWorldCard_Logo");								
							}
							else if (oRichTextBox.Text.IndexOf("[WorldCard_" + "FrontImage]", StringComparison.OrdinalIgnoreCase) == 0) //If Notes.Content's StartWith [WorldCard_FrontImage] then delete
							{
								m_ActFramework.Notes.DeleteNote(notes[iNoteIndex]);
								GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 47 - DeleteNoteWorldCard_FrontImage");
							}
							else if (oRichTextBox.Text.IndexOf("[WorldCard_" + "BackImage]", StringComparison.OrdinalIgnoreCase) == 0) //If Notes.Content's StartWith [WorldCard_BackImage] then delete
							{
								m_ActFramework.Notes.DeleteNote(notes[iNoteIndex]);
								GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 48 - DeleteNoteWorldCard_BackImage");
							}
						}
					}
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 49");
					// File.Exists returns false for a null or empty path, so a card with no logo
					// gets no logo note after the deletion above.
					if (File.Exists(rCard.Logo))
					{
						GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 50 - WorldCard_Logo");
						oRichTextBox.Text = "[WorldCard_" + "Logo]";
						Note newNote = m_ActFramework.Notes.CreateNote(oNoteType, oRichTextBox.Rtf, TimeCreated, false, oCurrentContact);
						// The attachment is made from the local image file and attached to the new
						// note. Update then saves note and attachment together.
						newNote.Attachment = m_ActFramework.SupplementalFileManager.CreateAttachment(AttachmentMate.Note, rCard.Logo, "0", false);
						newNote.Attachment.DisplayName = "WorldCard_" + "Logo.jpg";
						newNote.Update();
						GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 51 - WorldCard_Logo");
					}
					if (File.Exists(rCard.Front_Pic))
					{
						GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 52 - WorldCard_FrontImage");
						oRichTextBox.Text = "[WorldCard_" + "FrontImage]";
						Note newNote = m_ActFramework.Notes.CreateNote(oNoteType, oRichTextBox.Rtf, TimeCreated, false, oCurrentContact);
						newNote.Attachment = m_ActFramework.SupplementalFileManager.CreateAttachment(AttachmentMate.Note, rCard.Front_Pic, "0", false);
						newNote.Attachment.DisplayName = "WorldCard_" + "FrontImage.jpg";
						newNote.Update();
						GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 53 - WorldCard_FrontImage");
					}
					if (File.Exists(rCard.Back_Pic))
					{
						GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 54 - WorldCard_BackImage");
						oRichTextBox.Text = "[WorldCard_" + "BackImage]";
						Note newNote = m_ActFramework.Notes.CreateNote(oNoteType, oRichTextBox.Rtf, TimeCreated, false, oCurrentContact);
						newNote.Attachment = m_ActFramework.SupplementalFileManager.CreateAttachment(AttachmentMate.Note, rCard.Back_Pic, "0", false);
						newNote.Attachment.DisplayName = "WorldCard_" + "BackImage.jpg";
						newNote.Update();
						GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 55 - WorldCard_BackImage");
					}				
				}
				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 56");

				// Categories are only added. Groups the contact already belongs to are never left
				// by this step, and a card with no categories skips it.
				if(rCard.Category.Count > 0)
				{
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 57 - rCard.Category.Count > 0");
					// The group calls take a contact list, so the single contact is wrapped in
					// one.
					Act.Framework.Contacts.ContactList searchContact = m_ActFramework.Contacts.GetContactAsContactList(oCurrentContact);
					SortCriteria[] scGroupCriteria;
					Act.Framework.Contacts.ContactFieldDescriptor cfdContactFieldDescriptor;
					cfdContactFieldDescriptor = m_ActFramework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.FULLNAME", true);
					scGroupCriteria = new SortCriteria[] { new SortCriteria(cfdContactFieldDescriptor, ListSortDirection.Ascending) };
					// All groups are read once before the loop. A group created for one card
					// category is not in this list, so a second category with the same name
					// creates another group with that name.
					GroupList currentGroupList = m_ActFramework.Groups.GetGroups(scGroupCriteria);
					bool IsIn = false;

					/*
						//檢查卡片類別名稱，若已存在於Act中則添加聯繫人至類別內
						//若不存在，則添加新類別及聯繫人			 
					*/
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 58");
					// In UTM_SLayerMCate mode the category's own name is matched against group
					// names. In the other mode the name of its root category in the card database
					// tree is matched instead.
					if (GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate)
					{						
						GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 59 - UTM_SLayerMCate");
						for (int iCardGroup = 0; iCardGroup < rCard.Category.Count; iCardGroup++)
						{
							// Categories flagged as unfiled by WCSpecCategory.IsUnFiled never
							// become groups.
							if(WCSQLDB.WCSpecCategory.IsUnFiled(rCard.Category[iCardGroup].ID) == false)
							{
								for (int iActGroup = 0; iActGroup < currentGroupList.Count; iActGroup++)
								{
									// CompareTo is culture-sensitive and case-sensitive. Every
									// group whose name matches receives the contact, so two
									// same-named groups both get it, and a new group is made only
									// when none matched.
									if (rCard.Category[iCardGroup].Name.CompareTo(currentGroupList[iActGroup].Name) == 0)
									{
										IsIn = true;
										currentGroupList[iActGroup].AppendStaticContacts(searchContact);
										currentGroupList[iActGroup].Update();
									}
								}
								if (IsIn == false)
								{
									Act.Framework.Groups.Group NewCreateGroup = m_ActFramework.Groups.CreateGroup();
									NewCreateGroup.Name = rCard.Category[iCardGroup].Name;
									NewCreateGroup.SetStaticContacts(searchContact);
									NewCreateGroup.Update();
								}
								// Reset for the next category, so a match for one category cannot
								// stop a group being created for the next.
								IsIn = false;
							}
						}
						GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 59");
					}
					else
					{
						GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 60 - UTM_MLayerSCate");
						WCSQLDB.WCTreeView dbTree = null;
						// The tree is loaded for the current project's database and default label.
						// If it comes back null, no group is touched in this mode.
						GetSystem().GetDB().GetDBTree(GetSystem().GetCurrProject().DBID, (int)GetSystem().GetDefaultLabel(), out dbTree);
						if (dbTree != null)
						{
							for (int iCardGroup = 0; iCardGroup < rCard.Category.Count; iCardGroup++)
							{
								if (WCSQLDB.WCSpecCategory.IsUnFiled(rCard.Category[iCardGroup].ID) == false)
								{
									for (int iActGroup = 0; iActGroup < currentGroupList.Count; iActGroup++)
									{
										// Subcategories under one root all map to the root's name,
										// so each of them appends the contact to the same group.
										if (dbTree.GetRootCategoryName(rCard.Category[iCardGroup].ID).CompareTo(currentGroupList[iActGroup].Name) == 0)
										{
											IsIn = true;
											currentGroupList[iActGroup].AppendStaticContacts(searchContact);
											currentGroupList[iActGroup].Update();
										}
									}
									if (IsIn == false)
									{
										Act.Framework.Groups.Group NewCreateGroup = m_ActFramework.Groups.CreateGroup();
										NewCreateGroup.Name = dbTree.GetRootCategoryName(rCard.Category[iCardGroup].ID);
										NewCreateGroup.SetStaticContacts(searchContact);
										NewCreateGroup.Update();
									}
									IsIn = false;
								}
							}
						}
						GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 61");
					}
				}
			
				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 62");
				// A final save after notes and groups. LastModified is read afterwards, so the
				// caller gets the time that includes every write made by this call.
				oCurrentContact.Update();

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 63");
				UpdateTime = oCurrentContact.LastModified;

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.SetContactByCard : Step 64 - ID: " + strID + " , Time :" + UpdateTime.ToString());
				return true;
			}
			catch (Exception ex)
			{ 
				// BackName is used as the contact's name in the message, strActCommaVersion names
				// the failing field, and "ACT20" is passed as the version label.
				SyncACTException(ref ErrorMsg, rCard.BackName,strActCommaVersion,ex.Message,"ACT20"); 
				return false; 
			}
		}

		/// <summary>
		/// Appends one localized error block to ErrorMsg, which is added to rather than replaced,
		/// so messages from several calls can build up. The field tag has its brackets removed, so
		/// "[HOME_CITY]" is shown as "HOME_CITY". The fixed-language message built in cErrMsg is
		/// only written to the log.
		/// </summary>
		private void SyncACTException(ref string ErrorMsg, string BackName, string StrFieldName, string exMessage,string strActVersion)
		{
			string cErrMsg = "";
			//{0}--聯絡人名稱(不含:|,|.)
			//{1}--上傳欄位(不含:|,|.)
			//{2}--ACT版本號(不含:|,|.)
			//{3}--Exception訊息(不會收到:|,|.；會顯示到UI上)
			string objErrMsg = "聯絡人[{0}] 的欄位 {1} 資料有誤，[{2}]回傳的訊息：" + System.Environment.NewLine + "{3}。";

			string strErrorMsg = ACTErrorMsg();
			// Placeholder order must stay contact name, field, version, exception text, to match
			// the template from ACTErrorMsg.
			ErrorMsg += String.Format(strErrorMsg, BackName, StrFieldName.Replace("[", String.Empty).Replace("]", String.Empty), strActVersion, exMessage) + System.Environment.NewLine;
			cErrMsg += String.Format(objErrMsg, BackName, StrFieldName, strActVersion, exMessage) + System.Environment.NewLine;
			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.ERROR, "ActV20.1.SetContactByCard(Exception) : ErrorMsgft" + strErrorMsg);
			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.ERROR, "ActV20.1.SetContactByCard(Exception) : " + exMessage);
			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.ERROR, "ActV20.1.SetContactByCard(Exception) ErrorMsg :" + cErrMsg);
		}

		/// <summary>
		/// Looks up a localized label in the WSBCARDFIELD.MLG string table by ID, and returns ""
		/// when no WSSystem is available.
		/// </summary>
		private string GetString(MLG_WSBCARDFIELD.strID sID)
		{
			if (GetSystem() != null)
			{
				return GetSystem().GetUIString("WSBCARDFIELD.MLG", (int)sID);
			}
			return "";
		}

		/// <summary>
		/// Builds a String.Format template of four labelled lines for contact ({0}), field name
		/// ({1}), version ({2}) and error message ({3}), followed by a separator line. Each label
		/// is localized and wrapped by AddBrackets.
		/// </summary>
		public string ACTErrorMsg()
		{
			String strLine = "______________________________________________________________________________";
			
			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.ERROR, "ActV20.1.SetContactByCard(Exception) GetString(MLG_WSBCARDFIELD.strID.ID_CONTACT) :" + GetString(MLG_WSBCARDFIELD.strID.ID_CONTACT));
			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.ERROR, "ActV20.1.SetContactByCard(Exception) GetString(MLG_WSBCARDFIELD.strID.ID_CONTACT) :" + GetSystem().GetUIString("WSBCARDFIELD.MLG", (int)MLG_WSBCARDFIELD.strID.ID_CONTACT));
			return AddBrackets(GetString(MLG_WSBCARDFIELD.strID.ID_CONTACT)) + @"{0}" + System.Environment.NewLine + AddBrackets(GetString(MLG_WSBCARDFIELD.strID.ID_FIELD_NAME)) + @"{1}" + System.Environment.NewLine
				+ AddBrackets(GetString(MLG_WSBCARDFIELD.strID.ID_VERSION)) + @"{2}" + System.Environment.NewLine + AddBrackets(GetString(MLG_WSBCARDFIELD.strID.ID_ERROR_MSG)) + @"{3}。" + System.Environment.NewLine + strLine + System.Environment.NewLine;
		}
		private string AddBrackets(string strLanguage)
		{
			// A label "Contact" becomes "[Contact]:", so the placeholder follows directly after
			// the colon.
			return string.Format("[{0}]:", strLanguage);
		}

		/// <summary>
		/// Creates a blank contact and saves it, returning its Guid as a string that
		/// GetContactByID, SetContactByCard and DeleteContact accept. The ID is read before Update.
		/// On failure strTempID is null.
		/// </summary>
		public bool CreateContact(out string strTempID)//新增一個聯絡人
		{
			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.CreateContact : Step 1");
			try
			{
				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.CreateContact : Step 2");
				strTempID = null;

				Act.Framework.Contacts.Contact oCurrentContact;
				oCurrentContact = m_ActFramework.Contacts.CreateContact();				

				strTempID = oCurrentContact.ID.ToString();

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.CreateContact : Step 3 - strTempID" + strTempID);
				oCurrentContact.Update();

				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.CreateContact : Step 4");
				return true;
			}
			catch(Exception ex)
			{
				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.ERROR, "ActV20.1.CreateContact(Exception) : " + ex.Message);
				strTempID = null;
				return false;
			}
		}

		/// <summary>
		/// Only records whose ContactType is Contact are deleted; any other type returns
		/// InsufficientPermissions. An unknown ID makes GetContactByID return null and the
		/// ContactType read throw, and a malformed ID throws in the Guid parse; both end as
		/// Other_Error.
		/// </summary>
		public ActCommmon.eStatusMsg DeleteContact(string strID)//依ID刪除聯絡人
		{
			GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.DeleteContact : Step 1");
			try
			{
				Act.Framework.Contacts.Contact DeleteContact = GetContactByID(strID);
				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.DeleteContact : Step 2");
				if (DeleteContact.ContactType == ContactType.Contact)
				{
					m_ActFramework.Contacts.DeleteContact(DeleteContact);
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.DeleteContact(Success) : Step 3");
					return ActCommmon.eStatusMsg.Success;
				}
				else
				{
					GetSystem().WriteLog("ActV20.1", LOG_LEVEL.DEBUG, "ActV20.1.DeleteContact(InsufficientPermissions) : Step 4");
					return ActCommmon.eStatusMsg.InsufficientPermissions;
				}				
			}
			catch(Exception ex)
			{
				GetSystem().WriteLog("ActV20.1", LOG_LEVEL.ERROR, "ActV20.1.DeleteContact(Exception) : " + ex.Message);
				return ActCommmon.eStatusMsg.Other_Error;
			}
		}
		#endregion
	}
}
