/*
 * Pause menu overlay spawned by an input controller. On a touch end, a mouse release or Escape it
 * resumes play, exits to exitScene, or reloads the current scene. Resuming clears the pause flags
 * on the spell_controller's controller component and destroys the pause screen that the component
 * references.
 */
using UnityEngine;

public class pause : MonoBehaviour {

  GameObject spellController;
  GameObject exitButton;
  GameObject restartButton;
  GameObject continueButton;
  public AudioClip buttonSound;
  public bool unpauseTimeScaleOne;
  public int exitScene;
	// Use this for initialization
	void Start () {
    spellController = GameObject.Find("spell_controller");
    continueButton = GameObject.Find("play_button");
    restartButton = GameObject.Find("restart_button");
    exitButton = GameObject.Find("exit_button");
	}
	
	// Update is called once per frame
	void Update () {
    Vector3 interactionPos = Vector3.zero;
    // Touch input resets the input_controller component. Mouse or Escape input resets
    // input_controller_pc instead.
    if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended) {
      interactionPos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
      interactionPos.z = -1;
      ExecuteInteraction(interactionPos, false, true);
    }
    else {
      if (Input.GetMouseButtonUp(0) || Input.GetKeyDown(KeyCode.Escape)) {

        interactionPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        interactionPos.z = -1;
        ExecuteInteraction(interactionPos, true, false);
      }
    }
	}
  void ExecuteInteraction(Vector3 interactionPos, bool pc, bool tablet) {
    // Escape resumes play wherever the mouse is.
    if (continueButton.collider2D.bounds.Contains(interactionPos) || Input.GetKeyDown(KeyCode.Escape)) {
      GameObject go = Instantiate(Resources.Load("sound_source")) as GameObject;
      go.GetComponent<play_sound_effect>().PlaySound(buttonSound, 1.0f, 2);
      // When this flag is false, timeScale keeps its current value, which the PC controller sets
      // to 0 when it pauses.
      if (unpauseTimeScaleOne) {
        Time.timeScale = 1f;
      }
      if (tablet) {
        spellController.GetComponent<input_controller>().isPaused = false;
        spellController.GetComponent<input_controller>().pauseButtonDisabled = false;
        Destroy(spellController.GetComponent<input_controller>().pauseScreen);
      }
      else if (pc) {
        spellController.GetComponent<input_controller_pc>().isPaused = false;
        spellController.GetComponent<input_controller_pc>().pauseButtonDisabled = false;
        Destroy(spellController.GetComponent<input_controller_pc>().pauseScreen);
      }
    }
    else {
      if (exitButton.collider2D.bounds.Contains(interactionPos)) {
        GameObject go = Instantiate(Resources.Load("sound_source")) as GameObject;
        go.GetComponent<play_sound_effect>().PlaySound(buttonSound, 1.0f, 2);
        // timeScale carries over across scene loads, so both exit and restart set it to 1 before
        // loading.
        Time.timeScale = 1f;
        Application.LoadLevel(exitScene);
      }
      else if (restartButton.collider2D.bounds.Contains(interactionPos)) {
        GameObject go = Instantiate(Resources.Load("sound_source")) as GameObject;
        go.GetComponent<play_sound_effect>().PlaySound(buttonSound, 1.0f, 2);
        Time.timeScale = 1f;
        Application.LoadLevel(Application.loadedLevel);

      }
    }
  }
}
