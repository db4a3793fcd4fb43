/// <summary>
/// Pairs a face index with a float distance, as public fields.
/// </summary>
public struct MegaCloseFace
{
    public int face;
    public float dist;
}
