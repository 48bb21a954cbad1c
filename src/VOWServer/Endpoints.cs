namespace VOWServer.APIAssambly
{
    /// <summary>
    /// The plain .php endpoints beside the rest.php methods, as the leaderboard calls them
    /// (http://api.game.example/API-V3/GetLeaderboard.php ...). They answer plain text, not JSON.
    /// </summary>
    public static class Endpoints
    {
        /// <summary>
        /// Posts "userid"; answers "name,level,coins,sapphires,membersInClub,barnLevel,noOfCrops".
        /// </summary>
        public const string GetAcheivementData = "http://api.game.example/API-V3/GetAcheivementData.php";
    }
}
