/*
 * Copies the inspector slider AlphaProperty onto the inherited Alpha, at Awake and whenever the
 * slider value changes.
 */
using UnityEngine;

namespace Fungus
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class PropertyAlphaModifier : AlphaModifier
    {
        private float _previousAlphaProperty;

        [Range(0f, 1f)]
        public float AlphaProperty;

        protected override void Awake()
        {
            base.Awake();
            _previousAlphaProperty = AlphaProperty;
            Alpha = AlphaProperty;
        }

        /// <summary>
        /// Alpha is only written on change, so alpha set elsewhere is not overwritten every frame.
        /// </summary>
        private void Update()
        {
            if (AlphaProperty != _previousAlphaProperty)
            {
                Alpha = AlphaProperty;
                _previousAlphaProperty = AlphaProperty;
            }
        }

    }

}
