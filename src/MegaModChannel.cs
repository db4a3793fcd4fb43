/// <summary>
/// Determines the affected data channel by a mega modifier.
/// </summary>
public enum MegaModChannel
{
    /// <summary>
    /// Dot not include any data.
    /// </summary>
    None = 0,

    /// <summary>
    /// Verts channel.
    /// </summary>
    Verts = 1,

    /// <summary>
    /// Base UV channel.
    /// </summary>
    UV = 2,

    /// <summary>
    /// UV1 map channel.
    /// </summary>
    UV1 = 4,

    /// <summary>
    /// UV2 map channel.
    /// </summary>
    UV2 = 8,

    /// <summary>
    /// Normal channel.
    /// </summary>
    Normals = 16,

    /// <summary>
    /// Tris (triangles) channel.
    /// </summary>
    Tris = 32,

    /// <summary>
    /// Vertex colors channel.
    /// </summary>
    Col = 64,

    /// <summary>
    /// Selection channel.
    /// </summary>
    Selection = 128,

    /// <summary>
    /// Include all vertex data channels.
    /// </summary>
    All = 32767
}
