using System;
using UnityEngine;
using Xunit;

/// <summary>M1-M5: the tutorials and the first unlock, played through the player's driver.</summary>
public class TutorialTests
{
    const string DoubleTap = "tap 540 1500\ntap 540 1500", SwipeUp = "drag 900 700 900 1400", SwipeDown = "drag 900 1400 900 700";

    /// <summary>Runs frames, a quarter second at a time, until the condition holds (at most the given seconds).</summary>
    static void WaitFor(Play play, Func<bool> condition, float seconds = 30f)
    {
        for (float t = 0; t < seconds && !condition(); t += 0.25f) play.Run("wait 0.25");
        Assert.True(condition());
    }

    /// <summary>
    /// Plays the running game to its end as a person following the prompts (the prompted swipe, else a
    /// double tap); with a button, waits until the menu shows it and has settled.
    /// </summary>
    static void PlayOut(Play play, string button)
    {
        TutorialManager tutorial = Play.Find<TutorialManager>();
        for (int i = 0; i < 80 && Play.Game.GameState != GameManager.GameStates.GameOver; i++)
        {
            string gesture = tutorial.SwipeUpPrompt.activeSelf ? SwipeUp : tutorial.SwipeDownPrompt.activeSelf ? SwipeDown : DoubleTap;
            play.Run(gesture + "\nwait 3");
        }
        Assert.Equal(GameManager.GameStates.GameOver, Play.Game.GameState);
        if (button == null) return;
        WaitFor(play, () => GameObject.Find(button) != null);
        play.Run("wait 12");
        Assert.True(Play.Menu.MenuInputReady);
    }

    [Fact]
    public void FirstPlayTutorialTakesOnlyThePromptedGestureInTurn()
    {
        using (Play play = new Play())
        {
            play.StartGame();
            GameManager game = Play.Game;
            Assert.Equal(GameManager.GameTypes.FirstPlayTutorial, game.GameType);
            string[] prompts = { "DoubleTap", "DoubleTap", "SwipeUp", "DoubleTap", "SwipeDown", "SwipeUp" };
            string[] gestures = { DoubleTap, SwipeUp, SwipeDown };
            foreach (string prompt in prompts)
            {
                string text = prompt + "PromptText";
                WaitFor(play, () => Play.Text(text) != null, 6f);
                string prompted = prompt == "DoubleTap" ? DoubleTap : prompt == "SwipeUp" ? SwipeUp : SwipeDown;
                foreach (string other in gestures)
                {
                    if (other == prompted) continue;
                    float[] before = Play.Tower();
                    play.Run(other + "\nwait 2");
                    Assert.Equal(before, Play.Tower());
                    Assert.NotNull(Play.Text(text));
                }
                float[] tower = Play.Tower();
                play.Run(prompted + "\nwait 0.1");
                Assert.Null(Play.Text(text));
                play.Run("wait 3");
                Assert.NotEqual(tower, Play.Tower());
            }
            // Afterwards every gesture is free: a double tap drops, swipes swap.
            play.Run("wait 4");
            int count = game.GameTiles.Count;
            play.Run(DoubleTap + "\nwait 3");
            Assert.Equal(count + 1, game.GameTiles.Count);
            Assert.Null(Play.Text("DoubleTapPromptText"));
            float[] free = Play.Tower();
            play.Run(SwipeDown + "\nwait 4");
            Assert.NotEqual(free, Play.Tower());
        }
    }

    [Fact]
    public void GroupTutorialFollowsTheFirstUnlockValueAndIsSaved()
    {
        using (Play play = new Play())
        {
            // The first-play game leaves the total under the first unlock value; a normal game takes it past.
            play.StartGame();
            PlayOut(play, "PlayButton");
            Assert.True(Play.Menu.TotalPlayerScore < Play.Menu.SkinUnlockValues[0]);
            Assert.Equal(MainMenuManager.PlayButtonTypes.Normal, Play.Menu.PlayType);
            play.Run("click PlayButton");
            PlayOut(play, "PlayButtonGroup");
            Assert.Equal(Play.Menu.SkinUnlockValues[0], Play.Menu.TotalPlayerScore);
            Assert.Equal(MainMenuManager.PlayButtonTypes.Group, Play.Menu.PlayType);

            play.Run("click PlayButtonGroup\nwait 10");
            GameManager game = Play.Game;
            TutorialManager tutorial = Play.Find<TutorialManager>();
            Assert.Equal(GameManager.GameTypes.GroupTutorial, game.GameType);
            Assert.Equal(new[] { 8f, 2f }, Play.Tower());
            Assert.Equal(6, game.Actions[0]);
            Assert.Contains(6, game.UnlockedNumbers);

            // With 8, 2, 6 on the tower the group hint plays on the hint tower, and again while no group exists.
            play.Run(DoubleTap + "\nwait 4");
            Assert.Equal(new[] { 8f, 2f, 6f }, Play.Tower());
            Assert.True(tutorial.HintInProgress);
            Assert.Equal(3, tutorial.TutorialTower.transform.childCount);
            play.Run("wait 7");
            Assert.True(tutorial.HintInProgress);

            // 2 and 6 grouped: the group of 8 merges with the 8, and the hint ends.
            Vector3 two = Camera.main.WorldToScreenPoint(game.GameTiles[1].transform.position);
            Vector3 six = Camera.main.WorldToScreenPoint(game.GameTiles[2].transform.position);
            play.Run(string.Format("drag {0} {1} {2} {3} 20 {3}\nwait 8", (int)two.x, (int)two.y, (int)six.x, (int)six.y));
            Assert.Equal(new[] { 16f }, Play.Tower());
            Assert.False(tutorial.HintInProgress);
            Assert.Equal(0, tutorial.TutorialTower.transform.childCount);

            // Played to its end: no hint loop goes on in the menu over the destroyed tiles.
            PlayOut(play, null);
            WaitFor(play, () => Play.Menu.GroupTutorialComplete);
            play.Run("wait 10");
            Assert.Equal("", play.Errors.ToString());
            play.Start();
            play.Run("wait 8");
            Assert.True(Play.Menu.GroupTutorialComplete);
            Assert.NotEqual(MainMenuManager.PlayButtonTypes.Group, Play.Menu.PlayType);
        }
    }

    [Fact]
    public void EdgeTutorialFollowsTheSecondUnlockValueAndOpensRewindUndoAndSkins()
    {
        using (Play play = new Play())
        {
            // Score added with the menu's test button, then the group tutorial played out: the total is past the second value.
            play.Run("wait 8\nclick AddScoreButton\nclick GroupTutorialButton");
            PlayOut(play, "PlayButtonEdge");
            Assert.Equal(MainMenuManager.PlayButtonTypes.Edge, Play.Menu.PlayType);
            Assert.False(Play.Menu.EdgeTutorialComplete);

            play.Run("click PlayButtonEdge\nwait 10");
            GameManager game = Play.Game;
            TutorialManager tutorial = Play.Find<TutorialManager>();
            Assert.Equal(GameManager.GameTypes.EdgeTutorial, game.GameType);
            Assert.Equal(new[] { 4f, 8f }, Play.Tower());
            Assert.Equal(new[] { 4, 10 }, game.Actions.GetRange(0, 2));
            Assert.Contains(10, game.UnlockedNumbers);
            Assert.Equal(-341f, game.UndoButton.rectTransform.anchoredPosition.y);

            play.Run(DoubleTap + "\nwait 4");
            Assert.NotNull(Play.Text("SwipeUpPromptText"));
            play.Run(SwipeUp + "\nwait 5");
            // 16 and 10 share the edge value 1: the edge hint plays on the hint tower.
            Assert.Equal(new[] { 16f, 10f }, Play.Tower());
            Assert.True(tutorial.HintInProgress);
            Assert.Equal(2, tutorial.TutorialTower.transform.childCount);

            PlayOut(play, "PlayButton");
            Assert.True(Play.Menu.EdgeTutorialComplete);
            Assert.Equal("", play.Errors.ToString());

            // Saved; skins now swap, and a normal game shows the undo button and offers the rewind at its end.
            play.Start();
            play.Run("wait 8");
            Assert.True(Play.Menu.EdgeTutorialComplete);
            Assert.Equal("1 / 11", Play.Text("Page"));
            play.Run("click LeftArrow\nwait 2");
            Assert.Equal("11 / 11", Play.Text("Page"));
            play.Run("click PlayButton\nwait 8");
            Assert.Equal(GameManager.GameTypes.Normal, Play.Game.GameType);
            Assert.Equal(0f, Play.Game.UndoButton.rectTransform.anchoredPosition.y);
            PlayOut(play, null);
            RectTransform rewind = Play.Game.RewindButton;
            WaitFor(play, () => rewind.anchoredPosition.y == 0f, 5f);
        }
    }

    [Fact]
    public void SkinSwapTutorialFollowsTheEdgeTutorialAndIsSaved()
    {
        using (Play play = new Play())
        {
            play.Run("wait 8\nclick EdgeTutorialButton");
            PlayOut(play, null);
            SkinManager skins = Play.Find<SkinManager>();
            WaitFor(play, () => Play.Text("SwipeSkinPromptText") != null);
            Assert.Equal(Skins.Contrast, skins.CurrentSkinData.SkinName);
            // The prompt's animation swipes to the next skin, then completes the tutorial.
            WaitFor(play, () => skins.CurrentSkinData.SkinName == Skins.Kueh, 3f);
            Assert.NotNull(Play.Text("SwipeSkinPromptText"));
            WaitFor(play, () => Play.Text("SwipeSkinPromptText") == null, 4f);
            WaitFor(play, () => Play.Menu.MenuInputReady && GameObject.Find("PlayButton") != null);
            Assert.Equal("2 / 11", Play.Text("Page"));
            Assert.True(Play.Menu.SwipeTutorialComplete);

            play.Start();
            play.Run("wait 8");
            Assert.True(Play.Menu.SwipeTutorialComplete);
            Assert.Null(Play.Text("SwipeSkinPromptText"));
            Assert.Equal(Skins.Contrast, Play.Find<SkinManager>().CurrentSkinData.SkinName);
        }
    }

    [Fact]
    public void FirstUnlockMovesToSepiaShowsItsScoreLockAndUnlocksIt()
    {
        using (Play play = new Play())
        {
            play.Run("wait 8");
            for (int i = 0; i < 20; i++) play.Run("click ShowDebug");
            play.Run("click SkipTutorial\nwait 10\nclick PlayButton");
            MainMenuManager menu = Play.Menu;
            SkinManager skins = Play.Find<SkinManager>();
            Assert.True(menu.TotalPlayerScore < skins.SepiaSkinData.Score);
            Assert.False(skins.SepiaSkinData.Owned);
            PlayOut(play, "PlayButton");
            Assert.True(menu.TotalPlayerScore < skins.SepiaSkinData.Score);
            Assert.Equal(Skins.Contrast, skins.CurrentSkinData.SkinName);

            // The game that takes the total to Sepia's score: the menu moves to Sepia and shows its score lock.
            play.Run("click PlayButton");
            PlayOut(play, null);
            WaitFor(play, () => GameObject.Find("PlayButtonScoreLocked") != null);
            Assert.Equal(Skins.Sepia, skins.CurrentSkinData.SkinName);
            Assert.True(menu.TotalPlayerScore >= skins.SepiaSkinData.Score);
            Assert.Equal(menu.TotalPlayerScore + "\n/\n" + skins.SepiaSkinData.Score, menu.LockScore.text);
            // Then the lock goes and the ripple plays round the play button.
            WaitFor(play, () => GameObject.Find("TutorialFrame") != null, 5f);
            Assert.Null(GameObject.Find("PlayButtonScoreLocked"));
            Assert.True(skins.SepiaSkinData.Owned);
            play.Run("wait 5");
            Assert.True(menu.MenuInputReady);
            Assert.Equal(Skins.Sepia, skins.CurrentSkinData.SkinName);

            // Done: the next game's menu stays on Sepia, in this session and after a restart.
            play.Run("click PlayButton");
            PlayOut(play, "PlayButton");
            Assert.Equal(Skins.Sepia, skins.CurrentSkinData.SkinName);
            play.Start();
            play.Run("wait 8");
            Assert.True(Play.Menu.FirstUnlockTutorialComplete);
            Assert.True(Play.Find<SkinManager>().SepiaSkinData.Owned);
        }
    }
}
