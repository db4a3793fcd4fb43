using System;
using System.IO;
using Jalnetro.Resources;
using UnityEngine;
using UnityEngine.Events;
using Utils.AssetManagement;

namespace Example
{
    /// <summary>
    /// The objects that hold the asset classes: "DownloadManager" (DownloadManager with its
    /// AssetDownloader; the host sends it DownloadCharacterFeatures) and "ResourceManager"
    /// (ResourceManager with the default profiles, and AssetLoader).
    /// </summary>
    public static class DownloadScenes
    {
        /// <summary>
        /// Builds both objects once, for every scene that loads or downloads assets: they stay across scenes
        /// (DontDestroyOnLoad), as the ResourceManager keeps the bundles it has loaded.
        /// </summary>
        public static void AssetObjects()
        {
            if (ResourceManager.instance != null) return;
            var resources = new GameObject("ResourceManager");
            resources.AddComponent<AssetLoader>();
            // In the order of Sex: male = 0, female = 1.
            resources.AddComponent<ResourceManager>().defaultProfiles = new[]
            {
                Profile("Default Profile Male"), Profile("Default Profile Female")
            };

            // AddComponent adds the AssetDownloader that DownloadManager requires.
            DownloadManager manager = new GameObject("DownloadManager").AddComponent<DownloadManager>();
            manager.onManifestUpdated = new UnityEvent();
            UnityEngine.Object.DontDestroyOnLoad(resources);
            UnityEngine.Object.DontDestroyOnLoad(manager);
        }

        [Scene("Download")]
        private static void Download()
        {
            AssetObjects();
        }

        public static TextAsset Profile(string name)
        {
            return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", name + ".json"))) { name = name };
        }
    }
}
