using System.Text;
using LitJson;

/// <summary>
/// The look-ups the code makes on LitJson's JsonData beyond what the package offers. Each Opt form
/// returns its fallback when the data is not an object, the key is missing, or the value is null or
/// of another JSON type.
/// </summary>
public static class JsonDataExtensions
{
	public static bool Contains(this JsonData json, string key)
	{
		return json != null && json.IsObject && json.ContainsKey(key);
	}

	static JsonData Opt(JsonData json, string key)
	{
		return json.Contains(key) ? json[key] : null;
	}

	public static string OptString(this JsonData json, string key, string fallback)
	{
		JsonData value = Opt(json, key);
		return (value != null && value.IsString) ? (string)value : fallback;
	}

	public static int OptInt(this JsonData json, string key, int fallback)
	{
		JsonData value = Opt(json, key);
		if (value == null) return fallback;
		if (value.IsInt) return (int)value;
		if (value.IsLong) return (int)(long)value;
		if (value.IsDouble) return (int)(double)value;
		return fallback;
	}

	public static bool OptBool(this JsonData json, string key, bool fallback)
	{
		JsonData value = Opt(json, key);
		return (value != null && value.IsBoolean) ? (bool)value : fallback;
	}

	public static JsonData OptArray(this JsonData json, string key, JsonData fallback = null)
	{
		JsonData value = Opt(json, key);
		return (value != null && value.IsArray) ? value : fallback;
	}

	public static JsonData OptObject(this JsonData json, string key, JsonData fallback)
	{
		JsonData value = Opt(json, key);
		return (value != null && value.IsObject) ? value : fallback;
	}

	/// <summary>
	/// The key must hold a string; anything else throws, like the casts it replaces.
	/// </summary>
	public static string GetString(this JsonData json, string key)
	{
		return (string)json[key];
	}

	public static bool GetBool(this JsonData json, string key)
	{
		return (bool)json[key];
	}

	/// <summary>
	/// Writes the data as JSON text; indent pretty-prints it, and includeNullPair keeps object
	/// members whose value is null (otherwise they are left out).
	/// </summary>
	public static string ToJson(this JsonData json, bool indent, bool includeNullPair = true)
	{
		StringBuilder sb = new StringBuilder();
		JsonWriter writer = new JsonWriter(sb);
		writer.PrettyPrint = indent;
		Write(json, writer, includeNullPair);
		return sb.ToString();
	}

	static void Write(JsonData json, JsonWriter writer, bool includeNullPair)
	{
		if (json == null)
		{
			writer.Write(null);
		}
		else if (json.IsObject)
		{
			writer.WriteObjectStart();
			foreach (string key in json.Keys)
			{
				JsonData value = json[key];
				if (value == null && !includeNullPair)
				{
					continue;
				}
				writer.WritePropertyName(key);
				Write(value, writer, includeNullPair);
			}
			writer.WriteObjectEnd();
		}
		else if (json.IsArray)
		{
			writer.WriteArrayStart();
			for (int i = 0; i < json.Count; i++)
			{
				Write(json[i], writer, includeNullPair);
			}
			writer.WriteArrayEnd();
		}
		else
		{
			json.ToJson(writer);
		}
	}
}
