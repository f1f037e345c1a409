/*
 * A pause menu. showMenu freezes game time by setting timeScale to 0. OnGUI then draws two centred
 * buttons, and either one hides the menu and sets timeScale back to 1.
 */
using UnityEngine;

public class GameMenuButtonScript : MonoBehaviour {
	
	bool menuVisible = false;
	Vector2 buttonSize = new Vector2(320, 128);
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnGUI()
	{	
		if( menuVisible )
		{
			// MAIN MENU sits one button height above centre and CANCEL starts at centre; on a
			// 1280x720 screen both start at x 480, spanning y 232-360 and 360-488.
			if( GUI.Button(new Rect( Screen.width/2 - buttonSize.x/2, Screen.height/2 - buttonSize.y, buttonSize.x, buttonSize.y), "MAIN MENU") )
			{
				menuVisible = false;
				Time.timeScale = 1.0f;
				
				Debug.Log("TODO: Return to main menu.");
			}
			
			if( GUI.Button(new Rect( Screen.width/2 - buttonSize.x/2, Screen.height/2, buttonSize.x, buttonSize.y), "CANCEL") )
			{
				menuVisible = false;
				Time.timeScale = 1.0f;
			}
		}
		
	}
	
	public void showMenu()
	{
		menuVisible = true;
		Time.timeScale = 0.0f;
		
	}
}
