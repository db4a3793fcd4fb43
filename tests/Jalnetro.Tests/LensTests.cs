using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Example;
using UnityEngine;
using Xunit;

namespace Jalnetro.Tests
{
    /// <summary>The face lens (HomePreview, MouthPos, GetEndTime) and the rules it rests on.</summary>
    public class LensTests : GameTest
    {
        /// <summary>Face 0 and face 1 poses: translation, then rotation.</summary>
        private const string POSES = "0.1 0.2 0.5 10 20 30 -0.1 0 0.6 0 5 0";

        public LensTests()
        {
            // The host's answers and the lens flag outlive a test: every test starts from none.
            foreach (string name in new[] { "_get3DData", "_getMouth3DPoint", "_getFaceModel" }) NativeHost.Set(name, "");
            NativeHost.Set("_getMultipleFaceIfFaceIn", "0 0 0 0");
            NativeHost.Set("_getMouthOpen", "0");
            NativeHost.Set("_getEyeBrow", "0");
            NativeHost.Set("_getDeviceDirection", "0");
            Singleton.GetInstance().bLensRunNow = false;
        }

        public override void Dispose()
        {
            base.Dispose();
            Singleton.GetInstance().bLensRunNow = false;
        }

        /// <summary>Loads the scene with the host's face count and starts the lens as the host does; setup changes
        /// the lens as its bundle would, before it starts.</summary>
        private static void StartLens(string scene, int faces, System.Action<HomePreview> setup = null)
        {
            NativeHost.Set("_getFaceCount", faces.ToString());
            Host.LoadScene(scene);
            setup?.Invoke(Object.FindObjectOfType<HomePreview>());
            Host.RunFrames(2);
            GameObject.Find("LensHome").SendMessage("StartLens", "");
        }

        private static Transform Find(string name) { return GameObject.Find(name).transform; }

        /// <summary>"Beard" is the hide object under the first face's hat (the clones have their own).</summary>
        private static bool Active(string name)
        {
            return (name == "Beard" ? Find("3Dmodel").Find(name).gameObject : Program.Find(name)).activeSelf;
        }

        private static Mesh Mask()
        {
            object filter = typeof(HomePreview).GetField("meshFilter", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(Object.FindObjectOfType<HomePreview>());
            return ((MeshFilter)filter).mesh;
        }

        private static void AssertNear(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) < 1e-3f, "expected " + expected + ", was " + actual);
        }

        [Fact]
        public void PlacesEveryTrackedFaceAndPlaysTheMouthActionOnce()
        {
            var log = new List<string>();
            Application.LogCallback keep = (text, stack, type) => log.Add(text);
            Application.logMessageReceived += keep;
            StartLens("lens", 2, preview =>
            {
                // Components that are no script: a hum that stops on the action, a glow animator that plays on it.
                preview.ActionHideComponent = new[] { preview.ActionHideComponent[0], new GameObject("Hum").AddComponent<AudioSource>() };
                preview.ActionShowComponent = new[] { preview.ActionShowComponent[0], new GameObject("Glow").AddComponent<Animator>() };
            });
            Assert.Equal(new Vector3(0.66f, 0.66f, 0.66f), Find("3Dmodel").localScale);
            Assert.Equal(new Vector3(0.66f, 0.66f, 0.66f), Find("Glasses(Clone)").localScale);
            // The screen animation's 2x2 sheet steps to the next cell every 0.1 s, from the top left.
            var sheet = Program.Find("ScreenAnimation").GetComponent<UnityEngine.UI.RawImage>();
            Assert.Equal(new Rect(0, 0.5f, 0.5f, 0.5f), sheet.uvRect);
            float x = sheet.uvRect.x;
            Host.RunFrames(3);
            Assert.NotEqual(x, sheet.uvRect.x);

            NativeHost.Set("_getMultipleFaceIfFaceIn", "1 1");
            NativeHost.Set("_get3DData", POSES);
            NativeHost.Set("_getMouthOpen", "1");
            Host.RunFrame();
            AssertNear(new Vector3(0.1f, 0.2f, 0.5f), Find("Glasses").position);
            AssertNear(new Vector3(-0.1f, 0, 0.6f), Find("3Dmodel(Clone)").position);
            Assert.True(Active("Hearts") && Active("Stars") && !Active("Beard"));
            Assert.True(Program.Find("Sparks").GetComponent<ParticleSystem>().emission.enabled);
            Assert.False(Program.Find("Smoke").GetComponent<ParticleSystem>().emission.enabled);
            Assert.True(Program.Find("Pop").GetComponent<AudioSource>().enabled);
            Assert.False(Program.Find("MouthHint").GetComponent<UnityEngine.UI.RawImage>().enabled);
            Assert.True(!Program.Find("Hum").GetComponent<AudioSource>().enabled && Program.Find("Glow").GetComponent<Animator>().enabled);

            // Stars (0.5 s) end first; the action re-arms once Hearts (1 s) has ended too.
            NativeHost.Set("_getMouthOpen", "0");
            Host.RunFrames(20);
            Assert.True(Active("Hearts") && !Active("Stars"));
            Application.logMessageReceived -= keep;
            Assert.Contains("hearts_0 (UnityEngine.Sprite)", log);
            Host.RunFrames(15);
            Assert.True(!Active("Hearts") && Active("Beard"));
            Assert.True(Program.Find("Hum").GetComponent<AudioSource>().enabled && !Program.Find("Glow").GetComponent<Animator>().enabled);

            // The second face leaves: its props are parked far away.
            NativeHost.Set("_getMultipleFaceIfFaceIn", "1 0");
            Host.RunFrame();
            Assert.Equal(10000f, Find("3Dmodel(Clone)").position.z);
            Assert.Equal(0.5f, Find("3Dmodel").position.z, 3);
        }

        /// <summary>The host's angle picks the orientation; the face's axes are swapped and negated to match and
        /// the angle is added on z.</summary>
        [Theory]
        [InlineData(0, 0.1f, 0.2f, 10, 20, 30)]
        [InlineData(90, -0.2f, 0.1f, -20, -10, 120)]
        [InlineData(270, 0.2f, -0.1f, 20, 10, 300)]
        [InlineData(180, -0.1f, -0.2f, -10, -20, 210)]
        [InlineData(45, -0.1f, -0.2f, -10, -20, 75)]
        public void MapsTheFaceToTheDeviceOrientation(int angle, float x, float y, float rx, float ry, float rz)
        {
            NativeHost.Set("_getDeviceDirection", angle.ToString());
            StartLens("lens", 1);
            NativeHost.Set("_getMultipleFaceIfFaceIn", "1");
            NativeHost.Set("_get3DData", POSES);
            Host.RunFrame();

            Transform hat = Find("3Dmodel");
            AssertNear(new Vector3(x, y, 0.5f), hat.position);
            Quaternion expected = Quaternion.Euler(rx, ry, rz);
            Assert.True(Mathf.Abs(expected.x * hat.rotation.x + expected.y * hat.rotation.y + expected.z * hat.rotation.z
                + expected.w * hat.rotation.w) > 0.9999f, "rotation " + hat.eulerAngles);
        }

        /// <summary>ShowAfterAction shows the mask (host mesh, UVs by the coordinates file) while the mouth is open;
        /// no tracked face ignores the mouth but not Space. HideAfterAction with the held eyebrow action: the
        /// mask shows at rest, and the effect follows the eyebrow's edges.</summary>
        [Fact]
        public void ShowsTheMaskAsItsTypeSaysAndHoldsTheEyebrowAction()
        {
            // On a device whose locale writes decimals with a comma, the coordinates file reads as written.
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                StartLens("lens", 1);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            NativeHost.Set("_getFaceModel", "4 0 0 1 1 0 1 1 1 1 0 1 1 2 0 1 2 0 2 3");
            NativeHost.Set("_getMouthOpen", "1");
            Host.RunFrame();
            Assert.False(Active("Hearts"));
            Assert.Empty(Mask().vertices);

            NativeHost.Set("_getMultipleFaceIfFaceIn", "1");
            Host.RunFrame();
            Mesh mask = Mask();
            // The mask's mesh is on a MeshFilter of the lens object, where it can be drawn.
            Assert.Same(mask, GameObject.Find("HomePreview").GetComponent<MeshFilter>().mesh);
            Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, mask.triangles);
            Assert.Equal(new Vector3(1, 1, 1), mask.vertices[2]);
            Assert.Equal(new Vector2(0.9f, 0.9f), mask.uv[2]);
            Assert.Equal(new Vector2(0.1f, 0.9f), mask.uv[3]);
            NativeHost.Set("_getMouthOpen", "0");
            Host.RunFrame();
            Assert.Empty(Mask().vertices);

            StartLens("lens-eyebrow", 1);
            NativeHost.Set("_getMultipleFaceIfFaceIn", "1");
            Host.RunFrame();
            Assert.Equal(4, Mask().vertices.Length);
            NativeHost.Set("_getEyeBrow", "1");
            Host.RunFrames(40);
            Assert.True(Active("Hearts") && !Active("Beard"));
            Assert.Empty(Mask().vertices);
            NativeHost.Set("_getEyeBrow", "0");
            Host.RunFrame();
            Assert.True(!Active("Hearts") && Active("Beard"));

            NativeHost.Set("_getMultipleFaceIfFaceIn", "0");
            Input.SetKey(KeyCode.Space, true);
            Host.RunFrame();
            Assert.True(Active("Hearts"));

            // With the mask off, its type leaves it be and the frames run without a fault.
            var faults = new List<string>();
            Application.LogCallback keep = (text, stack, type) => { if (type == LogType.Exception) faults.Add(text); };
            Application.logMessageReceived += keep;
            StartLens("lens", 1, preview => preview.UseFaceMask = false);
            Host.RunFrame();
            Application.logMessageReceived -= keep;
            Assert.Empty(faults);
        }

        /// <summary>The host's messages: playAudio switches the music and the action's sound; captureScreenshot
        /// writes the screen as a PNG and tells the host 0.1 s later. MouthPos follows the mouth point x 20.</summary>
        [Fact]
        public void AnswersTheHostsAudioAndScreenshotAndFollowsTheMouth()
        {
            Screen.width = 90;
            Screen.height = 160;
            try
            {
                StartLens("lens", 1);
                GameObject preview = GameObject.Find("HomePreview");
                preview.SendMessage("playAudio", "1");
                Assert.True(preview.GetComponent<AudioSource>().isPlaying);
                preview.SendMessage("playAudio", "0");
                Assert.False(preview.GetComponent<AudioSource>().isPlaying);
                Input.SetKey(KeyCode.Space, true);
                Host.RunFrame();
                Assert.True(Active("Hearts"));
                Assert.False(Program.Find("Pop").GetComponent<AudioSource>().enabled);

                string path = Path.Combine(data, "shot.png");
                preview.SendMessage("captureScreenshot", path);
                Host.RunFrame();
                Assert.Equal(160, ImageHeight(File.ReadAllBytes(path)));
                Assert.False(Called(Native(), "_capureScrrenShotFinish"));
                Host.RunFrames(4);
                Assert.True(Called(Native(), "_capureScrrenShotFinish"));

                NativeHost.Set("_getMouth3DPoint", "0.1 0.05 1");
                Host.RunFrame();
                AssertNear(new Vector3(2, 1, 20), Find("Mouth").position);
                NativeHost.Set("_getMouth3DPoint", "");
                Host.RunFrame();
                Assert.False(Find("Mouth").GetComponent<Renderer>().enabled);
            }
            finally
            {
                Screen.width = 1080;
                Screen.height = 1920;
            }
        }

        private static int ImageHeight(byte[] png)
        {
            return (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23];
        }
    }
}
