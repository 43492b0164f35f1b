using UnityEngine;
using System.Linq;

// Health and state of an enemy: hurt, dying and dead, its sound, and the spires' speed boost.
public class enemy_data : MonoBehaviour {

	public float healthPoints;
	public float attackDamagePerSecond;
	public float hurtDuration;
	public float dyingDuration;

	public bool isHurt
	{
		get;
		set;
	}

	public bool isDying
	{
		get;
		set;
	}

	public bool isDead
	{
		get;
		set;
	}

	AudioClip sound;
	float hurtElapsedTime;
	float dyingElapsedTime;

	void Update ()
	{
		if (isHurt) {
			hurtElapsedTime += Time.deltaTime;
			if (hurtElapsedTime >= hurtDuration) {
				isHurt = false;
			}
		}

		// Once the dying time is over the enemy is dead and removed.
		if (isDying && !isDead) {
			dyingElapsedTime += Time.deltaTime;
			if (dyingElapsedTime >= dyingDuration) {
				isDead = true;
				Destroy(gameObject);
			}
		}

		SpeedBuff ();
	}

	public void DoDamageToEnemy(float damage)
	{
		if (isDying) {
			return;
		}

		healthPoints -= damage;

		if (healthPoints > 0) {
			isHurt = true;
			hurtElapsedTime = 0;
		}
		else {
			// Stop moving and play this enemy's sound.
			isDying = true;
			GetComponent<Animator>().SetBool("isMoving", false);

			GameObject soundSource = (GameObject) Instantiate (Resources.Load ("sound_source"));
			soundSource.GetComponent<play_sound_effect>().PlaySound(sound, 1f, 2f);
		}
	}

	public void SetSound(AudioClip clip)
	{
		sound = clip;
	}

	// While a spire is within its reach the enemy speeds up; out of every spire's reach it is back to normal.
	void SpeedBuff()
	{
		enemy_movement movement = GetComponent<enemy_movement>();
		bool isWithinRange = false;

		GameObject[] spires = GameObject.FindGameObjectsWithTag("spire");
		GameObject[] obstacles = GameObject.FindGameObjectsWithTag("obstacle");
		foreach (GameObject go in spires.Concat(obstacles)) {
			obstacle_data obstacle = go.GetComponent<obstacle_data>();
			if (obstacle.hasBuffPowers && Vector2.Distance(transform.position, go.transform.position) < obstacle.speedBuffRadius) {
				movement.speedMultiplier += obstacle.speedMultiplierBuffPerSecond * Time.deltaTime;
				movement.hasSpeedBoost = true;
				isWithinRange = true;
			}
		}

		if (!isWithinRange) {
			movement.speedMultiplier = 1f;
		}
	}
}
