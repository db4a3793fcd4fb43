/// <summary>
/// Defines the axis for a mega modifier.
/// </summary>
public enum MegaAxis
{
    /// <summary>
    /// Set modifier aligned on the X axis.
    /// </summary>
    X,

    /// <summary>
    /// Set modifier aligned on the Y axis.
    /// </summary>
    Y,

    /// <summary>
    /// Set modifier aligned on the Z axis.
    /// </summary>
    Z
}
