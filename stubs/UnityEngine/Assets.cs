// Stand-in for the Unity engine: asset bundles (their contents registered by the host, in place of Unity's asset build) and WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        private static readonly Dictionary<string, Object[]> sRegistry = new Dictionary<string, Object[]>();
        private static readonly Dictionary<string, AssetBundle> sLoaded = new Dictionary<string, AssetBundle>();
        // What each bundle file holds, kept apart: an asset destroyed after loading loads again from it.
        private static readonly Dictionary<Object[], Object[]> sFiles = new Dictionary<Object[], Object[]>();

        private Object[] mAssets;

        private AssetBundle() { }

        /// <summary>Stand-in only: a file of this name, at any path, loads as a bundle holding these assets.</summary>
        public static void Register(string fileName, params Object[] assets)
        {
            sRegistry[fileName] = assets;
            sFiles[assets] = assets.Select(Copy).ToArray();
        }

        private static Object Copy(Object asset)
        {
            Object copy = null;
            Host.Build(() =>
            {
                copy = Cloner.Clone(asset, null, false);
                if (copy is GameObject go) Host.MakeAsset(go);
            });
            copy.name = asset.name;
            return copy;
        }

        internal static void ClearRegistry()
        {
            sRegistry.Clear();
            sLoaded.Clear();
            sFiles.Clear();
        }

        /// <summary>Null when the file is missing, is no registered bundle, or its bundle is already loaded.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            string file = Path.GetFileName(path);
            if (!File.Exists(path) || !sRegistry.TryGetValue(file, out Object[] assets))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            if (sLoaded.ContainsKey(file))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            var bundle = new AssetBundle { mAssets = assets, name = file };
            sLoaded[file] = bundle;
            return bundle;
        }

        /// <summary>An asset destroyed since it was loaded (DestroyImmediate(asset, true)) loads again, as Unity
        /// reads it again from the bundle file.</summary>
        public Object LoadAsset(string name)
        {
            int i = Array.FindIndex(mAssets, a => !ReferenceEquals(a, null) && string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase));
            if (i < 0) return null;
            if (mAssets[i] == null) mAssets[i] = Copy(sFiles[mAssets][i]);
            return mAssets[i];
        }

        /// <summary>The registered assets stay alive (they stand for what the bundle file holds).</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (sLoaded.TryGetValue(name, out AssetBundle loaded) && ReferenceEquals(loaded, this)) sLoaded.Remove(name);
            mAssets = new Object[0];
            DestroyImmediate(this);
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (AssetBundle bundle in sLoaded.Values.ToArray()) bundle.Unload(unloadAllObjects);
        }
    }

    /// <summary>file:// reads the file at once; http(s):// downloads on a background task; isDone flips when finished.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient sClient = new HttpClient();

        private volatile bool mDone;

        public WWW(string url)
        {
            this.url = url;
            if (url.StartsWith("file://"))
            {
                Fetch(() => Task.FromResult(File.ReadAllBytes(new Uri(url).LocalPath))).Wait();
            }
            else
            {
                Task.Run(() => Fetch(async () =>
                {
                    using (HttpResponseMessage response = await sClient.GetAsync(url))
                    {
                        byte[] body = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        return body;
                    }
                }));
            }
        }

        private async Task Fetch(Func<Task<byte[]>> read)
        {
            try { bytes = await read(); }
            catch (Exception e) { error = e.Message; }
            mDone = true;
        }

        public string url { get; private set; }
        public bool isDone { get { return mDone; } }
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        /// <summary>A new texture decoded from the bytes on each access, as Unity's.</summary>
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

        public override bool keepWaiting { get { return !mDone; } }

        /// <summary>Frees the downloaded bytes, as Unity's frees the request.</summary>
        public void Dispose() { bytes = new byte[0]; }
    }
}
