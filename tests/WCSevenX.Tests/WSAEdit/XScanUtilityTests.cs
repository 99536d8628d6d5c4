using WSAScanWzd;
using WSBScan;
using Xunit;

namespace WCSevenX.Tests.WSAEdit
{
    /// <summary>
    /// The scan and calibrate wizards show the WSASCAN string that matches the scanner's code.
    /// </summary>
    public class XScanUtilityTests
    {
        [Fact]
        public void ScannerCodesPickTheirOwnMessageAndUnknownCodesTheGeneralFailure()
        {
            Assert.Equal(MLG_WSASCAN.strID.IDS_SCAN_PRE_PAPER_JAM, XScanUtility.GetPreCheckError(WSScan.XPRE_SCAN_RTN_VALUE.SCAN_PRE_PAPER_JAM));
            Assert.Equal(MLG_WSASCAN.strID.IDS_SCAN_PRE_INTERNAL_FAIL, XScanUtility.GetPreCheckError(WSScan.XPRE_SCAN_RTN_VALUE.SCAN_PRE_SCAN_INFO_ERROR));
            Assert.Equal(MLG_WSASCAN.strID.IDS_CALIBRATE_SUCCESS, XScanUtility.GetCalibrateErr(WSScan.XCALIBRATE_RTN_VALUE.CALIBRATE_RTN_SUCESS));
            Assert.Equal(MLG_WSASCAN.strID.IDS_CALIBRATE_RTN_WHITE_PAPER, XScanUtility.GetCalibrateErr(WSScan.XCALIBRATE_RTN_VALUE.CALIBRATE_RTN_WHITE_PAPER));
            Assert.Equal(MLG_WSASCAN.strID.IDS_CALIBRATE_RTN_FAIL, XScanUtility.GetCalibrateErr(WSScan.XCALIBRATE_RTN_VALUE.CALIBRATE_RTN_OPEN_FAIL));
        }
    }
}
