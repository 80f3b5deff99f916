// Stand-in for the MiniJSON script: Json.Deserialize and Json.Serialize, handing on to System.Text.Json.
// Deserialize returns Dictionary<string,object>, List<object>, long (whole numbers), double, string,
// bool or null, and null for text that is not JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null)
				return null;
			try
			{
				using (JsonDocument document = JsonDocument.Parse(json))
					return ToObject(document.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object ToObject(JsonElement element)
		{
			switch (element.ValueKind)
			{
			case JsonValueKind.Object:
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (JsonProperty property in element.EnumerateObject())
					dict[property.Name] = ToObject(property.Value);
				return dict;
			case JsonValueKind.Array:
				List<object> list = new List<object>();
				foreach (JsonElement item in element.EnumerateArray())
					list.Add(ToObject(item));
				return list;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				long whole;
				if (element.TryGetInt64(out whole))
					return whole;
				return element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}

		static readonly JsonWriterOptions sWriterOptions = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		/// <summary>
		/// Writes dictionaries, lists and arrays, strings, bools, numbers and enums (as their number);
		/// any other object is written as its ToString() text.
		/// </summary>
		public static string Serialize(object obj)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, sWriterOptions))
					Write(writer, obj);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		/// <summary>
		/// Unlike MiniJSON, which writes an enum as its name in quotes and turns only an IList into
		/// an array, this stub writes an enum as its number and turns any IEnumerable that is not a
		/// dictionary into an array; MiniJSON writes such other sequences as their ToString() text.
		/// </summary>
		static void Write(Utf8JsonWriter writer, object value)
		{
			if (value == null)
				writer.WriteNullValue();
			else if (value is string || value is char)
				writer.WriteStringValue(value.ToString());
			else if (value is bool)
				writer.WriteBooleanValue((bool)value);
			else if (value is Enum)
				writer.WriteNumberValue(Convert.ToInt64(value));
			else if (value is float)
				writer.WriteRawValue(((float)value).ToString("R", CultureInfo.InvariantCulture));
			else if (value is double)
				writer.WriteRawValue(((double)value).ToString("R", CultureInfo.InvariantCulture));
			else if (value is decimal || value.GetType().IsPrimitive)
				writer.WriteNumberValue(Convert.ToDecimal(value));
			else if (value is IDictionary)
			{
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					writer.WritePropertyName(entry.Key.ToString());
					Write(writer, entry.Value);
				}
				writer.WriteEndObject();
			}
			else if (value is IEnumerable)
			{
				writer.WriteStartArray();
				foreach (object item in (IEnumerable)value)
					Write(writer, item);
				writer.WriteEndArray();
			}
			else
				writer.WriteStringValue(value.ToString());
		}
	}
}
