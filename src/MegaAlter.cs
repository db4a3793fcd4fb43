/// <summary>
/// Defines the deform component to apply depending of deform axis.
/// </summary>
public enum MegaAlter
{
    /// <summary>
    /// Change the offset.
    /// </summary>
    Offset,

    /// <summary>
    /// Change the scale.
    /// </summary>
    Scale,

    /// <summary>
    /// Change offset and scale.
    /// </summary>
    Both
}
