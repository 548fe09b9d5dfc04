/*
 * Shows a preview of one skin at a time and cycles through skins with NextSkin. Start gathers the
 * six position lists and ten per-skin prefab lists into parallel collections, then shows the first
 * skin. Each NextSkin call removes the previous preview's tiles and background under TileHolder
 * and sets the matching title and background. It then spawns tiles whose child objects are
 * switched on or off by tag to show plain levels, a selection state or a group state. Titles,
 * Backgrounds and Tiles share one index, so their orders must match.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SkinViewer : MonoBehaviour {

    public GameObject TileHolder;
    public Text SkinName;
    /// <summary>
    /// Starts at -1 so the first NextSkin(1) from Start lands on index 0.
    /// </summary>
    private int CurrentSkin = -1;

    [Header("Position References")]
    public List<Transform> SquareTilePositions = new List<Transform>();
    public List<Transform> RectangleTilePositions = new List<Transform>();
    public List<Transform> CircleTilePositions = new List<Transform>();
    public List<Transform> TriangleTilePositions = new List<Transform>();

    public List<Transform> SelectionTilePositions = new List<Transform>();

    public List<Transform> GroupTilePositions = new List<Transform>();

    [Header("Skin Tile Prefabs"), Space()]
    public List<GameObject> ContrastTiles = new List<GameObject>();
    /// <summary>
    /// NextSkin uses each skin list by shape index: entry 0 goes to the square positions, 1 to
    /// rectangle, 2 to circle and 3 to triangle, so each list needs four prefabs in that order.
    /// </summary>
    public List<GameObject> SepiaTiles = new List<GameObject>();
    public List<GameObject> RebekaTiles = new List<GameObject>();
    public List<GameObject> KuehTiles = new List<GameObject>();
    public List<GameObject> WireframeTiles = new List<GameObject>();

    public List<GameObject> KarasawaTiles = new List<GameObject>();
    public List<GameObject> QuavoliaTiles = new List<GameObject>();
    public List<GameObject> AnimalTiles = new List<GameObject>();
    public List<GameObject> TelvarelTiles = new List<GameObject>();
    public List<GameObject> ObverenTiles = new List<GameObject>();

    [Header("Miscellaneous References"), Space(10)]
    
    public List<List<Transform>> Positions = new List<List<Transform>>();
    /// <summary>
    /// Indexed by CurrentSkin alongside Tiles and Backgrounds, so it needs one entry per skin in
    /// the same order.
    /// </summary>
    public List<string> Titles = new List<string>();
    public List<List<GameObject>>Tiles = new List<List<GameObject>>();
    public List<GameObject> Backgrounds = new List<GameObject>();

    /// <summary>
    /// Positions is filled in the order square, rectangle, circle, triangle, selection, group, and
    /// NextSkin's row numbers depend on that order.
    /// </summary>
    void Start () {
        
        //Collect Positions
        Positions.Add(SquareTilePositions);
        Positions.Add(RectangleTilePositions);
        Positions.Add(CircleTilePositions);
        Positions.Add(TriangleTilePositions);
        Positions.Add(SelectionTilePositions);
        Positions.Add(GroupTilePositions);

        Tiles.Add(ContrastTiles);
        Tiles.Add(SepiaTiles);
        Tiles.Add(RebekaTiles);
        Tiles.Add(KuehTiles);
        Tiles.Add(WireframeTiles);
        Tiles.Add(KarasawaTiles);
        Tiles.Add(QuavoliaTiles);
        Tiles.Add(AnimalTiles);
        Tiles.Add(TelvarelTiles);
        Tiles.Add(ObverenTiles);
        // This call comes after both collections are filled because NextSkin indexes them.
        NextSkin(1);
    }

    /// <summary>
    /// Wrapping only checks for exactly Tiles.Count or -1, so dir is expected to be 1 or -1. From
    /// index 9 with dir 1 the index becomes 10 and wraps to 0; from 0 with dir -1 it wraps to 9.
    /// </summary>
    public void NextSkin(int dir)
    {
        CurrentSkin += dir;
        if (CurrentSkin == Tiles.Count)
        {
            CurrentSkin = 0;
        }
        else if (CurrentSkin == -1)
        {
            CurrentSkin = Tiles.Count - 1;
        }

        // Destroy is deferred to the end of the frame, so the old objects remain alongside the new
        // ones spawned below until then.
        Transform[] children = TileHolder.GetComponentsInChildren<Transform>();

        foreach (Transform child in children)
        {
            if (child.gameObject.tag == "GameTile")
            {
                Destroy(child.gameObject);
            }
            if (child.gameObject.tag == "Background")
            {
                Destroy(child.gameObject);
            }
        }

        SkinName.text = Titles[CurrentSkin];

        GameObject bg = Instantiate(Backgrounds[CurrentSkin], Vector3.zero, Quaternion.identity, TileHolder.transform);
        // The preview copy loses its BackgroundManager, and its canvas is bound to the scene
        // camera named Background Camera, which must exist.
        Destroy(bg.GetComponent<BackgroundManager>());
        bg.GetComponent<Canvas>().worldCamera = GameObject.Find("Background Camera").GetComponent<Camera>();

        // Rows 0 to 3 show one shape each at four levels; row 4 shows the four shapes in a
        // selected state and row 5 in a group state. Every row needs four positions.
        for (int i = 0; i < 6; i++)
        {
            if (i <= 3)
            {
                for (int j = 0; j < 4; j++)
                {
                    GameObject newTile = Instantiate(Tiles[CurrentSkin][i], Positions[i][j].transform.position, Quaternion.identity, TileHolder.transform);
                    newTile.transform.localEulerAngles = new Vector3(0f, 330f, 0f);
                    for (int k = 0; k < newTile.transform.childCount; k++)
                    {
                        GameObject child = newTile.transform.GetChild(k).gameObject;
                        if (child.tag != "GameTile")
                        {
                            // Position j shows level j + 1, so the first position enables the
                            // child tagged Level1 and the fourth enables Level4; every other
                            // non-GameTile child is hidden.
                            if (child.tag == "Level" + (j + 1).ToString())
                            {   
                                child.SetActive(true);
                            }
                            else
                            {
                                child.SetActive(false);
                            }
                        }
                    }
                }
            }
            else if (i == 4)
            {
                for (int j = 0; j < 4; j++)
                {
                    // Here j chooses the shape prefab, so the four positions show four different
                    // shapes.
                    GameObject newTile = Instantiate(Tiles[CurrentSkin][j], Positions[i][j].transform.position, Quaternion.identity, TileHolder.transform);
                    newTile.transform.localEulerAngles = new Vector3(0f, 330f, 0f);
                    for (int k = 0; k < newTile.transform.childCount; k++)
                    {
                        GameObject child = newTile.transform.GetChild(k).gameObject;
                        if (child.tag != "GameTile")
                        {
                            // In every row, children tagged GameTile are left as they are.
                            if (child.tag == "Level1Selection")
                            {   
                                child.SetActive(true);
                            }
                            else
                            {
                                child.SetActive(false);
                            }
                        }
                    }
                }
            }
            else if (i == 5)
            {
                for (int j = 0; j < 4; j++)
                {
                    GameObject newTile = Instantiate(Tiles[CurrentSkin][j], Positions[i][j].transform.position, Quaternion.identity, TileHolder.transform);
                    newTile.transform.localEulerAngles = new Vector3(0f, 330f, 0f);
                    for (int k = 0; k < newTile.transform.childCount; k++)
                    {
                        GameObject child = newTile.transform.GetChild(k).gameObject;
                        if (child.tag != "GameTile")
                        {
                            if (child.tag == "Level1Group")
                            {   
                                child.SetActive(true);
                            }
                            else
                            {
                                child.SetActive(false);
                            }
                        }
                    }
                }
            }
        }
    }
}
