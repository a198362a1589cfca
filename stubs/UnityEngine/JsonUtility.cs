// Part of the stand-in for the Unity engine: JsonUtility (public and [SerializeField] fields of serializable types).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static IEnumerable<FieldInfo> Fields(Type t) =>
            t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
             .Where(f => !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)));

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            Write(sb, obj, obj.GetType(), prettyPrint ? 0 : -1);
            return sb.ToString();
        }

        // indent < 0: compact.
        static void Write(StringBuilder sb, object v, Type t, int indent)
        {
            string Nl(int n) => indent < 0 ? "" : "\n" + new string(' ', 4 * n);
            if (t == typeof(string)) { sb.Append('"'); foreach (var c in (string)v ?? "") sb.Append(c == '"' ? "\\\"" : c == '\\' ? "\\\\" : c == '\n' ? "\\n" : c == '\r' ? "\\r" : c == '\t' ? "\\t" : c < ' ' ? "\\u" + ((int)c).ToString("x4") : c.ToString()); sb.Append('"'); }
            else if (t == typeof(bool)) sb.Append((bool)v ? "true" : "false");
            else if (t == typeof(float) || t == typeof(double))
            {
                var s = ((IFormattable)v).ToString("R", CultureInfo.InvariantCulture);
                sb.Append(s.IndexOfAny(new[] { '.', 'E', 'N', 'I' }) < 0 ? s + ".0" : s);
            }
            else if (t.IsEnum) sb.Append(Convert.ToInt64(v));
            else if (t.IsPrimitive || t == typeof(decimal)) sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture));
            else if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = ((IEnumerable)v)?.Cast<object>().ToList() ?? new List<object>();
                sb.Append('[');
                for (int i = 0; i < items.Count; i++)
                {
                    sb.Append(i > 0 ? "," : "").Append(Nl(indent + 1));
                    Write(sb, items[i], et, indent < 0 ? -1 : indent + 1);
                }
                sb.Append(items.Count > 0 ? Nl(indent) : "").Append(']');
            }
            else
            {
                if (v == null) v = Activator.CreateInstance(t, true);
                sb.Append('{');
                bool first = true;
                foreach (var f in Fields(t))
                {
                    sb.Append(first ? "" : ",").Append(Nl(indent + 1)).Append('"').Append(f.Name).Append(indent < 0 ? "\":" : "\": ");
                    Write(sb, f.GetValue(v), f.FieldType, indent < 0 ? -1 : indent + 1);
                    first = false;
                }
                sb.Append(first ? "" : Nl(indent)).Append('}');
            }
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            int i = 0;
            var v = Parse(json, ref i);
            if (!(v is Dictionary<string, object>)) throw new ArgumentException("JSON must represent an object type.");
            return Build(v, type);
        }

        static object Build(object v, Type t)
        {
            if (v == null) return t == typeof(string) || !t.IsValueType ? null : Activator.CreateInstance(t);
            if (t == typeof(string)) return v as string ?? Convert.ToString(v, CultureInfo.InvariantCulture);
            if (t.IsEnum) return Enum.ToObject(t, Convert.ToInt64(v, CultureInfo.InvariantCulture));
            if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                foreach (var x in v as List<object> ?? new List<object>()) list.Add(Build(x, et));
                if (!t.IsArray) return list;
                var a = Array.CreateInstance(et, list.Count);
                list.CopyTo(a, 0);
                return a;
            }
            var o = Activator.CreateInstance(t, true);
            if (v is Dictionary<string, object> d) Fill(d, o);
            return o;
        }
        static void Fill(Dictionary<string, object> d, object o)
        {
            foreach (var f in Fields(o.GetType()))
                if (d.TryGetValue(f.Name, out var x)) f.SetValue(o, Build(x, f.FieldType));
        }

        static object Parse(string s, ref int i)
        {
            while (char.IsWhiteSpace(s[i])) i++;
            char c = s[i];
            if (c == '{')
            {
                var d = new Dictionary<string, object>();
                i++;
                while (true)
                {
                    while (char.IsWhiteSpace(s[i]) || s[i] == ',') i++;
                    if (s[i] == '}') { i++; return d; }
                    var k = (string)Parse(s, ref i);
                    while (char.IsWhiteSpace(s[i]) || s[i] == ':') i++;
                    d[k] = Parse(s, ref i);
                }
            }
            if (c == '[')
            {
                var l = new List<object>();
                i++;
                while (true)
                {
                    while (char.IsWhiteSpace(s[i]) || s[i] == ',') i++;
                    if (s[i] == ']') { i++; return l; }
                    l.Add(Parse(s, ref i));
                }
            }
            if (c == '"')
            {
                var sb = new StringBuilder();
                for (i++; s[i] != '"'; i++)
                {
                    if (s[i] != '\\') { sb.Append(s[i]); continue; }
                    char e = s[++i];
                    if (e == 'u') { sb.Append((char)Convert.ToInt32(s.Substring(i + 1, 4), 16)); i += 4; }
                    else sb.Append(e == 'n' ? '\n' : e == 'r' ? '\r' : e == 't' ? '\t' : e == 'b' ? '\b' : e == 'f' ? '\f' : e);
                }
                i++;
                return sb.ToString();
            }
            int st = i;
            while (i < s.Length && ",}] \t\r\n".IndexOf(s[i]) < 0) i++;
            var w = s.Substring(st, i - st);
            if (w == "true" || w == "false") return w == "true";
            if (w == "null") return null;
            return double.Parse(w, CultureInfo.InvariantCulture);
        }
    }

    public static class RenderSettings
    {
        public static Color ambientSkyColor { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1);
    }
}
