// Stand-in for the Unity engine: the video player (it keeps its url and playing state; nothing is decoded).
using System;

namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        public string url;

        [NonSerialized] private bool mPlaying;

        public bool isPlaying { get { return mPlaying && isActiveAndEnabled; } }

        public void Play() { mPlaying = true; }

        public void Stop() { mPlaying = false; }
    }
}
