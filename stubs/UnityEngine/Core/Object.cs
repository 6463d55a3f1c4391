// Plain stand-in for the Unity engine (UnityEngine): Object, the base of every engine object and asset. Not Unity's code; written from how src/ calls it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Object
    {
        static int _nextId;
        internal int _id = NewId();
        internal bool _destroyed;
        string _name = "";

        internal static int NewId() { return ++_nextId; }

        public virtual string name { get { return _name; } set { _name = value; } }

        public int GetInstanceID() { return _id; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !Engine.IsAlive(this); }

        public override int GetHashCode() { return _id; }

        public static bool operator ==(Object a, Object b)
        {
            if ((object)a == null) return !Engine.IsAlive(b);
            if ((object)b == null) return !Engine.IsAlive(a);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, null); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t) { if (Engine.IsAlive(obj)) Engine.PendingDestroy.Add(new KeyValuePair<Object, double>(obj, Engine.TimeD + t)); }

        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        /// <summary>
        /// The root of any object is kept here, while Unity keeps only root GameObjects, or
        /// components on them, and warns for a child.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component).gameObject;
            g.transform.root.gameObject._keep = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject g in Engine.AllGameObjects)
            {
                if (!g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) found.Add(g);
                foreach (Component c in g._components)
                    if (type.IsInstanceOfType(c) && !c._destroyed) found.Add(c);
            }
            Object[] result = (Object[])Array.CreateInstance(type, found.Count);
            found.CopyTo(result);
            return result;
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
    }
}
