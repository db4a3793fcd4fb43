/// <summary>
/// Defines the channel used in mega modifiers.
/// </summary>
public enum MegaChannel
{
    /// <summary>
    /// Use red channel.
    /// </summary>
    Red,

    /// <summary>
    /// Use green channel.
    /// </summary>
    Green,

    /// <summary>
    /// Use blue channel.
    /// </summary>
    Blue,

    /// <summary>
    /// Use alpha channel.
    /// </summary>
    Alpha
}
