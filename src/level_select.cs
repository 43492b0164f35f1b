/*
 * Level select menu. On start it loads the unlock flags from PlayerPrefs and places a lock icon
 * over each locked level button. On a touch end or mouse release it tests the point against each
 * button's collider. A hit loads the button's scene or, for a locked level, plays a denial sound.
 */
using UnityEngine;

public class level_select : MonoBehaviour {

  GameObject backButton;
  GameObject tutorialButton;
  GameObject level1Button;
  GameObject level2Button;
  public AudioClip buttonSound;
  public AudioClip denialSound;
  public int tutorialScene;
  public int level1Scene;
  public int level2Scene;
  public int backScene;
  public bool level1Unlocked;
  public bool level2Unlocked;
	// Use this for initialization
	void Start () {
    backButton = GameObject.Find("back_button");
    tutorialButton = GameObject.Find("tutorial_button");
    level1Button = GameObject.Find("level_1_button");
    level2Button = GameObject.Find("level_2_button");
    // Any nonzero stored value counts as unlocked. If the key is missing, 0 is written, but the
    // field keeps its inspector value for this session.
    if (PlayerPrefs.HasKey("gravesnafu_level1Unlocked")) {
      level1Unlocked = PlayerPrefs.GetInt("gravesnafu_level1Unlocked") == 0 ? false : true;
    }
    else {
      PlayerPrefs.SetInt("gravesnafu_level1Unlocked", 0);
    }
    if (PlayerPrefs.HasKey("gravesnafu_level2Unlocked")) {
      level2Unlocked = PlayerPrefs.GetInt("gravesnafu_level2Unlocked") == 0 ? false : true;
    }
    else {
      PlayerPrefs.SetInt("gravesnafu_level2Unlocked", 0);
    }
    // Each lock icon is placed at its button's position and is not attached to the button.
    if (!level1Unlocked) {
      GameObject lockObj = (GameObject)Instantiate(Resources.Load("lock_icon"));
      lockObj.transform.position = level1Button.transform.position;
    }
    if (!level2Unlocked) {
      GameObject lockObj = (GameObject)Instantiate(Resources.Load("lock_icon"));
      lockObj.transform.position = level2Button.transform.position;
    }
	}
	
	// Update is called once per frame
	void Update () {
    Vector3 interactionPos = Vector3.zero;
    // An ending touch takes priority. The mouse is checked only when no touch ended this frame.
    if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended) {
      interactionPos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
      interactionPos.z = -1;
      ExecuteInteraction(interactionPos);
    }
    else {
      if (Input.GetMouseButtonUp(0)) {
        interactionPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        interactionPos.z = -1;
        ExecuteInteraction(interactionPos);
      }
    }
	}
  /// <summary>
  /// Each button is tested on its own with no else, so a point inside overlapping colliders
  /// triggers every button it falls in. Locked levels play denialSound and load nothing.
  /// </summary>
  void ExecuteInteraction(Vector3 interactionPos) {
    if (backButton.collider2D.bounds.Contains(interactionPos)) {
      GameObject go = Instantiate(Resources.Load("sound_source")) as GameObject;
      go.GetComponent<play_sound_effect>().PlaySound(buttonSound, 1.0f, 2);
      Application.LoadLevel(backScene);
    }
    if (tutorialButton.collider2D.bounds.Contains(interactionPos)) {
      GameObject go = Instantiate(Resources.Load("sound_source")) as GameObject;
      go.GetComponent<play_sound_effect>().PlaySound(buttonSound, 1.0f, 2);
      Application.LoadLevel(tutorialScene);
    }
    if (level1Button.collider2D.bounds.Contains(interactionPos) && level1Unlocked) {
      GameObject go = Instantiate(Resources.Load("sound_source")) as GameObject;
      go.GetComponent<play_sound_effect>().PlaySound(buttonSound, 1.0f, 2);
      Application.LoadLevel(level1Scene);
    }
    if (level2Button.collider2D.bounds.Contains(interactionPos) && level2Unlocked) {
      GameObject go = Instantiate(Resources.Load("sound_source")) as GameObject;
      go.GetComponent<play_sound_effect>().PlaySound(buttonSound, 1.0f, 2);
      Application.LoadLevel(level2Scene);
    }
    if (level1Button.collider2D.bounds.Contains(interactionPos) && !level1Unlocked) {
      GameObject go = Instantiate(Resources.Load("sound_source")) as GameObject;
      go.GetComponent<play_sound_effect>().PlaySound(denialSound, 1.0f, 2);
    }
    if (level2Button.collider2D.bounds.Contains(interactionPos) && !level2Unlocked) {
      GameObject go = Instantiate(Resources.Load("sound_source")) as GameObject;
      go.GetComponent<play_sound_effect>().PlaySound(denialSound, 1.0f, 2);
    }
  }
}
