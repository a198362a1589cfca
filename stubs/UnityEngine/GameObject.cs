// Part of the stand-in for the Unity engine: GameObject.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly RectTransform rt;
        internal bool active = true;
        internal bool template;   // part of a loaded prefab: never alive
        internal SceneData scene0; // meaningful on roots

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            template = Prefabs.loading;
            // Every object here gets a RectTransform, whereas a GameObject created in Unity gets a
            // plain Transform unless a RectTransform is asked for.
            rt = new RectTransform { go = this };
            this.components.Add(rt);
            if (!template) { scene0 = SceneManager.Current; Engine.objects.Add(this); }
            foreach (var t in components) AddComponent(t);
        }

        public GameObject gameObject => this;
        public Transform transform => rt;
        public bool activeSelf => active;
        public bool activeInHierarchy => !template && !destroyed && active && (rt.parentT == null || rt.parentT.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return rt;
            // Only m_Type0 is read here. Unity's RequireComponent can name up to three types and
            // adds each missing one.
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            Prefabs.FillEmpty(c);
            components.Add(c);
            if (c is MonoBehaviour mb && !template) Engine.Added(mb);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var r = new List<Component>();
            Collect(this, type, includeInactive, r);
            return r.ToArray();
        }
        static void Collect(GameObject go, Type type, bool includeInactive, List<Component> r)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            r.AddRange(go.GetComponents(type));
            foreach (var c in go.rt.children.ToArray()) Collect(c.go, type, includeInactive, r);
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var r = new List<T>();
            for (var t = rt; t != null; t = t.parentT as RectTransform)
                if (includeInactive || t.go.activeInHierarchy) r.AddRange(t.go.GetComponents<T>());
            return r.ToArray();
        }

        // Active objects only; "a/b" goes down a path, "/a/b" starts at a root.
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var go in Engine.objects.ToArray())
                    if ((go.rt.parentT == null || name[0] != '/') && go.name == parts[0] && go.activeInHierarchy)
                    {
                        var t = go.rt.Find(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return Engine.objects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }
    }
}
