/*
 * Holds a board coordinate for a destination tile and writes it as "(x,y)" into a child text mesh
 * every frame. The text sits one sorting order above the tile but is hidden after Start.
 */
using UnityEngine;

public class DestinationScript : MonoBehaviour {

	//Child gameobjects.
	TextMesh myText;
	
	//GamePiece vars
	Vector2 boardPosition = Vector2.zero;

	// Use this for initialization
	void Start () 
	{
		myText = gameObject.GetComponentInChildren<TextMesh>();
		if( myText == null )
		{
			Debug.LogError("GamePiece:: Cannot find child text mesh!");
		}
		
		myText.renderer.sortingLayerID = gameObject.renderer.sortingLayerID;
		myText.renderer.sortingOrder = gameObject.renderer.sortingOrder + 1;

		myText.text = "(" + boardPosition.x + "," + boardPosition.y + ")";
					
		// Update keeps the label current, but it stays hidden unless something re-enables this
		// renderer.
		myText.renderer.enabled = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		myText.text = "(" + boardPosition.x + "," + boardPosition.y + ")";
	}
	
	public void setBoardPosition( Vector2 newBoardPosition )
	{
		boardPosition = newBoardPosition;
	}
	
	public Vector2 getBoardPosition()
	{
		return boardPosition;
	}
}
