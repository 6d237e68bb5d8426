/*
 * Drives the mascot system through showing, moving, teleporting, hiding and saving state. Each
 * test steps the engine loop by set amounts of time and checks positions, pose visibility, alpha
 * and completion callbacks between steps. Helpers build locations that each carry a decor child, a
 * mascot with one pose per facing given, and the options object that Show and Hide take. Both
 * tests end by checking that the loop recorded no exceptions.
 */
using System;
using Fungus;
using PNetJson;
using UnityEngine;
using Xunit;

public class MascotTests : SceneTest
{
    /// <summary>
    /// Each location gets exactly one child, so GetChild(0) in the tests is its decor. The location
    /// is expected to keep the decor inactive while no mascot stands there.
    /// </summary>
    static MascotLocation Location(string name, float x)
    {
        var l = new GameObject(name).AddComponent<MascotLocation>();
        l.transform.position = new Vector3(x, 0, 0);
        new GameObject(name + "Decor").transform.SetParent(l.transform);
        return l;
    }

    static Mascot MakeMascot(string name, params FacingDirection[] facings)
    {
        var go = new GameObject(name);
        // The object stays inactive while the component, CenterMark and poses are added, so it
        // first becomes active with its pose list already filled.
        go.SetActive(false);
        var m = go.AddComponent<Mascot>();
        m.CenterMark = 2;
        for (int i = 0; i < facings.Length; i++)
        {
            var p = new GameObject("pose" + i).AddComponent<MascotPose>();
            p.facing = facings[i];
            p.transform.SetParent(go.transform);
            m.Poses.Add(p);
        }
        go.SetActive(true);
        return m;
    }

    static ShowMascotOptions Opt(Mascot m, MascotPose p, FacingDirection f, float fade, bool move = false, float moveTime = 0, bool wait = false)
    {
        return new ShowMascotOptions { Mascot = m, Pose = p, Facing = f, FadeDuration = fade, Move = move, MoveDuration = moveTime, WaitUntilFinished = wait };
    }

    /// <summary>
    /// The fades are checked through the alpha of the pose's SpriteRenderer colour.
    /// </summary>
    static float Alpha(MascotPose p) { return p.GetComponent<SpriteRenderer>().color.a; }

    /// <summary>A mascot fades in, moves, teleports with a new flipped pose, and its saved state brings it back.</summary>
    [Fact]
    public void MascotFadesMovesTeleportsAndRestores()
    {
        var a = Location("A", -4);
        var b = Location("B", 4);
        var m = MakeMascot("Lia", FacingDirection.Right, FacingDirection.Left);
        MascotPose happy = m.Poses[0], sad = m.Poses[1];
        var decorA = a.transform.GetChild(0).gameObject;
        var decorB = b.transform.GetChild(0).gameObject;
        EngineLoop.Step();
        // After one step nothing is shown yet: the poses and the decor both start hidden.
        Assert.False(happy.gameObject.activeSelf);
        Assert.False(decorA.activeSelf);

        int done = 0;
        a.Show(Opt(m, happy, FacingDirection.Right, 1, wait: true), () => done++);
        // With a 1 s fade and WaitUntilFinished, half a second in the alpha should be about half
        // and the callback not yet run. It runs once the full second has passed.
        EngineLoop.Run(0.5f);
        Assert.Same(a, m.CurrentLocation);
        // Location A sits at y 0, yet the mascot is expected at y -2, the negative of the
        // CenterMark set in MakeMascot.
        Assert.Equal(new Vector3(-4, -2, 0), m.transform.position);
        Assert.InRange(Alpha(happy), 0.3f, 0.7f);
        Assert.Equal(0, done);
        Assert.True(decorA.activeSelf);
        EngineLoop.Run(0.6f);
        Assert.Equal(1, done);
        Assert.Equal(1f, Alpha(happy));

        // Without WaitUntilFinished the callback runs before Show returns, so done is 2 at once.
        // Location A also hands its occupant and lit decor over to B straight away.
        b.Show(Opt(m, happy, FacingDirection.Right, 1, move: true, moveTime: 1), () => done++);
        Assert.Equal(2, done);
        Assert.Null(a.CurrentMascot);
        Assert.False(decorA.activeSelf);
        Assert.True(decorB.activeSelf);
        EngineLoop.Run(0.5f);
        // A 1 s move from x -4 to x 4 should be near x 0 at its midpoint. The pose does not
        // change, so its alpha stays at 1 throughout.
        Assert.InRange(m.transform.position.x, -1f, 1f);
        Assert.Equal(1f, Alpha(happy));
        EngineLoop.Run(0.6f);
        Assert.Equal(new Vector3(4, -2, 0), m.transform.position);

        // A new pose at another location without Move teleports. InstantPose names the target at
        // once, then the old pose fades out: at 0.25 s it is near half alpha and the mascot is
        // still at x 4. At 0.75 s it is gone, sad is active and x is -4. At 1.25 s sad has reached
        // full alpha.
        a.Show(Opt(m, sad, FacingDirection.Right, 1), () => done++);
        Assert.Same(sad, m.InstantPose);
        EngineLoop.Run(0.25f);
        Assert.InRange(Alpha(happy), 0.3f, 0.7f);
        Assert.False(sad.gameObject.activeSelf);
        Assert.Equal(4f, m.transform.position.x);
        EngineLoop.Run(0.5f);
        Assert.False(happy.gameObject.activeSelf);
        Assert.True(sad.gameObject.activeSelf);
        Assert.Equal(-4f, m.transform.position.x);
        EngineLoop.Run(0.5f);
        Assert.Equal(1f, Alpha(sad));
        Assert.Same(sad, m.CurrentPose);
        Assert.Equal(FacingDirection.Right, m.CurrentFacing);
        // The sad pose faces Left but Right is asked, so the expected localScale.x of -1 shows the
        // pose flipped to match.
        Assert.Equal(-1f, sad.transform.localScale.x);

        // GetState is round-tripped through its string form, and the pose is recorded by its
        // object name.
        var saved = JSONValue.Parse(m.GetState().ToString());
        Assert.Equal("A", (string)saved["location"]);
        Assert.Equal("pose1", (string)saved["pose"]);
        // Moving the mascot to B with a zero fade gives SetState something to undo. The restore
        // must clear B, fill A again and show sad at full alpha without a fade.
        b.Show(Opt(m, happy, FacingDirection.Right, 0), () => { });
        EngineLoop.Run(0.1f);
        Assert.Same(b, m.CurrentLocation);
        m.SetState(saved);
        EngineLoop.Run(0.1f);
        Assert.Same(a, m.CurrentLocation);
        Assert.Same(m, a.CurrentMascot);
        Assert.Null(b.CurrentMascot);
        Assert.Same(sad, m.CurrentPose);
        Assert.False(happy.gameObject.activeSelf);
        Assert.Equal(1f, Alpha(sad));
        Assert.Equal(new Vector3(-4, -2, 0), m.transform.position);
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>No pose does nothing, a new show cuts a fade short, an unchanged show does nothing, a newcomer fades the occupant out, a hide waits for its longer move, a hidden state restores nothing.</summary>
    [Fact]
    public void MascotShowAndHideRules()
    {
        var a = Location("A", 0);
        var m1 = MakeMascot("M1", FacingDirection.None);
        var m2 = MakeMascot("M2", FacingDirection.None);
        MascotPose p1 = m1.Poses[0], p2 = m2.Poses[0];
        EngineLoop.Step();
        int calls = 0;
        Action cb = () => calls++;

        // A show with no pose, or default options with no mascot, only runs its callback at once
        // and changes nothing.
        a.Show(Opt(m1, null, FacingDirection.None, 1), cb);
        Assert.Equal(1, calls);
        var none = 0;
        a.Show(new ShowMascotOptions(), () => none++);
        Assert.Equal(1, none);
        Assert.Null(m1.CurrentLocation);
        Assert.Null(a.CurrentMascot);

        // Showing the same mascot and pose again in mid-fade finishes the fade at once: alpha
        // jumps to 1. Neither show waits, so calls reaches 3.
        a.Show(Opt(m1, p1, FacingDirection.None, 1), cb);
        EngineLoop.Run(0.3f);
        Assert.InRange(Alpha(p1), 0.1f, 0.5f);
        a.Show(Opt(m1, p1, FacingDirection.None, 1), cb);
        Assert.Equal(3, calls);
        Assert.Equal(1f, Alpha(p1));

        // A different mascot at an occupied location takes the place at once and clears the
        // occupant's InstantPose. The occupant fades out, and the waited callback fires only after
        // the newcomer is fully shown, by 0.65 s here.
        a.Show(Opt(m2, p2, FacingDirection.None, 1, wait: true), cb);
        Assert.Same(m2, a.CurrentMascot);
        Assert.Null(m1.InstantPose);
        EngineLoop.Run(0.25f);
        Assert.InRange(Alpha(p1), 0.3f, 0.7f);
        EngineLoop.Run(0.4f);
        Assert.False(p1.gameObject.activeSelf);
        Assert.Null(m1.CurrentPose);
        Assert.Equal(1f, Alpha(p2));
        Assert.Equal(4, calls);

        // The hide's fade lasts 0.2 s but its move lasts 1 s, and with WaitUntilFinished the
        // callback waits for the longer one. At 0.5 s the pose is gone, y is about halfway from -2
        // to 0, and calls is still 4.
        a.Hide(new ShowMascotOptions { Mascot = m2, Mark = MascotHeightMark.Bottom, FadeDuration = 0.2f, Move = true, MoveDuration = 1, WaitUntilFinished = true }, cb);
        Assert.Null(a.CurrentMascot);
        Assert.False(a.transform.GetChild(0).gameObject.activeSelf);
        EngineLoop.Run(0.5f);
        Assert.False(p2.gameObject.activeSelf);
        Assert.InRange(m2.transform.position.y, -1.3f, -0.7f);
        Assert.Equal(4, calls);
        EngineLoop.Run(0.6f);
        Assert.Equal(5, calls);
        Assert.Equal(0f, m2.transform.position.y);

        // A hidden mascot's saved state restores no pose and puts the mascot at no location.
        var hidden = JSONValue.Parse(m2.GetState().ToString());
        Assert.Equal("", (string)hidden["pose"]);
        m2.SetState(hidden);
        EngineLoop.Run(0.1f);
        Assert.Null(m2.CurrentPose);
        Assert.Null(a.CurrentMascot);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
