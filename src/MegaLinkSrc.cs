/// <summary>
/// Defines a link type for an attribute.
/// </summary>
public enum MegaLinkSrc
{
    /// <summary>
    /// Link positions.
    /// </summary>
    Position,

    /// <summary>
    /// Link local positions.
    /// </summary>
    LocalPosition,

    /// <summary>
    /// Link rotations.
    /// </summary>
    Rotation,

    /// <summary>
    /// Link local rotations.
    /// </summary>
    LocalRotation,

    /// <summary>
    /// Link scales.
    /// </summary>
    Scale,

    /// <summary>
    /// Link dot rotation angles.
    /// </summary>
    DotRotation,

    /// <summary>
    /// Link angles.
    /// </summary>
    Angle,

    /// <summary>
    /// Link rotation on XY angle.
    /// </summary>
    RotationXY,

    /// <summary>
    /// Link rotation on XZ angle.
    /// </summary>
    RotationXZ,

    /// <summary>
    /// Link rotation on YZ angle.
    /// </summary>
    RotationYZ
}
