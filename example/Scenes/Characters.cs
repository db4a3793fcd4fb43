using Jalnetro.Characters;
using Jalnetro.Resources;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Blank placeholder art, as the asset build would hold it: small textures and meshes, the eye models
    /// and the feature assets. Every prefab is a root object made a prefab asset.
    /// </summary>
    public static class Art
    {
        public static Texture2D Texture(string name)
        {
            return new Texture2D(4, 4) { name = name };
        }

        public static Mesh Mesh(string name)
        {
            return new Mesh { name = name, vertices = new[] { Vector3.zero, Vector3.up, Vector3.right }, triangles = new[] { 0, 1, 2 } };
        }

        public static Material Material(string shader)
        {
            return new Material(Shader.Find(shader)) { name = shader, color = Color.white };
        }

        public static SkinnedMeshRenderer Renderer(GameObject go, string mesh, string shader)
        {
            var r = go.AddComponent<SkinnedMeshRenderer>();
            r.sharedMesh = Mesh(mesh);
            r.sharedMaterial = Material(shader);
            return r;
        }

        public static GameObject Child(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        public static GameObject Prefab(GameObject go)
        {
            Host.MakeAsset(go);
            return go;
        }

        /// <summary>A private serialized field, set as the scene file would.</summary>
        public static void Set(object target, string field, object value)
        {
            for (System.Type t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic
                    | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, value); return; }
            }
            throw new System.ArgumentException(field);
        }

        /// <summary>A mesh asset: a prefab with a SkinnedMeshRenderer (heads, hair, shoes).</summary>
        public static GameObject MeshObject(string name)
        {
            var go = new GameObject(name);
            Renderer(go, name, "Standard");
            return Prefab(go);
        }

        /// <summary>An eye model: its Animation (a blink clip), the eye mesh and the eyelash.</summary>
        public static GameObject EyeModel(string name)
        {
            var go = new GameObject(name);
            var animation = go.AddComponent<Animation>();
            animation.clip = new AnimationClip { name = name + "_blink", length = 1f };
            Renderer(Child(go.transform, "eye"), name + "_eye", "Jalnetro/Eye");
            Renderer(Child(go.transform, "eyelash"), name + "_eyelash", "Unlit/Transparent");
            return go;
        }

        public static EyeShapeAsset EyeShape(string name, int index)
        {
            var asset = ScriptableObject.CreateInstance<EyeShapeAsset>();
            asset.name = name;
            asset.index = index;
            asset.model = Prefab(EyeModel(name + "_model"));
            return asset;
        }

        /// <summary>One texture for each eye shape index.</summary>
        public static EyeMakeupAsset EyeMakeup(string name)
        {
            var asset = ScriptableObject.CreateInstance<EyeMakeupAsset>();
            asset.name = name;
            asset.textures = new[] { Texture(name + "_0"), Texture(name + "_1") };
            return asset;
        }
    }

    /// <summary>The male and female character templates with their feature updaters.</summary>
    public static class Characters
    {
        /// <summary>
        /// A template prefab: body, head, eyes (eye shape, eyelash and eye makeup updaters on one object, the
        /// default eye model its first child), hair (mesh), top and bottom (textures), shoes (the female's
        /// switch her legs for high heels) and the centre.
        /// </summary>
        public static Character Template(Sex sex)
        {
            var root = new GameObject(sex + "Template");
            var character = root.AddComponent<Character>();
            character.animationPlayer = root.AddComponent<CharacterAnimationPlayer>();
            Transform t = root.transform;

            var body = Art.Renderer(Art.Child(t, "body"), sex + "_body", "Jalnetro/Body");
            var head = Art.Child(t, "head");
            Art.Renderer(head, sex + "_head", "Jalnetro/Head");
            var eyes = Art.Child(t, "eyes");
            Art.EyeModel("eyes_default").transform.SetParent(eyes.transform, false);
            var hair = Art.Child(t, "hair");
            Art.Renderer(hair, sex + "_hair", "Standard");
            var top = Art.Child(t, "top");
            Art.Renderer(top, sex + "_top", "Standard");
            var bottom = Art.Child(t, "bottom");
            Art.Renderer(bottom, sex + "_bottom", "Standard");
            var shoe = Art.Child(t, "shoe");
            Art.Renderer(shoe, sex + "_shoe", "Standard");

            FeatureUpdater shoeUpdater;
            if (sex == Sex.female)
            {
                var legs = Art.Renderer(Art.Child(t, "legs"), "legs_normal", "Jalnetro/Body");
                var heels = shoe.AddComponent<FemaleShoeUpdater>();
                heels.leg = legs;
                heels.normalLegMesh = legs.sharedMesh;
                heels.highHeelLegMesh = Art.Mesh("legs_highheel");
                shoeUpdater = heels;
            }
            else
            {
                shoeUpdater = shoe.AddComponent<MeshUpdater>();
            }

            character.featureUpdaters = new FeatureUpdater[]
            {
                Updater<HeadUpdater>(head, AssetType.head),
                Updater<EyeShapeUpdater>(eyes, AssetType.eyeshape),
                Updater<EyelashUpdater>(eyes, AssetType.eyelash),
                Updater<EyeMakeupUpdater>(eyes, AssetType.eyemakeup),
                Updater<MeshUpdater>(hair, AssetType.hair),
                Updater<TextureUpdater>(top, AssetType.top),
                Updater<TextureUpdater>(bottom, AssetType.bottom),
                Part(shoeUpdater, AssetType.shoe),
            };
            Art.Set(character, "body", body);
            character.characterCenter = Art.Child(t, "center").transform;
            character.characterCenter.localPosition = new Vector3(0, 1, 0);
            return character;
        }

        /// <summary>"CharacterSpawner" with the male and female template prefabs.</summary>
        public static CharacterSpawner Spawner(GameObject male, GameObject female)
        {
            var spawner = new GameObject("CharacterSpawner").AddComponent<CharacterSpawner>();
            Art.Set(spawner, "maleTemplatePrefab", Art.Prefab(male).GetComponent<Character>());
            Art.Set(spawner, "femaleTemplatePrefab", Art.Prefab(female).GetComponent<Character>());
            return spawner;
        }

        private static T Updater<T>(GameObject go, AssetType part) where T : FeatureUpdater
        {
            return Part(go.AddComponent<T>(), part);
        }

        private static T Part<T>(T updater, AssetType part) where T : FeatureUpdater
        {
            updater.part = part;
            return updater;
        }
    }
}
