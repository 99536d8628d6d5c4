using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiriVio;
using WCSQLDB;
using WSBSystem;
using Xunit;

namespace WCSevenX.Tests.DataExchange
{
    /// <summary>
    /// Addresses through the file exports and imports that PimSelWnd runs, on a new project.
    /// </summary>
    [Collection("MiriVio")]
    public class AddressImportTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "address-" + Guid.NewGuid().ToString("N"));
        private readonly WSSystem system;
        private readonly XGlobalStorage savedGlobal = XGlobalStorage.GetGlobalX();

        public AddressImportTests()
        {
            system = new WSSystem();
            WSSystem.SetSystem(ref system);
            system.PreInitial();
            Directory.CreateDirectory(folder);
            Assert.Equal(ER_InitSys.ER_IS_SUCESS, system.CreateProject(Path.Combine(folder, "Project") + "\\", "Cards", null, UI_TREEMODE.UTM_SLayerMCate));
            system.CreateSyncSetting(false);
        }

        public void Dispose()
        {
            system.CloseCurrProject();
            XGlobalStorage.SetGlobalX(savedGlobal);
            Directory.Delete(folder, true);
        }

        private List<WSCard> Cards()
        {
            var db = system.GetDB();
            db.InitialQueryCondiction();
            db.SetQueryLabelID(system.GetDefaultLabel());
            Assert.True(db.GetCard(system.GetCurrProject().DBID, db.CompleteQueryCondiction(null, true), out List<WSCard> cards).Success);
            db.InitialQueryCondiction();
            return cards.OrderBy(c => c.GetFieldString(WCFieldID.First_Name1)).ToList();
        }

        /// <summary>Two cards in one category (a WCXF card with none would go to the main window's category, which needs WPF).</summary>
        private List<WSCard> TwoCards()
        {
            system.GetDB().GetDBTree(system.GetCurrProject().DBID, (int)system.GetDefaultLabel(), out WCTreeView tree);
            Category cate = new Category { CategoryID = Guid.NewGuid().ToString(), CategoryName = "Clients", LabelID = (int)system.GetDefaultLabel(),
                ParentID = WCSpecCategory.ConvertID2String(WCSpecCategory.GetRoot(system.GetDefaultLabel())) };
            Assert.True(tree.AddCategoryNode(cate).Success);
            system.GetSyncSetting().WCXFSetting.IsKeepCategoryInfo = true;
            WSCard ann = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB), bob = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
            ann.Category.AddCate(cate.CategoryID);
            bob.Category.AddCate(cate.CategoryID);
            ann.SetFieldString(WCFieldID.First_Name1, "Ann");
            ann.SetAddressFieldString(WCFieldID.Office_Address1, "1 Main St", "Springfield", "", "12345", "", WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO);
            bob.SetFieldString(WCFieldID.First_Name1, "Bob");
            bob.SetAddressFieldString(WCFieldID.Home_Address1, "2 Elm Rd", "Shelbyville", "IL", "62565", "", WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO);
            return new List<WSCard> { ann, bob };
        }

        [Theory]
        [InlineData(APPID.VCard)]
        [InlineData(APPID.WCXF)]
        public void AddressesComeBackInTheirPartsAndKind(APPID app)
        {
            string file = Path.Combine(folder, "out." + app);
            SyncFuncSetting sfs = system.GetSyncSetting();
            AppSetting setting = Enumerable.Range(0, sfs.Count).Select(sfs.GetByIdx).First(a => a.AppID == app);
            new global::WSBSync.DataExchange(setting).Export(TwoCards(), file);
            Assert.Equal(2, new global::WSBSync.DataExchange(setting).Import(file));
            List<WSCard> cards = Cards();
            WSBinField office = cards[0].GetField(WCFieldID.Office_Address1).GetBinInfo();
            WSBinField home = cards[1].GetField(WCFieldID.Home_Address1).GetBinInfo();
            Assert.Equal(new[] { "1 Main St", "Springfield", "12345" }, new[] { office.Street, office.city, office.zip });
            Assert.Equal(new[] { "2 Elm Rd", "Shelbyville", "IL", "62565" }, new[] { home.Street, home.city, home.state, home.zip });
        }

        [Fact]
        public void ACsvAddressColumnComesBackAsTheAddress()
        {
            string csv = Path.Combine(folder, "out.csv");
            List<WSCard> cards = TwoCards();
            new global::WSBSync.DataExchange(system.GetSyncSetting().CSVSetting).Export(cards, csv);
            Assert.Equal(2, new global::WSBSync.DataExchange(system.GetSyncSetting().CSVSetting).Import(csv));
            Assert.Equal(cards[0].GetFieldString(WCFieldID.Office_Address1), Cards()[0].GetFieldString(WCFieldID.Office_Address1));
            Assert.Equal(cards[1].GetFieldString(WCFieldID.Home_Address1), Cards()[1].GetFieldString(WCFieldID.Home_Address1));
        }
    }
}
