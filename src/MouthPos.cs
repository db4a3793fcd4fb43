/*
 * Places this object each frame at the native mouth point scaled by 20, and hides its renderer on
 * frames where no point is reported.
 */
using UnityEngine;

public class MouthPos : MonoBehaviour
{
    private Renderer myRend;

    void Start ()
    {
        myRend = GetComponent<Renderer>();
        myRend.enabled = true;
    }

    void Update ()
    {
        float x, y, z;
        if (HomeNative._getMouth3DPoint(out x, out y, out z))
        {
            Vector3 vec = new Vector3(x, y, z);
            vec *= 20;
			transform.position = vec;
			myRend.enabled = true;
		}
		else
		{
			myRend.enabled = false;
		}
    }
}
