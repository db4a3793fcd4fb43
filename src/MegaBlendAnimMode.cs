/// <summary>
/// Determines the blend animation mode.
/// </summary>
public enum MegaBlendAnimMode
{
    /// <summary>
    /// Replace animation.
    /// </summary>
    Replace,

    /// <summary>
    /// Applies additive animation.
    /// </summary>
    Additive
}
