/*
 * Exercises fog, pendulum, Valahar mask, revolver, animated effect and a set of frame-driven
 * modifiers. Each is built by hand and timed by stepping the engine loop. Helpers make a main
 * camera with an EffectLocation child; fog, pendulum, mask and animated effect each move
 * themselves under that child when shown. Objects start inactive so their fields can be set before
 * activation runs their startup code. Saved states are round-tripped through JSON text and fed
 * back through SetState. The frame test's expected values assume 1/60 of a second per Step.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Fungus;
using PNetJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EffectsTests : SceneTest
{
    static Transform EffectLocation()
    {
        var cam = new GameObject("Main Camera").AddComponent<Camera>();
        // The MainCamera tag is what makes Camera.main find this camera; the fog test later
        // changes its orthographic size through it.
        cam.tag = "MainCamera";
        var loc = new GameObject("EffectLocation").transform;
        loc.SetParent(cam.transform, false);
        return loc;
    }

    static T Child<T>(GameObject parent, string name, float x = 0, float y = 0) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        // Asking for Transform returns the one every GameObject already has, because a second
        // Transform cannot be added.
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static GameObject Inactive(string name)
    {
        var go = new GameObject(name);
        // Components added while inactive do not run Awake or OnEnable until SetActive(true), so
        // the caller can fill their fields first.
        go.SetActive(false);
        return go;
    }

    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 1e-3f, expected + " != " + actual);
    }

    /// <summary>
    /// Maps an Euler angle into (-180, 180]. For example, 330 becomes -30, so rotations in either
    /// direction compare as signed degrees.
    /// </summary>
    static float Angle(float z) { z %= 360; return z > 180 ? z - 360 : z; }

    /// <summary>
    /// Parses the state back from its text, so SetState receives a fresh value rather than the live
    /// object.
    /// </summary>
    static JSONValue Saved(IHasState s) { return JSONValue.Parse(s.GetState().ToString()); }

    /// <summary>Fog frames the camera view, the pendulum swings where set, the Valahar mask and its eyes fade in, and each restores its saved state.</summary>
    [Fact]
    public void FogPendulumAndMaskShowFollowTheCameraAndRestore()
    {
        Screen.width = 2048; Screen.height = 1152;
        var loc = EffectLocation();

        var fogGo = Inactive("Fog");
        var fog = fogGo.AddComponent<Fog>();
        var clouds = Enumerable.Range(0, Fog.CloudsCount).Select(i => Child<SpriteRenderer>(fogGo, "cloud" + i)).ToArray();
        // The renderer array is private, so reflection injects the clouds built above.
        typeof(Fog).GetField("_renderers", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(fog, clouds);
        fog.FogMaterial = new Material((Shader)null);
        fog.CloudScale = new Vector2(2, 2);
        fog.FogSprites = new[] { new Fog.FogSpriteData { Visual = FogVisual.Standard, FogSprite = Sprite.Create(null, new Rect(0, 0, 8, 8), Vector2.zero) } };
        fogGo.SetActive(true);
        EngineLoop.Step();
        // Activation registers the fog as current, then the first step lays the clouds out. Clouds
        // 0 and 9 sit at opposite corners, and clouds 12 and 13 sit on the sides, 1.92 inward
        // vertically.
        Assert.Same(fog, Fog.CurrentFog);
        Near(new Vector3(-8.192f, 5.76f), clouds[0].transform.localPosition);
        Near(new Vector3(8.192f, -5.76f), clouds[9].transform.localPosition);
        Near(new Vector3(10.24f, 5.76f - 1.92f), clouds[12].transform.localPosition);
        Near(new Vector3(-10.24f, -5.76f + 1.92f), clouds[13].transform.localPosition);
        Assert.Same(fog.FogMaterial, clouds[7].material);
        fog.Show(FogVisual.Standard);
        Assert.Same(loc, fogGo.transform.parent);
        Assert.All(clouds, c => Assert.True(c.enabled && c.sprite == fog.FogSprites[0].FogSprite));
        // Cloud scale is set on the next step. Doubling the orthographic size doubles both scale
        // and positions; for example, cloud 0 moves from (-8.192, 5.76) to (-16.384, 11.52).
        EngineLoop.Step();
        var scale = clouds[0].transform.localScale.x;
        Assert.True(scale > 0);
        Camera.main.orthographicSize *= 2;
        EngineLoop.Step();
        Assert.Equal(2 * scale, clouds[15].transform.localScale.x, 3);
        Near(new Vector3(-16.384f, 11.52f), clouds[0].transform.localPosition);
        var fogState = Saved(fog);
        // The fog's state is just the visual's name. Setting Weak turns every cloud off, and
        // restoring the saved state turns them back on.
        Assert.Equal("Standard", (string)fogState);
        fog.SetState("Weak");
        Assert.All(clouds, c => Assert.False(c.enabled));
        fog.SetState(fogState);
        Assert.All(clouds, c => Assert.True(c.enabled));

        var prefab = Inactive("PendulumPrefab");
        var ctrl = prefab.AddComponent<PendulumController>();
        ctrl.Clockwise = new[] { Child<Rotator>(prefab, "cw") };
        ctrl.\u0421ounter\u0421lockwise = new[] { Child<Rotator>(prefab, "ccw") };
        // Random rotation is turned off so the swing angles can be checked exactly.
        ctrl.Clockwise[0].useRandom = ctrl.\u0421ounter\u0421lockwise[0].useRandom = false;
        ctrl.Fog = Child<Transform>(prefab, "PFog").gameObject;
        var holder = Inactive("Pendulum");
        var pendulum = holder.AddComponent<PendulumOnLocation>();
        pendulum.PendulumPrefab = ctrl;
        pendulum.CenterPosition = Child<Transform>(holder, "center");
        pendulum.WorkingPosition = Child<Transform>(holder, "working", 3, 1);
        // Activation registers the pendulum and instantiates a copy of the prefab as a hidden
        // child. The test finds that copy and checks it is not the prefab.
        holder.SetActive(true);
        Assert.Same(pendulum, PendulumOnLocation.CurrentPendulum);
        var swing = holder.GetComponentInChildren<PendulumController>(true);
        Assert.NotSame(ctrl, swing);
        Assert.False(swing.gameObject.activeSelf);
        // Showing at the Working position moves the swing to the working point (3, 1) and turns
        // its fog on.
        pendulum.Show(new PendulumOnLocation.PendulumSettings { Position = PendulumOnLocation.PendulumPosition.Working, Speed = 30, Fog = true });
        Assert.Same(loc, holder.transform.parent);
        Assert.True(swing.gameObject.activeSelf && swing.Fog.activeSelf);
        Near(new Vector3(3, 1), swing.transform.position);
        // After one second at Speed 30, the clockwise rotator reads -30 degrees and the
        // counter-clockwise one +30.
        EngineLoop.Run(1f);
        Assert.Equal(-30f, Angle(swing.Clockwise[0].transform.eulerAngles.z), 0);
        Assert.Equal(30f, Angle(swing.\u0421ounter\u0421lockwise[0].transform.eulerAngles.z), 0);
        var pendulumState = Saved(pendulum);
        // Once hidden, the saved state is a boolean. Restoring the earlier state brings back the
        // swing, its fog and its position, and SetState(false) hides it again.
        pendulum.Hide();
        Assert.False(swing.gameObject.activeSelf);
        Assert.Equal(JSONValueType.Boolean, pendulum.GetState().Type);
        pendulum.SetState(pendulumState);
        Assert.True(swing.gameObject.activeSelf && swing.Fog.activeSelf);
        Near(new Vector3(3, 1), swing.transform.position);
        pendulum.SetState(false);
        Assert.False(swing.gameObject.activeSelf);

        var maskGo = Inactive("Mask");
        var mask = maskGo.AddComponent<ValaharMask>();
        mask.Tattoo = Child<Transform>(maskGo, "Tattoo").gameObject;
        mask.EyesEffect = Child<Effect>(maskGo, "Eyes");
        maskGo.SetActive(true);
        Assert.Same(mask, ValaharMask.CurrentMask);
        int shown = 0;
        // The tattoo appears at once, but the eyes stay off until the mask has faded in.
        mask.Show(new ValaharMask.ValaharMaskOptions { Tattoo = true, EyesEffect = true, Alpha = 0.8f, FadeDuration = 0.5f, WaitUntilFinished = true }, () => shown++);
        Assert.Same(loc, maskGo.transform.parent);
        Assert.True(mask.Tattoo.activeSelf);
        Assert.False(mask.EyesEffect.gameObject.activeSelf);
        // A quarter second into the half-second fade, alpha is partway to 0.8.
        EngineLoop.Run(0.25f);
        Assert.InRange(mask.GetComponent<SpriteRenderer>().color.a, 0.2f, 0.6f);
        // At 0.6 s the mask is at 0.8 and the eyes have begun their own fade. The callback has not
        // run, because WaitUntilFinished waits for the eyes too.
        EngineLoop.Run(0.35f);
        Assert.Equal(0.8f, mask.AlphaMaster);
        Assert.True(mask.EyesEffect.gameObject.activeSelf);
        Assert.InRange(mask.EyesEffect.AlphaMaster, 0.05f, 0.5f);
        Assert.Equal(0, shown);
        EngineLoop.Run(0.6f);
        Assert.Equal(1, shown);
        Assert.Equal(1f, mask.EyesEffect.AlphaMaster);
        // Showing again while already shown runs the callback at once and turns the tattoo off,
        // since it is not requested. The mask alpha stays at 0.8, not 0.3.
        mask.Show(new ValaharMask.ValaharMaskOptions { Alpha = 0.3f, FadeDuration = 1, WaitUntilFinished = true }, () => shown++);
        Assert.Equal(2, shown);
        Assert.False(mask.Tattoo.activeSelf);
        Assert.Equal(0.8f, mask.AlphaMaster);

        mask.Show(new ValaharMask.ValaharMaskOptions { Tattoo = true, EyesEffect = true, Alpha = 0.8f, FadeDuration = 0.5f }, null);
        // Saved right after Show, before any fade has played.
        var maskState = Saved(mask);
        // Hiding fades alpha to 0 within 0.2 s, after which the state is a boolean. Restoring the
        // saved state fades back to 0.8 with tattoo and eyes.
        mask.Hide(new ValaharMask.ValaharMaskOptions { FadeDuration = 0.2f }, null);
        EngineLoop.Run(0.3f);
        Assert.Equal(0f, mask.AlphaMaster);
        Assert.Equal(JSONValueType.Boolean, mask.GetState().Type);
        mask.SetState(maskState);
        EngineLoop.Run(0.6f);
        Assert.Equal(0.8f, mask.AlphaMaster);
        Assert.True(mask.Tattoo.activeSelf && mask.EyesEffect.gameObject.activeSelf);
        // SetState(false) clears the alpha within a single step, with no fade.
        mask.SetState(false);
        EngineLoop.Step();
        Assert.Equal(0f, mask.AlphaMaster);
        var eyes = mask.EyesEffect;
        eyes.gameObject.SetActive(true);
        eyes.Show(new EffectOption { Alpha = 1f, FadeDuration = 1f }, null);
        EngineLoop.Run(0.5f);
        // A second Show restarts the fade rather than continuing it. At 1.1 s after the first
        // call, the alpha is therefore still short of 1.
        eyes.Show(new EffectOption { Alpha = 1f, FadeDuration = 1f }, null);
        EngineLoop.Run(0.6f);
        Assert.InRange(eyes.AlphaMaster, 0.4f, 0.8f);
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>The revolver pulls out and hides when its clip ends (a new show cancels that), and ShowAnimatedEffect plays its effect and holds the block until it fades out.</summary>
    [Fact]
    public void RevolverAndAnimatedEffectPlayThroughTheirAnimators()
    {
        var loc = EffectLocation();
        var gun = new GameObject("Gun");
        var animator = gun.AddComponent<Animator>();
        // The animator's transitions send gun_hided or gun_remove to gun_pullout on pullout, and
        // gun_pullout to gun_remove on remove.
        animator.runtimeAnimatorController.animationClips = new[] { "gun_hided", "gun_pullout", "gun_remove" }.Select(n => new AnimationClip { name = n }).ToArray();
        animator.Transitions["gun_hided:pullout"] = animator.Transitions["gun_remove:pullout"] = "gun_pullout";
        animator.Transitions["gun_pullout:remove"] = "gun_remove";
        animator.Play("gun_hided");
        var revolverGo = Inactive("Revolver");
        var revolver = revolverGo.AddComponent<RevolverEffect>();
        revolver.Gun = gun;
        revolver.GunAnimator = animator;
        // Activation starts the revolver with the gun hidden.
        revolverGo.SetActive(true);
        Assert.False(gun.activeSelf);
        revolver.Show();
        Assert.True(gun.activeSelf);
        Assert.Equal("gun_pullout", animator.State);
        // Hide only starts the remove clip. The gun stays active until the animator reaches
        // gun_hided, and is deactivated on the step after that.
        revolver.Hide();
        Assert.Equal("gun_remove", animator.State);
        EngineLoop.Run(0.2f);
        Assert.True(gun.activeSelf);
        animator.Play("gun_hided");
        EngineLoop.Step();
        Assert.False(gun.activeSelf);
        // Show after Hide cancels the pending deactivation, so reaching gun_hided leaves the gun
        // active.
        revolver.Show();
        revolver.Hide();
        revolver.Show();
        animator.Play("gun_hided");
        EngineLoop.Run(0.2f);
        Assert.True(gun.activeSelf);

        var fxGo = new GameObject("Flash");
        var fx = fxGo.AddComponent<AnimatedEffect>();
        var fxAnimator = fx.GetComponent<Animator>();
        // A one-second clip started at 0.7 of its length, with the effect transparent and inactive
        // until the command shows it.
        fxAnimator.runtimeAnimatorController.animationClips = new[] { new AnimationClip { name = "flash", length = 1 } };
        fxAnimator.Play("flash", 0, 0.7f);
        fx.AlphaMaster = 0;
        fxGo.SetActive(false);
        var block = new GameObject("Block").AddComponent<Block>();
        var command = block.gameObject.AddComponent<ShowAnimatedEffect>();
        command.CurrentEffect = fx;
        command.WaitUntilFinished = true;
        command.Speed = 0.5f;
        block.CommandList.Add(command);
        // Execute moves the effect under the camera's location and activates it.
        Assert.True(block.Execute());
        Assert.Same(loc, fxGo.transform.parent);
        Assert.True(fxGo.activeSelf);
        // Timeline of the show: full alpha by 0.7 s, partly faded at 2.25 s, gone at 2.75 s. The
        // block keeps executing until the fade-out ends, because WaitUntilFinished holds it.
        EngineLoop.Run(0.7f);
        Assert.Equal(1f, fx.AlphaMaster);
        Assert.Equal(ExecutionState.Executing, block.State);
        EngineLoop.Run(1.55f);
        Assert.InRange(fx.AlphaMaster, 0.1f, 0.9f);
        Assert.Equal(ExecutionState.Executing, block.State);
        EngineLoop.Run(0.5f);
        Assert.Equal(0f, fx.AlphaMaster);
        Assert.Equal(ExecutionState.Idle, block.State);

        // Without an effect location, executing still succeeds. The block finishes at once and the
        // effect is not reparented.
        Object.DestroyImmediate(loc.gameObject);
        fxGo.transform.SetParent(null);
        Assert.True(block.Execute());
        Assert.Equal(ExecutionState.Idle, block.State);
        Assert.Null(fxGo.transform.parent);
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>Lightning, frame animation, swaying rotator, random mover, scroll, flow shader, gradient and property modifiers act frame by frame.</summary>
    [Fact]
    public void FrameDrivenEffectsMoveFadeAndColor()
    {
        var lighter = new GameObject("Lighter").AddComponent<LightingLighter>();
        // Equal minimum and maximum make the flash delay exactly 1.
        lighter.MinDelay = lighter.MaxDelay = 1;
        var framesGo = Inactive("Frames");
        var frames = framesGo.AddComponent<FrameAnimation>();
        frames.Frames = Enumerable.Range(0, 3).Select(i => Child<SpriteRenderer>(framesGo, "f" + i)).ToArray();
        frames.FrameDuration = 0.5f;
        // Three half-second frames with no delay or distortion play 0, 1, 2, 1, 0.
        frames.Delay = frames.Distortion = 0;
        framesGo.SetActive(true);
        var sway = new GameObject("Sway").AddComponent<Rotator>();
        sway.AmplitudeDegreesMin = sway.AmplitudeDegreesMax = 10;
        // With amplitude 10 and period 2, a quarter period is 30 frames, so frame 31 reads about
        // 10 degrees.
        sway.PeriodMin = sway.PeriodMax = 2;
        var moverGo = new GameObject("Mover");
        moverGo.transform.localPosition = new Vector3(1, 0, 0);
        var mover = moverGo.AddComponent<RandomLinearMover>();
        mover.Length = 2;
        mover.DurationMin = mover.DurationMax = 2;
        var scrollGo = Inactive("Scroll");
        var scroll = scrollGo.AddComponent<ScrollMover>();
        // Two vertical items 10 apart. Speed 0.5 with Size 10 moves them 5 units per second, so 31
        // frames give 31 × 5 / 60 ≈ 2.58.
        scroll.Sprites = new ScrollItem[] { Child<VerticalScrollItem>(scrollGo, "s0"), Child<VerticalScrollItem>(scrollGo, "s1", 0, 10) };
        scroll.Speed = 0.5f;
        scroll.Size = 10;
        scrollGo.SetActive(true);
        var flowRenderer = new GameObject("Flow").AddComponent<SpriteRenderer>();
        flowRenderer.material = new Material((Shader)null);
        var flow = flowRenderer.gameObject.AddComponent<FlowShaderController>();
        flow.Direction = FlowShaderController.FlowDirection.Horizonlal;
        flow.Speed = 2;
        var alpha = new GameObject("Alpha").AddComponent<PropertyAlphaModifier>();
        var color = new GameObject("Color").AddComponent<PropertyColorModifier>();
        // The alpha modifier's renderer starts fully transparent.
        Assert.Equal(0f, alpha.GetComponent<SpriteRenderer>().color.a);

        var lights = new List<float>();
        var shown = new List<int>();
        // 150 steps cover 2.5 seconds at 60 steps per second.
        for (int i = 1; i <= 150; i++)
        {
            EngineLoop.Step();
            lights.Add(lighter.GetComponent<SpriteRenderer>().color.a);
            // Single fails unless exactly one frame is visible on every step.
            var on = frames.Frames.Where(f => f.gameObject.activeSelf).Select(f => System.Array.IndexOf(frames.Frames, f)).Single();
            if (shown.Count == 0 || shown.Last() != on)
                shown.Add(on);
            if (i == 31)
            {
                Assert.Equal(10f, sway.transform.eulerAngles.z, 1);
                Assert.Equal(3f, moverGo.transform.localPosition.x, 2);
                Assert.Equal(31 * 5f / 60, scroll.Sprites[0].Position, 2);
                // The modifiers are changed mid-run, and their effect is checked after the loop.
                alpha.AlphaProperty = 0.5f;
                color.ColorProperty = Color.red;
            }
            if (i == 91)
                Assert.Equal(-1f, moverGo.transform.localPosition.x, 2);
        }
        // The lighter stays dark for the first 55 frames. It then shows a partial flash and a full
        // one, and ends dark again.
        Assert.All(lights.Take(55), a => Assert.Equal(0f, a));
        Assert.Contains(lights, a => a > 0.1f && a <= 0.3f);
        Assert.Contains(1f, lights);
        Assert.Equal(0f, lights.Last());
        Assert.Equal(new[] { 0, 1, 2, 1, 0 }, shown.Take(5));
        // 150 frames would carry the first item 12.5 units, so a position within 0 to 3 shows it
        // has wrapped back. Its 10-unit gap to the other item is kept.
        Assert.InRange(scroll.Sprites[0].Position, 0f, 3f);
        Assert.Equal(10f, scroll.Sprites[1].Position - scroll.Sprites[0].Position, 3);
        // A horizontal flow at Speed 2 writes 2 to _XSpeed and 0 to _YSpeed.
        Assert.Equal(2f, flowRenderer.material.GetFloat("_XSpeed"));
        Assert.Equal(0f, flowRenderer.material.GetFloat("_YSpeed"));
        Assert.Equal(0.5f, alpha.GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(Color.red, color.GetComponent<SpriteRenderer>().color);

        var text = Make<Text>("Title");
        var gradient = text.gameObject.AddComponent<Gradient>();
        var mesh = new VertexHelper();
        // Vertices at heights 0, 10 and 5 are added out of order. The expected colours show the
        // shade follows height, not vertex order: the lowest is black, the highest white, and the
        // middle about half grey.
        foreach (var y in new[] { 0f, 10f, 5f })
            mesh.AddVert(new Vector3(y, y), Color.white, Vector2.zero);
        gradient.ModifyMesh(mesh);
        var v = new UIVertex();
        var shades = Enumerable.Range(0, 3).Select(i => { mesh.PopulateUIVertex(ref v, i); return v.color; }).ToArray();
        Assert.Equal(new Color32(0, 0, 0, 255), shades[0]);
        Assert.Equal(new Color32(255, 255, 255, 255), shades[1]);
        Assert.InRange(shades[2].r, 120, 135);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
