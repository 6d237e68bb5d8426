/*
 * A saveable overlay of clickable parts that becomes inactive as soon as it is registered. On each
 * left click, Update hit-tests the mouse point. A hit on a listed collider that has an
 * InteractiveOverlayClickablePart is passed to that part, which may deactivate the overlay through
 * a callback. Any other click starts a two-second blink of the hint arrows, and a click during a
 * blink stops it. The saved state holds the overlay's active flag and each collider's active flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using PNetJson;


namespace Fungus
{

    [AddComponentMenu("Saveable/Interactive Overlay")]
    public class InteractiveOverlay : SaveableObject, IHasState
    {
        [Serializable]
        public class ColliderData
        {
            public Collider2D Collider;
            public SpriteRenderer SpriteArrow;
        }

        [SerializeField]
        private View _targetView;
        [SerializeField]
        private bool _deactivateAfterCollide = true;
        [SerializeField]
        private ColliderData[] _colliders;

        protected override void RegisterStateObject()
        {
            base.RegisterStateObject();
            // The overlay stays hidden until something activates it or SetState restores it as
            // active.
            gameObject.SetActive(false);
        }

        private bool _blinking;
        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                var p = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // A raycast with a zero direction hits only colliders at the clicked point.
                var raycastHit = Physics2D.Raycast(p, Vector2.zero);
                var clicked = false;
                if (raycastHit && raycastHit.collider != null)
                {
                    foreach (var c in _colliders)
                    {
                        if (raycastHit.collider == c.Collider)
                        {
                            var component = raycastHit.collider.GetComponent<InteractiveOverlayClickablePart>();
                            if (component != null)
                            {
                                clicked =
                                    component.PointerClick(
                                        () =>
                                        {
                                            // This callback lets the part close the overlay only
                                            // when its click succeeds.
                                            if (_deactivateAfterCollide)
                                            {
                                                gameObject.SetActive(false);
                                            }
                                        });

                                break;
                            }
                        }
                    }
                }
                // A click is counted as missed when it is not handled by a part. A miss while a
                // blink runs also falls to the else branch, which hides the arrows and clears
                // _blinking, and this cuts the running blink short.
                if (!clicked && !_blinking)
                {
                    StartCoroutine(BlinkArrows());
                }
                else
                {
                    ShowArrows(false);
                    _blinking = false;
                }
            }
        }

        /// <summary>
        /// Fades the arrows in and out twice over 0.5 s each, on unscaled time. Every stage checks
        /// _blinking, so clearing the flag ends the sequence at the next frame.
        /// </summary>
        private IEnumerator BlinkArrows()
        {
            _blinking = true;
            if (_blinking) foreach (var v in MoveAlpha(0, 1, 0.5f)) { yield return null; }
            if (_blinking) foreach (var v in MoveAlpha(1, 0, 0.5f)) { yield return null; }
            if (_blinking) foreach (var v in MoveAlpha(0, 1, 0.5f)) { yield return null; }
            if (_blinking) foreach (var v in MoveAlpha(1, 0, 0.5f)) { yield return null; }
            ShowArrows(false);
            _blinking = false;
        }

        public void ShowArrows(bool show)
        {
            foreach (var c in _colliders)
            {
                if (c.SpriteArrow != null)
                {
                    c.SpriteArrow.color = new Color(1, 1, 1, show ? 1 : 0);
                }
            }
        }

        private IEnumerable<object> MoveAlpha(float from, float to, float duration)
        {
            var time = Time.realtimeSinceStartup;

            // Each frame sets the alpha by elapsed fraction. For example, 0.25 s into a 0 to 1
            // fade gives an alpha of 0.5.
            while (_blinking && Time.realtimeSinceStartup < time + duration)
            {
                var alpha = Mathf.Lerp(from, to, (Time.realtimeSinceStartup - time) / duration);
                foreach (var c in _colliders)
                {
                    if (c.SpriteArrow != null)
                    {
                        c.SpriteArrow.color = new Color(1, 1, 1, alpha);
                    }
                }
                yield return null;
            }
        }

        public override JSONValue GetState()
        {
            // Collider flags are stored in _colliders order, so reordering that array changes how
            // saved data maps back.
            return new JSONObject(
                new JOPair("active", gameObject.activeSelf),
                new JOPair("colliders", new JSONArray(_colliders.Select(c => new JSONValue(c.Collider.gameObject.activeSelf)))));
        }

        public override void SetState(JSONValue state)
        {
            gameObject.SetActive(state["active"]);
            var array = state["colliders"].Array;
            // Restores flags by index. The saved array must not be longer than _colliders.
            for (int i = 0; i < array.Length; i++)
            {
                _colliders[i].Collider.gameObject.SetActive(array[i]);
            }
        }
    }
}
