// Stand-in for the Unity engine's object model (UnityEngine): Object, GameObject, Component,
// Behaviour, MonoBehaviour, ScriptableObject. Lifecycle messages are found by name and driven by
// EngineLoop; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;
        public string name { get; set; }

        static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o._destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (!Alive(a) || !Alive(b))
                return !Alive(a) && !Alive(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return Alive(o); }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && !Alive(this); }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// Gives the short type name here, as in "Player (GameObject)", while Unity writes the full
        /// type name, as in "Player (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        /// <summary>Takes effect at the end of the frame, as in the engine.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (Alive(obj))
                EngineLoop.QueueDestroy(obj, t);
        }
        public static void DestroyObject(Object obj, float t = 0f) { Destroy(obj, t); }
        public static void DestroyImmediate(Object obj) { EngineLoop.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object obj)
        {
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null)
                go.transform.root.gameObject._scene = Scene.DontDestroy;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Cloner.Clone(original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var clone = Instantiate(original);
            var t = (clone as GameObject)?.transform ?? (clone as Component)?.transform;
            t.position = position;
            t.rotation = rotation;
            return clone;
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var clone = Instantiate(original, parent, false);
            var t = (clone as GameObject)?.transform ?? (clone as Component)?.transform;
            t.position = position;
            t.rotation = rotation;
            return clone;
        }
        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false); }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in EngineLoop.Objects.ToList())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    found.Add(go);
                found.AddRange(go._components.Where(c => !c._destroyed && type.IsInstanceOfType(c)));
            }
            return found.ToArray();
        }
    }


    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal Scene _scene;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            _scene = SceneManager.GetActiveScene();
            EngineLoop.Objects.Add(this);
            var transformType = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            AddComponent(transformType);
            foreach (var type in components.Where(t => t != transformType))
                AddComponent(type);
        }

        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            _scene = SceneManager.GetActiveScene();
            EngineLoop.Objects.Add(this);
            AddComponent(rectTransform ? typeof(RectTransform) : typeof(Transform));
        }

        public Transform transform { get { return (Transform)_components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy
        {
            get { return _activeSelf && !_destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }
        public Scene scene { get { return transform.root.gameObject._scene; } }
        /// <summary>
        /// Any string is kept as the tag here, while Unity throws when the tag is not defined in
        /// the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public void SetActive(bool value)
        {
            if (value == _activeSelf)
                return;
            bool parentActive = transform.parent == null || transform.parent.gameObject.activeInHierarchy;
            if (!value && parentActive)
                EngineLoop.SendDeactivate(this);
            _activeSelf = value;
            if (value && parentActive)
                EngineLoop.SendActivate(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            // Only the first two types of each RequireComponent are added here, while Unity also
            // adds the third type an attribute can name.
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1 })
                    if (t != null && GetComponent(t) == null)
                        AddComponent(t);
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            _components.Add(c);
            if (activeInHierarchy)
                EngineLoop.Awaken(c);
            return c;
        }

        /// <summary>Used when cloning: the component's Transform is swapped in for the default one.</summary>
        internal void AddClonedComponent(Component c)
        {
            c.Attach(this);
            if (c is Transform)
                _components[0] = c;
            else
                _components.Add(c);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            return _components.FirstOrDefault(c => !c._destroyed && type.IsInstanceOfType(c));
        }
        public T[] GetComponents<T>() { return _components.Where(c => !c._destroyed).OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            list.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform._children.ToList())
                Collect(child.gameObject, list, includeInactive);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            // Matches the whole name only, so "Canvas/Panel" finds only an object literally named
            // that. Unity reads a name that contains '/' as a path through the hierarchy.
            return EngineLoop.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        GameObject _gameObject;
        internal bool _awoken, _started;
        internal void Attach(GameObject go) { _gameObject = go; name = go.name; }
        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject.transform; } }
        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                if (gameObject != null && gameObject.activeInHierarchy && EngineLoop.IsAwake(this))
                    EngineLoop.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine); }
        public Coroutine StartCoroutine(string method) { return StartCoroutine((IEnumerator)EngineLoop.Send(this, method)); }
        public void StopCoroutine(Coroutine routine) { EngineLoop.StopCoroutine(this, routine, null); }
        public void StopCoroutine(IEnumerator routine) { EngineLoop.StopCoroutine(this, null, routine); }
        public void StopAllCoroutines() { EngineLoop.StopCoroutine(this, null, null); }
        /// <summary>
        /// Runs the delayed call as a coroutine of this behaviour here. Unity schedules Invoke
        /// apart from coroutines, so in Unity stopping coroutines leaves a pending Invoke in place.
        /// </summary>
        public void Invoke(string method, float time) { StartCoroutine(EngineLoop.InvokeLater(this, method, time)); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            EngineLoop.Send(so, "Awake");
            EngineLoop.Send(so, "OnEnable");
            return so;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour Owner;
        internal Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal IEnumerator Root;
        internal object Wait;
        internal float WaitUntilTime;
        internal bool Done;
        internal int WaitFrame, WaitTick;
    }
}
