/*
 * Drives a camera-attached face-tracking lens from values polled from the native HomeNative layer.
 * Start reads the face count, gives each extra face its own clones of the controllable objects,
 * and can build a face-mask mesh from a text asset of texture coordinates. While the Singleton's
 * bLensRunNow flag is set, OnRenderObject polls each face's presence and pose every frame and
 * moves that face's objects. It also reads a mouth-open or eyebrow action from face 0 and uses it
 * to switch the show/hide object sets and the mask. FixedUpdate polls the device direction and
 * applies it as a z rotation, and the pose mapping depends on that orientation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Runtime.InteropServices;
using System;
using System.Globalization;

public class HomePreview : MonoBehaviour
{

    /// <summary>
    /// UseFaceMask is tested together with CurrentFaceMaskType and TexCoordinatesFile before the
    /// mask mesh is built or touched; UseScreenAnimation starts the sprite-sheet coroutine in Start
    /// and keeps it looping.
    /// </summary>
    [HideInInspector]
    public bool Use3DModel = false;
    [HideInInspector]
    public bool UseFaceMask = false;
    [HideInInspector]
    public bool UseScreenAnimation = false;
    [HideInInspector]
    public bool UseActionTrigger = false;

    private bool bLensScaled = false;

    /// <summary>
    /// ShowOnceAnimation plays the show set once per trigger and locks until every tracked animator
    /// finishes; any other value makes the show set follow the rising and falling edges of
    /// faceAction.
    /// </summary>
    public TriggerType CurrentTriggerType = TriggerType.ShowOnceAnimation;
    public ActionStartAndEndType CurrentStartAndEnd = ActionStartAndEndType.MouthOpenAndClose;
    public ActionType CurrentActionType = ActionType.MouthOpen;
    public FaceMaskType CurrentFaceMaskType = FaceMaskType.None;
    /// <summary>
    /// ScreenAnimation shows one cell of a sprite sheet with HCount columns and VCount rows,
    /// advancing one cell every ScreenAnimationWaitTime seconds.
    /// </summary>
    public RawImage ScreenAnimation;
    public int ScreenAnimationHCount = 0;
    public int ScreenAnimationVCount = 0;
    public float ScreenAnimationWaitTime = 0;
    /// <summary>
    /// These six arrays are switched as a group by actionAnimationActive and reversed by
    /// actionAnimationNormal.
    /// </summary>
    public GameObject[] ActionShowObjects;
    public GameObject[] ActionHideObjects;
    public ParticleSystem[] ActionShowParticles;
    public ParticleSystem[] ActionHideParticles;
    public Component[] ActionShowComponent;
    public Component[] ActionHideComponent;
    /// <summary>
    /// These transforms belong to face 0; every other face gets clones from
    /// CopyControllableObjects, kept in its FaceData.
    /// </summary>
    public Transform[] ControllableObjects;
    public Texture Frame;
    /// <summary>
    /// OBJ-style text of v, vt and f lines, parsed by GetTextureCoordinates into per-vertex UVs for
    /// the mask mesh.
    /// </summary>
    public TextAsset TexCoordinatesFile;
    public Texture maomao_tex;

    // Numbers determining the size of the face on the screen
    private float Width, Height;

    // The positions and rotations of the objects we will be controling when we start
    Vector3[] startingPositions;
    Vector3[] startingRotations;

    // The augment mask
    private const int MaxVertices = 1024;
    private const int MaxTriangles = 2048;

    private int VertexNumber = 0;
    private int TriangleNumber = 0;
    private MeshFilter meshFilter;

    private Vector2[] modelTexCoords;

    /// <summary>
    /// There is one entry per face reported by native; list index i is the face index passed to
    /// _get3DData and read from mIFaceStatus.
    /// </summary>
    List<FaceData> faceDatas;

    Color32[] texturePixels;
    GCHandle texturePixelsHandle;

    /// <summary>
    /// faceAction is 1 when face 0 shows the selected action this frame, otherwise 0; it is reset
    /// before each poll.
    /// </summary>
    private int faceAction = 0;
    private int iMouthOpen = 0;
    /// <summary>
    /// iMouthOpenLast holds the previous frame's faceAction, so the edge-triggered mode switches
    /// only when the value changes.
    /// </summary>
    private int iMouthOpenLast = 0;

    /// <summary>
    /// These lists are parallel: spritRenderList[i] gets back fristSpiteList[i] before each
    /// one-shot replay.
    /// </summary>
    private List<SpriteRenderer> spritRenderList;
    private List<Animator> animatorList;
    private List<Sprite> fristSpiteList;

    /// <summary>
    /// onceAciton is 1 while a one-shot may start and 0 while one is running; CheckAnimatorIsDone
    /// sets it back to 1.
    /// </summary>
    private int onceAciton = 1;

    private int isFace = 0;

    public AudioSource myAudio;

    private Animator maxAnimltor;

    private int TexWidth = 720, TexHeight = 1280;
    private Camera previewCamera;

    private bool isRecordingFinished = false;

    private float lastScreen_WH = 0;

    public string currentLoadAssetName;


    /// <summary>
    /// audio_isplay holds "1" or another value set by playAudio; only "1" lets
    /// actionAnimationActive enable AudioSource components.
    /// </summary>
    private string audio_isplay = "1";
    private int FACE_COUNT = 1;
    // Texture coordinates (UVs) of the 3D models we will draw
    Vector2[] TexCoords = new Vector2[0];
    Vector3[] Vertices = new Vector3[0];
    int[] Triangles = new int[0];

    // The size of the image we'll get from C++
    float DesiredScreenWidth = 1.0f;
    int ImageWidth = 720, ImageHeight = 1280;

    private DeviceOrientation currentDeviceOrientation = DeviceOrientation.Portrait;
    private DeviceOrientation newDeviceOrientation = DeviceOrientation.Unknown;
    // Arrays for data we'll pas into C++ and get back

    float[] vertices = new float[MaxVertices*3];
    /// <summary>
    /// Native fills these buffers: vertices as flat x,y,z triples, triangles as index triples, and
    /// mIFaceStatus with 1 for each face slot that holds a face.
    /// </summary>
    int[] triangles = new int[MaxTriangles*3];
    float[] texCoords = new float[MaxTriangles];
    int[] mIFaceStatus = new int[4];

    private GameObject needScaleModelObj;

    /// <summary>
    /// _deviceOrientation holds degrees from native and is added as the z rotation of every
    /// controllable object.
    /// </summary>
    private int _deviceOrientation = 0;

	void Start ()
    {
        _deviceOrientation = 0;
        FACE_COUNT = 1;
        // InitFaceData runs first because the camera setup, the lists and OnRenderObject all read
        // faceDatas and FACE_COUNT.
        currentDeviceOrientation = DeviceOrientation.Unknown;
        InitFaceData();
       
            Help.DebugLog("HomePreview Start");
            audio_isplay = "1";
            lastScreen_WH = 0;
            previewCamera = GetComponent<Camera>();
            // The camera clears only depth, so it draws over whatever was rendered beneath it, and
            // its clip range is 0.1 to 1.
            previewCamera.clearFlags = CameraClearFlags.Depth;
            previewCamera.nearClipPlane = 0.1f;
            previewCamera.farClipPlane = 1f;
            myAudio = GetComponent<AudioSource>();
            spritRenderList = new List<SpriteRenderer>();
            animatorList = new List<Animator>();
            fristSpiteList = new List<Sprite>();
            onceAciton = 1;
            InitFristSpiteList();
            // The mesh filter is created only when the mask type is not None, UseFaceMask is set
            // and a coordinates file is assigned; showFaceMask and hideFaceMask repeat this test
            // before using meshFilter.
            if (CurrentFaceMaskType == FaceMaskType.None || !UseFaceMask || !TexCoordinatesFile)
            {
            }
            else
            {
                meshFilter = gameObject.AddComponent<MeshFilter>();
                meshFilter.mesh = new Mesh();

                // modelTexCoords is indexed by native vertex number in showFaceMask.
                modelTexCoords = GetTextureCoordinates();
            }

            // startingRotations must exist before the first FixedUpdate, because SetLensRotation
            // writes into it.
            startingPositions = new Vector3[ControllableObjects.Length];
            startingRotations = new Vector3[ControllableObjects.Length];

            if (UseScreenAnimation)
            {
                StartCoroutine(showScreenAnimations());
            }

            // The lens starts in its normal state, with show objects inactive and hide objects
            // active.
            actionAnimationNormal();
            setLensModelSize();
            // Resetting to Unknown makes the first FixedUpdate see a change, so it always calls
            // SetLensRotation once.
            currentDeviceOrientation = DeviceOrientation.Unknown;
        
    }

    private void InitFaceData()
    {   
        faceDatas = new List<FaceData>();

        // If native reports zero faces, faceDatas stays empty and OnRenderObject moves no objects.
        FACE_COUNT = HomeNative._getFaceCount();
        Debug.Log("facecount:" + FACE_COUNT);
        for (int i = 0; i < FACE_COUNT; i ++)
        {
            FaceData faceData = new FaceData();

            // Face 0 reuses the scene objects themselves, so only faces 1 and up add clones to the
            // scene.
            if(i == 0)
            {
                faceData.tempControllableObjects = ControllableObjects;
            }
            else
            {                
                faceData.tempControllableObjects = CopyControllableObjects(ControllableObjects);
            }

            faceDatas.Add(faceData);
        }
        InitFaceTransform();
    }

    /// <summary>
    /// Each clone is placed under the original's parent and scaled to 0.66, matching the scale
    /// setLensModelSize gives the model named "3Dmodel".
    /// </summary>
    private Transform[] CopyControllableObjects(Transform[] objTransforms)
    {
        Transform[] tempObjs = new Transform[objTransforms.Length];
        for (int i = 0; i < objTransforms.Length; i++)
        {
            GameObject gameObject = GameObject.Instantiate(objTransforms[i].gameObject);
            gameObject.transform.parent = objTransforms[i].parent;

            if(gameObject != null)
            {
                gameObject.transform.localScale = new Vector3(0.66f, 0.66f, 0.66f);
            }
            tempObjs[i] = gameObject.transform;
        }

        return tempObjs;
    }

    public void StartRecord()
    {
    }

    public void StopRecord()
    {
    }

    /// <summary>
    /// The lookup by name runs until an object named "3Dmodel" is found and is then cached; this
    /// method is called from Start and from the first Update.
    /// </summary>
    void setLensModelSize()
    {
        if (needScaleModelObj == null)
        {
            needScaleModelObj = GameObject.Find("3Dmodel");
        }
        if (needScaleModelObj != null)
        {
            Help.DebugLog("start===" + needScaleModelObj.transform.localScale);
            needScaleModelObj.transform.localScale = new Vector3(0.66f, 0.66f, 0.66f);
        }

    }

    /// <summary>
    /// Records each show object's starting sprite and pairs it with its renderer and animator at
    /// the same index. An object whose sprite is already recorded is skipped, which keeps the three
    /// lists the same length.
    /// </summary>
    void InitFristSpiteList()
    {
        for (int i = 0; i < ActionShowObjects.Length; i++)
        {
            GameObject gameObject = ActionShowObjects[i];
            SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            Animator animator = gameObject.GetComponent<Animator>();
            if (spriteRenderer != null && !fristSpiteList.Contains(spriteRenderer.sprite))
            {

                fristSpiteList.Add(spriteRenderer.sprite);
                spritRenderList.Add(spriteRenderer);

                animatorList.Add(animator);
            }


        }
    }

    /// <summary>
    /// Puts every renderer back on its first sprite, so a replay starts from frame one and not from
    /// where the last play stopped.
    /// </summary>
    void setFristSpritToSprenderSprit()
    {
        for (int i = 0; i < spritRenderList.Count; i++)
        {
            spritRenderList[i].sprite = fristSpiteList[i];
        }
    }

    /// <summary>
    /// Refills animatorList after every one-shot animator has finished. It adds one entry per show
    /// object with a SpriteRenderer, without the duplicate-sprite check used by InitFristSpiteList.
    /// </summary>
    void InitanimatorList()
    {
        for (int i = 0; i < ActionShowObjects.Length; i++)
        {
            GameObject gameObject = ActionShowObjects[i];
            SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            Animator animator = gameObject.GetComponent<Animator>();
            if (spriteRenderer != null)
            {
                animatorList.Add(animator);
            }


        }
    }

    void getSpriteList()
    {
        for (int i = 0; i < ActionShowObjects.Length; i++)
        {
            GameObject gameObject = ActionShowObjects[i];
            SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            Animator animator = gameObject.GetComponent<Animator>();
            if (spriteRenderer != null)
            {
                spritRenderList.Add(spriteRenderer);

                animatorList.Add(animator);
            }


        }
    }

    /// <summary>
    /// Starts one watcher coroutine per tracked animator; each watcher removes its animator from
    /// the list when it finishes.
    /// </summary>
    void OnceAnimatorHide()
    {
        for (int i = 0; i < animatorList.Count; i++)
        {
            StartCoroutine("CheckAnimatorIsDone", animatorList[i]);
        }
    }

    /// <summary>
    /// Reads layer 0's normalizedTime before waiting a frame; a value of 1 or more means the clip
    /// has played through once. The removal happens only after the yield, so the list is never
    /// changed while OnceAnimatorHide is still looping over it. When the last animator is removed,
    /// the lens returns to normal, the one-shot is re-armed and the list is refilled. Otherwise the
    /// watcher restarts itself and checks again next frame.
    /// </summary>
    IEnumerator CheckAnimatorIsDone(Animator animator)
    {
        AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
        float normalizeTime = info.normalizedTime;
        yield return new WaitForEndOfFrame();
        if (normalizeTime >= 1)
        {
            GameObject gameObject = animator.gameObject;
            gameObject.SetActive(false);
            animatorList.Remove(animator);
            if (animatorList.Count == 0)
            {
                actionAnimationNormal();
                onceAciton = 1;
                InitanimatorList();
            }
        }
        else
        {
            StartCoroutine("CheckAnimatorIsDone", animator);
        }
    }

    void Update()
    {
        // The scaling is repeated once in the first Update, in case "3Dmodel" was not found during
        // Start.
        if(!bLensScaled)
        {
            bLensScaled = true;
            setLensModelSize();
        }
        if (!Singleton.GetInstance().bLensRunNow)
            return;       
        
    }

    /// <summary>
    /// Until native reports a pose, each face is parked 10000 units along z, far from the tracked
    /// area.
    /// </summary>
    void InitFaceTransform()
    {
        for (int i = 0; i < faceDatas.Count; i++)
        {
            faceDatas[i].Translation = new Vector3(0, 0f, 10000f);
            faceDatas[i].Rotation = new Vector3(0f, 0f, 0);
        }
    }

    void setHideOrShwoTempControllableObjects(bool active, Transform[] transforms)
    {
        foreach (Transform temp in transforms)
        {
            temp.gameObject.SetActive(active);
        }
    }
    /// <summary>
    /// This is the per-frame driver: it poses each face, reads face 0's action, then switches the
    /// show/hide sets and the mask.
    /// </summary>
    void OnRenderObject()
    {
        if (!Singleton.GetInstance().bLensRunNow)
            return;        
        

       
        float focal = 0.0f;
        // The focus read from native is replaced by a fixed field of view of 60 before Camera.main
        // uses it.
        HomeNative._getCameraFocus(out focal);
        focal = 60.0f;
        Camera.main.fieldOfView = focal;

        HomeNative._getMultipleFaceIfFaceIn(mIFaceStatus);
        for (int i = 0; i < faceDatas.Count; i++)
        {
            if (mIFaceStatus[i] == 1)
            {
                // Native writes straight into the fields of faceDatas[i]; this works because
                // FaceData is a reference type.
                HomeNative._get3DData(
                 out faceDatas[i].Translation.x,
                 out faceDatas[i].Translation.y,
                 out faceDatas[i].Translation.z,
                 out faceDatas[i].Rotation.x,
                 out faceDatas[i].Rotation.y,
                 out faceDatas[i].Rotation.z, i);
                UpdateControllableObjects(faceDatas[i]);
            }
            else
            {
                // When a face is absent, its objects are parked out of view at z 10000 and are not
                // removed.
                faceDatas[i].tempTranslation = new Vector3(0f, 0f, 10000f);

                for (int j = 0; j < ControllableObjects.Length; j++)
                {
                    faceDatas[i].tempControllableObjects[j].transform.position = Vector3.zero + faceDatas[i].tempTranslation;
                }
                // The camera's own transform is also moved on every pass, so with several faces it
                // ends on whichever face came last in the loop.
                transform.position = faceDatas[i].tempTranslation;

            }
        }


        faceAction = 0;

        // Only face 0 can trigger actions or the mask, whatever the face count.
        if (mIFaceStatus[0] == 1)
        {
            if (CurrentActionType == ActionType.MouthOpen)
            {

                HomeNative._getMouthOpen(out faceAction);
            }
            else if (CurrentActionType == ActionType.Eyebrow)
            {
                HomeNative._getEyeBrow(out faceAction);
            }
        }

        // Space starts the one-shot under the same onceAciton lock, in any trigger mode.
        if (Input.GetKey(KeyCode.Space) && onceAciton == 1)
        {
            setFristSpritToSprenderSprit();
            actionAnimationActive();
            onceAciton = 0;
            OnceAnimatorHide();
        }
        if (CurrentTriggerType == TriggerType.ShowOnceAnimation)
        {
            // The trigger fires while face 0 keeps the action and onceAciton is 1, and the lock
            // then holds until every watched animator finishes.
            if (faceAction == 1 && onceAciton == 1)
            {
                setFristSpritToSprenderSprit();
                actionAnimationActive();
                onceAciton = 0;
                OnceAnimatorHide();
            }
        }
        else
        {
            // Example: faceAction going 0, 1, 1, 0 calls Active once on the rising edge and Normal
            // once on the falling edge.
            if (iMouthOpenLast != faceAction)
            {
                if (faceAction == 1)
                {
                    actionAnimationActive();
                }
                else
                {
                    actionAnimationNormal();
                }
                iMouthOpenLast = faceAction;
            }
        }

        // ShowAfterAction draws the mask only during the action and HideAfterAction draws it only
        // outside it; other mask types leave it unchanged here.
        if (faceAction == 1)
        {
            if (CurrentFaceMaskType == FaceMaskType.ShowAfterAction)
            {
                showFaceMask();
            }
            else if (CurrentFaceMaskType == FaceMaskType.HideAfterAction)
            {
                hideFaceMask();
            }
        }
        else
        {
            if (CurrentFaceMaskType == FaceMaskType.ShowAfterAction)
            {
                hideFaceMask();
            }
            else if (CurrentFaceMaskType == FaceMaskType.HideAfterAction)
            {
                showFaceMask();
            }
        }

    }

    void OpenCamera(int orientation, int currDevice, int width, int height, int mirrored)
    {
    }

    void GetCameraInfo()
    {
    }

    void RefreshImage()
    {
        if (!Singleton.GetInstance().bLensRunNow)
            return;
        			
    }
  
    /// <summary>
    /// Builds a per-vertex UV table from the text asset. Indices are 1-based, so "f 3/7 5/2 1/4"
    /// copies model_uv[6] into texture_uv[2], model_uv[1] into texture_uv[4] and model_uv[3] into
    /// texture_uv[0]. Only the first three slash pairs of each f line are read. Vertices never
    /// named keep (0,0), and v lines do not affect the result.
    /// </summary>
    Vector2[] GetTextureCoordinates()
    {
        List<Vector3> model_vertices = new List<Vector3>();
        List<Vector2> model_uv = new List<Vector2>();

        Vector2[] texture_uv = new Vector2[MaxVertices];

        int polygonPoint, uvPoint;


        // Lines are split on "\n" only, and fields on single spaces, so numbers must be separated
        // by one space each.
        string[] lines = TexCoordinatesFile.text.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);

        foreach (string line in lines)
        {
            string[] tmpStringArray = line.Split(' ');

            if (tmpStringArray[0] == "v")
            {
                // InvariantCulture makes '.' the decimal separator whatever the device locale is.
                model_vertices.Add(new Vector3(float.Parse(tmpStringArray[1], CultureInfo.InvariantCulture), float.Parse(tmpStringArray[2], CultureInfo.InvariantCulture), float.Parse(tmpStringArray[3], CultureInfo.InvariantCulture)));
            }
            else if (tmpStringArray[0] == "vt")
            {
                model_uv.Add(new Vector2(float.Parse(tmpStringArray[1], CultureInfo.InvariantCulture), float.Parse(tmpStringArray[2], CultureInfo.InvariantCulture)));
            }
            else if (tmpStringArray[0] == "f")
            {
                int[] p = new int[3];
                int[] u = new int[3];

                for (int i = 1; i < 4; i++)
                {
                    p[i - 1] = int.Parse(tmpStringArray[i].Split('/')[0]);
                    u[i - 1] = int.Parse(tmpStringArray[i].Split('/')[1]);
                }

                for (int i = 0; i < 3; i++)
                {
                    polygonPoint = p[i];
                    uvPoint = u[i];

                    texture_uv[polygonPoint - 1].x = model_uv[uvPoint - 1].x;
                    texture_uv[polygonPoint - 1].y = model_uv[uvPoint - 1].y;
                }
            }
        }

        return texture_uv;
    }

    /// <summary>
    /// Steps the RawImage uvRect across the sheet row by row from the top. With 4 columns and 2
    /// rows, w is 0.25 and h is 0.5, so the second cell is Rect(0.25, 0.5, 0.25, 0.5).
    /// UseScreenAnimation is rechecked only after a full pass over the sheet.
    /// </summary>
    IEnumerator showScreenAnimations()
    {
        {
            float waitTime = ScreenAnimationWaitTime;
            float w = 1.0f / (float)ScreenAnimationHCount;
            float h = 1.0f / (float)ScreenAnimationVCount;
            while (UseScreenAnimation)
            {
                for (int j = 0; j < ScreenAnimationVCount; j++)
                {
                    for (int i = 0; i < ScreenAnimationHCount; i++)
                    {
                        this.ScreenAnimation.uvRect = new Rect(i * w, 1 - (j + 1) * h, w, h);
                        yield return new WaitForSeconds(waitTime);
                    }
                }
            }
        }
    }

    /// <summary>
    /// This is the resting state: show objects off and their particles stopped, hide objects on and
    /// their particles emitting. It also runs when a one-shot completes.
    /// </summary>
    void actionAnimationNormal()
    {
        for (int i = 0; i < ActionShowObjects.Length; i++)
        {
            ActionShowObjects[i].SetActive(false);
        }
        for (int i = 0; i < ActionHideObjects.Length; i++)
        {
            ActionHideObjects[i].SetActive(true);
        }
        for (int i = 0; i < ActionShowParticles.Length; i++)
        {
            ParticleSystem.EmissionModule em = ActionShowParticles[i].emission;
            em.enabled = false;
        }
        for (int i = 0; i < ActionHideParticles.Length; i++)
        {
            ParticleSystem.EmissionModule em = ActionHideParticles[i].emission;
            em.enabled = true;
        }
        for (int i = 0; i < ActionShowComponent.Length; i++)
        {
            // AudioSource is not a MonoBehaviour, so it is enabled separately. Any other component
            // type is cast to Behaviour.
            if (ActionShowComponent[i].GetType() == typeof(AudioSource))
            {
                (ActionShowComponent[i] as AudioSource).enabled = false;
            }
            else
            {
                (ActionShowComponent[i] as Behaviour).enabled = false;
            }
        }
        // Each hide component is re-enabled through a cast to Behaviour.
        for (int i = 0; i < ActionHideComponent.Length; i++)
        {
            (ActionHideComponent[i] as Behaviour).enabled = true;
        }
    }

    /// <summary>
    /// This is the mirror of actionAnimationNormal, except that an AudioSource in the show set is
    /// enabled only while audio_isplay is "1".
    /// </summary>
    void actionAnimationActive()
    {
        for (int i = 0; i < ActionShowObjects.Length; i++)
        {
            ActionShowObjects[i].SetActive(true);
        }
        for (int i = 0; i < ActionHideObjects.Length; i++)
        {
            ActionHideObjects[i].SetActive(false);
        }
        for (int i = 0; i < ActionShowParticles.Length; i++)
        {
            ParticleSystem.EmissionModule em = ActionShowParticles[i].emission;
            em.enabled = true;
        }
        for (int i = 0; i < ActionHideParticles.Length; i++)
        {
            ParticleSystem.EmissionModule em = ActionHideParticles[i].emission;
            em.enabled = false;
        }
        for (int i = 0; i < ActionShowComponent.Length; i++)
        {
            if (ActionShowComponent[i].GetType() == typeof(AudioSource))
            {
                if (audio_isplay == "1")
                {
                    (ActionShowComponent[i] as AudioSource).enabled = true;
                }
            }
            else
            {
                (ActionShowComponent[i] as Behaviour).enabled = true;
            }
        }
        for (int i = 0; i < ActionHideComponent.Length; i++)
        {
            (ActionHideComponent[i] as Behaviour).enabled = false;
        }
    }
    /// <summary>
    /// Copies face 0's native mesh into meshFilter, taking each vertex's UV from modelTexCoords by
    /// index. With no face, all arrays become empty, so the mesh is cleared. The same UVs go to
    /// both uv and uv2.
    /// </summary>
    private void showFaceMask()
    {
        if (CurrentFaceMaskType == FaceMaskType.None || !UseFaceMask || !TexCoordinatesFile)
        {
            return;
        }
        HomeNative._getIfFaceIn(out isFace);
        // The branch follows mIFaceStatus[0] as set by this frame's poll in OnRenderObject.
        if (mIFaceStatus[0] == 1)
        {
            HomeNative._getFaceModel(out VertexNumber, vertices, out TriangleNumber, triangles, texCoords, 0);

            // Arrays are reallocated only when their size changes, so the arrays from the last
            // frame are reused when sizes match.
            if (Vertices.Length != VertexNumber)
            {
                Vertices = new Vector3[VertexNumber];
            }

            for (int i = 0; i < VertexNumber; i++)
            {
                Vertices[i] = new Vector3(vertices[i * 3 + 0], vertices[i * 3 + 1], vertices[i * 3 + 2]);
            }

            if (Triangles.Length != TriangleNumber)
            {
                // The index array holds three entries per triangle.
                Triangles = new int[TriangleNumber * 3];
            }
            for (int i = 0; i < TriangleNumber * 3; i++)
            {
                Triangles[i] = triangles[i];
            }

            if (TexCoords.Length != VertexNumber)
            {
                TexCoords = new Vector2[VertexNumber];
            }
            for (int i = 0; i < VertexNumber; i++)
            {
                TexCoords[i] = new Vector2(modelTexCoords[i].x, modelTexCoords[i].y);
            }
        }
        else
        {
            VertexNumber = 0;
            TriangleNumber = 0;
            TexCoords = new Vector2[0];
            Vertices = new Vector3[0];
            Triangles = new int[0];
        }
        // Clearing before assigning keeps Unity from checking the new triangles against the old
        // vertex count.
        meshFilter.mesh.Clear();

        meshFilter.mesh.vertices = Vertices;
        meshFilter.mesh.triangles = Triangles;
        meshFilter.mesh.uv = TexCoords;
        meshFilter.mesh.uv2 = TexCoords;

        meshFilter.mesh.RecalculateNormals();
        meshFilter.mesh.RecalculateBounds();
    }

    private void hideFaceMask()
    {
        // As in showFaceMask: with the mask off, Start made no meshFilter.
        if (CurrentFaceMaskType == FaceMaskType.None || !UseFaceMask || !TexCoordinatesFile)
        {
            return;
        }
        meshFilter.mesh.Clear();
    }

    /// <summary>
    /// Stores the flag for later calls to actionAnimationActive and starts or stops the camera's
    /// own AudioSource right away.
    /// </summary>
    public void playAudio(string isPlay)
    {
        audio_isplay = isPlay;
        if (myAudio != null)
        {
            if (isPlay == "1")
            {
                myAudio.Play();
            }
            else
            {
                myAudio.Stop();
            }
        }
    }

    /// <summary>
    /// Tells native the screenshot is done 0.1 seconds after the file is written.
    /// </summary>
    IEnumerator backScreenImagePath()
    {
        yield return new WaitForSeconds(0.1f);
        HomeNative._capureScrrenShotFinish();
    }
    public void captureScreenshot(String path)
    {
         StartCoroutine("getTexture2d", path);
    }

    /// <summary>
    /// Waiting for the end of the frame lets ReadPixels copy the fully rendered screen. PNG
    /// encoding happens before Compress, so the bytes written to savePath are the uncompressed
    /// capture.
    /// </summary>
    IEnumerator getTexture2d(String savePath)
    {
        yield return new WaitForEndOfFrame();
        Texture2D t = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        t.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, true);
        byte[] bytes = t.EncodeToPNG();
        t.Compress(true);
        t.Apply();
        Destroy(t);
        DateTime mTime = default(DateTime);
        mTime = System.DateTime.Now;
        String fileName = String.Format("image{0}{1}{2}{3}.png", mTime.Day, mTime.Hour, mTime.Minute, mTime.Second);
        System.IO.File.WriteAllBytes(savePath, bytes);
        StartCoroutine(backScreenImagePath());
    }

    /// <summary>
    /// Sets each controllable object to a pure z rotation and records it as its starting rotation.
    /// </summary>
    void SetLensRotation(int ratation)
    {
        for (int i = 0; i < ControllableObjects.Length; i++)
        {
            ControllableObjects[i].transform.eulerAngles = new Vector3(0f,0f,(float)ratation);
            startingRotations[i] = ControllableObjects[i].transform.eulerAngles;
        }
    }
    
    void FixedUpdate()
    {
        // Maps native degrees: 0 to Portrait, 90 to LandscapeRight, 270 to LandscapeLeft, and any
        // other value, 180 included, to PortraitUpsideDown. SetLensRotation runs only when the
        // orientation changes.
        _deviceOrientation = HomeNative._getDeviceDirection();
        if (_deviceOrientation == 0)
        {
            newDeviceOrientation = DeviceOrientation.Portrait;
        }
        else if (_deviceOrientation == 90)
        {
            newDeviceOrientation = DeviceOrientation.LandscapeRight;
        }
        else if (_deviceOrientation == 270)
        {
            newDeviceOrientation = DeviceOrientation.LandscapeLeft;
        }
        else
        {
            newDeviceOrientation = DeviceOrientation.PortraitUpsideDown;
        }
        if (newDeviceOrientation != currentDeviceOrientation)
        {
            currentDeviceOrientation = newDeviceOrientation;
            SetLensRotation(_deviceOrientation);
        }

        currentDeviceOrientation = newDeviceOrientation;
        
    }
    
    /// <summary>
    /// Derives orientation from gravity and only acts when |z| is at most 0.9, meaning the device
    /// is not lying flat. The larger of the x and y components picks landscape or portrait, and
    /// degrees are set only on a change; LandscapeLeft here gives -90.
    /// </summary>
    private void CheckOrientation()
    {
        if (Mathf.Abs(Input.gyro.gravity.z) <= 0.9f)
        {
            if (Mathf.Abs(Input.gyro.gravity.x) > Mathf.Abs(Input.gyro.gravity.y))
            {
                if (Input.gyro.gravity.x > 0f)
                {
                    newDeviceOrientation = DeviceOrientation.LandscapeRight;
                    if (newDeviceOrientation != currentDeviceOrientation)
                    {
                        _deviceOrientation = 90;
                    }
                    Debug.Log("BBBBB==LandscapeRight");
                }
                else
                {
                    newDeviceOrientation = DeviceOrientation.LandscapeLeft;
                    if (newDeviceOrientation != currentDeviceOrientation)
                    {
                        _deviceOrientation = -90;
                    }
                    Debug.Log("BBBBB==LandscapeLeft");
                }
            }
            else if (Input.gyro.gravity.y > 0f)
            {
                newDeviceOrientation = DeviceOrientation.PortraitUpsideDown;
                if (newDeviceOrientation != currentDeviceOrientation)
                {
                    _deviceOrientation = 180;
                }
                Debug.Log("BBBBB==PortraitUpsideDown");
            }
            else
            {
                newDeviceOrientation = DeviceOrientation.Portrait;
                if(newDeviceOrientation != currentDeviceOrientation)
                {
                    _deviceOrientation = 0;
                } 
                Debug.Log("BBBBB==currentDeviceOrientation");
            }
            currentDeviceOrientation = newDeviceOrientation;
        }
    }

    /// <summary>
    /// Rotates the native pose into the screen frame for the current orientation. For example,
    /// LandscapeRight with Translation (1,2,5) gives (-2,1,5). Every object of the face is moved to
    /// that point and rotated by the device degrees on z plus the mapped rotation. An Unknown
    /// orientation keeps the last mapped values.
    /// </summary>
    private void UpdateControllableObjects(FaceData currentFaceData)
    {
        if (currentDeviceOrientation == DeviceOrientation.LandscapeRight)
        {
            currentFaceData.tempTranslation = new Vector3(-currentFaceData.Translation.y, currentFaceData.Translation.x, currentFaceData.Translation.z);
            currentFaceData.tempRotation = new Vector3(-currentFaceData.Rotation.y, -currentFaceData.Rotation.x, currentFaceData.Rotation.z);
        }
        else if (currentDeviceOrientation == DeviceOrientation.LandscapeLeft)
        {
            currentFaceData.tempTranslation = new Vector3(currentFaceData.Translation.y, -currentFaceData.Translation.x, currentFaceData.Translation.z);
            currentFaceData.tempRotation = new Vector3(currentFaceData.Rotation.y, currentFaceData.Rotation.x, currentFaceData.Rotation.z);
        }
        else if (currentDeviceOrientation == DeviceOrientation.PortraitUpsideDown)
        {
            currentFaceData.tempTranslation = new Vector3(-currentFaceData.Translation.x, -currentFaceData.Translation.y, currentFaceData.Translation.z);
            currentFaceData.tempRotation = new Vector3(-currentFaceData.Rotation.x, -currentFaceData.Rotation.y, currentFaceData.Rotation.z);
        }
        else if (currentDeviceOrientation == DeviceOrientation.Portrait)
        {
            currentFaceData.tempTranslation = currentFaceData.Translation;
            currentFaceData.tempRotation = currentFaceData.Rotation;
        }
        for (int i = 0; i < ControllableObjects.Length; i++)
        {
            currentFaceData.tempControllableObjects[i].transform.position = Vector3.zero + currentFaceData.tempTranslation;
            currentFaceData.tempControllableObjects[i].transform.rotation = Quaternion.Euler(new Vector3(0f,0f,(float)_deviceOrientation) + currentFaceData.tempRotation);
        }
        transform.position = currentFaceData.tempTranslation;
        transform.rotation = Quaternion.Euler(currentFaceData.tempRotation);
    }

    /// <summary>
    /// Only ShowOnceAnimation gets its own branch in OnRenderObject; the other values share the
    /// edge-triggered path.
    /// </summary>
    public enum TriggerType
    {
        ShowOnceAnimation
        , AnimationWithStartAndEnd
        , ChangeToNextLens
    }

    public enum ActionStartAndEndType
    {
        MouthOpenAndClose
    }

    public enum ActionType
    {
        MouthOpen,
        Eyebrow,
        Blinking,
        Nod,
        Raiseeing,
        Happiness,
        Anger,
        Surprise
    }

    /// <summary>
    /// Only ShowAfterAction and HideAfterAction are switched per frame; None also blocks the mask
    /// in Start.
    /// </summary>
    public enum FaceMaskType
    {
        None,
        Always,
        ShowAfterAction,
        HideAfterAction
    }
}
