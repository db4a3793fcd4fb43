/// <summary>
/// Defines point gravity falloff.
/// </summary>
public enum MegaFallOff
{
    /// <summary>
    /// Use Guass falloff.
    /// </summary>
    Gauss,

    /// <summary>
    /// Use linear falloff.
    /// </summary>
    Linear,

    /// <summary>
    /// Use point falloff.
    /// </summary>
    Point
}
