/*
 * Plays scenarios on a single character. ARPlay takes the Scenario from a given object and parents
 * it near MyCharacter, replacing and destroying any previous one. It then applies the stored
 * volume to the scenario's AudioSource and hands the scenario to MyCharacter's animation player.
 * ARStop stops one scenario, and stopAll stops all frame-by-frame playback and this object's
 * coroutines.
 */
using Jalnetro.Characters;
using UnityEngine;
using Utils;
using Utils.AssetManagement;

namespace Jalnetro.AR
{
    /// <summary>
    /// 负责载入并播放保存在本地的Scenario信息。
    /// </summary>
    public class ScenarioPlayer : MonoSingleton<ScenarioPlayer>
    {
        const string DEF_SCENARIO = "[default]";

        private string mDefaultScenarioAssetID;

        /// <summary>
        /// 真实主人
        /// </summary>
        public Character MyCharacter;

        private LoadTask mCurrentTask;
        /// <summary>
        /// Only the most recently played scenario is tracked; the volume setter and audioSrc read
        /// from it.
        /// </summary>
        private Resources.Scenario mCurrentScenario;
        private float mCachedPlayingTime;
        private float mVolume;
        private AudioSource audioSrc
        {
            get
            {
                if (mCurrentScenario == null)
                    return null;
                return mCurrentScenario.GetComponent<AudioSource>();
            }
        }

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

        protected override void Awake()
        {
            base.Awake();


        }

        void Start()
        {
            volume = 1;
        }

        void Update()
        {

        }

        public void ARPlay(GameObject _obj)
        {
            Resources.Scenario cenario = _obj.GetComponent<Resources.Scenario>();
            Debug.Log("ARPLayscenario==" + cenario);
            Debug.Log("1 -- cenario.animationPlayer == " + cenario.animationPlayer);
            if (mCurrentScenario == null)
            {
                // The first scenario goes under the character itself. Later ones go under the
                // character's parent, and the previous scenario object is destroyed. Passing false
                // keeps each scenario's local transform values.
                cenario.transform.SetParent(MyCharacter.transform, false);
            }
            else
            {
                // replace
                cenario.transform.SetParent(MyCharacter.transform.parent, false);
                Destroy(mCurrentScenario.gameObject);
            }

            mCurrentScenario = cenario;

            // Each scenario has its own AudioSource, so the stored volume is applied again to the
            // new one.
            if (audioSrc != null)
                audioSrc.volume = mVolume;
            Debug.Log("MyCharacter.animationPlayer == start" + MyCharacter.animationPlayer);
            Debug.Log("MyCharacter.animationPlayer == 2 == " + cenario);
            MyCharacter.animationPlayer.Play(cenario);
            Debug.Log("MyCharacter.animationPlayer == end" + cenario);

               
        }

        public void ARStop(GameObject _obj)
        {
           Resources.Scenario  cenario = _obj.GetComponent<Resources.Scenario>();
            // Objects without a Scenario component are ignored.
            if (cenario != null)
            {
                MyCharacter.animationPlayer.Stop(cenario);
            }
        }

        public void stopAll()
        {
          
            // Also cancels any coroutine started on this player before stopping frame-by-frame
            // playback.
            StopAllCoroutines();
            if (MyCharacter.animationPlayer) {
                MyCharacter.animationPlayer.StopPlayingFrameByFrame();
            }
            
           

        }
    }
}
