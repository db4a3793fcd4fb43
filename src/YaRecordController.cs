/*
 * Starts video recording when this object starts and ends it when the object is destroyed.
 */
using UnityEngine;

public class YaRecordController : MonoBehaviour
{
	private void Start ()
    {
        YaSingleMono<StayBackground>.Instance.StartRecordingVideo();
	}

    private void OnDestroy()
    {
        YaSingleMono<StayBackground>.Instance.EndRecordingVideo();
    }
}
