using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;

namespace Jalnetro.Tests
{
    /// <summary>
    /// Each test starts the host as the example does, in a fresh data folder, and tears the engine down after.
    /// The engine stand-in is global state, so the tests run one at a time.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string data = Path.Combine(Path.GetTempPath(), "jalnetro-test-" + Guid.NewGuid().ToString("N"));

        protected GameTest()
        {
            Program.Start(data);
            NativeHost.Calls();
        }

        public virtual void Dispose()
        {
            Host.Reset();
            try { Directory.Delete(data, true); } catch (IOException) { }
        }

        /// <summary>Runs frames until the condition holds; false when it never does.</summary>
        protected static bool RunUntil(Func<bool> condition, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
            {
                Host.RunFrame();
                System.Threading.Thread.Sleep(1);
            }
            return condition();
        }

        /// <summary>The calls the game made to the host since the last read.</summary>
        protected static string[] Native() { return NativeHost.Calls(); }

        protected static bool Called(string[] calls, string line) { return calls.Any(c => c.Contains(line)); }
    }
}
