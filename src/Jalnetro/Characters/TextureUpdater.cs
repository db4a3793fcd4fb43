/*
 * Puts a texture asset on the renderer's material and tints it, either after a load task completes
 * or synchronously from an asset bundle through UpdateTexture. The texture goes through the
 * renderer's material, which gives the renderer its own copy and makes it the shared one. So the
 * colour written afterwards to sharedMaterial lands on that same copy. The texture loaded by the
 * last UpdateTexture call is destroyed before the next one loads.
 */
using System.Collections.Generic;
using UnityEngine;
using Utils;
using Utils.AssetManagement;
using Jalnetro.Resources;
using UnityEngine.SceneManagement;

namespace Jalnetro.Characters
{
    public class TextureUpdater : FeatureUpdater
    {
        [SerializeField] protected string textureName = "_MainTex";
        [SerializeField] protected string textureColor = "_Color";

        public AssetBundle lastMeshAb;
        public Texture lastGameObject;

        protected override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Writes the colour to the property named by textureColor on whichever material is shared
        /// at that moment; always returns true.
        /// </summary>
        public override bool UpdateColor(Color color)
        {
            mMeshRenderer.sharedMaterial.SetColor(textureColor, color);
            return true;
        }

        protected override void OnLoadComplete(LoadTask sender, bool success)
        {
            base.OnLoadComplete(sender, success);

            if (!success)
            {
                return;
            }

            mMeshRenderer.material.SetTexture(textureName, sender.instance as Texture);

            // The tint comes from the profile's selected feature for this part, so after an
            // asynchronous load the colour matches the profile.
            UpdateColor(CharacterProfile.instance.GetSelectedFeature(part).color);

            updating = false;
        }

        // 每当更换一个新的换头发之类有图片的的特征，都会进入到此方法
        public void UpdateTexture(string filePath, string ab_name, List<Dictionary<string, AssetBundle>> assetBundlelist, Color currentAssetTypeColor)
        {
            if (lastGameObject != null)
            {
                // The second argument allows destroying an asset object, which a texture loaded
                // from a bundle is.
                DestroyImmediate(lastGameObject, true);
                lastGameObject = null;
            }

            AssetBundle assetBundle = Help.getAssetBundle(ab_name, filePath);

            if (!assetBundle)
            {
                // With no bundle, updating keeps its current value.
                return;
            }

            Texture obj = assetBundle.LoadAsset(ab_name) as Texture;
            if (obj != null)
            {
                Texture2D texture2D = obj as Texture2D;

                lastMeshAb = assetBundle;
                lastGameObject = obj;

                mMeshRenderer.material.SetTexture(textureName, obj);

                UpdateColor(currentAssetTypeColor);
                updating = false;
            }
            else
            {
            }

            // Reached also when the asset is not a Texture, so updating is cleared either way.
            updating = false;
        }
    }
}
