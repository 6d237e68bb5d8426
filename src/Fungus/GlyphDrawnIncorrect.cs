/*
 * Event handler that runs its Fungus block when told that an incorrect glyph was drawn on the
 * glyph canvas assigned to it.
 */
using UnityEngine;

namespace Fungus
{
    [AddComponentMenu("")]
    [EventHandlerInfo("GARNERO", "Glyph Incorrect", "The block will execute when the user drawn incorrect glyph in glyph canvas.")]
    public class GlyphDrawnIncorrect : EventHandler
    {
        [Tooltip("Glyph canvas where user draws glyph")]
        public GlyphCanvas glyphCanvas;

        public virtual void OnGlyphDrawn(GlyphCanvas glyphCanvas)
        {
            // Notifications from other canvases are ignored; with no canvas assigned, only a null
            // argument matches.
            if (glyphCanvas == this.glyphCanvas)
            {
                ExecuteBlock();
            }
        }

        public override string GetSummary()
        {
            if (glyphCanvas != null)
            {
                return glyphCanvas.name;
            }
            return "None";
        }
    }
}
