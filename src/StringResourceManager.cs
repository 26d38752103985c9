using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Looks text up by key in the table Resources/Text/StringResource (a JSON object of key to text).
/// A key the table lacks, or any key when there is no table, shows as itself.
/// </summary>
public static class StringResourceManager
{
	private const string TablePath = "Text/StringResource";

	private static Dictionary<string, string> _table;

	/// <summary>
	/// The text of the key; reportMissing logs a key that a loaded table lacks.
	/// </summary>
	public static string localize(string key, bool reportMissing = true)
	{
		if (_table == null)
		{
			_table = Load();
		}
		string text;
		if (key != null && _table.TryGetValue(key, out text))
		{
			return text;
		}
		if (reportMissing && _table.Count > 0)
		{
			Debug.Log("No text for key: " + key);
		}
		return key;
	}

	private static Dictionary<string, string> Load()
	{
		Dictionary<string, string> table = new Dictionary<string, string>();
		TextAsset asset = Resources.Load(TablePath, typeof(TextAsset)) as TextAsset;
		if (asset == null || string.IsNullOrEmpty(asset.text))
		{
			return table;
		}
		try
		{
			JsonData json = JsonMapper.ToObject(asset.text);
			foreach (string key in json.Keys)
			{
				table[key] = (string)json[key];
			}
		}
		catch (System.Exception e)
		{
			Debug.Log("String table not read: " + e.Message);
		}
		return table;
	}
}
