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
            // The profile is static game state: each test starts as a fresh install.
            Jalnetro.Resources.CharacterProfile.Reset();
        }

        public virtual void Dispose()
        {
            Host.Reset();
            Jalnetro.Resources.CharacterProfile.onSexUpdate = null;
            Jalnetro.Resources.CharacterProfile.onAssetUpdate = null;
            try { Directory.Delete(data, true); } catch (IOException) { }
        }

        private static Server sServer;

        /// <summary>The server stand-in, started once in-process on a free port; the game's setting points at it.</summary>
        protected static void StartServer()
        {
            if (sServer != null) return;
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            sServer = new Server();
            sServer.Start(port, Path.Combine(AppContext.BaseDirectory, "data"));
            Jalnetro.NetWork.JalneTroInterface.SERVER_URL = "http://127.0.0.1:" + port + "/";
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
