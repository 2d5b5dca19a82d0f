// Stand-in for the Unity engine (UnityEngine core): application, time, input, assets, renderers, physics 2D, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityStandIn;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }
    public enum SystemLanguage { English = 10 }
    public enum ThreadPriority { Low = 0, Normal = 2 }
    public enum KeyCode { Escape = 27, A = 97, V = 118 }
    public enum TouchPhase { Began = 0, Ended = 3 }
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
    public enum TextAnchor { UpperLeft = 0 }
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1 }
    public enum TextureFormat { RGB24 = 3 }
    public enum RigidbodyConstraints2D { None = 0, FreezeAll = 7 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public static string dataPath { get { return Engine.DataPath; } }
        public static string persistentDataPath { get { return Engine.PersistentDataPath; } }
        public static string streamingAssetsPath { get { return Path.Combine(Engine.DataPath, "StreamingAssets"); } }
        public static RuntimePlatform platform { get { return Engine.Platform; } }
        public static SystemLanguage systemLanguage { get { return Engine.SystemLanguage; } }
        public static string version { get { return Engine.Version; } }
        public static string identifier { get { return Engine.Identifier; } }
        public static NetworkReachability internetReachability { get { return Engine.InternetReachability; } }
        public static ThreadPriority backgroundLoadingPriority { get; set; }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Unity opens the URL in the system's handler; this stub only appends it to
        /// Engine.OpenedUrls.
        /// </summary>
        public static void OpenURL(string url) { Engine.OpenedUrls.Add(url); }
        /// <summary>
        /// Unity ends the player here; this stub only sets Engine.QuitRequested and sends
        /// OnApplicationQuit to awoken behaviours, and frames can still be run afterwards.
        /// </summary>
        public static void Quit() { Engine.Quit(); }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// Unity gives wall-clock time here; this stub gives unscaled game time, which grows by
        /// Engine.FixedStep per simulated frame.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
        private static float __timeScale = 1f;
        public static float timeScale { get { return __timeScale; } set { __timeScale = Math.Max(0f, value); } }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Log("Log", message); }
        /// <summary>
        /// The context argument is ignored in these overloads; Unity uses it to link the message to
        /// an object in the Editor.
        /// </summary>
        public static void Log(object message, Object context) { Engine.Log("Log", message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogFormat(Object context, string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Engine.Log("Warning", message); }
        public static void LogWarning(object message, Object context) { Engine.Log("Warning", message); }
        public static void LogError(object message) { Engine.Log("Error", message); }
        public static void LogError(object message, Object context) { Engine.Log("Error", message); }
    }

    /// <summary>
    /// Unity keeps prefs in platform storage and writes them on Save or quit. This stub keeps one
    /// tab-separated type, key and value line per entry in playerprefs.txt under
    /// Engine.PersistentDataPath and rewrites that file on every set or delete. It writes nothing
    /// when that path is null.
    /// </summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> __data;
        private static Dictionary<string, object> Data
        {
            get
            {
                if (__data != null) return __data;
                __data = new Dictionary<string, object>();
                string path = FilePath;
                if (path != null && File.Exists(path))
                {
                    foreach (string line in File.ReadAllLines(path))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string key = Unescape(p[1]), v = Unescape(p[2]);
                        __data[key] = p[0] == "i" ? int.Parse(v) : p[0] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
                    }
                }
                return __data;
            }
        }
        private static string FilePath { get { return Engine.PersistentDataPath == null ? null : Path.Combine(Engine.PersistentDataPath, "playerprefs.txt"); } }
        private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        private static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }
        private static void Set(string key, object value) { Data[key] = value; Save(); }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Data.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue) { return Data.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue) { return Data.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Data.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }
        public static void Save()
        {
            string path = FilePath;
            if (path == null || __data == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in __data)
            {
                string t = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = kv.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString();
                sb.Append(t).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
            }
            File.WriteAllText(path, sb.ToString());
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] __bytes;
        public TextAsset(string text) { __bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { __bytes = bytes; }
        public string text { get { return Encoding.UTF8.GetString(__bytes); } }
        public byte[] bytes { get { return __bytes; } }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        /// <summary>
        /// Unlike Unity, a path registered in Engine.ResourceObjects comes first. Text assets are
        /// read from files under DataPath/Resources, using the first listed extension that exists.
        /// Components and GameObjects give null, and other concrete UnityEngine types come back as
        /// new empty objects.
        /// </summary>
        private static Object Load(string path, Type systemTypeInstance)
        {
            if (Engine.ResourceObjects.TryGetValue(path, out Object given)) return systemTypeInstance.IsInstanceOfType(given) ? given : null;
            string name = Path.GetFileName(path);
            if (systemTypeInstance == typeof(TextAsset) || systemTypeInstance == typeof(Object))
            {
                string baseName = Path.Combine(Engine.DataPath ?? "", "Resources", path);
                foreach (string ext in new[] { ".json", ".txt", ".bytes", ".csv", ".xml" })
                {
                    if (File.Exists(baseName + ext)) return new TextAsset(File.ReadAllBytes(baseName + ext)) { name = name };
                }
                return null;
            }
            if (typeof(Component).IsAssignableFrom(systemTypeInstance) || systemTypeInstance == typeof(GameObject)) return null;
            if (systemTypeInstance.Namespace != "UnityEngine" || systemTypeInstance.IsAbstract) return null;
            var art = (Object)Activator.CreateInstance(systemTypeInstance, true);
            art.name = name;
            return art;
        }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> __keysDown = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) { return __keysDown.Contains(key); }
        /// <summary>
        /// Mouse buttons, axes, mouse position and touches always report nothing here, unlike
        /// Unity, which reads the devices; only keys given to Engine.PressKey show up, in
        /// GetKeyDown.
        /// </summary>
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static Touch GetTouch(int index) { return touches[index]; }
    }

    public static class Screen
    {
        /// <summary>
        /// Always 1920 by 1080 here; Unity reports the real screen size.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
        public static int sleepTimeout { get; set; }
    }

    public static class QualitySettings
    {
        public static bool asyncUploadPersistentBuffer { get; set; }
        public static int asyncUploadBufferSize { get; set; }
        public static int asyncUploadTimeSlice { get; set; }
    }

    // ---- attributes ----
    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    public sealed class SelectionBaseAttribute : Attribute { }
    public sealed class ExecuteInEditMode : Attribute { }
    public class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public sealed class SpaceAttribute : PropertyAttribute { public readonly float height; public SpaceAttribute(float height) { this.height = height; } }
    public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    // ---- assets ----
    public class Shader : Object
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> __props = new Dictionary<string, object>();
        public Material() { }
        public Material(Material source) { shader = source.shader; foreach (var kv in source.__props) __props[kv.Key] = kv.Value; }
        public Shader shader { get; set; }
        public void SetColor(string name, Color value) { __props[name] = value; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }
        public void Apply() { }
        /// <summary>
        /// Both do nothing here, so no pixels are read back as Unity would.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture?.name ?? "" };
        }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
    }

    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    public class TextEditor
    {
        public string text { get; set; } = "";
        private bool __all;
        public void SelectAll() { __all = true; }
        public void Copy() { if (__all) GUIUtility.systemCopyBuffer = text; }
    }

    public class Event
    {
    }

    public class WWWForm
    {
        private readonly Dictionary<string, string> __fields = new Dictionary<string, string>();
        public void AddField(string fieldName, string value) { __fields[fieldName] = value; }
        public void AddField(string fieldName, int i) { __fields[fieldName] = i.ToString(); }
    }

    public class AndroidJavaObject : IDisposable
    {
        private readonly string __className;
        public AndroidJavaObject(string className, params object[] args) { __className = className; }
        /// <summary>
        /// No Java is reached: this always returns the type's default value, where Unity calls the
        /// Java method.
        /// </summary>
        public T Call<T>(string methodName, params object[] args) { return default(T); }
        /// <summary>Finishing the player's activity ends the app; other Java calls do nothing here.</summary>
        public void Call(string methodName, params object[] args) { if (__className == "currentActivity" && methodName == "finish") Application.Quit(); }
        /// <summary>UnityPlayer.currentActivity is the player's activity; other static fields are null.</summary>
        public T GetStatic<T>(string fieldName) { return fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(fieldName) : default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class Social
    {
        private static SocialPlatforms.ISocialPlatform __active;
        public static SocialPlatforms.ISocialPlatform Active { get { return __active ?? (__active = new LocalSocialPlatform()); } set { __active = value; } }
        public static SocialPlatforms.ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
    }

    // ---- components: rendering, sound, animation (state holders) ----
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (Object o in FindObjectsOfType(typeof(Camera))) if (((Camera)o).enabled && ((Camera)o).CompareTag("MainCamera")) return (Camera)o;
                return null;
            }
        }
        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }
        public void Render() { }
        private float Unit { get { return 2f * orthographicSize / Screen.height; } }
        /// <summary>
        /// Unlike Unity's full projection, this assumes an unrotated orthographic camera in which
        /// one pixel is 2 × orthographicSize / Screen.height world units. With size 5, screen point
        /// (1060, 540) lies 100 × 10 / 1080 ≈ 0.93 units right of the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x - Screen.width / 2f) * Unit, c.y + (position.y - Screen.height / 2f) * Unit, position.z + c.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3((position.x - c.x) / Unit + Screen.width / 2f, (position.y - c.y) / Unit + Screen.height / 2f, position.z - c.z);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public RenderMode renderMode { get; set; }
        public float planeDistance { get; set; } = 100f;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }

    public class Renderer : Component
    {
        private Material __material;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; } = new Material();
        public Material material { get { return __material ?? (__material = new Material(sharedMaterial ?? new Material())); } set { __material = value; } }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] __positions = new Vector3[0];
        public int positionCount { get { return __positions.Length; } set { Array.Resize(ref __positions, value); } }
        public void SetPosition(int index, Vector3 position) { __positions[index] = position; }
    }

    public class TrailRenderer : Renderer
    {
        public void Clear() { }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> __params = new Dictionary<string, object>();
        internal string __state;
        public float speed { get; set; } = 1f;
        /// <summary>
        /// Only records the state name; no animation runs, unlike Unity's Animator.
        /// </summary>
        public void Play(string stateName) { __state = stateName; }
        public void SetTrigger(string name) { __params[name] = true; }
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop; Unity clears it when a non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class ParticleSystem : Component
    {
        internal readonly List<Burst> __bursts = new List<Burst> { new Burst() };
        internal float __shapeRadius = 1f;
        internal MinMaxCurve __startFrame;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Nothing is simulated; isPlaying stays true until Stop, whereas Unity clears it when the
        /// system finishes.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }
        public TextureSheetAnimationModule textureSheetAnimation { get { return new TextureSheetAnimationModule(this); } }

        public struct Burst
        {
            public float repeatInterval { get; set; }
        }

        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public MinMaxCurve(float constant) { this.constant = constant; }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem __ps;
            internal EmissionModule(ParticleSystem ps) { __ps = ps; }
            public Burst GetBurst(int index) { return __ps.__bursts[index]; }
            public void SetBurst(int index, Burst burst)
            {
                while (__ps.__bursts.Count <= index) __ps.__bursts.Add(new Burst());
                __ps.__bursts[index] = burst;
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem __ps;
            internal ShapeModule(ParticleSystem ps) { __ps = ps; }
            public float radius { get { return __ps.__shapeRadius; } set { __ps.__shapeRadius = value; } }
        }

        public struct TextureSheetAnimationModule
        {
            private readonly ParticleSystem __ps;
            internal TextureSheetAnimationModule(ParticleSystem ps) { __ps = ps; }
            public MinMaxCurve startFrame { get { return __ps.__startFrame; } set { __ps.__startFrame = value; } }
        }
    }

    // ---- physics 2D ----
    public class Rigidbody2D : Component
    {
        public RigidbodyConstraints2D constraints { get; set; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        internal Vector2 __Center
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y);
            }
        }
        internal virtual Vector2 __HalfSize { get { return Vector2.zero; } }
        internal virtual float __Radius { get { return -1f; } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
        internal override Vector2 __HalfSize
        {
            get { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f); }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override float __Radius
        {
            get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); }
        }
    }

    public static class Physics2D
    {
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            return Physics2DShapes.Query(layerMask, c => Physics2DShapes.Overlap(c, point, radius, Vector2.zero));
        }
        /// <summary>
        /// The angle is ignored, and so is collider rotation, so every box is axis-aligned; Unity
        /// tests the rotated shapes.
        /// </summary>
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask)
        {
            Vector2 half = new Vector2(Math.Abs(size.x) / 2f, Math.Abs(size.y) / 2f);
            return Physics2DShapes.Query(layerMask, c => Physics2DShapes.Overlap(c, point, -1f, half));
        }
    }
}
