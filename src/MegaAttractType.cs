/// <summary>
/// Determines the attract modifier type.
/// </summary>
public enum MegaAttractType
{
    /// <summary>
    /// Attract mesh.
    /// </summary>
    Attract,

    /// <summary>
    /// Repulse mesh.
    /// </summary>
    Repulse,

    /// <summary>
    /// Rotate mesh.
    /// </summary>
    Rotate
}
