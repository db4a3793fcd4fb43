// Stand-in for the Unity engine: animation, audio, particle and canvas components (they keep their values; nothing is played).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        /// <summary>Seconds; set by the host's build (Unity reads it from the clip's curves).</summary>
        public float length;
    }

    public sealed class AnimationState
    {
        internal AnimationState() { }

        public float time { get; set; }
    }

    public sealed class Animation : Behaviour
    {
        public AnimationClip clip;

        [NonSerialized] private readonly Dictionary<string, AnimationState> mStates = new Dictionary<string, AnimationState>();

        /// <summary>The state of the clip of that name (the stand-in knows only the default clip); null when none.</summary>
        public AnimationState this[string name]
        {
            get
            {
                if (mStates.TryGetValue(name, out AnimationState state)) return state;
                if (clip == null || clip.name != name) return null;
                return mStates[name] = new AnimationState();
            }
        }

        /// <summary>Time does not advance by itself here; the clip's state keeps the time it is given.</summary>
        public bool Play() { return clip != null; }

        /// <summary>Rewinds, as Unity's.</summary>
        public void Stop()
        {
            foreach (AnimationState state in mStates.Values) state.time = 0;
        }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
    }

    public sealed class Animator : Behaviour
    {
        /// <summary>Stand-in only: the length in seconds of the animator's one state.</summary>
        public float length = 1;

        [NonSerialized] private float mStartTime;

        /// <summary>Called by the player loop when the animator becomes enabled on an active object.</summary>
        internal void Restart() { mStartTime = Time.time; }

        /// <summary>normalizedTime = time since the animator was (re)enabled or its object activated, over length.</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { normalizedTime = (Time.time - mStartTime) / length };
        }
    }

    public sealed class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        public float volume = 1;
        public AudioClip clip;

        [NonSerialized] private bool mPlaying;

        public bool isPlaying { get { return mPlaying && isActiveAndEnabled; } }

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            mPlaying = clip != null;
        }

        public void Stop() { mPlaying = false; }

        public void PlayOneShot(AudioClip clip)
        {
            if (!isActiveAndEnabled) Debug.LogWarning("Can not play a disabled audio source");
        }
    }

    public sealed class ParticleSystem : Component
    {
        private bool mEmissionEnabled = true;

        public EmissionModule emission { get { return new EmissionModule(this); } }

        /// <summary>Like Unity's module structs, a copy writes through to its particle system.</summary>
        public struct EmissionModule
        {
            private readonly ParticleSystem mSystem;

            internal EmissionModule(ParticleSystem system) { mSystem = system; }

            public bool enabled
            {
                get { return mSystem.mEmissionEnabled; }
                set { mSystem.mEmissionEnabled = value; }
            }
        }
    }

    public sealed class Canvas : Behaviour { }
}
