/*
 * Renders an animated scenario with the user's character into numbered PNG frames on disk, driven
 * by requests from the native host. MargeGifFromNative rejects busy requests, reads the
 * character's component set and decides whether the user must be rebuilt. It then runs
 * myRecordGIF, which rebuilds or reactivates the user and ends in AssembCharatorEnd. That starts
 * myRecordGIFGoOn, which loads and instantiates the scenario and plays it frame by frame with
 * MySaveCurrentFrame as the per-frame callback. Marge1_1GIFFromNative is a separate path that
 * hands the work to a MovieGenerator on an instantiated prefab. mGifIsGeneratoring and
 * mBRenderMP4Now are the busy flags, and StopRecording clears both.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utils;
using Jalnetro.Resources;
using Jalnetro.Characters;

namespace Jalnetro.GIF
{
    public class GifGenerator : Utils.MonoSingleton<GifGenerator>
    {
        #region Configurations

        /// <summary>
        /// myRecordGIFGoOn declares locals with this name and the two texture sizes, read from the
        /// host, so frame setup uses the host values.
        /// </summary>
        const int FRAME_RATE = 15;

        const int TEXTURE_WIDTH = 450;
        const int TEXTURE_HEIGHT = 450;

        const float OFFSET_UNIT = 10;

        /// <summary>
        /// Z position the instantiated scenario is moved to before recording.
        /// </summary>
        const float Z_OSSFET = -100;

        const string KEY_TASK_FINISHED = "GIF_TASK_FINISHED";

        #endregion

        private List<String> mRecordedGIF = new List<string>();
        // Rendering queue
        private Queue<String> mRecordQueue = new Queue<string>();
        private Queue<GifData> myGifReordQueue = new Queue<GifData>();

        private int mLastModifiedStamp;
        private int mFrameCount;
        private bool mIsRecording;
        private string mGifRootPath;
        private string mCurrentGifPath;

        private bool mLoadSceneReady;

        private GifScenario mRecordingScenario;

        private string[] mAssetIDs;

        [Serializable]
        public class GifManifest
        {
            public string[] folders;
            public string[] generatedFolders;
        }

        LitJson.JsonData gifitJsonData;
        string currGifName;
        string currSaveGifFolder;
        AssetBundle currgifBundle;

        /// <summary>
        /// Component set of the last request, compared with the next one to decide whether the user
        /// must be rebuilt.
        /// </summary>
        Dictionary<string, string> mCharaterDictionary;

        void Start()
        {
            mGifIsGeneratoring = false;
        }

        /// <summary>
        /// The flag is cleared even when no maker object exists.
        /// </summary>
        public void StopMP4Recording()
        {
            if (mBRenderMP4Now)
            {
                if (mMp4Maker!=null)
                {
                    MovieGenerator movieGenerator = mMp4Maker.GetComponentInChildren<MovieGenerator>();
                    movieGenerator.StopMP4Recording();
                    Destroy(mMp4Maker);
                    mMp4Maker = null;
                }
                mBRenderMP4Now = false;
            }
        }
        /// <summary>
        /// StopAllCoroutines cancels any pending myRecordGIF or myRecordGIFGoOn, including their
        /// waits. It runs before playback is stopped and the instanced scenario is destroyed.
        /// </summary>
        public void StopRecording()
        {
            Help.DebugLog("Stop recording...");
            StopMP4Recording();

            mGifIsGeneratoring = false;
            StopAllCoroutines();

            if (Jalnetro.Characters.Character.user != null)
            {
                Jalnetro.Characters.Character.user.animationPlayer.StopPlayingFrameByFrame();
            }

            // After MySaveCurrentFrame destroys the scenario, this object tests false, so the
            // bundle list is left for MargeGifFromNative to clear.
            if (mGo)
            {
                Destroy(mGo);
                mGo = null;
                Help.clearPlayerBundleListSource();
                currgifBundle = null;
            }
        }

        /// <summary>
        /// True while a GIF or a 1:1 render of this generator runs.
        /// </summary>
        public bool IsRendering()
        {
            return mGifIsGeneratoring || mBRenderMP4Now;
        }

        void Update()
        {
            // D starts a GIF render and Z a 1:1 render of the scenario named here.
            if (Input.GetKeyDown(KeyCode.D))
            {
                currGifName = "afraid_001";
                MargeGifFromNative("afraid_001");
            }

            if (Input.GetKeyDown(KeyCode.Z))
            {
                currGifName = "afraid_001";
                Marge1_1GIFFromNative("afraid_001");
            }
        }

        bool mBRenderMP4Now = false;
        public GameObject mMP4MakerPrefab = null;
        GameObject mMp4Maker = null;

        /// <summary>
        /// Rejects a new request while a GIF or an MP4 render of this generator runs. The MP4 flag
        /// is cleared by MP4RenderEnd, or here when no MovieGenerator is found.
        /// </summary>
        public void Marge1_1GIFFromNative(string path)
        {
            Debug.LogError("Marge1_1GIFFromNative == start");
            if (IsRendering())
            {
                HomeNative._margeGifFromNativeError("Marge1_1GIFFromNative Rending now ..");
                Debug.LogError("Marge1_1GIFFromNative Rending now ..");
                return;
            }
            Debug.LogError("Marge1_1GIFFromNative == start 0.1");
            // StopRecording clears mBRenderMP4Now through StopMP4Recording, so the flag must be
            // set after it.
            StopRecording();
            mBRenderMP4Now = true;

            Debug.LogError("Marge1_1GIFFromNative == start 1");
            GameObject mMp4Maker = Instantiate(mMP4MakerPrefab);
            // The local shadows the field; storing it lets StopMP4Recording and MP4RenderEnd
            // destroy the maker.
            this.mMp4Maker = mMp4Maker;
            MovieGenerator movieGenerator = mMp4Maker.GetComponentInChildren<MovieGenerator>();
            if (movieGenerator != null)
            {
                // MP4RenderEnd is the completion callback that releases the busy flag.
                movieGenerator.Marge1_1GIFFromNative(path, this.MP4RenderEnd);
                Debug.LogError("Marge1_1GIFFromNative == start 2");
            }
            else
            {
                HomeNative._margeGifFromNativeError("Marge1_1GIFFromNative MovieGenerator is null ..");
                Debug.LogError("Marge1_1GIFFromNative MovieGenerator is null ..");
                mBRenderMP4Now = false;
                Destroy(mMp4Maker);
                mMp4Maker = null;
                return;
            }
        }
        /// <summary>
        /// Clears the busy flag, forwards the render result to the host unchanged and destroys the
        /// maker.
        /// </summary>
        void MP4RenderEnd(string result)
        {
            Debug.LogError("MP4RenderEnd == ");
            mBRenderMP4Now = false;
            HomeNative._unityReloadData(result);

            Destroy(mMp4Maker);
            mMp4Maker = null;
        }

        /// <summary>
        /// Entry point from the host. The "received" notice is sent before the busy check, so even
        /// a rejected request gets it; a request is rejected while this generator or the double one
        /// renders, as it would clear their data. Every failure path clears the busy flag and sends
        /// an error, then an empty reload string.
        /// </summary>
        public void MargeGifFromNative(string path)
        {
            string gifBundlePath = HomeNative._getCurrentGifBundlePath();
            HomeNative._margeGifFromNativeReceived(gifBundlePath);

            if(IsRendering() || mDoubleGifGenerator.IsRendering())
            {
                HomeNative._margeGifFromNativeError("MargeGifFromNative is busy now");
                HomeNative._unityReloadData(string.Empty);
                return;
            }

            mDoubleGifGenerator.checkAndClearData();

            nativeCamera.SetActive(false);
            replayCam.SetActive(false);

            StopRecording();
            // Set after StopRecording, which would otherwise clear it.
            mGifIsGeneratoring = true;

            Dictionary<string, string> dicComponents = new Dictionary<string, string>();
            Help.JsonToDictionary(dicComponents);
            // An empty set means there is nothing to assemble the character from.
            if (dicComponents.Count == 0)
            {
                mGifIsGeneratoring = false;
                HomeNative._margeGifFromNativeError("MargeGifFromNative gif人物组装无资源");
                HomeNative._unityReloadData(string.Empty);
                Help.DebugLog("gif人物组装无资源");
                return;
            }

            // The first request always rebuilds the user. Later ones rebuild only when the
            // key/value pairs differ. Both sides are ordered by key, so enumeration order does not
            // matter: {hair:h1, femalehead:f2} equals {femalehead:f2, hair:h1}, and the user is
            // reused.
            if (mCharaterDictionary == null)
            {
                bNeedDeleteUser = true;
                mCharaterDictionary = dicComponents;
            }
            else
            {
                if (mCharaterDictionary.OrderBy(kvp => kvp.Key).SequenceEqual(dicComponents.OrderBy(kvp => kvp.Key)))
                {
                    Help.DebugLog("compare is Euqal");
                    bNeedDeleteUser = false;
                }
                else
                {
                    bNeedDeleteUser = true;

                    mCharaterDictionary = dicComponents;
                }
            }

            // Sex is chosen only by whether a "femalehead" component is present.
            if (dicComponents.ContainsKey("femalehead"))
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

            Help.DebugLog("path文件目录==111111：destroy old task" + path);

            // Releases the scenario bundle held from an earlier request before a new one is
            // loaded.
            if (currgifBundle)
            {
                Help.clearPlayerBundleListSource();

                currgifBundle = null;
            }

            StartCoroutine(myRecordGIF(path));
        }

        /// <summary>
        /// GifName is only logged. The scenario name is the last segment of the host's bundle path,
        /// so ".../afraid_001" gives "afraid_001".
        /// </summary>
        IEnumerator myRecordGIF(string GifName)
        {
            Help.DebugLog("path文件目录==" + GifName);
            mGifBundlePath = HomeNative._getCurrentGifBundlePath();

            string[] strs = mGifBundlePath.Split('/');
            currGifName = strs[strs.Length - 1];

            currSaveGifFolder = HomeNative._getCurrentRenderGifSaveFolder();

            float _fTime = 0.0f;
            // Three cases. The set changed or a rebuild was flagged: destroy and recreate the
            // user. A user exists: reactivate it. No user: recreate it without destroying. Each
            // rebuild unloads every asset bundle with its loaded objects, so the double generator
            // is flagged to recreate its user too.
            if (bNeedDeleteUser || Singleton.GetInstance().bNeedReCreateUserForSticker)
            {
                Singleton.GetInstance().bNeedReCreateUserForSticker = false;
                CharacterSpawner.instance.DestroyUser();
                Help.clearAllBundleListSource();
                AssetBundle.UnloadAllAssetBundles(true);

                Singleton.GetInstance().bNeedReCreateDoubleUserForSticker = true;
                _fTime = 0.25f;

                // Puts teardown and CreateUser in different frames.
                yield return new WaitForSeconds(_fTime);

                CharacterSpawner.instance.CreateUser();

                InitAssembleCharacter iAssembleCharacter = Jalnetro.Characters.Character.user.gameObject.GetComponent<InitAssembleCharacter>();
                // Assembly is asynchronous; AssembCharatorEnd continues the render once it
                // finishes.
                iAssembleCharacter.StartAssembleCharacter(AssembCharatorEnd);
            }
            else if (Jalnetro.Characters.Character.user != null && Jalnetro.Characters.Character.user.gameObject)
            {
                Jalnetro.Characters.Character.user.gameObject.SetActive(true);
                yield return new WaitForSeconds(0.1f);
                AssembCharatorEnd();
            }
            else
            {
                Jalnetro.Characters.Character.user = null;
                Singleton.GetInstance().bNeedReCreateUserForSticker = false;
                Help.clearAllBundleListSource();
                AssetBundle.UnloadAllAssetBundles(true);

                Singleton.GetInstance().bNeedReCreateDoubleUserForSticker = true;
                _fTime = 0.25f;

                yield return new WaitForSeconds(_fTime);

                CharacterSpawner.instance.CreateUser();

                InitAssembleCharacter iAssembleCharacter = Jalnetro.Characters.Character.user.gameObject.GetComponent<InitAssembleCharacter>();
                iAssembleCharacter.StartAssembleCharacter(AssembCharatorEnd);

            }
        }

        /// <summary>
        /// Runs the second stage as a coroutine of this component, so StopRecording can still
        /// cancel it.
        /// </summary>
        void AssembCharatorEnd()
        {
            Help.DebugLog("1 AssembCharatorEnd == ");

            StartCoroutine(myRecordGIFGoOn());
        }

        public DoubleGifGenerator mDoubleGifGenerator;
        private string mGifBundlePath;
        private GameObject mGo;

        IEnumerator myRecordGIFGoOn()
        {
            if (Jalnetro.Characters.Character.user != null)
            {
                Help.DebugLog("创建Gif文件目录==" + currSaveGifFolder);
                if (!Directory.Exists(currSaveGifFolder))
                {
                    Help.DebugLog("创建Gif文件目录");
                    Directory.CreateDirectory(currSaveGifFolder);
                }

                Help.DebugLog("gifBundlePath==" + mGifBundlePath);

                // Loaded through the player bundle list, which StopRecording and
                // MargeGifFromNative clear.
                AssetBundle gifaAssetBundle = Help.getPlayerBundle(currGifName, mGifBundlePath);

                // Every early exit below clears the busy flag and sends an error, then an empty
                // reload string, so the host always gets an answer.
                if (gifaAssetBundle == null)
                {
                    mGifIsGeneratoring = false;
                    HomeNative._margeGifFromNativeError("MargeGifFromNative gifaAssetBundle == null");
                    HomeNative._unityReloadData(string.Empty);
                    yield break;
                }

                Help.DebugLog("gifaAssetBundle==" + gifaAssetBundle.name);

                currgifBundle = gifaAssetBundle;

                Help.DebugLog("currGifName==" + currGifName);

                UnityEngine.Object obj = gifaAssetBundle.LoadAsset(currGifName);
                if (obj == null)
                {
                    mGifIsGeneratoring = false;
                    HomeNative._margeGifFromNativeError("MargeGifFromNative obj==null");
                    HomeNative._unityReloadData(string.Empty);
                    yield break;
                }

                Help.DebugLog("object==" + obj);
                GameObject go = Instantiate(obj) as GameObject;
                mGo = go;
                Help.DebugLog("InstantiateGO==" + go);
                mRecordingScenario = go.GetComponent<GifScenario>();

                if (mRecordingScenario == null)
                {
                    Debug.LogError("Get scenario failed, asset ID : ");
                    mGifIsGeneratoring = false;
                    HomeNative._margeGifFromNativeError("MargeGifFromNative mRecordingScenario == null");
                    HomeNative._unityReloadData(string.Empty);
                    yield break;
                }

                if (mRecordingScenario.recordCamera == null)
                {
                    mIsRecording = false;
                    mGifIsGeneratoring = false;
                    HomeNative._margeGifFromNativeError("MargeGifFromNative mRecordingScenario.recordCamera == null");
                    HomeNative._unityReloadData(string.Empty);
                    yield break;
                }

                CameraRecorder recorder = mRecordingScenario.recordCamera.GetComponent<CameraRecorder>();
                if (recorder == null)
                {
                    Debug.LogError("Camera recorder is missing! Scenario : " + mRecordingScenario.name);
                    mIsRecording = false;
                    mGifIsGeneratoring = false;
                    HomeNative._margeGifFromNativeError("MargeGifFromNative mRecordingScenario == null");
                    HomeNative._unityReloadData(string.Empty);
                    yield break;
                }

                // The host's values are converted with Convert.ToInt32 and shadow the class
                // constants of the same names.
                int FRAME_RATE = Convert.ToInt32(HomeNative._getCurrentGifFrameRate());
                int TEXTURE_WIDTH = Convert.ToInt32(HomeNative._getCurrentGifFrameWidth());
                int TEXTURE_HEIGHT = Convert.ToInt32(HomeNative._getCurrentGifFrameHeight());

                // Reset so each render numbers its files from 0.png.
                mFrameCount = 0;

                mRecordingScenario.transform.position = new Vector3(0, 0, Z_OSSFET);
                recorder.Init(TEXTURE_WIDTH, TEXTURE_HEIGHT);

                Help.DebugLog("Character.user == " + Jalnetro.Characters.Character.user);
                Help.DebugLog("Character.user.gameObject == " + Jalnetro.Characters.Character.user.gameObject);
                Jalnetro.Characters.Character.user.gameObject.SetActive(true);

                // The user goes under the first animation's parent and keeps its local transform,
                // as worldPositionStays is false.
                Jalnetro.Characters.Character.user.transform.SetParent(mRecordingScenario.animations[0].parent, false);
                // MySaveCurrentFrame is called once per frame, with hasNextFrame false on the
                // last.
                Jalnetro.Characters.Character.user.animationPlayer.PlayFrameByFrame(mRecordingScenario, MySaveCurrentFrame, FRAME_RATE);
            }
            else
            {
                mIsRecording = false;
                mGifIsGeneratoring = false;
                HomeNative._margeGifFromNativeError("MargeGifFromNative Character.user == null");
                HomeNative._unityReloadData(string.Empty);
            }
        }

        void MySaveCurrentFrame(bool hasNextFrame)
        {
            // Puts the user back in the scene if it was deactivated between frames.
            if (!Jalnetro.Characters.Character.user.gameObject.activeSelf)
            {
                Jalnetro.Characters.Character.user.gameObject.SetActive(true);

                Jalnetro.Characters.Character.user.transform.SetParent(mRecordingScenario.animations[0].parent, false);
            }

            CameraRecorder recorder = mRecordingScenario.recordCamera.GetComponent<CameraRecorder>();

            byte[] bytes = recorder.GetEncodedPNG();

            // 保存图片
            string pngPath = currSaveGifFolder + "/" + mFrameCount.ToString() + ".png";

            // Frames are written as {folder}/0.png, 1.png and so on; a 30-frame scenario ends with
            // 29.png and mFrameCount at 30.
            FileUtility.WriteBytes(pngPath, bytes);

            // 计数+1
            mFrameCount++;

            // On the last frame the user is detached and hidden, and the scenario is destroyed.
            // The folder path then goes to the host before the busy flag is released.
            if (!hasNextFrame)
            {
                Jalnetro.Characters.Character.user.transform.SetParent(null, false);
                Jalnetro.Characters.Character.user.gameObject.SetActive(false);
                Destroy(mRecordingScenario.gameObject);

                Help.DebugLog("回传native GIF保存路径");

                HomeNative._unityReloadData(currSaveGifFolder);

                mGifIsGeneratoring = false;
            }
        }
        private bool mGifIsGeneratoring;

        bool bNeedDeleteUser = false;
        public GameObject nativeCamera, replayCam;

        /// <summary>
        /// Stops any render and, when a user exists, destroys it and unloads all bundles. It then
        /// flags the double generator to recreate its own user.
        /// </summary>
        public void checkAndClearData()
        {
            {
                StopRecording();

                if (Jalnetro.Characters.Character.user != null)
                {

                    CharacterSpawner.instance.DestroyUser();

                    Help.clearAllBundleListSource();
                    AssetBundle.UnloadAllAssetBundles(true);
                    Singleton.GetInstance().bNeedReCreateDoubleUserForSticker = true;
                }

            }
        }
    }
}
