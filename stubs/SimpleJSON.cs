// Stand-in for the SimpleJSON library: JSON.Parse returns a node read through indexers, Value,
// AsInt, AsFloat and Count; the parsing itself is done by System.Text.Json.
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string text)
		{
			using (JsonDocument document = JsonDocument.Parse(text))
				return new JSONNode(document.RootElement.Clone());
		}
	}

	/// <summary>A node of the parsed text; a missing key or index gives an empty node (Value "", Count 0).</summary>
	public class JSONNode
	{
		readonly JsonElement element;
		readonly bool exists;

		internal JSONNode(JsonElement element)
		{
			this.element = element;
			exists = true;
		}

		JSONNode() { }

		static readonly JSONNode missing = new JSONNode();

		public JSONNode this[string key]
		{
			get
			{
				if (exists && element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out JsonElement child))
					return new JSONNode(child);
				return missing;
			}
		}

		public JSONNode this[int index]
		{
			get
			{
				if (exists && element.ValueKind == JsonValueKind.Array && index >= 0 && index < element.GetArrayLength())
					return new JSONNode(element[index]);
				return missing;
			}
		}

		/// <summary>A string's text, a number or boolean as written; "" for null, objects, arrays and missing nodes.</summary>
		public string Value
		{
			get
			{
				if (!exists) return "";
				switch (element.ValueKind)
				{
					case JsonValueKind.String: return element.GetString();
					case JsonValueKind.Number:
					case JsonValueKind.True:
					case JsonValueKind.False: return element.GetRawText();
					default: return "";
				}
			}
		}

		/// <summary>The value as a number (a string holding one counts), truncated; 0 if it is none.</summary>
		public int AsInt
		{
			get { return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (int)d : 0; }
		}

		public float AsFloat
		{
			get { return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f; }
		}

		/// <summary>Members of an object or items of an array; 0 otherwise.</summary>
		public int Count
		{
			get
			{
				if (!exists) return 0;
				if (element.ValueKind == JsonValueKind.Object) return element.EnumerateObject().Count();
				if (element.ValueKind == JsonValueKind.Array) return element.GetArrayLength();
				return 0;
			}
		}
	}
}
