using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Jalnetro.Resources;
using Utils.AssetManagement;

namespace Jalnetro.UI
{
    /// <summary>
    /// A thumbnail in a grid. With a Toggle it stands for an asset and can be chosen; without one
    /// it is a label that only shows its image.
    /// </summary>
    public class ThumbnailToggle : Icon
    {
        private const string THUMBNAIL_PATH = "ui/thumbnail/";
        // After the thumbnails (priority 0), which the grid shows first.
        private const int ASSET_PRIORITY = 1;

        /// <summary>
        /// The asset this thumbnail stands for: thumbnail "ui/thumbnail/&lt;type&gt;/&lt;name&gt;"
        /// stands for "assets/&lt;sex&gt;/&lt;type&gt;/&lt;name&gt;" of the profile's sex, as in
        /// ResourceManager.GetThumbnailIDs. A label keeps its own ID.
        /// </summary>
        protected string assetID;

        protected Toggle mToggle;

        /// <summary>
        /// Takes the name of its thumbnail. A toggle joins the group, is switched on when
        /// IsSelected(), before the listener is added, so the pre-selection does not apply the
        /// asset again, and downloads its asset when it is not local, so that choosing it can
        /// load it.
        /// </summary>
        public override void Setup(string iconAssetID, ToggleGroup parent, Queue<Icon> loadQueue)
        {
            assetID = GetAssetID(iconAssetID);
            name = Path.GetFileName(iconAssetID);
            base.Setup(iconAssetID, parent, loadQueue);

            mToggle = GetComponent<Toggle>();
            if (mToggle != null)
            {
                mToggle.group = parent;
                mToggle.isOn = IsSelected();
                mToggle.onValueChanged.AddListener(OnValueChanged);

                AssetDownloader.instance.DownloadAsset(assetID, ASSET_PRIORITY);
            }
        }

        protected override void UpdateIconTexture(LoadTask task)
        {
            rawImage.texture = task.instance as Texture;
            rawImage.color = Color.white;
        }

        protected virtual bool IsSelected()
        {
            return false;
        }

        protected virtual void OnValueChanged(bool isOn)
        {
        }

        private static string GetAssetID(string thumbnailID)
        {
            if (!thumbnailID.StartsWith(THUMBNAIL_PATH))
            {
                return thumbnailID;
            }
            return "assets/" + CharacterProfile.instance.sex + "/" + thumbnailID.Substring(THUMBNAIL_PATH.Length);
        }
    }
}
