using System;
using System.IO;
using System.Linq;
using MiriVio;
using WSBGlobal;
using WCSQLDB;
using WSBUtility;
using Xunit;
using static MiriVio.XGlobalStorage;

namespace WCSevenX.Tests.WSBGlobal
{
    /// <summary>
    /// WSProduct as the program builds it: constructed with the environment, then Initial reads
    /// Main.Setting from the product's setting folder.
    /// </summary>
    public class WSProductTests : IDisposable
    {
        private readonly string logFolder = Path.Combine(Path.GetTempPath(), "wsbglobal-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        private readonly WSProduct product;
        private readonly string settingFile;

        public WSProductTests()
        {
            product = new WSProduct(new EnviObj { LogPath = logFolder, LogLevel = (ulong)LOG_LEVEL.TRACE });
            settingFile = product.GetPath(ProductFolderID.WCPF_PRODUCT_SETTING) + "Main.Setting";
        }

        public void Dispose()
        {
            File.Delete(settingFile);
            if (Directory.Exists(logFolder))
                Directory.Delete(logFolder, true);
        }

        private void WriteMainSetting(WCUI_CharSet lang)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(settingFile));
            File.WriteAllText(settingFile,
                "<?xml version=\"1.0\"?>\n<WCVersion>\n  <wcsLang>" + lang + "</wcsLang>\n  <nMain>8</nMain>\n  <nSub>2</nSub>\n" +
                "  <strBuild>b</strBuild>\n  <strKernel>K5</strKernel>\n  <ProductName>Cards</ProductName>\n</WCVersion>\n");
        }

        [Fact]
        public void RetailProductNeedsActivationAndUsesItsRegistryRoot()
        {
            Assert.Equal(ProductType.PT_WCRETAIL, product.ProductType);
            Assert.True(product.IsNeedActive);
            Assert.True(product.IsSupportScan && product.IsSupportOfflineScan && !product.IsSupportSync);
            Assert.EndsWith(@"\ProjectList", WSProduct.GetProductRegisterRoot());
            Assert.StartsWith(@"SOFTWARE\Wow6432Node\", WSProduct.GetProductRegisterRoot(true));
        }

        [Fact]
        public void InitialReadsMainSettingAndTheLanguageRulesFollowIt()
        {
            WriteMainSetting(WCUI_CharSet.JAPANESE);

            Assert.True(product.Initial());
            Assert.Equal(WCUI_CharSet.JAPANESE, product.UILanguage);
            Assert.Equal("Cards", product.ProductName);
            Assert.Equal("8.2", product.VersionValue);
            Assert.Equal("82b", product.VersionLongValue);
            Assert.Equal("8.2b", product.VersionText);
            Assert.Equal("K5", product.KernelText);
            Assert.True(product.IsAsia);
            Assert.True(product.IsDisplayJapanPhonetic);
            Assert.False(product.IsDisplayMiddleName);
            Assert.False(product.IsDislpayCorpateNum);
            Assert.Equal(WRECOG_CharSet.PP_CHARSET_JAPANESE, product.GetDefaultKernelCharset());
            Assert.Equal(AddressSearchKernel.ASK_Google, product.GetDefaultAddressSearchKernel());
        }

        [Fact]
        public void ChineseUiRecognisesChineseAutomaticallyAndSearchesAddressesWithBaidu()
        {
            WriteMainSetting(WCUI_CharSet.CHINESE_SC);

            Assert.True(product.Initial());
            Assert.Equal(WRECOG_CharSet.PP_CHARSET_CHINESE_AUTO, product.GetDefaultKernelCharset(true));
            Assert.Equal(WRECOG_CharSet.PP_CHARSET_CHINESE_PRC, product.GetDefaultKernelCharset(false));
            Assert.Equal(AddressSearchKernel.ASK_Baidu, product.GetDefaultAddressSearchKernel());
        }

        [Fact]
        public void InitialWithoutMainSettingFailsAndLogsTheError()
        {
            File.Delete(settingFile);

            Assert.False(product.Initial());
            string log = Directory.GetFiles(logFolder).Select(File.ReadAllText).Single();
            Assert.Contains("WSProduct.Initial", log);
        }

        [Fact]
        public void LabelsAreOnlyKnownOnceTheSettingIsLoaded()
        {
            Assert.Equal(WCLabelID.LABEL_ZERO, product.GetDefaultLabel());
            Assert.Empty(product.GetSupportLabelList());

            WriteMainSetting(WCUI_CharSet.ENGLISH);
            product.Initial();

            Assert.Equal(WCLabelID.LABEL_LOCAL, product.GetDefaultLabel());
            Assert.Equal(WCLabelID.LABEL_LOCAL, Assert.Single(product.GetSupportLabelList()));
            Assert.Equal(new[] { "All", "Recycle bin", "Unfied" }, product.GetSupportDBLabelList().Single().Select(c => c.Name));
        }

        [Fact]
        public void EachLabelHasItsSpecialCategoriesAndUnfiledCategory()
        {
            DBLabel second = product.GetDBLabelByLabeID(WCLabelID.LABEL_GOOGLE);
            Assert.Equal(WCLabelID.LABEL_GOOGLE, second.LabelID);
            Assert.Equal(new[] { "All", "Coworker", "Family", "Friend", "MyContant", "Other", "Recycle bin" }, second.Select(c => c.Name));
            Assert.Empty(product.GetDBLabelByLabeID(WCLabelID.LABEL_OUTLOOK));

            Assert.Equal(WCSpecCate.SPCATE_LOCAL_UNFILED, product.GetSpecUnFiledbyLabel(WCLabelID.LABEL_LOCAL));
            Assert.Equal(WCSpecCate.SPCATE_GOOGLE_OTHER, product.GetSpecUnFiledbyLabel(WCLabelID.LABEL_GOOGLE));
            Assert.Equal(WCSpecCate.SPCATE_EMPTY, product.GetSpecUnFiledbyLabel(WCLabelID.LABEL_ACT));
        }

        [Fact]
        public void FoldersFollowTheProgramFolderAndTheProductKey()
        {
            string main = product.GetPath(ProductFolderID.WCPF_MAIN);
            Assert.EndsWith("\\", main);
            Assert.Equal(main + "Help\\", product.GetPath(ProductFolderID.WCPF_HELP));
            Assert.Equal(main + "Help\\eSign\\", product.GetPath(ProductFolderID.WCPF_ESIGN));
            Assert.Equal(product.GetPath(ProductFolderID.WCPF_ROOT) + "Bin\\", product.GetPath(ProductFolderID.WCPF_EXPRESS));
            Assert.Equal(WSProduct.GetPersonalPath() + "Worldcard8\\", product.GetPath(ProductFolderID.WCPF_DEFAULT_WORK_PROJECT));
            Assert.Equal(product.GetPath(ProductFolderID.WCPF_ACTIVE_FILE_PATH) + "WorldCardSync.wreg", product.GetPath(ProductFolderID.WCPF_ACTIVE_FILE));
            Assert.EndsWith(@"\Worldcard8\log\", product.GetPath(ProductFolderID.WCPF_LOG));
            Assert.Equal("", product.GetPath((ProductFolderID)0));
        }
    }
}
