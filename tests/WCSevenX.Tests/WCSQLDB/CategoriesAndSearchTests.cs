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
    /// The database side of the category panel and the search bar: quick search over every field
    /// the display card lists, a card dragged out of the recycle bin, and the search dialog's
    /// category list. A fresh database per test, opened with the local label's special categories
    /// in the product's order (root, recycle bin, unfiled). Quick search reads the kernel's display
    /// card, so the class shares the MiriVio collection.
    /// </summary>
    [Collection("MiriVio")]
    public class CategoriesAndSearchTests : IDisposable
    {
        private const int LOCAL = (int)WCLabelID.LABEL_LOCAL;
        private static readonly string ROOT = WCSpecCategory.ConvertID2String(WCSpecCate.SPCATE_LOCAL_ROOT);
        private static readonly string UNFILED = WCSpecCategory.ConvertID2String(WCSpecCate.SPCATE_LOCAL_UNFILED);
        private static readonly string RECYCLE = WCSpecCategory.ConvertID2String(WCSpecCate.SPCATE_LOCAL_RECYCLEBIN);

        private readonly string folder = Path.Combine(Path.GetTempPath(), "catsearch-" + Guid.NewGuid().ToString("N"));
        private readonly DBLayer layer = new DBLayer();
        private readonly Guid db;

        public CategoriesAndSearchTests()
        {
            DBLabel label = new DBLabel(WCLabelID.LABEL_LOCAL);
            label.Add(new WCSpecCategory(WCSpecCate.SPCATE_LOCAL_ROOT) { Name = "All" });
            label.Add(new WCSpecCategory(WCSpecCate.SPCATE_LOCAL_RECYCLEBIN) { Name = "Recycle bin" });
            label.Add(new WCSpecCategory(WCSpecCate.SPCATE_LOCAL_UNFILED) { Name = "Unfiled" });
            Assert.True(layer.OpenDB(Path.Combine(folder, "Default.db"), new List<DBLabel> { label }, true, out db, null).Success);
        }

        public void Dispose()
        {
            layer.CloseDB(db);
            Directory.Delete(folder, true);
        }

        private WSCard AddCard(string first, string last, string company, string phone, string categoryID)
        {
            WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
            card.LabelID = WCLabelID.LABEL_LOCAL;
            card.SetFieldString(WCFieldID.First_Name1, first);
            card.SetFieldString(WCFieldID.Last_Name1, last);
            card.SetFieldString(WCFieldID.Company1, company);
            card.SetFieldString(WCFieldID.Office_TEL1, phone);
            card.Category.AddCate(categoryID, null);
            Assert.True(layer.AddCard(db, card, true).Success);
            return card;
        }

        private string AddCategory(string name)
        {
            WCTreeView tree;
            layer.GetDBTree(db, LOCAL, out tree);
            Category category = new Category(Guid.NewGuid().ToString(), name) { ParentID = ROOT, LabelID = LOCAL, CreateTime = DateTime.Now, ModifyTime = DateTime.Now };
            Assert.True(tree.AddCategoryNode(category).Success);
            return category.CategoryID;
        }

        private int Count(string categoryID)
        {
            int count = 0;
            Assert.True(layer.GetCardNumber(db, LOCAL, categoryID, ref count).Success);
            return count;
        }

        /// <summary>The last names of the cards AdvanceSearch hands back for the conditions.</summary>
        private List<string> Search(List<QueryCondiction> conditions, Binding_Method method)
        {
            List<string> found = new List<string>();
            ManualResetEvent done = new ManualResetEvent(false);
            Guid queryID;
            Assert.True(layer.AdvanceSearch(db, conditions, out queryID, method, (Guid id, ref WSCard card, SQLCommandState state, bool update) =>
            {
                if (card != null)
                    found.Add(card.GetFieldString(WCFieldID.Last_Name1));
                if (state == SQLCommandState.SQLSTATE_COMMIT)
                    done.Set();
            }).Success);
            Assert.True(done.WaitOne(10000));
            found.Sort();
            return found;
        }

        /// <summary>The hub's quick search: one like-condition per category of the display card, ORed.</summary>
        private List<string> QuickSearch(string key)
        {
            WDisplayCard display = XGlobalStorage.GetGlobalX().DisplayCard;
            display.Init();
            List<QueryCondiction> conditions = new List<QueryCondiction>();
            for (int i = 0; i < display.CountCate; i++)
                conditions.Add(layer.SetQueryCondiction(display.Cate(i), key, Compare_Condiction.like));
            return Search(conditions, Binding_Method.Binding_OR);
        }

        [Fact]
        public void QuickSearchFindsACardByNameCompanyOrPhone()
        {
            AddCard("Ann", "Lee", "ACME", "555-0202", UNFILED);
            AddCard("Bob", "Stone", "Globex", "555-0303", UNFILED);
            layer.DeleteCardFromCategory(db, AddCard("Cy", "Leeds", "ACME", "555-0202", UNFILED));

            Assert.Equal(new[] { "Lee" }, QuickSearch("lee"));
            Assert.Equal(new[] { "Lee" }, QuickSearch("ACME"));
            Assert.Equal(new[] { "Lee" }, QuickSearch("555-0202"));
            Assert.Empty(QuickSearch("Initech"));
            Assert.Equal(new[] { "Lee", "Stone" }, QuickSearch(""));
        }

        [Fact]
        public void ABoundConditionKeepsItsMeaningInsideAnotherBinding()
        {
            string work = AddCategory("Work");
            AddCard("Ann", "Lee", "ACME", "555-0202", UNFILED);
            AddCard("Bob", "Stone", "Globex", "555-0303", work);
            AddCard("Cy", "Park", "Initech", "555-0404", work);

            QueryCondiction lee = layer.SetQueryCondiction(WCFieldCateID.Last_Name, "Lee", Compare_Condiction.EQUAL);
            QueryCondiction globex = layer.SetQueryCondiction(WCFieldCateID.Company, "Globex", Compare_Condiction.EQUAL);
            QueryCondiction inWork = layer.SetQueryCondiction(WCFieldCateID.CategoryID, work);
            QueryCondiction either = layer.QueryCondictionBinding(lee, globex, Binding_Method.Binding_OR);

            // (Lee or Globex) and Work: not Lee or (Globex and Work).
            Assert.Equal(new[] { "Stone" }, Search(new List<QueryCondiction> { either, inWork }, Binding_Method.Binding_AND));
        }

        [Fact]
        public void ACardMovedOutOfTheRecycleBinLeavesIt()
        {
            string work = AddCategory("Work");
            WSCard card = AddCard("Ann", "Lee", "ACME", "555-0202", UNFILED);
            Assert.True(layer.DeleteCardFromCategory(db, card).Success);

            card.Category.RemoveAll();
            card.Category.AddCate(work, "Work");
            Assert.True(layer.ModifyCardCategory(db, card).Success);

            Assert.Equal(1, Count(work));
            Assert.Equal(0, Count(RECYCLE));
            Assert.Equal(1, Count(ROOT));
        }

        [Fact]
        public void TheSearchCategoryListStartsWithTheRootAndLeavesOutTheBin()
        {
            string work = AddCategory("Work");
            List<Category> categories;

            Assert.True(layer.GetAllCategoryByLabel_ForSearch(db, WCLabelID.LABEL_LOCAL, out categories));

            Assert.Equal(new[] { ROOT, UNFILED, work }, categories.ConvertAll(c => c.CategoryID));
        }
    }
}
