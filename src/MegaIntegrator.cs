/// <summary>
/// Defines an integrator method.
/// </summary>
public enum MegaIntegrator
{
    /// <summary>
    /// Use Euler method.
    /// </summary>
    Euler,

    /// <summary>
    /// Use Verlet method.
    /// </summary>
    Verlet,

    /// <summary>
    /// Use time corrected Verlet method.
    /// </summary>
    VerletTimeCorrected,

    /// <summary>
    /// Use MidPoint method.
    /// </summary>
    MidPoint
}
