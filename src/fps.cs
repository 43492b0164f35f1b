/*
 * Shows Time.timeScale divided by Time.deltaTime as a large on-screen frames-per-second label.
 */
using UnityEngine;

public class fps : MonoBehaviour {
	
	void Start () {
		
	}
	
	void OnGUI() {
		    GUIStyle style = new GUIStyle ();
			  style.fontSize = 45;
			  GUI.Label(new Rect (1200, 10, 100, 40), (Time.timeScale / Time.deltaTime).ToString (), style);
	}
}
