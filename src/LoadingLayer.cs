/*
 * Runs a scene change behind a black camera fade. Instantiate fades out, swaps the main menu for
 * this layer and fades back in; the LoadScene coroutine then loads the scene under a spinning bar,
 * restores state, and fades out again before popping itself. Scenes found in asset bundles load
 * through the DLC loader, and all others through SceneManager. The optional callbacks let a caller
 * restore saved state in place of the scene's own start handlers.
 */
using Fungus;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameAnalyticsSDK;

[RequireComponent(typeof(CanvasGroup))]
public class LoadingLayer : LayerBase
{
    /// <summary>
    /// Fetched in Instantiate and held at 0 until the screen is black, so the layer appears only
    /// under cover of the fade.
    /// </summary>
    CanvasGroup Alpha;

    public Image Progressbar;

    public float FadeTime = 0.5f;
    public float BarFadeTime = 0.25f;
    public float BarRotationSpeed = 700f;

    public override HidingType Hiding
    {
        get { return HidingType.HideAll; }
    }

    public override VisibilityType Visibility
    {
        get { return VisibilityType.NeverHiding; }
    }

    public override BordersType NeedBorders
    {
        get { return BordersType.None; }
    }

    public void Instantiate(string scene, Action applyLoadedState = null, Action beginLoadedScene = null)
    {
        base.Instantiate();

        Alpha = GetComponent<CanvasGroup>();
        Alpha.alpha = 0f;

        // A skip layer left over from the previous scene is destroyed before loading starts.
        if (LayersManager.HaveLayer<SkipLayer>())
            LayersManager.DestroyLayer(LayersManager.GetLayer<SkipLayer>());

        var cameraController = FungusManager.Instance.CameraManager;
        // A 32x32 black texture serves as the fade colour.
        cameraController.ScreenFadeTexture = CameraManager.CreateColorTexture(Color.black, 32, 32);
        cameraController.Fade(1f, FadeTime, () =>
        {
            // Everything in this callback runs only once the screen is fully black, including
            // clearing the dialogs and swapping the main menu for this layer.
            var dialogs = LayersManager.GetLayer<DialogsLayer>();
            foreach (var sayDialog in dialogs.SayDialogs.GetAllChildObjectsOfType<SayDialog>())
                sayDialog.Clear();
            LayersManager.Pop<MainMenuLayer>();
            LayersManager.Push<LoadingLayer>();
            Alpha.alpha = 1f;
            if(SayDialog.ActiveSayDialog != null)
                SayDialog.ActiveSayDialog.gameObject.SetActive(false);
            // Loading starts only after the fade-in finishes, so the spinner is already visible.
            cameraController.Fade(0f, FadeTime, () => StartCoroutine(LoadScene(scene, applyLoadedState, beginLoadedScene)));
        });
    }

    /// <summary>
    /// The spinner turns BarRotationSpeed degrees per second; at 700 and 60 frames per second that
    /// is about 11.7 degrees per frame.
    /// </summary>
    void Update()
    {
        Progressbar.transform.Rotate(Vector3.forward, Time.deltaTime * BarRotationSpeed);
    }

    IEnumerator LoadScene(string scene, Action applyLoadedState, Action beginLoadedScene)
    {
        yield return StartCoroutine(BarAlphaTo(0f, 1f, BarFadeTime));

        yield return new WaitForEndOfFrame();

        // Parallax registrations from the old scene are dropped before the new one loads.
        GraphicsManager.UnregisterAllParallaxObjects();

        if (AssetBundleManager.HaveSceneInAssets(scene))
        {
            DLCAsyncOperation op = DLCManager.LoadSceneAsync(scene);
            op.allowSceneActivation = true;
            while (!op.isDone)
            {
                yield return new WaitForEndOfFrame(); //wait till load done
            }
            // One more frame passes after isDone before the save objects are registered.
            yield return new WaitForEndOfFrame();
        }
        else
        {
            AsyncOperation op = SceneManager.LoadSceneAsync(scene);
            op.allowSceneActivation = true;
            while (!op.isDone)
            {
                yield return new WaitForEndOfFrame(); //wait till load done
            }
            yield return new WaitForEndOfFrame();
        }

        // The new scene's objects are registered before applyLoadedState runs, and borders are
        // updated after it.
        SaveLoadManager.RegisterObjects();
       
        if(applyLoadedState != null)
            applyLoadedState();

        LayersManager.UpdateBorders();

        yield return StartCoroutine(BarAlphaTo(1f, 0f, BarFadeTime));

        var cameraController = FungusManager.Instance.CameraManager;
        // Fades to black again so that popping this layer and pushing dialogs stay hidden.
        cameraController.Fade(1f, FadeTime, () =>
        {
            LayersManager.Pop(this);
            // Every scene except "MainScene" gets DialogsLayer pushed.
            if (scene != "MainScene")
                LayersManager.Push<DialogsLayer>();

            // A loaded state is begun by the caller's action, when one is given, and not by the
            // scene's SceneLoaded handlers.
            if (applyLoadedState != null)
            {
                if (beginLoadedScene != null)
                    beginLoadedScene();
            }
            else
            {
                // On a fresh start it logs a GameAnalytics progression start and a Google
                // Analytics screen under the scene name. It then invokes every SceneLoaded
                // component found.
                var sceneLoadedScripts = FindObjectsOfType<SceneLoaded>();
                GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start,scene);
                GoogleAnalytics.LogScreen(scene);
                foreach (var script in sceneLoadedScripts)
                    script.Invoke();
            }

            cameraController.Fade(0f, FadeTime, null);
        });
    }

    /// <summary>
    /// Uses real time, so the fade runs even when Time.timeScale is 0. For example, going 0 to 1
    /// over 0.25 s gives alpha 0.4 at 0.1 s in. The final assignment guarantees the exact end
    /// value, including when duration is 0 and the loop never runs.
    /// </summary>
    IEnumerator BarAlphaTo(float from, float to, float duration)
    {
        float time = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < time + duration)
        {
            Progressbar.color = new Color(1f, 1f, 1f, Mathf.Lerp(from, to, (Time.realtimeSinceStartup - time) / duration));
            yield return null;
        }
        Progressbar.color = new Color(1f, 1f, 1f, to);
    }
}
