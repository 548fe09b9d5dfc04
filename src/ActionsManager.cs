using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Actions Manager is responsible for recording actions that will be used for the rewind funcitonality
/// This script is also responsile for reverting the damage caused by the original action.
/// </summary>
public class ActionsManager : MonoBehaviour
{
    #region Variables
    public int CurrentAction;
    public int RewindAction;

    private GameManager gameManager;
    private SkinManager skinManager;
    private InputManager inputManager;
    private CameraManager cameraManager;

    //Since all the actiosn are stored in one list it is important to count the number of steps/actions that could be spawns,
    //to establish which action values are to be kept and which are to be destroyed() whiting the overrideFunction
    private int spawnCount;

    //Set while a rewind runs, so the debug key cannot start a second one on the same tiles
    private bool rewinding;

    /// <summary>
    /// Action class holds all the details for a single action.
    /// This info can be used to simulate the action after STEPS or NUMBER OF ACTIONS HAVE BEEN REVERTED.
    /// </summary>
    [System.Serializable]
    public class Action
    {
        /// <summary>
        /// InputType for this action
        /// </summary>
        public InputTypes InputType;

        /// <summary>
        /// Does this action require a new tile to be spawn in the game
        /// </summary>
        public bool SpawnRequired;

        /// <summary>
        /// Compilation of information on whether the player action merged tiles when a new tile was spawned
        /// </summary>
        public List<List<Shapes>> SpawnMergeTileShapes = new List<List<Shapes>>();
        public List<List<float>> SpawnMergeTileValues = new List<List<float>>();
        public List<List<int>> SpawnMergeTileIndex = new List<List<int>>();
        public List<List<Directions>> SpawnMergeTileDirection = new List<List<Directions>>();

        /// <summary>
        /// Compilation of information on whether the player action merged tiles
        /// </summary>
        public List<List<Shapes>> ControlMergeTileShapes = new List<List<Shapes>>();
        public List<List<float>> ControlMergeTileValues = new List<List<float>>();
        public List<List<int>> ControlMergeTileIndex = new List<List<int>>();
        public List<List<Directions>> ControlMergeTileDirection = new List<List<Directions>>();

        /// <summary>
        /// Compilation of information on whether the player action merged tiles when the tower was looking backwards
        /// </summary>
        public List<List<Shapes>> EdgeMergeTileShapes = new List<List<Shapes>>();
        public List<List<float>> EdgeMergeTileValues = new List<List<float>>();
        public List<List<int>> EdgeMergeTileIndex = new List<List<int>>();
        public List<List<Directions>> EdgeMergeTileDirection = new List<List<Directions>>();
    }
    public List<Action> ActionList = new List<Action>();

    private float rewindSpawn = 0.05f;
    private float rewindMove = 0.1f;
    private float rewindWaitBetweenAction = 0.25f;
    private float rewindEdgeTurn = 0.25f;
    private float rewindSwap = 0.06f;
    private float rewindGroupChild = 0.15f;

    /// <summary>
    /// To track the values of the randomly generated cubes, the rewind has been set up in such a way that
    /// values of actions being deleted are stored as a master list of counts so we can override the game with a different list of counts.
    /// ---
    /// Example: Reverting 3 actions translates to (newCountList = mainCountList[mainCountList.Count-3]). 
    /// All values, shapes, groupings, and directions are identified by pulling the desired index from ActionList.
    /// Retriving an index of the counts allows us tojust remove reqruiements for reinstating the tiles to their previous state.
    /// </summary>
    public List<int> ActionValues = new List<int>();
    #endregion

    #region Void Function - Start, Update
    //Initialization
    void Start()
    {
        //Cache the components this script depends on.
        //These are critical for the working of the script.
        gameManager = GetComponent<GameManager>();
        skinManager = GetComponent<SkinManager>();
        inputManager = GetComponent<InputManager>();
        cameraManager = Camera.main.GetComponent<CameraManager>();
    }

    //Debug key that rewinds a single action, once one is recorded and no rewind runs
    void Update()
    {
        if (Debug.isDebugBuild && Input.GetKeyUp(KeyCode.U) && ActionList.Count > 0 && !rewinding)
        {
            StartCoroutine(C_Rewind(1));
        }
    }
    #endregion

    #region Void Functions - ClearActions, NewValues, NewAction, UpdateMergeObject, RemoveLastAction
    /// <summary>
    /// Clears old actions as New Game is initialized, with lit of ActionList as default parameter
    /// </summary>
    /// <param name="goAhead"></param>
    public void ClearActions(bool goAhead = true)
    {
        if (goAhead)
        {
            ActionList.Clear();
            ActionValues.Clear();
        }
    }

    /// <summary>
    /// Adds new action Value
    /// </summary>
    /// <param name="value"></param>
    public void AddNewActionValues(int value)
    {
        ActionValues.Add(value);
    }

    /// <summary>
    /// Initializes a new action depending on the input type
    /// </summary>
    /// <param name="type">The type of input received from player</param>
    public void CreateNewAction(InputTypes type)
    {
        //Initializes a new action
        ActionList.Add(new Action());

        //Updates to the current last action
        CurrentAction = ActionList.Count - 1;

        //Update the type of action listened with player
        ActionList[CurrentAction].InputType = type;

        // SwapDown, SwapUp and DoubleTap set SpawnRequired, so a rewind of them pops the top tile
        // and counts one spawn. Any input type not listed keeps the default of false.
        switch (type)
        {
            //Actions that require the tower to spawn a new tile
            case InputTypes.SwapDown:
            case InputTypes.SwapUp:
            case InputTypes.DoubleTap:
                ActionList[CurrentAction].SpawnRequired = true;
                break;

            //Actions that do not require a new tile to spawn
            case InputTypes.Grouping:
            case InputTypes.Edge:
                ActionList[CurrentAction].SpawnRequired = false;
                break;
        }
    }

    /// <summary>
    /// Remove the last recorded actions, specially when the grouped tiles have to be removed due to inavlid groupings
    /// </summary>
    public void RemoveLastAction()
    {
        // This assumes ActionList and ActionValues grew together for the last action. On an empty
        // list RemoveAt(-1) throws, and CurrentAction falls to -1 when the last action is removed.
        ActionList.RemoveAt(ActionList.Count - 1);
        ActionValues.RemoveAt(ActionValues.Count - 1);
        CurrentAction = ActionList.Count - 1;
    }

    /// <summary>
    /// Update the merge objects into the newly spawn tile
    /// </summary>
    /// <param name="evalType"></param>
    /// <param name="mergeShapes"></param>
    /// <param name="mergeValues"></param>
    /// <param name="mergeIndex"></param>
    /// <param name="mergeDirection"></param>
    public void UpdateMergeObjects(EvaluationTypes evalType, List<List<Shapes>> mergeShapes, List<List<float>> mergeValues,
        List<List<int>> mergeIndex, List<List<Directions>> mergeDirection)
    {
        //As a new Tile is spawn in the tower, the previous objects might have been merged with the new tile, if the goal was
        //to increase the tile value over movements. These objects tracking the merges not recorded before.
        if (evalType == EvaluationTypes.SpawnActivated)
        {
            // Each merge group is kept as parallel lists in which entry i of the shapes, values,
            // index and direction lists describe the same group. The outer list is copied, but the
            // inner lists are still shared with the caller.
            ActionList[CurrentAction].SpawnMergeTileShapes = new List<List<Shapes>>(mergeShapes);
            ActionList[CurrentAction].SpawnMergeTileValues = new List<List<float>>(mergeValues);
            ActionList[CurrentAction].SpawnMergeTileIndex = new List<List<int>>(mergeIndex);
            ActionList[CurrentAction].SpawnMergeTileDirection = new List<List<Directions>>(mergeDirection);
        }

        //If Collider Events triggered any merge events like molecule chain reaction or snowballing, the objects
        //were moved here and added to the list for revert action.
        else if(evalType == EvaluationTypes.ControlActivated)
        {
            ActionList[CurrentAction].ControlMergeTileShapes = new List<List<Shapes>>(mergeShapes);
            ActionList[CurrentAction].ControlMergeTileValues = new List<List<float>>(mergeValues);
            ActionList[CurrentAction].ControlMergeTileIndex = new List<List<int>>(mergeIndex);
            ActionList[CurrentAction].ControlMergeTileDirection = new List<List<Directions>>(mergeDirection);
        }

        //If tower is rotated, and collider events edge actions occur
        else if(evalType == EvaluationTypes.EdgeActivated)
        {
            ActionList[CurrentAction].EdgeMergeTileShapes = new List<List<Shapes>>(mergeShapes);
            ActionList[CurrentAction].EdgeMergeTileValues = new List<List<float>>(mergeValues);
            ActionList[CurrentAction].EdgeMergeTileIndex = new List<List<int>>(mergeIndex);
            ActionList[CurrentAction].EdgeMergeTileDirection = new List<List<Directions>>(mergeDirection);
        }
    }
    #endregion

    #region Coroutine Functions - Rewind
    /// <summary>
    /// Total time in one rewind cycle execution
    /// </summary>
    public IEnumerator C_Rewind(int numberOfSteps = 3)
    {
        rewinding = true;
        spawnCount = 0;
        gameManager.ShowGameplayUI(false);
        cameraManager.RewindEffects(true);
        // Only CurrentAction bounds the loop and it is never changed here, so numberOfSteps
        // actions are visited from newest to oldest. For example, with CurrentAction 7 and 3
        // steps, i runs 7, 6, 5, and a step count above CurrentAction + 1 gives a negative index.
        RewindAction = CurrentAction;

        //Executeds the rewind cycle for n number of actions that were taken.
        for (int i = RewindAction; i > CurrentAction - numberOfSteps; i--)
        {
            RewindAction = i;

            //If a new tile was spwan due to the action taken, we split it back into merge tiles and then destroy it.
            if (ActionList[RewindAction].SpawnRequired)
            {
                // The spawn is undone first, so the tile index recorded in ControlMergeTileIndex
                // points into the tower as it stood before the spawned tile was removed.
                yield return StartCoroutine(C_RewindSpawnTile());
            }

            //If additional tiles were merged because of the new tile merges or regular merges, they are also split back into individual tiles.
            if (ActionList[RewindAction].ControlMergeTileIndex.Count > 0)
            {
                yield return StartCoroutine(C_RewindControlMerges());
            }

            //Since a lost tile had to be spawned back, this also swaps the tiles at both ends of the tower, similar to the swap down and swap up.
            //This requires reimplementation of tile swap here.
            if (ActionList[RewindAction].InputType == InputTypes.SwapUp)
            {
                // The swap is played in the opposite direction to the one the player used, so the
                // end tile goes back to the side it came from.
                yield return StartCoroutine(C_SwapTile(Directions.Down));
            }

            //Similar to the SwapUp method above, if tile was spawned from the bottom, this methods reimplements those actions.
            else if(ActionList[RewindAction].InputType == InputTypes.SwapDown)
            {
                yield return StartCoroutine(C_SwapTile(Directions.Up));
            }
            //If actions was grouping, we split the group back into individual tiles again and then reset the parents to their original mass.
            else if (ActionList[RewindAction].InputType == InputTypes.Grouping)
            {
                yield return StartCoroutine(C_SplitGroup());
            }
            //If actions was edge spawn, this turn back the tower and reverts the tiles that were created by the edge spawns.
            else if (ActionList[RewindAction].InputType == InputTypes.Edge)
            {
                yield return StartCoroutine(C_SplitEdge());
            }
        }

        //This wwait time allows the moving camera to pan up into the view screen completely
        yield return new WaitForSeconds(0.75f);
        cameraManager.RewindEffects(false);
        gameManager.ShowGameplayUI(true);

        //An alternate list to override the current action values has been made which removes all the actions that were reverted
        //and were undone the new list is created in chorono logical order and this action simply overrides the previous list.
        List<int> rewindActions = new List<int>();
        // The last spawnCount entries of ActionValues are copied oldest first. For example, with
        // values [4,9,2,7] and spawnCount 2 the result is [2,7]. This throws if spawnCount is
        // greater than ActionValues.Count.
        for(int i = spawnCount; i >= 1; i--)
        {
            rewindActions.Add(ActionValues[ActionValues.Count-i]);
        }

        gameManager.OverrideActions(rewindActions);
        rewinding = false;
    }

    /// <summary>
    /// If Tile spawn is required by the recorded action, the action is removed and it calls a function to destory the tile in the scene
    /// </summary>
    IEnumerator C_RewindSpawnTile()
    {
        // Every spawn that is undone adds one here, and C_Rewind later uses the total to choose
        // how many values to pass on.
        spawnCount++;
        if (ActionList[RewindAction].SpawnMergeTileIndex.Count > 0)
        {
            // Merge groups are split from the last recorded to the first, so indices taken before
            // later inserts stay valid when they are reversed.
            for (int i = ActionList[RewindAction].SpawnMergeTileShapes.Count-1; i >= 0; i--)
            {
                int mergeIndex = ActionList[RewindAction].SpawnMergeTileIndex[i][0];
                List<Shapes> mergeShapes = ActionList[RewindAction].SpawnMergeTileShapes[i];
                List<float> mergeValues = ActionList[RewindAction].SpawnMergeTileValues[i];
                Directions mergeDirection = ActionList[RewindAction].SpawnMergeTileDirection[i][0];
                yield return StartCoroutine(C_SplitTile(mergeIndex, mergeShapes, mergeValues, mergeDirection));
            }
        }

        // This takes for granted that the spawned tile is the last entry in GameTiles once every
        // split has run. The entry is removed from the list at once, but the object is destroyed
        // only when the tween completes.
        GameObject topTile = gameManager.GameTiles[gameManager.GameTiles.Count - 1];
        float actualSpeed = gameManager.GetMoveTime(topTile.transform.position, Camera.main.GetComponent<CameraManager>().GetSpawnPosition(), rewindSpawn);
        LeanTween.moveLocalY(topTile, Camera.main.GetComponent<CameraManager>().GetSpawnPosition().y, actualSpeed).setDestroyOnComplete(true);
        gameManager.GameTiles.RemoveAt(gameManager.GameTiles.Count - 1);
        yield return new WaitForSeconds(actualSpeed);
    }

    /// <summary>
    /// Control merges are the merges that occur without the tower moving
    /// </summary>
    IEnumerator C_RewindControlMerges()
    {
        for (int i = ActionList[RewindAction].ControlMergeTileShapes.Count-1;i >= 0; i--)
        {
            int mergeIndex = ActionList[RewindAction].ControlMergeTileIndex[i][0];
            List<Shapes> mergeShapes = ActionList[RewindAction].ControlMergeTileShapes[i];
            List<float> mergeValues = ActionList[RewindAction].ControlMergeTileValues[i];
            Directions mergeDirection = ActionList[RewindAction].ControlMergeTileDirection[i][0];
            yield return StartCoroutine(C_SplitTile(mergeIndex, mergeShapes, mergeValues, mergeDirection));
        }
    }

    /// <summary>
    /// Splits merged tile into merge tiles
    /// </summary>
    /// <param name="index">Merged Tile Start Index</param>
    /// <param name="mergeShapes">Merged Tile Shapes</param>
    /// <param name="mergeValues">Merged Tile Values</param>
    /// <param name="direction">Merged Tile Direction</param>
    IEnumerator C_SplitTile(int index, List<Shapes> mergeShapes, List<float> mergeValues, Directions direction)
    {
        //Track the scaling Game Object
        GameObject referenceTileObject = gameManager.GameTiles[index];
        GameTile referenceGameTile = referenceTileObject.GetComponent<GameTile>();
        LeanTween.scale(referenceTileObject, new Vector3(1.25f, 1.25f, 1.25f), rewindMove);
        // Values and shapes at index 0 stay on the existing tile, index 1 becomes the split tile,
        // and index 2 and above are unfolded into a group.
        referenceGameTile.SetTileValue(mergeValues[0]);

        //Initializes a new tile for the spawn tile
        GameObject splitTileObject = Instantiate(skinManager.GetMenuShapPrefab(mergeShapes[1]),gameManager.Tower.transform);
        GameTile splitGameTile = splitTileObject.GetComponent<GameTile>();

        //Reset the local position part of the new tile
        splitTileObject.transform.localPosition = new Vector3(0f, referenceTileObject.transform.localPosition.y, 0f);
        splitTileObject.transform.localEulerAngles = Vector3.zero;
        // Only rectangles use the side chosen at random here, since they are pushed by
        // rectangleOffset to the left or the right.
        float side = Random.Range(0f, 1f) >= 0.5f ? 1f : -1f;
        if (splitGameTile.Shape == Shapes.Rectangle)
        {
            splitTileObject.transform.localPosition = new Vector3(gameManager.rectangleOffset * side, splitTileObject.transform.localPosition.y, 0f);
        }

        //We hide the tile completely so it appears to be merging from below underneath the previous tile
        splitGameTile.skinManager = skinManager;
        splitGameTile.activeLevel = referenceGameTile.activeLevel;
        splitGameTile.PrepareTileAlpha();
        splitGameTile.GetComponentInChildren<Text>().color = skinManager.CurrentSkinData.UIMainColor;
        splitGameTile.SetTileValue(mergeValues[1]);

        //Track the insertion order of the merged tile that are unmerging
        if (direction == Directions.Up) gameManager.GameTiles.Insert(index + 1, splitTileObject);
        else if (direction == Directions.Down) gameManager.GameTiles.Insert(index, splitTileObject);

        //Once the new tile is created, we move the tiles, unfold the older tile, an insert the split tile
        if(direction == Directions.Up)
        {
            //Move all Tiles one space up towards the spawn position
            yield return StartCoroutine(C_MoveTiles(gameManager.GameTiles.IndexOf(splitTileObject), referenceGameTile.TileHeight));
        }
        else if(direction == Directions.Down)
        {
            yield return StartCoroutine(C_MoveTiles(gameManager.GameTiles.IndexOf(referenceTileObject), referenceGameTile.TileHeight));
        }

        //Unfolds the tile and updates the value shown on the tile
        if (mergeShapes.Count > 2)
        {
            yield return StartCoroutine(C_UnfoldTile(gameManager.GameTiles.IndexOf(splitTileObject), mergeShapes, mergeValues));
        }

        //Scale the reference tile back to its normal size
        LeanTween.scale(referenceTileObject, new Vector3(1f,1f,1f), rewindMove);
    }

    /// <summary>
    /// Moves the tiles up and down based on what tile is about to be inserted into their place
    /// </summary>
    /// <param name="index"></param>
    /// <param name="height"></param>
    IEnumerator C_MoveTiles(int index, float height)
    {
        // Every tile from index to the top is raised by height. The duration comes from the first
        // tile's distance, so all of them finish together.
        Transform tile = gameManager.GameTiles[index].transform;
        Vector3 startPosition = tile.position;
        // This end point only decides the timing, since the tweens below move tiles on local Y
        // using world-space starting Y values.
        Vector3 endPosition = new Vector3(tile.position.x, tile.position.y + height, tile.position.z);
        float actualSpeed = gameManager.GetMoveTime(startPosition, endPosition, rewindMove);

        for (int i = index; i < gameManager.GameTiles.Count; i++)
        {
            Vector3 moveTilePosition = gameManager.GameTiles[i].transform.position;
            LeanTween.moveLocalY(gameManager.GameTiles[i], moveTilePosition.y + height, actualSpeed);
        }
        yield return new WaitForSeconds(actualSpeed);
    }

    /// <summary>
    /// Unfolds the tile to show the extraneous merged parts again
    /// </summary>
    /// <param name="index"></param>
    /// <param name="mergeShapes"></param>
    /// <param name="mergeValues"></param>
    IEnumerator C_UnfoldTile(int index, List<Shapes> mergeShapes, List<float> mergeValues)
    {
        //Track the merge shapes, since the first two were already assigned when the tile was split, we only have to unfold the rest
        GameObject parentTileObject = gameManager.GameTiles[index];
        GameTile parentGameTile = parentTileObject.GetComponent<GameTile>();
        GameObject previousTile = parentTileObject;
        // Entry 0 is the tile that stays, so the group has one member fewer than the list.
        parentGameTile.SetParentGroup(parentGameTile.TileHeight, parentGameTile.TileValue, mergeShapes.Count - 1);

        List<GameObject> children = new List<GameObject>();
        float totalHeight = parentGameTile.TileHeight;

        // Each child is put in GameTiles just long enough to push the tiles above it up, and is
        // taken out again right away. Only the parent stays in the list and holds the summed
        // TileHeight.
        for (int i = 2; i < mergeShapes.Count; i++)
        {
            //Create and initialize visible parameter at the previous poisiton
            GameObject childTileObject = Instantiate(skinManager.GetMenuShapPrefab(mergeShapes[i]), gameManager.Tower.transform);
            GameTile childGameTile = childTileObject.GetComponent<GameTile>();

            children.Add(childTileObject);
            childTileObject.transform.localPosition = previousTile.transform.localPosition;
            childTileObject.transform.localEulerAngles = Vector3.zero;
            float side = Random.Range(0f, 1f) >= 0.5f ? 1f : -1f;
            if (childGameTile.Shape == Shapes.Rectangle)
            {
                childTileObject.transform.localPosition = new Vector3(gameManager.rectangleOffset * side, childTileObject.transform.localPosition.y, 0f);
            }

            //Make the Child Top Visible
            childGameTile.skinManager = skinManager;
            childGameTile.activeLevel = 1;
            childGameTile.PrepareTileAlpha();
            childGameTile.GetComponentInChildren<Text>().color = skinManager.CurrentSkinData.UIMainColor;
            childGameTile.SetTileValue(mergeValues[i]);
            
            //Insert child tile
            gameManager.GameTiles.Insert(index + 1, childTileObject);
            yield return StartCoroutine(C_MoveTiles(index + 1, previousTile.GetComponent<GameTile>().TileHeight));
            gameManager.GameTiles.Remove(childTileObject);

            //Update the parent tile as Grouped
            childGameTile.Grouped();
            totalHeight += childGameTile.TileHeight;
            previousTile = childTileObject;

            // The group value label is placed once, beside the last child, and then given the
            // parent as its transform parent so it moves with the group.
            if (i == mergeShapes.Count-1)
            {
                //If the parent is a rectangle, the offset of the render must be considered
                float xOffset = childGameTile.Shape == Shapes.Rectangle ? gameManager.rectangleOffset : 0f;
                inputManager.GroupValue.transform.SetParent(gameManager.Tower.transform);
                inputManager.GroupValue.transform.localPosition = new Vector3((childTileObject.transform.position.x - (1.8f + xOffset)), childTileObject.transform.position.y, 0.25f);

                inputManager.GroupValue.transform.SetParent(parentTileObject.transform);
                inputManager.GroupValue.GetComponentInChildren<Text>().text = parentGameTile.TileValue.ToString();
            }
        }

        foreach (GameObject child in children)
        {
            child.GetComponent<GameTile>().SetChildGroup(parentTileObject);
        }
        parentGameTile.TileHeight = totalHeight;
    }

    /// <summary>
    /// This is identical to the swap tile function, which is used to trigger early revert
    /// </summary>
    IEnumerator C_SwapTile(Directions direction)
    {
        // This waits one frame before the swap starts. The tile is pushed forward to local Z 1,
        // moved, and then set back to Z 0.
        yield return null;
        Transform swapTile = null;
        if (direction == Directions.Up) swapTile = gameManager.GameTiles[0].transform;
        else if (direction == Directions.Down) swapTile = gameManager.GameTiles[gameManager.GameTiles.Count - 1].transform;

        //Pop the tile forward before moving it
        float popSpeed = gameManager.GetMoveTime(swapTile.localPosition, new Vector3(swapTile.localPosition.x, swapTile.localPosition.y, 1f), rewindSwap);
        LeanTween.moveLocalZ(swapTile.gameObject, 1f, popSpeed);
        yield return new WaitForSeconds(popSpeed);

        //Orignal Tile Animation
        float actualSpeed = 0f;
        float towerHeight = gameManager.GetTowerHeight(swapTile.gameObject);
        if (direction == Directions.Down)
        {
            Vector3 end = Camera.main.GetComponent<CameraManager>().GetGroundPosition();
            actualSpeed = gameManager.GetMoveTime(swapTile.localPosition, end, rewindSwap);
            LeanTween.moveLocalY(swapTile.gameObject, end.y, actualSpeed);
        }
        else if (direction == Directions.Up)
        {
            Vector3 end = new Vector3(swapTile.localPosition.x, swapTile.localPosition.y + towerHeight, swapTile.localPosition.z);
            actualSpeed = gameManager.GetMoveTime(swapTile.localPosition, end, rewindSwap);
            LeanTween.moveLocalY(swapTile.gameObject, end.y, actualSpeed);
        }

        //Remove the swapTile and move positions around 
        gameManager.GameTiles.Remove(swapTile.gameObject);
        // Up moves the bottom tile to the top of the list, and Down moves the top tile to the
        // bottom. Every other tile then shifts by the swapped tile's height, in the opposite
        // direction.
        if (direction == Directions.Up) gameManager.GameTiles.Add(swapTile.gameObject);
        else if (direction == Directions.Down) gameManager.GameTiles.Insert(0, swapTile.gameObject);

        float tileHeight = swapTile.gameObject.GetComponent<GameTile>().TileHeight;
        float dir = direction == Directions.Down ? 1 : -1;
        for (int i = 0; i < gameManager.GameTiles.Count; i++)
        {
            if (gameManager.GameTiles[i] != swapTile.gameObject)
            {
                Transform tile = gameManager.GameTiles[i].transform;
                LeanTween.moveLocalY(tile.gameObject, tile.localPosition.y + (tileHeight * dir), actualSpeed);
            }
        }
        yield return new WaitForSeconds(actualSpeed);
        LeanTween.moveLocalZ(swapTile.gameObject, 0f, popSpeed);
        yield return new WaitForSeconds(popSpeed);
    }
    #endregion

    #region Coroutine Functions - SplitGroup, EdgeSplit

    /// <summary>
    /// Split group into individual tiles and values
    /// </summary>
    IEnumerator C_SplitGroup()
    {
        //Get reference group tiles
        int groupIndex = 0;
        // The first tile whose TileCount is above 1 is taken as the group. If none is found,
        // groupIndex stays 0 and the bottom tile is used.
        for (int i = 0; i < gameManager.GameTiles.Count; i++)
        {
            if(gameManager.GameTiles[i].GetComponent<GameTile>().TileCount > 1f)
            {
                groupIndex = i;
                break;
            }
        }
        GameObject parentTile = gameManager.GameTiles[groupIndex];
        GameTile[] childTiles = parentTile.GetComponentsInChildren<GameTile>();

        List<GameTile> groupTiles = new List<GameTile>();
        foreach(GameTile tile in childTiles)
        {
            groupTiles.Add(tile);
        }
        // The group is sorted by local Y, so groupTiles[0] is the lowest and stays as the parent.
        // The others are released from the top down, and each is inserted directly above the
        // parent.
        groupTiles = groupTiles.OrderBy(lst => lst.transform.localPosition.y).ToList();

        //Eliminate Child Tiles
        float subValue = 0f;
        float subHeight = 0f;
        for (int i = groupTiles.Count - 1; i>0 ; i--)
        {
            subValue += groupTiles[i].TileValue;
            subHeight += groupTiles[i].TileHeight;
            groupTiles[i].UnmergedGroup(groupTiles[i].TileValue);
            groupTiles[i].UngroupChild();
            groupTiles[i].transform.SetParent(gameManager.Tower.transform);
            gameManager.GameTiles.Insert(groupIndex + 1, groupTiles[i].gameObject);
            yield return new WaitForSeconds(rewindGroupChild);
        }

        //Update the Parent Tile
        groupTiles[0].UngroupParent(subValue, subHeight);
        inputManager.GroupValue.GetComponentInChildren<Text>().text = string.Empty;
        inputManager.GroupValue.transform.SetParent(gameManager.Tower.transform);
    }

    /// <summary>
    /// Turns the tower to the edge view, splits the tiles merged by the edge action and turns it back
    /// </summary>
    IEnumerator C_SplitEdge()
    {
        LeanTween.rotateY(gameManager.Tower, inputManager.edgePerspective.y, rewindEdgeTurn);
        yield return new WaitForSeconds(rewindEdgeTurn);

        // Edge merges are split while the tower faces the edge view, and the tower then turns back
        // to the isometric view.
        for (int i = ActionList[RewindAction].EdgeMergeTileIndex.Count-1;i >=0; i--)
        {
            int mergeIndex = ActionList[RewindAction].EdgeMergeTileIndex[i][0];
            List<Shapes> mergeShapes = ActionList[RewindAction].EdgeMergeTileShapes[i];
            List<float> mergeValues = ActionList[RewindAction].EdgeMergeTileValues[i];
            Directions mergeDirection = ActionList[RewindAction].EdgeMergeTileDirection[i][0];
            yield return StartCoroutine(C_SplitTile(mergeIndex, mergeShapes, mergeValues, mergeDirection));
        }

        LeanTween.rotateY(gameManager.Tower, inputManager.isoPerspective.y, rewindEdgeTurn);
        yield return new WaitForSeconds(rewindEdgeTurn);
    }
    #endregion

    #region Void Functions - Override, Resync
    /// <summary>
    /// Appends the given actions and action values to the recorded lists
    /// </summary>
    /// <param name="newActions"></param>
    /// <param name="newActionValues"></param>
    public void OverrideActions(List<Action> newActions, List<int> newActionValues)
    {
        // Both lists are appended to, not replaced. CurrentAction is left as it was, so a caller
        // uses ResyncCurrentAction to realign it.
        for (int i = 0; i < newActions.Count; i++)
        {
            ActionList.Add(newActions[i]);
        }

        for(int i = 0;i<newActionValues.Count;i++)
        {
            ActionValues.Add(newActionValues[i]);
        }
    }

    /// <summary>
    /// Resets current action to new value based
    /// </summary>
    public void ResyncCurrentAction()
    {
        CurrentAction = ActionList.Count - 1;
    }
    #endregion
}
