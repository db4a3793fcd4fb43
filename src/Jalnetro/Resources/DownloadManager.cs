/*
 * Downloads the assets a character profile JSON needs and reports progress and outcome to native
 * code through HomeNative. DownloadCharacterFeatures starts a coroutine that parses the profile
 * and keeps the local one when it is not older. It then waits for the manifest, gathers download
 * tasks for the feature assets and runs them. CompleteDownloadFeatures reports the result and, on
 * success, queues GIF downloads for the profile's sex. GIF downloads also start when a manifest
 * arrives and whenever CharacterProfile reports a sex change. gifTasks holds GIF tasks until they
 * succeed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Utils;
using Utils.AssetManagement;

namespace Jalnetro.Resources
{
    [RequireComponent(typeof(AssetDownloader))]
    public class DownloadManager : MonoSingleton<DownloadManager>
    {
        /// <summary>
        /// Invoked only when a downloaded manifest reports that it changed.
        /// </summary>
        public UnityEvent onManifestUpdated;

        /// <summary>
        /// The retry limits given to GIF tasks and to feature tasks.
        /// </summary>
        public const int GIF_RETRY_COUNT = int.MaxValue;
        public const int CHAR_FETURES_RETRY_COUNT = int.MaxValue;

        /// <summary>
        /// Compared each frame so the disconnect message is logged once per change, not every
        /// frame.
        /// </summary>
        private NetworkReachability lastNetworkStatus;
        /// <summary>
        /// A task stays here until it downloads successfully. The Contains check keeps its handler
        /// from being added twice, and failed tasks are sent again on the next DownloadGIFTasks
        /// call.
        /// </summary>
        private System.Collections.Generic.List<DownloadTask> gifTasks = new System.Collections.Generic.List<DownloadTask>();

        protected override void Awake()
        {
            base.Awake();

            // Only the object that is the singleton instance subscribes, so a second copy does not
            // register the handlers again.
            if (this == instance)
            {
                CharacterProfile.onSexUpdate += DownloadGIFTasks;

                AssetDownloader.instance.onManifestDownloaded.AddListener(OnManifestDownloaded);
            }
        }

        private void Update()
        {
            if (Application.internetReachability != lastNetworkStatus)
            {
                lastNetworkStatus = Application.internetReachability;

                if (lastNetworkStatus == NetworkReachability.NotReachable)
                {
                    Debug.Log("[TIP] Network disconnected");
                }
            }
        }

        public void DownloadCharacterFeatures(string json)
        {
            StartCoroutine(DownloadFeatures(json));
        }

        IEnumerator DownloadFeatures(string json)
        {
            Debug.Log("Start to download features, JSON : " + json);

            // Empty input counts as a failure and native is told "False".
            if (string.IsNullOrEmpty(json))
            {
                CompleteDownloadFeatures(null);
                yield break;
            }

            CharacterProfile profile = JsonUtility.FromJson<CharacterProfile>(json);
            if (profile.selectedFeatures == null || profile.selectedFeatures.Length == 0)
            {
                Debug.LogError("profile format error, JSON : " + json);
                CompleteDownloadFeatures(null);
                yield break;
            }

            //本地json数据更新时间较新
            if (CharacterProfile.instance.hasSavedProfile && CharacterProfile.instance.lastUpdateTime >= profile.lastUpdateTime)
            {
                profile = CharacterProfile.instance;
                json = JsonUtility.ToJson(profile);

                Debug.Log("Local profile is newer, use local version. json : \n" + json);
                CompleteDownloadFeatures(new DownloadProcess());
                yield break;
            }

            // Waits one frame at a time until the manifest is ready, because tasks are looked up
            // in it.
            while (!AssetDownloader.instance.manifestReady)
            {
                yield return null;
            }

            DownloadTask task = null;
            System.Collections.Generic.List<DownloadTask> downloadTasks = new System.Collections.Generic.List<DownloadTask>();
            // Features with empty asset IDs are skipped. No task means the asset needs no
            // download, so it must already be local, or the whole request fails and the collected
            // tasks are never started.
            foreach (var feature in profile.selectedFeatures)
            {
                if (string.IsNullOrEmpty(feature.assetID))
                    continue;

                task = AssetDownloader.instance.GetDownloadTask(feature.assetID);
                if (task != null)
                {
                    task.maxRetryCount = CHAR_FETURES_RETRY_COUNT;
                    downloadTasks.Add(task);
                }
                else
                {
                    // 若asset已下载
                    if (!ResourceManager.instance.HasLocalAsset(feature.assetID))
                    {
                        Debug.LogError("Asset doesn't exsit in neither download tasks nor asset manifest, asset ID : " + feature.assetID);
                        CompleteDownloadFeatures(null);
                        yield break;
                    }
                }
            }

            // Everything is local, so the profile is applied and saved at once; LoadFromJson
            // restamps lastUpdateTime.
            if (downloadTasks.Count == 0)
            {
                Debug.Log("Nothing to download.");
                CharacterProfile.LoadFromJson(json);
                CompleteDownloadFeatures(new DownloadProcess());
                yield break;
            }

            DownloadProcess downloadProcess = AssetDownloader.instance.DownloadAssets(downloadTasks.ToArray());
            // Loops while the downloads run (errorCode 0), sending progress to native every frame.
            // A failed download (any other code than 1) answers false.
            while (downloadProcess.errorCode == 0)
            {
                HomeNative._unityDownloadProcess(downloadProcess.progress.ToString());

                yield return null;
            }

            if (downloadProcess.errorCode != 1)
            {
                CompleteDownloadFeatures(null);
                yield break;
            }

            // The profile is replaced only after every download reports code 1.
            CharacterProfile.LoadFromJson(json);
            Debug.Log("All assets has been downloaded.");
            CompleteDownloadFeatures(downloadProcess);
        }

        /// <summary>
        /// Success means a non-null process. Native receives "True" or "False" from bool.ToString,
        /// and GIF downloads start only on success.
        /// </summary>
        private void CompleteDownloadFeatures(DownloadProcess process)
        {
            bool success = process != null;
            if (success)
            {
                process.Complete();

                DownloadGIFTasks(CharacterProfile.instance.sex);
            }

            Debug.Log("Download complete! Notify native to continue");
            HomeNative._unityDownloadDataStatus(success.ToString());
        }

        // 每次接收到manifest后，开始下载GIF资源
        private void OnManifestDownloaded(bool manifestUpdated)
        {
            // Waits for a saved profile so GIFs are fetched only for a known sex.
            if (CharacterProfile.instance.hasSavedProfile)
            {
                DownloadGIFTasks(CharacterProfile.instance.sex);
            }

            if (manifestUpdated)
            {
                onManifestUpdated.Invoke();
            }
        }

        /// <summary>
        /// For female the prefix is "assets/female/gif". Only newly found tasks get the retry limit
        /// and handler, but every task still in gifTasks is submitted again.
        /// </summary>
        private void DownloadGIFTasks(Sex sex)
        {
            Debug.Log("Start to download GIF tasks for " + sex);

            string exceptPrefix = "assets/" + sex + "/" + AssetType.gif;
            DownloadTask[] assetTasks = AssetDownloader.instance.GetDownloadTasks();
            foreach (var task in assetTasks)
            {
                if (task.assetMetaData.ID.StartsWith(exceptPrefix) && !gifTasks.Contains(task))
                {
                    task.maxRetryCount = GIF_RETRY_COUNT;
                    task.onDownloadComplete += OnGIFDownloaded;
                    gifTasks.Add(task);
                }
            }

            if (gifTasks.Count > 0)
            {
                AssetDownloader.instance.DownloadAssets(gifTasks.ToArray());
            }
            else
            {
                Debug.Log("No gif tasks to download");
            }
        }

        /// <summary>
        /// Failed tasks stay in gifTasks, so the next DownloadGIFTasks call tries them again.
        /// </summary>
        private void OnGIFDownloaded(DownloadTask sender, bool success)
        {
            if (!success)
            {
                Debug.LogWarning("Download thumbnail failed, ID : " + sender.assetMetaData.ID);
                return;
            }

            gifTasks.Remove(sender);

            Debug.Log(sender.assetMetaData.ID + " GIF scenario download success!");
        }
    }
}
