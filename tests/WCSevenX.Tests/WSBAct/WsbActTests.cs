using System;
using System.IO;
using System.Linq;
using System.Reflection;
using MiriVio;
using WSBSystem;
using Xunit;
using static WSBSystem.ActCommmon;

namespace WCSevenX.Tests.WSBAct
{
    /// <summary>
    /// The contact-manager connector in each of its nine versions, over a database of the SDK
    /// stand-in, which the connector loads from ActLib\SDK_NN beside the tests. The connectors share
    /// no type, so the test calls each version's WsbActImp through dynamic binding.
    /// </summary>
    [Collection("MiriVio")]
    public class WsbActTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "wsbact-" + Guid.NewGuid().ToString("N"));
        private readonly WSSystem system;
        private readonly string dbFile;

        private readonly XGlobalStorage savedGlobal = XGlobalStorage.GetGlobalX();

        public WsbActTests()
        {
            system = new WSSystem();
            WSSystem.SetSystem(ref system);
            system.PreInitial();
            Directory.CreateDirectory(folder);
            // A new, empty database file, as the contact manager creates it.
            File.WriteAllBytes(Path.Combine(folder, "Contacts.db"), new byte[0]);
            // The connectors take the database's Windows path (as the contact manager records it).
            dbFile = folder + @"\Contacts.db";
        }

        public void Dispose()
        {
            system.CloseCurrProject();
            XGlobalStorage.SetGlobalX(savedGlobal);
            Directory.Delete(folder, true);
        }

        public static TheoryData<int> Versions = new TheoryData<int> { 13, 14, 15, 16, 17, 18, 19, 20, 21 };

        private static dynamic Connector(int version)
        {
            // Mono loads the types of a class's fields before its constructor hooks the connector's
            // AssemblyResolve handler, and its assembly loader doesn't map the handler's Windows
            // path, so the SDK is loaded from the connector's folder first.
            foreach (string sdk in new[] { "Act.Framework.dll", "Act.Shared.Collections.dll" })
                Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ActLib", "SDK_" + version, sdk));
            dynamic imp = Activator.CreateInstance(Type.GetType("WSBActV" + version + ".WsbActImp, WSBActV" + version, true));
            Assert.Equal(eStatusMsg.Success, (eStatusMsg)imp.Init());
            return imp;
        }

        private static eStatusMsg SignIn(dynamic imp, string db, string user, string password)
        {
            return (eStatusMsg)imp.SignIn(ref db, ref user, ref password);
        }

        private static WSCard NewCard(string first, string last)
        {
            WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
            card.SetFieldString(WCFieldID.First_Name1, first);
            card.SetFieldString(WCFieldID.Last_Name1, last);
            return card;
        }

        private static bool SetContactByCard(dynamic imp, string id, WSCard card, ref string errors)
        {
            DateTime updated = DateTime.MinValue;
            // v13, v14 and v16 take five parameters, the others an unused error count as well.
            bool withCount = ((object)imp).GetType().GetMethod("SetContactByCard").GetParameters().Length == 6;
            int count = 0;
            bool done = withCount ? imp.SetContactByCard(id, card, ref updated, false, ref errors, ref count)
                                  : imp.SetContactByCard(id, card, ref updated, false, ref errors);
            Assert.True(!done || updated > DateTime.Now.AddMinutes(-1));
            return done;
        }

        [Theory]
        [MemberData(nameof(Versions))]
        public void ACardIsWrittenToANewContactReadBackAndDeleted(int version)
        {
            dynamic imp = Connector(version);
            Assert.Equal(eStatusMsg.Success, SignIn(imp, dbFile, "Ann", "secret"));
            string id;
            Assert.True(imp.CreateContact(out id));

            WSCard card = NewCard("Bob", "Smith");
            card.SetFieldString(WCFieldID.Company1, "Acme");
            card.SetFieldString(WCFieldID.Office_TEL1, "+1 555 0100");
            card.SetFieldString(WCFieldID.Office_Email1, "bob@example.com");
            card.SetFieldString(WCFieldID.User_Custom_Content3, "Golf");
            card.SetFieldString(WCFieldID.Note, "Met at the fair");
            string errors = "";
            Assert.True(SetContactByCard(imp, id, card, ref errors), errors);

            int count;
            Assert.True(imp.GetContactCount(out count));
            Assert.Equal(2, count); // the new contact and the user's own record
            WSCard read = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
            Assert.True(imp.GetContactByCard(id, ref read, false));
            Assert.Equal("Bob", read.Name[0].FirstName);
            Assert.Equal("Smith", read.Name[0].LastName);
            Assert.Equal("Acme", read.Organization[0].Company);
            Assert.Equal("+1 555 0100", read.GetFieldString(WCFieldID.Office_TEL1));
            Assert.Equal("bob@example.com", read.GetFieldString(WCFieldID.Office_Email1));
            Assert.Equal("Golf", read.GetFieldString(WCFieldID.User_Custom_Content3));
            // Mono's RichTextBox ends the text that it reads from RTF with a line break.
            Assert.Equal("Met at the fair", read.GetFieldString(WCFieldID.Note).TrimEnd('\n'));

            Assert.Equal(eStatusMsg.Success, (eStatusMsg)imp.DeleteContact(id));
            Assert.True(imp.GetContactCount(out count));
            Assert.Equal(1, count);
            Assert.True(imp.SignOff());
        }

        [Theory]
        [MemberData(nameof(Versions))]
        public void ABirthdayRemovedFromTheCardIsClearedInTheContact(int version)
        {
            dynamic imp = Connector(version);
            Assert.Equal(eStatusMsg.Success, SignIn(imp, dbFile, "Ann", "secret"));
            string id, errors = "";
            Assert.True(imp.CreateContact(out id));
            WSCard card = NewCard("Bob", "Smith");
            card.Birthday = new DateTime(1980, 5, 17);
            Assert.True(SetContactByCard(imp, id, card, ref errors), errors);
            WSCard read = NewCard("", "");
            Assert.True(imp.GetContactByCard(id, ref read, false));
            Assert.Equal(new DateTime(1980, 5, 17), read.Birthday);

            Assert.True(SetContactByCard(imp, id, NewCard("Bob", "Smith"), ref errors), errors);
            read = NewCard("", "");
            Assert.True(imp.GetContactByCard(id, ref read, false));
            Assert.Null(read.GetField(WCFieldID.Birthday));
        }

        [Theory]
        [MemberData(nameof(Versions))]
        public void SignInIsRefusedForAMissingDatabaseOrAWrongPasswordAndTheUsersRecordIsNotDeleted(int version)
        {
            dynamic imp = Connector(version);
            Assert.Equal(eStatusMsg.Path_Not_Found, SignIn(imp, folder + @"\Missing.db", "Ann", "secret"));
            Assert.Equal(eStatusMsg.Success, SignIn(imp, dbFile, "Ann", "secret"));
            Assert.True(imp.SignOff());
            Assert.Equal(eStatusMsg.Wrong_ID_PW, SignIn(imp, dbFile, "Ann", "guess"));

            Assert.Equal(eStatusMsg.Success, SignIn(imp, dbFile, "Ann", "secret"));
            int count;
            Assert.True(imp.GetContactCount(out count));
            string id;
            DateTime edited;
            Assert.True(imp.GetContactIDByIndex(0, out id, out edited));
            Assert.Equal(eStatusMsg.InsufficientPermissions, (eStatusMsg)imp.DeleteContact(id));
            Assert.Equal(eStatusMsg.Other_Error, (eStatusMsg)imp.DeleteContact(Guid.NewGuid().ToString()));
            Assert.True(imp.GetContactCount(out count));
            Assert.Equal(1, count);
        }

        [Theory]
        [MemberData(nameof(Versions))]
        public void TheCardsCategoriesBecomeGroupsOfTheContactInASingleLayerTree(int version)
        {
            Assert.Equal(ER_InitSys.ER_IS_SUCESS, system.CreateProject(Path.Combine(folder, "Project") + "\\", "Cards", null, UI_TREEMODE.UTM_SLayerMCate));
            dynamic imp = Connector(version);
            Assert.Equal(eStatusMsg.Success, SignIn(imp, dbFile, "Ann", "secret"));
            string bob, eve, errors = "";
            Assert.True(imp.CreateContact(out bob));
            Assert.True(imp.CreateContact(out eve));
            WSCard card = NewCard("Bob", "Smith");
            card.Category.AddCate(Guid.NewGuid().ToString(), "Clients");
            Assert.True(SetContactByCard(imp, bob, card, ref errors), errors);
            card = NewCard("Eve", "Jones");
            card.Category.AddCate(Guid.NewGuid().ToString(), "Clients");
            card.Category.AddCate(Guid.NewGuid().ToString(), "Golf");
            Assert.True(SetContactByCard(imp, eve, card, ref errors), errors);

            WSCard read = NewCard("", "");
            Assert.True(imp.GetContactByCard(bob, ref read, true));
            Assert.Equal(new[] { "Clients" }, Enumerable.Range(0, read.Category.Count).Select(i => read.Category[i].Name));
            read = NewCard("", "");
            Assert.True(imp.GetContactByCard(eve, ref read, true));
            Assert.Equal(new[] { "Clients", "Golf" }, Enumerable.Range(0, read.Category.Count).Select(i => read.Category[i].Name));
            Assert.True(imp.GetContactByCard(eve, ref read, false));
            Assert.Equal(0, read.Category.Count);
        }
    }
}
