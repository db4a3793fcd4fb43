/*
 * Renders a scene with two assembled characters, either as numbered PNG frames for a folder native
 * supplies or through a DoubleMovieGenerator made from a prefab. For a GIF,
 * MargeDoubleGifFromNative starts myRecordGIF, which builds or reuses the double character and
 * waits for AssembleDoubleCharacter to call CreateOtherCharatorEnd. myRecordGIFGoOn then loads
 * both scenario bundles and starts frame-by-frame playback. MySaveCurrentFrame saves each frame
 * and, after the last, tears down and reports the folder. mGifIsGeneratoring and mBRenderMP4Now
 * mark a running job, and StopRecordingDouble is the shared reset.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using Utils;
using UnityEngine;
using Jalnetro.Characters;
using Jalnetro.Resources;
using LitJson;
namespace Jalnetro.GIF
{
    /// <summary>
    /// GIF generator for two characters.
    /// The recorded frames are saved as PNG files
    /// in the folder given by the native side.
    /// </summary>
    public class DoubleGifGenerator  : MonoSingleton<GifGenerator>, ISceneLoadEventHandler
    {
        #region Constants

        /// <summary>
        /// The frame rate.
        /// (frame per second)
        /// </summary>
        const int FRAME_RATE = 15;

        /// <summary>
        /// Texture width of generated GIF.
        /// </summary>
        const int TEXTURE_WIDTH = 450;

        /// <summary>
        /// Texture height of generated GIF.
        /// </summary>
        const int TEXTURE_HEIGHT = 450;

        const float OFFSET_UNIT = 10.0f;

        /// <summary>
        /// Depth the left scenario is moved to before recording starts (z = -100).
        /// </summary>
        const float Z_OSSFET = -100f;


        const string KEY_TASK_FINISHED = "GIF_TASK_FINISHED";

        #endregion

        [Serializable]
        public class GifManifest
        {
            public string[] folders;
            public string[] generatedFolders;
        }

        #region Memeber Variables
        private int mLastModifiedStamp = 0;
        private int mFrameCount = 0;
        private string mGifRootPath;
        private string mCurrentGifPath;

        private List<string> mRecordedGIF = new List<string>();
        private Queue<string> mRecordQueue = new Queue<string>();
        private Queue<GifData> myGifReordQueue = new Queue<GifData>(); 
        private bool mLoadSceneReady = false;

        private GifScenario[] _gifScenarios;
        /// <summary>
        /// mRecordingScenario is the left (self) scenario whose camera is recorded;
        /// otherRecordinGifScenario is the right one, which only drives the other character's
        /// playback.
        /// </summary>
        private GifScenario mRecordingScenario;
        private GifScenario otherRecordinGifScenario;

        private string[] mAssetIDs;

        private JsonData gifitJsonData;

        private string currGifName;
        private string selfGifName;
        private string otherGifName;

        /// <summary>
        /// Frame folder read from native in GetBundlePath; each run writes 0.png, 1.png and so on
        /// into it.
        /// </summary>
        private string currSaveGifFolder;

        private AssetBundle currgifBundle;
        public GameObject doubleCharacterPre;
        /// <summary>
        /// Kept between runs and rebuilt only when the request changes, a Singleton flag asks for
        /// it, or checkAndClearData runs.
        /// </summary>
        private GameObject doubleCharater;
        private AssembleDoubleCharacter mAssembleDoubleCharacter;

        /// <summary>
        /// Each bundle stays non-null while its scene object lives; StopRecordingDouble and the
        /// last frame release them.
        /// </summary>
        private AssetBundle selfBundle;
        private AssetBundle otherBundle;

        private GameObject selfGo;
        private GameObject otherGo;

        /// <summary>
        /// These start at the constants but are overwritten from native on every GetBundlePath
        /// call, so they hold the last request's settings.
        /// </summary>
        int frame_rate = FRAME_RATE;
        int texture_width = TEXTURE_WIDTH;
        int texture_height = TEXTURE_HEIGHT;

        /// <summary>
        /// Set from the busy check in MargeDoubleGifFromNative until the last frame or any failure
        /// path clears it.
        /// </summary>
        bool			mGifIsGeneratoring;
        /// <summary>
        /// The previous request's dictionary and JSON; bNeedDeleteUser is true when a new request
        /// differs from them and the double character must be rebuilt.
        /// </summary>
        Dictionary<string, string> mCharaterDictionary;
		string			mStrCharaterOtherJson;
        bool            bNeedDeleteUser;
        /// <summary>
        /// Character components whose animation players drive recording; they are stopped on reset
        /// and destroyed by checkAndClearData.
        /// </summary>
        Character mSelfCharacter;
        Character mOtherCharacter;


        #endregion



        #region Public Variables

        /// <summary>
        /// The single-character generator: a double GIF request is refused while it renders, and
        /// its data is cleared before each double run.
        /// </summary>
        public GifGenerator mGifGenerator;


        /// <summary>
        /// The record camera.
        /// </summary>
        public GameObject nativeCamera;
        /// <summary>
        /// Like nativeCamera, this is switched off at the start of every double GIF request and is
        /// not switched back on in this class.
        /// </summary>
        public GameObject replayCam;

        #endregion
        //----------------以下为mp4渲染相关--------------------
        #region MP4 Variables
        bool mBRenderMP4Now = false;                                  //是否已经渲染mp4
        public GameObject mMP4MakerPrefab;                            // movie 渲染预设
        GameObject mMp4Maker;                                           // 渲染MP4生成对象
        #endregion

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        protected override void Awake()
        {
        }
        private void Update()
        {
            if (Input.GetKeyUp(KeyCode.P))
            {
                currGifName = "blabla_001";
                MargeDoubleGifFromNative("");
            }
        }

        void Start()
        {
            mGifIsGeneratoring = false;
        }

        public void StopMP4RecordingDouble()
        {
            // Stops and destroys a running movie maker, so that a later request sees no render in
            // progress.
            if (mBRenderMP4Now)
            {
                if (mMp4Maker != null)
                {
                    DoubleMovieGenerator movieGenerator = mMp4Maker.GetComponentInChildren<DoubleMovieGenerator>();
                    movieGenerator.StopMP4Recording();
                    Destroy(mMp4Maker);
                    mMp4Maker = null;
                }
                mBRenderMP4Now = false;
            }
            // Runs even when no movie render is active, so every StopRecordingDouble also discards
            // Singleton's mDoubleCharator.
            if (Singleton.GetInstance().mDoubleCharator)
            {
                Destroy(Singleton.GetInstance().mDoubleCharator);
                Singleton.GetInstance().mDoubleCharator = null;
            }
        }

        /// <summary>
        /// Stop the recording process.
        /// </summary>
        public void StopRecordingDouble()
        {
            // The movie job and coroutines stop first, so a pending step such as myRecordGIFGoOn
            // cannot resume against the objects removed below.
            StopMP4RecordingDouble();
            Help.DebugLog("Stop recording...");
            mGifIsGeneratoring = false;
            StopAllCoroutines();

            if (mSelfCharacter)
            {
                // Unity null checks: a character that is missing or destroyed is skipped.
                mSelfCharacter.animationPlayer.StopPlayingFrameByFrame();
            }
            if (mOtherCharacter)
            {
                mOtherCharacter.animationPlayer.StopPlayingFrameByFrame();
            }
            // selfGo marks a live self scene; a request that failed before creating it leaves
            // selfBundle set.
            if (selfGo != null)
            {
                // Transforms are reset and the double character is detached before selfGo is
                // destroyed. Otherwise, as its child, it would be destroyed too and could not be
                // reused.
                selfGo.transform.localScale = new Vector3(1f, 1f, 1f);
                selfGo.transform.localEulerAngles = new Vector3(0, 0, 0);
                selfGo.transform.localPosition = new Vector3(0f, 0f, 0f);
                doubleCharater.transform.parent = null;
                selfGo.transform.parent = null;
                selfGo.SetActive(false);
                doubleCharater.transform.localScale = new Vector3(1f, 1f, 1f);
                doubleCharater.transform.localEulerAngles = new Vector3(0, 0, 0);
                doubleCharater.transform.localPosition = new Vector3(0f, 0f, 0f);
                doubleCharater.SetActive(false);
                Destroy(selfGo);
                selfGo = null;

                // The player bundle list is cleared once per released bundle; the same call
                // repeats for the other bundle below.
                Help.clearPlayerBundleListSource();
                selfBundle = null;
            }
            // otherGo can exist even when selfGo was never created, for example after a failed
            // self load, so it is released on its own bundle check.
            if (otherBundle != null)
            {
                Destroy(otherGo);
                otherGo = null;
                Help.clearPlayerBundleListSource();
                otherBundle = null;
            }
            Help.DebugLog("Stop recording2...");
        }

        /// <summary>
        /// Determines whether this instance is ready.
        /// </summary>
        /// <returns><c>true</c> if this instance is ready; otherwise, <c>false</c>.</returns>
        public bool IsReady()
        {
            return mLoadSceneReady;
        }

        /// <summary>
        /// True while a double GIF or a double 1:1 render of this generator runs.
        /// </summary>
        public bool IsRendering()
        {
            return mGifIsGeneratoring || mBRenderMP4Now;
        }

        /// <summary>
        /// Raises the pre load scene event.
        /// </summary>
        /// <param name="sceneName">Scene name.</param>
        public void OnPreLoadScene(string sceneName)
        {
            // Marks the generator ready and drops any running job before a scene loads.
            mLoadSceneReady = true;
            StopRecordingDouble();
        }

        /// <summary>
        /// Raises the post load scene event.
        /// </summary>
        /// <param name="sceneName">Scene name.</param>
        public void OnPostLoadScene(string sceneName)
        {
        }
        //生成mp4调用
        public void MargeDouble1_1GIFFromNative(string otherJson)
		{
            Help.DebugLog("--hello--- MargeDouble1_1MP4FromNative : " + otherJson);
            // A running GIF or movie job of this generator refuses the request; the single
            // generator is not checked on this path.
            if (IsRendering())
            {
                HomeNative._margeGifFromNativeError("MargeDouble1_1MP4FromNative MP4 Rending now ..");
                return;
            }

            // This must run before the flag is raised, because StopRecordingDouble resets
            // mBRenderMP4Now.
            StopRecordingDouble();
            mBRenderMP4Now = true;
            // start generate mp4
            mMp4Maker = Instantiate(mMP4MakerPrefab);
            DoubleMovieGenerator movieGenerator = mMp4Maker.GetComponentInChildren<DoubleMovieGenerator>();
            if (movieGenerator != null)
            {
                // MP4RenderEnd is the completion callback, and the flag stays set until it runs.
                movieGenerator.MargeDouble1_1GIFFromNative(otherJson, MP4RenderEnd);
                Debug.LogError("MargeDouble1_1MP4FromNative == start 2");
            }
            else
            {
                // Without the component, the maker is destroyed and the flag cleared, so a later
                // request can proceed.
                HomeNative._margeGifFromNativeError("MargeDouble1_1MP4FromNative MovieGenerator is null ..");
                mBRenderMP4Now = false;
                Destroy(mMp4Maker);
                mMp4Maker = null;
                return;
            }
        }
        private void MP4RenderEnd(string result)
        {
            Debug.LogError("MP4RenderEnd == " + result);
            mBRenderMP4Now = false;
            // The result string is passed to native as given, then the maker is dropped.
            HomeNative._unityReloadData(result);
            Destroy(mMp4Maker);
            mMp4Maker = null;
        }
		public void MargeDoubleGifFromNative(string otherJsonPath)
		{
			// The checked result is used only for logging and for comparison with the previous
			// request; the coroutine receives the raw path.
			string tOtherCharacterfile = Help.JsonCheck(otherJsonPath);

            string gifBundle = HomeNative._getCurrentGifBundlePath();
            // Acknowledged with the current bundle path before the busy check, so refused requests
            // are acknowledged too.
            HomeNative._margeDoubleGifFromNativeReceived(gifBundle);

            // Every refusal or failure reports an error and also calls _unityReloadData with an
            // empty string, which signals no result. A request is refused while this generator or
            // the single one renders, as it would clear their data.
            if ( IsRendering() || mGifGenerator.IsRendering() )
			{
				HomeNative._margeGifFromNativeError ("MargeDoubleGifFromNative is busy now");
				HomeNative._unityReloadData(string.Empty);
				return;
			}
			
            //清除缓存等数据
            mGifGenerator.checkAndClearData();

            //关闭相机
            nativeCamera.SetActive(false);
            replayCam.SetActive(false);

            // This must come before the flag is set, because StopRecordingDouble clears
            // mGifIsGeneratoring.
            StopRecordingDouble();
			mGifIsGeneratoring = true;

            Help.DebugLog("DoubleGifGenerator:---------Start to record gifs..." + tOtherCharacterfile);
			Dictionary<string,string> tCharaterDictionary = new Dictionary<string, string> ();
			// The dictionary is filled in place; an empty result means there is nothing to
			// assemble and ends the request.
			Help.JsonToDictionary (tCharaterDictionary);
			if (tCharaterDictionary.Count == 0) {
				mGifIsGeneratoring = false;
				HomeNative._margeGifFromNativeError ("MargeDoubleGifFromNative gif 人物组装无资源");
				HomeNative._unityReloadData(string.Empty);
				Help.DebugLog ("gif人物组装无资源");
				return;
			}

            //-------------------------------
            if (null == mCharaterDictionary || null == mStrCharaterOtherJson)
            {
                // No cached request yet, so the characters are rebuilt and this request becomes
                // the cache.
                bNeedDeleteUser = true;
                mCharaterDictionary = tCharaterDictionary;
                mStrCharaterOtherJson = tOtherCharacterfile;
            }
            else if (mCharaterDictionary.OrderBy(kvp => kvp.Key).SequenceEqual(tCharaterDictionary.OrderBy(kvp => kvp.Key))
           && tOtherCharacterfile.Equals(mStrCharaterOtherJson))
            {
                // Both dictionaries are sorted by key and compared pair by pair, so insertion
                // order is ignored: {a:1,b:2} equals {b:2,a:1} but not {a:1,b:3}.
                Help.DebugLog("compare is Euqal");
                bNeedDeleteUser = false;
            }
            else
            {
                // A changed request rebuilds the characters and replaces the cache.
                bNeedDeleteUser = true;
                mCharaterDictionary = tCharaterDictionary;
                mStrCharaterOtherJson = tOtherCharacterfile;
            }
            //-------------------------------

            StartCoroutine(myRecordGIF(otherJsonPath));
        }
        /// <summary>
        /// Rebuilds the double character when the request changed or Singleton asks for it, and
        /// otherwise reuses it. It then hands the raw other-character path to
        /// AssembleDoubleCharacter, which continues through CreateOtherCharatorEnd.
        /// </summary>
        System.Collections.IEnumerator myRecordGIF(string otherJsonPath)
        {
            Help.DebugLog("DoubleGifGenerator:json==" + otherJsonPath);
            float _fTime = 0;

            if (bNeedDeleteUser || Singleton.GetInstance().bNeedReCreateDoubleUserForSticker)
            {
                Singleton.GetInstance().bNeedReCreateDoubleUserForSticker = false;
                if (doubleCharater)
                {
                    Destroy(doubleCharater);
                    doubleCharater = null;
                }
                Help.clearAllBundleListSource();
                // Destroy takes effect at the end of the frame, so the wait below lets the old
                // object go before a new one is made.
                AssetBundle.UnloadAllAssetBundles(true);

                //需要重新创建
                Singleton.GetInstance().bNeedReCreateUserForSticker = true;
                _fTime = 0.25f;
                yield return new WaitForSeconds(_fTime);
            }

            Help.DebugLog("DoubleGifGenerator:PlayerPrefs.HasKey-----");
            // Unity null check: a destroyed or never-made object is instantiated anew with a 0.1 s
            // wait, while a kept one is just reactivated.
            if (!doubleCharater)
            {
                Help.DebugLog("DoubleGifGenerator:PlayerPrefs.HasKey啦啦啦啦啦啦");
                doubleCharater = Instantiate(doubleCharacterPre);
                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                Help.DebugLog("DoubleGifGenerator:PlayerPrefs.HasKey是生生世世");
                doubleCharater.SetActive(true);
            }
            Help.DebugLog("DoubleGifGenerator:PlayerPrefs.HasKey啊啊啊啊啊啊");
            mAssembleDoubleCharacter = doubleCharater.GetComponent<AssembleDoubleCharacter>();
            // Assembly continues elsewhere; this coroutine ends here and CreateOtherCharatorEnd
            // resumes the job.
            mAssembleDoubleCharacter.initOtherCharacter(otherJsonPath, CreateOtherCharatorEnd);
            Help.DebugLog("DoubleGifGenerator:PlayerPrefs.HasKey呜呜呜呜呜呜呜");
        }

        void CreateOtherCharatorEnd()
        {
            Help.DebugLog("CreateOtherCharatorEnd === ");
            StartCoroutine(myRecordGIFGoOn());
        }

        IEnumerator myRecordGIFGoOn()
        {
            // Waits 0.3 s after assembly before reading the assembled characters.
            yield return new WaitForSeconds(0.3f);
            if (doubleCharater)
            {

                Help.DebugLog("myRecordGIFGoOn === 1");

                // Each assembled character is the first child of its slot: the left one carries
                // InitAssembleCharacter, the right one OtherInitAssembleCharacter.
                InitAssembleCharacter L_Character = mAssembleDoubleCharacter.L_Character.GetChild(0).gameObject.GetComponent<InitAssembleCharacter>();
                OtherInitAssembleCharacter R_Character = mAssembleDoubleCharacter.R_Character.GetChild(0).gameObject.GetComponent<OtherInitAssembleCharacter>();

                String selfSex = L_Character.MysSex.ToString();
                String otherSex = R_Character.MysSex.ToString();

                string gifBundle = HomeNative._getCurrentGifBundlePath();
                string[] components = gifBundle.Split('/');
                // The last path component names the GIF: "gifs/wave" gives "wave", while a
                // trailing slash, as in "gifs/wave/", leaves it empty.
                currGifName = components[components.Length - 1];
                Help.DebugLog("myRecordGIFGoOn === 2");
                selfGifName = "l_" + selfSex + "_" + currGifName;
                otherGifName = "r_" + otherSex + "_" + currGifName;
                // GetBundlePath also reloads the save folder, frame rate and frame size from
                // native, so these calls must come before cameraRecorder.Init and
                // PlayFrameByFrame.
                string selfGifPath = GetBundlePath(selfGifName);
                string otherGifPath = GetBundlePath(otherGifName);

                selfBundle = Help.getPlayerBundle(selfGifName, selfGifPath);
                otherBundle = Help.getPlayerBundle(otherGifName, otherGifPath);
                // If either bundle is missing, the job ends with an error and an empty reload
                // result before any object is created.
                if (selfBundle == null || otherBundle == null)
                {
                    Help.DebugLog("我的资源是空的");
                    Help.clearPlayerBundleListSource();
                    mGifIsGeneratoring = false;
                    HomeNative._margeGifFromNativeError("MargeDoubleGifFromNative 我的资源是空的");
                    HomeNative._unityReloadData(string.Empty);
                    yield break;
                }
                UnityEngine.Object selfObj = selfBundle.LoadAsset(selfGifName);
                UnityEngine.Object otherObj = otherBundle.LoadAsset(otherGifName);
                Help.DebugLog("DoubleGifGenerator   selfObj==" + selfObj);
                Help.DebugLog("DoubleGifGenerator  0000000000");
                // A failed load leaves the object null instead of throwing, so the check below
                // covers both the load and the instantiate step.
                selfGo = selfObj != null ? GameObject.Instantiate(selfObj) as GameObject : null;
                Help.DebugLog("DoubleGifGenerator  1111111111");
                otherGo = otherObj != null ? GameObject.Instantiate(otherObj) as GameObject : null;
                Help.DebugLog("DoubleGifGenerator 22222");
                if (otherGo != null)
                {
                    // The right scene stays inactive; its scenario only feeds the right
                    // character's playback.
                    otherGo.SetActive(false);
                }
                if (selfGo == null || otherGo == null)
                {
                    Help.DebugLog("DoubleGifGenerator-------object==null");
                    mGifIsGeneratoring = false;
                    HomeNative._margeGifFromNativeError("MargeDoubleGifFromNative selfGo==null||otherGo==null");
                    HomeNative._unityReloadData(string.Empty);
                    yield break;
                }
                Help.DebugLog("DoubleGifGenerator------InstantiateGO==" + selfGo);
                mRecordingScenario = selfGo.GetComponent<GifScenario>();
                otherRecordinGifScenario = otherGo.GetComponent<GifScenario>();
                Help.DebugLog("myRecordGIF == 1 " + selfGo);
                Help.DebugLog("myRecordGIF == mRecordingScenario.recordCamera ==" + mRecordingScenario.recordCamera);
                // Only the left scenario needs a record camera, since frames are captured from it
                // alone.
                if (mRecordingScenario == null || otherRecordinGifScenario == null || mRecordingScenario.recordCamera == null)
                {
                    Debug.LogError("DoubleGifGenerator----------Get scenario failed, asset ID : ");
                    mGifIsGeneratoring = false;
                    HomeNative._margeGifFromNativeError("MargeDoubleGifFromNative mRecordingScenario == null||otherRecordinGifScenario ==null||mRecordingScenario.recordCamera == null");
                    HomeNative._unityReloadData(string.Empty);
                    yield break;
                }
                CameraRecorder cameraRecorder = mRecordingScenario.recordCamera.GetComponent<CameraRecorder>();

                if (cameraRecorder == null)
                {
                    Debug.LogError("DoubleGifGenerator---------Camera recorder is missing! Scenario : " + mRecordingScenario.name);
                    mGifIsGeneratoring = false;
                    HomeNative._margeGifFromNativeError("MargeDoubleGifFromNative cameraRecorder == null");
                    HomeNative._unityReloadData(string.Empty);
                    yield break;
                }
                Help.DebugLog("myRecordGIF == 2 " + selfGo);
                mFrameCount = 0;

                mRecordingScenario.transform.position = new Vector3(0f, 0f, Z_OSSFET);


                // Uses the width and height just read from native in GetBundlePath.
                cameraRecorder.Init(texture_width, texture_height);

                doubleCharater.gameObject.SetActive(true);
                mSelfCharacter = L_Character.gameObject.GetComponent<Character>();
                mOtherCharacter = R_Character.gameObject.GetComponent<Character>();
                Help.DebugLog("myRecordGIF == 3 " + selfGo);

                // Only the left player gets MySaveCurrentFrame, so frames are saved on its
                // schedule; both players get the same frame_rate.
                mSelfCharacter.animationPlayer.PlayFrameByFrame(mRecordingScenario, MySaveCurrentFrame, frame_rate);
                Help.DebugLog("myRecordGIF == 4 " + selfGo);
                mOtherCharacter.animationPlayer.PlayFrameByFrame(otherRecordinGifScenario, null, frame_rate);
                Help.DebugLog("myRecordGIF == 5 " + selfGo);
                // Parented with worldPositionStays false, so the double character keeps its local
                // transform inside the self scene.
                doubleCharater.transform.SetParent(selfGo.transform, false);
            }
            else
            {

                // Reached if doubleCharater is gone by the time assembly ends.
                mGifIsGeneratoring = false;
                HomeNative._margeGifFromNativeError("MargeDoubleGifFromNative doubleCharater==null");
                HomeNative._unityReloadData(string.Empty);
            }
        }

        /// <summary>
        /// Frame callback from the left player: it writes the recorder's PNG and, after the last
        /// frame, dismantles both scenes and reports the folder.
        /// </summary>
        void MySaveCurrentFrame(bool hasNextFrame)
        {
            // Restores the double character into the self scene if it was deactivated between
            // frames.
            if (!doubleCharater.gameObject.activeSelf)
            {
                doubleCharater.gameObject.SetActive(true);
                doubleCharater.transform.SetParent(selfGo.transform, false);
            }

            Help.DebugLog("DoubleGifGenerator---------hasNextFrame : " + hasNextFrame);
            CameraRecorder cameraRecorder = mRecordingScenario.recordCamera.GetComponent<CameraRecorder>();

            byte[] bytes = cameraRecorder.GetEncodedPNG();
            // Frame files are numbered from 0: with folder "out", the third frame is written to
            // "out/2.png".
            string path = currSaveGifFolder + "/" + mFrameCount.ToString() + ".png";
            Help.DebugLog("DoubleGifGenerator---------MySaveCurrentFrame : " + path);
            FileUtility.WriteBytes(path, bytes);
            mFrameCount++;

            if (!hasNextFrame)
            {
                // Detached first, so the reused double character is not destroyed along with the
                // scenarios.
                doubleCharater.transform.SetParent(null, false);
                doubleCharater.gameObject.SetActive(false);
                GameObject.Destroy(mRecordingScenario.gameObject);
                GameObject.Destroy(otherRecordinGifScenario.gameObject);
                if (selfBundle != null)
                {
                    selfGo.transform.localScale = new Vector3(1f, 1f, 1f);
                    selfGo.transform.localEulerAngles = new Vector3(0, 0, 0);
                    selfGo.transform.localPosition = new Vector3(0f, 0f, 0f);
                    doubleCharater.transform.parent = null;
                    selfGo.transform.parent = null;
                    selfGo.SetActive(false);
                    doubleCharater.transform.localScale = new Vector3(1f, 1f, 1f);
                    doubleCharater.transform.localEulerAngles = new Vector3(0, 0, 0);
                    doubleCharater.transform.localPosition = new Vector3(0f, 0f, 0f);
                    doubleCharater.SetActive(false);
                    Destroy(selfGo);
                    selfGo = null;

                    Help.clearPlayerBundleListSource();
                    selfBundle = null;
                }
                if (otherBundle != null)
                {
                    Destroy(otherGo);
                    otherGo = null;
                    Help.clearPlayerBundleListSource();
                    otherBundle = null;
                }
                Help.DebugLog("DoubleGifGenerator-----回传native GIF保存路径");
                // The folder path, not an empty string, tells native the frames are complete.
                HomeNative._unityReloadData(currSaveGifFolder);
                mGifIsGeneratoring = false;
            }
        }

        /// <summary>
        /// Returns the bundle path plus the name: "gifs/wave" and "l_x_wave" give
        /// "gifs/wave/l_x_wave". As a side effect it reloads the save folder, frame rate and frame
        /// size from native.
        /// </summary>
        string GetBundlePath(string gifBundleName)
        {
            string filePath = HomeNative._getCurrentGifBundlePath() + "/" + gifBundleName;
            currSaveGifFolder = HomeNative._getCurrentRenderGifSaveFolder();

            frame_rate = Convert.ToInt32(HomeNative._getCurrentGifFrameRate());
            texture_width = Convert.ToInt32(HomeNative._getCurrentGifFrameWidth());
            texture_height = Convert.ToInt32(HomeNative._getCurrentGifFrameHeight());
            Help.DebugLog("gifBundleName  PTATH===" + filePath);
            return filePath;
        }

        /// <summary>
        /// Full reset: stops any job, then, if a double character exists, destroys both characters
        /// and the double character, unloads all bundles and sets Singleton's
        /// bNeedReCreateUserForSticker. The next GIF request then instantiates a fresh double
        /// character.
        /// </summary>
        public void checkAndClearData()
        {
            StopRecordingDouble();
            if (doubleCharater)
            {
                if (mSelfCharacter)
                {
                    Destroy(mSelfCharacter.gameObject);
                    mSelfCharacter = null;
                }
                if (mOtherCharacter)
                {
                    Destroy(mOtherCharacter.gameObject);
                    mOtherCharacter = null;
                }
                Destroy(doubleCharater);
                doubleCharater = null;
                Help.clearAllBundleListSource();
                AssetBundle.UnloadAllAssetBundles(true);

                //需要重新创建
                Singleton.GetInstance().bNeedReCreateUserForSticker = true;
            }



        }

    }
}
