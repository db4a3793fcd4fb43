/*
 * Icon container of feature thumbnails for one body part; the part's enum name is used as the
 * thumbnail type.
 */
using Jalnetro.Resources;
using UnityEngine;
using UnityEngine.UI;

namespace Jalnetro.UI.Setup
{
    public class FeatureItemGrid : IconContainer<FeatureItemToggle>
    {
        public AssetType assetType;
        public ScrollRect scroll;

        protected override void OnEnable()
        {
            base.OnEnable();

            // Several grids can share one ScrollRect, and the grid enabled most recently becomes
            // its content.
            scroll.content = GetComponent<RectTransform>();
        }

        protected override string thumbnailType
        {
            get
            {
                return assetType.ToString();
            }
        }
    }
}
