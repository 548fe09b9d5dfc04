/*
 * Runs the tutorial sequences and the in-game hint animations. Each tutorial flow first clears the
 * gesture latches and switches off every InputManager control. It then chains prompt coroutines,
 * and each prompt shows one prompt object, enables one control and polls every frame until
 * DoubleTapped, SwipedDown or SwipedUp sets its latch. Hints run through ShowHintPrompt, which
 * loops according to GameManager.GameType, searches GameTiles for a summable group or a matching
 * edge pair, clones those tiles into TutorialTower and animates Finger and ConfirmationHolder over
 * them with LeanTween. HintInProgress and the stored coroutine handles let HideHintPrompt stop an
 * animation midway and remove its clones.
 */
using Com.Google.Android.Gms.Common.Api;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour {

    /// <summary>
    /// These three are looked up on this same GameObject in Start and stay null until Start has
    /// run, so no flow or hint should begin before then.
    /// </summary>
    private GameManager gameManager;
    private InputManager inputManager;
    private MainMenuManager mainMenuManager;

    [HideInInspector]
    public GameObject TutorialTower;
    [HideInInspector]
    public RectTransform Finger;
    [HideInInspector]
    public GameObject GroupIndicator;
    [HideInInspector]
    public RectTransform ConfirmationHolder;
    [HideInInspector]
    public Camera HintCamera;
    [HideInInspector]
    public Camera ScreenCamera;

    /// <summary>
    /// Set to true when a group or edge animation actually begins and cleared by the hint loop
    /// after each pass and by HideHintPrompt. ShowHintPrompt will not start while it is true, and
    /// the Normal mode loop reads it to learn whether a prompt was shown.
    /// </summary>
    public bool HintInProgress;
    public GameObject DoubleTapPrompt;
    public GameObject SwipeDownPrompt;
    public GameObject SwipeUpPrompt;
    public GameObject SwipeSkinPrompt;
    public List<TutorialAnimation> GroupPrompts;
    public List<TutorialAnimation> EdgePrompts;

    /// <summary>
    /// Set by SkinSwapComplete and polled by C_SwapSkinPrompt; nothing in this class resets it.
    /// </summary>
    bool SkinSwap;
    /// <summary>
    /// Latches that the gesture callbacks set and the prompt coroutines consume, setting them back
    /// to false once they have acted on them.
    /// </summary>
    bool doubleTapped;
    bool swipeDown;
    bool swipeUp;
    /// <summary>
    /// When either of these is set, HideHintPrompt deactivates it, returns Finger to its resting
    /// position and clears the reference.
    /// </summary>
    GameObject groupPrompt;
    GameObject edgePrompt;
    /// <summary>
    /// Handle of the running hint loop. Null means no loop is running, and ShowHintPrompt relies on
    /// that. The handle is stored so that StopCoroutine can stop this exact instance.
    /// </summary>
    IEnumerator c_ShowHintPrompt;
    /// <summary>
    /// Handles of the current group and edge animations, kept so HideHintPrompt can stop them
    /// partway through.
    /// </summary>
    IEnumerator c_GroupHintPrompt;
    IEnumerator c_EdgeHintPrompt;

    /// <summary>
    /// If a component is missing on this GameObject, its field stays null and the first flow or
    /// hint that uses it throws.
    /// </summary>
    void Start()
    {
        gameManager = GetComponent<GameManager>();
        inputManager = GetComponent<InputManager>();
        mainMenuManager = GetComponent<MainMenuManager>();
    }

    // Coroutine to handle First Play Tutorial Prompts
    public void FirstPlayTutorialFlow()
    {
        StartCoroutine(C_FirstPlayTutorialFlow());
    }
    /// <summary>
    /// Latches are cleared first so that a tap made before the tutorial cannot satisfy the first
    /// prompt. All controls are then switched off so that only the prompted gesture is accepted.
    /// The sequence is: double tap twice, swipe in the current swap direction, double tap, swipe
    /// the opposite way, then swipe the current direction again. Only double tap and the two swipes
    /// are enabled at the end; grouping and edge stay off.
    /// </summary>
    IEnumerator C_FirstPlayTutorialFlow()
    {
        doubleTapped = false;
        swipeDown = false;
        swipeUp = false;
        inputManager.ControlDoubleTap = false;
        inputManager.ControlSwipeUp = false;
        inputManager.ControlSwipeDown = false;
        inputManager.ControlGrouping = false;
        inputManager.ControlEdge = false;
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(C_DoubleTapPrompt());
        yield return new WaitForSeconds(2f);
        yield return StartCoroutine(C_DoubleTapPrompt());
        yield return new WaitForSeconds(2f);
        // The float toggle is compared with the enum cast to float, so Directions.Down is 1f. A
        // toggle of exactly 1 shows swipe-down first, and any other value shows swipe-up.
        if (inputManager.swapDirectionToggle == (float)Directions.Down)
        {
            yield return StartCoroutine(C_SwipeDownPrompt());
        }
        else
        {
            yield return StartCoroutine(C_SwipeUpPrompt());
        }
        yield return new WaitForSeconds(3.6f);
        yield return StartCoroutine(C_DoubleTapPrompt());
        yield return new WaitForSeconds(2f);
        // This second swipe deliberately uses the opposite branch so that the player practises
        // both directions.
        if(inputManager.swapDirectionToggle == (float)Directions.Down)
        {
            yield return StartCoroutine(C_SwipeUpPrompt());
        }
        else
        {
            yield return StartCoroutine(C_SwipeDownPrompt());
        }
        yield return new WaitForSeconds(3.3f);
        if (inputManager.swapDirectionToggle == (float)Directions.Down)
        {
            yield return StartCoroutine(C_SwipeDownPrompt());
        }
        else
        {
            yield return StartCoroutine(C_SwipeUpPrompt());
        }
        inputManager.ControlDoubleTap = true;
        inputManager.ControlSwipeDown = true;
        inputManager.ControlSwipeUp = true;
        yield break;
    }

    // Coroutine to handle Group Tutorial Prompts
    public void GroupTutorialFlow()
    {
        StartCoroutine(C_GroupTutorialFlow());
    }
    /// <summary>
    /// A single double-tap prompt is shown, after which grouping is enabled together with the basic
    /// controls. Edge stays off in this tutorial.
    /// </summary>
    IEnumerator C_GroupTutorialFlow()
    {
        doubleTapped = false;
        swipeDown = false;
        swipeUp = false;
        inputManager.ControlDoubleTap = false;
        inputManager.ControlSwipeUp = false;
        inputManager.ControlSwipeDown = false;
        inputManager.ControlGrouping = false;
        inputManager.ControlEdge = false;
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(C_DoubleTapPrompt());
        inputManager.ControlDoubleTap = true;
        inputManager.ControlSwipeDown = true;
        inputManager.ControlSwipeUp = true;
        inputManager.ControlGrouping = true;
        yield return null;
    }

    // Corouting to handle Edge Tutorial Prompts
    public void EdgeTutorialFlow()
    {
        StartCoroutine(C_EdgeTutorialFlow());
    }
    /// <summary>
    /// Runs a double-tap prompt and one swipe in the current direction, then enables all five
    /// controls, including edge.
    /// </summary>
    IEnumerator C_EdgeTutorialFlow()
    {
        doubleTapped = false;
        swipeDown = false;
        swipeUp = false;
        inputManager.ControlDoubleTap = false;
        inputManager.ControlSwipeUp = false;
        inputManager.ControlSwipeDown = false;
        inputManager.ControlGrouping = false;
        inputManager.ControlEdge = false;
        yield return new WaitForSeconds(.5f);
        yield return StartCoroutine(C_DoubleTapPrompt());
        yield return new WaitForSeconds(2f);
        if (inputManager.swapDirectionToggle == (float)Directions.Down)
        {
            yield return StartCoroutine(C_SwipeDownPrompt());
        }
        else
        {
            yield return StartCoroutine(C_SwipeUpPrompt());
        }
        inputManager.ControlDoubleTap = true;
        inputManager.ControlSwipeDown = true;
        inputManager.ControlSwipeUp = true;
        inputManager.ControlGrouping = true;
        inputManager.ControlEdge = true;
        yield break;
    }

    // Coroutine to handle Skin Swap Tutorial Prompts
    public void SkinSwapTutorialFlow()
    {
        StartCoroutine(C_SkinSwapTutorialFlow());
    }
    /// <summary>
    /// Only waits on the skin-swap prompt and leaves the InputManager controls unchanged.
    /// </summary>
    public IEnumerator C_SkinSwapTutorialFlow()
    {
        yield return StartCoroutine(C_SwapSkinPrompt());
        yield break;
    }

    /// <summary>
    /// Double tap is the only control enabled while the prompt is visible, and the latch is polled
    /// once per frame at end of frame. If DoubleTapped is never called, the prompt stays up and the
    /// enclosing flow never continues. Clearing the latch afterwards means the next prompt needs a
    /// fresh gesture.
    /// </summary>
    IEnumerator C_DoubleTapPrompt()
    {
        DoubleTapPrompt.SetActive(true);
        inputManager.ControlDoubleTap = true;
        do
        {
            yield return new WaitForEndOfFrame();
        } while (!doubleTapped);
        DoubleTapPrompt.SetActive(false);
        inputManager.ControlDoubleTap = false;
        doubleTapped = false;
    }

    /// <summary>
    /// Same latch pattern as the double-tap prompt, applied to the swipe-down gesture and its
    /// prompt object.
    /// </summary>
    IEnumerator C_SwipeDownPrompt()
    {
        SwipeDownPrompt.SetActive(true);
        inputManager.ControlSwipeDown = true;
        do
        {
            yield return new WaitForEndOfFrame();
        } while (!swipeDown);
        SwipeDownPrompt.SetActive(false);
        inputManager.ControlSwipeDown = false;
        swipeDown = false;
    }

    /// <summary>
    /// Same latch pattern as the double-tap prompt, applied to the swipe-up gesture and its prompt
    /// object.
    /// </summary>
    IEnumerator C_SwipeUpPrompt()
    {
        SwipeUpPrompt.SetActive(true);
        inputManager.ControlSwipeUp = true;
        do
        {
            yield return new WaitForEndOfFrame();
        } while (!swipeUp);
        SwipeUpPrompt.SetActive(false);
        inputManager.ControlSwipeUp = false;
        swipeUp = false;
    }

    /// <summary>
    /// Waits until all three latches have been set, in any order and across any number of frames.
    /// It then switches the three controls off and clears every latch.
    /// </summary>
    IEnumerator C_NormalControlWait()
    {
        inputManager.ControlDoubleTap = true;
        inputManager.ControlSwipeUp = true;
        inputManager.ControlSwipeDown = true;
        do
        {
            yield return new WaitForEndOfFrame();
        } while (!doubleTapped || !swipeDown || !swipeUp);
        inputManager.ControlDoubleTap = false;
        inputManager.ControlSwipeUp = false;
        inputManager.ControlSwipeDown = false;
        doubleTapped = false;
        swipeDown = false;
        swipeUp = false;
        yield break;
    }

    /// <summary>
    /// Because do-while runs at least once, this waits at least one frame. If SkinSwap is already
    /// true from an earlier completion, the prompt hides after that single frame.
    /// </summary>
    IEnumerator C_SwapSkinPrompt()
    {
        SwipeSkinPrompt.SetActive(true);
        do
        {
            yield return new WaitForEndOfFrame();
        } while (!SkinSwap);
        SwipeSkinPrompt.SetActive(false);
    }

    // Coroutine to handle Hint Prompts
    public void ShowHintPrompt()
    {
        // The guard stops a second hint loop from starting while a hint animation or another
        // hint loop is still running.
        if (!HintInProgress && c_ShowHintPrompt == null)
        {
            // The handle is kept so that HideHintPrompt can stop this instance and so that the
            // null check above blocks a second loop.
            c_ShowHintPrompt = C_ShowHintPrompt();
            StartCoroutine(c_ShowHintPrompt);
        }
    }
    /// <summary>
    /// At the end of each pass HintInProgress is reset and one frame is skipped. As a result the
    /// edge tutorial repeats its animation until HideHintPrompt stops it, and the group tutorial
    /// repeats until GameManager reports that a group exists.
    /// </summary>
    IEnumerator C_ShowHintPrompt()
    {
        while (true)
        {
            // Grouping Tutorial: Always show group prompt till groups exist
            if (gameManager.GameType == GameManager.GameTypes.GroupTutorial)
            {
                // If C_GroupPrompt finds no group, nothing is shown and the loop rescans on the
                // next frame.
                if (!gameManager.GroupExist)
                {
                    yield return StartCoroutine(C_GroupPrompt());
                }
                else
                {
                    break;
                }
            }
            // Edge Tutorial: Always show edge prompt
            else if (gameManager.GameType == GameManager.GameTypes.EdgeTutorial)
            {
                yield return StartCoroutine(C_EdgePrompt());
            }
            // Tall Numbers: Show group/edge prompts as needed
            else if (gameManager.GameType == GameManager.GameTypes.Normal)
            {
                // The group prompt needs both no existing group and a countdown of at least 3. The
                // edge prompt also needs HintInProgress to still be false, meaning the group
                // prompt did not display anything in this pass.
                if (!gameManager.GroupExist && mainMenuManager.GroupHintCountdown >= 3)
                {
                    yield return StartCoroutine(C_GroupPrompt());
                }
                if (!HintInProgress && mainMenuManager.EdgeHintCountdown >= 3)
                {
                    yield return StartCoroutine(C_EdgePrompt());
                }
                // If neither prompt was displayed the loop ends. If one was displayed it runs
                // again, because HintInProgress remains true until the reset at the end of the
                // pass.
                if (!HintInProgress)
                {
                    break;
                }
            }
            // Other modes: Do Nothing
            else
            {
                break;
            }
            HintInProgress = false;
            yield return null;
        }
        // Clearing the handle lets a later ShowHintPrompt call start a new loop.
        c_ShowHintPrompt = null;
        yield break;
    }

    /// <summary>
    /// Hides the gesture prompts and stops the hint loop. When an animation was interrupted, it
    /// also tears down the state that animation would have cleaned up itself.
    /// </summary>
    public void HideHintPrompt()
    {
        DoubleTapPrompt.SetActive(false);
        SwipeUpPrompt.SetActive(false);
        SwipeDownPrompt.SetActive(false);
        if (c_ShowHintPrompt != null)
        {
            StopCoroutine(c_ShowHintPrompt);
        }
        if (groupPrompt != null)
        {
            groupPrompt.SetActive(false);
            // Finger goes back to the same resting anchored position that the display coroutines
            // return it to.
            Finger.anchoredPosition = new Vector2(141f, 0f);
            groupPrompt = null;
        }
        if (edgePrompt != null)
        {
            edgePrompt.SetActive(false);
            Finger.anchoredPosition = new Vector2(141f, 0f);
            edgePrompt = null;
        }
        // A stopped display coroutine never reaches its own cleanup, so this block undoes its
        // effects: it stops the handles, returns Finger to rest, shrinks ConfirmationHolder to
        // zero and destroys the leftover clones.
        if (HintInProgress)
        {
            StopCoroutine(c_ShowHintPrompt);
            if (c_GroupHintPrompt != null)
            {
                StopCoroutine(c_GroupHintPrompt);
            }
            if (c_EdgeHintPrompt != null)
            {
                StopCoroutine(c_EdgeHintPrompt);
            }
            Finger.anchoredPosition = new Vector2(141f, 0f);
            ConfirmationHolder.transform.localScale = new Vector2(0f, 0f);
            // GetComponentsInChildren includes TutorialTower's own Transform as the first entry.
            // Skipping children[0] therefore destroys the clones while keeping the tower itself.
            var children = TutorialTower.GetComponentsInChildren<Transform>();
            foreach (Transform child in children)
            {
                if (child != children[0])
                {
                    Destroy(child.gameObject);
                }
            }
            HintInProgress = false;
        }
        // The handle is cleared even when no animation was running, so ShowHintPrompt can start a
        // fresh loop.
        c_ShowHintPrompt = null;
        Finger.anchoredPosition = new Vector2(141f, 0f);
    }

    /// <summary>
    /// Searches for a tile whose value equals the running sum of the tiles beside it. The first
    /// pass looks at up to five tiles after each tile, and a second pass looks at up to five tiles
    /// before it. The first time any sum matches, the whole search ends. If that match used only
    /// one neighbour, nothing is shown. Float equality is exact.
    /// </summary>
    IEnumerator C_GroupPrompt()
    {
        var tiles = gameManager.GameTiles;
        for (int i = 0; i < tiles.Count; i++)
        {
            var checkTile = tiles[i];
            List<GameObject> compareList = new List<GameObject> { };
            // At most five following tiles are collected, cut short at the end of the list. A tile
            // needs at least two neighbours to be checked, so with fewer than three tiles neither
            // pass checks anything.
            for (int a = i + 1; a <= i + 5; a++)
            {
                if (a >= tiles.Count)
                {
                    break;
                }
                compareList.Add(tiles[a]);
            }
            if (compareList.Count >= 2)
            {
                float sum = 0f;
                List<GameObject> sumList = new List<GameObject> { };
                for (int x = 0; x < compareList.Count; x++)
                {
                    sumList.Add(compareList[x]);
                    sum += compareList[x].GetComponent<GameTile>().TileValue;
                    // Example: values 5, 2, 3. For i=0 the neighbours are [2, 3]; the sum is 2 and
                    // then 5, which matches. sumList becomes [5, 2, 3] and is shown with groupTop
                    // set to true. For values 4, 4, 9, the sum matches after the first neighbour
                    // with only two tiles, so the search ends with nothing shown.
                    if (sum == checkTile.GetComponent<GameTile>().TileValue)
                    {
                        sumList.Insert(0, checkTile);
                        if (sumList.Count > 2)
                        {
                            c_GroupHintPrompt = C_DisplayGroupPrompt(sumList, sum, true);
                            yield return StartCoroutine(c_GroupHintPrompt);
                        }
                        yield break;
                    }
                }
            }
        }
        // The mirror pass collects tiles below tile i, nearest first. The checked tile is appended
        // last, so it ends up on top of the clone stack and groupTop is false.
        for (int i = tiles.Count - 1; i >= 0; i--)
        {
            var checkTile = tiles[i];
            List<GameObject> compareList = new List<GameObject> { };
            for (int b = i - 1; b >= i - 5; b--)
            {
                if (b < 0)
                {
                    break;
                }
                compareList.Add(tiles[b]);
            }
            if (compareList.Count >= 2)
            {
                float sum = 0f;
                List<GameObject> sumList = new List<GameObject> { };
                for (int x = 0; x < compareList.Count; x++)
                {
                    sumList.Add(compareList[x]);
                    sum += compareList[x].GetComponent<GameTile>().TileValue;
                    if (sum == checkTile.GetComponent<GameTile>().TileValue)
                    {
                        sumList.Add(checkTile);
                        if (sumList.Count > 2)
                        {
                            c_GroupHintPrompt = C_DisplayGroupPrompt(sumList, sum, false);
                            yield return StartCoroutine(c_GroupHintPrompt);
                        }
                        yield break;
                    }
                }
            }
        }
        yield break;
    }
    /// <summary>
    /// Clones each group tile under TutorialTower on the Hint layer so that HintCamera renders
    /// them. The clones are stacked in list order from the bottom up at half scale, with
    /// stackingHeight accumulating each clone's TileHeight times 0.5. The finger then drags across
    /// the summed clones, and the tiles are confirmed, grouped and merged into the checked tile
    /// before the clones are destroyed.
    /// </summary>
    IEnumerator C_DisplayGroupPrompt(List<GameObject> groupTiles, float sum, bool groupTop)
    {
        HintInProgress = true;
        List<GameObject> tutorialTiles = new List<GameObject> { };
        float stackingHeight = 0f;
        float scale = .5f;
        for (int i = 0; i < groupTiles.Count; i++)
        {
            // IndexOf returns -1 for a tile that is not in GameTiles, and indexing with -1 would
            // throw.
            var tileIndex = gameManager.GameTiles.IndexOf(groupTiles[i]);
            var tileObject = gameManager.GameTiles[tileIndex];
            var newTile = Instantiate(tileObject, new Vector3(100f, 100f, 100f), tileObject.transform.localRotation, TutorialTower.transform);
            tutorialTiles.Add(newTile);
            newTile.transform.localEulerAngles = Vector3.zero;
            newTile.tag = "TutorialTile";
            UpdateLayerRecursively(newTile, LayerMask.NameToLayer("Hint"));
            var newTileComponent = newTile.GetComponent<GameTile>();
            newTileComponent.SetTileValue(newTileComponent.TileValue);
            newTileComponent.OverrideValueToCenter();
            tileObject.GetComponent<GameTile>().Blink();
            // Tweens with zero duration place and scale the clone right away instead of animating
            // it from its spawn point.
            LeanTween.moveLocal(newTile, new Vector3(groupTiles[i].transform.localPosition.x * scale, stackingHeight, 0f), 0).setEase(LeanTweenType.easeOutQuad);
            LeanTween.scale(newTile, new Vector3(scale, scale, scale), 0);
            stackingHeight += newTileComponent.TileHeight * scale;
        }
        yield return new WaitForSeconds(1f);
        // With groupTop the checked tile is clone 0 at the bottom, so the drag runs from the top
        // clone down to clone 1. Otherwise the checked tile is on top, so the drag runs from the
        // second-highest clone down to clone 0. With three clones that means 2 to 1, or 1 to 0.
        GameObject targetStartTile = groupTop ? tutorialTiles[tutorialTiles.Count - 1] : tutorialTiles[tutorialTiles.Count - 2];
        // The clone's position is projected to the screen through HintCamera and back into the
        // world through ScreenCamera, so that Finger lands over the clone as it appears on screen.
        Vector3 targetStartPosition = HintCamera.WorldToScreenPoint(targetStartTile.transform.position);
        LeanTween.move(Finger.gameObject, ScreenCamera.ScreenToWorldPoint(targetStartPosition), .3f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(0.8f);
        int targetStartIndex = groupTop ? tutorialTiles.Count - 1 : tutorialTiles.Count - 2;
        int targetEndIndex = groupTop ? 1 : 0;
        for (int i = targetStartIndex; i >= targetEndIndex; i--)
        {
            Vector3 tilePosition = HintCamera.WorldToScreenPoint(tutorialTiles[i].transform.position);
            LeanTween.move(Finger.gameObject, ScreenCamera.ScreenToWorldPoint(tilePosition), .25f);
            yield return new WaitForSeconds(0.25f);
            tutorialTiles[i].GetComponent<GameTile>().Selected(true, true);
        }
        yield return new WaitForSeconds(0.3f);
        // The confirmation appears at the last clone selected, slides 0.8 to the left, settles
        // back to 0.6 to the left, and scales up from zero.
        Vector3 targetTilePosition = HintCamera.WorldToScreenPoint(tutorialTiles[targetEndIndex].transform.position);
        ConfirmationHolder.transform.position = ScreenCamera.ScreenToWorldPoint(targetTilePosition);
        ConfirmationHolder.transform.localScale = new Vector2(0f, 0f);
        ConfirmationHolder.gameObject.SetActive(true);
        LeanTween.moveX(ConfirmationHolder.gameObject, ConfirmationHolder.transform.position.x-0.8f, 0.25f);
        LeanTween.moveX(ConfirmationHolder.gameObject, ConfirmationHolder.transform.position.x-0.6f, 0.1f).setDelay(0.25f);
        LeanTween.scale(ConfirmationHolder, new Vector2(1f, 1f), 0.1f);
        yield return new WaitForSeconds(0.5f);
        LeanTween.moveX(Finger, ConfirmationHolder.anchoredPosition.x, .15f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(0.8f);
        ConfirmationHolder.gameObject.SetActive(false);
        Finger.anchoredPosition = new Vector2(141f, 0f);
        for (int i = targetStartIndex; i >= targetEndIndex; i--)
        {
            tutorialTiles[i].GetComponent<GameTile>().Grouped();
        }
        yield return new WaitForSeconds(.75f);
        if (groupTop)
        {
            // The checked tile's value equals the sum of the others, so doubling it shows the
            // merged total. It is nudged to -0.001 in z so it draws in front of the clones that
            // slide into it.
            var mergeGameTile = tutorialTiles[0].GetComponent<GameTile>();
            mergeGameTile.ValueText.text = (mergeGameTile.TileValue * 2).ToString();
            var mergePosition = tutorialTiles[0].transform.localPosition;
            tutorialTiles[0].transform.localPosition = new Vector3(mergePosition.x - .001f, mergePosition.y + .0015f, -.001f);
            for (int i = 1; i < tutorialTiles.Count; i++)
            {
                // Clone i slides down over 0.2*i seconds and vanishes after a 0.2*i delay, so
                // higher clones arrive and disappear later.
                LeanTween.moveLocalY(tutorialTiles[i], tutorialTiles[0].transform.localPosition.y, .2f * i);
                LeanTween.scale(tutorialTiles[i], Vector3.zero, .2f).setDelay(.2f * i);
            }
            yield return new WaitForSeconds(2f);
            for (int i = 0; i < tutorialTiles.Count; i++)
            {
                Destroy(tutorialTiles[i]);
            }
        }
        else
        {
            // The checked tile is the top clone here. It drops to y 0 while the clones below it
            // vanish one by one, starting from the one just under it.
            var mergeGameTile = tutorialTiles[tutorialTiles.Count - 1].GetComponent<GameTile>();
            mergeGameTile.ValueText.text = (mergeGameTile.TileValue * 2).ToString();
            var mergePosition = tutorialTiles[tutorialTiles.Count - 1].transform.localPosition;
            mergeGameTile.gameObject.transform.localPosition = new Vector3(mergePosition.x, mergePosition.y, -.001f);
            LeanTween.moveLocalY(mergeGameTile.gameObject, 0, .2f);
            // Example with three clones: timer is 0.1, so clone 1 disappears at 0.1s and clone 0
            // at 0.2s. C_GroupPrompt only calls this with more than two tiles, so the divisor is
            // at least 2.
            var timer = .2f / (tutorialTiles.Count - 1);
            var reverseCounter = 1;
            for (int i = tutorialTiles.Count - 2; i >= 0; i--)
            {
                LeanTween.scale(tutorialTiles[i], Vector3.zero, 0f).setDelay(timer * reverseCounter);
                reverseCounter++;
            }
            yield return new WaitForSeconds(2f);
            for (int i = 0; i < tutorialTiles.Count; i++)
            {
                Destroy(tutorialTiles[i]);
            }
        }
        yield break;
    }

    /// <summary>
    /// Waits one frame, then scans adjacent tile pairs for equal, positive TileEdgeValue where both
    /// tiles have TileCount 1. Only the first such pair is animated. If no pair is found, the
    /// coroutine ends without touching HintInProgress. With an empty tile list the loop does not
    /// run at all.
    /// </summary>
    IEnumerator C_EdgePrompt()
    {
        yield return null;
        var tiles = gameManager.GameTiles;
        List<GameObject> edgeTiles = new List<GameObject> { };
        for (int i = 0; i < tiles.Count - 1; i++)
        {
            var checkTile = tiles[i].GetComponent<GameTile>();
            var compareTile = tiles[i + 1].GetComponent<GameTile>();
            if (checkTile.TileEdgeValue == compareTile.TileEdgeValue && checkTile.TileEdgeValue > 0f && checkTile.TileCount == 1f && compareTile.TileCount == 1f)
            {
                edgeTiles.Add(checkTile.gameObject);
                edgeTiles.Add(compareTile.gameObject);
                c_EdgeHintPrompt = C_DisplayEdgePrompt(edgeTiles);
                yield return StartCoroutine(c_EdgeHintPrompt);
                yield break;
            }
        }
    }
    /// <summary>
    /// Uses only the first two entries, cloned and stacked the same way as in the group prompt but
    /// positioned directly. TutorialTower is turned to the edge perspective so the clones show
    /// their edge values. The upper clone then merges into the lower one, which displays double the
    /// edge value, and the tower turns back to the iso perspective.
    /// </summary>
    IEnumerator C_DisplayEdgePrompt(List<GameObject> tiles)
    {
        HintInProgress = true;
        List<GameObject> edgeTiles = new List<GameObject> { };
        float stackingHeight = 0f;
        float scale = .5f;
        for (int i = 0; i < 2; i++)
        {
            var newTile = Instantiate(tiles[i], new Vector3(100f, 100f, 100f), tiles[i].transform.localRotation, TutorialTower.transform);
            edgeTiles.Add(newTile);
            newTile.transform.localEulerAngles = Vector3.zero;
            newTile.tag = "TutorialTile";
            UpdateLayerRecursively(newTile, LayerMask.NameToLayer("Hint"));
            var newTileComponent = newTile.GetComponent<GameTile>();
            newTileComponent.SetTileValue(newTileComponent.TileValue);
            newTileComponent.OverrideValueToCenter();
            tiles[i].GetComponent<GameTile>().Blink();
            newTile.transform.localPosition = new Vector3(tiles[i].transform.localPosition.x * scale, stackingHeight, 0f);
            newTile.transform.localScale = new Vector3(scale, scale, scale);
            stackingHeight += newTileComponent.TileHeight * scale;
        }

        yield return new WaitForSeconds(1f);
        var edgeTile1CenterPoint = HintCamera.WorldToScreenPoint(edgeTiles[0].transform.position);
        var edgeTile2CenterPoint = HintCamera.WorldToScreenPoint(edgeTiles[1].transform.position);

        Vector3 tile1Position = ScreenCamera.ScreenToWorldPoint(edgeTile1CenterPoint);
        Vector3 tile2Position = ScreenCamera.ScreenToWorldPoint(edgeTile2CenterPoint);
        // The finger starts 0.5 to the left of and 0.25 above the upper clone, moves 1.2 to the
        // right, and ends 0.75 lower.
        Vector3 fingerStartPosition = new Vector3(tile2Position.x - 0.5f, tile2Position.y + 0.25f, tile2Position.z);
        Vector3 fingerMidPosition = new Vector3(fingerStartPosition.x + 1.2f, fingerStartPosition.y, fingerStartPosition.z);
        Vector3 fingerEndPosition = new Vector3(fingerMidPosition.x, fingerMidPosition.y - 0.75f, fingerMidPosition.z);
        LeanTween.move(Finger.gameObject, fingerStartPosition, 0.3f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(.8f);
        LeanTween.move(Finger.gameObject, fingerMidPosition, 0.3f).setEase(LeanTweenType.easeOutQuad);
        LeanTween.rotateY(TutorialTower, inputManager.edgePerspective.y, 0.3f);
        yield return new WaitForSeconds(0.3f);
        GameTile edgeGameTile1 = edgeTiles[0].GetComponent<GameTile>();
        GameTile edgeGameTile2 = edgeTiles[1].GetComponent<GameTile>();
        edgeGameTile1.ValueText.text = edgeGameTile1.TileEdgeValue.ToString();
        edgeGameTile2.ValueText.text = edgeGameTile2.TileEdgeValue.ToString();
        yield return new WaitForSeconds(0.5f);
        // The confirmation starts at the finger's position and drops to the finger's end height,
        // dipping 0.15 below it on the way.
        ConfirmationHolder.transform.position = Finger.transform.position;
        ConfirmationHolder.transform.localScale = new Vector2(0f, 0f);
        ConfirmationHolder.gameObject.SetActive(true);
        LeanTween.moveY(ConfirmationHolder.gameObject, fingerEndPosition.y - 0.15f, 0.25f);
        LeanTween.moveY(ConfirmationHolder.gameObject, fingerEndPosition.y, 0.1f).setDelay(0.25f);
        LeanTween.scale(ConfirmationHolder, new Vector2(1f, 1f), 0.1f);
        yield return new WaitForSeconds(0.5f);
        LeanTween.move(Finger.gameObject, fingerEndPosition, 0.3f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(0.8f);
        ConfirmationHolder.gameObject.SetActive(false);
        Finger.anchoredPosition = new Vector2(141f, 0f);
        LeanTween.moveLocalY(edgeTiles[1], edgeTiles[0].transform.localPosition.y, .2f);
        LeanTween.scale(edgeTiles[1], Vector3.zero, .2f);
        yield return new WaitForSeconds(0.2f);
        edgeGameTile1.ValueText.text = (edgeGameTile1.TileEdgeValue * 2).ToString();
        yield return new WaitForSeconds(0.5f);
        LeanTween.rotateY(TutorialTower, inputManager.isoPerspective.y, 0.3f);
        yield return new WaitForSeconds(2f);
        for (int i = 0; i < edgeTiles.Count; i++)
        {
            Destroy(edgeTiles[i]);
        }
        yield break;
    }

    /// <summary>
    /// Depth-first walk that puts the clone and every descendant on the layer, so the whole tile
    /// renders only through the camera that draws that layer.
    /// </summary>
    void UpdateLayerRecursively(GameObject tile, int layer)
    {
        tile.layer = layer;
        if (tile.transform.childCount > 0)
        {
            foreach (Transform child in tile.transform)
            {
                UpdateLayerRecursively(child.gameObject, layer);
            }
        }
    }

    /// <summary>
    /// Sets the latch that C_DoubleTapPrompt polls. Repeated calls before the latch is consumed
    /// count as a single gesture.
    /// </summary>
    public void DoubleTapped()
    {
        if (!doubleTapped)
        {
            doubleTapped = true;
        }
    }

    /// <summary>
    /// Sets the latch that C_SwipeDownPrompt polls; extra calls before it is consumed have no
    /// further effect.
    /// </summary>
    public void SwipedDown()
    {
        if (!swipeDown)
        {
            swipeDown = true;
        }
    }

    /// <summary>
    /// Sets the latch that C_SwipeUpPrompt polls; extra calls before it is consumed have no further
    /// effect.
    /// </summary>
    public void SwipedUp()
    {
        if (!swipeUp)
        {
            swipeUp = true;
        }
    }

    /// <summary>
    /// Ends the wait in C_SwapSkinPrompt the next time it checks the flag.
    /// </summary>
    public void SkinSwapComplete()
    {
        SkinSwap = true;
    }
}
