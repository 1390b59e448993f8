// Stand-in for the phone's native layer: analytics service, video-ad service and the A/B version flag.
using System;

public static class Platform
{
    public static bool versionA = Environment.GetEnvironmentVariable("GAME_VERSION_A") == "1";
    public static bool videoAdsReady = Environment.GetEnvironmentVariable("GAME_ADS_READY") != "0";

    public static bool isVersionA()
    {
        return versionA;
    }

    public static bool IsVideoAdsReady()
    {
        return videoAdsReady;
    }

    public static void FlurryLogEventMap(string category, string key, string value)
    {
        Console.WriteLine("[analytics] " + category + " " + key + "=" + value);
    }
}
