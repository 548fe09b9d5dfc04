/*
 * Holds one skin's ownership flag, cost and score, its number set, credits, shape and background
 * prefabs, colours, mask and layout distances and font as a plain serializable Unity record with
 * no behaviour.
 */
using UnityEngine;

/// <summary>
/// Serializable lets Unity save these public fields and show them in the Inspector wherever a
/// SkinData is used as a field of a serialized object.
/// </summary>
[System.Serializable]
public class SkinData
{
    public bool Owned;
    public float Cost;
    public float Score;

    [Header("Number Set")]
    public NumberSets NumberSet;

    [Header("Skin Info")]
    public Skins SkinName;
    public string Title;
    public string Author;
    public string Social;
    public Color TitleColor;

	[Header("Shape Prefabs"), Space(10)]
	public GameObject SquarePrefab;
	public GameObject RectanglePrefab;
	public GameObject TrianglePrefab;
	public GameObject CirclePrefab;
	public GameObject BackgroundPrefab;

	[Header("Colour References"), Space(10)]
	public Color UIMainColor;
	public Color RippleColor;
	public Color ShadowTileColor;

	[Space(10), Header("Tile Mask Positions")]
	public float MaskHideDistance;
	public float GroupValueMaskHideDistance;
	public float DigitStepPosition;

	[Space(10), Header("Progress Bar")]
	public Color DotColorUnlocked;

	[Space(10), Header("Miscellaneous")]
	public float TowerXAlignment;
	public Font SkinFont;
	public float GroupValueSize;
}
