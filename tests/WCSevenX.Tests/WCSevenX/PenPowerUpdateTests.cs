using System;
using System.IO;
using MiriVio;
using WSBSystem;
using Xunit;

namespace WCSevenX.Tests.WCSevenX
{
    /// <summary>
    /// The main program's start-up jobs that need no window: the online update check and the
    /// activation check, through the hub as the main window starts it.
    /// </summary>
    [Collection("MiriVio")]
    public class PenPowerUpdateTests : IDisposable
    {
        private readonly XGlobalStorage savedGlobal = XGlobalStorage.GetGlobalX();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "wcsevenx-" + Guid.NewGuid().ToString("N")) + "\\";
        private readonly WSSystem system;

        public PenPowerUpdateTests()
        {
            system = new WSSystem();
            WSSystem.SetSystem(ref system);
            system.PreInitial();
            Assert.Equal(ER_InitSys.ER_IS_SUCESS, system.CreateProject(folder + "Project\\", "Cards", null, UI_TREEMODE.UTM_MLayerSCate));
        }

        public void Dispose()
        {
            system.CloseCurrProject();
            XGlobalStorage.SetGlobalX(savedGlobal);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        [Fact]
        public void NoUpdateKeepsTheProgramFolderDeletesTheDownloadFolderAndWaitsForTheNextDay()
        {
            string programFolder = folder + "Program\\";
            string updateFolder = folder + "Update";
            Directory.CreateDirectory(programFolder);
            Directory.CreateDirectory(updateFolder);

            new PenPowerUpdate().RunUpdate(programFolder, updateFolder, null);

            Assert.True(Directory.Exists(programFolder));
            Assert.False(Directory.Exists(updateFolder));
            OnlineUpdateData data;
            system.GetOnlineUpdate().GetUpdateInfo(out data);
            Assert.True(data.NextUpdateTime > DateTime.Now);
        }

        [Fact]
        public void NextUpdateTimeSavedUnderAnArabicCultureIsReadBackAsTheSameDay()
        {
            System.Globalization.CultureInfo saved = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("ar-SA");
            try
            {
                DateTime next = new DateTime(2030, 5, 1, 8, 30, 0);
                system.GetOnlineUpdate().SetUpdateInfo(new OnlineUpdateData { ProductCode = "WC8RTL", NextUpdateTime = next });
                OnlineUpdateData data;
                new OnlineUpdate().GetUpdateInfo(out data);
                Assert.Equal(next, data.NextUpdateTime);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        [Fact]
        public void ActivationRefusesTheRegisterFileAndEveryCode()
        {
            string registerFile = folder + "Active.wreg";
            File.WriteAllText(registerFile, "register");

            Assert.NotEqual(RegActive.PPREG_CODE_REGISTER_OK, RegActive.DoCheckLocalRegisterFileOK(registerFile));
            Assert.NotEqual(RegActive.PPREG_CODE_REGISTER_OK, RegActive.DoOnlineRegister("ABCDEFGHIJKLMNOP", "a@b.example", "PC", folder + "out.wreg"));
        }
    }
}
