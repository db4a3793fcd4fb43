/*
 * Drives the record, menu and ranking scenes through Host, NativeHost, Touches and Program, then
 * checks the resulting scene objects. Each test loads its scene first and then sends messages,
 * sets the host's return values or runs frames, so every assertion depends on the steps before it.
 * The static helpers look objects up by name on each call, so they always see the scene that is
 * loaded now. Content is the carousel's moving transform: its x position is minus the page index
 * times MenuScenes.PAGE_WIDTH, which is how the swipe tests read the current page.
 */
using System.Collections.Generic;
using System.IO;
using Example;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace Jalnetro.Tests
{
    /// <summary>Recording and playback, ranking rows, the carousel and the menu's helpers, with their rules.</summary>
    public class MenuTests : GameTest
    {
        private static RankingList Row(string name) { return GameObject.Find(name).GetComponent<RankingList>(); }

        /// <summary>
        /// Finds the row first and then the named child under it, so child names only need to be
        /// unique within a row.
        /// </summary>
        private static string Text(string row, string child) { return GameObject.Find(row).transform.Find(child).GetComponent<Text>().text; }

        /// <summary>
        /// Returns the name of the RankBg child's texture, which the rank tests compare with names
        /// such as ranking_bg1 or ranking_bg_my_noScore.
        /// </summary>
        private static string Background(string row) { return GameObject.Find(row).transform.Find("RankBg").GetComponent<RawImage>().texture.name; }

        /// <summary>
        /// Looked up again on each access, so after a scene reload it points at the new scene's
        /// Content.
        /// </summary>
        private static Transform Content { get { return GameObject.Find("Content").transform; } }

        [Fact]
        public void RecordsWhileTheRecorderExistsAndPlaysTheRecordBack()
        {
            // The recorder starts on the record scene's first frame, and leaving that scene ends
            // the recording, so both host calls are expected before playback is tried.
            Host.LoadScene("record");
            Host.RunFrame();
            Assert.True(Called(Native(), "_startRecordingVideo"));
            Host.LoadScene("menu");
            Assert.True(Called(Native(), "_endRecordingVideo"));

            // Must be set before StartPlay, because the player's url is taken from this host
            // answer.
            NativeHost.Set("_getCurrentRecordVideoPath", "/records/last.mp4");
            GameObject view = GameObject.Find("ViewRecord");
            view.SendMessage("StartPlay", "");
            Assert.Equal("/records/last.mp4", view.GetComponent<VideoPlayer>().url);
            Assert.True(view.GetComponent<VideoPlayer>().isPlaying);
            // With 1/30 s frames, as the carousel tests assume, 11 frames are about 0.37 s, still
            // under the 0.4 s before the image shows. 13 frames are about 0.43 s, which is past
            // it.
            Host.RunFrames(11);
            Assert.False(view.GetComponent<RawImage>().enabled);
            Host.RunFrames(2);
            Assert.True(view.GetComponent<RawImage>().enabled);
            view.SendMessage("SwitchLookBg", "");
            // GameObject.Find does not return inactive objects, so activeSelf checks that may be
            // false look the object up another way.
            Assert.True(Program.Find("LookBg").activeSelf);

            // Saving hands the current record path to the host and shows the SavingBox image while
            // it runs.
            view.SendMessage("LookbackDownLoad", "");
            Assert.True(Called(Native(), "_unitySaveToAlbum /records/last.mp4"));
            Assert.True(GameObject.Find("SavingBox").GetComponent<RawImage>().enabled);
            view.SendMessage("ShowShareDialog", "");
            Assert.True(Program.Find("ShareDialog").activeSelf);

            // Closing must stop the player, hide the image and deactivate LookBg together.
            view.SendMessage("CloseThis", "");
            Assert.False(view.GetComponent<VideoPlayer>().isPlaying || view.GetComponent<RawImage>().enabled);
            Assert.False(Program.Find("LookBg").activeSelf);
            // Closed within 0.4 s of starting: the image stays hidden.
            view.SendMessage("StartPlay", "");
            // 5 frames are about 0.17 s, so the close comes before the 0.4 s reveal. The 20
            // further frames run past the point where the reveal would have fired, and the image
            // must still be hidden.
            Host.RunFrames(5);
            view.SendMessage("CloseThis", "");
            Host.RunFrames(20);
            Assert.False(view.GetComponent<RawImage>().enabled);
        }

        [Fact]
        public void FillsTheRankingRowsAndTheUsersRowFollowsTheController()
        {
            // The user's name comes from the host, so it is set before the scene loads.
            NativeHost.Set("_getMyUserName", "me_myself");
            Host.LoadScene("ranking");
            // The user's row takes its score from the GameScore preference, so it is set before
            // SetTexture(true) fills that row.
            PlayerPrefs.SetInt("GameScore", 480);
            Row("MyRow").SetTexture(true);
            Row("Row1").SetTexture(false);
            Assert.Equal("me_myself", Text("MyRow", "Name"));
            Assert.Equal("480", Text("MyRow", "Score"));
            Assert.Equal("list_frame_my", GameObject.Find("MyRow/Frame").GetComponent<RawImage>().texture.name);
            // SetTexture(false) gives other users' rows this name colour.
            Assert.Equal(new Color(0.2f, 0.1f, 0.4f, 1f), GameObject.Find("Row1/Name").GetComponent<Text>().color);

            // The negative score is shown as 0. The empty nickname falls back to the masked user
            // name, and rank 12 is shown as a plain number.
            Row("Row1").SetNewResource(new RankingInfo { avatarPath = "/a.png", userName = "abcdef", list_nickName = "", score = -5, rank = 12 });
            Assert.Equal("ab******ef", Text("Row1", "Name"));
            Assert.Equal("0", Text("Row1", "Score"));
            Assert.Equal("12", Text("Row1", "Rank"));

            // The controller rewrites MyRow's rank every frame. The default state shows 2k+, which
            // under the rule tested below means a rank from 2000 to 2999. FriendLoading shows
            // userFriendRank instead.
            RankingController controller = Object.FindObjectOfType<RankingController>();
            Host.RunFrame();
            Assert.Equal("2k+", Text("MyRow", "Rank"));
            controller.loadState = RankingController.LoadState.FriendLoading;
            Host.RunFrame();
            Assert.Equal("3", Text("MyRow", "Rank"));
            Assert.Equal("ranking_bg_my", Background("MyRow"));
            // A friend rank of 0 counts as no score, so the rank text is empty and the row gets
            // the noScore background.
            controller.userFriendRank = 0;
            Host.RunFrame();
            Assert.Equal("", Text("MyRow", "Rank"));
            Assert.Equal("ranking_bg_my_noScore", Background("MyRow"));

            // A null entry leaves the row and says so on the on-screen log.
            Row("Row1").SetNewResource((RankingInfo)null);
            // The null entry leaves the masked name from the earlier entry in place.
            Assert.Equal("ab******ef", Text("Row1", "Name"));
            Assert.EndsWith("SetNewResource null", GameObject.Find("PrintText").GetComponent<Text>().text);
        }

        /// <summary>Other users' ranks: medals for 1-3 without a number, "Nk+" from 1000 and "1w+" from 10000.</summary>
        [Theory]
        [InlineData(1, "", "ranking_bg1")]
        [InlineData(2, "", "ranking_bg2")]
        [InlineData(3, "", "ranking_bg3")]
        [InlineData(999, "999", "ranking_bg4")]
        [InlineData(1000, "1k+", "ranking_bg4")]
        [InlineData(9999, "9k+", "ranking_bg4")]
        [InlineData(10000, "1w+", "ranking_bg4")]
        [InlineData(250000, "1w+", "ranking_bg4")]
        public void ShowsTheRankAsMedalOrShortText(int rank, string text, string background)
        {
            // Traced: 1000 / 1000 gives 1k+ and 9999 gives 9k+. From 10000 the text stays at 1w+,
            // even for 250000. Every rank from 4 up shares ranking_bg4.
            Host.LoadScene("ranking");
            Row("Row2").SetTexture(false);
            Row("Row2").SetNewResource("/a.png", "user42", "", 10, rank);
            Assert.Equal(text, Text("Row2", "Rank"));
            Assert.Equal(background, Background("Row2"));
        }

        /// <summary>The nickname comes first; the user sees their own name, others' names keep two letters each end.</summary>
        [Theory]
        [InlineData("abcdef", "", false, "ab******ef")]
        [InlineData("abc", "", false, "ab******bc")]
        [InlineData("zhangwei88", "Wei", false, "Wei")]
        [InlineData("zhangwei88", "", true, "zhangwei88")]
        public void MasksOtherUsersNames(string userName, string nickName, bool isUser, string shown)
        {
            // abc shows as ab******bc because the first two and the last two letters overlap. A
            // non-empty nickname wins even for other users. With isUser true the raw user name is
            // kept.
            Host.LoadScene("ranking");
            Row("Row3").SetTexture(isUser);
            Row("Row3").SetNewResource("/a.png", userName, nickName, 10, 5);
            Assert.Equal(shown, Text("Row3", "Name"));
        }

        [Fact]
        public void PortraitLoopsItsLoadingSheetUntilTheHostGivesTheImage()
        {
            // An 8x8 PNG written into the test's data folder. Its width later shows that the real
            // image replaced the loading sheet.
            string png = Path.Combine(data, "avatar.png");
            File.WriteAllBytes(png, new Texture2D(8, 8).EncodeToPNG());
            // An empty host answer means the image is not there yet, so the portrait stays on the
            // loading sheet and keeps polling.
            NativeHost.Set("_checkAndDownloadGIFImageWithURL", "");
            Host.LoadScene("ranking");
            RawImage portrait = GameObject.Find("Row1/Head/Portrait").GetComponent<RawImage>();
            Row("Row1").SetTexture(false);
            Row("Row1").SetNewResource("http://host/avatar.png", "user42", "", 10, 5);
            // The sheet's five cells come round in turn, 0.2 s each.
            var cells = new HashSet<Rect>();
            // 40 frames at 1/30 s are about 1.33 s. At 0.2 s, or 6 frames, per cell, that goes
            // round the sheet more than once, so exactly five distinct uvRects are collected.
            for (int i = 0; i < 40; i++)
            {
                Host.RunFrame();
                cells.Add(portrait.uvRect);
            }
            Assert.Equal("portrait_loading", portrait.texture.name);
            Assert.Equal(5, cells.Count);

            // From now on the poll gets the PNG's path.
            NativeHost.Set("_checkAndDownloadGIFImageWithURL", png);
            // The next poll finds the path, and its 0.1 s wait ends before the file is read.
            Host.RunFrames(10);
            // A width of 8 holds only after the file was read into the portrait.
            Assert.Equal(8, portrait.texture.width);
        }

        /// <summary>Swipes each way: forward to B, back to A, back again to the copy of D, which jumps to D.</summary>
        [Fact]
        public void SwipesThroughTheLoopingCarousel()
        {
            // The drag arguments are start x, start y, end x, end y and the drag's length in
            // frames. Page 2 is A, page 3 is B and page 1 is a copy of D, whose real page is 5.
            Host.LoadScene("menu");
            Host.RunFrame();
            GameObject panel = Program.Find("SwipePanel");
            // The swipe panel stays inactive until a drag begins and is hidden again once the page
            // settles.
            Assert.False(panel.activeSelf);

            // 700 px to the left in 5 frames moves forward from A to B, which is page 3.
            Touches.Run(new[] { "drag", "900", "960", "200", "960", "5" });
            Assert.True(panel.activeSelf);
            Host.RunFrames(12);
            Assert.False(panel.activeSelf);
            Assert.Equal(-3 * MenuScenes.PAGE_WIDTH, Content.localPosition.x);

            Touches.Run(new[] { "drag", "200", "960", "900", "960", "5" });
            Host.RunFrames(12);
            Assert.Equal(-2 * MenuScenes.PAGE_WIDTH, Content.localPosition.x);
            // Going back from A lands on page 1, the copy of D. Settling then jumps to the real D
            // at page 5, so the loop has no visible seam.
            Touches.Run(new[] { "drag", "200", "960", "900", "960", "5" });
            Host.RunFrames(12);
            Assert.Equal(-5 * MenuScenes.PAGE_WIDTH, Content.localPosition.x);
        }

        /// <summary>From page A (2): a drag past half a page turns it; a shorter one turns it when flicked faster than
        /// 400 px/s (one frame is 1/30 s), else settles back. Page 1 is a copy of D (5).</summary>
        [Theory]
        [InlineData(-700, 60, 3)]
        [InlineData(-200, 2, 3)]
        [InlineData(-200, 30, 2)]
        [InlineData(600, 60, 2)]
        [InlineData(700, 60, 5)]
        [InlineData(200, 2, 5)]
        public void TurnsThePageByPositionAndFlickSpeed(int dx, int frames, int page)
        {
            Host.LoadScene("menu");
            Host.RunFrame();
            // Traced: -700 over 60 frames (2 s) is only 350 px/s, but it passes half a page, so
            // the page turns to 3. -200 over 2 frames is 3000 px/s, a flick, giving 3. -200 over
            // 30 frames is 200 px/s, so it settles on 2. +600 does not pass half a page and +700
            // does, which turns back to the copy of D and then to 5.
            Touches.Run(new[] { "drag", "500", "960", (500 + dx).ToString(), "960", frames.ToString() });
            Host.RunFrames(12);
            Assert.Equal(-page * MenuScenes.PAGE_WIDTH, Content.localPosition.x);
        }

        /// <summary>The menu's music, the exit button (hidden until the theme has its icon), the on-screen log of
        /// UnityPrintTest and ClearItem.</summary>
        [Fact]
        public void PlaysMusicShowsTheExitButtonLogsAndClearsItems()
        {
            Host.LoadScene("menu");
            StayBackground theme = Object.FindObjectOfType<StayBackground>();
            // The icon is held back so the exit button can be seen staying hidden while the theme
            // has no icon.
            Texture2D icon = theme.icon_exit;
            theme.icon_exit = null;
            // After two frames the menu music plays the theme's clip.
            Host.RunFrames(2);
            AudioSource music = GameObject.Find("SoundController").GetComponent<AudioSource>();
            Assert.True(music.isPlaying && music.clip == theme.bgm);
            Assert.False(GameObject.Find("HomeBtnExit").GetComponent<Canvas>().enabled);
            // Once the icon is back, one frame enables the button's canvas and builds a sprite
            // from this texture.
            theme.icon_exit = icon;
            Host.RunFrame();
            Assert.True(GameObject.Find("HomeBtnExit").GetComponent<Canvas>().enabled);
            Sprite sprite = GameObject.Find("ExitButton").GetComponent<Image>().sprite;
            Assert.Same(icon, sprite.texture);
            // One sprite for the icon, centred as the one before it.
            Host.RunFrames(2);
            Assert.Same(sprite, GameObject.Find("ExitButton").GetComponent<Image>().sprite);
            Assert.Equal(new Vector2(2, 2), sprite.pivot);
            Assert.Equal("exit_no_btn", Program.Find("No").GetComponent<RawImage>().texture.name);

            // Each Space press appends one line to PrintText: a row of tildes and a counter
            // starting at 0, with lines joined by a newline.
            for (int i = 0; i < 2; i++) Program.Run("key Space");
            Assert.Equal("~~~~~~~~~~~~~~0\n~~~~~~~~~~~~~~1", GameObject.Find("PrintText").GetComponent<Text>().text);

            // DeletItemIcon removes every child of ItemIcons, so none are left.
            GameObject.Find("ClearItem").SendMessage("DeletItemIcon", "");
            Assert.Equal(0, GameObject.Find("ItemIcons").transform.childCount);
        }
    }
}
