using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The face lens as a lens bundle sets it up: "HomePreview" (the camera, tagged MainCamera, with HomePreview
    /// and its music), the props "3Dmodel" (a hat, with the "Beard" that hides on the action) and "Glasses", the
    /// action's show objects "Hearts" and "Stars" (sprites with animators; "Hearts" logs its sprite with
    /// GetEndTime), the particles "Sparks" (show) and "Smoke" (hide), the sound "Pop" (a show component), the hint
    /// "MouthHint" (a hide component), "ScreenAnimation" (a 2x2 sheet), "Mouth" (MouthPos) and "LensHome". The host's face count is read on start.
    /// </summary>
    public static class LensScenes
    {
        /// <summary>The face mask's texture coordinates file (OBJ lines as HomePreview reads them): a quad of
        /// four vertices in two triangles, each corner naming its vertex and its UV.</summary>
        public const string FACE_MASK = "v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\n"
            + "vt 0.1 0.1\nvt 0.9 0.1\nvt 0.9 0.9\nvt 0.1 0.9\nf 1/1 2/2 3/3\nf 1/1 3/3 4/4\n";

        /// <summary>Opening the mouth plays the effect once; the face mask shows while the mouth is open.</summary>
        [Scene("lens")]
        private static void Lens()
        {
            Build(HomePreview.TriggerType.ShowOnceAnimation, HomePreview.ActionType.MouthOpen, HomePreview.FaceMaskType.ShowAfterAction);
        }

        /// <summary>The effect shows while the eyebrows are up; the face mask hides meanwhile.</summary>
        [Scene("lens-eyebrow")]
        private static void LensEyebrow()
        {
            Build(HomePreview.TriggerType.AnimationWithStartAndEnd, HomePreview.ActionType.Eyebrow, HomePreview.FaceMaskType.HideAfterAction);
        }

        public static HomePreview Build(HomePreview.TriggerType trigger, HomePreview.ActionType action, HomePreview.FaceMaskType mask)
        {
            var camera = new GameObject("HomePreview") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.AddComponent<AudioSource>().clip = new AudioClip { name = "lens_music" };
            HomePreview preview = camera.AddComponent<HomePreview>();
            preview.CurrentTriggerType = trigger;
            preview.CurrentActionType = action;
            preview.CurrentFaceMaskType = mask;
            preview.UseFaceMask = true;
            preview.TexCoordinatesFile = new TextAsset(FACE_MASK) { name = "facemask" };
            preview.UseScreenAnimation = true;
            preview.ScreenAnimation = new GameObject("ScreenAnimation").AddComponent<RawImage>();
            preview.ScreenAnimationHCount = 2;
            preview.ScreenAnimationVCount = 2;
            preview.ScreenAnimationWaitTime = 0.1f;

            var hat = new GameObject("3Dmodel");
            hat.AddComponent<MeshFilter>().mesh = Art.Mesh("hat");
            GameObject beard = Sprite(Art.Child(hat.transform, "Beard"), "beard");
            GameObject glasses = Sprite(new GameObject("Glasses"), "glasses");
            preview.ControllableObjects = new[] { hat.transform, glasses.transform };

            GameObject hearts = Animated("Hearts", 1f);
            hearts.AddComponent<GetEndTime>().homePreview = preview;
            preview.ActionShowObjects = new[] { hearts, Animated("Stars", 0.5f) };
            preview.ActionHideObjects = new[] { beard };
            preview.ActionShowParticles = new[] { new GameObject("Sparks").AddComponent<ParticleSystem>() };
            preview.ActionHideParticles = new[] { new GameObject("Smoke").AddComponent<ParticleSystem>() };
            var pop = new GameObject("Pop").AddComponent<AudioSource>();
            pop.clip = new AudioClip { name = "pop" };
            preview.ActionShowComponent = new Component[] { pop };
            preview.ActionHideComponent = new Component[] { new GameObject("MouthHint").AddComponent<RawImage>() };

            Sprite(new GameObject("Mouth"), "lips").AddComponent<MouthPos>();
            new GameObject("LensHome").AddComponent<LensHome>();
            return preview;
        }

        private static GameObject Sprite(GameObject go, string name)
        {
            Sprite sprite = UnityEngine.Sprite.Create(Art.Texture(name), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            go.AddComponent<SpriteRenderer>().sprite = sprite;
            return go;
        }

        /// <summary>A sprite whose animator's one state lasts length seconds.</summary>
        private static GameObject Animated(string name, float length)
        {
            GameObject go = Sprite(new GameObject(name), name.ToLowerInvariant() + "_0");
            go.AddComponent<Animator>().length = length;
            return go;
        }
    }
}
