/*
 * Wraps a mascot action (wait, fade in, fade out, move) as a bool enumerator that the caller
 * advances by calling Update each frame. Each routine yields false while it runs and true once it
 * is done, and Update sets Ended on the first true. ForcedEnd sets a flag that every routine's
 * loop checks, then steps the enumerator until it yields true, so the action jumps straight to its
 * final state. Blocks only records the value given to the factory.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Fungus;

public class MascotTask {
  public bool Ended { get; private set; }
  public bool Blocks { get; private set; }

  bool _forcedEnd = false;

  IEnumerator<bool> _coroutine;

  public MascotTask() {
  }

  public void ForcedEnd() {
    _forcedEnd = true;
    // Current is false before the first MoveNext, so this also works on a task that was never
    // updated; it does not set Ended.
    while (!_coroutine.Current) {
      _coroutine.MoveNext();
    }
  }

  public void Update() {
    _coroutine.MoveNext();
    if (_coroutine.Current) {
      Ended = true;
    }
  }

  void SetCoroutine(IEnumerable<bool> routine, bool blocks) {
    Blocks = blocks;
    _coroutine = routine.GetEnumerator();
  }

  /// <summary>
  /// The callback runs once, either after the time passes or as soon as the task is forced to end.
  /// </summary>
  static IEnumerable<bool> WaitRoutine(MascotTask task, float time, Action callback) {
    var startTime = Time.realtimeSinceStartup;

    while (!task._forcedEnd && Time.realtimeSinceStartup < startTime + time) {
      yield return false;
    }

    if (callback != null) {
      callback();
    }


    yield return true;
  }

  public static MascotTask Wait(float time, Action callback) {
    var task = new MascotTask();
    task.SetCoroutine(WaitRoutine(task, time, callback), true);
    return task;
  }

  /// <summary>
  /// With no current pose nothing fades, and the task ends on its first step.
  /// </summary>
  static IEnumerable<bool> HideRoutine(MascotTask task, Mascot mascot, float from, MascotPose pose, float duration) {
    if (mascot.CurrentPose != null) {
      var time = Time.realtimeSinceStartup;

      while (!task._forcedEnd && Time.realtimeSinceStartup < time + duration) {
        pose.AlphaMaster = Mathf.Lerp(from, 0, (Time.realtimeSinceStartup - time) / duration);
        yield return false;
      }

      pose.AlphaMaster = 0;
      pose.gameObject.SetActive(false);
      mascot.SetCurrentPose(null);
    }

    yield return true;
  }

  /// <summary>
  /// The starting alpha and the pose are read when the task is created, not when it first runs.
  /// </summary>
  public static MascotTask Hide(Mascot mascot, float duration, bool blocks) {
    var task = new MascotTask();
    task.SetCoroutine(
          HideRoutine(task, mascot, mascot.CurrentPose != null ? mascot.CurrentPose.AlphaMaster : 0, mascot.CurrentPose, duration)
      , blocks);
    return task;
  }


  static IEnumerable<bool> ShowRoutine(MascotTask task, Mascot mascot, float from, MascotPose pose, FacingDirection facing, float duration) {
    var time = Time.realtimeSinceStartup;

    pose.gameObject.SetActive(true);
    mascot.SetCurrentPose(pose);
    mascot.SetFacing(facing);

    while (!task._forcedEnd && Time.realtimeSinceStartup < time + duration) {
      pose.AlphaMaster = Mathf.Lerp(from, 1f, (Time.realtimeSinceStartup - time) / duration);
      yield return false;
    }

    // The final state is applied again after the loop, so a forced end still leaves the pose fully
    // shown, active and facing the right way.
    pose.AlphaMaster = 1;
    pose.gameObject.SetActive(true);
    mascot.SetCurrentPose(pose);
    mascot.SetFacing(facing);
    yield return true;
  }

  public static MascotTask Show(Mascot mascot, MascotPose pose, FacingDirection facing, float duration, bool blocks) {
    var task = new MascotTask();
    task.SetCoroutine(
          ShowRoutine(task, mascot, pose.AlphaMaster, pose, facing, duration)
      , blocks);
    return task;
  }

  static IEnumerable<bool> MoveRoutine(MascotTask task, Transform transform, Transform to, Vector3 mark, float duration) {
    var time = Time.realtimeSinceStartup;
    
    var fromScale = transform.localScale;
    // The start is the world-space offset from the target; it eases towards the negated height
    // mark and is written as localPosition, while scale eases to one.
    var fromPosition = transform.position - to.position;

    while (!task._forcedEnd && Time.realtimeSinceStartup < time + duration) {
      transform.localScale = Vector3.Lerp(fromScale, Vector3.one, (Time.realtimeSinceStartup - time) / duration);
      transform.localPosition = Vector3.Lerp(fromPosition, -mark, (Time.realtimeSinceStartup - time) / duration);
      yield return false;
    }

    transform.localScale = Vector3.one;
    transform.localPosition = -mark;

    yield return true;
  }

  public static MascotTask Move(Mascot mascot, Transform to, MascotHeightMark mark, float duration, bool blocks) {
    var task = new MascotTask();
    task.SetCoroutine(
          MoveRoutine(task, mascot.GetComponent<Transform>(), to, mascot.GetMark(mark), duration)
      , blocks);
    return task;
  }

}
