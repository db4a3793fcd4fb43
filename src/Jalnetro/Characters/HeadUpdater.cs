using System.Collections.Generic;
using UnityEngine;
using Utils.AssetManagement;
using UnityEngine.SceneManagement;

namespace Jalnetro.Characters
{
    public class HeadUpdater : FeatureUpdater
    {
        [SerializeField] bool updateMaterials = true;

        /// <summary>
        /// Stores the colour as the character's skin colour, then tints the renderer's own copy of
        /// its material (made once), so the source material keeps its colour. With no material, one is built
        /// from the "Jalnetro/Head" shader. If that shader is missing, only the skin colour is
        /// stored. Returns true in every case.
        /// </summary>
        public override bool UpdateColor(Color color)
        {
            GetComponentInParent<Character>().skinColor = color;

            Help.DebugLog("1 Head color == " + color);
            if (mMeshRenderer.sharedMaterial != null)
            {
                Help.DebugLog("2 Head color == " + color);
                Material material = mMeshRenderer.material;
                material.color = color;
                Help.DebugLog("3 Head color == " + color);

                mMeshRenderer.sharedMaterial = material;
                Help.DebugLog("4 Head color == " + color);
            }
            else
            {
                Shader shader = Shader.Find("Jalnetro/Head");
                Help.DebugLog("5 Head color == " + color);

                if (shader)
                {
                    Material material = new Material(shader);
                    material.color = color;
                    Help.DebugLog("6 Head color == " + color);

                    mMeshRenderer.sharedMaterial = material;
                    Help.DebugLog("7 Head color == " + color);
                }
            }

            return true;
        }

        protected override void OnLoadComplete(LoadTask sender, bool success)
        {
            base.OnLoadComplete(sender, success);
            if (!success)
            {
                return;
            }

            GameObject obj = sender.instance as GameObject;
            if (obj != null && SetMesh(obj))
            {
                updating = false;
            }
        }

        /// <summary>
        /// Copies only the mesh of the loaded prefab's SkinnedMeshRenderer to the head; false when
        /// the prefab has none.
        /// </summary>
        private bool SetMesh(GameObject obj)
        {
            SkinnedMeshRenderer skinnedMeshRenderer = obj.GetComponent<SkinnedMeshRenderer>();
            if (skinnedMeshRenderer == null)
            {
                Debug.LogError("No SkinnedMeshRenderer component on " + obj.name);
                return false;
            }
            mMeshRenderer.sharedMesh = skinnedMeshRenderer.sharedMesh;
            return true;
        }

        AssetBundle lastMeshAb;
        GameObject lastGameObject;

        // 每当更换一个新的头部特征，都会进入到此方法
        public void UpdateMesh(string filePath, string ab_name, List<Dictionary<string, AssetBundle>> assetBundlelist, Color skinColor)
        {
            // Destroys the prefab loaded for the previous head before loading the next one.
            // Passing true allows destroying an asset that came from a bundle.
            if (lastGameObject != null)
            {
                DestroyImmediate(lastGameObject, true);
                lastGameObject = null;
            }

            AssetBundle assetBundle = Help.getAssetBundle(ab_name, filePath);

            if (!assetBundle)
            {
                return;
            }

            // The asset inside the bundle must have the same name as the bundle.
            GameObject obj = assetBundle.LoadAsset(ab_name) as GameObject;
            if (obj != null)
            {
                // Only the mesh is copied across. The loaded prefab is kept in lastGameObject so
                // the next call can destroy it.
                if (!SetMesh(obj))
                {
                    return;
                }

                lastMeshAb = assetBundle;
                lastGameObject = obj;

                UpdateColor(skinColor);
            }
            else
            {
            }

            // The early returns above leave updating unchanged.
            updating = false;
        }
    }
}
