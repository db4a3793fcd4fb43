/// <summary>
/// Defines how a hose modifier smooth is process.
/// </summary>
public enum MegaHoseSmooth
{
    /// <summary>
    /// Smooth all vertices.
    /// </summary>
    SMOOTHALL,

    /// <summary>
    /// No smooth at all.
    /// </summary>
    SMOOTHNONE,

    /// <summary>
    /// Smooth only sides.
    /// </summary>
    SMOOTHSIDES,

    /// <summary>
    /// Smooth only segments.
    /// </summary>
    SMOOTHSEGS
}
