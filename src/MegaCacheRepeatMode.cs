using System;

/// <summary>
/// Defines the cache animation repeat mode.
/// </summary>
[Serializable]
public enum MegaCacheRepeatMode
{
    /// <summary>
    /// Loop animation.
    /// </summary>
    Loop,

    /// <summary>
    /// Clamp animation.
    /// </summary>
    Clamp,

    /// <summary>
    /// PingPong animation.
    /// </summary>
    PingPong
}
