/// <summary>
/// Defines the axis affected by a deform.
/// </summary>
public enum MegaAffect
{
    /// <summary>
    /// Process deform on X axis.
    /// </summary>
    X,

    /// <summary>
    /// Process deform on Y axis.
    /// </summary>
    Y,

    /// <summary>
    /// Process deform on Z axis.
    /// </summary>
    Z,

    /// <summary>
    /// Process deform on XY axis.
    /// </summary>
    XY,

    /// <summary>
    /// Process deform on XZ axis.
    /// </summary>
    XZ,

    /// <summary>
    /// Process deform on YZ axis.
    /// </summary>
    YZ,

    /// <summary>
    /// Process deform on XYZ axis.
    /// </summary>
    XYZ,

    /// <summary>
    /// No deform on any axis.
    /// </summary>
    None
}
