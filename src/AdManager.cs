/*
 * Plays a rewarded video through Unity Ads and pays out according to the current game state. Awake
 * initializes the ads service, and Start caches the GameManager and MainMenuManager on the same
 * object. LoadRewardBasedAd shows the "rewardedVideo" placement only when it is ready and nothing
 * else is showing, passing HandleAdResult as the result callback. A finished ad grants 50 gold in
 * the main menu or game-over state and 3 undos in gameplay, and the button for the current state
 * is then hidden whatever the result.
 */
using UnityEngine.Advertisements;
using UnityEngine;

public class AdManager : MonoBehaviour
{
    private GameManager gameManager;
    private MainMenuManager mainMenuManager;

    private string gameID_Android = "YOUR_UNITY_ADS_GAME_ID";

    private void Awake()
    {
        Advertisement.Initialize(gameID_Android, false);
    }

    private void Start()
    {
        gameManager = GetComponent<GameManager>();
        mainMenuManager = GetComponent<MainMenuManager>();
    }

    public void LoadRewardBasedAd()
    {
        print("PLAYING AD");
        if (Advertisement.IsReady("rewardedVideo")&& !Advertisement.isShowing)
        {
            var options = new ShowOptions { resultCallback = HandleAdResult };
            Advertisement.Show("rewardedVideo", options);
        }
    }

    void HandleAdResult(ShowResult result)
    {
        // Only Finished pays out, so a skipped or failed ad leaves gold and undos unchanged.
        switch (result)
        {
            case ShowResult.Finished:
                if (gameManager.GameState == GameManager.GameStates.MainMenu)
                {
                    mainMenuManager.UpdateGold(50);
                }
                if (gameManager.GameState == GameManager.GameStates.GameOver)
                {
                    mainMenuManager.UpdateGold(50);
                }
                if (gameManager.GameState == GameManager.GameStates.Gameplay)
                {
                    mainMenuManager.UpdateUndo(3);
                }
                break;
        }

        // This runs for every result, so the offer button is hidden even when nothing was granted.
        if (gameManager.GameState == GameManager.GameStates.MainMenu)
        {
            mainMenuManager.ShowAdGoldButtons(false);
        }
        if (gameManager.GameState == GameManager.GameStates.GameOver)
        {
            mainMenuManager.RewindAdGoldButtons(false);
        }
        if (gameManager.GameState == GameManager.GameStates.Gameplay)
        {
            mainMenuManager.ShowUndoBuyButton(false);
        }
    }
}
