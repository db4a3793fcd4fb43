/// <summary>
/// Define the type of a hose modifier.
/// </summary>
public enum MegaHoseType
{
    /// <summary>
    /// Round modifier.
    /// </summary>
    Round,

    /// <summary>
    /// Rectangle modifier.
    /// </summary>
    Rectangle,

    /// <summary>
    /// D section modifier.
    /// </summary>
    DSection
}
