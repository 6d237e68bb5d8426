using System;
using System.Collections;
using UnityEngine;

namespace Fungus
{
    /// <summary>
    /// A sprite effect that fades in to the option's alpha and out to nothing.
    /// </summary>
    public class Effect : AlphaModifier
    {
        private AlphaManager _alphaManager;

        protected override void Awake()
        {
            _alphaManager = new AlphaManager(this);
            base.Awake();
        }

        public void Show(EffectOption option, Action callback)
        {
            _alphaManager.Show(this, option.FadeDuration, option.Alpha);
            RunCallback(option, callback);
        }

        public void Hide(EffectOption option, Action callback)
        {
            _alphaManager.Hide(this, option.FadeDuration);
            RunCallback(option, callback);
        }

        /// <summary>
        /// Runs the callback after the fade when WaitUntilFinished is set, otherwise at once.
        /// </summary>
        private void RunCallback(EffectOption option, Action callback)
        {
            if (option.WaitUntilFinished)
            {
                StartCoroutine(WaitRoutine(option.FadeDuration, callback));
            }
            else if (callback != null)
            {
                callback();
            }
        }

        private IEnumerator WaitRoutine(float time, Action callback)
        {
            yield return new WaitForSeconds(time);
            if (callback != null) callback();
        }
    }
}
