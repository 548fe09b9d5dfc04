/*
 * Plays the end of a game through the player's driver: the game over and its saved result, the
 * paid rewind, quitting from the settings, and resuming a game left running. Each test builds its
 * own Play on a fresh data folder and moves time forward only through `wait` commands. Until polls
 * a condition between quarter-second waits, and Drop makes double-tap moves while recording each
 * dropped value and the tower that follows. Calling Start again on the same Play reloads the saved
 * data, which is how the tests check what survives a restart. Highscore reads the menu's private
 * save data through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>G7 game over, G8 rewind, G9 quit and G10 resume, played through the player's driver.</summary>
public class PlayEndTests
{
    /// <summary>
    /// A short name for the state that both Until conditions and Drop's loop compare against.
    /// </summary>
    const GameManager.GameStates Gameplay = GameManager.GameStates.Gameplay;

    /// <summary>Waits in steps of a quarter second until done holds (checking meanwhile at each step); false after the given seconds.</summary>
    static bool Until(Play play, Func<bool> done, float seconds = 60f, Action meanwhile = null)
    {
        // With the default 60 seconds there are at most 240 checks. A condition that is already
        // true returns before any time passes, and `meanwhile` runs only on steps where the
        // condition still fails.
        for (float t = 0f; t < seconds; t += 0.25f)
        {
            if (done()) return true;
            meanwhile?.Invoke();
            play.Run("wait 0.25");
        }
        // One last check after the final wait, so a condition met during the last quarter second
        // still counts.
        return done();
    }

    /// <summary>
    /// Double taps off the tower, one tile a move, until the game is over or `moves` moves are made;
    /// adds each dropped value and the tower after it (bottom first).
    /// </summary>
    static void Drop(Play play, List<int> dropped, List<float[]> towers, int moves = 40)
    {
        // Stops early once the state leaves Gameplay, so a game that ends first adds fewer than
        // `moves` entries.
        for (int i = 0; i < moves && Play.Game.GameState == Gameplay; i++)
        {
            // The head of the action queue is read before the taps; it is the value the move
            // drops, and it is recorded as the dropped tile.
            int next = Play.Game.Actions[0];
            play.Run("tap 540 1500\ntap 540 1500");
            // Input locks at once, which proves the two taps were taken as a move and not ignored.
            Assert.False(Play.Game.InputReady);
            // Each move gets 20 seconds to settle, ending either with input ready again or with
            // the game over.
            Assert.True(Until(play, () => Play.Game.InputReady || Play.Game.GameState != Gameplay, 20f));
            dropped.Add(next);
            towers.Add(Play.Tower());
        }
    }

    /// <summary>The highscore in the menu's save data.</summary>
    static float Highscore()
    {
        // Reads the non-public instance field `data` on MainMenuManager, then the public
        // `highscore` field on that object's type. The cast assumes the field holds a float.
        object data = typeof(MainMenuManager).GetField("data", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Play.Menu);
        return (float)data.GetType().GetField("highscore").GetValue(data);
    }

    [Fact]
    public void TenthTileEndsTheGameAndSavesTheResult()
    {
        using (Play play = new Play())
        {
            play.SkipTutorials();
            // The third bar starts at 300/400 = 0.75. It is the same ratio checked after the first
            // game, with no score added yet.
            Assert.Equal(0.75f, Play.Menu.ProgressBars[2].fillAmount, 3);
            List<float> scores = new List<float>();
            float highscore = 0f;
            // Gold shown in the menu after skipping the tutorials; it rises by 35 for each new
            // highscore.
            int gold = 50;
            // Seven games, so the six-tile menu tower has to let go of the first result.
            for (int game = 0; game < 7; game++)
            {
                play.Run("click PlayButton\nwait 10");
                List<float[]> towers = new List<float[]>();
                Drop(play, new List<int>(), towers);
                // The game's score is the sum of the values in the last tower recorded before the
                // game over.
                float total = towers.Last().Sum();
                Assert.Equal(10, towers.Last().Length);
                Assert.Equal(GameManager.GameStates.GameOver, Play.Game.GameState);
                if (game == 0)
                {
                    // The collapse: input stops, the tiles are loosed, then one tile is left showing the total.
                    Assert.False(Play.Game.InputReady);
                    Assert.All(Play.Game.GameTiles, t => Assert.False(t.GetComponent<Rigidbody>().isKinematic));
                    // The loosed tiles are destroyed until one is left, and that last tile carries
                    // the total.
                    Assert.True(Until(play, () => Play.Game.GameTiles.Count(t => t != null) == 1));
                    Assert.Equal(total, Play.Game.GameTiles.Single(t => t != null).GetComponent<GameTile>().TileValue);
                    Assert.Contains("Text Value: " + total, play.Driver.Show());
                }
                Assert.True(Until(play, () => Play.Menu.MenuInputReady && Play.Game.GameState == GameManager.GameStates.MainMenu));
                play.Run("wait 10");
                scores.Add(total);
                // Gold is mirrored here: it is paid only when the total beats the best so far. For
                // example, a first total of 40 lifts gold from 50 to 85.
                if (total > highscore) { highscore = total; gold += 35; }
                Assert.Equal(gold.ToString(), Play.Text("GoldCount"));
                // The score is reported as the highscore cut to an int.
                Assert.Contains("Play Games: score " + (int)highscore + " reported", play.Log.ToString());
                // Keeps only the last six scores. After seven games that means games 2 to 7,
                // bottom first.
                Assert.Equal(scores.Skip(Math.Max(0, scores.Count - 6)), Play.Menu.MenuTiles.Select(t => t.GetComponent<GameTile>().TileValue));
                if (game == 0)
                {
                    // The final tile has gone onto the menu tower.
                    GameObject final = Play.Game.GameTiles.Single(t => t != null);
                    // The tile left from the collapse is the very object now in the menu tower,
                    // with the tower's transform as its parent.
                    Assert.Same(final, Play.Menu.MenuTiles.Single());
                    Assert.Same(Play.Menu.MenuTower.transform, final.transform.parent);
                    // The bar fills by (300 + total) / 400, capped at 1. A total of 60 gives
                    // 360/400 = 0.9.
                    Assert.Equal(Math.Min(1f, (300f + total) / 400f), Play.Menu.ProgressBars[2].fillAmount, 3);
                    // Restarting on the same folder checks that the first result was saved: total
                    // score, highscore, the menu tile and the hint countdowns.
                    play.Start();
                    play.Run("wait 8");
                    Assert.Equal(300f + total, Play.Menu.TotalPlayerScore);
                    Assert.Equal(total, Highscore());
                    Assert.Equal(new[] { total }, Play.Menu.MenuTiles.Select(t => t.GetComponent<GameTile>().TileValue));
                    Assert.Equal(1, Play.Menu.GroupHintCountdown);
                    Assert.Equal(1, Play.Menu.EdgeHintCountdown);
                }
            }
            // Shape and value for each menu tile, so the check after the restart also covers how
            // the tiles look.
            Func<string> menuTower = () => string.Join(", ", Play.Menu.MenuTiles.Select(t => t.GetComponent<GameTile>().Shape + " " + t.GetComponent<GameTile>().TileValue));
            string shown = menuTower();
            play.Start();
            play.Run("wait 8");
            Assert.Equal(shown, menuTower());
            Assert.Equal(300f + scores.Sum(), Play.Menu.TotalPlayerScore);
            Assert.Equal(highscore, Highscore());
            Assert.Equal(gold.ToString(), Play.Text("GoldCount"));
            // After the reload the menu tower holds six results, without the first game's.
            Assert.Equal(scores.Skip(1), Play.Menu.MenuTiles.Select(t => t.GetComponent<GameTile>().TileValue));
            Assert.Equal(3, Play.Menu.GroupHintCountdown);
        }
    }

    [Fact]
    public void RewindTakesThirtyGoldAndUndoesTheLastThreeMoves()
    {
        using (Play play = new Play())
        {
            play.SkipTutorials();
            play.Run("click PlayButton\nwait 10");
            List<int> dropped = new List<int>();
            List<float[]> towers = new List<float[]>();
            Drop(play, dropped, towers);
            // The rewind button counts as shown once its anchored position reaches zero.
            Assert.True(Until(play, () => Play.Game.RewindButton.anchoredPosition == Vector2.zero, 10f));
            play.Run("click RewindButton");
            Assert.True(Until(play, () => Play.Game.InputReady, 30f));
            Assert.Equal(Gameplay, Play.Game.GameState);
            // The rewind costs 30 gold: 50 - 30 = 20.
            Assert.Equal("20", Play.Menu.GoldCount.text);
            Assert.True(Play.Game.rewindOnce);
            // The tower from before the last three drops. With ten recorded towers that is index
            // 6, the tower after the seventh drop.
            Assert.Equal(towers[towers.Count - 4], Play.Tower());
            // The three undone values come back at the front of the queue, in the order they were
            // dropped.
            Assert.Equal(dropped.Skip(dropped.Count - 3), Play.Game.Actions.Take(3));

            // Play goes on: the next tile is the first of the undone ones.
            Drop(play, dropped, towers, 1);
            // The one new drop lands at index n, so the first undone value, at n - 3, is now at
            // Count - 4.
            Assert.Equal(dropped[dropped.Count - 4], dropped.Last());

            // Started again mid-game, the rewind stays spent; at the next game over it is not offered.
            float[] tower = Play.Tower();
            // The tower and the queue from before the restart, to compare with what a restarted
            // player resumes.
            List<int> actions = Play.Game.Actions.ToList();
            play.Start();
            Assert.True(Until(play, () => Play.Game.InputReady, 20f));
            Assert.True(Play.Game.rewindOnce);
            Assert.Equal(tower, Play.Tower());
            Assert.Equal(actions, Play.Game.Actions);
            Drop(play, dropped, towers);
            // While the game collapses, the rewind button must never slide into place, because the
            // rewind is already spent.
            Assert.True(Until(play, () => Play.Game.GameTiles.Count(t => t != null) == 1, 30f, () => Assert.NotEqual(Vector2.zero, Play.Game.RewindButton.anchoredPosition)));
            Assert.Equal(1f, Time.timeScale);
            Assert.True(Until(play, () => Play.Menu.MenuInputReady && Play.Game.GameState == GameManager.GameStates.MainMenu));
            Assert.Equal(towers.Last().Sum(), Play.Menu.MenuTiles.Single().GetComponent<GameTile>().TileValue);
            // The 20 left after the rewind, plus 35 for the new highscore.
            Assert.Equal("55", Play.Text("GoldCount"));

            // With less than 30 gold (debug key F takes 1000) the rewind button shows the ad and buy buttons instead.
            play.Run("wait 10\nkey F\nwait 1\nclick PlayButton\nwait 10");
            // Only this third game's towers are kept; the earlier drops stay in `dropped`.
            towers.Clear();
            Drop(play, dropped, towers);
            Assert.True(Until(play, () => Play.Game.RewindButton.anchoredPosition == Vector2.zero, 10f));
            play.Run("click RewindButton\nwait 1");
            Assert.Equal(GameManager.GameStates.GameOver, Play.Game.GameState);
            // The debug key took 1000 from 55, leaving -945, which is below the 30 the rewind
            // needs.
            Assert.Equal("-945", Play.Menu.GoldCount.text);
            // Time stays paused while the ad and buy offer is open.
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("PLAY VIDEO\n+ 50 GOLD", Play.Text("AdButtonText"));
            Assert.Equal("300 GOLD AT $0.99", Play.Text("GoldButtonText"));
            play.Run("click GoldCloseButton\nwait 1");
            Assert.Null(Play.Text("AdButtonText"));
            Assert.True(Until(play, () => Play.Menu.MenuInputReady && Play.Game.GameState == GameManager.GameStates.MainMenu));
            // The menu tower now holds the results of both finished games.
            Assert.Equal(2, Play.Menu.MenuTiles.Count);
        }
    }

    [Fact]
    public void NewHighscoreBelowTotalScore200GivesNoGold()
    {
        using (Play play = new Play())
        {
            // A group tutorial from a fresh start, with no SkipTutorial, so the 300 starting score
            // is never granted.
            play.Run("wait 8\nclick GroupTutorialButton\nwait 10");
            Assert.Equal(GameManager.GameTypes.GroupTutorial, Play.Game.GameType);
            List<float[]> towers = new List<float[]>();
            Drop(play, new List<int>(), towers);
            Assert.True(Until(play, () => Play.Menu.MenuInputReady && Play.Game.GameState == GameManager.GameStates.MainMenu));
            float total = towers.Last().Sum();
            // Stays under 200 total score, the case in which a new highscore pays no gold.
            Assert.True(total < 200f);
            Assert.Equal(total, Highscore());
            Assert.Equal(total, Play.Menu.TotalPlayerScore);
            // Gold stays at the starting 50, yet the score is still reported.
            Assert.Equal("50", Play.Text("GoldCount"));
            Assert.Contains("Play Games: score " + (int)total + " reported", play.Log.ToString());
        }
    }

    [Fact]
    public void QuitFromSettingsReturnsToTheMenuAndEmptiesTheSavedTower()
    {
        using (Play play = new Play())
        {
            play.SkipTutorials();
            play.Run("click PlayButton\nwait 10");
            // Two drops give the saved game something to lose when the player quits.
            Drop(play, new List<int>(), new List<float[]>(), 2);
            play.Run("click MenuButton\nwait 1\nclick Quit\nwait 4");
            Assert.Equal(GameManager.GameStates.MainMenu, Play.Game.GameState);
            Assert.Empty(Play.Game.GameTiles);
            Assert.Empty(GameObject.FindGameObjectsWithTag("GameTile"));
            Assert.True(Until(play, () => Play.Menu.MenuInputReady, 10f));
            // Quitting adds no score; the 300 from skipping the tutorials is unchanged.
            Assert.Equal(300f, Play.Menu.TotalPlayerScore);

            // Started again on the same folder, no game comes back.
            play.Start();
            // After the restart the menu is ready with no tiles, so the quit also emptied the
            // saved tower.
            play.Run("wait 10");
            Assert.Equal(GameManager.GameStates.MainMenu, Play.Game.GameState);
            Assert.Empty(Play.Game.GameTiles);
            Assert.True(Play.Menu.MenuInputReady);
        }
    }

    [Fact]
    public void GameLeftRunningComesBackWhenStartedAgain()
    {
        using (Play play = new Play())
        {
            play.SkipTutorials();
            play.Run("click PlayButton\nwait 10");
            // Group the two bottom tiles (press the first, drag over the second, into the holder), then drop two tiles.
            Func<GameObject, Vector3> screen = t => Camera.main.WorldToScreenPoint(t.transform.position);
            // Screen points of the two bottom tiles, where the grouping drag starts and passes.
            Vector3 first = screen(Play.Game.GameTiles[0]), second = screen(Play.Game.GameTiles[1]);
            // The drag presses the first tile, passes over the second, and ends at x = 100 at the
            // second tile's height, in the holder.
            play.Driver.Drag(first, second, new Vector2(100f, second.y));
            play.Run("wait 3");
            Assert.True(Play.Game.GroupExist);
            // One entry per tower tile, listing each GameTile below it with its shape, value and
            // count, so a group shows up as a single entry.
            Func<string> tower = () => string.Join(" | ", Play.Game.GameTiles.Select(t => string.Join(" ",
                t.GetComponentsInChildren<GameTile>().Select(g => g.Shape + " " + g.TileValue + " x" + g.TileCount))));
            Drop(play, new List<int>(), new List<float[]>(), 1);
            string beforeLast = tower();
            Drop(play, new List<int>(), new List<float[]>(), 1);
            string left = tower();
            List<int> actions = Play.Game.Actions.ToList();
            // The number of recorded moves, which has to survive the restart.
            int recorded = Play.Find<ActionsManager>().ActionList.Count;

            play.Start();
            Assert.True(Until(play, () => Play.Game.InputReady, 20f));
            Assert.Equal(Gameplay, Play.Game.GameState);
            // Proves the group of two was still in the tower that was saved.
            Assert.Contains(" x2 ", left);
            Assert.Equal(left, tower());
            Assert.True(Play.Game.GroupExist);
            Assert.Equal(actions, Play.Game.Actions);
            Assert.Equal(recorded, Play.Find<ActionsManager>().ActionList.Count);
            // A resumed game keeps its rewind unused.
            Assert.False(Play.Game.rewindOnce);

            // The undo button comes back on: one undo takes back the last drop before the end.
            Assert.True(Play.Game.UndoAvailable);
            // The undo count before the click; one undo must lower it by exactly one.
            int undos = int.Parse(Play.Menu.UndoCount.text);
            play.Run("click UndoButton");
            Assert.True(Until(play, () => Play.Game.InputReady, 20f));
            Assert.Equal(beforeLast, tower());
            Assert.Equal((undos - 1).ToString(), Play.Menu.UndoCount.text);
        }
    }
}
