/*
 * A ScriptableObject, created from the Jalnetro menu, holding an array of textures.
 */
using UnityEngine;

namespace Jalnetro.Resources {
    [CreateAssetMenu(menuName = "Jalnetro/EyeMakeupAsset")]
    public class EyeMakeupAsset : ScriptableObject {
        public Texture2D[] textures;
    }
}
