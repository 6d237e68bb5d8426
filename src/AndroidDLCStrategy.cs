/*
 * Implements DLC handling through an in-app store and downloadable asset bundles. A purchase
 * callback calls InstallDlc, which stores a per-chapter install flag in player prefs.
 * UpdateInstallProcesses then turns the flags into bundle removals and new downloads. Running
 * downloads sit in _downloads by DLC id, and GetStatus reads them together with the bundle
 * manager.
 */
using UnityEngine;

public class AndroidDLCStrategy : IDLCStrategy
{
    static IPrefsStorage _playerStorage = new PlayerPrefsStorage();

    public bool BuyDlc(int dlcId)
    {

        // Returns true as soon as the purchase starts, whatever its outcome; installing happens
        // only if the store invokes the callback.
        BaseManager<StoreManager>.Instance.Purchase("com.evtanor.onedayinlondon.chapter" + dlcId, () =>
        {
            InstallDlc(dlcId);
        });

        return true;
    }

    public float GetInstallProgress(int dlcId)
    {
        // A finished download is cleared from its slot, but its progress is still returned this
        // once. The next call returns -1.
        var d = _downloads[dlcId];
        if (d != null && d.isDone)
        {
            _downloads[dlcId] = null;
        }
        if (d != null)
        {
            return d.progress;
        }
        return -1;
    }

    /// <summary>
    /// One slot per DLC id 1..5; slot 0 is unused.
    /// </summary>
    DLCAsyncOperation[] _downloads = new DLCAsyncOperation[6];

    public bool DlcCanBeDownloaded
    {
        get { return true; }
    }

    public DLCStatus GetStatus(int dlcId)
    {
        switch (dlcId)
        {
            case 1:
            case 2:
            case 3:
                // Ids 1 and 2 count as owned without a receipt; only id 3 needs a store receipt.
                if (dlcId < 3 || StoreManager.HasReceipt(dlcId))
                {
                    if (AssetBundleManager.DlcDownloaded(dlcId))
                    {
                        return DLCStatus.Installed;
                    }
                    else if (GetInstallProgress(dlcId) >= 0)
                    {
                        return DLCStatus.Downloading;
                    }
                    return DLCStatus.Bought;
                }
                return DLCStatus.Released;
            default:
                return DLCStatus.Promised;
        }
    }

    public bool InstallDlc(int dlcId)
    {
        if (GetStatus(dlcId) == DLCStatus.Bought)
        {
            // The flag persists in player prefs, so the choice survives restarts and is read back
            // for all five ids.
            _playerStorage.SetBool("install_dlc_" + dlcId, true);
            UpdateInstallProcesses();
            return true;
        }
        return false;
    }

    public bool UninstallDlc(int dlcId)
    {
        if (GetStatus(dlcId) == DLCStatus.Downloading || GetStatus(dlcId) == DLCStatus.Installed)
        {
            _playerStorage.SetBool("install_dlc_" + dlcId, false);
            UpdateInstallProcesses();
            return true;
        }
        return false;
    }

    private void UpdateInstallProcesses()
    {
        // Index 0 is padding, so states[i] lines up with DLC id i.
        var states = new[]{
            false, // 0 - wrong dlc
            _playerStorage.GetBool("install_dlc_1", false),
            _playerStorage.GetBool("install_dlc_2", false),
            _playerStorage.GetBool("install_dlc_3", false),
            _playerStorage.GetBool("install_dlc_4", false),
            _playerStorage.GetBool("install_dlc_5", false)
        };

        AssetBundleManager.RemoveDlcs(states);

        // Finished downloads are dropped first, so a wanted DLC can be requested again; a pending
        // download is neither restarted nor cancelled here.
        for (int i = 1; i <= 5; ++i)
        {
            if (_downloads[i] != null && _downloads[i].isDone)
            {
                _downloads[i] = null;
            }

            if (states[i] && _downloads[i] == null)
            {
                _downloads[i] = AssetBundleManager.DownloadBundlesForDlc(i);
            }
        }
    }
}
