using System.Collections.Generic;
using UnityEngine;
using Utils.AssetManagement;
using Jalnetro.Resources;

namespace Jalnetro.Characters
{
    /// <summary>
    /// Swaps the mesh of the SkinnedMeshRenderer on this object, e.g. for clothes and shoes. The
    /// loaded asset is either a Mesh or a GameObject whose SkinnedMeshRenderer holds the mesh.
    /// </summary>
    public class MeshUpdater : FeatureUpdater
    {
        /// <summary>
        /// Tints this renderer's own material, so other renderers sharing the material keep
        /// their colour.
        /// </summary>
        public override bool UpdateColor(Color color)
        {
            mMeshRenderer.material.color = color;
            return true;
        }

        protected override void OnLoadComplete(LoadTask sender, bool success)
        {
            base.OnLoadComplete(sender, success);
            if (!success)
            {
                return;
            }
            // A failed swap leaves updating set, as in the other updaters.
            if (SetMesh(sender.instance))
            {
                UpdateColor(CharacterProfile.instance.GetSelectedFeature(part).color);
                updating = false;
            }
        }

        /// <summary>
        /// The package form: loads the asset named ab_name from the bundle at filePath, puts its
        /// mesh on the renderer and tints it. Without the bundle or a mesh nothing changes.
        /// </summary>
        public void UpdateMesh(string filePath, string ab_name, List<Dictionary<string, AssetBundle>> assetBundlelist, Color color)
        {
            AssetBundle assetBundle = Help.getAssetBundle(ab_name, filePath);
            if (!assetBundle)
            {
                return;
            }

            // The asset inside the bundle must have the same name as the bundle.
            if (SetMesh(assetBundle.LoadAsset(ab_name)))
            {
                UpdateColor(color);
                updating = false;
            }
        }

        private bool SetMesh(Object asset)
        {
            Mesh mesh = asset as Mesh;
            GameObject obj = asset as GameObject;
            if (obj != null)
            {
                SkinnedMeshRenderer renderer = obj.GetComponent<SkinnedMeshRenderer>();
                if (renderer != null)
                {
                    mesh = renderer.sharedMesh;
                }
            }
            if (mesh == null)
            {
                Debug.LogError("No mesh in asset " + (asset != null ? asset.name : "null"));
                return false;
            }
            mMeshRenderer.sharedMesh = mesh;
            return true;
        }
    }
}
