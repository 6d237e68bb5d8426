using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Fades the object's CanvasGroup in or out over Duration seconds, then calls back.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class CanvasAlphaShow : MonoBehaviour
{
    public enum AlphaAction
    {
        Show,
        Hide
    }

    public float Duration = 0.5f;

    /// <summary>
    /// Show fades to alpha 1, Hide to 0, from the current alpha; a new call stops the running fade.
    /// </summary>
    public void StartAlphaProcedure(AlphaAction action, Action<CanvasAlphaShow> done)
    {
        StopAllCoroutines();
        StartCoroutine(AlphaProcedure(action == AlphaAction.Show ? 1f : 0f, done));
    }

    IEnumerator AlphaProcedure(float target, Action<CanvasAlphaShow> done)
    {
        var group = GetComponent<CanvasGroup>();
        var from = group.alpha;
        for (var time = 0f; time < Duration; time += Time.deltaTime)
        {
            group.alpha = Mathf.Lerp(from, target, time / Duration);
            yield return null;
        }
        group.alpha = target;

        if (done != null)
            done(this);
    }
}
