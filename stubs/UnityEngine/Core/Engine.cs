// Plain stand-in for the Unity engine (UnityEngine): the engine's inner loop (lifecycle, frames, messages, cloning, destroying, scenes). Not Unity's code; written from how src/ calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Due;
            public float Rate;
        }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Behaviour> Behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> Invokes = new List<InvokeEntry>();
        internal static readonly List<KeyValuePair<Object, double>> PendingDestroy = new List<KeyValuePair<Object, double>>();
        internal static readonly List<KeyValuePair<string, Object>> Assets = new List<KeyValuePair<string, Object>>();
        internal static readonly Dictionary<int, KeyValuePair<string, Action>> Scenes = new Dictionary<int, KeyValuePair<string, Action>>();
        internal static readonly List<string> Log = new List<string>();
        internal static readonly List<string> Errors = new List<string>();
        internal static object PendingLevel;
        internal static bool QuitRequested;
        internal static double TimeD;
        internal static int CurrentFrame;

        internal static Vector3 MousePosition;
        internal static bool PointerOverUI;
        internal static readonly HashSet<string> Held = new HashSet<string>();
        internal static HashSet<string> HeldBefore = new HashSet<string>();
        internal static readonly HashSet<string> Down = new HashSet<string>();
        internal static readonly HashSet<string> Up = new HashSet<string>();
        internal static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();

        internal class Handler
        {
            public MethodInfo Method;
            public Type Param;
        }

        static readonly Dictionary<Type, Dictionary<string, Handler[]>> MethodCache = new Dictionary<Type, Dictionary<string, Handler[]>>();
        static readonly object[] NoArgs = new object[0];

        internal static bool IsAlive(Object o) { return (object)o != null && !o._destroyed; }

        internal static IEnumerable<GameObject> AllGameObjects
        {
            get { return Objects.FindAll(g => !g._destroyed && !g._transform.root.gameObject._isAsset); }
        }

        static Handler FindMethod(Type type, string name, object value, bool withArg)
        {
            Dictionary<string, Handler[]> byName;
            if (!MethodCache.TryGetValue(type, out byName))
            {
                Dictionary<string, List<Handler>> lists = new Dictionary<string, List<Handler>>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        ParameterInfo[] ps = m.GetParameters();
                        if (m.IsGenericMethodDefinition || ps.Length > 1) continue;
                        List<Handler> list;
                        if (!lists.TryGetValue(m.Name, out list)) lists[m.Name] = list = new List<Handler>();
                        list.Add(new Handler { Method = m, Param = ps.Length == 1 ? ps[0].ParameterType : null });
                    }
                byName = new Dictionary<string, Handler[]>();
                foreach (KeyValuePair<string, List<Handler>> kv in lists) byName[kv.Key] = kv.Value.ToArray();
                MethodCache[type] = byName;
            }
            Handler[] all;
            if (!byName.TryGetValue(name, out all)) return null;
            Handler pick = null;
            foreach (Handler h in all)
            {
                if (h.Param != null && (value == null || h.Param.IsInstanceOfType(value)))
                {
                    if (withArg) return h;
                    if (pick == null) pick = h;
                }
                else if (h.Param == null)
                {
                    if (!withArg) return h;
                    if (pick == null) pick = h;
                }
            }
            return pick;
        }

        static object Run(object target, Handler h, object value)
        {
            object[] args = NoArgs;
            if (h.Param != null)
                args = new object[] { value == null && h.Param.IsValueType ? Activator.CreateInstance(h.Param) : value };
            try
            {
                object result = h.Method.Invoke(target, args);
                if (result is IEnumerator e && h.Method.ReturnType == typeof(IEnumerator) && target is MonoBehaviour mb && !mb._destroyed)
                    mb.StartCoroutine(e);
                return result;
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException ?? ex);
                return null;
            }
        }

        internal static void Call(object target, string name)
        {
            Handler h = FindMethod(target.GetType(), name, null, false);
            if (h != null && h.Param == null) Run(target, h, null);
        }

        internal static bool Send(GameObject go, string name, object value)
        {
            if (!go.activeInHierarchy) return false;
            bool found = false;
            foreach (Component c in go._components.ToArray())
            {
                if (c._destroyed) continue;
                Handler h = FindMethod(c.GetType(), name, value, value != null);
                if (h == null) continue;
                found = true;
                Run(c, h, value);
            }
            return found;
        }

        internal static void Refresh(Behaviour b)
        {
            if (b._destroyed) return;
            bool active = b._gameObject.activeInHierarchy;
            if (active && !b._awoken)
            {
                b._awoken = true;
                Call(b, "Awake");
                active = b._gameObject.activeInHierarchy;
            }
            bool run = active && b.enabled && !b._destroyed;
            if (run && !b._running)
            {
                b._running = true;
                Call(b, "OnEnable");
            }
            else if (!run && b._running)
            {
                b._running = false;
                Call(b, "OnDisable");
            }
            if (!active && b is MonoBehaviour) StopCoroutines(b);
        }

        static void StopCoroutines(Behaviour b)
        {
            foreach (Coroutine c in Coroutines)
                if (c._owner == (object)b) c._done = true;
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
                if (c is Behaviour b) Refresh(b);
            foreach (Transform child in go._transform._children.ToArray())
                RefreshTree(child.gameObject);
        }

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // A shallow copy whose reference fields, lists and arrays included, stay shared
                // with the original, while Unity's Instantiate gives the clone its own copy of the
                // serialized data.
                Object copy = (Object)CloneMethod.Invoke(original, null);
                copy._id = Object.NewId();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneObjects(source, null, map);
            foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(map))
                if (kv.Key is Component c)
                {
                    CopyFields(c, kv.Value, c.GetType(), map);
                    if (c is Behaviour b) ((Behaviour)kv.Value)._enabled = b._enabled;
                }
            root.name = source.name + "(Clone)";
            root._transform._localPosition = position ?? source._transform.position;
            root._transform._localRotation = rotation ?? source._transform.rotation;
            RefreshTree(root);
            return (Object)map[original];
        }

        static readonly MethodInfo CloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static GameObject CloneObjects(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            GameObject g = new GameObject(source.name);
            g.tag = source.tag;
            g.layer = source.layer;
            g._activeSelf = source._activeSelf;
            map[source] = g;
            foreach (Component c in source._components)
                if (!c._destroyed) map[c] = g.AddComponentRaw(c.GetType());
            Transform t = g._transform, st = source._transform;
            t._localPosition = st._localPosition;
            t._localRotation = st._localRotation;
            t._localScale = st._localScale;
            if (parent != null) { t._parent = parent; parent._children.Add(t); }
            foreach (Transform child in st._children) CloneObjects(child.gameObject, t, map);
            return g;
        }

        static bool IsCoreType(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);
        }

        static void CopyFields(object source, object target, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != typeof(object) && !IsCoreType(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(target, CopyValue(f.GetValue(source), map));
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            object done;
            if (map.TryGetValue(value, out done)) return done;
            if (value is Object || value is string || value is Delegate) return value;
            Type type = value.GetType();
            if (type.IsValueType) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                map[value] = list;
                foreach (object item in (IList)value) list.Add(CopyValue(item, map));
                return list;
            }
            if (IsSerializable(type))
            {
                object copy = CloneMethod.Invoke(value, null);
                map[value] = copy;
                CopyFields(value, copy, type, map);
                return copy;
            }
            return value;
        }

        static bool IsSerializable(Type type)
        {
            for (Type t = type; t != null && t.Assembly != typeof(object).Assembly; t = t.BaseType)
                if (t.IsDefined(typeof(SerializableAttribute), false)) return true;
            return false;
        }

        internal static void DestroyNow(Object obj)
        {
            if (!IsAlive(obj)) return;
            if (obj is GameObject go)
            {
                List<GameObject> all = new List<GameObject>();
                CollectTree(go, all);
                foreach (GameObject g in all)
                    foreach (Component c in g._components.ToArray())
                        if (c is Behaviour b && b._running) { b._running = false; Call(b, "OnDisable"); }
                foreach (GameObject g in all)
                    foreach (Component c in g._components.ToArray())
                        if (c is Behaviour b && b._awoken && !b._destroyed) Call(b, "OnDestroy");
                foreach (GameObject g in all)
                {
                    g._destroyed = true;
                    foreach (Component c in g._components) c._destroyed = true;
                }
                Transform p = go._transform._parent;
                if (p != null) p._children.Remove(go._transform);
            }
            else if (obj is Component comp)
            {
                // Silently ignored here, while Unity refuses to destroy a Transform and logs an
                // error telling you to destroy the GameObject instead.
                if (comp is Transform) return;
                if (comp is Behaviour b)
                {
                    if (b._running) { b._running = false; Call(b, "OnDisable"); }
                    if (b._awoken) Call(b, "OnDestroy");
                }
                comp._destroyed = true;
                comp._gameObject._components.Remove(comp);
            }
            else obj._destroyed = true;
        }

        static void CollectTree(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go._transform._children) CollectTree(child.gameObject, all);
        }

        internal static void Step(Coroutine c)
        {
            c._frame = CurrentFrame;
            try
            {
                while (c._stack.Count > 0)
                {
                    IEnumerator e = c._stack.Peek();
                    if (c._done) return;
                    if (!e.MoveNext()) { c._stack.Pop(); continue; }
                    object y = e.Current;
                    if (y is IEnumerator nested) { c._stack.Push(nested); continue; }
                    if (y is WaitForSeconds w) c._resumeAt = TimeD + w._seconds;
                    // Any other yielded value, such as null, WaitForEndOfFrame or
                    // WaitForFixedUpdate, just waits for the next frame's coroutine pass, while
                    // Unity resumes WaitForEndOfFrame at the end of the same frame and
                    // WaitForFixedUpdate after the next fixed step.
                    c._waitFor = y as Coroutine;
                    return;
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
            c._done = true;
        }

        internal static void RunFrame(float deltaTime)
        {
            CurrentFrame++;
            // Not capped, unlike Unity, which limits deltaTime to Time.maximumDeltaTime (a third
            // of a second by default), so one long frame here can move agents and timers much
            // further.
            Time.deltaTime = deltaTime * Time.timeScale;
            TimeD += Time.deltaTime;
            Down.Clear();
            Up.Clear();
            foreach (string h in Held) if (!HeldBefore.Contains(h)) Down.Add(h);
            foreach (string h in HeldBefore) if (!Held.Contains(h)) Up.Add(h);
            HeldBefore = new HashSet<string>(Held);

            Behaviour[] all = Behaviours.ToArray();
            foreach (Behaviour b in all)
                if (b._running && !b._started && !b._destroyed) { b._started = true; Call(b, "Start"); }
            // FixedUpdate runs exactly once per frame with the frame's deltaTime, while Unity runs
            // it on a fixed timestep, zero or several times per frame depending on how much time
            // passed.
            Phase(all, "FixedUpdate");
            Physics.SendTriggers();
            Phase(all, "Update");

            foreach (InvokeEntry e in Invokes.ToArray())
            {
                if (e.Due > TimeD + 1e-6 || !Invokes.Contains(e)) continue;
                if (e.Owner._destroyed) { Invokes.Remove(e); continue; }
                if (e.Rate > 0f) e.Due += e.Rate; else Invokes.Remove(e);
                Handler h = FindMethod(e.Owner.GetType(), e.Method, null, false);
                if (h != null) Run(e.Owner, h, null);
                else Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
            }
            foreach (Coroutine c in Coroutines.ToArray())
            {
                if (c._done || c._frame == CurrentFrame || c._resumeAt > TimeD + 1e-6) continue;
                if (c._waitFor != null && !c._waitFor._done) continue;
                if (c._owner._destroyed) { c._done = true; continue; }
                Step(c);
            }
            Coroutines.RemoveAll(c => c._done);
            Phase(all, "LateUpdate");

            foreach (KeyValuePair<Object, double> kv in PendingDestroy.ToArray())
                if (kv.Value <= TimeD + 1e-6) { PendingDestroy.Remove(kv); DestroyNow(kv.Key); }
            if (PendingLevel != null) LoadLevel();
            Objects.RemoveAll(g => g._destroyed);
            Behaviours.RemoveAll(b => b._destroyed);
        }

        static void Phase(Behaviour[] all, string name)
        {
            foreach (Behaviour b in all)
                if (b._running && b._started && !b._destroyed) Call(b, name);
        }

        static void LoadLevel()
        {
            object level = PendingLevel;
            PendingLevel = null;
            int index = -1;
            foreach (KeyValuePair<int, KeyValuePair<string, Action>> kv in Scenes)
                if (level.Equals(kv.Key) || level.Equals(kv.Value.Key)) index = kv.Key;
            if (index < 0)
            {
                Debug.LogError("Level '" + level + "' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (GameObject g in Objects.ToArray())
                if (!g._destroyed && g._transform._parent == null && !g._isAsset && !g._keep) DestroyNow(g);
            Application.loadedLevel = index;
            Application.loadedLevelName = Scenes[index].Key;
            Scenes[index].Value();
            foreach (Behaviour b in Behaviours.ToArray())
            {
                Handler h = b._running && !b._destroyed ? FindMethod(b.GetType(), "OnLevelWasLoaded", index, true) : null;
                if (h != null) Run(b, h, index);
            }
        }

        internal static void Reset()
        {
            foreach (GameObject g in Objects)
            {
                g._destroyed = true;
                foreach (Component c in g._components) c._destroyed = true;
            }
            foreach (KeyValuePair<string, Object> kv in Assets) kv.Value._destroyed = true;
            Objects.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            PendingDestroy.Clear();
            Assets.Clear();
            Scenes.Clear();
            Log.Clear();
            Errors.Clear();
            Held.Clear();
            HeldBefore.Clear();
            Down.Clear();
            Up.Clear();
            Axes.Clear();
            Physics.Touching.Clear();
            PendingLevel = null;
            QuitRequested = false;
            PointerOverUI = false;
            MousePosition = Vector3.zero;
            TimeD = 0;
            CurrentFrame = 0;
            Time.deltaTime = 0f;
            Time.timeScale = 1f;
            Application.loadedLevel = 0;
            Application.loadedLevelName = "";
            Screen.width = 1280;
            Screen.height = 720;
        }
    }
}
