// Stands in for Prime31's JSON helpers (Json.decode, listFromJson); System.Text.Json does the parsing.
using System.Collections.Generic;
using System.Text.Json;

namespace Prime31
{
	public static class Json
	{
		static readonly JsonDocumentOptions options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip };

		// Dictionary<string, object>, List<object>, string, long or double, bool or null; null for text that is not JSON.
		public static object decode(string json)
		{
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json, options))
					return convert(doc.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		internal static object convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject())
						dict[p.Name] = convert(p.Value);
					return dict;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in e.EnumerateArray())
						list.Add(convert(item));
					return list;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					long l;
					return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
	}

	public static class JsonExtensions
	{
		// Objects and arrays stay JsonElements, whose ToString is their JSON text; other values are plain.
		public static List<object> listFromJson(this string json)
		{
			List<object> list = new List<object>();
			using (JsonDocument doc = JsonDocument.Parse(json))
				foreach (JsonElement e in doc.RootElement.EnumerateArray())
					list.Add(e.ValueKind == JsonValueKind.Object || e.ValueKind == JsonValueKind.Array ? e.Clone() : Json.convert(e));
			return list;
		}
	}
}
