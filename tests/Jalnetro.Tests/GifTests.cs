/*
 * Builds a fresh data folder with placeholder package and bundle files, plus host answers for
 * folders, frame rate and frame size. It then drives the GIF and movie generators, either through
 * the host's messages or through direct calls with result callbacks. Answer sets the bundle path
 * and save folder the host gives before each request. Until and Has drain the native calls into
 * mCalls and match whole lines, so a wait on "_unityReloadData" alone matches only a report with
 * an empty path. Jobs run over many frames, so tests send requests between frames to check
 * refusal, stopping and clean-up.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using Jalnetro.Characters;
using Jalnetro.GIF;
using Jalnetro.Resources;
using SixLabors.ImageSharp;
using UnityEngine;
using Xunit;

namespace Jalnetro.Tests
{
    /// <summary>
    /// The GIF and movie jobs of GifGenerator, DoubleGifGenerator, MovieGenerator and DoubleMovieGenerator, on
    /// the scenario bundles of example/Scenes/GifBundles.cs and characters whose packages are already on disk.
    /// </summary>
    public class GifTests : GameTest
    {
        /// <summary>
        /// The user's and the other character's part sets. TheUserIsReusedOnlyForTheSamePartSet
        /// rewrites them reordered or shortened to test reuse.
        /// </summary>
        private const string MALE = "{\"malehead\":\"gif_head_m\",\"malehair\":\"gif_hair_m\",\"maletop\":\"gif_top_m\"}";
        private const string FEMALE = "{\"femalehead\":\"gif_head_f\",\"femalehair\":\"gif_hair_f\",\"femaletop\":\"gif_top_f\"}";

        /// <summary>
        /// Calls gathered across waits; Native drains its buffer, so only this list keeps earlier
        /// calls searchable.
        /// </summary>
        private readonly List<string> mCalls = new List<string>();
        private readonly string mBundles, mUserJson, mOtherJson;

        public GifTests()
        {
            // The files are placeholders whose content is never checked here; only their presence
            // at these paths matters.
            string features = Path.Combine(data, "features"), user = Path.Combine(data, "user");
            mBundles = Path.Combine(data, "bundles");
            Directory.CreateDirectory(features);
            Directory.CreateDirectory(user);
            Directory.CreateDirectory(Path.Combine(mBundles, "gif_hug_001"));
            foreach (string name in GifBundles.PACKAGES.SelectMany(p => p.Skip(1)))
                File.WriteAllText(Path.Combine(features, name), "package");
            // gif_afraid_001 and gif_cheer_002 render. The rest are the broken bundles
            // AMissingPieceAnswersItsErrorAndFreesTheGenerator expects errors from;
            // gif_missing_001 gets no file at all.
            foreach (string name in new[] { "gif_afraid_001", "gif_cheer_002", "gif_noasset_001", "gif_noscenario_001", "gif_nocamera_001", "gif_norecorder_001" })
                File.WriteAllText(Path.Combine(mBundles, name), "bundle");
            // The double scenario's folder holds one bundle per side and sex, named
            // side_sex_scenario.
            foreach (string name in new[] { "l_male", "r_female", "l_female", "r_male" })
                File.WriteAllText(Path.Combine(mBundles, "gif_hug_001", name + "_gif_hug_001"), "bundle");
            mUserJson = Path.Combine(user, "character.json");
            mOtherJson = Path.Combine(data, "other.json");
            File.WriteAllText(mUserJson, MALE);
            File.WriteAllText(mOtherJson, FEMALE);

            NativeHost.Set("_getCurrentUserInfoFolder", user);
            NativeHost.Set("_getCurrentFeatureSaveBundleFolder", features);
            // A rate of 10 and a size of 64×48 give the ten 64×48 frames the first test expects
            // for a 1 s clip.
            NativeHost.Set("_getCurrentGifFrameRate", "10");
            NativeHost.Set("_getCurrentGifFrameWidth", "64");
            NativeHost.Set("_getCurrentGifFrameHeight", "48");
            // The default request renders the single scenario that works and saves into "out".
            Answer("gif_afraid_001", "out");
            Host.LoadScene("gif");
            // Start runs before the host's first message.
            Host.RunFrame();
        }

        /// <summary>The host's scenario (a bundle path) and save folder (or .gif path) under the data folder.</summary>
        private string Answer(string scenario, string save)
        {
            NativeHost.Set("_getCurrentGifBundlePath", Path.Combine(mBundles, scenario));
            NativeHost.Set("_getCurrentRenderGifSaveFolder", Path.Combine(data, save));
            // The returned save path is what the tests later expect in the report.
            return Path.Combine(data, save);
        }

        private static void Send(string target, string method, string arg)
        {
            GameObject.Find(target).SendMessage(method, arg);
        }

        /// <summary>Runs until the host got this call (e.g. "_unityReloadData /x"); calls gathered in mCalls.</summary>
        private bool Until(string line, int frames = 300)
        {
            // Each check drains the new calls into mCalls before matching, so calls seen in
            // earlier waits stay searchable.
            return RunUntil(() => { mCalls.AddRange(Native()); return Has(line); }, frames);
        }

        /// <summary>
        /// The match is exact after trimming the end. "_unityReloadData" therefore matches only the
        /// empty report, and "_unityReloadData X" does not match a report of X/share.gif.
        /// </summary>
        private bool Has(string line) { return mCalls.Any(c => c.TrimEnd() == "native: " + line); }

        private static string[] Frames(string folder)
        {
            // Sorting numerically puts 10.png after 9.png instead of after 1.png. A png whose name
            // is not a number would make int.Parse throw.
            return Directory.GetFiles(folder, "*.png").Select(Path.GetFileName).OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f))).ToArray();
        }

        /// <summary>
        /// For example, Numbered(3) gives 0.png, 1.png and 2.png.
        /// </summary>
        private static string[] Numbered(int count) { return Enumerable.Range(0, count).Select(i => i + ".png").ToArray(); }

        [Fact]
        public void GifFramesAreWrittenAtTheHostsRateAndSizeThenTheFolderIsReported()
        {
            // The argument does not choose the scenario: other tests send "x" and still render the
            // bundle the host's answer names.
            Send("GifGenerator", "MargeGifFromNative", "gif_afraid_001");

            Assert.True(Until("_unityReloadData " + Path.Combine(data, "out")));
            // The first call back acknowledges the request with the bundle path it will use.
            Assert.Equal("native: _margeGifFromNativeReceived " + Path.Combine(mBundles, "gif_afraid_001"), mCalls[0]);
            // 1 s at 10 frames a second.
            Assert.Equal(Numbered(10), Frames(Path.Combine(data, "out")));
            var png = Image.Identify(Path.Combine(data, "out", "9.png"));
            Assert.Equal((64, 48), (png.Width, png.Height));
            // The user is detached from the destroyed scenario and hidden.
            Assert.Null(Character.user.transform.parent);
            Assert.False(Character.user.gameObject.activeSelf);
            Assert.Equal(Sex.male, CharacterProfile.instance.sex);
        }

        [Fact]
        public void Gif1To1IsRecordedThroughTheMovieMakerToTheHostsGifPath()
        {
            // With a .gif save path, the report is that file itself and not a folder.
            string gif = Answer("gif_afraid_001", "mine.gif");
            Send("GifGenerator", "Marge1_1GIFFromNative", "gif_afraid_001");

            Assert.True(Until("_unityReloadData " + gif));
            // One more frame runs after the report before the file is read and the movie maker is
            // looked for.
            Host.RunFrame();
            using (Image image = Image.Load(gif))
            {
                // 360×360 comes from the movie maker, not from the host's 64×48.
                Assert.Equal((360, 360), (image.Width, image.Height));
                // 1 s recorded at 15 frames a second, give or take the frame steps (not a frame per engine frame: 27 or more).
                Assert.InRange(image.Frames.Count, 13, 21);
            }
            Assert.Null(Object.FindObjectOfType<MovieGenerator>());
            Assert.False(Singleton.GetInstance().mBGIFRenderNow);
        }

        [Fact]
        public void Mp4sOf16To9And1To1GoToShareMp4AndTheCallback()
        {
            Host.LoadScene("movie");
            Host.RunFrame();
            var movie = Object.FindObjectOfType<MovieGenerator>();
            var results = new List<string>();
            string tall = Answer("gif_cheer_002", "tall");
            // results.Add as the callback collects each job's path in the order the jobs finish.
            movie.Marge16_9MP4FromNative("gif_cheer_002", results.Add);
            Assert.True(RunUntil(() => results.Count == 1));
            string square = Answer("gif_cheer_002", "square");
            movie.Marge1_1MP4FromNative("gif_cheer_002", results.Add);
            Assert.True(RunUntil(() => results.Count == 2));

            // Each job writes share.mp4 into its own save folder.
            Assert.Equal(new[] { tall + "/share.mp4", square + "/share.mp4" }, results);
            // The stand-in's plain MP4: a header line, then the frames; 0.5 s at 15 frames a second.
            string[] header = File.ReadLines(results[0]).First().Split(' ');
            Assert.Equal(new[] { "RGBA", "720", "1280", "15" }, header.Take(4));
            // 0.5 s at 15 a second is 7.5 frames; the range 6 to 11 allows for frame stepping.
            Assert.InRange(int.Parse(header[4]), 6, 11);
            Assert.StartsWith("RGBA 720 720 15 ", File.ReadLines(results[1]).First());
            // After the 1:1 job its object is still active, while Find returns nothing for the
            // 16:9 one.
            Assert.True(GameObject.Find("Movie1_1").activeSelf);
            Assert.Null(GameObject.Find("Movie16_9"));
        }

        [Fact]
        public void DoubleGifFramesPlayBothCharactersOnTheirSideScenarios()
        {
            string folder = Answer("gif_hug_001", "double");
            // For the double generator the argument is the path of the other character's JSON, not
            // a scenario.
            Send("DoubleGifGenerator", "MargeDoubleGifFromNative", mOtherJson);

            Assert.True(Until("_unityReloadData " + folder));
            Assert.Equal("native: _margeDoubleGifFromNativeReceived " + Path.Combine(mBundles, "gif_hug_001"), mCalls[0]);
            Assert.Equal(Numbered(10), Frames(folder));
            Transform pair = Host.FindInactive("DoubleCharacter(Clone)").transform;
            // The left side takes the user, built as a male InitAssembleCharacter. The right takes
            // the other, a female OtherInitAssembleCharacter.
            Assert.Equal(Sex.male, pair.Find("L_Character").GetChild(0).GetComponent<InitAssembleCharacter>().MysSex);
            Assert.Equal(Sex.female, pair.Find("R_Character").GetChild(0).GetComponent<OtherInitAssembleCharacter>().MysSex);
            Assert.False(pair.gameObject.activeSelf);
        }

        [Fact]
        public void DoubleGifThroughTheMovieMakerClearsTheDoubleCharacterAfter()
        {
            string folder = Answer("gif_hug_001", "double");
            Send("DoubleGifGenerator", "MargeDouble1_1GIFFromNative", mOtherJson);

            // The 1:1 double GIF reports share.gif inside the save folder.
            Assert.True(Until("_unityReloadData " + folder + "/share.gif"));
            Host.RunFrame();
            using (Image image = Image.Load(folder + "/share.gif"))
                Assert.Equal((360, 360), (image.Width, image.Height));
            Assert.Null(Object.FindObjectOfType<AssembleDoubleCharacter>());
            Assert.False(Singleton.GetInstance().mDoubleCharator);
            // After this job the change flag in PlayerPrefs reads 1.
            Assert.Equal(1, PlayerPrefs.GetInt(Help.CHARATER_IS_CHANGE));
        }

        [Fact]
        public void StoppingEndsTheJobsWithoutReportAndClearingDropsTheCharacters()
        {
            string folder = Answer("gif_afraid_001", "out");
            Send("GifGenerator", "MargeGifFromNative", "x");
            // The job is stopped once 2.png exists, that is after three frames.
            Assert.True(RunUntil(() => File.Exists(folder + "/2.png")));
            Send("GifGenerator", "StopRecording", "");
            Host.RunFrames(30);
            // Thirty frames after the stop still only three frames exist, so stopping ends the
            // writing.
            Assert.Equal(Numbered(3), Frames(folder));

            // A new save folder, "done", keeps this report apart from the stopped job's folder.
            Answer("gif_afraid_001", "done");
            Send("GifGenerator", "MargeGifFromNative", "x");
            Assert.True(Until("_unityReloadData " + data + "/done"));
            Character user = Character.user;
            Send("GifGenerator", "checkAndClearData", "");
            Host.RunFrame();
            Assert.Null(Character.user);
            // The Unity bool conversion is false once the object is destroyed, so clearing
            // destroyed the user, not only the reference.
            Assert.False(user);

            Send("GifGenerator", "Marge1_1GIFFromNative", "x");
            // The render flag is up while the 1:1 movie job runs, so StopMP4Recording is sent
            // during that job.
            Assert.True(RunUntil(() => Singleton.GetInstance().mBGIFRenderNow));
            Send("GifGenerator", "StopMP4Recording", "");
            Host.RunFrame();
            Assert.Null(Object.FindObjectOfType<MovieGenerator>());

            Answer("gif_hug_001", "double");
            var doubleGif = Object.FindObjectOfType<DoubleGifGenerator>();
            Send("DoubleGifGenerator", "MargeDoubleGifFromNative", mOtherJson);
            Assert.True(RunUntil(() => File.Exists(data + "/double/0.png")));
            Assert.False(doubleGif.IsReady());
            doubleGif.OnPreLoadScene("gif");
            Assert.True(doubleGif.IsReady());
            Host.RunFrames(30);
            Assert.Single(Frames(data + "/double"));
            Assert.False(Host.FindInactive("DoubleCharacter(Clone)").activeSelf);
            Send("DoubleGifGenerator", "checkAndClearData", "");
            Host.RunFrame();
            // After clearing, the pair is not found even among inactive objects.
            Assert.Null(Host.FindInactive("DoubleCharacter(Clone)"));

            mCalls.AddRange(Native());
            // Neither stopped job reported: "out" is matched exactly, and every report under the
            // double folder is matched by prefix.
            Assert.DoesNotContain(mCalls, c => c.TrimEnd() == "native: _unityReloadData " + folder || c.StartsWith("native: _unityReloadData " + data + "/double"));
        }

        /// <summary>The same parts in another order keep the user (and the pair); other parts rebuild them.</summary>
        [Fact]
        public void TheUserIsReusedOnlyForTheSamePartSet()
        {
            Send("GifGenerator", "MargeGifFromNative", "x");
            Assert.True(Until("_unityReloadData " + data + "/out"));
            Character first = Character.user;
            File.WriteAllText(mUserJson, "{\"maletop\":\"gif_top_m\",\"malehead\":\"gif_head_m\",\"malehair\":\"gif_hair_m\"}");
            mCalls.Clear();
            Send("GifGenerator", "MargeGifFromNative", "x");
            Assert.True(Until("_unityReloadData " + data + "/out"));
            Assert.Same(first, Character.user);

            File.WriteAllText(mUserJson, "{\"malehead\":\"gif_head_m\",\"malehair\":\"gif_hair_m\"}");
            mCalls.Clear();
            Send("GifGenerator", "MargeGifFromNative", "x");
            Assert.True(Until("_unityReloadData " + data + "/out"));
            Assert.NotSame(first, Character.user);
            Assert.False(first);

            Answer("gif_hug_001", "double");
            GameObject pair = null;
            // FEMALE is sent twice, then reordered. The second round keeps the pair and the third
            // rebuilds it.
            foreach (string other in new[] { FEMALE, FEMALE, "{\"femalehair\":\"gif_hair_f\",\"femalehead\":\"gif_head_f\",\"femaletop\":\"gif_top_f\"}" })
            {
                File.WriteAllText(mOtherJson, other);
                mCalls.Clear();
                Send("DoubleGifGenerator", "MargeDoubleGifFromNative", mOtherJson);
                Assert.True(Until("_unityReloadData " + data + "/double"));
                GameObject now = Host.FindInactive("DoubleCharacter(Clone)");
                // The other's JSON is compared as text: the same text keeps the pair, a reordered one does not.
                if (pair != null) Assert.Equal(other == FEMALE, ReferenceEquals(pair, now));
                pair = now;
            }
        }

        /// <summary>Frames count from 0 up to the clip's length times the rate, rounded up, and overwrite old ones.</summary>
        [Fact]
        public void FramesAreNumberedFromZeroOverOldFiles()
        {
            string folder = Answer("gif_cheer_002", "out");
            // The rate goes to 15 so the 0.5 s clip gives 7.5, rounded up to 8 frames.
            NativeHost.Set("_getCurrentGifFrameRate", "15");
            Directory.CreateDirectory(folder);
            // Stale files: 0.png falls inside the new range and 20.png outside it.
            File.WriteAllText(folder + "/0.png", "old");
            File.WriteAllText(folder + "/20.png", "old");

            Send("GifGenerator", "MargeGifFromNative", "x");
            Assert.True(Until("_unityReloadData " + folder));

            // 0.5 s at 15 a second: 7.5, so 8 frames.
            Assert.Equal(Numbered(8).Concat(new[] { "20.png" }), Frames(folder));
            // 0.png is now a 64-pixel-wide PNG, so the old text file was overwritten rather than
            // skipped.
            Assert.Equal(64, Image.Identify(folder + "/0.png").Width);
            // The folder is not emptied first: 20.png keeps its old content.
            Assert.Equal("old", File.ReadAllText(folder + "/20.png"));
        }

        /// <summary>A request while one runs is refused, and the running one still ends with its result.</summary>
        [Fact]
        public void ASecondRequestWhileBusyIsRefused()
        {
            string folder = Answer("gif_afraid_001", "out");
            Send("GifGenerator", "MargeGifFromNative", "x");
            // Three frames in, the first job is running when the second request comes.
            Host.RunFrames(3);
            Send("GifGenerator", "MargeGifFromNative", "x");
            Assert.True(Until("_unityReloadData " + folder));
            Assert.True(Has("_margeGifFromNativeError MargeGifFromNative is busy now"));
            // The refused request is still acknowledged as received, so two acknowledgements
            // appear.
            Assert.Equal(2, mCalls.Count(c => c.StartsWith("native: _margeGifFromNativeReceived")));
            // The refused request answers with an empty report first; the running one then reports
            // its folder.
            Assert.Equal(new[] { "native: _unityReloadData", "native: _unityReloadData " + folder },
                mCalls.Where(c => c.Contains("_unityReloadData")).Select(c => c.TrimEnd()));

            Send("GifGenerator", "Marge1_1GIFFromNative", "x");
            Host.RunFrames(3);
            Send("GifGenerator", "Marge1_1GIFFromNative", "x");
            Assert.True(Until("_unityReloadData " + folder + "/share.gif"));
            // A refused 1:1 GIF request has its own error text, unlike the GIF refusal.
            Assert.True(Has("_margeGifFromNativeError Marge1_1GIFFromNative Rending now .."));

            folder = Answer("gif_hug_001", "double");
            // Clearing here keeps Has from seeing the errors of the earlier requests.
            mCalls.Clear();
            Send("DoubleGifGenerator", "MargeDoubleGifFromNative", mOtherJson);
            Host.RunFrames(3);
            Send("DoubleGifGenerator", "MargeDoubleGifFromNative", mOtherJson);
            Assert.True(Until("_unityReloadData " + folder));
            Assert.True(Has("_margeGifFromNativeError MargeDoubleGifFromNative is busy now"));

            // A request of another kind is refused too, also one to the other generator that would clear this one's data.
            string gif = Answer("gif_afraid_001", "out"), hug = Path.Combine(data, "double");
            // Each call names the job that runs, the request refused during it, and the path the
            // running job reports.
            NextWhileBusy("GifGenerator", "MargeGifFromNative", "GifGenerator", "Marge1_1GIFFromNative", gif);
            NextWhileBusy("GifGenerator", "Marge1_1GIFFromNative", "GifGenerator", "MargeGifFromNative", gif + "/share.gif");
            NextWhileBusy("GifGenerator", "MargeGifFromNative", "DoubleGifGenerator", "MargeDoubleGifFromNative", gif);
            // The host answer switches to the double scenario so the double job that runs first
            // finds its bundles.
            Answer("gif_hug_001", "double");
            NextWhileBusy("DoubleGifGenerator", "MargeDoubleGifFromNative", "GifGenerator", "MargeGifFromNative", hug);
            NextWhileBusy("DoubleGifGenerator", "MargeDoubleGifFromNative", "DoubleGifGenerator", "MargeDouble1_1GIFFromNative", hug);
            NextWhileBusy("DoubleGifGenerator", "MargeDouble1_1GIFFromNative", "DoubleGifGenerator", "MargeDoubleGifFromNative", hug + "/share.gif");
        }

        /// <summary>A focus loss that stops a double 1:1 render answers its caller empty, and the next requests render.</summary>
        [Fact]
        public void AFocusLossDuringADoubleRenderFreesBothGenerators()
        {
            string folder = Answer("gif_hug_001", "double");
            Send("DoubleGifGenerator", "MargeDouble1_1GIFFromNative", mOtherJson);
            Host.RunFrames(5);
            // The message goes straight to the double movie maker's object, as a lost focus would.
            Object.FindObjectOfType<DoubleMovieGenerator>().gameObject.SendMessage("OnApplicationFocus", false);
            // The stopped render answers with an empty report.
            Assert.True(Until("_unityReloadData"));

            Send("DoubleGifGenerator", "MargeDoubleGifFromNative", mOtherJson);
            Assert.True(Until("_unityReloadData " + folder));
            Send("DoubleGifGenerator", "MargeDouble1_1GIFFromNative", mOtherJson);
            Assert.True(Until("_unityReloadData " + folder + "/share.gif"));
            folder = Answer("gif_afraid_001", "out");
            Send("GifGenerator", "MargeGifFromNative", "x");
            Assert.True(Until("_unityReloadData " + folder));
            // No busy error appears, so neither generator still counts as busy after the focus
            // loss.
            Assert.DoesNotContain(mCalls, c => c.StartsWith("native: _margeGifFromNativeError"));
        }

        /// <summary>Sends the second request while the first runs: it is refused with one error, and the first reports its result.</summary>
        private void NextWhileBusy(string first, string firstMethod, string second, string secondMethod, string result)
        {
            mCalls.Clear();
            // The single generator gets "x"; the double one gets the path of the other character's
            // JSON.
            Send(first, firstMethod, first == "GifGenerator" ? "x" : mOtherJson);
            Host.RunFrames(3);
            Send(second, secondMethod, second == "GifGenerator" ? "x" : mOtherJson);
            Assert.True(Until("_unityReloadData " + result), first + "." + firstMethod + " then " + second + "." + secondMethod);
            // Exactly one error, the refused request's; the running job reports none.
            Assert.Single(mCalls.Where(c => c.StartsWith("native: _margeGifFromNativeError")));
        }

        /// <summary>The movie makers record a GIF only for a GIF request: the MP4 requests after one record MP4s.</summary>
        [Fact]
        public void MovieRequestsAfterAGifOneRecordMp4s()
        {
            Host.LoadScene("movie");
            Host.RunFrame();
            var movie = Object.FindObjectOfType<MovieGenerator>();
            var doubleMovie = Object.FindObjectOfType<DoubleMovieGenerator>();
            var results = new List<string>();
            string folder = Answer("gif_cheer_002", "out");
            movie.Marge1_1GIFFromNative("x", results.Add);
            Assert.True(RunUntil(() => results.Count == 1));
            movie.Marge16_9MP4FromNative("x", results.Add);
            Assert.True(RunUntil(() => results.Count == 2));
            // The 16:9 request after a GIF one writes an MP4 header, not a GIF.
            Assert.StartsWith("RGBA 720 1280 ", File.ReadLines(results[1]).First());
            movie.Marge1_1MP4FromNative("x", results.Add);
            Assert.True(RunUntil(() => results.Count == 3));
            Assert.StartsWith("RGBA 720 720 ", File.ReadLines(results[2]).First());

            string hug = Answer("gif_hug_001", "double");
            doubleMovie.MargeDouble1_1GIFFromNative(mOtherJson, results.Add);
            Assert.True(RunUntil(() => results.Count == 4));
            doubleMovie.MargeDouble16_9FromNative(mOtherJson, results.Add);
            Assert.True(RunUntil(() => results.Count == 5));
            Assert.StartsWith("RGBA 720 1280 ", File.ReadLines(results[4]).First());
            doubleMovie.MargeDouble1_1FromNative(mOtherJson, results.Add);
            Assert.True(RunUntil(() => results.Count == 6));
            // The GIF requests end in share.gif and the MP4 requests in share.mp4, each under its
            // own save folder.
            Assert.Equal(new[] { folder + "/share.gif", folder + "/share.mp4", folder + "/share.mp4", hug + "/share.gif", hug + "/share.mp4", hug + "/share.mp4" }, results);
        }

        /// <summary>A movie's render textures, the preview's and the movie camera's, are destroyed when it ends.</summary>
        [Fact]
        public void AMoviesRenderTexturesAreDestroyedWhenItEnds()
        {
            Host.LoadScene("movie");
            Host.RunFrame();
            var movie = Object.FindObjectOfType<MovieGenerator>();
            var doubleMovie = Object.FindObjectOfType<DoubleMovieGenerator>();
            var results = new List<string>();
            Answer("gif_cheer_002", "out");
            movie.Marge1_1MP4FromNative("x", results.Add);
            // The camera has a target only once recording has begun, so the textures are captured
            // then.
            Assert.True(RunUntil(() => movie.movieCamera.targetTexture != null));
            Texture preview = movie.movieImage1_1.texture, video = movie.movieCamera.targetTexture;
            Assert.True(RunUntil(() => results.Count == 1));
            Host.RunFrame();
            // These locals still hold the textures, so == null on these Unity objects is true only
            // if they were destroyed.
            Assert.True(preview == null && video == null);

            Answer("gif_hug_001", "double");
            doubleMovie.MargeDouble16_9FromNative(mOtherJson, results.Add);
            Assert.True(RunUntil(() => doubleMovie.movieCamera.targetTexture != null));
            preview = doubleMovie.movieImage16_9.texture;
            video = doubleMovie.movieCamera.targetTexture;
            Assert.True(RunUntil(() => results.Count == 2));
            Host.RunFrame();
            Assert.True(preview == null && video == null);
        }

        /// <summary>Escape starts a 16:9 render, but not on Android, where it is the device's back button.</summary>
        [Fact]
        public void TheBackButtonStartsNoMovie()
        {
            Host.LoadScene("movie");
            Host.RunFrame();
            string folder = Answer("gif_cheer_002", "out");
            try
            {
                // Android runs first, so no share.mp4 left by the iPhone run can be there when the
                // Android case is checked.
                foreach (RuntimePlatform platform in new[] { RuntimePlatform.Android, RuntimePlatform.IPhonePlayer })
                {
                    Application.platform = platform;
                    // Escape is held for exactly one frame, then released before the 60 frames the
                    // render gets.
                    Input.SetKey(KeyCode.Escape, true);
                    Host.RunFrame();
                    Input.SetKey(KeyCode.Escape, false);
                    Host.RunFrames(60);
                    Assert.Equal(platform != RuntimePlatform.Android, File.Exists(folder + "/share.mp4"));
                }
            }
            finally
            {
                // The platform is a static setting, so it is reset for later tests even when an
                // assert fails.
                Application.platform = RuntimePlatform.IPhonePlayer;
            }
        }

        /// <summary>A movie request while one renders answers its own caller an empty path; the running one's caller gets the file.</summary>
        [Fact]
        public void AMovieRequestWhileOneRendersAnswersItsOwnCaller()
        {
            Host.LoadScene("movie");
            Host.RunFrame();
            var movie = Object.FindObjectOfType<MovieGenerator>();
            var doubleMovie = Object.FindObjectOfType<DoubleMovieGenerator>();
            List<string> first = new List<string>(), second = new List<string>();
            string folder = Answer("gif_cheer_002", "out");
            movie.Marge1_1MP4FromNative("x", first.Add);
            Host.RunFrames(3);
            // The second request, sent during the first job, gets "" at once; the first job still
            // delivers its file.
            movie.Marge16_9MP4FromNative("x", second.Add);
            Assert.True(RunUntil(() => first.Count == 1));
            Assert.Equal(new[] { folder + "/share.mp4" }, first);
            Assert.Equal(new[] { "" }, second);

            folder = Answer("gif_hug_001", "double");
            doubleMovie.MargeDouble1_1FromNative(mOtherJson, first.Add);
            Host.RunFrames(3);
            doubleMovie.MargeDouble16_9FromNative(mOtherJson, second.Add);
            Assert.True(RunUntil(() => first.Count == 2));
            Assert.Equal(folder + "/share.mp4", first[1]);
            // The double refusal adds a second "" to the same list.
            Assert.Equal(new[] { "", "" }, second);
        }

        /// <summary>A double GIF without the other's bundle answers its error, and the next requests render.</summary>
        [Fact]
        public void ADoubleGifMissingTheOthersBundleAnswersItsErrorAndTheNextRequestsRender()
        {
            Directory.CreateDirectory(Path.Combine(mBundles, "half", "gif_hug_001"));
            // The half folder holds only the left male bundle, so the other character's right-side
            // bundle is missing.
            File.WriteAllText(Path.Combine(mBundles, "half", "gif_hug_001", "l_male_gif_hug_001"), "bundle");
            Answer(Path.Combine("half", "gif_hug_001"), "half");
            Send("DoubleGifGenerator", "MargeDoubleGifFromNative", mOtherJson);
            Assert.True(Until("_margeGifFromNativeError MargeDoubleGifFromNative 我的资源是空的"));
            // After its error, the request also answers with an empty report.
            Assert.True(Until("_unityReloadData"));

            string folder = Answer("gif_hug_001", "double");
            Send("DoubleGifGenerator", "MargeDoubleGifFromNative", mOtherJson);
            Assert.True(Until("_unityReloadData " + folder));
            folder = Answer("gif_afraid_001", "out");
            Send("GifGenerator", "MargeGifFromNative", "x");
            Assert.True(Until("_unityReloadData " + folder));
        }

        /// <summary>A double movie missing my character or its scenarios answers an empty path to its caller, and the next one renders.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ADoubleMovieMissingAPieceAnswersEmptyAndTheNextRenders(bool scenarios)
        {
            // Bundles of the scenario's names that hold scenarios named otherwise.
            Directory.CreateDirectory(Path.Combine(mBundles, "gif_noasset_002"));
            foreach (string name in new[] { "l_male_gif_noasset_002", "r_female_gif_noasset_002" })
            {
                // Each bundle name holds a scenario of another name, so the bundle loads but holds
                // no scenario of the expected name.
                AssetBundle.Register(name, GifBundles.Scenario("gif_other_name", 1f, UnityEngine.Color.white));
                File.WriteAllText(Path.Combine(mBundles, "gif_noasset_002", name), "bundle");
            }
            Host.LoadScene("movie");
            Host.RunFrame();
            var movie = Object.FindObjectOfType<DoubleMovieGenerator>();
            var results = new List<string>();
            // One case uses those bundles. The other deletes the user JSON so that my character is
            // missing, while the host answer still names the single scenario.
            if (scenarios) Answer("gif_noasset_002", "double");
            else File.Delete(mUserJson);
            movie.MargeDouble1_1FromNative(mOtherJson, results.Add);
            Assert.True(RunUntil(() => results.Count == 1));

            File.WriteAllText(mUserJson, MALE);
            string folder = Answer("gif_hug_001", "double");
            movie.MargeDouble1_1FromNative(mOtherJson, results.Add);
            Assert.True(RunUntil(() => results.Count == 2));
            // The failed request answered "" and the next one rendered normally.
            Assert.Equal(new[] { "", folder + "/share.mp4" }, results);
        }

        /// <summary>Each missing piece answers its error and an empty result, and frees the generator.</summary>
        [Theory]
        [InlineData("gif_missing_001", "MargeGifFromNative gifaAssetBundle == null")]
        [InlineData("gif_noasset_001", "MargeGifFromNative obj==null")]
        [InlineData("gif_noscenario_001", "MargeGifFromNative mRecordingScenario == null")]
        [InlineData("gif_nocamera_001", "MargeGifFromNative mRecordingScenario.recordCamera == null")]
        [InlineData("gif_norecorder_001", "MargeGifFromNative mRecordingScenario == null")]
        [InlineData(null, "MargeGifFromNative gif人物组装无资源")]
        public void AMissingPieceAnswersItsErrorAndFreesTheGenerator(string scenario, string error)
        {
            // A null scenario means the user JSON is missing. gif_noscenario_001 and
            // gif_norecorder_001 share one error text, so the text alone does not tell those two
            // apart.
            if (scenario == null) File.Delete(mUserJson);
            else Answer(scenario, "out");
            Send("GifGenerator", "MargeGifFromNative", "x");
            Assert.True(Until("_margeGifFromNativeError " + error));
            Assert.True(Until("_unityReloadData"));
            // No frame may be written, whether or not the "out" folder was created.
            Assert.Empty(Directory.Exists(data + "/out") ? Frames(data + "/out") : new string[0]);

            File.WriteAllText(mUserJson, MALE);
            string folder = Answer("gif_cheer_002", "after");
            Send("GifGenerator", "MargeGifFromNative", "x");
            // A working request afterwards shows that the failure freed the generator.
            Assert.True(Until("_unityReloadData " + folder));
        }
    }
}
