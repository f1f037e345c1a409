using UnityEngine;

public class TileScript : MonoBehaviour {

	//Prefabs
	public Sprite wallSprite;
	
	//Tile vars
	Vector2 boardPosition = Vector2.zero;

	public void setBoardPosition( Vector2 newBoardPosition )
	{
		boardPosition = newBoardPosition;
	}
	
	public Vector2 getBoardPosition()
	{
		return boardPosition;
	}

	/// <summary>
	/// Shows the wall sprite; loadLevel calls it for every wall slot.
	/// </summary>
	public void makeWall()
	{
		gameObject.GetComponent<SpriteRenderer>().sprite = wallSprite;
	}
}
