// Stand-in for UnityEngine.Object: identity (a destroyed object is null), Instantiate (deep copy) and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Gives Unity-style null semantics: a destroyed object compares equal to null and tests false,
    /// while the reference itself stays live. Instantiate copies a GameObject tree, rewires fields
    /// so that references inside the tree point at the copies, and then hands the root to
    /// Host.Register. Unlike Unity, passing a component or ScriptableObject throws an
    /// InvalidCastException instead of cloning it. Private fields without SerializeField are also
    /// copied, where Unity leaves them at their defaults.
    /// </summary>
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        string _name;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public override string ToString()
        {
            return name;
        }

        public override bool Equals(object other)
        {
            return other == null ? destroyed : ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        static bool IsNull(Object o)
        {
            return (object)o == null || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, true, position, rotation);
        }

        // Destroyed at the end of the current (or next) frame.
        public static void Destroy(Object obj)
        {
            if (obj) Host.pendingDestroy.Add(obj);
        }

        public static void DestroyObject(Object obj)
        {
            Destroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj) Host.DestroyNow(obj);
        }

        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object
        {
            foreach (T t in Host.Find<T>(includeInactive)) return t;
            return null;
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            return new List<T>(Host.Find<T>(includeInactive)).ToArray();
        }

        static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            GameObject src = (GameObject)original;
            var map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(src, map);
            foreach (var pair in map)
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            root.name = src.name + "(Clone)";
            Transform t = root.transform;
            if (parent != null) t.Attach(parent);
            if (placed)
            {
                t.position = position;
                t.localRotation = rotation;
            }
            else if (parent == null)
                t.localPosition = src.transform.position;
            Host.Register(root);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false);
            go.activeSelfField = src.activeSelf;
            go.tag = src.tag;
            map[src] = go;
            foreach (Component c in src.components)
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.go = go;
                go.components.Add(nc);
                map[c] = nc;
            }
            go.rect = (RectTransform)map[src.transform];
            foreach (Transform child in src.transform.children)
                CopyTree(child.gameObject, map).transform.Attach(go.transform);
            return go;
        }

        // Copies every field (private and inherited too); references into the copied tree point at the copies.
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false))
                        f.SetValue(to, Remap(f.GetValue(from), map));
        }

        internal static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
                return map.TryGetValue(o, out Object copy) ? copy : o;
            if (value is UnityEventBase e)
                return e.CopyFor(map);
            if (value is Array a)
            {
                var na = (Array)a.Clone();
                for (int i = 0; i < na.Length; i++) na.SetValue(Remap(na.GetValue(i), map), i);
                return na;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) nl.Add(Remap(item, map));
                return nl;
            }
            return value;
        }
    }

    public class ScriptableObject : Object
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }
}
