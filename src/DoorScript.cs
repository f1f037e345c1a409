/*
 * Tracks whether a door tile is open or closed and shows the matching sprite, and also stores its
 * board coordinate and an occupancy flag for other code to query. Doors start closed. openDoor and
 * closeDoor change the state and the sprite together, so isOpen matches what is drawn.
 */
using UnityEngine;

public class DoorScript : MonoBehaviour {

	enum eDoorState
	{
		OPEN = 0,
		CLOSED
	};
	
	eDoorState doorState = eDoorState.CLOSED;
	
	//Prefabs
	public Sprite doorSpriteOpen;
	public Sprite doorSpriteClosed;
	
	//GamePiece vars
	bool occupied;
	Vector2 boardPosition = Vector2.zero;

	// Use this for initialization
	void Start () 
	{
		if( doorState == eDoorState.OPEN )
		{
			gameObject.GetComponent<SpriteRenderer>().sprite = doorSpriteOpen;	
		}
		else
		{
			gameObject.GetComponent<SpriteRenderer>().sprite = doorSpriteClosed;
		}
	
		// Every door begins unoccupied, whatever the flag held before Start.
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

	public void openDoor()
	{
		doorState = eDoorState.OPEN;
		
		gameObject.GetComponent<SpriteRenderer>().sprite = doorSpriteOpen;
	}
	
	public void closeDoor()
	{
		doorState = eDoorState.CLOSED;
		
		gameObject.GetComponent<SpriteRenderer>().sprite = doorSpriteClosed;
	}
	
	public bool isOpen()
	{
		return doorState == eDoorState.OPEN;
	}
}
