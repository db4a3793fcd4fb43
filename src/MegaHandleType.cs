/// <summary>
/// Defines the type of a Mega handle.
/// </summary>
public enum MegaHandleType
{
    /// <summary>
    /// Position dependant handle.
    /// </summary>
    Position,

    /// <summary>
    /// Free handle.
    /// </summary>
    Free
}
