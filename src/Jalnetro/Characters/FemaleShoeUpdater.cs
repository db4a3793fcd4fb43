/*
 * Swaps the leg mesh on a skinned renderer to match the current shoe. This happens when a shoe
 * asset finishes loading, or when ChangeShoeType is called with a bundle name. A name ending in
 * the high-heel suffix selects the high-heel leg mesh, and any other name selects the normal one.
 */
using Utils.AssetManagement;
using UnityEngine;

namespace Jalnetro.Characters
{
    public class FemaleShoeUpdater : MeshUpdater
    {
        /// <summary>
        /// Matched case-sensitively at the end of the name, so "boots_highheel" picks the high-heel
        /// leg but "boots_HighHeel" does not.
        /// </summary>
        private const string HIGH_HEEL_SUFFIX = "_highheel";

        public Mesh normalLegMesh;
        public Mesh highHeelLegMesh;
        public SkinnedMeshRenderer leg;

        protected override void Start()
        {
            base.Start();
            if (normalLegMesh == null)
            {
                Debug.LogError("Normal leg mesh is missing");
            }
            if (highHeelLegMesh == null)
            {
                Debug.LogError("Leg for high heel mesh is missing");
            }
            if (leg == null)
            {
                Debug.LogError("Leg renderer is missing!");
            }
        }

        protected override void OnLoadComplete(LoadTask sender, bool success)
        {
            if (!success)
            {
                return;
            }
            base.OnLoadComplete(sender, success);
            // The loaded asset's ID picks the leg by the same rule ChangeShoeType applies to
            // bundle names.
            if (sender.assetMetaData.ID.EndsWith(HIGH_HEEL_SUFFIX))
            {
                leg.sharedMesh = highHeelLegMesh;
            }
            else
            {
                leg.sharedMesh = normalLegMesh;
            }
            updating = false;
        }

        public void ChangeShoeType(string shoesBundleName)
        {
            if (shoesBundleName.EndsWith(HIGH_HEEL_SUFFIX))
            {
                leg.sharedMesh = highHeelLegMesh;
            }
            else
            {
                leg.sharedMesh = normalLegMesh;
            }
        }
    }

}
