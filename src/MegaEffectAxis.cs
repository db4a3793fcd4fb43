/// <summary>
/// Determines the mega effect axis.
/// </summary>
public enum MegaEffectAxis
{
    /// <summary>
    /// Apply effect on X axis.
    /// </summary>
    X,

    /// <summary>
    /// Apply effect on Y axis.
    /// </summary>
    Y,

    /// <summary>
    /// Apply effect on XY axis.
    /// </summary>
    XY
}
