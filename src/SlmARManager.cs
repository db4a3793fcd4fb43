/*
 * Links the native AR tracker exposed by HomeNative to the Unity scene. Each physics step copies
 * the tracked plane rotation onto Plane. While a session is running and not being edited, each
 * frame moves targetSlamHome to the model position the native side reports. The public gesture
 * handlers read a gesture's normalised screen points from HomeNative, raycast them from the main
 * camera, change targetSlamHome, targetScaleHome or targetRotateHome, and report the outcome back
 * through a matching _didGet call. Each gesture has start, update and end handlers; the start
 * handler sets bOnTargetNow, which gates what the later handlers change.
 */
using UnityEngine;

public class SlmARManager : MonoBehaviour
{
    /// <summary>
    /// Quaternion components of the tracked plane, filled by HomeNative in FixedUpdate and
    /// startSlamNow.
    /// </summary>
    private float slmPlaneRotX;
    private float slmPlaneRotY;
    private float slmPlaneRotZ;
    private float slmPlaneRotW;


    private float lastDis;
    public float scaleValue;
    private float dis;
    private float lastTouchPosX;
    public GameObject Plane;
    public GameObject targetSlamHome;
    public GameObject targetRotateHome;
    public GameObject targetScaleHome;
    /// <summary>
    /// Collider of the model grabbed by a long press; it is disabled during the drag and re-enabled
    /// in editSlamEnd.
    /// </summary>
    private BoxCollider currentCollider;
    /// <summary>
    /// True when the last gesture start hit a model rather than the plane; drag, scale and rotate
    /// updates only change the scene while it is set.
    /// </summary>
    private bool bOnTargetNow = false;
    /// <summary>
    /// Session running; set by startSlamNow and cleared by stopSlamNow.
    /// </summary>
    private bool bSlamNow = false;
    /// <summary>
    /// While set, Update stops copying the native model position, so placement edited by gestures
    /// is not overwritten.
    /// </summary>
    private bool bEditSlamNow = false;


    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

        if (bSlamNow)
        {
            if (bEditSlamNow)
            {
                return;
            }

            Plane.SetActive(true);
            // The native position is written into the shared Singleton fields as well as applied
            // to targetSlamHome here.
            HomeNative._getSlmARModlePosition(out Singleton.GetInstance().slmPosX, out Singleton.GetInstance().slmPosY, out Singleton.GetInstance().slmPosZ);
            float posX = Singleton.GetInstance().slmPosX;
            float posY = Singleton.GetInstance().slmPosY;
            float posZ = Singleton.GetInstance().slmPosZ;
            targetSlamHome.transform.position = new Vector3(posX, posY, posZ);

        }
        else
        {
            Plane.SetActive(false);
        }
    }

    void FixedUpdate()
    {
        // Runs whether or not a session is running, so the plane orientation keeps tracking even
        // while Plane is hidden.
        HomeNative._getSlmARPlaneRotation(out slmPlaneRotX, out slmPlaneRotY, out slmPlaneRotZ, out slmPlaneRotW);
        Plane.transform.rotation = new Quaternion(slmPlaneRotX, slmPlaneRotY, slmPlaneRotZ, slmPlaneRotW);
    }
    void OnRenderObject()
    {
    }
    void OnGUI()
    {
    }


    //////////////////////////////////////////////////////////////
    /// slam方法 ///
    //////////////////////////////////////////////////////////////
    public void getSlamTouchPoint()
    {
        {
            Debug.Log("getSlamTouchPoint ");
            float posAX = 0;
            float posAY = 0;
            HomeNative._getSlamTouchPoint(out posAX, out posAY);
            // Native touch coordinates are fractions of the screen; for example (0.5, 0.25) on a
            // 1080x1920 screen becomes pixel (540, 480).
            Vector2 _screenPoint = new Vector2(posAX * Screen.width, posAY * Screen.height);
            Debug.Log("_screenPoint is " + _screenPoint);
            //从Camera发射一条射线经过屏幕，发射到的3D物体给RayCastHit对象
            RaycastHit hitInfo;
            Ray ray = Camera.main.ScreenPointToRay(_screenPoint);
            // A ray that hits nothing reports nothing to the native side.
            if (Physics.Raycast(ray, out hitInfo))
            {
                //Target名称
                string name = "--none--";
                //Target对象
                GameObject hitObj = hitInfo.collider.gameObject;
                if (hitObj)
                {
                    name = hitObj.name;

                    Debug.Log("click object name is " + name);
                }

                // Tapping the plane places the model: x is clamped to at least 0, y to at most 0,
                // and y is negated for the tracker. A hit at (0.4, -0.1, 2) passes (0.4, 0.1, 2)
                // to the tracker and puts targetSlamHome at (0.4, -0.1, 2); a hit at (-0.3, 0.2,
                // 1) becomes (0, 0, 1).
                if (name == "Plane")
                {
                    Debug.Log("hitInfo.point==" + hitInfo.point);

                    float posX = hitInfo.point.x;
                    if (posX < 0)
                        posX = 0;
                    float posY = hitInfo.point.y;
                    if (posY > 0)
                        posY = 0;
                    float posZ = hitInfo.point.z ;
                    HomeNative._passStartPositonToSlmTracker(posX, -posY, posZ);
                    bOnTargetNow = false;
                    HomeNative._didGetSlamTouchPoint(bOnTargetNow, posAX, posAY);

                    targetSlamHome.transform.position = new Vector3(posX, posY, posZ);
                }
                else if (name == "--none--")
                {
                   
                    bOnTargetNow = false;
                    HomeNative._didGetSlamTouchPoint(bOnTargetNow, posAX, posAY);
                }
                else if (name.Length > 0)
                {
                    bOnTargetNow = true;
                    HomeNative._didGetSlamTouchPoint(bOnTargetNow, posAX, posAY);
                    if (bSlamNow)
                    {
                        Plane.SetActive(true);
                    }
                }
                else {
                    bOnTargetNow = false;
                    HomeNative._didGetSlamTouchPoint(bOnTargetNow, posAX, posAY);
                }
            }
        }

    }


    /// <summary>
    /// Starts a long-press drag: the hit decides whether a model was grabbed, and the result is
    /// reported to the native side.
    /// </summary>
    public void getSlamStartLongPressPoint()
    {
        {
            float posAX = 0;
            float posAY = 0;
            HomeNative._getSlamStartLongPressPoint(out posAX, out posAY);
            Vector2 _screenPoint = new Vector2(posAX * Screen.width, posAY * Screen.height);
            //从Camera发射一条射线经过屏幕，发射到的3D物体给RayCastHit对象
            RaycastHit hitInfo;
            Ray ray = Camera.main.ScreenPointToRay(_screenPoint);
            if (Physics.Raycast(ray, out hitInfo))
            {
                //Target名称
                string name = "--none--";
                //Target对象
                GameObject hitObj = hitInfo.collider.gameObject;
                if (hitObj)
                {
                    name = hitObj.name;

                    Debug.Log("click object name is " + name);
                }
                // Grabbing a model disables its BoxCollider so the drag raycasts that follow pass
                // through it and reach the plane; the hit object needs a BoxCollider, or the next
                // lines fail on null.
                if (name != "--none--" && name != "Plane" && name.Length > 0)
                {
                    bOnTargetNow = true;
                    HomeNative._didGetSlamLongPressPoint(bOnTargetNow, posAX, posAY);
                    currentCollider = hitObj.GetComponent<BoxCollider>();
                    currentCollider.enabled = false;
                    Debug.Log("getSlamStartLongPressPoint BoxCollider : " + currentCollider.enabled);
                }
                else
                {
                    bOnTargetNow = false;
                    HomeNative._didGetSlamLongPressPoint(bOnTargetNow, posAX, posAY);
                }
                
                if (name == "Plane" && bOnTargetNow)
                {
                    float posX = hitInfo.point.x;
                    float posY = hitInfo.point.y;
                    float posZ = hitInfo.point.z;
                    targetSlamHome.transform.position = new Vector3(posX, posY, posZ);

                }
            }
        }
    }

    public void getSlamLongPressPoint()
    {
        {
            float posAX = 0;
            float posAY = 0;
            HomeNative._getSlamLongPressPoint(out posAX, out posAY);
            Vector2 _screenPoint = new Vector2(posAX * Screen.width, posAY * Screen.height);
            //从Camera发射一条射线经过屏幕，发射到的3D物体给RayCastHit对象
            RaycastHit hitInfo;
            Ray ray = Camera.main.ScreenPointToRay(_screenPoint);
            if (Physics.Raycast(ray, out hitInfo))
            {
                //Target名称
                string name = "--none--";
                //Target对象
                GameObject hitObj = hitInfo.collider.gameObject;
                if (hitObj)
                {
                    name = hitObj.name;
                    Debug.Log("click object name is " + name);
                }
                // Drag updates move the model only over the plane and only when the press started
                // on a model; any other hit reports nothing.
                if (name == "Plane" && bOnTargetNow)
                {
                    float posX = hitInfo.point.x;
                    float posY = hitInfo.point.y;
                    float posZ = hitInfo.point.z;
                    targetSlamHome.transform.position = new Vector3(posX, posY, posZ);
                    HomeNative._didGetSlamLongPressPoint(bOnTargetNow, posAX, posAY);
                }
            }
        }
    }

    public void getSlamLongPressPointEnd()
    {
        {
            float posAX = 0;
            float posAY = 0;
            // Reads the same native long-press point as the drag update.
            HomeNative._getSlamLongPressPoint(out posAX, out posAY);
            Vector2 _screenPoint = new Vector2(posAX * Screen.width, posAY * Screen.height);
            //从Camera发射一条射线经过屏幕，发射到的3D物体给RayCastHit对象
            RaycastHit hitInfo;
            Ray ray = Camera.main.ScreenPointToRay(_screenPoint);
            if (Physics.Raycast(ray, out hitInfo))
            {
                //Target名称
                string name = "--none--";
                //Target对象
                GameObject hitObj = hitInfo.collider.gameObject;
                if (hitObj)
                {
                    name = hitObj.name;
                    Debug.Log("click object name is " + name);
                }
                // On release over the plane, the final position also goes to the tracker with y
                // negated, without the clamping used for taps.
                if (name == "Plane" && bOnTargetNow)
                {
                    float posX = hitInfo.point.x;
                    float posY = hitInfo.point.y;
                    float posZ = hitInfo.point.z;
                    targetSlamHome.transform.position = new Vector3(posX, posY, posZ);
                    HomeNative._didGetSlamLongPressPoint(bOnTargetNow, posAX, posAY);


                    HomeNative._passStartPositonToSlmTracker(posX, -posY, posZ);
                }
            }
        }
    }


    public void getSlamStartScale()
    {
        float posAX = 0, posAY = 0, posBX = 0, posBY = 0;
        float scale = 1;
        HomeNative._getSlamStartScale(out posAX, out posAY, out posBX, out posBY, out scale);
        // Scale is clamped to the range 0.5 to 8; for example 10 becomes 8 and 0.2 becomes 0.5.
        if (scale > 8)
            scale = 8;
        else if (scale < 0.5)
            scale = 0.5f;
        
        Vector2 _screenPointA = new Vector2(posAX * Screen.width, posAY * Screen.height);
        Vector2 _screenPointB = new Vector2(posBX * Screen.width, posBY * Screen.height);
        Ray rayA = Camera.main.ScreenPointToRay(_screenPointA);
        Ray rayB = Camera.main.ScreenPointToRay(_screenPointB);
        RaycastHit hitInfoA;
         RaycastHit hitInfoB;
        // Both touch points are tested. A ray that misses leaves its RaycastHit with a null
        // collider, which the checks below rely on.
        bool isHittedA = Physics.Raycast(rayA, out hitInfoA);
        bool isHittedB = Physics.Raycast(rayB, out hitInfoB);
        // If both rays miss, nothing is reported and bOnTargetNow keeps its previous value.
        if (isHittedA || isHittedB)
        {
            string nameA = "--none--";
            string nameB = "--none--";
            if (hitInfoA.collider != null)
            {
                GameObject hitObjA = hitInfoA.collider.gameObject;
                if (hitObjA)
                {
                    nameA = hitObjA.name;
                    Debug.Log("click object1 name is " + nameA);
                }
            }

            if (hitInfoB.collider != null)
            {
                GameObject hitObjB = hitInfoB.collider.gameObject;
                if (hitObjB)
                {
                    nameB = hitObjB.name;
                    Debug.Log("click object2 name is " + nameB);
                }
            }
            // Either finger on a model starts a model scale, and only then is the scale applied.
            if ((nameA != "--none--" && nameA != "Plane" && nameA.Length > 0) || (nameB != "--none--" && nameB != "Plane" && nameB.Length > 0))
            {
                bOnTargetNow = true;
                targetScaleHome.transform.localScale = new Vector3(scale, scale, scale);
                HomeNative._didGetSlamScaleStart(bOnTargetNow, scale);
            }
            else
            {
                bOnTargetNow = false;
                HomeNative._didGetSlamScaleStart(bOnTargetNow, scale);
            }

        }
    }

    public void getSlamCurrentScale()
    {
        float scale = 1;
        HomeNative._getSlamCurrentScale(out scale);
        if (scale > 8)
            scale = 8;
        else if (scale < 0.5)
            scale = 0.5f;
        // The value is an absolute scale, not a change, and it is reported whether or not it was
        // applied.
        if (bOnTargetNow)
        {
            targetScaleHome.transform.localScale = new Vector3(scale, scale, scale);
        }
        HomeNative._didGetSlamScale(bOnTargetNow, scale);
    }

    /// <summary>
    /// Same as getSlamCurrentScale, but reports the end of the gesture.
    /// </summary>
    public void getSlamCurrentScaleEnd()
    {
        float scale = 1;
        HomeNative._getSlamCurrentScale(out scale);
        if (scale > 8)
            scale = 8;
        else if (scale < 0.5)
            scale = 0.5f;
        if (bOnTargetNow)
        {
            targetScaleHome.transform.localScale = new Vector3(scale, scale, scale);
        }
        HomeNative._didGetSlamScaleEnd(bOnTargetNow, scale);
    }

    public void getSlamStartRotate()
    {
        float posAX = 0, posAY = 0;
        float posBX = 0, posBY = 0;
        float rotate = 1;
        // Rotation arrives as an absolute Y angle in degrees, applied as localEulerAngles with no
        // clamping; the hit logic mirrors getSlamStartScale.
        HomeNative._getSlamStartRotate(out posAX, out posAY, out posBX, out posBY, out rotate);
        Vector2 _screenPointA = new Vector2(posAX * Screen.width, posAY * Screen.height);
        Vector2 _screenPointB = new Vector2(posBX * Screen.width, posBY * Screen.height);
        Ray rayA = Camera.main.ScreenPointToRay(_screenPointA);
        Ray rayB = Camera.main.ScreenPointToRay(_screenPointB);
        RaycastHit hitInfoA;
        RaycastHit hitInfoB;
        bool isHittedA = Physics.Raycast(rayA, out hitInfoA);
        bool isHittedB = Physics.Raycast(rayB, out hitInfoB);
        if (isHittedA || isHittedB)
        {
            string nameA = "--none--";
            string nameB = "--none--";
            if (hitInfoA.collider != null)
            {
                GameObject hitObjA = hitInfoA.collider.gameObject;
                if (hitObjA)
                {
                    nameA = hitObjA.name;
                    Debug.Log("click object1 name is " + nameA);
                }
            }
            if (hitInfoB.collider != null)
            {
                GameObject hitObjB = hitInfoB.collider.gameObject;
                if (hitObjB)
                {
                    nameB = hitObjB.name;
                    Debug.Log("click object2 name is " + nameB);
                }
            }
            if ((nameA != "--none--" && nameA != "Plane" && nameA.Length > 0) || (nameB != "--none--" && nameB != "Plane" && nameB.Length > 0))
            {
                bOnTargetNow = true;

                targetRotateHome.transform.localEulerAngles = new Vector3(0,rotate, 0);
                HomeNative._didGetSlamRotateStart(bOnTargetNow, rotate);
            }
            else
            {
                bOnTargetNow = false;
                HomeNative._didGetSlamRotateStart(bOnTargetNow, rotate);
            }

        }
    }

    public void getSlamRotate()
    {
        float rotate = 1;
        HomeNative._getSlamRotate(out rotate);
        // Applied only when the rotate gesture began on a model; reported either way.
        if (bOnTargetNow)
        {
            targetRotateHome.transform.localEulerAngles = new Vector3(0, rotate, 0);
        }
        HomeNative._didGetSlamRotate(bOnTargetNow, rotate);
    }

    /// <summary>
    /// Same as getSlamRotate, but reports the end of the gesture.
    /// </summary>
    public void getSlamRotateEnd()
    {
        float rotate = 1;
        HomeNative._getSlamRotate(out rotate);
        if (bOnTargetNow)
        {
            targetRotateHome.transform.localEulerAngles = new Vector3(0, rotate, 0);
        }
        HomeNative._didGetSlamRotateEnd(bOnTargetNow, rotate);
    }

    public void stopSlamNow()
    {
        // Stops Update from following the native position; FixedUpdate still rotates Plane.
        bSlamNow = false;
        Plane.SetActive(false);
    }

    public void startSlamNow()
    {
        // Reads the plane rotation at once instead of waiting for the next FixedUpdate, so the yaw
        // used below is current.
        HomeNative._getSlmARPlaneRotation(out slmPlaneRotX, out slmPlaneRotY, out slmPlaneRotZ, out slmPlaneRotW);
        Plane.transform.rotation = new Quaternion(slmPlaneRotX, slmPlaneRotY, slmPlaneRotZ, slmPlaneRotW);
        Debug.Log("Plane.transform.eulerAngles.y : " + Plane.transform.localEulerAngles.y);
        // Turning targetRotateHome by the negative of the plane's yaw cancels the plane heading; a
        // plane at 30 degrees gives -30.
        targetRotateHome.transform.localEulerAngles = new Vector3(0, -Plane.transform.localEulerAngles.y , 0);
        bSlamNow = true;
        bEditSlamNow = false;
        Plane.SetActive(true);
    }

    public void editSlamStart()
    {
        // Pauses the position following in Update while gestures edit the placement.
        bEditSlamNow = true;
    }

    public void editSlamEnd()
    {
        bEditSlamNow = false;
        // Restores the collider that was disabled when a long press grabbed a model.
        if (currentCollider)
        {
            currentCollider.enabled = true;
            Debug.Log("editSlamEnd BoxCollider : " + currentCollider.enabled);
        }
    }

    public void resetSlamLens()
    {
        // Deactivating and then reactivating the object runs OnDisable and then OnEnable on its
        // components.
        targetSlamHome.SetActive(false);
        targetSlamHome.SetActive(true);
    }



}
