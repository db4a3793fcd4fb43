/*
 * Tests how character packages are downloaded and assembled against a server started for each
 * test. The constructor points the host's user-info and bundle folders into the test's data folder
 * before the packages scene loads, and Dispose clears them afterwards. Mia and Leo build the JSON
 * maps the jobs read, Write saves one in the user folder, and Downloaded copies the server's files
 * straight into the bundle folder as a finished download would. Until appends every Native() read
 * to mCalls, so a test can check the whole order of host calls after a wait of up to NET_FRAMES
 * frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using Jalnetro.Characters;
using Jalnetro.NetWork;
using Jalnetro.Resources;
using LitJson;
using UnityEngine;
using Xunit;

namespace Jalnetro.Tests
{
    /// <summary>
    /// The character package jobs (DownLoadOtherCharaterBundles, InitAssembleCharacter, OtherInitAssembleCharacter,
    /// AssembleDoubleCharacter) and the rules they rest on (CheckDownloadCenter, the part count-down, Help's parsing).
    /// </summary>
    public class PackageTests : GameTest
    {
        /// <summary>
        /// The most frames a server round trip may take. RunUntil returns false when it runs out,
        /// and the calling assertion fails.
        /// </summary>
        private const int NET_FRAMES = 5000;

        /// <summary>
        /// mUser holds the JSON files the jobs read. mBundles is where packages are saved.
        /// </summary>
        private readonly string mUser, mBundles;
        /// <summary>
        /// The assertions expect each Native() result to hold only the calls made since the last
        /// read, so this list keeps the full sequence.
        /// </summary>
        private readonly List<string> mCalls = new List<string>();

        public PackageTests()
        {
            // The server and the host folders must be ready before LoadScene, so the scene's jobs
            // see them on their first frame.
            StartServer();
            mUser = Path.Combine(data, "user");
            mBundles = Path.Combine(data, "bundles");
            Directory.CreateDirectory(mUser);
            NativeHost.Set("_getCurrentUserInfoFolder", mUser);
            NativeHost.Set("_getCurrentFeatureSaveBundleFolder", mBundles);
            Host.LoadScene("packages");
            Host.RunFrame();
        }

        public override void Dispose()
        {
            base.Dispose();
            // The host answers are set empty again so that a later test does not inherit this
            // test's folders.
            NativeHost.Set("_getCurrentUserInfoFolder", "");
            NativeHost.Set("_getCurrentFeatureSaveBundleFolder", "");
        }

        private static string Url(string file) { return JalneTroInterface.SERVER_URL + "packages/" + file; }

        /// <summary>Mia: every part, a suit (top, bottom, high-heeled shoes) and colours.</summary>
        private static Dictionary<string, string> Mia()
        {
            var d = new Dictionary<string, string>();
            foreach (string part in new[] { "head", "eyeshape", "eyelash", "eyemakeup", "hair", "top", "bottom", "shoe" })
                d["female" + part] = Url("mia_" + (part == "eyeshape" ? "eye" : part == "eyelash" ? "lash" : part == "eyemakeup" ? "makeup" : part));
            d["femalesuit"] = Url("mia_suit.zip");
            // Colours are comma lists of r,g,b,a floats, not package URLs.
            d["femaleskincolor"] = "0.9,0.75,0.7,1";
            d["femalehaircolor"] = "0.3,0.2,0.1,1";
            return d;
        }

        private static Dictionary<string, string> Leo()
        {
            // Leo is Mia without the suit and colour keys, with female turned into male and mia_
            // into leo_, for example malehead maps to leo_head.
            var d = Mia().Where(e => !e.Key.Contains("suit") && !e.Key.Contains("color"))
                .ToDictionary(e => e.Key.Replace("female", "male"), e => e.Value.Replace("mia_", "leo_"));
            // Only three components are given, and the assembly tests expect alpha 1 for them.
            d["maleskincolor"] = "0.6,0.45,0.35";
            d["maletopcolor"] = "0,0.4,1,1";
            return d;
        }

        private string Write(string name, Dictionary<string, string> json)
        {
            string path = Path.Combine(mUser, name);
            File.WriteAllText(path, JsonMapper.ToJson(json));
            return path;
        }

        /// <summary>The server's package files, put in the host's package folder as a finished download leaves them.</summary>
        private void Downloaded()
        {
            // Non-zip files are copied as they are, while the suit zip is unpacked into a mia_suit
            // folder, which is the state a finished download leaves.
            string packages = Path.Combine(AppContext.BaseDirectory, "data", "packages");
            Directory.CreateDirectory(mBundles);
            foreach (string file in Directory.GetFiles(packages).Where(f => !f.EndsWith(".zip")))
                File.Copy(file, Path.Combine(mBundles, Path.GetFileName(file)));
            System.IO.Compression.ZipFile.ExtractToDirectory(Path.Combine(packages, "mia_suit.zip"), Path.Combine(mBundles, "mia_suit"));
        }

        private bool Until(string line)
        {
            // Each frame's calls are added to mCalls before the line is searched for.
            return RunUntil(() => { mCalls.AddRange(Native()); return Called(mCalls.ToArray(), line); }, NET_FRAMES);
        }

        private static SkinnedMeshRenderer Part(Component character, string path)
        {
            return character.transform.Find(path).GetComponent<SkinnedMeshRenderer>();
        }

        private static GameObject Only(string slot)
        {
            // Takes a slot's first child, for slots that should hold one character.
            return GameObject.Find("DoubleCharacter/" + slot).transform.GetChild(0).gameObject;
        }

        [Fact]
        public void ChecksAndDownloadsMyPackagesOnceThenHasNothingToDo()
        {
            Write("character.json", Mia());
            GameObject target = GameObject.Find("DownLoadOtherCharaterBundles");
            // The second call comes while the first check is still running. Only one of the two
            // may report status 1.
            target.SendMessage("checkAndDownloadMyJson", "");
            target.SendMessage("checkAndDownloadMyJson", "");
            Assert.True(Until("_downloadMyJsonResEnd"));

            Assert.Single(mCalls, "native: _checkAndDownloadMyJsonEndWithStatus 1");
            // The last progress report is 1, and the end report comes after every other call.
            Assert.Equal("native: _downloadMyJsonResProgress 1", mCalls.Last(c => c.Contains("Progress")));
            Assert.Equal("native: _downloadMyJsonResEnd true", mCalls.Last());
            Assert.True(File.Exists(Path.Combine(mBundles, "mia_head")));
            Assert.True(File.Exists(Path.Combine(mBundles, "mia_suit", "shoe_mia_gala_highheel")));
            // The suit arrives as a zip that is unpacked into its folder, and the zip itself is
            // deleted.
            Assert.False(File.Exists(Path.Combine(mBundles, "mia_suit.zip")));

            target.SendMessage("checkAndDownloadMyJson", "");
            // With every package present, a third check reports 0 at once and makes no other host
            // call.
            Assert.Equal(new[] { "native: _checkAndDownloadMyJsonEndWithStatus 0" }, Native());
        }

        [Fact]
        public void OtherUsersPackagesThroughTheInstanceMadeWithNew()
        {
            // DownLoadOtherCharaterBundles.instance is a MonoBehaviour made with new, on no GameObject.
            DownLoadOtherCharaterBundles bundles = DownLoadOtherCharaterBundles.instance;
            bundles.checkAndDownloadOtherResWithJson(Write("leo.json", Leo()));
            bundles.checkAndDownloadOtherResWithJson(Write("leo.json", Leo()));
            Assert.True(Until("_downloadOtherResEnd"));
            // Substring(8) drops the 8-character prefix "native: ". The second call, made while
            // the first runs, reports -2.
            Assert.Equal(new[] { "_checkAndDownloadOtherEndWithStatus 1", "_checkAndDownloadOtherEndWithStatus -2" },
                mCalls.Where(c => c.Contains("Status")).Select(c => c.Substring(8)));
            Assert.Equal("native: _downloadOtherResEnd true", mCalls.Last());
            Assert.True(File.Exists(Path.Combine(mBundles, "leo_shoe")));

            mCalls.Clear();
            var missing = Leo();
            // leo_hat does not exist on the server, so the download ends false and no file is
            // saved under that name.
            missing["malehair"] = Url("leo_hat");
            bundles.checkAndDownloadOtherResWithJson(Write("hat.json", missing));
            Assert.True(Until("_downloadOtherResEnd"));
            Assert.Contains("native: _downloadOtherResEnd false", mCalls);
            Assert.False(File.Exists(Path.Combine(mBundles, "leo_hat")));
            // An empty path reports -1 at once.
            bundles.checkAndDownloadOtherResWithJson("");
            Assert.Equal(new[] { "native: _checkAndDownloadOtherEndWithStatus -1" }, Native());
        }

        [Fact]
        public void AssemblesMyCharacterFromMyJsonAndAgainOnL()
        {
            Write("character.json", Mia());
            var mine = GameObject.Find("MyCharacter").GetComponent<InitAssembleCharacter>();
            int done = 0;
            // The callback runs once for each finished assembly, so done counts the passes.
            mine.StartAssembleCharacter(() => done++);
            Assert.True(RunUntil(() => done > 0, NET_FRAMES));

            for (int pass = 0; pass < 2; pass++)
            {
                Assert.Equal(pass + 1, done);
                Assert.Equal("mia_head", Part(mine, "head").sharedMesh.name);
                Assert.Equal(new Color(0.9f, 0.75f, 0.7f, 1), Part(mine, "body").sharedMaterial.color);
                Assert.Equal("mia_hair", Part(mine, "hair").sharedMesh.name);
                Assert.Equal(new Color(0.3f, 0.2f, 0.1f, 1), Part(mine, "hair").sharedMaterial.color);
                // The makeup texture ends in _1 for Mia's eye shape, while Leo's eye shape gives
                // _0 below.
                Assert.Equal("mia_makeup_1", Part(mine, "eyes/mia_eye_model(Clone)/eye").sharedMaterial.GetTexture("_EyeMakeup").name);
                Assert.Equal("mia_lash", Part(mine, "eyes/mia_eye_model(Clone)/eyelash").sharedMaterial.GetTexture("_MainTex").name);
                // The suit's bundles come after the top, bottom and shoe packages.
                Assert.Equal("top_mia_gala", Part(mine, "top").sharedMaterial.GetTexture("_MainTex").name);
                Assert.Equal("shoe_mia_gala_highheel", Part(mine, "shoe").sharedMesh.name);
                Assert.Equal("legs_highheel", Part(mine, "legs").sharedMesh.name);
                // L is held for a single frame and then released, and 5 frames let the new
                // assembly finish before the next pass checks done again.
                Input.SetKey(KeyCode.L, true);
                Host.RunFrame();
                Input.SetKey(KeyCode.L, false);
                Host.RunFrames(5);
            }
            // The suit URL from the JSON is kept in PlayerPrefs under its key.
            Assert.Equal(Url("mia_suit.zip"), PlayerPrefs.GetString("femalesuit"));
            Assert.Equal(10, mine.GetCharacterDictionary().Count);
        }

        [Fact]
        public void AssemblesAnotherUserAsTheOthersBody()
        {
            // The packages are already local, so assembly finishes within 5 frames with no
            // network.
            Downloaded();
            // White is set first so the check below can show that the other user's skin goes only
            // into mOtherSkinColor.
            Singleton.GetInstance().mMySkinColor = Color.white;
            var other = GameObject.Find("OtherCharacter").GetComponent<OtherInitAssembleCharacter>();
            int done = 0;
            other.StartAssembleOtherCharater(Leo(), () => done++);
            Host.RunFrames(5);

            Assert.Equal(1, done);
            // Leo's three-part skin colour, read with alpha 1.
            Color skin = new Color(0.6f, 0.45f, 0.35f, 1);
            Assert.Equal(skin, Singleton.GetInstance().mOtherSkinColor);
            Assert.Equal(Color.white, Singleton.GetInstance().mMySkinColor);
            Assert.Equal(skin, Part(other, "body").sharedMaterial.color);
            Assert.Equal("leo_head", Part(other, "head").sharedMesh.name);
            Assert.Equal("leo_makeup_0", Part(other, "eyes/leo_eye_model(Clone)/eye").sharedMaterial.GetTexture("_EyeMakeup").name);
            Assert.Equal(new Color(0, 0.4f, 1, 1), Part(other, "top").sharedMaterial.color);
            Assert.Equal("leo_shoe", Part(other, "shoe").sharedMesh.name);
        }

        [Fact]
        public void TwoCharactersMineLeftTheOtherRightThenAtOnce()
        {
            Write("character.json", Mia());
            var pair = GameObject.Find("DoubleCharacter").GetComponent<AssembleDoubleCharacter>();
            int done = 0;
            // My character is built from character.json in the left slot and the other user from
            // leo.json in the right slot. done rises once both are built.
            pair.initOtherCharacter(Write("leo.json", Leo()), () => done++);
            Assert.True(RunUntil(() => done > 0, NET_FRAMES));

            GameObject left = Only("L_Character"), right = Only("R_Character");
            Assert.NotNull(left.GetComponent<InitAssembleCharacter>());
            Assert.Equal("mia_head", Part(left.transform, "head").sharedMesh.name);
            Assert.NotNull(right.GetComponent<OtherInitAssembleCharacter>());
            Assert.Equal("leo_head", Part(right.transform, "head").sharedMesh.name);
            Assert.Equal(new Color(0.6f, 0.45f, 0.35f, 1), Part(right.transform, "body").sharedMaterial.color);

            // With an empty path and a null callback, done still reaches 2, and the right slot
            // still holds a single character.
            pair.initOtherCharacter("", null);
            Assert.Equal(2, done);
            Assert.Equal(1, GameObject.Find("DoubleCharacter/R_Character").transform.childCount);
        }

        [Fact]
        public void CheckDownloadCenterDownloadsOnlyMissingPackagesAndEndsOnce()
        {
            var status = new List<int>();
            var ends = new List<Dictionary<string, string>>();
            // Each check uses a new CheckDownloadCenter, with the status and end lists as its
            // handlers.
            Action<string> check = path => new CheckDownloadCenter().checkAndDownloadWithJsonPath(path, status.Add, null, ends.Add);

            // No JSON: -1 and no end.
            check(Path.Combine(mUser, "none.json"));
            // A missing JSON reports -1 and never calls the end handler.
            Assert.Equal(new[] { -1 }, status);

            // Present packages are skipped, colour keys never download, a missing suit folder downloads.
            Downloaded();
            Directory.Delete(Path.Combine(mBundles, "mia_suit"), true);
            File.Delete(Path.Combine(mBundles, "mia_hair"));
            // A file that is present counts as present whatever it contains, so its "kept" text
            // must survive the check.
            File.WriteAllText(Path.Combine(mBundles, "mia_head"), "kept");
            var mia = Mia();
            // A colour key is never downloaded, even when its value names a package the server
            // lacks. Downloading it would make the end report fail.
            mia["femaletopcolor"] = Url("leo_hat");
            string path = Write("mia.json", mia);
            status.Clear();
            check(path);
            // The missing hair file and the missing suit folder make the status 1, and both are
            // downloaded again.
            Assert.Equal(new[] { 1 }, status);
            Assert.True(RunUntil(() => ends.Count > 0, NET_FRAMES));
            Assert.NotNull(ends[0]);
            Assert.True(Directory.Exists(Path.Combine(mBundles, "mia_suit")));
            Assert.True(File.Exists(Path.Combine(mBundles, "mia_hair")));
            Assert.Equal("kept", File.ReadAllText(Path.Combine(mBundles, "mia_head")));

            // Everything present: 0, and with no status handler the list is handed back at once.
            status.Clear();
            check(path);
            Assert.Equal(new[] { 0 }, status);
            // With no status handler and nothing missing, the end handler gets the list before the
            // call returns, so ends already holds 2 entries.
            new CheckDownloadCenter().checkAndDownloadWithJsonPath(path, null, null, ends.Add);
            Assert.Equal(2, ends.Count);

            // Two failed downloads end it once, with null.
            ends.Clear();
            mia["femalehead"] = Url("mia_hat");
            mia["femalehair"] = Url("mia_wig");
            check(Write("mia.json", mia));
            Assert.True(RunUntil(() => ends.Count > 0, NET_FRAMES));
            // The extra 30 frames give a second failed download time to call the end handler
            // again. It must not.
            Host.RunFrames(30);
            Assert.Equal(new Dictionary<string, string>[] { null }, ends);
        }

        [Fact]
        public void AssemblyCallsBackOnceWhenPartsFail()
        {
            // Assembly reads character.json again on each start, so each Write comes before the
            // start it feeds.
            var mine = GameObject.Find("MyCharacter").GetComponent<InitAssembleCharacter>();
            int done = 0;
            // Nothing to assemble: no part for her sex, then a package that fails to download.
            Write("character.json", new Dictionary<string, string> { { "malehead", "leo_head" } });
            mine.StartAssembleCharacter(() => done++);
            Write("character.json", new Dictionary<string, string> { { "femalehead", Url("mia_hat") } });
            mine.StartAssembleCharacter(null);
            // done reaches 2 over the two starts: one with only a male key and one whose package
            // fails.
            Assert.True(RunUntil(() => done == 2, NET_FRAMES));

            Downloaded();
            // An empty file in the bundle folder, to stand for a package that will not load as a
            // bundle.
            File.WriteAllText(Path.Combine(mBundles, "junk"), "");
            // No eye shape for the makeup, a file that is no bundle, a missing package and a part the template lacks.
            Write("character.json", new Dictionary<string, string>
            {
                { "femalehead", "mia_head" }, { "femaleeyemakeup", "mia_makeup" }, { "femalehair", "junk" },
                { "femaletop", "missing" }, { "femalegif", "mia_top" },
            });
            mine.StartAssembleCharacter(null);
            Host.RunFrames(10);

            Assert.Equal(3, done);
            Assert.Equal("mia_head", Part(mine, "head").sharedMesh.name);
            // The hair part keeps the template's own mesh, because the junk package gave it
            // nothing. The head still loads, so one bad part does not stop the rest.
            Assert.Equal("female_hair", Part(mine, "hair").sharedMesh.name);
        }

        [Fact]
        public void HelpParsesColoursAndPackageNames()
        {
            // Three components get alpha 1, and spaces around the numbers are ignored.
            Assert.Equal(new Color(0.5f, 0.25f, 1f, 1f), Help.StringTOColol("0.5,0.25,1"));
            Assert.Equal(new Color(0.1f, 0.2f, 0.3f, 0.4f), Help.StringTOColol(" 0.1, 0.2 ,0.3,0.4"));
            foreach (string bad in new[] { "red", "1,0", "1,0,0,1,1", "", null })
                Assert.Equal(Color.white, Help.StringTOColol(bad));
            var dic = new Dictionary<string, string> { { "maletopcolor", "0,0,1,1" } };
            // The key is sex plus part plus "color". A missing key, such as the female top here,
            // gives white.
            Assert.Equal(new Color(0, 0, 1, 1), Help.GetColorByType(AssetType.top, Sex.male, dic));
            Assert.Equal(Color.white, Help.GetColorByType(AssetType.top, Sex.female, dic));

            // The path, the query string and a .zip ending are all removed, and a bare name comes
            // back unchanged.
            Assert.Equal("mia_suit", Help.GetSaveBundleName("http://h/packages/mia_suit.zip?v=2"));
            Assert.Equal("mia_head", Help.GetSaveBundleName("http://h/packages/mia_head"));
            Assert.Equal("mia_head", Help.GetSaveBundleName("mia_head"));
            // JSON that is not an object gives null. Values come back as strings, so 1 becomes
            // "1".
            Assert.Null(Help.JsonStrTODictionaryWithJson("[1,2]"));
            Assert.Equal("1", Help.JsonStrTODictionaryWithJson("{\"a\":1}")["a"]);
        }
    }
}
