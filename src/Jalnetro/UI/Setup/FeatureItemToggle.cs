/*
 * Thumbnail toggle for one feature asset. It counts as selected when its assetID matches the
 * profile's asset for the current tab, and switching it on puts that asset on the character under
 * the feature anchor.
 */
using Jalnetro.Characters;
using Jalnetro.Resources;
using UnityEngine;

namespace Jalnetro.UI.Setup
{
    public class FeatureItemToggle : ThumbnailToggle
    {
        private Character character;
        private AssetType currAssetType;

        protected override bool IsSelected()
        {
            FeatureDesc desc = CharacterProfile.instance.GetSelectedFeature(FeatureToggle.selectedFeature.bodyPart);
            return desc.assetID == assetID;
        }

        protected override void OnValueChanged(bool isOn)
        {
            Debug.Log("加载Ab资源！");

            if (character == null)
            {
                // The lookup by object name runs once and is then cached; it needs an object named
                // "Feature Selection Anchor" with a Character below it.
                character = GameObject.Find("Feature Selection Anchor").GetComponentInChildren<Character>();
            }

            if (isOn)
            {
                character.UpdateAsset(FeatureToggle.selectedFeature.bodyPart, assetID);
            }
        }
    }
}
