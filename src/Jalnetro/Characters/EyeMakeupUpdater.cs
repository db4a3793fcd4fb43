/*
 * Puts an eye makeup texture on the eye material, choosing the texture that matches the current
 * eye shape. The makeup asset arrives either through the base class's load path (OnLoadComplete)
 * or straight from an asset bundle (UpdateTexture). The sibling EyeShapeUpdater's onAssetUpdated
 * event calls UpdateEyeMakeup, which re-applies the stored makeup to the new eye mesh. Both paths
 * write through SetEyeMakeup, which first gives the eye renderer its own material copy.
 */
namespace Jalnetro.Characters
{
    using UnityEngine;
    using System.Collections.Generic;
    using Utils.AssetManagement;
    using Jalnetro.Resources;

    public class EyeMakeupUpdater : FeatureUpdater
    {
        private const string TEXTURE_NAME = "_EyeMakeup";
        private EyeMakeupAsset eyeMakeupAsset;
        private EyeShapeUpdater eyeShapeUpdater;
        private AssetBundle lastMeshAb = null;
        private Texture lastGameObject = null;
        protected override void Start()
        {
            base.Start();
            // The listener is what lets a later eye shape swap pick up the makeup already loaded.
            eyeShapeUpdater = GetComponent<EyeShapeUpdater>();
            if(eyeShapeUpdater != null)
            {
                eyeShapeUpdater.onAssetUpdated.AddListener(UpdateEyeMakeup);
            }else
            {
                Debug.LogError("EyeShapeUpdater is missing!");
            }
        }

        /// <summary>
        /// Runs when the makeup loads and when the eye shape changes; does nothing until both are
        /// loaded.
        /// </summary>
        private void UpdateEyeMakeup()
        {
            if (eyeMakeupAsset == null || eyeShapeUpdater.eyeShapeAsset == null)
            {
                return;
            }
            SetEyeMakeup(eyeMakeupAsset);
        }
 
        /// <summary>
        /// Makeup carries no tint, so colour requests are refused with false.
        /// </summary>
        public override bool UpdateColor(Color color)
        {
            Debug.LogError("EyeMakeupUpdater should not update color!");
            return false;
        }

        protected override void OnLoadComplete(LoadTask sender, bool success)
        {
            base.OnLoadComplete(sender, success);
            if(!success)
            {
                return;
            }
            // The asset is kept in a field so that later eye shape changes can apply it again.
            eyeMakeupAsset = sender.instance as EyeMakeupAsset;
            if(eyeMakeupAsset == null)
            {
                Debug.LogError("Asset is not EyeMakeupAsset");
                return;
            }

            // This does nothing if the eye shape has not loaded yet; the onAssetUpdated listener
            // applies the makeup once it has.
            UpdateEyeMakeup();
            // updating is cleared only here; on a failed load or a wrong asset type it keeps the
            // value UpdateAsset set.
            updating = false;
        }
        public void UpdateTexture(string filePath, string ab_name, List<Dictionary<string, AssetBundle>> assetBundlelist)
        {
            if (lastGameObject != null)
            {
                DestroyImmediate(lastGameObject, true);
            }
            Debug.Log("EyeMakeupUpdaterfilePath===" +filePath);
            AssetBundle ab;
            ab = Help.getAssetBundle(ab_name, filePath);
            if (!ab)
            {
                return;
            }
            // The asset inside the bundle is looked up under the same name as the bundle itself.
            var asset = ab.LoadAsset(ab_name) as EyeMakeupAsset;
            if (asset != null)
            {
                lastMeshAb = ab;
                SkinnedMeshRenderer[] eyeMakeup = GetComponentsInChildren<SkinnedMeshRenderer>();
                // This path does not store the asset in eyeMakeupAsset, so an eye shape change
                // afterwards does not re-apply it; it also needs eyeShapeAsset to be loaded
                // already.
                SetEyeMakeup(asset);

            }
        }

        private void SetEyeMakeup(EyeMakeupAsset asset)
        {
            var eyeshape = GetMeshWithName();
            if (eyeshape == null)
            {
                Debug.LogError("Eyeshape is missing!");
            }
            else
            {
                // The makeup asset holds one texture per eye shape, picked by the eye shape
                // asset's index; for example, an eye shape with index 2 uses textures[2], so the
                // array must have at least index + 1 entries.
                Texture2D texture = asset.textures[eyeShapeUpdater.eyeShapeAsset.index];
                // Writing to sharedMaterial changes only this renderer, because GetMeshWithName
                // has already swapped in a per-renderer copy.
                eyeshape.sharedMaterial.SetTexture(TEXTURE_NAME, texture);
            }
        }


        /// <summary>
        /// Gives every renderer using the Jalnetro/Eye shader its own copy of its material (once)
        /// and returns the last match, or null when none match.
        /// </summary>
        private SkinnedMeshRenderer GetMeshWithName()
        {
            SkinnedMeshRenderer eyeshape = null;
            SkinnedMeshRenderer[] eyeMakeups = GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (var eyeMakeup in eyeMakeups)
            {
                Debug.Log("meshName=====" + eyeMakeup.name);
                // Renderers are matched by shader name, not by object name; when several match,
                // the last one in the loop is returned.
                if (eyeMakeup.sharedMaterial != null
                    && eyeMakeup.sharedMaterial.shader.name.Equals("Jalnetro/Eye"))
                {
                    // Make the material become an instance
                    Material material = eyeMakeup.material;
                    // Assigning the copy back means that later writes through sharedMaterial stay
                    // on this renderer instead of reaching the material asset other characters
                    // share.
                    eyeMakeup.sharedMaterial = material;
                    eyeshape = eyeMakeup;
                }
            }
            return eyeshape;
        }
    }

}
