/*
 * Exercises the AR scenes ("ar", "ar-debug", "renrevan", "slam") through the test host. Each test
 * loads a scene with Host.LoadScene and advances frames with Host.RunFrames; the clip-time checks
 * below expect each frame to be 1/30 s of game time. Tests then drive the scene in one of two
 * ways: with screen gestures built from world points through Camera.main (Tap, Touch, FloorAt), or
 * with native-host getters set by NativeHost.Set and read after a SendMessage to SlmARManager
 * (Point, Send). Results are checked through positions, scales, animation times, the native calls
 * returned by Native() and the log lines gathered in mLogs. Files the scenes read are written
 * under the data folder by Write, Packages and Json, and DoublePlay and StartSlam set their
 * getters before loading the scene.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Example;
using Jalnetro.AR;
using Jalnetro.Characters;
using Kudan.AR;
using UnityEngine;
using Xunit;
using CharacterController = Jalnetro.AR.CharacterController;

namespace Jalnetro.Tests
{
    /// <summary>The AR jobs through the example's scenes, and the rules they rest on.</summary>
    public class ARTests : GameTest
    {
        /// <summary>
        /// Holds the message text of every log raised while the test runs. Debug hands
        /// logMessageReceived the bare text without its "ERROR: "-style prefix, so Assert.Contains
        /// can match whole lines such as "No hit detected".
        /// </summary>
        private readonly List<string> mLogs = new List<string>();

        public ARTests()
        {
            Application.logMessageReceived += OnLog;
        }

        public override void Dispose()
        {
            // logMessageReceived is static, so the handler is removed before base.Dispose.
            // Otherwise this instance would stay attached after the test, and logs from any base
            // teardown would still land in mLogs.
            Application.logMessageReceived -= OnLog;
            base.Dispose();
        }

        private void OnLog(string condition, string stackTrace, LogType type) { mLogs.Add(condition); }

        [Fact]
        public void KudanPlacesTheUserWhereTheFloorIsTappedAndWhereItIsDragged()
        {
            Host.LoadScene("ar");
            Host.RunFrames(45);
            Transform controller = GameObject.Find("CharacterController").transform;
            Assert.True(UnityEngine.Object.FindObjectOfType<KudanTracker>().ArbiTrackIsTracking());
            Assert.Equal(controller, Character.user.transform.parent);
            // With the default 1080×1920 screen, the integer halves give (540, 960), so the
            // controller is expected on the floor under the screen centre.
            Near(FloorAt(new Vector2(Screen.width / 2, Screen.height / 2)), controller.position);

            Tap(new Vector3(0.4f, -1.49f, 1.8f));
            Host.RunFrames(10);
            Near(new Vector3(0.4f, -1.49f, 1.8f), controller.position);
            Assert.Equal("MarkerlessDriver", controller.parent.name);

            // The drag starts on the avatar's centre; the avatar follows from its own screen point.
            Vector3 end = FloorAt((Vector2)OnScreen(controller.position) + new Vector2(-300, 200));
            // The finger moves by the same (−300, +200) offset used for end. Screen y grows
            // upwards, so the avatar is expected 300 px left and 200 px higher on screen, on the
            // floor.
            Vector3 from = OnScreen(Character.user.characterCenter.position);
            Touch("drag", from.x, from.y, from.x - 300, from.y + 200);
            Host.RunFrames(10);
            Near(end, controller.position);
            Near(end, GameObject.Find("MarkerlessDriver").transform.position);
        }

        [Fact]
        public void FloorTapsRestartTrackingAtMostOnceInThreeTenthsOfASecondAndOnlyOnTheFloor()
        {
            Host.LoadScene("ar");
            Host.RunFrames(45);
            Transform controller = GameObject.Find("CharacterController").transform;
            Vector3 a = new Vector3(0.4f, -1.49f, 1.8f), b = new Vector3(-0.3f, -1.49f, 2.2f);
            Tap(a);
            // Four frames are about 0.13 s, inside the 0.3 s window, so the tap on b is expected
            // to be refused and logged.
            Host.RunFrames(4);
            Tap(b);
            Host.RunFrames(10);
            Assert.Contains("Interval is too short since last track", mLogs);
            Near(a, controller.position);

            // This tap comes at least 14 frames (about 0.47 s) after the accepted tap on a, past
            // the window, so b is now expected to be taken.
            Tap(b);
            Host.RunFrames(10);
            Near(b, controller.position);
            // y = 1900 is 20 px below the top edge, where the ray is expected to miss the floor,
            // log "No hit detected" and leave the controller at b.
            Touch("tap", Screen.width / 2, Screen.height - 20);
            Host.RunFrames(10);
            Assert.Contains("No hit detected", mLogs);
            Near(b, controller.position);

            // A drag that starts beside the avatar does not move it.
            Vector3 beside = OnScreen(Character.user.characterCenter.position) + new Vector3(300, 0, 0);
            Touch("drag", beside.x, beside.y, beside.x + 200, beside.y);
            Host.RunFrames(10);
            Near(b, controller.position);
        }

        [Theory]
        [InlineData("ar")]
        [InlineData("ar-debug")]
        public void ClipPlanesEncloseTheAvatarWidenedByTheControllerScale(string scene)
        {
            Host.LoadScene(scene);
            Host.RunFrames(45);
            Camera camera = Camera.main;
            float distance = (camera.transform.position - Character.user.characterCenter.position).magnitude;
            // At the scene's scale of 1, the planes are expected 1.5 on either side of the
            // camera's distance to the avatar's centre.
            Assert.Equal(distance - 1.5f, camera.nearClipPlane, 3);
            Assert.Equal(distance + 1.5f, camera.farClipPlane, 3);

            // At scale 3 the margin becomes 1.5 × 3 = 4.5. The near plane is then expected at 0.01
            // rather than distance − 4.5, and the far plane at distance + 4.5, after one frame.
            GameObject.Find("CharacterController").transform.localScale = Vector3.one * 3;
            Host.RunFrame();
            distance = (camera.transform.position - Character.user.characterCenter.position).magnitude;
            Assert.Equal(0.01f, camera.nearClipPlane, 4);
            Assert.Equal(distance + 4.5f, camera.farClipPlane, 3);
            // Only the "ar" scene's Background is checked; it is expected 0.1 nearer than the far
            // plane.
            if (scene == "ar")
                Assert.Equal(distance + 4.4f, GameObject.Find("Background").transform.localPosition.z, 3);
        }

        [Fact]
        public void PinchScalesWithinPointThreeToFiveTimesTheStartScaleAndTwistTurns()
        {
            Host.LoadScene("ar");
            Transform controller = GameObject.Find("CharacterController").transform;
            // The start scale is set to 2 before the first frames, so the bounds checked below are
            // 0.3 × 2 = 0.6 and 5 × 2 = 10.
            controller.localScale = Vector3.one * 2;
            Host.RunFrames(45);
            Touch("pinch", 540, 960, 200, 600);
            // The expected scale works out to 2 + 800 × 0.0028571428 ≈ 4.286, compared to three
            // decimals.
            Assert.Equal(2 + 400 * 2 * 0.0028571428f, controller.localScale.x, 3);
            Touch("pinch", 540, 960, 200, 1800);
            Assert.Equal(10f, controller.localScale.x, 4);
            Touch("pinch", 540, 960, 1800, 100);
            // Two closing pinches are run, and the result is expected to rest on the lower bound
            // of 0.6.
            Touch("pinch", 540, 960, 1800, 100);
            Assert.Equal(0.6f, controller.localScale.x, 4);
            float yaw = controller.eulerAngles.y;
            Touch("twist", 540, 960, 200, 20, 4);
            // The twist is expected to add 310° to the yaw; % 360 wraps the sum into the range
            // eulerAngles.y reports.
            Assert.Equal((yaw + 310) % 360, controller.eulerAngles.y, 1);

            Host.LoadScene("renrevan");
            Host.RunFrames(3);
            Transform model = GameObject.Find("RotateParent").transform;
            // The renrevan model is expected at 3 after this pinch, then at 5 and 0.3 after the
            // next ones, the same factors as for the controller.
            Touch("pinch", 540, 960, 200, 900);
            Assert.Equal(3f, model.localScale.x, 3);
            Touch("pinch", 540, 960, 200, 1800);
            Assert.Equal(5f, model.localScale.x, 4);
            Touch("pinch", 540, 960, 1800, 100);
            Touch("pinch", 540, 960, 1800, 100);
            Assert.Equal(0.3f, model.localScale.x, 4);
        }

        [Fact]
        public void BlockInputStopsEveryGestureAndInputBlockersOnlyTaps()
        {
            Host.LoadScene("ar");
            Host.RunFrames(45);
            CharacterController controller = CharacterController.instance;
            Vector3 start = controller.transform.position;
            // With blockInput set, neither the pinch nor the tap is expected to change anything:
            // the scale stays at 1 and the position at start.
            controller.blockInput = true;
            Touch("pinch", 540, 960, 200, 600);
            Tap(new Vector3(0.4f, -1.49f, 1.8f));
            Host.RunFrames(10);
            Assert.Equal(1f, controller.transform.localScale.x);
            Near(start, controller.transform.position);

            controller.blockInput = false;
            // Listing the controller itself as an input blocker is expected to stop taps only. The
            // position still holds, while the later pinch grows the scale past 2.
            controller.inputBlockers.Add(controller);
            Tap(new Vector3(0.4f, -1.49f, 1.8f));
            Host.RunFrames(10);
            Near(start, controller.transform.position);
            Touch("pinch", 540, 960, 200, 600);
            Assert.True(controller.transform.localScale.x > 2f);
        }

        [Fact]
        public void ScenarioPlayerPlaysWithMyCharacterReplacesTheScenarioAndStops()
        {
            Host.LoadScene("ar");
            Host.RunFrames(2);
            ScenarioPlayer player = ScenarioPlayer.instance;
            GameObject wave = GameObject.Find("ar_scenario_wave"), jump = GameObject.Find("ar_scenario_jump");
            // The volume is set before ARPlay, so the later check on jump shows it carried over to
            // the next scenario.
            player.volume = 0.4f;
            player.ARPlay(wave);
            Host.RunFrames(15);
            Assert.Equal(player.MyCharacter.transform, wave.transform.parent);
            Assert.True(wave.GetComponent<AudioSource>().isPlaying);
            // 15 frames at 1/30 s put the clip at 0.5 s.
            Assert.Equal(0.5f, Clip(wave).time, 2);

            player.ARPlay(jump);
            Host.RunFrames(3);
            // wave == null goes through UnityEngine.Object's == operator, which in Unity is true
            // for destroyed objects; Assert.Null would test the bare reference.
            Assert.True(wave == null);
            // jump is expected beside MyCharacter, under the same parent, and not under it as wave
            // was.
            Assert.Equal(player.MyCharacter.transform.parent, jump.transform.parent);
            Assert.Equal(0.4f, jump.GetComponent<AudioSource>().volume);
            // Three frames give 0.1 s.
            Assert.Equal(0.1f, Clip(jump).time, 2);
            player.volume = 0.7f;
            // A volume change is expected to reach the scenario that is already playing.
            Assert.Equal(0.7f, jump.GetComponent<AudioSource>().volume);

            // The host's ClearAllLens stops the lens, the playback and its sound; ARStop rewinds.
            GameObject.Find("LensHome").SendMessage("StartLens", "");
            Assert.True(Singleton.GetInstance().bLensRunNow);
            GameObject.Find("LensHome").SendMessage("ClearAllLens", "");
            Host.RunFrames(3);
            Assert.False(Singleton.GetInstance().bLensRunNow);
            // The clip is still at 0.1 after three more frames: it is expected to stop advancing
            // once the lens is cleared.
            Assert.Equal(0.1f, Clip(jump).time, 2);
            Assert.False(jump.GetComponent<AudioSource>().isPlaying);
            player.ARStop(jump);
            Assert.Equal(0f, Clip(jump).time);
        }

        [Fact]
        public void DoubleARAssemblesBothCharactersAndPlaysTheirScenariosUnderTheRoot()
        {
            // DoublePlay is expected to run its callback exactly once.
            Assert.Equal(1, DoublePlay(ARBundles.SCENE));
            // The other character is looked up with FindInactive because it is expected to be
            // inactive, and GameObject.Find returns only active objects.
            GameObject self = GameObject.Find("l_female_ar_wave(Clone)"), other = Host.FindInactive("r_male_ar_wave(Clone)");
            Assert.Equal("ScaleHome", self.transform.parent.name);
            Assert.Equal(60f, self.transform.localScale.x);
            Assert.Equal(180f, self.transform.localEulerAngles.y, 3);
            GameObject pair = GameObject.Find("DoubleCharacter(Clone)");
            Assert.Equal(self.transform, pair.transform.parent);
            Assert.Equal("ar_female_head", Part(GameObject.Find("L_Character").transform.GetChild(0).gameObject, "head"));
            Assert.Equal("ar_male_hair", Part(GameObject.Find("R_Character").transform.GetChild(0).gameObject, "hair"));
            float time = Clip(other).time;
            Host.RunFrames(6);
            // Six frames add 0.2 s even to the inactive character's clip, and both clips are
            // expected at exactly the same time.
            Assert.Equal(time + 0.2f, Clip(other).time, 2);
            Assert.Equal(Clip(self).time, Clip(other).time);

            // Cleared, the pair is kept hidden and shown again by the next PreLoadDoubleChar.
            DoubleScenarioPlayer player = UnityEngine.Object.FindObjectOfType<DoubleScenarioPlayer>();
            player.ClearDoubleBundle();
            Host.RunFrame();
            // After one frame both scenario clones are expected destroyed, while the pair outlives
            // them, inactive and detached.
            Assert.True(self == null && other == null);
            Assert.False(pair.activeSelf);
            Assert.Null(pair.transform.parent);
            player.PreLoadDoubleChar();
            Assert.True(pair.activeSelf);

            // WillStartDoubleAR followed by a frame is expected to destroy the pair outright.
            player.WillStartDoubleAR();
            Host.RunFrame();
            Assert.True(pair == null);
        }

        /// <summary>"ar_noasset": the scene's bundles are there, but hold scenarios of other names.</summary>
        [Theory]
        [InlineData("ar_missing")]
        [InlineData("ar_noasset")]
        public void DoubleARWithoutTheScenesBundlesOrScenariosClearsTheLens(string scene)
        {
            // Both cases register the same ar_noasset bundles and scenario files; for "ar_missing"
            // none of them match the scene.
            foreach (string name in new[] { "l_female_ar_noasset", "r_male_ar_noasset" })
            {
                AssetBundle.Register(name, Art.Prefab(ARBundles.Scenario("ar_other", 2f, false)));
                Write("scenarios/" + name, "x");
            }
            // The lens flag is raised first so the failed play can be seen clearing it. No
            // callback and no clone are expected.
            Singleton.GetInstance().bLensRunNow = true;
            Assert.Equal(0, DoublePlay(scene));
            Assert.False(Singleton.GetInstance().bLensRunNow);
            Assert.Null(GameObject.Find("l_female_" + scene + "(Clone)"));
        }

        [Fact]
        public void RenreVanReanchorsTheModelWhereTargetIsTappedAndWhereTheModelIsDragged()
        {
            Host.LoadScene("renrevan");
            Host.RunFrames(3);
            Assert.True(Called(Native(), "_LoadLensAssetBundleOver"));
            Transform markless = GameObject.Find("markless").transform, model = GameObject.Find("RotateParent").transform;
            Near(new Vector3(0, -1.5f, 2f), markless.position);
            // The model starts turned to 270° about y, with its anchor at (0, −1.5, 2).
            Assert.Equal(270f, model.localEulerAngles.y, 2);

            Vector3 a = new Vector3(0.4f, -1.49f, 1.8f);
            Tap(a);
            Host.RunFrames(10);
            Near(a, markless.position);
            Near(a, model.position);

            // The drag's end is found on the collider named "Target" instead of the default
            // "Floor".
            Vector3 end = FloorAt((Vector2)OnScreen(model.position) + new Vector2(-300, 200), "Target");
            // The same twist that adds 310° to the AR controller's yaw is expected to take the
            // model from 270° to 220°. That is the same turn modulo 360 (270 + 310 = 580 ≡ 220).
            Touch("twist", 540, 960, 200, 20, 4);
            // The drag starts at the screen point 0.5 above the model's origin, the same point the
            // later tap uses as "on the model".
            Vector3 from = OnScreen(model.position + new Vector3(0, 0.5f, 0));
            Touch("drag", from.x, from.y, from.x - 300, from.y + 200);
            Host.RunFrames(10);
            Near(end, markless.position);
            Assert.Equal(model.parent, markless);
            Assert.Equal(220f, model.localEulerAngles.y, 2);

            // A tap on the model, not on "Target", does not move it.
            Tap(model.position + new Vector3(0, 0.5f, 0));
            Host.RunFrames(10);
            Near(end, markless.position);
        }

        [Fact]
        public void TheTapHintShowsAfterASecondWithoutTrackingAndATouchStartsTracking()
        {
            Host.LoadScene("renrevan");
            Host.RunFrames(3);
            GameObject tap = Host.FindInactive("TapHint");
            GameObject.Find("UI").GetComponent<RenreVan.MYUIController>().StartClicked();
            KudanTracker tracker = UnityEngine.Object.FindObjectOfType<KudanTracker>();
            Assert.False(tracker.ArbiTrackIsTracking());
            // After StartClicked, the hint is expected hidden at 25 frames (about 0.83 s) and
            // shown at 35 (about 1.17 s), bracketing one second.
            Host.RunFrames(25);
            Assert.False(tap.activeSelf);
            Host.RunFrames(10);
            Assert.True(tap.activeSelf);

            Touch("tap", Screen.width / 2, Screen.height - 20);
            // No frames run between the touch and these checks, so tracking and the hint's hiding
            // are expected within Touch itself.
            Assert.True(tracker.ArbiTrackIsTracking());
            Assert.False(tap.activeSelf);
        }

        [Fact]
        public void SlamFollowsTheHostAndTheTouchesThatStartOnTheAvatar()
        {
            StartSlam();
            Transform home = GameObject.Find("SlamHome").transform;
            Near(new Vector3(0.3f, -1.49f, 2.5f), home.position);
            // The home first sits where StartSlam's _getSlmARModlePosition put it, and one frame
            // after the getter changes it is expected to follow.
            NativeHost.Set("_getSlmARModlePosition", "0.2 -1.49 2.4");
            Host.RunFrame();
            Near(new Vector3(0.2f, -1.49f, 2.4f), home.position);

            Send("editSlamStart");
            // The long press starts one unit above the home, on the avatar. While editing, the
            // avatar's BoxCollider is expected disabled, and editSlamEnd is expected to re-enable
            // it.
            Point("_getSlamStartLongPressPoint", home.position + Vector3.up);
            Send("getSlamStartLongPressPoint");
            BoxCollider box = GameObject.Find("SlamCharacter").GetComponent<BoxCollider>();
            Assert.False(box.enabled);
            Point("_getSlamLongPressPoint", new Vector3(0.1f, -1.49f, 2f));
            Send("getSlamLongPressPoint");
            Host.RunFrame();
            Near(new Vector3(0.1f, -1.49f, 2f), home.position);
            Point("_getSlamLongPressPoint", new Vector3(0.2f, -1.49f, 2.1f));
            Send("getSlamLongPressPointEnd");
            Send("editSlamEnd");
            Assert.True(box.enabled);
            string[] calls = Native();
            // Three long-press reports are expected to say true. The tracker start is expected at
            // the end point with y negated: (0.2, −1.49, 2.1) becomes (0.2, 1.49, 2.1).
            Assert.Equal(3, calls.Count(c => c.Contains("_didGetSlamLongPressPoint true")));
            Near(new Vector3(0.2f, 1.49f, 2.1f), Args(calls, "_passStartPositonToSlmTracker"));

            // Point gives both fingers as screen fractions, followed by the starting angle of 30.
            Point("_getSlamStartRotate", home.position + Vector3.up, new Vector3(0, -1.49f, 1.8f), 30);
            Send("getSlamStartRotate");
            NativeHost.Set("_getSlamRotate", "90");
            // The host's angle of 90 is expected to be echoed in _didGetSlamRotateEnd and applied
            // as RotateHome's local yaw.
            Send("getSlamRotateEnd");
            Assert.True(Called(Native(), "_didGetSlamRotateEnd true 90"));
            Assert.Equal(90f, GameObject.Find("RotateHome").transform.localEulerAngles.y, 2);

            // stopSlamNow is expected to hide Plane after one frame, so FindInactive is needed to
            // reach it.
            Send("stopSlamNow");
            Host.RunFrame();
            Assert.False(Host.FindInactive("Plane").activeSelf);
        }

        [Fact]
        public void SlamTouchesDecideOnTargetByTheObjectHit()
        {
            StartSlam();
            Vector3 avatar = GameObject.Find("SlamHome").transform.position + Vector3.up;
            // A touch on the floor is expected to be off target. The host is told false and given
            // the start position with y negated, (0.3, 1.49, 1.8).
            Point("_getSlamTouchPoint", new Vector3(0.3f, -1.49f, 1.8f));
            Send("getSlamTouchPoint");
            string[] calls = Native();
            Assert.True(Called(calls, "_didGetSlamTouchPoint false"));
            Near(new Vector3(0.3f, 1.49f, 1.8f), Args(calls, "_passStartPositonToSlmTracker"));
            Host.RunFrame();

            // Left of the origin the start point is clamped to x = 0.
            Point("_getSlamTouchPoint", new Vector3(-0.3f, -1.49f, 1.8f));
            Send("getSlamTouchPoint");
            Assert.Equal(0f, Args(Native(), "_passStartPositonToSlmTracker").x);
            Host.RunFrame();

            Point("_getSlamTouchPoint", avatar);
            Send("getSlamTouchPoint");
            calls = Native();
            Assert.True(Called(calls, "_didGetSlamTouchPoint true"));
            Assert.False(Called(calls, "_passStartPositonToSlmTracker"));
            // Screen fractions (0.02, 0.98), near the top-left corner, are expected to produce no
            // host call at all.
            NativeHost.Set("_getSlamTouchPoint", "0.02 0.98");
            Send("getSlamTouchPoint");
            Assert.Empty(Native());

            // A pinch counts when either finger is on the avatar; the scale stays within 0.5 to 8.
            Transform scale = GameObject.Find("ScaleHome").transform;
            // With neither finger on the avatar, both scale reports are expected false and
            // ScaleHome keeps 1.
            Point("_getSlamStartScale", new Vector3(0.3f, -1.49f, 1.8f), new Vector3(0, -1.49f, 1.8f), 2);
            Send("getSlamStartScale");
            NativeHost.Set("_getSlamCurrentScale", "3");
            Send("getSlamCurrentScale");
            Assert.Equal(new[] { "native: _didGetSlamScaleStart false 2", "native: _didGetSlamScale false 3" }, Native());
            Assert.Equal(1f, scale.localScale.x);
            Point("_getSlamStartScale", new Vector3(0.3f, -1.49f, 1.8f), avatar, 2);
            Send("getSlamStartScale");
            // With one finger on the avatar, the start scale 2 is applied.
            Assert.Equal(2f, scale.localScale.x);
            NativeHost.Set("_getSlamCurrentScale", "10");
            Send("getSlamCurrentScale");
            // 10 is expected clamped to 8, and the reports carry the clamped values, as the final
            // list shows.
            Assert.Equal(8f, scale.localScale.x);
            NativeHost.Set("_getSlamCurrentScale", "0.2");
            Send("getSlamCurrentScaleEnd");
            // The end call is expected to clamp 0.2 up to 0.5.
            Assert.Equal(0.5f, scale.localScale.x);
            Assert.Equal(new[] { "native: _didGetSlamScaleStart true 2", "native: _didGetSlamScale true 8", "native: _didGetSlamScaleEnd true 0.5" }, Native());
        }

        [Fact]
        public void SlamCharacterIsDressedFromTheDictionaryAndCallsBackOnce()
        {
            Packages();
            Host.LoadScene("slam");
            Host.RunFrames(2);
            Transform character = GameObject.Find("SlamCharacter").transform;
            var parts = new Dictionary<string, string>
            {
                { "femaleskincolor", "0.5,0.4,0.3,1" }, { "femalehead", "ar_female_head" }, { "femalehair", "ar_female_hair" },
            };
            int called = 0;
            // The callback is expected exactly once within five frames. The first component of
            // "0.5,0.4,0.3,1" is expected as the stored skin red.
            character.GetComponent<AssembleJalnetroSlamCharacter>().StartAssembleJalnetroSlam(parts, () => called++);
            Host.RunFrames(5);
            Assert.Equal(1, called);
            Assert.Equal("ar_female_head", Part(character.gameObject, "head"));
            Assert.Equal("ar_female_hair", Part(character.gameObject, "hair"));
            Assert.Equal(0.5f, Singleton.GetInstance().mMySkinColor.r, 3);
        }

        /// <summary>
        /// In the SLAM scene, with both JSONs and packages on disk and the host's scene name: WillStartDoubleAR,
        /// PreLoadDoubleChar and DoubleARPlay; the number of callbacks.
        /// </summary>
        private int DoublePlay(string scene)
        {
            Packages();
            // The scene name is set before Host.LoadScene, together with the user and bundle
            // folders the double play reads.
            NativeHost.Set("_getCurrentInitSenceName", scene);
            Write("scenarios/l_female_ar_wave", "x");
            Write("scenarios/r_male_ar_wave", "x");
            // The user's JSON is female and the other's male, matching the l_female_ and r_male_
            // clone names the tests look for.
            Write("user/character.json", Json("female"));
            Write("other.json", Json("male"));
            NativeHost.Set("_getCurrentUserInfoFolder", Path.Combine(data, "user"));
            NativeHost.Set("_getCurrentAssetBundlePath", Path.Combine(data, "scenarios"));
            Host.LoadScene("slam");
            Host.RunFrames(2);
            DoubleScenarioPlayer player = UnityEngine.Object.FindObjectOfType<DoubleScenarioPlayer>();
            // The three calls run in this order with no frame between them; 20 frames then run
            // before the callback count is returned.
            player.WillStartDoubleAR();
            player.PreLoadDoubleChar();
            int called = 0;
            player.DoubleARPlay(Path.Combine(data, "other.json"), () => called++);
            Host.RunFrames(20);
            return called;
        }

        /// <summary>The ar_ packages on disk, in the host's package folder.</summary>
        private void Packages()
        {
            foreach (string sex in new[] { "female", "male" })
                foreach (string part in ARBundles.PARTS)
                    Write("packages/ar_" + sex + "_" + part, "x");
            // Each sex and part pair gets a file such as packages/ar_female_head, and the host's
            // package folder getter points at them.
            NativeHost.Set("_getCurrentFeatureSaveBundleFolder", Path.Combine(data, "packages"));
        }

        private void Write(string file, string text)
        {
            string path = Path.Combine(data, file);
            // File.WriteAllText does not create folders, so the directory of paths like
            // "scenarios/…" is made first.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        private static string Json(string sex)
        {
            // For "female" and the part "head" this yields "femalehead":"ar_female_head", one pair
            // per part. These are the same keys the SLAM dressing dictionary uses.
            return "{" + string.Join(",", ARBundles.PARTS.Select(p => "\"" + sex + p + "\":\"ar_" + sex + "_" + p + "\"")) + "}";
        }

        private static void StartSlam()
        {
            // "0 0 0 1" is the identity quaternion; both getters are set before the scene loads.
            NativeHost.Set("_getSlmARPlaneRotation", "0 0 0 1");
            NativeHost.Set("_getSlmARModlePosition", "0.3 -1.49 2.5");
            Host.LoadScene("slam");
            Host.RunFrames(2);
            Send("startSlamNow");
            Host.RunFrames(2);
            // The result is discarded. Later exact-list checks expect Native() to return only the
            // calls made since its previous call.
            Native();
        }

        /// <summary>
        /// Each message goes to SlmARManager with an empty string argument.
        /// </summary>
        private static void Send(string method) { GameObject.Find("SlmARManager").SendMessage(method, ""); }

        /// <summary>Sets a host getter: world points as the screen fractions of their screen points, then numbers.</summary>
        private static void Point(string getter, params object[] values)
        {
            // A world point at screen (540, 1440) on a 1080×1920 screen becomes "0.5 0.75". Plain
            // numbers go through Convert.ToSingle. "R" with the invariant culture writes a dot and
            // enough digits to parse back exactly.
            NativeHost.Set(getter, string.Join(" ", values.SelectMany(v => v is Vector3 w
                ? new float[] { OnScreen(w).x / Screen.width, OnScreen(w).y / Screen.height } : new[] { Convert.ToSingle(v) })
                .Select(f => f.ToString("R", CultureInfo.InvariantCulture))));
        }

        /// <summary>The numbers of the first host call of that name.</summary>
        private static Vector3 Args(string[] calls, string name)
        {
            // Calls read like "native: _passStartPositonToSlmTracker 0.2 1.49 2.1". The space
            // after the name skips longer names that share its start, and Skip(2) drops "native:"
            // and the name. First throws when no such call was made.
            float[] f = calls.First(c => c.Contains(name + " ")).Split(' ').Skip(2).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return new Vector3(f[0], f[1], f[2]);
        }

        private static AnimationState Clip(GameObject scenario)
        {
            // true includes inactive children, which the hidden double-AR character needs. The
            // state is looked up by the default clip's name.
            Animation animation = scenario.GetComponentInChildren<Animation>(true);
            return animation[animation.clip.name];
        }

        /// <summary>The mesh name of a character's part.</summary>
        private static string Part(GameObject character, string part)
        {
            // Find looks only at direct children, so a missing part throws a
            // NullReferenceException and fails the test.
            return character.transform.Find(part).GetComponent<SkinnedMeshRenderer>().sharedMesh.name;
        }

        private static void Touch(params object[] w)
        {
            // Arguments are turned into strings with the invariant culture, so 0.5f is always
            // "0.5"; the first argument names the gesture.
            Touches.Run(w.Select(x => Convert.ToString(x, CultureInfo.InvariantCulture)).ToArray());
        }

        private static Vector3 OnScreen(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

        private static void Tap(Vector3 world)
        {
            // Only the screen x and y are passed; the depth in z is dropped.
            Vector3 p = OnScreen(world);
            Touch("tap", p.x, p.y);
        }

        /// <summary>Where the ray through a screen point meets the floor collider.</summary>
        private static Vector3 FloorAt(Vector2 screen, string floor = "Floor")
        {
            // RaycastAll returns every hit, so a collider in front of the floor, such as the
            // avatar's, does not hide it. First throws when the ray misses the named collider.
            return Physics.RaycastAll(Camera.main.ScreenPointToRay(screen)).First(h => h.collider.name == floor).point;
        }

        private static void Near(Vector3 expected, Vector3 actual)
        {
            // Positions count as equal within 0.01 world units.
            Assert.True((expected - actual).magnitude < 0.01f, "expected " + expected + ", was " + actual);
        }
    }
}
