using Jalnetro.Characters;
using Jalnetro.Resources;
using UnityEngine;

namespace Jalnetro.UI
{
    /// <summary>
    /// A suit in the clothes panel: choosing it dresses the user character in the suit's top,
    /// bottom and shoes.
    /// </summary>
    public class ClothesSuitToggle : ThumbnailToggle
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

            var task = ResourceManager.instance.LoadAsset(assetID);
            ClothesSuitAsset suit = (task != null && task.success) ? task.instance as ClothesSuitAsset : null;
            if (suit == null)
            {
                Debug.LogError("Load suit failed, asset ID : " + assetID);
                return;
            }

            Character.user.UpdateAsset(AssetType.top, suit.topAssetID);
            Character.user.UpdateAsset(AssetType.bottom, suit.bottomAssetID);
            Character.user.UpdateAsset(AssetType.shoe, suit.shoeAssetID);
        }
    }
}
