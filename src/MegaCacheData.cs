using System;

/// <summary>
/// Defines the cache animation data type.
/// </summary>
[Serializable]
public enum MegaCacheData
{
    /// <summary>
    /// Use mesh for data animation.
    /// </summary>
    Mesh,

    /// <summary>
    /// Use file for data animation.
    /// </summary>
    File,

    /// <summary>
    /// Use image for data animation.
    /// </summary>
    Image
}
