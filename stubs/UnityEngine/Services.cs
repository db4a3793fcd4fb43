// Stand-in for the Unity engine: Debug, Application, Screen, Time and Input. Input, the screen size and the
// data path are set by the host program: that is the device's part.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, "", message); }

        public static void LogWarning(object message) { Write(LogType.Warning, "WARNING: ", message); }

        public static void LogError(object message) { Write(LogType.Error, "ERROR: ", message); }

        public static void LogException(Exception e) { Write(LogType.Exception, "EXCEPTION: ", e); }

        private static void Write(LogType type, string prefix, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(prefix + text);
            Application.RaiseLog(text, type);
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum RuntimePlatform { OSXEditor = 0, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string text, LogType type)
        {
            var handler = logMessageReceived;
            // The stack trace is always passed empty here, whereas Unity fills it in for errors
            // and exceptions.
            if (handler != null) handler(text, "", type);
        }

        private static string sDataPath = Path.Combine(Path.GetTempPath(), "jalnetro-data");

        /// <summary>Set by the host.</summary>
        public static string persistentDataPath
        {
            get { return sDataPath; }
            set { sDataPath = value; PlayerPrefs.Forget(); }
        }

        /// <summary>
        /// Here the host sets platform, internetReachability, persistentDataPath and Screen's width
        /// and height, all read-only in Unity. platform starts as IPhonePlayer whatever machine
        /// runs it.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.IPhonePlayer;

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;

        public static int height { get; set; } = 1920;
    }

    /// <summary>Time advances a fixed step a frame, so runs repeat.</summary>
    public static class Time
    {
        public const float STEP = 1f / 30f;

        public static float time { get; private set; }

        /// <summary>
        /// deltaTime is the fixed 1/30 s here, where Unity measures the real length of the last
        /// frame.
        /// </summary>
        public static float deltaTime { get { return STEP; } }

        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            time = frameCount * STEP;
        }

        internal static void Clear()
        {
            frameCount = 0;
            time = 0;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public class Gyroscope
    {
        public Vector3 gravity { get; set; }
    }

    public enum KeyCode { None = 0, Space = 32, A = 97, C = 99, D = 100, L = 108, M = 109, P = 112, Z = 122, Escape = 27 }

    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    /// <summary>Keys, touches, mouse and gyro as the host sets them.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> sHeld = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> sPressed = new HashSet<KeyCode>(), sReleased = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> sDown = new HashSet<KeyCode>(), sUp = new HashSet<KeyCode>();
        private static Touch[] sTouches = new Touch[0];

        public static Vector3 mousePosition { get; set; }

        public static Gyroscope gyro { get; private set; } = new Gyroscope();

        public static Touch[] touches { get { return (Touch[])sTouches.Clone(); } }

        public static int touchCount { get { return sTouches.Length; } }

        public static Touch GetTouch(int index) { return sTouches[index]; }

        public static bool GetKey(KeyCode key) { return sHeld.Contains(key); }

        public static bool GetKeyDown(KeyCode key) { return sDown.Contains(key); }

        public static bool GetKeyUp(KeyCode key) { return sUp.Contains(key); }

        /// <summary>Host: a key goes down or up; GetKeyDown/GetKeyUp report it during the next frame.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down && sHeld.Add(key)) sPressed.Add(key);
            if (!down && sHeld.Remove(key)) sReleased.Add(key);
        }

        /// <summary>Host: the touches of the coming frames, until set again.</summary>
        public static void SetTouches(params Touch[] touches) { sTouches = touches; }

        internal static void BeginFrame()
        {
            sDown.UnionWith(sPressed);
            sUp.UnionWith(sReleased);
            sPressed.Clear();
            sReleased.Clear();
        }

        internal static void EndFrame()
        {
            sDown.Clear();
            sUp.Clear();
        }

        internal static void Clear()
        {
            sHeld.Clear();
            sPressed.Clear();
            sReleased.Clear();
            EndFrame();
            sTouches = new Touch[0];
            mousePosition = Vector3.zero;
            gyro = new Gyroscope();
        }
    }
}
