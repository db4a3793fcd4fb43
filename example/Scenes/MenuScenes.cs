using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The menu scenes, each with "StayBackground" (the theme: blank 4x4 textures and clips; its child "PrintText"
    /// shows the on-screen log). "menu": the music ("SoundController"), the exit button "HomeBtnExit" (children
    /// "ExitButton", "ExitDialog" with "Yes" and "No"), the page carousel "Carousel" (its ScrollRect drags the
    /// "Content", which holds eight pages: the four pages A-D at 2-5, with copies of C, D before and of A, B after
    /// for the loop; "SwipePanel" blocks input while a page moves), "PrintTest" (UnityPrintTest), "ClearItem" (its
    /// LastTransform "ItemIcons" holds three icons) and "ViewRecord" (the record's playback, child "LookBg";
    /// "SavingBox", "ShareDialog"). "record": a game being recorded ("Recorder", YaRecordController). "ranking":
    /// "RankingController" and the rows "MyRow", "Row1" to "Row3" (children "Name", "Score", "Rank", "RankBg",
    /// "Frame", "Head" with "Portrait").
    /// </summary>
    public static class MenuScenes
    {
        public const int PAGE_WIDTH = 1242;

        [Scene("menu")]
        private static void Menu()
        {
            Theme();
            var sound = new GameObject("SoundController");
            sound.AddComponent<AudioSource>();
            sound.AddComponent<SoundController>().isMenu = true;

            var exit = new GameObject("HomeBtnExit");
            exit.AddComponent<Canvas>();
            HomeBtnExit exitButton = exit.AddComponent<HomeBtnExit>();
            exitButton.mainExitImg = Art.Child(exit.transform, "ExitButton").AddComponent<Image>();
            exitButton.mainExitImg.sprite = Sprite.Create(Art.Texture("exit_default"), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            GameObject dialog = Art.Child(exit.transform, "ExitDialog");
            dialog.SetActive(false);
            exitButton.exitDialog = dialog.AddComponent<RawImage>();
            exitButton.btnYes = Art.Child(dialog.transform, "Yes").AddComponent<RawImage>();
            exitButton.btnNo = Art.Child(dialog.transform, "No").AddComponent<RawImage>();

            Carousel();
            new GameObject("PrintTest").AddComponent<UnityPrintTest>();
            var icons = new GameObject("ItemIcons");
            for (int i = 0; i < 3; i++) Art.Child(icons.transform, "Icon" + i);
            new GameObject("ClearItem").AddComponent<ClearItem>().LastTransform = icons.transform;

            var view = new GameObject("ViewRecord");
            view.AddComponent<RawImage>().enabled = false;
            view.AddComponent<UnityEngine.Video.VideoPlayer>();
            Art.Child(view.transform, "LookBg").SetActive(false);
            ViewRecord viewRecord = view.AddComponent<ViewRecord>();
            viewRecord.savingBox = new GameObject("SavingBox").AddComponent<RawImage>();
            viewRecord.savingBox.enabled = false;
            viewRecord.shareDialog = new GameObject("ShareDialog");
            viewRecord.shareDialog.SetActive(false);
        }

        /// <summary>The recorder comes first so that it is gone before the theme when the scene unloads.</summary>
        [Scene("record")]
        private static void Record()
        {
            new GameObject("Recorder").AddComponent<YaRecordController>();
            Theme();
        }

        [Scene("ranking")]
        private static void Ranking()
        {
            Theme();
            RankingController controller = new GameObject("RankingController").AddComponent<RankingController>();
            controller.userGlobalRank = 2500;
            controller.userFriendRank = 3;
            foreach (string name in new[] { "MyRow", "Row1", "Row2", "Row3" }) Row(name);
        }

        public static StayBackground Theme()
        {
            StayBackground theme = new GameObject("StayBackground").AddComponent<StayBackground>();
            theme.icon_exit = Art.Texture("icon_exit");
            theme.exit_game_bg = Art.Texture("exit_game_bg");
            theme.exit_yes_btn = Art.Texture("exit_yes_btn");
            theme.exit_no_btn = Art.Texture("exit_no_btn");
            theme.rankinglist_ranking_bg1 = Art.Texture("ranking_bg1");
            theme.rankinglist_ranking_bg2 = Art.Texture("ranking_bg2");
            theme.rankinglist_ranking_bg3 = Art.Texture("ranking_bg3");
            theme.rankinglist_ranking_bg4 = Art.Texture("ranking_bg4");
            theme.rankinglist_ranking_bg_my = Art.Texture("ranking_bg_my");
            theme.rankinglist_ranking_bg_my_noScore = Art.Texture("ranking_bg_my_noScore");
            theme.rankinglist_list_frame_bg = Art.Texture("list_frame_bg");
            theme.rankinglist_head_bg = Art.Texture("head_bg");
            theme.rankinglist_list_frame_my = Art.Texture("list_frame_my");
            theme.rankinglist_fontColor = new Color(0.2f, 0.1f, 0.4f, 1f);
            theme.bgm = new AudioClip { name = "menu_bgm" };
            theme.button01 = new AudioClip { name = "button01" };
            theme.button02 = new AudioClip { name = "button02" };
            theme.printText = Art.Child(theme.transform, "PrintText").AddComponent<Text>();
            return theme;
        }

        private static RankingList Row(string name)
        {
            var row = new GameObject(name);
            RankingList list = row.AddComponent<RankingList>();
            list.userName = Art.Child(row.transform, "Name").AddComponent<Text>();
            list.userScore = Art.Child(row.transform, "Score").AddComponent<Text>();
            list.userRanking = Art.Child(row.transform, "Rank").AddComponent<Text>();
            list.rankingBG = Art.Child(row.transform, "RankBg").AddComponent<RawImage>();
            list.ListFram = Art.Child(row.transform, "Frame").AddComponent<RawImage>();
            list.headBg = Art.Child(row.transform, "Head").AddComponent<RawImage>();
            GameObject portrait = Art.Child(list.headBg.transform, "Portrait");
            portrait.AddComponent<RawImage>().texture = Art.Texture("portrait_loading");
            portrait.AddComponent<YaPortrait>();
            return list;
        }

        /// <summary>The carousel on page A (index 2); its pages are a page wide side by side.</summary>
        private static void Carousel()
        {
            var carousel = new GameObject("Carousel", typeof(RectTransform));
            ((RectTransform)carousel.transform).sizeDelta = new Vector2(PAGE_WIDTH, 2208);
            var content = new GameObject("Content", typeof(RectTransform));
            content.transform.SetParent(carousel.transform, false);
            content.transform.localPosition = new Vector3(-2 * PAGE_WIDTH, 0, 0);
            string[] pages = { "PageC_", "PageD_", "PageA", "PageB", "PageC", "PageD", "PageA_", "PageB_" };
            for (int i = 0; i < pages.Length; i++) Art.Child(content.transform, pages[i]).transform.localPosition = new Vector3(i * PAGE_WIDTH, 0, 0);
            YaSwipe swipe = carousel.AddComponent<YaSwipe>();
            swipe.content = (RectTransform)content.transform;
            swipe.panel = Art.Child(carousel.transform, "SwipePanel");
            carousel.AddComponent<ScrollRect>().content = swipe.content;
        }
    }
}
