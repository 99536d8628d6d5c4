/*
 * Picks between two map services for a lookup, with fixed values 0 and 1.
 */
using System;

namespace WSAUtilityUI
{
    public enum PathMap
    {
        #region Compare Type
        //地圖查詢
        GoogleMap = 0,
        BaiduMap = 1
        #endregion
    }
}
