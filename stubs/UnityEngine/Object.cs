// Stand-in for the Unity engine (UnityEngine core): Object, GameObject, Component, Transform, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    public class Object
    {
        private static int __nextId;
        internal int __id = ++__nextId;
        internal bool __destroyed;
        internal string __name = "";

        public string name
        {
            get { return this is Component c && c.__go != null ? c.__go.__name : __name; }
            set { if (this is Component c && c.__go != null) c.__go.__name = value; else __name = value; }
        }

        internal Object __MemberwiseCopy() { Object o = (Object)MemberwiseClone(); o.__id = ++__nextId; return o; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && __destroyed; }
        public override int GetHashCode() { return __id; }

        private static bool Alive(Object o) { return (object)o != null && !o.__destroyed; }
        public static implicit operator bool(Object exists) { return Alive(exists); }
        public static bool operator ==(Object x, Object y)
        {
            if ((object)y == null) return !Alive(x);
            if ((object)x == null) return !Alive(y);
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Instantiate(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Cloner.Instantiate(original, parent, instantiateInWorldSpace, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, null, false, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Cloner.Instantiate(original, parent, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

        public static void Destroy(Object obj) { Runtime.Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { Runtime.Destroy(obj, t); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.__go;
            // The flag is set on any object, root or child, without a message, while Unity logs a
            // warning when DontDestroyOnLoad is given an object that is not at the root.
            if (go != null) go.__dontDestroy = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in Runtime.Objects.ToArray())
            {
                if (!go || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.__components)
                {
                    if (c && type.IsInstanceOfType(c)) found.Add(c);
                }
            }
            Array arr = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
            return (Object[])arr;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> __components = new List<Component>();
        internal Transform __transform;
        internal bool __activeSelf = true;
        internal bool __live;            // messages sent for being active in the hierarchy
        internal bool __dontDestroy;
        internal bool __asset;           // prefab-like: outside every scene, never active in the hierarchy
        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            __name = name;
            __transform = new Transform();
            __transform.__go = this;
            __components.Add(__transform);
            Runtime.Objects.Add(this);
            __live = true;
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(bool bare) { Runtime.Objects.Add(this); }

        public Transform transform { get { return __transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return __activeSelf; } }
        public bool activeInHierarchy
        {
            get { return !__destroyed && __activeSelf && (__transform.__parent == null ? !__asset : __transform.__parent.__go.activeInHierarchy); }
        }
        /// <summary>
        /// Any string is accepted as a tag in this stub, while Unity throws when a tag that is not
        /// defined in the project is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored as the layer here, while Unity accepts only layers 0 to 31 and reports
        /// an error for other values.
        /// </summary>
        public int layer { get; set; }
        public SceneManagement.Scene scene
        {
            get
            {
                Transform root = __transform.root;
                return root.__go.__asset ? default(SceneManagement.Scene) : new SceneManagement.Scene(root.__go.__dontDestroy ? "DontDestroyOnLoad" : Runtime.SceneName);
            }
        }

        public void SetActive(bool value)
        {
            if (__activeSelf == value) return;
            __activeSelf = value;
            Runtime.RefreshActive(this);
        }
        public bool CompareTag(string tag) { return this.tag == tag; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType) { return Runtime.AddComponent(this, componentType, true); }

        public T GetComponent<T>()
        {
            foreach (Component c in __components) if (c is T t && !c.__destroyed) return t;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (Component c in __components) if (type.IsInstanceOfType(c) && !c.__destroyed) return c;
            return null;
        }
        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.__components) if (c is T t && !c.__destroyed) list.Add(t);
            foreach (Transform child in go.__transform.__children) Collect(child.__go, includeInactive, list);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = __transform; t != null; t = t.__parent)
            {
                if (!t.__go.activeInHierarchy) continue;
                T c = t.__go.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            // A name with '/' is a path: its first part names an object (a root one after a leading '/').
            string[] path = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (GameObject go in Runtime.Objects.ToArray())
            {
                if (!go.activeInHierarchy || go.name != path[0] || (name.StartsWith('/') && go.__transform.__parent != null)) continue;
                Transform found = path.Length == 1 ? go.__transform : go.__transform.Find(path[1]);
                if (found != null && found.__go.activeInHierarchy) return found.__go;
            }
            return null;
        }
        /// <summary>
        /// A tag that no object carries, defined or not, gives null in this stub, while Unity
        /// throws for a tag that is not defined in the project.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Runtime.Objects.ToArray())
            {
                if (go.activeInHierarchy && go.tag == tag) return go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject __go;

        public GameObject gameObject { get { return __go; } }
        public Transform transform { get { return __go?.__transform; } }
        public string tag { get { return __go.tag; } set { __go.tag = value; } }
        public bool CompareTag(string tag) { return __go.tag == tag; }
        public T GetComponent<T>() { return __go == null ? default(T) : __go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return __go?.GetComponent(type); }
        public T GetComponentInChildren<T>() { return __go.GetComponentInChildren<T>(); }
        public T GetComponentInParent<T>() { return __go.GetComponentInParent<T>(); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform __parent;
        internal readonly List<Transform> __children = new List<Transform>();
        private Vector3 __localPosition;
        private Quaternion __localRotation = Quaternion.identity;
        private Vector3 __localScale = Vector3.one;

        public bool hasChanged { get; set; }
        public Vector3 localPosition { get { return __localPosition; } set { __localPosition = value; hasChanged = true; } }
        public Quaternion localRotation { get { return __localRotation; } set { __localRotation = value; hasChanged = true; } }
        public Vector3 localScale { get { return __localScale; } set { __localScale = value; hasChanged = true; } }
        public Vector3 lossyScale { get { return __parent == null ? __localScale : Vector3.Scale(__parent.lossyScale, __localScale); } }

        public Vector3 position
        {
            get { return __parent == null ? __localPosition : __parent.TransformPoint(__localPosition); }
            set { localPosition = __parent == null ? value : __parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return __parent == null ? __localRotation : __parent.rotation * __localRotation; }
            set { localRotation = __parent == null ? value : Quaternion.Inverse(__parent.rotation) * value; }
        }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 q = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : q.x / s.x, s.y == 0 ? 0 : q.y / s.y, s.z == 0 ? 0 : q.z / s.z);
        }

        public Transform parent { get { return __parent; } set { SetParent(value, true); } }
        public Transform root { get { return __parent == null ? this : __parent.root; } }
        public int childCount { get { return __children.Count; } }
        public void SetParent(Transform parent) { SetParent(parent, true); }
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 p = position, s = lossyScale;
            Quaternion r = rotation;
            __parent?.__children.Remove(this);
            __parent = parent;
            parent?.__children.Add(this);
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                localScale = new Vector3(ps.x == 0 ? s.x : s.x / ps.x, ps.y == 0 ? s.y : s.y / ps.y, ps.z == 0 ? s.z : s.z / ps.z);
            }
            Runtime.RefreshActive(__go);
        }
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, while Unity
        /// throws its own UnityException for a child index out of bounds.
        /// </summary>
        public Transform GetChild(int index) { return __children[index]; }
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.__children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public void SetSiblingIndex(int index)
        {
            // A root transform keeps its place in this stub, while Unity's SetSiblingIndex also
            // reorders root objects within their scene.
            if (__parent == null) return;
            List<Transform> list = __parent.__children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public IEnumerator GetEnumerator() { return __children.ToArray().GetEnumerator(); }

        internal void __CopyFrom(Transform other)
        {
            __localPosition = other.__localPosition;
            __localRotation = other.__localRotation;
            __localScale = other.__localScale;
        }
    }

    public class Behaviour : Component
    {
        private bool __enabled = true;
        public bool enabled
        {
            get { return __enabled; }
            set
            {
                if (__enabled == value) return;
                __enabled = value;
                if (__go != null && __go.__live && !__destroyed) Runtime.EnabledChanged(this, value);
            }
        }
        public bool isActiveAndEnabled { get { return __enabled && !__destroyed && __go != null && __go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool __awoken, __started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Runtime.StartCoroutine(this, routine, null); }
        public void StopCoroutine(IEnumerator routine) { Runtime.StopCoroutines(this, c => c.Routine == routine); }
        public void StopCoroutine(Coroutine routine) { Runtime.StopCoroutines(this, c => c == routine); }
        public void StopCoroutine(string methodName) { Runtime.StopCoroutines(this, c => c.MethodName == methodName); }
        public void StopAllCoroutines() { Runtime.StopCoroutines(this, c => true); }

        public void Invoke(string methodName, float time) { Runtime.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Runtime.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke(string methodName) { Runtime.Invokes.RemoveAll(i => i.Owner == this && i.Method == methodName); }
        public bool IsInvoking(string methodName) { return Runtime.Invokes.Exists(i => i.Owner == this && i.Method == methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class ScriptableObject : Object
    {
    }

    public class StateMachineBehaviour : ScriptableObject
    {
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator Routine;
        internal MonoBehaviour Owner;
        internal string MethodName;
        internal object Waiting;
        internal float WaitUntilTime;
        internal int ResumeFrame;
        internal bool Done;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal float Seconds;
        public WaitForSecondsRealtime(float time) { Seconds = time; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal Func<bool> Predicate;
        public WaitUntil(Func<bool> predicate) { Predicate = predicate; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int DoneFrame;
        internal Action OnActivate;
        internal bool __done;
        internal AsyncOperation() { __done = true; }
        internal AsyncOperation(int doneFrame, Action onActivate) { DoneFrame = doneFrame; OnActivate = onActivate; }
        public bool allowSceneActivation { get; set; } = true;
        public bool isDone { get { return __done; } }
        /// <summary>
        /// Progress jumps from 0 straight to 0.9 once the done frame is reached, and to 1 on
        /// activation, while Unity reports values that rise through that range as loading goes on.
        /// </summary>
        public float progress { get { return __done ? 1f : (Time.frameCount >= DoneFrame ? 0.9f : 0f); } }

        // Called by the loop between frames.
        internal bool __Poll()
        {
            if (__done || Time.frameCount < DoneFrame || !allowSceneActivation) return __done;
            __done = true;
            OnActivate?.Invoke();
            return true;
        }
    }
}
