/*
 * Connects the game to Google Play Games leaderboards through Unity's Social API. Start activates
 * the Play Games platform as Social.Active, which the casts in OnShowLeaderBoard and OnLogOut rely
 * on. LogIn authenticates and, on success, uploads the stored high score and best time and enables
 * stat_button.
 */
using UnityEngine;
using UnityEngine.UI;

public class GPGDemo : MonoBehaviour
{
    private string leaderboard;
    public Button stat_button;


    void Start()
    {
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
        GooglePlayGames.PlayGamesPlatform.Activate();
    }

    public void LogIn()
    {
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                // A stored 0 means there is nothing to submit, so only nonzero values are
                // reported.
                if (PlayerPrefs.GetInt("high_score", 0) != 0)
                {
                    OnAddScoreToLeaderBoard("LEADERBOARD_HIGH_SCORE_ID", PlayerPrefs.GetInt("high_score", 0));
                }

                if (PlayerPrefs.GetInt("best_time", 0) != 0)
                {
                    OnAddScoreToLeaderBoard("LEADERBOARD_BEST_TIME_ID", PlayerPrefs.GetInt("best_time", 0));
                }
                GoogleAnalyticsV4.instance.LogEvent("Leaderboard", "Login", "Success", 1);
                stat_button.interactable = true;
                Debug.Log("Login Sucess");
            }
            else
            {
                GoogleAnalyticsV4.instance.LogEvent("Leaderboard", "Login", "Failed", 1);
                Debug.Log("Login failed");
            }
        });
    }

    public void OnShowLeaderBoard()
    {
        // Authentication finishes in its callback; the leaderboard UI call below runs without
        // waiting for it.
        LogIn();
        GoogleAnalyticsV4.instance.LogEvent("Leaderboard", "Clicked", "Clicked Leaderboard", 1);
        ((GooglePlayGames.PlayGamesPlatform)Social.Active).ShowLeaderboardUI();

    }

    public void OnAddScoreToLeaderBoard(string lb, int score)
    {
        leaderboard = lb;
        // When the user is not signed in, the score is dropped with no report and no log.
        if (Social.localUser.authenticated)
        {
            Social.ReportScore(score, leaderboard, (bool success) =>
            {
                if (success)
                {
                    Debug.Log("Update Score Success");
                }
                else
                {
                    Debug.Log("Update Score Fail");
                }
            });
        }
    }

    public void OnLogOut()
    {
        ((GooglePlayGames.PlayGamesPlatform)Social.Active).SignOut();
    }
}
