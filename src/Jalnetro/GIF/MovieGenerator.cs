/*
 * Renders a character animation scenario to an MP4 or GIF for the native host and reports the
 * saved file's path. A Marge request picks the aspect and sizes, resets any earlier render through
 * StopMP4Recording, then starts myRecordGIF. That coroutine reuses or rebuilds the user character
 * and hands over to HanderAssembleSelfAction. It loads the scenario named by the host's bundle
 * path and starts frame-by-frame playback. The playback callback RecordMP4End starts NatCorder and
 * later stops it, and NatCorder's completion callback copies the file and reports its path.
 * Failures report an empty string to the stored static callback.
 */
using Jalnetro.Characters;
using Jalnetro.Resources;
using LitJson;
using NatCorderU.Core;
using NatCorderU.Core.Recorders;
using NatCorderU.Core.Timing;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Jalnetro.GIF
{
    public class MovieGenerator : MonoBehaviour
    {
        /// <summary>
        /// Frame rate given to NatCorder's VideoFormat. Playback uses the host-supplied rate read
        /// in HanderAssembleSelfAction instead.
        /// </summary>
        private const int FRAME_RATE = 15;

        /// <summary>
        /// Base sizes: 1:1 requests use the width on both sides, and 16:9 requests use width by
        /// height, a 720 by 1280 portrait frame.
        /// </summary>
        private const int TEXTURE_WIDTH = 720;
        private const int TEXTURE_HEIGHT = 1280;

        private const float OFFSET_UNIT = 10f;

        /// <summary>
        /// Z position the spawned scenario is moved to before its playback starts.
        /// </summary>
        private const float Z_OSSFET = -100f;

        private const string KEY_TASK_FINISHED = "GIF_TASK_FINISHED";

        int mLastModifiedStamp = 0;

        int mFrameCount;

        bool mIsRecording;

        string mGifRootPath;

        string mCurrentGifPath;

        bool mLoadSceneReady = false;

        GifScenario mRecordingScenario;

        List<string> mRecordedGIF = new List<string>();
        Queue<string> mRecordQueue = new Queue<string>();

        string[] mAssetIDs;

        JsonData gifitJsonData;

        string currGifName;

        string currSaveGifFolder;

        AssetBundle currgifBundle;

        private Queue<GifData> myGifReordQueue = new Queue<GifData>();

        private string unityTestGIFName;

        GameObject mGo;

        public RawImage movieImage1_1;
        public RawImage movieImage16_9;

        public GameObject mObject16_9;
        public GameObject mObject1_1;

        Animation movieAnimation;

        /// <summary>
        /// Busy flag for a single render. It is set when a request is taken and cleared by
        /// StopMP4Recording and by each failure path in the load chain.
        /// </summary>
        private bool mBMakeMP4Now = false;

        /// <summary>
        /// Size of movieCamera's render texture. The record size below is what NatCorder encodes:
        /// for GIF it is 360 by 360 while rendering stays 720 by 720.
        /// </summary>
        private int mRenderWidth;
        private int mRenderHeight;

        private int mRecordWidth;
        private int mRecordHeight;

        /// <summary>
        /// Chooses which RawImage shows the scenario camera's texture and which aspect object is
        /// active.
        /// </summary>
        private bool mRender16_9Now = false;

        /// <summary>
        /// Set once NatCorder has been started for the current render. It makes recording start
        /// only once, and it lets a render that ends without it be reported as an error.
        /// </summary>
        private bool mBStartRecordingVideoNow = false;

        public Camera movieCamera;

        double mTimeStart;

        /// <summary>
        /// mBAskForGIF is true only during a Marge1_1GIFFromNative call. A taken request copies it
        /// into mBUseForGIF, which selects GIF sizes, the GIF container, one-time playback and the
        /// .gif file name.
        /// </summary>
        bool mBUseForGIF = false;
        bool mBAskForGIF = false;

        /// <summary>
        /// Parts map of the last render. A different map on the next render forces the user to be
        /// destroyed and rebuilt.
        /// </summary>
        Dictionary<string, string> mCharaterDictionary;
        bool bNeedDeleteUser = false;

        NatCorderU.Core.Recorders.CameraRecorder mVideoRecorder;
        IClock recordingClock;

        /// <summary>
        /// Static and only overwritten by the non-null callback of a request that is taken, so a
        /// taken call without a callback reports to whichever callback was registered last.
        /// </summary>
        static Action<string> mRenderMP4Result;

        void Update()
        {
            // Editor and keyboard shortcuts that start a render with fixed clip names and no
            // callback. On Android, Escape is the device's back button, so it starts none there.
            if (Input.GetKeyDown(KeyCode.Escape) && Application.platform != RuntimePlatform.Android)
            {
                currGifName = "context_fatherday_002";
                Marge16_9MP4FromNative("context_fatherday_002", null);
            }
            if (Input.GetKeyDown(KeyCode.D))
            {
                currGifName = "context_thatsucks_001";
                Marge16_9MP4FromNative("context_thatsucks_001", null);
                Debug.Log("开始合成单人gif");
            }
            if (Input.GetKeyDown(KeyCode.M))
            {
                currGifName = "context_thatsucks_001";
                Marge1_1MP4FromNative("context_thatsucks_001", null);
                Debug.Log("开始合成单人gif");
            }
        }

        void Start()
        {
            mBMakeMP4Now = false;
        }

        /// <summary>
        /// A 1:1 request that records a GIF. GIF mode is set only when the request is taken, and
        /// each later request sets its own mode.
        /// </summary>
        public void Marge1_1GIFFromNative(string path, Action<string> result)
        {
            Help.DebugLog("--hello--- Marge1_1GIFFromNative : " + path);
            mBAskForGIF = true;
            Marge1_1MP4FromNative(path, result);
            // Cleared right after the call, so later requests are not treated as GIF. The taken
            // request has already copied the flag into mBUseForGIF.
            mBAskForGIF = false;
        }

        public void Marge1_1MP4FromNative(string path, Action<string> result)
        {
            // The callback is stored only when no render is running, so a rejected request cannot
            // replace the callback of the render in progress.
            if (result != null && !mBMakeMP4Now)
            {
                mRenderMP4Result = result;
            }

            Help.DebugLog("--hello--- Marge1_1MP4FromNative : " + path);
            // Only one render runs at a time; a second request fails at once with an empty path to
            // its own callback rather than queueing.
            if (mBMakeMP4Now)
            {
                HomeNative._margeGifFromNativeError("Marge1_1MP4FromNative MP4 Rending now ..");
                if (result != null)
                {
                    result(string.Empty);
                }
                return;
            }
            
            // The reset also clears mBMakeMP4Now and stops earlier coroutines, so the busy flag is
            // set again right after it.
            StopMP4Recording();
            mBMakeMP4Now = true;
            mBUseForGIF = mBAskForGIF;
            mRender16_9Now = false;

            mObject16_9.SetActive(false);
            mObject1_1.SetActive(true);

            if (mBUseForGIF)
            {
                mRenderWidth = TEXTURE_WIDTH;
                mRenderHeight = TEXTURE_WIDTH;
                mRecordWidth = 360;
                mRecordHeight = 360;

            }
            else
            {
                mRenderWidth = TEXTURE_WIDTH;
                mRenderHeight = TEXTURE_WIDTH;
                mRecordWidth = TEXTURE_WIDTH;
                mRecordHeight = TEXTURE_WIDTH;
            }
            StartCoroutine(myRecordGIF(path));
        }

        public void Marge16_9MP4FromNative(string path, Action<string> result)
        {
            if (result != null && !mBMakeMP4Now)
            {
                mRenderMP4Result = result;
            }
            Help.DebugLog("--hello--- Marge16_9MP4FromNative : " + path);
            if (mBMakeMP4Now)
            {
                HomeNative._margeGifFromNativeError("Marge16_9MP4FromNative MP4 Rending now ..");
                if (result != null)
                {
                    result(string.Empty);
                }
                return;
            }
            StopMP4Recording();
            mBMakeMP4Now = true;
            // 16:9 requests always record MP4, whatever mBAskForGIF holds.
            mBUseForGIF = false;
            mRender16_9Now = true;
            mObject16_9.SetActive(true);
            mObject1_1.SetActive(false);

            mRenderWidth = TEXTURE_WIDTH;
            mRenderHeight = TEXTURE_HEIGHT;
            mRecordWidth = TEXTURE_WIDTH;
            mRecordHeight = TEXTURE_HEIGHT;
            
            Help.DebugLog("开始合成单人gif");
            StartCoroutine(myRecordGIF(path));
        }

        /// <summary>
        /// Prepares the user character for a render. An empty parts map from Help.JsonToDictionary
        /// fails the request. An unchanged map reuses the existing user. A new map, or a pending
        /// sticker rebuild, destroys the user, unloads all asset bundles, then spawns and assembles
        /// a fresh user. Each path that continues ends in HanderAssembleSelfAction, directly or as
        /// the assembly callback.
        /// </summary>
        IEnumerator myRecordGIF(string GifName)
        {
            unityTestGIFName = GifName;
            Debug.Log("GifGenerator:----------GifName:" + GifName);
            Dictionary<string, string> charaterDictionary = new Dictionary<string, string>();
            Help.JsonToDictionary(charaterDictionary);
            if (charaterDictionary.Count == 0)
            {
                mBMakeMP4Now = false;
                HomeNative._margeGifFromNativeError("gif人物组装无资源");
                if (mRenderMP4Result != null)
                {
                    mRenderMP4Result(string.Empty);
                }
                Help.DebugLog("gif人物组装无资源");
                yield break;
            }
            if (mCharaterDictionary == null)
            {
                bNeedDeleteUser = true;
                mCharaterDictionary = charaterDictionary;
            }
            else if (charaterDictionary.OrderBy(kvp => kvp.Key).SequenceEqual(mCharaterDictionary.OrderBy(kvp => kvp.Key)))
            {
                Help.DebugLog("compare is Euqal");
                bNeedDeleteUser = false;
            }
            else
            {
                bNeedDeleteUser = true;
                mCharaterDictionary = charaterDictionary;
            }
            // The presence of a femalehead key alone decides the profile's sex.
            if (charaterDictionary.ContainsKey("femalehead"))
            {
                CharacterProfile.instance.sex = Sex.female;
                CharacterProfile.UpdateSex(Sex.female);
            }
            else
            {
                CharacterProfile.instance.sex = Sex.male;
                CharacterProfile.UpdateSex(Sex.male);
            }
            Help.DebugLog("-----Start to record gifs...");
            mLoadSceneReady = false;
            Help.DebugLog("path文件目录==111111：destroy old task");
            // The previous scenario's bundle list is cleared before the next scenario is loaded.
            if (currgifBundle)
            {
                Help.clearPlayerBundleListSource();
                currgifBundle = null;
            }

            float _fTime = 0.0f;
            // Rebuilding the user unloads every asset bundle, so the double user for stickers is
            // flagged to be rebuilt as well.
            if (bNeedDeleteUser || Singleton.GetInstance().bNeedReCreateUserForSticker)
            {
                Singleton.GetInstance().bNeedReCreateUserForSticker = false;

                CharacterSpawner.instance.DestroyUser();
                Help.clearAllBundleListSource();
                AssetBundle.UnloadAllAssetBundles(true);
                Singleton.GetInstance().bNeedReCreateDoubleUserForSticker = true;
                _fTime = 0.25f;
                yield return new WaitForSeconds(_fTime);

                CharacterSpawner.instance.CreateUser();
                InitAssembleCharacter initAssembleCharacter = Character.user.gameObject.GetComponent<InitAssembleCharacter>();
                initAssembleCharacter.StartAssembleCharacter(HanderAssembleSelfAction);
            }
            else if (Character.user != null && Character.user.gameObject != null)
            {
                Character.user.gameObject.SetActive(true);
                yield return new WaitForSeconds(0.1f);
                HanderAssembleSelfAction();
            }
            else
            {
                // No user exists, so the reference is cleared and the same unload-and-rebuild path
                // runs, without a DestroyUser call.
                Character.user = null;

                //重新生成了user,必须重新生成 双人user
                Singleton.GetInstance().bNeedReCreateUserForSticker = false;
                Help.clearAllBundleListSource();
                AssetBundle.UnloadAllAssetBundles(true);
                Singleton.GetInstance().bNeedReCreateDoubleUserForSticker = true;
                _fTime = 0.25f;
                yield return new WaitForSeconds(_fTime);
                CharacterSpawner.instance.CreateUser();
                InitAssembleCharacter initAssembleCharacter = Character.user.gameObject.GetComponent<InitAssembleCharacter>();
                initAssembleCharacter.StartAssembleCharacter(HanderAssembleSelfAction);
            }

            while (mIsRecording)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Reads the bundle path, save folder and frame rate from the host and loads the scenario
        /// prefab named by the bundle path's last segment. It then parents the user into the
        /// scenario and starts playback. A missing bundle, asset, GifScenario, record camera or
        /// CameraRecorder clears the busy flag and reports an empty path instead.
        /// </summary>
        private void HanderAssembleSelfAction()
        {
            string gifBundlePath = HomeNative._getCurrentGifBundlePath();
            string[] sp = gifBundlePath.Split(new char[] { '/' });
            // For example, a path ending in "bundles/context_thatsucks_001" gives the asset name
            // context_thatsucks_001.
            currGifName = sp[sp.Length - 1];
            currSaveGifFolder = HomeNative._getCurrentRenderGifSaveFolder();
            int _frameRate = Convert.ToInt32(HomeNative._getCurrentGifFrameRate());
            int _mFrameWidth = Convert.ToInt32(HomeNative._getCurrentGifFrameWidth());
            int _mFrameHeight = Convert.ToInt32(HomeNative._getCurrentGifFrameHeight());


            // For GIF, the save folder value may already be a full .gif file path. In that case no
            // directory is created, and RecordEndAndFileSaved copies to that path directly.
            if (currSaveGifFolder.Contains(".gif") && mBUseForGIF)
            {
                //不生成文件夹
            }
            else if(!Directory.Exists(currSaveGifFolder))
            {
                Help.DebugLog("GifGenerator:--------创建Gif文件目录");
                Directory.CreateDirectory(currSaveGifFolder);
            }

            Help.DebugLog("GifGenerator:--------gifBundlePath==" + gifBundlePath);
            Help.clearPlayerBundleListSource();
            AssetBundle gifaAssetBundle = Help.getPlayerBundle(currGifName, gifBundlePath);//GIF菜单
            if (gifaAssetBundle == null)
            {
                mBMakeMP4Now = false;
                HomeNative._margeGifFromNativeError("MargeGifFromNative gifaAssetBundle == null");
                if (mRenderMP4Result != null)
                {
                    mRenderMP4Result(string.Empty);
                }
                return;
            }

            Help.DebugLog("GifGenerator:-----gifaAssetBundle==" + gifaAssetBundle.name);
            currgifBundle = gifaAssetBundle;

            Help.DebugLog("GifGenerator:currGifName==" + currGifName);
            UnityEngine.Object obj = gifaAssetBundle.LoadAsset(currGifName);
            if (obj == null)
            {
                Help.DebugLog("GifGenerator:-------object==null");
                mBMakeMP4Now = false;
                HomeNative._margeGifFromNativeError("MargeGifFromNative obj==null");
                if (mRenderMP4Result != null)
                {
                    mRenderMP4Result(string.Empty);
                }
                return;
            }

            GameObject go = Instantiate(obj) as GameObject;
            mGo = go;

            movieAnimation = go.transform.GetComponent<Animation>();

            mRecordingScenario = go.GetComponent<GifScenario>();

            if (mRecordingScenario == null)
            {
                Debug.LogError("GifGenerator:----------Get scenario failed, asset ID : ");
                mBMakeMP4Now = false;
                HomeNative._margeGifFromNativeError("MargeGifFromNative mRecordingScenario == null");
                if (mRenderMP4Result != null)
                {
                    mRenderMP4Result(string.Empty);
                }
                return;
            }

            if (mRecordingScenario.recordCamera == null)
            {
                Debug.LogError("GifGenerator:----------Get scenario failed, asset ID : ");
                mIsRecording = false;
                mBMakeMP4Now = false;
                HomeNative._margeGifFromNativeError("MargeGifFromNative mRecordingScenario.recordCamera == null");
                if (mRenderMP4Result != null)
                {
                    mRenderMP4Result(string.Empty);
                }
                return;
            }
            // This checks only that the scenario's record camera carries a CameraRecorder. The
            // recording itself is captured from movieCamera.
            CameraRecorder recorder = mRecordingScenario.recordCamera.GetComponent<CameraRecorder>();
            if (recorder == null)
            {
                Debug.LogError("GifGenerator:---------Camera recorder is missing! Scenario : " + mRecordingScenario.name);
                mIsRecording = false;
                mBMakeMP4Now = false;
                HomeNative._margeGifFromNativeError("MargeGifFromNative cameraRecorder == null");
                if (mRenderMP4Result != null)
                {
                    mRenderMP4Result(string.Empty);
                }
                return;
            }

            mFrameCount = 0;

            mRecordingScenario.transform.position = new Vector3(0f, 0f, Z_OSSFET);

            Character.user.gameObject.SetActive(true);
            // The user goes under the parent of the scenario's first animation entry and keeps its
            // local transform.
            Character.user.transform.SetParent(mRecordingScenario.animations[0].parent, false);

            SetCameraSizeAndShowMovie(go);

            // Both playback calls take the scenario, RecordMP4End as the callback and the host
            // frame rate. GIF requests use the one-time variant.
            if (mBUseForGIF)
            {
                Character.user.animationPlayer.PlayFrameByFrameFor15FPSOneTime(mRecordingScenario, RecordMP4End, _frameRate);
            }
            else
            {
                Character.user.animationPlayer.PlayFrameByFrameFor15FPS(mRecordingScenario, RecordMP4End, _frameRate);
            }
        }

        void MovieAnimationEnd(Animation animation)
        {
        }

        /// <summary>
        /// Gives the first camera found on the scenario or its children a new 1024 by 1024 texture
        /// with a white background. It shows that texture in the RawImage for the current aspect,
        /// and StopMP4Recording later destroys it.
        /// </summary>
        void SetCameraSizeAndShowMovie(GameObject go)
        {
            if (go)
            {
                int w = 1024;
                int h = 1024;
                if (mBUseForGIF)
                {
                    w = 1024;
                    h = 1024;
                }
                RenderTexture rt16_9 = new RenderTexture(w, h, 24);
                Camera camera16_9 = go.transform.GetComponentInChildren<Camera>();
                if (camera16_9 != null)
                {
                    camera16_9.targetTexture = rt16_9;
                    camera16_9.backgroundColor = new Color(1, 1, 1, 1);
                    if (mRender16_9Now)
                    {
                        movieImage16_9.texture = camera16_9.targetTexture;
                    }
                    else
                    {
                        movieImage1_1.texture = camera16_9.targetTexture;
                    }
                }
            }
        }

        /// <summary>
        /// Playback callback. The first call with hasNextFrame true gives movieCamera a render
        /// texture and starts NatCorder at the record size, unless NatCorder is already recording.
        /// In that case the start flag is cleared so a later call tries again. A call with
        /// hasNextFrame false ends the render: without a started recording it reports an error. It
        /// then resets through StopMP4Recording and detaches and hides the user.
        /// </summary>
        void RecordMP4End(bool hasNextFrame)
        {
            Help.DebugLog("--hello--- RecordMP4End : " + hasNextFrame);

            // The user may have been hidden; it is shown again under the scenario before any
            // recording starts.
            if (!Character.user.gameObject.activeSelf)
            {
                Character.user.gameObject.SetActive(true);
                Character.user.transform.SetParent(mRecordingScenario.animations[0].parent, false);
            }

            if (hasNextFrame && !mBStartRecordingVideoNow)
            {
                mBStartRecordingVideoNow = true;
                Singleton.GetInstance().mBGIFRenderNow = true;
                RenderTexture video16_9 = new RenderTexture(mRenderWidth, mRenderHeight, 24);
                movieCamera.targetTexture = video16_9;


                if (!NatCorder.IsRecording)
                {
                    mTimeStart = getTimeMilliseconds();
                    int bitrate = 5909759;
                    VideoFormat videoFormat = new VideoFormat(mRecordWidth, mRecordHeight, FRAME_RATE, bitrate, 3);
                    AudioFormat audioFormatNone = AudioFormat.None;
                    Container container = Container.MP4;
                    if (mBUseForGIF)
                    {
                        container = Container.GIF;
                    }
                    recordingClock = new RealtimeClock();
                    NatCorder.StartRecording(container, videoFormat, audioFormatNone, RecordEndAndFileSaved);
                    // The recorder captures movieCamera, not the scenario's own camera, timed by
                    // the clock created just above.
                    mVideoRecorder = NatCorderU.Core.Recorders.CameraRecorder.Create(movieCamera, recordingClock);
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
                    HomeNative._margeGifFromNativeError("MovieRecorder Render Error");
                    if (mRenderMP4Result != null)
                    {
                        mRenderMP4Result(string.Empty);
                    }
                }
                StopMP4Recording();
                Character.user.transform.SetParent(null, false);
                Character.user.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// NatCorder's completion callback. For example, folder "/x/out" gives "/x/out/share.mp4",
        /// or "/x/out/share.gif" for GIF. A folder value that already names a .gif file is used as
        /// it stands. The temporary file is copied with overwrite, its new path goes to the stored
        /// callback, and the temporary file is deleted.
        /// </summary>
        void RecordEndAndFileSaved(string path)
        {
            string saveFilePath = currSaveGifFolder + "/share.mp4";
            if (mBUseForGIF)
            {
                if(currSaveGifFolder.Contains(".gif"))
                {
                    saveFilePath = currSaveGifFolder;
                }
                else
                {
                    saveFilePath = currSaveGifFolder + "/share.gif";
                }
            }
            System.IO.File.Copy(path, saveFilePath, true);

            Help.DebugLog("GifGenerator:-----回传native GIF保存路径" + saveFilePath);

            if (mRenderMP4Result != null)
            {
                mRenderMP4Result(saveFilePath);
            }
            System.IO.File.Delete(path);
        }

        /// <summary>
        /// Also the reset used before each render: disposes the camera recorder before stopping
        /// NatCorder, destroys the render textures, clears the busy flags, stops playback,
        /// destroys the spawned scenario and stops every coroutine on this component.
        /// </summary>
        public void StopMP4Recording()
        {
            if (NatCorder.IsRecording)
            {
                mVideoRecorder.Dispose();
                NatCorder.StopRecording();
            }
            Destroy(movieCamera.targetTexture);
            Help.DebugLog("Stop MP4 recording...");
            mBStartRecordingVideoNow = false;
            mBMakeMP4Now = false;
            Singleton.GetInstance().mBGIFRenderNow = false;


            if (Character.user != null)
            {
                Character.user.animationPlayer.StopPlayingFrameByFrame();
            }
            
            if (mGo)
            {
                Camera camera16_9 = mGo.transform.GetComponentInChildren<Camera>();
                if (camera16_9 != null)
                {
                    Destroy(camera16_9.targetTexture);
                }
                Destroy(mGo);
                mGo = null;
            }
            // Stopping all coroutines ends any earlier myRecordGIF still waiting on a yield, so it
            // cannot run on into the request that follows this reset.
            this.StopAllCoroutines();
        }

        /// <summary>
        /// Waits 0.3 s only when fewer than 300 ms have passed since mTimeStart, which is set when
        /// NatCorder starts.
        /// </summary>
        IEnumerator DelayStopRecording()
        {
            double timeNow = getTimeMilliseconds();
            if (timeNow - mTimeStart < 300)
            {
                yield return new WaitForSeconds(0.3f);
            }
        }

        void OnApplicationFocus(bool focus)
        {
            
        }

        /// <summary>
        /// Current UTC time in whole milliseconds since the Unix epoch, rounded to the nearest
        /// unit.
        /// </summary>
        double getTimeMilliseconds()
        {
            double time = System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1)).TotalMilliseconds;
            return Math.Round(time);
        }

        /// <summary>
        /// Serializable holder for two arrays of folder names.
        /// </summary>
        [System.Serializable]
        public class GifManifest
        {
            public string[] folders;
            public string[] generatedFolders;
        }
    }
}
