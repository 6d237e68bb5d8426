/// <summary>
/// Per-id DLC operations: status, install progress, buy, install and uninstall, plus whether
/// downloads are possible.
/// </summary>
public interface IDLCStrategy
{
    DLCStatus GetStatus(int dlcId);
    bool DlcCanBeDownloaded { get; }

    float GetInstallProgress(int dlcId);

    bool BuyDlc(int dlcId);
    bool InstallDlc(int dlcId);
    bool UninstallDlc(int dlcId);
}
