/*
 * Shows an icon that either loads its asset from local storage or downloads it first, retrying
 * failed downloads after a delay. Setup makes the raw image translucent, then calls Load directly
 * or starts the StartDownload coroutine. OnDownloaded either schedules another StartDownload after
 * RETRY_DELAY seconds or calls Load. Load hides the downloading indicator, records iconAssetID and
 * adds the icon to the shared load queue. OnLoaded is the public completion callback: on success
 * it marks the icon ready and lets the subclass apply the texture through UpdateIconTexture.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Jalnetro.Resources;
using Utils.AssetManagement;

namespace Jalnetro.UI
{
    public abstract class Icon : MonoBehaviour
    {
        /// <summary>
        /// Seconds OnDownloaded waits before it retries a failed download.
        /// </summary>
        protected const float RETRY_DELAY = 3;
        /// <summary>
        /// White at 60% alpha, set in Setup so the icon looks faded until its asset is ready.
        /// </summary>
        protected static readonly Color DOWNLOAD_COLOR = new Color(1, 1, 1, 0.6f);

        [SerializeField]
        protected RawImage rawImage;
        [SerializeField]
        protected Image iconDownloadingImage;

        /// <summary>
        /// Reset to false by every Setup and set to true only by a successful OnLoaded.
        /// </summary>
        protected bool iconReady;
        public string iconAssetID { get; protected set; }
        
        /// <summary>
        /// Kept so that OnDestroy and OnDownloaded can unsubscribe; it is non-null only while a
        /// download is pending.
        /// </summary>
        protected DownloadTask iconDownloadTask;

        /// <summary>
        /// The caller supplies this in Setup, and Load adds this icon to it, so Setup must run
        /// before any Load.
        /// </summary>
        protected Queue<Icon> iconLoadQueue;

        protected virtual void Start()
        {
            if (rawImage == null)
            {
                Debug.LogError("Raw image is missing!");
            }

            if (iconDownloadingImage == null)
            {
                Debug.LogError("Thumbnail downloading image is missing!");
            }
        }

        protected virtual void OnDestroy()
        {
            if (iconDownloadTask != null)
            {
                // The task can outlive this component, so unsubscribing stops its completion event
                // from calling into a destroyed icon.
                iconDownloadTask.onDownloadComplete -= OnDownloaded;
            }
        }

        public virtual void Setup(string iconAssetID, ToggleGroup parent, Queue<Icon> loadQueue)
        {
            iconReady = false;
            iconLoadQueue = loadQueue;
            // Passing false keeps the icon's local layout values instead of preserving its world
            // position under the new parent.
            transform.SetParent(parent.transform, false);

            rawImage.color = DOWNLOAD_COLOR;
            if (ResourceManager.instance.HasLocalAsset(iconAssetID))
            {
                Load(iconAssetID);
            }
            else
            {
                // With a delay of 0 the coroutine skips the wait and requests the download during
                // this call.
                StartCoroutine(StartDownload(iconAssetID, 0));
            }
        }

        /// <summary>
        /// Subclasses apply the loaded texture here; OnLoaded calls this only when loading
        /// succeeds.
        /// </summary>
        protected abstract void UpdateIconTexture(LoadTask task);

        protected virtual void Load(string assetID)
        {
            iconDownloadingImage.gameObject.SetActive(false);

            iconAssetID = assetID;
            iconLoadQueue.Enqueue(this);
        }

        public virtual void OnLoaded(LoadTask sender, bool success)
        {
            if (success)
            {
                iconReady = true;
                rawImage.enabled = true;

                UpdateIconTexture(sender);
            }
            else
            {
                Debug.LogError("Load thumbnail failed, asset ID : " + sender.assetMetaData.ID);
            }
        }

        /// <summary>
        /// Start to download the icon asset.
        /// </summary>
        /// <param name="assetID"></param>
        protected virtual IEnumerator StartDownload(string assetID, float delayInSec)
        {
            if (delayInSec > 0)
            {
                yield return new WaitForSeconds(delayInSec);
            }

            // If DownloadAsset returns a null task, there is nothing to wait for, and the icon
            // goes straight to Load.
            iconDownloadTask = AssetDownloader.instance.DownloadAsset(assetID, 0);
            if (iconDownloadTask != null)
            {
                iconDownloadTask.onDownloadComplete += OnDownloaded;
            }
            else
            {
                Load(assetID);
            }
        }

        protected virtual void OnDownloaded(DownloadTask sender, bool success)
        {
            // Unsubscribing first ensures that a retry, which replaces iconDownloadTask, leaves no
            // handler on the finished task.
            iconDownloadTask.onDownloadComplete -= OnDownloaded;
            iconDownloadTask = null;

            // StartCoroutine needs an active object, so retries happen only while the icon is
            // active in the hierarchy; otherwise a failed download also falls through to Load.
            if (!success && gameObject.activeInHierarchy)
            {
                StartCoroutine(StartDownload(sender.assetMetaData.ID, RETRY_DELAY));
            }
            else
            {
                Load(sender.assetMetaData.ID);
            }
        }
    }
}
