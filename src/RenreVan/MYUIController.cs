/*
 * Starts or stops Kudan ArbiTrack markerless tracking at the current floor pose, and shows a tap
 * prompt while it is not tracking. Start waits one frame and then calls StartClicked. While
 * tracking is off, Update shows the prompt and calls StartClicked on any single-finger touch. Once
 * tracking runs, Update hides the prompt and stops calling it.
 */
using System.Collections;
using System.Collections.Generic;
using Kudan.AR;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace RenreVan
{
    public class MYUIController : MonoBehaviour
    {
        public KudanTracker _kudanTracker;
        /// <summary>
        /// Reference to the tracking method script. This is used to start and stop tracking.
        /// </summary>
        public TrackingMethodMarkerless _markerlessTracking;

        /// <summary>
        /// Seconds counted while not tracking; it goes back to 0 each time it reaches 1, and the
        /// prompt is set active again at that moment.
        /// </summary>
        private float m_timer;
        public GameObject tap;
        public GameObject rotateParent;


        /// <summary>
        /// Filled by FloorPlaceGetPose and passed straight to ArbiTrackStart.
        /// </summary>
        Quaternion floorOrientation;

        IEnumerator Start()
        {
            // Delays the first StartClicked by one frame.
            yield return null;
            StartClicked();
        }

        public void StartClicked()
        {
            // The yaw reset runs in both branches, so stopping tracking also snaps the model back
            // to INIT_ROTATION_Y.
            rotateParent.transform.localRotation = Quaternion.Euler(new Vector3(0, ModelController.INIT_ROTATION_Y, 0));
            if (_kudanTracker.ArbiTrackIsTracking() == false)
            {
                Help.DebugLog("-----start");

                Vector3 currentFloorPosition;
                _kudanTracker.FloorPlaceGetPose(out currentFloorPosition, out floorOrientation);

                _kudanTracker.ArbiTrackStart(currentFloorPosition, floorOrientation);
            }
            else
            {
                _kudanTracker.ArbiTrackStop();
            }
        }
        
                
        void Update()
        {
            if (!_kudanTracker.ArbiTrackIsTracking())
            {
                m_timer += Time.deltaTime;
                if (m_timer >= 1)
                {
                    tap.SetActive(true);
                    m_timer = 0;
                }

                // Runs every frame a finger is down, but after the first call starts tracking, the
                // else branch takes over, so one touch does not toggle tracking twice.
                if (Input.touchCount == 1)
                {
                    StartClicked();
                }

            }
            else
            {
                tap.SetActive(false);
            }
        }

        /// <summary>
        /// Script initialisation, called when the GameObject is initialised.
        /// </summary>
        void Awake()
        {
        }



    }
}
