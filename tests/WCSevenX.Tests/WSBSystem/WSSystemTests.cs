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
    /// The system hub as the main window starts it (new, SetSystem, PreInitial), over a project
    /// folder of its own. The hub and the kernel's settings are process-wide, so these tests share
    /// the MiriVio collection and put the kernel's settings back afterwards.
    /// </summary>
    [Collection("MiriVio")]
    public class WSSystemTests : IDisposable
    {
        private readonly XGlobalStorage savedGlobal = XGlobalStorage.GetGlobalX();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "wsbsystem-" + Guid.NewGuid().ToString("N")) + "\\";
        private readonly WSSystem system;

        public WSSystemTests()
        {
            system = new WSSystem();
            WSSystem.SetSystem(ref system);
            system.PreInitial();
        }

        public void Dispose()
        {
            system.CloseCurrProject();
            XGlobalStorage.SetGlobalX(savedGlobal);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        private void CreateProject()
        {
            Assert.Equal(ER_InitSys.ER_IS_SUCESS, system.CreateProject(folder, "Cards", null, UI_TREEMODE.UTM_MLayerSCate));
        }

        private void Reopen()
        {
            system.CloseCurrProject();
            Assert.True(system.OpenProject(folder, null).Success);
        }

        private static WSCard NewCard(string first, string last, string email)
        {
            WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
            card.SetFieldString(WCFieldID.First_Name1, first);
            card.SetFieldString(WCFieldID.Last_Name1, last);
            if (email != null)
                card.SetFieldString(WCFieldID.Office_Email1, email);
            return card;
        }

        /// <summary>Puts a card for each first name into a local category "Work" of its own, runs the
        /// label merge of a version 7.1 database and returns the Google label's categories.</summary>
        private List<Category> MergeCardsInLocalWork(params string[] vFirst)
        {
            CreateProject();
            Guid db = system.GetCurrProject().DBID;
            system.GetDB().SetDataBaseVersion(db, DBVersion.Ver_7_1);
            WCTreeView tree;
            system.GetDB().GetDBTree(db, (int)WCLabelID.LABEL_LOCAL, out tree);
            foreach (string first in vFirst)
            {
                Category work = new Category { CategoryID = Guid.NewGuid().ToString(), CategoryName = "Work", LabelID = (int)WCLabelID.LABEL_LOCAL, ParentID = WCSpecCategory.ConvertID2String(WCSpecCate.SPCATE_LOCAL_ROOT) };
                Assert.True(tree.AddCategoryNode(work).Success);
                WSCard card = NewCard(first, "Lee", null);
                card.Category.AddCate(work.CategoryID, "Work");
                Assert.True(system.AddCard(ref card, false));
            }

            ManualResetEvent done = new ManualResetEvent(false);
            LabelMerge merge = new LabelMerge();
            merge.mergeDelegate = percent => { if (percent == 100) done.Set(); };
            Assert.True(merge.begin());
            Assert.True(done.WaitOne(30000));

            List<Category> google;
            system.GetDB().GetAllCategoryByLabel(db, WCLabelID.LABEL_GOOGLE, out google);
            return google;
        }

        private List<WSCard> Cards(string where)
        {
            List<WSCard> cards;
            Assert.True(system.GetDB().GetCard(system.GetCurrProject().DBID, new QueryCondiction(where), out cards).Success);
            return cards;
        }

        [Fact]
        public void AProjectIsCreatedClosedAndOpenedAgainWithItsDatabase()
        {
            CreateProject();
            Assert.True(system.IsProjectValidate(folder));
            Assert.True(File.Exists(system.GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_DATABASE_FILE)));

            system.CloseCurrProject();
            Assert.Null(system.GetCurrProject());

            Assert.True(system.OpenProject(folder, null).Success);
            Assert.Equal("Cards", system.GetCurrProject().ProjectName);
            Assert.Equal(UI_TREEMODE.UTM_MLayerSCate, system.GetCurrProject().UITreeMode);
            Assert.NotNull(system.GetDB().GetDBFullPath(system.GetCurrProject().DBID));
        }

        [Fact]
        public void AFolderWithoutAProjectIsNotOpened()
        {
            Directory.CreateDirectory(folder);

            Assert.False(system.IsProjectValidate(folder));
            Assert.False(system.OpenProject(folder, null).Success);
            Assert.Null(system.GetCurrProject());
        }

        [Fact]
        public void ACardIsAddedModifiedAndDeletedThroughTheHub()
        {
            CreateProject();
            int inserted = 0, modified = 0, deleted = 0;
            system.GetEvent().OnCardInserted += (s, e) => inserted++;
            system.GetEvent().OnCardModify += (s, e) => modified++;
            system.GetEvent().OnCardDeleted += (s, e) => deleted++;
            WSCard card = NewCard("Ann", "Lee", "ann@example.com");

            Assert.True(system.AddCard(ref card, false));
            WSCard stored = Assert.Single(Cards("bDelete = 0"));
            Assert.Equal(system.GetDefaultLabel(), card.LabelID);
            Assert.Equal("ann@example.com", stored.GetFieldString(WCFieldID.Office_Email1));

            system.ModifyFieldInCard(ref card, WCFieldID.Office_Email1, "ann@example.org");
            Assert.Equal("ann@example.org", Assert.Single(Cards("bDelete = 0")).GetFieldString(WCFieldID.Office_Email1));

            Assert.True(system.DeleteCard(card, true));
            Assert.Empty(Cards("bDelete = 0"));
            Assert.Single(Cards("bDelete = 1"));
            Assert.True(system.DeleteCard(card, false));
            Assert.Empty(Cards("1 = 1"));
            Assert.Equal(new[] { 1, 1, 2 }, new[] { inserted, modified, deleted });
        }

        [Fact]
        public void NoCardIsAddedWithoutAnOpenProject()
        {
            WSCard card = NewCard("Ann", "Lee", null);

            Assert.False(system.AddCard(ref card, false));
            Assert.False(system.ModifyCard(card));
            Assert.False(system.DeleteCard(card, false));
        }

        [Fact]
        public void LocalCategoriesMoveToTheGoogleLabelOfTheSameName()
        {
            List<Category> google = MergeCardsInLocalWork("Ann");

            WSCard merged = Assert.Single(Cards("bDelete = 0"));
            Category target = google.Find(c => c.CategoryName == "Work");
            Assert.NotNull(target);
            Assert.Equal(target.CategoryID, merged.Category[0].ID);
        }

        [Fact]
        public void TwoLocalCategoriesOfOneNewNameMoveToOneGoogleCategory()
        {
            List<Category> google = MergeCardsInLocalWork("Ann", "Bob");

            Category target = Assert.Single(google.FindAll(c => c.CategoryName == "Work"));
            Assert.All(Cards("bDelete = 0"), card => Assert.Equal(target.CategoryID, card.Category[0].ID));
        }

        [Fact]
        public void SyncSettingsAreSavedWithTheProjectAndReadWhenItOpens()
        {
            CreateProject();
            system.CreateSyncSetting(true);
            system.GetSyncSetting().GoogleSetting.ID = "ann@example.com";
            system.GetSyncSetting().WCFSetting.IsKeepCategoryInfo = false;

            Reopen();
            system.CreateSyncSetting(true);

            Assert.Equal("ann@example.com", system.GetSyncSetting().GoogleSetting.ID);
            Assert.False(system.GetSyncSetting().WCFSetting.IsKeepCategoryInfo);
        }

        [Fact]
        public void ProjectOptionsAreReadBackWhenTheProjectOpens()
        {
            CreateProject();
            WCProjectSetting setting = system.GetCurrProject().GetProjectSetting();
            setting.AsiaFullNameArray = XGlobalStorage.NAME_ARRAY.NA_FL;
            setting.IsDisplayIndependZipCode = true;
            setting.LayoutFontSize = 18;
            setting.UpdateUserDefine(WCFieldID.User_Define2, "", "Licence plate", WCUDUserfor.UD_ALPHA);
            setting.SaveUserdefine();
            XGlobalStorage.GetGlobalX().InitSettingValue();

            Reopen();
            setting = system.GetCurrProject().GetProjectSetting();

            Assert.Equal(XGlobalStorage.NAME_ARRAY.NA_FL, XGlobalStorage.GetGlobalX().AsiaFullNameArray);
            Assert.True(XGlobalStorage.GetGlobalX().IsDisplayIndependZipCode);
            Assert.Equal(18, setting.LayoutFontSize);
            WCUserDefine plate = Assert.Single(setting.GetValidateUserDefine());
            Assert.Equal(WCFieldID.User_Define2, plate.FieldID);
            Assert.Equal("Licence plate", plate.Name);
            Assert.Equal("Licence plate", XGlobalStorage.GetGlobalX().DisplayCard.FieldName(WCFieldID.User_Define2));
        }
    }
}
