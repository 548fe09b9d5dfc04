/*
 * Lets typed commands stand in for a phone and its player: the constructor prepares a data folder,
 * resets the engine, registers two scene builders and loads scene 0. `Command` strips `#`
 * comments, splits the line into words and hands the lower-cased verb to `Run`, which turns it
 * into engine work. Touches are sent one engine step at a time through `Frame`, which sets a
 * single-finger touch before the step and clears it after. `Click` and `Slide` act directly on
 * named active objects. `Show` prints the game manager's state, every active Text and the tile
 * lists as text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Plays the part of the phone and its player: runs frames, turns typed commands into touches,
/// clicks and keys, and prints what the screen would show.
/// </summary>
public class Driver
{
    /// <summary>
    /// Longest move a drag makes in one frame, in screen pixels; `Drag` splits each leg into enough
    /// equal steps to stay at or under it.
    /// </summary>
    const float PixelsPerFrame = 60f;

    /// <summary>
    /// Everything `Show` and error reports print goes here, so a caller can swap the console for
    /// any other writer.
    /// </summary>
    public TextWriter Output = Console.Out;
    /// <summary>
    /// Becomes true only through the `quit` command; the driver itself keeps running and leaves
    /// stopping to its caller.
    /// </summary>
    public bool Quit { get; private set; }

    /// <summary>
    /// The engine is reset and the persistent data path set before any scene loads, so scene code
    /// that reads saved data finds this folder rather than state from an earlier driver.
    /// </summary>
    public Driver(string dataDir)
    {
        Directory.CreateDirectory(dataDir);
        Engine.Reset();
        Application.persistentDataPath = dataDir;
        Engine.RegisterScene(0, GameSceneBuilder.Build);
        Engine.RegisterScene(1, SkinBuilder.BuildSkinViewerScene);
        Engine.LoadScene(0);
    }

    /// <summary>Runs one command line; `#` starts a comment.</summary>
    public void Command(string line)
    {
        // Everything from the first `#` on is dropped, so `tap 10 20 # play` runs as `tap 10 20`,
        // and a line starting with `#` becomes empty.
        int hash = line.IndexOf('#');
        if (hash >= 0) line = line.Substring(0, hash);
        // A null separator splits on any whitespace, and empty entries are dropped, so runs of
        // spaces or tabs count as one gap.
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        // Blank and comment-only lines do nothing and print nothing.
        if (words.Length == 0) return;
        try
        {
            Run(words[0].ToLowerInvariant(), words.Skip(1).ToArray());
        }
        catch (Exception e)
        {
            // The printed line is the command after comment stripping, so the report shows what
            // actually ran.
            Output.WriteLine("error: " + line.Trim() + ": " + e.Message);
            // Bad numbers, unknown verbs or key names and missing arguments get only the one-line
            // report; any other exception also goes to standard error with its stack trace.
            if (!(e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)) Console.Error.WriteLine(e);
        }
    }

    void Run(string verb, string[] args)
    {
        switch (verb)
        {
            // Missing coordinates surface as IndexOutOfRangeException from `args[1]` and are
            // reported as a short error.
            case "tap": Tap(Num(args[0]), Num(args[1])); break;
            case "drag":
                // Points come in X Y pairs and need at least two of them: `drag 0 0 100 0` (four
                // words) passes, while three or five words are rejected.
                if (args.Length < 4 || args.Length % 2 != 0) throw new ArgumentException("drag needs two or more X Y points");
                List<Vector2> points = new List<Vector2>();
                for (int i = 0; i < args.Length; i += 2) points.Add(new Vector2(Num(args[i]), Num(args[i + 1])));
                Drag(points.ToArray());
                break;
            case "click": Click(string.Join(" ", args)); break;
            // The last word is the value and everything before it, rejoined with single spaces, is
            // the slider's name: `slide SensitivitySlider 0.25` sets 0.25 on the object named
            // SensitivitySlider.
            case "slide": Slide(string.Join(" ", args.Take(args.Length - 1)), Num(args[args.Length - 1])); break;
            // Key names are matched case-insensitively against KeyCode, so `key escape` and `key
            // Escape` both work.
            case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), args[0], true)); break;
            case "wait": Engine.Run(Num(args[0])); break;
            // One step runs right after loading so the new scene has been run once before the next
            // command.
            case "scene": Engine.LoadScene(int.Parse(args[0], CultureInfo.InvariantCulture)); Engine.Step(); break;
            case "show": Output.Write(Show()); break;
            case "quit": Quit = true; break;
            default: throw new ArgumentException("unknown command");
        }
    }

    /// <summary>
    /// Invariant culture makes `0.5` parse the same on every machine; `0,5` throws FormatException.
    /// </summary>
    static float Num(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    /// <summary>Touch Began, one Stationary frame, Ended.</summary>
    public void Tap(float x, float y)
    {
        Vector2 p = new Vector2(x, y);
        Frame(p, Vector2.zero, TouchPhase.Began);
        Frame(p, Vector2.zero, TouchPhase.Stationary);
        Frame(p, Vector2.zero, TouchPhase.Ended);
    }

    /// <summary>
    /// Began at the first point, one Stationary frame, Moved through the points at up to 60 px a
    /// frame (equal steps per leg), one Stationary frame at each inner corner, Ended at the last
    /// point right after the last Moved frame.
    /// </summary>
    public void Drag(params Vector2[] points)
    {
        // `at` tracks the last position sent, so each Moved frame's delta is measured from the
        // previous frame.
        Vector2 at = points[0];
        Frame(at, Vector2.zero, TouchPhase.Began);
        Frame(at, Vector2.zero, TouchPhase.Stationary);
        for (int i = 1; i < points.Length; i++)
        {
            Vector2 leg = points[i] - points[i - 1];
            // A leg of 150 px gives 150 / 60 = 2.5, rounded up to 3 steps of 50 px; a zero-length
            // leg gives 0, raised to 1, so it still sends one Moved frame with a zero delta.
            int steps = Math.Max(1, (int)Math.Ceiling(leg.magnitude / PixelsPerFrame));
            for (int s = 1; s <= steps; s++)
            {
                // The final step uses the exact end point instead of the interpolated one, so
                // floating-point error never leaves the finger short of it.
                Vector2 next = s == steps ? points[i] : points[i - 1] + leg * ((float)s / steps);
                Frame(next, next - at, TouchPhase.Moved);
                at = next;
            }
            // Only points between the first and last get a pause; the last leg goes straight from
            // its final Moved frame to Ended.
            if (i < points.Length - 1) Frame(at, Vector2.zero, TouchPhase.Stationary);
        }
        Frame(at, Vector2.zero, TouchPhase.Ended);
    }

    /// <summary>
    /// Each call is one engine step with exactly one touch (finger 0); clearing the touches
    /// afterwards means the next step sees no touch unless another Frame sets one.
    /// </summary>
    void Frame(Vector2 position, Vector2 delta, TouchPhase phase)
    {
        Touch touch = new Touch();
        touch.fingerId = 0;
        touch.position = position;
        touch.deltaPosition = delta;
        touch.phase = phase;
        touch.tapCount = 1;
        Engine.SetTouches(touch);
        Engine.Step();
        Engine.SetTouches();
    }

    /// <summary>
    /// Clicks the active object of that name: its Button if interactable, and every other
    /// pointer-click handler on it.
    /// </summary>
    public void Click(string name)
    {
        List<GameObject> targets = Active(name).ToList();
        if (targets.Count == 0) throw new ArgumentException("no active object named " + name);
        foreach (GameObject go in targets)
        {
            foreach (Component c in go.GetComponents<Component>())
            {
                // Button is itself a pointer-click handler, so this branch keeps buttons out of
                // the generic branch below and fires them only through onClick when enabled and
                // interactable.
                if (c is Button button)
                {
                    if (button.enabled && button.interactable) button.onClick.Invoke();
                }
                else if (c is IPointerClickHandler handler && (!(c is Behaviour b) || b.enabled))
                {
                    // The event data is built without an event system, so handlers get no position
                    // or hit information.
                    handler.OnPointerClick(new PointerEventData(null));
                }
            }
        }
    }

    /// <summary>Sets the value of the active Slider of that name.</summary>
    public void Slide(string name, float value)
    {
        // Several active objects may share the name; the first one that carries a Slider is used.
        Slider slider = Active(name).Select(go => go.GetComponent<Slider>()).FirstOrDefault(s => s != null);
        if (slider == null) throw new ArgumentException("no active slider named " + name);
        slider.value = value;
    }

    public void Key(KeyCode key)
    {
        Engine.KeyUp(key);
        Engine.Step();
    }

    static IEnumerable<GameObject> Active(string name)
    {
        // Objects that have been destroyed compare equal to null and are skipped along with
        // inactive ones; `activeInHierarchy` also excludes children of inactive parents.
        return Engine.SceneObjects.Where(go => go != null && go.name == name && go.activeInHierarchy);
    }

    /// <summary>The stand-in for the screen: one item a line.</summary>
    public string Show()
    {
        StringBuilder sb = new StringBuilder();
        // The game-state lines and both tower listings appear only when a GameManager exists in
        // the scene; the Text lines are printed either way.
        GameManager gm = UnityEngine.Object.FindObjectOfType<GameManager>();
        if (gm != null)
        {
            InputManager input = gm.GetComponent<InputManager>();
            SkinManager skins = gm.GetComponent<SkinManager>();
            sb.AppendLine("GameState: " + gm.GameState);
            sb.AppendLine("GameType: " + gm.GameType);
            sb.AppendLine("InputReady: " + gm.InputReady);
            if (input != null) sb.AppendLine("InputType: " + input.InputType);
            if (skins != null && skins.CurrentSkinData != null) sb.AppendLine("Skin: " + skins.CurrentSkinData.SkinName);
        }
        foreach (GameObject go in Engine.SceneObjects)
        {
            if (go == null || !go.activeInHierarchy) continue;
            foreach (Text text in go.GetComponents<Text>())
            {
                // Newlines inside a text are written as the two characters backslash and n, so
                // each Text stays on a single output line.
                sb.AppendLine("Text " + go.name + ": " + (text.text ?? "").Replace("\n", "\\n"));
            }
        }
        if (gm != null)
        {
            Tiles(sb, "Tower", gm.GameTiles);
            MainMenuManager mm = gm.GetComponent<MainMenuManager>();
            if (mm != null) Tiles(sb, "MenuTower", mm.MenuTiles);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Prints one line per tile with its list index, shape, value, count and screen position, for
    /// example `Tower 0: ... at 540 960`.
    /// </summary>
    static void Tiles(StringBuilder sb, string label, List<GameObject> tiles)
    {
        if (tiles == null) return;
        Camera cam = Camera.main;
        for (int i = 0; i < tiles.Count; i++)
        {
            // Null entries are skipped but `i` still advances, so printed indices match positions
            // in the list.
            if (tiles[i] == null) continue;
            GameTile tile = tiles[i].GetComponent<GameTile>();
            // Without a main camera the screen position is printed as 0 0; the `{5:0}` and `{6:0}`
            // formats round to whole pixels, so 539.6 prints as 540.
            Vector3 screen = cam != null ? cam.WorldToScreenPoint(tiles[i].transform.position) : Vector3.zero;
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0} {1}: {2} {3} count {4} at {5:0} {6:0}",
                label, i, tile.Shape, tile.TileValue, tile.TileCount, screen.x, screen.y));
        }
    }
}
