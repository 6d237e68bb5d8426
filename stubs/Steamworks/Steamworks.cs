// Stand-in for the Steamworks.NET wrapper of the Steam client: app ids, DLC state and user
// stats. No DLC is installed until a test adds it to SteamApps.InstalledDlcs.
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    /// <summary>
    /// A Steam app (or DLC) id.
    /// </summary>
    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }
    }

    /// <summary>
    /// The Steam client's DLC state.
    /// </summary>
    public static class SteamApps
    {
        /// <summary>
        /// DLCs the client reports installed; empty until a test fills it.
        /// </summary>
        public static readonly List<AppId_t> InstalledDlcs = new List<AppId_t>();

        public static bool BIsDlcInstalled(AppId_t appId)
        {
            return InstalledDlcs.Contains(appId);
        }

        /// <summary>
        /// False: the stand-in runs no downloads, so none is in progress.
        /// </summary>
        public static bool GetDlcDownloadProgress(AppId_t appId, out ulong bytesDownloaded, out ulong bytesTotal)
        {
            bytesDownloaded = 0;
            bytesTotal = 0;
            return false;
        }

        /// <summary>
        /// There is no Steam store behind the stand-in to download from: the request is logged.
        /// </summary>
        public static void InstallDLC(AppId_t appId)
        {
            Debug.Log("Steam: install DLC " + appId.m_AppId + " requested");
        }

        public static void UninstallDLC(AppId_t appId)
        {
            InstalledDlcs.Remove(appId);
        }
    }

    /// <summary>
    /// The player's Steam stats and achievements; the stand-in keeps none, so it only logs.
    /// </summary>
    public static class SteamUserStats
    {
        public static bool ResetAllStats(bool achievementsToo)
        {
            Debug.Log("Steam: reset all stats" + (achievementsToo ? " and achievements" : string.Empty));
            return true;
        }

        public static bool StoreStats()
        {
            Debug.Log("Steam: store stats");
            return true;
        }
    }
}
