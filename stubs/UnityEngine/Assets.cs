// Stands in for the Unity engine (assets and saved data - Resources, TextAsset, ScriptableObject, PlayerPrefs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    /// <summary>Load(path): a prefab registered with Engine.Prefab under that path (or its component T), else
    /// &lt;path&gt;.txt under Engine.ResourcesPath as a TextAsset, else &lt;path&gt;.json as a ScriptableObject of type T
    /// (public fields, read by System.Text.Json), else null. A loaded file is the same asset on every call.</summary>
    public class Resources
    {
        internal static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static readonly JsonSerializerOptions json = new JsonSerializerOptions
        {
            IncludeFields = true, AllowTrailingCommas = true, ReadCommentHandling = JsonCommentHandling.Skip, Converters = { new JsonStringEnumConverter() }
        };

        public static T Load<T>(string path) where T : Object
        {
            if (Engine.prefabs.TryGetValue(path, out GameObject prefab))
                return prefab as T ?? (typeof(Component).IsAssignableFrom(typeof(T)) ? prefab.GetComponent<T>() : null);
            if (cache.TryGetValue((path, typeof(T)), out Object known)) return (T)known;
            string file = Path.Combine(Engine.ResourcesPath, path);
            Object asset = null;
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && File.Exists(file + ".txt"))
                asset = new TextAsset(File.ReadAllText(file + ".txt"));
            else if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)) && File.Exists(file + ".json"))
                asset = (Object)JsonSerializer.Deserialize(File.ReadAllText(file + ".json"), typeof(T), json);
            if (asset is null) return null;
            asset.name = Path.GetFileName(path);
            cache[(path, typeof(T))] = asset;
            return (T)asset;
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public override string ToString() => text;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)New(typeof(T));
    }

    /// <summary>Kept in a file (GAME_PREFS_FILE, else player.prefs beside the program), read on first use and
    /// written on every Set.</summary>
    public class PlayerPrefs
    {
        static Dictionary<string, string> data;   // values are "f:1.5", "i:3" or "s:text"

        static string FilePath => Environment.GetEnvironmentVariable("GAME_PREFS_FILE") is { Length: > 0 } p ? p : Path.Combine(AppContext.BaseDirectory, "player.prefs");

        static Dictionary<string, string> Data
        {
            get
            {
                if (data != null) return data;
                data = new Dictionary<string, string>();
                try { if (File.Exists(FilePath)) data = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? data; }
                catch (Exception e) { Debug.Log("PlayerPrefs: could not read " + FilePath + ": " + e.Message); }
                return data;
            }
        }

        static string Get(string key, char kind) => Data.TryGetValue(key, out string v) && v.Length >= 2 && v[0] == kind ? v.Substring(2) : null;
        static void Set(string key, char kind, string value) { Data[key] = kind + ":" + value; Save(); }

        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, 'f') is string s ? float.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string s ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
        public static void SetFloat(string key, float value) => Set(key, 'f', value.ToString(CultureInfo.InvariantCulture));
        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, 's', value);
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteAll() { Data.Clear(); Save(); }

        public static void Save()
        {
            try { File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true })); }
            catch (Exception e) { Debug.Log("PlayerPrefs: could not write " + FilePath + ": " + e.Message); }
        }

        /// <summary>Engine.Reset: read the file again on next use.</summary>
        internal static void Forget() { data = null; }
    }
}
