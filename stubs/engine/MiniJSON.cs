// Stand-in for the MiniJSON library, written from its caller: hands the parsing on to System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		// Objects as Dictionary<string, object>, arrays as List<object>, integers as long, other numbers as double,
		// true/false as bool; null for text that is not JSON.
		public static object Deserialize(string json)
		{
			try
			{
				using (JsonDocument document = JsonDocument.Parse(json))
					return convert(document.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object convert(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> members = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject())
						members[property.Name] = convert(property.Value);
					return members;
				case JsonValueKind.Array:
					return element.EnumerateArray().Select(convert).ToList();
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					return element.TryGetInt64(out long integer) ? integer : (object)element.GetDouble();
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
