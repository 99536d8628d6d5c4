using System.Collections.Generic;
using MiriVio;
using Xunit;

namespace WCSevenX.Tests.MiriVio
{
    [Collection("MiriVio")]
    public class WSCardTests
    {
        private static WSCard NewCard(string first, string company, string officeTel)
        {
            WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
            card.SetFieldString(WCFieldID.First_Name1, first);
            card.SetFieldString(WCFieldID.Company1, company);
            card.SetFieldString(WCFieldID.Office_TEL1, officeTel);
            return card;
        }

        [Fact]
        public void FieldsSetOnACardAreReadBackAndExportedAsText()
        {
            WSCard card = NewCard("Ann", "Acme", "555-1234");

            Assert.Equal("Ann", card.Name[0].FirstName);
            Assert.Equal("Acme", card.Organization[0].Company);
            Assert.Equal("555-1234", card.GetFieldString(WCFieldID.Office_TEL1));
            string text = card.ToText();
            Assert.Contains("Acme", text);
            Assert.Contains("555-1234", text);
        }

        [Fact]
        public void MergeKeepsOnePhoneOfEachValueAndAddsTheOthers()
        {
            WSCard front = NewCard("Ann", "Acme", "555-1234");
            WSCard back = NewCard("Ann", "Acme", "555-1234");
            back.SetFieldString(WCFieldID.Mobile1, "0912");

            Assert.True(front.MergeCard(back, false));

            Assert.Equal("555-1234", front.GetFieldString(WCFieldID.Office_TEL1));
            Assert.Null(front.GetField(WCFieldID.Office_TEL2));
            Assert.Equal("0912", front.GetFieldString(WCFieldID.Mobile1));
            Assert.Equal(1, front.Name.Count);
        }

        [Fact]
        public void SavingRenumbersTheNamesLeftAfterOneIsEmptied()
        {
            WSCard card = NewCard("Ann", "Acme", "555-1234");
            card.SetFieldString(WCFieldID.First_Name2, "Bob");
            card.SetFieldString(WCFieldID.First_Name3, "Cy");
            card.SetFieldString(WCFieldID.First_Name2, "");

            card.PackExtraInfo();

            Assert.Equal(2, card.Name.Count);
            Assert.Equal("Cy", card.GetFieldString(WCFieldID.First_Name2));
        }

        [Fact]
        public void SplitRefusesACardWithoutBothImages()
        {
            WSCard card = NewCard("Ann", "Acme", "555-1234");

            Assert.False(card.SplitCard(out WSCard other));
            Assert.Null(other);
        }

        [Fact]
        public void FieldIdsCombineCategoryAndSequence()
        {
            WCFieldID fid = WSField.GetFieldID(WCFieldCateID.Office_TEL, 2);

            Assert.Equal(WCFieldID.Office_TEL3, fid);
            Assert.Equal(WCFieldCateID.Office_TEL, WSField.GetCateID(fid));
            Assert.Equal(2, WSField.GetFieldSeq(fid));
        }

        [Fact]
        public void RecognisedUserDefinedFieldTakesItsHeaderFromTheUserDefineList()
        {
            WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
            List<WCUserDefine> userDefine = new List<WCUserDefine> { new WCUserDefine(), new WCUserDefine() };
            userDefine[1].Name = "Licence";

            WSField field = card.AddFieldFromRecog(new WSBinField(), (KernelID)2, WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO, "A-17", userDefine);

            Assert.Equal(WCFieldID.User_Custom_Content1, field.FieldID);
            Assert.Equal("Licence", card.GetFieldString(WCFieldID.User_Custom_Head1));
            Assert.Equal("A-17", card.GetFieldString(WCFieldID.User_Custom_Content1));
        }

        [Fact]
        public void RecognisedAddressAndRectanglesSurviveSavingAndLoading()
        {
            WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
            WSBinField bin = new WSBinField();
            bin.Rectangle = new WSRect { left = 10, top = 20, right = 300, bottom = 40 };
            bin.Side = CARDSIDE.CS_BACK;
            bin.FromKernelString("1 Main St\nSpringfield\nIL\n62701\nus", WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO, true, WRECOG_CharSet.PP_NULL);
            card.AddFieldFromRecog(bin, KernelID.ICR_ENG_ADDRESS, WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO, "1 Main St", null);
            card.PackExtraInfo();

            WSCard loaded = new WSCard(CARD_USE_FOR.CUF_GET_FROM_DB);
            WSField address = new WSField(WCFieldID.Office_Address1);
            address.SetStringFromDB(card.GetField(WCFieldID.Office_Address1).ToDBString());
            loaded.SetField(ref address);
            loaded.SetFieldString(WCFieldID.ExtraInfoBinary, card.GetFieldString(WCFieldID.ExtraInfoBinary));
            loaded.RestoreExtraInfo();

            WSBinField restored = loaded.GetField(WCFieldID.Office_Address1).GetBinInfo();
            Assert.Equal("Springfield", restored.city);
            Assert.Equal("62701", restored.zip);
            Assert.Equal("us", restored.strCountryCode);
            Assert.Equal(ADDR_FMT.AF_USA, restored.Fmt);
            Assert.Equal(300, restored.Rectangle.right);
            Assert.Equal(CARDSIDE.CS_BACK, restored.Side);
        }

        [Fact]
        public void AnAddressCountryThatNoTableKnowsIsKeptAsTyped()
        {
            WSBinField bin = new WSBinField();
            bin.country = "Atlantis";

            Assert.Equal("Atlantis", bin.country);
        }

        [Fact]
        public void IndexLettersComeFromKanaHangulAndLatinAndHanFallsToOther()
        {
            Assert.Equal("や", IndexOf("ヤマダ", WSCard.IndexMarkSign.IMS_JAPAN));
            Assert.Equal("ㄱ", IndexOf("김민수", WSCard.IndexMarkSign.IMS_KOREAN));
            Assert.Equal("Ö", IndexOf("Ørjan", WSCard.IndexMarkSign.IMS_SWEDISH));
            Assert.Equal("M", IndexOf("Mary", WSCard.IndexMarkSign.IMS_ENGLISH));
            Assert.Equal("#", IndexOf("王", WSCard.IndexMarkSign.IMS_HANPAN));
        }

        [Fact]
        public void JapanesePhoneticIsTheHiraganaOfKanaNamesAndEmptyForHan()
        {
            XGlobalStorage.GetGlobalX().IsDisplayJapanPhonetic = true;
            try
            {
                WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
                card.SetFieldString(WCFieldID.First_Name1, "ﾀﾛｳ");
                card.SetFieldString(WCFieldID.Last_Name1, "山田");

                card.GeneralPhonetic();

                Assert.Equal("たろう", card.Name[0].FirstNamePhonetic);
                Assert.True(string.IsNullOrEmpty(card.Name[0].LastNamePhonetic));
            }
            finally
            {
                XGlobalStorage.GetGlobalX().IsDisplayJapanPhonetic = false;
            }
        }

        private static string IndexOf(string firstName, WSCard.IndexMarkSign ims)
        {
            WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
            card.SetFieldString(WCFieldID.First_Name1, firstName);
            card.UpdateIndexing();
            return card.GetIndexBelong(ims, WSCard.IndexFieldType.IFT_FirstName);
        }
    }
}
