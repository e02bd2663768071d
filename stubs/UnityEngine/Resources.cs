// Stand-in for Unity's UnityEngine.Resources: prefabs that the player registers (built once in asset mode:
// they belong to no scene and get no messages) and blank art placeholders named as the code looks them up;
// sprite-sheet names come from Resources/SpriteSheets.txt beside the assemblies.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<(string, Type), Object> assets = new Dictionary<(string, Type), Object>();
        static readonly Dictionary<(string, Type), Object[]> sets = new Dictionary<(string, Type), Object[]>();
        static Dictionary<string, string[]> sheets;

        /// <summary>Builds the prefab now, in asset mode, and keeps it under that path.</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            bool was = Engine.InAssetMode;
            Engine.InAssetMode = true;
            try { prefabs[path] = build(); }
            finally { Engine.InAssetMode = was; }
        }

        public static Object Load(string path)
        {
            return prefabs.TryGetValue(path, out GameObject prefab) ? prefab : null;
        }

        /// <summary>A registered prefab, or else a blank placeholder of that type named after the path's last part.</summary>
        public static T Load<T>(string path) where T : Object
        {
            bool wantsPrefab = typeof(T) == typeof(GameObject) || typeof(Component).IsAssignableFrom(typeof(T));
            if (prefabs.TryGetValue(path, out GameObject prefab) && (prefab is T || wantsPrefab))
                return prefab as T ?? prefab.GetComponent<T>();
            if (wantsPrefab) return null;
            if (!assets.TryGetValue((path, typeof(T)), out Object asset))
                assets[(path, typeof(T))] = asset = Placeholder(typeof(T), path.Substring(path.LastIndexOf('/') + 1));
            return (T)asset;
        }

        /// <summary>One placeholder for each name that SpriteSheets.txt lists under the path; none if it lists none.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            if (!sets.TryGetValue((path, typeof(T)), out Object[] set))
            {
                Sheets().TryGetValue(path, out string[] names);
                names = names ?? new string[0];
                set = Array.ConvertAll(names, n => Placeholder(typeof(T), n));
                sets[(path, typeof(T))] = set;
            }
            return Array.ConvertAll(set, o => (T)o);
        }

        static Object Placeholder(Type type, string name)
        {
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        static Dictionary<string, string[]> Sheets()
        {
            if (sheets != null) return sheets;
            sheets = new Dictionary<string, string[]>();
            foreach (var line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "SpriteSheets.txt")))
            {
                int colon = line.IndexOf(':');
                if (colon < 0) continue;
                sheets[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            }
            return sheets;
        }

        internal static void Clear()
        {
            foreach (var prefab in prefabs.Values) Engine.Kill(prefab);
            prefabs.Clear();
            assets.Clear();
            sets.Clear();
        }
    }
}
