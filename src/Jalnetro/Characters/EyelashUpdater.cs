/*
 * Sets the eyelash texture and tint on the first transparent eyelash renderer under this object. A
 * texture arrives through the base class's load path (OnLoadComplete), which also applies the
 * colour the profile has selected for this part. It can also come straight from a bundle
 * (UpdateTexture), with a colour the caller passes in. The last texture is kept, so that when the
 * sibling EyeShapeUpdater installs a new model and raises onAssetUpdated, UpdateEyelash puts it on
 * the new mesh.
 */
namespace Jalnetro.Characters
{
    using UnityEngine;
    using System.Collections.Generic;
    using Utils.AssetManagement;
    using Jalnetro.Resources;
    public class EyelashUpdater : FeatureUpdater
    {
        private const string TEXTURE_NAME = "_MainTex";
        private const string TEXTURE_COLOR_NAME = "_Color";
        private AssetBundle lastMeshAb = null;
        private Texture lastGameObject = null;

        /// <summary>
        /// The last eyelash texture applied; while it is null, UpdateEyelash does nothing.
        /// </summary>
        private Texture texture = null;

        protected override void Start()
        {
            base.Start();
            // Requires an EyeShapeUpdater on the same object; without one, the eyelashes are not
            // refreshed after a shape change.
            var eyeShapeUpdater = GetComponent<EyeShapeUpdater>();
            if(eyeShapeUpdater != null)
            {
                eyeShapeUpdater.onAssetUpdated.AddListener(UpdateEyelash);
            }else
            {
                Debug.LogError("EyeShapeUpdater is missing!");
            }
        }
 
        public override bool UpdateColor(Color color)
        {
            
            var eyelash = GetEyelashMesh();
            if(eyelash == null)
            {
                Debug.LogError("Eyelash mesh is missing!");
                return false;
            }else
            {
                // Tints through the _Color property of the renderer's own material copy; the
                // method returns false only when no eyelash renderer is found.
                eyelash.sharedMaterial.SetColor(TEXTURE_COLOR_NAME, color);
                return true;
            }
        }

        protected override void OnLoadComplete(LoadTask sender, bool success)
        {
            base.OnLoadComplete(sender, success);
            if(!success)
            {
                return;
            }
            // Any asset that is not a Texture is rejected here and leaves the previous texture
            // unused.
            texture = sender.instance as Texture;
            if(texture == null)
            {
                Debug.LogError("Instance is not EyeMakeupAssets");
                return;
            }

            UpdateEyelash();
            // The colour is applied after the texture, taken from the profile's selected feature
            // for this part.
            UpdateColor(CharacterProfile.instance.GetSelectedFeature(part).color);
            // updating is cleared only on a successful load of a texture.
            updating = false;
        }

        private void UpdateEyelash()
        {
            // Before any eyelash texture is set, a new eye shape keeps its own.
            if (texture == null)
            {
                return;
            }
            var eyelash = GetEyelashMesh();
            if(eyelash == null)
            {
                Debug.LogError("Eyelash mesh is missing!");
            }else
            {
                eyelash.sharedMaterial.SetTexture(TEXTURE_NAME, texture);
            }
        }

        /// <summary>
        /// The first call gives the matched renderer its own copy of its material, which later
        /// calls reuse. This keeps edits off the shared asset, and a texture or colour set earlier
        /// stays. Returns null when nothing matches.
        /// </summary>
        private SkinnedMeshRenderer GetEyelashMesh()
        {
            SkinnedMeshRenderer eyelash = null;
            var renderers = GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach(var renderer in renderers)
            {
                var updater = renderer.GetComponent<MeshUpdater>();
                // An eyelash is a renderer using Unlit/Transparent; renderers that carry a
                // MeshUpdater are skipped even if their shader matches.
                if(renderer.sharedMaterial != null
                    && renderer.sharedMaterial.shader.name.Equals("Unlit/Transparent")
                    && updater == null)
                {
                    // Make the material become an instance
                    Material material = renderer.material;
                    renderer.sharedMaterial = material;
                    eyelash = renderer;
                    // The loop stops at the first match, so only that one renderer is edited.
                    break;
                }
            }
            return eyelash;
        }
        public  void UpdateTexture(string filePath, string ab_name, List<Dictionary<string, AssetBundle>> assetBundlelist, Color currentAssetTypeColor)
        {
            if (lastGameObject != null)
            {
                // DestroyImmediate with allowDestroyingAssets set to true removes the texture
                // asset itself.
                DestroyImmediate(lastGameObject, true);
            }
            AssetBundle ab;
            ab = Help.getAssetBundle(ab_name, filePath);

            if (!ab)
            {
                return;
            }
            var asset = ab.LoadAsset(ab_name) as Texture;
            if (asset != null)
            {
                var texture2D = asset as Texture2D;
                lastMeshAb = ab;
                lastGameObject = asset;
                // Storing the texture lets a later eye shape change apply it again through
                // UpdateEyelash.
                texture = asset;
                var eyelash = GetEyelashMesh();
                if (eyelash == null)
                {
                    Debug.LogError("Eyelash mesh is missing!");
                }
                else
                {
                    eyelash.sharedMaterial.SetTexture(TEXTURE_NAME, texture2D);
                    // UpdateColor looks up the renderer again; its material keeps the texture
                    // just set.
                    UpdateColor(currentAssetTypeColor);
                }
            }
        }


    }

}
