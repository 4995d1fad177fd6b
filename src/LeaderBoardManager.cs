using System.Collections;
using UnityEngine;
using Tetraswipe;

/// <summary>
/// Signs in to the platform's leaderboard service and reports achievements and scores to it.
/// </summary>
public class LeaderBoardManager : MonoBehaviour
{
    public static LeaderBoardManager Instance;

    public string leaderboardId = "LEADERBOARD_ZEN";

    void Awake()
    {
        Instance = this;
    }

    public void InitLeaderBoard(InitData initData)
    {
        Social.localUser.Authenticate(success => Quasarlog.Log("Leaderboard sign-in: " + success));
    }

    public void UnlockAchievement(string achievementId)
    {
        Social.ReportProgress(achievementId, 100.0, success => Quasarlog.Log("Achievement " + achievementId + ": " + success));
    }

    /// <summary>
    /// Posts the score of the game just played, at once when signed in, or else once the sign-in
    /// is done.
    /// </summary>
    public void PostToLeaderboard()
    {
        StartCoroutine(PostWhenSignedIn(ScoreManager.Instance.score));
    }

    private IEnumerator PostWhenSignedIn(int score)
    {
        while (!Social.localUser.authenticated)
            yield return null;

        Social.ReportScore(score, leaderboardId, success => Quasarlog.Log("Score posted: " + success));
    }

    /// <summary>
    /// Drops every post still waiting for a sign-in.
    /// </summary>
    public void CancelLeaderboardsCoroutines()
    {
        StopAllCoroutines();
    }
}
