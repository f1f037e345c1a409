/*
 * Test harness that turns the LeftEye-tagged child toward the mouse cursor every frame and logs
 * the cursor position as it goes.
 */
using UnityEngine;

public class EyeFollowTestScript : MonoBehaviour {
	
	private GameObject eyeball;
	
	void Start () {
		Transform[] children;
		children = GetComponentsInChildren<Transform>();
		
		foreach( Transform child in children )
		{
			if(child.gameObject.CompareTag("LeftEye"))
			{
				eyeball = child.gameObject;
			}
		}
		
		if(eyeball == null )
		{
			Debug.LogError("Can't find eyeball!");
		}		
	}
	
	void Update () {
		Vector3 mousePos = Input.mousePosition;
		Debug.Log("mousePos=" + mousePos);
		
		Vector3 ballPos = Camera.main.WorldToScreenPoint(eyeball.transform.position);
		
		mousePos.x = mousePos.x - ballPos.x;
		mousePos.y = mousePos.y - ballPos.y;	
		
		float angle = Mathf.Atan2( mousePos.y, mousePos.x ) * Mathf.Rad2Deg;
		// The same angle rule as the block face: a cursor straight above the eye gives rotation 0.
		eyeball.transform.rotation = Quaternion.Euler( new Vector3( 0, 0, angle - 90.0f ) );
	}
}
