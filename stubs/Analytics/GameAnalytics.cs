// Stand-in for the GameAnalytics SDK: events are only written to the log.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Start
    }

    /// <summary>
    /// Logs the events the game reports.
    /// </summary>
    public static class GameAnalytics
    {
        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            Debug.Log("GameAnalytics: progression " + progressionStatus + " " + progression01);
        }
    }
}
