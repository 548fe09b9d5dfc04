/*
 * Signs the player in to Google Play Games at startup and submits scores to one leaderboard. If a
 * score arrives before sign-in has succeeded, it tries to sign in again. loginSuccessful is set
 * only in the authentication callbacks and gates both score reporting and showing the leaderboard.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialManager : MonoBehaviour {

    private bool loginSuccessful;

    private string leaderboardIOS = "YOUR_IOS_LEADERBOARD_ID";
    private string leaderboardAndroid = "YOUR_ANDROID_LEADERBOARD_ID";

    private string leaderboardID;

	void Start () {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();

        PlayGamesPlatform.DebugLogEnabled = true;

        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();

        leaderboardID = leaderboardAndroid;


        AuthenticateUser();
	}

    private void AuthenticateUser()
    {
        // A failed sign-in leaves loginSuccessful false, so a later score submission triggers
        // another attempt.
        Social.localUser.Authenticate((bool success) => {
            if (success == true)
            {
                loginSuccessful = true;
                Debug.Log("Social Login Success");
            }
            else
            {
                Debug.Log("Social Login Unsuccessful");
            }
        });
    }

    public void SendScoreToLeaderboard(int score)
    {
        if (loginSuccessful == true)
        {
            Social.ReportScore(score, leaderboardID, (bool success) => {
            if (success == true)
            {
                Debug.Log("Leaderboard Successfully Uploaded");
            }
            });
        }
        else
        {
            // When not signed in, sign-in is attempted first and the score is reported only if it
            // succeeds; the result of that report is ignored.
            Social.localUser.Authenticate((bool success) => {
            if (success == true)
            {
                loginSuccessful = true;
                Social.ReportScore(score, leaderboardID, (bool successful) => { });
            }
            else
            {
                Debug.Log("Login Unsucessful");
            }
        });
        }
    }

    public void DisplayLeaderboard()
    {
        // Does nothing until a sign-in has succeeded.
        if (loginSuccessful == true)
        {
            Social.ShowLeaderboardUI();
        }
    }
}
