using UnityEngine;

namespace Example
{
    /// <summary>
    /// The character packages of the server stand-in (data/packages): each file is a bundle holding one asset
    /// named as the file. Mia (female) and Leo (male) have a package for each part; Mia's suit "mia_suit.zip"
    /// holds the bundles "top_mia_gala", "bottom_mia_gala" and "shoe_mia_gala_highheel".
    /// </summary>
    public static class PackageBundles
    {
        private static readonly string[][] PACKAGES =
        {
            new[] { "head", "mia_head", "leo_head" },
            new[] { "eyeshape", "mia_eye", "leo_eye" },
            new[] { "eyelash", "mia_lash", "leo_lash" },
            new[] { "eyemakeup", "mia_makeup", "leo_makeup" },
            new[] { "hair", "mia_hair", "leo_hair" },
            new[] { "top", "mia_top", "leo_top", "top_mia_gala" },
            new[] { "bottom", "mia_bottom", "leo_bottom", "bottom_mia_gala" },
            new[] { "shoe", "mia_shoe", "leo_shoe", "shoe_mia_gala_highheel" },
        };

        [Bundles]
        private static void Register()
        {
            foreach (string[] p in PACKAGES)
            {
                for (int i = 1; i < p.Length; i++)
                {
                    // Mia's eye shape is index 1, Leo's index 0: the eye makeup texture follows it.
                    AssetBundle.Register(p[i], FeatureBundles.Feature(p[0], p[i], i == 1 ? 1 : 0));
                }
            }
        }
    }
}
