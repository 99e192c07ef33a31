// Stand-in for the MiniJSON plug-in (not rebuilt): JSON text to and from Hashtable/ArrayList/double/string/bool/null, parsed by System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

public static class MiniJSON
{
	[ThreadStatic]
	private static bool s_last_decode_successful;

	// Hashtable for objects, ArrayList for arrays, double for numbers, string, bool, or null (also on bad input).
	public static object jsonDecode(string json)
	{
		s_last_decode_successful = false;
		if (json == null)
			return null;
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				object result = convert(doc.RootElement);
				s_last_decode_successful = true;
				return result;
			}
		}
		catch (JsonException)
		{
			return null;
		}
	}

	public static bool lastDecodeSuccessful()
	{
		return s_last_decode_successful;
	}

	// Compact JSON; object keys in ordinal order so the same content always gives the same text.
	public static string jsonEncode(object json)
	{
		StringBuilder builder = new StringBuilder();
		write_value(builder, json);
		return builder.ToString();
	}

	private static object convert(JsonElement element)
	{
		switch (element.ValueKind)
		{
		case JsonValueKind.Object:
			Hashtable table = new Hashtable();
			foreach (JsonProperty property in element.EnumerateObject())
				table[property.Name] = convert(property.Value);
			return table;
		case JsonValueKind.Array:
			ArrayList list = new ArrayList();
			foreach (JsonElement item in element.EnumerateArray())
				list.Add(convert(item));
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

	private static void write_value(StringBuilder builder, object value)
	{
		if (value == null)
		{
			builder.Append("null");
		}
		else if (value is string || value is char)
		{
			write_string(builder, value.ToString());
		}
		else if (value is bool)
		{
			builder.Append((bool)value ? "true" : "false");
		}
		else if (value is IDictionary)
		{
			IDictionary dictionary = (IDictionary)value;
			List<string> keys = new List<string>();
			Dictionary<string, object> values = new Dictionary<string, object>();
			foreach (DictionaryEntry entry in dictionary)
			{
				string key = entry.Key.ToString();
				keys.Add(key);
				values[key] = entry.Value;
			}
			// The plug-in writes a table's keys in the table's own enumeration order, so text from
			// this stub can list the same keys in a different order.
			keys.Sort(string.CompareOrdinal);
			builder.Append('{');
			for (int i = 0; i < keys.Count; ++i)
			{
				if (i > 0)
					builder.Append(',');
				write_string(builder, keys[i]);
				builder.Append(':');
				write_value(builder, values[keys[i]]);
			}
			builder.Append('}');
		}
		else if (value is IEnumerable)
		{
			builder.Append('[');
			bool first = true;
			foreach (object item in (IEnumerable)value)
			{
				if (!first)
					builder.Append(',');
				first = false;
				write_value(builder, item);
			}
			builder.Append(']');
		}
		else if (value is Enum)
		{
			builder.Append(Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
		}
		else if (value is int || value is long || value is short || value is sbyte || value is byte || value is uint || value is ushort || value is ulong)
		{
			builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
		}
		else if (value is float || value is double)
		{
			double number = Convert.ToDouble(value);
			if (double.IsNaN(number) || double.IsInfinity(number))
				builder.Append("null");
			else if (value is float)
				builder.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
			else
				builder.Append(number.ToString("R", CultureInfo.InvariantCulture));
		}
		else if (value is decimal)
		{
			builder.Append(((decimal)value).ToString(CultureInfo.InvariantCulture));
		}
		else
		{
			write_string(builder, value.ToString());
		}
	}

	private static void write_string(StringBuilder builder, string text)
	{
		builder.Append('"');
		foreach (char c in text)
		{
			switch (c)
			{
			case '"': builder.Append("\\\""); break;
			case '\\': builder.Append("\\\\"); break;
			case '\b': builder.Append("\\b"); break;
			case '\f': builder.Append("\\f"); break;
			case '\n': builder.Append("\\n"); break;
			case '\r': builder.Append("\\r"); break;
			case '\t': builder.Append("\\t"); break;
			default:
				if (c < ' ')
					builder.Append("\\u").Append(((int)c).ToString("x4"));
				else
					builder.Append(c);
				break;
			}
		}
		builder.Append('"');
	}
}

public static class MiniJsonExtensions
{
	public static string toJson(this Hashtable obj)
	{
		return MiniJSON.jsonEncode(obj);
	}

	public static string toJson(this Dictionary<string, string> obj)
	{
		return MiniJSON.jsonEncode(obj);
	}
}
