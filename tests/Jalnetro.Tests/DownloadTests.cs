/*
 * Drives the download scene through the message the host sends and checks the native calls, the
 * files under the asset folder and the profile state it leaves. The server runs in-process and is
 * started by the constructor. Native drains its buffer on each read, so Send and the failure test
 * copy every call into mCalls before the asserts search it. Tests that need a failing server swap
 * the static server URL for a closed local port and restore it in finally, because later tests
 * read the same setting. Tests that touch download tasks first wait on manifestReady, and only
 * then look the tasks up.
 */
using System.Collections.Generic;
using System.IO;
using Jalnetro.NetWork;
using Jalnetro.Resources;
using UnityEngine;
using Utils.AssetManagement;
using Xunit;

namespace Jalnetro.Tests
{
    /// <summary>DownloadManager.DownloadCharacterFeatures and the asset rules it rests on.</summary>
    public class DownloadTests : GameTest
    {
        private const string HEAD = "assets/female/head/head_heart";
        private const string HAIR = "assets/female/hair/hair_ponytail";
        /// <summary>
        /// Part 1 carries the head and part 5 the hair. Sex 1 reads back as Sex.female.
        /// NewerLocalProfileIsKept raises lastUpdateTime 250000000 to make a local copy newer than
        /// this one.
        /// </summary>
        private const string PROFILE = "{\"sex\":1,\"lastUpdateTime\":250000000,\"selectedFeatures\":["
            + "{\"part\":1,\"assetID\":\"" + HEAD + "\",\"color\":{\"r\":230,\"g\":190,\"b\":160,\"a\":255}},"
            + "{\"part\":5,\"assetID\":\"" + HAIR + "\",\"color\":{\"r\":150,\"g\":30,\"b\":60,\"a\":255}}]}";

        /// <summary>Frames to wait for the server: real time passes 1 ms a frame, and a cold start is slow.</summary>
        private const int NET_FRAMES = 5000;

        /// <summary>
        /// Every native call seen during a test. A call not copied here when Native is read is gone
        /// for later asserts.
        /// </summary>
        private readonly List<string> mCalls = new List<string>();

        public DownloadTests()
        {
            // StartServer returns at once after the first test, so the URL it set stays unless a
            // test changes it; the URL-swapping tests restore it for that reason.
            StartServer();
        }

        private static string ProfilePath { get { return AssetLoader.assetPath + CharacterProfile.FILE_NAME; } }

        /// <summary>Loads the scene, sends the host's message and runs until the host gets the status.</summary>
        private void Send(string json)
        {
            // The scene must be loaded first so that the DownloadManager object exists to be
            // found.
            Host.LoadScene("Download");
            GameObject.Find("DownloadManager").SendMessage("DownloadCharacterFeatures", json);
            // The loop stops on the first status call, whatever its value; callers then look for
            // True or False in mCalls.
            Assert.True(RunUntil(() => { mCalls.AddRange(Native()); return Called(mCalls.ToArray(), "_unityDownloadDataStatus"); }, NET_FRAMES));
        }

        /// <summary>Points the game at a port of this machine that nobody answers; returns the URL it had.</summary>
        private static string PointTheServerAtAClosedPort()
        {
            string url = JalneTroInterface.SERVER_URL;
            // Port 0 lets the system pick a free port. Stopping the listener straight after leaves
            // nothing listening there, so connections to that URL fail.
            var closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            closed.Start();
            JalneTroInterface.SERVER_URL = "http://127.0.0.1:" + ((System.Net.IPEndPoint)closed.LocalEndpoint).Port + "/";
            closed.Stop();
            return url;
        }

        [Fact]
        public void DownloadsTheFeaturesThenAppliesAndSavesTheProfile()
        {
            Send(PROFILE);

            // Called matches with Contains, so text after "True" would still pass.
            Assert.True(Called(mCalls.ToArray(), "_unityDownloadDataStatus True"));
            Assert.True(Called(mCalls.ToArray(), "_unityDownloadProcess "));
            foreach (string id in new[] { HEAD, HAIR })
            {
                // Each feature must be both registered and present on disk under the file name its
                // metadata gives.
                Assert.True(ResourceManager.instance.HasLocalAsset(id));
                Assert.True(File.Exists(AssetLoader.assetPath + AssetLoader.instance.GetLocalAssetMetaData(id).file));
            }
            CharacterProfile saved = JsonUtility.FromJson<CharacterProfile>(File.ReadAllText(ProfilePath));
            Assert.Equal(Sex.female, saved.sex);
            Assert.Equal(HAIR, saved.GetSelectedFeature(AssetType.hair).assetID);
            Assert.Equal(HEAD, CharacterProfile.instance.GetSelectedFeature(AssetType.head).assetID);
            // The sex's GIF assets follow in the background, not the other sex's.
            Assert.True(RunUntil(() => ResourceManager.instance.HasLocalAsset("assets/female/gif/hello_female"), NET_FRAMES));
            Assert.False(ResourceManager.instance.HasLocalAsset("assets/male/gif/hello_male"));
        }

        [Theory]
        [InlineData("")]
        [InlineData("{}")]
        [InlineData("{\"sex\":1,\"lastUpdateTime\":1,\"selectedFeatures\":[{\"part\":1,\"assetID\":\"" + HEAD + "\"},{\"part\":5,\"assetID\":\"assets/female/hair/hair_mohawk\"}]}")]
        public void EmptyFeaturelessOrUnknownAssetProfileAnswersFalse(string json)
        {
            Send(json);

            Assert.True(Called(mCalls.ToArray(), "_unityDownloadDataStatus False"));
            Assert.False(File.Exists(ProfilePath));
            Assert.False(ResourceManager.instance.HasLocalAsset(HEAD));
        }

        [Fact]
        public void FailedFeatureDownloadAnswersFalseAndAppliesNothing()
        {
            Host.LoadScene("Download");
            // The manifest loads from the live server before the URL is swapped, so only the
            // feature downloads hit the closed port.
            Assert.True(RunUntil(() => AssetDownloader.instance.manifestReady, NET_FRAMES));
            string url = PointTheServerAtAClosedPort();
            try
            {
                // The tasks can be looked up right after the message, before any frame has run
                // them, which is when their retry count is cut.
                GameObject.Find("DownloadManager").SendMessage("DownloadCharacterFeatures", PROFILE);
                // The tasks give up at their first failure.
                foreach (string id in new[] { HEAD, HAIR })
                    AssetDownloader.instance.GetDownloadTask(id).maxRetryCount = 0;
                Assert.True(RunUntil(() => { mCalls.AddRange(Native()); return Called(mCalls.ToArray(), "_unityDownloadDataStatus"); }, NET_FRAMES));
            }
            finally
            {
                // Restoring here also covers a failed assert, so later tests do not inherit the
                // closed port.
                JalneTroInterface.SERVER_URL = url;
            }

            Assert.True(Called(mCalls.ToArray(), "_unityDownloadDataStatus False"));
            Assert.False(File.Exists(ProfilePath));
        }

        [Fact]
        public void NewerLocalProfileIsKept()
        {
            // lastUpdateTime 250000000 becomes 2000000000, so the file on disk is newer than the
            // profile that is sent.
            string local = PROFILE.Replace("250000000", "2000000000");
            Directory.CreateDirectory(AssetLoader.assetPath);
            File.WriteAllText(ProfilePath, local);

            Send(PROFILE.Replace(HAIR, "assets/female/hair/hair_bob"));

            Assert.True(Called(mCalls.ToArray(), "_unityDownloadDataStatus True"));
            Assert.Equal(local, File.ReadAllText(ProfilePath));
            Assert.Equal(HAIR, CharacterProfile.instance.GetSelectedFeature(AssetType.hair).assetID);
            Assert.False(ResourceManager.instance.HasLocalAsset("assets/female/hair/hair_bob"));
        }

        [Fact]
        public void ManifestGivesTasksForMissingAndOutdatedAssetsOnly()
        {
            // Local: head_oval up to date, hair_bob an older version, a colour the server's extra info lacks.
            const string OLD_FILE = "assets/female/hair/hair_bob_1500000000";
            Directory.CreateDirectory(AssetLoader.assetPath + "assets/female/hair");
            File.WriteAllText(AssetLoader.assetPath + OLD_FILE, "old");
            File.WriteAllText(AssetLoader.assetPath + "manifest.json", "{\"version\":0,\"extraInfo\":\"{\\\"assetOrder\\\":[],"
                + "\\\"commonFeatureColors\\\":[],\\\"maleFeatureColors\\\":[{\\\"type\\\":2,\\\"colors\\\":[{\\\"r\\\":1,\\\"g\\\":2,\\\"b\\\":3,\\\"a\\\":255}]}],"
                + "\\\"femaleFeatureColors\\\":[]}\",\"assets\":["
                + "{\"ID\":\"assets/female/head/head_oval\",\"version\":1,\"file\":\"assets/female/head/head_oval_1546300800\",\"extraInfo\":\"{}\"},"
                + "{\"ID\":\"assets/female/hair/hair_bob\",\"version\":0,\"file\":\"" + OLD_FILE + "\",\"extraInfo\":\"{}\"}]}");

            Host.LoadScene("Download");
            AssetDownloader downloader = AssetDownloader.instance;
            Assert.True(RunUntil(() => downloader.manifestReady, NET_FRAMES));

            // head_oval matches the server and gets no task. HAIR is absent locally and gets one.
            // hair_mohawk is unknown to the server and gets none.
            Assert.Null(downloader.GetDownloadTask("assets/female/head/head_oval"));
            Assert.NotNull(downloader.GetDownloadTask(HAIR));
            Assert.Null(downloader.GetDownloadTask("assets/female/hair/hair_mohawk"));
            AssetManifestExtraData extra = ResourceManager.instance.assetManifestExtra;
            // The colour from the local extra info survives loading. The local asset order is
            // empty, so its hair_bob entry must come from the server's manifest.
            Assert.Equal(new Color32(1, 2, 3, 255), extra.GetColors(Sex.male, AssetType.eyeshape)[0]);
            Assert.Contains("ui/thumbnail/hair/hair_bob", extra.assetOrder);

            // The outdated asset downloads in place of the old file.
            DownloadTask task = downloader.DownloadAsset("assets/female/hair/hair_bob", 0);
            Assert.NotNull(task);
            // A finished task is no longer returned by GetDownloadTask, and this wait relies on
            // that.
            Assert.True(RunUntil(() => downloader.GetDownloadTask("assets/female/hair/hair_bob") == null, NET_FRAMES));
            Assert.Equal(1, AssetLoader.instance.GetLocalAssetMetaData("assets/female/hair/hair_bob").version);
            // The file the local manifest named is deleted, and the file named by the new metadata
            // exists.
            Assert.False(File.Exists(AssetLoader.assetPath + OLD_FILE));
            Assert.True(File.Exists(AssetLoader.assetPath + task.assetMetaData.file));
        }

        [Fact]
        public void FailedDownloadRetriesUpToMaxRetryCountThenCanStartOver()
        {
            Host.LoadScene("Download");
            AssetDownloader downloader = AssetDownloader.instance;
            Assert.True(RunUntil(() => downloader.manifestReady, NET_FRAMES));

            DownloadTask task = downloader.GetDownloadTask(HAIR);
            // With two retries the test expects two "retry" log lines but a single completion
            // event.
            task.maxRetryCount = 2;
            var results = new List<bool>();
            task.onDownloadComplete += (sender, success) => results.Add(success);
            int retries = 0;
            // The log event is static, so this counter is removed in finally to keep it from
            // counting in later tests.
            Application.LogCallback count = (condition, stack, type) => { if (condition.Contains("retry")) retries++; };
            Application.logMessageReceived += count;
            string url = PointTheServerAtAClosedPort();
            try
            {
                DownloadProcess process = downloader.DownloadAssets(new[] { task });
                Assert.True(RunUntil(() => results.Count > 0, NET_FRAMES));
                Assert.Equal(new[] { false }, results);
                Assert.Equal(2, retries);
                Assert.Equal(2, process.errorCode);

                // A failed task handed over again starts over and succeeds once the server answers.
                JalneTroInterface.SERVER_URL = url;
                // The same task object is handed over again, and its handler keeps collecting,
                // which is why the results become false then true.
                process = downloader.DownloadAssets(new[] { task });
                // The wait is on errorCode leaving 0, the value it holds while the process runs.
                Assert.True(RunUntil(() => process.errorCode != 0, NET_FRAMES));
                Assert.Equal(1, process.errorCode);
                Assert.Equal(1f, process.progress);
                Assert.Equal(new[] { false, true }, results);
            }
            finally
            {
                JalneTroInterface.SERVER_URL = url;
                Application.logMessageReceived -= count;
            }
        }
    }
}
