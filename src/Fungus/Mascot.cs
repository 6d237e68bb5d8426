/*
 * Drives a sprite character made of several pose child objects, and keeps a static list of enabled
 * instances. MascotLocation.Show and Hide queue MascotTask entries through AddTask, and Update
 * runs them in order each frame; a blocking task holds back every task after it. The mascot's
 * location is simply its parent's MascotLocation, so reparenting the mascot moves it to another
 * slot. GetState saves the pose and location by name, and SetState restores them by calling that
 * location's Show with zero durations.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PNetJson;

namespace Fungus
{
    [ExecuteInEditMode]
    public class Mascot : TransformSaveableState
    {
        /// <summary>
        /// Shared registry of mascots: OnEnable adds this instance once, even if it is enabled
        /// again, and OnDisable removes it.
        /// </summary>
        [HideInInspector]
        public static List<Mascot> Mascots = new List<Mascot>();
        [SerializeField]
        public List<MascotPose> Poses= new List<MascotPose>();
        [SerializeField]
        public MascotPose CurrentPose { get; private set; }
        /// <summary>
        /// Read from the parent each time, so it is null when the mascot has no parent or the
        /// parent has no MascotLocation component.
        /// </summary>
        public MascotLocation CurrentLocation
        {
            get
            {
                return transform.parent != null? transform.parent.GetComponent<MascotLocation>() : null;
            }
        }
        /// <summary>
        /// A pose with negative X scale is mirrored, so its authored facing is reported swapped.
        /// For example, a pose authored Right with scale (-1,1,1) reports Left. Any mirrored pose
        /// not authored Right reports Right, and None stays None.
        /// </summary>
        public FacingDirection CurrentFacing
        {
            get
            {
                if (CurrentPose == null) return FacingDirection.None;
                if (CurrentPose.facing == FacingDirection.None) return FacingDirection.None;
                if (CurrentPose.transform.localScale.x >= 0)
                {
                    return CurrentPose.facing;
                }
                else
                {
                    if (CurrentPose.facing == FacingDirection.Right) return FacingDirection.Left;
                    else return FacingDirection.Right;
                }
            }
        }
            
        /// <summary>
        /// The pose this mascot is meant to end in, set as soon as a show or hide is issued and
        /// before its fade tasks finish. GetState saves this value rather than CurrentPose.
        /// </summary>
        public MascotPose InstantPose { get; internal set; }

        private List<MascotTask> _tasks = new List<MascotTask>();
        private Coroutine _hideRoutine;
        private Coroutine _showRoutine;
        private Coroutine _moveRoutine;

        /// <summary>
        /// Vertical offsets in local units; GetMark returns them and DrawGizmos draws them as blue
        /// lines.
        /// </summary>
        public float BottomMark;
        public float CenterMark;

        protected virtual void OnEnable()
        {
            if (!Mascots.Contains(this))
                Mascots.Add(this);
        }

        protected virtual void OnDisable()
        {
            Mascots.Remove(this);
        }

        /// <summary>
        /// Every pose starts fully transparent and inactive, so a pose only appears once a show
        /// task fades it in.
        /// </summary>
        private void Awake()
        {
            foreach (var p in Poses)
            {
                p.AlphaMaster = 0;
                p.gameObject.SetActive(false);
            }
        }
       
        /// <summary>
        /// Only runs in play mode, although the class also runs in the editor. Unfinished tasks are
        /// updated in list order, and a task with Blocks set stops the loop. For example, with
        /// [Hide(blocking), Show], Show waits until Hide has ended and been removed. Finished tasks
        /// are removed after the loop, because the list cannot change while it is being enumerated.
        /// </summary>
        private void Update()
        {
            if (Application.isPlaying && _tasks.Count > 0)
            {
                var completed = new List<MascotTask>();
                foreach (var task in _tasks)
                {
                    if (!task.Ended) task.Update();
                    if (task.Ended)
                    {
                        completed.Add(task);
                    }

                    if (task.Blocks) break;
                }

                foreach (var task in completed)
                {
                    _tasks.Remove(task);
                }
            }
        }

        public void AddTask(MascotTask task)
        {
            _tasks.Add(task);
        }

        /// <summary>
        /// Calls ForcedEnd on every pending task and then empties the queue, so newly queued tasks
        /// never run alongside stale ones.
        /// </summary>
        public void ForceEndTasks()
        {
            foreach (var mascotTask in _tasks)
            {
                mascotTask.ForcedEnd();
            }

            _tasks.Clear();
        }

        public void SetCurrentPose(MascotPose pose)
        {
            CurrentPose = pose;
        }

        /// <summary>
        /// CurrentPose is read without a null check, so a pose must be set first. The pose is
        /// mirrored only when both directions are known and differ. For example, a pose authored
        /// Right asked to face Left gets scale (-1,1,1); every other case resets the scale to one.
        /// </summary>
        public void SetFacing(FacingDirection facing)
        {
            if (CurrentPose.facing == FacingDirection.None
                || facing == FacingDirection.None
                || CurrentPose.facing == facing)
            {
                CurrentPose.transform.localScale = Vector3.one;
            }
            else
            {
                CurrentPose.transform.localScale = new Vector3(-1, 1, 1);
            }
        }

        Vector3 AddMark(Vector3 vector, MascotHeightMark mark)
        {
            return vector - new Vector3(0, mark == MascotHeightMark.Bottom ? BottomMark : CenterMark, 0);
        }

        /// <summary>
        /// Returns BottomMark for Bottom and CenterMark for any other mark, including Middle and
        /// Default.
        /// </summary>
        public Vector3 GetMark(MascotHeightMark mark)
        {
            return new Vector3(0, mark == MascotHeightMark.Bottom ? BottomMark : CenterMark, 0);
        }

        /// <summary>
        /// First draws the box that covers all pose sprite bounds, so each pose needs a
        /// SpriteRenderer. It then draws a cross and a circle at the mascot's position, sized from
        /// that box's width and height. Last come the blue mark lines, drawn relative to that
        /// position. The gizmo matrix is reset to identity at the end, so later gizmo drawing is
        /// not offset.
        /// </summary>
        public void DrawGizmos()
        {
            Gizmos.color = Color.green;

            float Top = float.MinValue;
            float Bottom = float.MaxValue;
            float Left = float.MaxValue;
            float Right = float.MinValue;
            foreach (var pose in Poses)
            {
                var bounds = pose.GetComponent<SpriteRenderer>().bounds;
                Top = Mathf.Max(Top, bounds.max.y);
                Bottom = Mathf.Min(Bottom, bounds.min.y);
                Left = Mathf.Min(Left, bounds.min.x);
                Right = Mathf.Max(Right, bounds.max.x);
            }
            float Width = Right - Left;
            float Height = Top - Bottom;
            Gizmos.matrix = Matrix4x4.TRS(new Vector2( Left + Width / 2, Bottom + Height / 2), Quaternion.identity, Vector3.one);

            Gizmos.DrawWireCube(Vector3.zero, new Vector2(Width, Height));

            Gizmos.matrix = Matrix4x4.TRS(transform.position, Quaternion.identity, Vector3.one);
            Gizmos.DrawLine(new Vector2(-Width / 10, 0), new Vector2(Width / 10, 0));
            Gizmos.DrawLine(new Vector2(0,-Height/10), new Vector2(0, Height / 10));

            Gizmos.DrawWireSphere(Vector2.zero, Width / 20);

            Gizmos.color = Color.blue;
            Gizmos.DrawLine(new Vector2(-Width / 1.5f, BottomMark), new Vector2(Width / 1.5f, BottomMark));
            Gizmos.DrawLine(new Vector2(-Width / 1.5f, CenterMark), new Vector2(Width / 1.5f, CenterMark));

            Gizmos.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
        }

        /// <summary>
        /// An empty string stands for no pose or no location, and SetState treats it that way.
        /// </summary>
        public override JSONValue GetState()
        {
            var state = base.GetState();
            state.Obj.Add("pose", InstantPose== null ? string.Empty : InstantPose.name);
            state.Obj.Add("location", CurrentLocation == null ? string.Empty : CurrentLocation.name);
            return state;
        }

        /// <summary>
        /// If either name is empty, nothing is restored, not even the base transform state.
        /// Otherwise the code finds the scene location with the saved name, then the pose with the
        /// saved name. It shows them instantly, and the base state is applied in the callback,
        /// after Show has reparented the mascot and queued its tasks.
        /// </summary>
        public override void SetState(JSONValue state)
        {
            if ((string) state["location"] == string.Empty || (string) state["pose"] == string.Empty) return;
            foreach (var l in UnityExtensions.GetAllObjectsOfTypeInCurrentScene<MascotLocation>())
            {
                if (l.name == (string) state["location"])
                {
                    foreach (var p in Poses)
                    {
                        if (p.name == (string)state["pose"])
                        {
                            l.Show(new ShowMascotOptions()
                                {
                                    FadeDuration = 0,
                                    Mascot = this,
                                    Pose = p,
                                    MoveDuration = 0,
                                    UseDefaultSettings = false,
                                    WaitUntilFinished = false
                                }, () => base.SetState(state));
                            break;
                        }
                    }

                    break;
                }
            }
        }
    }
}
