/*
 * Drives the settings panel. ShowSettingsWindow slides SettingsGroup into view and blocks
 * main-menu or gameplay input. CloseSettings either slides it back out and restores that input, or
 * closes the About or How To sub-panel if one is open. Awake fetches the managers from the same
 * GameObject, and those references must exist before any button handler runs. The buttons swap
 * colours while held and act on release. Sound and reverse-controls toggles are saved through
 * MainMenuManager. A hidden tap counter reveals the debug buttons.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

public class SettingsManager : MonoBehaviour {
	
	/// <summary>
	/// Tells CloseSettings what to close: the whole window, or only the sub-panel on top of it.
	/// </summary>
	public SettingStates SettingState;

	private GameManager gameManager;
	private MainMenuManager mainMenuManager;
	private AudioManager audioManager;
	private SocialManager socialManager;
	private InputManager inputManager;

	public RectTransform SettingsGroup;
	public Image About;
	public Image HowToPlay;
	public Image Sound;
	public Image Quit;
	public Image Leaderboard;
    public Image Sensitivity;
    public Image Swapping;
    public Slider SensitivitySlider;
    public float minSensitivity;
    public float maxSensitivity = 50.0f;

    public GameObject AboutPanel;
    public GameObject HowToPanel;

	/// <summary>
	/// Static, so every instance and other classes read the same sound flag.
	/// </summary>
	public static bool SoundOn;

    [Header("Debug")]
    private bool showDebugOptions;
    private int debugTapCount;
    public GameObject ShowDebug;
    public GameObject SkipTutorial;
    public GameObject AddGold;
    public GameObject AddScore;
    public GameObject Clean;
    public GameObject AddUndo;

    /// <summary>
    /// Holds the running slide coroutine so that a new open or close can stop the old one first.
    /// </summary>
    private IEnumerator menuSlideRoutine;

    private void Awake ()
	{
		gameManager = GetComponent<GameManager>();
		mainMenuManager = GetComponent<MainMenuManager>();
		audioManager = GetComponent<AudioManager>();
		socialManager = GetComponent<SocialManager>();
        inputManager = GetComponent<InputManager>();
	}

	public void ShowSettingsWindow()
	{
		// Quit, Sensitivity and Swapping are hidden on the main menu and shown during gameplay. In
		// any other game state their visibility is left as it was.
		if(gameManager.GameState == GameManager.GameStates.MainMenu)
		{
			Quit.gameObject.SetActive(false);
		}
		else if(gameManager.GameState == GameManager.GameStates.Gameplay)
		{
			Quit.gameObject.SetActive(true);
		}

        if (gameManager.GameState == GameManager.GameStates.MainMenu)
        {
            Sensitivity.gameObject.SetActive(false);
        }
        else if (gameManager.GameState == GameManager.GameStates.Gameplay)
        {
            Sensitivity.gameObject.SetActive(true);
            // Maps sensitivity inversely onto the slider. For example, with sensitivity 10 and
            // maxSensitivity 50, the slider is set to 1 - 10/50 = 0.8.
            SensitivitySlider.value = 1.0f - (inputManager.GetSensitivity() / maxSensitivity);
        }

        if (gameManager.GameState == GameManager.GameStates.MainMenu)
        {
            Swapping.gameObject.SetActive(false);
        }
        else if (gameManager.GameState == GameManager.GameStates.Gameplay)
        {
            Swapping.gameObject.SetActive(true);
        }

		switch (gameManager.GameState)
		{
			case GameManager.GameStates.MainMenu:
				// Opens only while menu input is ready. Clearing the flag blocks the menu
				// underneath, and a repeated tap cannot start a second open, until CloseSettings
				// sets the flag back.
				if (mainMenuManager.MenuInputReady)
				{
					LeanTween.move(SettingsGroup, new Vector2(0, 470), 0.75f).setEase(LeanTweenType.easeOutCubic);
					mainMenuManager.MenuInputReady = false;
                    // Stops a pending close routine, which would otherwise send the group to the
                    // back while it is open.
                    if (menuSlideRoutine != null) { StopCoroutine(menuSlideRoutine); }
                    menuSlideRoutine = SlideMenuRoutine(true, 0.75f);
                    StartCoroutine(menuSlideRoutine);
                }
				break;

			case GameManager.GameStates.Gameplay:
				if (gameManager.InputReady)
				{
					LeanTween.move(SettingsGroup, new Vector2(0, 470), 0.75f).setEase(LeanTweenType.easeOutCubic);
					gameManager.InputReady = false;
                    if (menuSlideRoutine != null) { StopCoroutine(menuSlideRoutine); }
                    menuSlideRoutine = SlideMenuRoutine(true, 0.75f);
                    StartCoroutine(menuSlideRoutine);
                }
				break;
		}
	}

    public void CloseSettings()
    {
        if (SettingState == SettingStates.Window)
        {
            // A running open slide is stopped, and the group goes back to 1622, 1152 above its open
            // height of 470.
            LeanTween.cancel(SettingsGroup.gameObject);
            LeanTween.move(SettingsGroup, new Vector2(0, 470 + 1152), 0.75f).setEase(LeanTweenType.easeOutCubic);

            // Restores input only for the state that ShowSettingsWindow blocked.
            if (gameManager.GameState == GameManager.GameStates.MainMenu)
            {
                mainMenuManager.MenuInputReady = true;
            }
            else if (gameManager.GameState == GameManager.GameStates.Gameplay)
            {
                gameManager.InputReady = true;
            }

            if (menuSlideRoutine != null) { StopCoroutine(menuSlideRoutine); }
            menuSlideRoutine = SlideMenuRoutine(false, 0.75f);
            StartCoroutine(menuSlideRoutine);
        }
        else if (SettingState == SettingStates.About)
        {
            ShowAbout(false);
        }
        else if (SettingState == SettingStates.HowTo)
        {
            ShowHowTo(false);
        }
        // Runs on every close, including closing only a sub-panel. The raw slider value, 0.8 in
        // the example above, is passed on and saved.
        inputManager.SetSensitivity(SensitivitySlider.value);
        mainMenuManager.SaveSensitivity(SensitivitySlider.value);
    }

    /// <summary>
    /// When showing, brings the group to the front at once so it is visible while sliding in. When
    /// hiding, it waits the length of the tween before sending the group to the back, so it stays
    /// on top while sliding out.
    /// </summary>
    private IEnumerator SlideMenuRoutine(bool show, float time)
    {
        if (show)
        {
            SettingsGroup.transform.SetAsLastSibling();
        }
        yield return new WaitForSeconds(time);
        if (!show)
        {
            SettingsGroup.transform.SetAsFirstSibling();
        }
    }

    /// <summary>
    /// Pressing inverts the button to a black background with white text. Releasing restores it and
    /// then runs the action. The other button handlers below follow the same pattern.
    /// </summary>
    public void AboutPressed(bool onRelease)
	{
		if(!onRelease)
		{
			About.color = Color.black;
			About.GetComponentInChildren<Text>().color = Color.white;
		}
		else
		{
			About.color = Color.white;
			About.GetComponentInChildren<Text>().color = Color.black;
		}

		if(onRelease)
		{
            ShowAbout(true);
		}
	}

	public void HowToPressed(bool onRelease)
	{
		if(!onRelease)
		{
			HowToPlay.color = Color.black;
			HowToPlay.GetComponentInChildren<Text>().color = Color.white;
		}
		else
		{
			HowToPlay.color = Color.white;
			HowToPlay.GetComponentInChildren<Text>().color = Color.black;
		}

		if(onRelease)
		{
			ShowHowTo(true);
		}
	}

	public void SoundPressed(bool onRelease)
	{
		if(!onRelease)
		{
			Sound.color = Color.black;
			Sound.GetComponentInChildren<Text>().color = Color.white;
		}
		else
		{
			Sound.color = Color.white;
			Sound.GetComponentInChildren<Text>().color = Color.black;
		}
		
		if(onRelease)
		{
			ToggleSound();
		}
	}

	public void QuitPressed(bool onRelease)
	{
		if(!onRelease)
		{
			Quit.color = Color.black;
			Quit.GetComponentInChildren<Text>().color = Color.white;
		}
		else
		{
			Quit.color = Color.white;
			Quit.GetComponentInChildren<Text>().color = Color.black;
		}
		
		if(onRelease)
		{
			QuitToMainMenu();
		}
	}

	public void LeaderboardPressed(bool onRelease)
	{
		if(!onRelease)
		{
			Leaderboard.color = Color.black;
			Leaderboard.GetComponentInChildren<Text>().color = Color.white;
		}
		else
		{
			Leaderboard.color = Color.white;
			Leaderboard.GetComponentInChildren<Text>().color = Color.black;
		}
		
		if(onRelease)
		{
			socialManager.DisplayLeaderboard();
		}
	}

    public  void SwappingPressed(bool onRelease)
    {
        if (!onRelease)
        {
            Swapping.color = Color.black;
            Swapping.GetComponentInChildren<Text>().color = Color.white;
        }
        else
        {
            Swapping.color = Color.white;
            Swapping.GetComponentInChildren<Text>().color = Color.black;
        }

        if (onRelease)
        {
            ToggleSwap();
        }
    }
	
	/// <summary>
	/// The count is never reset, so from the twentieth tap onward every tap enables the debug
	/// buttons again.
	/// </summary>
	public void ShowDebugPressed()
    {
        debugTapCount++;
        if (debugTapCount >= 20)
        {
            showDebugOptions = true;
            SkipTutorial.SetActive(true);
            AddGold.SetActive(true);
            AddScore.SetActive(true);
            Clean.SetActive(true);
            AddUndo.SetActive(true);
        }
    }

    public void SkipTutorialPressed()
    {
        mainMenuManager.SkipTutorial();
    }

    public void AddGoldPressed()
    {
        // Debug shortcut: adds 100 gold.
        mainMenuManager.UpdateGold(100);
    }

    public void AddScorePressed()
    {
        mainMenuManager.AddScore();
    }

    public void CleanPressed()
    {
        mainMenuManager.HardReset();
    }

    public void AddUndoPressed()
    {
        mainMenuManager.UpdateUndo(1);
    }

    public void ToggleSound()
	{
		SoundOn = !SoundOn;
		string soundString = SoundOn ? "ON" : "OFF";
		Sound.GetComponentInChildren<Text>().text = "SOUND: " + soundString;
		mainMenuManager.SaveSoundSetting();
		audioManager.ToggleBackground(SoundOn);
	}

    public void ToggleSwap()
    {
        // Any value other than exactly 1 is turned into 1, so the toggle always settles on 1 or
        // -1. The label reads TRUE when the value is 1.
        if(inputManager.swapDirectionToggle == 1.0f)
        {
            inputManager.swapDirectionToggle = -1.0f;
        }
        else
        {
            inputManager.swapDirectionToggle = 1.0f;
        }
        string controlString = inputManager.swapDirectionToggle == 1.0f ? "TRUE" : "FALSE";
        Swapping.GetComponentInChildren<Text>().text = "REVERSE CONTROLS: " + controlString; 
        mainMenuManager.SaveSwapSetting();
    }

    /// <summary>
    /// Refreshes the label from the current value, without changing or saving it.
    /// </summary>
    public void ToggleSwapText()
    {
        string controlString = inputManager.swapDirectionToggle == 1.0f ? "TRUE" : "FALSE";
        Swapping.GetComponentInChildren<Text>().text = "REVERSE CONTROLS: " + controlString;
    }

    /// <summary>
    /// Unlike ToggleSound, this sets the sound flag to a given value and does not save the setting.
    /// </summary>
    public void OverrideSound(bool on)
	{
		SoundOn = on;
		string soundString = SoundOn ? "ON" : "OFF";
		Sound.GetComponentInChildren<Text>().text = "SOUND: " + soundString;
		audioManager.ToggleBackground(SoundOn);
	}

	public void QuitToMainMenu()
	{
		// Closes the panel first so the blocked input flag is restored before the game handles the
		// quit.
		CloseSettings();
		gameManager.PlayerQuits();
	}

	public void Facebook()
	{
		Application.OpenURL("https://www.facebook.com/examplestudio/");
	}

	public void Policy()
	{
		Application.OpenURL("http://www.examplestudio.example/privacy_policy.html");
	}

    public void ShowAbout(bool show)
    {
        if (show)
        {
            AboutPanel.SetActive(true);
            SettingState = SettingStates.About;
        }
        else
        {
            AboutPanel.SetActive(false);
            SettingState = SettingStates.Window;
        }
    }

    public void ShowHowTo(bool show)
    {
        if (show)
        {
            HowToPanel.SetActive(true);
            SettingState = SettingStates.HowTo;
        }
        else
        {
            HowToPanel.SetActive(false);
            SettingState = SettingStates.Window;
        }
    }

    /// <summary>
    /// Window is the main settings panel; About and HowTo are sub-panels shown on top of it.
    /// </summary>
    public enum SettingStates
    {
        Window,
        About,
        HowTo
    }
}
