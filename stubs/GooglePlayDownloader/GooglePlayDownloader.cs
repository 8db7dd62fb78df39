// Stand-in for Google's Android plugin GooglePlayDownloader (the Play Store expansion-file (OBB)
// downloader for Unity). It can't be had here and this build never runs on Android: it answers as
// the plugin does off Android, so the game skips the OBB check and goes on to the language screen.
public class GooglePlayDownloader
{
    public static bool RunningOnAndroid()
    {
        return false;
    }

    // No external storage off Android.
    public static string GetExpansionFilePath()
    {
        return null;
    }

    // No expansion file exists off Android.
    public static string GetMainOBBPath(string expansionFilePath)
    {
        return null;
    }

    public static string GetPatchOBBPath(string expansionFilePath)
    {
        return null;
    }

    public static void FetchOBB()
    {
        UnityEngine.Debug.Log("GooglePlayDownloader: not running on Android, no OBB to fetch");
    }
}
