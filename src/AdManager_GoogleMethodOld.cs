/*
 * Runs an older rewarded-video flow on the Google Mobile Ads shared RewardBasedVideoAd instance.
 * Start caches the managers, subscribes four handlers and builds one AdRequest, and every load
 * reuses that request; OnDestroy removes the handlers again. A caller loads first, can poll
 * CheckAdsAvailable, and then calls ShowRewardBasedAd. The rewarded handler hides the current
 * state's button and grants 50 gold in the menu or game-over state, or 3 undos in gameplay. The
 * closed handler only hides buttons.
 */
using GoogleMobileAds.Api;
using UnityEngine;

public class AdManager_GoogleMethodOld : MonoBehaviour
{
    private GameManager gameManager;
    private MainMenuManager mainMenuManager;

    private RewardBasedVideoAd rewardBasedVideoAd;
    private AdRequest adRequest;

    private string androidAdUnitId = "YOUR_ADMOB_AD_UNIT_ID";
    private string iosAdUnitId = string.Empty;

    // Start is called before the first frame update
    void Start()
    {
        gameManager = GetComponent<GameManager>();
        mainMenuManager = GetComponent<MainMenuManager>();
        rewardBasedVideoAd = RewardBasedVideoAd.Instance;
        rewardBasedVideoAd.OnAdLoaded += HandleOnAdLoaded;
        rewardBasedVideoAd.OnAdRewarded += HandleOnAdRewarded;
        rewardBasedVideoAd.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        rewardBasedVideoAd.OnAdClosed += HandleOnAdClosed;

        // LoadRewardBasedAd passes this field, so loading must not start before Start has run.
        this.adRequest = new AdRequest.Builder()
            .AddTestDevice("TEST_DEVICE_ID_1")
            .AddTestDevice("TEST_DEVICE_ID_2").Build();
    }

    // The handlers are taken off the shared object again, so a destroyed manager gets no calls.
    void OnDestroy()
    {
        RewardBasedVideoAd.Instance.OnAdLoaded -= HandleOnAdLoaded;
        RewardBasedVideoAd.Instance.OnAdRewarded -= HandleOnAdRewarded;
        RewardBasedVideoAd.Instance.OnAdFailedToLoad -= HandleOnAdFailedToLoad;
        RewardBasedVideoAd.Instance.OnAdClosed -= HandleOnAdClosed;
    }

    public bool CheckAdsAvailable()
    {
        return rewardBasedVideoAd.IsLoaded();
    }

    public void LoadRewardBasedAd()
    {
        rewardBasedVideoAd.LoadAd(adRequest, androidAdUnitId);
    }

    public void ShowRewardBasedAd()
    {
        Debug.Log("Attempting to show ad. Is loaded: " + rewardBasedVideoAd.IsLoaded());
        // An ad that has not finished loading is not shown; the call then only logs.
        if (rewardBasedVideoAd.IsLoaded())
        {
            rewardBasedVideoAd.Show();
        }
    }

    public void HandleOnAdLoaded(object sender, System.EventArgs args)
    {
        Debug.Log("Ad has loaded");
    }

    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("Failed to load ad: " + args.Message);
    }

    public void HandleOnAdRewarded(object sender, Reward args)
    {
        Debug.Log("Ad completed");

        // The button is hidden before the reward is granted, so the same offer cannot be used
        // twice while the reward is applied.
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
    }

    public void HandleOnAdClosed(object sender, System.EventArgs args)
    {
        // This repeats the hiding from the rewarded handler, so the button also disappears when
        // the ad closes without a reward event.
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
