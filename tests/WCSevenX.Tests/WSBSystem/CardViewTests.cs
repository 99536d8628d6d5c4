using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using MiriVio;
using WCSQLDB;
using WSBSystem;
using Xunit;

namespace WCSevenX.Tests.WSBSystem
{
    /// <summary>
    /// What the card views are filled from: the category panel's query through the hub's
    /// ReturnQueryCard, the cards as the database gives them back, and the special categories the
    /// panel compares with. The views themselves are WPF and are not loaded here.
    /// </summary>
    [Collection("MiriVio")]
    public class CardViewTests : IDisposable
    {
        private readonly XGlobalStorage savedGlobal = XGlobalStorage.GetGlobalX();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cardview-" + Guid.NewGuid().ToString("N")) + "\\";
        private readonly WSSystem system;

        public CardViewTests()
        {
            system = new WSSystem();
            WSSystem.SetSystem(ref system);
            system.PreInitial();
            Assert.Equal(ER_InitSys.ER_IS_SUCESS, system.CreateProject(folder, "Cards", null, UI_TREEMODE.UTM_MLayerSCate));
        }

        public void Dispose()
        {
            system.CloseCurrProject();
            XGlobalStorage.SetGlobalX(savedGlobal);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        private WSCard Add(string first, string last, string company)
        {
            WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
            card.SetFieldString(WCFieldID.First_Name1, first);
            card.SetFieldString(WCFieldID.Last_Name1, last);
            card.SetFieldString(WCFieldID.Company1, company);
            Assert.True(system.AddCard(ref card, false));
            return card;
        }

        /// <summary>The cards of a category as the category panel asks for them, through the hub.</summary>
        private List<WSCard> Select(string categoryID)
        {
            List<WSCard> cards = new List<WSCard>();
            ManualResetEvent done = new ManualResetEvent(false);
            Guid queryID = Guid.NewGuid();
            WSEvent.EventGetCard listener = (s, e) =>
            {
                if (e.CommandID == queryID && e.state == SQLCommandState.SQLSTATE_NONE)
                    cards.Add(e.m_Card);
                if (e.CommandID == queryID && e.state == SQLCommandState.SQLSTATE_COMMIT)
                    done.Set();
            };
            system.GetEvent().OnGetCard += listener;
            DBLayer db = system.GetDB();
            db.InitialQueryCondiction();
            QueryCondiction qc = db.SetQueryCondiction(new WSField(WCFieldID.CategoryID, categoryID), Compare_Condiction.EQUAL);
            db.SetQueryLabelID(system.GetDefaultLabel());
            db.GetCard(system.GetCurrProject().DBID, db.CompleteQueryCondiction(qc, false), queryID, new DBLayer.ReturnGetCard(system.ReturnQueryCard));
            Assert.True(done.WaitOne(30000));
            system.GetEvent().OnGetCard -= listener;
            return cards;
        }

        [Fact]
        public void ACardDeletedAsAFreshCopyLeavesTheView()
        {
            WSCardCollection view = new WSCardCollection();
            view.Add(Add("Bob", "Smith", "Acme"));
            WSCard ann = Add("Ann", "Lee", "");
            view.Add(ann);
            Assert.True(system.GetDB().GetCard(system.GetCurrProject().DBID, new QueryCondiction("1 = 1"), out List<WSCard> cards).Success);

            Assert.True(view.Remove(cards.Find(card => card.CardID != ann.CardID)));
            Assert.Equal(new[] { ann }, view);
            Assert.Same(ann, view.GetByID(ann.CardID));
        }

        [Fact]
        public void CardsDeletedTogetherWhereTheLastIsNotInTheViewLeaveItIndexed()
        {
            WSCardCollection view = new WSCardCollection();
            WSCard bob = Add("Bob", "Smith", "Acme");
            WSCard ann = Add("Ann", "Lee", "");
            view.Add(bob);
            view.Add(ann);

            Assert.True(view.RemoveWithoutIndex(bob));
            Assert.False(view.RemoveWithoutIndex(Add("Cy", "Park", "")));
            view.CommitRemove();

            Assert.Same(ann, view.GetByID(ann.CardID));
        }

        [Fact]
        public void TheAllCardsEntryShowsEveryCardAndTheIndexLetterPicksByName()
        {
            WSCard bob = Add("Bob", "Smith", "Acme");
            Add("Ann", "Lee", "");
            WSCard noName = Add("", "", "Zeta Ltd");
            WCTreeView tree;
            system.GetDB().GetDBTree(system.GetCurrProject().DBID, (int)system.GetDefaultLabel(), out tree);
            string root = WCSpecCategory.ConvertID2String(WCSpecCategory.spec_root);
            Assert.True(tree.IsCategoryExist(root));

            List<WSCard> cards = Select(root);

            Assert.Equal(3, cards.Count);
            WSCard b = Assert.Single(cards.FindAll(c => c.IsBelongIndex(WSCard.IndexFiledSettingType.IFST_Name, WSCard.IndexMarkSign.IMS_ENGLISH, "B")));
            Assert.Equal(bob.CardID, b.CardID);
            Assert.Equal("#", cards.Find(c => c.CardID == noName.CardID).GetIndexBelong(WSCard.IndexMarkSign.IMS_ENGLISH, WSCard.IndexFiledSettingType.IFST_Name));
        }

        [Fact]
        public void ACardFiledAsUnfiledLosesThatCategoryWhenMerged()
        {
            Add("Ann", "Lee", "");
            WSCard stored = Assert.Single(Select(WCSpecCategory.ConvertID2String(WCSpecCategory.spec_unfiled)));

            stored.Category.RemoveUnfiledCate();

            Assert.Equal(0, stored.Category.Count);
        }

        [Fact]
        public void AFieldsRecognitionRectangleSurvivesASave()
        {
            WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
            WSField tel = new WSField(WCFieldID.Office_TEL1, "555-0100");
            WSBinField bin = new WSBinField();
            bin.Rectangle = new WSRect { left = 10, top = 20, right = 110, bottom = 40 };
            tel.SetBinData(bin);
            card.SetField(ref tel);
            Assert.True(system.AddCard(ref card, false));

            WSRect back = Assert.Single(Select(WCSpecCategory.ConvertID2String(WCSpecCategory.spec_root))).GetField(WCFieldID.Office_TEL1).GetBinInfo().Rectangle;

            Assert.NotNull(back);
            Assert.Equal(new[] { 10, 20, 110, 40 }, new[] { back.left, back.top, back.right, back.bottom });
        }
    }
}
