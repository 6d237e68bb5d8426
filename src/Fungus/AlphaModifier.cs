using UnityEngine;

namespace Fungus
{
    /// <summary>
    /// Drives the alpha of the object's SpriteRenderer as Alpha times AlphaMaster, so a fade
    /// (AlphaMaster) keeps the sprite's own transparency (Alpha).
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class AlphaModifier : MonoBehaviour, IAlphaModified
    {
        [SerializeField]
        private float _alpha = 1f;
        [SerializeField]
        private float _alphaMaster = 1f;

        private SpriteRenderer _renderer;

        public float Alpha
        {
            get { return _alpha; }
            set
            {
                _alpha = value;
                Apply();
            }
        }

        public float AlphaMaster
        {
            get { return _alphaMaster; }
            set
            {
                _alphaMaster = value;
                Apply();
            }
        }

        protected virtual void Awake()
        {
            Apply();
        }

        /// <summary>
        /// The renderer is looked up on first use, since a fade may be set before Awake runs.
        /// </summary>
        private void Apply()
        {
            if (_renderer == null)
            {
                _renderer = GetComponent<SpriteRenderer>();
            }
            var color = _renderer.color;
            color.a = _alpha * _alphaMaster;
            _renderer.color = color;
        }
    }
}
