// Stand-in for the NatCorder video recording plug-in. A CameraRecorder renders its camera at the video
// format's framerate (by Time.time) into a texture of the format's size; StopRecording writes the frames to a
// temporary file and passes its path to the recording callback. Container.GIF gives a real animated GIF (ImageSharp).
// Container.MP4 has no encoder here: the .mp4 file holds the frames in a plain form, one text line
// "RGBA <width> <height> <framerate> <frame count>" and then each frame's RGBA bytes, top row first.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using NatCorderU.Core.Timing;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using UnityEngine;

namespace NatCorderU.Core
{
    public enum Container { MP4, GIF }

    public struct VideoFormat
    {
        internal readonly int width, height, framerate;

        public VideoFormat(int width, int height, int framerate, int bitrate, int keyframeInterval)
        {
            this.width = width;
            this.height = height;
            this.framerate = framerate;
        }
    }

    /// <summary>The stand-in records no audio.</summary>
    public struct AudioFormat
    {
        public static AudioFormat None { get { return new AudioFormat(); } }
    }

    /// <summary>The recording session: its format and the frames committed so far.</summary>
    public static class NatCorder
    {
        static Container sContainer;
        static Action<string> sCallback;
        static readonly List<byte[]> sFrames = new List<byte[]>();
        internal static VideoFormat format;

        public static bool IsRecording { get; private set; }

        public static void StartRecording(Container container, VideoFormat videoFormat, AudioFormat audioFormat, Action<string> recordingCallback)
        {
            sContainer = container;
            format = videoFormat;
            sCallback = recordingCallback;
            sFrames.Clear();
            IsRecording = true;
        }

        /// <summary>Writes the file and calls the recording callback with its path.</summary>
        public static void StopRecording()
        {
            IsRecording = false;
            string path = Path.Combine(Path.GetTempPath(), "recording-" + Guid.NewGuid().ToString("N") + (sContainer == Container.GIF ? ".gif" : ".mp4"));
            if (sContainer == Container.GIF)
                WriteGif(path);
            else
                WritePlain(path);
            sFrames.Clear();
            if (sCallback != null)
                sCallback(path);
        }

        /// <summary>One frame of RGBA bytes, top row first, of the format's size.</summary>
        internal static void CommitFrame(byte[] rgba)
        {
            if (IsRecording)
                sFrames.Add(rgba);
        }

        static void WriteGif(string path)
        {
            using (var gif = new Image<Rgba32>(format.width, format.height))
            {
                int delay = (int)Math.Round(100.0 / Math.Max(1, format.framerate));
                gif.Metadata.GetGifMetadata().RepeatCount = 0;
                foreach (byte[] frame in sFrames)
                {
                    using (var image = Image.LoadPixelData<Rgba32>(frame, format.width, format.height))
                    {
                        image.Frames.RootFrame.Metadata.GetGifMetadata().FrameDelay = delay;
                        gif.Frames.AddFrame(image.Frames.RootFrame);
                    }
                }
                if (sFrames.Count > 0)
                    gif.Frames.RemoveFrame(0);
                gif.SaveAsGif(path);
            }
        }

        static void WritePlain(string path)
        {
            using (var file = File.Create(path))
            {
                byte[] header = Encoding.ASCII.GetBytes($"RGBA {format.width} {format.height} {format.framerate} {sFrames.Count}\n");
                file.Write(header, 0, header.Length);
                foreach (byte[] frame in sFrames)
                    file.Write(frame, 0, frame.Length);
            }
        }
    }
}

namespace NatCorderU.Core.Timing
{
    /// <summary>A recording clock (the stand-in times frames by the video format's framerate).</summary>
    public interface IClock
    {
    }

    public class RealtimeClock : IClock
    {
    }
}

namespace NatCorderU.Core.Recorders
{
    /// <summary>Records its camera's view at the format's framerate into the current NatCorder recording until disposed.</summary>
    public class CameraRecorder : MonoBehaviour, IDisposable
    {
        Camera mCamera;
        RenderTexture mTarget;
        Texture2D mFrame;
        float mNextTime;

        public static CameraRecorder Create(Camera camera, IClock clock)
        {
            CameraRecorder recorder = camera.gameObject.AddComponent<CameraRecorder>();
            recorder.mCamera = camera;
            int w = NatCorder.format.width, h = NatCorder.format.height;
            recorder.mTarget = new RenderTexture(w, h, 24);
            recorder.mFrame = new Texture2D(w, h, TextureFormat.RGB24, false);
            recorder.mNextTime = Time.time;
            return recorder;
        }

        /// <summary>After the cameras have rendered, when a frame is due: renders the camera into the format-sized texture and commits it.</summary>
        void OnRenderObject()
        {
            if (mCamera == null || !NatCorder.IsRecording || Time.time < mNextTime - 0.001f)
                return;
            mNextTime += 1f / NatCorder.format.framerate;
            RenderTexture cameraTarget = mCamera.targetTexture, active = RenderTexture.active;
            mCamera.targetTexture = mTarget;
            mCamera.Render();
            mCamera.targetTexture = cameraTarget;
            RenderTexture.active = mTarget;
            mFrame.ReadPixels(new Rect(0, 0, mFrame.width, mFrame.height), 0, 0, false);
            RenderTexture.active = active;

            int w = mFrame.width, h = mFrame.height;
            var rgba = new byte[w * h * 4];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    // Unity's rows run bottom up; the frame's top down.
                    Color32 c = mFrame.GetPixel(x, h - 1 - y);
                    int i = (y * w + x) * 4;
                    rgba[i] = c.r;
                    rgba[i + 1] = c.g;
                    rgba[i + 2] = c.b;
                    rgba[i + 3] = c.a;
                }
            }
            NatCorder.CommitFrame(rgba);
        }

        public void Dispose()
        {
            mCamera = null;
            Destroy(this);
        }
    }
}
