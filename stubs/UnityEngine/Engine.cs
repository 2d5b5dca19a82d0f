// Stand-in for the Unity engine (player loop): frame loop, messages, coroutines, Invoke, destruction, scenes, triggers, renderer visibility, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
    /// <summary>The host's handle on the engine stand-in: paths, the frame loop, scenes and reset.</summary>
    public static class Engine
    {
        public static string DataPath { get; private set; } = "";
        public static string PersistentDataPath { get; private set; }
        /// <summary>Seconds of game time per frame (unscaled), fixed so that runs repeat exactly.</summary>
        public static float FixedStep { get; set; } = 1f / 30f;
        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.Android;
        public static UnityEngine.SystemLanguage SystemLanguage { get; set; } = UnityEngine.SystemLanguage.English;
        public static string Version { get; set; } = "1.0";
        /// <summary>What Application.internetReachability reports; no network by default.</summary>
        public static NetworkReachability InternetReachability { get; set; } = NetworkReachability.NotReachable;
        public static string Identifier { get; set; } = "com.standin.game";
        /// <summary>Build list for loading scenes by index.</summary>
        public static List<string> SceneNames { get; } = new List<string>();
        public static string LoadedSceneName { get { return Runtime.SceneName; } }
        public static List<string> SceneHistory { get; } = new List<string>();
        /// <summary>Raised after a scene load has unloaded the old scene; the host may build the new scene's objects.</summary>
        public static event Action<string> SceneLoaded;
        public static List<string> OpenedUrls { get; } = new List<string>();
        public static List<string> Logs { get; } = new List<string>();
        public static List<string> Errors { get; } = new List<string>();
        public static List<Exception> Exceptions { get; } = new List<Exception>();
        public static bool EchoLog { get; set; }
        public static bool QuitRequested { get; private set; }

        public static void SetPaths(string dataPath, string persistentDataPath)
        {
            DataPath = dataPath;
            PersistentDataPath = persistentDataPath;
            if (persistentDataPath != null) System.IO.Directory.CreateDirectory(persistentDataPath);
            PlayerPrefs.__data = null;
        }

        public static string SceneName(int buildIndex) { return buildIndex >= 0 && buildIndex < SceneNames.Count ? SceneNames[buildIndex] : buildIndex.ToString(); }

        public static void Frame() { Runtime.Frame(); }
        public static void Frames(int n) { for (int i = 0; i < n; i++) Runtime.Frame(); }
        /// <summary>Runs frames until the condition holds (checked before each frame); returns whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Runtime.Frame();
            }
            return condition();
        }
        /// <summary>Runs frames for the given seconds of unscaled time.</summary>
        public static void RunSeconds(float seconds) { Frames((int)Math.Ceiling(seconds / FixedStep - 1e-4)); }

        /// <summary>Objects that Resources.Load returns for a path (e.g. a prefab a test builds), checked first.</summary>
        public static Dictionary<string, Object> ResourceObjects { get; } = new Dictionary<string, Object>();

        /// <summary>Makes a GameObject a prefab-like asset: not in any scene, never active in the hierarchy, no
        /// messages; Instantiate copies it into the scene. Build its children under it before adding components.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.__asset = true;
            Runtime.RefreshActive(go);
            return go;
        }

        /// <summary>A new empty prefab-like GameObject (see MakePrefab).</summary>
        public static GameObject NewPrefab(string name) { return MakePrefab(new GameObject(name)); }

        /// <summary>Makes GetKeyDown/GetKey report the key during the next frame.</summary>
        public static void PressKey(KeyCode key) { Input.__keysDown.Add(key); }

        /// <summary>Destroys every object and clears scenes, time, coroutines, PlayerPrefs cache and logs.</summary>
        public static void Reset(string sceneName = "")
        {
            Runtime.Reset(sceneName);
            SceneHistory.Clear();
            SceneLoaded = null;
            ResourceObjects.Clear();
            OpenedUrls.Clear();
            Logs.Clear();
            Errors.Clear();
            Exceptions.Clear();
            QuitRequested = false;
            PlayerPrefs.__data = null;
            UnityEngine.Random.InitState(0);
            Input.__keysDown.Clear();
            Social.Active = null;
        }

        /// <summary>Sends OnApplicationQuit to every live MonoBehaviour.</summary>
        public static void Quit()
        {
            QuitRequested = true;
            foreach (MonoBehaviour mb in Runtime.Behaviours()) if (mb.__awoken) Runtime.Send(mb, "OnApplicationQuit", null);
        }

        /// <summary>Sends OnApplicationPause(paused) to every live MonoBehaviour.</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in Runtime.Behaviours()) if (mb.__awoken) Runtime.Send(mb, "OnApplicationPause", new object[] { paused });
        }

        internal static void Log(string kind, object message)
        {
            string line = "[" + kind + "] " + (message is Exception e ? e.ToString() : message?.ToString() ?? "Null");
            if (Logs.Count >= 10000) Logs.RemoveRange(0, 2000);
            Logs.Add(line);
            if (kind == "Error" || kind == "Exception") Errors.Add(line);
            if (EchoLog) Console.WriteLine(line);
        }

        internal static void RaiseSceneLoaded(string name) { SceneLoaded?.Invoke(name); }
    }

    internal sealed class InvokeEntry
    {
        public MonoBehaviour Owner;
        public string Method;
        public double Due;
        public float Repeat;
        public int Frame;
    }

    internal static class Runtime
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<InvokeEntry> Invokes = new List<InvokeEntry>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, double>> PendingDestroy = new List<KeyValuePair<Object, double>>();
        private static readonly List<AsyncOperation> PendingOps = new List<AsyncOperation>();
        private static readonly Dictionary<long, Collider2D[]> Touching = new Dictionary<long, Collider2D[]>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> Methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static double time, unscaledTime;
        private static bool inFrame, endOfFrame;
        private static string pendingScene;
        internal static string SceneName = "";

        internal static void Reset(string sceneName)
        {
            foreach (GameObject go in Objects.ToArray()) if (go.transform == null || go.transform.parent == null) DestroyNow(go);
            Objects.Clear();
            Invokes.Clear();
            Coroutines.Clear();
            PendingDestroy.Clear();
            PendingOps.Clear();
            Touching.Clear();
            Visible.Clear();
            time = unscaledTime = 0;
            Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            inFrame = endOfFrame = false;
            pendingScene = null;
            SceneName = sceneName ?? "";
        }

        // ---- messages ----
        private static MethodInfo Find(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (Methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == argc && !m.IsGenericMethodDefinition) { found = m; break; }
                }
            }
            Methods[key] = found;
            return found;
        }

        /// <summary>Calls the named method if the behaviour has one; an IEnumerator result is started as a coroutine.</summary>
        internal static void Send(MonoBehaviour mb, string name, object[] args)
        {
            MethodInfo m = Find(mb.GetType(), name, args == null ? 0 : args.Length);
            if (m == null) return;
            object result;
            try
            {
                result = m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
                return;
            }
            if (result is IEnumerator routine) StartCoroutine(mb, routine, name);
        }

        internal static void Report(Exception e)
        {
            Engine.Exceptions.Add(e);
            Engine.Log("Exception", e);
        }

        internal static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in Objects.ToArray())
            {
                foreach (Component c in go.__components.ToArray()) if (c is MonoBehaviour mb && !mb.__destroyed) list.Add(mb);
            }
            return list;
        }

        // ---- components and activation ----
        internal static Component AddComponent(GameObject go, Type type, bool messages)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) throw new ArgumentException("AddComponent: not a component type: " + type);
            if (typeof(Transform).IsAssignableFrom(type)) return ReplaceTransform(go, type);
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (go.GetComponent(rc.m_Type0) == null) AddComponent(go, rc.m_Type0, messages);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            if (!Cloner.IsEngine(type)) InitSerialized(c, 0);
            c.__go = go;
            go.__components.Add(c);
            if (messages && go.__live) Activate(c);
            return c;
        }

        // Unity's serializer never leaves a serialized string, array, List<T> or [Serializable] class field null.
        private static void InitSerialized(object o, int depth)
        {
            for (Type t = o.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(o) != null) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(o, "");
                    else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
                    else if (depth < 7 && ft.IsClass && !ft.IsAbstract && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
                        && !typeof(System.Collections.IDictionary).IsAssignableFrom(ft) && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    {
                        object v = Activator.CreateInstance(ft, true);
                        InitSerialized(v, depth + 1);
                        f.SetValue(o, v);
                    }
                }
            }
        }

        private static Transform ReplaceTransform(GameObject go, Type type)
        {
            Transform old = go.__transform;
            if (type.IsInstanceOfType(old)) return old;
            var t = (Transform)Activator.CreateInstance(type, true);
            t.__go = go;
            t.__CopyFrom(old);
            t.__parent = old.__parent;
            if (t.__parent != null) t.__parent.__children[t.__parent.__children.IndexOf(old)] = t;
            foreach (Transform child in old.__children) { child.__parent = t; t.__children.Add(child); }
            go.__components[go.__components.IndexOf(old)] = t;
            go.__transform = t;
            old.__destroyed = true;
            return t;
        }

        private static void Activate(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.__destroyed) return;
            if (!mb.__awoken)
            {
                mb.__awoken = true;
                Send(mb, "Awake", null);
            }
            if (mb.enabled && !mb.__destroyed && mb.__go.__live) Send(mb, "OnEnable", null);
        }

        internal static void RefreshActive(GameObject go)
        {
            if (go == null || go.__destroyed) return;
            bool now = go.activeInHierarchy;
            if (now == go.__live) return;
            go.__live = now;
            foreach (Component c in go.__components.ToArray())
            {
                if (now) Activate(c);
                else if (c is MonoBehaviour mb && mb.__awoken && !mb.__destroyed)
                {
                    if (mb.enabled) Send(mb, "OnDisable", null);
                    StopCoroutines(mb, x => true);
                }
            }
            foreach (Transform child in go.__transform.__children.ToArray()) RefreshActive(child.__go);
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (!(b is MonoBehaviour mb)) return;
            if (enabled) Activate(mb);
            else if (mb.__awoken) Send(mb, "OnDisable", null);
        }

        // ---- destruction ----
        internal static void Destroy(Object obj, float delay)
        {
            if ((object)obj == null || obj.__destroyed) return;
            PendingDestroy.Add(new KeyValuePair<Object, double>(obj, time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.__destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.__transform.__children.ToArray()) DestroyNow(child.__go);
                foreach (Component c in go.__components.ToArray()) Retire(c);
                go.__transform.__parent?.__children.Remove(go.__transform);
                go.__destroyed = true;
                go.__live = false;
                Objects.Remove(go);
                foreach (Component c in go.__components) c.__destroyed = true;
            }
            else if (obj is Component c)
            {
                if (c is Transform) return;
                Retire(c);
                c.__destroyed = true;
                c.__go?.__components.Remove(c);
            }
            else obj.__destroyed = true;
        }

        private static void Retire(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.__destroyed) return;
            if (mb.__awoken)
            {
                if (mb.enabled && mb.__go.__live) Send(mb, "OnDisable", null);
                Send(mb, "OnDestroy", null);
            }
            StopCoroutines(mb, x => true);
            Invokes.RemoveAll(i => i.Owner == mb);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (mb.__destroyed || mb.__go == null || !mb.__go.activeInHierarchy)
            {
                Engine.Log("Error", "Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { Routine = routine, Owner = mb, MethodName = methodName };
            Coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in Coroutines) if (c.Owner == mb && which(c)) c.Done = true;
        }

        private static void Step(Coroutine c)
        {
            try
            {
                if (!c.Routine.MoveNext())
                {
                    c.Done = true;
                    // A coroutine waiting on this one resumes at once, as in Unity.
                    foreach (Coroutine w in Coroutines.ToArray())
                    {
                        if (w.Waiting == c && !w.Done && !w.Owner.__destroyed && w.Owner.__go.activeInHierarchy) Step(w);
                    }
                    return;
                }
            }
            catch (Exception e)
            {
                c.Done = true;
                Report(e);
                return;
            }
            object y = c.Routine.Current;
            c.ResumeFrame = Time.frameCount + 1;
            c.Waiting = y;
            if (y is WaitForEndOfFrame && inFrame && !endOfFrame) c.ResumeFrame = Time.frameCount;
            else if (y is WaitForSeconds ws) c.WaitUntilTime = (float)(time + ws.Seconds);
            else if (y is WaitForSecondsRealtime wr) c.WaitUntilTime = (float)(unscaledTime + wr.Seconds);
            else if (y is IEnumerator inner && !c.Owner.__destroyed) c.Waiting = StartCoroutine(c.Owner, inner, null);
        }

        private static bool Ready(Coroutine c)
        {
            if (c.Waiting is WaitForEndOfFrame) return endOfFrame && Time.frameCount >= c.ResumeFrame;
            if (endOfFrame || Time.frameCount < c.ResumeFrame) return false;
            switch (c.Waiting)
            {
                case WaitForSeconds _: return time >= c.WaitUntilTime - 1e-5;
                case WaitForSecondsRealtime _: return unscaledTime >= c.WaitUntilTime - 1e-5;
                case WaitUntil wu: return wu.Predicate();
                case Coroutine inner: return inner.Done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine c in Coroutines.ToArray())
            {
                if (c.Done) continue;
                if (c.Owner.__destroyed || !c.Owner.__go.activeInHierarchy) { c.Done = true; continue; }
                bool ready;
                try { ready = Ready(c); }
                catch (Exception e) { c.Done = true; Report(e); continue; }
                if (ready) Step(c);
            }
            Coroutines.RemoveAll(c => c.Done);
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour mb, string method, float delay, float repeat)
        {
            Invokes.Add(new InvokeEntry { Owner = mb, Method = method, Due = time + delay, Repeat = repeat, Frame = Time.frameCount });
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in Invokes.ToArray())
            {
                if (!Invokes.Contains(e)) continue;
                if (e.Owner.__destroyed) { Invokes.Remove(e); continue; }
                // An entry never fires in the frame it was added, even with zero delay, and it is
                // checked once per frame against scaled time. With 1/30 s frames, Invoke with 0.05
                // s from time 0 skips frame 1 (0.033) and fires in frame 2 (about 0.067). A
                // positive repeat moves Due on by the interval from the old due time, zero fires
                // every frame, and a negative repeat marks a one-shot entry that is removed as it
                // fires.
                if (e.Frame >= Time.frameCount || time < e.Due - 1e-5) continue;
                if (e.Repeat > 0f) e.Due += e.Repeat;
                else if (e.Repeat == 0f) e.Due = time;
                else Invokes.Remove(e);
                e.Frame = Time.frameCount;
                Send(e.Owner, e.Method, null);
            }
        }

        // ---- scenes ----
        internal static AsyncOperation RequestScene(string name, bool async)
        {
            Engine.SceneHistory.Add(name);
            if (!async)
            {
                pendingScene = name;
                return null;
            }
            var op = new AsyncOperation(Time.frameCount + 1, () => LoadScene(name));
            PendingOps.Add(op);
            return op;
        }

        private static void LoadScene(string name)
        {
            foreach (GameObject go in Objects.ToArray())
            {
                // Roots that are not kept with DontDestroyOnLoad and are not prefab assets are
                // destroyed with OnDisable and OnDestroy. Unlike Unity, no scene file is read, so
                // the new scene holds only what Engine.SceneLoaded handlers build.
                if (!go.__destroyed && go.__transform.__parent == null && !go.__dontDestroy && !go.__asset) DestroyNow(go);
            }
            SceneName = name;
            Engine.RaiseSceneLoaded(name);
        }

        // ---- triggers ----
        private static List<Collider2D> LiveColliders()
        {
            var list = new List<Collider2D>();
            foreach (GameObject go in Objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.__components) if (c is Collider2D col && col.enabled && !col.__destroyed) list.Add(col);
            }
            return list;
        }

        private static void SendTrigger(Collider2D to, Collider2D other, string message)
        {
            if (to.__destroyed || to.__go == null) return;
            foreach (Component c in to.__go.__components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.__awoken && !mb.__destroyed) Send(mb, message, new object[] { other });
            }
        }

        private static void RunTriggers()
        {
            List<Collider2D> cols = LiveColliders();
            var now = new HashSet<long>();
            for (int i = 0; i < cols.Count; i++)
            {
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider2D a = cols[i], b = cols[j];
                    // Unlike Unity, which needs a Rigidbody2D on at least one of the pair, any two
                    // enabled colliders on different active objects start touching when either is
                    // a trigger, and OnTriggerStay2D is never sent. Each pair is keyed with the
                    // smaller id in the high 32 bits, so ids 3 and 7 give (3 << 32) | 7 in either
                    // order.
                    if (a.__go == b.__go || !(a.isTrigger || b.isTrigger) || !Physics2DShapes.Overlap(a, b)) continue;
                    long key = ((long)Math.Min(a.__id, b.__id) << 32) | (uint)Math.Max(a.__id, b.__id);
                    now.Add(key);
                    if (Touching.ContainsKey(key)) continue;
                    Touching[key] = new[] { a, b };
                    if (a.isActiveAndEnabled && b.isActiveAndEnabled) SendTrigger(a, b, "OnTriggerEnter2D");
                    if (a.isActiveAndEnabled && b.isActiveAndEnabled) SendTrigger(b, a, "OnTriggerEnter2D");
                }
            }
            foreach (KeyValuePair<long, Collider2D[]> kv in new List<KeyValuePair<long, Collider2D[]>>(Touching))
            {
                if (now.Contains(kv.Key)) continue;
                Touching.Remove(kv.Key);
                SendTrigger(kv.Value[0], kv.Value[1], "OnTriggerExit2D");
                SendTrigger(kv.Value[1], kv.Value[0], "OnTriggerExit2D");
            }
        }

        // ---- renderer visibility ----
        private static readonly HashSet<Renderer> Visible = new HashSet<Renderer>();

        /// <summary>A live, enabled renderer whose position is inside the main camera's view is visible;
        /// OnBecameVisible / OnBecameInvisible go to the behaviours on its object when that changes.</summary>
        private static void RunVisibility()
        {
            Camera cam = Camera.main;
            var now = new HashSet<Renderer>();
            foreach (GameObject go in Objects.ToArray())
            {
                if (cam == null || !go.activeInHierarchy) continue;
                foreach (Component c in go.__components)
                {
                    if (!(c is Renderer r) || !r.enabled || r.__destroyed) continue;
                    // Unlike Unity, which tests renderer bounds against every camera, only the
                    // object's position is tested against the main camera's orthographic
                    // rectangle. An orthographicSize of 5 gives a half height of 5 and a half
                    // width of 5 × 1920 / 1080 ≈ 8.89.
                    Vector3 d = go.__transform.position - cam.transform.position;
                    float h = cam.orthographicSize, w = h * Screen.width / Screen.height;
                    if (Math.Abs(d.x) <= w && Math.Abs(d.y) <= h) now.Add(r);
                }
            }
            foreach (Renderer r in now) if (Visible.Add(r)) SendAll(r.__go, "OnBecameVisible");
            foreach (Renderer r in new List<Renderer>(Visible))
            {
                if (now.Contains(r)) continue;
                Visible.Remove(r);
                if (!r.__destroyed && r.__go.activeInHierarchy) SendAll(r.__go, "OnBecameInvisible");
            }
        }

        private static void SendAll(GameObject go, string message)
        {
            foreach (Component c in go.__components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.__awoken && !mb.__destroyed && mb.enabled) Send(mb, message, null);
            }
        }

        // ---- the frame ----
        private static void Call(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (!mb.__destroyed && mb.isActiveAndEnabled && mb.__started) Send(mb, message, null);
            }
        }

        private static void Between()
        {
            foreach (AsyncOperation op in PendingOps.ToArray()) if (op.__Poll()) PendingOps.Remove(op);
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        /// <summary>
        /// Each call is one simulated frame of Engine.FixedStep seconds, run in this order: Start
        /// for behaviours not yet started, trigger enter and exit, Update, Invoke, coroutines,
        /// LateUpdate, visibility, end-of-frame coroutines, then due Destroy calls. Pending scene
        /// loads and async operations are polled before and after. Unlike Unity, there is no
        /// FixedUpdate or physics step, and time never depends on the real clock.
        /// </summary>
        internal static void Frame()
        {
            Between();
            inFrame = true;
            float step = Engine.FixedStep;
            Time.frameCount++;
            time += (double)step * Time.timeScale;
            unscaledTime += step;
            Time.deltaTime = step * Time.timeScale;
            Time.unscaledDeltaTime = step;
            Time.time = (float)time;
            Time.unscaledTime = (float)unscaledTime;

            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.__destroyed || !mb.isActiveAndEnabled || mb.__started) continue;
                mb.__started = true;
                Send(mb, "Start", null);
            }
            RunTriggers();
            Call("Update");
            RunInvokes();
            RunCoroutines();
            Call("LateUpdate");
            RunVisibility();
            endOfFrame = true;
            RunCoroutines();
            endOfFrame = false;
            foreach (KeyValuePair<Object, double> kv in PendingDestroy.ToArray())
            {
                if (kv.Value > time + 1e-5) continue;
                PendingDestroy.Remove(kv);
                DestroyNow(kv.Key);
            }
            Input.__keysDown.Clear();
            inFrame = false;
            Between();
        }
    }

    internal static class Physics2DShapes
    {
        /// <summary>Does collider c overlap a circle (radius >= 0) or a box of half size h (radius < 0) at p?</summary>
        internal static bool Overlap(Collider2D c, Vector2 p, float radius, Vector2 half)
        {
            Vector2 cc = c.__Center;
            float cr = c.__Radius;
            Vector2 ch = c.__HalfSize;
            if (cr >= 0 && radius >= 0) return Vector2.Distance(cc, p) <= cr + radius;
            if (cr < 0 && radius < 0) return Math.Abs(cc.x - p.x) <= ch.x + half.x && Math.Abs(cc.y - p.y) <= ch.y + half.y;
            // Shapes are axis-aligned and rotation is ignored. A circle against a box is tested
            // from the box point nearest the circle centre: a circle at (0, 0) with radius 0.5 and
            // a box at (1, 0) with half size (0.5, 0.5) give nearest point (0.5, 0) at distance
            // 0.5, so they touch.
            Vector2 circle = cr >= 0 ? cc : p, box = cr >= 0 ? p : cc, bh = cr >= 0 ? half : ch;
            float r = cr >= 0 ? cr : radius;
            var closest = new Vector2(Mathf.Clamp(circle.x, box.x - bh.x, box.x + bh.x), Mathf.Clamp(circle.y, box.y - bh.y, box.y + bh.y));
            return Vector2.Distance(closest, circle) <= r;
        }

        internal static bool Overlap(Collider2D a, Collider2D b) { return Overlap(a, b.__Center, b.__Radius, b.__HalfSize); }

        internal static Collider2D[] Query(int layerMask, Func<Collider2D, bool> hit)
        {
            var found = new List<Collider2D>();
            foreach (GameObject go in Runtime.Objects.ToArray())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Component c in go.__components)
                {
                    if (c is Collider2D col && col.enabled && !col.__destroyed && hit(col)) found.Add(col);
                }
            }
            return found.ToArray();
        }
    }

    /// <summary>
    /// Default for Social.Active: authentication and score reports always call back with false, and
    /// the user is never authenticated, so nothing is sent anywhere.
    /// </summary>
    internal sealed class LocalSocialPlatform : UnityEngine.SocialPlatforms.ISocialPlatform, UnityEngine.SocialPlatforms.ILocalUser
    {
        public UnityEngine.SocialPlatforms.ILocalUser localUser { get { return this; } }
        public void ReportScore(long score, string board, Action<bool> callback) { callback?.Invoke(false); }
        public void Authenticate(Action<bool> callback) { callback?.Invoke(false); }
        public bool authenticated { get { return false; } }
    }

    /// <summary>Instantiate: deep copy of a GameObject tree; references inside the tree point at the copies.</summary>
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.__go;
            if (src == null)
            {
                Object copy = original.__MemberwiseCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(src, map);
            clone.name = src.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> kv in map)
            {
                if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map, 0);
            }
            Transform t = clone.__transform, s = src.__transform;
            bool keepWorld = parent == null || worldSpace;
            if (parent != null)
            {
                t.__parent = parent;
                parent.__children.Add(t);
            }
            if (keepWorld)
            {
                t.position = position ?? s.position;
                t.rotation = rotation ?? s.rotation;
            }
            Runtime.RefreshActive(clone);
            return map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(true) { __name = src.__name, tag = src.tag, layer = src.layer, __activeSelf = src.__activeSelf };
            map[src] = go;
            foreach (Component c in src.__components)
            {
                if (c.__destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.__go = go;
                go.__components.Add(copy);
                map[c] = copy;
                if (c is Transform t)
                {
                    go.__transform = (Transform)copy;
                    go.__transform.__CopyFrom(t);
                }
            }
            foreach (Transform child in src.__transform.__children)
            {
                GameObject cg = CloneTree(child.__go, map);
                cg.__transform.__parent = go.__transform;
                go.__transform.__children.Add(cg.__transform);
            }
            return go;
        }

        internal static bool IsEngine(Type t) { return t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace == "TMPro"); }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour) || t == typeof(Transform)) continue;
                bool engine = IsEngine(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
                    if (!engine && !serialized) continue;
                    if (CopyValue(f.GetValue(src), map, depth, engine, out object v)) f.SetValue(dst, v);
                }
            }
        }

        private static bool CopyValue(object v, Dictionary<Object, Object> map, int depth, bool engine, out object result)
        {
            result = v;
            if (v == null || v is string || v.GetType().IsValueType) return true;
            if (v is Object o)
            {
                if (map.TryGetValue(o, out Object m)) result = m;
                return true;
            }
            if (v is UnityEventBase)
            {
                // Every UnityEvent field in the copy becomes a new empty event, so persistent
                // listeners set on the source are dropped; Unity's Instantiate copies them.
                result = Activator.CreateInstance(v.GetType(), true);
                return true;
            }
            Type type = v.GetType();
            if (depth > 10) return false;
            if (v is Array arr)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1, engine, out object e) ? e : null, i);
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)v) copy.Add(CopyValue(item, map, depth + 1, engine, out object e) ? e : null);
                result = copy;
                return true;
            }
            if (engine)
            {
                if (v is IDictionary dict && type.GetConstructor(Type.EmptyTypes) != null)
                {
                    var copy = (IDictionary)Activator.CreateInstance(type);
                    foreach (DictionaryEntry de in dict) copy[de.Key] = CopyValue(de.Value, map, depth + 1, true, out object e) ? e : null;
                    result = copy;
                }
                return true;
            }
            if (type.IsSerializable && !(v is Delegate) && !(v is IDictionary) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object copy = Activator.CreateInstance(type, true);
                CopyFields(v, copy, map, depth + 1);
                result = copy;
                return true;
            }
            return false;
        }
    }
}
