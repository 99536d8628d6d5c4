using System;
using System.IO;
using WSBScan;
using Xunit;

namespace WCSevenX.Tests.WSBScan
{
    /// <summary>
    /// The scanner client as the program drives it: connect, feed a card through both sides, then
    /// collect the feeder's cards.
    /// </summary>
    public class WSScanTests
    {
        [Fact]
        public void DuplexFeederScanGivesBothSidesOfTheLastCard()
        {
            WSScan scan = new WSScan();
            Assert.False(scan.IsScannerConnect());
            Assert.True(scan.Initial(IntPtr.Zero, false, 1000));
            Assert.Equal(WSScan.WScanError.WSE_SUCCESS, scan.GetLastError());
            Assert.True(scan.IsScannerConnect());

            scan.ScanCardDuplex();
            string[] cards = scan.GetLastADFCards();
            try
            {
                Assert.Equal(2, cards.Length);
                Assert.Equal(scan.GetScanedCard(), cards[0]);
                Assert.EndsWith("_1.jpg", cards[1]);
            }
            finally
            {
                foreach (string card in cards)
                    File.Delete(card);
            }

            scan.DisConntect();
            Assert.False(scan.IsScannerConnect());
            Assert.Empty(scan.GetLastADFCards());
        }
    }
}
