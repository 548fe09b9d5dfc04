using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>M6 hints, M7 skin change, M8 buying a skin, M9 settings, M10 debug options, played through the player's driver.</summary>
public class MenuTests
{
    /// <summary>Opens the settings from the menu and presses ShowDebug twenty times: the debug buttons show.</summary>
    static void ShowDebug(Play play)
    {
        play.Run("click MenuButton\nwait 1");
        for (int i = 0; i < 20; i++) play.Driver.Command("click ShowDebug");
    }

    /// <summary>Plays a game from the menu by double taps off the tower until it ends, then waits for the menu; the countdown below 3 shows no hint.</summary>
    static void PlayToGameOver(Play play)
    {
        play.Run("click PlayButton\nwait 10");
        for (int i = 0; i < 200 && Play.Game.GameState == GameManager.GameStates.Gameplay; i++)
        {
            play.Run(Play.Game.InputReady ? "tap 540 1500\ntap 540 1500\nwait 0.5" : "wait 0.5");
            Assert.False(Play.Find<TutorialManager>().HintInProgress);
        }
        play.Run("wait 30");
        for (int i = 0; i < 100 && !Play.Menu.MenuInputReady; i++) play.Run("wait 0.5");
    }

    [Fact]
    public void SettingsOpenCloseAndApplyTheirOptions()
    {
        using (Play play = new Play())
        {
            play.Run("wait 8");
            ShowDebug(play);
            play.Run("click SkipTutorial\nwait 8\nclick MenuButton\nwait 1");
            SettingsManager settings = Play.Find<SettingsManager>();
            AudioSource music = Play.Game.GetComponents<AudioSource>()[0];
            Assert.Equal(470f, settings.SettingsGroup.anchoredPosition.y, 1);
            Assert.False(Play.Menu.MenuInputReady);
            Assert.False(settings.Quit.gameObject.activeSelf || settings.Sensitivity.gameObject.activeSelf || settings.Swapping.gameObject.activeSelf);

            // Sound off: label and music stopped (saved: see the new start below).
            Assert.True(music.isPlaying);
            Assert.Contains("Text SoundText: SOUND: OFF", play.Run("click Sound"));
            Assert.False(music.isPlaying);

            // About and how-to panels; the how-to animations write their values as they play.
            play.Run("click About");
            Assert.True(settings.AboutPanel.activeInHierarchy);
            play.Run("click CloseButton\nclick HowToPlay\nwait 0.5");
            Assert.False(settings.AboutPanel.activeInHierarchy);
            Assert.True(settings.HowToPanel.activeInHierarchy);
            Assert.Equal("2 4 6 45 43", string.Join(" ", "HowToGroupValue1 HowToGroupValue2 HowToGroupValue3 HowToEdgeValue1 HowToEdgeValue2".Split(' ').Select(Play.Text)));
            play.Run("wait 1");
            Assert.Equal("4 4", Play.Text("HowToEdgeValue1") + " " + Play.Text("HowToEdgeValue2"));
            play.Run("wait 1");
            Assert.Equal("4 8", Play.Text("HowToEdgeValue1") + " " + Play.Text("HowToEdgeValue2"));

            // Leaderboard and links.
            play.Run("click Leaderboard\nclick Facebook\nclick Policy");
            string log = play.Log.ToString();
            Assert.Contains("Leaderboard", log.Substring(log.LastIndexOf("CLICK")));
            Assert.Contains("OpenURL: https://www.facebook.com/", log);
            Assert.Contains("OpenURL: http://www.examplestudio.example/privacy_policy.html", log);

            // The first close leaves the how-to panel, the second slides the panel out.
            play.Run("click CloseButton\nwait 1");
            Assert.False(settings.HowToPanel.activeInHierarchy);
            Assert.Equal(470f, settings.SettingsGroup.anchoredPosition.y, 1);
            play.Run("click CloseButton\nwait 1");
            Assert.Equal(1622f, settings.SettingsGroup.anchoredPosition.y, 1);
            Assert.True(Play.Menu.MenuInputReady);

            // Started again: sound stays off, and the game's effects are silent.
            play.Start();
            music = Play.Game.GetComponents<AudioSource>()[0];
            settings = Play.Find<SettingsManager>();
            int logStart = play.Log.ToString().Length;
            string screen = play.Run("wait 8");
            Assert.Contains("Text SoundText: SOUND: OFF", screen);
            Assert.False(music.isPlaying);
            play.Run("click PlayButton\nwait 10");
            Assert.DoesNotContain("PlayOneShot", play.Log.ToString().Substring(logStart));

            // Reverse controls off: an upward swipe takes the bottom tile up.
            InputManager input = Play.Find<InputManager>();
            GameObject bottom = Play.Game.GameTiles[0];
            play.Run("drag 900 700 900 1400");
            Assert.Same(bottom, input.swapTile);
            play.Run("wait 4");

            // In play the panel shows quit, sensitivity and reverse controls, and stops input.
            play.Run("click MenuButton\nwait 1");
            Assert.False(Play.Game.InputReady);
            Assert.True(settings.Quit.gameObject.activeInHierarchy && settings.Sensitivity.gameObject.activeInHierarchy && settings.Swapping.gameObject.activeInHierarchy);
            Assert.Contains("Text SoundText: SOUND: ON", play.Run("click Sound"));
            Assert.True(music.isPlaying);
            Assert.Contains("Text SwappingText: REVERSE CONTROLS: TRUE", play.Run("click Swapping"));
            play.Run("slide SensitivitySlider 0.8\nclick CloseButton\nwait 1");
            Assert.True(Play.Game.InputReady);
            Assert.Equal(10f, input.GetSensitivity(), 3);

            // Reversed, the same swipe takes the top tile down.
            play.Run("tap 540 1500\ntap 540 1500\nwait 3");
            GameObject top = Play.Game.GameTiles.Last();
            play.Run("drag 900 700 900 1400");
            Assert.Same(top, input.swapTile);
            play.Run("wait 4");

            // Started again, the settings come back as saved.
            play.Start();
            screen = play.Run("wait 8");
            Assert.Contains("Text SoundText: SOUND: ON", screen);
            Assert.Contains("Text SwappingText: REVERSE CONTROLS: TRUE", screen);
            Assert.Equal(10f, Play.Find<InputManager>().GetSensitivity(), 3);
        }
    }

    [Fact]
    public void DebugOptionsButtonsAndKeys()
    {
        using (Play play = new Play())
        {
            play.Run("wait 8");
            SettingsManager settings = Play.Find<SettingsManager>();
            GameObject[] buttons = { settings.SkipTutorial, settings.AddGold, settings.AddScore, settings.Clean, settings.AddUndo };
            play.Run("click MenuButton\nwait 1");
            for (int i = 0; i < 19; i++) play.Driver.Command("click ShowDebug");
            Assert.DoesNotContain(buttons, b => b.activeInHierarchy);
            play.Driver.Command("click ShowDebug");
            Assert.All(buttons, b => Assert.True(b.activeInHierarchy));

            string screen = play.Run("click AddGold\nclick AddUndo\nclick AddScore\nwait 1");
            Assert.Contains("Text GoldCount: 150", screen);
            Assert.Contains("Text UndoCount: 4", screen);
            Assert.Equal(1000f, Play.Menu.TotalPlayerScore);
            Assert.All(Play.Menu.ProgressBars, b => Assert.Equal(1f, b.fillAmount));

            // Clean: the saves are deleted and the scene comes back as a first launch.
            screen = play.Run("click Clean\nwait 8");
            Assert.Contains("Text GoldCount: 50", screen);
            Assert.Contains("Text UndoCount: 3", screen);
            Assert.Equal(0f, Play.Menu.TotalPlayerScore);
            Assert.Equal(MainMenuManager.PlayButtonTypes.First, Play.Menu.PlayType);

            // Skip tutorial: total 300, the tutorials done, the scene reloaded on the saves.
            ShowDebug(play);
            play.Run("click SkipTutorial\nwait 8");
            MainMenuManager menu = Play.Menu;
            Assert.Equal(300f, menu.TotalPlayerScore);
            Assert.True(menu.GroupTutorialComplete && menu.EdgeTutorialComplete && menu.SwipeTutorialComplete);
            Assert.Equal(MainMenuManager.PlayButtonTypes.Normal, menu.PlayType);

            // Keys U (rewind one action) and Space (a landing for the background) in play, on a skin whose background answers it.
            ShowDebug(play);
            play.Run("click AddGold\nclick AddGold\nclick CloseButton\nwait 1\nclick LeftArrow\nwait 2\nclick LeftArrow\nwait 2\nclick LeftArrow\nwait 2\nclick PlayButtonLocked\nwait 1\nclick PlayButton\nwait 10");
            Assert.Equal(Skins.Obveren, Play.Find<SkinManager>().CurrentSkinData.SkinName);
            float[] tower = Play.Tower();
            play.Run("key U\nwait 2");   // before any move: nothing to rewind, the play screen stays
            Assert.True(Play.Game.GroupIndicator.activeSelf);
            Assert.Equal("", play.Errors.ToString());
            play.Run("tap 540 1500\ntap 540 1500\nwait 3");
            Assert.NotEqual(tower, Play.Tower());
            play.Run("key U\nkey U\nwait 5");   // the second press comes while the rewind runs
            Assert.Equal(tower, Play.Tower());
            Background_ObverenRipple ripple = Play.Find<BackgroundManager>().Ripples.Last();
            Assert.Equal(2.8f, ripple.transform.localScale.x, 2);
            play.Run("key Space\nwait 0.1");
            Assert.True(ripple.transform.localScale.x < 2f);
            play.Run("click MenuButton\nwait 1\nclick Quit\nwait 10");

            // The menu manager's own buttons and keys.
            play.Run("click AddScoreButton");
            Assert.Equal(1300f, menu.TotalPlayerScore);
            Assert.Contains("Text UndoCount: 2", play.Run("key H\nkey H\nkey J"));
            Assert.Contains("Text UndoCount: +", play.Run("key G"));
            Assert.Contains("Text GoldCount: -1000", play.Run("key F"));
            foreach (string tutorial in new[] { "FirstTutorialButton", "GroupTutorialButton", "EdgeTutorialButton" })
            {
                play.Run("wait 1\nclick " + tutorial + "\nwait 10");
                Assert.Equal(tutorial.Replace("Button", ""), Play.Game.GameType.ToString().Replace("Play", ""));
                play.Run("click MenuButton\nwait 1\nclick Quit\nwait 10");
            }
            Assert.Contains("Text GoldCount: 50", play.Run("click HardResetButton\nwait 8"));
            Assert.Contains("Text UndoCount: 3", play.Run("key J\nkey D\nwait 8"));
            Assert.Equal(MainMenuManager.PlayButtonTypes.First, Play.Menu.PlayType);

            // In a release build the debug keys do nothing.
            UnityEngine.Debug.isDebugBuild = false;
            try
            {
                screen = play.Run("click AddScoreButton\nkey D\nwait 8\nkey G\nkey F");
                Assert.Equal(1000f, Play.Menu.TotalPlayerScore);
                Assert.Contains("Text UndoCount: 3", screen);
                Assert.Contains("Text GoldCount: 50", screen);
            }
            finally
            {
                UnityEngine.Debug.isDebugBuild = true;
            }
        }
    }

    [Fact]
    public void SkinChangeBySwipeAndArrowsWrapsAndJumpsBack()
    {
        using (Play play = new Play())
        {
            play.SkipTutorials();
            MainMenuManager menu = Play.Menu;

            // The left arrow wraps from the first skin to the last; BlueSky is owned, so no lock.
            string screen = play.Run("click LeftArrow\nwait 2");
            Assert.Contains("Skin: BlueSky", screen);
            Assert.Contains("Text Page: 11 / 11", screen);
            Assert.Contains("Text Title: BLUE SKY\nText By: BY\nText Author: BEA SOLA\nText Social: @BLUESKY.ART", screen);
            Assert.False(menu.PlayButtonLocked.gameObject.activeSelf || menu.PlayButtonScoreLocked.gameObject.activeSelf || menu.JumpToSkinButton.activeSelf);

            // A game on BlueSky puts a tile on the menu tower and saves BlueSky as the last skin played.
            PlayToGameOver(play);
            float[] menuValues = menu.MenuTiles.Select(t => t.GetComponent<GameTile>().TileValue).ToArray();
            Assert.NotEmpty(menuValues);

            // A swipe to the right goes back one skin: Telvarel, sold for gold.
            screen = play.Run("drag 300 1000 800 1000\nwait 2");
            Assert.Contains("Skin: Telvarel", screen);
            Assert.Contains("Text Page: 10 / 11", screen);
            Assert.Contains("Text Title: TELVAREL\nText By: BY\nText Author: TEO LAUREL\nText Social: @TELVAREL.ART", screen);
            Assert.Contains("Text LockPrice: 300", screen);
            Assert.True(menu.PlayButtonLocked.gameObject.activeSelf && menu.JumpToSkinButton.activeSelf);
            Assert.All(menu.MenuTiles, t => Assert.StartsWith("Telvarel ", t.name));
            Assert.Equal(menuValues, menu.MenuTiles.Select(t => t.GetComponent<GameTile>().TileValue));

            // The right arrow twice wraps forward to the first skin; a swipe to the left goes on to Kueh, locked by score.
            screen = play.Run("click RightArrow\nwait 2\nclick RightArrow\nwait 2");
            Assert.Contains("Text Page: 1 / 11", screen);
            screen = play.Run("drag 800 1000 300 1000\nwait 2");
            Assert.Contains("Skin: Kueh", screen);
            Assert.Contains("Text Page: 2 / 11", screen);
            Assert.Contains("Text Title: KUEH\nText By: BY\nText Author: LIM HUI MIN\nText Social: @KUEH.ART", screen);
            Assert.Contains("Text LockScore: " + menu.TotalPlayerScore + "\\n/\\n1500", screen);
            Assert.True(menu.PlayButtonScoreLocked.gameObject.activeSelf && !menu.PlayButtonLocked.gameObject.activeSelf);
            Assert.All(menu.MenuTiles, t => Assert.StartsWith("Kueh ", t.name));

            // The jump button goes back to the skin played last, and a new start opens on it.
            Assert.Contains("Skin: BlueSky", play.Run("click JumpToSkinButton\nwait 2"));
            Assert.All(menu.MenuTiles, t => Assert.StartsWith("Blue Sky ", t.name));
            play.Start();
            Assert.Contains("Skin: BlueSky", play.Run("wait 8"));
        }
    }

    [Fact]
    public void BuyingASkinSpendsGoldOrOffersTheAdAndBuyButtons()
    {
        using (Play play = new Play())
        {
            play.SkipTutorials();
            MainMenuManager menu = Play.Menu;

            // Telvarel costs 300; with 50 gold the lock opens the ad and buy buttons instead.
            string screen = play.Run("click LeftArrow\nwait 2\nclick LeftArrow\nwait 2\nclick PlayButtonLocked\nwait 1");
            Assert.Contains("Text LockPrice: 300", screen);
            Assert.Contains("Text AdButtonText: PLAY VIDEO\\n+ 50 GOLD", screen);
            Assert.Contains("Text GoldButtonText: 750 GOLD AT $1.99", screen);
            Assert.Contains("Text GoldSkinButtonText: 2500 GOLD AT $3.99", screen);
            Assert.True(menu.GoldCloseButton.gameObject.activeSelf);
            Assert.Contains("Text GoldCount: 50", screen);
            Assert.False(Play.Find<SkinManager>().TelvarelSkinData.Owned);
            play.Run("click GoldCloseButton\nwait 1");
            Assert.False(menu.AdButton.gameObject.activeSelf);

            // With 350 gold the lock spends 300 and the skin is owned.
            ShowDebug(play);
            screen = play.Run("click AddGold\nclick AddGold\nclick AddGold\nclick CloseButton\nwait 1\nclick PlayButtonLocked\nwait 2");
            Assert.Contains("Text GoldCount: 50", screen);
            Assert.True(Play.Find<SkinManager>().TelvarelSkinData.Owned);
            Assert.False(menu.PlayButtonLocked.gameObject.activeSelf || menu.JumpToSkinButton.activeSelf || menu.AdButton.gameObject.activeSelf);

            // Started again, Telvarel stays owned and the gold stays spent.
            play.Start();
            screen = play.Run("wait 8\nclick LeftArrow\nwait 2\nclick LeftArrow\nwait 2");
            Assert.Contains("Skin: Telvarel", screen);
            Assert.Contains("Text GoldCount: 50", screen);
            Assert.False(Play.Menu.PlayButtonLocked.gameObject.activeSelf);
        }
    }

    [Fact]
    public void HintsPlayInNormalGamesOnceTheCountdownReachesThree()
    {
        using (Play play = new Play(3))
        {
            play.SkipTutorials();
            for (int game = 1; game <= 3; game++)
            {
                PlayToGameOver(play);
                Assert.Equal(game, Play.Menu.GroupHintCountdown);
                Assert.Equal(game, Play.Menu.EdgeHintCountdown);
            }
            TutorialManager tutorial = Play.Find<TutorialManager>();
            System.Func<GameTile[]> hintTiles = () => tutorial.TutorialTower.GetComponentsInChildren<GameTile>(true);
            System.Action drop = () => play.Run(Play.Game.InputReady ? "tap 540 1500\ntap 540 1500\nwait 0.5" : "wait 0.5");

            // The fourth game: two neighbours of one edge value (a tenth of the value, 1 or more) and no tile equal to the sum of
            // its neighbours get the edge hint. A small search over the four shown actions picks drops (0) and swaps (1: bottom
            // to top, 2: top to bottom) that lead there, and otherwise the fewest tiles.
            System.Func<List<float>, bool> edgeOnly = t => t.Zip(t.Skip(1), (a, b) => a >= 10 && Mathf.Floor(a / 10) == Mathf.Floor(b / 10)).Any(p => p)
                && !Enumerable.Range(0, t.Count).Any(i => Enumerable.Range(2, 4).Any(k => i + k < t.Count && t.Skip(i + 1).Take(k).Sum() == t[i] || i >= k && t.Skip(i - k).Take(k).Sum() == t[i]));
            System.Func<List<float>, int, float, List<float>> after = (t, move, value) =>
            {
                t = new List<float>(t);
                if (move == 1) { t.Add(t[0]); t.RemoveAt(0); }
                if (move == 2) { t.Insert(0, t[t.Count - 1]); t.RemoveAt(t.Count - 1); }
                Play.Settle(t).Add(value);
                return Play.Settle(t);
            };
            System.Func<List<float>, int, int> cost = null;
            cost = (t, d) => edgeOnly(t) ? d : t.Count >= 10 ? 1000 : d == 4 ? 100 + t.Count : Enumerable.Range(0, t.Count > 1 ? 3 : 1).Min(m => cost(after(t, m, Play.Game.Actions[d]), d + 1));
            System.Func<GameTile[]> edgeCopies = () => hintTiles().Where(t => t.ValueText.text == t.TileEdgeValue.ToString()).ToArray();
            string[] moves = { "tap 540 1500\ntap 540 1500", "drag 900 700 900 1400", "drag 900 1400 900 700" };
            play.Run("click PlayButton\nwait 10");
            for (int i = 0; i < 400 && edgeCopies().Length < 2; i++)
            {
                List<float> tower = Play.Tower().ToList();
                if (!Play.Game.InputReady || edgeOnly(tower)) play.Run("wait 0.25");
                else play.Run(moves[Enumerable.Range(0, tower.Count > 1 ? 3 : 1).OrderBy(m => cost(after(tower, m, Play.Game.Actions[0]), 1)).First()] + "\nwait 0.25");
            }
            GameTile[] edge = edgeCopies();
            Assert.Equal(2, edge.Length);
            Assert.True(edge[0].TileEdgeValue >= 1 && edge[0].TileEdgeValue == edge[1].TileEdgeValue);
            float[] values = Play.Tower();
            Assert.Contains(Enumerable.Range(1, values.Length - 1), j => values[j - 1] == edge[0].TileValue && values[j] == edge[1].TileValue);
            Assert.All(edge, t => Assert.Equal(LayerMask.NameToLayer("Hint"), t.gameObject.layer));
            Assert.Equal(310f, tutorial.TutorialTower.transform.eulerAngles.y, 1);

            // Quit hides it (between two moves of the finger: a finger tween still running when the hint is hidden would carry
            // the finger off its rest place).
            play.Run("click MenuButton\nwait 1.5\nclick Quit\nwait 0.1");
            Assert.False(tutorial.HintInProgress);
            Assert.Empty(hintTiles());
            Assert.Equal(new Vector2(141f, 0f), tutorial.Finger.anchoredPosition);

            // The fifth game (a quit counts no game): a tile equal to the sum of its neighbours gets the group hint.
            play.Run("wait 15\nclick PlayButton\nwait 10");
            Assert.Equal(3, Play.Menu.GroupHintCountdown);
            for (int i = 0; i < 100 && hintTiles().Length < 3; i++) drop();
            Assert.True(tutorial.HintInProgress);
            GameTile[] group = hintTiles();
            float target = group.Max(t => t.TileValue);
            Assert.InRange(group.Length, 3, 6);
            Assert.Equal(target * 2, group.Sum(t => t.TileValue));
            Assert.All(group, t => Assert.Equal(LayerMask.NameToLayer("Hint"), t.gameObject.layer));
            play.Run("wait 6");
            Assert.Contains(hintTiles(), t => t.ValueText.text == (target * 2).ToString());

            // Game over hides it.
            bool hintAtEnd = false;
            for (int i = 0; i < 100 && Play.Game.GameState == GameManager.GameStates.Gameplay; i++)
            {
                hintAtEnd = tutorial.HintInProgress;
                drop();
            }
            Assert.True(hintAtEnd);
            play.Run("wait 0.1");
            Assert.False(tutorial.HintInProgress);
            Assert.Empty(hintTiles());
        }
    }
}
