using System.Collections.Generic;
using System.IO;
using MiriVio;
using Xunit;

namespace WCSevenX.Tests.MiriVio
{
    [Collection("MiriVio")]
    public class KernelTests
    {
        private readonly KernelFixture m_fixture;

        public KernelTests(KernelFixture fixture)
        {
            m_fixture = fixture;
        }

        [Fact]
        public void RecognitionEndsInTheSerialErrorWithoutALicence()
        {
            WSKernel kernel = new WSKernel(m_fixture.Env);
            Assert.Equal(WSKernel.ER_OPEN.ER_SUCESS, kernel.Open());
            Assert.Equal(WSKernel.ER_SS.ER_INVALIDATE, kernel.SetSerialNumber("0000-0000".ToCharArray()));

            string image = m_fixture.Env.TempPath + "card.jpg";
            File.WriteAllBytes(image, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0, 0x10, 0xFF, 0xD9 });
            WSCard card = null;
            WSKernel.ER_REG result = kernel.AutoRecogCard(image, null, WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO,
                WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO, ref card, new List<WCUserDefine>());

            Assert.Equal(WSKernel.ER_REG.ER_SERIAL_ERROR, result);
            Assert.Null(card.GetField(WCFieldID.Name1));
        }

        [Fact]
        public void RecognitionOfAMissingImageReportsTheFile()
        {
            WSKernel kernel = new WSKernel(m_fixture.Env);
            WSCard card = null;

            WSKernel.ER_REG result = kernel.AutoRecogCard(m_fixture.Env.TempPath + "none.jpg", null, WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO,
                WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO, ref card, new List<WCUserDefine>());

            Assert.Equal(WSKernel.ER_REG.ER_FILE_NOT_EIXST, result);
        }

        [Fact]
        public void CharsetsMapBetweenRecognitionAndInterfaceLanguages()
        {
            Assert.Equal(WCUI_CharSet.CHINESE_TC, WSKernel.RegCharsetToUICharset(WRECOG_CharSet.PP_CHARSET_CHINESE_TAIWAN));
            Assert.Equal(WCUI_CharSet.PORTUGUESE_BZ, WSKernel.RegCharsetToUICharset(WRECOG_CharSet.PP_CHARSET_PORTUGUESE_BRAZIL));
            Assert.Equal(WRECOG_CharSet.PP_CHARSET_JAPANESE, WSKernel.UICharsetToRegCharset(WCUI_CharSet.JAPANESE));
            Assert.Equal(WRECOG_CharSet.PP_NULL, WSKernel.CheckRowCharsetIDValidate(0x1234));
        }

        [Fact]
        public void PhoneOfACountryWithoutACallingCodeIsLeftAsItIs()
        {
            Assert.Equal("011 234 5678", KernelAddressPhone.GetPhoneNumOverSea("011 234 5678", MLG_COUNTRYCODE.strID.cc_za));
        }

        [Fact]
        public void FieldNamesComeFromTheLoadedNamesWithTheirSequence()
        {
            WDisplayCard display = XGlobalStorage.GetGlobalX().DisplayCard;
            display.AddField(MLG_WSBCARDFIELD.strID.Office_TEL, "Phone");

            Assert.Equal("Phone", display.FieldName(WCFieldID.Office_TEL1));
            Assert.Equal("Phone 3", display.FieldName(WCFieldID.Office_TEL3));
            Assert.Equal("", display.FieldName(WCFieldID.Home_FAX1));
        }

        [Fact]
        public void CountryKeysAndNamesFollowTheInterfaceLanguage()
        {
            XCountryCode codes = new XCountryCode();
            codes.Add(WCUI_CharSet.JAPANESE, MLG_COUNTRYCODE.strID.cc_jp, "jp", "日本");
            codes.Add(WCUI_CharSet.FRENCH, MLG_COUNTRYCODE.strID.cc_jp, "jp", "Japon");

            Assert.Equal(MLG_COUNTRYCODE.strID.cc_jp, XCountryCode.GetIDbyKey("JP"));
            Assert.Equal("jp", XCountryCode.GetKeyByID(MLG_COUNTRYCODE.strID.cc_jp));
            Assert.Equal(MLG_COUNTRYCODE.strID.cc_br, XCountryCode.GetDefaultCountryCodeByUI(WCUI_CharSet.PORTUGUESE_BZ));
            Assert.Equal("日本", codes.GetStringByKeyInRecogCharset("jp", WRECOG_CharSet.PP_CHARSET_JAPANESE));
            Assert.Equal("Japon", codes.GetStringByKeyInRecogCharset("jp", WRECOG_CharSet.PP_CHARSET_FRENCH_CANADA));
        }
    }
}
