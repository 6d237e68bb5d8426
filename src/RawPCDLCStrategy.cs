/*
 * A DLC strategy that does no store or download work: buy, install and uninstall just return true,
 * and progress is 0. Downloading is unavailable, ids 1 to 3 report Locked, and any other id
 * reports Promised.
 */
using UnityEngine;

public class RawPCDLCStrategy : IDLCStrategy
{
    public bool BuyDlc(int dlcId)
    {
        return true;
    }

    public float GetInstallProgress(int dlcId)
    {
        return 0;
    }

    public bool DlcCanBeDownloaded
    {
        get { return false; }
    }

    public DLCStatus GetStatus(int dlcId)
    {
        switch (dlcId)
        {
            case 1:
                return DLCStatus.Locked;

            case 2:
                return DLCStatus.Locked;

            case 3:
                return DLCStatus.Locked;

            default:
                return DLCStatus.Promised;
        }
    }

    public bool InstallDlc(int dlcId)
    {
        return true;
    }

    public bool UninstallDlc(int dlcId)
    {
        return true;
    }
}
