/*
 * Builds a glyph canvas with two runes in a fresh scene, hooks counting command blocks to its
 * mini-game events and drives it with mouse strokes given in glyph coordinates. Each test then
 * runs the engine loop for set times and checks the canvas flags, rune image alpha, pointer trails
 * and how often each event block ran.
 */
using System.Linq;
using Fungus;
using Fungus.Glyphs;
using UnityEngine;
using Xunit;

public class GlyphTests : SceneTest
{
    /// <summary>
    /// Count records how many times its block reached this command; Continue lets the block finish,
    /// so the next event can run it again.
    /// </summary>
    public class Mark : Command
    {
        public int Count;
        public override void OnEnter() { Count++; Continue(); }
    }

    static T Child<T>(GameObject parent, string name) where T : Component
    {
        var c = new GameObject(name).AddComponent<T>();
        c.transform.SetParent(parent.transform, false);
        return c;
    }

    static GlyphCanvas Canvas()
    {
        new GameObject("Main Camera").AddComponent<Camera>().tag = "MainCamera";
        var go = new GameObject("Canvas");
        // The object stays inactive until every field below is set, because Unity runs a
        // component's Awake and OnEnable only when its object becomes active.
        go.SetActive(false);
        var c = go.AddComponent<GlyphCanvas>();
        c.TextureSize = 2.56f;
        c.RuneEffectDuration = 0.5f;
        c.GlyphsData = new[] { "fehu", "kenaz" }.Select(n => new GlyphData { GlyphAsset = Resources.Load<TextAsset>("Glyphs/" + n), GlyphImage = Child<AlphaModifier>(go, n) }).ToArray();
        c.DrawPointer = Child<PlayerGlyphPainterEffect>(go, "draw");
        c.OrigPointer = Child<GlyphPainterEffect>(go, "orig");
        go.SetActive(true);
        // All rune images start fully transparent, so later alpha checks see only what the canvas
        // fades in.
        foreach (var image in c.GlyphImages.Values)
            image.AlphaMaster = 0;
        EngineLoop.Step();
        return c;
    }

    /// <summary>
    /// Each handler gets its own block with a fresh Mark, so the returned Mark's Count shows how
    /// often that one event fired for this canvas.
    /// </summary>
    static Mark Handler<T>(GlyphCanvas canvas) where T : MiniGamePlayed
    {
        var go = new GameObject(typeof(T).Name);
        var block = go.AddComponent<Block>();
        var mark = go.AddComponent<Mark>();
        block.CommandList.Add(mark);
        var handler = go.AddComponent<T>();
        handler.ParentBlock = block;
        handler.CurrentMinigame = canvas;
        return mark;
    }

    /// <summary>Glyph point (256 square, y down) on the screen over a canvas 2.56 units wide at the origin.</summary>
    static Vector3 Screen(Vector2 g)
    {
        // One glyph pixel is 0.01 units and y is flipped: glyph point 176, 40 maps to world (0.48,
        // 0.88), and 80, 128 maps to (-0.48, 0).
        return Camera.main.WorldToScreenPoint(new Vector3(g.x / 100f - 1.28f, 1.28f - g.y / 100f, 0));
    }

    /// <summary>Presses the mouse at the first point, drags through the others and releases.</summary>
    static void Stroke(params float[] xy)
    {
        var points = Enumerable.Range(0, xy.Length / 2).Select(i => new Vector2(xy[2 * i], xy[2 * i + 1])).ToList();
        Input.mousePosition = Screen(points[0]);
        Input.ButtonsDown.Add(0);
        Input.ButtonsHeld.Add(0);
        EngineLoop.Step();
        // Each segment is walked in eight equal steps with one loop step each, so a three-point
        // stroke moves the mouse sixteen times between press and release.
        for (int i = 1; i < points.Count; i++)
        {
            for (int s = 1; s <= 8; s++)
            {
                Input.mousePosition = Screen(Vector2.Lerp(points[i - 1], points[i], s / 8f));
                EngineLoop.Step();
            }
        }
        Input.ButtonsHeld.Remove(0);
        Input.ButtonsUp.Add(0);
        EngineLoop.Step();
    }

    /// <summary>The example traces the rune, and the player's drawing close to it completes the mini-game.</summary>
    [Fact]
    public void TracedRuneCompletesTheMiniGame()
    {
        var c = Canvas();
        var complete = Handler<MiniGameComplete>(c);
        var mistake = Handler<MiniGameMistake>(c);
        Stroke(176, 40, 80, 128);
        Assert.Empty(EngineLoop.Exceptions);
        Assert.Equal(new[] { "fehu", "kenaz" }, c.Glyphs.Keys.OrderBy(k => k));
        Assert.Equal(3, c.Glyphs["fehu"].Figures);

        c.ShowExample = true;
        c.SetCurrentGlyph("kenaz");
        c.ActiveCanvas();
        // With ShowExample on, 1.2 seconds let the example pointer trace kenaz once through glyph
        // points 176, 40 and 80, 128, while the player's pointer stays hidden.
        EngineLoop.Run(1.2f);
        var trail = Assert.Single(c.OrigPointer.Strokes);
        Assert.Contains(trail, p => Vector3.Distance(p, new Vector3(0.48f, 0.88f)) < 0.1f);
        Assert.Contains(trail, p => Vector3.Distance(p, new Vector3(-0.48f, 0)) < 0.1f);
        Assert.False(c.DrawPointer.gameObject.activeSelf);

        Stroke(176, 40, 80, 128, 176, 216);
        Assert.False(c.ShowExample);
        Assert.False(c.CanDraw);
        Assert.True(c.DrawPointer.Strokes[0].Count > 8);
        Assert.Equal(0, complete.Count);
        // RuneEffectDuration is 0.5, so at 0.3 seconds the rune is partly faded in and nothing has
        // fired; by 0.6 seconds the complete block has run once.
        EngineLoop.Run(0.3f);
        Assert.InRange(c.GlyphImages["kenaz"].AlphaMaster, 0.3f, 0.9f);
        Assert.Equal(Color.green.g, c.DrawPointer.Color.g);
        EngineLoop.Run(0.3f);
        Assert.Equal(1, complete.Count);
        Assert.Equal(0, mistake.Count);
        EngineLoop.Run(0.6f);
        Assert.Equal(0f, c.GlyphImages["kenaz"].AlphaMaster);
        Assert.Empty(c.DrawPointer.Strokes);
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>A wrong drawing is a mistake, with CanFail a drawing of another rune fails, and Skip shows the rune and completes.</summary>
    [Fact]
    public void WrongDrawingIsAMistakeAnotherRuneFailsAndSkipCompletes()
    {
        var c = Canvas();
        var complete = Handler<MiniGameComplete>(c);
        var mistake = Handler<MiniGameMistake>(c);
        var fail = Handler<MiniGameFail>(c);

        c.SetCurrentGlyph("kenaz");
        c.ActiveCanvas();
        // A straight line across the middle does not match kenaz and counts as a mistake.
        Stroke(40, 128, 216, 128);
        EngineLoop.Run(0.6f);
        Assert.Equal(1, mistake.Count);
        Assert.Equal(0, complete.Count + fail.Count);
        // Without a new ActiveCanvas call, even the correct kenaz stroke completes nothing.
        Stroke(176, 40, 80, 128, 176, 216);
        EngineLoop.Run(0.6f);
        Assert.Equal(0, complete.Count);

        c.CanFail = true;
        c.SetCurrentGlyph("fehu");
        c.ActiveCanvas();
        // Fehu has three figures, so after these two strokes drawing stays open, and the third
        // stroke gets the drawing judged.
        Stroke(176, 40, 80, 128);
        Stroke(80, 128, 176, 216);
        Assert.True(c.CanDraw);
        Stroke(176, 40, 80, 128);
        // The drawing matches kenaz rather than fehu, so kenaz lights up and, with CanFail set,
        // the fail block runs while the mistake count stays at 1.
        EngineLoop.Run(0.3f);
        Assert.True(c.GlyphImages["kenaz"].AlphaMaster > 0.1f);
        EngineLoop.Run(0.3f);
        Assert.Equal(1, fail.Count);
        Assert.Equal(1, mistake.Count);
        Assert.Equal(0f, c.GlyphImages["kenaz"].AlphaMaster);

        c.SetCurrentGlyph("kenaz");
        c.ActiveCanvas();
        // Skip ends drawing at once and completes after the rune effect.
        c.Skip();
        Assert.False(c.CanDraw);
        EngineLoop.Run(0.6f);
        Assert.Equal(1, complete.Count);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
