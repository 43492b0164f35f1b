/*
 * Tracks the castle's health, which is set to maxPlayerHealth in Start, lowered only through
 * DoDamageToPlayer and shown each frame as the health bar's width. Damage swaps the castle sprite
 * at fixed health levels and plays a sound when health drops into a lower band of 25. Once health
 * reaches zero, Update turns off both input controllers' spells, then shrinks and fades the object
 * over successive frames, and finally spawns the defeat screen once and pauses both controllers.
 */
using UnityEngine;

public class player_data : MonoBehaviour {
	public float maxPlayerHealth;
	public AudioClip castleDamageSound;

	GameObject healthBarBar;
	GameObject castle;
	Animator anim;
	public Sprite damageSprite75;
	public Sprite damageSprite50;
	public Sprite damageSprite25;
	public Sprite damageSprite0;
	bool defeatScreenShowing;
	Vector3 defaultScale;
	float dieAnimT;

	// Use this for initialization
	void Start () {
		playerHealth = maxPlayerHealth;
		healthBarBar = GameObject.Find ("health_bar_bar");
		castle = GameObject.Find ("castle");
		anim = GetComponent<Animator> ();
		defaultScale = transform.localScale;
		dieAnimT = 0;
		defeatScreenShowing = false;
	}

	public void DoDamageToPlayer (float damage)
	{
		int initialPlayerHealth = (int) playerHealth;
		if (playerHealth > 0) {
			playerHealth -= damage;
		}

		if (playerHealth < 0) {
			playerHealth = 0;
		}

		int finalPlayerHealth = (int) playerHealth;
		// Integer division puts health into bands of 25, so a drop from 60 to 45 gives 2 > 1 and
		// plays the sound. A first hit from 100 to 90 gives 4 > 3 but is skipped.
		if (initialPlayerHealth / 25 > finalPlayerHealth / 25 && initialPlayerHealth != 100) {
			GameObject soundSource = (GameObject) Instantiate (Resources.Load ("sound_source"));
			soundSource.GetComponent<play_sound_effect> ().PlaySound (castleDamageSound, 1f, 2f);
		}

		// These thresholds are fixed numbers, not fractions of maxPlayerHealth. The checks run
		// from least to most damage, so the last one that matches sets the sprite.
		if (playerHealth <= 75) {
			castle.GetComponent<SpriteRenderer>().sprite = damageSprite75;
		}

		if (playerHealth <= 50) {
			castle.GetComponent<SpriteRenderer>().sprite = damageSprite50;
		}

		if (playerHealth <= 25) {
			castle.GetComponent<SpriteRenderer>().sprite = damageSprite25;
		}

		// An exact zero check works because the clamp above stops health from going below zero.
		if (playerHealth == 0) {
			castle.GetComponent<SpriteRenderer>().sprite = damageSprite0;
		}
	}

	public float playerHealth
	{
		get;
		set;
	}

	// Update is called once per frame
	void Update () {
		HealthBarScale ();

		if (playerHealth == 0) {

			// Disable input
			input_controller inputController = GameObject.Find ("spell_controller").GetComponent<input_controller>();
			inputController.fireStormEnabled = false;
			inputController.fireballEnabled = false;
			inputController.lightningEnabled = false;

			input_controller_pc inputControllerPC = GameObject.Find ("spell_controller").GetComponent<input_controller_pc>();
			inputControllerPC.fireStormEnabled = false;
			inputControllerPC.fireballEnabled = false;
			inputControllerPC.lightningEnabled = false;

			// Play die animation
			if (dieAnimT == 0) {
				anim.SetTrigger ("die");
				GameObject soundSource = (GameObject) Instantiate (Resources.Load ("sound_source"));
				soundSource.GetComponent<play_sound_effect> ().PlaySound (castleDamageSound, 1f, 2f);
			}

			if(dieAnimT < 1) {
				// Adding 0.01 each frame takes about 100 frames, so the animation's duration
				// depends on frame rate.
				dieAnimT += 0.01f;
				// Make the castle descend downwards
				transform.localScale = Vector3.Lerp(defaultScale, new Vector3(0, 0, defaultScale.z), dieAnimT);
				// Make the castle io invisible as it descends
				GetComponent<SpriteRenderer>().color = Color.Lerp(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f), dieAnimT);
			}


			// Show defeat screen
			if (dieAnimT >= 1 && !defeatScreenShowing) {
				Instantiate (Resources.Load ("defeat_screen"));

				// Pause the game
				GameObject.Find ("spell_controller").GetComponent<input_controller>().isPaused = true;
				GameObject.Find ("spell_controller").GetComponent<input_controller_pc>().isPaused = true;
				defeatScreenShowing = true;
			}
		}
	}

	public Vector3 GetFireballStartPos(Vector3 interactionPos) {
		Vector3 dir = interactionPos - transform.position;
		dir.Normalize ();

		// Get the position of the tip of the wand and compute the angle to pass to the resting fireball
		Vector3 castlePos = transform.position;
		// The wand tip sits 0.3 right and 0.5 up from the castle when aiming straight up.
		Vector3 startPos = new Vector3 (castlePos.x + 0.3f, castlePos.y + 0.5f, -1);
		float angle = Mathf.Atan2 (dir.y, dir.x) * Mathf.Rad2Deg;

		// Aiming up gives an angle of 90 and no rotation. Aiming right gives an angle of 0 and a
		// rotation of -90, which moves the offset to (0.5, -0.3).
		startPos = RotatePointAroundPivot (startPos, new Vector3(castlePos.x, castlePos.y, -1), new Vector3 (0, 0, angle - 90));

		return startPos;
	}

	Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles) {
		Vector3 dir = point - pivot;
		dir = Quaternion.Euler (angles) * dir;
		point = dir + pivot;
		return point;
	}

	void HealthBarScale() {
  	  	// The bar's width is the health fraction, while its y and z scale are taken from this
  	  	// object's own scale.
  	  	healthBarBar.transform.localScale = new Vector3 (playerHealth / maxPlayerHealth, transform.localScale.y, transform.localScale.z);
  	}

}
