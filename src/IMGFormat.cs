/// <summary>
/// Define an image export format.
/// </summary>
public enum IMGFormat
{
    /// <summary>
    /// Image will be exports in Tga format.
    /// </summary>
    Tga,

    /// <summary>
    /// Image will be exports in Jpg format.
    /// </summary>
    Jpg
}
