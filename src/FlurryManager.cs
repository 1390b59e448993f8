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

    public void Log(string string0, string string1)
    {
        // The category is repeated as the second argument: Log(ROAD, x) sends "Road", "Road", x.
        Log(string0, string0, string1);
    }

    public void Log(string string0, string string1, string string2)
    {
        Platform.FlurryLogEventMap(string0, string1, string2);
    }
}
