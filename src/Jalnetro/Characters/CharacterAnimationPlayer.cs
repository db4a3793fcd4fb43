using System;
using System.Collections;
using System.Collections.Generic;
using Jalnetro.Resources;
using UnityEngine;

namespace Jalnetro.Characters
{
    /// <summary>
    /// Plays a scenario's animations for the character that owns this player: in time (Play), or
    /// one sample at a time so that each frame can be captured (PlayFrameByFrame and the 15 FPS
    /// variants). One frame-by-frame playback runs at a time. Playing sets the clips' state time;
    /// it must sit on the character (a scene object), since it runs in Update and coroutines.
    /// </summary>
    public class CharacterAnimationPlayer : MonoBehaviour
    {
        /// <summary>
        /// Changes on every start and stop, so a playback that was stopped from inside its own
        /// callback does not go on.
        /// </summary>
        private int mPlaybackID;

        /// <summary>
        /// The animations started by Play, with the time they started.
        /// </summary>
        private Dictionary<Animation, float> mPlayStartTimes = new Dictionary<Animation, float>();

        /// <summary>
        /// The scenario sounds started by Play.
        /// </summary>
        private List<AudioSource> mPlaySounds = new List<AudioSource>();

        /// <summary>
        /// Starts every Animation of the scenario from its beginning, and the scenario's sound.
        /// Each frame the clips' time is set to the time since the start, until the clip ends; the
        /// clip then holds its last pose.
        /// </summary>
        public void Play(Scenario scenario)
        {
            foreach (Animation animation in GetAnimations(scenario))
            {
                animation.Play();
                mPlayStartTimes[animation] = Time.time;
            }
            if (scenario.audioSource != null)
            {
                scenario.audioSource.Play();
                mPlaySounds.Add(scenario.audioSource);
            }
        }

        /// <summary>
        /// Stops and rewinds the scenario's animations and stops its sound.
        /// </summary>
        public void Stop(Scenario scenario)
        {
            foreach (Animation animation in GetAnimations(scenario))
            {
                animation.Stop();
                mPlayStartTimes.Remove(animation);
            }
            if (scenario.audioSource != null)
            {
                scenario.audioSource.Stop();
            }
        }

        private void Update()
        {
            if (mPlayStartTimes.Count == 0)
            {
                return;
            }
            foreach (KeyValuePair<Animation, float> item in new List<KeyValuePair<Animation, float>>(mPlayStartTimes))
            {
                Animation animation = item.Key;
                // A destroyed scenario drops out.
                if (animation == null || animation.clip == null)
                {
                    mPlayStartTimes.Remove(animation);
                    continue;
                }
                float time = Time.time - item.Value;
                animation[animation.clip.name].time = Mathf.Min(time, animation.clip.length);
                if (time >= animation.clip.length)
                {
                    mPlayStartTimes.Remove(animation);
                }
            }
        }

        /// <summary>
        /// Samples the clips at 0, 1/frameRate, 2/frameRate, ... up to the longest clip, one sample
        /// a frame. After each sample has been rendered, onFrame(hasNextFrame) is called; it is
        /// false for the last sample. Playback stops after the last sample.
        /// </summary>
        public void PlayFrameByFrame(Scenario scenario, Action<bool> onFrame, int frameRate)
        {
            StartPlayback(scenario, onFrame, frameRate, false, false);
        }

        /// <summary>
        /// For real-time recording: the samples follow each other every 1/frameRate seconds, so the
        /// recording runs at the clip's speed. At the end of each pass onFrame(false) is called and,
        /// unless the callback stopped the playback, the clip starts over from its first sample.
        /// </summary>
        public void PlayFrameByFrameFor15FPS(Scenario scenario, Action<bool> onFrame, int frameRate)
        {
            StartPlayback(scenario, onFrame, frameRate, true, true);
        }

        /// <summary>
        /// As PlayFrameByFrameFor15FPS, but a single pass.
        /// </summary>
        public void PlayFrameByFrameFor15FPSOneTime(Scenario scenario, Action<bool> onFrame, int frameRate)
        {
            StartPlayback(scenario, onFrame, frameRate, true, false);
        }

        /// <summary>
        /// Stops every playback of this player, frame by frame or started by Play with its sound
        /// (the scenario players' stop-all calls rely on this); the clips keep their current time.
        /// </summary>
        public void StopPlayingFrameByFrame()
        {
            mPlaybackID++;
            StopAllCoroutines();
            mPlayStartTimes.Clear();
            foreach (AudioSource sound in mPlaySounds)
            {
                // A destroyed scenario's sound is gone with it.
                if (sound != null)
                {
                    sound.Stop();
                }
            }
            mPlaySounds.Clear();
        }

        private void StartPlayback(Scenario scenario, Action<bool> onFrame, int frameRate, bool realTime, bool loop)
        {
            StopPlayingFrameByFrame();
            StartCoroutine(PlayFrames(GetAnimations(scenario), onFrame, frameRate, realTime, loop, mPlaybackID));
        }

        private IEnumerator PlayFrames(List<Animation> animations, Action<bool> onFrame, int frameRate, bool realTime, bool loop, int playbackID)
        {
            // The frame count covers the longest clip: a 1 s clip at 15 FPS gives 15 samples,
            // 0 to 14/15 s. Without clips there is still one sample.
            float longest = 0f;
            foreach (Animation animation in animations)
            {
                if (animation.clip != null)
                {
                    longest = Mathf.Max(longest, animation.clip.length);
                }
            }
            int frameCount = Mathf.Max(1, Mathf.CeilToInt(longest * frameRate));

            do
            {
                for (int i = 0; i < frameCount; i++)
                {
                    Sample(animations, (float)i / frameRate);
                    if (realTime)
                    {
                        yield return new WaitForSeconds(1f / frameRate);
                    }
                    else
                    {
                        // The callback captures the frame, so it runs once the frame is rendered.
                        yield return new WaitForEndOfFrame();
                    }

                    if (onFrame != null)
                    {
                        onFrame(i < frameCount - 1);
                    }
                    if (playbackID != mPlaybackID)
                    {
                        yield break;
                    }
                    if (!realTime)
                    {
                        yield return null;
                    }
                }
            } while (loop);
        }

        private static void Sample(List<Animation> animations, float time)
        {
            foreach (Animation animation in animations)
            {
                if (animation.clip != null)
                {
                    // Clips shorter than the longest one hold their last pose.
                    animation[animation.clip.name].time = Mathf.Min(time, animation.clip.length);
                }
            }
        }

        private static List<Animation> GetAnimations(Scenario scenario)
        {
            List<Animation> animations = new List<Animation>();
            foreach (Transform node in scenario.animations)
            {
                Animation animation = node.GetComponent<Animation>();
                if (animation != null)
                {
                    animations.Add(animation);
                }
                else
                {
                    Debug.LogError("No Animation component on " + node.name);
                }
            }
            return animations;
        }
    }
}
