// Stand-in for UnityEngine.GameObject: components, activation and the search helpers the game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each object's components in a list with its RectTransform first and hands every new
    /// one to Host, which sends Awake and OnEnable when the object is active. Unlike Unity, the tag
    /// setter takes any string without checking that the tag is defined, and AddComponent ignores
    /// RequireComponent.
    /// </summary>
    public class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal RectTransform rect;
        [NonSerialized] internal bool activeSelfField = true;

        public string tag { get; set; } = "Untagged";

        // An active root object with its RectTransform.
        public GameObject(string name)
        {
            this.name = name;
            Host.objects.Add(this);
            rect = new RectTransform();
            rect.go = this;
            components.Add(rect);
            Host.Added(rect);
        }

        // A bare object for Instantiate: no transform, not registered yet.
        internal GameObject(string name, bool registered)
        {
            this.name = name;
        }

        public Transform transform
        {
            get { return rect; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return activeSelfField; }
        }

        public bool activeInHierarchy
        {
            get { return activeSelfField && (rect.parent == null || rect.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfField) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            Host.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Host.Added(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
                if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(typeof(T), includeInactive, list);
            return list.Count > 0 ? list[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(typeof(T), includeInactive, list);
            return list.ToArray();
        }

        // Depth first: own components, then each child's.
        internal void Collect<T>(Type type, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in components)
                if (type.IsInstanceOfType(c)) list.Add((T)(object)c);
            foreach (Transform child in rect.children)
                child.gameObject.Collect(type, includeInactive, list);
        }
    }
}
