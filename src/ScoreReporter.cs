/*
 * Sends the player's PvP win points to the Android leaderboard named in Env.ids. OnScoreReported
 * does nothing whether or not reporting succeeded.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.Localization;
public static class ScoreReporter
{
    public static void ReportScore()
    {
        ASocial_Wrapper.Instance.AndroidGameServices.UpdateLeaderboardProgress( Env.ids.leaderboardReferenceName, Env.play.rules.gameState.pvpWinPoints );
    }

    private static void OnScoreReported( bool success ) 
    {
        if( success )
        {
        }
    }
}
