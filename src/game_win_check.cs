/*
 * Waits until every "spawner"-tagged object reports isDone and no "enemy"-tagged objects remain,
 * then counts down timeBeforeShowingVictoryScreen. After that it instantiates the victory screen,
 * passes it WinSceneToLoad and records an unlocked level in PlayerPrefs. Spawners are collected
 * only once, in Start.
 */
using UnityEngine;

public class game_win_check : MonoBehaviour {

	public int WinSceneToLoad;
	
	GameObject[] spawners;
	int numOfSpawners;

	public float timeBeforeShowingVictoryScreen;

	//WIN CONDITIONS
	public int levelToUnlock;

	GameObject victory;

	bool victoryScreenShowing;

	void Start () 
	{
		spawners = GameObject.FindGameObjectsWithTag ("spawner");
		victoryScreenShowing = false;
		foreach(GameObject spawner in spawners)
		{
			// numOfSpawners counts spawners not done at start but the win check does not use it.
			if(!spawner.GetComponent<spawner_script>().isDone)
				numOfSpawners++;
		}
	}

	void Update () 
	{
		bool allSpawnersAreDone = true;
		foreach(GameObject spawner in spawners)
		{
			if(!spawner.GetComponent<spawner_script>().isDone)
			{
				allSpawnersAreDone = false;
				break;
			}
		}
		
		if (allSpawnersAreDone) 
		{
			GameObject[] enemies = GameObject.FindGameObjectsWithTag("enemy");
			
			if(enemies.Length == 0 && (!victoryScreenShowing))
			{
				// The countdown uses up the public field itself and only runs while the win
				// conditions hold; it is not restored if enemies reappear.
				if(timeBeforeShowingVictoryScreen > 0) 
				{
					timeBeforeShowingVictoryScreen -= Time.deltaTime;
				}
				else
				{
					victory = (GameObject)Instantiate(Resources.Load ("victory_screen"));
					victory.GetComponent<victory>().SetContinueScene(WinSceneToLoad);
					// This flag stops the victory screen from being created again on later frames.
					victoryScreenShowing = true;
					// Only the values 1 and 2 write a key; any other value unlocks nothing.
					if(levelToUnlock == 1)
						PlayerPrefs.SetInt ("gravesnafu_level1Unlocked", 1);
					
					if(levelToUnlock == 2)
						PlayerPrefs.SetInt ("gravesnafu_level2Unlocked", 1);
					
				}
			}
		}
	}
}
