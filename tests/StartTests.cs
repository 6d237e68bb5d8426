/*
 * Builds the loading-screen object inactive, wires its canvas group and progress bar, then
 * activates it so its start-up code runs with those fields set. Stepping the engine loop checks
 * the camera fade, the starter's own alpha, the turning bar, the switch to MainScene, the
 * starter's destruction and the fade back to clear.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StartTests : SceneTest
{
    /// <summary>The loading screen fades through the camera manager and loads MainScene.</summary>
    [Fact]
    public void StarterFadesLoadsMainSceneAndGoes()
    {
        var root = new GameObject("Starter", typeof(RectTransform));
        // While the object is inactive, AddComponent does not run Awake or OnEnable, so the fields
        // below are in place before they run.
        root.SetActive(false);
        var starter = root.AddComponent<Starter>();
        starter.Alpha = root.AddComponent<CanvasGroup>();
        starter.Progressbar = Make<Image>("Bar", root.transform);
        root.SetActive(true);

        EngineLoop.Step();
        var cameraManager = Fungus.FungusManager.Instance.CameraManager;
        // About 0.3 s in, the camera fade is partway (0.4 to 0.8) while the starter's alpha is
        // still 0; 0.3 s later the alpha is 1.
        EngineLoop.Run(0.3f);
        Assert.InRange(cameraManager.FadeAlpha, 0.4f, 0.8f);
        Assert.Equal(0f, starter.Alpha.alpha);
        EngineLoop.Run(0.3f);
        Assert.Equal(1f, starter.Alpha.alpha);
        var before = starter.Progressbar.transform.rotation;
        EngineLoop.Step();
        Assert.NotEqual(before, starter.Progressbar.transform.rotation);

        Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "MainScene", 600));
        Assert.True(root != null);
        Assert.True(EngineLoop.RunUntil(() => root == null, 600));
        EngineLoop.Run(0.6f);
        Assert.Equal(0f, cameraManager.FadeAlpha, 2);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
