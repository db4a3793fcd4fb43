/// <summary>
/// The values names that can be prospected in a color.
/// </summary>
public enum ColorValues
{
    /// <summary>
    /// R (red) enum value.
    /// </summary>
    R,

    /// <summary>
    /// G (green) enum value.
    /// </summary>
    G,

    /// <summary>
    /// B (blue) enum value.
    /// </summary>
    B,

    /// <summary>
    /// A (alpha) enum value.
    /// </summary>
    A,

    /// <summary>
    /// H (hsv hue) enum value.
    /// </summary>
    Hue,

    /// <summary>
    /// S (hsv saturation) enum value.
    /// </summary>
    Saturation,

    /// <summary>
    /// V (hsv value) enum value.
    /// </summary>
    Value
}
