/*
 * Drives the animated background for whichever skin BackgroundSkin selects: the game calls event
 * methods such as NewGameStarted, TileLanded, TowerValue, GameOver and ReturnedToMainMenu, and
 * each one branches on the skin so only that skin's objects react. Update runs per-skin timers
 * that fire idle animations, most of them counting only while gameManager reports Gameplay. The
 * motion itself is done with LeanTween tweens and coroutines, and bool flags or stored coroutine
 * handles stop a new run of an animation from starting while one is still playing. Start must run
 * first, because it finds the background camera by name and builds the lists that the Quavolia and
 * Kueh code index into.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class BackgroundManager : MonoBehaviour
{
    public enum BackgroundSkins { None, Animal, Karasawa, Quavolia, Obveren, Telvarel, Kueh, Sepia, Rebeka, Wireframe, BlueSky }
    public BackgroundSkins BackgroundSkin;

    [HideInInspector]
    public GameManager gameManager;
    [HideInInspector]
    public Ripple rippleManager;
    public Camera BackgroundCamera;
    CameraManager cameraManager;

    [Header("Karasawa")]
    public RectTransform LeftEye;
    public RectTransform RightEye;
    public Animator ThoughtBubble;
    public Animator Dog;
    public Image DogBody;
    public Image Table;
    private GameObject tileToFollow;
    private float followTopY;
    private float followBottomY;
    /// <summary>
    /// Eye heights are anchored Y positions: Start is where the eyes rest on the menu, Max is where
    /// they sit while the followed tile is at its top and Min while it is at the bottom.
    /// </summary>
    private float leftEyeStart = -66f;
    private float leftEyeMax = -60f;
    private float leftEyeMin = -74.29f;
    private float rightEyeStart = -47f;
    private float rightEyeMax = -41.62f;
    private float rightEyeMin = -52.9f;
    private float idleTime;

    [Header("Animal"), Space(10)]
    public Image BackgroundAfter;
    public Image FarMountainsAfter;
    public Image Sun;
    public RectTransform MountainCharacter;
    private float showMountainTimer;
    private Vector2 ShowMountainCharacterPosition = new Vector2(-380f, 68f);
    private Vector2 HideMountainCharacterPosition = new Vector2(-380f, -1126f);
    /// <summary>
    /// Seconds of gameplay before the mountain character first peeks; after each peek
    /// C_PeakCharacter draws a new target from 40 to 59.
    /// </summary>
    private float showMountainTargetTimer = 45f;
    IEnumerator c_PeakCharacter;

    [Header("Quavolia"), Space(10)]
    public GameObject BackgroundQuavoliaGroup;
    public List<Image> QuavoliaMasks = new List<Image>();
    /// <summary>
    /// Filled in Start from QuavoliaLayer2 to 4, so index 0 here is QuavoliaLayer2; each inner list
    /// must hold at least two transforms, one for each mask.
    /// </summary>
    public List<List<Transform>> QuavoliaLayers = new List<List<Transform>>();
    public List<Transform> QuavoliaLayer2 = new List<Transform>();
    public List<Transform> QuavoliaLayer3 = new List<Transform>();
    public List<Transform> QuavoliaLayer4 = new List<Transform>();
    /// <summary>
    /// Tower value needed to reveal each layer in turn; entry 0 also decides whether Blinking1 or
    /// Blinking2 is the active blink set.
    /// </summary>
    public List<float> QuavoliaMaskValues;
    /// <summary>
    /// Index into both QuavoliaLayers and QuavoliaMaskValues of the next layer to reveal, reset to
    /// 0 by ResetQuavoliaLayers.
    /// </summary>
    int currentLayer;
    float QuavoliaEdgeRotation = 25f;
    float zoomOutScale = 1.097f;
    public List<Background_QuavoliaBlink> Blinking1 = new List<Background_QuavoliaBlink>();
    public List<Background_QuavoliaBlink> Blinking2 = new List<Background_QuavoliaBlink>();
    float quavoliaIdleTimer;
    private float quavoliaTargetTimer = 1f;

    [Header("Obveren"), Space(10)]
    public Animator JumperAnim;
    public GameObject Pillar;
    public Animator RollingBallAnim;
    public Animator RollingBallAnim2;
    public List<RectTransform> Diamonds = new List<RectTransform>();
    public List<Background_ObverenRipple> Ripples = new List<Background_ObverenRipple>();
    public List<GameObject> Clouds = new List<GameObject>();
    public GameObject Puddle;
    public GameObject EyesClosed;
    private float jumpJumperTimer;
    private float jumpJumperTargetTimer = 45f;
    private float rollingBallTimer;
    private float rollingBallTargetTimer = 60f;
    private bool jumping;
    private bool pillarShow;
    private bool rollingBallShow;

    [Header("Telvarel"), Space(10)]
    public List<RectTransform> ParallaxLayers = new List<RectTransform>();
    /// <summary>
    /// Parallel to ParallaxLayers: the Y each layer reaches when the tower is turned fully, with
    /// percentage 1 and dir 1.
    /// </summary>
    public List<float> ParallaxCapPositions = new List<float>();

    [Header("Kueh"), Space(10)]
    public List<GameObject> KuehLines = new List<GameObject>();
    /// <summary>
    /// Parallel to KuehLines by index; true while that line is flying and fading, so MoveLine will
    /// not pick it again. Its length, not the list count, decides how many lines are considered.
    /// </summary>
    public bool[] KuehLinesMoving = new bool[7];
    private float lineMoveTime;
    private float lineMoveTargetTime = 1f;
    private float softRippleTime;
    private float softRippleTargetTime = 5f;

    [Header("Rebeka"), Space(10)]
    public Animator LargeScript;
    public List<Animator> SmallScripts = new List<Animator>();
    private float scriptTime;
    private int currentScript;
    private float scriptTargetTime = 10f;
    private float randomScriptTime;
    private float randomScriptTargetTime = 3f;
    /// <summary>
    /// True while the large script is on screen, so the next DisplayLargeScript call fades it out
    /// instead of showing it.
    /// </summary>
    private bool largeScript;
    /// <summary>
    /// 0 places the next small script in the left third of the screen and 1 in the right third,
    /// flipped on every call.
    /// </summary>
    private int smallScriptSide;

    [Header("Blue Sky"), Space(10)]
    public RectTransform blueSkyClouds;
    public float showCloudsPositionY;
    public float hideCloudsPositionY;

    void Start()
    {
        // The camera is found by object name, so a scene without an object called "Background
        // Camera" fails here; the canvas is then rendered by that camera.
        BackgroundCamera = GameObject.Find("Background Camera").GetComponent<Camera>();
        GetComponent<Canvas>().worldCamera = BackgroundCamera;
        cameraManager = Camera.main.GetComponent<CameraManager>();

        if (BackgroundSkin == BackgroundSkins.Quavolia)
        {
            // Unity does not serialize nested lists, so the list of layer pairs is built here from
            // the three serialized lists.
            QuavoliaLayers.Add(QuavoliaLayer2);
            QuavoliaLayers.Add(QuavoliaLayer3);
            QuavoliaLayers.Add(QuavoliaLayer4);
        }
        else if (BackgroundSkin == BackgroundSkins.Kueh)
        {
            // GetComponentsInChildren also returns the root's own transform as the first element,
            // which the check below skips, so every other descendant becomes a flying line.
            Transform[] _allChildren = GameObject.Find("KuehFlyingLines").GetComponentsInChildren<Transform>();
            foreach (Transform c in _allChildren)
            {
                if (c != _allChildren[0])
                {
                    KuehLines.Add(c.gameObject);
                }
            }
        }
    }

    void Update()
    {
        if (BackgroundSkin == BackgroundSkins.Karasawa)
        {
            if (tileToFollow != null && gameManager.GameState == GameManager.GameStates.Gameplay)
            {
                // Maps the followed tile's height onto 0 to 1: 0 while it is at followTopY and 1
                // at followBottomY, so the eyes move down as the tile falls. Nothing clamps the
                // value, so a tile outside the range moves the eyes past Max or Min, and
                // followTopY must differ from followBottomY.
                float currentTileY = tileToFollow.transform.localPosition.y - followBottomY;
                float totalTileY = followTopY - followBottomY;
                float heightPercentage = 1 - (currentTileY / totalTileY);

                // With heightPercentage 0 the right eye sits at rightEyeMax, -41.62.
                float rightEyeY = rightEyeMax - (rightEyeMax - rightEyeMin) * heightPercentage;
                // At 0.5 the left eye sits at -60 - 14.29 * 0.5 = -67.145.
                float leftEyeY = leftEyeMax - (leftEyeMax - leftEyeMin) * heightPercentage;

                RightEye.anchoredPosition = new Vector2(RightEye.anchoredPosition.x, rightEyeY);
                LeftEye.anchoredPosition = new Vector2(LeftEye.anchoredPosition.x, leftEyeY);
            }

            // The thinking bubble only counts up while input is ready and fewer than five tiles
            // are on the tower; any other frame puts the idle time back to zero.
            if (gameManager.InputReady && gameManager.GameTiles.Count < 5)
            {
                idleTime += Time.deltaTime;
                if (idleTime > 5f)
                {
                    // Resetting to -3 rather than 0 means the next bubble comes 8 seconds later,
                    // not 5, if the player stays idle.
                    idleTime = -3f;
                    ThoughtBubble.SetTrigger("Thinking");
                }
            }
            else
            {
                idleTime = 0;
            }
        }
        else if (BackgroundSkin == BackgroundSkins.Quavolia)
        {
            if (gameManager.GameState == GameManager.GameStates.Gameplay)
            {
                quavoliaIdleTimer += Time.deltaTime;
                // With quavoliaTargetTimer at 1, one idle blink is tried about once per second of
                // gameplay.
                if (quavoliaIdleTimer > quavoliaTargetTimer)
                {
                    QuavoliaIdleBlink();
                    quavoliaIdleTimer = 0;
                }
            }
            else
            {
                quavoliaIdleTimer = 0;
            }
        }
        else if (BackgroundSkin == BackgroundSkins.Animal)
        {
            if (gameManager.GameState == GameManager.GameStates.Gameplay)
            {
                // The timer only advances during gameplay, but the check below runs in every
                // state, so a peek already due can still start on another screen.
                showMountainTimer += Time.deltaTime;
            }

            if (showMountainTimer > showMountainTargetTimer)
            {
                // The stored handle is non-null while a peek runs and is cleared at its end or by
                // ShowCharacter, so only one peek plays at a time.
                if (c_PeakCharacter == null)
                {
                    c_PeakCharacter = C_PeakCharacter();
                    StartCoroutine(c_PeakCharacter);
                }
            }
        }
        else if (BackgroundSkin == BackgroundSkins.Obveren)
        {
            if (gameManager.GameState == GameManager.GameStates.Gameplay)
            {
                jumpJumperTimer += Time.deltaTime;
                rollingBallTimer += Time.deltaTime;
            }

            // jumping and rollingBallShow stay true until their coroutines finish and reset the
            // timers, so each animation fires once per period and is not restarted on every frame.
            if (jumpJumperTimer > jumpJumperTargetTimer && jumping == false)
            {
                JumperJump();
            }

            if (rollingBallTimer > rollingBallTargetTimer && rollingBallShow == false)
            {
                RollBalls();
            }
        }
        else if (BackgroundSkin == BackgroundSkins.Kueh)
        {
            // The Kueh lines run in every game state, not only during gameplay.
            lineMoveTime += Time.deltaTime;
            if (lineMoveTime >= lineMoveTargetTime)
            {
                MoveLine();
                lineMoveTime = 0;
                // The int overload of Random.Range excludes its maximum, so the next wait is 1 or
                // 2 seconds.
                lineMoveTargetTime = Random.Range(1, 3);
            }
        }
        else if (BackgroundSkin == BackgroundSkins.Sepia || BackgroundSkin == BackgroundSkins.Wireframe)
        {
            if (gameManager.GameState == GameManager.GameStates.Gameplay)
            {
                // The first soft ripple comes after 5 seconds; later ones come every 4 to 8
                // seconds for Sepia and every 8 to 12 for Wireframe.
                softRippleTime += Time.deltaTime;
                if (softRippleTime >= softRippleTargetTime)
                {
                    SoftRipple();
                    softRippleTime = 0;
                    if (BackgroundSkin == BackgroundSkins.Sepia)
                    {
                        softRippleTargetTime = Random.Range(4f, 8f);
                    }
                    else
                    {
                        softRippleTargetTime = Random.Range(8f, 12f);
                    }

                }
            }
        }
        else if (BackgroundSkin == BackgroundSkins.Rebeka)
        {
            if (gameManager.GameState == GameManager.GameStates.Gameplay)
            {
                randomScriptTime += Time.deltaTime;
                if (randomScriptTime >= randomScriptTargetTime)
                {
                    DisplayRandomScript();
                    randomScriptTime = 0f;
                    // The first small script appears after 3 seconds of gameplay, then every 2 to
                    // 5 seconds.
                    randomScriptTargetTime = Random.Range(2f, 5f);
                }
            }
        }
    }

    /// <summary>
    /// Called with the tower's value; under 200 the Animal skin does nothing, and each call at or
    /// above 200 starts another transition. For Rebeka each call toggles the large script through
    /// DisplayLargeScript.
    /// </summary>
    public void TowerValue(float value)
    {
        if (BackgroundSkin == BackgroundSkins.Animal)
        {
            // From 200 the background changes, and from 500 it changes back.
            if (value >= 200 && value < 500)
            {
                TransitionAnimalBackground(true);
            }
            else if (value >= 500)
            {
                TransitionAnimalBackground(false);
            }
        }

        if (BackgroundSkin == BackgroundSkins.Rebeka)
        {
            DisplayLargeScript();
        }
    }

    public void NewGameStarted()
    {
        if (BackgroundSkin == BackgroundSkins.Animal)
        {
            ShowCharacter(false);
        }
        else if (BackgroundSkin == BackgroundSkins.Obveren)
        {
            Ripple();
        }
    }

    public void GameOver()
    {
        // The eyes are hidden outright on game over; RewindComplete and ReturnedToMainMenu turn
        // them back on.
        if (BackgroundSkin == BackgroundSkins.Karasawa)
        {
            LeftEye.gameObject.SetActive(false);
            RightEye.gameObject.SetActive(false);
            Dog.SetTrigger("GameOver");
        }
        else if (BackgroundSkin == BackgroundSkins.Obveren)
        {
            // StopRipple shrinks the puddle and turns the ripples off; the C_Ripple loop itself
            // ends once GameState is no longer Gameplay.
            StopRipple();
        }
    }

    public void ReturnedToMainMenu()
    {
        if (BackgroundSkin == BackgroundSkins.Animal)
        {
            // On the menu the mountain character is shown and the background goes back to its
            // before state, whatever tower value the game ended on.
            ShowCharacter(true);
            TransitionAnimalBackground(false);
        }
        else if (BackgroundSkin == BackgroundSkins.Karasawa)
        {
            LeftEye.gameObject.SetActive(true);
            RightEye.gameObject.SetActive(true);
            Dog.SetTrigger("MainMenu");
            ShowDog(true);
        }
        else if (BackgroundSkin == BackgroundSkins.Quavolia)
        {
            ResetQuavoliaLayers();
        }

        else if (BackgroundSkin == BackgroundSkins.BlueSky)
        {
            ShowBlueSkyClouds();
        }
    }

    public void RewindComplete()
    {
        if (BackgroundSkin == BackgroundSkins.Karasawa)
        {
            LeftEye.gameObject.SetActive(true);
            RightEye.gameObject.SetActive(true);
            // Puts the eyes straight back to their resting heights, since the tile they were
            // following is gone after the rewind.
            LeftEye.anchoredPosition = new Vector2(LeftEye.anchoredPosition.x, leftEyeStart);
            RightEye.anchoredPosition = new Vector2(RightEye.anchoredPosition.x, rightEyeStart);
            Dog.SetTrigger("MainMenu");
        }
        else if (BackgroundSkin == BackgroundSkins.Obveren)
        {
            Ripple();
        }
    }

    public void StartingEdgeMode()
    {

    }

    public void TurningTower(float percentage)
    {
        if (BackgroundSkin == BackgroundSkins.Quavolia)
        {
            // Turns the group the opposite way to the tower: percentage 1 gives -25 degrees of Y
            // rotation and 0.5 gives -12.5.
            float rotation = QuavoliaEdgeRotation * percentage * -1;
            BackgroundQuavoliaGroup.transform.localEulerAngles = new Vector2(0, rotation);
        }
    }

    public void ResetTurnTower(float time)
    {
        if (BackgroundSkin == BackgroundSkins.Quavolia)
        {
            // Tweens the Y rotation that TurningTower set back to 0 over the given time.
            LeanTween.rotateY(BackgroundQuavoliaGroup, 0f, time).setEase(LeanTweenType.easeOutSine);
        }
    }

    public void TileLanded(float value)
    {
        if (BackgroundSkin == BackgroundSkins.Quavolia)
        {
            // Each landed tile can reveal at most one new layer, even when the value has passed
            // several thresholds at once.
            UpdateQuavoliaMask(value);
        }

        if (BackgroundSkin == BackgroundSkins.Obveren)
        {
            DisruptiveRipple();
        }
    }

    public void ZoomBackground(bool zoom)
    {
        if (BackgroundSkin == BackgroundSkins.Quavolia)
        {
            if (zoom)
            {
                // Zooming in scales the group to 1.19 and zooming out to 1.097 (zoomOutScale),
                // both over 1.5 seconds.
                LeanTween.scale(BackgroundQuavoliaGroup, new Vector3(1.19f, 1.19f, 1.19f), 1.5f).setEase(LeanTweenType.easeOutSine);
            }
            else
            {
                LeanTween.scale(BackgroundQuavoliaGroup, new Vector3(zoomOutScale, zoomOutScale, zoomOutScale), 1.5f).setEase(LeanTweenType.easeOutSine);
            }
        }
        else if (BackgroundSkin == BackgroundSkins.Obveren)
        {
            if (zoom)
            {
                for(int i = 0; i < Clouds.Count; i++)
                {
                    LeanTween.scale(Clouds[i], new Vector2(.8f, .8f), 1.5f).setEase(LeanTweenType.easeOutSine);
                }
            }
            else
            {
                for (int i = 0; i < Clouds.Count; i++)
                {
                    LeanTween.scale(Clouds[i], new Vector2(.75f, .75f), 1.5f).setEase(LeanTweenType.easeOutSine);
                }
            }
        }
    }

    public void GroupCreated()
    {
        // pillarShow stays true until C_PillarShow ends, so a group or an unlocked number during a
        // running show does not start a second one.
        if (BackgroundSkin == BackgroundSkins.Obveren && pillarShow == false)
        {
            PillarShow();
        }
    }

    public void UnlockedNumber()
    {
        if (BackgroundSkin == BackgroundSkins.Obveren && pillarShow == false)
        {
            PillarShow();
        }
    }

    public void MovingTower(float percentage, float speed, float dir)
    {

        if (BackgroundSkin == BackgroundSkins.Telvarel)
        {
            // The speed passed in is replaced, so each call moves a layer at most 0.03 world units
            // toward its target. The target Y is cap times percentage times dir: a cap of 2 with
            // percentage 0.5 and dir -1 gives -1, with X held at 0.
            speed = 0.03f;
            ParallaxLayers[0].transform.position = Vector2.MoveTowards(ParallaxLayers[0].transform.position, new Vector2(0f, ParallaxCapPositions[0] * percentage * dir), speed);
            ParallaxLayers[1].transform.position = Vector2.MoveTowards(ParallaxLayers[1].transform.position, new Vector2(0f, ParallaxCapPositions[1] * percentage * dir), speed);
            ParallaxLayers[2].transform.position = Vector2.MoveTowards(ParallaxLayers[2].transform.position, new Vector2(0f, ParallaxCapPositions[2] * percentage * dir), speed);
        }
    }

    public void TileSpawn()
    {
        if (BackgroundSkin == BackgroundSkins.Telvarel)
        {
            // Brings all three parallax layers back to Y 0 over one second when a new tile spawns.
            LeanTween.moveY(ParallaxLayers[0], 0f, 1f).setEase(LeanTweenType.easeOutSine);
            LeanTween.moveY(ParallaxLayers[1], 0f, 1f).setEase(LeanTweenType.easeOutSine);
            LeanTween.moveY(ParallaxLayers[2], 0f, 1f).setEase(LeanTweenType.easeOutSine);
        }
    }

    public void SkinSwapped()
    {
        if (BackgroundSkin == BackgroundSkins.Sepia)
        {
            // The camera gradient is switched on only for the Sepia skin and off for every other
            // skin.
            Camera.main.GetComponent<CameraManager>().ToggleGradient(true);
        }
        else
        {
            Camera.main.GetComponent<CameraManager>().ToggleGradient(false);
        }
    }

    public void Warning()
    {
        if (BackgroundSkin == BackgroundSkins.Quavolia)
        {
            // Every blinker in the active set does a warning blink, including any that are already
            // blinking.
            QuavoliaWarningBlink();
        }
    }

    public void ShowFinalTile()
    {
        if (BackgroundSkin == BackgroundSkins.Karasawa)
        {
            // The dog, table and eyes slide off far below the screen for the final tile and come
            // back through ShowDog(true) on the menu.
            ShowDog(false);
        }

        if (BackgroundSkin == BackgroundSkins.BlueSky)
        {
            HideBlueSkyClouds();
        }
    }


    /// <summary>
    /// Sets the tile the Karasawa eyes follow in Update; startY is the top of its range and the
    /// bottom is fixed at -8.5.
    /// </summary>
    public void SpawningTilePositions(GameObject tile, float startY, float endY)
    {
        tileToFollow = tile;
        followTopY = startY;
        followBottomY = -8.5f;
    }

    public void ShowDog(bool show)
    {
        if (show)
        {
            // The eyes show at leftEyeStart and rightEyeStart, where RewindComplete puts them.
            LeanTween.moveY(DogBody.rectTransform, -185, 2f).setEase(LeanTweenType.easeOutSine);
            LeanTween.moveY(Table.rectTransform, -4, 2f).setEase(LeanTweenType.easeOutSine);
            LeanTween.moveY(LeftEye, leftEyeStart, 2f).setEase(LeanTweenType.easeOutSine);
            LeanTween.moveY(RightEye, rightEyeStart, 2f).setEase(LeanTweenType.easeOutSine);
        }
        else
        {
            // These Y values put the dog, the table and both eyes far below the visible area, each
            // tweened over 2 seconds.
            LeanTween.moveY(DogBody.rectTransform, -1583f, 2f).setEase(LeanTweenType.easeOutSine);
            LeanTween.moveY(Table.rectTransform, -1402, 2f).setEase(LeanTweenType.easeOutSine);
            LeanTween.moveY(LeftEye, -1466f, 2f).setEase(LeanTweenType.easeOutSine);
            LeanTween.moveY(RightEye, -1447f, 2f).setEase(LeanTweenType.easeOutSine);
        }
    }

    public void TransitionAnimalBackground(bool gotoAfter)
    {
        StartCoroutine(C_TransitionAnimalBackground(gotoAfter));
    }

    IEnumerator C_TransitionAnimalBackground(bool gotoAfter)
    {
        // The gameplay UI is overridden for the after background and released for the before one,
        // before any tween starts.
        gameManager.OverrideGameplayUI(gotoAfter);

        if (gotoAfter == true)
        {
            // The sun moves down to 200, and half a second later the after images fade in over
            // another half second; going back, the sun rises to 733 and the images fade out.
            LeanTween.moveY(Sun.rectTransform, 200f, 1f).setEase(LeanTweenType.easeInOutSine);
            yield return new WaitForSeconds(.5f);
            LeanTween.alpha(BackgroundAfter.rectTransform, 1f, .5f);
            LeanTween.alpha(FarMountainsAfter.rectTransform, 1f, .5f);
        }
        else
        {
            LeanTween.moveY(Sun.rectTransform, 733f, 1f).setEase(LeanTweenType.easeOutSine);
            yield return new WaitForSeconds(.5f);
            LeanTween.alpha(BackgroundAfter.rectTransform, 0f, .5f);
            LeanTween.alpha(FarMountainsAfter.rectTransform, 0f, .5f);
        }
    }

    public void ShowCharacter(bool show)
    {
        // An interrupted peek clears its handle and timer, so Update starts the next one after
        // the usual time of gameplay.
        if (c_PeakCharacter != null)
        {
            StopCoroutine(c_PeakCharacter);
            c_PeakCharacter = null;
            showMountainTimer = 0f;
        }

        if (show)
        {
            LeanTween.moveY(MountainCharacter, ShowMountainCharacterPosition.y, 2f).setEase(LeanTweenType.easeOutSine);
        }
        else
        {
            LeanTween.moveY(MountainCharacter, HideMountainCharacterPosition.y, 2f).setEase(LeanTweenType.easeInSine);
        }
    }

    /// <summary>
    /// One peek: rising for 2 seconds, staying up for 8, then hiding for 2. Only at the end are the
    /// timer and target reset, so the next peek needs another 40 to 59 seconds of gameplay.
    /// </summary>
    IEnumerator C_PeakCharacter()
    {
        LeanTween.moveY(MountainCharacter, ShowMountainCharacterPosition.y, 2f).setEase(LeanTweenType.easeOutSine);
        yield return new WaitForSeconds(8f);
        LeanTween.moveY(MountainCharacter, HideMountainCharacterPosition.y, 2f).setEase(LeanTweenType.easeInSine);
        yield return new WaitForSeconds(2f);
        showMountainTimer = 0f;
        // The int overload of Random.Range gives 0 to 19, so the next target is 40 to 59 seconds.
        showMountainTargetTimer = Random.Range(0, 20) + 40;
        c_PeakCharacter = null;
    }

    public void UpdateQuavoliaMask(float value)
    {
        StartCoroutine(C_UpdateQuavoliaMask(value));
    }

    IEnumerator C_UpdateQuavoliaMask(float value)
    {
        // The index is copied before currentLayer moves on, so the rest of this coroutine keeps
        // working on the same layer pair.
        int layer = currentLayer;
        // QuavoliaMaskValues needs an entry for every reachable layer; once currentLayer passes the
        // last entry this lookup is out of range.
        if (value >= QuavoliaMaskValues[layer])
        {
            currentLayer += 1;
            // The new pair is parented under the two masks with fill 0 and then switched on, so it
            // appears as the masks fill.
            QuavoliaMasks[0].fillAmount = 0;
            QuavoliaMasks[1].fillAmount = 0;
            QuavoliaLayers[layer][0].SetParent(QuavoliaMasks[0].transform, true);
            QuavoliaLayers[layer][1].SetParent(QuavoliaMasks[1].transform, true);
            QuavoliaLayers[layer][0].gameObject.SetActive(true);
            QuavoliaLayers[layer][1].gameObject.SetActive(true);

            float elapsedTime = 0f;
            float percentage = 0f;
            float targetPercentage = .5f;
            float time = 2.5f;

            while (elapsedTime < time)
            {
                // Each frame moves the fill a growing fraction of the way still left toward 0.5:
                // at 1.25 seconds of 2.5 it closes half the remaining gap. The fill nears 0.5 but
                // is not set to exactly 0.5 when the loop ends.
                percentage = Mathf.Lerp(percentage, targetPercentage, (elapsedTime / time));
                QuavoliaMasks[0].fillAmount = percentage;
                QuavoliaMasks[1].fillAmount = percentage;

                elapsedTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            // After the reveal the pair goes back under the group with world positions kept, at
            // sibling indexes 2 and 3 of the group's children.
            QuavoliaLayers[layer][0].SetParent(BackgroundQuavoliaGroup.transform, true);
            QuavoliaLayers[layer][1].SetParent(BackgroundQuavoliaGroup.transform, true);
            QuavoliaLayers[layer][0].SetSiblingIndex(2);
            QuavoliaLayers[layer][1].SetSiblingIndex(3);
        }
    }

    public void QuavoliaIdleBlink()
    {
        // The set below QuavoliaMaskValues[0] is Blinking1, otherwise Blinking2; it is copied so
        // the removals below do not change the serialized list.
        List<Background_QuavoliaBlink> blinking = new List<Background_QuavoliaBlink>();
        if (gameManager.GetTotalTowerValue() < QuavoliaMaskValues[0])
        {
            blinking = new List<Background_QuavoliaBlink>(Blinking1);
        }
        else
        {
            blinking = new List<Background_QuavoliaBlink>(Blinking2);
        }

        // Random blinkers that are already blinking are dropped until a free one is found and
        // blinks; if all of them are busy, nothing blinks.
        while (blinking.Count > 0)
        {
            int randomNum = Random.Range(0, blinking.Count);
            if (blinking[randomNum].blinking)
            {
                blinking.Remove(blinking[randomNum]);
            }
            else
            {
                blinking[randomNum].Blink();
                break;
            }
        }
    }

    public void QuavoliaWarningBlink()
    {
        List<Background_QuavoliaBlink> blinking = new List<Background_QuavoliaBlink>();
        if (gameManager.GetTotalTowerValue() < QuavoliaMaskValues[0])
        {
            // Here, unlike the idle blink, the serialized list is used directly because nothing is
            // removed from it.
            blinking = Blinking1;
        }
        else
        {
            blinking = Blinking2;
        }

        foreach (Background_QuavoliaBlink b in blinking)
        {
            b.WarningBlink();
        }
    }

    public void StopBlink()
    {
        List<Background_QuavoliaBlink> blinking = new List<Background_QuavoliaBlink>();
        if (gameManager.GetTotalTowerValue() < QuavoliaMaskValues[0])
        {
            blinking = Blinking1;
        }
        else
        {
            blinking = Blinking2;
        }

        foreach (Background_QuavoliaBlink b in blinking)
        {
            b.StopBlinking();
        }
    }

    public void ResetQuavoliaLayers()
    {
        currentLayer = 0;
        // Every revealed layer pair is hidden again, so the next game starts from the first.
        for (int i = 0; i < QuavoliaLayers.Count; i++)
        {
            // Layer pairs are only switched off here; their parent and sibling index stay as the
            // last reveal left them.
            QuavoliaLayers[i][0].gameObject.SetActive(false);
            QuavoliaLayers[i][1].gameObject.SetActive(false);
        }
    }

    public void JumperJump()
    {
        StartCoroutine(C_JumperJump());
    }

    IEnumerator C_JumperJump()
    {
        jumping = true;
        JumperAnim.SetTrigger("Jump");
        // The jumper stays flagged for 3 seconds, and the timer only restarts after that, so the
        // next jump is another 45 seconds of gameplay away.
        yield return new WaitForSeconds(3f);
        jumpJumperTimer = 0;
        jumping = false;
    }

    public void PillarShow()
    {
        StartCoroutine(C_PillarShow());
    }

    IEnumerator C_PillarShow()
    {
        pillarShow = true;

        // Viewport X -0.17 is left of the visible area, so the pillar starts off screen near the
        // lower part of the view at a fixed Z of 73.
        Vector3 offscreenPosition = BackgroundCamera.ViewportToWorldPoint(new Vector2(-.17f, .18f));

        // A zero-length tween puts the pillar in place at once, 2 units further left, before it
        // slides in over one second.
        LeanTween.move(Pillar, new Vector3(offscreenPosition.x - 2f, offscreenPosition.y + .05f, 73f), 0f);
        LeanTween.move(Pillar, new Vector3(offscreenPosition.x + .1f, offscreenPosition.y + 1.8f, 73f), 1f).setEase(LeanTweenType.easeOutSine);

        yield return new WaitForSeconds(2f);

        // Two 0.2-second eye closings form the blinks; the whole show takes about 8.6 seconds
        // before pillarShow is cleared.
        EyesClosed.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        EyesClosed.SetActive(false);

        yield return new WaitForSeconds(0.2f);

        EyesClosed.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        EyesClosed.SetActive(false);
        
        yield return new WaitForSeconds(2f);

        LeanTween.move(Pillar, new Vector3(offscreenPosition.x - 2f, offscreenPosition.y + .05f, 73f), 2f);
        yield return new WaitForSeconds(2f);
        pillarShow = false;
    }

    public void RollBalls()
    {
        StartCoroutine(C_RollBalls());
    }

    IEnumerator C_RollBalls()
    {
        // The second ball follows the first by one second, and the flag stays set for 14 seconds
        // in all before the timer restarts.
        rollingBallShow = true;
        RollingBallAnim.SetTrigger("Roll");
        yield return new WaitForSeconds(1f);
        RollingBallAnim2.SetTrigger("Roll");
        yield return new WaitForSeconds(13f);
        rollingBallTimer = 0f;
        rollingBallShow = false;
    }

    public void Ripple()
    {
        StartCoroutine(C_Ripple());
    }

    IEnumerator C_Ripple()
    {
        // The puddle grows first, and the ripples start 7 seconds later.
        LeanTween.scale(Puddle, new Vector3(1f, 1f, 1f), .5f).setEase(LeanTweenType.easeOutSine);
        yield return new WaitForSeconds(7f);
        // While in gameplay the three ripples start 0.4 seconds apart, and the whole cycle repeats
        // every 5.8 seconds.
        while (gameManager.GameState == GameManager.GameStates.Gameplay)
        {
            Ripples[0].ToggleRipple(true);
            yield return new WaitForSeconds(.4f);
            Ripples[1].ToggleRipple(true);
            yield return new WaitForSeconds(.4f);
            Ripples[2].ToggleRipple(true);
            yield return new WaitForSeconds(5f);
        }
    }

    public void StopRipple()
    {
        LeanTween.scale(Puddle, new Vector3(0f, 0f, 0f), .5f).setEase(LeanTweenType.easeOutSine);
        Ripples[0].ToggleRipple(false);
        Ripples[1].ToggleRipple(false);
        Ripples[2].ToggleRipple(false);
    }

    public void DisruptiveRipple()
    {
        // The disruptive ripple always uses the last entry, while the normal cycle uses entries 0
        // to 2, so Ripples needs at least three.
        Ripples[Ripples.Count - 1].ToggleDisruptiveRipple();
    }

    public void MoveLine()
    {
        List<GameObject> notMovingLines = new List<GameObject>();
        // KuehLines must hold at least as many lines as KuehLinesMoving has entries, since each
        // index is read from both.
        for(int i = 0; i < KuehLinesMoving.Length; i ++)
        {
            if (!KuehLinesMoving[i])
            {
                notMovingLines.Add(KuehLines[i]);
            }
        }

        if(notMovingLines.Count > 0)
        {
            List<GameObject> movingLine = new List<GameObject>();
            // Draws 1 to 3 until it fits the free lines; with at least one free line a draw of 1
            // always fits, so the loop ends. The lines taken are the first free ones in list
            // order, not random ones.
            while (true)
            {
                int amountToMove = Random.Range(1, 4);
                if (notMovingLines.Count >= amountToMove)
                {
                    for (int i = 0; i < amountToMove; i++)
                    {
                        movingLine.Add(notMovingLines[i]);
                    }
                    break;
                }
            }

            // The int overload gives a start height from -3 to 2; each line rises 2 units as it
            // crosses from X -5 to 5 over 2 seconds.
            int startY = Random.Range(-3, 3);
            for(int i = 0; i < movingLine.Count; i++)
            {
                int index = KuehLines.IndexOf(movingLine[i]);
                // The trail length is set to 0 before the line jumps to its start, so that jump
                // leaves no trail.
                movingLine[i].GetComponent<TrailRenderer>().time = 0f;
                KuehLinesMoving[index] = true;
                if(i == 0)
                {
                    movingLine[i].transform.localPosition = new Vector2(-5, startY);
                    LeanTween.move(movingLine[i], new Vector2(5, startY + 2), 2f);
                }
                else if (i == 1)
                {
                    // Second and third lines fly 0.25 above and below the first, starting 0.1 and
                    // 0.2 seconds later.
                    movingLine[i].transform.localPosition = new Vector2(-5, startY + .25f);
                    LeanTween.move(movingLine[i], new Vector2(5, startY + 2 + .25f), 2f).setDelay(.1f);
                }
                else if (i == 2)
                {
                    movingLine[i].transform.localPosition = new Vector2(-5, startY - .25f);
                    LeanTween.move(movingLine[i], new Vector2(5, startY + 2 - .25f), 2f).setDelay(.2f);
                }

                StartCoroutine(C_GrowShrinkLine(movingLine[i], index));
            }           
        }
    }

    /// <summary>
    /// Grows the trail to between 0.1 and 0.3 seconds long over 0.25 seconds, waits up to 0.25
    /// seconds, then shrinks it to zero over 1 to 2.5 seconds; the line is then free again, about
    /// 1.5 to 3.2 seconds after it started.
    /// </summary>
    IEnumerator C_GrowShrinkLine(GameObject line, int index)
    {
        TrailRenderer trail = line.GetComponent<TrailRenderer>();
        float targetTime = Random.Range(0f, 0.2f);
        yield return new WaitForSeconds(targetTime);
        LeanTween.value(line.gameObject, 0f, Random.Range(0.1f, 0.3f), .25f).setOnUpdate((float val) => { trail.time = val; });
        yield return new WaitForSeconds(.25f);

        targetTime = Random.Range(0f, .25f);
        float speed = Random.Range(1f, 2.5f);
        yield return new WaitForSeconds(targetTime);
        if(line != null)
        {
            LeanTween.value(line.gameObject, trail.time, 0f, speed).setOnUpdate((float val) => { trail.time = val; });
        }
        yield return new WaitForSeconds(speed);
        
        // The trail is switched off while the line goes back to X -5, so the jump back is not
        // drawn, and the line is only then marked free for MoveLine.
        KuehLines[index].GetComponent<TrailRenderer>().enabled = false;
        KuehLines[index].transform.localPosition = new Vector2(-5f, 0);
        KuehLines[index].GetComponent<TrailRenderer>().enabled = true;
        KuehLinesMoving[index] = false;
    }

    public void SoftRipple()
    {
        // A ripple starts from a game tile, so none is made while the tower is empty.
        if (gameManager.GameTiles.Count == 0)
        {
            return;
        }
        // The ripple uses the shape and local position of one random tile on the tower.
        GameObject tile = gameManager.GameTiles[Random.Range(0, gameManager.GameTiles.Count)];
        rippleManager.CreateSepiaRipple(tile.GetComponent<GameTile>().Shape, tile.transform.localPosition, 0f);
    }

    public void DisplayLargeScript()
    {
        // The large script is shown only when exactly five tiles stand and no group exists; it is
        // placed at a fixed anchored position of (0, 528).
        if(gameManager.GameTiles.Count == 5 && largeScript == false && !gameManager.GroupExist)
        {
            largeScript = true;
            Vector3 screenPos = Camera.main.WorldToScreenPoint(gameManager.GameTiles[4].transform.position);
            LargeScript.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 528);
            LargeScript.SetTrigger("Show");
        }
        else if (largeScript == true)
        {
            largeScript = false;
            LargeScript.SetTrigger("FadeOut");
        }
    }

    public void DisplayRandomScript()
    {
        Vector3 screenPos = Vector3.zero;
        if(smallScriptSide == 0)
        {
            // X is an int in [0, width/3): with a width of 1080 the left side gives 0 to 359 and
            // the right side 721 to 1080. Y lies between 5% and 95% of the screen height.
            screenPos = new Vector3(Random.Range(0, Screen.width / 3), Random.Range(Screen.height * 0.05f, Screen.height * 0.95f), 0);
            smallScriptSide = 1;
        }
        else if(smallScriptSide == 1)
        {
            screenPos = new Vector3(Screen.width - Random.Range(0, Screen.width / 3), Random.Range(Screen.height * 0.05f, Screen.height * 0.95f), 0);
            smallScriptSide = 0;
        }
        
        // The screen point becomes a world point through the background camera, and the script is
        // placed there with Z 0.
        Vector3 worldPos = BackgroundCamera.ScreenToWorldPoint(screenPos);
        Animator script = SmallScripts[currentScript];
        script.transform.position = new Vector3(worldPos.x, worldPos.y, 0);
        script.SetTrigger("Show");
        // Small scripts are used in turn and wrap back to the first after the last one.
        currentScript = currentScript + 1 == SmallScripts.Count ? 0 : currentScript + 1;
    }

    public void ShowBlueSkyClouds()
    {
        // The clouds move to X 0 and the Y set in the inspector over 2 seconds; HideBlueSkyClouds
        // does the same with the hidden Y.
        LeanTween.move(blueSkyClouds, new Vector2(0, showCloudsPositionY), 2).setEase(LeanTweenType.easeOutSine);
    }

    public void HideBlueSkyClouds()
    {
        LeanTween.move(blueSkyClouds, new Vector2(0, hideCloudsPositionY), 2).setEase(LeanTweenType.easeOutSine);
    }
}
