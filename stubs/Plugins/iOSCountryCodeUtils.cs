// Stand-in for the phone's country code plug-in: the machine's region, as a two-letter code.
using System.Globalization;

public static class iOSCountryCodeUtils
{
    public static string GetCountryCode()
    {
        return RegionInfo.CurrentRegion.TwoLetterISORegionName;
    }
}
