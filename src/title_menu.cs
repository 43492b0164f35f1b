using UnityEngine;

// For handling the title screen logic

public class title_menu : MonoBehaviour {

	GameObject startButton;
	GameObject controlsButton;
	GameObject creditsButton;
	GameObject exitButton;
	GameObject debugButton;
	public AudioClip debugSound;
	public AudioClip buttonSound;

	public int startScene;
	public int controlsScene;
	public int creditsScene;

	int numUnlockButtonPressed;

	// Use for preventing instant tap toe loading screen from changing scenes, which also causes sound collisions
	float tapWaitDuration;
	float initialLoadTime;

	// Use this for initialization
	void Start () {
		startButton = GameObject.Find ("start_button");
		controlsButton = GameObject.Find ("controls_button");
		creditsButton = GameObject.Find ("credits_button");
		exitButton = GameObject.Find ("exit_button");
		debugButton = GameObject.Find ("DebugButton");

		tapWaitDuration = 0.5f;
		// Time.time follows Time.timeScale, unlike the real-time clock used in switch_scene.
		initialLoadTime = Time.time;

		numUnlockButtonPressed = 0;
	}
	
	// Update is called once per frame
	void Update () {

		Vector3 p = Vector3.zero;

		if(Input.touchCount > 0) {
			Touch t = Input.GetTouch(0);
			// Acting only on TouchPhase.Ended fires on release, the same as the mouse-up branch
			// below.
			if(t.phase == TouchPhase.Ended) {

				//wait before touches get registered to prevent sounds playing instantly
				if(Time.time - initialLoadTime >= tapWaitDuration) {
					// Get the input position
					p = Camera.main.ScreenToWorldPoint(Input.GetTouch (0).position);
					// Bounds.Contains also compares z, and ScreenToWorldPoint returns the camera's
					// z. Zeroing it lets the point fall inside the buttons' 2D collider bounds.
					p.z = 0;

					ExecuteInteraction(p);
					// Returning skips the mouse branch in the same frame, so a touch reported as a
					// mouse release too does not act twice.
					return;
				}

			}
		}

		// Escape takes the same route. The cursor position is still tested, and ExecuteInteraction
		// quits on Escape wherever the cursor is.
		if(Input.GetMouseButtonUp(0) || Input.GetKeyDown(KeyCode.Escape)) {

			//wait before touches get registered to prevent sounds playing instantly
			if(Time.time - initialLoadTime >= tapWaitDuration) {
				// Get the input position
				p = Camera.main.ScreenToWorldPoint (Input.mousePosition);
				p.z = 0;

				ExecuteInteraction(p);
			}
		}
	}

	void ExecuteInteraction(Vector3 interactionPos) {

		// The button checks are independent ifs, so a point inside overlapping bounds would run
		// more than one action.
		if(exitButton.collider2D.bounds.Contains(interactionPos) || Input.GetKeyDown(KeyCode.Escape)) {
			// Play a sound effect
			GameObject soundSource = Instantiate(Resources.Load("sound_source")) as GameObject;
			soundSource.GetComponent<play_sound_effect>().PlaySound(buttonSound, 1f, 2f);
			
			// Application.Quit does nothing in the editor.
			Application.Quit();
		}

		if(startButton.collider2D.bounds.Contains(interactionPos)) {
			// Play a sound effect
			 GameObject soundSource = Instantiate(Resources.Load("sound_source")) as GameObject;
			  soundSource.GetComponent<play_sound_effect>().PlaySound(buttonSound, 1f, 2f);
			
			Application.LoadLevel(startScene);
		}
		
		if(controlsButton.collider2D.bounds.Contains(interactionPos)) {
			// Play a sound effect
			 GameObject soundSource = Instantiate(Resources.Load("sound_source")) as GameObject;
			  soundSource.GetComponent<play_sound_effect>().PlaySound(buttonSound, 1f, 2f);
			
			Application.LoadLevel(controlsScene);
		}
		
		if(creditsButton.collider2D.bounds.Contains(interactionPos)) {
			// Play a sound effect
			 GameObject soundSource = Instantiate(Resources.Load("sound_source")) as GameObject;
			  soundSource.GetComponent<play_sound_effect>().PlaySound(buttonSound, 1f, 2f);
			
			Application.LoadLevel(creditsScene);
		}
	}
}
