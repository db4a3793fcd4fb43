using Jalnetro.Characters;
using Jalnetro.Resources;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The character package scene: "DownLoadOtherCharaterBundles" (the object the host sends
    /// checkAndDownloadMyJson, checkAndDownloadOtherResWithJson and cancelRequest), "MyCharacter" (the female
    /// template with InitAssembleCharacter), "OtherCharacter" (the male template with OtherInitAssembleCharacter,
    /// under "OtherStage/OtherSlot" as it sits under a slot of the double character) and "DoubleCharacter".
    /// </summary>
    public static class PackageScenes
    {
        [Scene("packages")]
        private static void Packages()
        {
            new GameObject("DownLoadOtherCharaterBundles").AddComponent<DownLoadOtherCharaterBundles>();
            Mine(Sex.female).name = "MyCharacter";
            GameObject other = Other(Sex.male);
            other.name = "OtherCharacter";
            other.transform.SetParent(Art.Child(new GameObject("OtherStage").transform, "OtherSlot").transform, false);
            DoubleCharacter();
        }

        /// <summary>A template that assembles the user's character (InitAssembleCharacter).</summary>
        public static GameObject Mine(Sex sex)
        {
            Character character = Characters.Template(sex);
            var init = character.gameObject.AddComponent<InitAssembleCharacter>();
            init._Character = character;
            init.MysSex = sex;
            return character.gameObject;
        }

        /// <summary>A template that assembles another user's character (OtherInitAssembleCharacter).</summary>
        public static GameObject Other(Sex sex)
        {
            Character character = Characters.Template(sex);
            var init = character.gameObject.AddComponent<OtherInitAssembleCharacter>();
            init._Character = character;
            init.MysSex = sex;
            return character.gameObject;
        }

        /// <summary>
        /// The double character "DoubleCharacter": AssembleDoubleCharacter with the slots "L_Character" (the user,
        /// left) and "R_Character" (the other user, right) and the four template prefabs it instantiates into
        /// them. Made in the scene; pass it to Art.Prefab for the prefab that the GIF and AR code instantiate.
        /// </summary>
        public static AssembleDoubleCharacter DoubleCharacter()
        {
            var root = new GameObject("DoubleCharacter");
            var assemble = root.AddComponent<AssembleDoubleCharacter>();
            assemble.L_Character = Art.Child(root.transform, "L_Character").transform;
            assemble.L_Character.localPosition = new Vector3(-1, 0, 0);
            assemble.R_Character = Art.Child(root.transform, "R_Character").transform;
            assemble.R_Character.localPosition = new Vector3(1, 0, 0);
            assemble.selfPrefab_girl = Art.Prefab(Mine(Sex.female));
            assemble.selfPrefab_boy = Art.Prefab(Mine(Sex.male));
            assemble.otherPrefab_girl = Art.Prefab(Other(Sex.female));
            assemble.otherPrefab_boy = Art.Prefab(Other(Sex.male));
            return assemble;
        }
    }
}
