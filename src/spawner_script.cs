using UnityEngine;
using System.Collections.Generic;

public class spawner_script : MonoBehaviour {
	public GameObject enemyPrefab;

	public bool isDone
	{
		get;
		set;
	}

	// Define how many enemies to spawn
	public int maxNumEnemies;
	
	int numEnemies;
	int numEnemiesBeforeDone;
	
	public float timeBetweenSpawns;
	float lastTime;
	public float spawnStartTime;
	float elapsedTime;
	
	bool canStartSpawning;
	
	public AudioClip sound1;
	public AudioClip sound2;
	public AudioClip sound3;
	public AudioClip sound4;

	List<AudioClip> sounds;

	AudioClip sound;

	// Use this for initialization
	void Start () {
		isDone = false;
		numEnemies = 0;
		sounds = new List<AudioClip>();
		sounds.Add(sound1);
		sounds.Add (sound2);
		sounds.Add (sound3);
		sounds.Add (sound4);
	}
	
	// Update is called once per frame
	void Update () {
		lastTime += Time.deltaTime;
		elapsedTime += Time.deltaTime;
		if (elapsedTime >= spawnStartTime) {
			canStartSpawning = true;
		}

		if (numEnemies < maxNumEnemies) {
			// The numEnemies == 0 test lets the first enemy appear as soon as spawnStartTime
			// passes, without waiting out timeBetweenSpawns.
			if (lastTime >= timeBetweenSpawns || numEnemies == 0) {
				if (canStartSpawning) {
					// Decide on the monster sound
					int soundIndex = Random.Range(0, 4);
					// Re-rolling on 3 makes index 3 come up with chance 1/16, and each other sound
					// with 5/16.
					if(soundIndex == 3) {
						// The difficult sound should be more rare
						soundIndex = Random.Range(0, 4);
					}
					sound = sounds[soundIndex];

					int random = Random.Range(0, 2);
					int random2 = Random.Range(0, 2);

					float xPos = 0f;
					float yPos = 0f;
				
					if(random == 0) {
						xPos = -9;
						
						if(random2 == 0) {
							// Left side first ledge
							yPos = Random.Range(0f, 4f);
						} else {
							// Left side second ledge
							yPos = Random.Range(0, 5.75f);
							xPos = 9f;
						}
					} else {
						// Center pathway
						xPos = Random.Range(-6f, 9f);
						yPos = 5.75f;				
					}
					

					GameObject clone = (GameObject) Instantiate(enemyPrefab);
					clone.GetComponent<enemy_data>().SetSound(sound);
					// Tell the spawner that we've spawned an enemy
					numEnemies++;

					if(clone != null) {
						Vector3 spawnPos = new Vector3(xPos, yPos, 5);
						clone.transform.position = spawnPos;
						lastTime = 0;
					}
				}
			}
		}

		if (numEnemies == maxNumEnemies) {
			isDone = true;
		}
	}
}
