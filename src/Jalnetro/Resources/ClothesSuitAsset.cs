/*
 * A ScriptableObject, created from the Jalnetro menu, holding top, bottom and shoe asset IDs and a
 * thumbnail.
 */
using UnityEngine;

namespace Jalnetro.Resources {
    [CreateAssetMenu(menuName = "Jalnetro/ClothesSuitAsset")]
    public class ClothesSuitAsset : ScriptableObject {
        public string topAssetID;
        public string bottomAssetID;
        public string shoeAssetID;

        public Texture thumbnail;

    }
}
