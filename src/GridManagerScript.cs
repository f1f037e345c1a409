/*
 * Runs a 9x9 falling-block puzzle. It reads a level layout into the boardSlots grid, spawns tiles,
 * pieces, switches and doors, and then drives each turn from Update. Clicking a piece puts
 * destination markers along its row, and clicking a marker moves the piece there. The turn then
 * steps through the piece states MOVING, READY_TO_FALL, FALLING, MATCHING and DYING one phase at a
 * time, and adjacent pieces of the same type are killed. Falling and destination checks read
 * boardSlots while matching reads each piece's board position, so the two must be kept in step.
 */
using UnityEngine;

public class GridManagerScript : MonoBehaviour {

	/// <summary>
	/// Only MOVING_PIECES and WAITING_ON_MOVE do real work in Update. LOADING_LEVEL just logs, and
	/// GAME_FINISHED waits for a click to quit.
	/// </summary>
	enum eGameState { WAITING_ON_MOVE, MOVING_PIECES, LOADING_LEVEL, GAME_FINISHED }

	/// <summary>
	/// Prefabs cloned by loadLevel and createGamePieceDestinations. Each must carry the script that
	/// this class calls on it and the tag that the searches here look for, such as GamePiece,
	/// Destination, Tile, GameSwitch and Door.
	/// </summary>
	public GameObject tile;
	public GameObject gamePiece;
	public GameObject destination;
	public GameObject gameSwitch;
	public GameObject door;
	public Texture gameFinished;
	
	/// <summary>
	/// World position of slot (0,0). Awake sets it to (-20,-20) because boardSize/2 is the integer
	/// 4 and 4 times tileSize 5 is 20, which puts slot (4,4) on the origin.
	/// </summary>
	Vector2 bottomLeftBoardPosition;
	float tileSize = 5.0f;
	int boardSize = 9; //9x9

	/// <summary>
	/// Filled once at the end of loadLevel and not changed during a level, so loops over it pick
	/// pieces by their state rather than by their presence.
	/// </summary>
	GameObject[] gamePieces;
	GameObject selectedGamePiece;
	
	eGameState currentGameState = eGameState.MOVING_PIECES;

	/// <summary>
	/// Codes stored in boardSlots. Falling and destination scans treat VACANT and OPEN_DOOR as
	/// passable, while WALL (also used for closed doors) and GAMEPIECE block.
	/// </summary>
	public static int BOARD_SLOT_VACANT = 0;
	public static int BOARD_SLOT_WALL = 1;
	public static int BOARD_SLOT_GAMEPIECE = 2;
	public static int BOARD_SLOT_OPEN_DOOR = 4;

	/// <summary>
	/// Layout characters read by loadLevel. Only X, Y, A, B, C and S create objects, and any other
	/// character in the accepted byte range, such as '-', leaves its slot vacant.
	/// </summary>
	public static char LVL_VACANT = '-';
	public static char LVL_WALL = 'X'; //Brick Wall
	public static char LVL_DOOR = 'Y'; //Closed Door

	/// <summary>
	/// DYING and DEAD are also compared as types: getGamepieceAtBoardPosition ignores any piece
	/// whose type equals either of them.
	/// </summary>
	public static char LVL_GAMEPIECE_TYPE_UNDEFINED = 'U';
	public static char LVL_GAMEPIECE_TYPE_DYING = 'V';
	public static char LVL_GAMEPIECE_TYPE_DEAD = 'Z';
	public static char LVL_GAMEPIECE_TYPE_A = 'A';
	public static char LVL_GAMEPIECE_TYPE_B = 'B';
	public static char LVL_GAMEPIECE_TYPE_C = 'C';
	
	public static char LVL_GAMEPIECE_TYPE_SWITCH = 'S';
	
	int[,] boardSlots;
	int currentLevel;
	int levelCount = 4;
	string[] levelFilenames;

	/// <summary>
	/// Each animation frame moves a piece a fifth of its remaining distance and snaps it into place
	/// once it is within closeEnough. From one tile (5 units) away this takes 16 frames, since 5 ×
	/// 0.8^16 ≈ 0.14 is the first value under 0.15.
	/// </summary>
	float movingLerpFactor = 0.2f;
	float fallingLerpFactor = 0.2f;
	float closeEnough = 0.15f;
	
	bool makeBlocksFallAtEndOfTurn;
	/// <summary>
	/// Recounted on every MOVING_PIECES frame as the number of pieces whose state equals
	/// currentBlockProcessingState. Zero ends the current phase.
	/// </summary>
	int blocksInCurrentProcessingState;
	
	GamePieceScript.eGamePieceState currentBlockProcessingState = GamePieceScript.eGamePieceState.MOVING;
	
	void Awake() {
		bottomLeftBoardPosition = new Vector2(-boardSize/2 * tileSize, -boardSize/2 * tileSize);
		boardSlots = new int[boardSize, boardSize];
		
		levelFilenames = new string[levelCount];
		levelFilenames[0] = "level1";
		levelFilenames[1] = "level2";
		levelFilenames[2] = "level3";
		levelFilenames[3] = "level4";
		
		// loadLevel runs synchronously and ends by setting MOVING_PIECES, so LOADING_LEVEL only
		// holds during the call. currentLevel is still 0 here, so level1 loads first.
		currentGameState = eGameState.LOADING_LEVEL;
		loadLevel(levelFilenames[currentLevel]);
	}
		
	void Start() {
	}
	
	void Update() {

		// The number keys make their level the current one and load it, so the label, the restart
		// button and level advance follow it.
		if (Input.GetKeyUp(KeyCode.Alpha1)) {
			currentLevel = 0;
			loadLevel(levelFilenames[currentLevel]);
		}
		if (Input.GetKeyUp(KeyCode.Alpha2)) {
			currentLevel = 1;
			loadLevel(levelFilenames[currentLevel]);
		}
		if (Input.GetKeyUp(KeyCode.Alpha3)) {
			currentLevel = 2;
			loadLevel(levelFilenames[currentLevel]);
		}
		if (Input.GetKeyUp(KeyCode.Alpha4)) {
			currentLevel = 3;
			loadLevel(levelFilenames[currentLevel]);
		}
		if (Input.GetKeyUp(KeyCode.Alpha0)) {
			currentGameState = eGameState.GAME_FINISHED;
		}
				
		// Runs in every state, before the state dispatch below. A raycast with a zero direction
		// returns the collider under the clicked point. A restart leaves the state at
		// MOVING_PIECES, so the else-if chain below starts settling the new level on this same
		// frame.
		if(Input.GetMouseButtonUp(0)) {
			Vector3 v = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			RaycastHit2D hit = Physics2D.Raycast(new Vector2(v.x, v.y), Vector3.zero);
			if(hit) {
				if(hit.collider.gameObject.CompareTag("GameMenuButton")) {
					Debug.Log("Clicked on Game Menu Button.");
					hit.collider.gameObject.GetComponent<GameMenuButtonScript>().showMenu();
				} else if(hit.collider.gameObject.CompareTag("RestartLevelButton")) {
					Debug.Log("Clicked on Restart Level Button.");
					currentGameState = eGameState.LOADING_LEVEL;
					loadLevel(levelFilenames[currentLevel]);		
					Debug.Log("DERP.");
				}
			}
		}

		if(currentGameState==eGameState.WAITING_ON_MOVE) {
			if(Input.GetMouseButtonUp(0)) {
				Vector3 v = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				RaycastHit2D hit = Physics2D.Raycast(new Vector2(v.x, v.y), Vector3.zero);
				if(hit) {
					if(hit.collider.gameObject.CompareTag("GamePiece")) {
						
						// A DEAD piece cannot be selected. Old markers are cleared before new ones
						// are made, and since Destroy takes effect at the end of the frame, they
						// vanish after this click has been handled.
						if(hit.collider.gameObject.GetComponent<GamePieceScript>().getCurrentState()!=GamePieceScript.eGamePieceState.DEAD) {
							foreach(GameObject go in gamePieces) {
								go.GetComponent<GamePieceScript>().deselectPiece();
							}
							GameObject[] destinations = GameObject.FindGameObjectsWithTag("Destination");
							foreach(GameObject go in destinations) {
								Destroy(go);
							}
							
				
							hit.collider.gameObject.GetComponent<GamePieceScript>().selectPiece();
							selectedGamePiece = hit.collider.gameObject;
							createGamePieceDestinations(hit.collider.gameObject.GetComponent<GamePieceScript>().getBoardPosition());
						}
					
					
						
					} else if(hit.collider.gameObject.CompareTag("Destination")) {
						
						// Markers only exist after a piece has been selected, and this branch
						// removes them together with the selection. The grid is updated at once,
						// before any animation, so the vacated start slot already counts as open
						// when the fall checks run.
						Vector2 startingBoardPosition = selectedGamePiece.GetComponent<GamePieceScript>().getBoardPosition();
						boardSlots[(int)startingBoardPosition.x, (int)startingBoardPosition.y] = BOARD_SLOT_VACANT;
						
						Vector2 destinationBoardPosition = hit.collider.gameObject.GetComponent<DestinationScript>().getBoardPosition();
						boardSlots[(int)destinationBoardPosition.x, (int)destinationBoardPosition.y] = BOARD_SLOT_GAMEPIECE;
						
						selectedGamePiece.GetComponent<GamePieceScript>().setBoardPosition(destinationBoardPosition);
						selectedGamePiece.GetComponent<GamePieceScript>().setCurrentState(GamePieceScript.eGamePieceState.MOVING);
						selectedGamePiece.GetComponent<GamePieceScript>().setDestination(translateGamepieceBoardSlotToVector3(destinationBoardPosition));
						
						GameObject[] destinations = GameObject.FindGameObjectsWithTag("Destination");
						foreach(GameObject go in destinations) {
							Destroy(go);
						}
						
						selectedGamePiece.GetComponent<GamePieceScript>().deselectPiece();
						selectedGamePiece = null;
						
						// Starting at the MOVING phase animates only the piece that was just given
						// the MOVING state, and the fall and match phases follow from there.
						currentGameState = eGameState.MOVING_PIECES;
						
						currentBlockProcessingState = GamePieceScript.eGamePieceState.MOVING;
						
					} else if(hit.collider.gameObject.CompareTag("Tile")) {
						Debug.Log("Clicked on Tile.");
					} else if(hit.collider.gameObject.CompareTag("GameSwitch")) {
						Debug.Log("Clicked on GameSwitch.");
					} else if(hit.collider.gameObject.CompareTag("Door")) {
						Debug.Log("Clicked on Door.");
					} else {
						Debug.Log("Clicked " + hit.collider.gameObject.name + "(tagged as '" + hit.collider.gameObject.tag + "')");	
					}
				} else {
					Debug.Log("Clicked on ...nothing?!");	
				}
			}
		} else if(currentGameState==eGameState.MOVING_PIECES) {
			
			// Only pieces in the current phase are handled and counted. A piece still counts on
			// the frame it finishes its step, so a phase ends one frame after its last piece
			// changes state. The DYING phase has no branch below, yet DYING pieces are still
			// counted, so that phase lasts until their state changes outside this method.
			blocksInCurrentProcessingState = 0;
			
			foreach(GameObject go in gamePieces) {
				if(go.GetComponent<GamePieceScript>().getCurrentState()==currentBlockProcessingState) {
					blocksInCurrentProcessingState++;
					
					if(currentBlockProcessingState==GamePieceScript.eGamePieceState.MOVING) {
					
						// Arriving and leaving MOVING take separate frames: the snap happens on
						// one frame and the state change on the next.
						if(go.transform.position!=go.GetComponent<GamePieceScript>().getDestination()) {
							go.transform.position = Vector3.Lerp(go.transform.position, go.GetComponent<GamePieceScript>().getDestination(), movingLerpFactor);
							if(Vector3.Distance(go.transform.position, go.GetComponent<GamePieceScript>().getDestination())<closeEnough) {
								go.transform.position = go.GetComponent<GamePieceScript>().getDestination();
							}
						} else {
							go.GetComponent<GamePieceScript>().setCurrentState(GamePieceScript.eGamePieceState.READY_TO_FALL);
						}
					
					} else if(currentBlockProcessingState==GamePieceScript.eGamePieceState.READY_TO_FALL) {
						
						// Counts the vacant or open-door slots straight below the piece. For
						// example, a piece at y=6 above vacant y=5 and y=4 and a wall at y=3 gets
						// depthCounter 2 and lands at y=4. The loop has no lower bound, so it
						// relies on a blocking slot under every such column above row 0.
						Vector2 boardSlot = go.GetComponent<GamePieceScript>().getBoardPosition();
						
						bool fixedPosition = true;
						int depthCounter = 0;
						while(fixedPosition) {
							int boardSlotBelow = boardSlots[(int)boardSlot.x, (int)boardSlot.y - (depthCounter+1)];
							if(boardSlotBelow==BOARD_SLOT_VACANT || boardSlotBelow==BOARD_SLOT_OPEN_DOOR) {
								depthCounter++;
							} else {
								fixedPosition = false;
							}
						}
						
						// The grid and board position move to the landing slot now, while the
						// sprite is still animating, so pieces handled later in this pass already
						// see the new layout.
						if(depthCounter>0) {
							boardSlots[(int)boardSlot.x, (int)boardSlot.y] = BOARD_SLOT_VACANT;
							boardSlots[(int)boardSlot.x, (int)boardSlot.y-depthCounter] = BOARD_SLOT_GAMEPIECE;
							
							Vector2 fallingDestinationSlot = go.GetComponent<GamePieceScript>().getBoardPosition();
							fallingDestinationSlot.y = fallingDestinationSlot.y-depthCounter;
							
							go.GetComponent<GamePieceScript>().setCurrentState(GamePieceScript.eGamePieceState.FALLING);
							go.GetComponent<GamePieceScript>().setDestination(translateGamepieceBoardSlotToVector3(fallingDestinationSlot));
							go.GetComponent<GamePieceScript>().setBoardPosition(fallingDestinationSlot);
							
							// A piece resting on this one was checked against it, so it checks again.
							GameObject pieceAbove = getGamepieceAtBoardPosition(new Vector2(boardSlot.x, boardSlot.y+1));
							if(pieceAbove) {
								pieceAbove.GetComponent<GamePieceScript>().setCurrentState(GamePieceScript.eGamePieceState.READY_TO_FALL);
							}
						} else {
							// With nothing below to fall through, the piece skips FALLING and
							// waits in MATCHING for that phase.
							go.GetComponent<GamePieceScript>().setCurrentState(GamePieceScript.eGamePieceState.MATCHING);
						}

					} else if(currentBlockProcessingState==GamePieceScript.eGamePieceState.FALLING) {
						
						if(go.transform.position!=go.GetComponent<GamePieceScript>().getDestination()) {
							go.transform.position = Vector3.Lerp(go.transform.position, go.GetComponent<GamePieceScript>().getDestination(), fallingLerpFactor);
							if(Vector3.Distance(go.transform.position, go.GetComponent<GamePieceScript>().getDestination())<closeEnough) {
								go.transform.position = go.GetComponent<GamePieceScript>().getDestination();
							}
						} else {
							go.GetComponent<GamePieceScript>().setCurrentState(GamePieceScript.eGamePieceState.MATCHING);
						}
						
					} else if(currentBlockProcessingState==GamePieceScript.eGamePieceState.MATCHING) {
						
						Debug.Log("MATCHING LOGIC");
						// Each same-type neighbour on the four sides flags both pieces and clears
						// both grid slots. A pair is therefore found from either side, and every
						// member of a longer connected run is flagged. Lookups go through
						// getGamepieceAtBoardPosition, which returns null for off-board positions
						// instead of indexing boardSlots.
						Vector2 gamepieceBoardPosition = go.GetComponent<GamePieceScript>().getBoardPosition();
						
						// Board y grows upward, since loadLevel starts at y=8 and counts down, so the
						// slot below is at y-1 and the slot to the right at x+1.
						Vector2 coordinatesCheckBelow = new Vector2(gamepieceBoardPosition.x, gamepieceBoardPosition.y-1);
						Vector2 coordinatesCheckAbove = new Vector2(gamepieceBoardPosition.x, gamepieceBoardPosition.y+1);
						Vector2 coordinatesCheckRight = new Vector2(gamepieceBoardPosition.x+1, gamepieceBoardPosition.y);
						Vector2 coordinatesCheckLeft = new Vector2(gamepieceBoardPosition.x-1, gamepieceBoardPosition.y);
						
						GameObject matchBelow = getGamepieceAtBoardPosition(coordinatesCheckBelow);
						GameObject matchAbove = getGamepieceAtBoardPosition(coordinatesCheckAbove);
						GameObject matchRight = getGamepieceAtBoardPosition(coordinatesCheckRight);
						GameObject matchLeft = getGamepieceAtBoardPosition(coordinatesCheckLeft);
						
						if(matchBelow && matchBelow.GetComponent<GamePieceScript>().getGamePieceType()==go.GetComponent<GamePieceScript>().getGamePieceType()) {
							Debug.Log("Adjacent to gamepiece BELOW me. Destroying.");	
														
							//Destroy gems, mark for removal...
							//Update board data...
							Vector2 theirBoardPosition = matchBelow.GetComponent<GamePieceScript>().getBoardPosition();
							Vector2 myBoardPosition = go.GetComponent<GamePieceScript>().getBoardPosition();
							boardSlots[(int)theirBoardPosition.x, (int)theirBoardPosition.y] = BOARD_SLOT_VACANT;
							boardSlots[(int)myBoardPosition.x, (int)myBoardPosition.y] = BOARD_SLOT_VACANT;
							
							matchBelow.GetComponent<GamePieceScript>().flagForKill();
							go.GetComponent<GamePieceScript>().flagForKill();
						}
						
						if(matchAbove && matchAbove.GetComponent<GamePieceScript>().getGamePieceType()==go.GetComponent<GamePieceScript>().getGamePieceType()) {
							Debug.Log("Adjacent to gamepiece ABOVE me. Destroying.");	
							
							//Destroy gems, mark for removal...
							//Update board data...
							Vector2 theirBoardPosition = matchAbove.GetComponent<GamePieceScript>().getBoardPosition();
							Vector2 myBoardPosition = go.GetComponent<GamePieceScript>().getBoardPosition();
							boardSlots[(int)theirBoardPosition.x, (int)theirBoardPosition.y] = BOARD_SLOT_VACANT;
							boardSlots[(int)myBoardPosition.x, (int)myBoardPosition.y] = BOARD_SLOT_VACANT;
							
							matchAbove.GetComponent<GamePieceScript>().flagForKill();
							go.GetComponent<GamePieceScript>().flagForKill();
						}
						
						if(matchRight && matchRight.GetComponent<GamePieceScript>().getGamePieceType()==go.GetComponent<GamePieceScript>().getGamePieceType()) {
							Debug.Log("Adjacent to gamepiece RIGHT of me. Destroying.");	
							
							//Destroy gems, mark for removal...
							//Update board data...
							Vector2 theirBoardPosition = matchRight.GetComponent<GamePieceScript>().getBoardPosition();
							Vector2 myBoardPosition = go.GetComponent<GamePieceScript>().getBoardPosition();
							boardSlots[(int)theirBoardPosition.x, (int)theirBoardPosition.y] = BOARD_SLOT_VACANT;
							boardSlots[(int)myBoardPosition.x, (int)myBoardPosition.y] = BOARD_SLOT_VACANT;
							
							matchRight.GetComponent<GamePieceScript>().flagForKill();
							go.GetComponent<GamePieceScript>().flagForKill();
						}
						
						if(matchLeft && matchLeft.GetComponent<GamePieceScript>().getGamePieceType()==go.GetComponent<GamePieceScript>().getGamePieceType()) {
							Debug.Log("Adjacent to gamepiece LEFT of me. Destroying.");	
							
							//Destroy gems, mark for removal...
							//Update board data...
							Vector2 theirBoardPosition = matchLeft.GetComponent<GamePieceScript>().getBoardPosition();
							Vector2 myBoardPosition = go.GetComponent<GamePieceScript>().getBoardPosition();
							boardSlots[(int)theirBoardPosition.x, (int)theirBoardPosition.y] = BOARD_SLOT_VACANT;
							boardSlots[(int)myBoardPosition.x, (int)myBoardPosition.y] = BOARD_SLOT_VACANT;
							
							matchLeft.GetComponent<GamePieceScript>().flagForKill();
							go.GetComponent<GamePieceScript>().flagForKill();
						}
						
						// A neighbour that was flagged after it had already been set IDLE earlier
						// in this pass is killed by the sweep at the end of the MATCHING phase.
						if(go.GetComponent<GamePieceScript>().isFlaggedForKill()) {
							go.GetComponent<GamePieceScript>().killGamePiece();
						} else {
							go.GetComponent<GamePieceScript>().setCurrentState(GamePieceScript.eGamePieceState.IDLE);
						}
						
						
					}
				}
			}
		
			// Reached on the frame that no piece holds the current phase, and the next phase is
			// processed from the following frame. After loadLevel no piece is MOVING, so a new
			// level goes straight to READY_TO_FALL.
			if(blocksInCurrentProcessingState==0) {					
				
				if(currentBlockProcessingState==GamePieceScript.eGamePieceState.MOVING) {
					currentBlockProcessingState = GamePieceScript.eGamePieceState.READY_TO_FALL;
					
				} else if(currentBlockProcessingState==GamePieceScript.eGamePieceState.READY_TO_FALL) {
					currentBlockProcessingState = GamePieceScript.eGamePieceState.FALLING;
				} else if(currentBlockProcessingState==GamePieceScript.eGamePieceState.FALLING) {
					currentBlockProcessingState = GamePieceScript.eGamePieceState.MATCHING;
					
					// Every live piece, including those untouched this turn, enters MATCHING, so
					// the whole board is checked for pairs each turn, including pairs formed by
					// the move.
					foreach(GameObject go in gamePieces) {
						if(go.GetComponent<GamePieceScript>().getCurrentState()!=GamePieceScript.eGamePieceState.DEAD) {
							go.GetComponent<GamePieceScript>().setCurrentState(GamePieceScript.eGamePieceState.MATCHING);
						}
					}
							
				} else if(currentBlockProcessingState==GamePieceScript.eGamePieceState.MATCHING) {
					Debug.Log("DERP.");
					currentBlockProcessingState = GamePieceScript.eGamePieceState.DYING;
					
					// Final sweep: kills flagged pieces that were already made IDLE during
					// matching, and returns every other live piece to IDLE.
					foreach(GameObject go in gamePieces) {
						if(go.GetComponent<GamePieceScript>().isFlaggedForKill()) {
							go.GetComponent<GamePieceScript>().killGamePiece();
						} else if(go.GetComponent<GamePieceScript>().getCurrentState()!=GamePieceScript.eGamePieceState.DEAD) {
							go.GetComponent<GamePieceScript>().setCurrentState(GamePieceScript.eGamePieceState.IDLE);
						}
						
					}
					
				} else if(currentBlockProcessingState==GamePieceScript.eGamePieceState.DYING) {
					Debug.Log("*** TURN FINISHED ***");
					
					// currentLevel runs from 0 to levelCount-1. Passing the last index ends the
					// game instead of loading another level.
					if(levelFinished()) {
						Debug.Log("Level Complete!");
						currentLevel++;
						
						if(currentLevel<levelCount) {
							currentGameState = eGameState.LOADING_LEVEL;
							loadLevel(levelFilenames[currentLevel]);
						} else {
							Debug.Log("ALL DONE!");
							currentGameState = eGameState.GAME_FINISHED;
						}
					} else {
						Debug.Log("DONE PROCESSIGN BLOCKS, STILL BLOCKS LEFT ON LEVEL");
						// setGamePieceFallingDestinations sets every live piece left over a gap to
						// fall again and counts them; with none, the game waits for input.
						if(setGamePieceFallingDestinations()>0) {
							Debug.Log("More blocks need to fall...");
							currentGameState = eGameState.MOVING_PIECES;
							// Restarting at READY_TO_FALL skips MOVING, because the flagged pieces
							// have no sideways move pending.
							currentBlockProcessingState = GamePieceScript.eGamePieceState.READY_TO_FALL;
						} else {
							Debug.Log("Ready for Player input...");
							currentGameState = eGameState.WAITING_ON_MOVE;						
						}
					}

				}
			}			
		} else if(currentGameState==eGameState.LOADING_LEVEL) {
			Debug.Log("Loading Level State...");
		} else if(currentGameState==eGameState.GAME_FINISHED) {
			// Any left click in this state quits. Application.Quit has no effect when running
			// inside the Unity editor.
			if(Input.GetMouseButtonUp(0)) {
				Debug.Log("Quitting game...");
				Application.Quit();
			}
		}
	}
	
	int setGamePieceFallingDestinations() {
		int stateUpdates = 0;
		
		// A live piece with a vacant slot or an open door right below it falls again.
		foreach(GameObject go in gamePieces) {
			GamePieceScript.eGamePieceState state = go.GetComponent<GamePieceScript>().getCurrentState();
			if(state!=GamePieceScript.eGamePieceState.DYING && state!=GamePieceScript.eGamePieceState.DEAD) {
				Vector2 boardSlot = go.GetComponent<GamePieceScript>().getBoardPosition();
				// Only the slot directly below is read here. The READY_TO_FALL phase then measures
				// the full drop.
				int boardSlotBelow = boardSlots[(int)boardSlot.x, (int)boardSlot.y-1];
				if(boardSlotBelow==BOARD_SLOT_VACANT || boardSlotBelow==BOARD_SLOT_OPEN_DOOR) {
					go.GetComponent<GamePieceScript>().setCurrentState(GamePieceScript.eGamePieceState.READY_TO_FALL);
					stateUpdates++;
				}
			}
		}
		
		return stateUpdates;
	}
	
	/// <summary>
	/// Scanning left and then right from the piece's column, each direction stops at the first wall
	/// or piece. It also stops right after a slot whose slot below is vacant or an open door,
	/// because the piece would drop there. Open-door slots are passed through without a marker. For
	/// example, a piece at (4,5) with vacant (3,5) over a wall and vacant (2,5) over a gap gets
	/// markers at (3,5) and (2,5) only.
	/// </summary>
	void createGamePieceDestinations(Vector2 boardPosition) {
		
		//Scan left for vacancies		
		for(int i = (int)boardPosition.x-1; i>=0; i--) {
			if(boardSlots[i, (int)boardPosition.y]==BOARD_SLOT_VACANT || boardSlots[i, (int)boardPosition.y]==BOARD_SLOT_OPEN_DOOR) {
				if(boardSlots[i, (int)boardPosition.y]==BOARD_SLOT_VACANT) {
					GameObject go = Instantiate(destination) as GameObject;
					go.GetComponent<DestinationScript>().setBoardPosition(new Vector2(i, (int)boardPosition.y));
					go.transform.position = translateGamepieceBoardSlotToVector3(go.GetComponent<DestinationScript>().getBoardPosition());
				}
				
				if(boardSlots[i, (int)boardPosition.y-1]==BOARD_SLOT_VACANT || boardSlots[i, (int)boardPosition.y-1]==BOARD_SLOT_OPEN_DOOR) {
					break;
				}
			} else {
				break;
			}
		}
		
		//Scan right for vacancies
		for(int i = (int)boardPosition.x+1; i<boardSize; i++) {
			if(boardSlots[i, (int)boardPosition.y]==BOARD_SLOT_VACANT || boardSlots[i, (int)boardPosition.y]==BOARD_SLOT_OPEN_DOOR) {
				if(boardSlots[i, (int)boardPosition.y]==BOARD_SLOT_VACANT) {
					GameObject go = Instantiate(destination) as GameObject;
					go.GetComponent<DestinationScript>().setBoardPosition(new Vector2(i, (int)boardPosition.y));
					go.transform.position = translateGamepieceBoardSlotToVector3(go.GetComponent<DestinationScript>().getBoardPosition());
				}
				
				if(boardSlots[i, (int)boardPosition.y-1]==BOARD_SLOT_VACANT || boardSlots[i, (int)boardPosition.y-1]==BOARD_SLOT_OPEN_DOOR) {
					break;
				}
			} else {
				break;
			}
		}
	}
	
	Vector3 translateGamepieceBoardSlotToVector3(Vector2 boardSlot) {
		// For example slot (2,8) gives world (-10, 20, 0).
		return new Vector3(bottomLeftBoardPosition.x+((int)boardSlot.x*tileSize) , bottomLeftBoardPosition.y+((int)boardSlot.y*tileSize), 0);
	}
	
	/// <summary>
	/// Linear search for the first piece whose stored board position equals the given one, skipping
	/// types DYING and DEAD. It returns null when nothing matches, off-board positions included.
	/// Because stored positions are compared rather than transforms, a piece that is mid-animation
	/// is found at its target slot.
	/// </summary>
	GameObject getGamepieceAtBoardPosition(Vector2 testBoardPosition) {
		GameObject gameObj=null;
		
		foreach(GameObject go in gamePieces) {
			Vector2 gamePieceBoardPosition = go.GetComponent<GamePieceScript>().getBoardPosition();
			if(gamePieceBoardPosition.x==testBoardPosition.x && gamePieceBoardPosition.y==testBoardPosition.y && go.GetComponent<GamePieceScript>().getGamePieceType()!=GridManagerScript.LVL_GAMEPIECE_TYPE_DYING && go.GetComponent<GamePieceScript>().getGamePieceType()!=GridManagerScript.LVL_GAMEPIECE_TYPE_DEAD) {
				gameObj = go;
				break;
			}
		}	
		
		return gameObj;
	}
	
	void OnGUI() {
		
		if(currentGameState==eGameState.GAME_FINISHED) { //Graphics for Game Over display banner!
			// Draws the finish texture at 512x512, centred on the screen.
			GUI.DrawTextureWithTexCoords(new Rect(Screen.width/2-256, Screen.height/2-256, 512, 512), gameFinished, new Rect(0,0,1,1));
		} else {
			GUI.color = Color.yellow;
			// currentLevel is zero-based, so the label reads Level 0 while level1 is loaded.
			GUI.Label(new Rect(0, 0, Screen.width, Screen.height), "Level " + currentLevel);
		}
		
		GUI.color = Color.yellow;
	}
	
	//Set up basic information while the game is loading or restarted (level is lost, game state initialized)
	bool loadLevel(string levelName) {
		// loaded is never reassigned, so the result is always true.
		bool loaded = true;
		
		string directory = "LevelData/";
		
		// Resources.Load takes a path inside a Resources folder without a file extension, so
		// levelName is a bare name such as level1.
		TextAsset levelAsset = Resources.Load(directory+levelName) as TextAsset;
		if(!levelAsset) {
			Debug.LogError("GridManagerScript:: Error loading file '" + levelName + "'! Did you pass in extension by mistake?");
		}
		
		byte[] bytes = levelAsset.bytes;
		
		// Parsing starts at the top-left cell. x moves right and wraps to 0 after 9 cells while y
		// counts down from 8, so the first text line of the file is the top row. A layout
		// therefore holds at most 81 cell characters, because an 82nd would fall in row -1.
		int x = 0, y = 8;
		// Clearing first resets every slot to VACANT, so cells the layout leaves unmatched stay
		// vacant.
		cleanLevel();

		//Read data. Level layout file defined as:
		//     LVL_VACANT = '-', = 0;
		//     LVL_WALL = 'X';
		//	   LVL_GAMEPIECE_TYPE_UNDEFINED = 'U';
		//	   LVL_GAMEPIECE_TYPE_DYING = 'V';
		//	   LVL_GAMEPIECE_TYPE_DEAD = 'Z';
		//	   LVL_GAMEPIECE_TYPE_A = 'A';
		//	   LVL_GAMEPIECE_TYPE_B = 'B';
		//	   LVL_GAMEPIECE_TYPE_C = 'C';
		//     LVL_GAMEPIECE_TYPE_SWITCH = 'S';
		//     LVL_DOOR = 'Y';
		for(int i=0; i<bytes.Length; i++) {
			// Any byte in this range uses up a cell, even when no branch below matches it. Line
			// feeds and carriage returns are skipped without moving the cursor, and any other byte
			// is logged and also skipped.
			if(bytes[i]>=33 && bytes[i]<=90) {	//33 and between are standard keyboard entered characters; 90 identified 'Z' as highest level character
				if(bytes[i]==LVL_WALL) {
					boardSlots[x, y] = BOARD_SLOT_WALL;
					GameObject go = Instantiate(tile) as GameObject;
					go.GetComponent<TileScript>().setBoardPosition(new Vector2(x, y));
					go.transform.position = translateGamepieceBoardSlotToVector3(go.GetComponent<TileScript>().getBoardPosition());
					go.GetComponent<TileScript>().makeWall();
				} else if(bytes[i]==GridManagerScript.LVL_GAMEPIECE_TYPE_A) {
					boardSlots[x, y] = GridManagerScript.BOARD_SLOT_GAMEPIECE;
					GameObject go = Instantiate(gamePiece) as GameObject;
					go.transform.position = new Vector3(bottomLeftBoardPosition.x+(x*tileSize), bottomLeftBoardPosition.y+(y*tileSize), 0);
					go.GetComponent<GamePieceScript>().setBoardPosition(new Vector2(x, y));
					
					go.GetComponent<GamePieceScript>().setGamePieceType(GridManagerScript.LVL_GAMEPIECE_TYPE_A);
				} else if(bytes[i]==GridManagerScript.LVL_GAMEPIECE_TYPE_B) {
					boardSlots[x, y] = GridManagerScript.BOARD_SLOT_GAMEPIECE;
					GameObject go = Instantiate(gamePiece) as GameObject;
					go.transform.position = new Vector3(bottomLeftBoardPosition.x+(x*tileSize), bottomLeftBoardPosition.y+(y*tileSize), 0);
					go.GetComponent<GamePieceScript>().setBoardPosition(new Vector2(x, y));
					
					go.GetComponent<GamePieceScript>().setGamePieceType(GridManagerScript.LVL_GAMEPIECE_TYPE_B);
				} else if(bytes[i]==GridManagerScript.LVL_GAMEPIECE_TYPE_C) {
					boardSlots[x, y] = GridManagerScript.BOARD_SLOT_GAMEPIECE;
					GameObject go = Instantiate(gamePiece) as GameObject;
					go.transform.position = new Vector3(bottomLeftBoardPosition.x+(x*tileSize), bottomLeftBoardPosition.y+(y*tileSize), 0);
					go.GetComponent<GamePieceScript>().setBoardPosition(new Vector2(x, y));
					
					go.GetComponent<GamePieceScript>().setGamePieceType(GridManagerScript.LVL_GAMEPIECE_TYPE_C);
				} else if(bytes[i]==GridManagerScript.LVL_GAMEPIECE_TYPE_SWITCH) {
					// A switch takes no grid space: its slot stays VACANT, so pieces can fall
					// through it and slide across it.
					boardSlots[x, y] = GridManagerScript.BOARD_SLOT_VACANT;
					GameObject go = Instantiate(gameSwitch) as GameObject;
					go.GetComponent<GameSwitchScript>().setBoardPosition(new Vector2(x, y));
					go.transform.position = translateGamepieceBoardSlotToVector3(go.GetComponent<GameSwitchScript>().getBoardPosition());
				} else if(bytes[i]==LVL_DOOR) {
					// A door starts closed and blocks like a wall until toggleDoors opens it.
					boardSlots[x, y] = GridManagerScript.BOARD_SLOT_WALL;
					GameObject go = Instantiate(door) as GameObject;
					go.GetComponent<DoorScript>().setBoardPosition(new Vector2(x, y));
					go.transform.position = translateGamepieceBoardSlotToVector3(go.GetComponent<DoorScript>().getBoardPosition());
				}
				
				x++;
				if(x==boardSize) {
					x=0;
					y--;
				}
			} else if(bytes[i]!=10 && bytes[i]!=13) { //New Line or Carriage Return not allowed or evaluated...
				Debug.LogError("[-->" + i + "Non-Level Char (Newline, etc.)='" + bytes[i] + "', ascii=" + bytes[i] );
			}
		}
	
		// cleanLevel removed the old pieces with DestroyImmediate, so this tag search returns only
		// the pieces just created.
		gamePieces = GameObject.FindGameObjectsWithTag("GamePiece");
		
		foreach(GameObject go in gamePieces) {
			// Every piece starts at READY_TO_FALL, so the first turn settles the layout under
			// gravity and clears any pairs before the player moves.
			go.GetComponent<GamePieceScript>().setCurrentState(GamePieceScript.eGamePieceState.READY_TO_FALL);
			Debug.Log("GP_State=" + go.GetComponent<GamePieceScript>().getCurrentState());
		}
		
		currentGameState = eGameState.MOVING_PIECES;
		currentBlockProcessingState = GamePieceScript.eGamePieceState.MOVING;
		
		return loaded;
	}
	
	//"Delete" all gameobjects from current level (gamepieces, dirt, walls, etc.)
	void cleanLevel() {
		for(int i=0; i<boardSize; i++) {
			for(int j=0; j<boardSize; j++) {
				boardSlots[i, j] = BOARD_SLOT_VACANT;	
			}
		}
		
		selectedGamePiece = null;
		
		// Pieces use DestroyImmediate so that loadLevel's tag search right afterwards cannot find
		// them. The other objects use Destroy, which waits until the end of the frame, and nothing
		// searches for them during loading. This local array shadows the gamePieces field, which
		// keeps its old contents until loadLevel refills it.
		GameObject[] gamePieces = GameObject.FindGameObjectsWithTag("GamePiece");
		foreach(GameObject go in gamePieces) {
			DestroyImmediate(go);
		}
		GameObject[] destinations = GameObject.FindGameObjectsWithTag("Destination");
		foreach(GameObject go in destinations) {
			Destroy(go);	
		}
		
		GameObject[] tiles = GameObject.FindGameObjectsWithTag("Tile");
		foreach(GameObject go in tiles) {
			Destroy(go);	
		}
		GameObject[] gameSwitches = GameObject.FindGameObjectsWithTag("GameSwitch");
		foreach(GameObject go in gameSwitches) {
			Destroy(go);	
		}
		GameObject[] doors = GameObject.FindGameObjectsWithTag("Door");
		foreach(GameObject go in doors) {
			Destroy(go);	
		}
	}
	
	bool levelFinished() {
		// Searches by tag instead of reading gamePieces. It returns true only when every tagged
		// piece is DEAD, and also when there are none.
		GameObject[] gamePieces = GameObject.FindGameObjectsWithTag("GamePiece");
		bool finished = true;
		
		foreach(GameObject go in gamePieces) {
			if(go.GetComponent<GamePieceScript>().getCurrentState()!=GamePieceScript.eGamePieceState.DEAD) {
				Debug.Log("**Cannot Finish Level:: Found game piece in " + go.GetComponent<GamePieceScript>().getCurrentState() + " state (ID="+go.GetInstanceID()+").");
				finished = false;
				break;	
			}
		}
		
		return finished;
	}
	
	//Search level for all doors and toggle them. Sets board data accordingly.
	public void toggleDoors(GameObject g) {
		Debug.Log("-------->TOGGLE DOORS!");
		GameObject[] doors = GameObject.FindGameObjectsWithTag("Door");
		foreach(GameObject go in doors) {
			Vector2 doorBoardPosition = go.GetComponent<DoorScript>().getBoardPosition();
			
			if(go.GetComponent<DoorScript>().isOpen()) {
				go.GetComponent<DoorScript>().closeDoor();
				// A closed door is stored as WALL and an open one as OPEN_DOOR, which the fall and
				// destination scans treat as passable.
				boardSlots[(int)doorBoardPosition.x, (int)doorBoardPosition.y] = BOARD_SLOT_WALL;
			} else {
				go.GetComponent<DoorScript>().openDoor();
				boardSlots[(int)doorBoardPosition.x, (int)doorBoardPosition.y] = BOARD_SLOT_OPEN_DOOR;
			}
		}
		
		// Every live piece except g is set to READY_TO_FALL so that pieces over a newly opened
		// door drop. This method does not change currentBlockProcessingState, so those pieces are
		// only handled once the phase reaches READY_TO_FALL.
		foreach(GameObject go in gamePieces) {
			if(go!=g && go.GetComponent<GamePieceScript>().getCurrentState()!=GamePieceScript.eGamePieceState.DEAD && go.GetComponent<GamePieceScript>().getCurrentState()!=GamePieceScript.eGamePieceState.DYING) {
				go.GetComponent<GamePieceScript>().setCurrentState(GamePieceScript.eGamePieceState.READY_TO_FALL);		
			} else {
				Debug.Log("SKIPPED A GAME OBJECT");
			}
		}
	}
}
