/*
 * Runs a victory screen that freezes gameplay and waits for a tap or click on one of three
 * buttons. Start pauses both input controllers on the spell controller object, sets the time scale
 * to zero and arms a one-second delay before taps count. Update turns a touch release or
 * left-mouse release into a world point for ExecuteInteraction. ExecuteInteraction hit-tests each
 * button's collider bounds, plays the button sound, restores time and loads a scene. continueScene
 * stays 0 until SetContinueScene sets it.
 */
using UnityEngine;

public class victory : MonoBehaviour {
	private GameObject exitButton;
	private GameObject restartButton;
	private GameObject continueButton;
	private GameObject spellController;
	public AudioClip buttonSound;
	public int exitScene;
	private int continueScene;
	private float canTapTime;
	private bool canTap;
	
	private void Start () {
		exitButton = GameObject.Find("exit_button");
		restartButton = GameObject.Find("restart_button");
		continueButton = GameObject.Find("play_button");
		spellController = GameObject.Find("spell_controller");
		
		spellController.GetComponent<input_controller>().isPaused = true;
        spellController.GetComponent<input_controller>().pauseButtonDisabled = true;
		
		spellController.GetComponent<input_controller_pc>().isPaused = true;	
        spellController.GetComponent<input_controller_pc>().pauseButtonDisabled = true;
		
		Time.timeScale = 0;
		// Real time is used because timeScale is 0 and scaled time would not advance; input before
		// this moment is ignored.
		canTapTime = Time.realtimeSinceStartup+1f;
		canTap = false;
	}
	
	private void Update () {
		if (Time.realtimeSinceStartup > canTapTime) {	
			canTap = true;
		}
		
		Vector3 interactionPos = Vector3.zero;
		if (Input.touchCount > 0) {
	        Touch touch = Input.GetTouch(0);
	        if (touch.phase == TouchPhase.Ended && canTap) {
				interactionPos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
	            // Depth is fixed because Bounds.Contains tests z as well as x and y.
	            interactionPos.z = -1;
	            ExecuteInteraction(interactionPos);
				// Returning keeps the mouse branch from handling the same frame a second time.
				return;
	        }
	    }
		
	    if (Input.GetMouseButtonUp(0) && canTap) {
			interactionPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
	        interactionPos.z = -1;
	        ExecuteInteraction(interactionPos);
	    }
	}
	
	//Handles button interaction
	private void ExecuteInteraction(Vector3 interactionPos) {
		Bounds continue_bounds = continueButton.collider2D.bounds;
        if (continue_bounds.Contains(interactionPos)) {
			GameObject soundSource = Instantiate(Resources.Load("sound_source")) as GameObject;
            soundSource.GetComponent<play_sound_effect>().PlaySound(buttonSound, 1f, 2f);
		    // timeScale persists across scene loads, so it is reset to 1 first or the next scene
		    // would start frozen.
		    Time.timeScale = 1;
            Application.LoadLevel(continueScene);
        }
		
		Bounds restart_bounds = restartButton.collider2D.bounds;
        if (restart_bounds.Contains(interactionPos)) {
			GameObject soundSource = Instantiate(Resources.Load("sound_source")) as GameObject;
            soundSource.GetComponent<play_sound_effect>().PlaySound(buttonSound, 1f, 2f);
		    Time.timeScale = 1;
            Application.LoadLevel(Application.loadedLevel);
        }
		
        if (exitButton.collider2D.bounds.Contains(interactionPos)) {
			GameObject soundSource = Instantiate(Resources.Load("sound_source")) as GameObject;
            soundSource.GetComponent<play_sound_effect>().PlaySound(buttonSound, 1f, 2f);
		    Time.timeScale = 1;
            Application.LoadLevel(exitScene);
        }
	}
	
	public void SetContinueScene(int sceneNum) {	
		continueScene = sceneNum;
	}
}
