// Stand-in for UnityEngine.AssetBundle (Unity engine): plain, enough for the game's code to run. The game ships no
// art here, so a bundle holds what Resources gives for missing art: the blank asset of the asked type and name.
using System;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        bool descargado;   // after Unload nothing more can be loaded from it

        public AssetBundle() { name = ""; }

        public Object mainAsset { get { return null; } }

        public bool Contains(string name) { return !descargado && !string.IsNullOrEmpty(name); }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
        public Object LoadAsset(string name, Type type)
        {
            if (descargado || string.IsNullOrEmpty(name) || type == null) return null;
            return Resources.Load(name, type);
        }

        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAssetAsync(name, typeof(T)); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest(LoadAsset(name, type)); }

        public Object[] LoadAllAssets() { return new Object[0]; }
        public string[] GetAllAssetNames() { return new string[0]; }

        public void Unload(bool unloadAllLoadedObjects) { descargado = true; }

        public static AssetBundle LoadFromMemory(byte[] binary) { return binary == null ? null : new AssetBundle(); }
        public static AssetBundle LoadFromFile(string path) { return System.IO.File.Exists(path) ? new AssetBundle() : null; }
    }
}
