// Stand-in for the small JSON parser library: hands the text on to System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		// Objects as Dictionary<string,object>, arrays as List<object>, whole numbers as long, other
		// numbers as double; invalid text gives null.
		public static object Deserialize(string json)
		{
			try
			{
				using (var doc = JsonDocument.Parse(json))
					return Convert(doc.RootElement);
			}
			catch
			{
				return null;
			}
		}

		static object Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var obj = new Dictionary<string, object>();
					foreach (var p in e.EnumerateObject())
						obj[p.Name] = Convert(p.Value);
					return obj;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (var v in e.EnumerateArray())
						list.Add(Convert(v));
					return list;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number:
					long n;
					return e.TryGetInt64(out n) ? (object)n : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
