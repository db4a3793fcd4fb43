/*
 * Tests the character setup scenes against a server started for each test. The scenes cover sex
 * choice, the feature and clothes grids, colour strips, saving, the statistics sent to the host,
 * the body-type list and the iPhone X layout, alongside CharacterProfile's rules for edits. Tests
 * act as a user would: choose a sex or open a saved profile, switch tabs, wait for a thumbnail and
 * its asset to be local, then turn a toggle on. Dispose resets the static listeners, the selected
 * suit, the screen size and the platform, so no test inherits another's state. Wait, WaitFor and
 * WaitLocal poll frames up to NET and name what they waited for when they fail.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using Jalnetro.Characters;
using Jalnetro.Resources;
using Jalnetro.UI;
using Jalnetro.UI.Setup;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Utils.AssetManagement;
using Xunit;

namespace Jalnetro.Tests
{
    /// <summary>The character setup jobs (sex, features, colours, clothes, save, body types, iPhone X) and their rules.</summary>
    public class SetupTests : GameTest
    {
        /// <summary>Frames to wait for the server: real time passes 1 ms a frame, and a cold start is slow.</summary>
        private const int NET = 5000;
        /// <summary>
        /// Asset ids take the form assets/sex/part/name, and the tail is also the name of the
        /// item's toggle.
        /// </summary>
        private const string PONYTAIL = "assets/female/hair/hair_ponytail";

        public SetupTests()
        {
            StartServer();
        }

        public override void Dispose()
        {
            base.Dispose();
            // These static events and the selected suit live beyond the scene. The 1080x1920
            // iPhone settings are the ones the layout theory compares against.
            FeatureToggle.onSelectionUpdate.RemoveAllListeners();
            SkinColorItemGrid.onEnable.RemoveAllListeners();
            SkinColorItemGrid.onDisable.RemoveAllListeners();
            ClothesSuitToggle.selectedSuit = null;
            Screen.width = 1080;
            Screen.height = 1920;
            Application.platform = RuntimePlatform.IPhonePlayer;
        }

        private static bool Wait(Func<bool> condition) { return RunUntil(condition, NET); }

        private static void WaitFor(string name) { Assert.True(Wait(() => GameObject.Find(name) != null), name); }

        /// <summary>
        /// A toggle changes the character only once its asset is local, so tests wait for this
        /// before toggling.
        /// </summary>
        private static void WaitLocal(string id) { Assert.True(Wait(() => ResourceManager.instance.HasLocalAsset(id)), id); }

        private static Toggle Toggle(string name) { return Program.Find(name).GetComponent<Toggle>(); }

        private static Material Part(string part) { return Character.user.transform.Find(part).GetComponent<SkinnedMeshRenderer>().sharedMaterial; }

        private static string Mesh(string part) { return Character.user.transform.Find(part).GetComponent<SkinnedMeshRenderer>().sharedMesh.name; }

        private static string ProfilePath { get { return AssetLoader.assetPath + CharacterProfile.FILE_NAME; } }

        /// <summary>As the user: the sex screen, once the manifest is in, a tap, then the feature selection.</summary>
        private static void ChooseSex(string click)
        {
            Host.LoadScene("SexSelection");
            // The tap is only sent once the manifest is in. After it, the feature scene must be
            // active and its first head thumbnail present before the grids are used.
            Assert.True(Wait(() => AssetDownloader.instance.manifestReady));
            GameObject.Find("SexSelection").SendMessage(click, "");
            Assert.True(Wait(() => Host.activeScene == "FeatureSelection" && GameObject.Find("head_oval") != null));
        }

        /// <summary>A saved profile being edited (RESET_CHAR 0): the host opens the feature selection.</summary>
        private static void EditSaved(string profile)
        {
            Directory.CreateDirectory(AssetLoader.assetPath);
            File.WriteAllText(ProfilePath, profile);
            // RESET_CHAR 0 marks an edit of a saved profile, while sex selection sets it to 1 for
            // a new character.
            PlayerPrefs.SetInt("RESET_CHAR", 0);
            Host.LoadScene("FeatureSelection");
            WaitFor("head_oval");
        }

        private static string SavedFemale(string hair, string hairColor, string extra)
        {
            // Replace works on the default file's exact text, so hair, hair colour and the extra
            // entry are only substituted when that text matches character for character. The extra
            // entry goes before the closing ]}.
            return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "Default Profile Female.json"))
                .Replace("assets/female/hair/hair_bob", hair).Replace("\"r\": 90, \"g\": 56, \"b\": 37", hairColor)
                .Replace("]}", extra + "]}");
        }

        [Fact]
        public void SexSelectionSetsTheNewCharacterAndLoadsOnceAndBackTellsTheHost()
        {
            int taps = 0;
            // Counts the click's log lines, to show that the second click is not handled.
            Application.LogCallback count = (condition, stack, type) => { if (condition.StartsWith("OnClickMale invoked")) taps++; };
            Application.logMessageReceived += count;
            try
            {
                Host.LoadScene("SexSelection");
                Host.RunFrame();
                Assert.False(Program.Find("BackButton").activeSelf);
                var selection = GameObject.Find("SexSelection");
                selection.SendMessage("OnClickMale", "");
                selection.SendMessage("OnClickMale", "");
                Assert.True(Wait(() => Host.activeScene == "FeatureSelection"));
            }
            finally { Application.logMessageReceived -= count; }
            Assert.Equal(1, taps);
            Assert.Equal(1, PlayerPrefs.GetInt("RESET_CHAR"));
            Assert.Equal(Sex.male, CharacterProfile.instance.sex);
            // A new male character starts with the crew hair.
            Assert.Equal("assets/male/hair/hair_crew", CharacterProfile.instance.GetSelectedFeature(AssetType.hair).assetID);

            // With a saved profile the back button shows, and it hands back to the host.
            CharacterProfile.instance.Save();
            Host.LoadScene("SexSelection");
            Host.RunFrame();
            Assert.True(GameObject.Find("BackButton").activeSelf);
            GameObject.Find("SexSelection").SendMessage("BackToNative", "");
            Assert.Equal(new[] { "native: _wantToBack" }, Native());
            // Going back to the host also leaves RESET_CHAR at 0.
            Assert.Equal(0, PlayerPrefs.GetInt("RESET_CHAR"));
        }

        [Fact]
        public void ChoosingItemsAndColoursChangesTheUserCharacterAndTheProfile()
        {
            ChooseSex("OnClickFemale");
            Toggle("tab_hair").isOn = true;
            // Choosing a tab shows its grid and hides the others.
            Assert.True(Program.Find("grid_hair").activeSelf && !Program.Find("grid_head").activeSelf);
            WaitFor("hair_ponytail");
            // The grid starts with its label, followed by the thumbnails in list order.
            Assert.Equal(new[] { "label_hair_new", "hair_bob", "hair_ponytail" },
                Enumerable.Range(0, 3).Select(i => GameObject.Find("grid_hair").transform.GetChild(i).name));
            WaitLocal(PONYTAIL);
            Toggle("hair_ponytail").isOn = true;
            Assert.Equal("hair_ponytail", Mesh("hair"));
            Assert.Equal(PONYTAIL, CharacterProfile.instance.GetSelectedFeature(AssetType.hair).assetID);

            // The strip shows the asset's own colours: choosing one recolours the part.
            Assert.True(Program.Find("ColorBackground").activeSelf);
            // One frame lets the colour strip build. Its toggles are named by their r,g,b values
            // from 0 to 255.
            Host.RunFrame();
            Toggle("150,30,60").isOn = true;
            Assert.Equal(new Color32(150, 30, 60, 255), CharacterProfile.instance.GetSelectedFeature(AssetType.hair).color);
            Assert.Equal((Color)new Color32(150, 30, 60, 255), Part("hair").color);
            // The strip lists the chosen hair's own colours, not the colours of the hair that was
            // shown before.
            Assert.Equal(new[] { "90,56,37", "230,200,120", "150,30,60" }, Toggles("FeatureItemColorGrid"));

            // The skin colours come from the server.
            Toggle("tab_skin").isOn = true;
            // Four skin colours are listed once the server's reply is in.
            Assert.True(Wait(() => Toggles("SkinColorItemGrid").Length == 4));
            Host.RunFrame();
            Toggle("141,85,36").isOn = true;
            Assert.Equal((Color)new Color32(141, 85, 36, 255), Part("body").color);
            // The profile keeps the skin colour as the head's colour.
            Assert.Equal(new Color32(141, 85, 36, 255), CharacterProfile.instance.GetSelectedFeature(AssetType.head).color);
        }

        [Fact]
        public void ChosenHeadAndEyeMakeupShowOnTheCharacter()
        {
            ChooseSex("OnClickFemale");
            WaitLocal("assets/female/head/head_heart");
            Toggle("head_heart").isOn = true;
            Assert.Equal("head_heart", Mesh("head"));

            // The makeup waits for an eye shape, then takes the texture for the shape's index.
            Choose("eyemakeup", "makeup_smoky");
            // With no eye shape chosen yet, the eye has no makeup texture at all.
            Assert.Null(EyeMakeup());
            Choose("eyeshape", "eye_round");
            // eye_round gives index 1, so the smoky makeup's texture is makeup_smoky_1. Changing
            // the makeup afterwards keeps that index.
            Assert.Equal("makeup_smoky_1", EyeMakeup());
            Choose("eyemakeup", "makeup_pink");
            Assert.Equal("makeup_pink_1", EyeMakeup());
        }

        private static void Choose(string part, string item)
        {
            // Open the tab, wait for the thumbnail and the local asset, then toggle. Toggling
            // earlier would not change the character yet.
            Toggle("tab_" + part).isOn = true;
            WaitFor(item);
            WaitLocal("assets/female/" + part + "/" + item);
            Toggle(item).isOn = true;
        }

        private static string EyeMakeup()
        {
            return Character.user.transform.Find("eyes").GetComponentsInChildren<SkinnedMeshRenderer>()
                .Single(r => r.sharedMaterial.shader.name == "Jalnetro/Eye").sharedMaterial.GetTexture("_EyeMakeup")?.name;
        }

        [Fact]
        public void AGridListsItsThumbnailsOnceWhenTheManifestArrivesAsItOpens()
        {
            ChooseSex("OnClickFemale");
            Toggle("tab_hair").isOn = true;
            Toggle("tab_head").isOn = true;
            // The manifest update comes while the head grid opens. After two frames its thumbnails
            // must be listed once, with no duplicates.
            DownloadManager.instance.onManifestUpdated.Invoke();
            Host.RunFrame();
            Host.RunFrame();
            Assert.Equal(new[] { "head_oval", "head_heart" }, Toggles("grid_head"));
        }

        private static string[] Toggles(string grid)
        {
            Transform t = GameObject.Find(grid).transform;
            // Only active children count, so the hidden label and hidden items are left out.
            return Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i)).Where(c => c.gameObject.activeSelf).Select(c => c.name).ToArray();
        }

        [Fact]
        public void NewCharacterGoesToClothesThenSavesAndReportsTheStatistics()
        {
            ChooseSex("OnClickFemale");
            // The last feature chosen has its own colours.
            Choose("hair", "hair_ponytail");
            var topBar = GameObject.Find("TopBar");
            topBar.SendMessage("OnOK", "");
            // The first OK moves to the clothes panel and reparents the character under the
            // clothes anchor, without calling the host.
            Assert.True(Program.Find("ClothesPanel").activeSelf && !Program.Find("FeaturePanel").activeSelf);
            Assert.Equal("Clothes Selection Anchor", Character.user.transform.parent.name);
            Assert.Empty(Native());

            WaitFor("suit_party");
            WaitLocal("assets/female/suit/suit_party");
            Toggle("suit_party").isOn = true;
            // The suit sets the top, the bottom and the shoes, and the profile records the suit's
            // bottom.
            Assert.True(Wait(() => Mesh("shoe") == "shoe_red_highheel" && Part("top").GetTexture("_MainTex")?.name == "top_blouse"));
            Assert.Equal("assets/female/bottom/bottom_skirt", CharacterProfile.instance.GetSelectedFeature(AssetType.bottom).assetID);

            topBar.SendMessage("OnOK", "");
            // The second OK sends the statistics: the sex, then suit, head, eyeshape, eyelash,
            // eyemakeup, hair and top in that order. The bottom and shoe set by the suit are not
            // listed.
            Assert.Equal(new[] { "native: _setUpComplete {\"sex\":\"female\",\"features\":[{\"key\":\"suit\",\"value\":\"suit_party\"},"
                + "{\"key\":\"head\",\"value\":\"head_oval\"},{\"key\":\"eyeshape\",\"value\":\"eye_almond\"},{\"key\":\"eyelash\",\"value\":\"lash_long\"},"
                + "{\"key\":\"eyemakeup\",\"value\":\"makeup_pink\"},{\"key\":\"hair\",\"value\":\"hair_ponytail\"},{\"key\":\"top\",\"value\":\"top_blouse\"}]}" }, Native());
            Assert.Equal(0, PlayerPrefs.GetInt("RESET_CHAR"));
            // The saved file keeps the shoe even though the statistics leave it out.
            Assert.Contains("assets/female/shoe/shoe_red_highheel", File.ReadAllText(ProfilePath));
        }

        [Fact]
        public void EditingReportsInvariantWhenUnchangedAndLeavesUnknownBottomAndShoeOutOfTheStatistics()
        {
            // The hair and its colour stay as saved, and an entry with an unknown part is
            // appended.
            string saved = SavedFemale("assets/female/hair/hair_bob", "\"r\": 90, \"g\": 56, \"b\": 37", ",{\"part\": 0, \"assetID\": \"assets/female/unknown/x\"}");
            EditSaved(saved);
            GameObject.Find("TopBar").SendMessage("OnOK", "");
            // With nothing changed, the host gets the invariant call, then _setUpComplete with an
            // empty payload, and the file is not rewritten.
            Assert.Equal(new[] { "native: _unityFeatureInvariant", "native: _setUpComplete " }, Native());
            Assert.Equal(saved, File.ReadAllText(ProfilePath));

            EditSaved(saved);
            // Changing only the top's colour lists the top. The bottom, the shoes, the unknown
            // part and the suit are left out.
            CharacterProfile.instance.UpdateSelectedFeature(AssetType.top, new Color(1, 0, 0, 1));
            GameObject.Find("TopBar").SendMessage("OnOK", "");
            string json = Native().Single();
            Assert.StartsWith("native: _setUpComplete {\"sex\":\"female\"", json);
            Assert.Contains("\"top\"", json);
            Assert.DoesNotContain("bottom", json);
            Assert.DoesNotContain("shoe", json);
            Assert.DoesNotContain("unknown", json);
            Assert.DoesNotContain("suit", json);

            // Back on an edit cancels: the profile is as saved.
            EditSaved(saved);
            CharacterProfile.instance.UpdateSelectedFeature(AssetType.hair, PONYTAIL);
            // Back on an edit restores the profile as it was when editing began.
            GameObject.Find("TopBar").SendMessage("OnBack", "");
            Assert.Equal("assets/female/hair/hair_bob", CharacterProfile.instance.GetSelectedFeature(AssetType.hair).assetID);
        }

        [Fact]
        public void FeatureItemDebuggerStepsBetweenThePanelsAndSaves()
        {
            Host.LoadScene("FeatureItemDebugger");
            Host.RunFrame();
            var debugger = GameObject.Find("FeatureItemDebugger");
            Assert.Equal("maleTemplate(Clone)", Character.user.name);
            // Back on the first panel does nothing.
            debugger.SendMessage("OnBack", "");
            Assert.True(Program.Find("FeaturePanel").activeSelf && !Program.Find("ClothesPanel").activeSelf);
            // Traced: back on the first panel does nothing, OK goes to clothes and back returns to
            // features. The next OK only moves to clothes again without a file, and the OK after
            // that saves.
            debugger.SendMessage("OnOK", "");
            Assert.True(Program.Find("ClothesPanel").activeSelf && !Program.Find("FeaturePanel").activeSelf);
            debugger.SendMessage("OnBack", "");
            Assert.Equal("Feature Selection Anchor", Character.user.transform.parent.name);
            debugger.SendMessage("OnOK", "");
            Assert.False(File.Exists(ProfilePath));
            debugger.SendMessage("OnOK", "");
            Assert.Equal(Sex.male, JsonUtility.FromJson<CharacterProfile>(File.ReadAllText(ProfilePath)).sex);
            // The debugger saves without calling the host.
            Assert.Empty(Native());
        }

        [Fact]
        public void BodyTypesGiveOneToggleEachTheFirstOnAndTheVersionCheckStoresIsChange()
        {
            Host.LoadScene("FeatureSelection");
            Transform types = GameObject.Find("FeatureTypeInit").transform;
            Assert.True(Wait(() => types.childCount > 0));
            // Five body types, with only the first one on.
            Assert.Equal(new[] { true, false, false, false, false }, Enumerable.Range(0, types.childCount).Select(i => types.GetChild(i).GetComponent<Toggle>().isOn));
            // The list is 110 px wide per type, so five types make it 550 px.
            Assert.Equal(5 * 110, ((RectTransform)types).sizeDelta.x);
            // An empty list adds nothing.
            types.GetComponent<FeatureTypeInit>().initFeatureGrid(JsonMapper.ToObject("[]"));
            Assert.Equal(5, types.childCount);
            Assert.Equal(5 * 110, ((RectTransform)types).sizeDelta.x);
            // No stored version: changed.
            Assert.True(Wait(() => PlayerPrefs.GetString(Jalnetro.NetWork.JalneTroInterface.ISCHANGE) == "1"));

            // The next visit, with is_change "1" stored, builds the list once.
            PlayerPrefs.SetString("res_version", "1");
            Host.LoadScene("FeatureSelection");
            types = GameObject.Find("FeatureTypeInit").transform;
            Assert.True(Wait(() => PlayerPrefs.GetString(Jalnetro.NetWork.JalneTroInterface.ISCHANGE) == "0" && types.childCount > 0));
            Assert.False(RunUntil(() => types.childCount > 5, 200));
        }

        [Theory]
        [InlineData(IPhoneXAdapter.SCREEN_WIDTH, IPhoneXAdapter.SCREEN_HEIGHT, RuntimePlatform.IPhonePlayer, true)]
        [InlineData(IPhoneXAdapter.SCREEN_WIDTH, IPhoneXAdapter.SCREEN_HEIGHT, RuntimePlatform.Android, false)]
        [InlineData(1080, 1920, RuntimePlatform.IPhonePlayer, false)]
        public void IPhoneXLayoutOnlyOnAnIPhoneXScreen(int width, int height, RuntimePlatform platform, bool iPhoneX)
        {
            Screen.width = width;
            Screen.height = height;
            Application.platform = platform;
            Host.LoadScene("FeatureSelection");
            Host.RunFrame();
            // Only the iPhone X size on the iPhone player counts. There the panel is 88 px taller
            // and the top bar is moved 88 px down.
            Assert.Equal(iPhoneX ? 988 : 900, ((RectTransform)GameObject.Find("FeaturePanel").transform).sizeDelta.y);
            Assert.Equal(iPhoneX ? -88 : 0, ((RectTransform)GameObject.Find("TopBar").transform).anchoredPosition.y);
        }

        [Fact]
        public void SelectionIsPresetFromTheProfile()
        {
            // The suit that the clothes grid should show as chosen.
            ClothesSuitToggle.selectedSuit = "assets/female/suit/suit_party";
            EditSaved(SavedFemale(PONYTAIL, "\"r\": 150, \"g\": 30, \"b\": 60", ""));
            Toggle("tab_hair").isOn = true;
            WaitFor("hair_ponytail");
            Assert.True(Toggle("hair_ponytail").isOn);
            Assert.False(Toggle("hair_bob").isOn);
            WaitLocal(PONYTAIL);
            // Back on the hair tab once its asset is local, the strip shows the asset's own colours.
            Toggle("tab_head").isOn = true;
            Toggle("tab_hair").isOn = true;
            Host.RunFrame();
            // After revisiting the tab, the strip's toggle for the saved colour is on and the
            // asset's default colour is off.
            Assert.True(Toggle("150,30,60").isOn);
            Assert.False(Toggle("90,56,37").isOn);
            Toggle("tab_eyelash").isOn = true;
            WaitLocal("assets/female/eyelash/lash_long");
            Toggle("tab_skin").isOn = true;
            Assert.True(Wait(() => GameObject.Find("241,194,167") != null));
            // The saved skin colour is the one toggled on.
            Assert.True(Toggle("241,194,167").isOn);
            Host.RunFrame();
            // The edited character wears the saved skin colour.
            Assert.Equal((Color)new Color32(241, 194, 167, 255), Part("body").color);

            GameObject.Find("TopBar").GetComponent<TopBar>().SelectCloth();
            WaitFor("suit_party");
            Assert.True(Toggle("suit_party").isOn);

            // Edited again once its assets are local, the character wears the saved colours.
            EditSaved(SavedFemale(PONYTAIL, "\"r\": 150, \"g\": 30, \"b\": 60", ""));
            // Once its assets are local, the edited character wears the saved hair colour and the
            // eyelash's own colour.
            Assert.True(Wait(() => Mesh("hair") == "hair_ponytail" && Part("eyes/eyes_default/eyelash").GetTexture("_MainTex")?.name == "lash_long"));
            Assert.Equal((Color)new Color32(150, 30, 60, 255), Part("hair").color);
            Assert.Equal((Color)new Color32(40, 30, 30, 255), Part("eyes/eyes_default/eyelash").color);
        }

        [Fact]
        public void IsModifiedComparesSexAssetsAndColoursWithTheSnapshot()
        {
            Host.LoadScene("SexSelection");
            CharacterProfile profile = CharacterProfile.instance;
            // No snapshot exists yet, so the profile counts as modified.
            Assert.True(profile.IsModified());
            CharacterProfile.StartModification();
            Assert.False(profile.IsModified());
            profile.UpdateSelectedFeature(AssetType.hair, PONYTAIL);
            Assert.True(profile.IsModified());
            // Changing back to the snapshot's value counts as unmodified again, for both assets
            // and colours.
            profile.UpdateSelectedFeature(AssetType.hair, "assets/female/hair/hair_bob");
            Assert.False(profile.IsModified());
            profile.UpdateSelectedFeature(AssetType.shoe, new Color(1, 0, 0, 1));
            Assert.True(profile.IsModified());
            // The colour the snapshot holds for the shoes, so setting it clears the change.
            profile.UpdateSelectedFeature(AssetType.shoe, (Color)new Color32(30, 30, 30, 255));
            Assert.False(profile.IsModified());
            CharacterProfile.UpdateSex(Sex.male);
            // instance is read again after UpdateSex, and a changed sex counts as a change.
            Assert.True(CharacterProfile.instance.IsModified());
        }

        [Fact]
        public void UpdateSexBeforeTheProfileIsReadLoadsItFirst()
        {
            Host.LoadScene("Download");
            // The profile has not been read in this scene. UpdateSex loads it first and then
            // applies the male defaults.
            CharacterProfile.UpdateSex(Sex.male);
            Assert.Equal("assets/male/hair/hair_crew", CharacterProfile.instance.GetSelectedFeature(AssetType.hair).assetID);
            // Cancelling goes back to the profile as it was loaded.
            CharacterProfile.CancelModification();
            Assert.Equal(Sex.female, CharacterProfile.instance.sex);
        }

        [Fact]
        public void SaveResetsTheFeaturesWhenOneIsOfTheOtherSex()
        {
            Host.LoadScene("SexSelection");
            Assert.Equal(Sex.female, CharacterProfile.instance.sex);
            CharacterProfile.StartModification();
            CharacterProfile.instance.UpdateSelectedFeature(AssetType.hair, PONYTAIL);
            // An all-female profile saves as it was edited.
            CharacterProfile.instance.Save();
            Assert.Contains(PONYTAIL, File.ReadAllText(ProfilePath));

            CharacterProfile.StartModification();
            // A male asset in a female profile makes Save reset the features to the female
            // defaults, so the saved file holds neither the male top nor the ponytail.
            CharacterProfile.instance.UpdateSelectedFeature(AssetType.top, "assets/male/top/top_hoodie");
            CharacterProfile.instance.Save();
            string saved = File.ReadAllText(ProfilePath);
            Assert.DoesNotContain("assets/male", saved);
            Assert.DoesNotContain(PONYTAIL, saved);
            Assert.Equal("assets/female/top/top_tee", CharacterProfile.instance.GetSelectedFeature(AssetType.top).assetID);
        }
    }
}
