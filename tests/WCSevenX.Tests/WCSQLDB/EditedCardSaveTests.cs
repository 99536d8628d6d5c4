using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiriVio;
using WCSQLDB;
using Xunit;

namespace WCSevenX.Tests.WCSQLDB
{
    /// <summary>
    /// A card as the edit view stores it: added, then saved again with SetCard (WEditPanel.SaveCard),
    /// and read back as the views read it.
    /// </summary>
    [Collection("MiriVio")]
    public class EditedCardSaveTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "editsave-" + Guid.NewGuid().ToString("N"));
        private readonly DBLayer layer = new DBLayer();
        private readonly Guid db;

        public EditedCardSaveTests()
        {
            Assert.True(layer.OpenDB(Path.Combine(folder, "Default.db"), null, true, out db, null).Success);
        }

        public void Dispose()
        {
            layer.CloseDB(db);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ASavedCardIsReadBackWithEveryPartOfItsAddresses()
        {
            WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB) { LabelID = WCLabelID.LABEL_LOCAL };
            card.SetFieldString(WCFieldID.First_Name1, "Ann");
            card.SetFieldString(WCFieldID.Company1, "Acme");
            card.SetFieldString(WCFieldID.Office_TEL1, "555 0100");
            card.SetFieldString(WCFieldID.Office_TEL2, "555 0101");
            card.SetFieldString(WCFieldID.Office_Email1, "ann@acme.example");
            card.SetFieldString(WCFieldID.Office_Email2, "lee@acme.example");
            card.SetAddressFieldString(WCFieldID.Office_Address1, "1 Main St", "Springfield", "", "12345", "", WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO);
            Assert.True(layer.AddCard(db, card, true).Success);
            card.SetAddressFieldString(WCFieldID.Home_Address1, "2 Elm Rd", "Shelbyville", "IL", "62565", "", WRECOG_CharSet.PP_CHARSET_ENGLISH_AUTO);
            Assert.True(layer.SetCard(db, card, true).Success);

            List<WSCard> cards;
            Assert.True(layer.GetCard(db, layer.CompleteQueryCondiction(null, false), out cards).Success);
            WSCard read = Assert.Single(cards);
            Assert.Equal(new[] { "Ann", "Acme", "555 0100", "555 0101", "ann@acme.example", "lee@acme.example" },
                new[] { WCFieldID.First_Name1, WCFieldID.Company1, WCFieldID.Office_TEL1, WCFieldID.Office_TEL2, WCFieldID.Office_Email1, WCFieldID.Office_Email2 }
                    .Select(read.GetFieldString));
            WSBinField office = read.GetField(WCFieldID.Office_Address1).GetBinInfo();
            WSBinField home = read.GetField(WCFieldID.Home_Address1).GetBinInfo();
            Assert.Equal(new[] { "1 Main St", "Springfield", "12345" }, new[] { office.Street, office.city, office.zip });
            Assert.Equal(new[] { "2 Elm Rd", "Shelbyville", "IL", "62565" }, new[] { home.Street, home.city, home.state, home.zip });
        }
    }
}
