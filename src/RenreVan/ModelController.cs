/*
 * Lets the user place, move, rotate and scale a model with EasyTouch gestures, and re-anchors
 * Kudan ArbiTrack where it is dropped. Start records the initial scale and yaw and subscribes the
 * handlers, and OnDestroy unsubscribes them. A tap on "Target", or the end of a one-finger drag
 * over it, runs ReTracker at the hit point with x negated. ReTracker parents rotateParent to the
 * camera while tracking restarts, then after 0.2 s moves it back under markless and reapplies the
 * saved yaw. isDragging makes twist and pinch do nothing during a drag.
 */
using UnityEngine;
using System.Collections;
using Kudan.AR;
using HedgehogTeam.EasyTouch;

namespace RenreVan
{
    public class ModelController : MonoBehaviour
    {
        /// <summary>
        /// Starting yaw in degrees, also used by MYUIController.StartClicked.
        /// </summary>
        public const float INIT_ROTATION_Y = -90;

        public KudanTracker _kudanTracker;
        Quaternion floorOrientation;
        /// <summary>
        /// Scale at Start; the pinch limits are 0.3x and 5x of this value.
        /// </summary>
        float InitialScale;
        float rotateSpeed;
        /// <summary>
        /// Last yaw set by twist, reapplied after ReTracker changes the parent.
        /// </summary>
        float rotateParentY;

        Vector3 rayToTargetPos;
        public GameObject markless;
        public GameObject rotateParent;

        public GameObject Plane;
        bool isDragging = false;
        /// <summary>
        /// Screen point being dragged; it starts at the object's screen position and moves by each
        /// finger delta, so the object keeps its offset from the finger.
        /// </summary>
        Vector2 trackPosition;

        void Start()
        {
            HomeNative._LoadLensAssetBundleOver(string.Empty);
            rotateParentY = INIT_ROTATION_Y;

            EasyTouch.SetGesturePriority(EasyTouch.GesturePriority.Slips);

            rotateSpeed = 2.5f;

            rayToTargetPos = rotateParent.transform.position;

            InitialScale = rotateParent.transform.localScale.x;

            EasyTouch.On_SimpleTap += On_SimpleTap;

            EasyTouch.On_Twist += On_Twist;
            EasyTouch.On_Pinch += On_Pinch;

            EasyTouch.On_DragStart += On_DragStart;
            EasyTouch.On_Drag += On_Drag;
            EasyTouch.On_DragEnd += On_DragEnd;
        }
        void OnDestroy()
        {
            // The EasyTouch events are static, so without this they would keep calling handlers on
            // a destroyed component.
            UnsubscribeEvent();
        }
        void UnsubscribeEvent()
        {
            EasyTouch.On_SimpleTap -= On_SimpleTap;
            EasyTouch.On_Twist -= On_Twist;
            EasyTouch.On_Pinch -= On_Pinch;
            
            EasyTouch.On_DragStart -= On_DragStart;
            EasyTouch.On_Drag -= On_Drag;
            EasyTouch.On_DragEnd -= On_DragEnd;

        }
        void Update()
        {
        }
        void OnEnable()
        {
        }
        
        void On_SimpleTap(Gesture gesture)
        {
            Help.DebugLog("On_SimpleTap");
            if (gesture.pickedObject != null && gesture.pickedObject.name == "Target")
            {
                isDragging = false;

                Vector3 raryCastPoint = GetFloorRaycastPoint();
                // Vector3.zero means "no Target hit", so a real hit exactly at the origin is
                // ignored.
                if (raryCastPoint != Vector3.zero)
                {
                    rayToTargetPos = new Vector3(-raryCastPoint.x, raryCastPoint.y, raryCastPoint.z);
                    StartCoroutine(ReTracker(rayToTargetPos));
                }
            }
        }
        void On_DragStart(Gesture gesture)
        {
            Help.DebugLog("On_DragStart");
            if (gesture.pickedObject != null && gesture.pickedObject.name == "RotateParent")
            {
                isDragging = true;
                Vector3 raryCastPoint = GetFloorRaycastPoint();
                if (raryCastPoint != Vector3.zero)
                {
                    trackPosition = Camera.main.WorldToScreenPoint(gesture.pickedObject.transform.position);
                }
            }
        }
        void On_Drag(Gesture gesture)
        {
            if (gesture.pickedObject != null && gesture.pickedObject.name == "RotateParent")
            {
                // A second finger ends drag mode, which lets twist and pinch act again.
                isDragging = gesture.touchCount == 1;
                if (isDragging)
                {
                    trackPosition += gesture.deltaPosition;
                    Ray floorRay = Camera.main.ScreenPointToRay(trackPosition);
                    RaycastHit[] hits = Physics.RaycastAll(floorRay);

                    // If several hits are named "Target", the last one sets the position.
                    foreach (RaycastHit hit in hits)
                    {
                        if (hit.collider.name == "Target")
                        {
                            rotateParent.transform.position = hit.point;
                        }
                    }
                }
            }
        }
        void On_DragEnd(Gesture gesture)
        {
            // Only a drag that is still one-finger at its end re-anchors tracking.
            if (isDragging)
            {
                Help.DebugLog("dragEnd");
                Ray floorRay = Camera.main.ScreenPointToRay(trackPosition);
                RaycastHit[] hits = Physics.RaycastAll(floorRay);

                foreach (RaycastHit hit in hits)
                {
                    if (hit.collider.name == "Target")
                    {
                        rotateParent.transform.position = hit.point;
                        // A ReTracker coroutine starts for each "Target" hit in the array.
                        rayToTargetPos = new Vector3(-hit.point.x, hit.point.y, hit.point.z);
                        StartCoroutine(ReTracker(rayToTargetPos));
                    }
                }
            }
            isDragging = false;
        }

        Vector3 GetFloorRaycastPoint()
        {
            // Reads Input.touches[0], so it needs at least one active touch.
            Ray floorRay = Camera.main.ScreenPointToRay(Input.touches[0].position);
            RaycastHit[] hits = Physics.RaycastAll(floorRay);

            foreach (RaycastHit hit in hits)
            {
                if (hit.collider.name == "Target")
                {
                    return hit.point;
                }
            }
            return Vector3.zero;
        }





        void On_Twist(Gesture gesture)
        {
            Help.DebugLog("On_Twist");
            if (isDragging)
                return;
            // Twist is scaled by 2.5 and inverted, e.g. a 10° twist turns the model -25° about
            // world Y.
            rotateParent.transform.Rotate(0, gesture.twistAngle * rotateSpeed * -1, 0, Space.World);
            // eulerAngles gives the yaw in the 0–360 range, e.g. -90 reads back as 270.
            rotateParentY = rotateParent.transform.localRotation.eulerAngles.y;



        }
        void On_Pinch(Gesture gesture)
        {
            if (isDragging)
                return;
            // Example: with deltaPinch 35 and InitialScale 1, each axis grows by 35 / 350 * 1 =
            // 0.1.
            float pinchAmount = gesture.deltaPinch / 350 * InitialScale;
            rotateParent.transform.localScale += new Vector3(pinchAmount, pinchAmount, pinchAmount);

            // Only the x scale is checked, and on a breach all three axes are set to the limit.
            if (rotateParent.transform.localScale.x < 0.3f * InitialScale)
                rotateParent.transform.localScale = new Vector3(InitialScale * 0.3f, InitialScale * 0.3f, InitialScale * 0.3f);
            if (rotateParent.transform.localScale.x > 5.0f * InitialScale)
                rotateParent.transform.localScale = new Vector3(InitialScale * 5, InitialScale * 5, InitialScale * 5);
        }


        IEnumerator ReTracker(Vector3 pos)
        {
            yield return new WaitForEndOfFrame();
            Help.DebugLog("------willArbiTrackStopEnd");
            Help.DebugLog("ArbiTrackStopEnd");

            _kudanTracker.StopTracking();
            Help.DebugLog("StopTracking");

            // Assigning parent keeps the world pose, so the model stays fixed on screen while
            // tracking restarts.
            rotateParent.transform.parent = Camera.main.transform;
            _kudanTracker.StartTracking();
            Vector3 floorPosition;
            _kudanTracker.FloorPlaceGetPose(out floorPosition, out floorOrientation);
            // Takes only the orientation from the floor pose; the anchor position is pos.
            _kudanTracker.ArbiTrackStart(pos, floorOrientation);

            yield return new WaitForSeconds(0.2f);
            rotateParent.transform.SetParent(markless.transform);
            // After the 0.2 s wait, a zero local position puts the model on the new markerless
            // anchor.
            rotateParent.transform.localPosition = Vector3.zero;
            //保证旋转
            rotateParent.transform.localRotation = Quaternion.Euler(new Vector3(0, rotateParentY, 0));

        }
    }
}
