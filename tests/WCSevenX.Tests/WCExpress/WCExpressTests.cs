using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using GlobalObj;
using MiriVio;
using global::WCExpress;
using WMSystem;
using Xunit;

namespace WCSevenX.Tests.WCExpress
{
    /// <summary>
    /// The second program's hub as its main window starts it (new, SetSystem, Initial), then the
    /// steps that follow a scan: recognise, load the edit values from the card, add to contacts.
    /// The hub and the kernel's settings are process-wide, so these tests share the MiriVio
    /// collection and put the kernel's settings back afterwards.
    /// </summary>
    [Collection("MiriVio")]
    public class WCExpressTests : IDisposable
    {
        private readonly XGlobalStorage savedGlobal = XGlobalStorage.GetGlobalX();
        private readonly WSystem system;

        public WCExpressTests()
        {
            system = new WSystem();
            WSystem.SetSystem(ref system);
            system.UILang = WCUI_CharSet.ENGLISH.ToString();
            system.Initial(IntPtr.Zero);
        }

        public void Dispose()
        {
            XGlobalStorage.SetGlobalX(savedGlobal);
        }

        [Fact]
        public void HubStartsButRecognitionEndsInTheSerialErrorWithoutALicence()
        {
            Assert.NotNull(system.GetGlobalObj());
            Assert.NotNull(system.GetEvent());
            Assert.Equal(WSystem.ER_InitSys.ER_IS_KERNEL_SERIAL_FAIL, system.InitialKernelLib());

            string image = Path.Combine(Path.GetTempPath(), "wcexpress-" + Guid.NewGuid().ToString("N") + ".jpg");
            File.WriteAllBytes(image, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0, 0x10, 0xFF, 0xD9 });
            try
            {
                WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
                WSKernel.ER_REG result = system.GetKernel().AutoRecogCard(image, "", WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO,
                    WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO, ref card, new List<WCUserDefine>());
                Assert.Equal(WSKernel.ER_REG.ER_SERIAL_ERROR, result);
            }
            finally
            {
                File.Delete(image);
            }
        }

        [Fact]
        public void ARecognisedCardsPictureIsStoredUnderTheTempFolder()
        {
            string tempPath = XGlobalStorage.GetGlobalX().EnvirObj.TempPath;
            WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
            string image = tempPath + card.CardID + "f.jpg";
            File.WriteAllBytes(image, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0, 0x10, 0xFF, 0xD9 });
            // as the kernel does after a recognition; the result is not asserted, since its
            // thumbnail step needs WPF, which Mono lacks
            card.UpdateImage(image, WSCard.CardImageType.CIT_FRONT);
            File.Delete(image);
            try
            {
                Assert.True(Path.IsPathRooted(card.Front_Pic));
                Assert.StartsWith(tempPath, card.Front_Pic);
                Assert.True(File.Exists(card.Front_Pic));
            }
            finally
            {
                File.Delete(card.Front_Pic);
            }
        }

        [Fact]
        public void EditValuesComeFromTheRecognisedCard()
        {
            WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
            card.SetFieldString(WCFieldID.Name1, "Ann Lee");
            card.SetFieldString(WCFieldID.Name2, "Lee Ann");
            card.SetFieldString(WCFieldID.Position3, "Buyer");
            card.SetFieldString(WCFieldID.Office_TEL1, "555-0100");
            card.SetFieldString(WCFieldID.Mobile2, "555-0199");
            card.SetAddressFieldString(WCFieldID.Office_Address1, "1 Main St", "Springfield", "IL", "62701", "USA",
                WRECOG_CharSet.PP_CHARSET_ENGLISH_USA);
            card.Birthday = new DateTime(1980, 7, 4);
            Global global = new Global();
            global.OutlookCompany = "left over";
            global.NotUseOffice_Tel3 = "555-0142";

            global.SetCard(card);

            Assert.Equal("Ann Lee", global.OutlookFullName);
            Assert.Equal("Lee Ann", global.NotUseFullName1);
            Assert.Equal("Buyer", global.NotUsePosition2);
            Assert.Equal("555-0100", global.OutlookOffice_TEL1);
            Assert.Equal("555-0199", global.NotUseMobile);
            Assert.Equal("", global.OutlookCompany);
            Assert.Equal("", global.NotUseOffice_Tel3);
            Assert.Equal("Springfield", global.OutlookOffice_Address_City);
            Assert.Equal("62701", global.OutlookOffice_Address_Zip);
            Assert.Equal(WRECOG_CharSet.PP_CHARSET_ENGLISH_USA, (WRECOG_CharSet)global.OutlookOffice_Address_CharSet);
            Assert.Equal("1980", global.Birthday_Year);
            Assert.Equal("07", global.Birthday_Month);
            Assert.Equal("", global.Anniversary_Year);
        }

        [Fact]
        public void ScanWizardSettingsAreWrittenAndReadBack()
        {
            string file = Path.Combine(Path.GetTempPath(), "wcexpress-" + Guid.NewGuid().ToString("N") + ".pni");
            PPIni ppIni = new PPIni();
            try
            {
                ppIni.SetProfileValue("ScannerWizard", "Side", "Single", file);
                ppIni.SetProfileValue("ScannerWizard", "ChineseOutputCode", "404", file);
                ppIni.SetProfileValue("ScannerWizard", "Side", "Double", file);

                string side = "", code = "", missing = "";
                ppIni.GetProfileValue("ScannerWizard", "Side", ref side, file);
                ppIni.GetProfileValue("ScannerWizard", "ChineseOutputCode", ref code, file);
                ppIni.GetProfileValue("ScannerWizard", "bUseHK", ref missing, file);
                Assert.Equal("Double", side);
                Assert.Equal("404", code);
                Assert.Equal("", missing);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
