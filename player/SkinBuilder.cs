/*
 * Builds the skin assets a scene needs in code rather than loading them. MakeSkins turns each
 * Table row into a SkinData with four tile prefabs and a background prefab. Fill and
 * BuildSkinViewerScene each call it, so each call makes a fresh set of prefabs. Fill hands the
 * eleven entries to the SkinManager in Table order. Where the same object also carries
 * GameManager, MainMenuManager or InputManager, Fill gives them number sets, unlock totals and a
 * first background. BuildSkinViewerScene instead builds a camera, canvas, spot grid and buttons,
 * and loads ten skins in the viewer's own order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds what the scene gives the skins: the eleven SkinData entries with their tile prefabs and
/// backgrounds, the number sets, the skin unlock totals, and scene 1 (the skin viewer).
/// </summary>
public static class SkinBuilder
{
    // One row per skin in the enum's order: main colour, gold price, score to unlock, author.
    // Cost and Score both 0 means owned from the start.
    static readonly (Skins skin, int rgb, float cost, float score, string author)[] Table =
    {
        (Skins.Contrast, 0x1A1A1A, 0, 0, "Ada Moreno"),
        (Skins.Kueh, 0xD94F7A, 0, 1500, "Lim Hui Min"),
        (Skins.Sepia, 0x704214, 0, 400, "Oren Falk"),
        (Skins.Wireframe, 0x19C37D, 0, 800, "Ida Brandt"),
        (Skins.Rebeka, 0x8E44AD, 0, 2500, "Noor Haddad"),
        (Skins.Animal, 0xF4A259, 100, 0, "Tomas Ek"),
        (Skins.Karasawa, 0x3D5A80, 150, 0, "Yui Mori"),
        (Skins.Quavolia, 0x00B4D8, 200, 0, "Quinn Avery"),
        (Skins.Obveren, 0x2A9D8F, 250, 0, "Olga Varga"),
        (Skins.Telvarel, 0xE63946, 300, 0, "Teo Laurel"),
        (Skins.BlueSky, 0x1E90FF, 0, 0, "Bea Sola"),
    };

    /// <summary>
    /// Shape index s in MakeSkins maps through this order, so tiles[2] is the triangle and tiles[3]
    /// the circle, matching the prefab fields set there and the level lists in NumberSet.
    /// </summary>
    static readonly Shapes[] TileShapes = { Shapes.Square, Shapes.Rectangle, Shapes.Triangle, Shapes.Circle };

    /// <summary>Fills the skins and their scene values; root is not needed (the managers share skins' object).</summary>
    public static void Fill(SkinManager skins, GameObject root)
    {
        // Indexes 0 to 10 follow Table's rows, so the assignments below hold only while Table
        // keeps its eleven rows in this order.
        SkinData[] all = MakeSkins();
        skins.ContrastSkinData = all[0];
        skins.KuehSkinData = all[1];
        skins.SepiaSkinData = all[2];
        skins.WireframeSkinData = all[3];
        skins.RebekaSkinData = all[4];
        skins.AnimalSkinData = all[5];
        skins.KarasawaSkinData = all[6];
        skins.QuavoliaSkinData = all[7];
        skins.ObverenSkinData = all[8];
        skins.TelvarelSkinData = all[9];
        skins.BlueSkySkinData = all[10];
        // SkinOrder copies each entry's SkinName in Table order, so it follows the enum only as
        // long as Table does.
        skins.SkinOrder = new Skins[all.Length];
        for (int i = 0; i < all.Length; i++) skins.SkinOrder[i] = all[i].SkinName;

        // Each manager is looked up on the skins object and is skipped when GetComponent gives
        // null.
        GameManager game = skins.GetComponent<GameManager>();
        if (game != null)
        {
            // Only the first four numbers get shape levels in NumberSet, so 10 here and 9 in the
            // odd set are listed and unlocked but have no shape of their own.
            game.StandardSet = NumberSet(new[] { 2, 4, 6, 8, 10 }, new[] { 0, 0, 16, 40, 80 });
            game.OddSet = NumberSet(new[] { 1, 3, 5, 7, 9 }, new[] { 0, 0, 12, 30, 60 });
            // A scene's serialized set is never null; the menu tower levels its tiles by it before a game.
            game.CurrentSet = game.StandardSet;
        }
        MainMenuManager menu = skins.GetComponent<MainMenuManager>();
        if (menu != null) menu.SkinUnlockValues = new List<float> { 100, 200, 400 };

        // The scene's first background, which SetNewSkin replaces with the skin the menu opens on.
        GameObject background = Object.Instantiate(all[0].BackgroundPrefab, Vector3.zero, Quaternion.identity);
        background.name = "Background";
        BackgroundManager manager = background.GetComponent<BackgroundManager>();
        manager.gameManager = game;
        // Ripple is taken from the same object and stays null if that object has none.
        manager.rippleManager = skins.GetComponent<Ripple>();
        // The scene's input manager points at the scene's background until a game starts.
        InputManager input = skins.GetComponent<InputManager>();
        if (input != null) input.backgroundManager = manager;
    }

    public static void BuildSkinViewerScene()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        // Put back at z -10 so the scene at z 0 lies in front of it; with orthographic size 5 the
        // view is 10 units tall.
        camera.transform.position = new Vector3(0f, 0f, -10f);
        Camera main = camera.AddComponent<Camera>();
        main.orthographic = true;
        main.orthographicSize = 5f;
        // A second orthographic camera, left at its defaults.
        new GameObject("Background Camera").AddComponent<Camera>().orthographic = true;

        Transform canvas = Ui("Canvas", null).transform;
        canvas.gameObject.AddComponent<Canvas>();
        GameObject holder = new GameObject("TileHolder");
        // Halves everything placed under the holder.
        holder.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

        SkinViewer viewer = new GameObject("SkinViewer").AddComponent<SkinViewer>();
        viewer.TileHolder = holder;
        viewer.SkinName = Ui("SkinName", canvas).AddComponent<Text>();
        ((RectTransform)viewer.SkinName.transform).anchoredPosition = new Vector2(0f, 850f);

        // Six rows of four spots: the four shapes at levels 1 to 4, then selection and group rows.
        List<Transform>[] rows = { viewer.SquareTilePositions, viewer.RectangleTilePositions, viewer.CircleTilePositions,
            viewer.TriangleTilePositions, viewer.SelectionTilePositions, viewer.GroupTilePositions };
        // Worked spots: x = -2.1 + 1.4j gives -2.1, -0.7, 0.7 and 2.1; y = 3.5 - 1.5r runs from
        // 3.5 for r = 0 down to -4.0 for r = 5. Spots are unparented, so these are world
        // positions.
        for (int r = 0; r < rows.Length; r++)
        {
            for (int j = 0; j < 4; j++)
            {
                Transform spot = new GameObject("Position" + r + "_" + j).transform;
                spot.position = new Vector3(-2.1f + 1.4f * j, 3.5f - 1.5f * r, 0f);
                rows[r].Add(spot);
            }
        }

        // The viewer's own order; each list holds square, rectangle, circle, triangle.
        SkinData[] all = MakeSkins();
        // BlueSky is left out, so the viewer cycles ten skins, not eleven.
        Skins[] order = { Skins.Contrast, Skins.Sepia, Skins.Rebeka, Skins.Kueh, Skins.Wireframe,
            Skins.Karasawa, Skins.Quavolia, Skins.Animal, Skins.Telvarel, Skins.Obveren };
        List<GameObject>[] lists = { viewer.ContrastTiles, viewer.SepiaTiles, viewer.RebekaTiles, viewer.KuehTiles,
            viewer.WireframeTiles, viewer.KarasawaTiles, viewer.QuavoliaTiles, viewer.AnimalTiles,
            viewer.TelvarelTiles, viewer.ObverenTiles };
        for (int i = 0; i < order.Length; i++)
        {
            // The index is the skin's enum value minus one, so this picks the matching Table row
            // only if the enum numbers its members from one in Table's order.
            SkinData data = all[(int)order[i] - 1];
            // Prefabs are read by field, so the triangle-before-circle order in MakeSkins does not
            // affect this list.
            lists[i].AddRange(new[] { data.SquarePrefab, data.RectanglePrefab, data.CirclePrefab, data.TrianglePrefab });
            // Titles and Backgrounds grow in step with the tile lists, so index i names the same
            // skin in all three.
            viewer.Titles.Add(data.Title);
            viewer.Backgrounds.Add(data.BackgroundPrefab);
        }

        // Next and Previous sit at x 400 and -400 on the row y -850, facing the title at y 850,
        // and step the viewer by +1 and -1.
        ViewerButton(canvas, "Next", 400f).onClick.AddListener(() => viewer.NextSkin(1));
        ViewerButton(canvas, "Previous", -400f).onClick.AddListener(() => viewer.NextSkin(-1));
    }

    /// <summary>
    /// Adds an Image, a child Text with the name in capitals (for example "NEXT"), then the Button,
    /// which is returned for its listener.
    /// </summary>
    static Button ViewerButton(Transform canvas, string name, float x)
    {
        GameObject go = Ui(name, canvas);
        ((RectTransform)go.transform).anchoredPosition = new Vector2(x, -850f);
        go.AddComponent<Image>();
        Text label = Ui("Label", go.transform).AddComponent<Text>();
        label.text = name.ToUpper();
        return go.AddComponent<Button>();
    }

    static SkinData[] MakeSkins()
    {
        SkinData[] all = new SkinData[Table.Length];
        for (int i = 0; i < Table.Length; i++)
        {
            var row = Table[i];
            // Each byte of the 24-bit colour becomes a 0 to 1 channel; Kueh's 0xD94F7A gives r =
            // 217/255 ≈ 0.851, g = 79/255 ≈ 0.310, b = 122/255 ≈ 0.478.
            Color main = new Color(((row.rgb >> 16) & 255) / 255f, ((row.rgb >> 8) & 255) / 255f, (row.rgb & 255) / 255f);
            // Only BlueSky gets a spaced title; the rest use the enum name, which also names the
            // tile prefabs and the font.
            string title = row.skin == Skins.BlueSky ? "Blue Sky" : row.skin.ToString();
            // Every colour comes from the one main colour; the shadow is it at alpha 0.3 and
            // unlocked dots at 0.5. Only BlueSky uses the odd number set, only Karasawa aligns its
            // tower at 1 with group values at 48. Social is lower-cased, as in "@bluesky.art".
            SkinData data = new SkinData
            {
                Owned = row.cost == 0 && row.score == 0,
                Cost = row.cost,
                Score = row.score,
                NumberSet = row.skin == Skins.BlueSky ? NumberSets.OddSet : NumberSets.Standard,
                SkinName = row.skin,
                Title = title,
                Author = row.author,
                Social = "@" + row.skin.ToString().ToLower() + ".art",
                TitleColor = main,
                UIMainColor = main,
                RippleColor = main,
                ShadowTileColor = new Color(main.r, main.g, main.b, 0.3f),
                DotColorUnlocked = new Color(main.r, main.g, main.b, 0.5f),
                MaskHideDistance = 1f,
                GroupValueMaskHideDistance = 1.2f,
                DigitStepPosition = 0.15f,
                TowerXAlignment = row.skin == Skins.Karasawa ? 1f : 0f,
                SkinFont = new Font { name = title + " Font" },
                GroupValueSize = row.skin == Skins.Karasawa ? 48f : 60f,
            };
            GameObject[] tiles = new GameObject[4];
            // Four new tile prefabs per skin, so one MakeSkins call builds 44 tiles and 11
            // backgrounds.
            for (int s = 0; s < 4; s++) tiles[s] = Tile(title, TileShapes[s]);
            data.SquarePrefab = tiles[0];
            data.RectanglePrefab = tiles[1];
            data.TrianglePrefab = tiles[2];
            data.CirclePrefab = tiles[3];
            data.BackgroundPrefab = Background(row.skin);
            all[i] = data;
        }
        return all;
    }

    /// <summary>
    /// Numbers[i] unlocks at unlocks[i]. Shape i's levels start at Numbers[i] and rise eightfold,
    /// so the first four numbers spawn as square, rectangle, triangle and circle.
    /// </summary>
    static NumberSetDefinition NumberSet(int[] numbers, int[] unlocks)
    {
        // Numbers and UnlockValues are copied into new lists, so later changes to the arrays do
        // not reach the set.
        NumberSetDefinition set = new NumberSetDefinition { Numbers = new List<int>(numbers), UnlockValues = new List<int>(unlocks) };
        List<int>[] levels = { set.SquareLevels, set.RectangleLevels, set.TriangleLevels, set.CircleLevels };
        for (int s = 0; s < 4; s++)
            for (int k = 0; k < 4; k++) levels[s].Add(numbers[s] << (3 * k));
        return set;
    }

    static GameObject Tile(string skin, Shapes shape)
    {
        GameObject go = new GameObject(skin + " " + shape);
        go.tag = "GameTile";
        // Rectangles get a 1.375-wide collider and the other shapes 2; the 1.25 height matches
        // TileHeight below.
        go.AddComponent<BoxCollider>().size = new Vector3(shape == Shapes.Rectangle ? 1.375f : 2f, 1.25f, 2f);
        go.AddComponent<Rigidbody>();
        GameTile tile = go.AddComponent<GameTile>();
        tile.Shape = shape;
        tile.TileHeight = 1.25f;
        tile.TileCount = 1f;

        // Only Level1 starts active; each level child carries its own Animator and TileAnimations.
        // Because TilePart tags by name, "Level1" to "Level4" are also the tags.
        for (int l = 1; l <= 4; l++) TilePart("Level" + l, go, l == 1).AddComponent<Animator>().gameObject.AddComponent<TileAnimations>();
        // The four selection parts start hidden and are tagged with their names, such as
        // "Level2Selection".
        for (int l = 1; l <= 4; l++) TilePart("Level" + l + "Selection", go, false);
        // Stays active (grouping looks it up among active children) but shows nothing until grouped.
        TilePart("Level1Group", go, true).GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
        // These two get "Untagged" instead of their names and start hidden.
        tile.Highlight = TilePart("Highlight", go, false, "Untagged");
        tile.Group = TilePart("Group", go, false, "Untagged");

        // The mask and its centred, size-40 value text hang under the tile, so they move with it.
        GameObject mask = Ui("Mask", go.transform);
        tile.Mask = mask.AddComponent<Image>();
        tile.ValueText = Ui("Value", mask.transform).AddComponent<Text>();
        tile.ValueText.alignment = TextAnchor.MiddleCenter;
        tile.ValueText.fontSize = 40;

        // Made a prefab only after every child and component is in place.
        Engine.MakePrefab(go);
        return go;
    }

    static GameObject TilePart(string name, GameObject tile, bool active, string tag = null)
    {
        GameObject go = new GameObject(name);
        // With no tag given, the object's own name becomes its tag.
        go.tag = tag ?? name;
        // SetParent with false keeps the new part at zero local position under the tile.
        go.transform.SetParent(tile.transform, false);
        go.AddComponent<SpriteRenderer>();
        go.SetActive(active);
        return go;
    }

    static GameObject Background(Skins skin)
    {
        GameObject root = Ui(skin + " Background", null);
        root.tag = "Background";
        root.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        BackgroundManager bm = root.AddComponent<BackgroundManager>();
        // The BackgroundSkins value is parsed from the Skins name. Every skin other than Contrast
        // therefore needs a member of the same name, or Enum.Parse throws ArgumentException.
        bm.BackgroundSkin = skin == Skins.Contrast ? BackgroundManager.BackgroundSkins.None
            : (BackgroundManager.BackgroundSkins)System.Enum.Parse(typeof(BackgroundManager.BackgroundSkins), skin.ToString());
        Transform t = root.transform;

        switch (skin)
        {
            case Skins.Karasawa:
                // The eyes, dog and table start where ShowDog(true) puts them.
                bm.LeftEye = Rect("LeftEye", t, -40f, -66f);
                bm.RightEye = Rect("RightEye", t, 40f, -47f);
                bm.ThoughtBubble = Part<Animator>("ThoughtBubble", t);
                bm.Dog = Part<Animator>("Dog", t);
                bm.DogBody = Picture("DogBody", t, 0f, -185f, 1f);
                bm.Table = Picture("Table", t, 0f, -4f, 1f);
                break;
            case Skins.Animal:
                // The sun starts visible at y 733; the two "After" images start at alpha 0.
                bm.Sun = Picture("Sun", t, 0f, 733f, 1f);
                bm.BackgroundAfter = Picture("BackgroundAfter", t, 0f, 0f, 0f);
                bm.FarMountainsAfter = Picture("FarMountainsAfter", t, 0f, 0f, 0f);
                bm.MountainCharacter = Rect("MountainCharacter", t, -380f, 68f);
                break;
            case Skins.Quavolia:
                GameObject group = Ui("QuavoliaGroup", t);
                // The whole group, with its masks and layers, is scaled up by 1.097.
                group.transform.localScale = new Vector3(1.097f, 1.097f, 1.097f);
                bm.BackgroundQuavoliaGroup = group;
                bm.QuavoliaMasks = new List<Image> { Picture("LeftMask", group.transform, 0f, 0f, 1f), Picture("RightMask", group.transform, 0f, 0f, 1f) };
                List<Transform>[] layers = { bm.QuavoliaLayer2, bm.QuavoliaLayer3, bm.QuavoliaLayer4 };
                // Each of layers 2, 3 and 4 gets a Left and a Right child, both inactive, added in
                // that order.
                for (int i = 0; i < layers.Length; i++)
                {
                    foreach (string side in new[] { "Left", "Right" })
                    {
                        GameObject layer = Ui("Layer" + (i + 2) + side, group.transform);
                        layer.SetActive(false);
                        layers[i].Add(layer.transform);
                    }
                }
                // One total per layer, then one no tower reaches, so the lookup past the last layer stays in range.
                bm.QuavoliaMaskValues = new List<float> { 30, 80, 160, 1000000 };
                // Three pairs of transparent blinkers at x -200, 0 and 200, the low row at y 300
                // and the high row at 600.
                for (int i = 0; i < 3; i++)
                {
                    bm.Blinking1.Add(Picture("LowLight" + i, group.transform, -200f + 200f * i, 300f, 0f).gameObject.AddComponent<Background_QuavoliaBlink>());
                    bm.Blinking2.Add(Picture("HighLight" + i, group.transform, -200f + 200f * i, 600f, 0f).gameObject.AddComponent<Background_QuavoliaBlink>());
                }
                break;
            case Skins.Obveren:
                bm.JumperAnim = Part<Animator>("Jumper", t);
                bm.RollingBallAnim = Part<Animator>("RollingBall", t);
                bm.RollingBallAnim2 = Part<Animator>("RollingBall2", t);
                bm.Pillar = Ui("Pillar", t);
                bm.Puddle = Ui("Puddle", t);
                // The puddle starts scaled to nothing and the closed eyes hidden.
                bm.Puddle.transform.localScale = Vector3.zero;
                bm.EyesClosed = Ui("EyesClosed", t);
                bm.EyesClosed.SetActive(false);
                // Three repeating ripples and the last, single one for landings, inside their mask.
                Transform rippleMask = Ui("RippleMask", t).transform;
                for (int i = 0; i < 4; i++)
                {
                    Background_ObverenRipple ripple = Picture("Ripple" + i, rippleMask, 0f, -600f, 0f).gameObject.AddComponent<Background_ObverenRipple>();
                    ripple.SingleRipple = i == 3;
                    bm.Ripples.Add(ripple);
                }
                // Two of each: diamonds at x -300 and 300 with speeds 2 and 3; stars at -200 and
                // 200, the second starting 0.5 later; clouds at three-quarter scale.
                for (int i = 0; i < 2; i++)
                {
                    Background_ObverenDiamond diamond = Picture("Diamond" + i, t, -300f + 600f * i, 400f, 1f).gameObject.AddComponent<Background_ObverenDiamond>();
                    diamond.speed = 2f + i;
                    diamond.distance = 10f;
                    bm.Diamonds.Add((RectTransform)diamond.transform);
                    Background_ObverenStar star = Picture("Star" + i, t, -200f + 400f * i, 800f, 1f).gameObject.AddComponent<Background_ObverenStar>();
                    star.speed = 1.5f;
                    star.startDelay = 0.5f * i;
                    GameObject cloud = Ui("Cloud" + i, t);
                    cloud.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
                    bm.Clouds.Add(cloud);
                }
                break;
            case Skins.Telvarel:
                for (int i = 0; i < 3; i++) bm.ParallaxLayers.Add(Rect("ParallaxLayer" + i, t, 0f, 0f));
                // One cap per parallax layer: 0.3, 0.6 and 0.9.
                bm.ParallaxCapPositions = new List<float> { 0.3f, 0.6f, 0.9f };
                Background_TelvarelBlob blob = Part<Animator>("Blob", t).gameObject.AddComponent<Background_TelvarelBlob>();
                // The blob's timing is bounded between 3 and 8.
                blob.minTime = 3f;
                blob.maxTime = 8f;
                break;
            case Skins.Kueh:
                // BackgroundManager.Start collects the lines from this child by name.
                Transform lines = new GameObject("KuehFlyingLines").transform;
                lines.SetParent(t, false);
                for (int i = 0; i < 7; i++)
                {
                    GameObject line = new GameObject("Line" + i);
                    line.transform.SetParent(lines, false);
                    // All seven lines start at local x -5, and their trails have zero time.
                    line.transform.localPosition = new Vector3(-5f, 0f, 0f);
                    line.AddComponent<TrailRenderer>().time = 0f;
                }
                break;
            case Skins.Rebeka:
                bm.LargeScript = Part<Animator>("LargeScript", t);
                for (int i = 0; i < 4; i++) bm.SmallScripts.Add(Part<Animator>("SmallScript" + i, t));
                break;
            case Skins.BlueSky:
                // The cloud container starts at its shown height, 0; 1500 is where it goes when
                // hidden.
                bm.blueSkyClouds = Rect("Clouds", t, 0f, 0f);
                bm.showCloudsPositionY = 0f;
                bm.hideCloudsPositionY = 1500f;
                for (int i = 0; i < 3; i++)
                {
                    Background_BlueSkyCloud cloud = Picture("Cloud" + i, bm.blueSkyClouds, -300f + 300f * i, 500f, 1f).gameObject.AddComponent<Background_BlueSkyCloud>();
                    // Cloud i starts at x = -300 + 300i and may move 100 either side. Cloud 0
                    // spans -400 to -200, cloud 1 spans -100 to 100 and cloud 2 spans 200 to 400;
                    // all three share y 450 to 550 around their start at 500.
                    cloud.minX = -300f + 300f * i - 100f;
                    cloud.maxX = -300f + 300f * i + 100f;
                    cloud.minY = 450f;
                    cloud.maxY = 550f;
                }
                break;
        }

        Filler.Fill(bm);
        // Made a prefab only after the skin parts and Filler.Fill have run on the manager.
        Engine.MakePrefab(root);
        return root;
    }

    static GameObject Ui(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        // The RectTransform is added before parenting, so a UI parent places the object by its
        // anchors; with no parent it stays at the root.
        go.AddComponent<RectTransform>();
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static T Part<T>(string name, Transform parent) where T : Component => Ui(name, parent).AddComponent<T>();

    static RectTransform Rect(string name, Transform parent, float x, float y)
    {
        RectTransform rect = (RectTransform)Ui(name, parent).transform;
        rect.anchoredPosition = new Vector2(x, y);
        return rect;
    }

    static Image Picture(string name, Transform parent, float x, float y, float alpha)
    {
        Image image = Rect(name, parent, x, y).gameObject.AddComponent<Image>();
        // White tinted only by alpha, so an alpha of 0 starts the picture invisible.
        image.color = new Color(1f, 1f, 1f, alpha);
        return image;
    }
}
