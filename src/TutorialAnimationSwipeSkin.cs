/*
 * Forwards tutorial animation steps to managers on the object named GameController: a skin swipe
 * in a given direction, and the end of the skin-swap tutorial.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialAnimationSwipeSkin : MonoBehaviour
{
    public void SwipeSkin(int dir)
    {
        MainMenuManager mainMenuManager = GameObject.Find("GameController").GetComponent<MainMenuManager>();

        mainMenuManager.SkinSwap(dir);
    }
    public void TutorialComplete()
    {
        TutorialManager tutorialManager = GameObject.Find("GameController").GetComponent<TutorialManager>();

        tutorialManager.SkinSwapComplete();
    }
}
