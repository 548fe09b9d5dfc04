using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>G3 swap, G4 group, G5 edge and G6 undo, played through the player's driver.</summary>
public class PlayMovesTests
{
    const string DoubleTap = "tap 540 1500\ntap 540 1500\nwait 4";

    /// <summary>A normal game past the tutorials (debug: ShowDebug 20 times, SkipTutorial), after `drops` double taps.</summary>
    static Play Game(int seed, int drops)
    {
        Play play = new Play(seed);
        play.SkipTutorials();
        play.Run("click PlayButton\nwait 10");
        for (int i = 0; i < drops; i++) play.Run(DoubleTap);
        return play;
    }

    /// <summary>The screen point of the tower's tile i, as "x y".</summary>
    static string At(int i)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(Play.Game.GameTiles[i].transform.position);
        return (int)p.x + " " + (int)p.y;
    }

    static int Moves { get { return Play.Find<ActionsManager>().ActionList.Count; } }

    [Fact]
    public void SwapMovesTheEndTileByTheReverseSetting()
    {
        using (Play play = Game(5, 0))
        {
            InputManager input = Play.Find<InputManager>();
            Assert.Equal(new float[] { 2, 4 }, Play.Tower());

            // Inside the middle band, and a short swipe held still before release: no swap.
            play.Run("drag 540 1000 540 1700\nwait 2\ndrag 900 700 900 900 900 899\nwait 2");
            Assert.Equal(new float[] { 2, 4 }, Play.Tower());
            Assert.Equal(0, Moves);
            Assert.Equal(InputTypes.Idle, input.InputType);

            // Swipe down: the top 4 goes to the bottom, then the next 2 drops: 4,2,2 -> 8.
            play.Run("drag 900 1400 900 700\nwait 5");
            Assert.Equal(new float[] { 8 }, Play.Tower());
            Assert.Equal(InputTypes.SwapDown, Play.Find<ActionsManager>().ActionList.Last().InputType);

            // A one-tile tower does not swap.
            play.Run("drag 900 1400 900 700\nwait 2\ndrag 900 700 900 1400\nwait 2");
            Assert.Equal(new float[] { 8 }, Play.Tower());
            Assert.Equal(1, Moves);

            // Swipe up: the bottom 8 goes to the top, then 4 drops.
            play.Run(DoubleTap + "\n" + DoubleTap + "\n" + DoubleTap);
            Assert.Equal(new float[] { 8, 4, 2 }, Play.Tower());
            play.Run("drag 900 700 900 1400\nwait 5");
            Assert.Equal(new float[] { 4, 2, 8, 4 }, Play.Tower());

            // Reversed controls: swipe up takes the top tile down (4,4,2,8 -> 8,2,8, then 2 drops),
            // swipe down the bottom tile up (2,8,2,8, then 4 drops).
            string screen = play.Run("click MenuButton\nwait 1\nclick Swapping\nclick CloseButton\nwait 1");
            Assert.Contains("Text SwappingText: REVERSE CONTROLS: TRUE", screen);
            play.Run("drag 900 700 900 1400\nwait 5");
            Assert.Equal(new float[] { 8, 2, 8, 2 }, Play.Tower());
            play.Run("drag 100 1400 100 700\nwait 5");
            Assert.Equal(new float[] { 2, 8, 2, 8, 4 }, Play.Tower());
        }
    }

    [Fact]
    public void GroupSumsAdjacentTilesAndAllowsOneGroup()
    {
        using (Play play = Game(3, 3))
        {
            GameManager game = Play.Game;
            Assert.Equal(new float[] { 2, 4, 2, 8 }, Play.Tower());

            // Tiles 0 and 1, then round onto tile 3: the skipped tile clears the selection.
            string t1 = At(1), t3 = At(3);
            play.Run("drag " + At(0) + " " + t1 + " 800 " + t1.Split(' ')[1] + " 800 " + t3.Split(' ')[1] + " " + t3 + " 100 " + t3.Split(' ')[1] + "\nwait 2");
            Assert.Equal(new float[] { 2, 4, 2, 8 }, Play.Tower());
            Assert.False(game.GroupExist);
            Assert.Equal(3, Moves);

            // 2, 4, 2 into the holder: one group of 8, which then merges with the 8 above.
            string t2 = At(2);
            play.Run("drag " + At(0) + " " + t2 + " 100 " + t2.Split(' ')[1]);
            Assert.Equal(new float[] { 8, 8 }, Play.Tower());
            Assert.Equal(3, game.GameTiles[0].GetComponent<GameTile>().TileCount);
            play.Run("wait 5");
            Assert.Equal(new float[] { 16 }, Play.Tower());
            Assert.Equal(InputTypes.Grouping, Play.Find<ActionsManager>().ActionList.Last().InputType);

            // A group that stays: 4 and 2 make 6, shown beside it.
            play.Run(DoubleTap + "\n" + DoubleTap);
            Assert.Equal(new float[] { 16, 4, 2 }, Play.Tower());
            t2 = At(2);
            string screen = play.Run("drag " + At(1) + " " + t2 + " 100 " + t2.Split(' ')[1] + "\nwait 3");
            Assert.Equal(new float[] { 16, 6 }, Play.Tower());
            Assert.True(game.GroupExist);
            Assert.Equal(2, game.GameTiles[1].GetComponent<GameTile>().TileCount);
            Assert.Contains("Text GroupValueText: 6", screen);
            Assert.Contains("Text RemainingTilesCount: 7", screen);

            // While it exists, pressing a tile blinks the group and starts no second one.
            int moves = Moves;
            t2 = At(1);
            play.Run("drag " + At(0) + " " + t2 + " 100 " + t2.Split(' ')[1]);
            Assert.All(game.GameTiles[1].GetComponentsInChildren<GameTile>(), t => Assert.True(t.Highlight.activeSelf));
            Assert.Equal(2, game.GameTiles[1].GetComponentsInChildren<GameTile>().Length);
            play.Run("wait 3");
            Assert.Equal(new float[] { 16, 6 }, Play.Tower());
            Assert.Equal(moves, Moves);
        }
    }

    [Fact]
    public void EdgeMergesEqualEdgeValuesOnlyInTheHolder()
    {
        using (Play play = Game(6, 6))
        {
            GameManager game = Play.Game;
            Assert.Equal(new float[] { 2, 16, 8 }, Play.Tower());
            play.Run("drag 900 1400 900 700\nwait 6\n" + DoubleTap);
            Assert.Equal(new float[] { 8, 2, 16, 12 }, Play.Tower());
            int moves = Moves;

            // Released at the corner, then half way down: the tower turns back, nothing merges.
            play.Run("drag 300 1500 600 1500");
            Assert.NotEqual(330f, game.Tower.transform.eulerAngles.y);
            play.Run("wait 2\ndrag 300 1500 600 1500 600 1400\nwait 2");
            Assert.Equal(new float[] { 8, 2, 16, 12 }, Play.Tower());
            Assert.Equal(330f, game.Tower.transform.eulerAngles.y);
            Assert.Equal(moves, Moves);

            // Right, then down into the holder: 16 and 12 (edge 1) make 2, which then merges with 2.
            play.Run("drag 300 1500 600 1500 600 1200\nwait 1.5");
            Assert.Equal(new float[] { 8, 2, 2 }, Play.Tower());
            play.Run("wait 4");
            Assert.Equal(new float[] { 8, 4 }, Play.Tower());
            Assert.Equal(330f, game.Tower.transform.eulerAngles.y);
            Assert.Equal(InputTypes.Edge, Play.Find<ActionsManager>().ActionList.Last().InputType);
        }
    }

    [Fact]
    public void UndoRevertsTheLastMoveUntilNoneAreLeft()
    {
        using (Play play = Game(3, 2))
        {
            GameManager game = Play.Game;
            float[] before = Play.Tower();

            // A drop that merged (4 on 4) is reverted for one undo, and the button is disabled.
            play.Run(DoubleTap + "\nclick UndoButton\nwait 6");
            Assert.Equal(before, Play.Tower());
            Assert.Equal("2", Play.Text("UndoCount"));
            Assert.Equal((10 - before.Length).ToString(), Play.Text("RemainingTilesCount"));
            play.Run("click UndoButton\nwait 6");
            Assert.Equal("2", Play.Text("UndoCount"));

            // An undone group splits back, and its tiles group again.
            string t2 = At(2), group = "drag " + At(1) + " " + t2 + " 100 " + t2.Split(' ')[1] + "\nwait 3";
            play.Run(group + "\nclick UndoButton\nwait 6");
            Assert.Equal(before, Play.Tower());
            Assert.False(game.GroupExist);
            Assert.Equal("1", Play.Text("UndoCount"));
            play.Run(group);
            Assert.True(game.GroupExist);
            Assert.Equal(before.Length - 1, Play.Tower().Length);

            // The last undo leaves "+"; then undo pauses time and shows the ad and buy buttons.
            play.Run("click UndoButton\nwait 6\n" + DoubleTap);
            Assert.Equal("+", Play.Text("UndoCount"));
            float[] last = Play.Tower();
            play.Run("click UndoButton\nwait 0.1");
            Assert.Equal(0f, Time.timeScale);
            Assert.True(Play.Menu.AdButton.gameObject.activeInHierarchy);
            Assert.True(Play.Menu.GoldButton.gameObject.activeInHierarchy);
            Assert.Equal(last, Play.Tower());
        }

        // A 6 dropped onto a group of 4 and 2 below it merges; undo brings back the group of two.
        using (Play play = Game(12, 7))
        {
            Assert.Equal(new float[] { 2, 16, 4, 2 }, Play.Tower());
            string t3 = At(3);
            play.Run("drag " + At(2) + " " + t3 + " 100 " + t3.Split(' ')[1] + "\nwait 3\n" + DoubleTap);
            Assert.Equal(new float[] { 2, 16, 12 }, Play.Tower());
            play.Run("click UndoButton\nwait 6");
            Assert.Equal(new float[] { 2, 16, 6 }, Play.Tower());
            Assert.Equal(2f, Play.Game.GameTiles[2].GetComponent<GameTile>().TileCount);
            Assert.Equal("6", Play.Text("RemainingTilesCount"));
        }
    }
}
