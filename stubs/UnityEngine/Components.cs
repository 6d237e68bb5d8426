// Stand-in for the Unity engine's built-in components (UnityEngine): renderers, camera, animator,
// audio source, colliders with a plain 2D raycast, canvas parts and a plain text line layout.
// Nothing is drawn, played or simulated: components keep the values scripts set and read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
        /// <summary>
        /// The bounds are a zero-size box at the transform's position, unlike Unity, which measures
        /// the rendered geometry.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public override Bounds bounds
        {
            get
            {
                var size = sprite != null ? sprite.bounds.size : Vector3.zero;
                return new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale));
            }
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); }
        }
        /// <summary>
        /// The camera starts orthographic here, while a Unity Camera component starts in
        /// perspective.
        /// </summary>
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5.76f;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>Orthographic: the screen's centre is the camera's position, its height 2 * orthographicSize.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // Rotation and perspective are ignored, and p.z comes back as the world z, unlike
            // Unity, which reads z as the distance in front of the camera.
            float unit = 2 * orthographicSize / Screen.height;
            var pos = transform.position;
            return new Vector3(pos.x + (p.x - Screen.width / 2f) * unit, pos.y + (p.y - Screen.height / 2f) * unit, p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float unit = 2 * orthographicSize / Screen.height;
            var pos = transform.position;
            return new Vector3((p.x - pos.x) / unit + Screen.width / 2f, (p.y - pos.y) / unit + Screen.height / 2f, p.z);
        }
    }

    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
        public AnimatorControllerParameterType Type { get { return type; } }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        internal string _name;
        public float normalizedTime { get; internal set; }
        public int fullPathHash { get { return Animator.StringToHash(_name ?? ""); } }
        public bool IsName(string name) { return name == _name; }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    /// <summary>
    /// Keeps its parameters and its current state; a state's time runs with the frames at speed,
    /// over its clip's length. A set trigger moves to the state named in Transitions, if any.
    /// </summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public RuntimeAnimatorController runtimeAnimatorController { get; set; } = new RuntimeAnimatorController();
        public List<AnimatorControllerParameter> Parameters = new List<AnimatorControllerParameter>();
        /// <summary>(state, trigger) to the next state, as the controller asset would hold them.</summary>
        public Dictionary<string, string> Transitions = new Dictionary<string, string>();
        public string State = "";
        float _time;
        public float speed { get; set; } = 1f;
        public AnimatorControllerParameter[] parameters { get { return Parameters.ToArray(); } }

        /// <summary>
        /// The hash comes from string.GetHashCode, so its values differ from Unity's and can change
        /// between runs on runtimes that randomize string hashes.
        /// </summary>
        public static int StringToHash(string name) { return name.GetHashCode(); }

        void Update() { _time += Time.deltaTime * speed; }

        AnimationClip Clip
        {
            get { return runtimeAnimatorController.animationClips.FirstOrDefault(c => c.name == State); }
        }
        /// <summary>
        /// The layer argument is ignored here, unlike Unity, which reports the state of the given
        /// layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            var clip = Clip;
            return new AnimatorStateInfo { _name = State, normalizedTime = _time / (clip != null ? clip.length : 1f) };
        }
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layer)
        {
            var clip = Clip;
            return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = clip } };
        }
        public void Play(string state, int layer = -1, float normalizedTime = 0f)
        {
            State = state;
            _time = normalizedTime * (Clip != null ? Clip.length : 1f);
        }
        public void Play(int stateHash, int layer = -1, float normalizedTime = 0f)
        {
            var clip = runtimeAnimatorController.animationClips.FirstOrDefault(c => StringToHash(c.name) == stateHash);
            Play(clip != null ? clip.name : State, layer, normalizedTime);
        }
        /// <summary>
        /// No trigger parameter is stored; the state changes at once, and only through a
        /// Transitions entry keyed "state:trigger", unlike Unity, which sets a trigger that the
        /// controller's transitions consume.
        /// </summary>
        public void SetTrigger(string name)
        {
            string next;
            if (Transitions.TryGetValue(State + ":" + name, out next))
                Play(next);
        }
        public bool GetBool(string name) { object v; return _values.TryGetValue(name, out v) && (bool)v; }
        public float GetFloat(string name) { object v; return _values.TryGetValue(name, out v) ? (float)v : 0; }
        public int GetInteger(string name) { object v; return _values.TryGetValue(name, out v) ? (int)v : 0; }
        public void SetBool(string name, bool value) { _values[name] = value; }
        public void SetFloat(string name, float value) { _values[name] = value; }
        public void SetInteger(string name, int value) { _values[name] = value; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop because nothing plays, unlike Unity, which clears it
        /// when a non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        internal virtual bool Contains(Vector2 p) { return false; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override bool Contains(Vector2 p)
        {
            var local = (Vector2)transform.InverseTransformPoint(p) - offset;
            return Math.Abs(local.x) <= size.x / 2 && Math.Abs(local.y) <= size.y / 2;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        /// <summary>The topmost (last made) enabled collider box under the point.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            // The direction is ignored and only the origin point is tested, and only BoxCollider2D
            // can report a hit, unlike Unity, which casts along the direction.
            var hit = Object.FindObjectsOfType<Collider2D>().LastOrDefault(c => c.enabled && c.Contains(origin));
            return new RaycastHit2D { collider = hit, point = origin };
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public enum VerticalWrapMode { Truncate, Overflow }
    public enum HorizontalWrapMode { Wrap, Overflow }

    public struct TextGenerationSettings
    {
        public int fontSize;
        public float lineSpacing;
        public Vector2 generationExtents;
        public VerticalWrapMode verticalOverflow;
        public HorizontalWrapMode horizontalOverflow;
    }

    public struct UILineInfo
    {
        public int startCharIdx;
        public int height;
        public float topY;
    }

    /// <summary>
    /// A plain line layout: every character advances half the font size; lines break at the last
    /// space that fits the width, or at a line break. Truncate keeps the lines that fit the height.
    /// </summary>
    public class TextGenerator
    {
        readonly List<UILineInfo> _lines = new List<UILineInfo>();
        public IList<UILineInfo> lines { get { return _lines; } }
        public int lineCount { get { return _lines.Count; } }

        public bool Populate(string text, TextGenerationSettings settings)
        {
            _lines.Clear();
            float advance = Math.Max(1, settings.fontSize) * 0.5f;
            float lineHeight = Math.Max(1, settings.fontSize) * (settings.lineSpacing > 0 ? settings.lineSpacing : 1f);
            int perLine = settings.horizontalOverflow == HorizontalWrapMode.Overflow || settings.generationExtents.x <= 0
                ? int.MaxValue : Math.Max(1, (int)(settings.generationExtents.x / advance));
            int start = 0;
            while (true)
            {
                if (settings.verticalOverflow == VerticalWrapMode.Truncate && (_lines.Count + 1) * lineHeight > settings.generationExtents.y)
                    break;
                _lines.Add(new UILineInfo { startCharIdx = start, height = (int)lineHeight, topY = -_lines.Count * lineHeight });
                int newline = text.IndexOf('\n', start);
                int end = newline >= 0 ? newline : text.Length;
                if (end - start > perLine)
                {
                    int space = text.LastIndexOf(' ', start + perLine, perLine);
                    start = space > start ? space + 1 : start + perLine;
                }
                else if (newline >= 0)
                    start = newline + 1;
                else
                    break;
            }
            return true;
        }
    }
}
