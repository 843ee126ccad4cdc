// Stand-in for the host's ManagedCommon.Model.WPFNativeBridge: the locale from the machine's current region.
using System.Globalization;

namespace ManagedCommon.Model
{
    public static class WPFNativeBridge
    {
        private const int LOCALE_US = 0;
        private const int LOCALE_CA = 1;

        public static int GetLocale()
        {
            return RegionInfo.CurrentRegion.TwoLetterISORegionName == "CA" ? LOCALE_CA : LOCALE_US;
        }
    }
}
