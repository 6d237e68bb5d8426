// Stand-in for the Unity engine's scene management (UnityEngine.SceneManagement): scenes are names
// only; loading one replaces the old scene's objects by what EngineLoop.SceneBuilders puts there. A
// scene that is neither in EngineLoop.BuildScenes nor in a loaded asset bundle is refused.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        static int _handles;
        internal static readonly Scene DontDestroy = new Scene("DontDestroyOnLoad");
        readonly int _handle;
        public string name { get; private set; }
        internal Scene(string name) { this.name = name; _handle = ++_handles; }
        public GameObject[] GetRootGameObjects()
        {
            var self = this;
            return EngineLoop.Objects.Where(o => o.transform.parent == null && o._scene == self).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) { return a._handle == b._handle; }
        public static bool operator !=(Scene a, Scene b) { return a._handle != b._handle; }
        public override bool Equals(object o) { return o is Scene && (Scene)o == this; }
        public override int GetHashCode() { return _handle; }
    }

    public static class SceneManager
    {
        static Scene _active = new Scene("Start");
        static readonly List<KeyValuePair<string, AsyncOperation>> _pending = new List<KeyValuePair<string, AsyncOperation>>();
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static void Reset(string name)
        {
            _active = new Scene(name);
            _pending.Clear();
        }

        public static Scene GetActiveScene() { return _active; }

        /// <summary>The load happens at the start of the next frame, as in the engine.</summary>
        public static void LoadScene(string name) { LoadSceneAsync(name); }
        /// <summary>A scene that cannot be loaded logs an error, loads nothing and gives null.</summary>
        public static AsyncOperation LoadSceneAsync(string name)
        {
            if (!Application.CanStreamedLevelBeLoaded(name))
            {
                Debug.LogError("Scene '" + name + "' is neither in the build nor in a loaded asset bundle.");
                return null;
            }
            var op = new AsyncOperation();
            _pending.Add(new KeyValuePair<string, AsyncOperation>(name, op));
            return op;
        }

        internal static void ApplyPendingLoads()
        {
            foreach (var pair in _pending.ToList())
            {
                if (!pair.Value.allowSceneActivation)
                {
                    pair.Value.progress = 0.9f;
                    continue;
                }
                _pending.Remove(pair);
                foreach (var root in _active.GetRootGameObjects())
                    EngineLoop.DestroyNow(root);
                _active = new Scene(pair.Key);
                Action build;
                if (EngineLoop.SceneBuilders.TryGetValue(pair.Key, out build))
                    build();
                pair.Value.progress = 1f;
                pair.Value.isDone = true;
                if (sceneLoaded != null)
                    sceneLoaded(_active, LoadSceneMode.Single);
            }
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
