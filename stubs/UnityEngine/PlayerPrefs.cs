// Part of the Unity engine stand-in (stubs/UnityEngine): PlayerPrefs, kept in a JSON file: the
// environment variable UNITY_PLAYERPREFS names it, else PlayerPrefs.json in the data folder (see
// Application). Every change is written at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // Each key holds an int, a float or a string.
        static Dictionary<string, object> s_Values;
        static string s_File;

        static string FilePath
        {
            get
            {
                string file = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
                return string.IsNullOrEmpty(file) ? Path.Combine(Application.DataFolder, "PlayerPrefs.json") : file;
            }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                string file = FilePath;
                if (s_Values != null && file == s_File) return s_Values;
                s_File = file;
                s_Values = new Dictionary<string, object>();
                if (File.Exists(file))
                {
                    try
                    {
                        using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
                        {
                            foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                            {
                                JsonElement type = p.Value.GetProperty("type");
                                JsonElement value = p.Value.GetProperty("value");
                                switch (type.GetString())
                                {
                                    case "int": s_Values[p.Name] = value.GetInt32(); break;
                                    case "float": s_Values[p.Name] = value.GetSingle(); break;
                                    default: s_Values[p.Name] = value.GetString(); break;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning("PlayerPrefs: cannot read " + file + ": " + e.Message);
                    }
                }
                return s_Values;
            }
        }

        public static void SetInt(string key, int value) { Values[key] = value; Save(); }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }

        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            Dictionary<string, object> values = Values;
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
                {
                    writer.WriteStartObject();
                    foreach (KeyValuePair<string, object> pair in values)
                    {
                        writer.WriteStartObject(pair.Key);
                        if (pair.Value is int)
                        {
                            writer.WriteString("type", "int");
                            writer.WriteNumber("value", (int)pair.Value);
                        }
                        else if (pair.Value is float)
                        {
                            writer.WriteString("type", "float");
                            writer.WriteNumber("value", (float)pair.Value);
                        }
                        else
                        {
                            writer.WriteString("type", "string");
                            writer.WriteString("value", (string)pair.Value);
                        }
                        writer.WriteEndObject();
                    }
                    writer.WriteEndObject();
                }
                string dir = Path.GetDirectoryName(Path.GetFullPath(s_File));
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                File.WriteAllBytes(s_File, stream.ToArray());
            }
        }
    }
}
