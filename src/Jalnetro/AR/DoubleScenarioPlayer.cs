/*
 * Plays a two-character AR scene. PreLoadDoubleChar instantiates the double-character prefab.
 * DoubleARPlay asks its AssembleDoubleCharacter to set up the other character from a JSON path,
 * then continues through the CreateOtherEnd callback. After a 0.3 s coroutine wait, the left and
 * right Character components are cached, and playTheAnimation loads one asset bundle per side.
 * Each bundle is named from the side prefix, that character's MysSex value and the current scene
 * name. didPlay hands each bundle's Scenario to its character's animation player and places the
 * group under arRootObj. ClearDoubleBundle, ClearDoubleUser and WillStartDoubleAR undo this and
 * flag stickers for rebuilding.
 */
using Jalnetro.Characters;
using System;
using UnityEngine;
using Utils;
using Utils.AssetManagement;

namespace Jalnetro.AR
{

    /// <summary>
    /// 负责载入并播放保存在本地的Scenario信息。自己独立播放保存的另外一端处理。
    /// </summary>
    public class DoubleScenarioPlayer : MonoSingleton<ScenarioPlayer>
    {
        const string DEF_SCENARIO = "[default]";

        private string mDefaultScenarioAssetID;
        private LoadTask mCurrentTask;
        private Resources.Scenario mCurrentScenario;
        private float mCachedPlayingTime;
        private float mVolume;
        /// <summary>
        /// Looked up afresh on every access from mCurrentScenario's AudioSource; it is null while
        /// no scenario is set, so the volume setter only stores the value in that case.
        /// </summary>
        private AudioSource audioSrc
        {
            get
            {
                if (mCurrentScenario == null)
                    return null;
                return mCurrentScenario.GetComponent<AudioSource>();
            }
        }
        private AssetBundle lastAssetBundle;
        private string currGifName;
        private string selfGifName;
        private string otherGifName;
        private string assetBundlePath;
        private string currSaveGifFolder;

        private AssetBundle currgifBundle;
        /// <summary>
        /// Prefab instantiated by PreLoadDoubleChar; it must carry an AssembleDoubleCharacter
        /// component, because DoubleARPlay reads that component from the instance.
        /// </summary>
        public GameObject doubleCharacterPre;
        /// <summary>
        /// Live instance of doubleCharacterPre, reactivated rather than recreated on later
        /// preloads. During playback it is a child of selfGo, so the transform set on selfGo moves
        /// and scales it too.
        /// </summary>
        private  GameObject doubleCharater;

        /// <summary>
        /// Bundles returned by Help.getPlayerBundle for the left and right side; each is expected
        /// to hold a prefab whose asset name equals the bundle name.
        /// </summary>
        private AssetBundle selfBundle;
        private AssetBundle otherBundle;
        /// <summary>
        /// Instances of the two scenario prefabs. didPlay activates only selfGo; otherGo stays
        /// inactive and only supplies the other character's Scenario component.
        /// </summary>
        private GameObject selfGo;
        private GameObject otherGo;

        private AssembleDoubleCharacter mAssembleDoubleCharacter;

        /// <summary>
        /// Parent for selfGo during playback, where selfGo gets scale 60, a 180 degree yaw and a
        /// zero local position.
        /// </summary>
        public GameObject arRootObj;

        /// <summary>
        /// MysSex values as text, taken from the left and right characters and used inside the
        /// bundle names.
        /// </summary>
        private string mSelfSexStr;
        private string mOtherSexStr;

        private InitAssembleCharacter mInitAssembleCharacter;
        private OtherInitAssembleCharacter mOtherInitAssembleCharacter;

        /// <summary>
        /// Character components of the left and right assembled characters. Their animation players
        /// receive the scenarios in didPlay and are stopped in stopAllThings.
        /// </summary>
        private Character mSelfCharacter;

        private Character mOtherCharacter;

        /// <summary>
        /// Play完了之后的回调。
        /// </summary>
        public System.Action mDoublePlayerHander;

        private bool _bLoaded;
        /// <summary>
        /// 音量，范围0-1
        /// </summary>
        public float volume
        {
            get
            {
                return mVolume;
            }
            set
            {
                // The value is stored even with no scenario loaded. Start sets it to 1.
                mVolume = value;
                if (audioSrc != null)
                    audioSrc.volume = mVolume;

            }
        }
        
        /// <summary>当前播放的Scenario的AssetId。 /// </summary>
        public string playingScenarioAssetID
        {
            get;
            private set;
        }

        void Start()
        {
            volume = 1;
        }

        //清理本人资源
        public void ClearDoubleUser()
        {
            // Destroys both scenario instances. UnloadAllAssetBundles(true) then unloads every
            // loaded bundle, not only this class's, together with the objects loaded from them, so
            // the sticker flags ask for the user characters to be recreated.
            if (selfGo != null)
            {
                Destroy(selfGo);
                selfGo = null;
            }
            if (otherGo != null)
            {
                Destroy(otherGo);
                otherGo = null;
            }
            Help.clearAllBundleListSource();
            AssetBundle.UnloadAllAssetBundles(true);

            Singleton.GetInstance().bNeedReCreateUserForSticker = true;      //表情包需要重新加载
            Singleton.GetInstance().bNeedReCreateDoubleUserForSticker = true;    //表情包需要重新加载

            
        }

        public void ClearDoubleBundle()
        {
            // Playback is stopped first, so the animation players no longer run scenarios whose
            // objects are destroyed below.
            stopAllThings();
            if (selfGo != null)
            {
                selfGo.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                selfGo.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
                selfGo.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                // doubleCharater is detached before selfGo is destroyed: destroying a parent
                // destroys its children, and detaching keeps the double-character instance alive
                // for PreLoadDoubleChar to reactivate. Its transform is reset so the next didPlay
                // starts from identity. Unlike ClearDoubleUser, no bundles are unloaded here.
                doubleCharater.transform.parent = null;
                selfGo.transform.parent = null;
                selfGo.SetActive(false);
                doubleCharater.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                doubleCharater.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
                doubleCharater.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                doubleCharater.SetActive(false);
                Destroy(selfGo);
                selfGo = null;
            }
            if (otherGo != null)
            {
                Destroy(otherGo);
                otherGo = null;
            }
        }

        public void WillStartDoubleAR()
        {
            // Clears the double-scene objects, then destroys the single user character and the
            // double-character instance. Each step is followed by a full bundle unload and the
            // sticker flags. Afterwards doubleCharater is null, so the next PreLoadDoubleChar
            // instantiates a new one.
            ClearDoubleUser();
            //destroy自己
            if (Character.user != null)
            {
                MonoSingleton<Jalnetro.Characters.CharacterSpawner>.instance.DestroyUser();
                Help.clearAllBundleListSource();
                AssetBundle.UnloadAllAssetBundles(true);

                Singleton.GetInstance().bNeedReCreateUserForSticker = true;      //表情包需要重新加载
                Singleton.GetInstance().bNeedReCreateDoubleUserForSticker = true;    //表情包需要重新加载
            }

            if (doubleCharater)
            {
                Destroy(doubleCharater);
                doubleCharater = null;
                Help.clearAllBundleListSource();
                AssetBundle.UnloadAllAssetBundles(true);

                Singleton.GetInstance().bNeedReCreateUserForSticker = true;      //表情包需要重新加载
                Singleton.GetInstance().bNeedReCreateDoubleUserForSticker = true;    //表情包需要重新加载
            }
        }
               
        public void PreLoadDoubleChar()
        {
            Debug.Log("PreLoadDoubleChar start == ");
            // The Unity object test is false both for a null reference and for a destroyed
            // instance, so either case leads to a fresh instantiation.
            if (!doubleCharater)
            {
                doubleCharater = Instantiate(doubleCharacterPre);
                Debug.Log("PreLoadDoubleChar doubleCharater init == ");
            }
            else
            {
                doubleCharater.SetActive(true);
                Debug.Log("PreLoadDoubleChar doubleCharater init == true");
            }
            
            Debug.Log("PreLoadDoubleChar end == ");
        }

        public AssembleDoubleCharacter getPlayerOnly()
        {
            return mAssembleDoubleCharacter;
        }

        public void DoubleARPlay(string otherJsonPath,Action hander)
        {
           
            if (hander != null)
            {
                mDoublePlayerHander = hander;
            }

            // Requires PreLoadDoubleChar to have run first; otherwise doubleCharater has no
            // instance to read the component from.
            mAssembleDoubleCharacter = doubleCharater.GetComponent<AssembleDoubleCharacter>();

            // The flow continues only when AssembleDoubleCharacter calls CreateOtherEnd.
            mAssembleDoubleCharacter.initOtherCharacter(otherJsonPath, CreateOtherEnd);
            Debug.Log("L_Character==" + mAssembleDoubleCharacter.L_Character);
            Debug.Log("R_Character==" + mAssembleDoubleCharacter.R_Character);

            
        }

        void CreateOtherEnd()
        {
          

            // Started as a coroutine, so stopAllThings can cancel it during its wait.
            StartCoroutine(DoubleARPlayGoOn());
        }

        System.Collections.IEnumerator DoubleARPlayGoOn()
        {
            // The 0.3 s wait runs before the assembled characters are read. Each of L_Character
            // and R_Character must have, as its first child, the object carrying the init
            // component and a Character.
            yield return new WaitForSeconds(0.3f);
            InitAssembleCharacter initAssembleCharacter = mAssembleDoubleCharacter.L_Character.GetChild(0).gameObject.GetComponent<InitAssembleCharacter>();
            Debug.Log("initAssembleCharacter==" + initAssembleCharacter);

            mInitAssembleCharacter = initAssembleCharacter;


            OtherInitAssembleCharacter otherInitAssembleCharacter = mAssembleDoubleCharacter.R_Character.GetChild(0).gameObject.GetComponent<OtherInitAssembleCharacter>();
            mOtherInitAssembleCharacter = otherInitAssembleCharacter;
            Debug.Log("otherInitAssembleCharacter==" + otherInitAssembleCharacter);

            mSelfCharacter = mInitAssembleCharacter.gameObject.GetComponent<Characters.Character>();

            mOtherCharacter = mOtherInitAssembleCharacter.gameObject.GetComponent<Jalnetro.Characters.Character>();

            Debug.Log("initAssembleCharacter MysSex==" + initAssembleCharacter.MysSex);
            Debug.Log("otherInitAssembleCharacter MysSex==" + otherInitAssembleCharacter.MysSex);

            // These strings, together with the scene name below, decide which bundles are
            // requested.
            mSelfSexStr = initAssembleCharacter.MysSex.ToString();
            mOtherSexStr = otherInitAssembleCharacter.MysSex.ToString();

            playTheAnimation();

         

        }

        /// <summary>
        /// play自己之前，做了什么事情
        /// </summary>
        public void playTheAnimation()
        {
            currGifName = HomeNative._getCurrentInitSenceName();

            assetBundlePath = HomeNative._getCurrentAssetBundlePath();

           
                // Example: with MysSex texts "X" and "Y" and scene name "wave", the names are
                // "l_X_wave" and "r_Y_wave", loaded from "<bundle path>/l_X_wave" and "<bundle
                // path>/r_Y_wave".
                selfGifName = "l_" + mSelfSexStr + "_" + currGifName;
                otherGifName = "r_" + mOtherSexStr + "_" + currGifName;
           

            Debug.Log("selfGifName==" + selfGifName);
            Debug.Log("otherGifName==" + otherGifName);

            string path = assetBundlePath + "/" + selfGifName;
            string otherPath = assetBundlePath + "/" + otherGifName;

            Help.clearPlayerBundleListSource();

            selfBundle = Help.getPlayerBundle(selfGifName, path);
            otherBundle = Help.getPlayerBundle(otherGifName, otherPath);


            Debug.Log("selfBundle==" + selfBundle);
            Debug.Log("otherBundle==" + otherBundle);
            
            // If either bundle is missing, nothing has been instantiated yet. The "LensHome"
            // object is told through SendMessage to run ClearAllLens, and playback is abandoned.
            if (selfBundle == null || otherBundle==null)
            {
                Debug.Log("我的资源是空的");

                Debug.Log("----------gifaAssetBundle = null");

                //回调通知native 清除当前GIF，可以重新换个gif
                GameObject.Find("LensHome").SendMessage("ClearAllLens", string.Empty);


                return;
            }


           
            // Each bundle's prefab is looked up under the same name as the bundle itself.
            GameObject selfObj = selfBundle.LoadAsset(selfGifName) as GameObject;

            GameObject otherObj = otherBundle.LoadAsset(otherGifName) as GameObject;

            Debug.Log("selfObj==" + selfObj);



            // Both instances are deactivated right away so nothing shows until didPlay has started
            // the animations.
            selfGo = selfObj != null ? Instantiate(selfObj) : null;
            otherGo = otherObj != null ? Instantiate(otherObj) : null;
            if (otherGo != null)
                otherGo.SetActive(false);
            if (selfGo != null)
                selfGo.SetActive(false);

            // If only one instance was created, it stays referenced in selfGo or otherGo, and the
            // Clear methods destroy it later.
            if (selfGo == null || otherGo == null)
            {
                Debug.Log("-------object==null");

                Debug.Log("资源读取失败回传native GIF保存路径");
                //回调通知native 清除当前GIF，可以重新换个gif

                GameObject.Find("LensHome").SendMessage("ClearAllLens", string.Empty);
                
                return;
            }

            Debug.Log("------InstantiateGO==" + selfGo);

            didPlay();

        }

        public void didPlay()
        {
            Debug.Log("------didPlay selfGo==" + selfGo);
            // Both instances must carry a Scenario. Otherwise the method returns with both left
            // hidden and the completion handler not invoked.
            Jalnetro.Resources.Scenario selfScenario = selfGo.GetComponent<Jalnetro.Resources.Scenario>();
            Jalnetro.Resources.Scenario otherScenario = otherGo.GetComponent<Jalnetro.Resources.Scenario>();
            Debug.Log("------didPlay otherScenario==" + otherScenario);

            if (selfScenario== null || otherScenario==null)
            {
                Debug.LogError("----------Get scenario failed, asset ID : ");
                return;
            }

  
            // The scenarios are driven by the characters' own animation players; the scenario
            // objects are not reparented onto the characters.
            mSelfCharacter.animationPlayer.Play(selfScenario);
            mOtherCharacter.animationPlayer.Play(otherScenario);

            Debug.Log("------didPlay mOtherCharacter==" + mOtherCharacter);

            // Parenting runs in this order: doubleCharater under selfGo, then selfGo under
            // arRootObj. The local scale, rotation and position set on selfGo then apply to the
            // characters as well. ClearDoubleBundle reverses this parenting.
            doubleCharater.transform.parent = selfGo.transform;
            selfGo.transform.parent = arRootObj.transform;
            selfGo.transform.localScale = new Vector3(60.0f, 60.0f, 60.0f);
            selfGo.transform.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
            selfGo.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            selfGo.SetActive(true);

            // Reached only on the fully successful path, after selfGo has been activated.
            mDoublePlayerHander.Invoke();

        }

        /// <summary>
        /// 结束的后续工作
        /// </summary>
        public void stopAllThings()
        {
            // Stopping coroutines also cancels a pending DoubleARPlayGoOn, so a teardown during
            // its 0.3 s wait stops playback from starting afterwards. The null checks allow calls
            // before any character is cached.
            StopAllCoroutines();
            
            if (mSelfCharacter != null && mSelfCharacter.animationPlayer != null)
            {
                mSelfCharacter.animationPlayer.StopPlayingFrameByFrame();
            }

            if (mOtherCharacter != null && mOtherCharacter.animationPlayer != null)
            {
                mOtherCharacter.animationPlayer.StopPlayingFrameByFrame();
            }               
        }
    }
}
