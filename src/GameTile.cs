/*
 * Manages one tile's number and its look: it stores the value, swaps skin child objects by level,
 * fades between normal, selected and grouped looks with LeanTween, slides a mask over the value
 * text, and plays a landing sound on moderate-speed collisions. Value changes mostly pass through
 * SetTileValue, which rewrites the text, shifts the mask by digit count and starts a skin change
 * chosen by the skin manager. Grouping makes one tile the parent carrying the group's totals and
 * reparents the others under it as children. Skin children are found by tags built from a level,
 * and the level shown now is tracked in activeLevel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameTile : MonoBehaviour
{
    public SkinManager skinManager;
    public AudioManager audioManager;

    public Shapes Shape;
    public float TileValue;
    public float TileHeight;
    public float TileCount;
    /// <summary>
    /// Kept as the floor of the value over ten, e.g. 35 gives 3; MergedEdge builds a new value from
    /// it.
    /// </summary>
    public float TileEdgeValue;

    [Space(10)]
    public Text ValueText;
    public Image Mask;
    public GameObject Group;
    public GameObject Highlight;

    [HideInInspector]
    public Vector2 maskStartPosition;
    /// <summary>
    /// The x origin MoveMask slides from; SetValuePosition sets it for the tile's own mask and
    /// SetGroupIndicator switches it to the group indicator's mask.
    /// </summary>
    private Vector2 maskCurrentPosition;
    /// <summary>
    /// Last percentage given to MoveMask; ResetMask eases back to zero from this value.
    /// </summary>
    private float maskCurrentPercentage;

    public RectTransform groupIndicatorValue;
    public RectTransform groupIndicatorMask;

    /// <summary>
    /// True while a blink coroutine runs; Blink and BlinkGroup do nothing while it is set, but
    /// BlinkGroupExist starts a blink regardless.
    /// </summary>
    public bool blinking;
    /// <summary>
    /// Held so a later Selected or Grouped call can stop an unfinished selection animation before
    /// starting its own.
    /// </summary>
    private IEnumerator c_Selected;
    private IEnumerator c_BlinkGroup;
    private float soundCooldown;
    /// <summary>
    /// Kept so C_Grouped can cancel the group overlay's fade when the tile actually joins a group.
    /// </summary>
    private int blinkGroupTweenId;
    private Rigidbody rb;
    /// <summary>
    /// Level whose skin child is currently shown; it starts at 1 and only C_LevelUpSkin changes it.
    /// </summary>
    public int activeLevel = 1;

    private void Awake()
    {
        maskStartPosition = Mask.rectTransform.anchoredPosition;
        maskCurrentPosition = maskStartPosition;
        ValueText.text = string.Empty;
    }

    private void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    #region ~~ Audio ~~

    /// <summary>
    /// Gate for the landing sound: cleared when the sound plays and set again by C_CooldownHit
    /// after 0.25 seconds.
    /// </summary>
    private bool canHit = true;
    private void OnCollisionEnter(Collision collision)
    {
        // The sound plays only when speed is strictly between 3 and 4, e.g. 3.5 plays while 2.5 or
        // 5 stays silent.
        if (rb.velocity.magnitude > 3)
        {
            if (rb.velocity.magnitude < 4 && canHit)
            {
                canHit = false;
                audioManager.PlayTileLanded();
                StartCoroutine(C_CooldownHit());
            }
        }
    }

    IEnumerator C_CooldownHit()
    {
        yield return new WaitForSeconds(0.25f);
        canHit = true;
    }
    
    #endregion

    #region ~~ Setting Value ~~ (Normal, Merge) ~~

    public void PrepareTileAlpha()
    {

    }

    public void SetTileValue(float newValue)
    {
        TileValue = newValue;
        // e.g. a value of 64 gives an edge value of 6.
        TileEdgeValue = Mathf.Floor(newValue / 10);
        ValueText.text = TileValue.ToString();
        // The text length sets how far the mask shifts, so "128" counts as three digits.
        SetValuePosition(ValueText.text.Length);

        // Starts the skin change; the skin manager decides which level fits the new value.
        LevelUpSkin();
    }

    public void Merged(float timeDelay = 0f)
    {
        StartCoroutine(C_Merged(timeDelay));
    }

    private IEnumerator C_Merged(float timeDelay)
    {
        yield return new WaitForSeconds(timeDelay);
        // Doubles after the delay, e.g. 8 becomes 16, with text, mask and skin following through
        // SetTileValue.
        SetTileValue(TileValue * 2);
    }

    public void Unmerged(float timeDelay = 0f)
    {
        StartCoroutine(C_Unmerged(timeDelay));
    }

    private IEnumerator C_Unmerged(float timeDelay)
    {
        yield return new WaitForSeconds(timeDelay);
        // Halves after the delay, e.g. 16 becomes 8.
        SetTileValue(TileValue / 2);
    }

    /// <summary>
    /// Performs the same value, text and mask update as SetTileValue but starts no skin change, and
    /// recolours the text with the current skin's main UI colour.
    /// </summary>
    public void UnmergedGroup(float tileValue)
    {
        TileValue = tileValue;
        TileEdgeValue = Mathf.Floor(tileValue / 10);
        ValueText.text = TileValue.ToString();
        SetValuePosition(ValueText.text.Length);
        ValueText.color = skinManager.CurrentSkinData.UIMainColor;
    }

    public void MergedEdge(float timeDelay = 0f)
    {
        StartCoroutine(C_MergedEdge(timeDelay));
    }

    private IEnumerator C_MergedEdge(float timeDelay)
    {
        yield return new WaitForSeconds(timeDelay);
        // The edge value is read when the delay ends, so 35 gives 3 and then a new value of 6.
        SetTileValue(TileEdgeValue*2);
    }

    #endregion

    #region ~~ Blinking ~~ (Tutorial) ~~

    public void Blink()
    {
        if (!blinking)
        {
            StartCoroutine(C_Blink());
        }
    }

    public void BlinkGroupExist()
    {
        StartCoroutine(C_Blink());
    }

    private IEnumerator C_Blink()
    {
        blinking = true;
        Highlight.SetActive(true);
        // A zero-duration tween sets alpha to 1 at once, then a one-second fade to 0 follows; the
        // one-second wait matches it before the highlight is hidden.
        LeanTween.alpha(Highlight, 1f, 0f);
        LeanTween.alpha(Highlight, 0f, 1f);
        yield return new WaitForSeconds(1f);
        Highlight.SetActive(false);
        blinking = false;
    }

    public void BlinkGroup()
    {
        if (!blinking)
        {
            c_BlinkGroup = C_BlinkGroup();
            StartCoroutine(c_BlinkGroup);
        }
    }

    private IEnumerator C_BlinkGroup()
    {
        blinking = true;
        Group.SetActive(true);
        LeanTween.alpha(Group, 1f, 0f);
        // The fade's id is stored so Grouped can cancel it.
        blinkGroupTweenId = LeanTween.alpha(Group, 0f, 1f).id;
        yield return new WaitForSeconds(1f);
        Group.SetActive(false);
        blinking = false;
    }

    #endregion

    #region ~~ Removal ~~ (Normal, Group) ~~

    /// <summary>
    /// Shrinks the tile to zero scale over the given time and destroys it at the same moment; the
    /// inner call is Unity's Object.Destroy overload, not this method.
    /// </summary>
    public void Destroy(float time)
    {
        LeanTween.scale(gameObject, Vector3.zero, time);
        Destroy(gameObject, time);
    }

    #endregion

    #region ~~ Skin ~~

    /// <summary>
    /// Searches direct children for the tag "Level" plus the level, e.g. "Level3"; with no match it
    /// falls back to the child of the active level.
    /// </summary>
    public GameObject GetSkinTile(int level)
    {
        foreach (Transform child in transform)
        {
            if (child.gameObject.tag == "Level" + level)
            {
                return child.gameObject;
            }
        }
        return GetSkinTile(activeLevel);
    }

    /// <summary>
    /// Looks for a tag such as "Level2Selection" and falls back to level 1 when none matches.
    /// </summary>
    public GameObject GetSelectionTile(int level)
    {
        foreach (Transform child in transform)
        {
            if (child.gameObject.tag == "Level" + level + "Selection")
            {
                return child.gameObject;
            }
        }
        return GetSelectionTile(1);
    }

    /// <summary>
    /// Looks for a tag such as "Level2Group" and falls back to level 1 when none matches.
    /// </summary>
    public GameObject GetGroupTile(int level)
    {
        foreach (Transform child in transform)
        {
            if (child.gameObject.tag == "Level" + level + "Group")
            {
                return child.gameObject;
            }
        }
        return GetGroupTile(1);
    }

    public void LevelUpSkin()
    {
        StartCoroutine(C_LevelUpSkin());
    }

    IEnumerator C_LevelUpSkin()
    {
        int targetLevel = skinManager.GetSkinLevel(this);
        GameObject oldShape = GetSkinTile(activeLevel);
        GameObject newShape = GetSkinTile(targetLevel);
        // Activated even when the level is unchanged, since then the old and new skins are the
        // same object.
        newShape.SetActive(true);

        if(oldShape != newShape)
        {
            // The new skin snaps to transparent and fades in over 0.6 s while the old one fades
            // out over 1 s; activeLevel changes before the wait, so calls during the fade already
            // use the new skin.
            LeanTween.alpha(newShape, 0f, 0f);
            LeanTween.alpha(newShape, 1f, 0.6f);
            LeanTween.alpha(oldShape, 0f, 1f);
            activeLevel = targetLevel;

            yield return new WaitForSeconds(1f);

            oldShape.SetActive(false);
        }        
    }

    #endregion

    #region ~~ User Interaction ~~ (Selection, Marked, Parent) ~~

    public void Selected(bool selected, bool tutorial = false)
    {
        // Stops the previous selection coroutine so two of them never toggle the same skin
        // children against each other.
        if(c_Selected != null)
        {
            StopCoroutine(c_Selected);
        }
        c_Selected = C_Selected(selected, tutorial);
        StartCoroutine(c_Selected);
    }

    IEnumerator C_Selected(bool selected, bool tutorial)
    {
        GameObject activeTile = GetSkinTile(activeLevel);
        GameObject selectionTile = GetSelectionTile(activeLevel);
        float zPosition = 0f;

        if (selected)
        {
            zPosition = 0.25f;   
        }

        // In tutorial mode the tile is not lifted; only the skins swap.
        if (!tutorial)
        {
            LeanTween.moveLocalZ(gameObject, zPosition, 0.1f).setEase(LeanTweenType.easeInQuad);
            // The collider centre moves opposite to the lift, so at unit scale the collider stays
            // where the tile was.
            GetComponent<BoxCollider>().center = new Vector3(0f, 0f, -zPosition);
        }

        if (selected)
        {
            // The value text is hidden while selected and rewritten from TileValue on deselect.
            ValueText.text = string.Empty;

            // The swap is instant through zero-duration alphas; the 0.1 s wait before deactivating
            // matches the lift tween.
            LeanTween.alpha(activeTile, 0f, 0f);
            selectionTile.SetActive(true);
            LeanTween.alpha(selectionTile, 1f, 0f);

            yield return new WaitForSeconds(0.1f);

            activeTile.SetActive(false);
        }
        else
        {
            ValueText.text = TileValue.ToString();

            LeanTween.alpha(selectionTile, 0f, 0f);
            activeTile.SetActive(true);
            LeanTween.alpha(activeTile, 1f, 0f);

            yield return new WaitForSeconds(0.1f);

            selectionTile.SetActive(false);
        }
    }

    public void Grouped()
    {
        if (c_Selected != null)
        {
            StopCoroutine(c_Selected);
        }

        // A stopped blink coroutine never reaches its own cleanup, so the overlay is hidden and
        // blinking cleared here.
        if (c_BlinkGroup != null)
        {
            StopCoroutine(c_BlinkGroup);
            Group.SetActive(false);
            blinking = false;
        }
        
        StartCoroutine(C_Grouped());
    }

    IEnumerator C_Grouped()
    {
        LeanTween.cancel(blinkGroupTweenId);

        GameObject activeTile = GetSkinTile(activeLevel);
        GameObject selectionTile = GetSelectionTile(activeLevel);
        GameObject groupTile = GetGroupTile(activeLevel);

        // The normal skin hides at once while the selection skin fades out and the group skin
        // fades in; the selection skin is disabled once its 0.25 s fade ends.
        activeTile.SetActive(false);
        LeanTween.alpha(selectionTile, 0f, 0.25f);
        groupTile.SetActive(true);
        LeanTween.alpha(groupTile, 1f, 0.2f);
        ValueText.text = string.Empty;

        yield return new WaitForSeconds(0.25f);

        selectionTile.SetActive(false);
    }


    /// <summary>
    /// The parent tile carries the group's totals; with no arguments it gets height 0, value 0 and
    /// count 1, and the edge value follows, e.g. 96 gives 9.
    /// </summary>
    public void SetParentGroup(float groupHeight = 0f, float groupValue = 0f, float groupCount = 1f)
    {
        Grouped();
        ValueText.text = string.Empty;
        TileHeight = groupHeight;
        TileValue = groupValue;
        TileCount = groupCount;
        TileEdgeValue = Mathf.Floor(TileValue / 10);
        // Returns the tile to z 0 and recentres the collider, undoing any selection lift.
        LeanTween.moveLocalZ(gameObject, 0f, 0.25f).setEase(LeanTweenType.easeInQuad);
        GetComponent<BoxCollider>().center = new Vector3(0f, 0f, 0f);
    }

    public void SetChildGroup(GameObject parentTile)
    {
        Grouped();
        // Tagged "GroupTile" while grouped; UngroupChild sets it back to "GameTile" but does not
        // undo the reparenting.
        gameObject.tag = "GroupTile";
        ValueText.text = string.Empty;
        transform.SetParent(parentTile.transform);
        GetComponent<BoxCollider>().center = new Vector3(0f, 0f, 0f);
    }

    public void SetGroupIndicator(RectTransform valueText, RectTransform mask)
    {
        groupIndicatorValue = valueText;
        groupIndicatorMask = mask;
        // From here MoveMask measures from the indicator mask, which it moves whenever TileCount
        // is not 1.
        maskCurrentPosition = groupIndicatorMask.anchoredPosition;
    }

    #endregion

    #region ~~ Group Interaction ~~ (Child) ~~

    /// <summary>
    /// Shows the normal skin again instantly and restores the value text from TileValue.
    /// </summary>
    public void UngroupChild()
    {
        GameObject activeTile = GetSkinTile(activeLevel);
        GameObject groupTile = GetGroupTile(activeLevel);

        LeanTween.alpha(activeTile, 1f, 0f);
        LeanTween.alpha(groupTile, 0f, 0f);
        activeTile.SetActive(true);
        groupTile.SetActive(false);

        ValueText.text = TileValue.ToString();
        gameObject.tag = "GameTile";
    }
    
    #endregion

    #region ~~ Group Interaction ~~ (Parent) ~~

    public void UngroupParent(float subValue, float subHeight)
    {
        GameObject activeTile = GetSkinTile(activeLevel);
        GameObject groupTile = GetGroupTile(activeLevel);

        LeanTween.alpha(activeTile, 1f, 0f);
        LeanTween.alpha(groupTile, 0f, 0f);
        activeTile.SetActive(true);
        groupTile.SetActive(false);

        // Removes a departing member's share, e.g. value 24 minus 8 gives 16 through SetTileValue,
        // which may change the skin; the count resets to 1.
        TileHeight -= subHeight;
        SetTileValue(TileValue - subValue);
        TileCount = 1f;
    }

    #endregion

    #region ~~ Mask ~~ (Digit Setting, Mask Animation ~~

    public void SetValuePosition(int digits)
    {
        float digitStep = skinManager.CurrentSkinData.DigitStepPosition;
        // e.g. a start x of 0, a step of 10 and three digits place the mask at x = 20; the text is
        // then set back to x 0 inside the mask.
        maskCurrentPosition = new Vector2(maskStartPosition.x + digitStep * (digits - 1), Mask.rectTransform.anchoredPosition.y);
        Mask.rectTransform.anchoredPosition = maskCurrentPosition;
        ValueText.rectTransform.anchoredPosition = new Vector2(0f, ValueText.rectTransform.anchoredPosition.y);
    }

    public void MoveMask(float percentage)
    {
        float init = maskCurrentPosition.x;
        float dest = 0f;
        float end = 0f;

        if (TileCount == 1)
        {
            dest = maskCurrentPosition.x - skinManager.CurrentSkinData.MaskHideDistance;
            // Linear slide from the origin toward the hidden position: with a hide distance of 50
            // and a percentage of 0.4, the mask moves 20 units left.
            end = init - (init - dest) * percentage;
            maskCurrentPercentage = percentage;

            // The text is moved to the mask's parent before the mask moves and put back after, so
            // it stays in place in the world while only the mask slides over it.
            ValueText.transform.SetParent(Mask.transform.parent);
            Mask.rectTransform.anchoredPosition = new Vector2(end, maskCurrentPosition.y);
            ValueText.transform.SetParent(Mask.transform);
        }
        else
        {
            // Grouped tiles slide the group indicator's mask, using the group hide distance
            // instead.
            dest = maskCurrentPosition.x - skinManager.CurrentSkinData.GroupValueMaskHideDistance;
            end = init - (init - dest) * percentage;
            maskCurrentPercentage = percentage;

            groupIndicatorValue.transform.SetParent(groupIndicatorMask.transform.parent);
            groupIndicatorMask.anchoredPosition = new Vector2(end, maskCurrentPosition.y);
            groupIndicatorValue.transform.SetParent(groupIndicatorMask.transform);
        }
    }

    public void ResetMask(float time)
    {
        StartCoroutine(C_ResetMask(time));
    }

    IEnumerator C_ResetMask(float time)
    {
        float elapsedTime = 0f;
        float percentage = maskCurrentPercentage;

        while(elapsedTime < time)
        {
            // The lerp starts from the already reduced percentage each frame, so the mask returns
            // faster than linearly; the final MoveMask(0) makes sure it fully resets.
            percentage = Mathf.Lerp(percentage, 0f, elapsedTime / time);
            MoveMask(percentage);
            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        MoveMask(0f);
    }

    public void OverrideValueToCenter()
    {
        // Takes the text out of the mask so later mask moves no longer carry it, then centres it.
        ValueText.transform.SetParent(Mask.transform.parent);
        ValueText.transform.localPosition = Vector3.zero;
        ValueText.alignment = TextAnchor.MiddleCenter;
    }



    #endregion

    #region ~~ Animation ~~

    /// <summary>
    /// Each animation method fires a trigger only on the Animator of the skin child shown now.
    /// </summary>
    public void Idle()
    {
        GameObject activeTile = GetSkinTile(activeLevel);
        Animator animator = activeTile.GetComponent<Animator>();

        animator.SetTrigger("Idle");
    }

    public void Bounce()
    {
        GameObject activeTile = GetSkinTile(activeLevel);
        Animator animator = activeTile.GetComponent<Animator>();

        animator.SetTrigger("Bouncing");
    }

    public void Warning()
    {
        GameObject activeTile = GetSkinTile(activeLevel);
        Animator animator = activeTile.GetComponent<Animator>();

        animator.SetTrigger("Warning");
    }

    public void Collapse()
    {
        GameObject activeTile = GetSkinTile(activeLevel);
        Animator animator = activeTile.GetComponent<Animator>();

        animator.SetTrigger("Collapsing");
    }

    #endregion


}
