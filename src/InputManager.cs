/*
 * Turns single-finger touch gestures into tower actions. Vertical swipes that start outside a
 * central dead zone move the bottom or top tile to the other end of the tower. A right swipe turns
 * the tower towards an edge view, a touch on a tile starts selecting adjacent tiles for a group,
 * and two quick taps trigger a double-tap action. Update only handles input while
 * gameManager.InputReady is set: touch Began records the start, Moved/Stationary classifies the
 * gesture into InputType, and Ended commits or rolls it back. While InputType holds a swap, edge
 * or grouping state, Update also animates it every frame, until ResetSwapping, ResetInput or
 * C_EndEdgeMode sets it back to Idle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class InputManager : MonoBehaviour {

	private GameManager gameManager;
	private CameraManager cameraManager;
	private SkinManager skinManager;
	private ActionsManager actionManager;
	private TutorialManager tutorialManager;

	[HideInInspector]
	public BackgroundManager backgroundManager;
	private AudioManager audioManager;
	private SettingsManager settingsManager;

	[HideInInspector]
	public GameObject MoveTowerHolder;
	[HideInInspector]
	public Shader TransparentZOff;
	[HideInInspector]
	public Camera ScreenCamera;
	[HideInInspector]
	public GameObject SquareShadowTile;
	[HideInInspector]
	public GameObject RectangleShadowTile;
	[HideInInspector]
	public GameObject TriangleShadowTile;
	[HideInInspector]
	public GameObject CircleShadowTile;
	[HideInInspector]
	public GameObject Tower;

	/// <summary>
	/// Each flag enables one gesture. With ControlDoubleTap off the tap counter never rises. With
	/// ControlSwipeUp/Down off, swipes in that direction are ignored. With ControlEdge off, right
	/// swipes are ignored. With ControlGrouping off, touching a tile never starts a group.
	/// </summary>
	[Header("Control Locking")]
	public bool ControlDoubleTap;
	public bool ControlSwipeUp;
	public bool ControlSwipeDown;
	public bool ControlGrouping;
	public bool ControlEdge;

	[Header("---------------")]
	[Space(10)]
	private Vector3 mouseStartPosition;
	private Vector3 mouseEndPosition;
	private Vector3 mouseCurrentPosition;
	private Vector3 mouseLastPosition;
	private Vector3 mouseDelta;

	public InputTypes InputType;
	public SwipeDirections SwipeDirection;

	/// <summary>
	/// X reference for grouping. The dot is clamped at or left of it, tiles are only picked while
	/// the dot is right of it minus 0.55, and the confirmation label sits 1.3 to its left.
	/// </summary>
	[HideInInspector]
	public float towerXAlignment;

	/// <summary>
	/// Screen pixels of vertical finger travel that map to a complete swap, from pulling the tile
	/// out to pushing it back in at the other end.
	/// </summary>
	private float verticalSwipeDistance = 500f;
	/// <summary>
	/// Screen pixels of rightward finger travel that turn the tower fully from isoPerspective to
	/// edgePerspective.
	/// </summary>
	private float horizontalSwipeDistance = 200f;
	/// <summary>
	/// Screen pixels of downward travel, after the full turn, that carry the edge dot from the
	/// corner holder to the confirmation holder.
	/// </summary>
	private float verticalSwipeDistanceEdge = 200f;
	/// <summary>
	/// Depth (local z) the swapped tile is pulled out to, and also the length of each out and in
	/// leg of the swap path.
	/// </summary>
	private float cornerPoint = 1f;
	/// <summary>
	/// Base MoveTowards step per frame for the swap animation; SwappingTile raises it with the tile
	/// count.
	/// </summary>
	private float swapSpeed = 0.1f;
	/// <summary>
	/// Minimum per-frame vertical touch delta, in pixels, that counts as a swipe. SetSensitivity
	/// lowers it as the user setting rises.
	/// </summary>
	public float sensitivity = 25f;
	/// <summary>
	/// At 1, a finger moving up means Up. Any other value inverts the mapping and the
	/// mouseEndPosition direction.
	/// </summary>
	public float swapDirectionToggle = 1f;
	private float doubleTapCooldownTime = 0.5f;

	[HideInInspector]
	public Vector3 isoPerspective = new Vector3(0, 330, 0);
	[HideInInspector]
	public Vector3 edgePerspective = new Vector3(0, 310, 0);

	public GameObject swapTile;
	private GameObject swapShadow;
	private float normalizedMousePosition;
	private float totalSwapDistance;
	private float tileGap;
	private float gameTileCount;

	public bool swapAuto;
	private Vector3 moveToPoint;

	private Vector3 clampBottomTower;
	private Vector3 clampTopTower;
	private Vector3 startSwapPosition;
	private Vector3 endSwapPosition;
	private Vector3 moveTowerTowardsPoint;

	/// <summary>
	/// tapCount counts taps inside the double-tap window. doubleTapCooldown is the time left in
	/// that window.
	/// </summary>
	private int tapCount;
	private float doubleTapCooldown;
	/// <summary>
	/// Screen-x band (pixels) where a touch that starts there cannot begin a vertical swap;
	/// SetUpDeadZone fills it.
	/// </summary>
	private float deadZoneMin;
	private float deadZoneMax;

	private Vector3 doubleTapPosition;

	[HideInInspector]
	public Image GroupingIndicator;
	[HideInInspector]
	public Image GroupDot;
	[HideInInspector]
	public Image GroupConfirmation;
	[HideInInspector]
	public Canvas GroupValue;
	[HideInInspector]
	public RectTransform GroupHolderPosition;
	[HideInInspector]
	public RectTransform GroupIndicatorValue;
	[HideInInspector]
	public RectTransform GroupIndicatorMask;
	/// <summary>
	/// Tiles picked for the group, in picking order; each is next to the previous one in
	/// gameManager.GameTiles.
	/// </summary>
	public List<GameObject> GroupTiles;
	private GameObject groupingStartTile;
	/// <summary>
	/// Handles to running coroutines, kept so C_CancelGroupPreparing can stop them.
	/// </summary>
	private IEnumerator c_GroupPreparing;
	private IEnumerator c_SetGroupStartTile;
	/// <summary>
	/// dotInHolder is true when the dragged group dot reaches the holder on the left, which lets a
	/// release commit the group. canPlaySelection silences the selection sound for the first tile
	/// of a group.
	/// </summary>
	private bool dotInHolder;
	private bool canPlaySelection;

	[HideInInspector]
	public RectTransform EdgeMode;
	[HideInInspector]
	public RectTransform EdgeDot;
	[HideInInspector]
	public Image EdgeHorizontalLine;
	[HideInInspector]
	public Image EdgeVerticalLine;
	[HideInInspector]
	public RectTransform EdgeCornerHolder;
	[HideInInspector]
	public RectTransform EdgeConfirmationHolder;

	private Vector3 startEdgePosition;
	private Vector3 endEdgePosition;
	/// <summary>
	/// edgeAvailable is whether gameManager reports an edge merge, and it gates the vertical stage
	/// of the edge gesture. edgeDotInHolder arms the commit on release. edgeStarted makes the swipe
	/// sound play once per gesture.
	/// </summary>
	private bool edgeAvailable;
	private bool edgeDotInHolder;
	private bool edgeStarted;

	/// <summary>
	/// Direction of the latest finger movement, set per frame by DetermineInput; HandleInput reads
	/// it to choose where an unfinished swap returns to.
	/// </summary>
	public enum SwipeDirections {
		Idle,
		Up,
		Down,
		Right,
		Left
	}

	// Use this for initialization
	void Start () {
		// The managers are sibling components on this GameObject, except the camera manager, which
		// lives on the main camera. Update dereferences gameManager, so this must run first.
		gameManager = GetComponent<GameManager> ();
		cameraManager = Camera.main.GetComponent<CameraManager> ();
		skinManager = GetComponent<SkinManager> ();
		actionManager = GetComponent<ActionsManager> ();
		tutorialManager = GetComponent<TutorialManager> ();
		audioManager = GetComponent<AudioManager> ();
		settingsManager = GetComponent<SettingsManager> ();
	}
	
	// Update is called once per frame
	void Update () {
		// Only the first touch is read. Began resets the gesture, Moved and Stationary reclassify
		// it each frame, and Ended commits it.
		if (gameManager.InputReady) {
			if (Input.touchCount > 0) {
				if (Input.GetTouch (0).phase == TouchPhase.Began) {
					SwipeDirection = SwipeDirections.Idle;
					ResetStartMousePositions ();
					// Starts the tile-touch check for grouping at the very start of each touch,
					// before any movement is classified.
					SetGroupStartTile ();
				}
				if (Input.GetTouch (0).phase == TouchPhase.Moved || Input.GetTouch (0).phase == TouchPhase.Stationary) {
					mouseCurrentPosition = Input.GetTouch(0).position;
					DetermineInput ();
				}
				if (Input.GetTouch(0).phase == TouchPhase.Ended) {
					HandleInput ();
				}
			}

			// Per-frame animation of the current mode runs even without a touch, so a released
			// swap can finish on its own through swapAuto.
			if (swapTile != null && (InputType == InputTypes.SwapDown || InputType == InputTypes.SwapUp)) {
				SwappingTile ();
			} else if (InputType == InputTypes.Edge && swapTile == null) {
				MoveToEdge ();
				if (edgeDotInHolder) {
					BlinkEdgeTiles ();
				}
			} else if (InputType == InputTypes.Grouping) {
				BlinkGroupTiles ();
			}
		}

		// Runs outside the InputReady check, so the double-tap window keeps expiring while input
		// is blocked.
		DoubleTapCooldown ();
	}

	public void SetOffset(float offset) {
		towerXAlignment = offset;
	}

	public void SetUpDeadZone() {
		// Screen.width / 2 is integer division. For a 1080-pixel-wide screen the default band is
		// 540 ± 162, which is 378 to 702 pixels.
		if (skinManager.CurrentSkinData.SkinName != Skins.Karasawa) {
			deadZoneMin = Screen.width / 2 - Screen.width * 0.15f;
			deadZoneMax = Screen.width / 2 + Screen.width * 0.15f;
		} else {
			// The Karasawa skin uses an off-centre band from 55% to 78% of the width instead.
			deadZoneMin = Screen.width / 2 + Screen.width * 0.05f;
			deadZoneMax = Screen.width / 2 + Screen.width * 0.28f;
		}
	}

	public void ResetStartMousePositions() {
		mouseStartPosition = Input.GetTouch (0).position;
	}

	/// <summary>
	/// Called every frame while the finger moves or rests. It classifies the last frame's delta
	/// into SwipeDirection, turns the first usable direction into an InputType while Idle, then
	/// keeps the chosen mode updated.
	/// </summary>
	public void DetermineInput() {
		
		if (Input.touchCount > 0) {
			mouseDelta = Input.GetTouch (0).deltaPosition;
		}

		bool noSwapZone = true;

		// Only the touch's start x counts. A finger that begins inside the band can never start a
		// vertical swap, however far it moves.
		if (mouseStartPosition.x < deadZoneMin || mouseStartPosition.x > deadZoneMax) {
			noSwapZone = false;
		}

		// A resting finger resets SwipeDirection to Idle but keeps any InputType already chosen. A
		// release after resting sends an unfinished swap back to its start.
		if (mouseDelta == Vector3.zero) {
			SwipeDirection = SwipeDirections.Idle;
		} else if (Mathf.Abs (mouseDelta.y) > Mathf.Abs (mouseDelta.x)) {
			// Vertical movement only counts past the sensitivity threshold. With the default of
			// 25, a 20-pixel move in one frame leaves the previous direction unchanged.
			if (mouseDelta.y > sensitivity && ControlSwipeUp && !noSwapZone) {
				if (swapDirectionToggle == 1f) {
					SwipeDirection = SwipeDirections.Up;
				} else {
					SwipeDirection = SwipeDirections.Down;
				}
			}
			else if (mouseDelta.y < -sensitivity && ControlSwipeDown && !noSwapZone) {
				if (swapDirectionToggle == 1f) {
					SwipeDirection = SwipeDirections.Down;
				} else {
					SwipeDirection = SwipeDirections.Up;
				}
			}
		}
		else if (Mathf.Abs (mouseDelta.x) > Mathf.Abs (mouseDelta.y) && InputType == InputTypes.Idle) {
			if (mouseDelta.x > 8f && ControlEdge) {
				SwipeDirection = SwipeDirections.Right;
			} else if (mouseDelta.x < 0f) {
				SwipeDirection = SwipeDirections.Left;
			}
		}

		// Up selects SwapDown, which takes the last tile in GameTiles. Down selects SwapUp, which
		// takes the first. Both need at least two tiles.
		if (InputType == InputTypes.Idle) {
			if (SwipeDirection == SwipeDirections.Up && gameManager.GameTiles.Count > 1) {
				InputType = InputTypes.SwapDown;
			} else if (SwipeDirection == SwipeDirections.Down && gameManager.GameTiles.Count > 1) {
				InputType = InputTypes.SwapUp;
			} else if (SwipeDirection == SwipeDirections.Right && InputType == InputTypes.Idle) {
				backgroundManager.StartingEdgeMode ();
				InputType = InputTypes.Edge;
			}
		}

		if (InputType == InputTypes.Grouping) {
			UpdateGroupTiles ();
		} else if (InputType == InputTypes.SwapUp || InputType == InputTypes.SwapDown) {
			// The swap tile and its path are fixed once, on the first frame of the swap. Later
			// frames only move the finger position that SwappingTile reads.
			if (swapTile == null) {
				SetSwappingTile ();
			}
		} else if (InputType == InputTypes.Edge) {
			StartEdgeMode ();
		}
	}

	/// <summary>
	/// Runs on touch end. It stops any pending grouping start, then commits or abandons whatever
	/// mode the gesture reached; a plain Idle release counts as a tap.
	/// </summary>
	public void HandleInput() {
		CancelGroupPreparing (true);
		edgeStarted = false;

		if (InputType == InputTypes.Idle) {
			Tapped ();
		} else if (InputType == InputTypes.Grouping) {
			InputType = InputTypes.Idle;
			// A group is only created when the dot was dragged into the holder and at least two
			// tiles are picked. Otherwise the selection is cleared with no action recorded.
			if (dotInHolder && GroupTiles.Count > 1) {
				actionManager.CreateNewAction (InputTypes.Grouping);
				gameManager.GroupTiles (GroupTiles);
				ShowGroupDot (false);
				ShowGroupConfirmation (false);
			} else {
				ClearGroupTiles ();
			}
		} else if (InputType == InputTypes.GroupPreparing) {
			InputType = InputTypes.Idle;
		}
		else if (InputType == InputTypes.Edge) {
			ShowEdgeMode (false);
			// The edge commits only when the tower reached the full edge angle, which TurnTower
			// produces at percentage 1 (read back from the rotation within float error), and the
			// dot is in the confirmation holder.
			if (Mathf.Approximately (Tower.transform.eulerAngles.y, edgePerspective.y) && edgeDotInHolder) {
				actionManager.CreateNewAction (InputTypes.Edge);
				gameManager.Edge (true);
			} else {
				gameManager.Edge (false);
			}
		} else {
			// Once swapAuto is set the release has nothing to decide; SwappingTile drives the tile
			// to its target and CheckAutoComplete finishes.
			if (!swapAuto) {
				if (InputType == InputTypes.SwapDown || InputType == InputTypes.SwapUp) {
					// The tutorial is told the direction the finger moved. That is the reverse of
					// the tile's InputType when swapDirectionToggle is 1.
					if (CheckSwappingComplete ()) {
						if (InputType == InputTypes.SwapUp) {
							if (swapDirectionToggle == 1f) {
								tutorialManager.SwipedDown ();
							} else {
								tutorialManager.SwipedUp ();
							}
						}
						if (InputType == InputTypes.SwapDown) {
							if (swapDirectionToggle == 1f) {
								tutorialManager.SwipedUp ();
							} else {
								tutorialManager.SwipedDown ();
							}
						}
						gameManager.SwapTile (swapTile, true);
						actionManager.CreateNewAction (InputType);
					} else {
						// fromPoint is the lower of the two path ends and toPoint the higher. The
						// last swipe direction chooses which end the tile finishes at. If the
						// direction is Left or Right, moveToPoint keeps its last value.
						Vector3 fromPoint = Vector3.zero;
						Vector3 toPoint = Vector3.zero;
						if (startSwapPosition.y > endSwapPosition.y) {
							toPoint = startSwapPosition;
							fromPoint = endSwapPosition;
						} else {
							toPoint = endSwapPosition;
							fromPoint = startSwapPosition;
						}
						if (SwipeDirection == SwipeDirections.Up) {
							moveToPoint = fromPoint;
						} else if (SwipeDirection == SwipeDirections.Down) {
							moveToPoint = toPoint;
						} else if (SwipeDirection == SwipeDirections.Idle) {
							moveToPoint = startSwapPosition;
						}
						swapAuto = true;
					}
				}
			}
		}
	}

	public void Tapped() {
		
		// The count is only raised when double tap is enabled, so with it off neither branch below
		// can fire.
		if (ControlDoubleTap) {
			tapCount++;
		}

		if (tapCount == 1) {
			doubleTapPosition = mouseStartPosition;
			doubleTapCooldown = doubleTapCooldownTime;
		} else if (tapCount == 2 && Mathf.Abs (Vector2.Distance (mouseStartPosition, doubleTapPosition)) <= 130f) {
			actionManager.CreateNewAction (InputTypes.DoubleTap);
			tapCount = 0;
			CancelGroupPreparing (true);
			gameManager.DoubleTapped ();
			tutorialManager.DoubleTapped ();
		}
	}

	public void DoubleTapCooldown() {
		// Counts the window down by frame time and clears the tap count when it runs out.
		if (doubleTapCooldown > 0f) {
			doubleTapCooldown -= Time.deltaTime;
			if (doubleTapCooldown <= 0f) {
				tapCount = 0;
			}
		}
	}

	/// <summary>
	/// Picks the tile to swap and builds its path in tower-local space, from the ground to ground
	/// plus tower height. It also fixes the finger target 500 pixels away. SwapUp moves the first
	/// tile from bottom to top; SwapDown moves the last tile from top to bottom.
	/// </summary>
	public void SetSwappingTile() {
		if (InputType == InputTypes.SwapUp) {
			swapTile = gameManager.GameTiles [0];
			clampBottomTower = cameraManager.GetGroundPosition ();
			clampTopTower = new Vector3 (clampBottomTower.x, clampBottomTower.y + gameManager.GetTowerHeight (swapTile), clampBottomTower.z);
			// For SwapUp with the toggle at 1, the full swap is reached when the finger is 500
			// pixels below where it started, matching the downward swipe that chose SwapUp.
			mouseEndPosition = new Vector3 (mouseStartPosition.x, mouseStartPosition.y - (swapDirectionToggle * verticalSwipeDistance), mouseStartPosition.z);
		
			startSwapPosition = clampBottomTower;
			endSwapPosition = clampTopTower;

		} else if (InputType == InputTypes.SwapDown) {
			swapTile = gameManager.GameTiles [gameManager.GameTiles.Count - 1];
			clampBottomTower = cameraManager.GetGroundPosition ();
			clampTopTower = new Vector3 (clampBottomTower.x, clampBottomTower.y + gameManager.GetTowerHeight (swapTile), clampBottomTower.z);
			mouseEndPosition = new Vector3 (mouseStartPosition.x, mouseStartPosition.y + (swapDirectionToggle * verticalSwipeDistance), mouseStartPosition.z);

			startSwapPosition = clampTopTower;
			endSwapPosition =  clampBottomTower;
		}

		gameTileCount = gameManager.GetGameTileCount ();
		// Path length is out, up or down, and back in. For a tower height of 4 and a cornerPoint
		// of 1, this is 1 + 4 + 1 = 6.
		totalSwapDistance = (cornerPoint * 2f) + Mathf.Abs(startSwapPosition.y - endSwapPosition.y);

		// The tile is handed to gameManager before its height is read. The height becomes tileGap,
		// the distance the rest of the tower shifts to close the gap.
		gameManager.PlaceTilesIntoHolder (swapTile);
		tileGap = swapTile.GetComponent<GameTile> ().TileHeight;

		GameTile swappingTile = swapTile.GetComponent<GameTile> ();
		GameObject tileShadow = null;
		Vector3 tileRotation = new Vector3 (90, 0, 0);

		if (swappingTile.Shape == Shapes.Square) {
			tileShadow = SquareShadowTile;
		} else if (swappingTile.Shape == Shapes.Rectangle) {
			tileShadow = RectangleShadowTile;
		}else if (swappingTile.Shape == Shapes.Triangle) {
			tileShadow = TriangleShadowTile;
			tileRotation = new Vector3 (-90, 0, 0);
		} else if (swappingTile.Shape == Shapes.Circle) {
			tileShadow = CircleShadowTile;
			tileRotation = new Vector3 (0, 0, 0);
		}
	}

	/// <summary>
	/// Runs every frame during a swap. In manual mode the finger's progress toward mouseEndPosition
	/// is mapped onto the three-leg path. The tile and the tower holder are then stepped toward
	/// their targets, and completion is checked.
	/// </summary>
	public void SwappingTile() {
		Transform swapTransform = swapTile.transform;
		
		if (!swapAuto) {
			// Progress is clamped to 0..1. Half of the 500-pixel travel gives 0.5, so on a 6-unit
			// path the raw point is 3.
			normalizedMousePosition = Mathf.Clamp ((mouseCurrentPosition.y - mouseStartPosition.y) / (mouseEndPosition.y - mouseStartPosition.y), 0f, 1f);
			float rawSwapPoint = totalSwapDistance * normalizedMousePosition;

			if (rawSwapPoint < cornerPoint) {
				moveToPoint = new Vector3 (swapTransform.localPosition.x, startSwapPosition.y, rawSwapPoint);
			}
			// Middle leg. With raw 3 and a cornerPoint of 1, swapY is 2, so the target is 2 units
			// above the start for SwapUp or 2 below for SwapDown, at full pull-out depth.
			if (rawSwapPoint >= cornerPoint && rawSwapPoint <= totalSwapDistance - cornerPoint) {
				float swapY = rawSwapPoint - cornerPoint;
				float multi = 0f;
				if (InputType == InputTypes.SwapUp) {
					multi = 1;
				} else if (InputType == InputTypes.SwapDown) {
					multi = -1;
				}
				moveToPoint = new Vector3 (swapTransform.localPosition.x, startSwapPosition.y + (swapY * multi), cornerPoint);
			}
			if (rawSwapPoint > totalSwapDistance - cornerPoint) {
				// swapZ is negative here, so z goes from cornerPoint back down to 0 on the final
				// leg.
				float swapZ = totalSwapDistance - cornerPoint - rawSwapPoint;
				// With raw 5.5 on a 6-unit path, swapZ = 6 - 1 - 5.5 = -0.5, giving a target depth
				// of 0.5 at the end height.
				moveToPoint = new Vector3 (swapTransform.localPosition.x, endSwapPosition.y, cornerPoint + swapZ);
			}
		}

		// Bigger towers animate faster. With 10 tiles the step is 0.1 + 0.5 = 0.6 units per frame.
		float finalSwapSpeed = swapSpeed + (gameTileCount * 0.05f);

		Vector3 tilePosition = swapTransform.localPosition;
		Vector3 tileMovingTowardsPoint = Vector3.zero;

		// The tile follows an L-shaped route. At the target height it only moves in depth.
		// Otherwise it first slides out to cornerPoint depth (with 0.001 tolerance) and only then
		// changes height, so it never cuts through the tower.
		if (moveToPoint.y == tilePosition.y) {
			tileMovingTowardsPoint = new Vector3 (tilePosition.x, tilePosition.y, moveToPoint.z);
		} else if (moveToPoint.y != tilePosition.y) {
			if (tilePosition.z >= cornerPoint - 0.001f) {
				tileMovingTowardsPoint = new Vector3 (tilePosition.x, moveToPoint.y, cornerPoint);
			}
			else if (tilePosition.z < cornerPoint - 0.001f) {
				tileMovingTowardsPoint = new Vector3 (tilePosition.x, tilePosition.y, cornerPoint);
			}
		}

		float baseTowerPosition = 0f;

		// In auto mode, once the tile is pulled out, the tower shift snaps to all or nothing by
		// the target end. Otherwise the shift follows the fraction of the height the tile has
		// covered.
		if (swapAuto && swapTile.transform.localPosition.z == cornerPoint) {
			if (moveToPoint.y == endSwapPosition.y) {
				baseTowerPosition = 1f;
			}
		} else {
			baseTowerPosition = (swapTile.transform.localPosition.y - startSwapPosition.y) / (endSwapPosition.y - startSwapPosition.y);
		}

		// The rest of the tower moves the opposite way to the tile by one tile height times the
		// fraction. With a tileGap of 0.5 at fraction 0.4, SwapUp targets -0.2.
		if (InputType == InputTypes.SwapUp) {
			moveTowerTowardsPoint = new Vector3 (0, tileGap * baseTowerPosition * -1f);
		} else if (InputType == InputTypes.SwapDown) {
			moveTowerTowardsPoint = new Vector3 (0, tileGap * baseTowerPosition);
		}

		swapTransform.localPosition = Vector3.MoveTowards (swapTransform.localPosition, tileMovingTowardsPoint, finalSwapSpeed);
		MoveTowerHolder.transform.localPosition = Vector3.MoveTowards (MoveTowerHolder.transform.localPosition, moveTowerTowardsPoint, finalSwapSpeed);

		float towerDirection = InputType == InputTypes.SwapUp ? -1 : 1;
		backgroundManager.MovingTower (baseTowerPosition, finalSwapSpeed, towerDirection);

		if (swapAuto) {
			CheckAutoComplete ();
		} else {
			// In manual mode the result is ignored here; this only makes the tile blink at the
			// end, and HandleInput commits on release.
			CheckSwappingComplete ();
		}
	}

	public bool CheckSwappingComplete() {
		bool swappingComplete = false;
		// The exact y equality works because MoveTowards lands exactly on its target once within
		// one step.
		if (swapTile.transform.localPosition.z <= 0.01f) {
			if (swapTile.transform.localPosition.y == endSwapPosition.y) {
				BlinkTile (swapTile);
				swappingComplete = true;
			}
		}
		return swappingComplete;
	}

	/// <summary>
	/// Finishes an automatic swap. It commits when the holder has shifted a full tileGap and the
	/// tile is back in at the end height. It rolls back through SwapTile(false) when the holder is
	/// at 0 and the tile is back in at the start height. Otherwise the animation continues next
	/// frame.
	/// </summary>
	public void CheckAutoComplete() {
		if (Mathf.Abs (MoveTowerHolder.transform.localPosition.y) == Mathf.Abs(tileGap)) {
			if (swapTile.transform.localPosition.z <= 0.01f) {
				if (swapTile.transform.localPosition.y == endSwapPosition.y) {
					if (InputType == InputTypes.SwapUp) {
						if (swapDirectionToggle == 1f) {
							tutorialManager.SwipedDown ();
						} else {
							tutorialManager.SwipedUp ();
						}
					}
					if (InputType == InputTypes.SwapDown) {
						if (swapDirectionToggle == 1f) {
							tutorialManager.SwipedUp ();
						} else {
							tutorialManager.SwipedDown ();
						}
					}
					actionManager.CreateNewAction (InputType);
					BlinkTile (swapTile);
					gameManager.SwapTile (swapTile, true);
					return;
				}
			}
		}
		if (Mathf.Abs (MoveTowerHolder.transform.localPosition.y) == 0 && swapTile.transform.localPosition.z <= 0.01f) {
			if (swapTile.transform.localPosition.y == startSwapPosition.y) {
				gameManager.SwapTile (swapTile, false);
			}
		}
	}

	/// <summary>
	/// Returns to Idle and clears the swap path, so the next swipe picks a fresh tile.
	/// mouseEndPosition is not cleared because SetSwappingTile rewrites it.
	/// </summary>
	public void ResetSwapping() {
		InputType = InputTypes.Idle;
		swapTile = null;
		Destroy (swapShadow);
		normalizedMousePosition = 0f;
		totalSwapDistance = 0f;
		tileGap = 0f;
		swapAuto = false;
		clampBottomTower = Vector3.zero;
		clampTopTower = Vector3.zero;
		startSwapPosition = Vector3.zero;
		endSwapPosition = Vector3.zero;
		moveToPoint = Vector3.zero;
	}

	public void ResetInput() {
		InputType = InputTypes.Idle;
	}

	/// <summary>
	/// Starts a swap without a finger and lets it run in auto mode. When the tower height is
	/// positive, both branches pick endSwapPosition (higher for SwapUp, lower for SwapDown), so the
	/// swap runs to completion.
	/// </summary>
	public void ForceSwap(InputTypes swapDirection) {
		InputType = swapDirection;
		SetSwappingTile ();

		Vector3 fromPoint = Vector3.zero;
		Vector3 toPoint = Vector3.zero;
		if (startSwapPosition.y > endSwapPosition.y) {
			toPoint = startSwapPosition;
			fromPoint = endSwapPosition;
		} else {
			toPoint = endSwapPosition;
			fromPoint = startSwapPosition;
		}
		if (swapDirection == InputTypes.SwapUp) {
			moveToPoint = toPoint;
		} else if (swapDirection == InputTypes.SwapDown) {
			moveToPoint = fromPoint;
		}
		swapAuto = true;
	}

	public void SetSensitivity(float percentage) {
		// Inverse scale. With a maxSensitivity of 50 and 0.2, the threshold is 40 pixels; at 1 it
		// is 0, so any vertical movement counts.
		sensitivity = settingsManager.maxSensitivity - (settingsManager.maxSensitivity*percentage);
	}

	public float GetSensitivity() {
		return sensitivity;
	}

	public GameObject CheckTileTouched() {
		// Only the first collider the ray meets is checked, so anything in front of a tile without
		// the GameTile tag hides it.
		Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
		RaycastHit hit;

		if (Physics.Raycast (ray, out hit)) {
			if (hit.transform.CompareTag ("GameTile")) {
				return hit.transform.gameObject;
			}
		}
		return null;
	}

	public void  SetGroupStartTile(bool returningAttempt = false) {
		// A new selection only starts when no group exists, there are at least two tiles and
		// grouping is enabled. If a group already exists, touching a tile only flashes the grouped
		// tile and plays a sound.
		if (!gameManager.GroupExist && gameManager.GameTiles.Count > 1 && ControlGrouping) {
			c_SetGroupStartTile = C_SetGroupStartTile (returningAttempt);
			StartCoroutine (c_SetGroupStartTile);
		} else if (gameManager.GroupExist && CheckTileTouched ()) {
			GameObject groupTile = gameManager.GetGroupTile ();
			BlinkGroupExist (groupTile);
			audioManager.PlayGroupExists ();
		}
	}

	/// <summary>
	/// After the first wait the timer holds one frame's time and exceeds the zero target, so
	/// grouping starts as soon as that wait ends. It aborts if another mode took over meanwhile.
	/// The indicator is moved to the tile's screen position in ScreenCamera space.
	/// </summary>
	IEnumerator C_SetGroupStartTile(bool returningAttempt) {
		GameObject tile = CheckTileTouched ();
		if (tile != null) {
			float timer = 0;
			float targetTime = 0;
			while (true) {
				if (InputType == InputTypes.Idle || InputType == InputTypes.GroupPreparing) {
					if (timer > targetTime) {
						groupingStartTile = tile;
						Vector3 screenPoint = Camera.main.WorldToScreenPoint (tile.transform.position);
						GroupingIndicator.transform.position = ScreenCamera.ScreenToWorldPoint (screenPoint);
						StartGrouping ();
						break;
					}
					timer += Time.deltaTime;
					yield return new WaitForEndOfFrame ();
				} else {
					break;
				}
			}
		} else if (tile == null && returningAttempt) {
			ResetStartMousePositions();
			CancelGroupPreparing (true);
		}
	}

	/// <summary>
	/// Shows the indicator at half scale and shrinks it to zero over 0.5 s. At 0.25 s the scale is
	/// (1 - 0.5) * 0.5 = 0.25. Sliding off the start tile cancels; holding past 0.5 s starts
	/// grouping.
	/// </summary>
	IEnumerator C_GroupPreparing() {
		InputType = InputTypes.GroupPreparing;

		LeanTween.alpha (GroupingIndicator.rectTransform, 1f, 0f);
		LeanTween.scale (GroupingIndicator.rectTransform, new Vector3 (0.5f, 0.5f, 0.5f), 0f);
		float timer = 0f;
		float targetTime = 0.5f;

		while (true) {
			float scale = (1 - (timer / targetTime)) * 0.5f;
			GroupingIndicator.transform.localScale = new Vector3 (scale, scale, scale);

			GameObject tile = CheckTileTouched ();
			if (tile != groupingStartTile) {
				CancelGroupPreparing (false);	
				break;
			}
			if (timer > targetTime) {
				StartGrouping ();
				break;
			}
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame ();
		}
	}

	public void CancelGroupPreparing(bool end) {
		StartCoroutine (C_CancelGroupPreparing (end));
	}

	/// <summary>
	/// Runs synchronously until its first yield. Without a stored preparing coroutine,
	/// groupingStartTile is cleared at once; with one, it is cleared a frame later, after the
	/// indicator is hidden.
	/// </summary>
	IEnumerator C_CancelGroupPreparing(bool end) {
		if (c_SetGroupStartTile != null) {
			StopCoroutine (c_SetGroupStartTile);
		}
		if (c_GroupPreparing != null) {
			StopCoroutine (c_GroupPreparing);
			LeanTween.alpha (GroupingIndicator.rectTransform, 0f, 0f);
			yield return null;
		}
		groupingStartTile = null;
	}

	public void StartGrouping() {
		InputType = InputTypes.Grouping;
		LeanTween.alpha (GroupingIndicator.rectTransform, 0f, 0f);
		// Marks the next UpdateGroupValue call as the first pick, so the group-start sound is not
		// followed by a selection sound.
		canPlaySelection = false;
		audioManager.PlayGroupStart ();
	}

	/// <summary>
	/// Runs every frame of the grouping gesture. The dot follows the finger within bounds, the
	/// confirmation label is shown once two tiles are picked, and whichever tile is under the
	/// finger is added or backtracked.
	/// </summary>
	public void UpdateGroupTiles() {
		if (!GroupDot.gameObject.activeSelf) {
			ShowGroupDot (true);
		}

		Vector3 mousePosition = Vector3.zero;
		if (Input.touchCount > 0) {
			mousePosition = Input.GetTouch (0).position;
		}
		Vector3 towerTopPosition = ScreenCamera.ScreenToWorldPoint (Camera.main.WorldToScreenPoint(gameManager.GameTiles[gameManager.GameTiles.Count - 1].transform.position));
		Vector3 towerBottomPosition = ScreenCamera.ScreenToWorldPoint (Camera.main.WorldToScreenPoint (gameManager.GameTiles [0].transform.position));

		float bottom = towerBottomPosition.y;
		float top = towerTopPosition.y;
		// Once the dot is left of the tower line its height is frozen, so dragging toward the
		// holder cannot change which row it points at.
		if (GroupDot.transform.position.x < towerXAlignment - 0.55f) {
			bottom = GroupDot.transform.position.y;
			top = GroupDot.transform.position.y;
		}
		float leftBoundary = GroupHolderPosition.transform.position.x;
		// With a single tile the dot cannot pass the tower line, so the holder, and with it a
		// commit, needs at least two tiles.
		if (GroupTiles.Count == 1) {
			leftBoundary = towerXAlignment - 0.55f;
		}
		GroupDot.transform.position = ScreenCamera.ScreenToWorldPoint (mousePosition);
		GroupDot.transform.position = new Vector3 (Mathf.Clamp (GroupDot.transform.position.x, leftBoundary, towerXAlignment), Mathf.Clamp(GroupDot.transform.position.y, bottom, top));

		if (GroupTiles.Count > 1) {
			if (!GroupConfirmation.gameObject.activeSelf) {
				ShowGroupConfirmation (true);
			}
			Vector3 confirmationXPos = ScreenCamera.ScreenToWorldPoint (Camera.main.WorldToScreenPoint (new Vector3 (towerXAlignment - 1.3f, 0f, 0)));
			GroupConfirmation.transform.position = new Vector3 (confirmationXPos.x, GroupDot.transform.position.y, 0);
		} else {
			if (GroupConfirmation.gameObject.activeSelf) {
				ShowGroupConfirmation (false);
			}
		}

		if (GroupDot.transform.position.x <= leftBoundary + 0.1f && GroupTiles.Count > 1) {
			dotInHolder = true;
		} else {
			dotInHolder = false;
		}

		GameObject hitTile = CheckTileTouched ();
		if (hitTile != null) {
			if (GroupDot.transform.position.x > towerXAlignment - 0.55f) {
				// Touching a picked tile other than the last removes the last one, one per frame,
				// so sliding back along the tower undoes picks.
				if (GroupTiles.Contains (hitTile)) {
					if (GroupTiles.IndexOf (hitTile) != GroupTiles.Count - 1) {
						GroupTiles [GroupTiles.Count - 1].GetComponent<GameTile> ().Selected (false);
						UpdateGroupValue (GroupTiles [GroupTiles.Count - 1], false);
						GroupTiles.RemoveAt (GroupTiles.Count - 1);
					}
					SetGroupValuePosition ();
					return;
				} else if (GroupTiles.Count >= 1) {
					int currentIndex = gameManager.GetTileIndex (hitTile);
					int lastIndex = gameManager.GetTileIndex (GroupTiles [GroupTiles.Count - 1]);

					// A tile that is not directly next to the last pick in tower order clears the
					// whole selection, and it is not added.
					if (Mathf.Abs (currentIndex - lastIndex) != 1) {
						ClearGroupTiles ();
						return;
					}					
				}
				// A sixth tile starts a new selection containing only that tile.
				if (GroupTiles.Count == 5) {
					ClearGroupTiles ();
				}
				GroupTiles.Add (hitTile);
				hitTile.GetComponent<GameTile> ().Selected (true);
				UpdateGroupValue (hitTile, true);
				SetGroupValuePosition ();
			}
		}
	}

	public void SetGroupValuePosition(bool localOverride = false) {
		GroupValue.transform.localEulerAngles = Vector3.zero;
		GameObject highestTile = gameManager.GetHighestTile (GroupTiles);
		Vector3 highestTilePosition = highestTile.transform.position;

		if (localOverride) {
			highestTilePosition = highestTile.transform.localPosition;
		}

		float offset = 0;
		if (highestTile.GetComponent<GameTile> ().Shape == Shapes.Rectangle && skinManager.CurrentSkinData.SkinName != Skins.Quavolia) {
			offset = gameManager.rectangleOffset;
		}

		float gap = 1.4f;
		if (skinManager.CurrentSkinData.SkinName == Skins.Karasawa) {
			gap = 2.8f;
		}

		// The label is placed left of the highest grouped tile. Karasawa uses a wider gap, and
		// rectangles get an extra offset on every skin but Quavolia.
		GroupValue.transform.localPosition = new Vector3 (highestTilePosition.x - (gap + offset), highestTilePosition.y, 0.25f); 
	}

	public void UpdateGroupValue(GameObject tile, bool add) {
		Text groupValueText = GroupValue.GetComponentInChildren<Text> ();
		float currentGroupValue = 0;

		// The running total lives in the label text, with empty meaning 0. A label of 8 minus a
		// tile worth 3 becomes 5.
		if (groupValueText.text != String.Empty) {
			currentGroupValue = float.Parse (groupValueText.text); 
		}

		float tileValue = tile.GetComponent<GameTile> ().TileValue;
		if (!add) {
			tileValue = tileValue * -1;
		}

		groupValueText.text = (currentGroupValue + tileValue).ToString();

		// The first call after StartGrouping only re-arms the flag, so the first picked tile plays
		// no selection sound.
		if (canPlaySelection) {
			audioManager.PlayGroupSelection ();
		} else {
			canPlaySelection = true;
		}
	}

	public void ShowGroupValue(bool show) {
		if (show) {
			// Reads the value from the GameTile that GroupValue is currently parented under, so it
			// must sit under a tile before this is called.
			GroupValue.GetComponentInChildren<Text> ().text = GroupValue.gameObject.transform.parent.GetComponent<GameTile> ().TileValue.ToString ();
		} else {
			GroupValue.GetComponentInChildren<Text> ().text = String.Empty;
		}
	}

	public void ClearGroupTiles() {
		foreach (GameObject g in GroupTiles) {
			g.GetComponent<GameTile> ().Selected (false);
		}
		ResetGroupValue ();
	}

	public void ResetGroupValue() {
		GroupTiles.Clear ();
		GroupValue.GetComponentInChildren<Text> ().text = String.Empty;
		GroupValue.transform.SetParent (Tower.transform);
		ShowGroupDot (false);
		ShowGroupConfirmation (false);
		// SetParent keeps world positions, so detaching the value, recentring the mask and
		// reattaching moves only the mask back to (0, 0).
		GroupIndicatorValue.transform.SetParent (GroupIndicatorMask.transform.parent);
		GroupIndicatorMask.anchoredPosition = new Vector2 (0, 0);
		GroupIndicatorValue.transform.SetParent (GroupIndicatorMask.transform);
	}

	public void ShowGroupDot(bool show) {
		GroupDot.gameObject.SetActive (show);
	}

	public void ShowGroupConfirmation(bool show) {
		GroupConfirmation.gameObject.SetActive (show);
	}

	public void BlinkGroupTiles() {
		// Blinks only while a release would commit the group.
		if (dotInHolder) {
			foreach (GameObject tile in GroupTiles) {
				BlinkGroupTile (tile);
			}
		}
	}

	/// <summary>
	/// Called every frame of the edge gesture. The sound plays once per touch (HandleInput clears
	/// edgeStarted), while edge availability and the 200-pixel target are refreshed each frame from
	/// the touch start.
	/// </summary>
	public void StartEdgeMode() {
		if (!edgeStarted) {
			audioManager.PlayEdgeSwipe ();
			edgeStarted = true;
		}
		edgeAvailable = gameManager.CheckForEdgeMerge ();

		startEdgePosition = mouseStartPosition;
		endEdgePosition = new Vector3 (mouseStartPosition.x + horizontalSwipeDistance, mouseStartPosition.y, mouseStartPosition.z);
		Vector3 towerTopPosition = ScreenCamera.ScreenToWorldPoint (Camera.main.WorldToScreenPoint(gameManager.GameTiles [gameManager.GameTiles.Count - 1].transform.position));
		EdgeMode.transform.position = new Vector2 (1f, towerTopPosition.y);

		ShowEdgeMode (true);
	}

	/// <summary>
	/// Two stages. First, rightward finger progress over 200 pixels turns the tower and moves the
	/// dot along the corner row. After the dot reaches the corner, and only when an edge merge is
	/// available, downward progress over 200 pixels drags the dot toward the confirmation holder.
	/// </summary>
	public void MoveToEdge() {
		if (EdgeDot.anchoredPosition.x <= EdgeCornerHolder.anchoredPosition.x) {
			if (EdgeDot.anchoredPosition.y == EdgeCornerHolder.anchoredPosition.y) {
				// With 100 pixels of travel, percentage is 0.5. The dot sits halfway to the
				// corner, and the tower is at 330 - 20 * 0.5 = 320 degrees.
				float percentage = Mathf.Clamp ((mouseCurrentPosition.x - startEdgePosition.x) / (endEdgePosition.x - startEdgePosition.x), 0, 1f);
				TurnTower (percentage);
				MaskTiles (percentage);
				EdgeDot.anchoredPosition = new Vector2 (percentage * EdgeCornerHolder.anchoredPosition.x, 0);
			}
		}

		// Exact equality holds only at full horizontal progress, since the dot x is then set to
		// exactly the corner's x.
		if (EdgeDot.anchoredPosition.x == EdgeCornerHolder.anchoredPosition.x && edgeAvailable) {
			float startPosition = startEdgePosition.y;
			float endPosition = startEdgePosition.y - verticalSwipeDistanceEdge;
			float percentage = Mathf.Clamp ((mouseCurrentPosition.y - startPosition) / (endPosition - startPosition), 0, 1f);
			EdgeDot.anchoredPosition = new Vector2 (EdgeCornerHolder.anchoredPosition.x, EdgeCornerHolder.anchoredPosition.y + ((EdgeConfirmationHolder.anchoredPosition.y - EdgeCornerHolder.anchoredPosition.y) * percentage));
			EdgeVerticalLine.gameObject.SetActive (true);
			EdgeConfirmationHolder.gameObject.SetActive (true);
		}

		float holderTolerance = 5f;

		// The release arms once the dot is within 5 units of the confirmation holder's y.
		if (EdgeDot.anchoredPosition.y <= EdgeConfirmationHolder.anchoredPosition.y + holderTolerance) {
			edgeDotInHolder = true;
		} else {
			edgeDotInHolder = false;
		}
	}

	public void TurnTower(float percentage) {
		// Linear turn from 330 at 0 to 310 at 1; the background is kept in step.
		float newRotation = isoPerspective.y - ((isoPerspective.y - edgePerspective.y) * percentage);
		Tower.transform.eulerAngles = new Vector3 (0, newRotation, 0);
		backgroundManager.TurningTower (percentage);
	}

	public void MaskTiles(float percentage) {
		for (int i = 0; i < gameManager.GameTiles.Count; i++) {
			gameManager.GameTiles[i].GetComponent<GameTile>().MoveMask(percentage);
		}
	}

	public void EndEdgeMode() {
		StartCoroutine (C_EndEdgeMode ());
	}

	public IEnumerator C_EndEdgeMode() {
		InputType = InputTypes.Idle;
		EdgeDot.anchoredPosition = Vector3.zero;
		// Duration is 0.05 s per degree still to unwind. From the full 310 turn that is 20 * 0.05
		// = 1 s, shared by the mask reset, the tower tween and the background.
		float time = (isoPerspective.y - Tower.transform.eulerAngles.y) * 0.05f;
		ResetTileMask (time);
		LeanTween.rotateY (Tower, isoPerspective.y, time).setEase (LeanTweenType.easeOutQuad);
		backgroundManager.ResetTurnTower (time);
		yield return new WaitForSeconds (time);
	}

	public void ResetTileMask(float time) {
		for (int i = 0; i < gameManager.GameTiles.Count; i++) {
			gameManager.GameTiles[i].GetComponent<GameTile>().ResetMask(time);
		}
	}

	public void ShowEdgeMode(bool show) {
		// Always hides the vertical stage. StartEdgeMode calls this each frame before MoveToEdge
		// in the same Update, which switches the stage back on while it applies, so nothing
		// flickers.
		EdgeVerticalLine.gameObject.SetActive (false);
		EdgeConfirmationHolder.gameObject.SetActive (false);
		EdgeMode.gameObject.SetActive (show);
	}

	public void BlinkEdgeTiles() {
		List<GameTile> matchingTiles = gameManager.GetMatchingEdgeTiles ();
		foreach (GameTile tile in matchingTiles) {
			BlinkTile (tile.gameObject);
		}
	}

	public void BlinkTile(GameObject blinkTile) {
		// GetComponentsInChildren includes the object itself, so the tile and every GameTile
		// beneath it blink together.
		GameTile[] blinkingTiles = blinkTile.GetComponentsInChildren<GameTile> ();
		foreach (GameTile currentTile in blinkingTiles) {
			currentTile.Blink ();
		}
	}

	public void BlinkGroupTile(GameObject blinkTile) {
		GameTile[] blinkingTiles = blinkTile.GetComponentsInChildren<GameTile> ();
		foreach (GameTile currentTile in blinkingTiles) {
			currentTile.BlinkGroup ();
		}
	}

	public void BlinkGroupExist(GameObject blinkTile) {
		GameTile[] blinkingTiles = blinkTile.GetComponentsInChildren<GameTile> ();
		foreach (GameTile currentTile in blinkingTiles) {
			currentTile.BlinkGroupExist ();
		}
	}

	public void ForceSpawn() {
	}
}
