// Stand-in for the analytics service's singleton: prints each screen and event it would send.
using UnityEngine;

public class GoogleAnalyticsSingleton
{
    private static readonly GoogleAnalyticsSingleton instance = new GoogleAnalyticsSingleton();

    public static GoogleAnalyticsSingleton Instance
    {
        get { return instance; }
    }

    public void LogScreen(string screenName)
    {
        Host.Print("Analytics screen " + screenName);
    }

    public void LogEvent(string category, string action, string label)
    {
        Host.Print("Analytics event " + category + "/" + action + "/" + label);
    }

    public string GetDeviceUniqueIdentifier()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }
}
