using System;
using System.IO;
using MiriVio;
using WSAUtilityUI;
using WSBSystem;
using Xunit;

namespace WCSevenX.Tests.WSAUtilityUI
{
    /// <summary>
    /// The advanced search keeps the user's last criteria in the open project; the search
    /// dialogs read them back when they open.
    /// </summary>
    [Collection("MiriVio")]
    public class SearchCondictionTests : IDisposable
    {
        private readonly XGlobalStorage savedGlobal = XGlobalStorage.GetGlobalX();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "wsautilityui-" + Guid.NewGuid().ToString("N")) + "\\";
        private readonly WSSystem system;

        public SearchCondictionTests()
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
        public void SavedCriteriaAreReadBackFromTheProject()
        {
            Assert.Equal(ER_InitSys.ER_IS_SUCESS, system.CreateProject(folder, "Cards", null, UI_TREEMODE.UTM_MLayerSCate));
            SearchCondiction saved = new SearchCondiction { Field1Index = 2, szField1 = "Lee", bFieldAnd = false, Cate2Index = 3, TimeIndex = 1, Date1 = new DateTime(2024, 5, 1) };
            saved.Init();

            object read = new SearchCondiction();
            Assert.True(system.GetCurrProject().GetSettingValue("SearchCondiction", ref read));
            SearchCondiction criteria = Assert.IsType<SearchCondiction>(read);
            Assert.Equal(new object[] { 2, "Lee", false, 3, 1, new DateTime(2024, 5, 1), 3, "" },
                new object[] { criteria.Field1Index, criteria.szField1, criteria.bFieldAnd, criteria.Cate2Index, criteria.TimeIndex, criteria.Date1, criteria.Field2Index, criteria.szField2 });
        }
    }
}
