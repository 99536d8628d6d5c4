using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ForceWrapper;
using GoogleContactPlugin.GoogleContactImpl;
using GoogleContactPlugin.GoogleContactInterface;
using MiriVio;
using WSBSystem;
using WSBUtility;

namespace WSBSync
{
    /// <summary>
    /// The contacts of a connector with the Init, SignIn, GetContactCount … DeleteContact contract:
    /// the contact manager's WsbActImp of each SDK version, or the mail client's WSAOutlookImp. The
    /// versions share no type, so the connector is called through dynamic binding.
    /// </summary>
    public class ImpSyncTarget : SyncTarget
    {
        private readonly dynamic m_Imp;
        private readonly AppSetting m_Setting;
        public string LastError = "";
        // The times of the contacts written, as the writes give them: a connector need not list the contacts it creates.
        private readonly Dictionary<string, DateTime> m_vSaved = new Dictionary<string, DateTime>();

        public ImpSyncTarget(object imp, AppSetting setting)
        {
            m_Imp = imp;
            m_Setting = setting;
        }

        /// <summary>
        /// The connector of the installed SDK version: the newest whose SDK in ActLib\SDK_NN beside
        /// the program loads and starts; null when none does.
        /// </summary>
        public static object CreateActImp(out int nVersion)
        {
            for (nVersion = 21; nVersion >= 13; nVersion--)
            {
                string strDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ActLib", "SDK_" + nVersion);
                if (!File.Exists(Path.Combine(strDir, "Act.Framework.dll")))
                    continue;
                try
                {
                    // Loaded here first: Mono's loader doesn't map the Windows path of the connector's resolve handler.
                    foreach (string strSDK in new[] { "Act.Framework.dll", "Act.Shared.Collections.dll" })
                        Assembly.LoadFrom(Path.Combine(strDir, strSDK));
                    dynamic imp = Activator.CreateInstance(Type.GetType("WSBActV" + nVersion + ".WsbActImp, WSBActV" + nVersion, true));
                    if ((int)imp.Init() == (int)ActCommmon.eStatusMsg.Success)
                        return imp;
                }
                catch (Exception e)
                {
                    WSSystem.GetSystem().WriteLog("WSBSync", LOG_LEVEL.WARNING, "SDK " + nVersion + ": " + e.Message);
                }
            }
            nVersion = 0;
            return null;
        }

        public override Dictionary<string, DateTime> GetContacts()
        {
            int nCount;
            if (!m_Imp.GetContactCount(out nCount))
                return null;
            Dictionary<string, DateTime> vContact = new Dictionary<string, DateTime>();
            for (int i = 0; i < nCount; i++)
            {
                string strID;
                DateTime dtUpdate;
                if (m_Imp.GetContactIDByIndex(i, out strID, out dtUpdate))
                    vContact[strID] = dtUpdate;
            }
            foreach (KeyValuePair<string, DateTime> saved in m_vSaved)
                vContact[saved.Key] = saved.Value;
            return vContact;
        }

        public override WSCard ReadContact(string strID)
        {
            WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
            return m_Imp.GetContactByCard(strID, ref card, m_Setting.IsKeepCategoryInfo) ? card : null;
        }

        public override string WriteContact(string strID, WSCard rCard)
        {
            if (strID == null && !m_Imp.CreateContact(out strID))
                return null;
            DateTime dtUpdate = DateTime.MinValue;
            string strError = "";
            int nError = 0;
            // The mail client's connector takes four parameters, the contact manager's five or six.
            bool bDone;
            switch (((object)m_Imp).GetType().GetMethod("SetContactByCard").GetParameters().Length)
            {
                case 4: bDone = m_Imp.SetContactByCard(strID, rCard, ref dtUpdate, m_Setting.IsExportImage); break;
                case 5: bDone = m_Imp.SetContactByCard(strID, rCard, ref dtUpdate, m_Setting.IsExportImage, ref strError); break;
                default: bDone = m_Imp.SetContactByCard(strID, rCard, ref dtUpdate, m_Setting.IsExportImage, ref strError, ref nError); break;
            }
            LastError = strError;
            if (bDone)
                m_vSaved[strID] = dtUpdate;
            return bDone ? strID : null;
        }

        public override bool DeleteContact(string strID)
        {
            m_vSaved.Remove(strID);
            return (int)m_Imp.DeleteContact(strID) == (int)ActCommmon.eStatusMsg.Success;
        }
    }

    /// <summary>
    /// The contacts of a signed-in Google account, through GoogleContactImpl. The back end lists the
    /// account's contacts once for its life, so a sync takes a new one, and the times of the contacts
    /// that it writes come from the writes.
    /// </summary>
    public class GoogleSyncTarget : SyncTarget
    {
        private readonly GoogleContactImpl m_Google;
        private XBackgroundWorkerEX m_Worker;
        private readonly Dictionary<string, DateTime> m_vSaved = new Dictionary<string, DateTime>();

        public GoogleSyncTarget(GoogleContactImpl google, XBackgroundWorkerEX worker)
        {
            m_Google = google;
            m_Worker = worker ?? new XBackgroundWorkerEX();
        }

        public override Dictionary<string, DateTime> GetContacts()
        {
            int nCount;
            if (!m_Google.GetContactCount(out nCount, false, DateTime.MinValue))
                return null;
            Dictionary<string, DateTime> vContact = new Dictionary<string, DateTime>();
            for (int i = 0; i < nCount; i++)
            {
                string strURI;
                DateTime dtUpdate;
                bool bDeleted;
                if (m_Google.GetContactURIByIndex(i, out strURI, out dtUpdate, out bDeleted, ref m_Worker) && !bDeleted)
                    vContact[strURI] = dtUpdate;
            }
            foreach (KeyValuePair<string, DateTime> saved in m_vSaved)
                vContact[saved.Key] = saved.Value;
            return vContact;
        }

        public override WSCard ReadContact(string strID)
        {
            if (!m_Google.OpenContactByURI(strID))
                return null;
            WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
            bool bWithCate = false;
            string strFront = "", strBack = "";
            DateTime dtFront = default(DateTime), dtBack = default(DateTime);
            GetContactRtn rtn = m_Google.GetContactByCard(strID, ref card, ref bWithCate, ref strFront, ref strBack, ref dtFront, ref dtBack);
            m_Google.CloseContact(strID);
            // Groups are not the project's categories: the card keeps its own.
            card.Category.RemoveAll();
            return rtn == GetContactRtn.GCR_SUCCESS ? card : null;
        }

        public override string WriteContact(string strID, WSCard rCard)
        {
            bool bNew = strID == null;
            if (bNew ? !m_Google.CreateContact(out strID) : !m_Google.OpenContactByURI(strID))
                return null;
            string strFront = "", strBack = "", strMsg = "", strEtag = "", strRealURI = null;
            DateTime dtFront = default(DateTime), dtBack = default(DateTime), dtUpdate = default(DateTime);
            // A side with no image has nothing to upload; with no Drive client (a password sign-in) an image waits for a browser sign-in.
            bool bNoDrive = GoogleLoginInfo.DriveRestApi == null;
            PicturesWait = bNoDrive && !(string.IsNullOrEmpty(rCard.Front_Pic) && string.IsNullOrEmpty(rCard.Back_Pic));
            if (bNoDrive || string.IsNullOrEmpty(rCard.Front_Pic))
                rCard.LastImgFrontModifytime = dtFront;
            if (bNoDrive || string.IsNullOrEmpty(rCard.Back_Pic))
                rCard.LastImgBackModifytime = dtBack;
            // The card's named categories go to the account's groups of the same name.
            WSCateField vCate = rCard.Category;
            List<CateItem> vKeep = Enumerable.Range(0, vCate.Count).Select(i => vCate[i]).ToList();
            vCate.RemoveAll();
            List<GoogleGroup> vGroup = m_Google.GetGoogleGroup();
            foreach (CateItem item in vKeep.Where(c => !string.IsNullOrEmpty(c.Name)))
            {
                string strGroup = vGroup.Where(g => g.Name == item.Name).Select(g => g.ID).FirstOrDefault();
                DateTime dtGroup;
                if (strGroup != null || m_Google.CreateGroup(out strGroup, item.Name, out dtGroup))
                    vCate.AddCate(strGroup, item.Name);
            }
            bool bDone = m_Google.SetContactByCard(strID, ref rCard, ref strFront, ref strBack, ref dtFront, ref dtBack, ref m_Worker, false, ref strMsg) == RTN_SETCARD.RS_SUCCESS
                && m_Google.SaveContact(strID, out strRealURI, bNew, ref dtUpdate, ref strEtag)
                && (m_Google.UpdateLogo(strRealURI, rCard, strID, ref dtUpdate) || string.IsNullOrEmpty(rCard.Logo));
            vCate.RemoveAll();
            foreach (CateItem item in vKeep)
                vCate.AddCate(item.ID, item.Name);
            m_Google.CloseContact(strID);
            if (!bDone)
                return null;
            if (bNew)
                strID = strRealURI;
            m_vSaved[strID] = dtUpdate;
            return strID;
        }

        public override bool DeleteContact(string strID)
        {
            m_vSaved.Remove(strID);
            return m_Google.DeleteContact(strID);
        }
    }

    /// <summary>
    /// The contacts of a signed-in Salesforce org, through SalesforceManager: names, salutation,
    /// title, department, e-mail, phones, note, the mailing and other addresses, birthdate, and the
    /// company as the contact's account (made when the org has none of that name). While the setting
    /// is a trial (or its subscription has expired), no more than MaxCardLimit cards go to new contacts.
    /// </summary>
    public class SalesforceSyncTarget : SyncTarget
    {
        protected readonly SalesforceManager m_Manager;
        protected readonly AppSetting m_Setting;
        private Dictionary<string, ForceContact> m_vContact = new Dictionary<string, ForceContact>();
        private Dictionary<string, string> m_vAccount = new Dictionary<string, string>();

        private static readonly WCFieldID[] s_vField = { WCFieldID.First_Name1, WCFieldID.Last_Name1, WCFieldID.Position1, WCFieldID.Department1,
            WCFieldID.Office_Email1, WCFieldID.Office_TEL1, WCFieldID.Mobile1, WCFieldID.Office_FAX1, WCFieldID.Home_TEL1, WCFieldID.Note,
            WCFieldID.Prefix1, WCFieldID.Other_TEL1 };

        public SalesforceSyncTarget(SalesforceManager manager, AppSetting setting)
        {
            m_Manager = manager;
            m_Setting = setting;
        }

        private static string[] Values(ForceContact c)
        {
            return new[] { c.FirstName, c.LastName, c.Title, c.Department, c.Email, c.Phone, c.MobilePhone, c.Fax, c.HomePhone, c.Description,
                c.Salutation, c.OtherPhone };
        }

        private static void ToAddress(WSCard card, WCFieldID fid, params string[] v)
        {
            if (v.Any(p => !string.IsNullOrEmpty(p)))
                card.SetAddressFieldString(fid, v[0], v[1], v[2], v[3], v[4], WSKernel.UICharsetToRegCharset(WSSystem.GetSystem().GetProduct().UILanguage));
        }

        /// <summary>The street, city, state, postal code and country of the card's address field.</summary>
        protected static string[] FromAddress(WSCard card, WCFieldID fid)
        {
            WSBinField a = card.GetField(fid)?.GetBinInfo();
            return a == null ? new string[5] : new[] { a.Street, a.city, a.state, a.zip, a.country };
        }

        private static void SetValues(ForceContact c, string[] v)
        {
            c.FirstName = v[0]; c.LastName = v[1]; c.Title = v[2]; c.Department = v[3]; c.Email = v[4];
            c.Phone = v[5]; c.MobilePhone = v[6]; c.Fax = v[7]; c.HomePhone = v[8]; c.Description = v[9];
            c.Salutation = v[10]; c.OtherPhone = v[11];
        }

        protected bool IsLimited
        {
            get { return m_Setting.IsTrial || (m_Setting.SubscriptionExpiredUnixTime > 0 && DateTimeOffset.FromUnixTimeSeconds(m_Setting.SubscriptionExpiredUnixTime) < DateTimeOffset.UtcNow); }
        }

        public override Dictionary<string, DateTime> GetContacts()
        {
            var result = m_Manager.GetAllAsync<ForceContact>().GetAwaiter().GetResult();
            if (result.Item1 != ForceError.OK)
                return null;
            m_vContact = result.Item2.ToDictionary(c => c.Id);
            var accounts = m_Manager.GetAllAsync<ForceAccount>().GetAwaiter().GetResult();
            if (accounts.Item1 != ForceError.OK)
                return null;
            m_vAccount = accounts.Item2.ToDictionary(a => a.Id, a => a.Name);
            return m_vContact.Values.ToDictionary(c => c.Id, c => (c.LastModifiedDate ?? DateTime.MinValue).ToLocalTime());
        }

        public override WSCard ReadContact(string strID)
        {
            ForceContact contact;
            if (!m_vContact.TryGetValue(strID, out contact))
                return null;
            WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
            string[] v = Values(contact);
            for (int i = 0; i < s_vField.Length; i++)
                if (!string.IsNullOrEmpty(v[i]))
                    card.SetFieldString(s_vField[i], v[i]);
            string strCompany;
            if (contact.AccountId != null && m_vAccount.TryGetValue(contact.AccountId, out strCompany) && !string.IsNullOrEmpty(strCompany))
                card.SetFieldString(WCFieldID.Company1, strCompany);
            if (contact.Birthdate.HasValue)
                card.Birthday = contact.Birthdate.Value;
            ToAddress(card, WCFieldID.Office_Address1, contact.MailingStreet, contact.MailingCity, contact.MailingState, contact.MailingPostalCode, contact.MailingCountry);
            ToAddress(card, WCFieldID.Other_Address1, contact.OtherStreet, contact.OtherCity, contact.OtherState, contact.OtherPostalCode, contact.OtherCountry);
            return card;
        }

        public override string WriteContact(string strID, WSCard rCard)
        {
            ForceContact contact = new ForceContact { Id = strID };
            SetValues(contact, s_vField.Select(f => rCard.GetFieldString(f)).ToArray());
            contact.Birthdate = rCard.GetField(WCFieldID.Birthday) != null ? rCard.Birthday.Date : null;
            string[] a = FromAddress(rCard, WCFieldID.Office_Address1);
            contact.MailingStreet = a[0]; contact.MailingCity = a[1]; contact.MailingState = a[2]; contact.MailingPostalCode = a[3]; contact.MailingCountry = a[4];
            a = FromAddress(rCard, WCFieldID.Other_Address1);
            contact.OtherStreet = a[0]; contact.OtherCity = a[1]; contact.OtherState = a[2]; contact.OtherPostalCode = a[3]; contact.OtherCountry = a[4];
            if (strID == null && IsLimited && m_Setting.CurrentCardNumber >= m_Setting.MaxCardLimit)
                return null;
            string strCompany = rCard.GetFieldString(WCFieldID.Company1);
            if (!string.IsNullOrEmpty(strCompany))
            {
                contact.AccountId = m_vAccount.Where(a => a.Value == strCompany).Select(a => a.Key).FirstOrDefault();
                if (contact.AccountId == null)
                {
                    var account = m_Manager.CreateAsync(new ForceAccount { Name = strCompany }).GetAwaiter().GetResult();
                    if (account.Item1 != ForceError.OK)
                        return null;
                    m_vAccount[contact.AccountId = account.Item2] = strCompany;
                }
            }
            if (strID != null)
                return m_Manager.UpdateAsync(contact).GetAwaiter().GetResult() == ForceError.OK ? strID : null;
            var result = m_Manager.CreateAsync(contact).GetAwaiter().GetResult();
            if (result.Item1 != ForceError.OK)
                return null;
            m_Setting.CurrentCardNumber++;
            return result.Item2;
        }

        public override bool DeleteContact(string strID)
        {
            return m_Manager.DeleteAsync<ForceContact>(strID).GetAwaiter().GetResult() == ForceError.OK;
        }
    }

    /// <summary>
    /// The leads of a signed-in Salesforce org, for the one-way export: each card becomes a new lead,
    /// under the same trial limit as the contacts.
    /// </summary>
    public class SalesforceLeadTarget : SalesforceSyncTarget
    {
        public SalesforceLeadTarget(SalesforceManager manager, AppSetting setting) : base(manager, setting)
        {
        }

        public override string WriteContact(string strID, WSCard rCard)
        {
            if (IsLimited && m_Setting.CurrentCardNumber >= m_Setting.MaxCardLimit)
                return null;
            ForceLead lead = new ForceLead
            {
                FirstName = rCard.GetFieldString(WCFieldID.First_Name1), LastName = rCard.GetFieldString(WCFieldID.Last_Name1),
                Company = rCard.GetFieldString(WCFieldID.Company1), Title = rCard.GetFieldString(WCFieldID.Position1),
                Email = rCard.GetFieldString(WCFieldID.Office_Email1), Phone = rCard.GetFieldString(WCFieldID.Office_TEL1),
                MobilePhone = rCard.GetFieldString(WCFieldID.Mobile1), Fax = rCard.GetFieldString(WCFieldID.Office_FAX1),
                Website = rCard.GetFieldString(WCFieldID.Office_Web1), Description = rCard.GetFieldString(WCFieldID.Note),
                Salutation = rCard.GetFieldString(WCFieldID.Prefix1),
            };
            string[] a = FromAddress(rCard, WCFieldID.Office_Address1);
            lead.Street = a[0]; lead.City = a[1]; lead.State = a[2]; lead.PostalCode = a[3]; lead.Country = a[4];
            if (string.IsNullOrEmpty(lead.LastName))
                lead.LastName = lead.Company;
            var result = m_Manager.CreateAsync(lead).GetAwaiter().GetResult();
            if (result.Item1 != ForceError.OK)
                return null;
            m_Setting.CurrentCardNumber++;
            return result.Item2;
        }
    }
}
