/// <summary>
/// This class exposes all the IDs for your game that need it. For example
/// achievements and leaderboards.
/// </summary>
public static class GPGSIds
{
    /// <summary>
    /// Constants are baked into callers at compile time, so changing one needs a rebuild.
    /// </summary>
    public const string leaderboard_score = "YOUR_SCORE_LEADERBOARD_ID";
    public const string leaderboard_time = "YOUR_TIME_LEADERBOARD_ID";
}
