using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Utils.AssetManagement
{
    /// <summary>
    /// Keeps the assets on the device: their files under assetPath and the local manifest
    /// (assetPath + "manifest.json") that lists them with their versions.
    /// </summary>
    public class AssetLoader : MonoSingleton<AssetLoader>
    {
        private const string MANIFEST_FILE = "manifest.json";
        private const string ASSET_FOLDER = "Assets";

        private AssetManifest mManifest;

        /// <summary>
        /// The asset folder under the persistent data path, ending in a separator.
        /// </summary>
        public static string assetPath
        {
            get
            {
                return Path.Combine(Application.persistentDataPath, ASSET_FOLDER) + Path.DirectorySeparatorChar;
            }
        }

        /// <summary>
        /// The local manifest, read from its file on first use; empty when there is none.
        /// </summary>
        public AssetManifest manifest
        {
            get
            {
                if (mManifest == null)
                {
                    string path = assetPath + MANIFEST_FILE;
                    mManifest = File.Exists(path) ? JsonUtility.FromJson<AssetManifest>(File.ReadAllText(path)) : new AssetManifest();
                }
                return mManifest;
            }
        }

        /// <summary>
        /// Null when the asset has not been downloaded.
        /// </summary>
        public AssetMetaData GetLocalAssetMetaData(string assetID)
        {
            return manifest.Find(assetID);
        }

        /// <summary>
        /// Writes a downloaded asset's file, records it in the local manifest and removes the file
        /// of the version it replaces.
        /// </summary>
        public void SaveAsset(AssetMetaData metaData, byte[] bytes)
        {
            FileUtility.WriteBytes(assetPath + metaData.file, bytes);

            AssetMetaData old = GetLocalAssetMetaData(metaData.ID);
            if (old != null && old.file != metaData.file)
            {
                File.Delete(assetPath + old.file);
            }

            List<AssetMetaData> assets = new List<AssetMetaData>(manifest.assets);
            assets.Remove(old);
            assets.Add(metaData);
            manifest.assets = assets.ToArray();
            SaveManifest();
        }

        public void SaveManifest()
        {
            FileUtility.WriteText(assetPath + MANIFEST_FILE, JsonUtility.ToJson(manifest));
        }
    }
}
