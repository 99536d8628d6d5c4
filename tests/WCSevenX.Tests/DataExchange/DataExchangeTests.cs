using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ClosedXML.Excel;
using MiriVio;
using WCSQLDB;
using WSBSync;
using WSBSystem;
using Xunit;

namespace WCSevenX.Tests.DataExchange
{
    /// <summary>
    /// The data exchange rules that PimSelWnd and DLGCSVImport run, on a new project: a CSV file's
    /// columns mapped to card fields and added as cards, and the vCard, text and CSV exports.
    /// </summary>
    [Collection("MiriVio")]
    public class DataExchangeTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "exchange-" + Guid.NewGuid().ToString("N"));
        private readonly WSSystem system;
        private readonly XGlobalStorage savedGlobal = XGlobalStorage.GetGlobalX();

        public DataExchangeTests()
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
            Environment.SetEnvironmentVariable("OFFICE365_LOCAL_STORE", null);
            Environment.SetEnvironmentVariable("DROPBOX_LOCAL_STORE", null);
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

        private global::WSBSync.DataExchange Exchange(APPID app)
        {
            SyncFuncSetting sfs = system.GetSyncSetting();
            return new global::WSBSync.DataExchange(Enumerable.Range(0, sfs.Count).Select(sfs.GetByIdx).First(a => a.AppID == app));
        }

        private static List<WSCard> TwoCards()
        {
            var cards = new List<WSCard>();
            foreach (var v in new[] { new[] { "Ann", "Lee", "Acme, Inc." }, new[] { "Bob", "Smith", "Globex \"East\"" } })
            {
                WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
                card.SetFieldString(WCFieldID.First_Name1, v[0]);
                card.SetFieldString(WCFieldID.Last_Name1, v[1]);
                card.SetFieldString(WCFieldID.Company1, v[2]);
                cards.Add(card);
            }
            return cards;
        }

        [Fact]
        public void ACsvImportMapsTheHeaderColumnsToCardFieldsAndAddsOneCardARow()
        {
            string csv = Path.Combine(folder, "in.csv");
            File.WriteAllText(csv, "Last_Name1,first_name1,Shoe size,Company1\r\nLee,Ann,38,\"Acme, Inc.\"\r\n,,,\r\nSmith,Bob,44,\"Line1\nLine2 \"\"B\"\"\"\r\n", Encoding.UTF8);
            Assert.Equal(2, new global::WSBSync.DataExchange(system.GetSyncSetting().CSVSetting).Import(csv));
            List<WSCard> cards = Cards();
            Assert.Equal(new[] { "Ann", "Bob" }, cards.Select(c => c.GetFieldString(WCFieldID.First_Name1)));
            Assert.Equal("Lee", cards[0].GetFieldString(WCFieldID.Last_Name1));
            Assert.Equal("Acme, Inc.", cards[0].GetFieldString(WCFieldID.Company1));
            Assert.Equal("Line1\nLine2 \"B\"", cards[1].GetFieldString(WCFieldID.Company1));
        }

        [Fact]
        public void ACsvExportReadsBackIntoTheSameCards()
        {
            string csv = Path.Combine(folder, "out.csv");
            Assert.Equal(2, new global::WSBSync.DataExchange(system.GetSyncSetting().CSVSetting).Export(TwoCards(), csv));
            Assert.Equal(2, new global::WSBSync.DataExchange(system.GetSyncSetting().CSVSetting).Import(csv));
            Assert.Equal(new[] { "Acme, Inc.", "Globex \"East\"" }, Cards().Select(c => c.GetFieldString(WCFieldID.Company1)));
        }

        [Fact]
        public void AVCardExportOfTwoCardsWritesOneRecordACard()
        {
            string vcf = Path.Combine(folder, "out.vcf");
            Assert.Equal(2, new global::WSBSync.DataExchange(system.GetSyncSetting().VCardSetting).Export(TwoCards(), vcf));
            string[] lines = File.ReadAllLines(vcf);
            Assert.Equal(2, lines.Count(l => l == "BEGIN:VCARD"));
            Assert.Equal(2, lines.Count(l => l == "END:VCARD"));
            Assert.Contains("N;CHARSET=utf-8:Lee;Ann;;;", lines);
            Assert.Contains("N;CHARSET=utf-8:Smith;Bob;;;", lines);
            Assert.Contains("ORG;CHARSET=utf-8:Acme, Inc.", lines);
        }

        [Fact]
        public void ATextExportOfTwoCardsHoldsBothCards()
        {
            string txt = Path.Combine(folder, "out.txt");
            List<WSCard> cards = TwoCards();
            Assert.Equal(2, new global::WSBSync.DataExchange(system.GetSyncSetting().TextSetting).Export(cards, txt));
            string text = File.ReadAllText(txt);
            Assert.Equal(cards[0].ToText() + "\r\n" + cards[1].ToText(), text);
            Assert.Contains("Acme, Inc.", text);
            Assert.Contains("Globex", text);
        }
    

        [Fact]
        public void AVCardFileReadsBackIntoTheSameCards()
        {
            string vcf = Path.Combine(folder, "round.vcf");
            List<WSCard> cards = TwoCards();
            cards[0].SetFieldString(WCFieldID.Office_TEL1, "+1 555 0100");
            cards[0].SetFieldString(WCFieldID.Office_TEL2, "+1 555 0101");
            cards[1].SetFieldString(WCFieldID.Mobile1, "0912 345 678");
            cards[1].SetFieldString(WCFieldID.Home_Email1, "bob@home.example");
            Exchange(APPID.VCard).Export(cards, vcf);
            Assert.Equal(2, Exchange(APPID.VCard).Import(vcf));
            List<WSCard> read = Cards();
            Assert.Equal(new[] { "Lee", "Smith" }, read.Select(c => c.GetFieldString(WCFieldID.Last_Name1)));
            Assert.Equal("Acme, Inc.", read[0].GetFieldString(WCFieldID.Company1));
            Assert.Equal("+1 555 0101", read[0].GetFieldString(WCFieldID.Office_TEL2));
            Assert.Equal("0912 345 678", read[1].GetFieldString(WCFieldID.Mobile1));
            Assert.Equal("bob@home.example", read[1].GetFieldString(WCFieldID.Home_Email1));
        }

        [Fact]
        public void AWcxfImportPutsTheCardsInTheirCategoriesAndSkipsCardsAlreadyThereAsItsOptionsSay()
        {
            system.GetDB().GetDBTree(system.GetCurrProject().DBID, (int)system.GetDefaultLabel(), out WCTreeView tree);
            List<WSCard> cards = TwoCards();
            for (int i = 0; i < 2; i++)
            {
                Category cate = new Category { CategoryID = Guid.NewGuid().ToString(), CategoryName = "Cate" + i, LabelID = (int)system.GetDefaultLabel(),
                    ParentID = WCSpecCategory.ConvertID2String(WCSpecCategory.GetRoot(system.GetDefaultLabel())) };
                Assert.True(tree.AddCategoryNode(cate).Success);
                WSCard card = cards[i];
                card.Category.AddCate(cate.CategoryID);
                Assert.True(system.AddCard(ref card, false));
            }
            string wcxf = Path.Combine(folder, "cate.wcxf");
            Assert.Equal(2, Exchange(APPID.WCXF).Export(Cards(), wcxf));
            system.CloseCurrProject();
            Assert.Equal(ER_InitSys.ER_IS_SUCESS, system.CreateProject(Path.Combine(folder, "Empty") + "\\", "Cards", null, UI_TREEMODE.UTM_SLayerMCate));
            system.CreateSyncSetting(false);
            system.GetSyncSetting().WCXFSetting.IsKeepCategoryInfo = true;
            Assert.Equal(2, Exchange(APPID.WCXF).Import(wcxf));
            Assert.Equal(new[] { "Cate0", "Cate1" }, Cards().Select(c => c.Category[0].Name));
            WSCard edited = Cards()[0];
            edited.SetFieldString(WCFieldID.Company1, "Edited");
            Assert.True(system.ModifyCard(edited));
            system.GetSyncSetting().WCXFSetting.IsCheckDuplicate = true;
            Assert.Equal(0, Exchange(APPID.WCXF).Import(wcxf));
            Assert.Equal("Edited", Cards()[0].GetFieldString(WCFieldID.Company1));
            system.GetSyncSetting().WCXFSetting.IsCheckDuplicate = false;
            Assert.Equal(2, Exchange(APPID.WCXF).Import(wcxf));
            Assert.Equal(new[] { "Acme, Inc.", "Globex \"East\"" }, Cards().Select(c => c.GetFieldString(WCFieldID.Company1)));
        }

        [Fact]
        public void AnExcelExportWritesAHeaderAndOneTextRowACard()
        {
            string xlsx = Path.Combine(folder, "out.xlsx");
            List<WSCard> cards = TwoCards();
            cards[0].SetFieldString(WCFieldID.Office_TEL1, "0123");
            Assert.Equal(2, Exchange(APPID.Excel).Export(cards, xlsx));
            using (var book = new XLWorkbook(xlsx))
            {
                IXLWorksheet sheet = book.Worksheet(1);
                int tel = Array.IndexOf(global::WSBSync.DataExchange.CardFields, WCFieldID.Office_TEL1) + 1;
                Assert.Equal("First_Name1", sheet.Cell(1, 1).GetString());
                Assert.Equal("Bob", sheet.Cell(3, 1).GetString());
                Assert.Equal("0123", sheet.Cell(2, tel).GetString());
                Assert.True(sheet.Cell(4, 1).IsEmpty());
            }
        }

        [Fact]
        public void AnOffice365ExportAddsOneContactACard()
        {
            Environment.SetEnvironmentVariable("OFFICE365_LOCAL_STORE", Path.Combine(folder, "o365"));
            system.GetSyncSetting().Office365Setting.ID = "ann@example.com";
            Assert.Equal(2, Exchange(APPID.Office365).Export(TwoCards(), null));
            string[] files = Directory.GetFiles(Path.Combine(folder, "o365", "ann@example.com"));
            Assert.Equal(2, files.Length);
            Assert.Contains(files, f => File.ReadAllText(f).Contains("N;CHARSET=utf-8:Smith;Bob;;;"));
        }

        [Fact]
        public void ADropboxImportAddsTheCardsOfEachCardFileAndSkipsOthers()
        {
            string box = Path.Combine(folder, "dropbox");
            Environment.SetEnvironmentVariable("DROPBOX_LOCAL_STORE", box);
            Directory.CreateDirectory(box);
            File.WriteAllText(Path.Combine(box, "a.csv"), "First_Name1\r\nAnn\r\n");
            Exchange(APPID.VCard).Export(TwoCards().Skip(1).ToList(), Path.Combine(box, "b.vcf"));
            File.WriteAllText(Path.Combine(box, "readme.txt"), "First_Name1\r\nNobody\r\n");
            Assert.Equal(2, Exchange(APPID.Dropbox).Import(null));
            Assert.Equal(new[] { "Ann", "Bob" }, Cards().Select(c => c.GetFieldString(WCFieldID.First_Name1)));
        }

        [Fact]
        public void AContactManagerExportAndImportCopyCardsOneWay()
        {
            File.WriteAllBytes(Path.Combine(folder, "Contacts.db"), new byte[0]);
            ACTSetting setting = system.GetSyncSetting().ACTSetting;
            dynamic imp = ImpSyncTarget.CreateActImp(out int version);
            string db = folder + @"\Contacts.db", user = "Ann", password = "secret";
            Assert.Equal(ActCommmon.eStatusMsg.Success, (ActCommmon.eStatusMsg)imp.SignIn(ref db, ref user, ref password));
            var target = new ImpSyncTarget(imp, setting);
            int before = target.GetContacts().Count;
            Assert.True(new SyncEngine(setting, target).Export(TwoCards()));
            Assert.Equal(before + 2, target.GetContacts().Count);
            Assert.Empty(Cards());
            Assert.True(new SyncEngine(setting, target).Import());
            Assert.Equal(before + 2, Cards().Count);
            Assert.Contains(Cards(), c => c.GetFieldString(WCFieldID.First_Name1) == "Bob");
        }
    }
}
