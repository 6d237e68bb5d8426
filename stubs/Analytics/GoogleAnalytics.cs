// Stand-in for the Google Analytics plugin: screens are only written to the log.
using UnityEngine;

/// <summary>
/// Logs the screens the game reports.
/// </summary>
public static class GoogleAnalytics
{
    public static void LogScreen(string title)
    {
        Debug.Log("GoogleAnalytics: screen " + title);
    }
}
