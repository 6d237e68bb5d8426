/*
 * Scene slot that holds at most one mascot in CurrentMascot. Show turns the required transition
 * into ShowAct flags and queues matching MascotTask entries on the incoming mascot and on any
 * occupant. The transition can fade out the occupant, fade out or move the incoming mascot,
 * teleport it and fade it in. Hide fades a mascot out, moves it to this slot and leaves the slot
 * empty. The slot's own child objects are switched on or off to follow whether it is occupied, and
 * enabled locations are listed in the static Locations registry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fungus
{
    [ExecuteInEditMode]
    public class MascotLocation : MonoBehaviour
    {
        [HideInInspector]
        public static List<MascotLocation> Locations = new List<MascotLocation>();

        public Mascot CurrentMascot;
        public MascotHeightMark Mark = MascotHeightMark.Middle;

        private List<GameObject> _children = new List<GameObject>();
        
        /// <summary>
        /// Records the direct children and activates them only if a mascot was assigned in the
        /// scene. EnableChildren later toggles exactly this list.
        /// </summary>
        protected void Start()
        {
            foreach (Transform child in transform)
            {
                if (child.parent == transform)
                {
                    _children.Add(child.gameObject);
                    child.gameObject.SetActive(CurrentMascot != null);
                }
            }
        }

        protected virtual void OnEnable()
        {
            if (!Locations.Contains(this))
                Locations.Add(this);
        }

        protected virtual void OnDisable()
        {
            Locations.Remove(this);
        }

        /// <summary>
        /// Steps of a show transition, combined as bit flags. M1 is the incoming mascot, M2 the
        /// occupant or the incoming mascot's new appearance, and T2 this location.
        /// </summary>
        [Flags]
        enum ShowAct : int
        {
            None = 0,
            FadeOutM2 = 1,
            FadeOutM1 = 2,
            MoveToT2 = 4,
            Wait = 8,
            PortToT2 = 16,
            FadeInM2 = 32,
        }

        /// <summary>
        /// True only when every bit of b is set in a.
        /// </summary>
        bool HaveFlag(ShowAct a, ShowAct b)
        {
            return (a & b) == b;
        }

        /// <summary>
        /// Pending tasks on both the incoming mascot and the occupant are force-ended first, so old
        /// animations never interleave with new ones. Three cases finish at once and run the
        /// callback: no mascot; no current pose and no requested pose; or the mascot is already
        /// here in the same pose and facing.
        /// </summary>
        public void Show(ShowMascotOptions options, Action callback)
        {
            if (options.Mascot != null)
            {
                options.Mascot.ForceEndTasks();
            }
            
            if (CurrentMascot != null)
            {
                CurrentMascot.ForceEndTasks();
            }
          
            if (options.Mascot == null)
            {
                callback(); return;
            }
            if (options.Mascot.CurrentPose == null && options.Pose == null)
            {
                callback(); return;
            }
            if (options.Mascot.CurrentLocation == this &&
                    options.Mascot.CurrentPose == options.Pose &&
                    options.Mascot.CurrentFacing == options.Facing)
            {
                callback(); return;
            }

            MascotHeightMark mark = options.Mark == MascotHeightMark.Default ? this.Mark : options.Mark;

            ShowAct act = ShowAct.None;

            MascotLocation previousLocation = options.Mascot.CurrentLocation;
            MascotPose previousPose = options.Mascot.CurrentPose;

            // Travel only makes sense from another location, so Move is ignored when the mascot
            // has no location or is already here.
            var move = options.Move;
            if (previousLocation == null || previousLocation == this) move = false;

            // Example: mascot A is in pose P at L1 and is shown at this occupied slot in pose Q
            // without Move. That gives FadeOutM2, FadeOutM1, Wait, PortToT2 and FadeInM2. With
            // Move and the same pose P, only MoveToT2 is set, plus FadeOutM2 if the slot is
            // occupied.
            if (CurrentMascot != null && CurrentMascot != options.Mascot)
                act |= ShowAct.FadeOutM2;
            if (previousPose != null)
            {
                if (previousPose != options.Pose ||
                    !move)
                    act |= ShowAct.FadeOutM1;
            }

            if (previousLocation != null && previousLocation != this && move)
                act |= ShowAct.MoveToT2;
            if (!move && previousLocation != this)
            {
                if (previousPose != null || CurrentMascot != null)
                    act |= ShowAct.Wait;
               
            }
            if (!move && previousLocation != this)
                act |= ShowAct.PortToT2;
            if (!move || previousPose != options.Pose)
                act |= ShowAct.FadeInM2;

            // When there is a wait, the fade duration is split between fading out and fading in,
            // so the whole change keeps its length. For example, 1 s becomes 0.5 s out and 0.5 s
            // in.
            float fade = HaveFlag(act, ShowAct.Wait) ? options.FadeDuration/2 : options.FadeDuration;

            // The old slot must be emptied before SetParent, because CurrentLocation is read from
            // the parent and would already point here afterwards.
            if (previousLocation != null && previousLocation != this)
            {
                options.Mascot.CurrentLocation.CurrentMascot = null;
                options.Mascot.CurrentLocation.EnableChildren(false);
            }

            options.Mascot.transform.SetParent(transform);
            
            // Tasks are added in the order they should run on each mascot: move, hide, teleport,
            // then show.
            if (HaveFlag(act, ShowAct.MoveToT2))
            {
                options.Mascot.AddTask(MascotTask.Move(options.Mascot, transform, mark, options.MoveDuration, false));
            }
            if (HaveFlag(act, ShowAct.FadeOutM2))
            {
                // The outgoing occupant has no target pose any more, so its saved state records
                // none.
                CurrentMascot.InstantPose = null;
                CurrentMascot.AddTask(MascotTask.Hide(CurrentMascot, fade, HaveFlag(act, ShowAct.Wait)));
            }
            if (HaveFlag(act, ShowAct.FadeOutM1))
            {
                options.Mascot.AddTask(MascotTask.Hide(options.Mascot, fade, HaveFlag(act, ShowAct.Wait)));
            }
            if (HaveFlag(act, ShowAct.PortToT2))
            {
                options.Mascot.AddTask(MascotTask.Move(options.Mascot, transform, mark, 0, true));
            }
            if (HaveFlag(act, ShowAct.FadeInM2))
            {
                options.Mascot.AddTask(MascotTask.Show(options.Mascot, options.Pose, options.Facing, fade, true));
            }

            // The slot and the target pose are updated at once, before any animation runs, so
            // saved state reflects where the mascot is going.
            CurrentMascot = options.Mascot;
            options.Mascot.InstantPose = options.Pose;
            
            EnableChildren(true);

            // The zero-length wait task is queued behind this mascot's other tasks, and it runs
            // the callback.
            if (options.WaitUntilFinished)
            {
                options.Mascot.AddTask(MascotTask.Wait(0.0f, callback));
            }

            else
            {
                callback();
            }
        }
        /// <summary>
        /// options.Mascot must be set, since it is used without a check. The mascot fades out and
        /// moves to this slot's mark, instantly unless Move is set. When waiting, the callback
        /// comes after the longer of the two durations, for example max(0.5, 2) = 2 s.
        /// </summary>
        public void Hide(ShowMascotOptions options, Action callback)
        {
            options.Mascot.ForceEndTasks();
            MascotHeightMark mark = options.Mark == MascotHeightMark.Default ? this.Mark : options.Mark;
            options.Mascot.transform.SetParent(transform);
            options.Mascot.AddTask(MascotTask.Hide(options.Mascot, options.FadeDuration, false));
            options.Mascot.AddTask(MascotTask.Move(options.Mascot, transform, mark, options.Move ? options.MoveDuration : 0, false));
            CurrentMascot = null;
            options.Mascot.InstantPose = null;
            EnableChildren(false);
            if (options.WaitUntilFinished)
            {
                options.Mascot.AddTask(MascotTask.Wait(Mathf.Max(options.FadeDuration, options.MoveDuration), callback));
            }
            else
            {
                callback();
            }
        }

        public void EnableChildren(bool value)
        {
            foreach (var child in _children)
            {
                child.SetActive(value);
            }
        }
    }
}
