// Stand-in for the game's SimpleJson library: JSONNode (an object's members by name), JSONArray and
// ConvertJson, as the scripts call them. Text is parsed with System.Text.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace SimpleJson
{
	public class JSONNode : Dictionary<string, object>
	{
		/// <summary>
		/// The member that is an object, or null.
		/// </summary>
		public new JSONNode this[string key]
		{
			get { object value; return TryGetValue(key, out value) ? value as JSONNode : null; }
		}

		public object GetValue(string key)
		{
			object value;
			return TryGetValue(key, out value) ? value : null;
		}

		public static JSONNode Parse(string json)
		{
			using (JsonDocument document = JsonDocument.Parse(json))
				return (JSONNode)Convert(document.RootElement);
		}

		static object Convert(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					JSONNode node = new JSONNode();
					foreach (JsonProperty property in element.EnumerateObject())
						node.Add(property.Name, Convert(property.Value));
					return node;
				case JsonValueKind.Array:
					JSONArray array = new JSONArray();
					foreach (JsonElement item in element.EnumerateArray())
						array.Add(Convert(item));
					return array;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					long whole;
					return element.TryGetInt64(out whole) ? (object)whole : element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
	}

	public class JSONArray : List<object>
	{
	}

	public static class ConvertJson
	{
		public static string ToString(object value)
		{
			return value == null ? string.Empty : System.Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		public static int ToInt32(object value)
		{
			return System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
		}
	}
}
