/// <summary>
/// Defines a melt material.
/// </summary>
public enum MegaMeltMat
{
    /// <summary>
    /// Use ice springs.
    /// </summary>
    Ice,

    /// <summary>
    /// Use glass springs.
    /// </summary>
    Glass,

    /// <summary>
    /// Use jelly springs.
    /// </summary>
    Jelly,

    /// <summary>
    /// Use plasic springs.
    /// </summary>
    Plastic,

    /// <summary>
    /// Use custom springs.
    /// </summary>
    Custom
}
