using System;
using System.IO;
using System.Linq;
using MiriVio;
using WCSQLDB;
using WSBSystem;
using Xunit;

namespace WCSevenX.Tests.WSBSystem
{
    /// <summary>
    /// The Database menu's operations as they end: the project opened again through
    /// WSSystem.OpenProject after emptying the database (EmptyDBDlg), and the copy opened after
    /// Save as / Change path (ChangePathDlg).
    /// </summary>
    [Collection("MiriVio")]
    public class DatabaseMenuTests : IDisposable
    {
        private readonly XGlobalStorage savedGlobal = XGlobalStorage.GetGlobalX();
        private readonly string root = Path.Combine(Path.GetTempPath(), "dbmenu-" + Guid.NewGuid().ToString("N"));
        private readonly WSSystem system;

        public DatabaseMenuTests()
        {
            system = new WSSystem();
            WSSystem.SetSystem(ref system);
            system.PreInitial();
            Assert.Equal(ER_InitSys.ER_IS_SUCESS, system.CreateProject(Path.Combine(root, "Project") + "\\", "Cards", null, UI_TREEMODE.UTM_MLayerSCate));
            system.CreateSyncSetting(true);
            foreach (string name in new[] { "Ann", "Bob" })
            {
                WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
                card.SetFieldString(WCFieldID.First_Name1, name);
                Assert.True(system.AddCard(ref card, false));
            }
        }

        public void Dispose()
        {
            system.CloseCurrProject();
            XGlobalStorage.SetGlobalX(savedGlobal);
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }

        private int CardCount()
        {
            Assert.True(system.GetDB().GetCard(system.GetCurrProject().DBID, new QueryCondiction("1 = 1"), out var cards).Success);
            return cards.Count;
        }

        [Fact]
        public void AnEmptiedDatabaseComesBackEmptyWithItsPassword()
        {
            Guid dbID = system.GetCurrProject().DBID;
            Assert.True(system.GetDB().ChangePassword(dbID, "secret").Success);
            string strDBFile = system.GetDB().GetDBFullPath(dbID);
            system.GetDB().CloseDB(dbID);
            File.Delete(strDBFile);
            // EmptyDBDlg.OpenDB: the closed database's password opens the new file
            var labels = system.GetProduct().GetSupportDBLabelList();
            system.UpdateSpecCateName(ref labels);
            Assert.True(system.GetDB().OpenDB(strDBFile, labels, true, out Guid newID, system.GetDB().GetDBPassword(dbID)).Success);
            system.GetCurrProject().DBID = newID;

            Assert.Equal(26, system.OpenProject(Path.Combine(root, "Project"), null).RetCode);
            Assert.True(system.OpenProject(Path.Combine(root, "Project"), "secret").Success);
            Assert.Equal(0, CardCount());
        }

        [Fact]
        public void TheCopyOpenedAfterSaveAsKeepsItsSyncSettings()
        {
            GoogleSetting google = system.GetSyncSetting().GoogleSetting;
            google.ID = "ann@example.com";
            google.AccessToken = "access";
            google.RefreshToken = "refresh";
            google.IsBackGroundSync = true;
            system.CloseCurrProject();
            string source = Path.Combine(root, "Project"), target = Path.Combine(root, "Copy");
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string copy = target + file.Substring(source.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }

            Assert.True(system.OpenProject(target, null).Success);
            SyncFuncSetting sync = system.GetSyncSetting();
            Assert.True(sync.GoogleSetting.IsBackGroundSync);
            Assert.Contains(Enumerable.Range(0, sync.Count), i => sync.GetByIdx(i).IsSupportFunc(SNSupportFunc.SF_IMPORT));
            Assert.Equal(2, CardCount());
        }
    }
}
