using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

/**
 * @class MiniJsonExtensions
 * @brief JSON to and from Hashtables, ArrayLists and dictionaries.
 * @details Dictionaries (and Hashtables) encode as objects, other collections as arrays,
 *			numbers, bools and null as themselves, anything else as its string.
 */
public static class MiniJsonExtensions {
	public static string to_json(this IDictionary obj)
	{
		using (MemoryStream stream = new MemoryStream()) {
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) {
				write_value(writer, obj);
			}
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	// The JSON object in the text, or null if the text is not a JSON object.
	public static Hashtable hash_table_from_json(string json)
	{
		return JSONUtility.decode_json(json) as Hashtable;
	}

	static void write_value(Utf8JsonWriter writer, object value)
	{
		if (value == null) {
			writer.WriteNullValue();
		} else if (value is string) {
			writer.WriteStringValue((string)value);
		} else if (value is bool) {
			writer.WriteBooleanValue((bool)value);
		} else if (value is IDictionary) {
			writer.WriteStartObject();
			foreach (DictionaryEntry entry in (IDictionary)value) {
				writer.WritePropertyName(entry.Key.ToString());
				write_value(writer, entry.Value);
			}
			writer.WriteEndObject();
		} else if (value is IEnumerable) {
			writer.WriteStartArray();
			foreach (object item in (IEnumerable)value) {
				write_value(writer, item);
			}
			writer.WriteEndArray();
		} else if (value is float) {
			writer.WriteNumberValue((float)value);
		} else if (value is double) {
			writer.WriteNumberValue((double)value);
		} else if (value is decimal) {
			writer.WriteNumberValue((decimal)value);
		} else if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long) {
			writer.WriteNumberValue(Convert.ToInt64(value));
		} else if (value is ulong) {
			writer.WriteNumberValue((ulong)value);
		} else {
			writer.WriteStringValue(value.ToString());
		}
	}
}
