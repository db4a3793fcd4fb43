using UnityEngine;

/// <summary>
/// One tracked face: the pose the host reports, the pose mapped to the device orientation, and the
/// props that follow it. A class with fields, so the pose can be written through out arguments.
/// </summary>
public class FaceData
{
    public Vector3 Translation;
    public Vector3 Rotation;
    public Vector3 tempTranslation;
    public Vector3 tempRotation;
    public Transform[] tempControllableObjects;
}
