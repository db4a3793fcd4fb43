/*
 * Drives markerless floor tracking through the Kudan tracker on this object and keeps the
 * character and camera in step with it. A tap or the end of a drag raycasts the screen point onto
 * the configured plane collider and restarts arbitrary tracking at the hit through the
 * RestartTracking coroutine. That coroutine briefly parents the character controller to the main
 * camera, then reattaches it to the transform driver facing the camera. Until tracking is running,
 * InitTouch simulates a centre-screen tap repeatedly. Every frame, Update fits the near and far
 * clip planes around the user character's centre. Scene-load callbacks set the flag that IsReady
 * reports.
 */
using Jalnetro.Characters;
using UnityEngine;

namespace Jalnetro.AR
{
    [RequireComponent(typeof(Kudan.AR.KudanTracker))]
    public class KudanAdapter : ARAdapter, ISceneLoadEventHandler
    {
        public Kudan.AR.MarkerlessTransformDriver transDriver;

        /// <summary>
        /// Seconds to wait after Start before the automatic centre taps begin.
        /// </summary>
        private const float INIT_TOUCH_DELAY = 1f;
        /// <summary>
        /// Minimum seconds between tracking restarts; also the period of the automatic taps.
        /// </summary>
        private const float MIN_RETRACK_INTERVAL = .3f;
        private const float CAMERA_MIN_DISTANCE = .01f;
        /// <summary>
        /// Half the depth of the clip range around the character, in units of the controller's x
        /// scale.
        /// </summary>
        private const float CAMERA_CLIP_OFFSET = 1.5f;

        /// <summary>
        /// Set while a restart coroutine is running, so overlapping restarts are rejected.
        /// </summary>
        private bool isRetracking;
        private bool isSceneComplete;

        private Kudan.AR.KudanTracker kudanTracker;
        /// <summary>
        /// Orientation read from FloorPlaceGetPose and passed to ArbiTrackStart.
        /// </summary>
        private Quaternion floorOrientation;
        /// <summary>
        /// Screen point that follows the dragged character; drag deltas accumulate onto it.
        /// </summary>
        private Vector2 dragPositionOnScreen;
        private float lastRetrackTime;
        private Camera mCamera;
        [SerializeField]
        private Transform cameraBG;
        [SerializeField]
        private Collider plane;

        protected override void Awake()
        {
            base.Awake();
            if (plane == null)
            {
                Debug.LogError("Plane is missing!");
            }           
        }

        protected override void Start()
        {
            base.Start();
            kudanTracker = GetComponent<Kudan.AR.KudanTracker>();
            if (kudanTracker == null)
            {
                Debug.LogError("Kudan tracker is missing!");
            }
            if (transDriver == null) {
                Debug.LogError("Transform driver is missing!");
            }

            mCamera = GetComponent<Camera>();
            if (mCamera == null)
            {
                Debug.LogError("Camera is missing!");
            }
            StartCoroutine(InitTouch());
        }

        System.Collections.IEnumerator InitTouch()
        {
            yield return new WaitForSeconds(INIT_TOUCH_DELAY);
            // Each tap goes through RestartTracking's guards, so taps arriving while a restart is
            // still running are dropped.
            while (!IsTracking())
            {
                OnClick(new Vector2(Screen.width / 2, Screen.height / 2));
                yield return new WaitForSeconds(MIN_RETRACK_INTERVAL);
            }
        }

        protected override void Update()
        {
            base.Update();
            // Example: at distance 5 with controller scale 2, far is 5 + 3 = 8 and near is 5 - 3 =
            // 2. At distance 1, near would be -2 and is clamped to 0.01. Character.user and
            // CharacterController.instance must exist on every frame.
            float dis = (transform.position - Character.user.characterCenter.position).magnitude;
            float far = dis + CAMERA_CLIP_OFFSET * CharacterController.instance.transform.localScale.x;
            float near = dis - CAMERA_CLIP_OFFSET * CharacterController.instance.transform.localScale.x;
            near = near < CAMERA_MIN_DISTANCE ? CAMERA_MIN_DISTANCE : near;

            mCamera.nearClipPlane = near;
            mCamera.farClipPlane = far;
            // Places the background 0.1 units inside the far plane so it stays rendered behind the
            // character.
            cameraBG.transform.localPosition = new Vector3(0, 0, mCamera.farClipPlane - .1f);
        }

        void OnDestroy()
        {
  
        }

        /// <summary>
        /// 重启Kudan算法，由实际情况看，这种重启是非常消耗性能的。
        /// </summary>
        /// <param name="hitFloorPoint">重启Kudan位置点</param>
        /// <returns></returns>
        private System.Collections.IEnumerator RestartTracking(Vector3 hitFloorPoint)
        {
            Debug.Log("Start tracking...");
            if (isRetracking)
            {
                Debug.Log("Previous tracking is not completed");
                yield break;
            }
            if (Time.time - lastRetrackTime < MIN_RETRACK_INTERVAL)
            {
                Debug.Log("Interval is too short since last track");
                yield break;
            }
            // The timestamp and the busy flag are set before the first yield, so a second call in
            // the same frame is already rejected.
            lastRetrackTime = Time.time;
            isRetracking = true;
            yield return new WaitForEndOfFrame();
            // Step 1:重启Kudan
            if (kudanTracker.ArbiTrackIsTracking())
            {
                kudanTracker.StopTracking();
            }
            


            // While the tracker restarts, the controller follows the camera.
            CharacterController.instance.transform.parent = Camera.main.transform;
            kudanTracker.StartTracking();
            Vector3 _;
            kudanTracker.FloorPlaceGetPose(out _, out floorOrientation);
            // The position passed to the tracker mirrors the hit's x coordinate and keeps y and z.
            Vector3 floorPosition = new Vector3(-hitFloorPoint.x, hitFloorPoint.y, hitFloorPoint.z);

            kudanTracker.ArbiTrackStart(floorPosition, floorOrientation);


            yield return new WaitForSeconds(.2f);
            // After 0.2 s the controller returns under the transform driver at its origin and is
            // turned to face the camera.
            CharacterController.instance.transform.SetParent(transDriver.transform);
            CharacterController.instance.transform.localPosition = Vector3.zero;
            CharacterController.instance.transform.LookAt(Camera.main.transform);

            float angleY = CharacterController.instance.transform.localEulerAngles.y;
            // Only the yaw from LookAt is kept, plus rotationOffsetY, so pitch and roll are zeroed
            // and the character stays upright.
            CharacterController.instance.transform.localEulerAngles = new Vector3(0, angleY + CharacterController.instance.rotationOffsetY, 0);
            isRetracking = false;
            Debug.Log("Tracking complete");
        }

        private Vector3 RaycastToPlane(Vector3 screenPosition)
        {
            Camera cam = Camera.main;
            float near = cam.nearClipPlane;
            // ScreenPointToRay starts the ray on the near plane, so the near plane is moved close
            // to the camera for the ray and restored afterwards.
            cam.nearClipPlane = CAMERA_MIN_DISTANCE;

            Ray ray = Camera.main.ScreenPointToRay(screenPosition);
            cam.nearClipPlane = near;
            RaycastHit[] hits = Physics.RaycastAll(ray);
            foreach (var item in hits)
            {
                if (item.collider == plane)
                {
                    return item.point;
                }
            }
            Debug.Log("No hit detected");
            // Vector3.zero stands for no hit, so callers treat a real hit exactly at the world
            // origin as a miss.
            return Vector3.zero;
        }

        public override bool IsTracking()
        {
            return kudanTracker.ArbiTrackIsTracking();
        }

        public override void OnClick(Vector2 position)
        {
            Debug.Log("OnClick invoked");
            Vector3 hit = RaycastToPlane(position);
            if (hit != Vector3.zero)
            {
                StartCoroutine(RestartTracking(hit));
            }
        }

        public override void OnDragStart()
        {
            Debug.Log("Drag start!");

            Vector3 hit = RaycastToPlane(Input.mousePosition);
            if (hit != Vector3.zero)
            {
                // The drag starts from the character's screen position. If the pointer misses the
                // plane, the previous drag position is kept.
                dragPositionOnScreen = Camera.main.WorldToScreenPoint(CharacterController.instance.transform.position);
            }

        }

        public override void OnDrag(Vector2 deltaPosition)
        {
            Debug.Log("Draging");
            // Pointer deltas move the projected point, so the character shifts by the pointer's
            // movement instead of jumping under the pointer.
            dragPositionOnScreen += deltaPosition;
            Vector3 hit = RaycastToPlane(dragPositionOnScreen);
            if (hit != Vector3.zero)
            {
                CharacterController.instance.transform.position = hit;
            }
        }

        public override void OnDragEnd()
        {
            Debug.Log("Drag end!");
            Vector3 hit = RaycastToPlane(dragPositionOnScreen);
            if (hit != Vector3.zero)
            {
                CharacterController.instance.transform.position = hit;
                // Tracking is restarted at the final drop point; it is still subject to the busy
                // and interval guards.
                StartCoroutine(RestartTracking(hit));
            }
        }

        public bool IsReady()
        {
            return isSceneComplete;
        }

        /// <summary>
        /// The loader's pre-load event marks the scene ready, while post-load clears the flag and
        /// sets it again one frame later through IsKuDanComplete.
        /// </summary>
        public void OnPreLoadScene(string sceneName)
        {
            isSceneComplete = true;
        }

        public void OnPostLoadScene(string sceneName)
        {
            isSceneComplete = false;
            StartCoroutine(IsKuDanComplete());
        }

        System.Collections.IEnumerator IsKuDanComplete()
        {
            yield return null;
            isSceneComplete = true;
        }
    }
}
