using System;
using System.Collections.Generic;
using System.Linq;
using MiriVio;
using Xunit;

namespace WCSevenX.Tests.WSAListView
{
    [Collection("MiriVio")]
    public class ComparerTests
    {
        private static CompareWSCard ByCompany(string company)
        {
            WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
            if (company != null)
                card.SetFieldString(WCFieldID.Company1, company);
            return new CompareWSCard(card, WCFieldID.Company1);
        }

        [Fact]
        public void CardsSortByTheChosenFieldWithAMissingFieldFirst()
        {
            List<CompareWSCard> cards = new List<CompareWSCard> { ByCompany("Zeta"), ByCompany(null), ByCompany("Acme") };

            cards.Sort();

            Assert.Equal(new[] { "", "Acme", "Zeta" }, cards.Select(c => c.GetCard().GetFieldString(WCFieldID.Company1) ?? ""));
            Assert.Throws<ArgumentException>(() => cards[0].CompareTo("Acme"));
        }

        [Fact]
        public void ColumnsSortTextIgnoringCaseAndNumbersByValue()
        {
            List<string> names = new List<string> { "bravo", null, "Alpha", "ALPHA" };
            names.Sort(new CompareStrings());
            List<int> counts = new List<int> { 12, -3, 7 };
            counts.Sort(new CompareIntegers());

            Assert.Null(names[0]);
            Assert.Equal(0, new CompareStrings().Compare(names[1], names[2]));
            Assert.Equal("bravo", names[3]);
            Assert.Equal(new[] { -3, 7, 12 }, counts);
        }
    }
}
