using Jalnetro.Characters;
using Jalnetro.Resources;
using Jalnetro.UI.Setup;
using UnityEngine;
using Utils.AssetManagement;

namespace Jalnetro.UI
{
    /// <summary>
    /// A suit in the clothes panel, listed by a FeatureItemGrid of the suit type: choosing it
    /// dresses the user character in the suit's top, bottom and shoes.
    /// </summary>
    public class ClothesSuitToggle : FeatureItemToggle
    {
        /// <summary>
        /// The asset ID of the chosen suit; null when none was chosen.
        /// </summary>
        public static string selectedSuit;

        protected override bool IsSelected()
        {
            return selectedSuit == assetID;
        }

        protected override void OnValueChanged(bool isOn)
        {
            if (!isOn)
            {
                return;
            }

            selectedSuit = assetID;

            LoadTask task = ResourceManager.instance.LoadAsset(assetID);
            ClothesSuitAsset suit = (task != null && task.success) ? task.instance as ClothesSuitAsset : null;
            if (suit == null)
            {
                Debug.LogError("Load suit failed, asset ID : " + assetID);
                return;
            }

            Wear(AssetType.top, suit.topAssetID);
            Wear(AssetType.bottom, suit.bottomAssetID);
            Wear(AssetType.shoe, suit.shoeAssetID);
        }

        /// <summary>
        /// Puts a part of the suit on now when it is local, else once it has downloaded, unless
        /// another suit has been chosen meanwhile.
        /// </summary>
        private void Wear(AssetType part, string partAssetID)
        {
            string suitID = assetID;
            DownloadTask task = AssetDownloader.instance.DownloadAsset(partAssetID, 0);
            if (task == null)
            {
                Character.user.UpdateAsset(part, partAssetID);
                return;
            }

            task.onDownloadComplete += (sender, success) =>
            {
                if (success && selectedSuit == suitID)
                {
                    Character.user.UpdateAsset(part, partAssetID);
                }
            };
        }
    }
}
