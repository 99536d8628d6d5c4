using MiriVio;
using Xunit;

namespace WCSevenX.Tests.WSAEdit
{
    /// <summary>
    /// The edit rules of the card edit panel that need no WPF type: the panel edits a working copy
    /// of the card through references to its fields, joins the name parts into the full name, and
    /// on save writes the copy back into the card.
    /// </summary>
    [Collection("MiriVio")]
    public class CardEditTests
    {
        [Fact]
        public void FieldsEditedInTheWorkingCopyAreWrittenBackOnSaveAndTheCardKeepsItsID()
        {
            WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
            card.SetFieldString(WCFieldID.First_Name1, "Ann");
            card.SetFieldString(WCFieldID.Office_Email1, "ann@old.example");
            string cardID = card.CardID;

            // WEditPanel.Update: the controls edit a copy held as xGrobal.TempCard (the panel
            // copies by serialization, which Mono cannot run over the kernel's WPF-typed members,
            // so the copy is built here).
            WSCard temp = new WSCard(CARD_USE_FOR.CUF_MODIFY_ALL_TO_DB);
            temp.SetFieldString(WCFieldID.First_Name1, "Ann");
            temp.SetFieldString(WCFieldID.Office_Email1, "ann@old.example");
            WSField email = temp.EMail[0];
            email.SetValue("ann@new.example");
            WSField first = temp.Name[0][WCFieldCateID.First_Name];
            first.SetValue("Bob");

            // WEditPanel.SaveCard without modified images.
            card.ReplaceCard(temp);

            Assert.Equal("ann@new.example", card.EMail[0].ToString());
            Assert.Equal("Bob", card.Name[0].FirstName);
            Assert.Equal(cardID, card.CardID);
        }

        [Fact]
        public void NamePartsJoinWithSpacesForLatinAndLastNameFirstWithoutSpacesForAsianNames()
        {
            // wedit_name.EditFullName after a part changed.
            WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
            card.SetFieldString(WCFieldID.First_Name1, "Ann");
            card.SetFieldString(WCFieldID.Last_Name1, "Lee");
            WSNameGroup group = card.Name[0];
            group.SetFullName();
            Assert.Equal("Ann Lee", group.FullName);

            group[WCFieldCateID.First_Name].SetValue("大明");
            group[WCFieldCateID.Last_Name].SetValue("王");
            group.SetFullName();
            Assert.Equal("王大明", group.FullName);
        }
    }
}
