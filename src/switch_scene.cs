using UnityEngine;

public class switch_scene : MonoBehaviour {

	public int levelToLoad;
	public AudioClip buttonSound;
	public bool waitForTap;
	
	// Use for preventing instant tap toe loading screen from changing scenes, which also causes sound collisions
	float initialLoadTime;
	float tapWaitEnd;
	float waitEnd;

	// Use this for initialization
	void Start () {
		// Real time ignores Time.timeScale. Both limits are stored as absolute deadlines: taps
		// count after 0.5 s, and the automatic switch happens at 2 s.
		initialLoadTime = Time.realtimeSinceStartup;
		tapWaitEnd = initialLoadTime + 0.5f;
		waitEnd = initialLoadTime + 2f;
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.touchCount > 0 || Input.GetMouseButtonUp (0)) {
			if(Time.realtimeSinceStartup >= tapWaitEnd) {
				// Play a sound effect
				 GameObject soundSource = Instantiate(Resources.Load("sound_source")) as GameObject;
				  soundSource.GetComponent<play_sound_effect>().PlaySound(buttonSound, 1f, 2f);
				
				Application.LoadLevel (levelToLoad);
			}
		}

		// Without waitForTap the scene advances on its own, whether or not a tap came first.
		if (!waitForTap && Time.realtimeSinceStartup >= waitEnd) {
			Application.LoadLevel(levelToLoad);
		}
	}
}
