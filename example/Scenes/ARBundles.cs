using Jalnetro.Resources;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The AR assets of the asset build. Double AR scenarios: `l_&lt;sex&gt;_ar_wave` and `r_&lt;sex&gt;_ar_wave` (scene name
    /// "ar_wave"). Character packages named `ar_&lt;sex&gt;_&lt;part&gt;` (head, hair, top), each a bundle holding one asset of
    /// that name, for the character JSONs of double AR and the SLAM character. Files of these names in the host's
    /// folders (any content) load as these bundles.
    /// </summary>
    public static class ARBundles
    {
        public const string SCENE = "ar_wave";
        public static readonly string[] PARTS = { "head", "hair", "top" };

        [Bundles]
        private static void Register()
        {
            foreach (string sex in new[] { "female", "male" })
            {
                foreach (string side in new[] { "l_", "r_" })
                {
                    string name = side + sex + "_" + SCENE;
                    AssetBundle.Register(name, Art.Prefab(Scenario(name, 2f, false)));
                }
                for (int i = 0; i < PARTS.Length; i++)
                {
                    string name = "ar_" + sex + "_" + PARTS[i];
                    AssetBundle.Register(name, FeatureBundles.Feature(PARTS[i], name, 0));
                }
            }
        }

        /// <summary>
        /// A scenario: its root holds Scenario (and the sound, when asked), its child "&lt;name&gt;_node" an Animation
        /// whose clip lasts length seconds.
        /// </summary>
        public static GameObject Scenario(string name, float length, bool sound)
        {
            var root = new GameObject(name);
            Scenario scenario = root.AddComponent<Scenario>();
            GameObject node = Art.Child(root.transform, name + "_node");
            node.AddComponent<Animation>().clip = new AnimationClip { name = name + "_clip", length = length };
            scenario.animations = new[] { node.transform };
            if (sound)
            {
                scenario.audioSource = root.AddComponent<AudioSource>();
                scenario.audioSource.clip = new AudioClip { name = name + "_sound" };
            }
            return root;
        }
    }
}
