using System;
using System.Collections;
using System.Collections.Generic;
using Jalnetro.NetWork;
using Jalnetro.Resources;
using UnityEngine;
using UnityEngine.Events;

namespace Utils.AssetManagement
{
    /// <summary>
    /// On start fetches the server's asset manifest and makes a download task for each asset that
    /// is missing or outdated on the device. Tasks handed to it download in order of priority
    /// (lower first), a few at a time; a failed attempt goes back to the queue after a delay.
    /// </summary>
    public class AssetDownloader : MonoSingleton<AssetDownloader>
    {
        private const int DEFAULT_PRIORITY = 0;
        private const int MAX_DOWNLOADS = 3;
        private const float RETRY_DELAY = 1;
        private const float MANIFEST_RETRY_DELAY = 3;

        [Serializable]
        public class ManifestEvent : UnityEvent<bool>
        {
        }

        /// <summary>
        /// Raised once the manifest is in, with true when its version differs from the local one
        /// or it lists assets to download (the thumbnail lists then differ from those made before).
        /// </summary>
        public ManifestEvent onManifestDownloaded = new ManifestEvent();

        public bool manifestReady { get; private set; }

        private Dictionary<string, DownloadTask> mTasks = new Dictionary<string, DownloadTask>();
        private List<DownloadTask> mQueue = new List<DownloadTask>();
        private int mDownloads;

        private IEnumerator Start()
        {
            WWW www = new WWW(JalneTroInterface.ASSET_MANIFEST);
            yield return www;

            // Without a manifest nothing can be downloaded, so it is asked for until it comes.
            while (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogWarning("Download asset manifest failed : " + www.error);
                yield return new WaitForSeconds(MANIFEST_RETRY_DELAY);

                www = new WWW(JalneTroInterface.ASSET_MANIFEST);
                yield return www;
            }

            UpdateManifest(JsonUtility.FromJson<AssetManifest>(www.text));
        }

        private void UpdateManifest(AssetManifest remote)
        {
            AssetManifest local = AssetLoader.instance.manifest;

            mTasks.Clear();
            foreach (AssetMetaData metaData in remote.assets)
            {
                AssetMetaData localData = local.Find(metaData.ID);
                if (localData == null || localData.version < metaData.version)
                {
                    mTasks[metaData.ID] = new DownloadTask(metaData);
                }
            }

            bool updated = local.version != remote.version || mTasks.Count > 0;
            local.extraInfo = string.IsNullOrEmpty(local.extraInfo) ? remote.extraInfo : AssetManifestExtraData.UpdateManifestExtra(local.extraInfo, remote.extraInfo);
            local.version = remote.version;
            AssetLoader.instance.SaveManifest();

            Debug.Log("Asset manifest version " + remote.version + ", assets to download : " + mTasks.Count);
            manifestReady = true;
            onManifestDownloaded.Invoke(updated);
        }

        /// <summary>
        /// Null when the asset is local and up to date, or not in the manifest.
        /// </summary>
        public DownloadTask GetDownloadTask(string assetID)
        {
            DownloadTask task = null;
            mTasks.TryGetValue(assetID, out task);
            return task;
        }

        public DownloadTask[] GetDownloadTasks()
        {
            DownloadTask[] tasks = new DownloadTask[mTasks.Count];
            mTasks.Values.CopyTo(tasks, 0);
            return tasks;
        }

        /// <summary>
        /// Starts the asset's download; null when there is nothing to download.
        /// </summary>
        public DownloadTask DownloadAsset(string assetID, int priority)
        {
            DownloadTask task = GetDownloadTask(assetID);
            if (task != null)
            {
                Enqueue(task, priority);
            }
            return task;
        }

        public DownloadProcess DownloadAssets(DownloadTask[] tasks)
        {
            foreach (DownloadTask task in tasks)
            {
                Enqueue(task, DEFAULT_PRIORITY);
            }
            return new DownloadProcess(tasks);
        }

        /// <summary>
        /// A task that is queued, downloading or done is left as it is; an idle or failed one
        /// starts over with its full retry count.
        /// </summary>
        private void Enqueue(DownloadTask task, int priority)
        {
            if (task.status != DownloadTask.Status.Idle && task.status != DownloadTask.Status.Failed)
            {
                return;
            }

            task.priority = priority;
            task.retryCount = 0;
            Queue(task);
        }

        private void Queue(DownloadTask task)
        {
            task.status = DownloadTask.Status.Queued;
            int index = mQueue.FindIndex(queued => queued.priority > task.priority);
            mQueue.Insert(index < 0 ? mQueue.Count : index, task);

            if (mDownloads < MAX_DOWNLOADS)
            {
                mDownloads++;
                StartCoroutine(Download());
            }
        }

        private IEnumerator Download()
        {
            while (mQueue.Count > 0)
            {
                DownloadTask task = mQueue[0];
                mQueue.RemoveAt(0);
                task.status = DownloadTask.Status.Downloading;

                WWW www = new WWW(JalneTroInterface.ASSET_FILES + task.assetMetaData.file);
                yield return www;

                string error = www.error;
                if (string.IsNullOrEmpty(error))
                {
                    try
                    {
                        AssetLoader.instance.SaveAsset(task.assetMetaData, www.bytes);
                    }
                    catch (Exception e)
                    {
                        error = e.Message;
                    }
                }

                if (string.IsNullOrEmpty(error))
                {
                    mTasks.Remove(task.assetMetaData.ID);
                    task.Finish(true);
                }
                else if (task.retryCount < task.maxRetryCount)
                {
                    task.retryCount++;
                    Debug.LogWarning("Download asset failed, retry " + task.retryCount + ", ID : " + task.assetMetaData.ID + ", error : " + error);
                    yield return new WaitForSeconds(RETRY_DELAY);
                    Queue(task);
                }
                else
                {
                    Debug.LogError("Download asset failed, ID : " + task.assetMetaData.ID + ", error : " + error);
                    task.Finish(false);
                }
            }
            mDownloads--;
        }
    }
}
