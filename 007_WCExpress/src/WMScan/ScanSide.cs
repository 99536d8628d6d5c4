namespace WMScan
{
    public enum ScanSide { SS_SINGLE = 1, SS_DOUBLE = 2 };
}
