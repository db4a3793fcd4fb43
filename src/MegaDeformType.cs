/// <summary>
/// Determines how bones deform.
/// </summary>
public enum MegaDeformType
{
    /// <summary>
    /// Deform method from Nitrous and Morpher.
    /// </summary>
    Old,

    /// <summary>
    /// Raycast deform method.
    /// </summary>
    RayCast,

    /// <summary>
    /// NearestPoint deform method.
    /// </summary>
    NearPoint
}
