/*
 * Builds the colour strip for the feature tab that is currently selected. It shows an asset's own
 * palette when the asset has custom colours, and otherwise the common palette for the profile's
 * sex and body part. After waiting one frame, it subscribes to the skin grid's enable and disable
 * events, to feature tab changes and to profile asset updates, and then builds the strip for the
 * first time. The strip is emptied on the head tab and whenever the skin grid is enabled. The
 * strip's width is set from the number of toggles it has built.
 */
using System.Collections;
using Jalnetro.Resources;
using UnityEngine;
using UnityEngine.UI;

namespace Jalnetro.UI.Setup
{
    public class FeatureItemColorGrid : ColorGrid
    {
        public GameObject background;
        /// <summary>
        /// Set to true while an asset's custom palette is on screen, and set to false when the
        /// common palette replaces it.
        /// </summary>
        private bool mCustomColor;

        protected override void Start ()
        {
            base.Start();

            if (background == null)
            {
                Debug.LogError("Background image is missing!");
            }

            StartCoroutine(RegisterEvents());
        }

        private IEnumerator RegisterEvents()
        {
            // Waiting one frame lets other components' Start methods run first, including the one
            // that sets FeatureToggle.selectedFeature, which OnSelectedFeatureUpdate reads.
            yield return null;

            SkinColorItemGrid.onEnable.AddListener(Cleanup);
            SkinColorItemGrid.onDisable.AddListener(OnSelectedFeatureUpdate);

            FeatureToggle.onSelectionUpdate.AddListener(OnSelectedFeatureUpdate);
            OnSelectedFeatureUpdate();

            // OnDestroy removes this handler and the UnityEvent listeners added above.
            CharacterProfile.onAssetUpdate += OnAssetUpdate;
        }

        private void OnDestroy()
        {
            // These events are static and outlive this grid, so any handler left attached would
            // call into a destroyed object.
            CharacterProfile.onAssetUpdate -= OnAssetUpdate;
            SkinColorItemGrid.onEnable.RemoveListener(Cleanup);
            SkinColorItemGrid.onDisable.RemoveListener(OnSelectedFeatureUpdate);
            FeatureToggle.onSelectionUpdate.RemoveListener(OnSelectedFeatureUpdate);
        }

        /// <summary>
        /// Cleanup, CreateCommonColorToggles and CreateAssetColorToggles build the strip through
        /// CreateColorWithColors, which also shows or hides its background.
        /// </summary>
        protected override void CreateColorToggles(Color32[] colors)
        {
            CreateColorWithColors(colors);
        }

        private void Cleanup()
        {
            // Passing null builds no toggles, and CreateColorWithColors then hides the background.
            CreateColorToggles(null);
        }

        private void OnSelectedFeatureUpdate()
        {
            // Head colour is picked in the skin colour grid, so the head tab shows an empty strip
            // here.
            if (FeatureToggle.selectedFeature.bodyPart == AssetType.head)
            {
                Cleanup();
                return;
            }

            FeatureDesc desc = CharacterProfile.instance.GetSelectedFeature(FeatureToggle.selectedFeature.bodyPart);
            if (desc == null)
            {
                Debug.LogError("Selected feature is null! Asset type : " + FeatureToggle.selectedFeature.bodyPart.ToString());
                return;
            }

            // When extra data exists and has hasCustomColors set, the asset's own colours are
            // used; otherwise the common palette is used.
            AssetExtraData extraData = AssetExtraData.Create(desc.assetID);
            if (extraData != null && extraData.hasCustomColors)
            {
                CreateAssetColorToggles(extraData);
            }
            else
            {
                CreateCommonColorToggles();
            }
        }

        /// <summary>
        /// Only assetID decides the result. A custom-colour asset rebuilds the strip with its
        /// palette. A plain asset rebuilds with common colours only when mCustomColor shows that a
        /// custom palette is on screen; otherwise the strip stays as it is.
        /// </summary>
        private void OnAssetUpdate(AssetType part, string assetID)
        {
            AssetExtraData extraData = AssetExtraData.Create(assetID);
            if (extraData != null && extraData.hasCustomColors)
            {
                CreateAssetColorToggles(extraData);
            }
            else if (mCustomColor)          // 之前是自定义颜色，现在不是
            {
                CreateCommonColorToggles();
            }
        }

        private void CreateCommonColorToggles()
        {
            mCustomColor = false;

            // The common palette is looked up by the profile's sex and the selected tab's body
            // part.
            Color32[] colors = ResourceManager.instance.assetManifestExtra.GetColors(CharacterProfile.instance.sex, FeatureToggle.selectedFeature.bodyPart);
            CreateColorToggles(colors);
        }

        private void CreateAssetColorToggles(AssetExtraData extraData)
        {
            mCustomColor = true;

            CreateColorToggles(extraData.colors);
        }

        protected override void UpdateContentSize(RectTransform lastItem)
        {
            // Every toggle is taken to be as wide as the last one. For example, an item 40 wide
            // with spacing 10 and 6 toggles gives a content width of 50 × 6 = 300.
            float itemWidth = lastItem.sizeDelta.x + GetComponent<HorizontalLayoutGroup>().spacing;
            float contentWidth = itemWidth * mCreatedToggles.Count;
            RectTransform content = transform as RectTransform;

            content.sizeDelta = new Vector2(contentWidth, content.sizeDelta.y);
        }

        /// <summary>
        /// 手动创建颜色
        /// </summary>
        /// <param name="colors"></param>
        public void CreateColorWithColors(Color32[] colors)
        {
            base.CreateColorToggles(colors);
            
            // 判断显示与否
            if (colors != null && colors.Length > 0)
            {
                background.SetActive(true);
            } else
            {
                background.SetActive(false);
            }
        }
    }
}
