/*
 * Serializes arrays and lists with Unity's JsonUtility by wrapping them in an object with an Items
 * field, since JsonUtility works with objects, not bare arrays. The output looks like
 * {"Items":[...]}, and FromJson expects that same shape.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System;

namespace JPush
{
	public static class JsonHelper
	{
		public static T[] FromJson<T>(string json)
		{
			Wrapper<T> wrapper = UnityEngine.JsonUtility.FromJson<Wrapper<T>>(json);
			return wrapper.Items;
		}

		public static string ToJson<T>(T[] array)
		{
			Wrapper<T> wrapper = new Wrapper<T>();
			wrapper.Items = array;
			return UnityEngine.JsonUtility.ToJson(wrapper);
		}

		public static string ToJson<T>(List<T> list)
		{
			Wrapper<T> wrapper = new Wrapper<T>();
			// The list is copied into an array first, because the wrapper holds only an array.
			wrapper.Items = list.ToArray ();
			return UnityEngine.JsonUtility.ToJson(wrapper);
		}

		public static string ToJson<T>(T[] array, bool prettyPrint)
		{
			Wrapper<T> wrapper = new Wrapper<T>();
			wrapper.Items = array;
			return UnityEngine.JsonUtility.ToJson(wrapper, prettyPrint);
		}

		[Serializable]
		private class Wrapper<T>
		{
			/// <summary>
			/// This field name must match the JSON key "Items" exactly.
			/// </summary>
			public T[] Items;
		}
	}
}
