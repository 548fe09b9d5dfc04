/*
 * Runs the main menu of a tile-stacking game and keeps its player data in two BinaryFormatter
 * files under Application.persistentDataPath: one for progress and settings, one for a tower that
 * can be resumed. Awake caches the sibling managers. Start calls LoadData, which also loads the
 * saved tower and may set `returning`, then applies the saved skin, fills the progress bars and
 * builds the menu tower, and finally either resumes play or calls ShowMainMenu. When a run ends,
 * SaveData records its score and final tile and then calls ShowMainMenu with that tile, so the
 * tile drops onto the tower and its digits fly into the progress bar. MenuInputReady gates most
 * menu input, and MenuInputReadyOverride lets tutorial-driven skin swaps through while that gate
 * is closed. Every Save* method reserializes the whole in-memory `data` object, so any field
 * already changed in `data` is written by whichever save runs next.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Vectrosity;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using System;

public class MainMenuManager : MonoBehaviour
{

    /// <summary>
    /// Appended to persistentDataPath to locate the serialized Data. Every Save* method opens it
    /// with FileMode.Open, so LoadData must create it before any save runs.
    /// </summary>
    string saveFileLocation = "/san22.ost";
    /// <summary>
    /// The in-memory copy of the save file. LoadData replaces it with the deserialized object when
    /// the file exists, and each save writes it back whole.
    /// </summary>
    Data data = new Data();

    /// <summary>
    /// Second file, holding the PlayerTower used to resume an unfinished Normal run;
    /// LoadPlayerTower creates it when it is absent.
    /// </summary>
    string playerTowerFileLocation = "/mat24.ost";
    PlayerTower playerTower = new PlayerTower();

    /// <summary>
    /// Set by LoadPlayerTower when the saved tower's first slot holds a real shape. Start then
    /// skips the menu and resumes play instead.
    /// </summary>
    bool returning = false;

    /// <summary>
    /// While true, C_SkinSwap runs even though MenuInputReady is false; C_ShowMainMenu raises it
    /// around the swipe and first-unlock tutorial sequences.
    /// </summary>
    bool MenuInputReadyOverride = false;

    /// <summary>
    /// Only read when filling the ad button: true shows the locked label and disables the button,
    /// false enables it.
    /// </summary>
    bool isAdLocked = false; 
    Vector3 mouseStartPosition;
    Vector3 mouseEndPosition;
    Vector3 mouseCurrentPosition;
    Vector3 mouseLastPosition;
    /// <summary>
    /// Holds the first touch's per-frame delta from its latest Moved or Stationary phase; Update
    /// reads it on release to decide a swipe.
    /// </summary>
    Vector3 mouseDelta;
    bool returnFromAd = false;

    /// <summary>
    /// Undo charges. UpdateUndo clamps this at zero, and the undo label shows "+" instead of 0.
    /// </summary>
    public int undo = 0;
    /// <summary>
    /// Current gold. SaveGoldAmount copies it into data.gold, and LoadData restores it from there.
    /// </summary>
    int gold = 0;

    /// <summary>
    /// Local positions the menu tower tweens between: hidden below the view, fully shown, and a
    /// lower position C_ShowMainMenu uses once there are five or more tiles.
    /// </summary>
    Vector3 menuTowerHide = new Vector3(0, -9.5f, 0);
    Vector3 menuTowerShowAll = new Vector3(0, -0.73f, 0);
    Vector3 menuTowerShowContinuous = new Vector3(0, -2.15f, 0);

    /// <summary>
    /// Chosen by SetPlayType. C_PlayButtonClicked maps each value to a GameManager.GameTypes value:
    /// Normal to Normal, First to FirstPlayTutorial, Group to GroupTutorial, Edge to EdgeTutorial.
    /// </summary>
    public enum PlayButtonTypes
    {
        Normal,
        First,
        Group,
        Edge
    }
    public PlayButtonTypes PlayType;
    /// <summary>
    /// Input gate for the menu. C_ShowMainMenu sets it true only at its very end; skin swaps, play
    /// clicks and the ad/gold panel clear it while their transitions run and set it again
    /// afterwards.
    /// </summary>
    public bool MenuInputReady = false;

    #region References To Other Scripts
    GameManager gameManager;
    SkinManager skinManager;
    CameraManager cameraManager;
    TutorialManager tutorialManager;
    AudioManager audioManager;
    AdManager adManager;
    SocialManager socialManager;
    ActionsManager actionManager;
    InputManager inputManager;
    SettingsManager settingsManager;
    #endregion

    #region Save Data
    /// <summary>
    /// Mirrors of fields in `data`. After LoadData, SavedShapes and SavedScores always hold six
    /// entries, where index i matches data.shape(i+1) and data.score(i+1).
    /// </summary>
    [Header("Save Data")]
    public float TotalPlayerScore = 0f;
    public List<string> SavedShapes = new List<string>();
    public List<float> SavedScores = new List<float>();

    /// <summary>
    /// Both countdowns advance only after Normal runs and cycle 0, 1, 2, 3, 0.
    /// </summary>
    public int GroupHintCountdown = 0;
    public int EdgeHintCountdown = 0;

    public bool GroupTutorialComplete = false;
    public bool EdgeTutorialComplete = false;

    public bool SwipeTutorialComplete = false;
    public bool FirstUnlockTutorialComplete = false;
    #endregion


    #region Menu Tower
    [Header("Menu Tower")]
    public List<GameObject> MenuTiles = new List<GameObject>();

    /// <summary>
    /// Number of filled save slots. LoadData counts the non-zero scores, and SaveData uses it as
    /// the next slot index and caps it at 6.
    /// </summary>
    public int menuTileCount = 0;
    #endregion

    #region References To Menu Elements
    /* All of the references that are used in the game: Menu Tower,
	   Play Button, Ad/Gold Buttons, etc. */
    [Header("Game References")]
    public GameObject MenuTower;
    /// <summary>
    /// Vectrosity outline of the play button, built on the first C_AnimatePlayButton call and
    /// redrawn every frame while its corners tween.
    /// </summary>
    public VectorLine playButtonLine;
    private VectorLine adButtonLine;
    /// <summary>
    /// Stays null until the outline is built, so C_AnimatePlayButton uses it as its "already built"
    /// test.
    /// </summary>
    private Canvas vectorCanvas;
    /// <summary>
    /// Five outline points: the four corner handles, with the first repeated to close the shape.
    /// </summary>
    List<Vector2> points = new List<Vector2>();
    List<Vector2> adPoints = new List<Vector2>();
    public Animator PlayButton;
    public RectTransform PlayButtonNormal;
    public RectTransform PlayButtonGroup;
    public RectTransform PlayButtonEdge;
    /// <summary>
    /// Four tweened corner handles the outline follows. Indices 0 and 1 form the left pair and 2
    /// and 3 the right pair, as the collapse tweens show.
    /// </summary>
    public List<RectTransform> PlayButtonPoints = new List<RectTransform>();
    /// <summary>
    /// Target corners for the fully open outline; only their anchoredPosition values are read.
    /// </summary>
    public List<RectTransform> PlayButtonMaxPoints = new List<RectTransform>();
    public RectTransform PlayButtonLocked;
    public Text LockPrice;
    public RectTransform PlayButtonScoreLocked;
    public Text LockScore;
    public Image TutorialFrame;
    public GameObject JumpToSkinButton;
    public RectTransform AdButton;
    public RectTransform GoldButton;
    public RectTransform GoldSkinButton;
    public RectTransform GoldCloseButton;
    public GameObject AdLock;
    public Text AdButtonText;
    public Text GoldButtonText;
    public Text GoldSkinButtonText;
    public RectTransform CloseButton;
    public CanvasGroup UndoButton1;
    public CanvasGroup UndoButton2;
    public CanvasGroup UndoButton3;
    public RectTransform Curtain;
    public RectTransform MenuButton;
    /// <summary>
    /// Index into skinManager.SkinOrder. C_SkinSwap wraps it, and SaveCurrentSkin stores it as
    /// data.lastSkin.
    /// </summary>
    int onSkin = 0;
    #endregion

    #region Progress Bars
    [Header("Progress Bars")]
    public RectTransform MainMenuUI;
    public List<Image> ProgressBars;
    public List<Image> ProgressBarsMask;
    /// <summary>
    /// Index 0 is the total score that offers the group tutorial, index 1 the score for the edge
    /// tutorial, and the last element is the full value of the third progress bar.
    /// </summary>
    public List<float> SkinUnlockValues;
    public List<Canvas> FlyText = new List<Canvas>();
    public RectTransform SkinProgressBarGroup;
    public RectTransform SkinProgressBarGroupMask;
    public RectTransform GroupTutorialIcon;
    public RectTransform EdgeTutorialIcon;
    public GameObject GroupMaskIcon;
    public GameObject EdgeMaskIcon;
    public GameObject Skin1MaskIcon;
    #endregion

    #region Skin Info
    [Header("Skin Info")]
    public Text Page;
    public Text Title;
    public Text By;
    public Text Author;
    public Text Social;
    public Text GoldCount;
    public Text UndoCount;
    public Image RightArrow;
    public Image LeftArrow;
    public Image GoldIcon;
    #endregion


    [HideInInspector]
    public GameObject FirstTutorialButton;

    [HideInInspector]
    public GameObject GroupTutorialButton;

    [HideInInspector]
    public GameObject EdgeTutorialButton;

    [HideInInspector]
    public GameObject AddScoreButton;

    [HideInInspector]
    public GameObject HardResetButton;

    /// <summary>
    /// Set by AllowSkinSwap. It is checked both by Update's swipe handling and by SkinSwap, so
    /// arrow taps are blocked as well.
    /// </summary>
    bool canSwipeSwap = true;

    /// <summary>
    /// Reused event payloads; each event overwrites the same keys before sending.
    /// </summary>
    Dictionary<string, object> analyticsDict = new Dictionary<string, object>();
    Dictionary<string, object> skinDict = new Dictionary<string, object>();


    void Update()
    {
        // These shortcuts work only in development builds. D wipes all data; H and J change undo
        // by one; G drives undo to zero through UpdateUndo's clamp; F removes 1000 gold, and
        // because UpdateGold does not clamp, the count can drop below zero.
        if (Debug.isDebugBuild && Input.GetKeyUp(KeyCode.D))
        {
            HardReset();
        }

        if (Debug.isDebugBuild && Input.GetKeyUp(KeyCode.H))
        {
            UpdateUndo(-1);
        }

        if (Debug.isDebugBuild && Input.GetKeyUp(KeyCode.J))
        {
            UpdateUndo(+1);
        }

        if (Debug.isDebugBuild && Input.GetKeyUp(KeyCode.G))
        {
            UpdateUndo(-9999);
        }

        if (Debug.isDebugBuild && Input.GetKeyUp(KeyCode.F))
        {
            UpdateGold(-1000);
        }

        // Swipe detection reads only the first touch. Because deltaPosition is the change over a
        // single frame, the decision rests on the finger's last moving frame, not on the total
        // distance travelled.
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(0).phase == TouchPhase.Stationary)
            {
                mouseDelta = Input.GetTouch(0).deltaPosition;
            }

            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                // A last-frame move of more than 20 pixels right selects the previous skin, and
                // more than 20 pixels left selects the next. For example, a delta x of 25 calls
                // SkinSwap(-1); a delta x of 10 does nothing.
                if (canSwipeSwap)
                {
                    if (mouseDelta.x > 20)
                    {
                        SkinSwap(-1);
                    }
                    else if (mouseDelta.x < -20)
                    {
                        SkinSwap(1);
                    }

                }
                // Cleared on every release, so a later tap with no movement cannot reuse the old
                // swipe.
                mouseDelta = Vector3.zero;
            }
        }

    }

    void Awake()
    {
        // Every manager except CameraManager is fetched from this same GameObject. These
        // references must exist before Start, which uses them at once.
        Application.targetFrameRate = 60;
        actionManager = GetComponent<ActionsManager>();
        gameManager = GetComponent<GameManager>();
        skinManager = GetComponent<SkinManager>();
        cameraManager = Camera.main.GetComponent<CameraManager>();
        tutorialManager = GetComponent<TutorialManager>();
        audioManager = GetComponent<AudioManager>();
        adManager = GetComponent<AdManager>();
        socialManager = GetComponent<SocialManager>();
        inputManager = GetComponent<InputManager>();
        settingsManager = GetComponent<SettingsManager>();
    }

    IEnumerator Start()
    {

        // The progress bars start below the view at -49; C_ShowMainMenu slides them up to 49, and
        // C_HideMainMenu brings them back down.
        SkinProgressBarGroup.anchoredPosition = new Vector2(0, -49f);
        SkinProgressBarGroupMask.anchoredPosition = new Vector2(0, -49f);

        // Must run first: it sets onSkin, TotalPlayerScore, the saved tiles and `returning`, all
        // of which the following calls read.
        LoadData();
        // With jumpToSkin true, ChangeSkin takes its first argument as an absolute skin index, not
        // a direction.
        ChangeSkin(onSkin, true);
        SetProgress();

        cameraManager.ZoomOut(100f);
        MenuTower.transform.position = menuTowerHide;

        // Builds the tower while it sits at the hidden position, so later tweens only need to move
        // the parent.
        SpawnMenuShapes();

        // If a tower was saved, hide the menu and resume that run. Otherwise wait one second and
        // then show the menu.
        if (returning == true)
        {
            StartCoroutine(C_HideMainMenu());
            PlayButtonNormal.gameObject.SetActive(false);
            gameManager.GameSetup(true);
        }
        else
        {
            yield return new WaitForSeconds(1f);
            ShowMainMenu();
        }
    }


    #region Main Menu Methods
    /// <summary>
    /// newTile is null at startup. After a run it is the run's final tile, which gets animated onto
    /// the tower.
    /// </summary>
    public void ShowMainMenu(GameObject newTile = null)
    {
        StartCoroutine(C_ShowMainMenu(newTile));
    }

    IEnumerator C_ShowMainMenu(GameObject newTile = null)
    {
        gameManager.GameState = GameManager.GameStates.MainMenu;

        // With fewer than five tiles the whole tower fits at menuTowerShowAll; taller towers use
        // the lower position.
        if (MenuTiles.Count < 5)
        {
            LeanTween.move(MenuTower, menuTowerShowAll, 1f).setEase(LeanTweenType.easeOutQuad);
        }
        else
        {
            LeanTween.move(MenuTower, menuTowerShowContinuous, 1f).setEase(LeanTweenType.easeOutQuad);
        }

        if (newTile != null)
        {
            // A full tower of six drops its bottom tile and moves the others down by that tile's
            // height. SaveData has already shifted the saved slots the same way. Example: bottom
            // height 1.2 moves a tile at y 3.0 to 1.8.
            if (MenuTiles.Count == 6)
            {
                GameTile menuTile = MenuTiles[0].GetComponent<GameTile>();
                float deleteTileHeight = menuTile.TileHeight;
                Destroy(MenuTiles[0]);
                MenuTiles.RemoveAt(0);
                foreach (GameObject tile in MenuTiles)
                {
                    tile.transform.localPosition = new Vector2(tile.transform.localPosition.x, tile.transform.localPosition.y - deleteTileHeight);
                }
            }

            // Waits out the one-second tower tween before reparenting, so the tile's local
            // position is taken against the settled tower.
            yield return new WaitForSeconds(1f);
            newTile.transform.SetParent(MenuTower.transform);
            newTile.tag = "MenuTile";

            Vector3 targetPosition = Vector3.zero;
            // SaveData has already increased menuTileCount, so a value of 1 means this is the
            // first tile and it lands on the ground. Any other tile lands on the top tile, at
            // top.y plus top.TileHeight, and keeps its own x.
            if (menuTileCount == 1)
            {
                targetPosition = cameraManager.GetGroundPosition();
            }
            else
            {
                GameTile topTile = MenuTiles[(MenuTiles.Count - 1)].GetComponent<GameTile>();
                targetPosition = new Vector3(newTile.transform.localPosition.x, topTile.transform.localPosition.y + topTile.TileHeight, 0);
            }

            // GameManager turns distance and fall speed into a duration. The tile joins MenuTiles
            // before the wait, so the bounce below includes it.
            float moveTime = gameManager.GetMoveTime(newTile.transform.localPosition,
                                                  targetPosition,
                                                  gameManager.tileFallSpeed);
            LeanTween.moveLocal(newTile, targetPosition, moveTime).setEase(LeanTweenType.easeInQuad);
            MenuTiles.Add(newTile);
            yield return new WaitForSeconds(moveTime);
            yield return StartCoroutine(gameManager.C_BounceTower(MenuTiles));

        }

        // Once a tutorial is complete its icon and mask icon stay hidden; completing the edge
        // tutorial also shows the first skin's mask icon.
        if (GroupTutorialComplete == true)
        {
            GroupTutorialIcon.gameObject.SetActive(false);
            GroupMaskIcon.SetActive(false);
        }

        if (EdgeTutorialComplete == true)
        {
            EdgeTutorialIcon.gameObject.SetActive(false);
            EdgeMaskIcon.SetActive(false);
            Skin1MaskIcon.SetActive(true);
        }

        LeanTween.moveY(SkinProgressBarGroup, 49f, .5f).setEase(LeanTweenType.easeOutQuad);
        LeanTween.moveY(SkinProgressBarGroupMask, 49f, .5f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(.5f);

        // Only after a run: the top tile's digits fly into the bar first, and then the bar
        // animates to the new total.
        if (newTile != null)
        {
            yield return StartCoroutine(C_FlyTopTileValue());
            yield return StartCoroutine(C_UpdateProgress());
        }

        // The first menu visit after the edge tutorial runs the swipe tutorial. The override lets
        // SkinSwap work while MenuInputReady is false, and saving the flag makes this sequence run
        // once.
        if (EdgeTutorialComplete == true && SwipeTutorialComplete == false)
        {
            ShowMenuInfo(true);
            MenuInputReadyOverride = true;
            yield return StartCoroutine(tutorialManager.C_SkinSwapTutorialFlow());
            MenuInputReadyOverride = false;
            SaveSwipeTutorial();
            LeanTween.moveY(MenuButton, -97f, .5f).setEase(LeanTweenType.easeOutQuad);
            ShowPlayButton(true);
        }
        else
        {
            LeanTween.moveY(MenuButton, -97f, .5f).setEase(LeanTweenType.easeOutQuad);
            ShowPlayButton(true);
            ShowMenuInfo(true);
        }

        yield return new WaitForSeconds(2.5f);

        // Runs once, when the total reaches the first score skin's threshold. The flag is saved
        // before anything else so the sequence is not repeated. It then moves two skins forward,
        // forces the score-lock display, collapses it horizontally, restores its scale and ripples
        // the play button.
        if (TotalPlayerScore >= skinManager.SepiaSkinData.Score && FirstUnlockTutorialComplete == false)
        {
            SaveFirstUnlockTutorial();
            yield return new WaitForSeconds(2f);
            MenuInputReadyOverride = true;
            SkinSwap(2);
            yield return new WaitForSeconds(.75f);
            LockSkin(true);
            yield return new WaitForSeconds(2f);
            LeanTween.scale(PlayButtonScoreLocked, new Vector2(0, 1.179862f), .25f);
            yield return new WaitForSeconds(.25f);
            PlayButtonScoreLocked.gameObject.SetActive(false);
            PlayButtonScoreLocked.transform.localScale = new Vector2(1.110452f, 1.179862f);
            yield return StartCoroutine(C_RipplePlayButton());
            yield return new WaitForSeconds(3f);

        }

        // The only place this method opens menu input, after every animation and tutorial above
        // has finished.
        MenuInputReady = true;
    }

    IEnumerator C_HideMainMenu()
    {
        // Also turns off skin swapping, because ShowMenuInfo(false) calls AllowSkinSwap(false).
        ShowMenuInfo(false);
        LeanTween.move(MenuTower, menuTowerHide, 1f).setEase(LeanTweenType.easeInBack);
        yield return new WaitForSeconds(1f);
        // The bar tweens are started but not awaited, so callers carry on half a second before the
        // bars are down.
        LeanTween.moveY(SkinProgressBarGroup, -49f, .5f);
        LeanTween.moveY(SkinProgressBarGroupMask, -49f, .5f);
    }
    #endregion

    #region Save And Load Player Data
    public void LoadData()
    {
        // First launch: write a default Data first, because every Save* call below opens the file
        // with FileMode.Open. The defaults are then seeded one setting at a time, and each call
        // rewrites the whole file.
        if (File.Exists(Application.persistentDataPath + saveFileLocation) == false)
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Create(Application.persistentDataPath + saveFileLocation);
            bf.Serialize(file, data);
            file.Close();

            // At startup MenuInputReady is still false, so the ShowAdGoldButtons(false) inside
            // UpdateGold and UpdateUndo does nothing.
            UpdateGold(50);
            SaveGoldAmount();
            // Resetting undo before adding 3 makes the starting count exactly 3.
            undo = 0;
            UpdateUndo(3);
            SaveUndoAmount();
            GetComponent<SettingsManager>().OverrideSound(true);
            SaveSoundSetting();
            // The saved-tile lists are filled from whatever the fresh Data holds, so they always
            // have six entries.
            SavedShapes.Clear();
            SavedShapes.Add(data.shape1);
            SavedShapes.Add(data.shape2);
            SavedShapes.Add(data.shape3);
            SavedShapes.Add(data.shape4);
            SavedShapes.Add(data.shape5);
            SavedShapes.Add(data.shape6);

            SavedScores.Clear();
            SavedScores.Add(data.score1);
            SavedScores.Add(data.score2);
            SavedScores.Add(data.score3);
            SavedScores.Add(data.score4);
            SavedScores.Add(data.score5);
            SavedScores.Add(data.score6);

            inputManager.SetSensitivity(.5f);
            SaveSensitivity(.5f);

            // New saves store -1 explicitly. A loaded save whose swap value is 0 becomes 1 in the
            // branch below.
            inputManager.swapDirectionToggle = -1;
            SaveSwapSetting();
            settingsManager.ToggleSwapText();
        }

        else
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + saveFileLocation, FileMode.Open);
            // Replaces the whole in-memory Data, including any field that has no mirror in this
            // class.
            data = (Data)bf.Deserialize(file);
            file.Close();

            gold = data.gold;
            GoldCount.text = gold.ToString();

            // initialUndoLoad stays false until SaveUndoAmount first runs, so older saves get 3
            // undo once. UpdateUndo saves, which sets the flag.
            if (data.initialUndoLoad == false)
            {
                undo = 0;
                UpdateUndo(3);
            }
            else
            {
                undo = data.undo;
            }

            if (undo == 0)
            {
                UndoCount.text = "+";
            }
            else
            {
                UndoCount.text = undo.ToString();
            }

            TotalPlayerScore = data.totalScore;
            onSkin = data.lastSkin;

            // Only the paid skins have stored ownership flags. Score skins are recomputed from the
            // total by UnlockScoreSkin through SetProgress.
            skinManager.AnimalSkinData.Owned = data.AnimalUnlocked;
            skinManager.KarasawaSkinData.Owned = data.KarasawaUnlocked;
            skinManager.QuavoliaSkinData.Owned = data.QuavoliaUnlocked;
            skinManager.ObverenSkinData.Owned = data.ObverenUnlocked;
            skinManager.TelvarelSkinData.Owned = data.TelvarelUnlocked;

            SavedShapes.Clear();
            SavedShapes.Add(data.shape1);
            SavedShapes.Add(data.shape2);
            SavedShapes.Add(data.shape3);
            SavedShapes.Add(data.shape4);
            SavedShapes.Add(data.shape5);
            SavedShapes.Add(data.shape6);

            SavedScores.Clear();
            SavedScores.Add(data.score1);
            SavedScores.Add(data.score2);
            SavedScores.Add(data.score3);
            SavedScores.Add(data.score4);
            SavedScores.Add(data.score5);
            SavedScores.Add(data.score6);

            // A slot counts as filled only when its score is non-zero. Example: scores 12, 40, 0,
            // 0, 0, 0 give menuTileCount 2, so SaveData writes the next run into slot 2.
            for (int i = 0; i < SavedScores.Count; i++)
            {
                if (SavedScores[i] != 0)
                {
                    menuTileCount++;
                }
            }

            GroupTutorialComplete = data.groupTutorialComplete;
            EdgeTutorialComplete = data.edgeTutorialComplete;

            SwipeTutorialComplete = data.swipeTutorialComplete;
            FirstUnlockTutorialComplete = data.firstUnlockTutorialComplete;

            GroupHintCountdown = data.groupHintCountdown;
            EdgeHintCountdown = data.edgeHintCountdown;

            settingsManager.OverrideSound(data.sound);

            inputManager.SetSensitivity(data.sensitivity);
            if(data.swap == 0)
            {
                inputManager.swapDirectionToggle = 1;
            }
            else
            {
                inputManager.swapDirectionToggle = data.swap;
            }
            settingsManager.ToggleSwapText();
        }

        // Runs after the score and tutorial flags are restored, because the play type depends on
        // them.
        SetPlayType();

        #region Player Tower
        // Loads the resumable tower last; this is what sets `returning` for Start.
        LoadPlayerTower();
        #endregion
    }


    public void SaveData(float scoreToAdd, GameObject finalTile, GameManager.GameTypes type, bool usedRewind)
    {
        BinaryFormatter bf = new BinaryFormatter();
        // The file stays open while the data below is updated, and is written and closed before
        // UpdateGold, whose save reopens the same file.
        FileStream file = File.Open(Application.persistentDataPath + saveFileLocation, FileMode.Open);

        TotalPlayerScore += scoreToAdd;
        data.totalScore = TotalPlayerScore;

        // The bonus requires both a new highscore and a total of at least 200 after adding this
        // run. Example: total 180 plus a run of 30 gives 210, and if 30 beats a highscore of 25,
        // 35 gold is added.
        bool newHighscoreBonus = false;
        if (scoreToAdd > data.highscore)
        {
            data.highscore = scoreToAdd;
            if (TotalPlayerScore >= 200f)
            {
                newHighscoreBonus = true;
            }
        }

        // The stored highscore, truncated to int, is sent after every run whether or not it
        // changed.
        socialManager.SendScoreToLeaderboard((int)data.highscore);

        // A tutorial counts as complete as soon as any run of that tutorial type is saved.
        if (type == GameManager.GameTypes.GroupTutorial)
        {
            data.groupTutorialComplete = true;
            GroupTutorialComplete = true;
        }

        if (type == GameManager.GameTypes.EdgeTutorial)
        {
            data.edgeTutorialComplete = true;
            EdgeTutorialComplete = true;
        }

        Shapes finalShape = finalTile.GetComponent<GameTile>().Shape;

        // While a slot is free, this run goes into slot menuTileCount, and the matching numbered
        // Data field is set to the same values.
        if (menuTileCount < 6)
        {
            int index = menuTileCount;
            SavedShapes[index] = ConvertShapeToString(finalShape);
            SavedScores[index] = scoreToAdd;

            if (index == 0)
            {
                data.shape1 = SavedShapes[index];
                data.score1 = SavedScores[index];
            }
            if (index == 1)
            {
                data.shape2 = SavedShapes[index];
                data.score2 = SavedScores[index];
            }

            if (index == 2)
            {
                data.shape3 = SavedShapes[index];
                data.score3 = SavedScores[index];
            }

            if (index == 3)
            {
                data.shape4 = SavedShapes[index];
                data.score4 = SavedScores[index];
            }

            if (index == 4)
            {
                data.shape5 = SavedShapes[index];
                data.score5 = SavedScores[index];
            }

            if (index == 5)
            {
                data.shape6 = SavedShapes[index];
                data.score6 = SavedScores[index];
            }
        }
        else
        {
            // When all six slots are full, the oldest is dropped and this run is appended.
            // Example: slots A B C D E F become B C D E F plus the new run, in both the lists and
            // the Data fields.
            SavedShapes.RemoveAt(0);
            SavedScores.RemoveAt(0);
            SavedShapes.Add(ConvertShapeToString(finalShape));
            SavedScores.Add(scoreToAdd);

            data.shape1 = data.shape2;
            data.score1 = data.score2;

            data.shape2 = data.shape3;
            data.score2 = data.score3;

            data.shape3 = data.shape4;
            data.score3 = data.score4;

            data.shape4 = data.shape5;
            data.score4 = data.score5;

            data.shape5 = data.shape6;
            data.score5 = data.score6;

            data.shape6 = SavedShapes[SavedShapes.Count - 1];
            data.score6 = SavedScores[SavedScores.Count - 1];

        }

        menuTileCount++;
        // The count rises by one per run but never passes six, because the ring above keeps six
        // slots.
        menuTileCount = Mathf.Clamp(menuTileCount, 0, 6);

        if (type == GameManager.GameTypes.Normal)
        {
            // Each countdown wraps after 3, so a value of 3 becomes 0 and any lower value rises by
            // one.
            if (GroupHintCountdown + 1 > 3)
            {
                GroupHintCountdown = 0;
            }
            else
            {
                GroupHintCountdown++;
            }

            if (EdgeHintCountdown + 1 > 3)
            {
                EdgeHintCountdown = 0;
            }
            else
            {
                EdgeHintCountdown++;
            }

            data.groupHintCountdown = GroupHintCountdown;
            data.edgeHintCountdown = EdgeHintCountdown;
        }

        bf.Serialize(file, data);
        file.Close();

        if (newHighscoreBonus)
        {
            UpdateGold(35);
        }

        // Recomputed so the play button shown next reflects any threshold the new total has just
        // crossed.
        SetPlayType();

        analyticsDict["session_score"] = scoreToAdd;
        analyticsDict["rewind_used"] = usedRewind;
        analyticsDict["total_score"] = TotalPlayerScore;
        analyticsDict["skin_used"] = skinManager.CurrentSkinData.SkinName;
        Analytics.CustomEvent("SessionComplete", analyticsDict);

        // Passes the final tile so C_ShowMainMenu can drop it onto the tower and fly its value
        // into the progress bar.
        ShowMainMenu(finalTile);
    }

    public void SaveSwipeTutorial()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Open(Application.persistentDataPath + saveFileLocation, FileMode.Open);

        // Sets both the saved flag and its mirror so the tutorial check in C_ShowMainMenu sees the
        // change without a reload.
        data.swipeTutorialComplete = true;
        SwipeTutorialComplete = true;

        bf.Serialize(file, data);
        file.Close();
    }

    public void SaveFirstUnlockTutorial()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Open(Application.persistentDataPath + saveFileLocation, FileMode.Open);

        data.firstUnlockTutorialComplete = true;
        FirstUnlockTutorialComplete = true;

        bf.Serialize(file, data);
        file.Close();

    }

    public void SaveCurrentSkin()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Open(Application.persistentDataPath + saveFileLocation, FileMode.Open);

        // Called on each Play click; JumpToLastPlayedSkin later reads the stored index.
        data.lastSkin = onSkin;

        bf.Serialize(file, data);
        file.Close();
    }

    public void SaveSoundSetting()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Open(Application.persistentDataPath + saveFileLocation, FileMode.Open);

        // Reads the static sound flag from SettingsManager, so the setting must be applied before
        // this save.
        data.sound = SettingsManager.SoundOn;

        bf.Serialize(file, data);
        file.Close();
    }

    public void SaveSwapSetting()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Open(Application.persistentDataPath + saveFileLocation, FileMode.Open);

        data.swap = inputManager.swapDirectionToggle;

        bf.Serialize(file, data);
        file.Close();
    }


    public void SaveGoldAmount()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Open(Application.persistentDataPath + saveFileLocation, FileMode.Open);

        data.gold = gold;

        bf.Serialize(file, data);
        file.Close();
    }

    public void SaveUndoAmount()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Open(Application.persistentDataPath + saveFileLocation, FileMode.Open);

        data.undo = undo;
        // Marks undo as saved at least once, which stops LoadData from granting the starting 3
        // again.
        data.initialUndoLoad = true;

        bf.Serialize(file, data);
        file.Close();

    }

    public void SaveSkinUnlock()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Open(Application.persistentDataPath + saveFileLocation, FileMode.Open);

        // Stores ownership only for the current skin and only for the paid skins listed here; any
        // other skin leaves the data unchanged.
        switch (skinManager.CurrentSkinData.SkinName)
        {

            case Skins.Animal:
                data.AnimalUnlocked = true;
                break;

            case Skins.Karasawa:
                data.KarasawaUnlocked = true;
                break;

            case Skins.Quavolia:
                data.QuavoliaUnlocked = true;
                break;

            case Skins.Obveren:
                data.ObverenUnlocked = true;
                break;

            case Skins.Telvarel:
                data.TelvarelUnlocked = true;
                break;
        }

        bf.Serialize(file, data);
        file.Close();
    }

    public void SaveSensitivity(float value)
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Open(Application.persistentDataPath + saveFileLocation, FileMode.Open);

        data.sensitivity = value;

        bf.Serialize(file, data);
        file.Close();
    }

    private void OverrideSaveForGroup()
    {
        // Sets the total to exactly the first threshold when bar 0 fills. Example: threshold 100
        // and a total of 130 leave the total at 100. SetPlayType then sees a total equal to the
        // threshold and offers the group tutorial.
        TotalPlayerScore = SkinUnlockValues[0];
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Open(Application.persistentDataPath + saveFileLocation, FileMode.Open);

        data.totalScore = TotalPlayerScore;

        bf.Serialize(file, data);
        file.Close();

    }

    private void OverrideSaveForEdge()
    {
        // Same as OverrideSaveForGroup but for the second threshold; called when bar 1 fills.
        TotalPlayerScore = SkinUnlockValues[1];
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Open(Application.persistentDataPath + saveFileLocation, FileMode.Open);

        data.totalScore = TotalPlayerScore;

        bf.Serialize(file, data);
        file.Close();

    }

    public void SkipTutorial()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Open(Application.persistentDataPath + saveFileLocation, FileMode.Open);

        // The in-memory mirrors are not updated because SoftReset reloads the scene, and Start
        // reads these values back from the file.
        data.totalScore = 300;
        data.groupTutorialComplete = true;
        data.edgeTutorialComplete = true;
        data.swipeTutorialComplete = true;

        bf.Serialize(file, data);
        file.Close();

        SoftReset();
    }
    #endregion

    #region Game Menu Tower 
    public void SpawnMenuShapes()
    {
        // Stacks the saved tiles bottom up and stops at the first null shape. Each tile's height
        // offset is the sum of the tiles already added, because GetMenuTowerHeight runs before the
        // Add.
        for (int i = 0; i < SavedShapes.Count; i++)
        {
            if (SavedShapes[i] == null)
            {
                break;
            }

            GameObject shapePrefab = skinManager.GetMenuShapPrefab(ConvertStringToShape(SavedShapes[i]));
            // Spawned at the camera's spawn point, then reparented and given its final local
            // position below.
            GameObject shape = Instantiate(shapePrefab, cameraManager.GetSpawnPosition(), Quaternion.identity);
            shape.transform.parent = MenuTower.transform;
            shape.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
            shape.GetComponent<GameTile>().skinManager = skinManager;
            shape.GetComponent<GameTile>().SetTileValue(SavedScores[i]);
            shape.GetComponentInChildren<Text>().color = skinManager.CurrentSkinData.UIMainColor;
            shape.tag = "MenuTile";
            float horizontalPos = 0.312f;
            // Rectangles are moved left or right by 0.312 at random, except under one skin where
            // they stay at their spawned x.
            if (shape.GetComponent<GameTile>().Shape == Shapes.Rectangle &&
                skinManager.CurrentSkinData.SkinName != Skins.Quavolia)
            {
                int sign = 1;
                if (UnityEngine.Random.Range(0, 1f) <= 0.5f)
                {
                    sign = -1;
                }
                shape.transform.localPosition = new Vector2(horizontalPos * sign, shape.transform.localPosition.y);
            }

            Vector2 groundPosition = cameraManager.GetGroundPosition();
            shape.transform.localPosition = new Vector2(shape.transform.localPosition.x, groundPosition.y + GetMenuTowerHeight());
            MenuTiles.Add(shape);
        }
    }
    /// <summary>
    /// Rebuilds every tile with the current skin's prefab while keeping its shape and value. The
    /// tiles are restacked from the ground using the summed heights, the old objects are destroyed,
    /// and the list is replaced.
    /// </summary>
    public void RespawnMenuShapes()
    {
        List<GameObject> tempMenuTiles = new List<GameObject>();
        float lastHeight = 0;
        Vector2 groundPosition = cameraManager.GetGroundPosition();

        for (int i = 0; i < MenuTiles.Count; i++)
        {
            Vector3 position = MenuTiles[i].transform.localPosition;
            GameTile oldTile = MenuTiles[i].GetComponent<GameTile>();
            GameObject shapePrefab = skinManager.GetMenuShapPrefab(oldTile.Shape);
            
            // Created off screen at (-100, -100) under the tower, then placed at its local stack
            // position on the next line.
            GameObject shape = Instantiate(shapePrefab, new Vector2(-100, -100), Quaternion.identity, MenuTower.transform);
            shape.transform.localPosition = new Vector2(0, groundPosition.y + lastHeight);
            shape.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
            shape.GetComponent<GameTile>().skinManager = skinManager;
            shape.GetComponent<GameTile>().SetTileValue(oldTile.TileValue);
            shape.GetComponentInChildren<Text>().color = skinManager.CurrentSkinData.UIMainColor;
            shape.tag = "MenuTile";
            float horizontalPos = 0.312f;
            if (shape.GetComponent<GameTile>().Shape == Shapes.Rectangle &&
                skinManager.CurrentSkinData.SkinName != Skins.Quavolia)
            {
                int sign = 1;
                if (UnityEngine.Random.Range(0, 1f) <= 0.5f)
                {
                    sign = -1;
                }
                shape.transform.localPosition = new Vector2(horizontalPos * sign, shape.transform.localPosition.y);
            }

            tempMenuTiles.Add(shape);
            // Adds this tile's height only after placing it, so the next tile sits on top of it.
            lastHeight += shape.GetComponent<GameTile>().TileHeight;

            Destroy(MenuTiles[i]);
        }

        MenuTiles = tempMenuTiles;
    }

    public float GetMenuTowerHeight()
    {
        // Returns 0 for an empty tower; otherwise the sum of every tile's TileHeight.
        float height = 0;
        foreach (GameObject tile in MenuTiles)
        {
            height += tile.GetComponent<GameTile>().TileHeight;
        }

        return height;
    }

    public string ConvertShapeToString(Shapes shape)
    {
        // Produces the lowercase names that ConvertStringToShape reads back. Any other shape is
        // stored as "none".
        if (shape == Shapes.Square)
        {
            return "square";
        }
        else if (shape == Shapes.Rectangle)
        {
            return "rectangle";
        }
        else if (shape == Shapes.Triangle)
        {
            return "triangle";
        }
        else if (shape == Shapes.Circle)
        {
            return "circle";
        }
        else
        {
            return "none";
        }
    }

    public Shapes ConvertStringToShape(string shape)
    {
        // Matching is exact and case-sensitive, so any other string, including null, gives
        // Shapes.None.
        if (shape == "square")
        {
            return Shapes.Square;
        }
        else if (shape == "rectangle")
        {
            return Shapes.Rectangle;
        }
        else if (shape == "triangle")
        {
            return Shapes.Triangle;
        }
        else if (shape == "circle")
        {
            return Shapes.Circle;
        }
        else
        {
            return Shapes.None;
        }
    }

    public void UpdateGold(int amount)
    {
        // Closes the purchase panel, but only when menu input is open, since ShowAdGoldButtons
        // checks MenuInputReady. No lower bound applies, so callers such as PremiumLockClicked
        // check the balance first.
        ShowAdGoldButtons(false);
        gold += amount;
        GoldCount.text = gold.ToString();
        SaveGoldAmount();
    }

    public void UpdateUndo(int amount)
    {

        ShowAdGoldButtons(false);
        undo += amount;
        // Negative results are clamped, so a large negative amount such as -9999 leaves exactly
        // zero.
        if (undo < 0)
        {
            undo = 0;
        }
        UndoCount.text = undo.ToString();
        SaveUndoAmount();
        // The numeric text is overwritten with "+" at zero. Any positive count also tells
        // GameManager to enable undo.
        if (undo == 0)
        {
            UndoCount.text = "+";
        }
        else
        {
            gameManager.EnableUndo();
        }
    }

    public void SetPlayType(bool returning = false)
    {
        // When the argument is true, the previous PlayType is kept. The checks run in order: a
        // total of exactly 0 gives First. Example with thresholds 100 and 250: a total of 120
        // without the group tutorial gives Group, and a total of 260 with only the group tutorial
        // done gives Edge.
        if (!returning)
        {
            if (TotalPlayerScore == 0)
            {
                PlayType = PlayButtonTypes.First;
            }
            else if (GroupTutorialComplete == false && TotalPlayerScore >= SkinUnlockValues[0])
            {
                PlayType = PlayButtonTypes.Group;
            }
            else if (EdgeTutorialComplete == false && TotalPlayerScore >= SkinUnlockValues[1])
            {
                PlayType = PlayButtonTypes.Edge;
            }
            else
            {
                PlayType = PlayButtonTypes.Normal;
            }
        }
    }

    IEnumerator C_AnimatePlayButton(bool show)
    {

        // The first call builds the outline. It also adds a CanvasScaler to Vectrosity's canvas
        // with a 1080x1920 reference that matches height, so the outline scales with the screen.
        if (vectorCanvas == null)
        {
            points.Clear();
            points.Add(PlayButtonPoints[0].anchoredPosition);
            points.Add(PlayButtonPoints[1].anchoredPosition);
            points.Add(PlayButtonPoints[2].anchoredPosition);
            points.Add(PlayButtonPoints[3].anchoredPosition);
            points.Add(PlayButtonPoints[0].anchoredPosition);
            playButtonLine = new VectorLine("playButtonLine", points, 17f, LineType.Continuous);
            skinManager.PlayLine = playButtonLine;
            playButtonLine.rectTransform.anchorMin = new Vector2(.5f, .5f);
            playButtonLine.rectTransform.anchorMax = new Vector2(.5f, .5f);
            playButtonLine.rectTransform.pivot = new Vector2(.5f, .5f);
            playButtonLine.joins = Joins.Weld;
            playButtonLine.color = skinManager.CurrentSkinData.UIMainColor;
            playButtonLine.Draw();
            playButtonLine.rectTransform.anchoredPosition = new Vector2(0, 0);

            vectorCanvas = playButtonLine.rectTransform.gameObject.GetComponentInParent<Canvas>();
            CanvasScaler canvasScaler = vectorCanvas.gameObject.AddComponent<CanvasScaler>();
            canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            canvasScaler.referenceResolution = new Vector2(1080, 1920);
            canvasScaler.matchWidthOrHeight = 1f;
        }


        // Show: over 0.25 s the left handles collapse onto max[0].x and the right handles onto
        // max[2].x at y 0, then over 0.75 s they spread to their corners. Hide runs the reverse:
        // 0.75 s back to the line, then 0.25 s to the origin.
        if (show == true)
        {
            float expandTime = .25f;
            LeanTween.move(PlayButtonPoints[0], new Vector2(PlayButtonMaxPoints[0].anchoredPosition.x, 0), expandTime).setEase(LeanTweenType.easeOutQuad);
            LeanTween.move(PlayButtonPoints[1], new Vector2(PlayButtonMaxPoints[0].anchoredPosition.x, 0), expandTime).setEase(LeanTweenType.easeOutQuad);
            LeanTween.move(PlayButtonPoints[2], new Vector2(PlayButtonMaxPoints[2].anchoredPosition.x, 0), expandTime).setEase(LeanTweenType.easeOutQuad);
            LeanTween.move(PlayButtonPoints[3], new Vector2(PlayButtonMaxPoints[2].anchoredPosition.x, 0), expandTime).setEase(LeanTweenType.easeOutQuad);

            float spreadTime = .75f;
            LeanTween.move(PlayButtonPoints[0], PlayButtonMaxPoints[0].anchoredPosition, spreadTime).setEase(LeanTweenType.easeOutQuad).setDelay(expandTime);
            LeanTween.move(PlayButtonPoints[1], PlayButtonMaxPoints[1].anchoredPosition, spreadTime).setEase(LeanTweenType.easeOutQuad).setDelay(expandTime);
            LeanTween.move(PlayButtonPoints[2], PlayButtonMaxPoints[2].anchoredPosition, spreadTime).setEase(LeanTweenType.easeOutQuad).setDelay(expandTime);
            LeanTween.move(PlayButtonPoints[3], PlayButtonMaxPoints[3].anchoredPosition, spreadTime).setEase(LeanTweenType.easeOutQuad).setDelay(expandTime);
        }
        else
        {
            float compressTime = .75f;
            LeanTween.move(PlayButtonPoints[0], new Vector2(PlayButtonMaxPoints[0].anchoredPosition.x, 0), compressTime);
            LeanTween.move(PlayButtonPoints[1], new Vector2(PlayButtonMaxPoints[0].anchoredPosition.x, 0), compressTime);
            LeanTween.move(PlayButtonPoints[2], new Vector2(PlayButtonMaxPoints[2].anchoredPosition.x, 0), compressTime);
            LeanTween.move(PlayButtonPoints[3], new Vector2(PlayButtonMaxPoints[2].anchoredPosition.x, 0), compressTime);

            float retractTime = .25f;
            LeanTween.move(PlayButtonPoints[0], Vector2.zero, retractTime).setDelay(compressTime);
            LeanTween.move(PlayButtonPoints[1], Vector2.zero, retractTime).setDelay(compressTime);
            LeanTween.move(PlayButtonPoints[2], Vector2.zero, retractTime).setDelay(compressTime);
            LeanTween.move(PlayButtonPoints[3], Vector2.zero, retractTime).setDelay(compressTime);
        }

        // Copies the tweened handle positions into the line every frame for two seconds, which
        // covers the one second of tweens, so the outline follows them.
        float elapsedTime = 0;
        while (elapsedTime < 2f)
        {
            points[0] = PlayButtonPoints[0].anchoredPosition;
            points[1] = PlayButtonPoints[1].anchoredPosition;
            points[2] = PlayButtonPoints[2].anchoredPosition;
            points[3] = PlayButtonPoints[3].anchoredPosition;
            points[4] = PlayButtonPoints[0].anchoredPosition;
            playButtonLine.Draw();
            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }

    public void ShowPlayButton(bool show)
    {
        StartCoroutine(C_ShowPlayButton(show));
    }

    IEnumerator C_ShowPlayButton(bool show)
    {
        // For First and Normal, showing waits for the full two-second outline animation before the
        // animated button appears. Hiding fades the button first and then retracts the outline.
        if (PlayType == PlayButtonTypes.First || PlayType == PlayButtonTypes.Normal)
        {
            if (show == true)
            {
                yield return StartCoroutine(C_AnimatePlayButton(true));
                PlayButtonNormal.gameObject.SetActive(true);
                PlayButton.SetTrigger("Show");
                audioManager.PlayPlayButton();
            }
            else
            {
                PlayButton.SetTrigger("Hide");
                yield return new WaitForSeconds(1f);
                PlayButtonNormal.gameObject.SetActive(false);
                yield return StartCoroutine(C_AnimatePlayButton(false));
            }
        }
        else
        {
            // Group and Edge use their own buttons. Each flies from its tutorial icon to the
            // centre, scaling from 0.2 to 1 and turning 180 degrees about x in 1.5 s, and a
            // zero-length tween delayed by 1.5 s then snaps the rotation back to 0.
            RectTransform targetButton = PlayType == PlayButtonTypes.Group ? PlayButtonGroup : PlayButtonEdge;
            RectTransform targetIcon = PlayType == PlayButtonTypes.Group ? GroupTutorialIcon : EdgeTutorialIcon;

            if (show == true)
            {
                targetButton.gameObject.SetActive(true);
                targetButton.transform.localScale = new Vector2(.2f, .2f);
                targetButton.transform.position = targetIcon.transform.position;
                LeanTween.move(targetButton, new Vector2(0f, 0f), 1.5f).setEase(LeanTweenType.easeInOutQuad);
                LeanTween.scale(targetButton, new Vector2(1f, 1f), 1.5f).setEase(LeanTweenType.easeInOutQuad);
                LeanTween.rotate(targetButton.gameObject, new Vector2(180f, 0f), 1.5f).setEase(LeanTweenType.easeInOutQuad);
                LeanTween.rotate(targetButton.gameObject, new Vector2(0f, 0f), 0f).setDelay(1.5f);
            }
            else
            {
                // Hiding destroys this button when the tween completes, so it can be shown only
                // once per scene load.
                LeanTween.move(targetButton, new Vector2(0f, 200f), 1f).setEase(LeanTweenType.easeOutQuad).setDestroyOnComplete(true);
                LeanTween.alpha(targetButton, 0f, 1f).setEase(LeanTweenType.easeOutQuad);
            }

        }
    }

    public void PlayButtonClicked()
    {
        // Only this entry point plays the start sound and saves the current skin; the three
        // type-specific handlers below do neither.
        if (MenuInputReady)
        {


            audioManager.PlayGameStart();
            SaveCurrentSkin();
            switch (PlayType)
            {
                case PlayButtonTypes.First:
                    StartCoroutine(C_PlayButtonClicked(PlayButtonTypes.First));
                    break;

                case PlayButtonTypes.Group:
                    StartCoroutine(C_PlayButtonClicked(PlayButtonTypes.Group));
                    break;

                case PlayButtonTypes.Edge:
                    StartCoroutine(C_PlayButtonClicked(PlayButtonTypes.Edge));
                    break;

                default:
                    StartCoroutine(C_PlayButtonClicked(PlayButtonTypes.Normal));
                    break;
            }
        }
    }
    public void FirstPlayButtonClicked()
    {
        if (MenuInputReady)
        {
            StartCoroutine(C_PlayButtonClicked(PlayButtonTypes.First));
        }
    }

    public void GroupPlayButtonClicked()
    {
        if (MenuInputReady)
        {
            StartCoroutine(C_PlayButtonClicked(PlayButtonTypes.Group));
        }
    }

    public void EdgePlayButtonClicked()
    {
        if (MenuInputReady)
        {
            StartCoroutine(C_PlayButtonClicked(PlayButtonTypes.Edge));
        }
    }

    IEnumerator C_PlayButtonClicked(PlayButtonTypes type)
    {
        // Closes input first so repeated clicks cannot start a second run. The play button hide is
        // not awaited, but the one-second menu hide is, before the game type is set.
        MenuInputReady = false;
        ShowPlayButton(false);
        yield return StartCoroutine(C_HideMainMenu());

        if (type == PlayButtonTypes.Normal)
        {
            gameManager.GameType = GameManager.GameTypes.Normal;
        }

        if (type == PlayButtonTypes.First)
        {
            gameManager.GameType = GameManager.GameTypes.FirstPlayTutorial;
        }

        if (type == PlayButtonTypes.Group)
        {
            gameManager.GameType = GameManager.GameTypes.GroupTutorial;
        }

        if (type == PlayButtonTypes.Edge)
        {
            gameManager.GameType = GameManager.GameTypes.EdgeTutorial;
        }


        gameManager.GameSetup();
    }

    public void PremiumLockClicked()
    {
        // The skin's cost is truncated to int. Example: a cost of 500 with 420 gold opens the
        // ad/gold panel instead of buying.
        int goldCost = (int)skinManager.CurrentSkinData.Cost;
        if (gold >= goldCost)
        {
            UpdateGold(-goldCost);
            PlayButtonLocked.gameObject.SetActive(false);
            // Ownership is set in memory and saved, so the skin stays unlocked after a reload.
            skinManager.CurrentSkinData.Owned = true;
            SaveSkinUnlock();
            RipplePlayButton();
            JumpToSkinButton.SetActive(false);

            skinDict["skin_name"] = skinManager.CurrentSkinData.SkinName;
            Analytics.CustomEvent("SkinPurchased", skinDict);
        }
        else
        {
            ShowAdGoldButtons(true);
        }
    }


    /****AD and GOLD BUTTONS STATE HANDLING******/
    public void ShowAdGoldButtons(bool show)
    {
        // Closes the gate while the panel animates. C_ShowAdGoldButtons reopens it only when the
        // game state is MainMenu.
        if (MenuInputReady)
        {
            MenuInputReady = false;
            StartCoroutine(C_ShowAdGoldButtons(show));
        }
    }

    public void RewindAdGoldButtons(bool show)
    {
        // Called outside the main menu, so it skips the MenuInputReady gate.
        StartCoroutine(C_ShowAdGoldButtons(show));
    }

    public void ShowUndoBuyButton(bool show)
    {
        StartCoroutine(C_ShowAdGoldButtons(show));
    }

    public void CloseAdGoldButtons()
    {
        // Routes the close to the variant that suits the current state, since only the MainMenu
        // path goes through the input gate.
        if (gameManager.GameState == GameManager.GameStates.MainMenu)
        {
            ShowAdGoldButtons(false);
        }

        if (gameManager.GameState == GameManager.GameStates.GameOver)
        {
            RewindAdGoldButtons(false);
        }

        if (gameManager.GameState == GameManager.GameStates.Gameplay)
        {
            ShowUndoBuyButton(false);
        }
    }

    IEnumerator C_ShowAdGoldButtons(bool show)
    {
        print("SHOW ADS OPTIONS: " + show);
        // Showing activates the buttons before they scale in; hiding blanks the labels and undo
        // buttons at once and deactivates the buttons after the shrink.
        if (show)
        {
            AdButton.gameObject.SetActive(true);
            GoldButton.gameObject.SetActive(true);
            GoldSkinButton.gameObject.SetActive(true);
            GoldCloseButton.gameObject.SetActive(true);

        }
        else
        {
            AdButtonText.text = string.Empty;
            GoldButtonText.text = string.Empty;
            GoldSkinButtonText.text = string.Empty;
            UndoButton1.alpha = 0;
            UndoButton2.alpha = 0;
            UndoButton3.alpha = 0;
        }


        float menuInputDelay = .5f;
        float scale = show ? 1 : 0;

        // Scales only x, to 1 or 0, using AdButton's y for every button. setUseEstimatedTime makes
        // these tweens run on real time rather than scaled time.
        LeanTween.scale(AdButton, new Vector2(scale, AdButton.localScale.y), menuInputDelay).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);
        LeanTween.scale(GoldButton, new Vector2(scale, AdButton.localScale.y), menuInputDelay).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);
        LeanTween.scale(GoldSkinButton, new Vector2(scale, AdButton.localScale.y), menuInputDelay).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);
        LeanTween.scale(GoldCloseButton, new Vector2(scale, AdButton.localScale.y), menuInputDelay).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);

        // The labels are cleared and then filled by game state: main menu and game over show ad
        // and gold offers, while gameplay shows the undo purchase buttons.
        if (show)
        {
            AdButtonText.text = string.Empty;
            GoldButtonText.text = string.Empty;
            GoldSkinButtonText.text = string.Empty;
            UndoButton1.alpha = 0;
            UndoButton2.alpha = 0;
            UndoButton3.alpha = 0;

            if (gameManager.GameState == GameManager.GameStates.MainMenu)
            {
                if (isAdLocked)
                {
                    AdButtonText.text = "No More Ads";
                    AdLock.SetActive(true);
                    AdLock.GetComponentInParent<Button>().interactable = false;
                }
                else
                {
                    AdButtonText.text = "PLAY VIDEO\n+ 50 GOLD";
                    AdLock.SetActive(false);
                    AdLock.GetComponentInParent<Button>().interactable = true;
                }

                GoldButtonText.text = "750 GOLD AT $1.99";
                GoldSkinButtonText.text = "2500 GOLD AT $3.99";
            }

            else if (gameManager.GameState == GameManager.GameStates.GameOver)
            {
                if (isAdLocked)
                {
                    AdButtonText.text = "No More Ads";
                    AdLock.SetActive(true);
                    AdLock.GetComponentInParent<Button>().interactable = false;
                }
                else
                {
                    AdButtonText.text = "PLAY VIDEO\n+ 50 GOLD";
                    AdLock.SetActive(false);
                    AdLock.GetComponentInParent<Button>().interactable = true;
                }

                GoldButtonText.text = "300 GOLD AT $0.99";
                GoldSkinButtonText.text = "2500 GOLD AT $3.99";
            }

            else if (gameManager.GameState == GameManager.GameStates.Gameplay)
            {
                if (isAdLocked)
                {
                    AdButtonText.text = "No More Ads";
                    UndoButton1.alpha = 0;
                    AdLock.SetActive(true);
                    AdLock.GetComponentInParent<Button>().interactable = false;
                }
                else
                {
                    UndoButton1.alpha = 1;
                    AdLock.SetActive(false);
                    AdLock.GetComponentInParent<Button>().interactable = true;
                }

                UndoButton2.alpha = 1;
                UndoButton3.alpha = 1;
            }
        }

        // Waits on realtimeSinceStartup so the wait also ends when Time.timeScale is 0, which
        // WaitForSeconds would not.
        float waitTime = Time.realtimeSinceStartup + menuInputDelay;
        yield return new WaitWhile(() => Time.realtimeSinceStartup < waitTime);

        // In the menu, skin swapping is allowed only while the panel is closed. During gameplay,
        // play input resumes only on close, and time scale is set back to 1 either way.
        if (gameManager.GameState == GameManager.GameStates.MainMenu)
        {
            AllowSkinSwap(!show);
            MenuInputReady = true;
        }

        if (gameManager.GameState == GameManager.GameStates.Gameplay)
        {
            gameManager.InputReady = !show;
            Time.timeScale = 1;
        }

        if (!show)
        {
            AdButton.gameObject.SetActive(false);
            GoldButton.gameObject.SetActive(false);
            GoldSkinButton.gameObject.SetActive(false);
            GoldCloseButton.gameObject.SetActive(false);

            // Closing the panel at game over hands control back to GameManager's rewind flow.
            if (gameManager.GameState == GameManager.GameStates.GameOver)
            {
                gameManager.ResumeRewind();
            }
        }
    }

    public void RipplePlayButton()
    {
        StartCoroutine(C_RipplePlayButton());
    }

    IEnumerator C_RipplePlayButton()
    {
        // The frame grows over 1.25 s and fades out between 0.75 s and 1 s. Its scale and alpha
        // are then restored at once and it is deactivated, so each ripple starts from the same
        // state.
        Vector2 originalSize = TutorialFrame.transform.localScale;
        print(originalSize.x);
        TutorialFrame.gameObject.SetActive(true);
        LeanTween.scale(TutorialFrame.rectTransform, new Vector2(1.594986f, 1.63113f), 1.25f).setEase(LeanTweenType.easeOutQuad);
        LeanTween.alpha(TutorialFrame.rectTransform, 0f, .25f).setDelay(.75f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(1.25f);
        LeanTween.scale(TutorialFrame.rectTransform, originalSize, 0f);
        LeanTween.alpha(TutorialFrame.rectTransform, 1f, 0);
        TutorialFrame.gameObject.SetActive(false);
    }

    #endregion

    public void ArrowTap(int direction)
    {
        print("ARROW TAP");
        // Gated here by MenuInputReady; SkinSwap also requires the edge tutorial to be done and
        // swapping to be allowed.
        if (MenuInputReady)
        {
            SkinSwap(direction);
        }
    }

    public void SkinSwap(int direction)
    {
        // Swiping and arrows do nothing until the edge tutorial is complete.
        if (EdgeTutorialComplete && canSwipeSwap)
        {
            StartCoroutine(C_SkinSwap(direction));
        }
    }

    IEnumerator C_SkinSwap(int direction)
    {
        // The tutorial override lets scripted swaps run while the normal gate is closed.
        if (MenuInputReady || MenuInputReadyOverride)
        {
            MenuInputReady = false;
            int totalAvailableSkins = skinManager.SkinOrder.Length;
            // Wraps at both ends, without modulo. With 5 skins, 4 + 1 gives 0 and 0 - 1 gives 4,
            // while 4 + 2 gives 0, not 1.
            onSkin += direction;
            if (onSkin >= totalAvailableSkins)
            {
                onSkin = 0;
            }
            else if (onSkin <= -1)
            {
                onSkin = totalAvailableSkins - 1;
            }

            // Only a direction of exactly 1 brings the curtain in from the right; any other value,
            // such as 2, brings it in from the left. It leaves from the opposite side.
            float startX = direction == 1 ? 1080 : -1080;
            float endX = -startX;

            LeanTween.move(Curtain, new Vector2(startX, 0f), 0f);
            LeanTween.move(Curtain, new Vector2(0f, 0f), .5f).setEase(LeanTweenType.easeOutQuad);
            yield return new WaitForSeconds(.5f);

            // The skin is changed and the tiles rebuilt while the curtain covers the screen.
            // ChangeSkin is not told to jump because onSkin is already updated.
            ChangeSkin(direction);
            RespawnMenuShapes();
            LockSkin();

            yield return new WaitForSeconds(.25f);
            LeanTween.move(Curtain, new Vector2(endX, 0f), .5f).setEase(LeanTweenType.easeInOutQuad);
            // Input stays closed for a further second while the curtain exits.
            yield return new WaitForSeconds(1f);
            MenuInputReady = true;
        }
    }

    public void ChangeSkin(int direction = 1, bool jumpToSkin = false)
    {

        // With jumpToSkin the argument is an absolute index, so onSkin is set directly; otherwise
        // onSkin is expected to be set already and `direction` only goes to SetNewSkin.
        if (jumpToSkin)
        {
            onSkin = direction;
        }

        Skins newSkin = skinManager.SkinOrder[onSkin];

        skinManager.SetNewSkin(newSkin, direction);
        FixMenuTilePositions();
        UpdateMenuInfo();
    }

    public void FixMenuTilePositions()
    {
        // Restacks every tile from the ground by summed heights, keeping each x, since the new
        // skin's tiles may have different heights.
        float height = 0;
        for (int i = 0; i < MenuTiles.Count; i++)
        {
            Transform tile = MenuTiles[i].transform;
            tile.localPosition = new Vector2(tile.localPosition.x, cameraManager.GetGroundPosition().y + height);
            height += MenuTiles[i].GetComponent<GameTile>().TileHeight;
        }
    }

    /*Hides all the Main Menu UI Elements, such as Skin Name, Author, Gold (not Menu Tower, managed by show) */
    public void ShowMenuInfo(bool show)
    {
        // Skin swapping is allowed only while the info is shown and the edge tutorial is complete.
        if(show == true && EdgeTutorialComplete == true)
        {
            AllowSkinSwap(true);
        }
        else
        {
            AllowSkinSwap(false);
        }
        Page.gameObject.SetActive(show);
        Title.gameObject.SetActive(show);
        Author.gameObject.SetActive(show);
        Social.gameObject.SetActive(show);
        By.gameObject.SetActive(show);
        GoldCount.gameObject.SetActive(show);
        GoldIcon.gameObject.SetActive(show);
    }

    public void UpdateMenuInfo()
    {
        Title.color = skinManager.CurrentSkinData.TitleColor;
        Author.color = skinManager.CurrentSkinData.TitleColor;
        By.color = skinManager.CurrentSkinData.TitleColor;
        LeftArrow.color = skinManager.CurrentSkinData.TitleColor;
        RightArrow.color = skinManager.CurrentSkinData.TitleColor;
        // One-based page count. Example: onSkin 0 with six skins shows "1 / 6".
        Page.text = (onSkin + 1).ToString() + " / " + skinManager.SkinOrder.Length;
        Title.text = skinManager.CurrentSkinData.Title.ToUpper();
        Author.text = skinManager.CurrentSkinData.Author.ToUpper();
        Social.text = skinManager.CurrentSkinData.Social.ToUpper();
    }

    public void LockSkin(bool tutorialOverride = false)
    {
        // A free skin (cost 0) shows the score lock, for example "120\n/\n300". A priced skin
        // shows its gold price. The jump button appears for either lock; a negative cost changes
        // neither lock.
        if (skinManager.CurrentSkinData.Owned == false || tutorialOverride)
        {
            if (skinManager.CurrentSkinData.Cost == 0)
            {
                PlayButtonScoreLocked.gameObject.SetActive(true);
                LockScore.text = TotalPlayerScore.ToString() + "\n/\n" + skinManager.CurrentSkinData.Score.ToString();
                PlayButtonLocked.gameObject.SetActive(false);
            }
            else if (skinManager.CurrentSkinData.Cost > 0)
            {
                PlayButtonScoreLocked.gameObject.SetActive(false);
                LockPrice.text = skinManager.CurrentSkinData.Cost.ToString();
                PlayButtonLocked.gameObject.SetActive(true);
            }
            JumpToSkinButton.SetActive(true);
        }
        else
        {
            JumpToSkinButton.SetActive(false);
            PlayButtonScoreLocked.gameObject.SetActive(false);
            PlayButtonLocked.gameObject.SetActive(false);
        }
    }

    public void UnlockScoreSkin()
    {
        // Each score skin becomes owned once the total reaches its threshold. Ownership is only
        // ever granted here, never taken away.
        if (TotalPlayerScore >= skinManager.SepiaSkinData.Score)
        {
            skinManager.SepiaSkinData.Owned = true;
        }

        if (TotalPlayerScore >= skinManager.WireframeSkinData.Score)
        {
            skinManager.WireframeSkinData.Owned = true;
        }

        if (TotalPlayerScore >= skinManager.KuehSkinData.Score)
        {
            skinManager.KuehSkinData.Owned = true;
        }

        if (TotalPlayerScore >= skinManager.RebekaSkinData.Score)
        {
            skinManager.RebekaSkinData.Owned = true;
        }
    }

    public void AllowSkinSwap(bool allow)
    {
        canSwipeSwap = allow;
        // The arrows appear and disappear with the swipe flag, so both input paths stay in step.
        LeftArrow.gameObject.SetActive(allow);
        RightArrow.gameObject.SetActive(allow);
    }

    public void JumpToLastPlayedSkin()
    {
        StartCoroutine(C_JumpToLastPlayedSkin());
    }

    IEnumerator C_JumpToLastPlayedSkin()
    {
        MenuInputReady = false;

        // The curtain enters from the right when the saved skin lies at a higher index, and from
        // the left otherwise.
        float startX = data.lastSkin > onSkin ? 1080 : -1080;
        float endX = -startX;

        LeanTween.move(Curtain, new Vector2(startX, 0f), 0f);
        LeanTween.move(Curtain, new Vector2(0f, 0f), .5f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(.5f);

        onSkin = data.lastSkin;
        ChangeSkin(onSkin, true);
        RespawnMenuShapes();
        LockSkin();

        yield return new WaitForSeconds(.25f);
        LeanTween.move(Curtain, new Vector2(endX, 0f), .5f).setEase(LeanTweenType.easeInOutQuad);
        // Unlike C_SkinSwap, input reopens as soon as the curtain starts leaving, without waiting
        // for it.
        MenuInputReady = true;
    }

    public void SetProgress()
    {
        // Image.fillAmount is clamped to 0..1. Example with thresholds 100 and 250 and a last
        // value of 1000: a total of 300 gives bars of 1, 1 and 0.3.
        ProgressBars[0].fillAmount = GetProgressPercentage(0);

        // The later bars fill only once the total is strictly above the previous threshold;
        // otherwise they keep their current fill.
        if (TotalPlayerScore > SkinUnlockValues[0])
        {
            ProgressBars[1].fillAmount = GetProgressPercentage(1);
        }

        if (TotalPlayerScore > SkinUnlockValues[1])
        {
            ProgressBars[2].fillAmount = GetProgressPercentage(2);
        }

        ProgressBarsMask[0].fillAmount = ProgressBars[0].fillAmount;
        ProgressBarsMask[1].fillAmount = ProgressBars[1].fillAmount;
        ProgressBarsMask[2].fillAmount = ProgressBars[2].fillAmount;

        UnlockScoreSkin();
    }

    private float GetProgressPercentage(int barIndex)
    {
        // Each bar's value is the total divided by its threshold. Bars 1 and 2 return 0 unless the
        // bar before them is already full.
        if (barIndex == 0)
        {
            return TotalPlayerScore / SkinUnlockValues[0];
        }

        else if (barIndex == 1 && ProgressBars[0].fillAmount == 1f)
        {
            return TotalPlayerScore / SkinUnlockValues[1];
        }

        else if (barIndex == 2 && ProgressBars[1].fillAmount == 1f)
        {
            // Bar 2 uses the last threshold in the list rather than index 2.
            return TotalPlayerScore / SkinUnlockValues[SkinUnlockValues.Count - 1];
        }

        return 0f;
    }

    private float GetProgressFillAmount(int barIndex)
    {
        return ProgressBars[barIndex].fillAmount;
    }

    IEnumerator C_UpdateProgress()
    {

        // Animates only the first unfinished bar, checked from the highest. When bar 0 or 1 fills
        // here, the total is reset to that bar's threshold. Example: threshold 100, total from 70
        // to 130: bar 0 fills and the total is saved as 100.
        if (ProgressBars[1].fillAmount == 1 && ProgressBars[2].fillAmount < 1)
        {
            yield return StartCoroutine(C_AnimateProgressBar(ProgressBars[2], ProgressBarsMask[2], GetProgressPercentage(2)));
        }
        else if (ProgressBars[0].fillAmount == 1 && ProgressBars[1].fillAmount < 1)
        {
            yield return StartCoroutine(C_AnimateProgressBar(ProgressBars[1], ProgressBarsMask[1], GetProgressPercentage(1)));
            if (ProgressBars[1].fillAmount == 1)
            {
                OverrideSaveForEdge();
            }
        }
        else if (ProgressBars[0].fillAmount < 1)
        {
            yield return StartCoroutine(C_AnimateProgressBar(ProgressBars[0], ProgressBarsMask[0], GetProgressPercentage(0)));

            if (ProgressBars[0].fillAmount == 1)
            {
                OverrideSaveForGroup();
            }
        }

        UnlockScoreSkin();
    }

    IEnumerator C_AnimateProgressBar(Image bar, Image mask, float percentage)
    {
        float timer = 0f;
        while (timer < 1.5f)
        {
            timer += Time.deltaTime;
            // The lerp factor grows with the timer, so the fill reaches the target by one second.
            // Once the bar is full, the loop stops yielding and finishes its remaining passes
            // within that frame.
            bar.fillAmount = Mathf.Lerp(bar.fillAmount, percentage, timer);
            mask.fillAmount = Mathf.Lerp(mask.fillAmount, percentage, timer);
            if (bar.fillAmount < 1f)
            {
                yield return new WaitForEndOfFrame();
            }
        }

    }

    void FlyTopTileValue()
    {
        StartCoroutine(C_FlyTopTileValue());
    }

    IEnumerator C_FlyTopTileValue()
    {
        // The value comes from a float's ToString, so every character, including any decimal
        // point, takes its own fly-text slot; FlyText needs at least as many entries as there are
        // characters.
        GameObject topMenuTile = MenuTiles[MenuTiles.Count - 1];
        string topTileValue = topMenuTile.GetComponent<GameTile>().TileValue.ToString();
        Text referenceText = topMenuTile.GetComponentInChildren<Text>();
        Font referenceFont = referenceText.font;
        int referenceSize = referenceText.fontSize;
        Color referenceColor = referenceText.color;

        // TILE VALUE STRING
        for (int i = 0; i < FlyText.Count; i++)
        {
            // Every fly-text label takes the top tile's font, size and colour, so the digits look
            // like the tile's own text.
            Text t = FlyText[i].GetComponentInChildren<Text>();
            t.font = referenceFont;
            t.fontSize = referenceSize;
            t.color = referenceColor;
        }

        // Each label gets its digit at its own position, padded with "x" to the same length.
        // Example: 42 gives "4x" and "x2". Values longer than four characters set no text.
        switch (topTileValue.Length)
        {
            case 1:
                FlyText[0].GetComponentInChildren<Text>().text = topTileValue;
                break;

            case 2:
                FlyText[0].GetComponentInChildren<Text>().text = topTileValue[0].ToString() + "x";
                FlyText[1].GetComponentInChildren<Text>().text = "x" + topTileValue[1].ToString();
                break;

            case 3:
                FlyText[0].GetComponentInChildren<Text>().text = topTileValue[0].ToString() + "xx";
                FlyText[1].GetComponentInChildren<Text>().text = "x" + topTileValue[1].ToString() + "x";
                FlyText[2].GetComponentInChildren<Text>().text = "xx" + topTileValue[2].ToString();
                break;

            case 4:
                FlyText[0].GetComponentInChildren<Text>().text = topTileValue[0].ToString() + "xxx";
                FlyText[1].GetComponentInChildren<Text>().text = "x" + topTileValue[1].ToString() + "xx";
                FlyText[2].GetComponentInChildren<Text>().text = "xx" + topTileValue[2].ToString() + "x";
                FlyText[3].GetComponentInChildren<Text>().text = "xxx" + topTileValue[3].ToString();
                break;

            default:
                break;
        }


        // The labels sit on the tile's face at z -0.258, and the tile's own text is cleared so
        // each digit appears to lift off it.
        for (int i = 0; i < topTileValue.Length; i++)
        {
            FlyText[i].transform.SetParent(topMenuTile.transform);
            FlyText[i].transform.localPosition = new Vector3(0f, 0f, -.258f);
            FlyText[i].transform.localEulerAngles = Vector3.zero;
        }

        referenceText.text = string.Empty;
        float waitTime = 0;
        // COUNT FROM LEFT
        for (int i = 0; i < topTileValue.Length; i++)
        {

            LeanTween.scale(FlyText[i].gameObject, new Vector3(.015f, .015f, .015f), .25f).setEase(LeanTweenType.easeOutQuad);

            // Targets the next unfinished bar: 0 normally, 1 once bar 0 is full, and 2 once bar 1
            // is full.
            int progressBar = 0;

            if (GetProgressFillAmount(0) == 1)
            {
                progressBar = 1;
            }
            if (GetProgressFillAmount(1) == 1)
            {
                progressBar = 2;
            }

            // Converts the bar's left and right ends with ScreenToWorldPoint, reading the bar's
            // transform position as screen coordinates.
            Vector3 fromLocationLeft = Camera.main.ScreenToWorldPoint(new Vector3(ProgressBars[progressBar].transform.position.x - (ProgressBars[progressBar].rectTransform.rect.width / 2), ProgressBars[progressBar].transform.position.y, ProgressBars[progressBar].transform.position.z));
            Vector3 fromLocationRight = Camera.main.ScreenToWorldPoint(new Vector3(ProgressBars[progressBar].transform.position.x + (ProgressBars[progressBar].rectTransform.rect.width / 2), ProgressBars[progressBar].transform.position.y, ProgressBars[progressBar].transform.position.z));
            

            // Aims slightly inside the fill edge. Example: ends at x -2 and 2 with fill 0.5 give a
            // target of -2 + 4 * 0.48 = -0.08.
            float toLocation = fromLocationLeft.x + ((fromLocationRight.x - fromLocationLeft.x) * (GetProgressFillAmount(progressBar) - 0.02f));

            // The digits leave 0.25 s apart, after the 0.25 s scale-up, and shrink to nothing as
            // they fly.
            LeanTween.move(FlyText[i].gameObject, new Vector3(toLocation, fromLocationLeft.y, fromLocationLeft.z), .5f).setDelay(.25f + (i * .25f));
            LeanTween.scale(FlyText[i].gameObject, Vector3.zero, .5f).setDelay(.25f + (i * .25f));

            if (i == topTileValue.Length - 1)
            {
                // The wait is half a second per digit after the first. Example: three digits wait
                // 1.0 s, plus the 0.2 s below.
                waitTime = i * .5f;
            }
        }

        yield return new WaitForSeconds(waitTime);

        yield return new WaitForSeconds(.2f);

        for (int i = 0; i < topTileValue.Length; i++)
        {
            // Detached again so the labels survive changes to the tower, and the tile's own value
            // text is restored.
            FlyText[i].gameObject.transform.SetParent(null, false);
        }

        referenceText.text = topTileValue;
    }

    public void SavePlayerTower(List<GameObject> gameTiles, List<int> actions)
    {

        // Only Normal runs are saved for resuming; tutorial runs leave the file unchanged.
        if (gameManager.GameType == GameManager.GameTypes.Normal)
        {
            playerTower.RewindUsed = gameManager.rewindOnce;
            playerTower.UndoAvailable = gameManager.UndoAvailable;

            #region Actions
            playerTower.Actions.Clear();
            // New lists are made so later changes to the caller's lists or to ActionsManager do
            // not alter the saved tower.
            playerTower.Actions = new List<int>(actions);
            playerTower.ActionList.Clear();
            playerTower.ActionValues.Clear();
            playerTower.ActionList = new List<ActionsManager.Action>(actionManager.ActionList);
            playerTower.ActionValues = new List<int>(actionManager.ActionValues);
            #endregion

            #region Player Tower
            playerTower.Shapes.Clear();
            playerTower.Values.Clear();
            playerTower.GroupIndex = -1;
            playerTower.GroupShapes.Clear();
            playerTower.GroupValues.Clear();



            for (int i = 0; i < gameTiles.Count; i++)
            {
                GameTile tile = gameTiles[i].GetComponent<GameTile>();
                playerTower.Shapes.Add(tile.Shape);
                playerTower.Values.Add(tile.TileValue);

                // A tile with more than one part is a group. Its index is recorded, with the last
                // such tile winning, and only children tagged "GroupTile" are kept;
                // GetComponentsInChildren also returns the parent tile itself.
                if (tile.TileCount > 1)
                {
                    playerTower.GroupIndex = i;
                    GameTile[] innerTiles = tile.gameObject.GetComponentsInChildren<GameTile>();
                    foreach (GameTile innerTile in innerTiles)
                    {
                        if (innerTile.gameObject.tag == "GroupTile")
                        {
                            playerTower.GroupShapes.Add(innerTile.Shape);
                            playerTower.GroupValues.Add(innerTile.TileValue);
                        }
                    }
                }
            }

            BinaryFormatter bf = new BinaryFormatter();
            // Relies on LoadPlayerTower having created this file, since FileMode.Open does not
            // create it.
            FileStream file = File.Open(Application.persistentDataPath + playerTowerFileLocation, FileMode.Open);
            bf.Serialize(file, playerTower);
            file.Close();
            #endregion
        }
    }

    public void LoadPlayerTower()
    {
        // A missing file is created holding an empty tower, then read back through the same path
        // as an existing one.
        if (File.Exists(Application.persistentDataPath + playerTowerFileLocation) == false)
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Create(Application.persistentDataPath + playerTowerFileLocation);
            EmptyPlayerTower(true);
            bf.Serialize(file, playerTower);
            file.Close();
        }

        BinaryFormatter towerFormatter = new BinaryFormatter();
        FileStream towersFile = File.Open(Application.persistentDataPath + playerTowerFileLocation, FileMode.Open);
        playerTower = (PlayerTower)towerFormatter.Deserialize(towersFile);
        towersFile.Close();

        // Hands the saved action history back to ActionsManager before play can resume.
        actionManager.OverrideActions(playerTower.ActionList, playerTower.ActionValues);

        // The first slot is always present, because an empty tower holds nine None slots, so this
        // is a plain "has a saved run" test.
        if (playerTower.Shapes[0] != Shapes.None)
        {
            returning = true;
        }
    }

    public void EmptyPlayerTower(bool creatingNewFile = false)
    {
        playerTower.RewindUsed = false;
        playerTower.Actions.Clear();
        playerTower.ActionList.Clear();
        playerTower.ActionValues.Clear();
        playerTower.GroupIndex = -1;
        playerTower.GroupShapes.Clear();
        playerTower.GroupValues.Clear();
        playerTower.Shapes.Clear();
        playerTower.Values.Clear();

        // Always nine slots, so an empty tower starts with None at index 0, which LoadPlayerTower
        // tests.
        for (int i = 0; i < 9; i++)
        {
            playerTower.Shapes.Add(Shapes.None);
            playerTower.Values.Add(0);
        }

        // When creating a new file, the caller writes this tower itself through File.Create, so
        // the write here is skipped.
        if (!creatingNewFile)
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + playerTowerFileLocation, FileMode.Open);
            bf.Serialize(file, playerTower);
            file.Close();
        }
    }

    public List<Shapes> GetPlayerTowerShapes()
    {
        // These getters return the tower's own lists, not copies, so a caller that edits them
        // changes the data the next save writes.
        return playerTower.Shapes;
    }

    public List<float> GetPlayerTowerValues()
    {
        return playerTower.Values;
    }

    public bool GetPlayerTowerRewind()
    {
        return playerTower.RewindUsed;
    }

    public List<int> GetPlayerTowerActions()
    {
        return playerTower.Actions;
    }

    public int GetPlayerTowerGroupIndex()
    {
        return playerTower.GroupIndex;
    }

    public List<Shapes> GetPlayerTowerGroupShapes()
    {
        return playerTower.GroupShapes;
    }

    public List<float> GetPlayerTowerGroupValues()
    {
        return playerTower.GroupValues;
    }

    public bool GetPlayerTowerUndoAvailable()
    {
        return playerTower.UndoAvailable;
    }

    #region Testing Methods
    public void HardReset()
    {
        // SceneManager.LoadScene takes effect on the next frame, so both files are deleted before
        // the reloaded scene's Start recreates them with defaults.
        PlayerPrefs.DeleteAll();
        SceneManager.LoadScene(0);
        File.Delete(Application.persistentDataPath + saveFileLocation);
        File.Delete(Application.persistentDataPath + playerTowerFileLocation);
    }


    public void SoftReset()
    {
        // Reloading the scene runs Awake and Start again, which rereads both files.
        SceneManager.LoadScene(0);
    }

    public void AddScore()
    {
        // Changes only the in-memory total and the bars; nothing is written until a later save
        // stores TotalPlayerScore.
        TotalPlayerScore += 1000f;
        SetProgress();
    }
    #endregion

}
