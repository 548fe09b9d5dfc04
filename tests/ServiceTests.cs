/*
 * Drives the app's services through the player's driver: rewarded ads (the current handler and the
 * older AdMob component), in-app purchases, sign-in with leaderboard reporting, and screenshot
 * sharing. Each test checks what the screen shows and what the log captures. Every test builds its
 * scene again in the same process, so SkipTutorials uses reflection to clear state that earlier
 * scenes left in static or shared service objects before the menu is set up. The test flows then
 * reach the ad and buy offer from the menu (MenuOffer), during play (PlayOffer) or at game over
 * (PlayToGameOver and then the rewind), and read the result from gold and undo counts.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using GoogleMobileAds.Api;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>S1-S5: rewarded ads, in-app purchases, sign-in and leaderboard, share, played through the player's driver.</summary>
public class ServiceTests
{
    /// <summary>In the menu: two skins to the left (Telvarel, 300 gold) and its price lock, which offers the ad and gold buttons.</summary>
    const string MenuOffer = "click LeftArrow\nwait 2\nclick LeftArrow\nwait 2\nclick PlayButtonLocked\nwait 1";

    /// <summary>Back on Contrast, a game with no undos left (key G), one drop, the undo button: the ad and buy buttons.</summary>
    const string PlayOffer = "click RightArrow\nwait 2\nclick RightArrow\nwait 2\nclick PlayButton\nwait 10\nkey G\ntap 540 1500\ntap 540 1500\nwait 4\nclick UndoButton\nwait 1";

    /// <summary>
    /// ShowDebug twenty times, then SkipTutorial. Before the scene is built again, what earlier scenes of this process
    /// left in the services is cleared: IAPManager's static store (bound to a destroyed IAPManager), the handlers piled
    /// on the shared rewarded ad, the kept leaderboard scores.
    /// </summary>
    static void SkipTutorials(Play play)
    {
        // The same path as Play.SkipTutorials, except that the service reset happens between the
        // skip click and the final wait.
        play.Run("wait 8");
        for (int i = 0; i < 20; i++) play.Driver.Command("click ShowDebug");
        play.Run("wait 1\nclick SkipTutorial");
        BindingFlags any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        // A static field, so the target object is null. Clearing it makes IAPManager initialise a
        // new store bound to the live instance.
        typeof(IAPManager).GetField("m_StoreController", any).SetValue(null, null);
        // Clears the four event fields on the single shared ad, so handlers from destroyed scenes
        // cannot reward twice.
        foreach (string e in new[] { "OnAdLoaded", "OnAdFailedToLoad", "OnAdRewarded", "OnAdClosed" })
            typeof(RewardBasedVideoAd).GetField(e, any).SetValue(RewardBasedVideoAd.Instance, null);
        ((IDictionary)typeof(PlayGamesPlatform).GetField("best", any).GetValue(PlayGamesPlatform.Instance)).Clear();
        // The menu gets its time to settle after the reset, so it sets itself up against the
        // cleared services.
        play.Run("wait 10");
    }

    static void PlayToGameOver(Play play)
    {
        // At most 60 drops of 2.5 seconds each; the assertion that follows fails if the tower
        // never reaches game over.
        for (int i = 0; i < 60 && Play.Game.GameState == GameManager.GameStates.Gameplay; i++) play.Run("tap 540 1500\ntap 540 1500\nwait 2.5");
        Assert.Equal(GameManager.GameStates.GameOver, Play.Game.GameState);
    }

    /// <summary>
    /// Uses activeSelf, so the answer depends only on the button's own flag and not on its parents.
    /// </summary>
    static bool Offered { get { return Play.Menu.AdButton.gameObject.activeSelf; } }

    [Fact]
    public void RewardedAdGivesGoldInMenuAndGameOverAndUndosInPlay()
    {
        using (Play play = new Play())
        {
            SkipTutorials(play);
            // The show output writes the label's newline as backslash-n, hence the escaped text.
            Assert.Contains("Text AdButtonText: PLAY VIDEO\\n+ 50 GOLD", play.Run(MenuOffer));
            string screen = play.Run("click AdButton\nwait 1");
            Assert.Contains("Ad shown: rewardedVideo", play.Log.ToString());
            // The ad adds 50 gold to the starting 50.
            Assert.Contains("Text GoldCount: 100", screen);
            Assert.False(Offered);

            play.Run(PlayOffer);
            Assert.True(Offered);
            Assert.Equal("+", Play.Menu.UndoCount.text);
            play.Run("click AdButton\nwait 1");
            // During play the ad restores undos, to 3, instead of adding gold.
            Assert.Equal("3", Play.Menu.UndoCount.text);
            Assert.False(Offered);
            Assert.True(Play.Game.InputReady);
            Assert.Equal(1f, Time.timeScale);

            // Game over with too little gold for the rewind (key F: -1000): the rewind button offers the ad.
            play.Run("key F\nwait 1");
            PlayToGameOver(play);
            play.Run("wait 1\nclick RewindButton\nwait 1");
            Assert.True(Offered);
            Assert.Equal(0f, Time.timeScale);
            play.Run("click AdButton\nwait 1");
            // The ad adds 50 to the 100 - 1000 = -900 left after the debug key, giving -850.
            Assert.Equal("-850", Play.Menu.GoldCount.text);
            Assert.False(Offered);
            Assert.NotEqual(0f, Time.timeScale);
        }
    }

    [Fact]
    public void OlderAdMobComponentLoadsShowsRewardsAndLogsAFailedLoad()
    {
        using (Play play = new Play())
        {
            SkipTutorials(play);
            AdManager_GoogleMethodOld ads = Play.Find<AdManager_GoogleMethodOld>();
            // The older component sits on the same object as the GameManager.
            Assert.Same(Play.Game.gameObject, ads.gameObject);

            play.Run(MenuOffer);
            ads.LoadRewardBasedAd();
            Assert.True(ads.CheckAdsAvailable());
            ads.ShowRewardBasedAd();
            Assert.Contains("Text GoldCount: 100", play.Run("wait 1"));
            Assert.False(Offered);
            // A shown ad is used up until the next load.
            Assert.False(ads.CheckAdsAvailable());

            play.Run(PlayOffer);
            // The flag makes only the next load fail, so the show right after it has nothing
            // loaded.
            RewardBasedVideoAd.FailNextLoad = true;
            ads.LoadRewardBasedAd();
            ads.ShowRewardBasedAd();
            Assert.Contains("Failed to load ad: No fill for ", play.Log.ToString());
            Assert.Contains("Attempting to show ad. Is loaded: False", play.Log.ToString());
            // The failed show left the offer open and the undo count unchanged.
            Assert.Equal("+", Play.Menu.UndoCount.text);
            Assert.True(Offered);
            ads.LoadRewardBasedAd();
            ads.ShowRewardBasedAd();
            play.Run("wait 1");
            Assert.Equal("3", Play.Menu.UndoCount.text);
            // The reward in play went to undos, so gold stays at 100.
            Assert.Equal("100", Play.Menu.GoldCount.text);
            Assert.False(Offered);
            Assert.True(Play.Game.InputReady);

            // Back in the menu and the scene loaded again: one show rewards once, through the new component only.
            play.Run("click MenuButton\nwait 1\nclick Quit\nwait 10\nscene 0\nwait 10\n" + MenuOffer);
            // The number of completions so far; the one show below must add exactly one.
            int completed = Regex.Matches(play.Log.ToString(), "Ad completed").Count;
            ads = Play.Find<AdManager_GoogleMethodOld>();
            ads.LoadRewardBasedAd();
            ads.ShowRewardBasedAd();
            // 100 + 50: a single reward.
            Assert.Contains("Text GoldCount: 150", play.Run("wait 1"));
            Assert.Equal(completed + 1, Regex.Matches(play.Log.ToString(), "Ad completed").Count);
        }
    }

    [Fact]
    public void PurchasesAskForThePackOfTheStateAndGrantOnlyWhenPaid()
    {
        using (Play play = new Play())
        {
            // Collects the product id quoted after the given log prefix, in log order.
            Func<string, string[]> products = line =>
                Regex.Matches(play.Log.ToString(), line + " '(\\w+)'").Select(m => m.Groups[1].Value).ToArray();
            SkipTutorials(play);
            // The first two requests go unpaid, so gold stays at 50.
            play.Run(MenuOffer + "\nclick GoldButton\nclick GoldSkinButton\nwait 1");
            Assert.Equal("50", Play.Menu.GoldCount.text);
            StandInStore.PayNextPurchase = true;
            play.Run("click GoldButton\nwait 1");
            // The paid request adds 750 to 50.
            Assert.Equal("800", Play.Menu.GoldCount.text);
            Assert.False(Offered);
            // The menu offer asks for gold750 through GoldButton and gold2500 through
            // GoldSkinButton, and the paid request repeats gold750.
            Assert.Equal(new[] { "gold750", "gold2500", "gold750" }, products("asychronously:"));
            Assert.Equal(new[] { "gold750", "gold2500" }, products("OnPurchaseFailed: FAIL. Product:"));

            // Clears the captured log so the next product lists count only new requests.
            play.Log.GetStringBuilder().Clear();
            play.Run(PlayOffer + "\nclick GoldButton\nclick GoldSkinButton\nwait 1");
            Assert.Equal("+", Play.Menu.UndoCount.text);
            StandInStore.PayNextPurchase = true;
            play.Run("click GoldSkinButton\nwait 1");
            // The play offer sells undos, and the paid undo99 sets the count to 99.
            Assert.Equal("99", Play.Menu.UndoCount.text);
            Assert.Equal(new[] { "undo25", "undo99", "undo99" }, products("asychronously:"));

            // Game over with too little gold for the rewind (key F: -1000): 300 / 2,500 gold.
            play.Log.GetStringBuilder().Clear();
            // The debug key takes 1000 from the 800, leaving -200 before the game over offer.
            play.Run("click GoldCloseButton\nwait 1\nkey F\nwait 1");
            PlayToGameOver(play);
            play.Run("wait 1\nclick RewindButton\nwait 1\nclick GoldButton\nclick GoldSkinButton\nwait 1");
            Assert.Equal("-200", Play.Menu.GoldCount.text);
            StandInStore.PayNextPurchase = true;
            play.Run("click GoldButton\nwait 1");
            // The game over pack adds 300: -200 + 300 = 100.
            Assert.Equal("100", Play.Menu.GoldCount.text);
            Assert.Equal(new[] { "gold300", "gold2500", "gold300" }, products("asychronously:"));
            // Only the paid request reached ProcessPurchase with a pass.
            Assert.Equal(new[] { "gold300" }, products("ProcessPurchase: PASS. Product:"));
            // Gold purchases leave the undo count at the 99 bought earlier.
            Assert.Equal("99", Play.Menu.UndoCount.text);
        }
    }

    [Fact]
    public void SignsInAtStartReportsTheHighscoreAndShowsItOnTheLeaderboard()
    {
        using (Play play = new Play())
        {
            SkipTutorials(play);
            // Sign-in happens at startup, before any game is played.
            Assert.Contains("Social Login Success", play.Log.ToString());
            play.Run("click PlayButton\nwait 10");
            PlayToGameOver(play);
            // Waits for the collapse to finish and the result to be saved and reported.
            play.Run("wait 20");
            object data = typeof(MainMenuManager).GetField("data", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Play.Menu);
            float highscore = (float)data.GetType().GetField("highscore").GetValue(data);
            Assert.True(highscore > 0);
            Assert.Contains("Leaderboard Successfully Uploaded", play.Log.ToString());
            play.Log.GetStringBuilder().Clear();
            play.Run("click MenuButton\nwait 1\nclick Leaderboard\nwait 1");
            // The leaderboard shows the stored highscore cut to an int.
            Assert.Contains("Leaderboard YOUR_ANDROID_LEADERBOARD_ID: " + (int)highscore, play.Log.ToString());
        }
    }

    [Fact]
    public void ShareWritesADatedPngAndStartsTheShareIntent()
    {
        using (Play play = new Play())
        {
            play.Run("wait 8\nclick Share\nwait 1");
            // The share writes exactly one PNG into the data folder.
            string png = Directory.GetFiles(play.Dir, "*.png").Single();
            // The file name is the local time of the shot; parsing fails if it does not match the
            // pattern.
            DateTime taken = DateTime.ParseExact(Path.GetFileNameWithoutExtension(png), "yyyy-MM-dd-HHmmss", CultureInfo.InvariantCulture);
            Assert.True(Math.Abs((DateTime.Now - taken).TotalMinutes) < 1);
            byte[] bytes = File.ReadAllBytes(png);
            // The PNG signature byte, then the letters P, N and G.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, bytes.Take(4));
            // Reads only the low 16 bits of the big-endian IHDR width at bytes 16 to 19, and of
            // the height at bytes 20 to 23 below, so screen sizes must stay under 65536.
            Assert.Equal(Screen.width, (bytes[18] << 8) | bytes[19]);
            Assert.Equal(Screen.height, (bytes[22] << 8) | bytes[23]);
            // The intent is sent with the PNG's path as a file URI, along with the type and extras
            // shown.
            Assert.Contains("Phone: startActivity action=ACTION_SEND type=image/jpeg extras: EXTRA_STREAM=parse(file://" + png
                + "), EXTRA_TEXT=, EXTRA_SUBJECT=SUBJECT", play.Log.ToString());
        }
    }
}
