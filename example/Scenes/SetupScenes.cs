/*
 * Builds the character setup scenes as plain GameObject hierarchies, each starting with
 * DownloadScenes.AssetObjects. FeatureSelection and FeatureItemDebugger share Panels, which hands
 * back the feature panel, the clothes panel and two anchors through out parameters for a TopBar or
 * a FeatureItemDebugger to take. Panels makes one tab and one grid per TABS entry, with only the
 * first entry's tab on and its grid shown. It then adds the skin, colour and body-type pieces and
 * a hidden clothes panel holding the suit grid. Every helper builds on Ui, which makes
 * RectTransform objects.
 */
using Jalnetro.Characters;
using Jalnetro.Resources;
using Jalnetro.UI;
using Jalnetro.UI.Setup;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The character setup scenes. "SexSelection": "SexSelection" (its buttons call OnClickFemale, OnClickMale,
    /// BackToNative) with its "BackButton". "FeatureSelection": "TopBar" (OK/Back call OnOK/OnBack) over the
    /// "FeaturePanel" (tabs "tab_&lt;part&gt;" with their grids "grid_&lt;part&gt;", the skin tab "tab_skin"
    /// with "SkinColorItemGrid", the colour strip "FeatureItemColorGrid", the body types "FeatureTypeInit") and the
    /// "ClothesPanel" ("grid_suit"), the two anchors, "CharacterSpawner", "VersionCheck", the asset
    /// objects and "ObjectPool". "FeatureItemDebugger": the same panels driven by a "FeatureItemDebugger" (male).
    /// Spawned toggles are named after their thumbnail ("hair_ponytail") or colour ("90,56,37").
    /// </summary>
    public static class SetupScenes
    {
        /// <summary>
        /// Order matters: Panels builds tabs and grids in this order and treats the first entry,
        /// head, as the one whose tab starts on and whose grid starts shown. Suit is left out here
        /// because it gets its own grid in the clothes panel.
        /// </summary>
        private static readonly AssetType[] TABS =
        {
            AssetType.head, AssetType.eyeshape, AssetType.eyelash, AssetType.eyemakeup,
            AssetType.hair, AssetType.top, AssetType.bottom, AssetType.shoe,
        };

        [Scene("SexSelection")]
        private static void SexSelection()
        {
            DownloadScenes.AssetObjects();
            // Made with a RectTransform so that the UI children created by Ui below sit under a
            // rect.
            var selection = new GameObject("SexSelection", typeof(RectTransform)).AddComponent<SexSelection>();
            // Art.Set fills the backButton member by its name, while the female and male buttons
            // are only images.
            Art.Set(selection, "backButton", Ui("BackButton", selection.transform));
            Ui("FemaleButton", selection.transform).AddComponent<Image>();
            Ui("MaleButton", selection.transform).AddComponent<Image>();
        }

        [Scene("FeatureSelection")]
        private static void FeatureSelection()
        {
            Panels(out GameObject features, out GameObject clothes, out Transform featureAnchor, out Transform clothesAnchor);
            // A null parent puts the top bar at the scene root, beside the panels it is handed.
            var topBar = Ui("TopBar", null).AddComponent<TopBar>();
            topBar.featureSelection = features;
            topBar.clothesSelection = clothes;
            topBar.featureSelectionAnchor = featureAnchor;
            topBar.clothesSelectionAnchor = clothesAnchor;
            ((RectTransform)topBar.transform).sizeDelta = new Vector2(1080, 132);

            // The iPhone X layout of the top bar: lower, below the notch.
            RectTransform reference = (RectTransform)Ui("TopBarIPhoneX", null).transform;
            // Anchored and pivoted at the top centre, so the -88 offset places the bar 88 units
            // below the top edge.
            reference.anchorMin = reference.anchorMax = reference.pivot = new Vector2(0.5f, 1);
            reference.anchoredPosition = new Vector2(0, -88);
            reference.sizeDelta = new Vector2(1080, 132);
            // Kept inactive so it never draws, because the adapter only uses it as its reference.
            reference.gameObject.SetActive(false);
            topBar.gameObject.AddComponent<IPhoneXReferenceAdapter>().reference = reference;
        }

        [Scene("FeatureItemDebugger")]
        private static void FeatureItemDebugger()
        {
            Panels(out GameObject features, out GameObject clothes, out Transform featureAnchor, out Transform clothesAnchor);
            var debugger = new GameObject("FeatureItemDebugger").AddComponent<FeatureItemDebugger>();
            debugger.sex = Sex.male;
            debugger.featureSelection = features;
            debugger.clothesSelection = clothes;
            debugger.featureSelectionAnchor = featureAnchor;
            debugger.clothesSelectionAnchor = clothesAnchor;
        }

        /// <summary>The two panels, the anchors, the spawner, the version check and the asset objects.</summary>
        private static void Panels(out GameObject features, out GameObject clothes, out Transform featureAnchor, out Transform clothesAnchor)
        {
            DownloadScenes.AssetObjects();
            new GameObject("ObjectPool").AddComponent<Utils.ObjectPool>();
            new GameObject("VersionCheck").AddComponent<VersionCheck>();
            // Plain templates here, with the male one passed first and the female one second.
            Characters.Spawner(Characters.Template(Sex.male).gameObject, Characters.Template(Sex.female).gameObject);
            featureAnchor = new GameObject("Feature Selection Anchor").transform;
            clothesAnchor = new GameObject("Clothes Selection Anchor").transform;

            // A single label prefab, built without a Toggle, is shared by every grid, including
            // the suit grid.
            ThumbnailToggle label = Thumbnail<ThumbnailToggle>(false);
            features = Ui("FeaturePanel", null);
            // The bottom panel: taller on an iPhone X, over the home indicator.
            ((RectTransform)features.transform).sizeDelta = new Vector2(1080, 900);
            // The 88 extra units match the 88-unit drop of the top bar's iPhone X reference.
            features.AddComponent<IPhoneXAdapter>().EXTRA_HEIGHT = 88;
            Transform tabs = Ui("Tabs", features.transform).AddComponent<ToggleGroup>().transform;
            ScrollRect scroll = Ui("FeatureScroll", features.transform).AddComponent<ScrollRect>();
            // A single item prefab with a Toggle is shared by all eight tab grids, while the suit
            // grid gets its own ClothesSuitToggle prefab.
            FeatureItemToggle item = Thumbnail<FeatureItemToggle>(true);
            foreach (AssetType part in TABS)
            {
                FeatureItemGrid grid = Grid(part, scroll, item, label);
                // Only the head grid starts shown and only the head tab starts on. For hair, both
                // comparisons are false, so its grid is hidden and its tab is off.
                grid.gameObject.SetActive(part == TABS[0]);
                var tab = Tab("tab_" + part, tabs, part == TABS[0]).AddComponent<FeatureToggle>();
                tab.bodyPart = part;
                tab.grid = grid;
            }

            GameObject blocker = Ui("DownloadingBlocker", features.transform);
            blocker.SetActive(false);
            // The skin grid sits inside the same scroll as the part grids but uses smaller 80x80
            // cells. It starts hidden and its tab starts off.
            var skin = Ui("SkinColorItemGrid", scroll.transform).AddComponent<SkinColorItemGrid>();
            Group(skin.gameObject, new Vector2(80, 80));
            skin.scroll = scroll;
            skin.downloadingWindowBlocker = blocker;
            skin.togglePrefab = Swatch<SkinColorItemToggle>();
            skin.gameObject.SetActive(false);
            Tab("tab_skin", tabs, false).AddComponent<SkinColorToggle>().grid = skin;

            // The colour strip is a sibling of the scroll rather than a child of it, and lays its
            // swatches out in one row 10 units apart.
            var colors = Ui("FeatureItemColorGrid", features.transform).AddComponent<FeatureItemColorGrid>();
            colors.gameObject.AddComponent<ToggleGroup>();
            colors.gameObject.AddComponent<HorizontalLayoutGroup>().spacing = 10;
            colors.togglePrefab = Swatch<FeatureItemColorToggle>();
            colors.background = Ui("ColorBackground", features.transform);
            colors.background.SetActive(false);

            var bodyTypes = Ui("FeatureTypeInit", features.transform);
            bodyTypes.AddComponent<ToggleGroup>();
            bodyTypes.AddComponent<GridLayoutGroup>().spacing = new Vector2(10, 0);
            GameObject bodyType = Ui("BodyTypeToggle", null);
            bodyType.AddComponent<Toggle>();
            bodyType.AddComponent<RawImage>();
            // The body-type toggle is built at the root and passed through Art.Prefab, and the
            // result becomes featurePrefab.
            bodyTypes.AddComponent<FeatureTypeInit>().featurePrefab = Art.Prefab(bodyType);

            clothes = Ui("ClothesPanel", null);
            ScrollRect clothesScroll = Ui("ClothesScroll", clothes.transform).AddComponent<ScrollRect>();
            // This is the only Grid call whose result is not kept, because Grid has already
            // parented the suit grid under the clothes scroll.
            Grid(AssetType.suit, clothesScroll, Thumbnail<ClothesSuitToggle>(true), label);
            // Hidden only after its grid is built, so the feature panel is the one that starts
            // active.
            clothes.SetActive(false);
        }

        private static FeatureItemGrid Grid(AssetType part, ScrollRect scroll, FeatureItemToggle item, Icon label)
        {
            var grid = Ui("grid_" + part, scroll.transform).AddComponent<FeatureItemGrid>();
            Group(grid.gameObject, new Vector2(200, 200));
            grid.assetType = part;
            grid.scroll = scroll;
            grid.togglePrefab = item;
            grid.labelPrefab = label;
            return grid;
        }

        private static void Group(GameObject grid, Vector2 cell)
        {
            ((RectTransform)grid.transform).sizeDelta = new Vector2(1000, 0);
            grid.AddComponent<ToggleGroup>();
            // Cells are 200x200 for the part grids and 80x80 for the skin grid, with 20 units
            // between cells in both directions.
            var layout = grid.AddComponent<MixedLayoutGroup>();
            layout.cellSize = cell;
            layout.spacing = new Vector2(20, 20);
        }

        private static GameObject Tab(string name, Transform tabs, bool on)
        {
            GameObject tab = Ui(name, tabs);
            Toggle toggle = tab.AddComponent<Toggle>();
            // isOn is set before the group is assigned, and only the head tab is passed true.
            toggle.isOn = on;
            toggle.group = tabs.GetComponent<ToggleGroup>();
            return tab;
        }

        /// <summary>A thumbnail prefab: with a Toggle an item, without one a label.</summary>
        private static T Thumbnail<T>(bool toggle) where T : ThumbnailToggle
        {
            // Named after the component type, so the item prefab is called FeatureItemToggle and
            // the label is called ThumbnailToggle.
            GameObject go = Ui(typeof(T).Name, null);
            if (toggle) go.AddComponent<Toggle>();
            T icon = go.AddComponent<T>();
            // The thumbnail and downloading children are wired to the component by member name
            // through Art.Set.
            Art.Set(icon, "rawImage", Art.Child(go.transform, "Thumbnail").AddComponent<RawImage>());
            Art.Set(icon, "iconDownloadingImage", Art.Child(go.transform, "Downloading").AddComponent<Image>());
            // The result of Art.Prefab is discarded, and the method returns the component on go
            // itself.
            Art.Prefab(go);
            return icon;
        }

        /// <summary>A colour swatch prefab: a Toggle whose Image shows the colour.</summary>
        private static T Swatch<T>() where T : ColorToggle
        {
            GameObject go = Ui(typeof(T).Name, null);
            ((RectTransform)go.transform).sizeDelta = new Vector2(40, 40);
            go.AddComponent<Toggle>();
            go.AddComponent<Image>();
            T swatch = go.AddComponent<T>();
            Art.Prefab(go);
            return swatch;
        }

        private static GameObject Ui(string name, Transform parent)
        {
            var go = new GameObject(name, typeof(RectTransform));
            // Passing false keeps the local position, rotation and scale instead of the world
            // placement. With a null parent, the object stays at the scene root.
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }
    }
}
