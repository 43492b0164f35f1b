using UnityEngine;

// Used for handling interactions on the "Defeat" screen (when the player dies).
public class defeat : MonoBehaviour {
	
	private GameObject exitButton;
	private GameObject restartButton;

	public AudioClip buttonSound;

	// The ID of the scene to change to when the player exits.
	public int exitScene;

	private float canTapTime;
	private bool canTap;
	
	// Use this for initialization
	void Start () 
	{	
		// Get references to the necessary button objects.
		restartButton = GameObject.Find ("restart_button");
		exitButton = GameObject.Find ("exit_button");

		// Halt time.
		Time.timeScale = 0.0f;

		// Disable player's ability to tap.
		canTapTime = Time.realtimeSinceStartup + 1.0f;
		// Taps and clicks are ignored for the first second.
		canTap = false;

		// Both input components must be on spell_controller, or GetComponent returns null and this
		// throws.
		GameObject.Find ("spell_controller").GetComponent<input_controller>().isPaused = true;
		GameObject.Find ("spell_controller").GetComponent<input_controller>().pauseButtonDisabled = true;
		
		GameObject.Find ("spell_controller").GetComponent<input_controller_pc>().isPaused = true;
		GameObject.Find ("spell_controller").GetComponent<input_controller_pc>().pauseButtonDisabled = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// If enough time has passed, allow the player to tap on things.
		if(Time.realtimeSinceStartup > canTapTime)
		{
			canTap = true;
		}
		
		Vector3 interactionPos = Vector3.zero;
		
		// If tapping the screen....
		if(Input.touchCount > 0)
		{
			var touch = Input.GetTouch(0);
			if (touch.phase == TouchPhase.Ended)
			{
				// Get the point at which the player is tapping on the screen.
				if(canTap)
				{
					interactionPos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
					// Bounds.Contains checks z as well, so the button colliders must span z -1.
					interactionPos.z = -1;
					
					// Execute the interaction at said point.
					ExecuteInteraction(interactionPos);
					// Returning here keeps a touch that also reports a mouse-up from being handled
					// twice.
					return;
				}
			}
		}
		
		// If clicking the screen....
		if (Input.GetMouseButtonUp (0)) 
		{
			if(canTap)
			{
				interactionPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				interactionPos.z = -1;
				
				// Execute the interaction at said point.
				ExecuteInteraction(interactionPos);
			}
		}	
	}
	
	// Execute whatever button interaction is at the indicated position.
	void ExecuteInteraction(Vector3 interactionPos)
	{
		// If clicking/tapping on the "restart" button....
		if(restartButton.collider2D.bounds.Contains(interactionPos))
		{
			// Play button sound.
			GameObject playSound = Instantiate(Resources.Load("sound_source")) as GameObject;
			playSound.GetComponent<play_sound_effect>().PlaySound(buttonSound, 1.0f, 2.0f);
			
			// timeScale carries over into the next scene, so it must be restored before loading.
			Time.timeScale = 1f;
			
			// Restart the level.
			Application.LoadLevel(Application.loadedLevel);
		}
		
		// If clicking/tapping on the "exit" button....
		if(exitButton.collider2D.bounds.Contains(interactionPos))
		{
			// Play button sound.
			GameObject playSound = Instantiate(Resources.Load("sound_source")) as GameObject;
			playSound.GetComponent<play_sound_effect>().PlaySound(buttonSound, 1.0f, 2.0f);
			
			// Exit the level.
			Time.timeScale = 1f;

			Application.LoadLevel(exitScene);
		}	
	}
}
