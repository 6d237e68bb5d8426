namespace Fungus.Glyphs
{
    /// <summary>
    /// The player's pointer, kept under the mouse by GlyphCanvas: a stroke begins where the
    /// pointer is when the button goes down.
    /// </summary>
    public class PlayerGlyphPainterEffect : GlyphPainterEffect
    {
        public override void StartDraw()
        {
            base.StartDraw();
            Strokes[Strokes.Count - 1].Add(transform.localPosition);
        }
    }
}
