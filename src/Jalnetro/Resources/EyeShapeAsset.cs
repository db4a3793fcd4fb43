/*
 * A ScriptableObject pairing an integer index with a model GameObject.
 */
using UnityEngine;

namespace Jalnetro.Resources {
    [CreateAssetMenu(menuName = "Jalnetro/EyeShapeAsset")]
    public class EyeShapeAsset : ScriptableObject {
        public int index;
        public GameObject model;
    }
}
