/*
 * A projectile that flies toward a point given by SetImpactPosition, turning to face it on every
 * physics step, and stops once its own collider contains that point. From then on Update enlarges
 * the sprite, plays the explosion sound once, and each frame builds a temporary circle collider at
 * the impact point to damage tagged enemies and obstacles whose bounds intersect it, hitting each
 * object only once, until explosionDuration has passed. The tag lists are refilled and cleared
 * every frame, while the damaged lists last for the projectile's whole life. impactPosition stays
 * at the origin until SetImpactPosition is called.
 */
using UnityEngine;
using System.Collections.Generic;

public class fireball : MonoBehaviour {
	
	public Vector3 startingPosition;

	public float speed;

	public float damage;
	public float blastRadius;
	public float explosionScale;
	public float explosionDuration;
	
	public AudioClip explosionSound;

	Vector3 impactPosition;

	bool blockedByObstacle;
	
	bool hasReachedImpactPosition;
	float explosionElapsedTime;

	Animator anim;
	bool playedExplosionSound;

	List<GameObject> enemies;
	List<GameObject> obstacles;
	List<GameObject> spellColliders;
	List<GameObject> damagedEnemies;
	List<GameObject> damagedObstacles;

	int count;
	
	void Start()
	{
		count = 0;
		damagedEnemies = new List<GameObject> ();
		damagedObstacles = new List<GameObject> ();
		hasReachedImpactPosition = false;
		anim = GetComponent<Animator> ();
		anim.SetBool("hasReachedImpactPosition", false);
		blockedByObstacle = false;
		enemies = new List<GameObject>();
		obstacles = new List<GameObject>();
		spellColliders = new List<GameObject>();
	}

	void Update()
	{
		// Rebuilt from tags every frame and cleared at the end of Update, so objects that appear
		// during the explosion are also tested.
		enemies.AddRange (GameObject.FindGameObjectsWithTag("enemy"));
		obstacles.AddRange (GameObject.FindGameObjectsWithTag ("obstacle"));
		obstacles.AddRange (GameObject.FindGameObjectsWithTag ("spire"));
		spellColliders.AddRange (GameObject.FindGameObjectsWithTag ("spellCollider"));

		foreach(GameObject spell in spellColliders)
		{
			if(spell != null && spell.collider2D != null)
			{
				// Once set, blockedByObstacle is never cleared; it cancels enemy damage for the
				// rest of the explosion, but obstacle damage still runs.
				if(spell.collider2D.bounds.Contains(impactPosition))
				{
					blockedByObstacle = true;
				}
			}
		}

		if (hasReachedImpactPosition) 
		{
			anim.SetBool("hasReachedImpactPosition", true);
			explosionElapsedTime += Time.deltaTime;
			Vector3 scale = new Vector3 (explosionScale, explosionScale, 0);
			GetComponent<SpriteRenderer>().transform.localScale = scale;

			// Destroy takes effect at the end of the frame, so this frame's damage pass still
			// runs.
			if(explosionElapsedTime >= explosionDuration)
				Destroy(this.gameObject);
			GameObject blastRadiusCollider = new GameObject();
			blastRadiusCollider.transform.position = new Vector3 (impactPosition.x, impactPosition.y, 5);
			CircleCollider2D blastRadiusCollider2D = blastRadiusCollider.AddComponent<CircleCollider2D> ();
			blastRadiusCollider2D.radius = blastRadius;

			if(!playedExplosionSound)
			{
				GameObject soundPlayer = Instantiate (Resources.Load ("sound_source")) as GameObject;
				soundPlayer.GetComponent<play_sound_effect>().PlaySound (explosionSound, 1f, 1f);
				playedExplosionSound = true;
			}

			//DO DAMAGE TO ENEMY IF NOT BLOCKED BY AN OBSTACLE
			if(!blockedByObstacle)
			{
				foreach (GameObject enemy in enemies) 
				{	
					if (enemy != null)
					{
						// The blast is tested every frame, and this list keeps each enemy from
						// being damaged more than once.
						if(damagedEnemies.Contains(enemy)) 
						{
							continue;
						} 
						else
						{
							if(enemy.collider2D != null)
							{
								if(enemy.transform.collider2D.bounds.Intersects(blastRadiusCollider.collider2D.bounds))
								{
									enemy.GetComponent<enemy_data>().DoDamageToEnemy(damage);
									damagedEnemies.Add(enemy);
								}
							}
						}
					} 
				}
			}
			
			blastRadiusCollider.transform.position = new Vector3 (impactPosition.x, impactPosition.y, -1);

			//DO DAMAGE TO OBSTACLE
			foreach (GameObject obstacle in obstacles)
			{
				if(obstacle != null)
				{
					count++;
					if(damagedObstacles.Contains(obstacle))
					{
						continue;
					}else{
						if(obstacle.transform.childCount > 0)
						{
							// Tests the obstacle's first child's collider instead of its own, so
							// obstacles with no children are never hit.
							GameObject spellCollider = obstacle.transform.GetChild (0).gameObject;
							
							if(spellCollider.collider2D.bounds.Intersects(blastRadiusCollider.collider2D.bounds))
							{
								if(obstacle.GetComponent<obstacle_data>().isDestructible) // if it's destructible, do damage to it
								{
									obstacle.GetComponent<obstacle_data>().DoDamageToObstacle (damage);		
								}
								// Added even when the obstacle is not destructible, so it is not
								// tested again.
								damagedObstacles.Add (obstacle);
							}
						}
					}
				}
			}

			// The helper collider is created and destroyed on every frame of the explosion.
			Destroy(blastRadiusCollider);
		}


		enemies.Clear();
		obstacles.Clear();
		spellColliders.Clear();
	}

	void FixedUpdate ()
	{
		//DETERMINE ROTATION
		Vector3 dir = impactPosition - transform.position;
		
		dir.Normalize();
		
		float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
		// The -90 offset turns the sprite; a target straight above gives atan2 = 90 degrees and a
		// rotation of 0.
		transform.rotation = Quaternion.Euler(0, 0, angle-90);
		
		//DIRECTION VECTOR
		Vector3 direction = new Vector3 (dir.x, dir.y, 0);
		direction.Normalize ();
		direction = direction * speed;
		
		//UPDATE MOVMENT
		if(!hasReachedImpactPosition)
		{
			rigidbody2D.velocity = direction;
		}else{
			rigidbody2D.velocity = Vector3.zero;
		}

		//IF COLLIDER HAS REACHED IMPACT POSITION
		if(collider2D.bounds.Contains (impactPosition) && !hasReachedImpactPosition)
		{
			hasReachedImpactPosition = true;
		}
	}

	public void SetImpactPosition(Vector3 impactPos)
	{
		impactPosition = impactPos;
	}
}
