/*
 * Draws a lightning bolt through a list of target points and applies its damage.
 * ConductChainLightning removes duplicate targets, then CalculateAllPositions prepends the
 * player's cast point and fills each segment with jittered samples. CheckForCollisions then
 * damages enemies and obstacles along that path and cuts it at the first obstacle. Each remaining
 * point gets a pivot sprite where something was hit, otherwise a filler sprite. Update fades all
 * spawned sprites on one shared timer and destroys them together.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class chain_lightning : MonoBehaviour {

	public GameObject chainLightningPivot;
	public GameObject chainLightningFiller;

	public float stayOnScreenDuration;
	public float fadeOutDuration;

	public float chainLightningPigDamage;
	public float chainLightningChickenDamage;
	public float chainLightningObstacleDamage;
	public float lightningRadius;

	/// <summary>
	/// One timer is shared by every spawned sprite; while none exist it is reset to zero each
	/// frame.
	/// </summary>
	private float fadeOutElapsedTime;
	private float tIncrement;
	private List<GameObject> positions;
	private List<GameObject> obstacles;
	private List<GameObject> enemies;
	/// <summary>
	/// Enemies already hit during the current cast, so each is damaged at most once per bolt.
	/// </summary>
	private List<GameObject> damagedEnemies;

	// Use this for initialization
	void Start () {

		tIncrement = 1;
		positions = new List<GameObject>();
		fadeOutElapsedTime = 0;
		obstacles = new List<GameObject>();
		enemies = new List<GameObject>();
		damagedEnemies = new List<GameObject>();
	}
	
	// Update is called once per frame
	void Update () {

		fadeOutElapsedTime += Time.deltaTime;

		foreach(var item in positions)
		{
			var newRend = item.GetComponent<SpriteRenderer>();
			// Mathf.Lerp clamps its factor, so alpha falls from 1 to 0 over fadeOutDuration and
			// then stays at 0.
			newRend.color = new Color(newRend.color.r, newRend.color.g, newRend.color.b, Mathf.Lerp(1f, 0f, fadeOutElapsedTime/fadeOutDuration));
		}

		if(fadeOutElapsedTime >= fadeOutDuration)
		{
			foreach(var item in positions)
			{
				Destroy(item);
			}
			positions.Clear();
		}

		if(positions.Count == 0)
		{
			fadeOutElapsedTime = 0;
		}
	
	}

	public void ConductChainLightning(List<Vector3> chainLightningPositions)
	{

		List<Vector3> newChainLightningPositions = chainLightningPositions.Distinct().ToList();

		chainLightningPositions = CalculateAllPositions(newChainLightningPositions);

		List<Vector3> collisionPoints = CheckForCollisions(ref chainLightningPositions);

		enemies = GameObject.FindGameObjectsWithTag("enemy").ToList();
		obstacles = GameObject.FindGameObjectsWithTag("obstacle").ToList();
		obstacles.AddRange(GameObject.FindGameObjectsWithTag("spire"));

		foreach(var item in chainLightningPositions)
		{
			GameObject instantiatedLightning = null;
			if(collisionPoints.Contains(item))
			{
				instantiatedLightning = (GameObject)Instantiate(chainLightningPivot);
			}
			else
			{
				instantiatedLightning = (GameObject)Instantiate(chainLightningFiller);
			}
			
			instantiatedLightning.transform.position = item;
			positions.Add(instantiatedLightning);
			// Clearing the hit list lets a later cast damage the same enemies again.
			damagedEnemies.Clear();
		}
	}

	List<Vector3> CalculateAllPositions(List<Vector3> chainLightningPositions)
	{

		float thicknessModificator = 0.07f;

		List<Vector3> interpolatedLightningPath = new List<Vector3>();

		// The first target is passed to GetFireballStartPos before the start point is inserted at
		// index 0, and the insert also changes the caller's list.
		Vector3 playerCastStartPos = GameObject.FindGameObjectWithTag("Player").GetComponent<player_data>().GetFireballStartPos(chainLightningPositions.First());

		chainLightningPositions.Insert(0, playerCastStartPos);

		for(int i = 0; i < chainLightningPositions.Count; i++)
		{
			Vector3 currentPos = chainLightningPositions[i];

			if((i+1) == chainLightningPositions.Count)
			{
				break;
			}

			Vector3 nextPos = chainLightningPositions[i+1];
			float distanceBetweenPoints = Vector2.Distance(currentPos, nextPos);

			if(distanceBetweenPoints < 0.12f)
			{
				tIncrement = 1;
			}
			else
			{
				// This gives about twelve samples per world unit: at distance 0.5, tIncrement is
				// 1/6 and t runs 0, 1/6 … 5/6, six points; segments shorter than 0.12 get none.
				tIncrement = 1/(12 * distanceBetweenPoints);
			}

			Vector3 directionVector = nextPos - currentPos;

			Vector3 normalVector = new Vector3(-directionVector.y, directionVector.x);
			normalVector.Normalize();

			// Only targets from the second through the second-to-last are added exactly; the cast
			// start, the first target and the last target appear only through samples.
			if(i != 0 && i != 1)
			{
				interpolatedLightningPath.Add(chainLightningPositions[i]);
			}

			if(tIncrement < 1)
			{
				for(float t = 0; t < 1; t += tIncrement)
				{
					Vector3 lerpCalculation = Vector3.Lerp(currentPos, nextPos, t);
					
					// Each sample is shifted along the segment's unit normal by up to 0.07 either
					// way, giving the bolt a jagged width.
					float thickness = Random.Range(-thicknessModificator, thicknessModificator);
					lerpCalculation += thickness*normalVector; 
					
					interpolatedLightningPath.Add(lerpCalculation);
				}
			}
		}


		return interpolatedLightningPath;
	}

	List<Vector3> CheckForCollisions(ref List<Vector3> interpolatedPath)
	{
		List<Vector3> collisionPoints = new List<Vector3>();
		enemies = GameObject.FindGameObjectsWithTag("enemy").ToList();

		obstacles = GameObject.FindGameObjectsWithTag("obstacle").ToList();
		obstacles.AddRange(GameObject.FindGameObjectsWithTag("spire"));

		bool encounteredAnObstacle = false;



		foreach(var item in interpolatedPath)
		{
			GameObject testObject = new GameObject();
			// Bounds.Intersects compares all three axes, so the probe sits at z 5 for enemies and
			// is moved to z -1 for obstacles.
			testObject.transform.position = new Vector3(item.x, item.y, 5);
			CircleCollider2D testCollider = testObject.AddComponent<CircleCollider2D>();
			testCollider.radius = lightningRadius;

			foreach(var enemy in enemies)
			{
				if(damagedEnemies.Contains(enemy))
				{
					continue;
				}
				if(enemy.collider2D == null)
				{
					continue;
				}
				
				if (enemy.transform.collider2D.bounds.Intersects(testObject.collider2D.bounds))
				{
					// Only names containing "pig" or "chicken" take damage, but any intersecting
					// enemy still marks a collision point and counts as hit.
					if(enemy.name.Contains("pig"))
					{
						enemy.GetComponent<enemy_data>().DoDamageToEnemy(chainLightningPigDamage);
					}
					else if(enemy.name.Contains("chicken"))
					{
						enemy.GetComponent<enemy_data>().DoDamageToEnemy(chainLightningChickenDamage);
					}

					collisionPoints.Add(item);
					damagedEnemies.Add(enemy);
				}
			}
			
			testObject.transform.position = new Vector3(item.x, item.y, -1);

			foreach (var obstacle in obstacles)
			{
				// Obstacles are tested through the collider on their first child, and those with
				// no children are skipped.
				if(obstacle.transform.childCount <= 0)
				{ continue; }

				var child = obstacle.transform.GetChild(0).gameObject;
				Bounds obstacleBounds = child.transform.collider2D.bounds;
				
				if(obstacleBounds.Intersects(testObject.collider2D.bounds))
				{
					encounteredAnObstacle = true;
					collisionPoints.Add(item);

					if(obstacle.GetComponent<obstacle_data>().isDestructible)
					{
						obstacle.GetComponent<obstacle_data>().DoDamageToObstacle(chainLightningObstacleDamage);
					}
					
					// This removes the first point equal to this one and everything after it; the
					// outer loop stops right after, so the shortened list is never enumerated
					// again.
					interpolatedPath.RemoveRange(interpolatedPath.IndexOf(item), interpolatedPath.Count - interpolatedPath.IndexOf(item));
					break;
				}
			}

			Destroy(testObject);

			if(encounteredAnObstacle)
			{
				break;
			}


		}

		return collisionPoints;
	}
}
