// Stand-in for Unity's UnityEngine.PlayerPrefs: int and string values kept in memory, written to
// playerprefs.json in Engine.DataPath on Save() and read back when DataPath is set.
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        static string FilePath { get { return Engine.DataPath == null ? null : Path.Combine(Engine.DataPath, "playerprefs.json"); } }

        /// <summary>Replaces what is in memory by the file's contents (nothing when there is no file).</summary>
        internal static void Load()
        {
            values.Clear();
            string path = FilePath;
            if (path == null || !File.Exists(path)) return;
            using (var doc = JsonDocument.Parse(File.ReadAllText(path)))
                foreach (var p in doc.RootElement.EnumerateObject())
                    values[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? (object)p.Value.GetInt32() : p.Value.GetString();
        }

        /// <summary>
        /// Writes only when called and only when Engine.DataPath is set, unlike Unity, which also
        /// writes the preferences to disk when the application quits.
        /// </summary>
        public static void Save()
        {
            string path = FilePath;
            if (path == null) return;
            Directory.CreateDirectory(Engine.DataPath);
            var sorted = new SortedDictionary<string, object>(values, System.StringComparer.Ordinal);
            File.WriteAllText(path, JsonSerializer.Serialize(sorted, new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        }

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void DeleteAll() { values.Clear(); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }

        public static string GetString(string key) { return values.TryGetValue(key, out object v) && v is string s ? s : ""; }
        public static void SetString(string key, string value) { values[key] = value ?? ""; }
    }
}
