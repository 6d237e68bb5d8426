using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Fungus.Glyphs
{
    /// <summary>
    /// A pointer that leaves a trail: while drawing, each frame's local position extends the
    /// current stroke. A stroke begins at the next position, as the example pointer is moved to
    /// the figure's start after StartDraw.
    /// </summary>
    public class GlyphPainterEffect : MonoBehaviour
    {
        public Color Color = Color.white;

        private Color _startColor;
        private bool _drawing;
        private Coroutine _fadeRoutine;

        /// <summary>
        /// The trail: one list of local positions per stroke.
        /// </summary>
        public List<List<Vector3>> Strokes { get; } = new List<List<Vector3>>();

        private void Awake()
        {
            _startColor = Color;
        }

        private void Update()
        {
            if (!_drawing)
            {
                return;
            }
            var stroke = Strokes[Strokes.Count - 1];
            if (stroke.Count == 0 || stroke[stroke.Count - 1] != transform.localPosition)
            {
                stroke.Add(transform.localPosition);
            }
        }

        /// <summary>
        /// Begins a new stroke.
        /// </summary>
        public virtual void StartDraw()
        {
            Strokes.Add(new List<Vector3>());
            _drawing = true;
        }

        /// <summary>
        /// Ends the current stroke; the next StartDraw begins another.
        /// </summary>
        public void PauseDraw()
        {
            _drawing = false;
        }

        /// <summary>
        /// Ends the drawing; the trail stays shown.
        /// </summary>
        public void StopDraw()
        {
            PauseDraw();
        }

        /// <summary>
        /// Removes the trail at once.
        /// </summary>
        public void ClearDraw()
        {
            StopFade();
            Clear();
        }

        /// <summary>
        /// Tints the trail with the color, fades it out over the duration, then removes it.
        /// </summary>
        public void ClearDraw(Color color, float duration)
        {
            StopFade();
            _drawing = false;
            _fadeRoutine = StartCoroutine(FadeRoutine(color, duration));
        }

        private void StopFade()
        {
            if (_fadeRoutine != null)
            {
                StopCoroutine(_fadeRoutine);
                _fadeRoutine = null;
            }
        }

        private IEnumerator FadeRoutine(Color color, float duration)
        {
            float time = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup < time + duration)
            {
                Color = new Color(color.r, color.g, color.b, Mathf.Lerp(1f, 0f, (Time.realtimeSinceStartup - time) / duration));
                yield return null;
            }
            _fadeRoutine = null;
            Clear();
        }

        private void Clear()
        {
            _drawing = false;
            Strokes.Clear();
            Color = _startColor;
        }
    }
}
