using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using ForceWrapper;
using Google.Contacts;
using Google.GData.Client;
using Google.GData.Contacts;
using Google.GData.Extensions;
using GoogleContactPlugin.GoogleContactImpl;
using MiriVio;
using WSBSync;
using WSBSystem;
using Xunit;

namespace WCSevenX.Tests.WSBSync
{
    /// <summary>
    /// The syncs with the services that need an account, as the sync windows run them: the account
    /// that the options set signs in, a first sync carries cards and contacts both ways, and a
    /// second one, through the setting's sync map, writes nothing.
    /// </summary>
    [Collection("MiriVio")]
    public class SyncAccountTests : SyncProjectTests
    {
        private static WSCard NewCard(string first, string last)
        {
            WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
            card.SetFieldString(WCFieldID.First_Name1, first);
            card.SetFieldString(WCFieldID.Last_Name1, last);
            return card;
        }

        private WSCard AddCard(WSCard card)
        {
            Assert.True(system.AddCard(ref card, false));
            return card;
        }

        private WSCard Card(string first)
        {
            var db = system.GetDB();
            db.InitialQueryCondiction();
            db.SetQueryLabelID(system.GetDefaultLabel());
            Assert.True(db.GetCard(system.GetCurrProject().DBID, db.CompleteQueryCondiction(null, true), out List<WSCard> cards).Success);
            db.InitialQueryCondiction();
            return cards.Single(c => c.GetFieldString(WCFieldID.First_Name1) == first);
        }

        private static SyncEngine Sync(AppSetting setting, SyncTarget target)
        {
            // The times that tell a change apart are kept to the second.
            Thread.Sleep(1100);
            SyncEngine engine = new SyncEngine(setting, target);
            Assert.True(engine.Run());
            Assert.Equal(0, engine.Failed);
            return engine;
        }

        // As SyncProcDlg signs in with the account of the setting.
        private static GoogleSyncTarget Google(AppSetting setting)
        {
            var google = new GoogleContactImpl();
            Assert.True(google.LogOn(setting.ID, setting.Password));
            return new GoogleSyncTarget(google, null);
        }

        // As SyncProcDlg signs in for the main window's timer: no password, no page.
        private static GoogleSyncTarget TokenSignedIn()
        {
            var google = new GoogleContactImpl();
            Assert.True(google.LogOn(true, false).Result);
            return new GoogleSyncTarget(google, null);
        }

        // The ID of the contact of the card named first.
        private static string ContactUri(GoogleSyncTarget target, string first)
        {
            return target.GetContacts().Keys.Single(id => target.ReadContact(id).GetFieldString(WCFieldID.First_Name1) == first);
        }

        // A card with a front picture, set as UpdateImage files it (under Mono it can't).
        private static WSCard CardWithPicture(string first, string file, string content)
        {
            WSCard card = NewCard(first, "Lee");
            File.WriteAllText(XGlobalStorage.GetGlobalX().EnvirObj.ProjectPath + file, content);
            card.SetFieldString(WCFieldID.Front_Pic_Name, file);
            card.SetFieldString(WCFieldID.Front_Pic_Name_Google, file);
            card.LastImgFrontModifytime = DateTime.Now;
            return card;
        }

        [Fact]
        public void AGoogleAccountSignsInWithItsPasswordAndASecondSyncWritesNothing()
        {
            GoogleSetting setting = system.GetSyncSetting().GoogleSetting;
            Assert.True(setting.IsSupportFunc(SNSupportFunc.SF_SYNC));
            setting.ID = "ada";
            setting.Password = "secret";
            Assert.NotNull(Google(setting).WriteContact(null, NewCard("Eve", "Jones")));
            Assert.False(new GoogleContactImpl().LogOn("ada", "wrong"));
            // Ann's logo, set by its field (UpdateImage can't finish under Mono), goes up as her contact's photo.
            var jpeg = new MemoryStream();
            new System.Drawing.Bitmap(4, 4).Save(jpeg, System.Drawing.Imaging.ImageFormat.Jpeg);
            File.WriteAllBytes(XGlobalStorage.GetGlobalX().EnvirObj.ProjectPath + "logo.jpg", jpeg.ToArray());
            WSCard ann = NewCard("Ann", "Lee");
            ann.SetFieldString(WCFieldID.Logo_Pic_Name, "logo.jpg");
            AddCard(ann);
            AddCard(NewCard("Bob", "Smith"));

            SyncEngine engine = Sync(setting, Google(setting));
            Assert.Equal(2, engine.ContactsWritten);
            Assert.Equal(1, engine.CardsWritten);
            Assert.Equal("Jones", Card("Eve").GetFieldString(WCFieldID.Last_Name1));
            engine = Sync(setting, Google(setting));
            Assert.Equal(0, engine.ContactsWritten + engine.CardsWritten + engine.Deleted);

            // In Google, Ann's contact gets a title and Bob's a photo: Ann's card takes the title and keeps its logo, Bob's takes the photo.
            var request = new ContactsRequest(GoogleLoginInfo.LoginInfo);
            var contacts = request.Get<Contact>(new FeedQuery(ContactsQuery.CreateContactsUri("default"))).Entries.ToList();
            var contact = contacts.Single(c => c.Name.GivenName == "Ann");
            contact.ContactEntry.Organizations.Add(new Organization { Title = "Manager", Rel = ContactsRelationships.IsWork });
            request.Update(contact);
            jpeg.Position = 0;
            request.SetPhoto(contacts.Single(c => c.Name.GivenName == "Bob"), jpeg);
            // Under Mono the read's native save of the photo keeps the temp folder's backslashes in the file's name: a link by that name leads it to the folder.
            string temp = system.GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_TEMP) + "gldownlogo.jpg";
            System.Diagnostics.Process.Start("ln", "-s '" + temp.Replace('\\', '/') + "' '" + temp + "'").WaitForExit();
            Assert.Equal(2, Sync(setting, Google(setting)).CardsWritten);
            Assert.Equal("Manager", Card("Ann").GetFieldString(WCFieldID.Position1));
            Assert.True(File.Exists(Card("Ann").Logo));
            Assert.True(File.Exists(Card("Bob").Logo));
        }

        private static string Post(string url, string form, out string location)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.AllowAutoRedirect = false;
            request.ContentType = "application/x-www-form-urlencoded";
            byte[] body = Encoding.ASCII.GetBytes(form);
            request.GetRequestStream().Write(body, 0, body.Length);
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                location = response.Headers["Location"];
                return new StreamReader(response.GetResponseStream()).ReadToEnd();
            }
        }

        // What the browser and OAuthWrapper do (Mono can't open a browser): the consent page signs
        // in and redirects with a code, the token endpoint trades it; GoogleLoginInfo keeps the result.
        private static void BrowserSignIn(GoogleSetting setting, string email, string password)
        {
            string verifier = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
            string challenge;
            using (var sha = System.Security.Cryptography.SHA256.Create())
                challenge = Convert.ToBase64String(sha.ComputeHash(Encoding.ASCII.GetBytes(verifier))).Replace('+', '-').Replace('/', '_').TrimEnd('=');
            string redirect = Uri.EscapeDataString("http://localhost:1/");
            Post("https://accounts.google.com/o/oauth2/v2/auth?response_type=code&redirect_uri=" + redirect + "&client_id=id&state=s&code_challenge=" + challenge + "&code_challenge_method=S256",
                "email=" + email + "&password=" + password, out string location);
            string code = System.Text.RegularExpressions.Regex.Match(location, "code=([^&]+)").Groups[1].Value;
            var tokens = Newtonsoft.Json.Linq.JObject.Parse(Post("https://oauth2.googleapis.com/token",
                "code=" + code + "&redirect_uri=" + redirect + "&client_id=id&code_verifier=" + verifier + "&grant_type=authorization_code", out location));
            setting.ID = email;
            setting.AccessToken = (string)tokens["access_token"];
            setting.RefreshToken = (string)tokens["refresh_token"];
        }

        [Fact]
        public void AfterTheBrowserSignInBackgroundSyncSignsInWithTheStoredTokens()
        {
            GoogleSetting setting = system.GetSyncSetting().GoogleSetting;
            Assert.True(new GoogleContactImpl().LogOn("ada", "secret"));
            setting.IsBackGroundSync = true;
            Assert.False(setting.IsBackGroundSync);
            BrowserSignIn(setting, "ada", "secret");
            Assert.True(setting.IsBackGroundSync);
            AddCard(NewCard("Ann", "Lee"));
            AddCard(NewCard("Bob", "Smith"));

            Assert.Equal(2, Sync(setting, TokenSignedIn()).ContactsWritten);
            setting.RefreshToken = "expired";
            Assert.False(new GoogleContactImpl().LogOn(true, false).Result);
        }

        // A password sign-in, as at the program's start when no browser sign-in has made a Drive client
        // yet, and a sync of Ann's and Bob's cards with their pictures, which then wait.
        private GoogleSetting PasswordSyncOfCardsWithPictures()
        {
            typeof(GoogleLoginInfo).GetField("mDriveRestApi", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            GoogleSetting setting = system.GetSyncSetting().GoogleSetting;
            setting.ID = "ada";
            setting.Password = "secret";
            // Scanned cards' front pictures.
            foreach (string first in new[] { "Ann", "Bob" })
                AddCard(CardWithPicture(first, first + ".jpg", "front"));
            Assert.Equal(2, Sync(setting, Google(setting)).ContactsWritten);
            return setting;
        }

        // The contact of the card named first as Google holds it; with a title, edited there first.
        private static WSCard GoogleContact(GoogleSetting setting, string first, string title = null)
        {
            GoogleSyncTarget target = Google(setting);
            string uri = ContactUri(target, first);
            WSCard contact = target.ReadContact(uri);
            if (title != null)
            {
                contact.SetFieldString(WCFieldID.Position1, title);
                Assert.NotNull(target.WriteContact(uri, contact));
            }
            return contact;
        }

        [Fact]
        public void APasswordSyncWritesCardsWithPicturesThatAnEditInGoogleKeepsAndTheSyncAfterABrowserSignInUploads()
        {
            GoogleSetting setting = PasswordSyncOfCardsWithPictures();
            string drive = Path.Combine(folder, "gdata", "drive.json");
            Assert.False(File.Exists(drive));

            // Ann's contact, still without its picture, is edited in Google: the card takes the title and keeps its picture.
            GoogleContact(setting, "Ann", "Manager");
            Assert.Equal(1, Sync(setting, Google(setting)).CardsWritten);
            Assert.Equal("Manager", Card("Ann").GetFieldString(WCFieldID.Position1));
            Assert.Equal("Ann.jpg", Card("Ann").GetFieldString(WCFieldID.Front_Pic_Name));

            BrowserSignIn(setting, "ada", "secret");
            Assert.Equal(2, Sync(setting, TokenSignedIn()).ContactsWritten);
            string contacts = File.ReadAllText(Path.Combine(folder, "gdata", "contacts.json"));
            Assert.Equal(2, Newtonsoft.Json.Linq.JArray.Parse(File.ReadAllText(drive)).Count(f => (string)f["mimeType"] == "image/jpeg" && contacts.Contains((string)f["id"])));

            // Another installation makes Cy's contact with a picture and gives Ann's a new one: the cards take both pictures.
            GoogleSyncTarget target = TokenSignedIn();
            string uri = ContactUri(target, "Ann");
            foreach (string first in new[] { "Cy", "Ann" })
                Assert.NotNull(target.WriteContact(first == "Ann" ? uri : null, CardWithPicture(first, "new.jpg", "new " + first)));
            Assert.Equal(2, Sync(setting, TokenSignedIn()).CardsWritten);
            // UpdateImage files the picture and its name, then fails under Mono where it sizes the picture.
            Assert.Equal("new Cy", File.ReadAllText(Card("Cy").Front_Pic));
            Assert.Equal("new Ann", File.ReadAllText(Card("Ann").Front_Pic));
            SyncEngine engine = Sync(setting, TokenSignedIn());
            Assert.Equal(0, engine.ContactsWritten + engine.CardsWritten);
        }

        [Fact]
        public void UnderTheRuleThatTheCardWinsWaitingPicturesAloneLoseToAnEditInGoogle()
        {
            GoogleSetting setting = PasswordSyncOfCardsWithPictures();
            // As the options window sets the rule.
            setting.CurrConfilteRule = SNConfilteRule.CR_WCWIN;
            GoogleContact(setting, "Bob", "CTO");
            // Ann's card, edited here as well as in Google, still wins.
            WSCard ann = Card("Ann");
            ann.SetFieldString(WCFieldID.Company1, "Acme");
            Assert.True(system.ModifyCard(ann));
            GoogleContact(setting, "Ann", "Manager");
            Sync(setting, Google(setting));
            Assert.Equal("CTO", Card("Bob").GetFieldString(WCFieldID.Position1));
            Assert.Equal("CTO", GoogleContact(setting, "Bob").GetFieldString(WCFieldID.Position1));
            Assert.Equal("Acme", GoogleContact(setting, "Ann").GetFieldString(WCFieldID.Company1));
        }

        private static bool TakesStrings(MethodInfo method)
        {
            try
            {
                return method.GetParameters().All(p => p.ParameterType == typeof(string));
            }
            catch (FileNotFoundException)
            {
                return false;
            }
        }

        // As SalesforceSyncer signs in with the account, password and security token of the setting.
        private static SalesforceManager Salesforce(AppSetting setting)
        {
            var manager = new SalesforceManager(null);
            // Found by reflection: a direct call makes Mono load the browser overload's WPF type.
            var login = typeof(SalesforceManager).GetMethods().First(m => m.Name == "LoginAsync" && TakesStrings(m));
            Assert.Equal(LoginResponce.Success, ((Task<LoginResponce>)login.Invoke(manager, new object[] { setting.ID, setting.Password, setting.Sectorken })).Result);
            return manager;
        }

        [Fact]
        public void ASalesforceSyncCarriesTheCompanyAsTheAccountAndTheAddressesAndASecondSyncWritesNothing()
        {
            SaleForceSetting setting = system.GetSyncSetting().SaleForceSetting;
            setting.ID = "ann@example.org";
            setting.Password = "pw";
            setting.Sectorken = "token";
            setting.IsTrial = false;
            SalesforceManager manager = Salesforce(setting);
            string account = manager.CreateAsync(new ForceAccount { Name = "Globex" }).Result.Item2;
            Assert.Equal(ForceError.OK, manager.CreateAsync(new ForceContact { FirstName = "Eve", LastName = "Jones", AccountId = account,
                MailingStreet = "1 Main St", MailingCity = "Springfield", MailingPostalCode = "12345", Birthdate = new DateTime(1980, 5, 17) }).Result.Item1);
            WSCard bob = NewCard("Bob", "Smith");
            bob.SetFieldString(WCFieldID.Company1, "Acme");
            bob.SetAddressFieldString(WCFieldID.Office_Address1, "2 Side Rd", "Shelbyville", "", "54321", "", WRECOG_CharSet.PP_CHARSET_ENGLISH_USA);
            bob.SetFieldString(WCFieldID.Prefix1, "Mr.");
            AddCard(bob);
            // A card with a company and no last name.
            WSCard initech = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
            initech.SetFieldString(WCFieldID.Company1, "Initech");
            AddCard(initech);

            SyncEngine engine = Sync(setting, new SalesforceSyncTarget(manager, setting));
            Assert.Equal(2, engine.ContactsWritten);
            Assert.Equal(1, engine.CardsWritten);
            List<ForceContact> contacts = manager.GetAllAsync<ForceContact>().Result.Item2;
            Dictionary<string, string> accounts = manager.GetAllAsync<ForceAccount>().Result.Item2.ToDictionary(a => a.Id, a => a.Name);
            ForceContact smith = contacts.Single(c => c.LastName == "Smith");
            Assert.Equal("Acme", accounts[smith.AccountId]);
            // The project's database keeps an address as one text, which comes back as the street.
            Assert.Equal("2 Side Rd Shelbyville 54321", string.Join(" ", new[] { smith.MailingStreet, smith.MailingCity, smith.MailingPostalCode }).Replace(",", "").Trim());
            Assert.Equal("Mr.", smith.Salutation);
            Assert.Equal("Initech", accounts[contacts.Single(c => c.LastName == null || c.LastName == "").AccountId]);
            WSCard eve = Card("Eve");
            Assert.Equal("Globex", eve.GetFieldString(WCFieldID.Company1));
            Assert.Equal("1 Main St Springfield 12345", eve.GetFieldString(WCFieldID.Office_Address1).Replace(",", ""));
            Assert.Equal(new DateTime(1980, 5, 17), eve.Birthday.Date);

            engine = Sync(setting, new SalesforceSyncTarget(Salesforce(setting), setting));
            Assert.Equal(0, engine.ContactsWritten + engine.CardsWritten + engine.Deleted);
        }

        /// <summary>
        /// A contacts folder with the connector contract of the mail client's WSAOutlookImp: a
        /// session lists the contacts that the folder held when it opened, not the ones it creates.
        /// </summary>
        public class FolderConnector
        {
            private static readonly Dictionary<string, (DateTime Time, string First)> folder = new Dictionary<string, (DateTime, string)>();
            private readonly List<string> listed = folder.Keys.ToList();

            public bool GetContactCount(out int count) { count = listed.Count; return true; }

            public bool GetContactIDByIndex(int index, out string id, out DateTime time)
            {
                id = listed[index];
                time = folder[id].Time;
                return true;
            }

            public bool GetContactByCard(string id, ref WSCard card, bool keepCategory)
            {
                card.SetFieldString(WCFieldID.First_Name1, folder[id].First);
                return true;
            }

            public bool CreateContact(out string id)
            {
                folder[id = Guid.NewGuid().ToString("N")] = (DateTime.Now, null);
                return true;
            }

            public bool SetContactByCard(string id, WSCard card, ref DateTime time, bool keepImage)
            {
                folder[id] = (time = DateTime.Now, card.GetFieldString(WCFieldID.First_Name1));
                return true;
            }

            public int DeleteContact(string id) => folder.Remove(id) ? (int)ActCommmon.eStatusMsg.Success : 0;
        }

        [Fact]
        public void AContactThatTheConnectorCreatedIsNotCopiedBackOnTheNextSync()
        {
            OutlookSetting setting = system.GetSyncSetting().OutlookSetting;
            // The folder, as WAOutlookSync keeps the one that the connector opened.
            setting.OLStoreID = "store";
            setting.OLEntryID = "contacts";
            AddCard(NewCard("Ann", "Lee"));
            AddCard(NewCard("Bob", "Smith"));
            Assert.Equal(2, Sync(setting, new ImpSyncTarget(new FolderConnector(), setting)).ContactsWritten);
            SyncEngine engine = Sync(setting, new ImpSyncTarget(new FolderConnector(), setting));
            Assert.Equal(0, engine.ContactsWritten + engine.CardsWritten + engine.Deleted);
        }

        [Fact]
        public void AnOldFormatFileThatCantBeReadFailsTheImportInsteadOfReportingNoCards()
        {
            string file = Path.Combine(folder, "Old.wcf");
            File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
            Assert.Throws<InvalidDataException>(() => new global::WSBSync.DataExchange(system.GetSyncSetting().WCFSetting).Import(file));
        }
    }
}
