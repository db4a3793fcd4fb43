using System;
using System.Runtime.InteropServices;

namespace Example
{
    /// <summary>The host's side of the native stand-in: set its answers, read the calls the game made.</summary>
    public static class NativeHost
    {
        [DllImport("VisageTrackerUnityPlugin")]
        private static extern void host_set(string name, string value);

        [DllImport("VisageTrackerUnityPlugin")]
        private static extern string host_calls();

        public static void Set(string name, string value) { host_set(name, value); }

        /// <summary>The `native: ...` lines since the last call.</summary>
        public static string[] Calls()
        {
            return (host_calls() ?? "").Split('\n', StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
