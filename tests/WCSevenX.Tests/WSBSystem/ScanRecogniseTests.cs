using System;
using System.Collections.Generic;
using System.IO;
using MiriVio;
using WSBSystem;
using Xunit;

namespace WCSevenX.Tests.WSBSystem
{
    /// <summary>
    /// Scan and recognise: the recognition languages that the scan wizard lists, and the card
    /// from an e-mail signature, over the engine stand-in whose serial check stays in force.
    /// </summary>
    [Collection("MiriVio")]
    public class ScanRecogniseTests : IDisposable
    {
        private readonly XGlobalStorage savedGlobal = XGlobalStorage.GetGlobalX();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "scanrecog-" + Guid.NewGuid().ToString("N")) + "\\";
        private readonly WSSystem system;

        public ScanRecogniseTests()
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

        private static List<WRECOG_CharSet> Languages(WSKernelSet set)
        {
            List<WRECOG_CharSet> list = new List<WRECOG_CharSet>();
            for (int i = 0; i < set.LangCount; i++)
                list.Add(set[i].uID);
            return list;
        }

        [Fact]
        public void TheScanWizardListsTheEnginesLanguagesWithTheProjectsOwn()
        {
            Assert.Equal(ER_InitSys.ER_IS_SUCESS, system.CreateProject(folder, "Cards", null, UI_TREEMODE.UTM_MLayerSCate));

            List<WRECOG_CharSet> withAuto = Languages(system.GetKernelSet(true));
            List<WRECOG_CharSet> withoutAuto = Languages(system.GetKernelSet(false));

            Assert.Contains(system.GetCurrProject().LangFront, withAuto);
            Assert.Contains(system.GetCurrProject().LangBack, withAuto);
            Assert.Contains(WRECOG_CharSet.PP_CHARSET_JAPANESE, withAuto);
            Assert.DoesNotContain(WRECOG_CharSet.PP_NULL, withAuto);
            Assert.Contains(WRECOG_CharSet.PP_CHARSET_JAPANESE, withoutAuto);
            Assert.DoesNotContain(WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO, withoutAuto);
            Assert.All(withoutAuto, cs => Assert.DoesNotContain("_AUTO", cs.ToString()));
        }

        [Fact]
        public void ASignatureThatTheEngineRefusesComesBackAsTheEnginesError()
        {
            WSKernel kernel = new WSKernel(system.EnviObj);
            WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);

            WSKernel.ER_REG result = kernel.ParserWord("Ann Lee\r\nAcme, Inc.\r\nann@example.com", ref card, WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO);

            Assert.Equal(WSKernel.ER_REG.ER_SERIAL_ERROR, result);
        }
    }
}
