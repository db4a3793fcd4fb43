using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Utils;
using Utils.AssetManagement;

namespace Jalnetro.Resources
{
    /// <summary>
    /// Loads the downloaded assets. An asset file is a bundle whose main asset is named as the file
    /// without its timestamp suffix; loaded bundles are kept, thumbnails until UnloadThumbnails.
    /// </summary>
    public class ResourceManager : MonoSingleton<ResourceManager>
    {
        private const string THUMBNAIL_PATH = "ui/thumbnail/";
        private const string LABEL_PATH = "ui/thumbnail_label/";
        private const string EMPTY_MANIFEST_EXTRA = "{\"assetOrder\":[],\"commonFeatureColors\":[],\"maleFeatureColors\":[],\"femaleFeatureColors\":[]}";

        /// <summary>
        /// The default CharacterProfile JSON of each Sex, in the order of the enum.
        /// </summary>
        public TextAsset[] defaultProfiles;

        private Dictionary<string, AssetBundle> mBundles = new Dictionary<string, AssetBundle>();
        private List<string> mThumbnailFiles = new List<string>();
        private string mExtraInfo;
        private AssetManifestExtraData mManifestExtra;

        /// <summary>
        /// The local manifest's extra info: the asset order and the feature colours; empty before
        /// the first manifest.
        /// </summary>
        public AssetManifestExtraData assetManifestExtra
        {
            get
            {
                string extraInfo = AssetLoader.instance.manifest.extraInfo;
                if (mManifestExtra == null || mExtraInfo != extraInfo)
                {
                    mExtraInfo = extraInfo;
                    mManifestExtra = JsonUtility.FromJson<AssetManifestExtraData>(string.IsNullOrEmpty(extraInfo) ? EMPTY_MANIFEST_EXTRA : extraInfo);
                }
                return mManifestExtra;
            }
        }

        public bool HasLocalAsset(string assetID)
        {
            return AssetLoader.instance.GetLocalAssetMetaData(assetID) != null;
        }

        /// <summary>
        /// Null when the asset is not local; the task fails when its bundle or main asset can't be
        /// loaded.
        /// </summary>
        public LoadTask LoadAsset(string assetID)
        {
            AssetMetaData metaData = AssetLoader.instance.GetLocalAssetMetaData(assetID);
            if (metaData == null)
            {
                Debug.LogError("Asset is not local, ID : " + assetID);
                return null;
            }

            AssetBundle bundle = null;
            if (!mBundles.TryGetValue(metaData.file, out bundle))
            {
                bundle = AssetBundle.LoadFromFile(AssetLoader.assetPath + metaData.file);
                if (bundle == null)
                {
                    return new LoadTask(metaData, null);
                }
                mBundles.Add(metaData.file, bundle);
            }

            string assetName = TimeStamp.RemoveTimeStampSuffix(Path.GetFileName(metaData.file));
            return new LoadTask(metaData, bundle.LoadAsset(assetName));
        }

        public LoadTask LoadThumbnail(string assetID)
        {
            LoadTask task = LoadAsset(assetID);
            if (task != null && !mThumbnailFiles.Contains(task.assetMetaData.file))
            {
                mThumbnailFiles.Add(task.assetMetaData.file);
            }
            return task;
        }

        public void UnloadThumbnails()
        {
            foreach (string file in mThumbnailFiles)
            {
                AssetBundle bundle = null;
                if (mBundles.TryGetValue(file, out bundle))
                {
                    bundle.Unload(true);
                    mBundles.Remove(file);
                }
            }
            mThumbnailFiles.Clear();
        }

        /// <summary>
        /// The thumbnail and label IDs of an AssetType name, in the manifest's asset order. The
        /// thumbnail "ui/thumbnail/&lt;type&gt;/&lt;name&gt;" stands for the asset
        /// "assets/&lt;sex&gt;/&lt;type&gt;/&lt;name&gt;" and is listed only when that asset of the
        /// profile's sex is local or can be downloaded; labels "ui/thumbnail_label/&lt;type&gt;/..."
        /// are listed for both sexes.
        /// </summary>
        public string[] GetThumbnailIDs(string thumbnailType)
        {
            string thumbnailPrefix = THUMBNAIL_PATH + thumbnailType + "/";
            string labelPrefix = LABEL_PATH + thumbnailType + "/";
            string assetPrefix = "assets/" + CharacterProfile.instance.sex + "/" + thumbnailType + "/";

            List<string> ids = new List<string>();
            foreach (string id in assetManifestExtra.assetOrder)
            {
                if (id.StartsWith(labelPrefix))
                {
                    ids.Add(id);
                }
                else if (id.StartsWith(thumbnailPrefix))
                {
                    string assetID = assetPrefix + id.Substring(thumbnailPrefix.Length);
                    if (HasLocalAsset(assetID) || AssetDownloader.instance.GetDownloadTask(assetID) != null)
                    {
                        ids.Add(id);
                    }
                }
            }
            return ids.ToArray();
        }
    }
}
