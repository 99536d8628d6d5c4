using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using ForceWrapper;
using GoogleContactPlugin.GoogleContactImpl;
using MiriVio;
using WSBSync;
using WSBSystem;
using Xunit;

namespace WCSevenX.Tests.WSBSync
{
    /// <summary>
    /// A new project with its sync settings, the Google Data and Salesforce stand-ins keeping their
    /// stores beside it; all of it is removed after each test.
    /// </summary>
    public abstract class SyncProjectTests : IDisposable
    {
        protected readonly string folder = Path.Combine(Path.GetTempPath(), "wsbsync-" + Guid.NewGuid().ToString("N"));
        protected readonly WSSystem system;
        private readonly XGlobalStorage savedGlobal = XGlobalStorage.GetGlobalX();

        protected SyncProjectTests()
        {
            Environment.SetEnvironmentVariable("GDATA_LOCAL_STORE", Path.Combine(folder, "gdata"));
            Environment.SetEnvironmentVariable("SALESFORCE_LOCAL_ORG", Path.Combine(folder, "org"));
            system = new WSSystem();
            WSSystem.SetSystem(ref system);
            system.PreInitial();
            Directory.CreateDirectory(folder);
            Assert.Equal(ER_InitSys.ER_IS_SUCESS, system.CreateProject(Path.Combine(folder, "Project") + "\\", "Cards", null, UI_TREEMODE.UTM_SLayerMCate));
            system.CreateSyncSetting(false);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("GDATA_LOCAL_STORE", null);
            Environment.SetEnvironmentVariable("SALESFORCE_LOCAL_ORG", null);
            system.CloseCurrProject();
            XGlobalStorage.SetGlobalX(savedGlobal);
            Directory.Delete(folder, true);
        }
    }

    /// <summary>
    /// The sync host's rules, as its windows run them, against the contact-manager SDK stand-in and
    /// the Google Data stand-in: cards of the project's label on one side, contacts on the other.
    /// </summary>
    [Collection("MiriVio")]
    public class SyncEngineTests : SyncProjectTests
    {
        private WSCard AddCard(string first, string last)
        {
            WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
            card.SetFieldString(WCFieldID.First_Name1, first);
            card.SetFieldString(WCFieldID.Last_Name1, last);
            Assert.True(system.AddCard(ref card, false));
            return card;
        }

        private List<WSCard> Cards()
        {
            var db = system.GetDB();
            db.InitialQueryCondiction();
            db.SetQueryLabelID(system.GetDefaultLabel());
            Assert.True(db.GetCard(system.GetCurrProject().DBID, db.CompleteQueryCondiction(null, true), out List<WSCard> cards).Success);
            db.InitialQueryCondiction();
            return cards;
        }

        private WSCard Card(string first)
        {
            return Cards().Single(c => c.GetFieldString(WCFieldID.First_Name1) == first);
        }

        private static string ContactID(SyncTarget target, string first)
        {
            return target.GetContacts().Keys.Single(id => target.ReadContact(id).GetFieldString(WCFieldID.First_Name1) == first);
        }

        private static void Sync(AppSetting setting, SyncTarget target)
        {
            // The times that tell a change apart are kept to the second.
            Thread.Sleep(1100);
            SyncEngine engine = new SyncEngine(setting, target);
            Assert.True(engine.Run());
            Assert.Equal(0, engine.Failed);
            Thread.Sleep(1100);
        }

        [Fact]
        public void ATwoWaySyncWithTheContactManagerAddsCopiesResolvesConflictsAndDeletes()
        {
            File.WriteAllBytes(Path.Combine(folder, "Contacts.db"), new byte[0]);
            ACTSetting setting = system.GetSyncSetting().ACTSetting;
            setting.ID = "Ann";
            setting.DBFilePath = folder + @"\Contacts.db";
            setting.CurrConfilteRule = SNConfilteRule.CR_WCWIN;
            dynamic imp = ImpSyncTarget.CreateActImp(out int version);
            Assert.Equal(21, version);
            string db = setting.DBFilePath, user = "Ann", password = "secret";
            Assert.Equal(ActCommmon.eStatusMsg.Success, (ActCommmon.eStatusMsg)imp.SignIn(ref db, ref user, ref password));
            var target = new ImpSyncTarget(imp, setting);

            // New on each side.
            AddCard("Bob", "Smith");
            WSCard eve = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
            eve.SetFieldString(WCFieldID.First_Name1, "Eve");
            eve.SetFieldString(WCFieldID.Last_Name1, "Jones");
            Assert.NotNull(target.WriteContact(null, eve));
            Sync(setting, target);
            Assert.Equal(new[] { "Ann", "Bob", "Eve" }, Cards().Select(c => c.GetFieldString(WCFieldID.First_Name1)).OrderBy(n => n));
            Assert.Equal(3, target.GetContacts().Count);

            // Changed on one side: the card, then the contact.
            WSCard bob = Card("Bob");
            bob.SetFieldString(WCFieldID.Company1, "Acme");
            Assert.True(system.ModifyCard(bob));
            WSCard eveContact = target.ReadContact(ContactID(target, "Eve"));
            eveContact.SetFieldString(WCFieldID.Company1, "Globex");
            Assert.NotNull(target.WriteContact(ContactID(target, "Eve"), eveContact));
            Sync(setting, target);
            Assert.Equal("Acme", target.ReadContact(ContactID(target, "Bob")).GetFieldString(WCFieldID.Company1));
            Assert.Equal("Globex", Card("Eve").GetFieldString(WCFieldID.Company1));

            // Changed on both sides: the card wins by the setting's rule.
            bob = Card("Bob");
            bob.SetFieldString(WCFieldID.Company1, "Acme Card");
            Assert.True(system.ModifyCard(bob));
            string bobID = ContactID(target, "Bob");
            WSCard bobContact = target.ReadContact(bobID);
            bobContact.SetFieldString(WCFieldID.Company1, "Acme Contact");
            Assert.NotNull(target.WriteContact(bobID, bobContact));
            Sync(setting, target);
            Assert.Equal("Acme Card", target.ReadContact(bobID).GetFieldString(WCFieldID.Company1));
            Assert.Equal("Acme Card", Card("Bob").GetFieldString(WCFieldID.Company1));

            // Deleted on each side.
            Assert.True(system.DeleteCard(Card("Bob"), true));
            Assert.True(target.DeleteContact(ContactID(target, "Eve")));
            Sync(setting, target);
            Assert.Equal(new[] { "Ann" }, Cards().Select(c => c.GetFieldString(WCFieldID.First_Name1)));
            Assert.Single(target.GetContacts());
        }

        // A sync takes a new back end, signed in with a password against the stand-in's store.
        private static GoogleSyncTarget Google()
        {
            var google = new GoogleContactImpl();
            Assert.True(google.LogOn("ada", "secret", false));
            return new GoogleSyncTarget(google, null);
        }

        [Fact]
        public void TheNewerSideWinsAConflictByDateAndTheContactWinsWhenTheAppWins()
        {
            GoogleSetting setting = system.GetSyncSetting().GoogleSetting;
            setting.ID = "ada";
            setting.CurrConfilteRule = SNConfilteRule.CR_BYDATE;
            AddCard("Ada", "Lovelace");
            Sync(setting, Google());
            string uri = Google().GetContacts().Keys.Single();

            // The contact changed after the card: by date it wins.
            WSCard card = Card("Ada");
            card.SetFieldString(WCFieldID.Company1, "Card");
            Assert.True(system.ModifyCard(card));
            Thread.Sleep(1100);
            GoogleSyncTarget google = Google();
            WSCard contact = google.ReadContact(uri);
            contact.SetFieldString(WCFieldID.Company1, "Contact");
            Assert.NotNull(google.WriteContact(uri, contact));
            Sync(setting, Google());
            Assert.Equal("Contact", Card("Ada").GetFieldString(WCFieldID.Company1));

            // The card changed last, but the app wins.
            setting.CurrConfilteRule = SNConfilteRule.CR_APPWIN;
            google = Google();
            contact = google.ReadContact(uri);
            contact.SetFieldString(WCFieldID.Company1, "Contact 2");
            Assert.NotNull(google.WriteContact(uri, contact));
            Thread.Sleep(1100);
            card = Card("Ada");
            card.SetFieldString(WCFieldID.Company1, "Card 2");
            Assert.True(system.ModifyCard(card));
            Sync(setting, Google());
            Assert.Equal("Contact 2", Card("Ada").GetFieldString(WCFieldID.Company1));
            Assert.Equal("Contact 2", Google().ReadContact(uri).GetFieldString(WCFieldID.Company1));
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

        [Fact]
        public void ATrialSendsNoMoreNewContactsToSalesforceThanItsLimit()
        {
            Environment.SetEnvironmentVariable("SALESFORCE_LOCAL_ORG", Path.Combine(folder, "org"));
            var manager = new SalesforceManager(null);
            // The password sign-in, found by reflection: a direct call makes Mono load the browser overload's WPF type.
            var login = typeof(SalesforceManager).GetMethods().First(m => m.Name == "LoginAsync" && TakesStrings(m));
            Assert.Equal(LoginResponce.Success, ((Task<LoginResponce>)login.Invoke(manager, new object[] { "ann@example.org", "pw", "token" })).Result);
            SaleForceSetting setting = system.GetSyncSetting().SaleForceSetting;
            setting.IsTrial = true;
            setting.MaxCardLimit = 1;
            setting.CurrentCardNumber = 0;
            AddCard("Bob", "Smith");
            AddCard("Eve", "Jones");

            SyncEngine engine = new SyncEngine(setting, new SalesforceSyncTarget(manager, setting));
            Assert.True(engine.Run());
            Assert.Equal(1, engine.ContactsWritten);
            Assert.Equal(1, engine.Failed);
            Assert.Equal(1, setting.CurrentCardNumber);
            Assert.Single(manager.GetAllAsync<ForceContact>().Result.Item2);
        }

        [Fact]
        public void ALeadExportSendsOneLeadACardUpToTheTrialLimit()
        {
            Environment.SetEnvironmentVariable("SALESFORCE_LOCAL_ORG", Path.Combine(folder, "org"));
            var manager = new SalesforceManager(null);
            var login = typeof(SalesforceManager).GetMethods().First(m => m.Name == "LoginAsync" && TakesStrings(m));
            Assert.Equal(LoginResponce.Success, ((Task<LoginResponce>)login.Invoke(manager, new object[] { "ann@example.org", "pw", "token" })).Result);
            SaleForceLeadSetting setting = system.GetSyncSetting().SaleForceLeadSetting;
            setting.IsTrial = true;
            setting.MaxCardLimit = 1;
            setting.CurrentCardNumber = 0;
            SyncEngine engine = new SyncEngine(setting, new SalesforceLeadTarget(manager, setting));
            Assert.True(engine.Export(new List<WSCard> { AddCard("Bob", "Smith"), AddCard("Eve", "Jones") }));
            Assert.Equal(1, engine.Failed);
            Assert.Equal("Smith", Assert.Single(manager.GetAllAsync<ForceLead>().Result.Item2).LastName);
        }
    }
}
