/*
 * Plays the game through Play, a harness that runs it in its own folder, and checks the first
 * launch and a normal game from the screen text, the game objects and the tower values. Each test
 * then restarts on the same folder with play.Start to see that what was saved comes back.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>G1 first launch and G2 a normal game, played through the player's driver.</summary>
public class FirstGameTests
{
    [Fact]
    public void FirstLaunchMakesTheSavesAndShowsTheMenu()
    {
        using (Play play = new Play())
        {
            string screen = play.Run("wait 8");
            // Any file in the folder means the launch wrote its saves.
            Assert.NotEmpty(Directory.GetFiles(play.Dir));
            Assert.Contains("Text GoldCount: 50", screen);
            Assert.Contains("Text UndoCount: 3", screen);
            Assert.Contains("Text SoundText: SOUND: ON", screen);
            Assert.Contains("Text SwappingText: REVERSE CONTROLS: FALSE", screen);
            Assert.Contains("Text Page: 1 / ", screen);
            Assert.Contains("Text Title: CONTRAST", screen);
            Assert.Equal(MainMenuManager.PlayButtonTypes.First, Play.Menu.PlayType);
            SettingsManager settings = Play.Find<SettingsManager>();
            // Sensitivity starts at half its maximum, compared to three decimals.
            Assert.Equal(settings.maxSensitivity * 0.5f, Play.Find<InputManager>().GetSensitivity(), 3);

            // Started again on the same folder, the saved first-launch values come back.
            play.Start();
            screen = play.Run("wait 8");
            Assert.Contains("Text GoldCount: 50", screen);
            Assert.Contains("Text UndoCount: 3", screen);
            Assert.Contains("Text SoundText: SOUND: ON", screen);
            Assert.Equal(settings.maxSensitivity * 0.5f, Play.Find<InputManager>().GetSensitivity(), 3);
        }
    }

    [Fact]
    public void NormalGameDropsMergesUnlocksAndSaves()
    {
        using (Play play = new Play())
        {
            play.SkipTutorials();
            play.Run("click PlayButton\nwait 10");
            GameManager game = Play.Game;
            Assert.Equal(GameManager.GameTypes.Normal, game.GameType);
            Assert.Equal(4, game.Actions.Count);
            Assert.Equal(2, game.GameTiles.Count);
            Assert.Equal(new[] { 2, 4 }, game.UnlockedNumbers);

            // A single tap drops nothing.
            play.Run("tap 540 1500\nwait 2");
            Assert.Equal(2, game.GameTiles.Count);

            bool merged = false;
            // Six drops at most, stopping at eight tiles, below the ten the tower can hold
            // (RemainingTilesCount is 10 minus the tiles).
            for (int move = 0; move < 6 && game.GameTiles.Count < 8; move++)
            {
                float[] before = Play.Tower();
                // The expected tower is the current one plus the first shown action, settled by
                // Play.Settle, so the exact match checks the game's merging move by move.
                List<float> expected = Play.Settle(before.Concat(new float[] { game.Actions[0] }).ToList());
                play.Run("tap 540 1500\ntap 540 1500\nwait 5");
                Assert.Equal(expected, Play.Tower());
                Assert.Equal((10 - game.GameTiles.Count).ToString(), Play.Text("RemainingTilesCount"));
                // A drop adds one tile, so a settled list no longer than the tower before means at
                // least one merge took place.
                merged |= expected.Count <= before.Length;
            }
            Assert.True(merged);
            Assert.Contains(6, game.UnlockedNumbers);

            // The tower was saved after the last move: started again, it comes back.
            float[] tower = Play.Tower();
            play.Start();
            // Twelve seconds for the restart before the tower is read back.
            play.Run("wait 12");
            Assert.Equal(tower, Play.Tower());
        }
    }
}
