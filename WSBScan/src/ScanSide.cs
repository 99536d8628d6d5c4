namespace WSBScan
{
    public enum ScanSide { SS_NONE = 0, SS_SINGLE = 1, SS_DOUBLE = 2 };

    public enum ScanSideLogo { Side_Logo_Nothing = 0, Side_Logo_Front, Side_Logo_Back, Side_Logo_FrontAndBack, Side_Logo_Agin };
}
