/*
 * Runs a tracing mini-game in which the player redraws a glyph on a square canvas of TextureSize.
 * Awake loads glyph definitions from JSON assets, keyed by their "name" field, together with a
 * rune image for each. SetCurrentGlyph picks the target, and ActiveCanvas resets the drawing and
 * starts a looping example animation by OrigPointer. Mouse strokes build a user Glyph, and once
 * enough figures are drawn, GlyphCompare scores it. Depending on the score, the result is
 * OnComplete, OnFailed or OnMistake, each run after a rune effect played through AlphaManager.
 * Skip takes the success path without drawing.
 */
using Fungus.Glyphs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fungus
{
    
	[System.Serializable]
	public class GlyphData
	{
		/// <summary>
		/// The glyph's key comes from the JSON "name" field inside this asset, not from the asset's
		/// own name.
		/// </summary>
		public TextAsset GlyphAsset;

		public AlphaModifier GlyphImage;
	}
    /// <summary>
    /// OnMouseDown, OnMouseDrag and OnMouseUp only fire with a collider, so one is required.
    /// </summary>
    [RequireComponent(typeof(BoxCollider2D))]
    public class GlyphCanvas : MiniGameBase
    {

        private BoxCollider2D _collider;

        private string _currentGlyphName;

        public BoxCollider2D Collider
        {
            get
            {
                // Fetched lazily so that Update works even before Awake.
                if (_collider == null)
                {
                    _collider = GetComponent<BoxCollider2D>();
                }
                return _collider;
            }
            set { _collider = value; }
        }

		public GlyphData[] GlyphsData;
        public Dictionary<string, Glyph> Glyphs = new Dictionary<string, Glyph>();
		public Dictionary<string, AlphaModifier> GlyphImages = new Dictionary<string, AlphaModifier>();
        public Glyph CurrentGlyph;

        public bool CanFail;
        public bool Ready;
        public bool ShowExample;
        public float TextureSize;
		public float RuneEffectDuration = 1f;
        public bool HideRunes = true;

        public GlyphPainterEffect OrigPointer;
        public PlayerGlyphPainterEffect DrawPointer;

        public bool CanDraw = true;

        private void Awake()
        {
            LoadGlyphs();
			_alphaManager = new AlphaManager(this);
        }

        public void LoadGlyphs()
        {
			foreach (var g in GlyphsData)
			{
	            // Both dictionaries are keyed by the same name. Dictionary.Add throws if two
	            // assets share a name.
	            var value = PNetJson.JSONValue.Parse(g.GlyphAsset.text);
				PNetJson.JSONValue key = value["name"];
				Glyphs.Add(key, new Glyph(value));
				GlyphImages.Add(key, g.GlyphImage);
			}
        }

        public void SetCurrentGlyph(string currentGlyph)
        {
            if (string.IsNullOrEmpty(currentGlyph))
            {
                return;
            }
            _currentGlyphName = currentGlyph;
            // An empty name is ignored and the previous target is kept. An unknown name is stored
            // but leaves CurrentGlyph null, so mouse input is ignored.
            CurrentGlyph = Glyphs.ContainsKey(currentGlyph) ? Glyphs[currentGlyph] : null;
        }

        private void Update()
        {
            // Grows the collider to a TextureSize square so that clicks register across the whole
            // canvas.
            if (Collider.size.x < TextureSize)
            {
                Collider.size = new Vector2(TextureSize, TextureSize);
            }

            if (Application.isPlaying)
            {
                DrawPointer.transform.localPosition = MousePosition;
            }
        }

        public bool ShowExampleTrack = true;
        public float Speed = 3f;
        public float PauseTime = 2f;

        /// <summary>
        /// Clears any running rune effect, re-enables drawing and discards the previous attempt, so
        /// the next stroke starts a new user glyph.
        /// </summary>
        public void ActiveCanvas()
        {
			_alphaManager.Finish();
            CanDraw = true;
            _userGlyph = null;
            StartGlyphExample();
        }

        public void StartGlyphExample()
        {
            // Once StopGlyphExample sets ShowExample to false, for example on the player's first
            // stroke, later calls show no example until ShowExample is set true again.
            if (ShowExample && CurrentGlyph != null && OrigPointer != null)
            {
                OrigPointer.gameObject.SetActive(true);
                OrigPointer.ClearDraw();
                DrawPointer.gameObject.SetActive(false);

                if (_exampleCoroutine != null)
                {
                    StopCoroutine(_exampleCoroutine);
                }

                _exampleCoroutine = StartCoroutine(GlyphExamplePainting(CurrentGlyph, PauseTime));
                _userGlyph = null;
            }
            else
            {
                ShowExample = false;
            }
        }

        public void StopGlyphExample()
        {
            if (!ShowExample)
            {
                return;
            }
            // Clearing the flag also ends the repeat loop, because StartGlyphExample is the only
            // restart.
            ShowExample = false;
            if (ShowExampleTrack)
            {
                OrigPointer.StopDraw();
            }
            else
            {
                OrigPointer.ClearDraw();
            }
            StopCoroutine(_exampleCoroutine);
        }

        private Coroutine _exampleCoroutine;
		private AlphaManager _alphaManager;

        IEnumerator GlyphExamplePainting(Glyph glyph, float waitTime)
        {
            float tStart = Time.realtimeSinceStartup;
            for (int fig = 0; fig < glyph.Figures; fig++)
            {
                OrigPointer.StartDraw();
                Vector2 start = Vector2.zero;
                Vector2 finish = Vector2.zero;
                int points = 0;
                float preStep = 0f;
                // The scale argument is the glyph's own TextureSize divided by this canvas's.
                foreach (var point in glyph.GetPoints(glyph.TextureSize / TextureSize, fig))
                {
                    if (points == 0)
                    {
                        start = point;
                        points++;
                        continue;
                    }

                    // points never exceeds 1. After the first point, every later point becomes
                    // finish, and the pointer walks each segment from start to finish.
                    if (points == 1)
                    {
                        finish = point;
                    }

                    var length = Vector2.Distance(start, finish);
                    var path = preStep;
                    var direction = (finish - start).normalized;

                    // The pointer moves Speed units per real second. With Speed 3 and 0.02 s
                    // frames, path goes 0, 0.06, 0.12 on a 0.1-long segment. The loop ends at
                    // 0.12, and the 0.02 overshoot becomes preStep, where the next segment starts.
                    while (path < length)
                    {
                        var move = (Time.realtimeSinceStartup - tStart) * Speed;
                        tStart = Time.realtimeSinceStartup;
                        var pos = start + direction * path;
                        // Converts glyph coordinates (origin top-left, y down) back to
                        // canvas-local coordinates (origin at the centre, y up).
                        OrigPointer.transform.localPosition = new Vector2(pos.x - TextureSize / 2, TextureSize / 2 - pos.y);
                        yield return new WaitForEndOfFrame();
                        path = path + move;
                    }
                    preStep = path - length;
                    start = finish;
                }
                
                OrigPointer.PauseDraw();
            }
            if (ShowExampleTrack)
            {
                OrigPointer.StopDraw();
            }
            else
            {
                OrigPointer.ClearDraw();
            }
            yield return new WaitForSeconds(waitTime);
            // Restarts the example after the pause. The loop ends only when ShowExample is false.
            StartGlyphExample();
        }

        private IEnumerator DelayCoroutine(float delay, Action action)
        {
            yield return new WaitForSeconds(delay);
            action();
        }

        /// <summary>
        /// SetCurrentGlyph must have been given a loaded name, because the image lookup by
        /// _currentGlyphName throws otherwise.
        /// </summary>
        public void Skip()
        {
            StopGlyphExample();
            _alphaManager.Show(GlyphImages[_currentGlyphName], RuneEffectDuration, 1f);
            if (OrigPointer != null)
            {
                OrigPointer.ClearDraw();
            }
            CanDraw = false;
            CurrentGlyph = null;
            StartCoroutine(DelayCoroutine(RuneEffectDuration, () =>
                {
                    if (HideRunes)
                    {
                        _alphaManager.Hide(GlyphImages[_currentGlyphName], RuneEffectDuration);
                    }
                    OnComplete();
                }));
        }

        #region Pointer interaction

        private void OnMouseDown()
        {
            if (!CanDraw || !IngameMenuLayer.IsClickAllowed)
                return;
            // A drawing is started only when a glyph is assigned.
            if (CurrentGlyph == null)
            {
                return;
            }

            Ready = false;
            StopGlyphExample();

            if (_userGlyph == null)
            {
                // For example, TextureSize 512 and a target Thick of 8 give a second argument of
                // 512 / 8 / 4 = 16.
                _userGlyph = new Glyph(TextureSize, TextureSize / CurrentGlyph.RasterizeParams.Thick / 4f);
            }
            _userGlyph.AddPoint(GlyphMousePosition);
            DrawPointer.gameObject.SetActive(true);
            DrawPointer.StartDraw();
        }

        private void OnMouseDrag()
        {
            if (!CanDraw || !IngameMenuLayer.IsClickAllowed)
                return;
            if (CurrentGlyph == null || _userGlyph == null)
            {
                return;
            }

            _userGlyph.AddPoint(GlyphMousePosition);
        }

        private Glyph _userGlyph;

        private void OnMouseUp()
        {
            if (!CanDraw || !IngameMenuLayer.IsClickAllowed)
                return;
            if (CurrentGlyph == null || _userGlyph == null)
            {
                return;
            }

            DrawPointer.PauseDraw();
            // The figure count is checked before AddFigure closes the current stroke. Once it
            // reaches the target's count, the drawing is scored and input stops, because
            // CurrentGlyph becomes null.
            if (_userGlyph.Figures >= CurrentGlyph.Figures)
            {
                GlyphCompare();
                CanDraw = false;
                CurrentGlyph = null;
            }
            _userGlyph.AddFigure();
        }


        public void GlyphCompare()
        {
            // Both GlyphCompare and the CanFail loop call Rasterize on a glyph before comparing
            // against it.
            CurrentGlyph.Rasterize();

            bool isOk = false;

            // A score above 0.7 counts as success. The drawing flashes green, and after
            // RuneEffectDuration the rune is hidden (if HideRunes) and OnComplete runs.
            if (CurrentGlyph.Compare(_userGlyph) > 0.7)
            {
                isOk = true;
                DrawPointer.ClearDraw(Color.green, RuneEffectDuration);
				_alphaManager.Show(GlyphImages[_currentGlyphName], RuneEffectDuration, 1f);
				StartCoroutine(DelayCoroutine(RuneEffectDuration, () =>
				{
					if (HideRunes)
					{
						_alphaManager.Hide(GlyphImages[_currentGlyphName], RuneEffectDuration);
					}
					OnComplete();
				}));
            }

            // When failure is allowed, a drawing that matches another glyph better than 0.8 counts
            // as drawing the wrong rune: OnFailed, not just OnMistake.
            if (CanFail && !isOk)
            {
                Dictionary<string, float> compareResults = new Dictionary<string, float>();
                foreach (var g in Glyphs)
                {
                    var name = g.Key;
                    var glyph = g.Value;
                    if (name == _currentGlyphName)
                    {
                        continue;
                    }
                    glyph.Rasterize();
                    var comparison = glyph.Compare(_userGlyph);
                    compareResults.Add(name, comparison);
                }
                // The seed entry with a null key and a score of 0 loses to any positive score. On
                // a tie, the later entry wins because the comparison is strict.
                var max = compareResults.Aggregate(new KeyValuePair<string, float>(null, 0f), (l, r) => l.Value > r.Value ? l : r);
                if (max.Value > 0.8f)
                {
                    isOk = true;
                    DrawPointer.ClearDraw(Color.red, 1f);
					// The wrong rune's image appears over a fixed 1 second and is hidden at once
					// after RuneEffectDuration, regardless of HideRunes. isOk is set so that the
					// OnMistake path is skipped.
					_alphaManager.Show(GlyphImages[max.Key], 1f, 1f);
					StartCoroutine(DelayCoroutine(RuneEffectDuration, () =>
					{
						_alphaManager.Hide(GlyphImages[max.Key], 0.0f);
						OnFailed();
					}));
                }
            }

            if (!isOk)
            {
                DrawPointer.ClearDraw(Color.red, RuneEffectDuration);
                StartCoroutine(DelayCoroutine(RuneEffectDuration, OnMistake));
            }
        }

        private Vector2 MousePosition
        {
            get
            {
                // This is a world-space offset from the canvas position, so the canvas's rotation
                // and scale are not applied.
                return (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition) - (Vector2)transform.position;
            }
        }

        private Vector2 GlyphMousePosition
        {
            get
            {
                // Moves the origin to the top-left with y pointing down. For example, with
                // TextureSize 10, the local point (0,0) maps to (5,5) and (-5,5) maps to (0,0).
                return new Vector2(MousePosition.x + TextureSize / 2, TextureSize / 2 - MousePosition.y);
            }
        }

        #endregion

        private void OnDrawGizmosSelected()
        {
            // Glyphs are drawn in canvas-local space using only position and rotation. The matrix
            // is reset afterwards so that other gizmos are unaffected.
            Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);


            if (CurrentGlyph != null)
            {
                Gizmos.color = Color.red;
                DrawGizmoGlyph(CurrentGlyph);
            }
            if (_userGlyph != null)
            {
                Gizmos.color = Color.green;
                DrawGizmoGlyph(_userGlyph);
            }

            Gizmos.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
        }

        private void DrawGizmoGlyph(Glyph glyph)
        {
            for (int fig = 0; fig < glyph.Figures; fig++)
            {

                var list = new List<Vector2>(glyph.GetPoints(glyph.TextureSize / TextureSize, fig));
                // A figure with fewer than two points has no segment to draw.
                if (list.Count < 2)
                {
                    continue;
                }
                var v1 = list[0];
                list.RemoveAt(0);
                foreach (var v2 in list)
                {
                    Gizmos.DrawLine(new Vector2(v1.x - TextureSize / 2, TextureSize / 2 - v1.y),
                        new Vector2(v2.x - TextureSize / 2, TextureSize / 2 - v2.y));
                    v1 = v2;
                }
            }
        }
    }
}
