/*
 * Drives the sprite face on a block. Each frame Update runs a small state machine over IDLE,
 * LOOKING, FALLING and BLINKING, swapping the eye and mouth sprites on three tagged child objects.
 * A blink interrupts IDLE or LOOKING after a random gap and then returns to whichever state
 * setFaceState recorded as previous. In LOOKING, both eyes rotate toward a screen position
 * supplied through updateLookTarget.
 */
using UnityEngine;

public class BlockFaceScript : MonoBehaviour {
	
	public enum eFaceState
	{
		IDLE = 0,
		LOOKING,
		FALLING,
		BLINKING
	};
	
	eFaceState faceState = eFaceState.IDLE;
	eFaceState previousFaceState;
	
	//Prefabs
	public Sprite eyeBallIdle;
	public Sprite eyeBallFalling;
	public Sprite eyeBallBlinking;
	public Sprite eyeBallLooking;
	public Sprite mouthIdle;
	public Sprite mouthFalling;
	public Sprite mouthSmiling;
	
	//Child gameobjects.
	GameObject leftEyeBall;
	GameObject rightEyeBall;
	GameObject mouth;
	
	//Blink vars
	float blinkInterval;
	float nextBlinkTimer;
	float blinkLength;
	float blinkTimer;
	/// <summary>
	/// Blink gaps are drawn from 2 to 10 seconds, and blinks last 0.075 to 0.2 seconds.
	/// </summary>
	float minBlinkInterval = 2.0f;
	float maxBlinkInterval = 10.0f;
	float minBlinkLength = 0.075f;
	float maxBlinkLength= 0.2f;	

	//Look at mouse vars
	Vector3 currentLookTarget = Vector3.zero;

	void Awake()
	{
		Transform[] kiddies;
		// The result includes this object's own transform. If several children share a tag, the
		// last one found is kept. Missing parts are only logged and the script keeps running.
		kiddies = GetComponentsInChildren<Transform>();
		
		foreach( Transform kid in kiddies )
		{
			if(kid.gameObject.CompareTag("LeftEye"))
			{
				leftEyeBall = kid.gameObject;
			}
			else if(kid.gameObject.CompareTag("RightEye"))
			{
				rightEyeBall = kid.gameObject;
			}
			else if(kid.gameObject.CompareTag("Mouth"))
			{
				mouth = kid.gameObject;
			}
		}
		
		if(leftEyeBall == null ||
		   rightEyeBall == null||
		   mouth == null )
		{
			Debug.LogError("BlockFaceScript:: Cannot find one or more of the face parts!");	
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		// A random first gap means faces started in the same frame blink at different times.
		blinkInterval = Random.Range(minBlinkInterval, maxBlinkInterval);
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Counting happens before the state check, so time spent FALLING still adds up; a face
		// that returns to IDLE or LOOKING after a long fall blinks on its first frame.
		nextBlinkTimer += Time.deltaTime;
		
		// IDLE and BLINKING both zero the eye rotation every frame, which clears any angle left
		// over from LOOKING.
		if( faceState == eFaceState.IDLE )
		{
			//Keep eyes straight int he idle state
			leftEyeBall.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));		
			rightEyeBall.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));		
			
			//Set face sprites to idle
			leftEyeBall.GetComponent<SpriteRenderer>().sprite = eyeBallIdle;
			rightEyeBall.GetComponent<SpriteRenderer>().sprite = eyeBallIdle;
			mouth.GetComponent<SpriteRenderer>().sprite = mouthIdle;
			
			//handle blinking
			if( nextBlinkTimer >= blinkInterval )
			{
				blinkLength = Random.Range(minBlinkLength, maxBlinkLength);
				blinkTimer = 0.0f;
				
				setFaceState(eFaceState.BLINKING);
			}
			
		}//IDLE
		else if( faceState == eFaceState.BLINKING )
		{
			//Keep eyes straight int he blinking state
			leftEyeBall.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));		
			rightEyeBall.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));		
			
			//Set face sprites to blinking
			leftEyeBall.GetComponent<SpriteRenderer>().sprite = eyeBallBlinking;
			// The mouth sprite is left as it was, so a blink keeps the idle or smiling mouth.
			rightEyeBall.GetComponent<SpriteRenderer>().sprite = eyeBallBlinking;
						
			//handle blinking
			blinkTimer += Time.deltaTime;
			
			if( blinkTimer >= blinkLength)
			{	
				blinkInterval = Random.Range(minBlinkInterval, maxBlinkInterval);
				nextBlinkTimer = 0.0f;
				
				// Returns to IDLE or LOOKING, whichever started the blink; previousFaceState then
				// becomes BLINKING.
				setFaceState(previousFaceState);
				
			}
		}//BLINKING
		else if( faceState == eFaceState.FALLING)
		{	
			//Set face sprites to falling
			leftEyeBall.GetComponent<SpriteRenderer>().sprite = eyeBallFalling;
			rightEyeBall.GetComponent<SpriteRenderer>().sprite = eyeBallFalling;
			// There is no blink check here, so a falling face never blinks.
			mouth.GetComponent<SpriteRenderer>().sprite = mouthFalling;
			
		}//FALLING
		else if( faceState == eFaceState.LOOKING )
		{
		
			leftEyeBall.GetComponent<SpriteRenderer>().sprite = eyeBallLooking;
			rightEyeBall.GetComponent<SpriteRenderer>().sprite = eyeBallLooking;
			mouth.GetComponent<SpriteRenderer>().sprite = mouthSmiling;
		
			//handle blinking
			if( nextBlinkTimer >= blinkInterval )
			{
				blinkLength = Random.Range(minBlinkLength, maxBlinkLength);
				blinkTimer = 0.0f;
				
				setFaceState(eFaceState.BLINKING);
			}
			else
			{
				//Rotate both eyeballs to follow target.
				Vector3 mousePos = currentLookTarget;
				// currentLookTarget is compared in screen space, so the eye position is converted
				// to pixels first; only the x and y of the difference are used.
				Vector3 ballPos = Camera.main.WorldToScreenPoint(leftEyeBall.transform.position);
				
				mousePos.x = mousePos.x - ballPos.x;
				mousePos.y = mousePos.y - ballPos.y;	
				
				float angle1 = Mathf.Atan2( mousePos.y, mousePos.x ) * Mathf.Rad2Deg;
				// Subtracting 90 degrees points the sprite's up axis at the target. A target
				// straight above gives atan2 90 and rotation 0, the idle pose; one straight to the
				// right gives 0 and rotation -90.
				leftEyeBall.transform.rotation = Quaternion.Euler( new Vector3( 0, 0, angle1 - 90.0f ) );
			
				Vector3 daMousePos = currentLookTarget;
				Vector3 daBallPos = Camera.main.WorldToScreenPoint(rightEyeBall.transform.position);
				
				daMousePos.x = daMousePos.x - daBallPos.x;
				daMousePos.y = daMousePos.y - daBallPos.y;	
				
				float angle2 = Mathf.Atan2( daMousePos.y, daMousePos.x ) * Mathf.Rad2Deg;
				rightEyeBall.transform.rotation = Quaternion.Euler( new Vector3( 0, 0, angle2 - 90.0f ) );
			}
			
		}
	}

	public void setFaceState(eFaceState newState)
	{
		// Saving the old state lets the BLINKING branch restore it when the blink ends.
		previousFaceState = faceState;
		faceState = newState;
	}
	
	public void disableRendering()
	{
		leftEyeBall.GetComponent<SpriteRenderer>().enabled = false;
		rightEyeBall.GetComponent<SpriteRenderer>().enabled = false;
		mouth.GetComponent<SpriteRenderer>().enabled = false;
	}
	
	public void updateLookTarget(Vector3 newTarget)
	{
		currentLookTarget = newTarget;
	}
	
	public void startFollowingTarget()
	{
		setFaceState(eFaceState.LOOKING);
	}
	
	public void stopFollowingTarget()
	{
		setFaceState(eFaceState.IDLE);
	}

}
