/*
 * Controls one piece on the board. It picks its sprite from a type character and owns a BlockFace
 * child whose expression follows the piece's state and, while the piece is selected, the mouse.
 * killGamePiece moves a piece to DYING; after a short delay it becomes DEAD, hidden and without
 * collisions. Trigger contacts with GameSwitch-tagged objects turn those switches on and off. The
 * type must be set between Awake and Start, because Start reads it once to choose the sprite.
 */
using UnityEngine;

public class GamePieceScript : MonoBehaviour {
	
	//If true, shows the child text which displays information about itself.
	bool showDebugText;
	
	//Prefabs
	public Sprite gamepieceTypeA;
	public Sprite gamepieceTypeB;
	public Sprite gamepieceTypeC;
	public Sprite gamepieceTypeSwitch;
	bool selected;

	//Child gameobjects.
	TextMesh myText;
	char gamepieceType;
	GameObject myBlockFace;
	GameObject currentSwitch;
	
	//For dying delay
	float dyingCounter;
	float dyingDelay = 0.3f;
	
	//GamePiece vars
	Vector2 boardPosition = Vector2.zero;
	public enum eGamePieceState
	{
		IDLE = 0,
		READY_TO_FALL,
		FALLING,
		MOVING,
		MATCHING,
		DYING,
		DEAD
	};
	eGamePieceState currentState = eGamePieceState.READY_TO_FALL;
	
	//Movement vars
	Vector3 movementDestination = Vector3.zero;
	bool flaggedForKill;

	void Awake()
	{
		gamepieceType = GridManagerScript.LVL_GAMEPIECE_TYPE_UNDEFINED;
		
		// The face is loaded from Resources by name and parented at this piece's centre, so it
		// moves with the piece.
		myBlockFace = Instantiate(Resources.Load("BlockFace")) as GameObject;
		if(myBlockFace == null)
		{
			Debug.LogError("GamePieceScript:: Error instantiating BlockFace!");	
		}
		else
		{
			myBlockFace.transform.parent = gameObject.transform;
			myBlockFace.transform.localPosition = Vector3.zero;		
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		movementDestination = transform.position;
		
		// Deselecting here also sets the face to IDLE before the first frame.
		deselectPiece();
		
		// A type matching none of the four constants leaves the prefab's own sprite.
		if( gamepieceType == GridManagerScript.LVL_GAMEPIECE_TYPE_A )
		{
			gameObject.GetComponent<SpriteRenderer>().sprite = gamepieceTypeA;	
		}
		else if( gamepieceType == GridManagerScript.LVL_GAMEPIECE_TYPE_B )
		{
			gameObject.GetComponent<SpriteRenderer>().sprite = gamepieceTypeB;
		}
		else if( gamepieceType == GridManagerScript.LVL_GAMEPIECE_TYPE_C )
		{
			gameObject.GetComponent<SpriteRenderer>().sprite = gamepieceTypeC;	
		}	
		else if( gamepieceType == GridManagerScript.LVL_GAMEPIECE_TYPE_SWITCH )
		{
			gameObject.GetComponent<SpriteRenderer>().sprite = gamepieceTypeSwitch;	
		}			
		
		myText = gameObject.GetComponentInChildren<TextMesh>();
		if( myText == null )
		{
			Debug.LogError("GamePiece:: Cannot find child text mesh!");
		}
		
		myText.renderer.sortingLayerID = gameObject.renderer.sortingLayerID;
		myText.renderer.sortingOrder = gameObject.renderer.sortingOrder + 1;

		myText.text = "(" + boardPosition.x + "," + boardPosition.y + ")-" + gamepieceType;
					
		// The label shows board position and type, but only when showDebugText is set; nothing
		// here sets it, so it stays hidden.
		myText.renderer.enabled = showDebugText;
	}
	
	// Update is called once per frame
	void Update () 
	{		
		myText.text = "(" + boardPosition.x + "," + boardPosition.y + ")-" + gamepieceType;
		
		if( currentState == eGamePieceState.DYING )
		{
			dyingCounter += Time.deltaTime;
			
			// With dyingDelay at 0.3, a piece killed now turns DEAD after about 0.3 seconds of
			// game time, counted in whole frames.
			if( dyingCounter >= dyingDelay )
			{
				currentState = eGamePieceState.DEAD;
				
				gamepieceType = GridManagerScript.LVL_GAMEPIECE_TYPE_DEAD;
				
				gameObject.renderer.enabled = false;					
				myText.renderer.enabled = false;	
				gameObject.collider2D.enabled = false;
				// The switch the piece was standing on is turned off here, so a dead piece no
				// longer holds it on.
				if( currentSwitch )
				{
					currentSwitch.GetComponent<GameSwitchScript>().turnOffSwitch(gameObject);		
					currentSwitch = null;
				}
				myBlockFace.GetComponent<BlockFaceScript>().disableRendering();	
			}
		}
		
		if(selected)
		{
			// Only the selected piece feeds the raw mouse position, in screen pixels, to its face.
			myBlockFace.GetComponent<BlockFaceScript>().updateLookTarget(Input.mousePosition);
		}
	}
	
	void OnTriggerEnter2D(Collider2D other) 
	{
        if (other.gameObject.CompareTag("GameSwitch"))
	  	{
            other.GetComponent<GameSwitchScript>().turnOnSwitch(gameObject);
			currentSwitch = other.gameObject;
		}      
    }
	
	void OnTriggerExit2D(Collider2D other) 
	{
        if (other.gameObject.CompareTag("GameSwitch"))
	  	{
            other.GetComponent<GameSwitchScript>().turnOffSwitch(gameObject);
			currentSwitch = null;
		}
    }
	
	public void selectPiece()
	{
		selected = true;		
		gameObject.renderer.material.color = Color.blue;		
		myBlockFace.GetComponent<BlockFaceScript>().startFollowingTarget();
	}
	
	public void deselectPiece()
	{
		selected = false;
		gameObject.renderer.material.color = Color.white;
		myBlockFace.GetComponent<BlockFaceScript>().stopFollowingTarget();
	}
	
	public void setBoardPosition( Vector2 newBoardPosition )
	{
		boardPosition = newBoardPosition;
	}
	
	public Vector2 getBoardPosition()
	{
		return boardPosition;
	}
	
	public void setCurrentState(eGamePieceState newState)
	{
		Debug.Log("CURRENT STATE = " + currentState);
		// DYING and DEAD are final, so later calls are only logged. killGamePiece sets DYING
		// directly and does not pass through this check.
		if( currentState != eGamePieceState.DEAD && currentState != eGamePieceState.DYING )
		{
			currentState = newState;		
				
			switch(currentState)
			{
				case eGamePieceState.FALLING:
					myBlockFace.GetComponent<BlockFaceScript>().setFaceState(BlockFaceScript.eFaceState.FALLING);
				break;
				
				// IDLE, MATCHING and DYING all reset the face to IDLE, even on a selected piece;
				// READY_TO_FALL and MOVING leave the face unchanged.
				case eGamePieceState.IDLE:
				case eGamePieceState.MATCHING:
				case eGamePieceState.DYING:
					myBlockFace.GetComponent<BlockFaceScript>().setFaceState(BlockFaceScript.eFaceState.IDLE);
				break;
			}	
		}
		else
		{
			Debug.Log("WHAT.");
		}
	}
		
	public eGamePieceState getCurrentState()
	{
		return currentState;
	}
	
	public void setGamePieceType(char newType)
	{
		gamepieceType = newType;
	}
	
	public char getGamePieceType()
	{	
		return gamepieceType;
	}
	
	public void setDestination(Vector3 dest)
	{
		movementDestination = dest;
	}
	
	public Vector3 getDestination()
	{
		return movementDestination;
	}
	
	public void killGamePiece()
	{		
		Debug.Log("ID " + gameObject.GetInstanceID() + " killed");		
		currentState = eGamePieceState.DYING;
	}
	
	public void flagForKill()
	{
		Debug.Log("ID " + gameObject.GetInstanceID() + " flagged for kill");
		// This only marks the piece; dying starts when killGamePiece is called.
		flaggedForKill = true;
	}
	
	public bool isFlaggedForKill()
	{
		return flaggedForKill;
	}
}
