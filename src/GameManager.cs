using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Acts as the overall controller of the game.
/// Manages all other managers as well as a lot of core gameplay.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Represents the state that the game is currently in.
    /// </summary>
    public enum GameStates
    {
        MainMenu,
        Gameplay,
        GameOver,
        Rewind
    }
    public GameStates GameState;


    /// <summary>
    /// Represents the type of evaluation that is currently being performed.
    /// </summary>
    public EvaluationTypes EvaluationType;


    /// <summary>
    /// Represents the current type of game that is being played.
    /// </summary>
    public enum GameTypes
    {
        Normal,
        FirstPlayTutorial,
        GroupTutorial,
        EdgeTutorial
    }
    public GameTypes GameType;


    /// <summary>
    /// Represents the current set of numbers being played with.
    /// </summary>
    public NumberSetDefinition CurrentSet;
    public NumberSetDefinition StandardSet;
    public NumberSetDefinition OddSet;


    /// <summary>
    /// Represents the types of spawning that occur.
    /// </summary>
    public enum SpawnTypes
    {
        NewGame,
        PlayerInput
    }


    /// <summary>
    /// Represents whether the input is currently ready to receive another input.
    /// </summary>
    public bool InputReady;


    /// <summary>
    /// References to all the other relevant manager scripts.
    /// </summary>
    private CameraManager cameraManager;
    private SkinManager skinManager;
    private InputManager inputManager;
    private MainMenuManager mainMenuManager;
    private Ripple ripple;
    private AdManager adManager;
    private ActionsManager actionManager;
    private TutorialManager tutorialManager;
    private BackgroundManager backgroundManager;
    private AudioManager audioManager;


    /// <summary>
    /// References to all the required gameobjects and UI elements.
    /// </summary>
    [HideInInspector]
    public GameObject Tower;

    [HideInInspector]
    public GameObject MoveTowerHolder;

    [HideInInspector]
    public RectTransform GameplayUI;

    [HideInInspector]
    public GameObject ParticleLines;

    [HideInInspector]
    public Image GroupAvailableIcon;

    [HideInInspector]
    public Image GroupUnavailableIcon;

    [HideInInspector]
    public RectTransform MenuButton;

    [HideInInspector]
    public RectTransform ActionsGroup;

    [HideInInspector]
    public Image UndoButton;

    [HideInInspector]
    public Text RemaininTilesText;

    [HideInInspector]
    public GameObject GroupIndicator;

    public bool GroupExist;
    public bool UndoAvailable;

    private int remainingTiles = 10;
    private List<GameObject> allTiles = new List<GameObject>();


    /// <summary>
    /// Referneces all numbers that have been unlocked
    /// </summary>
    public List<int> UnlockedNumbers;


    /// <summary>
    /// Holds a reference to all spawned game tiles
    /// </summary>
    public List<GameObject> GameTiles;
    public float tileFallSpeed;
    [HideInInspector]
    public float rectangleOffset = 0.312f;


    /// <summary>
    /// References for action value spawning and storage
    /// </summary>
    private int repeatingValue;
    private int repeatingCount;
    public GameObject CenterPlane;


    /// <summary>
    /// References the text of the 4 action values on the screen
    /// </summary>
    [HideInInspector]
    public List<Text> ActionText;


    /// <summary>
    /// References the 4 current action numbers to be used in evaluation
    /// </summary>
    public List<int> Actions;


    /// <summary>
    /// Temporarily saves the current action intital position
    /// </summary>
    private Vector2 currentActionPosition;


    /// <summary>
    /// Used for sizing the square tiles and text
    /// </summary>
    private Vector2 startActionPosition = new Vector2(-25, -50);


    /// <summary>
    /// Holds a reference to the tile spawning action holder
    /// </summary>
    public Image SquareHolder;


    /// <summary>
    /// References the gameover rewind button and its fill gameobject
    /// </summary>
    [HideInInspector]
    public RectTransform RewindButton;

    [HideInInspector]
    public Image RewindFill;

    private IEnumerator c_GameOver;

    public bool rewindOnce;
    private float currentTimeScale;


    /// <summary>
    /// Holds reference to the buttons anchor positions that aid in the rewind button animation
    /// </summary>
    private Vector2 RewindButtonStart = new Vector2(0f, 769f);
    private Vector2 RewindButtonShow = new Vector2(0f, 0f);
    private Vector2 RewindButtonFillHide = new Vector2(0f, -769f);


    /// <summary>
    /// Holds references to the slowtime speed for the end game
    /// </summary>
    private float slowTime = 0.07f;


    /// <summary>
    /// References the last 5 tile locations when tile collapse occurs.
    /// </summary>
    private List<List<Vector3>> positions = new List<List<Vector3>>();
    private List<List<Vector3>> rotations = new List<List<Vector3>>();

    private IEnumerator c_RecordCollapse;


    /// <summary>
    /// Used for storing all the information about merges happening in the tower and how they occured.
    /// </summary>
    private List<List<Shapes>> mergeTileShapes = new List<List<Shapes>>();
    private List<List<float>> mergeTileValues = new List<List<float>>();
    private List<List<int>> mergeTileIndex = new List<List<int>>();
    private List<List<Directions>> mergeTileDirection = new List<List<Directions>>();

    private List<List<Shapes>> mergeTileEdgeShapes = new List<List<Shapes>>();
    private List<List<float>> mergeTileEdgeValues = new List<List<float>>();
    private List<List<int>> mergeTileEdgeIndex = new List<List<int>>();
    private List<List<Directions>> mergeTileEdgeDirection = new List<List<Directions>>();


    private void Update()
    {
        if(Debug.isDebugBuild && Input.GetKeyUp(KeyCode.Space))
        {
            backgroundManager.TileLanded(GetTotalTowerValue());
        }
    }


    private void Start()
    {
        cameraManager = Camera.main.GetComponent<CameraManager>();
        skinManager = GetComponent<SkinManager>();
        inputManager = GetComponent<InputManager>();
        mainMenuManager = GetComponent<MainMenuManager>();
        ripple = GetComponent<Ripple>();
        adManager = GetComponent<AdManager>();
        actionManager = GetComponent<ActionsManager>();
        tutorialManager = GetComponent<TutorialManager>();
        audioManager = GetComponent<AudioManager>();
    }


    /// <summary>
    /// Function wrapper coroutine.
    /// Starts the game.
    /// </summary>
    /// <param name="returning"></param>
    public void GameSetup(bool returning = false)
    {
        StartCoroutine(C_GameSetup(returning));
    }


    /// <summary>
    /// Starts a game, ensureing to setup all necessary information and setting the skin for the world half.
    /// </summary>
    /// <param name="returning"></param>
    /// <returns></returns>
    private IEnumerator C_GameSetup(bool returning)
    {
        GameState = GameStates.Gameplay;
        InputReady = false;
        UndoAvailable = false;
        GameTiles.Clear();
        Actions.Clear();
        UnlockedNumbers.Clear();
        remainingTiles = 10;
        RemaininTilesText.text = "10";
        GroupExist = false;
        UpdateGroupExists(false);
        repeatingValue = 0;
        rewindOnce = false;
        actionManager.ClearActions(!returning);
        CenterPlane.SetActive(true);
        backgroundManager = FindObjectOfType<BackgroundManager>();
        inputManager.backgroundManager = this.backgroundManager;
        backgroundManager.NewGameStarted();

        inputManager.SetUpDeadZone();
        DisableUndo();

        if(skinManager.CurrentSkinData.SkinName != Skins.Karasawa)
        {
            cameraManager.ZoomIn(0.25f);
        }

        float xAlignment = skinManager.CurrentSkinData.TowerXAlignment;
        Tower.transform.position = new Vector3(xAlignment, 0f, 0f);
        cameraManager.SetOffset(xAlignment);
        inputManager.SetOffset(xAlignment);

        switch(skinManager.CurrentSkinData.NumberSet)
        {
            case NumberSets.Standard:
                CurrentSet = StandardSet;
                break;

            case NumberSets.OddSet:
                CurrentSet = OddSet;
                break;
        }

        // Numbers with an unlock value of 0 are available from the start. The others are unlocked
        // later by UpdateAvailableNumbers as the tower value grows.
        for(int i = 0; i < CurrentSet.UnlockValues.Count; i++)
        {
            if(CurrentSet.UnlockValues[i] == 0)
            {
                UnlockedNumbers.Add(CurrentSet.Numbers[i]);
            }
        }

        if(skinManager.CurrentSkinData.SkinName != Skins.Karasawa)
        {
            ActionsGroup.anchoredPosition = new Vector2(25, 97);
        }
        else
        {
            ActionsGroup.anchoredPosition = new Vector2(226, 97);
        }

        switch(GameType)
        {
            case GameTypes.Normal:
                if(!returning)
                {
                    // A normal new game always starts with the first two numbers of the set and
                    // then two random ones.
                    Actions.Add(CurrentSet.Numbers[0]);
                    Actions.Add(CurrentSet.Numbers[1]);
                    Actions.Add(GetRandomAction());
                    Actions.Add(GetRandomAction());
                }
                else
                {
                    OverrideActions(mainMenuManager.GetPlayerTowerActions());

                    if(mainMenuManager.GetPlayerTowerRewind())
                    {
                        rewindOnce = true;
                    }
                    else
                    {
                        rewindOnce = false;
                    }

                    UndoAvailable = mainMenuManager.GetPlayerTowerUndoAvailable();
                    if(UndoAvailable)
                    {
                        EnableUndo();
                    }
                    actionManager.ResyncCurrentAction();

                    // A resumed tower starts 13 units below its place and rises into view after
                    // the background has been told the tower's value.
                    Tower.transform.localPosition = new Vector3(xAlignment, -13f);
                    CreateReturningTower();

                    yield return new WaitForEndOfFrame();

                    backgroundManager.TileLanded(GetTotalTowerValue());

                    yield return new WaitForSeconds(2f);

                    LeanTween.moveLocalY(Tower, 0f, 1f).setEase(LeanTweenType.easeOutQuad);
                    yield return new WaitForSeconds(1f);
                }
                break;

            case GameTypes.FirstPlayTutorial:
                // The first-play tutorial scripts six actions, more than the four shown slots.
                // Only the first four are displayed here.
                Actions.Add(2);
                Actions.Add(4);
                Actions.Add(2);
                Actions.Add(2);
                Actions.Add(2);
                Actions.Add(4);

                break;

            case GameTypes.GroupTutorial:
                UnlockedNumbers.Add(6);
                Actions.Add(8);
                Actions.Add(2);
                Actions.Add(6);
                Actions.Add(GetRandomAction());
                
                break;

            case GameTypes.EdgeTutorial:
                UnlockedNumbers.Add(10);
                Actions.Add(4);
                Actions.Add(8);
                Actions.Add(4);
                Actions.Add(10);

                break;
        }

        currentActionPosition = ActionText[0].rectTransform.anchoredPosition;

        for(int i = 0; i < 4; i++)
        {
            ActionText[i].text = Actions[i].ToString();
        }

        yield return StartCoroutine(C_ShowGameplayUI(true));

        yield return new WaitForSeconds(0.5f);
        
        switch (GameType)
        {
            case GameTypes.Normal:
                if(!returning)
                {
                    yield return StartCoroutine(C_SpawnGameTile(SpawnTypes.NewGame));
                    yield return StartCoroutine(C_SpawnGameTile(SpawnTypes.NewGame));
                }
                break;

            case GameTypes.GroupTutorial:
                yield return StartCoroutine(C_SpawnGameTile(SpawnTypes.NewGame));
                yield return StartCoroutine(C_SpawnGameTile(SpawnTypes.NewGame));
                tutorialManager.GroupTutorialFlow();
                break;

            case GameTypes.FirstPlayTutorial:
                tutorialManager.FirstPlayTutorialFlow();
                break;

            case GameTypes.EdgeTutorial:
                yield return StartCoroutine(C_SpawnGameTile(SpawnTypes.NewGame));
                yield return StartCoroutine(C_SpawnGameTile(SpawnTypes.NewGame));
                tutorialManager.EdgeTutorialFlow();
                break;
        }

        InputReady = true;
    }


    private IEnumerator AutomaticPlayingTest()
    {
        Application.runInBackground = true;

        while (true)
        {
            yield return StartCoroutine(C_DoubleTapped());
            yield return new WaitForSeconds(0.25f);

            if (GameTiles.Count == 9)
            {
                foreach (GameObject tile in GameTiles)
                {
                    Destroy(tile);
                }

                GameTiles.Clear();
                remainingTiles = 10;
                RemaininTilesText.text = remainingTiles.ToString();
            }
        }
    }


    /// <summary>
    /// Spawns game tile based on current action type and evaluates using specified method.
    /// </summary>
    /// <returns></returns>
    private IEnumerator C_SpawnGameTile(SpawnTypes spawnType)
    {
        // Acquires the current spawning position
        GameObject spawnPosition = GameObject.Find("SpawnPosition");
        Ray ray = Camera.main.ScreenPointToRay(spawnPosition.transform.position);
        Vector3 hitPosition = Vector3.zero;

        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, LayerMask.GetMask("Raycast")))
        {
            hitPosition = hit.point;
        }

        // Obtains the current tile to be spawned and creates it
        GameObject tileToSpawn = skinManager.GetShapePrefab(Actions[0]);
        // The tile is created far away and made invisible before it is placed, so it does not
        // flash at the origin.
        GameObject tile = Instantiate(tileToSpawn, new Vector3(1000f, 1000f, 1000f), Quaternion.identity);
        LeanTween.alpha(tile, 0f, 0f);
        yield return new WaitForSeconds(0.1f);

        ActionText[0].text = string.Empty;


        // Positions the tile apppropriately and then tweens it to its target location
        tile.transform.parent = Tower.transform;
        tile.transform.position = new Vector3(cameraManager.GetSpawnPosition().x, hitPosition.y, 0f);
        tile.transform.localEulerAngles = new Vector3(25, 30, 0);
        tile.transform.localScale = new Vector3(0.44f, 0.44f, 0.44f);

        GameTile gameTile = tile.GetComponent<GameTile>();
        gameTile.skinManager = this.skinManager;
        gameTile.audioManager = this.audioManager;

        LeanTween.alpha(SquareHolder.rectTransform, 0f, 0.25f);

        gameTile.SetTileValue(Actions[0]);
        gameTile.PrepareTileAlpha();

        tile.GetComponentInChildren<Text>().color = skinManager.CurrentSkinData.UIMainColor;

        LeanTween.alpha(tile, 1f, 0.25f);
        LeanTween.scale(tile, new Vector3(1f, 1f, 1f), 0.5f);

        yield return new WaitForSeconds(0.25f);

        LeanTween.rotateLocal(tile, Vector3.zero, 0.5f);

        yield return new WaitForSeconds(0.5f);


        // Checks if the tile about to spawn is rectangular and if so offsets it appropriately
        // for the rectangle pairing system
        bool match = false;

        if (GameTiles.Count > 0)
        {
            match = CheckMatchingTiles(tile, GameTiles[GameTiles.Count - 1]);
        }
        

        // Rectangles sit half off-centre, except on the Quavolia skin. A rectangle that matches a
        // rectangle below it lines up with that tile. Otherwise it takes a random side.
        if(tile.GetComponent<GameTile>().Shape == Shapes.Rectangle && skinManager.CurrentSkinData.SkinName != Skins.Quavolia)
        {
            if(match && GameTiles[GameTiles.Count - 1].GetComponent<GameTile>().Shape == Shapes.Rectangle)
            {
                tile.transform.localPosition = new Vector2(GameTiles[GameTiles.Count - 1].transform.localPosition.x, tile.transform.localPosition.y);
            }
            else
            {
                float xDirection = 1f;

                if(UnityEngine.Random.Range(0f, 1f) <= 0.5f)
                {
                    xDirection = -1f;
                }

                tile.transform.localPosition = new Vector2(rectangleOffset * xDirection, tile.transform.localPosition.y);
            }
        }



        // Updates necessary information before the tile is about to land
        actionManager.AddNewActionValues(Actions[0]);
        UpdateRemainingTiles(-1);
        Vector2 groundPosition = cameraManager.GetGroundPosition();
        // The landing height is the ground plus the height of the current stack. This is computed
        // before the new tile is added to GameTiles.
        Vector2 targetPosition = new Vector2(groundPosition.x, groundPosition.y + GetTowerHeight());
        float time = GetMoveTime(tile.transform.localPosition, targetPosition, tileFallSpeed);
        LeanTween.moveLocalY(tile, targetPosition.y, time);
        backgroundManager.SpawningTilePositions(tile, cameraManager.GetSpawnPosition().y, targetPosition.y);
        backgroundManager.TileSpawn();
        
        yield return new WaitForSeconds(time);


        // Handles updating all information after a tile lands
        GameTiles.Add(tile);
        StartCoroutine(C_RotateActions());
        backgroundManager.TileLanded(GetTotalTowerValue());
        audioManager.PlayTileLanded();
        UpdateAvailableNumbers();



        // Checks for different spawn types which will automatically evaluate in different ways
        switch (spawnType)
        {
            case SpawnTypes.NewGame:
                audioManager.PlayTileLanded();
                yield return StartCoroutine(C_BounceTower(GameTiles));
                break;

            case SpawnTypes.PlayerInput:
                if (!match)
                {
                    audioManager.PlayTileLanded();

                    // Below nine tiles the tower bounces. At exactly nine it shakes as a warning,
                    // because one more tile ends the game.
                    if (GetGameTileCount() < 9)
                    {
                        yield return StartCoroutine(C_BounceTower(GameTiles));
                    }
                    else if (GetGameTileCount() == 9)
                    {
                        yield return StartCoroutine(C_WarnTower());
                    }
                }

                yield return StartCoroutine(C_EvaluateTower(EvaluationTypes.SpawnActivated));

                tutorialManager.ShowHintPrompt();
                break;
        }
    }


    /// <summary>
    /// Creates all the tiles that the player have left off last session.
    /// </summary>
    public void CreateReturningTower()
    {
        List<Shapes> shapeList = mainMenuManager.GetPlayerTowerShapes();
        List<float> valueList = mainMenuManager.GetPlayerTowerValues();

        for (int tileIndex = 0; tileIndex < shapeList.Count; tileIndex++)
        {
            GameObject tileToSpawn = skinManager.GetMenuShapPrefab(shapeList[tileIndex]);
            GameObject tile = Instantiate(tileToSpawn, new Vector3(1000f, 1000f, 1000f), Quaternion.identity);
            tile.transform.parent = Tower.transform;
            tile.transform.localEulerAngles = Vector3.zero;

            GameTile returningTile = tile.GetComponent<GameTile>();
            returningTile.skinManager = this.skinManager;
            returningTile.audioManager = this.audioManager;
            returningTile.SetTileValue(valueList[tileIndex]);
            returningTile.PrepareTileAlpha();

            tile.GetComponentInChildren<Text>().color = skinManager.CurrentSkinData.UIMainColor;

            UpdateRemainingTiles(-1);

            // Only the tile at the saved group index is rebuilt as a group. Its children add their
            // heights and counts, and one tile is taken off the counter per member.
            if(tileIndex == mainMenuManager.GetPlayerTowerGroupIndex())
            {
                UpdateGroupExists(true);

                inputManager.GroupTiles.Add(tile);

                List<Shapes> shapes = mainMenuManager.GetPlayerTowerGroupShapes();
                List<float> values = mainMenuManager.GetPlayerTowerGroupValues();

                // The parent tiles reference to the tiles below it
                float parentTileHeight = returningTile.TileHeight;
                float allChildHeights = 0;

                // The group value information
                float parentTileValue = returningTile.TileValue;
                float parentTileCount = returningTile.TileCount;

                for (int i = 0; i < shapes.Count; i++)
                {
                    GameObject subGameTilePrefab = skinManager.GetMenuShapPrefab(shapes[i]);
                    GameObject subGameTile = Instantiate(subGameTilePrefab, Vector3.zero, Quaternion.identity);

                    GameTile gameTileChild = subGameTile.GetComponent<GameTile>();
                    subGameTile.transform.parent = tile.transform;
                    subGameTile.transform.localEulerAngles = Vector3.zero;
                    gameTileChild.skinManager = this.skinManager;
                    gameTileChild.audioManager = this.audioManager;
                    gameTileChild.SetTileValue(values[i]);
                    gameTileChild.SetChildGroup(tile);

                    // Adding to the tile value
                    parentTileCount++;

                    parentTileHeight += gameTileChild.TileHeight;
                    allChildHeights += gameTileChild.TileHeight;

                    UpdateRemainingTiles(-1);

                    // Adds it to the group of tiles and moves in the correct location
                    inputManager.GroupTiles.Add(subGameTile);
                }

                // The parent keeps its saved TileValue. The children add height and count only,
                // because the saved value is already the group total.
                returningTile.SetParentGroup(parentTileHeight, returningTile.TileValue, parentTileCount);

                // Creates a group indicator
                inputManager.SetGroupValuePosition(true);
                inputManager.GroupValue.transform.SetParent(returningTile.transform);
                returningTile.SetGroupIndicator(inputManager.GroupIndicatorValue, inputManager.GroupIndicatorMask);
                Vector3 currentIndicatorValuePos = inputManager.GroupValue.transform.localPosition;
                inputManager.GroupValue.transform.localPosition = new Vector3(currentIndicatorValuePos.x, allChildHeights, 0.25f);
                Text groupText = inputManager.GroupValue.GetComponentInChildren<Text>();
                groupText.text = returningTile.TileValue.ToString();
            }

            GameTiles.Add(tile);

            FixTilePositions();
            UpdateAvailableNumbers();
        }

        cameraManager.NewTileAdded(GetGameTileCount(), skinManager.CurrentSkinData.SkinName);
    }


    public IEnumerator C_BounceTower(List<GameObject> tileList)
    {
        float time = 0.3f;
        float strength = 1f;

        // Moves each tile in the tower in a descending order to display a wiggling motion
        for(int i = 1; i <= 5; i++)
        {
            if(i == 1)
            {
                tileList[tileList.Count - 1].GetComponent<GameTile>().Bounce();
            }

            if (i <= tileList.Count)
            {
                GameObject tile = tileList[tileList.Count - i];
                LeanTween.moveLocalY(tile, tile.transform.localPosition.y + (0.5f * strength), time).setEase(LeanTweenType.easeOutQuad);
                LeanTween.moveLocalY(tile, tile.transform.localPosition.y, time).setEase(LeanTweenType.easeInQuad).setDelay(time);
                strength *= 0.5f;
            }
        }

        yield return new WaitForSeconds((time + 0.5f));
    }


    private IEnumerator C_WarnTower()
    {
        backgroundManager.Warning();


        float time = 0f;

        // Shakes all the tiles in the tower back and fourth with a more violent shaking motion
        for (int i = 0; i < GameTiles.Count; i++)
        {
            Vector3 currentPosition = GameTiles[i].transform.localPosition;
            float direction = UnityEngine.Random.Range(-1f, 1f);
            direction = Mathf.Sign(direction);

            time = UnityEngine.Random.Range(0.2f, 0.4f);
            LeanTween.moveLocal(GameTiles[i], new Vector2(currentPosition.x + (UnityEngine.Random.Range(0.04f * -direction, 0.08f * -direction)), currentPosition.y + UnityEngine.Random.Range(0.1f, 0.3f)), time).setEase(LeanTweenType.easeOutQuad);
            LeanTween.rotateZ(GameTiles[i], GameTiles[i].transform.rotation.z + UnityEngine.Random.Range(2f * direction, 4 * direction), time);

            LeanTween.moveLocal(GameTiles[i], currentPosition, 0.25f).setDelay(time);
            LeanTween.rotateZ(GameTiles[i], 0f, 0.25f).setDelay(time);

            LeanTween.moveLocal(GameTiles[i], new Vector2(currentPosition.x + (UnityEngine.Random.Range(0.02f * direction, 0.04f * direction)), currentPosition.y + UnityEngine.Random.Range(0.05f, 0.1f)), time).setEase(LeanTweenType.easeOutQuad).setDelay(time + 0.25f);
            LeanTween.rotateZ(GameTiles[i], GameTiles[i].transform.rotation.z + UnityEngine.Random.Range(2f * -direction, 4 * -direction), time).setDelay(time + 0.25f);

            LeanTween.moveLocal(GameTiles[i], currentPosition, 0.25f).setDelay((time * 2) + 0.25f);
            LeanTween.rotateZ(GameTiles[i], 0f, 0.25f).setDelay((time * 2) + 0.25f);

            GameTiles[i].GetComponent<GameTile>().Warning();
        }

        yield return new WaitForSeconds((time * 2) + 0.5f);
    }


    /// <summary>
    /// Checks for any possible merge in the tower and if it can, will continue.
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private IEnumerator C_EvaluateTower(EvaluationTypes type)
    {
        EvaluationType = type;
        mergeTileShapes.Clear();
        mergeTileValues.Clear();
        mergeTileIndex.Clear();
        mergeTileDirection.Clear();

        int counter = 0;
        
        bool match;
        do
        {
            // Goes through the stack from top to bottom checking for a merge evaluation at any time
            match = false;

            // The scan runs from the top pair down and compares each tile with the one below it. A
            // merge removes an entry, but the loop index still decreases, so a stale index may be
            // skipped. The outer do-while keeps scanning until a full pass finds no match, which
            // catches chain merges. For example, 2,2,4 becomes 4,4, which then becomes 8.
            for (int i = GameTiles.Count - 1; i > 0; i--)
            {
                GameObject currentTile = GameTiles[i];
                GameObject nextTile = GameTiles[i - 1];

                if (CheckMatchingTiles(currentTile, nextTile))
                {
                    match = true;

                    yield return StartCoroutine(C_MergeTiles(currentTile, nextTile));
                }
            }

            // counter is only incremented and never read.
            counter++;
        }
        while (match);


        // Updates all the required information
        actionManager.UpdateMergeObjects(EvaluationType, mergeTileShapes, mergeTileValues, mergeTileIndex, mergeTileDirection);
        
        cameraManager.NewTileAdded(GetGameTileCount(), skinManager.CurrentSkinData.SkinName);
        backgroundManager.TowerValue(GetTotalTowerValue());
        // Undo is only enabled after a full evaluation, so undo always rewinds a complete move
        // with its chain of merges.
        UndoAvailable = true;
        EnableUndo();
        // The tower is saved after every evaluation so that a resumed game, through
        // CreateReturningTower, starts from the settled state.
        mainMenuManager.SavePlayerTower(GameTiles, Actions);
    }


    /// <summary>
    /// Checks for any possible merge in the tower (EdgeMode) and if it can, will continue.
    /// </summary>
    /// <returns></returns>
    private IEnumerator C_EvaluateEdgeTower()
    {
        yield return new WaitForEndOfFrame();

        mergeTileEdgeShapes.Clear();
        mergeTileEdgeValues.Clear();
        mergeTileEdgeIndex.Clear();
        mergeTileEdgeDirection.Clear();

        bool mergeHappened;
        do
        {
            // Goes through the stack from top to bottom checking for a merge evaluation with edge mode enabled at any time
            mergeHappened = false;

            for (int i = GameTiles.Count - 1; i > 0; i--)
            {
                GameObject currentTile = GameTiles[i];
                GameObject nextTile = GameTiles[i - 1];

                if (CheckMatchingTiles(currentTile, nextTile, true))
                {
                    mergeHappened = true;

                    yield return StartCoroutine(C_MergeTiles(currentTile, nextTile, true));
                    yield return new WaitForSeconds(0.15f);
                    yield return StartCoroutine(C_ForceEdgeMask(nextTile));
                }
            }
        }
        while (mergeHappened);


        // Updates all the required information
        actionManager.UpdateMergeObjects(EvaluationTypes.EdgeActivated, mergeTileEdgeShapes, mergeTileEdgeValues, mergeTileEdgeIndex, mergeTileEdgeDirection);

        cameraManager.NewTileAdded(GetGameTileCount(), skinManager.CurrentSkinData.SkinName);
    }


    /// <summary>
    /// Merges two matching tiles together and updates the stack.
    /// </summary>
    /// <param name="tile1"></param>
    /// <param name="tile2"></param>
    /// <param name="edgeMode"></param>
    /// <returns></returns>
    private IEnumerator C_MergeTiles(GameObject tile1, GameObject tile2, bool edgeMode = false)
    {
        GameTile gameTile1 = tile1.GetComponent<GameTile>();
        GameTile gameTile2 = tile2.GetComponent<GameTile>();

        // Declares speed info for merging stuff
        float mergeSpeed = 0.25f;
        float waitPerTile = 0.5f;

        float gap = 0f;
        int tileCountMerge = 0;

        GameObject tileToSave = null;
        GameObject tileToRemove = null;

        // Either a normal tile to normal tile
        if (gameTile1.TileCount == 1 && gameTile2.TileCount == 1)
        {
            // Initiation Variables
            gap = gameTile1.TileHeight;
            tileCountMerge = 1;

            // Movement and Visual Effects
            float moveTime = GetMoveTime(tile1.transform.position, tile2.transform.position, mergeSpeed);
            float xTarget = tile1.transform.localPosition.x;

            if (CheckForDoubleRectOffsets(tile1, tile2))
            {
                xTarget = tile2.transform.localPosition.x;
            }

            LeanTween.moveLocal(tile1, new Vector3(xTarget, tile2.transform.localPosition.y, 0f), moveTime).setDestroyOnComplete(true);

            LeanTween.scale(tile2, new Vector3(1.25f, 1.25f, 1f), mergeSpeed);
            LeanTween.scale(tile2, new Vector3(1, 1, 1), 0.25f).setDelay(0.25f);

            audioManager.PlayMerge(mergeSpeed);

            ripple.CreateRipple(gameTile2.Shape, tile2.transform.localPosition, 0.25f);

            // Updates and sets the new information according to merge type (Normal or Edge)
            if (!edgeMode)
            {
                tile2.GetComponent<GameTile>().Merged(mergeSpeed);
            }
            else
            {
                tile2.GetComponent<GameTile>().MergedEdge(mergeSpeed);
            }

            tileToSave = tile2;

            if (!edgeMode)
            {
                mergeTileIndex.Add(new List<int>());
                mergeTileShapes.Add(new List<Shapes>());
                mergeTileValues.Add(new List<float>());
                mergeTileDirection.Add(new List<Directions>());

                mergeTileIndex[mergeTileIndex.Count - 1].Add(GameTiles.IndexOf(tileToSave));

                mergeTileShapes[mergeTileShapes.Count - 1].Add(gameTile2.Shape);
                mergeTileShapes[mergeTileShapes.Count - 1].Add(gameTile1.Shape);

                mergeTileValues[mergeTileValues.Count - 1].Add(gameTile2.TileValue);
                mergeTileValues[mergeTileValues.Count - 1].Add(gameTile1.TileValue);

                mergeTileDirection[mergeTileDirection.Count - 1].Add(Directions.Up);
            }
            else
            {
                mergeTileEdgeIndex.Add(new List<int>());
                mergeTileEdgeShapes.Add(new List<Shapes>());
                mergeTileEdgeValues.Add(new List<float>());
                mergeTileEdgeDirection.Add(new List<Directions>());

                mergeTileEdgeIndex[mergeTileEdgeIndex.Count - 1].Add(GameTiles.IndexOf(tileToSave));

                mergeTileEdgeShapes[mergeTileEdgeShapes.Count - 1].Add(gameTile2.Shape);
                mergeTileEdgeShapes[mergeTileEdgeShapes.Count - 1].Add(gameTile1.Shape);

                mergeTileEdgeValues[mergeTileEdgeValues.Count - 1].Add(gameTile2.TileValue);
                mergeTileEdgeValues[mergeTileEdgeValues.Count - 1].Add(gameTile1.TileValue);

                mergeTileEdgeDirection[mergeTileEdgeDirection.Count - 1].Add(Directions.Up);
            }

            tileToRemove = tile1;

            UpdateRemainingTiles(1);
        }

        // Or either a tile (size 1) to a group (size 2 or greater)
        else if (gameTile1.TileCount > 1)
        {
            // Initiation Variables
            gap = gameTile1.TileHeight;
            tileCountMerge = (int)gameTile1.TileCount;

            // Reset's the group value and indicator on the player's tile if applicable
            inputManager.ResetGroupValue();

            // Runs a check for the heights of the tiles left (leftover tiles when merging a group), then destroys the original tile parents
            List<GameObject> tileHeights = new List<GameObject>();
            GameTile[] gameTileChildren = tile1.GetComponentsInChildren<GameTile>();
            
            
            // Children are re-parented to the tower before tile1 is destroyed, so they survive
            // long enough to tween. The list includes the group parent itself, because
            // GetComponentsInChildren also returns the root.
            foreach (GameTile childTile in gameTileChildren)
            {
                tileHeights.Add(childTile.gameObject);
                childTile.transform.SetParent(Tower.transform);
            }

            // Children are sorted by local height so that the animation delays and the recorded
            // merge lists follow bottom-to-top order, not hierarchy order.
            tileHeights = tileHeights.OrderBy(lst => lst.transform.localPosition.y).ToList<GameObject>();


            // Sets up the movement and visuals of the new tile heights
            for (int i = 0; i < tileHeights.Count; i++)
            {
                float moveTime = GetMoveTime(tileHeights[i].transform.position, tile2.transform.position, mergeSpeed);
                float xTarget = tileHeights[i].transform.localPosition.x;

                if (CheckForDoubleRectOffsets(tileHeights[i], tile2))
                {
                    xTarget = tile2.transform.localPosition.x;
                }

                LeanTween.moveLocal(tileHeights[i], new Vector3(xTarget, tile2.transform.localPosition.y, 0f), moveTime).setDestroyOnComplete(true);

                ripple.CreateRipple(gameTile2.Shape, tile2.transform.localPosition, mergeSpeed * (i + 1));

                UpdateRemainingTiles(1, mergeSpeed * i);
                audioManager.PlayMerge(mergeSpeed * i);
            }

            // Positions and updates all 
            LeanTween.scale(tile2, new Vector3(1.25f, 1.25f, 1f), mergeSpeed);
            LeanTween.scale(tile2, new Vector3(1, 1, 1), 0.25f).setDelay(mergeSpeed * tileCountMerge);


            // Updates and sets the new information according to merge type (Normal or Edge)
            if (!edgeMode)
            {
                tile2.GetComponent<GameTile>().Merged(mergeSpeed * tileCountMerge + 0.4f);
            }
            else
            {
                tile2.GetComponent<GameTile>().MergedEdge(mergeSpeed * tileCountMerge + 0.4f);
            }

            tileToSave = tile2;
            tileToRemove = tile1;

            if (!edgeMode)
            {
                mergeTileIndex.Add(new List<int>());
                mergeTileShapes.Add(new List<Shapes>());
                mergeTileValues.Add(new List<float>());
                mergeTileDirection.Add(new List<Directions>());

                mergeTileShapes[mergeTileShapes.Count - 1].Add(gameTile2.Shape);
                mergeTileValues[mergeTileValues.Count - 1].Add(gameTile2.TileValue);

                for (int i = 0; i < tileHeights.Count; i++)
                {
                    mergeTileIndex[mergeTileIndex.Count - 1].Add(GameTiles.IndexOf(tileToSave));

                    mergeTileShapes[mergeTileShapes.Count - 1].Add(tileHeights[i].GetComponent<GameTile>().Shape);
                    mergeTileValues[mergeTileValues.Count - 1].Add(tileHeights[i].GetComponent<GameTile>().TileValue);

                    mergeTileDirection[mergeTileDirection.Count - 1].Add(Directions.Up);
                }
            }
            else
            {
                mergeTileEdgeIndex.Add(new List<int>());
                mergeTileEdgeShapes.Add(new List<Shapes>());
                mergeTileEdgeValues.Add(new List<float>());
                mergeTileEdgeDirection.Add(new List<Directions>());

                mergeTileEdgeShapes[mergeTileEdgeShapes.Count - 1].Add(gameTile2.Shape);
                mergeTileEdgeValues[mergeTileEdgeValues.Count - 1].Add(gameTile2.TileValue);

                for (int i = 0; i < tileHeights.Count; i++)
                {
                    mergeTileEdgeIndex[mergeTileEdgeIndex.Count - 1].Add(GameTiles.IndexOf(tileToSave));

                    mergeTileEdgeShapes[mergeTileEdgeShapes.Count - 1].Add(tileHeights[i].GetComponent<GameTile>().Shape);
                    mergeTileEdgeValues[mergeTileEdgeValues.Count - 1].Add(tileHeights[i].GetComponent<GameTile>().TileValue);

                    mergeTileEdgeDirection[mergeTileEdgeDirection.Count - 1].Add(Directions.Up);
                }
            }

            // Resets the group indicator on whether it exists or not
            UpdateGroupExists(false);
        }

        // Or either a tile (size 2 or greater) to a normal tile (size 1)
        else if (gameTile2.TileCount > 1)
        {
            // Initiation Variables
            gap = gameTile2.TileHeight;
            tileCountMerge = (int)gameTile2.TileCount;

            // Reset's the group value and indicator on the player's tile if applicable
            inputManager.ResetGroupValue();


            // Runs a check for the heights of the tiles left (leftover tiles when merging a group), then destroys the original tile parents
            List<GameObject> tileHeights = new List<GameObject>();
            GameTile[] gameTileChildren = tile2.GetComponentsInChildren<GameTile>();


            foreach (GameTile childTile in gameTileChildren)
            {
                tileHeights.Add(childTile.gameObject);
                childTile.transform.SetParent(Tower.transform);
            }

            tileHeights = tileHeights.OrderBy(lst => lst.transform.localPosition.y).ToList<GameObject>();
            int index = 1;


            // Sets up the movement and visuals of the new tile heights
            for (int i = tileHeights.Count - 1; i >= 0; i--)
            {
                if (CheckForDoubleRectOffsets(tile1, tileHeights[i]))
                {
                    LeanTween.moveLocalX(tileHeights[i], tile1.transform.localPosition.x, mergeSpeed * index);
                }

                // Each child of the lower group is destroyed on a growing delay. With mergeSpeed
                // 0.25 the first goes at 0.25 s, the second at 0.5 s and so on, so the children
                // vanish from the top down in step with the ripple and merge sounds.
                Destroy(tileHeights[i], mergeSpeed * index);

                ripple.CreateRipple(gameTile1.Shape, tileHeights[i].transform.localPosition, mergeSpeed * index);

                UpdateRemainingTiles(1, (mergeSpeed * index));
                audioManager.PlayMerge(mergeSpeed * index);

                index++;
            }

            float moveTime = GetMoveTime(tile1.transform.position, tile2.transform.position, mergeSpeed);
            LeanTween.moveLocal(tile1, new Vector3(tile1.transform.localPosition.x, tile2.transform.localPosition.y, 0f), moveTime);

            LeanTween.scale(tile1, new Vector3(1.25f, 1.25f, 1f), mergeSpeed);
            LeanTween.scale(tile1, new Vector3(1, 1, 1), 0.25f).setDelay(mergeSpeed * tileCountMerge);


            // Updates and sets the new information according to merge type (Normal or Edge)
            if (!edgeMode)
            {
                tile1.GetComponent<GameTile>().Merged(mergeSpeed * tileCountMerge + 0.4f);
            }
            else
            {
                tile1.GetComponent<GameTile>().MergedEdge(mergeSpeed * tileCountMerge + 0.4f);
            }

            tileToSave = tile1;
            tileToRemove = tile2;

            if (!edgeMode)
            {
                mergeTileIndex.Add(new List<int>());
                mergeTileShapes.Add(new List<Shapes>());
                mergeTileValues.Add(new List<float>());
                mergeTileDirection.Add(new List<Directions>());

                mergeTileShapes[mergeTileShapes.Count - 1].Add(gameTile1.Shape);
                mergeTileValues[mergeTileValues.Count - 1].Add(gameTile1.TileValue);

                for (int i = 0; i < tileHeights.Count; i++)
                {
                    // In this branch the group sits below the single tile and is the one removed.
                    // The saved tile then slides down one place, so the index is recorded as one
                    // below its current position.
                    mergeTileIndex[mergeTileIndex.Count - 1].Add(GameTiles.IndexOf(tileToSave) - 1);

                    mergeTileShapes[mergeTileShapes.Count - 1].Add(tileHeights[i].GetComponent<GameTile>().Shape);
                    mergeTileValues[mergeTileValues.Count - 1].Add(tileHeights[i].GetComponent<GameTile>().TileValue);

                    // The direction is Down because the group below folds into the tile above, the
                    // reverse of the other two branches.
                    mergeTileDirection[mergeTileDirection.Count - 1].Add(Directions.Down);
                }
            }
            else
            {
                mergeTileEdgeIndex.Add(new List<int>());
                mergeTileEdgeShapes.Add(new List<Shapes>());
                mergeTileEdgeValues.Add(new List<float>());
                mergeTileEdgeDirection.Add(new List<Directions>());

                mergeTileEdgeShapes[mergeTileEdgeShapes.Count - 1].Add(gameTile1.Shape);
                mergeTileEdgeValues[mergeTileEdgeValues.Count - 1].Add(gameTile1.TileValue);

                for (int i = 0; i < tileHeights.Count; i++)
                {
                    mergeTileEdgeIndex[mergeTileEdgeIndex.Count - 1].Add(GameTiles.IndexOf(tileToSave) - 1);

                    mergeTileEdgeShapes[mergeTileEdgeShapes.Count - 1].Add(tileHeights[i].GetComponent<GameTile>().Shape);
                    mergeTileEdgeValues[mergeTileEdgeValues.Count - 1].Add(tileHeights[i].GetComponent<GameTile>().TileValue);

                    mergeTileEdgeDirection[mergeTileEdgeDirection.Count - 1].Add(Directions.Down);
                }
            }

            // Resets the group indicator on whether it exists or not
            UpdateGroupExists(false);
        }


        // Performs a simple tile position shift check below the merge tile
        for (int i = GameTiles.IndexOf(tile1) + 1; i < GameTiles.Count; i++)
        {
            Vector3 currentPosition = GameTiles[i].transform.localPosition;
            float moveTime = GetMoveTime(GameTiles[i].transform.position, new Vector3(currentPosition.x, currentPosition.y - gap, currentPosition.z), mergeSpeed);
            LeanTween.moveLocalY(GameTiles[i], GameTiles[i].transform.localPosition.y - gap, moveTime);
        }


        if (tileToRemove != null)
        {
            // The removed tile is taken out of GameTiles only after the tiles above it were
            // shifted, because that loop starts from tile1's index, and tile1's index must still
            // be valid when it is read.
            GameTiles.RemoveAt(GameTiles.IndexOf(tileToRemove));
        }

        yield return new WaitForSeconds((float)tileCountMerge * waitPerTile);
    }


    /// <summary>
    /// Checks for new actions that have been unlocked.
    /// </summary>
    public void UpdateAvailableNumbers()
    {
        float towerValue = GetTotalTowerValue();

        for(int i = 0; i < CurrentSet.UnlockValues.Count; i++)
        {
            int unlockValue = CurrentSet.UnlockValues[i];
            int unlockNumber = CurrentSet.Numbers[i];

            // An unlock fires once, when the tower value first reaches its threshold, and the
            // background is notified each time.
            if(towerValue >= unlockValue && !UnlockedNumbers.Contains(unlockNumber))
            {
                UnlockedNumbers.Add(unlockNumber);
                backgroundManager.UnlockedNumber();
            }
        }
    }


    /// <summary>
    /// Checks the tower's tile count for whether it has reached its max for the game to end.
    /// </summary>
    public void CheckForGameOver()
    {
        // The game ends at exactly 10 tiles, counting group members.
        if (GetGameTileCount() == 10)
        {
            GameOver();
        }
    }


    /// <summary>
    /// Function wrapper coroutine.
    /// End the game play and setup the UI.
    /// </summary>
    public void GameOver()
    {
        c_GameOver = C_GameOver();
        StartCoroutine(c_GameOver);
    }


    /// <summary>
    /// Ends the gameplay.
    /// </summary>
    /// <returns></returns>
    private IEnumerator C_GameOver()
    {
        GameState = GameStates.GameOver;
        mainMenuManager.EmptyPlayerTower(false);

        InputReady = false;
        inputManager.ResetSwapping();

        ShowGameplayUI(false);
        tutorialManager.HideHintPrompt();
        backgroundManager.GameOver();


        // Prepares for the end game collapse by storing sorted information about all the tiles and also finding the group tile if it exists for the player
        float finalTowerValue = GetTotalTowerValue();

        List<GameObject> squareTiles = new List<GameObject>();
        List<GameObject> rectangleTiles = new List<GameObject>();
        List<GameObject> triangleTiles = new List<GameObject>();
        List<GameObject> circleTiles = new List<GameObject>();

        for (int i = 0; i < GameTiles.Count; i++)
        {
            switch (GameTiles[i].GetComponent<GameTile>().Shape)
            {
                case Shapes.Square:
                    squareTiles.Add(GameTiles[i]);
                    break;

                case Shapes.Rectangle:
                    rectangleTiles.Add(GameTiles[i]);
                    break;

                case Shapes.Triangle:
                    triangleTiles.Add(GameTiles[i]);
                    break;

                case Shapes.Circle:
                    circleTiles.Add(GameTiles[i]);
                    break;
            }
        }

        // The loop picks a random shape among those with at least two tiles to be the final
        // showcase tile. It only ends if some shape has two or more tiles. A game ends at ten
        // tiles, and a group holds at most five, so at least six entries share the four shapes
        // and by pigeonhole one shape has two.
        List<GameObject> selectedGroup = new List<GameObject>();
        while (true)
        {
            int type = UnityEngine.Random.Range(1, 5);

            if (type == 1 && squareTiles.Count > 1)
            {
                selectedGroup = squareTiles;
                break;
            }
            else if (type == 2 && rectangleTiles.Count > 1)
            {
                selectedGroup = rectangleTiles;
                break;
            }
            else if (type == 3 && triangleTiles.Count > 1)
            {
                selectedGroup = triangleTiles;
                break;
            }
            else if (type == 4 && circleTiles.Count > 1)
            {
                selectedGroup = circleTiles;
                break;
            }
        }


        GameObject finalTile = null;
        // The loop retries until it lands on a single tile, not a group parent. It relies on the
        // chosen shape list holding at least one tile whose TileCount is 1.
        while (true)
        {
            finalTile = selectedGroup[UnityEngine.Random.Range(0, selectedGroup.Count)];

            if (finalTile.GetComponent<GameTile>().TileCount == 1)
            {
                break;
            }
        }


        float padding = 1f;
        GameObject[] findAllTiles = GameObject.FindGameObjectsWithTag("GameTile");
        GameObject[] findAllChildTiles = GameObject.FindGameObjectsWithTag("GroupTile");

        // The collapse works on every tile object in the scene, found by tag, including group
        // children. Positions and rotations are recorded per index of this list, so its order must
        // not change until a rewind has used them.
        allTiles.Clear();
        allTiles = new List<GameObject>(findAllTiles);
        foreach (GameObject childTile in findAllChildTiles)
        {
            allTiles.Add(childTile);
        }


        // Group children are detached from their parent so that each falls with its own rigidbody.
        // The rewind re-attaches them afterwards.
        GameObject groupTile = GetGroupTile();

        if (groupTile != null)
        {
            GameTile[] allTileChildren = groupTile.GetComponentsInChildren<GameTile>();

            foreach (GameTile childTile in allTileChildren)
            {
                if (childTile.transform.tag == "GroupTile")
                {
                    childTile.transform.SetParent(Tower.transform);
                }
            }
        }

        inputManager.ShowGroupValue(false);


        // Conducts the end game tile collapse
        c_RecordCollapse = C_RecordCollapse();
        StartCoroutine(c_RecordCollapse);

        CenterPlane.SetActive(false);

        for (int i = 0; i < allTiles.Count; i++)
        {
            LeanTween.moveLocalY(allTiles[i], allTiles[i].transform.localPosition.y + (0.08f * padding), 0.3f).setEase(LeanTweenType.easeOutQuad);
            LeanTween.rotateLocal(allTiles[i], new Vector3(
                UnityEngine.Random.Range(-10f, 10f),
                UnityEngine.Random.Range(-10f, 10f),
                UnityEngine.Random.Range(-10f, 10f)),
                0.3f);
            // padding grows by one per tile, so each tile lifts further than the one before it.
            // The first lifts 0.08, the second 0.16, and so on.
            padding++;

            allTiles[i].GetComponent<GameTile>().Collapse();
        }

        for (int i = 0; i < allTiles.Count; i++)
        {
            allTiles[i].GetComponent<BoxCollider>().isTrigger = false;
            Rigidbody rigidbody = allTiles[i].GetComponent<Rigidbody>();
            rigidbody.isKinematic = false;
        }

        float explosionForce = 50f;
        // A player who has already rewound gets a weaker blast, 20 instead of 50, because no
        // second rewind is offered.
        if(rewindOnce)
        {
            explosionForce = 20f;
        }

        // Only the bottom tile receives the explosion impulse. The rest of the tower is moved by
        // collisions.
        GameTiles[0].GetComponent<Rigidbody>().AddExplosionForce(explosionForce, GameTiles[0].transform.localPosition, 100f, 100f, ForceMode.Impulse);



        // Checks if the player has the ability to rewind the current collapse
        if (!rewindOnce && mainMenuManager.EdgeTutorialComplete)
        {
            RewindFill.rectTransform.anchoredPosition = Vector2.zero;
            yield return new WaitForSeconds(0.25f);

            yield return StartCoroutine(ToggleBulletTime(true));

            LeanTween.move(RewindButton, RewindButtonShow, 0.5f * slowTime).setEase(LeanTweenType.easeOutQuad);
            yield return new WaitForSeconds(0.5f * slowTime);

            LeanTween.move(RewindFill.rectTransform, RewindButtonFillHide, 5f * slowTime);
            // The fill bar empties over 5 slowed seconds, which is the window for pressing rewind.
            // C_Rewind stops this coroutine, so the rest of the sequence is skipped if the player
            // pays.
            yield return new WaitForSeconds(5f * slowTime + 0.5f * slowTime);

            LeanTween.move(RewindButton, RewindButtonFillHide, 0.5f * slowTime);
            yield return new WaitForSeconds(0.5f * slowTime);

            yield return StartCoroutine(ToggleBulletTime(false));
            yield return new WaitForSeconds(3f);

            RewindButton.anchoredPosition = RewindButtonStart;
            RewindFill.rectTransform.anchoredPosition = Vector2.zero;
        }
        else
        {
            yield return new WaitForSeconds(4f);
        }


        // Proceeds normaly if not
        StopCoroutine(c_RecordCollapse);
        inputManager.ResetGroupValue();

        backgroundManager.ShowFinalTile();

        float dragDirection = 1f;
        for (int i = 0; i < allTiles.Count; i++)
        {
            if (allTiles[i].gameObject != finalTile)
            {
                // Every tile except the final one is flung off alternately left and right and
                // destroyed when its tween completes.
                allTiles[i].gameObject.GetComponent<Rigidbody>().mass = 0;
                float xPos = 10f * dragDirection;
                float yPos = allTiles[i].gameObject.transform.localPosition.y;
                float zPos = -7f;

                // Random.Range with two int arguments excludes the upper bound, so this duration
                // is always 1 second.
                LeanTween.moveLocal(allTiles[i].gameObject, new Vector3(xPos, yPos, zPos), UnityEngine.Random.Range(1, 2)).setDestroyOnComplete(true);
                LeanTween.rotateLocal(allTiles[i].gameObject, new Vector3(UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360)), 0.5f);
                dragDirection *= -1f;
            }
            else
            {
                // The surviving tile is relabelled with the whole tower's value, which was
                // captured before the collapse.
                finalTile.GetComponent<GameTile>().SetTileValue(finalTowerValue);

                finalTile.GetComponent<Rigidbody>().isKinematic = true;
                float xDirection = 0f;

                if (finalTile.GetComponent<GameTile>().Shape == Shapes.Rectangle)
                {
                    // A rectangle final tile is placed on a random side offset, plus or minus
                    // rectangleOffset, to match how rectangles sit in the tower.
                    xDirection = 1f;

                    if(UnityEngine.Random.Range(0f, 1f) <= 0.5f)
                    {
                        xDirection = -1f;
                    }
                }

                Tower.transform.position = Vector3.zero;
                LeanTween.moveLocal(finalTile, new Vector3(rectangleOffset * xDirection, -2f, 0f), 1f);
                LeanTween.rotateLocal(finalTile, new Vector3(25, 30, 0), 0.9f);
                LeanTween.scale(finalTile, new Vector3(1.5f, 1.5f, 1.5f), 1f);
            }
        }

        yield return new WaitForSeconds(1f);

        LeanTween.rotateLocal(finalTile, new Vector3(15, 80, 0), 1.5f).setEase(LeanTweenType.easeInOutQuad);
        LeanTween.scale(finalTile, new Vector3(1.8f, 1.8f, 1.8f), 1.5f).setEase(LeanTweenType.easeInOutQuad);
        LeanTween.rotateLocal(finalTile, new Vector3(0, 0, 0), 1.5f).setEase(LeanTweenType.easeInOutQuad).setDelay(1.5f);
        LeanTween.scale(finalTile, new Vector3(1, 1, 1), 1.5f).setEase(LeanTweenType.easeInOutQuad).setDelay(1.5f);

        yield return new WaitForSeconds(0.25f);


        // Displays particle lines on certain skins
        if (skinManager.CurrentSkinData.SkinName == Skins.Contrast ||
            skinManager.CurrentSkinData.SkinName == Skins.Karasawa ||
            skinManager.CurrentSkinData.SkinName == Skins.Kueh ||
            skinManager.CurrentSkinData.SkinName == Skins.Rebeka ||
            skinManager.CurrentSkinData.SkinName == Skins.Sepia ||
            skinManager.CurrentSkinData.SkinName == Skins.Wireframe)
        {
            ParticleLines.SetActive(true);
            ParticleLines.transform.position = new Vector3(0, 0, 1);
            Animator[] particleLines = ParticleLines.GetComponentsInChildren<Animator>();

            foreach (Animator particleLine in particleLines)
            {
                StartCoroutine(StartParticleLine(particleLine, UnityEngine.Random.Range(0f, 2f)));
            }
        }

        yield return new WaitForSeconds(2.5f);
        // Results are saved last, after the animation. If a rewind stops this coroutine, nothing
        // is saved for this run.
        mainMenuManager.SaveData(finalTowerValue, finalTile, this.GameType, this.rewindOnce);
        backgroundManager.ReturnedToMainMenu();
    }


    /// <summary>
    /// Animates the slow time bullet time effect for the end game.
    /// </summary>
    /// <param name="slow"></param>
    /// <param name="transitionTime"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    private IEnumerator ToggleBulletTime(bool slow, float transitionTime = 2f, float target = 1f)
    {
        // The lerp starts from the current time scale and is advanced by real time, through
        // realtimeSinceStartup, so the transition keeps its pace while time is slowed. t also gets
        // a deltaTime term each frame, so the transition ends in somewhat less than transitionTime
        // seconds.
        float start = Time.timeScale;

        // Animates and manipulates the time using time.timescale. Will slow it down if set to true and back up the speed if false.
        float lastTick = Time.realtimeSinceStartup;
        float t = 0f;
        if (slow)
        {
            target = slowTime;

            while (t <= 1f)
            {
                t += ((Time.realtimeSinceStartup - lastTick) * ((1f) * (1f / transitionTime)));
                t += (Time.deltaTime * (1f) * (1f / transitionTime));
                lastTick = Time.realtimeSinceStartup;

                Time.timeScale = Mathf.Lerp(start, target, t);
                // The physics step is scaled with timeScale so that slowed rigidbodies still move
                // smoothly. At the 0.07 slow scale the step becomes 0.0014.
                Time.fixedDeltaTime = 0.02f * Time.timeScale;

                yield return null;
            }
        }

        else
        {
            while (t <= 1f)
            {
                t += ((Time.realtimeSinceStartup - lastTick) * ((1f) * (1f / transitionTime)));
                t += (Time.deltaTime * (1f) * (1f / transitionTime));
                lastTick = Time.realtimeSinceStartup;

                Time.timeScale = Mathf.Lerp(start, target, t);
                Time.fixedDeltaTime = 0.02f * Time.timeScale;

                yield return null;
            }
        }
    }


    /// <summary>
    /// Function wrapper coroutine.
    /// Undo the last tile spawned.
    /// </summary>
    public void Undo()
    {
        StartCoroutine(C_Undo());
    }


    /// <summary>
    /// Undo's the last placed tile. Or will bring a pop up to ask the player for confirmation to watch an advertisement.
    /// </summary>
    /// <returns></returns>
    private IEnumerator C_Undo()
    {
        if(InputReady && inputManager.InputType == InputTypes.Idle)
        {
            // A "+" label means no undos are left. In that case time is paused and the buy prompt
            // is shown, and ResumeRewind restores the saved scale.
            if(mainMenuManager.UndoCount.text != "+")
            {
                mainMenuManager.UpdateUndo(-1);
                InputReady = false;
                audioManager.PlayRewind();

                yield return StartCoroutine(actionManager.C_Rewind(1));

                actionManager.RemoveLastAction();
                mainMenuManager.SavePlayerTower(GameTiles, Actions);

                // After undo, the counter is rebuilt from the actual tile count and not adjusted
                // by a difference. For example, 7 tiles left standing shows 3.
                remainingTiles = 10;
                UpdateRemainingTiles(-GetGameTileCount());
                bool groupExists = CheckForGroup();
                UpdateGroupExists(groupExists);

                if(!groupExists)
                {
                    inputManager.GroupTiles.Clear();
                }

                cameraManager.NewTileAdded(GetGameTileCount(), skinManager.CurrentSkinData.SkinName);
                
                UndoAvailable = false;
                DisableUndo();

                mainMenuManager.SavePlayerTower(GameTiles, Actions);
                FixTilePositions();
                InputReady = true;
            }

            else
            {
                currentTimeScale = Time.timeScale;
                Time.timeScale = 0f;

                mainMenuManager.ShowUndoBuyButton(true);
            }
        }
    }


    /// <summary>
    /// Function wrapper coroutine.
    /// Rewinds the game at the end game by undoing merges.
    /// </summary>
    public void Rewind()
    {
        StartCoroutine(C_Rewind());
    }


    /// <summary>
    /// Rewinds the game if the player presses the rewind button at game over by performing reverted merges and bringing the tower back to its pre merge state.
    /// </summary>
    /// <returns></returns>
    private IEnumerator C_Rewind()
    {
        if(GameState == GameStates.GameOver)
        {
            float playerGold = float.Parse(mainMenuManager.GoldCount.text);

            if (playerGold >= 30)
            {
                // The collapse coroutine is stopped first, so the fill timeout, the fling-off and
                // SaveData never run for a rewound game.
                StopCoroutine(c_GameOver);

                this.rewindOnce = true;
                // The rewind costs 30 gold, and it can only be bought while rewindOnce is false,
                // because the button is only shown in that case.
                mainMenuManager.UpdateGold(-30);

                LeanTween.move(RewindButton, RewindButtonFillHide, 0.5f * slowTime);
                yield return new WaitForSeconds(0.5f * slowTime);


                StopCoroutine(c_RecordCollapse);

                // Time is frozen while the rigidbodies are made kinematic and zeroed, so no
                // physics step moves the tiles between the stop and the restack. Time is then set
                // back to 1 for the tweens.
                Time.timeScale = 0f;
                for (int i = 0; i < allTiles.Count; i++)
                {
                    allTiles[i].GetComponent<BoxCollider>().isTrigger = false;
                    Rigidbody rb = allTiles[i].GetComponent<Rigidbody>();
                    rb.isKinematic = true;
                    rb.velocity = Vector3.zero;
                    rb.angularVelocity = Vector3.zero;
                }

                cameraManager.RewindEffects(true);
                Time.timeScale = 1f;

                for (int i = 0; i < allTiles.Count; i++)
                {
                    // The allTiles and positions lists share the same index, because both were
                    // built from the same allTiles list in C_GameOver.
                    StartCoroutine(C_RestackShape(allTiles[i], positions[i], rotations[i]));
                }

                audioManager.PlayRewind();

                yield return new WaitForSeconds(2f);

                // Group children, which were detached for the collapse, are re-parented under the
                // group tile after the restack.
                GameObject[] groupTiles = GameObject.FindGameObjectsWithTag("GroupTile");
                GameObject parentTile = GetGroupTile();

                foreach (GameObject groupTile in groupTiles)
                {
                    groupTile.transform.SetParent(parentTile.transform);
                }

                if (groupTiles.Length > 0)
                {
                    inputManager.ShowGroupValue(true);
                }

                // The action history is rewound three steps. The restack restores the picture, and
                // this call restores the logical state.
                yield return StartCoroutine(actionManager.C_Rewind(3));

                remainingTiles = 10;
                UpdateRemainingTiles(-GetGameTileCount());
                bool groupExists = CheckForGroup();
                UpdateGroupExists(groupExists);

                if (!groupExists)
                {
                    inputManager.GroupTiles.Clear();
                }

                cameraManager.NewTileAdded(GetGameTileCount(), skinManager.CurrentSkinData.SkinName);

                UndoAvailable = false;
                DisableUndo();

                mainMenuManager.SavePlayerTower(GameTiles, Actions);

                GameState = GameStates.Gameplay;
                InputReady = true;
                FixTilePositions();

                CenterPlane.SetActive(true);

                backgroundManager.RewindComplete();
            }

            else
            {
                currentTimeScale = Time.timeScale;
                Time.timeScale = 0f;

                mainMenuManager.RewindAdGoldButtons(true);
            }
        }
    }


    /// <summary>
    /// Sets the game resume speed after a rewind pause.
    /// </summary>
    public void ResumeRewind()
    {
        Time.timeScale = currentTimeScale;
    }


    /// <summary>
    /// Records positions of all tiles during any merge. So that we know where the tile was for the tile restacking animation.
    /// </summary>
    /// <returns></returns>
    private IEnumerator C_RecordCollapse()
    {
        positions.Clear();
        rotations.Clear();

        for (int i = 0; i < allTiles.Count; i++)
        {
            positions.Add(new List<Vector3>());
            rotations.Add(new List<Vector3>());
        }               // Prepares lists

        while (true)
        {
            for (int i = 0; i < allTiles.Count; i++)
            {
                positions[i].Add(allTiles[i].transform.localPosition);
                rotations[i].Add(allTiles[i].transform.localEulerAngles);
            }

            float timer = 0f;

            while (true)
            {
                yield return new WaitForEndOfFrame();
                timer += Time.unscaledDeltaTime;

                // Unscaled time is used so that samples keep coming at the same real rate during
                // bullet time.
                if (timer >= 0.01f) { break; }
            }
        }
    }


    /// <summary>
    /// Stacks the shapes for the rewind animation.
    /// </summary>
    /// <returns></returns>
    private IEnumerator C_RestackShape(GameObject tile, List<Vector3> positions, List<Vector3> rotations)
    {
        // Near-duplicate samples, closer than 0.05 apart, are dropped so the replay skips the
        // frames where a tile was at rest. After each removal the scan restarts near the front,
        // with i set to 0 and then incremented to 1. This changes the caller's lists in place.
        for (int i = 0; i < positions.Count - 1; i++)
        {
            if (Vector3.Distance(positions[i], positions[i + 1]) < 0.05f)
            {
                positions.RemoveAt(i);
                rotations.RemoveAt(i);
                i = 0;
            }
        }           // Removes any positions that are exactly the same


        float moveTime = 1.0f;      // Sets intial value for moveTime

        // Samples are played newest to oldest. Each hop's duration is its distance times 0.2, so a
        // tile 1 unit from its previous sample takes 0.2 seconds.
        for (int i = positions.Count - 1; i > 0; i--)
        {
            moveTime = GetMoveTime(positions[i], positions[i - 1], 0.2f);

            LeanTween.moveLocal(tile, positions[i - 1], moveTime);
            LeanTween.rotateLocal(tile, rotations[i - 1], moveTime);

            yield return new WaitForSeconds(moveTime);
        }

        yield return null;
    }


    private IEnumerator StartParticleLine(Animator anim, float time)
    {
        Vector2 originalPosition = anim.gameObject.transform.localPosition;
        yield return new WaitForSeconds(time);

        anim.SetTrigger("LineShow");

        LeanTween.moveLocalY(anim.gameObject, originalPosition.y + 10, 3f);
        yield return new WaitForSeconds(3f);
        LeanTween.moveLocal(anim.gameObject, originalPosition, 0f);
    }


    /// <summary>
    /// Function wrapper coroutine.
    /// Will quit the current gameplay session.
    /// </summary>
    public void PlayerQuits()
    {
        StartCoroutine(C_PlayerQuits());
    }


    /// <summary>
    /// Means of quitting the current game session if a player is in it.
    /// </summary>
    /// <returns></returns>
    private IEnumerator C_PlayerQuits()
    {
        inputManager.ResetGroupValue();
        UnityEngine.Analytics.Analytics.CustomEvent("SessionQuit");
        GameState = GameStates.GameOver;
        tutorialManager.HideHintPrompt();

        yield return new WaitForSeconds(0.75f);

        cameraManager.ZoomOut(1f);
        ShowGameplayUI(false);

        LeanTween.moveY(Tower, -14f, 1f);
        yield return new WaitForSeconds(1f);

        GameObject[] allTiles = GameObject.FindGameObjectsWithTag("GameTile");

        foreach (GameObject tile in allTiles)
        {
            Destroy(tile);
        }

        InputReady = false;
        GameTiles.Clear();
        Actions.Clear();
        UnlockedNumbers.Clear();
        actionManager.ClearActions(true);
        inputManager.ResetInput();
        inputManager.ResetSwapping();
        mainMenuManager.EmptyPlayerTower(false);
        mainMenuManager.ShowMainMenu();
    }


    /// <summary>
    /// Function wrapper coroutine.
    /// Toggles the gameplay UI; the various background rectangles and ui objects.
    /// </summary>
    public void ShowGameplayUI(bool show)
    {
        StartCoroutine(C_ShowGameplayUI(show));
    }


    /// <summary>
    /// Toggles the gameplay UI; the various background rectangles and ui objects.
    /// </summary>
    /// <param name="show"></param>
    /// <returns></returns>
    private IEnumerator C_ShowGameplayUI(bool show)
    {
        float moveSpeed = 0.5f;
        int direction = (show) ? -1 : 1;

        GroupIndicator.SetActive(show);

        LeanTween.moveY(GameplayUI, 97 * direction, moveSpeed).setEase(LeanTweenType.easeInQuad);
        LeanTween.moveY(RemaininTilesText.rectTransform, 97 * direction, moveSpeed).setEase(LeanTweenType.easeOutQuad);
        LeanTween.moveY(GroupAvailableIcon.rectTransform, 97 * direction, moveSpeed).setEase(LeanTweenType.easeOutQuad);
        LeanTween.moveY(GroupUnavailableIcon.rectTransform, 97 * direction, moveSpeed).setEase(LeanTweenType.easeOutQuad);
        LeanTween.moveY(MenuButton, 97 * direction, moveSpeed).setEase(LeanTweenType.easeOutQuad);
        LeanTween.moveY(ActionsGroup, 97 * direction, moveSpeed).setEase(LeanTweenType.easeOutQuad);

        if(mainMenuManager.EdgeTutorialComplete)
        {
            int yPosition = (show) ? 0 : -341;
            LeanTween.moveY(UndoButton.rectTransform, yPosition, moveSpeed).setEase(LeanTweenType.easeOutQuad);
        }

        yield return new WaitForSeconds(moveSpeed);
    }


    /// <summary>
    /// Function wrapper coroutine.
    /// Animates the 4 action tiles showing what tile is currently spawning.
    /// </summary>
    public void RotateActions()
    {
        StartCoroutine(C_RotateActions());
    }


    /// <summary>
    /// Animates the 4 action tiles showing what tile is currently spawning.
    /// </summary>
    /// <returns></returns>
    private IEnumerator C_RotateActions()
    {
        float xDistance = 120f;
        float yDistance = 80f;

        // Moves each action tile up and rotates them along the x axis while also moving them forward, after the first one.
        for (int i = 0; i < 4; i++)
        {
            if (i == 0)
            {
                LeanTween.moveY(ActionText[0].rectTransform, yDistance, 0.25f).setEase(LeanTweenType.easeInOutQuad);
                // The first slot is moved up and out of view, then placed three slots to the right
                // after 0.5 seconds to become the last slot.
                LeanTween.move(ActionText[0].rectTransform, new Vector2(currentActionPosition.x + (xDistance * 3), currentActionPosition.y), 0f).setDelay(0.5f);

            }

            else
            {
                LeanTween.moveX(ActionText[i].rectTransform, ActionText[i].rectTransform.anchoredPosition.x - xDistance, 0.25f).setEase(LeanTweenType.easeInOutQuad);
            }
        }

        yield return new WaitForSeconds(0.25f);


        Actions.RemoveAt(0);
        Actions.Add(GetRandomAction());

        // The used slot's text is rewritten with the new fourth action. The slot then moves to the
        // end of ActionText, so ActionText[0] always shows Actions[0].
        ActionText[0].text = Actions[3].ToString();

        Text temp = ActionText[0];
        ActionText.RemoveAt(0);
        ActionText.Add(temp);

        LeanTween.alpha(SquareHolder.rectTransform, 1f, 0.25f);


        yield return new WaitForEndOfFrame();
    }


    /// <summary>
    /// Function wrapper coroutine.
    /// Updates remaining tile count.
    /// </summary>
    /// <param name="value"></param>
    /// <param name="timer"></param>
    public void UpdateRemainingTiles(int value, float timer = 0f)
    {
        StartCoroutine(C_UpdateRemainingTiles(value, timer));
    }


    /// <summary>
    /// Updates the remaining tile count after a tile spawns or an undo/rewind occurs.
    /// </summary>
    /// <param name="value"></param>
    /// <param name="timer"></param>
    /// <returns></returns>
    private IEnumerator C_UpdateRemainingTiles(int value, float timer)
    {
        yield return new WaitForSeconds(timer);

        remainingTiles += value;

        // Zero and negative counts show an empty label, not a number.
        if (remainingTiles > 0)
        {
            RemaininTilesText.text = remainingTiles.ToString();
        }
        else
        {
            RemaininTilesText.text = string.Empty;
        }
    }


    /// <summary>
    /// Overrides the action tile for the tutorial sequence (first time play through).
    /// </summary>
    /// <param name="values"></param>
    public void OverrideActions(List<int> values)
    {
        Actions.Clear();

        for (int i = 0; i < values.Count; i++)
        {
            Actions.Add(values[i]);
            ActionText[i].text = Actions[i].ToString();
        }

        // Fewer than four saved values are padded with random actions up to four. More than four
        // would index past the four ActionText slots.
        for (int i = values.Count; i < 4; i++)
        {
            Actions.Add(GetRandomAction());
            ActionText[i].text = Actions[i].ToString();
        }
    }


    /// <summary>
    /// Enables the undo button.
    /// </summary>
    public void EnableUndo()
    {
        UndoButton.GetComponentInChildren<Button>().interactable = true;
        UndoButton.GetComponent<CanvasGroup>().alpha = 1f;
    }


    /// <summary>
    /// Disables the undo button.
    /// </summary>
    public void DisableUndo()
    {
        UndoButton.GetComponentInChildren<Button>().interactable = false;
        UndoButton.GetComponent<CanvasGroup>().alpha = 0.25f;
    }


    /// <summary>
    /// Function wrapper coroutine.
    /// Swaps the selected tile into position 0 for when the player's input is moving left or right.
    /// </summary>
    /// <param name="tile"></param>
    public void SwapTile(GameObject tile, bool swapOccured)
    {
        StartCoroutine(C_SwapTile(tile, swapOccured));
    }


    /// <summary>
    /// Swaps the current tile into spawning position and performs the evaluation.
    /// </summary>
    /// <param name="tile"></param>
    /// <param name="swapOccured"></param>
    /// <returns></returns>
    private IEnumerator C_SwapTile(GameObject tile, bool swapOccured)
    {
        InputReady = false;

        int tileIndex = GameTiles.IndexOf(tile);
        RemoveTilesFromHolder();

        if(swapOccured)
        {
            // After a swipe, the tile at the bottom moves to the top, and the top tile moves to
            // the bottom. A tile at any other index is left in place.
            if (tileIndex == 0)
            {
                GameTiles.RemoveAt(0);
                GameTiles.Insert(GameTiles.Count, tile);
            }
            else if (tileIndex == GameTiles.Count - 1)
            {
                GameTiles.RemoveAt(GameTiles.Count - 1);
                GameTiles.Insert(0, tile);
            }


            yield return new WaitForSeconds(0.75f);

            yield return StartCoroutine(C_EvaluateTower(EvaluationTypes.ControlActivated));
            
            // No new tile spawns if evaluation has put the game into Rewind.
            if (GameState != GameStates.Rewind)
            {
                yield return StartCoroutine(C_SpawnGameTile(SpawnTypes.PlayerInput));
            }
        }

        CheckForGameOver();

        // Input is only re-enabled while still in Gameplay, so a game over reached by
        // CheckForGameOver keeps input locked.
        if (GameState == GameStates.Gameplay)
        {
            FixTilePositions();
            inputManager.ResetSwapping();
            InputReady = true;
        }
    }


    /// <summary>
    /// Moves the tiles to a different position so that it offsets its behind it when its being shifted.
    /// </summary>
    /// <param name="swapTile"></param>
    public void PlaceTilesIntoHolder(GameObject swapTile)
    {
        MoveTowerHolder.transform.localPosition = new Vector3(0f, 0f, 0f);

        int swapTileIndex = GameTiles.IndexOf(swapTile);
        for(int i = 0; i < GameTiles.Count; i++)
        {
            if(i != swapTileIndex)
            {
                GameTiles[i].transform.SetParent(MoveTowerHolder.transform);
            }
        }
    }


    /// <summary>
    /// Moves the tiles back.
    /// </summary>
    public void RemoveTilesFromHolder()
    {
        for (int i = 0; i < GameTiles.Count; i++)
        {
                GameTiles[i].transform.SetParent(Tower.transform);
        }

        MoveTowerHolder.transform.localPosition = new Vector3(0f, 0f, 0f);
    }


    /// <summary>
    /// Function wrapper coroutine.
    /// Spawns a new tile into the scene.
    /// </summary>
    public void DoubleTapped()
    {
        StartCoroutine(C_DoubleTapped());
    }


    /// <summary>
    /// Spawns a new tile into the scene.
    /// </summary>
    /// <returns></returns>
    private IEnumerator C_DoubleTapped()
    {
        InputReady = false;

        // Calls the Spawn Tile routine.
        yield return StartCoroutine(C_SpawnGameTile(SpawnTypes.PlayerInput));

        CheckForGameOver();

        if (GameState == GameStates.Gameplay)
        {
            InputReady = true;
        }
    }


    /// <summary>
    /// Function wrapper coroutine.
    /// Creates a tile group when the player matches two of the same non-edge tiles.
    /// </summary>
    /// <param name="groupTiles"></param>
    public void GroupTiles(List<GameObject> groupTiles)
    {
        StartCoroutine(C_GroupTiles(groupTiles));
    }


    /// <summary>
    /// Creates a tile group when the player matches two of the same non-edge tiles.
    /// </summary>
    /// <param name="groupTiles"></param>
    /// <returns></returns>
    private IEnumerator C_GroupTiles(List<GameObject> groupTiles)
    {
        InputReady = false;

        // Sets a variable so that the player cannot create another group until a group is destroyed
        UpdateGroupExists(true);
        // Setting the countdown to -1 stops the group hint from being shown again.
        mainMenuManager.GroupHintCountdown = -1;

        backgroundManager.GroupCreated();
        audioManager.PlayGroupCreated();

        // Sets the main group tile
        groupTiles = groupTiles.OrderBy(lst => lst.transform.localPosition.y).ToList<GameObject>();


        // Adds the rest of the tiles to be children of the main group tile
        float parentTileHeight = 0f;
        float parentTileValue = 0f;


        // Automatically fixes any partial tile groupings before it begins the grouping process, also scales the tile
        for (int i = 0; i < groupTiles.Count; i++)
        {
            // Each grouped tile's inner visual is flattened to z 0 and scaled by 2.5 before
            // grouping. GetGroupChild returns null if a tile has no child tagged Level1Group.
            GameObject childTile = GetGroupChild(groupTiles[i]);
            childTile.transform.localPosition = new Vector3(childTile.transform.localPosition.x, childTile.transform.localPosition.y, 0f);
            childTile.transform.localScale = new Vector3(2.5f, 2.5f, 2.5f);
        }

        // After confirming that all the child tiles are grouped properly it then sets up the connects with its parent tile
        for (int i = groupTiles.Count - 1; i >= 0; i--)
        {
            GameTile currentTile = groupTiles[i].GetComponent<GameTile>();
            currentTile.blinking = false;

            parentTileHeight += currentTile.TileHeight;
            parentTileValue += currentTile.TileValue;

            if (i > 0)
            {
                currentTile.SetChildGroup(groupTiles[0]);
                GameTiles.Remove(groupTiles[i]);
            }
            else
            {
                currentTile.SetParentGroup(parentTileHeight, parentTileValue, groupTiles.Count);
            }
        }


        // Sets the group indicator on the main group tile
        inputManager.GroupValue.transform.SetParent(groupTiles[0].transform);
        groupTiles[0].GetComponent<GameTile>().SetGroupIndicator(inputManager.GroupIndicatorValue, inputManager.GroupIndicatorMask);


        // Waits for grouping to finish then evaluates the main tower again
        yield return new WaitForSeconds(0.75f);
        yield return StartCoroutine(C_EvaluateTower(EvaluationTypes.ControlActivated));

        InputReady = true;
    }


    /// <summary>
    /// Updates the group exist variable and also toggles the UI of the group indicator warning icon.
    /// </summary>
    /// <param name="exist"></param>
    public void UpdateGroupExists(bool exist)
    {
        GroupExist = exist;

        if (GameType == GameTypes.GroupTutorial || mainMenuManager.GroupTutorialComplete)
        {
            GroupAvailableIcon.gameObject.SetActive(!GroupExist);
        }

        GroupUnavailableIcon.gameObject.SetActive(GroupExist);
    }


    /// <summary>
    /// Function wrapper coroutine.
    /// Toggles the edge mode counting.
    /// </summary>
    /// <param name="edge"></param>
    public void Edge(bool edge)
    {
        StartCoroutine(C_Edge(edge));
    }


    /// <summary>
    /// Toggles the edge evaluation for any merges in within the tower itself using only the edge value of each tile.
    /// </summary>
    /// <param name="edge"></param>
    /// <returns></returns>
    private IEnumerator C_Edge(bool edge)
    {
        InputReady = false;

        if (edge)
        {
            // Setting the countdown to -1 stops the edge hint from being shown again.
            mainMenuManager.EdgeHintCountdown = -1;
            yield return StartCoroutine(C_EvaluateEdgeTower());

            yield return new WaitForSeconds(0.25f);
            yield return StartCoroutine(inputManager.C_EndEdgeMode());

            // After edge merges settle and edge mode ends, a normal evaluation runs, because edge
            // merges can create new value matches.
            yield return StartCoroutine(C_EvaluateTower(EvaluationTypes.ControlActivated));
        }
        else
        {
            yield return StartCoroutine(inputManager.C_EndEdgeMode());
        }


        InputReady = true;
    }


    /// <summary>
    /// Calculates the move time based on distance between two points using a specific speed.
    /// </summary>
    /// <param name="startPosition"></param>
    /// <param name="endPosition"></param>
    /// <param name="speed"></param>
    /// <returns></returns>
    public float GetMoveTime(Vector3 startPosition, Vector3 endPosition, float speed)
    {
        float distance = Vector3.Distance(startPosition, endPosition);
        float moveTime = distance * speed;

        return moveTime;
    }


    /// <summary>
    /// Calculates the tower height for the current number of tiles.
    /// </summary>
    /// <returns></returns>
    public float GetTowerHeight(GameObject exclude = null)
    {
        float height = 0f;


        foreach (GameObject tile in GameTiles)
        {
            if(tile != exclude)
            {
                height += tile.GetComponent<GameTile>().TileHeight;
            }

        }

        return height;
    }


    /// <summary>
    /// Calculates the game tile count amount by comparing different count values on each tile.
    /// </summary>
    /// <returns></returns>
    public int GetGameTileCount()
    {
        // The count is taken from every GameTile in the scene tagged GameTile, with each one
        // adding its TileCount, so a group counts as all its members. Tiles that are still fading
        // out or tweening to their destruction are counted too.
        GameTile[] allGameTiles = FindObjectsOfType<GameTile>();
        int totalCount = 0;

        foreach (GameTile gameTile in allGameTiles)
        {
            if (gameTile.tag == "GameTile")
            {
                totalCount += (int)gameTile.TileCount;
            }
        }

        return totalCount;
    }


    /// <summary>
    /// Provides a random action number. Which relies on what number is currently allowed to be rolled and also what the last rolled number was.
    /// </summary>
    /// <returns></returns>
    public int GetRandomAction()
    {
        // A random unlocked number is chosen. If the same number comes up more than four times in
        // a row, it is re-rolled until it differs. With only one unlocked number, the inner loop
        // never ends.
        int value = UnlockedNumbers[UnityEngine.Random.Range(0, UnlockedNumbers.Count)];

        if(value != repeatingValue)
        {
            repeatingValue = value;
            repeatingCount = 1;
        }
        else if(value == repeatingValue)
        {
            repeatingCount++;

            if(repeatingCount > 4)
            {
                while(value == repeatingValue)
                {
                    value = UnlockedNumbers[UnityEngine.Random.Range(0, UnlockedNumbers.Count)];

                    if(value != repeatingValue)
                    {
                        repeatingValue = value;
                        repeatingCount = 1;
                        break;
                    }
                }
            }
        }

        return value;
    }


    /// <summary>
    /// Calculates the tot value of the tower. 
    /// </summary>
    /// <returns></returns>
    public float GetTotalTowerValue()
    {
        float value = 0f;

        foreach(GameObject tile in GameTiles)
        {
            value += tile.GetComponent<GameTile>().TileValue;
        }

        return value;
    }


    /// <summary>
    /// Checks the matching value vs the true value for an edge merge or an intower merge.
    /// </summary>
    /// <param name="tile1"></param>
    /// <param name="tile2"></param>
    /// <param name="edgeMode"></param>
    /// <returns></returns>
    public bool CheckMatchingTiles(GameObject tile1, GameObject tile2, bool edgeMode = false)
    {
        float value1 = 0f;
        float value2 = 0f;

        if(!edgeMode)
        {
            value1 = tile1.GetComponent<GameTile>().TileValue;
            value2 = tile2.GetComponent<GameTile>().TileValue;
        }
        else
        {
            value1 = tile1.GetComponent<GameTile>().TileEdgeValue;
            value2 = tile2.GetComponent<GameTile>().TileEdgeValue;

        }

        // Two tiles match on equal non-zero values. A value of zero never matches, even against
        // another zero. The second operand is redundant once the values are equal.
        if (value1 == value2 && (value1 != 0 || value2 != 0))
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// Fixes the tile positions after any manipulation in the game.
    /// </summary>
    public void FixTilePositions()
    {
        for(int i = 0; i < GameTiles.Count; i++)
        {
            Transform currentTile = GameTiles[i].transform;
            GameTile tile = GameTiles[i].GetComponent<GameTile>();

            float xPos = 0f;

            // Checks if the tile is a rectangle and if so fixes it accordingly
            if (tile.Shape == Shapes.Rectangle && skinManager.CurrentSkinData.SkinName != Skins.Quavolia)
            {
                // A rectangle snaps to whichever side its x already leans to, with zero counting
                // as left, so it keeps its pairing side.
                if (currentTile.localPosition.x <= 0f)
                {
                    xPos = -rectangleOffset;
                }
                else
                {
                    xPos = rectangleOffset;
                }
            }


            // If its the first tile it always goes onto the floor and fixes the y position only, else it fixes the y dependent on the tile below it
            if(i == 0)
            {
                // The bottom tile rests on the ground, and each tile above sits on the one below
                // it plus that tile's height.
                currentTile.localPosition = new Vector3(xPos, cameraManager.GetGroundPosition().y, 0f);
            }
            else
            {
                GameTile prevTile = GameTiles[i - 1].GetComponent<GameTile>();

                currentTile.localPosition = new Vector3(xPos, (GameTiles[i - 1].transform.localPosition.y + prevTile.TileHeight), 0f);
            }


            // Checks if the tiles are groups and then fixes all their children accordingly
            if (GameTiles[i].GetComponent<GameTile>().TileCount > 1)
            {
                Transform[] allChildren = GameTiles[i].GetComponentsInChildren<Transform>();
                float allChildHeights = 0f;

                // Group children are stacked from their own local origin, so their heights
                // accumulate inside the parent. The parent's own transform is skipped because of
                // its GameTile tag.
                for (int j = allChildren.Length - 1; j >= 0; j--)
                {
                    if (allChildren[j].gameObject.tag == "GroupTile")
                    {
                        GameTile gameTile = allChildren[j].GetComponent<GameTile>();

                        xPos = 0f;

                        if (gameTile.Shape == Shapes.Rectangle && skinManager.CurrentSkinData.SkinName != Skins.Quavolia)
                        {
                            if (allChildren[j].transform.localPosition.x <= 0f)
                            {
                                xPos = -rectangleOffset;
                            }
                            else
                            {
                                xPos = rectangleOffset;
                            }
                        }

                        float height = allChildren[j].GetComponent<GameTile>().TileHeight;
                        allChildren[j].transform.localPosition = new Vector3(xPos, allChildHeights + height, 0f);
                        allChildHeights += height;
                    }
                }
            }
        }
    }


    /// <summary>
    /// Gets the tile index for evaluation.
    /// </summary>
    /// <param name="tile"></param>
    /// <returns></returns>
    public int GetTileIndex(GameObject tile)
    {
        return GameTiles.IndexOf(tile);
    }


    /// <summary>
    /// Checks if both rectangles are mirrored or not.
    /// </summary>
    /// <param name="tile1"></param>
    /// <param name="tile2"></param>
    public bool CheckForDoubleRectOffsets(GameObject tile1, GameObject tile2)
    {
        GameTile gameTile1 = tile1.GetComponent<GameTile>();
        GameTile gameTile2 = tile2.GetComponent<GameTile>();

        if(gameTile1.Shape == Shapes.Rectangle && gameTile2.Shape == Shapes.Rectangle)
        {
            // Two rectangles count as offset only when their x positions differ. Exact float
            // inequality works because x is always set to plus or minus rectangleOffset.
            if(tile1.gameObject.transform.localPosition.x != tile2.gameObject.transform.localPosition.x)
            {
                return true;
            }

            return false;
        }
        return false;
    }


    /// <summary>
    /// Checks for any potential edge merges that can occur.
    /// </summary>
    /// <returns></returns>
    public bool CheckForEdgeMerge()
    {
        for(int i = GameTiles.Count - 1; i > 0; i--)
        {
            GameObject currentTile = GameTiles[i];
            GameObject nextTile = GameTiles[i - 1];

            if(CheckMatchingTiles(currentTile, nextTile, true))
            {
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// Checks for a group tile in the towe.
    /// </summary>
    /// <returns></returns>
    public bool CheckForGroup()
    {
        for(int i = 0; i < GameTiles.Count; i++)
        {
            if(GameTiles[i].GetComponent<GameTile>().TileCount > 1)
            {
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// returns a bool for whether the camera is in the iso pespective view or not.
    /// </summary>
    /// <returns></returns>
    public bool InIsoPerspective()
    {
        // Every input mode except Edge is treated as the iso perspective.
        if(inputManager.InputType != InputTypes.Edge)
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// Returns a tile from a list that has the highest height.
    /// </summary>
    /// <param name="tiles"></param>
    /// <returns></returns>
    public GameObject GetHighestTile(List<GameObject> tiles)
    {
        tiles = tiles.OrderBy(lst => lst.transform.localPosition.y).ToList<GameObject>();

        return tiles[tiles.Count - 1];
    }


    /// <summary>
    /// Changes colours accordingly to the UI for Karasawa.
    /// </summary>
    /// <param name="isOverride"></param>
    public void OverrideGameplayUI(bool isOverride)
    {
        skinManager.OverrideAnimalUI(isOverride);
    }


    /// <summary>
    /// Gets the group tile of the game
    /// </summary>
    /// <returns></returns>
    public GameObject GetGroupTile()
    {
        for (int i = 0; i < GameTiles.Count; i++)
        {
            if (GameTiles[i].GetComponent<GameTile>().TileCount > 1)
            {
                return GameTiles[i];
            }
        }

        return null;
    }


    /// <summary>
    /// Returns the first child in the group. Used for checking the occurance of a group merge to ensure that all its children are in the correct place beforehand.
    /// </summary>
    /// <param name="tile"></param>
    /// <returns></returns>
    public GameObject GetGroupChild(GameObject tile)
    {
        Transform[] allChild = tile.GetComponentsInChildren<Transform>(true);

        foreach(Transform child in allChild)
        {
            if(child.tag == "Level1Group")
            {
                return child.gameObject;
            }
        }

        return null;
    }


    /// <summary>
    /// Gets all the tiles that can undergo a merge evaluation in-tower.
    /// </summary>
    /// <returns></returns>
    public List<GameTile> GetMatchingEdgeTiles()
    {
        List<GameTile> matchingTiles = new List<GameTile>();

        for (int i = GameTiles.Count - 1; i > 0; i--)
        {
            GameObject currentTile = GameTiles[i];
            GameObject nextTile = GameTiles[i - 1];

            if (CheckMatchingTiles(currentTile, nextTile, true))
            {
                matchingTiles.Add(currentTile.GetComponent<GameTile>());
                matchingTiles.Add(nextTile.GetComponent<GameTile>());
            }
        }

        return matchingTiles;
    }


    /// <summary>
    /// Moves the mask shape over the tile to show an edge merge display.
    /// </summary>
    /// <param name="tile"></param>
    /// <returns></returns>
    private IEnumerator C_ForceEdgeMask(GameObject tile)
    {
        float elapsedTime = 0f;
        float time = 0.75f;
        float percentage = 0f;

        GameTile gameTile = tile.GetComponent<GameTile>();

        while (elapsedTime < time)
        {
            // The lerp eases toward 1 but stops when 0.75 seconds have passed, so the final
            // percentage may be a little below 1.
            percentage = Mathf.Lerp(percentage, 1f, (elapsedTime / time));
            elapsedTime += Time.deltaTime;

            gameTile.MoveMask(percentage);

            yield return new WaitForEndOfFrame();
        }
    }
}
