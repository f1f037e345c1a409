/*
 * A floor switch that shows an on or off sprite and reports each change to the object tagged
 * GridManager. Pieces call turnOnSwitch and turnOffSwitch from their trigger callbacks and pass
 * themselves in.
 */
using UnityEngine;

public class GameSwitchScript : MonoBehaviour {

	enum eSwitchState
	{
		ON = 0,
		OFF
	};
	
	eSwitchState switchState = eSwitchState.OFF;
	
	//Prefabs
	public Sprite switchOnSprite;
	public Sprite switchOffSprite;
	
	//GamePiece vars
	bool occupied;
	Vector2 boardPosition = Vector2.zero;
	GameObject gridManager;

	void Awake()
	{
		// The lookup runs once in Awake, so the GridManager must already exist in the scene when
		// the switch is created.
		gridManager = GameObject.FindGameObjectWithTag("GridManager");
		if(gridManager == null)
		{
			Debug.LogError("GameSwitch:: cannot find GridManager!");	
		}
	}

	// Use this for initialization
	void Start () 
	{
		if( switchState == eSwitchState.ON )
		{
			gameObject.GetComponent<SpriteRenderer>().sprite = switchOnSprite;	
		}
		else
		{
			gameObject.GetComponent<SpriteRenderer>().sprite = switchOffSprite;
		}
	
		vacateTile();
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	public void occupyTile()
	{
		occupied = true;
	}
	
	public void vacateTile()
	{
		occupied = false;
	}
	
	public void setBoardPosition( Vector2 newBoardPosition )
	{
		boardPosition = newBoardPosition;
	}
	
	public Vector2 getBoardPosition()
	{
		return boardPosition;
	}
	
	public bool isOccupied()
	{
		return occupied;
	}

	public void turnOnSwitch(GameObject g)
	{
		switchState = eSwitchState.ON;
		
		gameObject.GetComponent<SpriteRenderer>().sprite = switchOnSprite;
				
		// Turning on and turning off make the same toggleDoors call with the piece, so every state
		// change is reported once.
		gridManager.GetComponent<GridManagerScript>().toggleDoors(g);
	}
	
	public void turnOffSwitch(GameObject g)
	{		
		switchState = eSwitchState.OFF;
		
		gameObject.GetComponent<SpriteRenderer>().sprite = switchOffSprite;
		
		gridManager.GetComponent<GridManagerScript>().toggleDoors(g);
	}

}
