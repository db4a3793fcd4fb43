namespace Jalnetro.Resources {
    /// <summary>
    /// The character's sex. The lower-case names appear in asset paths ("assets/female/...") and
    /// in the keys of the character JSON ("femalehead"); the numbers index
    /// ResourceManager.defaultProfiles, and male = 0 is the server's "0".
    /// </summary>
    public enum Sex {
        male,
        female
    }
}
