/// <summary>
/// Defines how deform is interpolate in function of time.
/// </summary>
public enum MegaInterpMethod
{
    /// <summary>
    /// No interpolation.
    /// </summary>
    None,

    /// <summary>
    /// Linear interpolation.
    /// </summary>
    Linear,

    /// <summary>
    /// Bezier interpolation.
    /// </summary>
    Bez
}
