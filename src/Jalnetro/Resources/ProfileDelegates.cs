namespace Jalnetro.Resources {
    /// <summary>
    /// Raised by CharacterProfile when the selected sex changes.
    /// </summary>
    public delegate void OnSexUpdate(Sex sex);

    /// <summary>
    /// Raised by CharacterProfile when the asset of a part changes.
    /// </summary>
    public delegate void OnAssetUpdate(AssetType part, string assetID);

    /// <summary>
    /// Raised by CharacterProfile after the profile is saved.
    /// </summary>
    public delegate void OnProfileSave();
}
