using System;
using System.IO;
using System.Xml.Serialization;
using MiriVio;
using WSBGlobal;
using WSBSystem;
using Xunit;
using ActiveControl = WSBSystem.ActiveControl;

namespace WCSevenX.Tests.WSBSystem
{
    /// <summary>
    /// The main program's start on a machine with no earlier project: the first project, the card
    /// counter, the shipped product names and the recognition options.
    /// </summary>
    [Collection("MiriVio")]
    public class StartUpTests : IDisposable
    {
        private readonly XGlobalStorage savedGlobal = XGlobalStorage.GetGlobalX();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "startup-" + Guid.NewGuid().ToString("N")) + "\\";
        private readonly WSSystem system;

        public StartUpTests()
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

        [Fact]
        public void AFirstStartCreatesAProjectOpensItAndRecordsItAsTheLast()
        {
            Assert.Equal(ER_InitSys.ER_IS_SUCESS, system.CreateDefaultProject());
            string strPath = system.GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_MAIN_PATH);
            try
            {
                Assert.Equal(strPath, system.GetLastPrjPath());
                Assert.True(system.IsProjectValidate(strPath));
            }
            finally
            {
                system.CloseCurrProject();
                SystemRegKey.RemoveProjectR(strPath);
                Directory.Delete(strPath, true);
            }
        }

        [Fact]
        public void TheCardCounterWritesItsFileInTheFolderItIsGiven()
        {
            Directory.CreateDirectory(folder);
            ActiveControl counter = new ActiveControl();

            counter.Initial(folder);
            counter.PlusCount();
            counter.PlusCount();

            Assert.Single(Directory.GetFiles(folder, "*.ser"));
        }

        [Fact]
        public void TheShippedSettingNamesTheProductAndItsAddressesPointAtThisMachine()
        {
            string strFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "WSBGlobal", "Setting", "Main.Setting");
            WCVersion version;
            using (StreamReader reader = new StreamReader(strFile))
                version = (WCVersion)new XmlSerializer(typeof(WCVersion)).Deserialize(reader);

            foreach (string strName in new[] { version.ProductName, version.CompanyName, version.FullProductName, version.FullCompanyName, version.strKernel, version.NeedRebootMsg })
                Assert.False(string.IsNullOrEmpty(strName));
            foreach (string strUrl in new[] { version.CompanyWeb, version.FindActiveCodeURL, version.OffLineActiveURL })
                Assert.True(new Uri(strUrl).IsLoopback, strUrl);
        }

        [Fact]
        public void TheRecognitionOptionsAreSavedWithTheProjectAndReadBack()
        {
            Assert.Equal(ER_InitSys.ER_IS_SUCESS, system.CreateProject(folder, "Cards", null, UI_TREEMODE.UTM_MLayerSCate));
            system.GetCurrProject().ChineseOutput = WRECOG_CharSet.PP_CHARSET_CHINESE_SIMPLIFIED;
            system.GetCurrProject().IsFirstCaption = false;

            system.CloseCurrProject();
            Assert.True(system.OpenProject(folder, null).Success);

            Assert.Equal(WRECOG_CharSet.PP_CHARSET_CHINESE_SIMPLIFIED, system.GetCurrProject().ChineseOutput);
            Assert.False(system.GetCurrProject().IsFirstCaption);
        }
    }
}
