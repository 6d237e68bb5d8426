// Stand-in for the Unity engine's player loop (not Unity API): the frame step the host example and
// the tests call. It runs the lifecycle messages by name, coroutines, scene loads and the
// end-of-frame destroys, and advances the clock that Time reports.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
        static int _tick;

        /// <summary>Scenes that Application.CanStreamedLevelBeLoaded knows as built in.</summary>
        public static readonly HashSet<string> BuildScenes = new HashSet<string> { "MainScene" };

        /// <summary>What a scene holds: called when the scene of that name is loaded.</summary>
        public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();

        /// <summary>Exceptions that the lifecycle messages and coroutines threw; the engine logs and goes on.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Empties the scene and the engine's own state; the clock starts again in the named scene of the build.</summary>
        public static void Reset(string sceneName = "Start")
        {
            foreach (var go in Objects)
            {
                go._destroyed = true;
                go._components.ForEach(c => c._destroyed = true);
            }
            Objects.Clear();
            _coroutines.Clear();
            _destroyQueue.Clear();
            Exceptions.Clear();
            _mouseTarget = null;
            SceneBuilders.Clear();
            BuildScenes.Clear();
            BuildScenes.Add("MainScene");
            BuildScenes.Add(sceneName);
            Time.Reset();
            Input.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
            AssetBundle.Reset();
            SceneManager.Reset(sceneName);
        }

        /// <summary>One frame: scene loads, Start, FixedUpdate, Update, coroutines, LateUpdate, end of frame, destroys.</summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            SceneManager.ApplyPendingLoads();
            foreach (var c in Live())
            {
                if (!c._started && c._awoken && Enabled(c))
                {
                    c._started = true;
                    var routine = Send(c, "Start") as IEnumerator;
                    if (routine != null)
                        StartCoroutine((MonoBehaviour)c, routine);
                }
            }
            // FixedUpdate runs exactly once per Step, whatever deltaTime is, unlike Unity, which
            // calls it zero or more times per frame at its fixed timestep.
            foreach (var c in Live().Where(c => c._started && Enabled(c)))
                Send(c, "FixedUpdate");
            SendMouse();
            foreach (var c in Live().Where(c => c._started && Enabled(c)))
                Send(c, "Update");
            ResumeCoroutines(false);
            foreach (var c in Live().Where(c => c._started && Enabled(c)))
                Send(c, "LateUpdate");
            ResumeCoroutines(true);
            foreach (var pair in _destroyQueue.ToList())
            {
                if (pair.Value <= Time.time)
                {
                    _destroyQueue.Remove(pair);
                    DestroyNow(pair.Key);
                }
            }
            Input.EndFrame();
        }

        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            var end = Time.time + seconds;
            while (Time.time < end - 1e-4f)
                Step(deltaTime);
        }

        /// <summary>Steps frames until the condition holds; false if it never did within maxFrames.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                    return true;
                Step(deltaTime);
            }
            return condition();
        }

        static GameObject _mouseTarget;

        /// <summary>OnMouseDown to the collider under the main camera's mouse ray, then OnMouseDrag while held, OnMouseUp on release.</summary>
        static void SendMouse()
        {
            var cam = Camera.main;
            if (Input.GetMouseButtonDown(0) && cam != null)
            {
                // Only 2D colliders are tested, so objects with only 3D colliders get no mouse
                // messages, unlike Unity, which sends OnMouseDown for 3D colliders too.
                var hit = Physics2D.Raycast(cam.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
                _mouseTarget = hit.collider != null ? hit.collider.gameObject : null;
                SendMouse("OnMouseDown");
            }
            else if (Input.GetMouseButton(0))
                SendMouse("OnMouseDrag");
            if (Input.GetMouseButtonUp(0))
            {
                SendMouse("OnMouseUp");
                _mouseTarget = null;
            }
        }

        static void SendMouse(string message)
        {
            if (_mouseTarget != null && _mouseTarget.activeInHierarchy)
                foreach (var c in _mouseTarget._components.OfType<MonoBehaviour>().Where(Enabled).ToList())
                    Send(c, message);
        }

        static List<Behaviour> Live()
        {
            var list = new List<Behaviour>();
            foreach (var go in Objects.ToList())
                if (go.activeInHierarchy)
                    list.AddRange(go._components.OfType<Behaviour>().Where(c => !c._destroyed));
            return list;
        }

        static bool Enabled(Component c)
        {
            var b = c as Behaviour;
            return !c._destroyed && c.gameObject.activeInHierarchy && (b == null || b.enabled);
        }

        internal static bool IsAwake(Component c) { return c._awoken; }

        /// <summary>Calls a message method by name, private ones too; its exception is logged.</summary>
        public static object Send(object target, string method, object arg = null)
        {
            var type = target.GetType();
            var key = type.FullName + ":" + method;
            MethodInfo info;
            if (!_methods.TryGetValue(key, out info))
            {
                for (var t = type; t != null && info == null; t = t.BaseType)
                    info = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == method && m.GetParameters().Length <= 1);
                _methods[key] = info;
            }
            if (info == null)
                return null;
            try
            {
                return info.Invoke(target, info.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Exceptions.Add(e.InnerException);
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void Awaken(Component c)
        {
            if (c._awoken)
                return;
            c._awoken = true;
            Send(c, "Awake");
            if (!c._destroyed && Enabled(c) && c is Behaviour)
                Send(c, "OnEnable");
        }

        static IEnumerable<GameObject> Hierarchy(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform._children.ToList())
                if (child.gameObject._activeSelf)
                    foreach (var g in Hierarchy(child.gameObject))
                        yield return g;
        }

        internal static void SendActivate(GameObject go)
        {
            foreach (var g in Hierarchy(go).ToList())
                foreach (var c in g._components.ToList())
                {
                    if (!c._awoken)
                        Awaken(c);
                    else if (c is Behaviour && Enabled(c))
                        Send(c, "OnEnable");
                }
        }

        internal static void SendDeactivate(GameObject go)
        {
            foreach (var g in Hierarchy(go).ToList())
                foreach (var c in g._components.ToList())
                {
                    if (c._awoken && c is Behaviour && Enabled(c))
                        Send(c, "OnDisable");
                    if (c is MonoBehaviour)
                        StopCoroutine((MonoBehaviour)c, null, null);
                }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            _destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj._destroyed)
                return;
            var go = obj as GameObject;
            if (go != null)
            {
                foreach (var child in go.transform._children.ToList())
                    DestroyNow(child.gameObject);
                foreach (var c in go._components.ToList())
                    DestroyComponent(c);
                go._destroyed = true;
                var parent = go.transform._parent;
                if (parent != null)
                    parent._children.Remove(go.transform);
                Objects.Remove(go);
                return;
            }
            var component = obj as Component;
            if (component != null)
            {
                DestroyComponent(component);
                component.gameObject._components.Remove(component);
                return;
            }
            obj._destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c._destroyed)
                return;
            if (c._awoken && c is Behaviour && Enabled(c))
                Send(c, "OnDisable");
            if (c._awoken)
                Send(c, "OnDestroy");
            if (c is MonoBehaviour)
                StopCoroutine((MonoBehaviour)c, null, null);
            c._destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { Owner = owner, Root = routine };
            co.Stack.Push(routine);
            _coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co, IEnumerator routine)
        {
            foreach (var c in _coroutines.Where(c => c.Owner == (object)owner).ToList())
            {
                if ((co == null && routine == null) || c == co || c.Root == routine)
                {
                    c.Done = true;
                    _coroutines.Remove(c);
                }
            }
        }

        static void Advance(Coroutine co)
        {
            try
            {
                while (co.Stack.Count > 0 && !co.Done)
                {
                    var top = co.Stack.Peek();
                    if (!top.MoveNext())
                    {
                        co.Stack.Pop();
                        continue;
                    }
                    var nested = top.Current as IEnumerator;
                    if (nested != null && !(top.Current is CustomYieldInstruction))
                    {
                        co.Stack.Push(nested);
                        continue;
                    }
                    co.Wait = top.Current;
                    co.WaitFrame = Time.frameCount;
                    co.WaitTick = _tick;
                    var seconds = co.Wait as WaitForSeconds;
                    if (seconds != null)
                        co.WaitUntilTime = Time.time + seconds.Seconds;
                    return;
                }
            }
            catch (Exception e)
            {
                Exceptions.Add(e);
                Debug.LogException(e);
            }
            co.Done = true;
            _coroutines.Remove(co);
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            _tick++;
            var tick = _tick;
            foreach (var co in _coroutines.ToList())
            {
                if (co.Done || co.WaitTick >= tick)
                    continue;
                if (co.Owner == null || !co.Owner.gameObject.activeInHierarchy)
                {
                    _coroutines.Remove(co);
                    continue;
                }
                if ((co.Wait is WaitForEndOfFrame) != endOfFrame || !Ready(co))
                    continue;
                Advance(co);
            }
        }

        static bool Ready(Coroutine co)
        {
            var wait = co.Wait;
            if (wait is WaitForEndOfFrame)
                return true;
            if (co.WaitFrame >= Time.frameCount)
                return false;
            if (wait is WaitForSeconds)
                return Time.time >= co.WaitUntilTime - 1e-5f;
            if (wait is Coroutine)
                return ((Coroutine)wait).Done;
            if (wait is CustomYieldInstruction)
                return !((CustomYieldInstruction)wait).keepWaiting;
            if (wait is AsyncOperation)
                return ((AsyncOperation)wait).isDone;
            return true;
        }

        internal static IEnumerator InvokeLater(MonoBehaviour owner, string method, float time)
        {
            yield return new WaitForSeconds(time);
            Send(owner, method);
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting { get { return _predicate(); } }
    }
}
