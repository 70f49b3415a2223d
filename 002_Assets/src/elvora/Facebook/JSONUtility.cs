using System.Collections;
using System.Text.Json;

/**
 * @class JSONUtility
 * @brief Decodes JSON text into plain values.
 * @details Objects become Hashtables, arrays ArrayLists, integers longs, other numbers doubles;
 *			strings, bools and null stay as they are. Text that is not JSON decodes to null.
 */
public static class JSONUtility {
	public static object decode_json(string json)
	{
		if (string.IsNullOrEmpty(json)) {
			return null;
		}

		try {
			using (JsonDocument document = JsonDocument.Parse(json)) {
				return decode_element(document.RootElement);
			}
		} catch (JsonException) {
			return null;
		}
	}

	static object decode_element(JsonElement element)
	{
		switch (element.ValueKind) {
			case JsonValueKind.Object: {
				Hashtable table = new Hashtable();
				foreach (JsonProperty property in element.EnumerateObject()) {
					table[property.Name] = decode_element(property.Value);
				}
				return table;
			}

			case JsonValueKind.Array: {
				ArrayList list = new ArrayList();
				foreach (JsonElement item in element.EnumerateArray()) {
					list.Add(decode_element(item));
				}
				return list;
			}

			case JsonValueKind.String:
				return element.GetString();

			case JsonValueKind.Number: {
				long integer;
				if (element.TryGetInt64(out integer)) {
					return integer;
				}
				return element.GetDouble();
			}

			case JsonValueKind.True:
				return true;

			case JsonValueKind.False:
				return false;
		}

		return null;
	}
}
