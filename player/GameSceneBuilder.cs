/*
 * Builds the game scene in code, in a fixed order: cameras, world objects, a controller object
 * carrying all the manager scripts, then the canvas UI with its buttons, texts and panels. The
 * created objects are then assigned into the managers' fields by hand, after which
 * `SkinBuilder.Fill` supplies skins and related data. A final pass runs `Filler.Fill` on every
 * script from the game's own assembly, so only fields still null by then receive blank
 * placeholders. The small helpers at the bottom each create one named object with a RectTransform,
 * Image, Text, Button, CanvasGroup or animation clip, and nearly all objects are looked up later
 * by those names.
 */
using System.Collections.Generic;
using System.Linq;
using Kino;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Vectrosity;

/// <summary>
/// Builds scene 0, the game, in code: the objects the scripts look up by name, tag, component,
/// child and list length, with the scene values they read. Skins, tile prefabs, backgrounds and
/// number sets come from SkinBuilder.Fill.
/// </summary>
public static class GameSceneBuilder
{
    public static void Build()
    {
        // Cameras
        GameObject camObject = new GameObject("Main Camera");
        // The MainCamera tag is what `Camera.main` looks for, and the driver's tile listing uses
        // `Camera.main` to place tiles on screen.
        camObject.tag = "MainCamera";
        camObject.transform.position = new Vector3(0f, 1.3f, -10f);
        // Orthographic size 6.38 sets half the visible world height for the main camera; the
        // background camera below uses 5 and the hint camera 3.
        Camera mainCamera = Cam(camObject, 6.38f);
        CameraManager cameraManager = camObject.AddComponent<CameraManager>();
        camObject.AddComponent<MotionBlur>();
        // Grayscale and noise start disabled, while motion blur, vignette and ramp start enabled.
        camObject.AddComponent<Grayscale>().enabled = false;
        camObject.AddComponent<VignetteAndChromaticAberration>();
        camObject.AddComponent<NoiseAndScratches>().enabled = false;
        camObject.AddComponent<Ramp>();

        GameObject bgCamObject = new GameObject("Background Camera");
        bgCamObject.transform.position = new Vector3(0f, 0f, -10f);
        Cam(bgCamObject, 5f);

        // Towers and world objects
        GameObject tower = World("Tower", null, Vector3.zero, 0.5f);
        // Parented to the tower, so it shares the tower's transform and, being parented, gets no
        // rotation of its own from `World`.
        GameObject moveTowerHolder = World("MoveTowerHolder", tower.transform, Vector3.zero, 1f);
        GameObject menuTower = World("MenuTower", null, new Vector3(0f, -9.5f, 0f), 0.4f);
        // Placed 30 units to the side, with the hint camera below centred at the same X, so that
        // camera views this tower apart from the main one.
        GameObject tutorialTower = World("TutorialTower", null, new Vector3(30f, -2f, 0f), 1f);
        GameObject hintCamObject = new GameObject("Hint Camera");
        hintCamObject.transform.position = new Vector3(30f, 0f, -10f);
        Camera hintCamera = Cam(hintCamObject, 3f);

        GameObject spawnPosition = new GameObject("SpawnPosition");
        spawnPosition.transform.position = new Vector3(540f, 1150f, 0f);   // a screen point

        GameObject centerPlane = new GameObject("CenterPlane");
        // The plane goes on the layer named "Raycast"; the collider below is 40 by 40 and only 0.1
        // deep, sitting one unit behind the tower's origin.
        centerPlane.layer = LayerMask.NameToLayer("Raycast");
        centerPlane.transform.position = new Vector3(0f, 0f, 1f);
        BoxCollider plane = centerPlane.AddComponent<BoxCollider>();
        plane.size = new Vector3(40f, 40f, 0.1f);

        GameObject particleLines = new GameObject("ParticleLines");
        for (int i = 1; i <= 3; i++)
        {
            // Three lines at X = i - 2, which is -1, 0 and 1, all at Y -4 under one parent that is
            // deactivated after the loop.
            GameObject line = World("ParticleLine" + i, particleLines.transform, new Vector3(i - 2f, -4f, 0f), 1f);
            line.AddComponent<SpriteRenderer>();
            line.AddComponent<Animator>();
        }
        particleLines.SetActive(false);

        // The game controller: managers first, MainMenuManager last
        GameObject controller = new GameObject("GameController");
        // The first AudioSource is the looping music source and gets the background clip below;
        // the second is added with default settings.
        AudioSource music = controller.AddComponent<AudioSource>();
        music.loop = true;
        controller.AddComponent<AudioSource>();
        GameManager gm = controller.AddComponent<GameManager>();
        SkinManager skins = controller.AddComponent<SkinManager>();
        InputManager input = controller.AddComponent<InputManager>();
        ActionsManager actions = controller.AddComponent<ActionsManager>();
        TutorialManager tutorial = controller.AddComponent<TutorialManager>();
        AudioManager audio = controller.AddComponent<AudioManager>();
        SettingsManager settings = controller.AddComponent<SettingsManager>();
        Ripple ripple = controller.AddComponent<Ripple>();
        AdManager ads = controller.AddComponent<AdManager>();
        controller.AddComponent<AdManager_GoogleMethodOld>();
        controller.AddComponent<SocialManager>();
        IAPManager iap = controller.AddComponent<IAPManager>();
        Screenshot screenshot = controller.AddComponent<Screenshot>();
        MainMenuManager mm = controller.AddComponent<MainMenuManager>();

        // `Filler.Blank` creates a bare AudioClip asset named "Background"; the same clip object
        // is then given to the music source, so both refer to one clip.
        audio.Background = (AudioClip)Filler.Blank(typeof(AudioClip), "Background", null);
        music.clip = audio.Background;

        // UI
        GameObject canvasObject = new GameObject("Canvas");
        canvasObject.AddComponent<RectTransform>();
        // The canvas renders with the main camera, and `ui` is the parent for nearly all interface
        // objects that follow.
        canvasObject.AddComponent<Canvas>().worldCamera = mainCamera;
        canvasObject.AddComponent<CanvasScaler>();
        Transform ui = canvasObject.transform;

        // Menu: skin info, gold, arrows, progress
        RectTransform mainMenuUI = Rect("MainMenuUI", ui, Vector2.zero);
        Text page = Txt("Page", mainMenuUI, new Vector2(0f, 860f), "1 / 10");
        Text title = Txt("Title", mainMenuUI, new Vector2(0f, 780f), "");
        Text by = Txt("By", mainMenuUI, new Vector2(0f, 730f), "BY");
        Text author = Txt("Author", mainMenuUI, new Vector2(0f, 690f), "");
        Text social = Txt("Social", mainMenuUI, new Vector2(0f, 650f), "");
        Image goldIcon = Img("GoldIcon", mainMenuUI, new Vector2(380f, 860f));
        Text goldCount = Txt("GoldCount", mainMenuUI, new Vector2(450f, 860f), "0");
        Image leftArrow = Img("LeftArrow", mainMenuUI, new Vector2(-450f, 0f));
        Image rightArrow = Img("RightArrow", mainMenuUI, new Vector2(450f, 0f));
        // The arrows call `ArrowTap` with -1 and +1, so clicking LeftArrow or RightArrow steps
        // backwards or forwards.
        Click(leftArrow.gameObject, () => mm.ArrowTap(-1));
        Click(rightArrow.gameObject, () => mm.ArrowTap(1));
        // The curtain starts 1080 units to the right of the canvas centre.
        RectTransform curtain = Rect("Curtain", ui, new Vector2(1080f, 0f));
        curtain.gameObject.AddComponent<Image>();

        // The bar group and its mask group sit at the same position, and every bar, icon and
        // tutorial icon below is created twice at matching coordinates, once under each group.
        RectTransform progressGroup = Rect("SkinProgressBarGroup", mainMenuUI, new Vector2(0f, -49f));
        RectTransform progressGroupMask = Rect("SkinProgressBarGroupMask", mainMenuUI, new Vector2(0f, -49f));
        List<Image> bars = new List<Image>();
        List<Image> barMasks = new List<Image>();
        // The order Group, Edge, Game is relied on later: `bars[0]`, `bars[1]` and `bars[2]` are
        // assigned to the SkinManager under those three names.
        string[] barNames = { "GroupProgressBar", "EdgeProgressBar", "GameProgressBar" };
        for (int i = 0; i < 3; i++)
        {
            // X = -360 + 360 × i places the three bars at -360, 0 and 360, each 300 wide with the
            // fill starting at 0.
            Image bar = Img(barNames[i], progressGroup, new Vector2(-360f + 360f * i, 0f));
            bar.rectTransform.sizeDelta = new Vector2(300f, 20f);
            bar.fillAmount = 0f;
            bars.Add(bar);
            Image mask = Img(barNames[i] + "Mask", progressGroupMask, new Vector2(-360f + 360f * i, 0f));
            mask.rectTransform.sizeDelta = new Vector2(300f, 20f);
            mask.fillAmount = 0f;
            barMasks.Add(mask);
        }
        List<Image> icons = new List<Image>();
        List<Image> iconsUnlocked = new List<Image>();
        for (int i = 0; i < 7; i++)
        {
            // X = -480 + 160 × i places the seven icons from -480 to 480 in 160-unit steps, 30
            // units above the bars.
            icons.Add(Img("ProgressIcon" + (i + 1), progressGroup, new Vector2(-480f + 160f * i, 30f)));
            iconsUnlocked.Add(Img("ProgressIconUnlocked" + (i + 1), progressGroupMask, new Vector2(-480f + 160f * i, 30f)));
        }
        RectTransform groupTutorialIcon = Img("GroupTutorialIcon", progressGroup, new Vector2(-180f, 30f)).rectTransform;
        RectTransform edgeTutorialIcon = Img("EdgeTutorialIcon", progressGroup, new Vector2(180f, 30f)).rectTransform;
        GameObject groupMaskIcon = Img("GroupMaskIcon", progressGroupMask, new Vector2(-180f, 30f)).gameObject;
        GameObject edgeMaskIcon = Img("EdgeMaskIcon", progressGroupMask, new Vector2(180f, 30f)).gameObject;
        GameObject skin1MaskIcon = Img("Skin1MaskIcon", progressGroupMask, new Vector2(480f, 30f)).gameObject;
        // The Skin1 mask icon starts hidden, while the group and edge mask icons start shown.
        skin1MaskIcon.SetActive(false);
        List<Canvas> flyText = new List<Canvas>();
        for (int i = 0; i < 4; i++)
        {
            // FlyText objects have no parent, so they sit at the scene root rather than under the
            // main canvas; each has its own Canvas and starts 2000 units below the centre, with
            // one empty value text as a child.
            RectTransform fly = Rect("FlyText" + (i + 1), null, new Vector2(0f, -2000f));
            flyText.Add(fly.gameObject.AddComponent<Canvas>());
            Txt("FlyTextValue" + (i + 1), fly, Vector2.zero, "");
        }

        // Play buttons
        RectTransform playNormal = Rect("PlayButtonNormal", ui, Vector2.zero);
        Image playImage = Img("PlayButton", playNormal, Vector2.zero);
        Animator playAnimator = playImage.gameObject.AddComponent<Animator>();
        // The play button's Image carries both the Button and the Animator that is later given to
        // the MainMenuManager; because its parent is deactivated right after, `Click` in the
        // driver cannot reach it until something reactivates that parent.
        Click(playImage.gameObject, mm.PlayButtonClicked);
        playNormal.gameObject.SetActive(false);
        List<RectTransform> playPoints = new List<RectTransform>();
        List<RectTransform> playMaxPoints = new List<RectTransform>();
        // The four max points outline a 500 by 300 rectangle in the order top-left, bottom-left,
        // bottom-right, top-right, while the four plain points all start at the centre.
        Vector2[] corners = { new Vector2(-250f, 150f), new Vector2(-250f, -150f), new Vector2(250f, -150f), new Vector2(250f, 150f) };
        for (int i = 0; i < 4; i++)
        {
            playPoints.Add(Rect("PlayButtonPoint" + (i + 1), ui, Vector2.zero));
            playMaxPoints.Add(Rect("PlayButtonMaxPoint" + (i + 1), ui, corners[i]));
        }
        RectTransform playGroup = Img("PlayButtonGroup", ui, Vector2.zero).rectTransform;
        Click(playGroup.gameObject, mm.PlayButtonClicked);
        playGroup.gameObject.SetActive(false);
        RectTransform playEdge = Img("PlayButtonEdge", ui, Vector2.zero).rectTransform;
        Click(playEdge.gameObject, mm.PlayButtonClicked);
        playEdge.gameObject.SetActive(false);
        RectTransform playLocked = Img("PlayButtonLocked", ui, Vector2.zero).rectTransform;
        // The locked play button leads to the premium-lock handler instead of `PlayButtonClicked`,
        // and carries a price text.
        Click(playLocked.gameObject, mm.PremiumLockClicked);
        Text lockPrice = Txt("LockPrice", playLocked, Vector2.zero, "");
        playLocked.gameObject.SetActive(false);
        RectTransform playScoreLocked = Img("PlayButtonScoreLocked", ui, Vector2.zero).rectTransform;
        // The score-locked button gets a fixed non-uniform scale and has no click handler.
        playScoreLocked.localScale = new Vector3(1.110452f, 1.179862f, 1f);
        Text lockScore = Txt("LockScore", playScoreLocked, Vector2.zero, "");
        playScoreLocked.gameObject.SetActive(false);
        Image tutorialFrame = Img("TutorialFrame", ui, Vector2.zero);
        tutorialFrame.gameObject.SetActive(false);
        GameObject jumpToSkin = Img("JumpToSkinButton", ui, new Vector2(0f, -300f)).gameObject;
        Click(jumpToSkin, mm.JumpToLastPlayedSkin);
        jumpToSkin.SetActive(false);
        // The share button sits in the menu UI at the top left and calls the Screenshot
        // component's Share.
        Click(Img("Share", mainMenuUI, new Vector2(-450f, 860f)).gameObject, screenshot.Share);

        // Ad and gold buttons
        RectTransform adButton = Img("AdButton", ui, new Vector2(0f, -500f)).rectTransform;
        Click(adButton.gameObject, ads.LoadRewardBasedAd);
        Text adButtonText = Txt("AdButtonText", adButton, Vector2.zero, "");
        GameObject adLock = Img("AdLock", adButton, Vector2.zero).gameObject;
        // Each of the three purchase buttons carries an undo child whose CanvasGroup alpha starts
        // at 0, making it invisible until something changes it.
        CanvasGroup undo1 = Group("UndoButton1", adButton);
        RectTransform goldButton = Img("GoldButton", ui, new Vector2(0f, -620f)).rectTransform;
        Click(goldButton.gameObject, iap.buyGoldFirstOption);
        Text goldButtonText = Txt("GoldButtonText", goldButton, Vector2.zero, "");
        CanvasGroup undo2 = Group("UndoButton2", goldButton);
        RectTransform goldSkinButton = Img("GoldSkinButton", ui, new Vector2(0f, -740f)).rectTransform;
        Click(goldSkinButton.gameObject, iap.buyGoldSecondOption);
        Text goldSkinButtonText = Txt("GoldSkinButtonText", goldSkinButton, Vector2.zero, "");
        CanvasGroup undo3 = Group("UndoButton3", goldSkinButton);
        RectTransform goldCloseButton = Img("GoldCloseButton", ui, new Vector2(400f, -400f)).rectTransform;
        Click(goldCloseButton.gameObject, mm.CloseAdGoldButtons);
        // All four buttons start at zero X scale and inactive, so they are both hidden and
        // unreachable by name until shown.
        foreach (RectTransform b in new[] { adButton, goldButton, goldSkinButton, goldCloseButton })
        {
            b.localScale = new Vector3(0f, 1f, 1f);
            b.gameObject.SetActive(false);
        }

        // Gameplay UI
        RectTransform gameplayUI = Img("GameplayUI", ui, new Vector2(0f, 97f)).rectTransform;
        Image menuButton = Img("MenuButton", ui, new Vector2(-480f, -97f));
        // The menu button opens the settings window and also carries the MenuButtonUI script.
        Click(menuButton.gameObject, settings.ShowSettingsWindow);
        menuButton.gameObject.AddComponent<MenuButtonUI>();
        RectTransform actionsGroup = Rect("ActionsGroup", ui, new Vector2(25f, 97f));
        Image squareHolder = Img("SquareHolder", actionsGroup, Vector2.zero);
        List<Text> actionTexts = new List<Text>();
        for (int i = 0; i < 4; i++)
        {
            // The four action texts sit in a row at X 0, 120, 240 and 360 inside the actions
            // group, and the same four objects are handed to the GameManager and the SkinManager.
            actionTexts.Add(Txt("Action" + (i + 1), actionsGroup, new Vector2(120f * i, 0f), ""));
        }
        Text remainingTiles = Txt("RemainingTilesCount", ui, new Vector2(480f, 97f), "10");
        GameObject groupIndicator = Rect("GroupIndicator", ui, new Vector2(380f, 97f)).gameObject;
        Image groupAvailable = Img("GroupAvailable", ui, new Vector2(380f, 97f));
        Image groupUnavailable = Img("GroupUnavailable", ui, new Vector2(380f, 97f));
        // Both group icons start hidden; the empty GroupIndicator object beside them stays active.
        groupAvailable.gameObject.SetActive(false);
        groupUnavailable.gameObject.SetActive(false);
        Image undoButton = Img("UndoButton", ui, new Vector2(400f, -341f));
        // The undo button gets a CanvasGroup in addition to its Image and a Button wired to
        // `gm.Undo`.
        undoButton.gameObject.AddComponent<CanvasGroup>();
        Click(undoButton.gameObject, gm.Undo);
        Text undoCount = Txt("UndoCount", undoButton.rectTransform, Vector2.zero, "");
        RectTransform rewindButton = Img("RewindButton", ui, new Vector2(0f, 769f)).rectTransform;
        Click(rewindButton.gameObject, gm.Rewind);
        Image rewindFill = Img("RewindFill", rewindButton, Vector2.zero);

        // Grouping and edge controls
        Image groupingIndicator = Img("GroupingIndicator", ui, Vector2.zero);
        Image groupDot = Img("Dot", ui, Vector2.zero);
        groupDot.gameObject.SetActive(false);
        Image groupConfirmation = Img("GroupConfirmation", ui, Vector2.zero);
        groupConfirmation.gameObject.SetActive(false);
        RectTransform groupHolder = Rect("GroupHolderPosition", ui, Vector2.zero);
        // The holder's world position is set after its anchored position, so the world value
        // (-1.5, 0, 0) is the one that stays.
        groupHolder.position = new Vector3(-1.5f, 0f, 0f);
        GameObject groupValueObject = new GameObject("GroupValue");
        groupValueObject.AddComponent<RectTransform>();
        // GroupValue is parented to the tower rather than to the UI canvas, so this canvas and its
        // indicator, mask and text follow the tower's transform.
        groupValueObject.transform.SetParent(tower.transform, false);
        Canvas groupValue = groupValueObject.AddComponent<Canvas>();
        RectTransform groupIndicatorMask = Img("GroupIndicatorMask", groupValueObject.transform, Vector2.zero).rectTransform;
        RectTransform groupIndicatorValue = Rect("GroupIndicatorValue", groupIndicatorMask, Vector2.zero);
        Text groupValueText = Txt("GroupValueText", groupIndicatorValue, Vector2.zero, "");
        RectTransform edgeMode = Rect("EdgeMode", ui, Vector2.zero);
        // The edge pieces lay out an L shape: start at the origin, horizontal line at X 100,
        // corner at (200, 0), vertical line at (200, -100), confirmation at (200, -200); the
        // vertical line, the confirmation and the whole group start hidden.
        Image edgeStart = Img("EdgeStartHolder", edgeMode, Vector2.zero);
        Image edgeDot = Img("EdgeDot", edgeMode, Vector2.zero);
        Image edgeHorizontal = Img("EdgeHorizontalLine", edgeMode, new Vector2(100f, 0f));
        Image edgeVertical = Img("EdgeVerticalLine", edgeMode, new Vector2(200f, -100f));
        Image edgeCorner = Img("EdgeCornerHolder", edgeMode, new Vector2(200f, 0f));
        Image edgeConfirm = Img("EdgeConfirmationHolder", edgeMode, new Vector2(200f, -200f));
        edgeVertical.gameObject.SetActive(false);
        edgeConfirm.gameObject.SetActive(false);
        edgeMode.gameObject.SetActive(false);
        RectTransform swapUI = Rect("Swap", ui, Vector2.zero);
        Image swapDot = Img("SwapDot", swapUI, Vector2.zero);
        Image swapLine = Img("SwapLine", swapUI, Vector2.zero);
        Image swapTop = Img("SwapTopHolder", swapUI, Vector2.zero);
        Image swapBottom = Img("SwapBottomHolder", swapUI, Vector2.zero);
        swapUI.gameObject.SetActive(false);
        Image lockedClose = Img("LockedCloseButton", ui, Vector2.zero);
        lockedClose.gameObject.SetActive(false);

        // Tutorial prompts and hint pieces
        GameObject doubleTapPrompt = Prompt("DoubleTapPrompt", ui, "DOUBLE TAP");
        GameObject swipeDownPrompt = Prompt("SwipeDownPrompt", ui, "SWIPE DOWN");
        GameObject swipeUpPrompt = Prompt("SwipeUpPrompt", ui, "SWIPE UP");
        GameObject swipeSkinPrompt = Prompt("SwipeSkinPrompt", ui, "SWIPE");
        swipeSkinPrompt.AddComponent<TutorialAnimationSwipeSkin>();
        // A four-second non-looping clip with two events: "SwipeSkin" with parameter 1 at one
        // second and "TutorialComplete" with 0 at 3.5 seconds.
        Clip(swipeSkinPrompt.AddComponent<Animator>(), 4f, false,
            Event(1f, "SwipeSkin", 1), Event(3.5f, "TutorialComplete", 0));
        RectTransform finger = Img("Finger", ui, new Vector2(141f, 0f)).rectTransform;
        RectTransform confirmationHolder = Img("ConfirmationHolder", ui, Vector2.zero).rectTransform;
        confirmationHolder.localScale = Vector3.zero;
        confirmationHolder.gameObject.SetActive(false);

        // Settings panel
        RectTransform settingsGroup = Rect("SettingsGroup", ui, new Vector2(0f, 1622f));
        // Moving the group to the first sibling position places it ahead of every other child of
        // the canvas in hierarchy order.
        settingsGroup.SetAsFirstSibling();
        // Settings buttons call their handler with false and then with true on one click; rows use
        // Y = 400 - 120 × row, so rows 0 to 6 sit at 400, 280, 160, 40, -80, -200 and -320.
        Image about = SettingButton("About", settingsGroup, 0, "ABOUT", () => { settings.AboutPressed(false); settings.AboutPressed(true); });
        Image howTo = SettingButton("HowToPlay", settingsGroup, 1, "HOW TO PLAY", () => { settings.HowToPressed(false); settings.HowToPressed(true); });
        Image sound = SettingButton("Sound", settingsGroup, 2, "SOUND: ON", () => { settings.SoundPressed(false); settings.SoundPressed(true); });
        Image swapping = SettingButton("Swapping", settingsGroup, 3, "REVERSE CONTROLS: FALSE", () => { settings.SwappingPressed(false); settings.SwappingPressed(true); });
        // Sensitivity gets no action, so it has no Button at all; its child slider runs from 0 to
        // 1 and starts at 0.5.
        Image sensitivity = SettingButton("Sensitivity", settingsGroup, 4, "SENSITIVITY", null);
        Slider slider = Rect("SensitivitySlider", sensitivity.rectTransform, new Vector2(0f, -40f)).gameObject.AddComponent<Slider>();
        slider.minValue = 0f;
        slider.maxValue = 1f;
        slider.value = 0.5f;
        Image leaderboard = SettingButton("Leaderboard", settingsGroup, 5, "LEADERBOARD", () => { settings.LeaderboardPressed(false); settings.LeaderboardPressed(true); });
        Image quit = SettingButton("Quit", settingsGroup, 6, "QUIT", () => { settings.QuitPressed(false); settings.QuitPressed(true); });
        RectTransform closeButton = Img("CloseButton", settingsGroup, new Vector2(400f, 300f)).rectTransform;
        Click(closeButton.gameObject, settings.CloseSettings);
        Click(Img("Facebook", settingsGroup, new Vector2(-200f, -600f)).gameObject, settings.Facebook);
        Click(Img("Policy", settingsGroup, new Vector2(200f, -600f)).gameObject, settings.Policy);
        // The About and HowTo panels share the group's centre and both start hidden.
        GameObject aboutPanel = Rect("AboutPanel", settingsGroup, Vector2.zero).gameObject;
        Txt("AboutText", aboutPanel.transform, Vector2.zero, "ABOUT");
        aboutPanel.SetActive(false);
        GameObject howToPanel = Rect("HowToPanel", settingsGroup, Vector2.zero).gameObject;
        // The group demo shows three numbers with three shapes and the edge demo two of each;
        // `HowTo` creates one value text per number.
        TutorialAnimation howToGroup = HowTo("HowToGroup", howToPanel.transform, new Vector2(-250f, 0f),
            new List<float> { 2f, 4f, 6f }, new List<Shapes> { Shapes.Square, Shapes.Rectangle, Shapes.Triangle }, false);
        TutorialAnimation howToEdge = HowTo("HowToEdge", howToPanel.transform, new Vector2(250f, 0f),
            new List<float> { 45f, 43f }, new List<Shapes> { Shapes.Circle, Shapes.Square }, true);
        howToPanel.SetActive(false);
        // ShowDebug stays visible at Y 700, while the five debug buttons below start hidden in a
        // row at Y 800.
        GameObject showDebug = Img("ShowDebug", settingsGroup, new Vector2(0f, 700f)).gameObject;
        Click(showDebug, settings.ShowDebugPressed);
        // Debug buttons use X = -400 + 200 × row, giving -400, -200, 0, 200 and 400 for rows 0 to
        // 4.
        GameObject skipTutorial = DebugButton("SkipTutorial", settingsGroup, 0, settings.SkipTutorialPressed);
        GameObject addGold = DebugButton("AddGold", settingsGroup, 1, settings.AddGoldPressed);
        GameObject addScore = DebugButton("AddScore", settingsGroup, 2, settings.AddScorePressed);
        GameObject clean = DebugButton("Clean", settingsGroup, 3, settings.CleanPressed);
        GameObject addUndo = DebugButton("AddUndo", settingsGroup, 4, settings.AddUndoPressed);

        // Test buttons of the main menu manager
        RectTransform testButtons = Rect("TestButtons", ui, new Vector2(0f, -900f));
        GameObject firstTutorialButton = Img("FirstTutorialButton", testButtons, new Vector2(-400f, 0f)).gameObject;
        Click(firstTutorialButton, mm.FirstPlayButtonClicked);
        GameObject groupTutorialButton = Img("GroupTutorialButton", testButtons, new Vector2(-200f, 0f)).gameObject;
        Click(groupTutorialButton, mm.GroupPlayButtonClicked);
        GameObject edgeTutorialButton = Img("EdgeTutorialButton", testButtons, new Vector2(0f, 0f)).gameObject;
        Click(edgeTutorialButton, mm.EdgePlayButtonClicked);
        GameObject addScoreButton = Img("AddScoreButton", testButtons, new Vector2(200f, 0f)).gameObject;
        Click(addScoreButton, mm.AddScore);
        GameObject hardResetButton = Img("HardResetButton", testButtons, new Vector2(400f, 0f)).gameObject;
        Click(hardResetButton, mm.HardReset);

        // Small components
        GameObject touchPulse = Rect("TouchPulse", ui, Vector2.zero).gameObject;
        GameObject touchPrefab = new GameObject("TouchPulsePrefab");
        touchPrefab.AddComponent<RectTransform>();
        touchPrefab.AddComponent<Image>();
        // The prefab is built like any other object and then registered through
        // `Engine.MakePrefab` before the TouchPulse script receives it.
        Engine.MakePrefab(touchPrefab);
        touchPulse.AddComponent<TouchPulse>().TouchPrefab = touchPrefab;
        SkinHolderPulse holderPulse = Rect("SkinHolderPulse", ui, Vector2.zero).gameObject.AddComponent<SkinHolderPulse>();
        // Holder and Pulse are children of the SkinHolderPulse object, and the pulse image starts
        // hidden.
        holderPulse.Holder = Rect("Holder", holderPulse.transform, Vector2.zero);
        holderPulse.Pulse = Img("Pulse", holderPulse.transform, Vector2.zero);
        holderPulse.Pulse.gameObject.SetActive(false);

        // Wiring: GameManager
        gm.Tower = tower;
        gm.MoveTowerHolder = moveTowerHolder;
        gm.GameplayUI = gameplayUI;
        gm.ParticleLines = particleLines;
        gm.GroupAvailableIcon = groupAvailable;
        gm.GroupUnavailableIcon = groupUnavailable;
        gm.MenuButton = menuButton.rectTransform;
        gm.ActionsGroup = actionsGroup;
        gm.UndoButton = undoButton;
        gm.RemaininTilesText = remainingTiles;
        gm.GroupIndicator = groupIndicator;
        // The four lists start empty here; `GameTiles` is the list that the driver's `Show` lists
        // under "Tower".
        gm.UnlockedNumbers = new List<int>();
        gm.GameTiles = new List<GameObject>();
        gm.Actions = new List<int>();
        // The GameManager gets its own copy of the list, while the SkinManager below gets the same
        // four Text objects one by one.
        gm.ActionText = new List<Text>(actionTexts);
        gm.tileFallSpeed = 0.1f;
        gm.CenterPlane = centerPlane;
        gm.SquareHolder = squareHolder;
        gm.RewindButton = rewindButton;
        gm.RewindFill = rewindFill;

        // SkinManager's interface elements
        skins.PlayButton = playImage;
        // An empty Vectrosity line named PlayLine, 17 wide and continuous; points are added to it
        // later.
        skins.PlayLine = new VectorLine("PlayLine", new List<Vector2>(), 17f, LineType.Continuous);
        skins.GroupIndicator = groupingIndicator;
        skins.GroupAvailable = groupAvailable;
        skins.GroupUnavailable = groupUnavailable;
        skins.MenuButton = menuButton;
        skins.GroupConfirmation = groupConfirmation;
        skins.Dot = groupDot;
        skins.EdgeDot = edgeDot;
        skins.EdgeHorizontalLine = edgeHorizontal;
        skins.EdgeVerticalLine = edgeVertical;
        skins.EdgeStartHolder = edgeStart;
        skins.EdgeCornerHolder = edgeCorner;
        skins.EdgeConfirmationHolder = edgeConfirm;
        // These three indices follow the Group, Edge, Game order of `barNames`.
        skins.GroupProgressBar = bars[0];
        skins.EdgeProgressBar = bars[1];
        skins.GameProgressBar = bars[2];
        skins.SwapDot = swapDot;
        skins.SwapLine = swapLine;
        skins.SwapTopHolder = swapTop;
        skins.SwapBottomHolder = swapBottom;
        skins.LockedCloseButton = lockedClose;
        skins.UndoButton = undoButton;
        skins.ProgressIcons = icons;
        skins.ProgressIconsUnlocked = iconsUnlocked;
        skins.RemainingTilesCount = remainingTiles;
        skins.GroupValue = groupValueText;
        skins.Action1 = actionTexts[0];
        skins.Action2 = actionTexts[1];
        skins.Action3 = actionTexts[2];
        skins.Action4 = actionTexts[3];
        skins.GoldCount = goldCount;
        skins.UndoCount = undoCount;
        skins.ParticleLines = particleLines;

        // InputManager
        input.MoveTowerHolder = moveTowerHolder;
        input.Tower = tower;
        input.ScreenCamera = mainCamera;
        // All five control kinds start enabled.
        input.ControlDoubleTap = true;
        input.ControlSwipeUp = true;
        input.ControlSwipeDown = true;
        input.ControlGrouping = true;
        input.ControlEdge = true;
        // The 330-degree Y angle matches the starting rotation that `World` gives the towers; the
        // edge view uses 310.
        input.isoPerspective = new Vector3(0f, 330f, 0f);
        input.edgePerspective = new Vector3(0f, 310f, 0f);
        input.GroupingIndicator = groupingIndicator;
        input.GroupDot = groupDot;
        input.GroupConfirmation = groupConfirmation;
        input.GroupValue = groupValue;
        input.GroupHolderPosition = groupHolder;
        input.GroupIndicatorValue = groupIndicatorValue;
        input.GroupIndicatorMask = groupIndicatorMask;
        // The InputManager starts with its own empty list of grouped tiles.
        input.GroupTiles = new List<GameObject>();
        input.EdgeMode = edgeMode;
        input.EdgeDot = edgeDot.rectTransform;
        input.EdgeHorizontalLine = edgeHorizontal;
        input.EdgeVerticalLine = edgeVertical;
        input.EdgeCornerHolder = edgeCorner.rectTransform;
        input.EdgeConfirmationHolder = edgeConfirm.rectTransform;

        // TutorialManager
        tutorial.TutorialTower = tutorialTower;
        tutorial.Finger = finger;
        tutorial.GroupIndicator = groupIndicator;
        tutorial.ConfirmationHolder = confirmationHolder;
        tutorial.HintCamera = hintCamera;
        tutorial.ScreenCamera = mainCamera;
        tutorial.DoubleTapPrompt = doubleTapPrompt;
        tutorial.SwipeDownPrompt = swipeDownPrompt;
        tutorial.SwipeUpPrompt = swipeUpPrompt;
        tutorial.SwipeSkinPrompt = swipeSkinPrompt;
        // Each prompt list holds one TutorialAnimation, the same objects shown in the HowTo panel.
        tutorial.GroupPrompts = new List<TutorialAnimation> { howToGroup };
        tutorial.EdgePrompts = new List<TutorialAnimation> { howToEdge };

        // SettingsManager
        settings.SettingsGroup = settingsGroup;
        settings.About = about;
        settings.HowToPlay = howTo;
        settings.Sound = sound;
        settings.Quit = quit;
        settings.Leaderboard = leaderboard;
        settings.Sensitivity = sensitivity;
        settings.Swapping = swapping;
        // The slider itself runs 0 to 1, while the settings manager gets a separate sensitivity
        // range of 0 to 50.
        settings.SensitivitySlider = slider;
        settings.minSensitivity = 0f;
        settings.maxSensitivity = 50f;
        settings.AboutPanel = aboutPanel;
        settings.HowToPanel = howToPanel;
        settings.ShowDebug = showDebug;
        settings.SkipTutorial = skipTutorial;
        settings.AddGold = addGold;
        settings.AddScore = addScore;
        settings.Clean = clean;
        settings.AddUndo = addUndo;

        ripple.Tower = tower;
        // The screenshot message is explicitly empty, so the null-only Filler pass below leaves it
        // alone.
        screenshot.Message = "";

        // MainMenuManager
        mm.MenuTower = menuTower;
        mm.PlayButton = playAnimator;
        mm.PlayButtonNormal = playNormal;
        mm.PlayButtonGroup = playGroup;
        mm.PlayButtonEdge = playEdge;
        mm.PlayButtonPoints = playPoints;
        mm.PlayButtonMaxPoints = playMaxPoints;
        mm.PlayButtonLocked = playLocked;
        mm.LockPrice = lockPrice;
        mm.PlayButtonScoreLocked = playScoreLocked;
        mm.LockScore = lockScore;
        mm.TutorialFrame = tutorialFrame;
        mm.JumpToSkinButton = jumpToSkin;
        mm.AdButton = adButton;
        mm.GoldButton = goldButton;
        mm.GoldSkinButton = goldSkinButton;
        mm.GoldCloseButton = goldCloseButton;
        mm.AdLock = adLock;
        mm.AdButtonText = adButtonText;
        mm.GoldButtonText = goldButtonText;
        mm.GoldSkinButtonText = goldSkinButtonText;
        mm.CloseButton = closeButton;
        mm.UndoButton1 = undo1;
        mm.UndoButton2 = undo2;
        mm.UndoButton3 = undo3;
        mm.Curtain = curtain;
        mm.MenuButton = menuButton.rectTransform;
        mm.MainMenuUI = mainMenuUI;
        mm.ProgressBars = bars;
        mm.ProgressBarsMask = barMasks;
        mm.FlyText = flyText;
        mm.SkinProgressBarGroup = progressGroup;
        mm.SkinProgressBarGroupMask = progressGroupMask;
        mm.GroupTutorialIcon = groupTutorialIcon;
        mm.EdgeTutorialIcon = edgeTutorialIcon;
        mm.GroupMaskIcon = groupMaskIcon;
        mm.EdgeMaskIcon = edgeMaskIcon;
        mm.Skin1MaskIcon = skin1MaskIcon;
        mm.Page = page;
        mm.Title = title;
        mm.By = by;
        mm.Author = author;
        mm.Social = social;
        mm.GoldCount = goldCount;
        mm.UndoCount = undoCount;
        mm.RightArrow = rightArrow;
        mm.LeftArrow = leftArrow;
        mm.GoldIcon = goldIcon;
        mm.FirstTutorialButton = firstTutorialButton;
        mm.GroupTutorialButton = groupTutorialButton;
        mm.EdgeTutorialButton = edgeTutorialButton;
        mm.AddScoreButton = addScoreButton;
        mm.HardResetButton = hardResetButton;

        // Skins, tile prefabs, backgrounds (the scene's first one too), number sets, unlock totals
        SkinBuilder.Fill(skins, null);

        // The list is copied first because `Filler.Fill` creates new GameObjects while the loop
        // runs, and those new objects are not visited themselves.
        foreach (GameObject go in Engine.SceneObjects.ToList())
        {
            foreach (MonoBehaviour c in go.GetComponents<MonoBehaviour>())
            {
                // Only scripts from the game's assembly are filled; engine and UI components keep
                // their own defaults. Because the wiring above already ran, only serialized fields
                // still null get blank objects, lists or instances.
                if (c.GetType().Assembly == typeof(GameManager).Assembly) Filler.Fill(c);
            }
        }
        // `Filler.Fill` has just run and gives null serialized fields blank values, so this is
        // reset afterwards to leave it null at the start.
        input.swapTile = null;   // runtime state: the tile being swapped, none at the start
    }

    static Camera Cam(GameObject go, float size)
    {
        // Every camera made here is orthographic with the given half-height.
        Camera cam = go.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = size;
        return cam;
    }

    static GameObject World(string name, Transform parent, Vector3 position, float scale)
    {
        GameObject go = new GameObject(name);
        // Unparented objects get no SetParent call, so the local position and scale below act
        // directly as world values.
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        go.transform.localScale = new Vector3(scale, scale, scale);
        // Only root objects whose name ends in "Tower" are turned, so MoveTowerHolder, which is
        // both parented and differently named, keeps no rotation of its own.
        if (parent == null && name.EndsWith("Tower")) go.transform.localEulerAngles = new Vector3(0f, 330f, 0f);
        return go;
    }

    static RectTransform Rect(string name, Transform parent, Vector2 position)
    {
        GameObject go = new GameObject(name);
        // The RectTransform is added before parenting; SetParent with false keeps local values,
        // and the anchored position is set last so it is measured inside the new parent.
        RectTransform rect = go.AddComponent<RectTransform>();
        if (parent != null) go.transform.SetParent(parent, false);
        rect.anchoredPosition = position;
        return rect;
    }

    static Image Img(string name, Transform parent, Vector2 position)
    {
        return Rect(name, parent, position).gameObject.AddComponent<Image>();
    }

    static Text Txt(string name, Transform parent, Vector2 position, string text)
    {
        Text t = Rect(name, parent, position).gameObject.AddComponent<Text>();
        t.text = text;
        return t;
    }

    static CanvasGroup Group(string name, Transform parent)
    {
        CanvasGroup group = Rect(name, parent, Vector2.zero).gameObject.AddComponent<CanvasGroup>();
        // Groups start fully transparent at alpha 0.
        group.alpha = 0f;
        return group;
    }

    static void Click(GameObject go, UnityAction action)
    {
        // A Button is always added, even with a null action, so the object still counts as
        // clickable but does nothing.
        Button button = go.AddComponent<Button>();
        if (action != null) button.onClick.AddListener(action);
    }

    static Image SettingButton(string name, Transform parent, int row, string label, UnityAction action)
    {
        // Setting buttons are white images with a black child text named after the button plus
        // "Text".
        Image image = Img(name, parent, new Vector2(0f, 400f - 120f * row));
        image.color = Color.white;
        if (action != null) Click(image.gameObject, action);
        Txt(name + "Text", image.rectTransform, Vector2.zero, label).color = Color.black;
        return image;
    }

    static GameObject DebugButton(string name, Transform parent, int row, UnityAction action)
    {
        // Debug buttons are wired first and then deactivated, so their handlers exist but the
        // driver cannot find them until they are shown.
        GameObject go = Img(name, parent, new Vector2(-400f + 200f * row, 800f)).gameObject;
        Click(go, action);
        go.SetActive(false);
        return go;
    }

    static GameObject Prompt(string name, Transform parent, string label)
    {
        // Prompts are placed at (0, 400) with one text child and start inactive.
        GameObject go = Rect(name, parent, new Vector2(0f, 400f)).gameObject;
        Txt(name + "Text", go.transform, Vector2.zero, label);
        go.SetActive(false);
        return go;
    }

    static TutorialAnimation HowTo(string name, Transform parent, Vector2 position, List<float> numbers, List<Shapes> shapes, bool edge)
    {
        RectTransform rect = Rect(name, parent, position);
        TutorialAnimation animation = rect.gameObject.AddComponent<TutorialAnimation>();
        animation.Numbers = numbers;
        animation.ShapeOrder = shapes;
        animation.Values = new List<Text>();
        for (int i = 0; i < numbers.Count; i++)
        {
            // Value texts stack upward at Y 0, 120, 240 and so on, one per number, named like
            // HowToGroupValue1.
            animation.Values.Add(Txt(name + "Value" + (i + 1), rect, new Vector2(0f, 120f * i), ""));
        }
        GameObject gif = Rect(name + "GIF", rect, Vector2.zero).gameObject;
        gif.AddComponent<GIF>();
        // Both demos use a looping three-second clip with start and update events; only the edge
        // demo adds an "AnimationTurn" event at one second.
        if (edge)
        {
            Clip(gif.AddComponent<Animator>(), 3f, true,
                Event(0.1f, "AnimationStart", 0), Event(1f, "AnimationTurn", 0), Event(2f, "AnimationUpdate", 0));
        }
        else
        {
            Clip(gif.AddComponent<Animator>(), 3f, true, Event(0.1f, "AnimationStart", 0), Event(2f, "AnimationUpdate", 0));
        }
        return animation;
    }

    /// <summary>
    /// Builds one animation event carrying a time in seconds, a function name and an integer
    /// parameter.
    /// </summary>
    static AnimationEvent Event(float time, string function, int parameter)
    {
        AnimationEvent e = new AnimationEvent();
        e.time = time;
        e.functionName = function;
        e.intParameter = parameter;
        return e;
    }

    static void Clip(Animator animator, float length, bool loop, params AnimationEvent[] events)
    {
        AnimationClip clip = new AnimationClip();
        // The clip is named after the animator's object and added to that animator's clip list
        // together with the given events.
        clip.name = animator.gameObject.name;
        clip.length = length;
        clip.loop = loop;
        clip.events.AddRange(events);
        animator.clips.Add(clip);
    }
}
