namespace Jalnetro.Resources {
    /// <summary>
    /// The body parts and asset kinds. The lower-case names are used as strings (PlayerPrefs and
    /// character JSON keys, thumbnail categories, asset paths) and the numbers are stored in scenes
    /// and data files, so neither the names nor the order may change.
    /// </summary>
    public enum AssetType {
        unknown,
        head,
        eyeshape,
        eyelash,
        eyemakeup,
        hair,
        top,
        bottom,
        shoe,
        suit,
        skincolor,
        gif
    }
}
