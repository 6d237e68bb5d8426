using UnityEngine;
using System;

namespace Fungus
{
	/// <summary>
	/// The block will execute when the user drawn correct glyph in glyph canvas.
	/// </summary>
	[EventHandlerInfo("ODL", 
		"Glyph Correct",
		"The block will execute when the user drawn correct glyph in glyph canvas.")]
	[AddComponentMenu("")]
	public class GlyphDrawnCorrect: EventHandler 
	{
		[Tooltip("Glyph canvas where user draws glyph")]
		public GlyphCanvas glyphCanvas;
		
		/// <summary>
		/// Tell the event handler that the correct glyph was drawn in glyph canvas.
		/// The block executes only if the passed canvas is this handler's canvas.
		/// </summary>
		public virtual void OnGlyphDrawn(GlyphCanvas glyphCanvas)
		{
			// Comparison by reference: a handler with no canvas set never fires for a real canvas.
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
