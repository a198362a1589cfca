// Part of the stand-in for the Unity engine: JsonUtility, handing on to LitJson.
using LitJson;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            var w = new JsonWriter { PrettyPrint = prettyPrint };
            JsonMapper.ToJson(obj, w);
            return w.ToString();
        }

        public static T FromJson<T>(string json) => JsonMapper.ToObject<T>(json);
    }
}
