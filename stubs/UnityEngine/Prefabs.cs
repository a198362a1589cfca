// Part of the stand-in for the Unity engine: Resources (prefab views read from Resources/<path>.xml) and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>
        /// Only GameObject prefabs described in these XML files can be loaded. Unity's
        /// Resources.Load also loads textures, materials and other asset types.
        /// </summary>
        public static Object Load(string path) => Prefabs.Load(path);
        /// <summary>
        /// Frees nothing and returns a fresh operation. Unity unloads assets that are no longer
        /// referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    internal static class Prefabs
    {
        internal static bool loading;
        internal static readonly Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        #region loading
        internal static GameObject Load(string path)
        {
            if (cache.TryGetValue(path, out var go)) return go;
            // CodeBase: the assembly's own folder even when a test runner shadow-copies it.
            var file = Path.Combine(Path.GetDirectoryName(new Uri(typeof(Prefabs).Assembly.CodeBase).LocalPath), "Resources", path + ".xml");
            if (!File.Exists(file)) file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", path + ".xml");
            if (!File.Exists(file)) return null;
            var wiring = new List<KeyValuePair<Component, XElement>>();
            loading = true;
            try { go = Build(XDocument.Load(file).Root, wiring); }
            finally { loading = false; }
            foreach (var w in wiring) Wire(go, w.Key, w.Value, path);
            return cache[path] = go;
        }

        static GameObject Build(XElement e, List<KeyValuePair<Component, XElement>> wiring)
        {
            var go = new GameObject((string)e.Attribute("name") ?? "GameObject");
            go.active = (string)e.Attribute("active") != "false";
            foreach (var c in e.Elements())
            {
                if (c.Name.LocalName == "GameObject")
                {
                    var child = Build(c, wiring);
                    child.rt.parentT = go.rt;
                    go.rt.children.Add(child.rt);
                    continue;
                }
                var type = FindType(c.Name.LocalName) ?? throw new Exception("Prefab component type not found: " + c.Name.LocalName);
                wiring.Add(new KeyValuePair<Component, XElement>(go.AddComponent(type), c));
            }
            return go;
        }

        static void Wire(GameObject root, Component comp, XElement e, string prefab)
        {
            var type = comp.GetType();
            foreach (var a in e.Attributes())
            {
                var f = Field(type, a.Name.LocalName);
                var p = f == null ? type.GetProperty(a.Name.LocalName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
                if (f == null && p == null) throw new Exception(prefab + ": no member " + type.Name + "." + a.Name.LocalName);
                var v = Convert(root, a.Value, f?.FieldType ?? p.PropertyType);
                if (f != null) f.SetValue(comp, v); else p.SetValue(comp, v);
            }
            foreach (var call in e.Elements())
            {
                var name = call.Name.LocalName;
                var f = Field(type, name);
                var p = f == null ? type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
                var ev = (UnityEventBase)(f != null ? f.GetValue(comp) : p?.GetValue(comp));
                if (ev == null)
                {
                    if (f == null) throw new Exception(prefab + ": no event " + type.Name + "." + name);
                    f.SetValue(comp, ev = (UnityEventBase)Activator.CreateInstance(f.FieldType));
                }
                var target = (GameObject)Ref(root, (string)call.Attribute("target") ?? "@", typeof(GameObject));
                var tname = (string)call.Attribute("component");
                Object obj = tname == null ? (Object)target : target.GetComponent(FindType(tname) ?? throw new Exception(prefab + ": no type " + tname));
                var method = Engine.Method(obj.GetType(), (string)call.Attribute("method"))
                    ?? throw new Exception(prefab + ": no method " + obj.GetType().Name + "." + (string)call.Attribute("method"));
                var arg = call.Attribute("arg");
                ev.persistent.Add(new PersistentCall
                {
                    target = obj, method = method, hasArg = arg != null,
                    arg = arg == null ? null : Convert(root, arg.Value, method.GetParameters()[0].ParameterType)
                });
            }
        }

        static FieldInfo Field(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, Inst);
                if (f != null) return f;
            }
            return null;
        }

        static object Convert(GameObject root, string s, Type t)
        {
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = s == "" ? new string[0] : s.Split(';');
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                foreach (var i in items) list.Add(Convert(root, i, et));
                if (!t.IsArray) return list;
                var arr = Array.CreateInstance(et, list.Count);
                list.CopyTo(arr, 0);
                return arr;
            }
            if (s.StartsWith("@")) return Ref(root, s, t);
            if (t == typeof(string)) return s;
            if (t == typeof(Material)) return new Material(Shader.Find(s));
            if (t.IsEnum) return Enum.Parse(t, s);
            if (t == typeof(bool)) return bool.Parse(s);
            if (t != typeof(Vector2) && t != typeof(Vector3) && t != typeof(Color)) return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
            var n = s.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            if (t == typeof(Vector2)) return new Vector2(n[0], n[1]);
            if (t == typeof(Vector3)) return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0);
            return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1);
        }

        // "@a/b" relative to the prefab root ("@" = the root): the object, its transform, or its component of type t.
        static object Ref(GameObject root, string s, Type t)
        {
            var path = s.Substring(1);
            var tr = path == "" ? root.rt : root.rt.Find(path) ?? throw new Exception("Prefab path not found: " + s + " in " + root.name);
            if (t == typeof(GameObject) || t == typeof(Object) || t == typeof(object)) return tr.go;
            if (typeof(Transform).IsAssignableFrom(t)) return tr;
            return tr.go.GetComponent(t) ?? throw new Exception("Prefab " + root.name + ": no " + t.Name + " on " + s);
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static readonly string[] spaces = { "UnityEngine", "UnityEngine.UI", "UnityEngine.EventSystems", null };
        static bool scripts;
        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var t)) return t;
            // The scripts' assembly, as Unity names it, may not be loaded yet.
            if (!scripts) { scripts = true; try { Assembly.Load("Assembly-CSharp"); } catch (Exception) { } }
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try { all = a.GetTypes(); } catch (ReflectionTypeLoadException ex) { all = ex.Types.Where(x => x != null).ToArray(); }
                t = all.FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x) && spaces.Contains(string.IsNullOrEmpty(x.Namespace) ? null : x.Namespace));
                if (t != null) break;
            }
            if (t != null) types[name] = t;
            return t;
        }
        #endregion

        #region copying
        static object CallClone(object o) => typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);

        internal static Object Copy(Object original, Transform parent, bool worldPositionStays = false)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var go = (original as GameObject) ?? (original as Component)?.gameObject;
            // An object that is neither a GameObject nor a component gets a shallow memberwise
            // copy that keeps the original's name. Unity's Instantiate copies its serialized data
            // and appends "(Clone)" to the name.
            if (go == null) { var o = (Object)CallClone(original); o.destroyed = false; return o; }
            var map = new Dictionary<object, object>();
            var order = new List<GameObject>();
            var copy = CopyTree(go, map, order);
            copy.name = go.name + "(Clone)";
            foreach (var kv in map.ToArray())
                if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, c.GetType(), map);
            foreach (var kv in map) if (kv.Value is Component c) FillEmpty(c);
            if (parent != null) copy.rt.SetParent(parent, worldPositionStays);
            foreach (var g in order)
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed) Engine.Added(mb);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<GameObject> order)
        {
            var g = new GameObject(src.name) { active = src.active };
            order.Add(g);
            map[src] = g; map[src.rt] = g.rt;
            var s = src.rt; var d = g.rt;
            d.anchorMin = s.anchorMin; d.anchorMax = s.anchorMax; d.pivot = s.pivot; d.sizeDelta = s.sizeDelta;
            d.anchoredPosition3D = s.anchoredPosition3D; d.localRotation = s.localRotation; d.localScale = s.localScale;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                if (c is Behaviour b) ((Behaviour)n).on = b.enabled;
                g.components.Add(n);
                map[c] = n;
            }
            foreach (var child in s.children)
            {
                if (child.destroyed) continue;
                var cg = CopyTree(child.go, map, order);
                cg.rt.parentT = d;
                d.children.Add(cg.rt);
            }
            return g;
        }

        // Public fields, [SerializeField] ones and public auto-properties: what Unity's serializer copies.
        static IEnumerable<FieldInfo> Serialized(Type type)
        {
            // Readonly fields are not skipped here, and the backing field of every public
            // auto-property counts as serialized. Unity skips readonly fields and serializes a
            // backing field only when it carries [field: SerializeField].
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Inst))
                {
                    if (f.IsNotSerialized || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    bool backing = f.Name.EndsWith(">k__BackingField") && t.GetProperty(f.Name.Substring(1, f.Name.IndexOf('>') - 1), BindingFlags.Instance | BindingFlags.Public) != null;
                    if (f.IsPublic || backing || f.IsDefined(typeof(SerializeField), false)) yield return f;
                }
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
        {
            foreach (var f in Serialized(type))
                if (Kept(f.FieldType)) f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        // Types Unity's serializer keeps; others (Dictionary, ...) keep the copy's own initial value.
        static bool Kept(Type t) => t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)
            || t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)
            || t.IsSerializable && !t.IsGenericType && t.Assembly != typeof(object).Assembly;

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is UnityEventBase ev) return ev.CopyWith(x => x != null && map.TryGetValue(x, out var y) ? y : x);
            if (v is Array a)
            {
                var r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map), i);
                return r;
            }
            var t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) r.Add(CopyValue(x, map));
                return r;
            }
            if (t.IsValueType || !Kept(t)) return v;
            var c = CallClone(v);
            CopyFields(v, c, t, map);
            return c;
        }

        // Null string, array and List<> fields start empty, as on objects Unity makes from prefabs.
        internal static void FillEmpty(Component c)
        {
            foreach (var f in Serialized(c.GetType()))
            {
                if (f.GetValue(c) != null || f.Name.EndsWith(">k__BackingField")) continue;
                var t = f.FieldType;
                if (t == typeof(string)) f.SetValue(c, "");
                else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
            }
        }
        #endregion
    }
}
