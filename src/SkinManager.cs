/*
 * Applies a chosen visual theme to the game. SetNewSkin picks one of the serialized SkinData
 * assets by enum value. It recolours the referenced UI images, texts, the vector line and the
 * particle sprites with that skin's main colour, and replaces the scene's background with the
 * skin's background prefab. The chosen data stays in CurrentSkinData, which GetShapePrefab,
 * GetMenuShapPrefab and OverrideAnimalUI read afterwards, so SetNewSkin has to run before any of
 * them. GetSkinLevel and GetShapePrefab also read the level lists of the GameManager's current
 * number set, fetched in Start from the same GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using Vectrosity;

public class SkinManager : MonoBehaviour
{
    /* Game Manager */
    private GameManager gameManager;
    
    
    /* Current Skin */
    public Skins[] SkinOrder;
    /// <summary>
    /// Set only by SetNewSkin and null until its first call, so the prefab lookups and
    /// OverrideAnimalUI rely on a skin having been applied.
    /// </summary>
    [HideInInspector] public SkinData CurrentSkinData;
    
    /// <summary>
    /// Each skin has one asset here, and SetNewSkin maps each Skins value to one of them, so adding
    /// a skin needs a field here and a branch there.
    /// </summary>
    [SerializeField] public SkinData ContrastSkinData;
    [SerializeField] public SkinData KuehSkinData;
    [SerializeField] public SkinData SepiaSkinData;
    [SerializeField] public SkinData WireframeSkinData;
    [SerializeField] public SkinData RebekaSkinData;
    [SerializeField] public SkinData AnimalSkinData;
    [SerializeField] public SkinData KarasawaSkinData;
    [SerializeField] public SkinData QuavoliaSkinData;
    [SerializeField] public SkinData ObverenSkinData;
    [SerializeField] public SkinData TelvarelSkinData;
    [SerializeField] public SkinData BlueSkySkinData;
    
    
    /* Currently Oustanding Elements */
    public Image PlayButton;    
    /// <summary>
    /// This is a Vectrosity line rather than a UI Image, but SetNewSkin recolours it the same way.
    /// </summary>
    public VectorLine PlayLine;    
    public Image GroupIndicator;
    public Image GroupAvailable;
    public Image GroupUnavailable;
    public Image MenuButton;
    public Image GroupConfirmation;
    public Image Dot;
    public Image EdgeDot;
    public Image EdgeHorizontalLine;
    public Image EdgeVerticalLine;
    public Image EdgeStartHolder;
    public Image EdgeCornerHolder;
    public Image EdgeConfirmationHolder;
    public Image GroupProgressBar;
    public Image EdgeProgressBar;
    public Image GameProgressBar;
    public Image SwapDot;
    public Image SwapLine;
    public Image SwapTopHolder;
    public Image SwapBottomHolder;
    public Image LockedCloseButton;
    public Image UndoButton;

    /// <summary>
    /// SetNewSkin indexes both lists from 0 to 6, so each needs at least seven entries.
    /// </summary>
    public List<Image> ProgressIcons;
    public List<Image> ProgressIconsUnlocked;

    public Text RemainingTilesCount;

    public Text GroupValue;
    public Text Action1;
    public Text Action2;
    public Text Action3;
    public Text Action4;
    public Text GoldCount;
    public Text UndoCount;


    
    /// <summary>
    /// SetNewSkin tints the SpriteRenderer found beside every Animator under this object.
    /// </summary>
    public GameObject ParticleLines;

    // Start is called before the first frame update
    void Start()
    {
        // GameManager is expected on this same GameObject; SetNewSkin, GetSkinLevel and
        // GetShapePrefab all read it.
        gameManager = GetComponent<GameManager>();
    }

    /// <summary>
    /// direction sets the side the new background enters from: a positive value spawns it at x -6
    /// and sends the old one to +6, while zero or a negative value does the reverse.
    /// </summary>
    public void SetNewSkin(Skins requestedSkin, int direction)
    {   
        // A Skins value with no branch here leaves CurrentSkinData unchanged, so the previous
        // skin's colours are applied again.
        if (requestedSkin == Skins.Contrast)
        {
            CurrentSkinData = ContrastSkinData;
        }
        else if (requestedSkin == Skins.Animal)
        {
            CurrentSkinData = AnimalSkinData;
        }
        else if (requestedSkin == Skins.Karasawa)
        {
            CurrentSkinData = KarasawaSkinData;
        }
        else if (requestedSkin == Skins.Quavolia)
        {
            CurrentSkinData = QuavoliaSkinData;
        }
        else if (requestedSkin == Skins.Obveren)
        {
            CurrentSkinData = ObverenSkinData;
        }
        else if (requestedSkin == Skins.Telvarel)
        {
            CurrentSkinData = TelvarelSkinData;
        }
        else if (requestedSkin == Skins.Kueh)
        {
            CurrentSkinData = KuehSkinData;
        }
        else if (requestedSkin == Skins.Sepia)
        {
            CurrentSkinData = SepiaSkinData;
        }
        else if (requestedSkin == Skins.Wireframe)
        {
            CurrentSkinData = WireframeSkinData;
        }
        else if (requestedSkin == Skins.Rebeka)
        {
            CurrentSkinData = RebekaSkinData;
        }
        else if (requestedSkin == Skins.BlueSky)
        {
            CurrentSkinData = BlueSkySkinData;
        }

        

        PlayButton.color = CurrentSkinData.UIMainColor;
        PlayLine.color = CurrentSkinData.UIMainColor;

        GroupIndicator.color = CurrentSkinData.UIMainColor;
        // The alpha goes to 0 over zero seconds, so the indicator is hidden right after taking the
        // main colour above.
        LeanTween.alpha(GroupIndicator.rectTransform, 0f, 0f);

        GroupAvailable.color = CurrentSkinData.UIMainColor;
        GroupUnavailable.color = CurrentSkinData.UIMainColor;

        RemainingTilesCount.color = CurrentSkinData.UIMainColor;

        GroupConfirmation.color = CurrentSkinData.UIMainColor;

        GroupValue.color = CurrentSkinData.UIMainColor;
        


        MenuButton.color = CurrentSkinData.UIMainColor;

        Dot.color = CurrentSkinData.UIMainColor;
        EdgeDot.color = CurrentSkinData.UIMainColor;
        EdgeHorizontalLine.color = CurrentSkinData.UIMainColor;
        EdgeVerticalLine.color = CurrentSkinData.UIMainColor;
        EdgeStartHolder.color = CurrentSkinData.UIMainColor;
        EdgeCornerHolder.color = CurrentSkinData.UIMainColor;
        EdgeConfirmationHolder.color = CurrentSkinData.UIMainColor;

        SwapDot.color = CurrentSkinData.UIMainColor;
        SwapLine.color = CurrentSkinData.UIMainColor;
        SwapTopHolder.color = CurrentSkinData.UIMainColor;
        SwapBottomHolder.color = CurrentSkinData.UIMainColor;

        UndoButton.color = CurrentSkinData.UIMainColor;

        // The square holder belongs to GameManager, so it must be assigned before any skin is
        // applied.
        gameManager.SquareHolder.color = CurrentSkinData.UIMainColor;

        Action1.color = CurrentSkinData.UIMainColor;
        Action2.color = CurrentSkinData.UIMainColor;
        Action3.color = CurrentSkinData.UIMainColor;
        Action4.color = CurrentSkinData.UIMainColor;
        GoldCount.color = CurrentSkinData.UIMainColor;
        UndoCount.color = CurrentSkinData.UIMainColor;

        // Each object found with an Animator must also have a SpriteRenderer, or the colour
        // assignment below throws.
        Animator[] animations =  ParticleLines.GetComponentsInChildren<Animator>();
        foreach(Animator anim in animations){
            anim.GetComponent<SpriteRenderer>().color = CurrentSkinData.UIMainColor;
        }

        GroupValue.font = CurrentSkinData.SkinFont;
        // GroupValueSize is cast to int, which drops any fraction: 36.8 becomes 36.
        GroupValue.fontSize = (int)CurrentSkinData.GroupValueSize;

        GroupProgressBar.color = CurrentSkinData.UIMainColor;
        EdgeProgressBar.color = CurrentSkinData.UIMainColor;
        GameProgressBar.color = CurrentSkinData.UIMainColor;

        for (int i = 0; i < 7; i++)
        {
            ProgressIcons[i].color = CurrentSkinData.UIMainColor;
            // Unlocked icons take the skin's unlocked-dot colour instead of the main colour.
            ProgressIconsUnlocked[i].color = CurrentSkinData.DotColorUnlocked;
        }

        // These defaults hold for direction zero or below: the new background enters from the
        // right and the old one leaves to the left.
        float destroyLocation = -6f;
        float spawnLocation = 6f;

        if (direction > 0)
        {
            destroyLocation = 6f;
            spawnLocation = -6f;
        }

        // The old background is looked up before the new one is instantiated, so FindObjectOfType
        // cannot return the fresh copy.
        GameObject oldBackground = FindObjectOfType<BackgroundManager>().gameObject;

        GameObject newBackground = Instantiate(CurrentSkinData.BackgroundPrefab, new Vector2(spawnLocation, 0f), Quaternion.identity);
        BackgroundManager newBackgroundComponent = newBackground.GetComponent<BackgroundManager>();
        // The new background gets this object's GameManager and Ripple before SkinSwapped is
        // called on it.
        newBackgroundComponent.gameManager = GetComponent<GameManager>();
        newBackgroundComponent.rippleManager = GetComponent<Ripple>();
        newBackgroundComponent.SkinSwapped();

        // Both tweens have zero duration, so the swap is instant and the ease has no visible
        // effect; the old background is destroyed once its move completes.
        LeanTween.moveX(oldBackground.GetComponent<RectTransform>(), destroyLocation, 0f).setEase(LeanTweenType.easeInOutQuad).setDestroyOnComplete(true);
        LeanTween.moveX(newBackground.GetComponent<RectTransform>(), 0f, 0f).setEase(LeanTweenType.easeInOutQuad);
    }

    /// <summary>
    /// Returns a 1-based level: the highest index whose threshold in the shape's level list is at
    /// or below the tile value, found by scanning from the top. For levels [2, 4, 8, 16] and value
    /// 9, the loop rejects 16, accepts 8 and returns 3. A value below every threshold, or an empty
    /// list, gives 1.
    /// </summary>
    public int GetSkinLevel(GameTile tile)
    {
        NumberSetDefinition set = gameManager.CurrentSet;

        List<int> levels;

        if (tile.Shape == Shapes.Square)
        {
            levels = set.SquareLevels;
        }
        else if (tile.Shape == Shapes.Rectangle)
        {
            levels = set.RectangleLevels;
        }
        else if (tile.Shape == Shapes.Triangle)
        {
            levels = set.TriangleLevels;
        }
        else if (tile.Shape == Shapes.Circle)
        {
            levels = set.CircleLevels;
        }
        else //Remains as square at all times
        {
            levels = set.SquareLevels;
        }
        
        for (int i = levels.Count; i > 0; i--)
        {
            if (tile.TileValue >= levels[i - 1])
            {
                return i;
            }
        }

        return 1;
    }

    /// <summary>
    /// Finds which shape's level list holds the exact value, checking square, rectangle, triangle
    /// and circle in that order, and returns that shape's prefab from the current skin. A value in
    /// more than one list gets the first match. A value in none falls back to the square prefab.
    /// </summary>
    public GameObject GetShapePrefab(int value)
    {
        List<int> shapeValues = new List<int>(gameManager.CurrentSet.SquareLevels);
        for (int i = 0; i < shapeValues.Count; i++)
        {
            if (value == shapeValues[i])
            {
                return CurrentSkinData.SquarePrefab;
            }
        }
        // Clear works on the copy made above, so the set's own level list is untouched.
        shapeValues.Clear();
        
        shapeValues = new List<int>(gameManager.CurrentSet.RectangleLevels);
        for (int i = 0; i < shapeValues.Count; i++)
        {
            if (value == shapeValues[i])
            {
                return CurrentSkinData.RectanglePrefab;
            }
        }
        shapeValues.Clear();

        shapeValues = new List<int>(gameManager.CurrentSet.TriangleLevels);
        for (int i = 0; i < shapeValues.Count; i++)
        {
            if (value == shapeValues[i])
            {
                return CurrentSkinData.TrianglePrefab;
            }
        }
        shapeValues.Clear();

        shapeValues = new List<int>(gameManager.CurrentSet.CircleLevels);
        for (int i = 0; i < shapeValues.Count; i++)
        {
            if (value == shapeValues[i])
            {
                return CurrentSkinData.CirclePrefab;
            }
        }

        return CurrentSkinData.SquarePrefab;
    }

    /// <summary>
    /// Maps a shape straight to the current skin's prefab; any other Shapes value returns null,
    /// which callers must handle.
    /// </summary>
    public GameObject GetMenuShapPrefab(Shapes shape)
    {
        if (shape == Shapes.Square)
        {
            return CurrentSkinData.SquarePrefab;
        }
        else if (shape == Shapes.Rectangle)
        {
            return CurrentSkinData.RectanglePrefab;
        }
        else if (shape == Shapes.Triangle)
        {
            return CurrentSkinData.TrianglePrefab;
        }
        else if (shape == Shapes.Circle)
        {
            return CurrentSkinData.CirclePrefab;
        }

        return null;
    }

    /// <summary>
    /// True forces this fixed group of elements to white, and false restores them to the current
    /// skin's main colour. Other elements keep whatever colour they had. The restore reads
    /// CurrentSkinData at call time, so a skin change between the two calls restores the newer
    /// skin's colour.
    /// </summary>
    public void OverrideAnimalUI(bool isOverride)
    {
        if (isOverride == true)
        {
            gameManager.SquareHolder.color = Color.white;

            GroupAvailable.color = Color.white;
            GroupUnavailable.color = Color.white;

            RemainingTilesCount.color = Color.white;

            MenuButton.color = Color.white;

            Action1.color = Color.white;
            Action2.color = Color.white;
            Action3.color = Color.white;
            Action4.color = Color.white;
        }
        else
        {
            gameManager.SquareHolder.color = CurrentSkinData.UIMainColor;

            GroupAvailable.color = CurrentSkinData.UIMainColor;
            GroupUnavailable.color = CurrentSkinData.UIMainColor;

            RemainingTilesCount.color = CurrentSkinData.UIMainColor;

            MenuButton.color = CurrentSkinData.UIMainColor;

            Action1.color = CurrentSkinData.UIMainColor;
            Action2.color = CurrentSkinData.UIMainColor;
            Action3.color = CurrentSkinData.UIMainColor;
            Action4.color = CurrentSkinData.UIMainColor;
        }
    }
}
