using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalnetro.Characters;
using Jalnetro.Resources;
using LitJson;
using NatCorderU.Core;
using NatCorderU.Core.Recorders;
using NatCorderU.Core.Timing;
using UnityEngine;
using UnityEngine.UI;

#if UNITY_ANDROID
using UnityEngine.Android;
#endif

namespace Jalnetro.GIF
{
    public class DoubleMovieGenerator : MonoBehaviour
    {
        [Serializable]
        public class GifManifest {
            public string[] folders;
            public string[] generatedFolders;
        }

        private const int FRAME_RATE = 15;
        private const int TEXTURE_WIDTH = 450;
        private const int TEXTURE_HEIGHT = 450;
        private const float OFFSET_UNIT = 10f;
        private const float Z_OSSFET = -100f;
        private const string KEY_TASK_FINISHED = "GIF_TASK_FINISHED";

        private List<string> mRecordedGIF = new List<string>();
        private Queue<string> mRecordQueue = new Queue<string>();
        private Queue<GifData> myGifReordQueue = new Queue<GifData>();
        private int mLastModifiedStamp;
        private int mFrameCount;
        private bool mIsRecording = false;
        private string mGifRootPath;
        private string mCurrentGifPath;

        private bool mLoadSceneReady = false;
        private GifScenario[] _gifScenarios;
        private GifScenario mRecordingScenario;
        private GifScenario otherRecordinGifScenario;

        private string[] mAssetIDs;

        private int frame_rate = FRAME_RATE;
        private int texture_width = TEXTURE_WIDTH;
        private int texture_height = TEXTURE_HEIGHT;

        private JsonData gifitJsonData;
        private string currGifName;
        private string selfGifName;
        private string otherGifName;
        private string currSaveGifFolder;
        private AssetBundle currgifBundle;

        public GameObject doubleCharacterPre;
        private GameObject doubleCharater;
        private AssetBundle selfBundle;
        private AssetBundle otherBundle;
        private GameObject selfGo;
        private GameObject otherGo;


        private Dictionary<string, string> mCharaterDictionary;
        private string mStrCharaterOtherJson;
        private bool bNeedDeleteUser=false;
        private Character mSelfCharacter;
        private Character mOtherCharacter;

        private AssembleDoubleCharacter assembleDoubleCharacter;

        void Update()
        {

            if (Input.GetKeyUp(KeyCode.A))
            {
                currGifName = "scene_double_blabla_001";
                MargeDouble16_9FromNative(string.Empty, null);
            }

            if (Input.GetKeyUp(KeyCode.C))
            {
                currGifName = "scene_double_blabla_001";
                MargeDouble1_1FromNative(string.Empty, null);
            }
        }

        private bool mBMakeMP4Now = false;

        public void StopRecording()
        {
            Help.DebugLog("Stop recording...");
            mIsRecording = false;
            mBMakeMP4Now = false;
            if (mSelfCharacter != null)
            {
                mSelfCharacter.animationPlayer.StopPlayingFrameByFrame();
                Destroy(mSelfCharacter.gameObject);
                mSelfCharacter = null;
            }
            if (mOtherCharacter != null)
            {
                mOtherCharacter.animationPlayer.StopPlayingFrameByFrame();
                Destroy(mOtherCharacter.gameObject);
                mOtherCharacter = null;
            }
            ClearDoubleCharater();
            if (otherGo)
            {
                Destroy(otherGo);
                otherGo = null;
                Help.clearPlayerBundleListSource();
                otherBundle = null;
            }
            if (selfGo)
            {
                Destroy(selfGo);
                selfGo = null;
                Help.clearPlayerBundleListSource();
                selfBundle = null;
            }
            StopAllCoroutines();
            Help.DebugLog("Stop recording2...");
        }

        public void MargeDouble1_1GIFFromNative(string otherJson, Action<string> result) {
            mBAskForGIF = true;
            MargeDouble1_1FromNative(otherJson, result);
            mBAskForGIF = false;
        }

        public void MargeDouble1_1FromNative(string otherJson,Action<string> result) {
            if (result != null && !mBMakeMP4Now)
            {
                mRenderMP4Result = result;
            }

            string gifBundlePath = HomeNative._getCurrentGifBundlePath();
            HomeNative._margeDoubleGifFromNativeReceived(gifBundlePath);

            if (mBMakeMP4Now)
            {
                HomeNative._margeGifFromNativeError("MargeDouble1_1FromNative gif rending now..");
                if (result != null)
                {
                    result(string.Empty);
                }
                return;
            }
            StopMP4Recording();
            mBMakeMP4Now = true;
            mBUseForGIF = mBAskForGIF;
            mRender16_9Now = false;

            mObject16_9.SetActive(false);
            mObject1_1.SetActive(true);

            if (mBUseForGIF)
            {
                mRenderWidth = 720;
                mRenderHeight = 720;
                mRecordWidth = 360;
                mRecordHeight = 360;
            }
            else
            {
                mRenderWidth = 720;
                mRenderHeight = 720;
                mRecordWidth = 720;
                mRecordHeight = 720;
            }

            Help.DebugLog("MargeDouble1_1FromNative:---------Start to record gifs..." + otherJson);
            StartCoroutine(myRecordGIF(otherJson));
        }

        public void MargeDouble16_9FromNative(string otherJson,Action<string> result)
        {
            if (result != null && !mBMakeMP4Now)
            {
                mRenderMP4Result = result;
            }

            string gifBundlePath = HomeNative._getCurrentGifBundlePath();
            HomeNative._margeDoubleGifFromNativeReceived(gifBundlePath);

            if (mBMakeMP4Now)
            {
                HomeNative._margeGifFromNativeError("MargeDouble16_9FromNative gif rending now..");
                if (result != null)
                {
                    result(string.Empty);
                }
                return;
            }

            StopMP4Recording();
            mBMakeMP4Now = true;
            mBUseForGIF = false;
            mRender16_9Now = true;

            mObject16_9.SetActive(true);
            mObject1_1.SetActive(false);

            mRenderWidth = 720;
            mRenderHeight = 1280;
            mRecordWidth = 720;
            mRecordHeight = 1280;

            Help.DebugLog("MargeDouble16_9FromNative:---------Start to record gifs..."+otherJson);
            StartCoroutine(myRecordGIF(otherJson));
        }

        private IEnumerator myRecordGIF(string otherJson)
        {
            Help.DebugLog("DoubleGifGenerator:json==" + otherJson);
            Dictionary<string, string> charaterDictionary = new Dictionary<string, string>();
            Help.JsonToDictionary(charaterDictionary);
            if (charaterDictionary.Count == 0)
            {
                mBMakeMP4Now = false;
                HomeNative._margeGifFromNativeError("MargeDouble16_9FromNative gif人物组装无资源");
                if (mRenderMP4Result != null)
                {
                    mRenderMP4Result(string.Empty);
                }
                Help.DebugLog("gif人物组装无资源");
                yield break;
            }

            if (mCharaterDictionary == null || mStrCharaterOtherJson == null )
            {
                bNeedDeleteUser=true;
                mCharaterDictionary = charaterDictionary;
                mStrCharaterOtherJson = otherJson;
            }
            else
            {
                var myCharatersOrderedByKey = charaterDictionary.OrderBy(kvp => kvp.Key);
                var cachedCharatersOrderedByKey = mCharaterDictionary.OrderBy(kvp => kvp.Key);
                if (myCharatersOrderedByKey.SequenceEqual(cachedCharatersOrderedByKey)&& otherJson.Equals(mStrCharaterOtherJson))
                {
                    Help.DebugLog("compare is Euqal");
                    bNeedDeleteUser=false;
                }
                else
                {
                    bNeedDeleteUser =true;
                    mCharaterDictionary = charaterDictionary;
                    mStrCharaterOtherJson = otherJson;
                }
            }

            float _fTime = 0.0f;
            if (bNeedDeleteUser || Singleton.GetInstance().bNeedReCreateDoubleUserForSticker)
            {
                Singleton.GetInstance().bNeedReCreateDoubleUserForSticker = false;
                if (doubleCharater)
                {
                    Destroy(doubleCharater);
                    doubleCharater = null;
                }
                Help.clearAllBundleListSource();
                AssetBundle.UnloadAllAssetBundles(true);
                Singleton.GetInstance().bNeedReCreateUserForSticker = true;
                _fTime = 0.25f;

                yield return new WaitForSeconds(_fTime);
            }

            Help.DebugLog("DoubleGifGenerator:PlayerPrefs.HasKey-----");
            if (doubleCharater == null) {
                Debug.LogError("DoubleGifGenerator:PlayerPrefs.HasKey啦啦啦啦啦啦");
                doubleCharater = Instantiate(doubleCharacterPre);
                doubleCharater.SetActive(true);
                assembleDoubleCharacter = doubleCharater.GetComponent<AssembleDoubleCharacter>();
                assembleDoubleCharacter.initOtherCharacter(otherJson, handerAssembleDoubleActionEnd);
            }
            else {
                Debug.LogError("DoubleGifGenerator:PlayerPrefs.HasKey是生生世世");
                doubleCharater.SetActive(true);

                yield return new WaitForSeconds(0.1f);
                handerAssembleDoubleActionEnd();
            }
            Singleton.GetInstance().mDoubleCharator = doubleCharater;
            yield return null;
        }


        #region 

        private void handerAssembleDoubleActionEnd() {
            Debug.LogError("两个人都组装完毕");
            InitAssembleCharacter _readyLeftAssembleCharacter = assembleDoubleCharacter.L_Character.GetChild(0).gameObject.GetComponent<InitAssembleCharacter>();
            OtherInitAssembleCharacter _readyRightAssembleCharacter = assembleDoubleCharacter.R_Character.GetChild(0).gameObject.GetComponent<OtherInitAssembleCharacter>();
            String selfSex = _readyLeftAssembleCharacter.MysSex.ToString();
            String otherSex = _readyRightAssembleCharacter.MysSex.ToString();
            string gifpath = HomeNative._getCurrentGifBundlePath();
            string[] allNextFolders = gifpath.Split('/');
            currGifName = allNextFolders[allNextFolders.Length - 1];
            selfGifName = "l_" + selfSex + "_" + currGifName;
            otherGifName = "r_" + otherSex + "_" + currGifName;

            string selfBundlePath = GetBundlePath(selfGifName);
            string otherBundlePath = GetBundlePath(otherGifName);
            Help.clearPlayerBundleListSource();
            selfBundle = Help.getPlayerBundle(selfGifName, selfBundlePath);
            otherBundle = Help.getPlayerBundle(otherGifName, otherBundlePath);
            if (selfBundle == null || otherBundle == null) {
                Help.DebugLog("我的资源是空的");
                mBMakeMP4Now = false;
                HomeNative._margeGifFromNativeError("MargeDoubleGifFromNative selfBundle==null||otherBundle==null");
                if (mRenderMP4Result != null)
                {
                    mRenderMP4Result(string.Empty);
                }
                return;
            }
            GameObject selfObj = selfBundle.LoadAsset(selfGifName) as GameObject;
            GameObject otherObj = otherBundle.LoadAsset(otherGifName) as GameObject;

            Help.DebugLog("DoubleGifGenerator   selfObj=="+selfObj);
            Help.DebugLog("DoubleGifGenerator  0000000000");

            selfGo = selfObj != null ? Instantiate(selfObj) : null;
            Help.DebugLog("DoubleGifGenerator  1111111111");
            otherGo = otherObj != null ? Instantiate(otherObj) : null;
            Help.DebugLog("DoubleGifGenerator 22222");
            if (otherGo != null)
            {
                otherGo.SetActive(false);
            }

            if (selfGo == null || otherGo == null)
            {
                Debug.LogError("DoubleGifGenerator-------object==null");

                Debug.LogError("我的资源是空的");
                mBMakeMP4Now = false;
                HomeNative._margeGifFromNativeError("MargeDoubleGifFromNative selfGo==null||otherGo==null");
                if (mRenderMP4Result != null)
                {
                    mRenderMP4Result(string.Empty);
                }
                return;
            }
            Help.DebugLog("DoubleGifGenerator------InstantiateGO==" + selfGo);
            doubleCharater.transform.SetParent(selfGo.transform, false);
            mRecordingScenario = selfGo.GetComponent<GifScenario>();
            otherRecordinGifScenario = otherGo.GetComponent<GifScenario>();

            if (mRecordingScenario == null || otherRecordinGifScenario == null)
            {
                Debug.LogError("DoubleGifGenerator----------Get scenario failed, asset ID : ");
                mIsRecording = false;
                mBMakeMP4Now = false;
                HomeNative._margeGifFromNativeError("MargeDoubleGifFromNative mRecordingScenario == null||otherRecordinGifScenario ==null");
                if (mRenderMP4Result != null)
                {
                    mRenderMP4Result(string.Empty);
                }
                return;
            }

            if(mRecordingScenario.recordCamera == null)
            {
                Debug.LogError("DoubleGifGenerator----------Get scenario failed, asset ID : ");
                mIsRecording = false;
                mBMakeMP4Now = false;
                HomeNative._margeGifFromNativeError("MargeDoubleGifFromNative mRecordingScenario.recordCamera == null");
                if (mRenderMP4Result != null)
                {
                    mRenderMP4Result(string.Empty);
                }
                return;
            }

            CameraRecorder _cameraRecorder = mRecordingScenario.recordCamera.GetComponent<CameraRecorder>();

            if (_cameraRecorder == null)
            {
                Debug.LogError("DoubleGifGenerator---------Camera recorder is missing! Scenario : " + mRecordingScenario.name);
                mIsRecording = false;
                Help.DebugLog("我的资源是空的");
                mBMakeMP4Now = false;
                HomeNative._margeGifFromNativeError("MargeDoubleGifFromNative cameraRecorder == null");
                if (mRenderMP4Result != null)
                {
                    mRenderMP4Result(string.Empty);
                }
                return;
            }

            mFrameCount = 0;

            mRecordingScenario.transform.position = new Vector3(0.0f, 0.0f, Z_OSSFET);
            doubleCharater.gameObject.SetActive(true);
            doubleCharater.transform.SetParent(mRecordingScenario.animations[0].parent, false);
            Character character = _readyLeftAssembleCharacter.gameObject.GetComponent<Character>();
            mSelfCharacter = character;
            Character otherCharacter = _readyRightAssembleCharacter.gameObject.GetComponent<Character>();
            mOtherCharacter = otherCharacter;

            SetCameraSizeAndShowMovie(selfGo);

            if (mBUseForGIF)
            {
                character.animationPlayer.PlayFrameByFrameFor15FPSOneTime(mRecordingScenario, RecordMP4End, frame_rate);
                otherCharacter.animationPlayer.PlayFrameByFrameFor15FPSOneTime(otherRecordinGifScenario, null, frame_rate);
            }
            else
            {
                character.animationPlayer.PlayFrameByFrameFor15FPS(mRecordingScenario, RecordMP4End, frame_rate);
                otherCharacter.animationPlayer.PlayFrameByFrameFor15FPS(otherRecordinGifScenario, null, frame_rate);
            }
        }

        private void SetCameraSizeAndShowMovie(GameObject go)
        {
            if (go)
            {
                int textureSizeW = 1024;
                int textureSizeH = 1024;
                if (mBUseForGIF)
                {

                    textureSizeW = 1024;
                    textureSizeH = 1024;
                }
                RenderTexture rtOrigin = new RenderTexture(textureSizeW, textureSizeH, 24);
                Camera camera = go.transform.GetComponentInChildren<Camera>();
                if (camera != null)
                {
                    camera.targetTexture = rtOrigin;
                    camera.backgroundColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                    if (mRender16_9Now)
                    {
                        movieImage16_9.texture = camera.targetTexture;
                    }
                    else
                    {
                        movieImage1_1.texture = camera.targetTexture;
                    }
                }
            }
        }

        #endregion
        #region  MP4


        public RawImage movieImage1_1;
        public RawImage movieImage16_9;

        public GameObject mObject16_9;
        public GameObject mObject1_1;

        private double mTimeStart;
        private bool mBUseForGIF;
        private bool mBAskForGIF;
        public Camera movieCamera;
        private bool mBStartRecordingVideoNow = false;

        private int mRenderWidth;
        private int mRenderHeight;
        private int mRecordWidth;
        private int mRecordHeight;
        private bool mRender16_9Now;

        private CameraRecorder mVideoRecorder;
        private IClock recordingClock;
        private static Action<string> mRenderMP4Result;

        // The player has finished the current frame.
        void RecordMP4End(bool hasNextFrame)
        {
            Help.DebugLog("--hello--- RecordMP4End : " + hasNextFrame);
            if (!mSelfCharacter.gameObject.activeSelf) {
                mSelfCharacter.gameObject.SetActive(true);
                mSelfCharacter.transform.SetParent(mRecordingScenario.animations[0].parent, false);
            }
            if (hasNextFrame && !mBStartRecordingVideoNow)
            {
                mBStartRecordingVideoNow = true;
                Singleton.GetInstance().mBGIFRenderNow = true;
                RenderTexture renderTexture = new RenderTexture(mRenderWidth, mRenderHeight, 24);
                movieCamera.targetTexture = renderTexture;
                if (!NatCorder.IsRecording)
                {
                    mTimeStart = getTimeMilliseconds();
                    VideoFormat videoFormat = new VideoFormat(mRecordWidth, mRecordHeight, FRAME_RATE, 5909759, 3);
                    AudioFormat audioFormat = AudioFormat.None;

                    Container _container = Container.MP4;
                    if (mBUseForGIF)
                    {
                        _container = Container.GIF;
                    }

                    recordingClock = new RealtimeClock();

                    NatCorder.StartRecording(_container, videoFormat, audioFormat, RecordEndAndFileSaved);
                    mVideoRecorder = CameraRecorder.Create(movieCamera, recordingClock);
                }
                else
                {
                    mBStartRecordingVideoNow = false;
                }
            }

            if (!hasNextFrame)
            {
                if (!mBStartRecordingVideoNow)
                {
                    HomeNative._margeGifFromNativeError("MargeDoubleMovie Render Error");
                    if (mRenderMP4Result != null)
                    {
                        mRenderMP4Result(string.Empty);
                    }
                }
                StopMP4Recording();
                if (mSelfCharacter != null)
                {
                    mSelfCharacter.transform.SetParent(null, false);
                    mSelfCharacter.gameObject.SetActive(false);
                }

                return;
            }
        }

        void RecordEndAndFileSaved(string path)
        {
            if (currSaveGifFolder.Contains(".gif") && mBUseForGIF)
            {

            }
            else if (!Directory.Exists(currSaveGifFolder))
            {
                Directory.CreateDirectory(currSaveGifFolder);
            }
            string savefile = currSaveGifFolder + "/share.mp4";
            if (mBUseForGIF)
            {
                if (currSaveGifFolder.Contains(".gif"))
                {
                    savefile = currSaveGifFolder;
                }
                else
                {
                    savefile = currSaveGifFolder + "/share.gif";
                }
            }

            File.Copy(path, savefile, true);
            Help.DebugLog("GifGenerator:-----回传native GIF保存路径");
            if (mRenderMP4Result != null)
            {
                mRenderMP4Result(savefile);
            }
            File.Delete(path);
        }

        string GetBundlePath(string gifBundleName)
        {
            string path = HomeNative._getCurrentGifBundlePath() + "/" + gifBundleName;

            currSaveGifFolder = HomeNative._getCurrentRenderGifSaveFolder();


            frame_rate = Convert.ToInt32(HomeNative._getCurrentGifFrameRate());
            texture_width = Convert.ToInt32(HomeNative._getCurrentGifFrameWidth());
            texture_height = Convert.ToInt32(HomeNative._getCurrentGifFrameHeight());

            Help.DebugLog("gifBundleName  PTATH===" + path);
            return path;
        }

        public void StopMP4Recording()
        {
            Help.DebugLog("Stop MP4 recording...");

            if (NatCorder.IsRecording)
            {
                mVideoRecorder.Dispose();
                NatCorder.StopRecording();
            }
            Destroy(movieCamera.targetTexture);
            mBMakeMP4Now = false;
            mBStartRecordingVideoNow = false;
            Singleton.GetInstance().mBGIFRenderNow = false;
            if (mSelfCharacter != null)
            {
                mSelfCharacter.animationPlayer.StopPlayingFrameByFrame();
                Destroy(mSelfCharacter.gameObject);
                mSelfCharacter = null;
            }
            if (mOtherCharacter != null)
            {
                mOtherCharacter.animationPlayer.StopPlayingFrameByFrame();
                Destroy(mOtherCharacter.gameObject);
                mOtherCharacter = null;
            }
            ClearDoubleCharater();
            if (otherGo)
            {
                Destroy(otherGo);
                otherGo = null;
            }
            if (selfGo)
            {
                Camera camera = selfGo.transform.GetComponentInChildren<Camera>();
                if (camera != null)
                {
                    Destroy(camera.targetTexture);
                }
                Destroy(selfGo);
                selfGo = null;
            }
            StopAllCoroutines();
        }

        void OnApplicationFocus(bool focus)
        {
            if (!focus)
            {
                // A render stopped before its recording started saves no file, so its caller is told here that it ended.
                bool bEndsUnanswered = mBMakeMP4Now && !mBStartRecordingVideoNow;
                StopMP4Recording();
                if (bEndsUnanswered && mRenderMP4Result != null)
                {
                    mRenderMP4Result(string.Empty);
                }
            }
        }

        #endregion

        #region 清理双人站位
        public void ClearDoubleCharater()
        {
            if (doubleCharater)
            {
                Destroy(doubleCharater);
                doubleCharater = null;
                Singleton.GetInstance().mDoubleCharator = doubleCharater;
                Help.clearAllBundleListSource();
                AssetBundle.UnloadAllAssetBundles(true);
                PlayerPrefs.SetInt(Help.CHARATER_IS_CHANGE,1);
            }
        }
        #endregion

        double getTimeMilliseconds()
        {
            double t = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
            return System.Math.Round(t);
        }


    }
}
