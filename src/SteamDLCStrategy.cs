/*
 * DLC handling backed by Steamworks. DLC ids 1 to 5 map to Steam app ids by their position in
 * _appids, and status, progress, install and uninstall calls go to SteamApps. InstallDlc and
 * UninstallDlc act only when GetStatus reports a matching state.
 */
using Steamworks;
 
public class SteamDLCStrategy : IDLCStrategy
{
    AppId_t[] _appids = new AppId_t[] { new AppId_t(465180), new AppId_t(465180), new AppId_t(511780), new AppId_t(511781), new AppId_t(511782) };

    public DLCStatus GetStatus(int dlcId)
    {
        // The app id lookup runs before the range checks, so an id outside 1..5 throws
        // IndexOutOfRangeException; among valid ids, only 3 reaches the Steam queries.
        AppId_t dlcAppId = _appids[dlcId - 1];
        if (dlcId < 3)
        {
            return DLCStatus.Locked;
        }
            
        if (dlcId > 3)
        {
            return DLCStatus.Promised;
        }
            
        if (!SteamApps.BIsDlcInstalled(dlcAppId))
        {
            return DLCStatus.Released;
        }
        ulong bytesDownloaded;
        ulong bytesTotal;
        // The DLC still counts as Downloading while Steam reports fewer bytes downloaded than the
        // total.
        if (SteamApps.GetDlcDownloadProgress(dlcAppId, out bytesDownloaded, out bytesTotal) && bytesDownloaded < bytesTotal)
        {
            return DLCStatus.Downloading;
        }
        if (SteamApps.BIsDlcInstalled(dlcAppId))
        {
            return DLCStatus.Installed;
        }


        return DLCStatus.Bought;
    }

    public bool DlcCanBeDownloaded
    {
        get { return false; }
    }

    public float GetInstallProgress(int dlcId)
    {
        var dlcAppId = _appids[dlcId - 1];
        ulong downloaded;
        ulong total;
        if (SteamApps.GetDlcDownloadProgress(dlcAppId, out downloaded, out total))
        {
            // Fraction of bytes downloaded, e.g. 50 of 200 gives 0.25; returns 0 when the Steam
            // call returns false.
            return downloaded / (float)total;
        }
        return 0;
    }

    public bool BuyDlc(int dlcId)
    {
        return true;
    }

    public bool InstallDlc(int dlcId)
    {
        if (GetStatus(dlcId) == DLCStatus.Bought)
        {
            SteamApps.InstallDLC(_appids[dlcId - 1]);
            return true;
        }
        return false;
    }

    public bool UninstallDlc(int dlcId)
    {
        DLCStatus status = GetStatus(dlcId);
        if (status == DLCStatus.Installed || status == DLCStatus.Downloading)
        {
            SteamApps.UninstallDLC(_appids[dlcId - 1]);
            return true;
        }
        return false;
    }
}
