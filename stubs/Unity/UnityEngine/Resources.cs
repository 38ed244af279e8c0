// Stand-in for UnityEngine.Resources (Unity engine): the game ships no art here, so a load gives a blank asset
// of the asked type (blank texture, empty prefab...), the same object for the same path.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        // Without a type the asset's kind comes from its folder: textures under "Textur..." folders, else a prefab.
        public static Object Load(string path)
        {
            string p = (path ?? "").Replace('\\', '/');
            bool texture = p.StartsWith("Textur", StringComparison.OrdinalIgnoreCase) || p.IndexOf("/Textur", StringComparison.OrdinalIgnoreCase) >= 0;
            return Load(path, texture ? typeof(Texture2D) : typeof(GameObject));
        }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null || systemTypeInstance == null) return null;
            string key = systemTypeInstance.FullName + "|" + path;
            Object o;
            if (s_Cache.TryGetValue(key, out o) && !o.m_Destroyed) return o;
            o = Blank(path, systemTypeInstance);
            if (!ReferenceEquals(o, null)) s_Cache[key] = o;
            return o;
        }

        static Object Blank(string path, Type type)
        {
            string n = path;
            int slash = n.LastIndexOf('/');
            if (slash >= 0) n = n.Substring(slash + 1);
            if (type == typeof(Object) || type == typeof(GameObject))
            {
                GameObject prefab = new GameObject(n, true, true);
                prefab.m_Placeholder = true;
                return prefab;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                GameObject prefab = new GameObject(n, true, true);
                prefab.m_Placeholder = true;
                return prefab.AddComponent(type);
            }
            Object asset;
            if (type == typeof(Texture2D) || type == typeof(Texture)) asset = new Texture2D(1, 1);
            else
            {
                if (type.IsAbstract) return null;
                try { asset = (Object)Activator.CreateInstance(type, true); }
                catch (Exception) { return null; }
            }
            asset.name = n;
            return asset;
        }

        /// <summary>
        /// Unity returns every asset under the path. Here each LoadAll gives an empty array, and
        /// UnloadAsset does nothing.
        /// </summary>
        public static Object[] LoadAll(string path) { return new Object[0]; }
        public static Object[] LoadAll(string path, Type systemTypeInstance) { return (Object[])Array.CreateInstance(systemTypeInstance, 0); }
        public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(true); }

        internal static void ClearCache() { s_Cache.Clear(); }
    }
}
