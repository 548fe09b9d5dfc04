using UnityEngine;
using UnityEngine.UI;

public class TutorialAnimationSwipeSkin : MonoBehaviour
{
    /// <summary>
    /// Looks up the GameObject named GameController on every call, and that object must carry a
    /// MainMenuManager.
    /// </summary>
    public void SwipeSkin(int dir)
    {
        MainMenuManager mmm = GameObject.Find("GameController").GetComponent<MainMenuManager>();

        mmm.SkinSwap(dir);
    }
    public void TutorialComplete()
    {
        TutorialManager tutorialManager = GameObject.Find("GameController").GetComponent<TutorialManager>();

        tutorialManager.SkinSwapComplete();
    }
}
