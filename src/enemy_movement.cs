/*
 * Steers an enemy toward the object named "castle" by casting short rays ("whiskers") fanned
 * around the straight line to it and taking the first clear one, then moves it through its
 * Rigidbody2D. FixedUpdate re-chooses the heading on a timer or near the play-area edges, and on a
 * second timer swaps in a random downward-leaning vector while a physics collision is ongoing.
 * Update copies the hurt, dying and dead flags from enemy_data every frame, and these decide
 * whether an enemy stopped at the castle calls enemy_melee.Attack. Start must run first because it
 * looks up castle and anim.
 */
using UnityEngine;

public class enemy_movement : MonoBehaviour {

	public float speed;
	public float defaultSpeed;
	/// <summary>
	/// Applied when velocity is built; Update clears hasSpeedBoost whenever this is exactly 1, so
	/// the boost flag only stays set while the multiplier differs from 1.
	/// </summary>
	public float speedMultiplier;

	public float degreesBetweenWhiskers;
	public float whiskerLength;
	public float timeBetweenDirCheck;
	/// <summary>
	/// Adds up time toward timeBetweenDirCheck and is reset to 0 whenever the whiskers are cast
	/// again.
	/// </summary>
	float timeElapsedSinceLastDirCheck;
	public float timeBetweenCollisionCheck;
	float timeElapsedSinceLastCollisionCheck;

	GameObject castle;
	GameObject[] obstacles;

	Vector3 directionToCastle;
	Vector3 myPosition;
	Vector3 direction;

	//FROM ENEMY DATA
	bool isHurt;
	bool isDying;
	bool isDead;
	public bool hasSpeedBoost;
	public bool isCollidingWithCastle;
	bool isColliding;

	/// <summary>
	/// Slerp factor that grows by 0.01 each physics step while turning and goes back to 0 once the
	/// rotation equals the target exactly.
	/// </summary>
	float rotationT;
	bool hasFinishedRotating;

	bool isHeadingTowardsCastle;

	Animator anim;

	void Start () 
	{
		castle = GameObject.Find ("castle");
		anim = GetComponent<Animator> ();
		isCollidingWithCastle = false;
		hasSpeedBoost = false;
		speedMultiplier = 1f;
		speed = defaultSpeed;
		
		anim.SetBool("isMoving", true);

		// Picks a heading up front so the first physics steps have a direction before the check
		// timer runs out.
		direction = GetDirectionFromWhiskers ();
		rotationT = 0;
		hasFinishedRotating = false;

		timeElapsedSinceLastCollisionCheck = 0;
		timeElapsedSinceLastDirCheck = 0;
	}
	
	// Update is called once per frame
	void Update () 
	{
		isHurt = GetComponent<enemy_data> ().isHurt;
		isDying = GetComponent<enemy_data> ().isDying;
		isDead = GetComponent<enemy_data> ().isDead;

		if(speedMultiplier == 1)
		{
			hasSpeedBoost = false;
		}
	}

	void FixedUpdate()
	{
		// Inside FixedUpdate, Unity returns the fixed timestep from Time.deltaTime, so these
		// timers count physics time.
		timeElapsedSinceLastDirCheck += Time.deltaTime;
		timeElapsedSinceLastCollisionCheck += Time.deltaTime;

		if (timeElapsedSinceLastCollisionCheck > timeBetweenCollisionCheck) 
		{
			//ESCAPE COLLISION
			if (isColliding) 
			{
				Debug.Log("is Colliding ");
				float x = Random.Range(-1f,1f);
				// y is drawn from [-1, 0], so the escape direction never has a positive y
				// component.
				float y = Random.Range( -1f,0f);
				direction = new Vector3 (x,y,0);
			}
			timeElapsedSinceLastCollisionCheck = 0;
		}

		
		// Near the edges (y at or below -4.5 or |x| above 8.5) the whiskers are cast again on
		// every physics step, not only when the timer runs out.
		if (timeElapsedSinceLastDirCheck > timeBetweenDirCheck || transform.position.y <= -4.5f || transform.position.x > 8.5f || transform.position.x < -8.5f) {
			direction = GetDirectionFromWhiskers ();
			timeElapsedSinceLastDirCheck = 0;
		}
		//OTHERWISE USE CURR DIR
		if(!isCollidingWithCastle && anim.GetBool("isMoving"))
		{
			// The +90 offsets the angle for the sprite's facing; for example, direction (0,-1)
			// gives atan2 = -90 degrees, so angle 0.
			float angle = (Mathf.Atan2 (direction.y, direction.x) * Mathf.Rad2Deg)+90;

			// Quaternion.Equals compares components exactly, so any leftover difference restarts
			// the turn.
			if(!(transform.rotation.Equals(Quaternion.Euler (0, 0, angle))))
			{
				hasFinishedRotating = false;
			}

			if (!hasFinishedRotating) 
			{
				transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.Euler (0, 0, angle), rotationT);
				
				rotationT += 0.01f;
			}

			if (transform.rotation.Equals (Quaternion.Euler (0, 0, angle))) 
			{
				rotationT = 0;
				hasFinishedRotating = true;
			}

			// Normalising makes the speed independent of the vector's length, whether it is a
			// whisker of whiskerLength or a short random vector.
			direction.Normalize ();
			
			Vector3 spd = direction * (speed*speedMultiplier);

			rigidbody2D.velocity = spd;
		}
		else
		{
			// Reached when touching the castle or when the animator's isMoving is off.
			rigidbody2D.velocity = Vector3.zero;

			// Runs on every physics step while these conditions hold, so Attack is called
			// repeatedly.
			if(isCollidingWithCastle && !isHurt && !isDying && !isDead)
			{
				GetComponent<enemy_melee>().Attack();
				
				anim.SetBool("isMeleeAttacking", true);
				anim.SetBool("isMoving", false);
			}
		}
	}

	/// <summary>
	/// Any trigger contact counts as reaching the castle; the other collider is not checked.
	/// </summary>
	void OnTriggerEnter2D(Collider2D collider)
	{
		isCollidingWithCastle = true;
		anim.SetBool("isMeleeAttacking", true);
		anim.SetBool("isMoving", false);

	}

	void OnCollisionEnter2D(Collision2D collider)
	{
		isColliding = true;

	}

	/// <summary>
	/// A single boolean, so leaving one contact clears it even if another contact is still active.
	/// </summary>
	void OnCollisionExit2D(Collision2D collider)
	{
		isColliding = false;
	}

	/// <summary>
	/// Returns a vector of length whiskerLength toward the castle or rotated away from it, or a
	/// short random vector when colliding or when every ray is blocked.
	/// </summary>
	Vector3 GetDirectionFromWhiskers()
	{
		Vector3 positionForRays = new Vector3 (transform.position.x, transform.position.y, 0);
		
		Vector3 toCastle;
		
		// These fixed 10-degree side whiskers only test whether the direct path is clear; they are
		// never returned.
		Quaternion diverge_10_CW = Quaternion.AngleAxis(10, Vector3.forward);
		Quaternion diverge_10_CCW = Quaternion.AngleAxis(-10, Vector3.forward);

		float x = Random.Range(-1f,1f);
		float y = Random.Range( -1f,0f);

		// The random values are drawn before this check so the same x, y can serve as the fallback
		// at the end.
		if(isColliding)
		{
			return new Vector3 (x,y,0);
		}

		Quaternion CW = Quaternion.AngleAxis(degreesBetweenWhiskers, Vector3.forward);
		Quaternion CCW = Quaternion.AngleAxis(-degreesBetweenWhiskers, Vector3.forward);
		
		Quaternion CWW = Quaternion.AngleAxis(2 * degreesBetweenWhiskers, Vector3.forward);
		Quaternion CCWW = Quaternion.AngleAxis(-2 * degreesBetweenWhiskers, Vector3.forward);
		
		// Excludes the Enemies, Spells and Default layers, so rays can hit only the other layers.
		LayerMask layerMask = ~((1 << LayerMask.NameToLayer("Enemies")) | (1 << LayerMask.NameToLayer("Spells")) | (1 << LayerMask.NameToLayer("Default")));
		
		// z is zeroed so the rays and the returned heading stay in the 2D plane.
		toCastle = castle.transform.position - transform.position;
		toCastle.z = 0;
		toCastle.Normalize();
		
		toCastle = toCastle * whiskerLength;
		
		/* WHISKERS */
		Vector3 CenterWhisker = toCastle;
		Vector3 CWWhisker = diverge_10_CW * CenterWhisker;
		Vector3 CCWWhisker = diverge_10_CCW * CenterWhisker;
		
		CWWhisker.z = 0;
		CCWWhisker.z = 0;
		
		CWWhisker.Normalize();
		CCWWhisker.Normalize();
		
		CWWhisker =  CWWhisker * whiskerLength;
		CCWWhisker =  CCWWhisker * whiskerLength;
		
		RaycastHit2D center2D = Physics2D.Raycast(positionForRays, CenterWhisker, whiskerLength, layerMask);
		RaycastHit2D CW2D = Physics2D.Raycast(positionForRays, CWWhisker, whiskerLength, layerMask);
		RaycastHit2D CCW2D = Physics2D.Raycast(positionForRays, CCWWhisker, whiskerLength, layerMask);
		
		Debug.DrawRay(transform.position, CenterWhisker, Color.red);
		Debug.DrawRay(transform.position, CWWhisker, Color.red);
		Debug.DrawRay(transform.position, CCWWhisker, Color.red);
	
		/* CHOOSING NEW DIR */
		if(center2D.collider == null && CW2D.collider == null && CCW2D.collider == null)
		{
			return CenterWhisker;
		}
		
		/* WHICH WAY */
		Vector3 CW1 = CW * CenterWhisker;
		CW1.z = 0;
		CW1.Normalize();
		CW1 =  CW1 * whiskerLength;
		RaycastHit2D CW1_2D = Physics2D.Raycast(positionForRays, CW1, whiskerLength, layerMask);
		Debug.DrawRay(transform.position, CW1, Color.red);
		if(CW1_2D.collider == null)
		{
			return CW1;
		}
		
		Vector3 CCW1 = CCW * CenterWhisker;
		CCW1.z = 0;
		CCW1.Normalize();
		CCW1 =  CCW1 * whiskerLength;
		RaycastHit2D CCW1_2D = Physics2D.Raycast(positionForRays, CCW1, whiskerLength, layerMask);
		Debug.DrawRay(transform.position, CCW1, Color.red);
		if(CCW1_2D.collider == null)
		{
			return CCW1;
		}
		
		Vector3 CW2 = CWW * CenterWhisker;
		CW2.z = 0;
		CW2.Normalize();
		CW2 =  CW2 * whiskerLength;
		RaycastHit2D CW2_2D = Physics2D.Raycast(positionForRays, CW2, whiskerLength, layerMask);
		Debug.DrawRay(transform.position, CW2, Color.red);
		if(CW2_2D.collider == null)
		{
			return CW2;
		}
		Vector3 CCW2 = CCWW * CenterWhisker;
		CCW2.z = 0;
		CCW2.Normalize();
		CCW2 =  CCW2 * whiskerLength;
		RaycastHit2D CCW2_2D = Physics2D.Raycast(positionForRays, CCW2, whiskerLength, layerMask);
		Debug.DrawRay(transform.position, CCW2, Color.red);
		if(CCW2_2D.collider == null)
		{
			return CCW2;
		}

		// When every alternative is blocked, the random downward-leaning vector is used.
		return new Vector3(x,y,0);
	}
}
