using Jalnetro.Resources;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The GIF and movie jobs' asset build: scenario bundles (a file named as the scenario, holding the
    /// GifScenario prefab of that name; the double ones `l_&lt;sex&gt;_&lt;name&gt;` and `r_&lt;sex&gt;_&lt;name&gt;`
    /// in the scenario's folder) and the small character packages their characters wear (bare names).
    /// </summary>
    public static class GifBundles
    {
        /// <summary>The packages, by part: male and female.</summary>
        public static readonly string[][] PACKAGES =
        {
            new[] { "head", "gif_head_m", "gif_head_f" },
            new[] { "hair", "gif_hair_m", "gif_hair_f" },
            new[] { "top", "gif_top_m", "gif_top_f" },
        };

        private static readonly Color RED = new Color(1, 0, 0, 1), BLUE = new Color(0, 0, 1, 1), GREEN = new Color(0, 1, 0, 1);

        [Bundles]
        private static void Register()
        {
            foreach (string[] p in PACKAGES)
            {
                AssetBundle.Register(p[1], FeatureBundles.Feature(p[0], p[1], 0));
                AssetBundle.Register(p[2], FeatureBundles.Feature(p[0], p[2], 1));
            }

            // Two clip lengths: 1 s and 0.5 s.
            Add("gif_afraid_001", Scenario("gif_afraid_001", 1f, RED));
            Add("gif_cheer_002", Scenario("gif_cheer_002", 0.5f, BLUE));
            foreach (string sex in new[] { "male", "female" })
            {
                Add("l_" + sex + "_gif_hug_001", Scenario("l_" + sex + "_gif_hug_001", 1f, GREEN));
                Add("r_" + sex + "_gif_hug_001", Scenario("r_" + sex + "_gif_hug_001", 1f, GREEN));
            }

            // Broken builds, one for each check the generators make.
            Add("gif_noasset_001", Scenario("gif_other_name", 1f, RED));
            Add("gif_noscenario_001", Art.Prefab(new GameObject("gif_noscenario_001")));
            GameObject noCamera = Scenario("gif_nocamera_001", 1f, RED);
            noCamera.GetComponent<GifScenario>().recordCamera = null;
            Add("gif_nocamera_001", noCamera);
            Add("gif_norecorder_001", Scenario("gif_norecorder_001", 1f, RED, false));
        }

        private static void Add(string file, GameObject prefab) { AssetBundle.Register(file, prefab); }

        /// <summary>
        /// A scenario prefab: its sound, a stage whose "actor" plays a clip of that length (the character
        /// goes on the stage) and the record camera, with the GIF frames' recorder and NatCorder's.
        /// </summary>
        public static GameObject Scenario(string name, float length, Color background, bool recorders = true)
        {
            var root = new GameObject(name);
            var scenario = root.AddComponent<GifScenario>();
            scenario.audioSource = root.AddComponent<AudioSource>();
            scenario.audioSource.clip = new AudioClip { name = name + "_music" };
            GameObject actor = Art.Child(Art.Child(root.transform, "stage").transform, "actor");
            actor.AddComponent<Animation>().clip = new AnimationClip { name = name + "_clip", length = length };
            scenario.animations = new[] { actor.transform };

            GameObject camera = Art.Child(root.transform, "RecordCamera");
            camera.transform.localPosition = new Vector3(0, 1, -5);
            scenario.recordCamera = camera.AddComponent<Camera>();
            scenario.recordCamera.clearFlags = CameraClearFlags.SolidColor;
            scenario.recordCamera.backgroundColor = background;
            if (recorders)
            {
                camera.AddComponent<Utils.CameraRecorder>();
                camera.AddComponent<NatCorderU.Core.Recorders.CameraRecorder>();
            }
            return Art.Prefab(root);
        }
    }
}
