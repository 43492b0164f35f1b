/*
 * Attack adds up frame time across calls and damages the player once a full second has built up.
 */
using UnityEngine;

// Used for enemies with a melee attack.
public class enemy_melee : MonoBehaviour {

	private float lastTime;

	void Start ()
	{

	}

	public void Attack()
	{
		lastTime += Time.deltaTime;

		float damage = GetComponent<enemy_data>().attackDamagePerSecond;

		if(lastTime >= 1)
		{
			dealDamage(damage);
			// Resetting to zero drops any time beyond one second.
			lastTime = 0;
		}
	}

	void dealDamage(float damage)
	{
		GameObject player = GameObject.FindGameObjectWithTag("Player");

		player.GetComponent<player_data>().DoDamageToPlayer(damage);
	}
}
