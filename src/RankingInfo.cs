/// <summary>
/// One leaderboard entry.
/// </summary>
public class RankingInfo
{
    public string avatarPath;
    public string userName;
    public string list_nickName;
    public int score;
    public int rank;
}
