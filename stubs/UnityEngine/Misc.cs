// Stand-in for the Unity engine's static services (UnityEngine): Debug, Time, Application, Screen,
// Input, Cursor, SystemInfo, Handheld, Gizmos and the attributes the scripts carry. Values are plain
// settings that the host or a test sets and reads back.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Every line logged, for the host example to print and tests to read.</summary>
        public static readonly List<string> Lines = new List<string>();
        public static bool Echo;
        public static bool developerConsoleVisible { get; set; }
        static void Write(string level, object message)
        {
            var line = level + message;
            Lines.Add(line);
            if (Echo)
                Console.WriteLine(line);
        }
        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogException(Exception e) { Write("Exception: ", e); }
        /// <summary>
        /// Draws nothing, where Unity shows the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b, Color color) { }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Reset()
        {
            time = deltaTime = realtimeSinceStartup = 0;
            frameCount = 0;
            timeScale = 1f;
        }
        /// <summary>
        /// Each call counts as one frame. realtimeSinceStartup grows only by the dt passed in, not
        /// by wall-clock time as in Unity, so it stands still between calls.
        /// </summary>
        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt * timeScale;
            time += deltaTime;
            realtimeSinceStartup += dt;
        }
    }

    public enum RuntimePlatform { WindowsPlayer, OSXPlayer, LinuxPlayer, Android, IPhonePlayer, WindowsEditor }

    public static class Application
    {
        static string _dataPath;
        static string _persistentDataPath;
        public static bool isPlaying { get; set; } = true;
        public static bool isEditor { get; set; }
        public static bool isMobilePlatform { get; set; }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static string version { get; set; } = "1.0";
        public static string OpenedUrl;
        public static bool HasQuit;

        /// <summary>The Assets folder: found above the running program unless set.</summary>
        public static string dataPath
        {
            get
            {
                if (_dataPath == null)
                {
                    for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null && _dataPath == null; dir = dir.Parent)
                        if (Directory.Exists(Path.Combine(dir.FullName, "Assets", "Resources")))
                            _dataPath = Path.Combine(dir.FullName, "Assets");
                }
                return _dataPath;
            }
            set { _dataPath = value; }
        }

        /// <summary>A folder of the user's unless set; tests set their own temporary one.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (_persistentDataPath == null)
                    _persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Assembly-CSharp");
                Directory.CreateDirectory(_persistentDataPath);
                return _persistentDataPath;
            }
            set { _persistentDataPath = value; }
        }

        /// <summary>
        /// Only sets HasQuit and the program keeps running, where Unity's Quit closes the player.
        /// </summary>
        public static void Quit() { HasQuit = true; }
        /// <summary>
        /// Records the address and opens nothing, where Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { OpenedUrl = url; }
        public static bool CanStreamedLevelBeLoaded(string name)
        {
            return EngineLoop.BuildScenes.Contains(name) || AssetBundle.HasScene(name);
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 2048;
        public static int height { get; set; } = 1152;
    }

    public enum KeyCode { None, F1 = 282 }

    /// <summary>Input the host or a test sets; the per-frame presses clear after each frame.</summary>
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; }
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static readonly HashSet<int> ButtonsDown = new HashSet<int>();
        public static readonly HashSet<int> ButtonsHeld = new HashSet<int>();
        public static readonly HashSet<int> ButtonsUp = new HashSet<int>();
        public static bool GetKeyDown(KeyCode key) { return KeysDown.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return ButtonsDown.Contains(button); }
        public static bool GetMouseButton(int button) { return ButtonsHeld.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return ButtonsUp.Contains(button); }
        internal static void EndFrame()
        {
            KeysDown.Clear();
            ButtonsDown.Clear();
            ButtonsUp.Clear();
        }
        internal static void Reset()
        {
            EndFrame();
            ButtonsHeld.Clear();
            mousePosition = acceleration = Vector3.zero;
        }
    }

    public enum CursorMode { Auto, ForceSoftware }
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static Texture2D Texture;
        /// <summary>
        /// Only the texture is kept; hotspot and mode are ignored.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) { Texture = texture; }
    }

    public static class SystemInfo
    {
        public static bool supportsVibration { get; set; }
    }

    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
    public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

    public static class Handheld
    {
        public static readonly List<string> PlayedMovies = new List<string>();
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode control = FullScreenMovieControlMode.Full, FullScreenMovieScalingMode scaling = FullScreenMovieScalingMode.AspectFit)
        {
            // Records the path and plays nothing, and always returns true.
            PlayedMovies.Add(path);
            return true;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawWireSphere(Vector3 c, float r) { }
        public static void DrawWireCube(Vector3 c, Vector3 s) { }
    }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    public class PropertyAttribute : Attribute { }
    public class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type type) { m_Type0 = type; }
        public RequireComponent(Type type, Type type2) { m_Type0 = type; m_Type1 = type2; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.SocialPlatforms
{
    // GameSettings imports this namespace and uses nothing of it.
    interface ILocalUser { }
}
