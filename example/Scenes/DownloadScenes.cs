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
        /// <summary>Builds both objects; scenes that load or download assets call it.</summary>
        public static DownloadManager AssetObjects()
        {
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
            return manager;
        }

        [Scene("Download")]
        private static void Download()
        {
            AssetObjects();
        }

        private static TextAsset Profile(string name)
        {
            return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", name + ".json"))) { name = name };
        }
    }
}
