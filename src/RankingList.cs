/*
 * Fills one ranking row with an avatar, name, score and rank badge, using textures and a font
 * colour read from StayBackground. SetTexture runs first: it marks the row as the user's own or
 * another player's and picks the row's frame. SetNewResource then supplies the data, and
 * SetRanking picks the badge texture and the rank text. For the user's row, Update re-applies the
 * user's friend or global rank every frame, chosen by RankingController's load state.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankingList : MonoBehaviour
{
    /// <summary>
    /// Set by SetTexture; when true, Update keeps the rank in sync, and names and ranks are shown
    /// differently.
    /// </summary>
    private bool isUser;
    public Text userName;
    public Text userScore;
    public Text userRanking;
    public RawImage rankingBG;
    public RawImage ListFram;
    public RawImage headBg;

    private Texture2D ranking1;
    private Texture2D ranking2;
    private Texture2D ranking3;
    private Texture2D ranking4;
    private Texture2D rankingMy;
    private Texture2D rankingMy_noScore;
    private Texture2D listFramBg;

    private YaPortrait yaPortrait;

    private void Awake()
    {
        yaPortrait = GetComponentInChildren<YaPortrait>();

        ranking1 = YaSingleMono<StayBackground>.Instance.rankinglist_ranking_bg1;
        ranking2 = YaSingleMono<StayBackground>.Instance.rankinglist_ranking_bg2;
        ranking3 = YaSingleMono<StayBackground>.Instance.rankinglist_ranking_bg3;
        ranking4 = YaSingleMono<StayBackground>.Instance.rankinglist_ranking_bg4;
        rankingMy = YaSingleMono<StayBackground>.Instance.rankinglist_ranking_bg_my;
        rankingMy_noScore = YaSingleMono<StayBackground>.Instance.rankinglist_ranking_bg_my_noScore;

        listFramBg = YaSingleMono<StayBackground>.Instance.rankinglist_list_frame_bg;
    }

    private void Update()
    {
        if (isUser)
        {
            // The friend rank is shown while friend data is loading or loaded; any other state
            // falls back to the global rank.
            if (YaSingleMono<RankingController>.Instance.loadState == RankingController.LoadState.FriendLoaded
            || YaSingleMono<RankingController>.Instance.loadState == RankingController.LoadState.FriendLoading)
            {
                SetRanking(YaSingleMono<RankingController>.Instance.userFriendRank);
            }
            else
            {
                SetRanking(YaSingleMono<RankingController>.Instance.userGlobalRank);
            }
        }
    }

    public void SetTexture(bool _isUser)
    {
        // Repeats Awake's lookups, so the row takes the current StayBackground values whenever it
        // is set up.
        yaPortrait = GetComponentInChildren<YaPortrait>();

        ranking1 = YaSingleMono<StayBackground>.Instance.rankinglist_ranking_bg1;
        ranking2 = YaSingleMono<StayBackground>.Instance.rankinglist_ranking_bg2;
        ranking3 = YaSingleMono<StayBackground>.Instance.rankinglist_ranking_bg3;
        ranking4 = YaSingleMono<StayBackground>.Instance.rankinglist_ranking_bg4;
        rankingMy = YaSingleMono<StayBackground>.Instance.rankinglist_ranking_bg_my;
        rankingMy_noScore = YaSingleMono<StayBackground>.Instance.rankinglist_ranking_bg_my_noScore;

        listFramBg = YaSingleMono<StayBackground>.Instance.rankinglist_list_frame_bg;

        isUser = _isUser;

        userRanking.text = string.Empty;
        userRanking.color = userScore.color = userName.color = YaSingleMono<StayBackground>.Instance.rankinglist_fontColor;
        headBg.texture = YaSingleMono<StayBackground>.Instance.rankinglist_head_bg;
        if (_isUser)
        {
            ListFram.texture = YaSingleMono<StayBackground>.Instance.rankinglist_list_frame_my;
            // The user's row starts on the no-score badge with an empty rank until a rank above
            // zero arrives.
            rankingBG.texture = YaSingleMono<StayBackground>.Instance.rankinglist_ranking_bg_my_noScore;

            userName.text = HomeNative._getMyUserName();

            // The score comes from the current saved game until SetNewResource overwrites it.
            userScore.text = YaSingleMono<StayBackground>.Instance.GetCurSaveGameScore().ToString();
        }
        else
        {
            ListFram.texture = listFramBg;
            rankingBG.texture = ranking4;
        }
    }

    public void SetNewResource(string _headImgPath, string _userName, string _nickName, int _score, int _ranking)
    {
        yaPortrait.SetURL(_headImgPath);

        // Raises negative scores to zero: -5 is below the minimum of 0, so the result is 0; other
        // scores are unchanged.
        _score = Mathf.Clamp(_score, 0, _score);
        // A nickname wins for every row; without one, the user's own name is shown in full.
        if (_nickName != string.Empty)
        {
            userName.text = _nickName;
        }
        else if (isUser == true)
        {
            userName.text = _userName;
        }
        else
        {
            // Other users' names keep the first two and last two characters, so "abcdef" becomes
            // "ab******ef". A shorter name keeps what it has at each end, so "a" becomes "a******a".
            string username = _userName.Substring(0, Mathf.Min(2, _userName.Length));
            username += "******";
            username += _userName.Substring(Mathf.Max(0, _userName.Length - 2));
            userName.text = username;
        }
        userScore.text = _score.ToString();
        SetRanking(_ranking);
    }

    private void SetRanking(int _ranking)
    {
        if (isUser == true)
        {
            // A rank of zero or less means the user has no rank yet, so the badge shows no number.
            if (_ranking <= 0)
            {
                userRanking.text = string.Empty;
                rankingBG.texture = rankingMy_noScore;
            }
            else
            {
                userRanking.text = _ranking.ToString();
                rankingBG.texture = rankingMy;
            }
        }
        else
        {
            // Ranks 1 to 3 get their own badge with no number; every other value, including zero
            // or negatives, prints the number on the fourth badge.
            switch (_ranking)
            {
                case 1:
                    userRanking.text = string.Empty;
                    rankingBG.texture = ranking1;
                    break;
                case 2:
                    userRanking.text = string.Empty;
                    rankingBG.texture = ranking2;
                    break;
                case 3:
                    userRanking.text = string.Empty;
                    rankingBG.texture = ranking3;
                    break;
                default:
                    userRanking.text = _ranking.ToString();
                    rankingBG.texture = ranking4;
                    break;
            }
        }
        // Large ranks are shortened for both kinds of row after the switch. For 1500, integer
        // division gives 1500 / 1000 = 1, so the text is "1k+"; 25000 passes both checks and ends
        // as "1w+".
        if (_ranking >= 1000)
        {
            userRanking.text = _ranking / 1000 + "k+";
        }
        if (_ranking >= 10000)
        {
            userRanking.text = "1w+";
        }
    }

    public void SetNewResource(RankingInfo _rankingInfo)
    {
        // A null entry is logged to the console and to the scroll log, and the row is left
        // unchanged.
        if (_rankingInfo == null)
        {
            print("SetNewResource null");
            YaSingleMono<StayBackground>.Instance.UnityPrintScroll("SetNewResource null");
            return;
        }
        SetNewResource(_rankingInfo.avatarPath, _rankingInfo.userName, _rankingInfo.list_nickName, _rankingInfo.score, _rankingInfo.rank);
    }
}
