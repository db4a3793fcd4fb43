/// <summary>
/// The state of the leaderboard that the player's own row reads: which list is shown and the
/// player's rank in each (0 or less: no rank).
/// </summary>
public class RankingController : YaSingleMono<RankingController>
{
    public enum LoadState
    {
        /// <summary>The global list is shown.</summary>
        Global,
        FriendLoading,
        FriendLoaded
    }

    public LoadState loadState;
    public int userFriendRank;
    public int userGlobalRank;
}
