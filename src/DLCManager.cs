using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DLCManager : BaseManager<DLCManager>
{
    private List<KeyValuePair<DLCAsyncOperation, Action>> _asyncOperations = new List<KeyValuePair<DLCAsyncOperation, Action>>();
    private IDLCStrategy _dlcStrategy;

    protected override void Initialize()
    {
        base.Initialize();
        // Always the Android strategy; every static DLC member goes through Instance to reach it.
        _dlcStrategy = new AndroidDLCStrategy();
    }

    public static bool DlcCanBeDownloaded
    {
        get { return Instance._dlcStrategy.DlcCanBeDownloaded; }
    }

    /// <summary>
    /// Returns the current status of the dlc with the given id.
    /// </summary>
    /// <param name="dlcId">The dlc's id</param>
    public static DLCStatus GetStatus(int dlcId)
    {
        return Instance._dlcStrategy.GetStatus(dlcId);
    }

    /// <summary>
    /// Gets the progress of installing the dlc, if it is being installed,
    /// </summary>
    /// <param name="dlcId">The dlc's id</param>
    /// <returns>0.0f for a non installing dlc, 0.0f-1.0f for an installing one.</returns>
    public static float GetInstallProgress(int dlcId)
    {
        return Instance._dlcStrategy.GetInstallProgress(dlcId);
    }

    /// <summary>
    /// Hands the purchase of the dlc on to the platform's strategy.
    /// </summary>
    /// <param name="dlcId">The dlc's id</param>
    public static bool BuyDlc(int dlcId)
    {
        return Instance._dlcStrategy.BuyDlc(dlcId);
    }

    /// <summary>
    /// Attempts to start the installation of a dlc.
    /// </summary>
    /// <param name="dlcId">The dlc's id</param>
    /// <returns>True if the installation has been started, false otherwise.</returns>
    public static bool InstallDlc(int dlcId)
    {
        return Instance._dlcStrategy.InstallDlc(dlcId);
    }

    /// <summary>
    /// Attempts to deactivate an installed dlc.
    /// </summary>
    /// <param name="dlcId">The dlc's id</param>
    /// <returns>True if the dlc has been deactivated, false otherwise.</returns>
    public static bool UninstallDlc(int dlcId)
    {
        return Instance._dlcStrategy.UninstallDlc(dlcId);
    }

    public static void LoadScene(string sceneName)
    {
        // Bundles are loaded before the scene so its assets are present when it loads.
        AssetBundleManager.LoadBundlesForScene(sceneName);
        SceneManager.LoadScene(sceneName);
    }

    public static DLCAsyncOperation LoadSceneAsync(string sceneName)
    {
        return Instance.LoadSceneAsyncInternal(sceneName);
    }

    private DLCAsyncOperation LoadSceneAsyncInternal(string sceneName)
    {
        Action doneCallback;
        // The operation hands out its private Update through the out parameter. Only the pair's
        // Value can mark Key as done, so the pair must stay together until the coroutine ends.
        KeyValuePair<DLCAsyncOperation, Action> pair = new KeyValuePair<DLCAsyncOperation, Action>(new DLCAsyncOperation(out doneCallback), doneCallback);
        _asyncOperations.Add(pair);

        // A scene the player can load without bundles is loaded directly. Otherwise the scene's
        // bundles are loaded first.
        if (Application.CanStreamedLevelBeLoaded(sceneName))
            StartCoroutine(LoadSceneCoroutine(sceneName, pair));
        else
            StartCoroutine(LoadSceneWithBundleCoroutine(sceneName, pair));

        return pair.Key;
    }

    private IEnumerator LoadSceneWithBundleCoroutine(string sceneName, KeyValuePair<DLCAsyncOperation, Action> pair)
    {
        DLCAsyncOperation op = AssetBundleManager.LoadBundlesForSceneAsync(sceneName);
        while (!op.isDone)
        {
            yield return new WaitForEndOfFrame();
        }

        yield return StartCoroutine(LoadSceneCoroutine(sceneName, pair));
    }

    private IEnumerator LoadSceneCoroutine(string sceneName, KeyValuePair<DLCAsyncOperation, Action> pair)
    {
        AsyncOperation op = SceneManager.LoadSceneAsync(sceneName);
        while (!op.isDone)
        {
            // The flag is copied every frame so the caller can change allowSceneActivation after
            // LoadSceneAsync returns. While it is false, Unity holds the load and op.isDone stays
            // false.
            if (op.allowSceneActivation != pair.Key.allowSceneActivation)
            {
                op.allowSceneActivation = pair.Key.allowSceneActivation;
            }

            yield return new WaitForEndOfFrame();
        }

        // This sets pair.Key.isDone, so Update drops the pair on its next pass.
        pair.Value();
    }

    private void Update()
    {
        // Iterating backwards keeps indices valid after RemoveAt, so no entry is skipped.
        for (int i = _asyncOperations.Count - 1; i >= 0; i--)
        {
            if (_asyncOperations[i].Key.isDone)
            {
                _asyncOperations.RemoveAt(i);
            }
        }
    }
}

public class DLCAsyncOperation
{
    public DLCAsyncOperation(out Action doneCallback)
    {
        doneCallback = Update;
        // Progress starts at -1, outside the 0-1 range.
        progress = -1.0f;
    }

    public bool isDone { get; private set; }
    public bool allowSceneActivation { get; set; }
    public float progress { get; set; }

    private void Update()
    {
        isDone = true;
    }
}
