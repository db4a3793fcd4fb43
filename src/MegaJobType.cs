/// <summary>
/// Define the type of a Mega job.
/// </summary>
public enum MegaJobType
{
    /// <summary>
    /// Define a modifier job.
    /// </summary>
    Modifier,

    /// <summary>
    /// Define a normal face calculation job. 
    /// </summary>
    FaceNormalCalc,

    /// <summary>
    /// Define a normal vertex calculation job.
    /// </summary>
    VertexNormalCalc,

    /// <summary>
    /// Define a tangent face calculation job.
    /// </summary>
    FaceTangentCalc,

    /// <summary>
    /// Define a tangent vertex calculation job.
    /// </summary>
    VertexTangentCalc
}
