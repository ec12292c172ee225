// Stand-in for the analytics service: nothing is sent anywhere, each call is said on the console.
public static class GameAnalytics
{
    public static void OnLevelFinish() => System.Console.WriteLine("[analytics] level finished");
    public static void OnLevelRestart() => System.Console.WriteLine("[analytics] level restarted");
}
