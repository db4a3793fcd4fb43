/*
 * Registers bundles for each feature asset and its thumbnail, two clothes suits and their
 * thumbnails, two labels and two empty greeting prefabs. Each bundle name is the asset name
 * followed by TIME. Feature picks the asset kind by part and is public, so ARBundles builds its
 * character packages with it.
 */
using Jalnetro.Resources;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The feature assets of the asset build, as the server stand-in serves their files: a file
    /// `<name>_<time>` loads as a bundle whose asset is `<name>`.
    /// </summary>
    public static class FeatureBundles
    {
        public const string TIME = "_1546300800";

        /// <summary>
        /// Each row is the sex, the part, then that part's asset names.
        /// </summary>
        private static readonly string[][] FEATURES =
        {
            new[] { "female", "head", "head_oval", "head_heart" },
            new[] { "female", "eyeshape", "eye_almond", "eye_round" },
            new[] { "female", "eyelash", "lash_long", "lash_curl" },
            new[] { "female", "eyemakeup", "makeup_pink", "makeup_smoky" },
            new[] { "female", "hair", "hair_bob", "hair_ponytail" },
            new[] { "female", "top", "top_tee", "top_blouse" },
            new[] { "female", "bottom", "bottom_jeans", "bottom_skirt" },
            new[] { "female", "shoe", "shoe_flat", "shoe_red_highheel" },
            new[] { "male", "head", "head_square", "head_long" },
            new[] { "male", "eyeshape", "eye_narrow", "eye_wide" },
            new[] { "male", "eyelash", "lash_short", "lash_thin" },
            new[] { "male", "eyemakeup", "makeup_clear", "makeup_bronze" },
            new[] { "male", "hair", "hair_crew", "hair_spiky" },
            new[] { "male", "top", "top_shirt", "top_hoodie" },
            new[] { "male", "bottom", "bottom_chinos", "bottom_shorts" },
            new[] { "male", "shoe", "shoe_sneaker", "shoe_boot" },
        };

        [Bundles]
        private static void Register()
        {
            foreach (string[] f in FEATURES)
            {
                // i starts at 2 to skip sex and part, and i - 2 becomes the index, which only eye
                // shapes use. In the female eyeshape row, eye_almond gets 0 and eye_round gets 1.
                // The sex column is not read, so asset names must differ across rows.
                for (int i = 2; i < f.Length; i++)
                {
                    Add(f[i], Feature(f[1], f[i], i - 2));
                    Add(f[i] + "_thumb", Art.Texture(f[i] + "_thumb"));
                }
            }
            // A suit's asset IDs name features registered above as assets/<sex>/<part>/<name>, for
            // example assets/female/top/top_blouse.
            Add("suit_party", Suit("female", "suit_party", "top_blouse", "bottom_skirt", "shoe_red_highheel"));
            Add("suit_sport", Suit("male", "suit_sport", "top_hoodie", "bottom_shorts", "shoe_sneaker"));
            Add("suit_party_thumb", Art.Texture("suit_party_thumb"));
            Add("suit_sport_thumb", Art.Texture("suit_sport_thumb"));
            Add("label_hair_new", Art.Texture("label_hair_new"));
            Add("label_suit_new", Art.Texture("label_suit_new"));
            Add("hello_female", Art.Prefab(new GameObject("hello_female")));
            Add("hello_male", Art.Prefab(new GameObject("hello_male")));
        }

        /// <summary>
        /// For example, head_oval is registered as head_oval_1546300800 and its thumbnail as
        /// head_oval_thumb_1546300800.
        /// </summary>
        private static void Add(string name, Object asset) { AssetBundle.Register(name + TIME, asset); }

        /// <summary>What each part's updater takes: a mesh prefab, a texture or an eye asset.</summary>
        public static Object Feature(string part, string name, int index)
        {
            // Eye shapes and eye makeups get their own asset types, and eyelashes, tops and
            // bottoms are textures. Every other part, such as head, hair and shoe, is a mesh
            // prefab.
            switch (part)
            {
                case "eyeshape": return Art.EyeShape(name, index);
                case "eyemakeup": return Art.EyeMakeup(name);
                case "eyelash":
                case "top":
                case "bottom": return Art.Texture(name);
                default: return Art.MeshObject(name);
            }
        }

        private static ClothesSuitAsset Suit(string sex, string name, string top, string bottom, string shoe)
        {
            var suit = ScriptableObject.CreateInstance<ClothesSuitAsset>();
            suit.name = name;
            string path = "assets/" + sex + "/";
            suit.topAssetID = path + "top/" + top;
            suit.bottomAssetID = path + "bottom/" + bottom;
            suit.shoeAssetID = path + "shoe/" + shoe;
            // This thumbnail is a new texture, separate from the one registered as the suit's
            // _thumb bundle.
            suit.thumbnail = Art.Texture(name + "_thumb");
            return suit;
        }
    }
}
