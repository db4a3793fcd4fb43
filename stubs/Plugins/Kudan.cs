// Stand-in for the Kudan AR plug-in: a device stand-in for its markerless (ArbiTrack) floor tracking.
// The tracker runs from the start; the floor lies FloorDepth below Camera.main, and the anchor stays
// exactly where ArbiTrackStart put it while tracking. Positions given to and taken from the tracker are in its
// frame, whose x axis is Unity's mirrored (the game negates x before ArbiTrackStart).
using UnityEngine;

namespace Kudan.AR
{
    /// <summary>The tracker: floor pose in front of the camera and the markerless anchor.</summary>
    public class KudanTracker : MonoBehaviour
    {
        const float FloorDepth = 1.5f;
        const float FloorDistance = 2f;

        bool mTracking;
        bool mArbiTracking;
        internal Vector3 anchorPosition;
        internal Quaternion anchorOrientation = Quaternion.identity;

        void Awake()
        {
            mTracking = true;
        }

        public void StartTracking()
        {
            mTracking = true;
        }

        public void StopTracking()
        {
            mTracking = false;
            mArbiTracking = false;
        }

        /// <summary>The floor point FloorDistance ahead of the camera (horizontally), facing the camera's heading.</summary>
        public void FloorPlaceGetPose(out Vector3 position, out Quaternion orientation)
        {
            Transform cam = Camera.main.transform;
            Vector3 f = cam.forward;
            float len = Mathf.Sqrt(f.x * f.x + f.z * f.z);
            Vector3 ahead = len > 0.0001f ? new Vector3(f.x / len, 0f, f.z / len) * FloorDistance : Vector3.zero;
            position = cam.position + ahead + new Vector3(0f, -FloorDepth, 0f);
            position.x = -position.x;
            orientation = Quaternion.Euler(new Vector3(0f, cam.eulerAngles.y, 0f));
        }

        public void ArbiTrackStart(Vector3 position, Quaternion orientation)
        {
            if (!mTracking)
                return;
            anchorPosition = position;
            anchorOrientation = orientation;
            mArbiTracking = true;
        }

        public void ArbiTrackStop()
        {
            mArbiTracking = false;
        }

        public bool ArbiTrackIsTracking()
        {
            return mArbiTracking;
        }
    }

    /// <summary>Its transform follows the markerless anchor while the tracker tracks it.</summary>
    public class MarkerlessTransformDriver : MonoBehaviour
    {
        KudanTracker mTracker;

        void Update()
        {
            if (mTracker == null)
                mTracker = FindObjectOfType<KudanTracker>();
            if (mTracker != null && mTracker.ArbiTrackIsTracking())
            {
                transform.position = new Vector3(-mTracker.anchorPosition.x, mTracker.anchorPosition.y, mTracker.anchorPosition.z);
                transform.rotation = mTracker.anchorOrientation;
            }
        }
    }

    /// <summary>The markerless tracking method (the tracker here has only this one).</summary>
    public class TrackingMethodMarkerless : MonoBehaviour
    {
    }
}
