/*
 * Shows and hides a gun driven by an Animator. Show activates the gun and fires "pullout". Hide
 * fires "remove" and polls each frame until layer 0 plays the "gun_hided" clip, then deactivates
 * the gun. Both calls stop any pending polling coroutine, so a Show made during a hide is not
 * undone later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RevolverEffect : MonoBehaviour {


    public Animator GunAnimator;
    public GameObject Gun;

    private Transform _effectLocation;

    private Coroutine _waitRoutine;

	/// <summary>
	/// The EffectLocation lookup is only used as a guard: Show and Hide do nothing if it was not
	/// found.
	/// </summary>
	protected void Awake () {
        _effectLocation = Camera.main.transform.Find("EffectLocation");
        Gun.SetActive(false);
	}
	
	public void Show()
    {
        if (Gun == null || GunAnimator == null || _effectLocation == null) return;

        if (_waitRoutine != null)
        {
            StopCoroutine(_waitRoutine);
            _waitRoutine = null;
        }

        Gun.SetActive(true);
        GunAnimator.SetTrigger("pullout");
    }

    public void Hide()
    {
        if (Gun == null || GunAnimator == null || _effectLocation == null) return;

        if (_waitRoutine != null)
        {
            StopCoroutine(_waitRoutine);
            _waitRoutine = null;
        }

        GunAnimator.SetTrigger("remove");


        _waitRoutine = StartCoroutine(WaitAnimationRoutine());
    }

    /// <summary>
    /// Reads the first clip on layer 0 each frame, so that layer must have a clip playing while
    /// this waits.
    /// </summary>
    IEnumerator WaitAnimationRoutine()
    {
        while (GunAnimator.GetCurrentAnimatorClipInfo(0)[0].clip.name != "gun_hided")
        {
            yield return null;
        }
        Gun.SetActive(false);
    }
}
