using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using MiriVio;
using WCSQLDB;
using Xunit;

namespace WCSevenX.Tests.WCSQLDB
{
    /// <summary>
    /// DBLayer on a fresh database file per test, opened with the local label's root, unfiled
    /// and recycle-bin categories as the program's product list hands them in.
    /// </summary>
    public class DBLayerTests : IDisposable
    {
        private const int LOCAL = (int)WCLabelID.LABEL_LOCAL;
        private static readonly string ROOT = WCSpecCategory.ConvertID2String(WCSpecCate.SPCATE_LOCAL_ROOT);
        private static readonly string UNFILED = WCSpecCategory.ConvertID2String(WCSpecCate.SPCATE_LOCAL_UNFILED);
        private static readonly string RECYCLE = WCSpecCategory.ConvertID2String(WCSpecCate.SPCATE_LOCAL_RECYCLEBIN);

        private readonly string folder = Path.Combine(Path.GetTempPath(), "wcsqldb-" + Guid.NewGuid().ToString("N"));
        private readonly DBLayer layer = new DBLayer();
        private readonly Guid db;

        public DBLayerTests()
        {
            db = Open(null);
        }

        public void Dispose()
        {
            layer.CloseDB(db);
            Directory.Delete(folder, true);
        }

        private string DBFile
        {
            get { return Path.Combine(folder, "DBFile", "Data", "Default.db"); }
        }

        private Guid Open(string password)
        {
            DBLabel label = new DBLabel(WCLabelID.LABEL_LOCAL);
            label.Add(new WCSpecCategory(WCSpecCate.SPCATE_LOCAL_ROOT) { Name = "All" });
            label.Add(new WCSpecCategory(WCSpecCate.SPCATE_LOCAL_UNFILED) { Name = "Unfiled" });
            label.Add(new WCSpecCategory(WCSpecCate.SPCATE_LOCAL_RECYCLEBIN) { Name = "Recycle bin" });
            Guid id;
            WSResult result = layer.OpenDB(DBFile, new List<DBLabel> { label }, true, out id, password);
            Assert.True(result.Success, result.RetMsg);
            return id;
        }

        private WSCard AddCard(string name, string company, params string[] categoryIDs)
        {
            WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
            card.LabelID = WCLabelID.LABEL_LOCAL;
            card.SetFieldString(WCFieldID.Name1, name);
            card.SetFieldString(WCFieldID.Company1, company);
            foreach (string id in categoryIDs)
                card.Category.AddCate(id, null);
            Assert.True(layer.AddCard(db, card, true).Success);
            return card;
        }

        private string AddCategory(string name, string parentID)
        {
            WCTreeView tree;
            layer.GetDBTree(db, LOCAL, out tree);
            Category category = new Category(Guid.NewGuid().ToString(), name) { ParentID = parentID, LabelID = LOCAL, CreateTime = DateTime.Now, ModifyTime = DateTime.Now };
            Assert.True(tree.AddCategoryNode(category).Success);
            return category.CategoryID;
        }

        private int Count(string categoryID)
        {
            int count = 0;
            Assert.True(layer.GetCardNumber(db, LOCAL, categoryID, ref count).Success);
            return count;
        }

        private int Count(QueryCondiction query)
        {
            int count;
            WSResult result = layer.GetCardNumber(db, query, out count);
            Assert.True(result.Success, result.RetMsg);
            return count;
        }

        [Fact]
        public void CardIsAddedReadModifiedAndDeleted()
        {
            string friends = AddCategory("Friends", ROOT);
            WSCard card = AddCard("John Smith", "Acme", friends);

            layer.InitialQueryCondiction();
            layer.SetQueryLabelID(WCLabelID.LABEL_LOCAL);
            QueryCondiction query = layer.CompleteQueryCondiction(layer.SetQueryCondiction(WCFieldCateID.CategoryID, friends, Compare_Condiction.EQUAL), false);
            List<WSCard> cards;
            Assert.True(layer.GetCard(db, query, out cards).Success);
            Assert.Equal(card.CardID, Assert.Single(cards).CardID);
            Assert.Equal("John Smith", cards[0].GetFieldString(WCFieldID.Name1));
            Assert.Equal(WCLabelID.LABEL_LOCAL, cards[0].LabelID);
            Assert.Equal("Friends", cards[0].Category[0].Name);

            Assert.False(layer.AddCardFields(db, WCLabelID.LABEL_LOCAL, card.CardID, new List<WSField> { new WSField(WCFieldID.Name1, "X") }, false).Success);
            Assert.True(layer.ModifyCardFields(db, WCLabelID.LABEL_LOCAL, card.CardID, new List<WSField> { new WSField(WCFieldID.Name1, "Jane Smith") }).Success);
            Assert.True(layer.AddCardFields(db, WCLabelID.LABEL_LOCAL, card.CardID, new List<WSField> { new WSField(WCFieldID.Position1, "CEO") }, false).Success);
            Assert.False(layer.AddCard(db, card, false, false, false).Success);
            layer.GetCard(db, new QueryCondiction("ContactID = '" + card.CardID + "'"), out cards);
            Assert.Equal("Jane Smith", cards[0].GetFieldString(WCFieldID.Name1));
            Assert.Equal("CEO", cards[0].GetFieldString(WCFieldID.Position1));

            cards[0].SetFieldString(WCFieldID.Company1, "");
            Assert.True(layer.SetCard(db, cards[0], false).Success);
            Assert.Equal(0, Count(new QueryCondiction("FieldID = '" + ((int)WCFieldID.Company1).ToString() + "'")));
            Assert.True(layer.DeleteCard(db, card, false).Success);
            Assert.Equal(0, Count(friends));
            Assert.False(layer.SetCard(db, card, false).Success);
        }

        [Fact]
        public void RecycleBinTakesAndRestoresCards()
        {
            WSCard card = AddCard("John Smith", "Acme", UNFILED);
            QueryCondiction inBin = new QueryCondiction("Select count(*) From Contact Where bDelete = 1 and LabelID = '1' ");

            Assert.True(layer.DeleteCardFromCategory(db, card).Success);
            Assert.Equal(1, Count(inBin));
            Assert.Equal(1, Count(RECYCLE));
            Assert.Equal(0, Count(ROOT));
            Assert.Equal(0, Count(UNFILED));

            Assert.True(layer.RestoreCard(db, card).Success);
            Assert.Equal(0, Count(inBin));
            Assert.Equal(1, Count(UNFILED));
            Assert.False(layer.DeleteCardFromCategory(db, card.CardID, (int)WCLabelID.LABEL_GOOGLE).Success);
        }

        [Fact]
        public void CategoryTreeFollowsTheDatabase()
        {
            string work = AddCategory("Work", ROOT);
            string team = AddCategory("Team", work);
            WSCard card = AddCard("John Smith", "Acme", team);

            WCTreeView tree;
            Assert.True(layer.GetDBTree(db, LOCAL, out tree).Success);
            Assert.Equal("Work", tree.GetRootCategoryName(team));
            Assert.Equal(new[] { UNFILED, RECYCLE, work, team }, tree.GetSubCategory(ROOT).ConvertAll(c => c.CategoryID));
            Assert.True(tree.SetCategoryName(LOCAL, team, "Crew").Success);
            bool exists = false;
            layer.IsCategoryNameExist(db, "Crew", LOCAL, ref exists);
            Assert.True(exists);
            List<string> cards;
            layer.GetCardList(db, LOCAL, team, out cards);
            Assert.Equal(card.CardID, Assert.Single(cards));

            Assert.True(layer.GetDB(db).category.DeleteCategory(work, true).Success);
            layer.GetDBTree(db, LOCAL, out tree);
            Assert.False(tree.IsCategoryExist(team));
            Assert.Equal(1, Count(UNFILED));
        }

        [Fact]
        public void QueryCondictionsSelectAndBindCards()
        {
            AddCard("John Smith", "Acme");
            AddCard("Jane Smith", "Globex");
            layer.DeleteCardFromCategory(db, AddCard("Joe Smith", "Acme"));

            layer.InitialQueryCondiction();
            layer.SetQueryLabelID(WCLabelID.LABEL_LOCAL);
            QueryCondiction smith = layer.SetQueryCondiction(WCFieldCateID.Name, "Smith", Compare_Condiction.like);
            QueryCondiction acme = layer.SetQueryCondiction(WCFieldCateID.Company, "Ac", Compare_Condiction.SC_LIKE_HEAD);
            Assert.Equal(1, Count(layer.CompleteQueryCondiction(layer.QueryCondictionBinding(smith, acme, Binding_Method.Binding_AND), true)));
            Assert.Equal(2, Count(layer.CompleteQueryCondiction(layer.QueryCondictionBinding(smith, acme, Binding_Method.Binding_OR), true)));
            Assert.Equal(3, Count(layer.CompleteQueryCondiction(smith, false)));

            List<WSCard> found = new List<WSCard>();
            List<SQLCommandState> states = new List<SQLCommandState>();
            ManualResetEvent done = new ManualResetEvent(false);
            Guid queryID;
            layer.AdvanceSearch(db, new List<QueryCondiction> { smith, acme }, out queryID, Binding_Method.Binding_AND, (Guid id, ref WSCard card, SQLCommandState state, bool update) =>
            {
                states.Add(state);
                if (card != null)
                    found.Add(card);
                if (state == SQLCommandState.SQLSTATE_COMMIT)
                    done.Set();
            });
            Assert.True(done.WaitOne(10000));
            Assert.Equal("John Smith", Assert.Single(found).GetFieldString(WCFieldID.Name1));
            Assert.Equal(new[] { SQLCommandState.SQLSTATE_BEGIN, SQLCommandState.SQLSTATE_NONE, SQLCommandState.SQLSTATE_COMMIT }, states.ToArray());

            // A condition's text keeps its values when a caller joins it with more SQL.
            QueryCondiction joined = new QueryCondiction(layer.SetQueryCondiction(new WSField(WCFieldID.Company1, "A"), Compare_Condiction.GREATER_EQUAL) + " And Value <= 'B'");
            Assert.Equal(2, Count(joined));
            Assert.Equal(1, Count(new QueryCondiction("Select count(*) From CardView Where bDelete = 0 and  LabelID = '1' and FieldID = '"
                + ((int)WCFieldID.Company1).ToString() + "' and Value = 'Acme';")));
        }

        [Fact]
        public void PasswordKeysTheFile()
        {
            Assert.True(layer.ChangePassword(db, "secret").Success);
            layer.SetDataBaseVersion(db, DBVersion.Ver_7_2);
            layer.CloseDB(db);
            Guid id;

            Assert.Equal(26, layer.OpenDB(DBFile, null, false, out id, null).RetCode);
            Assert.False(layer.OpenDB(DBFile, null, false, out id, "wrong").Success);
            Guid reopened = Open("secret");
            Assert.Equal("secret", layer.GetDBPassword(reopened));
            DBVersion version;
            layer.GetDataBaseVersion(reopened, out version);
            Assert.Equal(DBVersion.Ver_7_2, version);
            Assert.True(layer.ChangePassword(reopened, "").Success);
            layer.CloseDB(reopened);
            layer.CloseDB(Open(null));
        }
    }
}
