/*
 * Covers parallax. Layers shift with device tilt while the setting is on and no movie plays, and
 * F1 toggles the setting and snaps layers back to where they started. The view size follows the
 * screen's shape and the parallax scale, and GraphicsManager applies its registration rules.
 */
using UnityEngine;
using Xunit;

public class ParallaxTests : SceneTest
{
    /// <summary>
    /// Enabled layers register themselves: in the second test three are made, one disabled, and the
    /// list holds 2.
    /// </summary>
    static ParallaxLayer Layer(Vector3 at, ParallaxSensivityPreset mode = ParallaxSensivityPreset.Background)
    {
        var go = new GameObject("Layer");
        go.transform.position = at;
        var layer = go.AddComponent<ParallaxLayer>();
        layer.Mode = mode;
        return layer;
    }

    /// <summary>Layers shift with the tilt while parallax is on, F1 resets them; the view size follows screen and setting.</summary>
    [Fact]
    public void LayersShiftWithTiltAndViewFollowsScreen()
    {
        GameSettings.Parallax = true;
        VideoManager.Instance.IsPlaying = false;
        Screen.width = 2048; Screen.height = 1152;
        var layer = Layer(new Vector3(1, 2, 0));
        var view = Make<OwlView>();
        // A tilt of +0.1 in x and -0.05 in y moves the layer against it, so x falls below its
        // start of 1 and y rises above 2.
        Input.acceleration = new Vector3(0.1f, -0.05f, 0);
        EngineLoop.Run(0.5f);
        Assert.True(layer.transform.position.x < 0.95f);
        Assert.True(layer.transform.position.y > 2.02f);
        // The expected sizes fit a fixed view width. At 2048×1152 a height of 5.76 is 10.24 wide,
        // and 10.24 × 768 / 1024 gives the 7.68 expected on a 4:3 screen. The wider 2400×1000
        // screen keeps 5.76. Parallax with ParallaxScale on multiplies the size by 0.77.
        Assert.Equal(5.76f * 0.77f, view.ViewSize, 3);

        Input.KeysDown.Add(KeyCode.F1);
        EngineLoop.Step();
        Assert.False(GameSettings.Parallax);
        Assert.Equal(new Vector3(1, 2, 0), layer.transform.position);
        EngineLoop.Run(0.2f);
        Assert.Equal(new Vector3(1, 2, 0), layer.transform.position);
        Assert.Equal(5.76f, view.ViewSize, 3);
        // Screen size is shared static state, so finally restores it even when an assertion fails.
        try
        {
            Screen.width = 1024; Screen.height = 768;
            EngineLoop.Step();
            Assert.Equal(7.68f, view.ViewSize, 3);
            Screen.width = 2400; Screen.height = 1000;
            EngineLoop.Step();
            Assert.Equal(5.76f, view.ViewSize, 3);
            Input.KeysDown.Add(KeyCode.F1);
            EngineLoop.Step();
            Assert.True(GameSettings.Parallax);
            Assert.Equal(5.76f * 0.77f, view.ViewSize, 3);
            view.ParallaxScale = false;
            EngineLoop.Step();
            Assert.Equal(5.76f, view.ViewSize, 3);
        }
        finally
        {
            Screen.width = 2048; Screen.height = 1152;
        }
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>A playing movie stops parallax; only enabled, registered layers move, Custom uses its own sensitivity.</summary>
    [Fact]
    public void OnlyRegisteredLayersMoveWhileNoMovie()
    {
        GameSettings.Parallax = true;
        var bg = Layer(Vector3.zero);
        var custom = Layer(Vector3.zero, ParallaxSensivityPreset.Custom);
        custom.Sensitivity = 0f;
        var off = Layer(Vector3.zero);
        off.enabled = false;
        GraphicsManager.RegisterParallaxObject(bg);
        // bg has already registered itself, so registering it again logs this error. The disabled
        // layer is not in the list.
        Assert.Equal("Error: Parallax already registered!", Debug.Lines[Debug.Lines.Count - 1]);
        Assert.Equal(2, GraphicsManager.Instance.ParallaxLayers.Count);

        // While a movie plays, tilt moves nothing. After it ends, the Custom layer with
        // sensitivity 0 and the disabled layer still stay at the origin.
        VideoManager.Instance.IsPlaying = true;
        Input.acceleration = new Vector3(0.1f, 0, 0);
        EngineLoop.Run(0.2f);
        Assert.Equal(Vector3.zero, bg.transform.position);
        VideoManager.Instance.IsPlaying = false;
        EngineLoop.Run(0.2f);
        Assert.True(bg.transform.position.x < -0.01f);
        Assert.Equal(Vector3.zero, custom.transform.position);
        Assert.Equal(Vector3.zero, off.transform.position);

        GraphicsManager.RegisterParallaxObject(off);
        Object.Destroy(off.gameObject);
        EngineLoop.Step();
        // Unregistering runs on another thread, with a destroyed layer in the list, and must
        // return within five seconds. After it, tilt no longer moves bg.
        Assert.True(System.Threading.Tasks.Task.Run(GraphicsManager.UnregisterAllParallaxObjects).Wait(5000));
        var moved = bg.transform.position;
        Input.acceleration = new Vector3(-0.3f, 0, 0);
        EngineLoop.Run(0.2f);
        Assert.Equal(moved, bg.transform.position);
    }
}
