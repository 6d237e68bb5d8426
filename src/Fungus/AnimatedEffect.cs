using System;
using System.Collections;
using UnityEngine;

namespace Fungus
{
    /// <summary>
    /// An Effect whose Animator plays once: it fades in, plays its state from the start and fades
    /// out when the state ends.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class AnimatedEffect : Effect
    {
        public void PlayEffect(EffectOption option, Action callback)
        {
            gameObject.SetActive(true);
            var animator = GetComponent<Animator>();
            animator.speed = option.Speed;
            animator.Play(animator.GetCurrentAnimatorStateInfo(0).fullPathHash, 0, 0f);
            Show(new EffectOption() { Alpha = option.Alpha, FadeDuration = option.FadeDuration }, null);
            StartCoroutine(PlayRoutine(animator, option, option.WaitUntilFinished ? callback : null));
            if (!option.WaitUntilFinished && callback != null)
            {
                callback();
            }
        }

        private IEnumerator PlayRoutine(Animator animator, EffectOption option, Action callback)
        {
            while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                yield return null;
            }
            Hide(option, callback);
        }
    }
}
