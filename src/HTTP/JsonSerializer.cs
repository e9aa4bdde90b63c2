/*
 * Reads JSON text into plain objects: an object becomes a Hashtable, an array an ArrayList, a
 * number a double, and strings, true, false and null themselves. Bad text gives null.
 */
using System.Collections;
using System.Text.Json;

namespace HTTP
{
	public class JsonSerializer
	{
		public static object Decode(string json)
		{
			try
			{
				using (JsonDocument document = JsonDocument.Parse(json))
				{
					return Decode(document.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static object Decode(JsonElement element)
		{
			switch (element.ValueKind)
			{
			case JsonValueKind.Object:
				Hashtable table = new Hashtable();
				foreach (JsonProperty property in element.EnumerateObject())
				{
					table[property.Name] = Decode(property.Value);
				}
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in element.EnumerateArray())
				{
					list.Add(Decode(item));
				}
				return list;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				return element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}
	}
}
