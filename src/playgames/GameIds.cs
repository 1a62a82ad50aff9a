namespace playgames
{
    /// <summary>
    /// Play Games ids of the game; placeholders to be replaced with the game's own.
    /// </summary>
    public static class GameIds
    {
        public const string LeaderboardId = "YOUR_LEADERBOARD_ID";
    }
}
