using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace WSBUtility
{
    /// <summary>
    /// The user's country as ISO 3166 two-letter codes
    /// </summary>
    public static class RegionHelper
    {
        private const int GEOCLASS_NATION = 16;
        private const int GEO_ISO2 = 4;

        [DllImport("kernel32.dll")]
        private static extern int GetUserGeoID(int geoClass);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetGeoInfo(int geoId, int geoType, StringBuilder lpGeoData, int cchData, int langId);

        /// <summary>
        /// Country of the user's location setting (GeoID); the region code where the system has none
        /// </summary>
        public static string GetLocationCode()
        {
            try
            {
                StringBuilder sb = new StringBuilder(16);
                if (GetGeoInfo(GetUserGeoID(GEOCLASS_NATION), GEO_ISO2, sb, sb.Capacity, 0) > 0)
                    return sb.ToString();
            }
            catch (Exception)
            {
            }
            return GetRegionCode();
        }

        /// <summary>
        /// Country of the user's regional format
        /// </summary>
        public static string GetRegionCode()
        {
            return RegionInfo.CurrentRegion.TwoLetterISORegionName;
        }
    }
}
