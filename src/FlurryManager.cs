/*
 * Sends analytics events through Platform via a shared static instance, with string category
 * constants. The two-argument Log reuses the category as the key, so Log(LEVEL, v) sends both as
 * "Level".
 */
using UnityEngine;

public class FlurryManager
{
    public static FlurryManager Instance = new FlurryManager();

    public static string ROAD = "Road";
    public static string SCORE = "Score";
    public static string RESOURCE = "Resource";
    public static string TOOLS = "Tools";
    public static string TIME = "Time";
    public static string CHALLENGE = "Challenge";
    public static string VIEWS = "Views";
    public static string FIRST = "First";
    public static string LEVEL = "Level";

    public void Log(string category, string value)
    {
        Log(category, category, value);
    }

    public void Log(string category, string key, string value)
    {
        Platform.FlurryLogEventMap(category, key, value);
    }
}
