/*
 * Checks the game's look and sound through the Play harness: each skin's background reacting to
 * play, camera zoom and the undo and rewind effects, ripples, audio log lines, the skin viewer
 * scene and small UI components. AtSkin brings a fresh game to a chosen skin. PlayTo, guided by
 * the Plan search over a copy of the tower, plays moves until the tower reaches a value, so long
 * tests can reach late-game states. State is sampled between short waits, so most timings are
 * windows rather than instants. Each test disposes its Play with using.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

/// <summary>V1-V6: backgrounds, camera, ripples, audio, the skin viewer and the small components.</summary>
public class LookTests
{
    /// <summary>
    /// A drop takes two taps at the same point, then four seconds to land and settle.
    /// </summary>
    const string Drop = "tap 540 1500\ntap 540 1500\nwait 4";

    /// <summary>Past the tutorials (debug), gold and score enough, the arrows to the skin, bought if sold for gold.</summary>
    static Play AtSkin(Skins skin)
    {
        // The returned Play is owned by the caller, which disposes it with using.
        Play play = new Play();
        play.SkipTutorials();
        // AddGold and AddScore are clicked only after twenty clicks on ShowDebug.
        for (int i = 0; i < 20; i++) play.Driver.Command("click ShowDebug");
        // Three rounds of added gold and score, each given two seconds.
        for (int i = 0; i < 3; i++) play.Run("click AddGold\nclick AddScore\nwait 2");
        int index = Array.IndexOf(Play.Find<SkinManager>().SkinOrder, skin);
        // Takes the shorter way round the eleven skins: an index up to 5 takes that many right
        // arrows, a later one 11 - index left arrows, so index 8 takes three clicks of LeftArrow
        // and wraps past the first skin.
        for (int i = 0; i < Math.Min(index, 11 - index); i++) play.Run((index <= 5 ? "click RightArrow" : "click LeftArrow") + "\nwait 2");
        // A skin with a cost is bought through the locked play button with the added gold.
        if (Play.Find<SkinManager>().CurrentSkinData.Cost > 0) play.Run("click PlayButtonLocked\nwait 2");
        return play;
    }

    /// <summary>The best next move on tower t (values, bottom first) with the shown actions: 0 a drop, 1 and 2 a swap
    /// of the top or bottom tile (then a drop), 100 + 10 i + j a group of tiles i to j that merges at once; looking
    /// `depth` drops ahead, scored by the tiles left, then by a descending order.</summary>
    static float Plan(List<float> t, IList<int> actions, int depth, bool group, out int best)
    {
        // best stays 0, a plain drop, when depth is 0 or the tower is full.
        best = 0;
        // Ten tiles is a lost tower, scored far below anything reachable so no line leading there
        // is chosen.
        if (t.Count >= 10) return -1e9f;
        // Leaf score: for each adjacent pair, -10 where the lower tile is smaller than the one
        // above and +20 where it is twice it, then -100 per tile. [8, 4, 2] scores 20 + 20 - 300 =
        // -260, so tile count weighs most.
        if (depth == 0) return Enumerable.Range(1, t.Count - 1).Sum(i => (t[i - 1] < t[i] ? -10f : 0f) + (t[i - 1] == 2 * t[i] ? 20f : 0f)) - 100f * t.Count;
        List<int> moves = new List<int> { 0 };
        // Moves 1 and 2 need at least two tiles.
        if (t.Count > 1) moves.AddRange(new[] { 1, 2 });
        // Group moves cover runs of two to five tiles, i to j, whose sum equals the tile just
        // below (i - 1) or just above (j + 1). In [8, 4, 4] the run 1 to 2 sums to 8 like tile 0,
        // giving move 112.
        for (int i = 0; group && i < t.Count; i++)
            for (int j = i + 1; j < Math.Min(t.Count, i + 5); j++)
            {
                float sum = t.Skip(i).Take(j - i + 1).Sum();
                if ((i > 0 && t[i - 1] == sum) || (j + 1 < t.Count && t[j + 1] == sum)) moves.Add(100 + 10 * i + j);
            }
        // Only a strictly higher score replaces the best, so ties keep the earlier move: a drop,
        // then the swaps, then the groups.
        float top = float.MinValue;
        foreach (int m in moves)
        {
            // Each move is tried on a copy, so t stays as given for the next move.
            List<float> n = new List<float>(t);
            if (m >= 100)
            {
                // The code is read back digit by digit, which holds while the tower has fewer than
                // ten tiles; 112 gives i = 1, j = 2.
                int i = m / 10 % 10, j = m % 10;
                float sum = n.Skip(i).Take(j - i + 1).Sum();
                // The run becomes one tile of its sum in the run's place.
                n.RemoveRange(i, j - i + 1);
                n.Insert(i, sum);
            }
            else if (m == 1) { n.Insert(0, n[n.Count - 1]); n.RemoveAt(n.Count - 1); }
            else if (m == 2) { n.Add(n[0]); n.RemoveAt(0); }
            // Play.Settle works on n in place here, since its result is not used.
            Play.Settle(n);
            // After a swap or a drop comes the next shown action. With depth 4 and four actions
            // the first drop uses actions[0] and the fourth uses actions[3].
            if (m < 100) { n.Add(actions[actions.Count - depth]); Play.Settle(n); }
            // A group uses no drop, so depth stays the same. group is passed as false after it, so
            // no later step on that branch groups again.
            float score = Plan(n, actions, m < 100 ? depth - 1 : depth, group && m < 100, out _);
            if (score > top) { top = score; best = m; }
        }
        return top;
    }

    /// <summary>
    /// Looked up on each use, since a skin change puts a new BackgroundManager in place.
    /// </summary>
    static BackgroundManager Background { get { return Play.Find<BackgroundManager>(); } }

    /// <summary>Moves chosen by Plan from the tower and the shown actions until the tower holds `value`; `each` runs before every move.</summary>
    static void PlayTo(Play play, float value, Action each)
    {
        GameManager game = Play.Game;
        // at(i) gives tile i's screen point as "x y", the form the drag command takes.
        Func<int, string> at = i => { Vector3 p = Camera.main.WorldToScreenPoint(game.GameTiles[i].transform.position); return (int)p.x + " " + (int)p.y; };
        // At most 80 moves, and only while in play, so a lost game ends the loop and fails the
        // check below.
        for (int n = 0; n < 80 && game.GetTotalTowerValue() < value && game.GameState == GameManager.GameStates.Gameplay; n++)
        {
            each();
            // Four drops ahead with groups allowed; only the first move of the best line is
            // played.
            Plan(Play.Tower().ToList(), game.Actions, 4, true, out int move);
            // Move 0 is the two-tap drop and 1 and 2 are vertical drags at x = 900. A group is a
            // drag through each of its tiles, then left to x = 100 at the height of its last tile.
            play.Run(move == 0 ? "tap 540 1500\ntap 540 1500" : move == 1 ? "drag 900 1400 900 700" : move == 2 ? "drag 900 700 900 1400"
                : "drag " + string.Join(" ", Enumerable.Range(move / 10 % 10, move % 10 - move / 10 % 10 + 1).Select(at)) + " 100 " + at(move % 10).Split(' ')[1]);
            // Up to fifteen seconds, in quarter seconds, for the game to take input with the input
            // idle, so the next plan reads a settled tower.
            for (int k = 0; k < 60 && !(game.InputReady && Play.Find<InputManager>().InputType == InputTypes.Idle); k++) play.Run("wait 0.25");
            play.Run("wait 0.5");
        }
        // The tower's values form the failure message.
        Assert.True(game.GetTotalTowerValue() >= value, string.Join(",", Play.Tower()));
    }

    [Fact]
    public void V1_SkinChangeReplacesTheBackgroundAndItsPartsAnimate()
    {
        // From Contrast, eleven right arrows pass every skin once and come back to it.
        using (Play play = AtSkin(Skins.Contrast))
        {
            SkinManager skins = Play.Find<SkinManager>();
            for (int i = 1; i <= 11; i++)
            {
                play.Run("click RightArrow\nwait 2");
                // i % 11 turns the eleventh click back to the first skin in the order.
                Skins skin = skins.SkinOrder[i % 11];
                BackgroundManager[] all = UnityEngine.Object.FindObjectsOfType<BackgroundManager>();
                // A single manager shows the old background was replaced, not added to.
                Assert.Single(all);
                // Contrast's background skin reads None; every other skin's has the skin's own
                // name.
                Assert.Equal(skin == Skins.Contrast ? "None" : skin.ToString(), all[0].BackgroundSkin.ToString());
                BackgroundManager bg = all[0];
                switch (skin)
                {
                    case Skins.Kueh:
                        Assert.Equal(7, bg.KuehLines.Count);
                        // After three seconds at least one line must be moving, past x = -5 and
                        // leaving a trail.
                        play.Run("wait 3");
                        Assert.Contains(true, bg.KuehLinesMoving);
                        Assert.Contains(bg.KuehLines, l => l.transform.localPosition.x > -5f && l.GetComponent<TrailRenderer>().time > 0f);
                        break;
                    case Skins.Obveren:
                        // Diamond heights sampled a second apart must differ.
                        float[] ys = bg.Diamonds.Select(d => d.localPosition.y).ToArray();
                        play.Run("wait 1");
                        Assert.NotEqual(ys, bg.Diamonds.Select(d => d.localPosition.y).ToArray());
                        // At least one star is partly faded.
                        Assert.Contains(bg.GetComponentsInChildren<Background_ObverenStar>(), s => s.GetComponent<Image>().color.a < 1f);
                        break;
                    case Skins.Telvarel:
                        play.Run("wait 8");
                        // Within eight seconds the blob's animator must have been triggered with
                        // Blob.
                        Assert.Contains("Blob", bg.GetComponentInChildren<Background_TelvarelBlob>().GetComponent<Animator>().Triggers);
                        break;
                    case Skins.BlueSky:
                        // At least one cloud is away from (minX + 100, 500).
                        Assert.Contains(bg.blueSkyClouds.GetComponentsInChildren<Background_BlueSkyCloud>(),
                            c => ((RectTransform)c.transform).anchoredPosition != new Vector2(c.minX + 100f, 500f));
                        break;
                }
            }
            // No errors were logged through the whole walk.
            Assert.Equal("", play.Errors.ToString());
        }
    }

    [Theory]
    [InlineData(Skins.Karasawa)]
    [InlineData(Skins.Animal)]
    [InlineData(Skins.Quavolia)]
    [InlineData(Skins.Obveren)]
    [InlineData(Skins.Telvarel)]
    [InlineData(Skins.Rebeka)]
    [InlineData(Skins.BlueSky)]
    public void V1_BackgroundReactsToTheGame(Skins skin)
    {
        using (Play play = AtSkin(skin))
        {
            BackgroundManager bg = Background;
            play.Run("click PlayButton\nwait 8");
            GameManager game = Play.Game;
            // The pillar's starting point, compared in the drop loop to see whether it moved.
            Vector3 pillar = bg.Pillar.transform.position;
            // The flags latch on any sample in the drop loop and are asserted only for their own
            // skin; bg is read through the same fields for every skin.
            bool warned = false, pillarMoved = false, largeShown = false;
            // The start, and idle time in play.
            switch (skin)
            {
                case Skins.Karasawa:
                    play.Run("wait 6");   // idle with few tiles: the thought bubble
                    Assert.Contains("Thinking", bg.ThoughtBubble.Triggers);
                    // A drop, then 0.85 s; twelve samples 0.05 s apart must each be lower than the
                    // one before.
                    play.Run("tap 540 1500\ntap 540 1500\nwait 0.85");
                    float[] eyes = Enumerable.Range(0, 12).Select(i => { play.Run("wait 0.05"); return bg.RightEye.anchoredPosition.y; }).ToArray();
                    for (int i = 1; i < eyes.Length; i++) Assert.True(eyes[i] < eyes[i - 1], string.Join(" ", eyes));
                    play.Run("wait 3");
                    // Three seconds later both eyes rest in their lowered ranges.
                    Assert.InRange(bg.RightEye.anchoredPosition.y, -52.9f, -41.62f);
                    Assert.InRange(bg.LeftEye.anchoredPosition.y, -74.29f, -60f);
                    break;
                case Skins.Animal:
                    // The mountain character starts at y = -1126.
                    Assert.Equal(-1126f, bg.MountainCharacter.anchoredPosition.y, 1);
                    // A peek cut short by a new game comes again after its time of play. The first return to
                    // the menu turns it two skins on (the first unlock), so the arrows come back.
                    play.Run("click MenuButton\nwait 1\nclick Quit\nwait 12\nclick LeftArrow\nwait 2\nclick LeftArrow\nwait 2\nclick PlayButton\nwait 48");
                    // Fetched again, since the skin change replaced the background.
                    bg = Background;
                    Assert.True(bg.MountainCharacter.anchoredPosition.y > -1126f);
                    play.Run("click MenuButton\nwait 1\nclick Quit");
                    // Up to ten seconds for the menu to take input before Play is clicked.
                    for (int k = 0; k < 40 && !Play.Menu.MenuInputReady; k++) play.Run("wait 0.25");
                    play.Run("click PlayButton\nwait 50");
                    // After 50 seconds of play the character stands at 68.
                    Assert.Equal(68f, bg.MountainCharacter.anchoredPosition.y, 1);
                    // Each move chosen from the tower and the shown actions until the tower holds 200: the sun sets and the after-images show.
                    PlayTo(play, 200, () =>
                    {
                        // Checked before each move, so both hold while the tower is below 200.
                        Assert.Equal(733f, bg.Sun.rectTransform.anchoredPosition.y, 1);
                        Assert.Equal(0f, bg.BackgroundAfter.color.a, 3);
                    });
                    play.Run("wait 1.5");
                    // 1.5 seconds after the tower reaches 200, the sun is at 200, both
                    // after-images are opaque and the menu button is white.
                    Assert.Equal(200f, bg.Sun.rectTransform.anchoredPosition.y, 1);
                    Assert.Equal(1f, bg.BackgroundAfter.color.a, 3);
                    Assert.Equal(1f, bg.FarMountainsAfter.color.a, 3);
                    Assert.Equal(Color.white, Play.Find<SkinManager>().MenuButton.color);
                    break;
                case Skins.Quavolia:
                    play.Run("wait 2");
                    // Two seconds in, only the first group of lights shows.
                    Assert.Contains(bg.Blinking1, b => b.GetComponent<Image>().color.a > 0f);
                    Assert.DoesNotContain(bg.Blinking2, b => b.GetComponent<Image>().color.a > 0f);
                    bg.StopBlink();   // a stopped blink lets the light blink again
                    Assert.DoesNotContain(bg.Blinking1, b => b.blinking);
                    // Played up to a tower of 80, which the checks after the game rely on.
                    PlayTo(play, 80, () => { });
                    break;
                case Skins.Obveren:
                    Assert.Equal(Vector3.one, bg.Puddle.transform.localScale);
                    Assert.Equal(0.8f, bg.Clouds[0].transform.localScale.x, 3);
                    // A second in, the first three ripples have grown past 1.23 while the fourth
                    // is at 2.8.
                    play.Run("wait 1");
                    Assert.All(bg.Ripples.Take(3), r => Assert.True(r.transform.localScale.x > 1.23f));
                    Assert.Equal(2.8f, bg.Ripples[3].transform.localScale.x, 3);   // the landings' single ripple
                    // After 61 more seconds the jumper has jumped and each ball has rolled exactly
                    // once.
                    play.Run("wait 61");
                    Assert.Contains("Jump", bg.JumperAnim.Triggers);
                    Assert.Equal(new[] { "Roll" }, bg.RollingBallAnim.Triggers);
                    Assert.Equal(new[] { "Roll" }, bg.RollingBallAnim2.Triggers);
                    break;
                case Skins.Telvarel:
                    // Sent straight to the driver and read at once, with no wait, while the layers
                    // are displaced; four seconds later every layer is back at 0.
                    play.Driver.Command("drag 900 700 900 1100");
                    Assert.All(bg.ParallaxLayers, l => Assert.NotEqual(0f, l.position.y));
                    play.Run("wait 4");
                    Assert.All(bg.ParallaxLayers, l => Assert.Equal(0f, l.position.y, 3));
                    break;
                case Skins.Rebeka:
                    play.Run("wait 1");
                    // One second in, the first small script has been shown exactly once.
                    Assert.Equal(new[] { "Show" }, bg.SmallScripts[0].Triggers);
                    break;
            }
            // Drop until the game is over, watching for what happens on the way.
            for (int d = 0; d < 40 && game.GameState == GameManager.GameStates.Gameplay; d++)
            {
                // Up to 40 drops until the game is over, each followed by sixteen quarter-second
                // samples, four seconds in all.
                play.Run("tap 540 1500\ntap 540 1500");
                for (int k = 0; k < 16; k++)
                {
                    play.Run("wait 0.25");
                    // warned: nine tiles with exactly three lights blinking across both groups.
                    warned |= game.GameTiles.Count == 9 && bg.Blinking1.Concat(bg.Blinking2).Count(b => b.blinking) == 3;
                    pillarMoved |= bg.Pillar.transform.position != pillar;
                    // largeShown: the large script has its Show trigger while the tower holds five
                    // tiles.
                    largeShown |= bg.LargeScript.Triggers.Contains("Show") && game.GameTiles.Count == 5;
                }
            }
            // Forty drops must end the game.
            Assert.Equal(GameManager.GameStates.GameOver, game.GameState);
            if (skin == Skins.Quavolia)   // the tower passed 80, the second mask value, not 160
            {
                Assert.True(bg.QuavoliaLayer2[0].gameObject.activeSelf && bg.QuavoliaLayer3[0].gameObject.activeSelf);
                Assert.Equal(bg.BackgroundQuavoliaGroup.transform, bg.QuavoliaLayer3[1].parent);
                Assert.Equal(0.5f, bg.QuavoliaMasks[0].fillAmount, 2);
                Assert.False(bg.QuavoliaLayer4[0].gameObject.activeSelf);
            }
            bool eyesHidden = false, dogHidden = false, cloudsHidden = false;
            // Up to 25 seconds, in quarter seconds, until the main menu returns.
            for (int k = 0; k < 100 && game.GameState != GameManager.GameStates.MainMenu; k++)
            {
                play.Run("wait 0.25");
                // Karasawa's eyes are hidden while the dog has GameOver; its body goes below
                // -1580; the clouds go above 1499.
                eyesHidden |= !bg.LeftEye.gameObject.activeSelf && bg.Dog.Triggers.Contains("GameOver");
                dogHidden |= bg.DogBody.rectTransform.anchoredPosition.y < -1580f;
                cloudsHidden |= bg.blueSkyClouds.anchoredPosition.y > 1499f;
            }
            switch (skin)
            {
                case Skins.Karasawa:
                    Assert.True(eyesHidden);
                    Assert.True(dogHidden);
                    break;
                case Skins.BlueSky:
                    Assert.True(cloudsHidden);
                    break;
                case Skins.Quavolia:
                    Assert.True(warned);
                    break;
                case Skins.Obveren:
                    Assert.True(pillarMoved);
                    Assert.Equal(0.75f, bg.Clouds[0].transform.localScale.x, 3);
                    Assert.Equal(Vector3.zero, bg.Puddle.transform.localScale);
                    break;
                case Skins.Rebeka:
                    Assert.True(largeShown);
                    Assert.Contains("FadeOut", bg.LargeScript.Triggers);
                    break;
            }
            play.Run("wait 10");   // back in the menu
            switch (skin)
            {
                case Skins.Karasawa:
                    // In the menu Karasawa's eyes show again, the dog's last trigger is MainMenu
                    // and its body is back at -185.
                    Assert.True(bg.LeftEye.gameObject.activeSelf);
                    Assert.Equal("MainMenu", bg.Dog.Triggers.Last());
                    Assert.Equal(-185f, bg.DogBody.rectTransform.anchoredPosition.y, 1);
                    break;
                case Skins.BlueSky:
                    Assert.Equal(0f, bg.blueSkyClouds.anchoredPosition.y, 1);
                    break;
                case Skins.Quavolia:
                    // Both extra Quavolia layers are hidden again.
                    Assert.False(bg.QuavoliaLayer2[0].gameObject.activeSelf || bg.QuavoliaLayer3[0].gameObject.activeSelf);
                    break;
                case Skins.Animal:
                    // Animal's parts return to their menu state: the character at 68, the sun at
                    // 733, the far after-image hidden and the menu button no longer white.
                    Assert.Equal(68f, bg.MountainCharacter.anchoredPosition.y, 1);
                    Assert.Equal(733f, bg.Sun.rectTransform.anchoredPosition.y, 1);
                    Assert.Equal(0f, bg.FarMountainsAfter.color.a, 3);
                    Assert.NotEqual(Color.white, Play.Find<SkinManager>().MenuButton.color);
                    break;
            }
            // No errors were logged.
            Assert.Equal("", play.Errors.ToString());
        }
    }

    [Fact]
    public void V2_CameraZoomsByTileCountAndRewindTurnsTheEffectsOnAndOff()
    {
        using (Play play = AtSkin(Skins.Karasawa))
        {
            play.Run("click PlayButton\nwait 8");
            Assert.Equal(CameraManager.Zooms.Out, Play.Find<CameraManager>().Zoom);   // two tiles, but always out
            Assert.Equal(6.38f, Camera.main.orthographicSize, 2);
        }
        using (Play play = AtSkin(Skins.Contrast))
        {
            play.Run("click PlayButton\nwait 8");
            CameraManager camera = Play.Find<CameraManager>();
            GameManager game = Play.Game;
            // Contrast with two tiles starts zoomed in: size 5 at y = 0 after a drop.
            Assert.Equal(CameraManager.Zooms.In, camera.Zoom);
            play.Run(Drop + "\nwait 4");
            Assert.Equal(5f, Camera.main.orthographicSize, 2);
            Assert.Equal(0f, camera.transform.position.y, 2);
            while (game.GameTiles.Count < 6) play.Run(Drop);
            play.Run("wait 6");
            // Six tiles turn the zoom out, to size 6.38 raised to y = 1.3; six seconds let the
            // zoom finish.
            Assert.Equal(CameraManager.Zooms.Out, camera.Zoom);
            Assert.Equal(6.38f, Camera.main.orthographicSize, 2);
            Assert.Equal(1.3f, camera.transform.position.y, 2);

            Grayscale gray = camera.GetComponent<Grayscale>();
            NoiseAndScratches noise = camera.GetComponent<NoiseAndScratches>();
            MotionBlur blur = camera.GetComponent<MotionBlur>();
            // Runs an undo or a rewind and checks the effects: up to five seconds for grayscale,
            // noise already on by then, a blur above 0.5 after 0.3 s, and five seconds later every
            // effect off with blur and vignette at 0.
            Action<string> effectsOnThenOff = command =>
            {
                play.Run(command);
                for (int k = 0; k < 50 && !gray.enabled; k++) play.Run("wait 0.1");
                Assert.True(noise.enabled);
                play.Run("wait 0.3");
                Assert.True(gray.enabled && blur.blurAmount > 0.5f);
                play.Run("wait 5");
                Assert.False(gray.enabled || noise.enabled);
                Assert.Equal(0f, blur.blurAmount, 3);
                Assert.Equal(0f, camera.GetComponent<VignetteAndChromaticAberration>().intensity, 3);
            };
            int count = game.GameTiles.Count;
            play.Run(Drop);
            effectsOnThenOff("click UndoButton");
            // The undo took back the drop.
            Assert.Equal(count, game.GameTiles.Count);
            // Drops until the game is over, at most 30, so the rewind starts from a lost game.
            for (int d = 0; d < 30 && game.GameState == GameManager.GameStates.Gameplay; d++) play.Run(Drop);
            play.Run("wait 1");
            effectsOnThenOff("click RewindButton");
            // The rewind puts the game back in play with the zoom matching the tile count: in for
            // five or fewer, out above that.
            Assert.Equal(GameManager.GameStates.Gameplay, game.GameState);
            Assert.Equal(game.GameTiles.Count <= 5 ? CameraManager.Zooms.In : CameraManager.Zooms.Out, camera.Zoom);
        }
    }

    [Fact]
    public void V3_MergesAndSoftRipplesSpawnRipplesUnderTheTower()
    {
        // Contrast checks merge ripples; Sepia and Wireframe check the soft ripples that come
        // without a move.
        foreach (Skins skin in new[] { Skins.Contrast, Skins.Sepia, Skins.Wireframe })
        {
            using (Play play = AtSkin(skin))
            {
                play.Run("click PlayButton\nwait 5");
                GameObject tower = GameObject.Find("Tower");
                Color colour = Play.Find<SkinManager>().CurrentSkinData.RippleColor;
                // Ripples are found by name under the Tower object, so destroyed ones drop out of
                // the list.
                Func<Graphic[]> ripples = () => tower.GetComponentsInChildren<Graphic>().Where(g => g.name == "Ripple").ToArray();
                if (skin == Skins.Contrast)
                {
                    int merges = 0;
                    // Up to six drops until one spawns a ripple; before the first, three more
                    // seconds pass.
                    for (int d = 0; d < 6 && merges == 0; d++)
                    {
                        int count = Play.Game.GameTiles.Count;
                        if (d == 0) play.Run("wait 3");
                        play.Run("tap 540 1500\ntap 540 1500");
                        // Up to three seconds for a ripple after the drop; a drop with none is
                        // skipped.
                        for (int k = 0; k < 30 && ripples().Length == 0; k++) play.Run("wait 0.1");
                        if (ripples().Length == 0) continue;
                        merges++;
                        Graphic ripple = ripples()[0];
                        // The ripple's red channel matches the skin's ripple colour.
                        Assert.Equal(colour.r, ripple.color.r, 3);
                        play.Run("wait 0.5");
                        // Half a second on, it has grown to 1.5-2.5 and faded to 0.3-0.7 alpha.
                        // 0.6 s later it is destroyed, which Unity's == null reports.
                        Assert.InRange(ripple.transform.localScale.x, 1.5f, 2.5f);
                        Assert.InRange(ripple.color.a, 0.3f, 0.7f);
                        play.Run("wait 0.6");
                        Assert.True(ripple == null);
                        play.Run("wait 3");
                        Assert.True(Play.Game.GameTiles.Count <= count);
                    }
                    // The loop stops at the first merge, so exactly one must have been seen.
                    Assert.Equal(1, merges);
                }
                else
                {
                    // No move: five seconds into play a soft ripple rises from a tile, then leaves.
                    float t = 0f;
                    // t counts the wait, in 0.1 s steps up to three seconds, until a ripple
                    // appears.
                    for (; t < 3f && ripples().Length == 0; t += 0.1f) play.Run("wait 0.1");
                    Assert.InRange(t, 0.5f, 2.5f);
                    Graphic[] soft = ripples();
                    // Either one ripple or three.
                    Assert.Contains(soft.Length, new[] { 1, 3 });
                    // Colour is compared without alpha.
                    Assert.All(soft, r => Assert.Equal(colour, new Color(r.color.r, r.color.g, r.color.b)));
                    play.Run("wait 3.5");
                    // All of them are destroyed 3.5 seconds later.
                    Assert.All(soft, r => Assert.True(r == null));
                }
            }
        }
    }

    [Fact]
    public void V3_NoSoftRippleWhileTheTowerIsEmpty()
    {
        using (Play play = AtSkin(Skins.Sepia))
        {
            // The ripple timer has run out as the game starts, before the first tile lands.
            typeof(BackgroundManager).GetField("softRippleTime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(Background, 100f);
            // With the timer forced past its limit, a soft ripple is due before any tile is there
            // to rise from.
            play.Run("click PlayButton");
            // Up to ten seconds for play to begin.
            for (int i = 0; i < 100 && Play.Game.GameState != GameManager.GameStates.Gameplay; i++) play.Run("wait 0.1");
            play.Run("wait 0.1");
            // Just after play begins the tower is still empty.
            Assert.Empty(Play.Game.GameTiles);
            play.Run("wait 5");
            Assert.NotEmpty(Play.Game.GameTiles);
            // An empty tower with the ripple due must log no error.
            Assert.Equal("", play.Errors.ToString());
        }
    }

    [Fact]
    public void V4_SoundsPlayOnTheirEventsWhenSoundIsOn()
    {
        using (Play play = AtSkin(Skins.Contrast))
        {
            int from = 0;
            // Counts log lines after position from that start with the clip name and a space, so a
            // name does not also count longer names that begin with it.
            Func<string, int> played = clip => play.Log.ToString().Substring(from).Split('\n').Count(l => l.StartsWith("Audio: PlayOneShot " + clip + " "));
            // The music starts on the GameController at launch.
            Assert.Contains("Audio: Play Background on GameController", play.Log.ToString());
            Assert.True(played("PlayButton") > 0);
            // One of each event: start, landings, a group of the two tiles, a touch on it, an edge swipe, an undo, merges.
            string play1 = "click PlayButton\nwait 8\ndrag 540 140 565 254 150 254\nwait 2\ntap 540 140\nwait 1\ndrag 300 1000 900 1000\nwait 2\n" + Drop + "\nclick UndoButton\nwait 4";
            play.Run(play1);
            // Each of these clips plays exactly once in the run; the undo's clip is Rewind.
            foreach (string clip in new[] { "GameStart", "GroupStart", "GroupSelection", "GroupCreated", "GroupExists", "EdgeSwipe", "Rewind" })
                Assert.True(played(clip) == 1, clip);
            // At least three landings in the run.
            Assert.True(played("TileLanded") >= 3);
            // Up to eight more drops for a merge.
            for (int d = 0; d < 8 && played("Merge") == 0; d++) play.Run(Drop);
            Assert.True(played("Merge") > 0);

            // Sound off: the music stops and the same events play nothing.
            play.Run("click MenuButton\nwait 1\nclick Sound\nclick CloseButton\nwait 1\nclick Quit");
            // Turning sound off stops the music.
            Assert.Contains("Audio: Stop Background on GameController", play.Log.ToString());
            // From here, counting and searching see only what the sound-off game logs.
            from = play.Log.ToString().Length;
            play.Run("wait 10\nclick PlayButton\nwait 8\ndrag 540 140 565 254 150 254\nwait 2\ndrag 300 1000 900 1000\nwait 2\n" + Drop + "\n" + Drop + "\nclick UndoButton\nwait 4");
            Assert.DoesNotContain("Audio:", play.Log.ToString().Substring(from));
            Assert.True(Play.Game.GroupExist && Play.Game.GameTiles.Count >= 2);   // the gestures did take place
            // The whole log, from launch on, holds no error line.
            Assert.DoesNotContain("error:", play.Log.ToString());
        }
    }

    [Fact]
    public void V5_SkinViewerShowsEachSkinsTilesAndWraps()
    {
        using (Play play = new Play())
        {
            // Scene 1 holds the skin viewer, loaded directly.
            play.Run("scene 1\nwait 1");
            GameObject holder = GameObject.Find("TileHolder");
            string[] titles = { "Contrast", "Sepia", "Rebeka", "Kueh", "Wireframe", "Karasawa", "Quavolia", "Animal", "Telvarel", "Obveren" };
            int index = 0;
            // Forward one, back twice past the first skin to the last, then eleven forward,
            // wrapping past the end. index adds 10 before the modulo, so -1 from 0 gives 9.
            foreach (int step in new[] { 0, 1, -1, -1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 })
            {
                if (step != 0) play.Run((step > 0 ? "click Next" : "click Previous") + "\nwait 0.5");
                index = (index + step + 10) % 10;
                SkinViewer viewer = Play.Find<SkinViewer>();
                Assert.Equal(titles[index], Play.Text("SkinName"));
                GameTile[] tiles = holder.GetComponentsInChildren<GameTile>();
                // Each skin shows 24 tiles, each named with the skin's title and a space first,
                // and exactly one Background canvas.
                Assert.Equal(24, tiles.Length);
                Assert.All(tiles, t => Assert.StartsWith(titles[index] + " ", t.name));
                Assert.Single(holder.GetComponentsInChildren<Canvas>(), c => c.CompareTag("Background"));
                // Rows: square, rectangle, circle, triangle at levels 1-4; then one of each with its selection, then its group.
                Shapes[] shapes = { Shapes.Square, Shapes.Rectangle, Shapes.Circle, Shapes.Triangle };
                for (int i = 0; i < 24; i++)
                {
                    int row = i / 4, col = i % 4;
                    // Each slot of the viewer's six-by-four grid holds exactly one tile, matched
                    // by position to within 0.01.
                    GameTile tile = tiles.Single(t => (t.transform.position - viewer.Positions[row][col].position).magnitude < 0.01f);
                    // Rows 0-3 set the shape by row; rows 4 and 5 set it by column.
                    Assert.Equal(shapes[row < 4 ? row : col], tile.Shape);
                    string shown = row < 4 ? "Level" + (col + 1) : row == 4 ? "Level1Selection" : "Level1Group";
                    // Each tile has a single child, tagged with what it shows. Row 2, column 3 is
                    // a Circle showing Level4.
                    Assert.Equal(new[] { shown }, tile.GetComponentsInChildren<Transform>().Where(c => c != tile.transform).Select(c => c.tag).ToArray());
                }
            }
        }
    }

    [Fact]
    public void V6_SmallComponents()
    {
        using (Play play = new Play())
        {
            play.Run("wait 8\nclick MenuButton\nwait 1");
            // Clicking the menu button logs CLICK.
            Assert.Contains("CLICK\n", play.Log.ToString());

            TouchPulse touch = Play.Find<TouchPulse>();
            touch.Touch(new Vector2(100f, 200f));
            play.Run("wait 0.5");
            Transform pulse = touch.transform.GetChild(0);
            // Half a second after the touch the pulse sits at the touched point, grown to 0.85 and
            // fully faded.
            Assert.Equal(new Vector3(100f, 200f, 0f), pulse.position);
            Assert.Equal(0.85f, pulse.localScale.x, 3);
            Assert.Equal(0f, pulse.GetComponent<Image>().color.a, 3);
            touch.Touch(new Vector2(300f, 400f));   // the first is still busy: a second pulse
            play.Run("wait 1");
            touch.Touch(new Vector2(500f, 600f));   // both idle: the first is reused
            play.Run("wait 0.1");
            // Still two pulses: the first has moved to the third touch and is just starting to
            // fade, at 0.7-0.75 alpha.
            Assert.Equal(2, touch.transform.childCount);
            Assert.Equal(new Vector3(500f, 600f, 0f), pulse.position);
            Assert.InRange(pulse.GetComponent<Image>().color.a, 0.7f, 0.75f);

            SkinHolderPulse holder = Play.Find<SkinHolderPulse>();
            // The coroutine is started by hand; 0.6 s later the pulse shows at scale 3, fully
            // faded.
            holder.StartCoroutine(holder.PulseHolder());
            play.Run("wait 0.6");
            Assert.True(holder.Pulse.gameObject.activeSelf);
            Assert.Equal(3f, holder.Pulse.transform.localScale.x, 3);
            Assert.Equal(0f, holder.Pulse.color.a, 3);

            // Closes the menu, starts a game and drops one tile so the tower has tiles to animate.
            play.Run("click CloseButton\nwait 1\nclick PlayButton\nwait 6\ntap 540 1500\ntap 540 1500\nwait 4");
            TileAnimations tile = Play.Game.GameTiles[0].GetComponentInChildren<TileAnimations>();
            tile.Bouncing();
            tile.Warning();
            // The animator's last two triggers are the two just called, in order.
            Assert.Equal(new[] { "Bouncing", "Warning" }, tile.GetComponent<Animator>().Triggers.Skip(tile.GetComponent<Animator>().Triggers.Count - 2));
        }
    }
}
