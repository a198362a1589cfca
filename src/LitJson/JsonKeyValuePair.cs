/*
 * A mutable pair of a string key and a JsonData value; the constructor sets both, and the
 * properties read or replace them.
 */
namespace LitJson
{
	public class JsonKeyValuePair
	{
		public JsonData Value { get { return data; } set { data = value; } }
		public string Key { get { return key; } set { key = value; } }

		private JsonData data;
		private string key;

		public JsonKeyValuePair(string key, JsonData data)
		{
			this.key = key;
			this.data = data;
		}
	}
}
