/*
 * Fades an IAlphaModified's master alpha in or out with coroutines run on the owning
 * MonoBehaviour. The fades are timed by real time, so the time scale does not slow them. Show and
 * Hide each store a stop action that halts their coroutine and snaps alpha to that fade's target.
 * A new fade calls these actions first so fades do not overlap, and Finish calls both to end any
 * fade at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Fungus {
  public class AlphaManager {
    Coroutine _hideRoutine;
    Coroutine _showRoutine;
    MonoBehaviour _owner;
    /// <summary>
    /// These do nothing until Show or Hide replaces them, so calling them before any fade is
    /// harmless.
    /// </summary>
    System.Action StopHideRoutine = () => { };
    System.Action StopShowRoutine = () => { };
    
    public AlphaManager(MonoBehaviour owner) {
      _owner = owner;
    }

    public void Show(IAlphaModified alphaModified, float duration, float maxAlpha = 1f) {
      if (alphaModified == null) {
        return;
      }

      StopHideRoutine();
      StopShowRoutine();

      StopShowRoutine = () => {
        if (_showRoutine != null) {
          _owner.StopCoroutine(_showRoutine);
          _showRoutine = null;
          alphaModified.AlphaMaster = maxAlpha;
        }
      };

      _showRoutine = _owner.StartCoroutine(AlphaTo(0, maxAlpha, alphaModified, duration, true));
    }

    public void Hide(IAlphaModified alphaModified, float duration) {
      if (alphaModified == null) {
        return;
      }
      
      // Stopping a running show snaps alpha to its maximum, so the hide then fades from full alpha
      // rather than from the mid-fade value.
      StopShowRoutine();
      
      StopHideRoutine = () => {
        if (_hideRoutine != null) {
          _owner.StopCoroutine(_hideRoutine);
          _hideRoutine = null;
          alphaModified.AlphaMaster = 0;
        }
      };

      _hideRoutine = _owner.StartCoroutine(AlphaTo(alphaModified.AlphaMaster, 0, alphaModified, duration, false));
    }

    public void Finish() {
      StopHideRoutine();
      StopShowRoutine();
    }

    IEnumerator AlphaTo(float from, float to, IAlphaModified alphaModified, float duration, bool showRoutine) {
      var time = Time.realtimeSinceStartup;

      while (Time.realtimeSinceStartup < time + duration) {
        alphaModified.AlphaMaster = Mathf.Lerp(from, to, (Time.realtimeSinceStartup - time) / duration);
        yield return null;
      }

      alphaModified.AlphaMaster = to;

      if (showRoutine) {
        StopShowRoutine();
      }
      else {
        StopHideRoutine();
      }
    }
  }
}
