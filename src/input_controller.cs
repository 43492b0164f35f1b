/*
 * Turns the first touch on screen into player actions each frame. A short tap casts a fireball, a
 * drag past an activation distance starts a slowed-time lightning trace that goes to the chain
 * lightning controller on release, and taps on two on-screen buttons pause the game or fire a
 * volley of fireballs. Start caches scene objects, and Update keeps the state between frames in
 * fields such as lightningActive, holding, playedCastAnim and the cast timestamps. A lightning
 * meter refills while idle and drains with finger travel while tracing. OnGUI draws the blast
 * cooldown from the same timestamp Update sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class input_controller : MonoBehaviour {
    /// <summary>
    /// Blast spawns one fireball for each entry and uses that entry as both its aim point and its
    /// impact point.
    /// </summary>
    public List<Vector3> firstLayerPos;
	public float fireballCooldown;
	public float blastCooldown;
    /// <summary>
    /// Update sets this from the blast cooldown each unpaused frame, and OnGUI reads it to decide
    /// whether to draw the countdown.
    /// </summary>
    private bool blastCooldownActive;
	/// <summary>
	/// Measured with scaled Time.deltaTime, so this delay lasts longer under lightning slow motion
	/// and stops while paused.
	/// </summary>
	public float timeBetweenAnimAndCast;

    /// <summary>
    /// Cap of the lightning meter and divisor for the bar's x scale, so it must be nonzero.
    /// </summary>
    public float lightningMaxDistance;
    /// <summary>
    /// Distance in screen pixels between the touch start and the current finger position that a
    /// drag must exceed before lightning can start.
    /// </summary>
    public float lightningActivationDistance;
    /// <summary>
    /// Added once per Update call without Time.deltaTime, so the refill speed follows the frame
    /// count.
    /// </summary>
    public float lightningRegenerationPerFrame;
    
    public bool fireballEnabled;
    public bool lightningEnabled;
    public bool fireStormEnabled;
    /// <summary>
    /// Checked before both the pause tap and the unpause tap; pausing sets it to true.
    /// </summary>
    public bool pauseButtonDisabled;

	/// <summary>
	/// Current meter level in world units of finger travel; it starts full and is clamped between 0
	/// and lightningMaxDistance at the points where it is checked.
	/// </summary>
	private float lightningDistance;
	/// <summary>
	/// True only from the start of a lightning trace until its release; while true, a lifted finger
	/// cannot also queue a fireball.
	/// </summary>
	private bool holding;

	/// <summary>
	/// Offsets in GUI pixels from the right and bottom screen edges where the cooldown number is
	/// drawn.
	/// </summary>
	public float blastTimerOffsetX;
	public float blastTimerOffsetY;
    /// <summary>
    /// Taken from the meter once, when a trace starts.
    /// </summary>
    public float lightningInitializationCost;

    /// <summary>
    /// Looks up scene objects by tag and by name once; Update then uses these references every
    /// frame without null checks.
    /// </summary>
    void Start() {
        unpauseTimeScaleOne = true;

		//Get Dayne gameObject.
		dayne = GameObject.FindGameObjectWithTag ("Player");
		dayneAnim = dayne.GetComponent<Animator>();

		//Initialize time elapsed animation to zero.
		timeElapsedSinceAnim = 0;
		
		//Initialize time of last fireball cast to 0.
		lastFireballCast = 0;
		//Initialize time of last blast cast so that blast starts off cooldown.
		lastBlastCast = -blastCooldown;

        //Initialize lightning distance moved to 0.
        lightningDistanceMoved = 0;
		
		interactionPos = Vector3.zero;

		playedCastAnim = false;
		createFireball = false;
        lightningActive = false;
        lightningDistanceExceeded = false;

        clController = GameObject.Find ("chain_lightning_controller").GetComponent<chain_lightning>();

        pauseButton = GameObject.Find("pause_button");
        blastButton = GameObject.Find("blast_button");

        isPaused = false;

        lightningPositions = new List<Vector3>();

        // The meter starts full, so lightning can be used from the first frame.
        lightningDistance = lightningMaxDistance;

        lightningBarAnim = GameObject.Find("bar_anim").GetComponent<Animator>();
        lightningBarBar = GameObject.Find("lightning_bar_bar");

        blastCooldownActive = false;
	}

	void Update() {

        // The three bar sprites are found by name again on every frame; lightning being off hides
        // them through zero alpha, not by deactivating them.
        if (!lightningEnabled) {
            SpriteRenderer lightningBarBase = GameObject.Find("lightning_bar_base").GetComponent<SpriteRenderer>();
            SpriteRenderer lightningBarBarSprite = GameObject.Find("lightning_bar_bar").GetComponent<SpriteRenderer>();
            SpriteRenderer lightningBarAnimSprite = GameObject.Find("bar_anim").GetComponent<SpriteRenderer>();

            lightningBarBase.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
            lightningBarBarSprite.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
            lightningBarAnimSprite.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        }
        else {
            SpriteRenderer lightningBarBase = GameObject.Find("lightning_bar_base").GetComponent<SpriteRenderer>();
            SpriteRenderer lightningBarBarSprite = GameObject.Find("lightning_bar_bar").GetComponent<SpriteRenderer>();
            SpriteRenderer lightningBarAnimSprite = GameObject.Find("bar_anim").GetComponent<SpriteRenderer>();

            lightningBarBase.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            lightningBarBarSprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            lightningBarAnimSprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        }
        // Hiding the button leaves its collider in place, but the blast branch below also requires
        // fireStormEnabled, so taps on it do nothing.
        if (!fireStormEnabled) {
            SpriteRenderer fireStormButton = blastButton.GetComponent<SpriteRenderer>();
            fireStormButton.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        }
        else {
            SpriteRenderer fireStormButton = blastButton.GetComponent<SpriteRenderer>();
            fireStormButton.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        }
        //Lightning Bar
        lightningBarBar.transform.localScale = new Vector3(lightningDistance / lightningMaxDistance, lightningBarBar.transform.localScale.y, lightningBarBar.transform.localScale.z);

        // Uses >=, while starting lightning needs strictly more than the minimum, so a meter at
        // exactly the minimum shows full but cannot start a trace.
        if (lightningDistance >= lightningMininmumPowerRequired) {
            lightningBarAnim.SetBool("isFull", true);
        }
        else {
            lightningBarAnim.SetBool("isFull", false);
        }

        //Regenerate lightning distance meter.
        if (!lightningActive) {
            // Example with max 100 and regeneration 0.5: 99.8 becomes 100.3, then the clamp below
            // sets it to 100.
            lightningDistance += lightningRegenerationPerFrame;

            //Lightning power can not exceed maximum allowed power bar length.
            if (lightningDistance >= lightningMaxDistance) {
                lightningDistance = lightningMaxDistance;
            }
        }
        //Consume lightning distance meter.
        else if (lightningActive) {
            // Runs before this frame's touch handling, so it subtracts the finger travel measured
            // on the previous frame.
            lightningDistance -= lightningDistanceMoved;
        }

        //Hide the pause button while paused.
        if (isPaused) {
            pauseButton.GetComponent<SpriteRenderer>().color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        }
        else { 
            pauseButton.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        }
        //Fire user interaction
		if (Input.touchCount > 0 && !isPaused) {
            Touch touch = Input.GetTouch(0);
            bool lightningReleased = false;

            //Record touch start position to later determine direction of touch.
            if (touch.phase == TouchPhase.Began) {
                // The start is kept in screen pixels for the activation distance; interactionPos
                // is kept in world space with z forced to -1.
                touchStartPos = Input.GetTouch(0).position;

                interactionPos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                interactionPos.z = -1;

                // Serves both the 0.5 second tap window and the check that a new trace comes from
                // a touch that began after the last lightning release.
                timeOfBeginTouch = Time.time;
            }

            //Lightning Bolt Casting
            if (touch.phase == TouchPhase.Moved && Vector2.Distance(touchStartPos, touch.position) > lightningActivationDistance && timeOfBeginTouch > lastlightningExecutionTime && lightningEnabled) {
                lightningDistanceExceeded = false;

                //Initialize chanting mode for thunder hand.
                if (!lightningActive && lightningDistance > lightningMininmumPowerRequired) {
                    overlay = (GameObject) Instantiate(Resources.Load("grey_overlay"));
                    lightningActive = true;

                    // Time.time is scaled too, so while tracing, the tap window and the cooldowns
                    // advance at 0.15 speed.
                    Time.timeScale = 0.15f;
                    holding = true;

                    // The cost can push the meter below zero, for example 12 - 20 = -8; the check
                    // further down in this block then clamps it to 0 and forces release.
                    lightningDistance -= lightningInitializationCost;

                    lightningCastSound = Instantiate(Resources.Load("sound_source")) as GameObject;
                    lightningCastSound.GetComponent<play_sound_effect>().LoopSound(lightningCast, 1.0f);
                }

                if (lightningActive) {

                    //Record all positions user has touched.
                    RecordLightningPosition();

                    //Check for collision against enemies.
                    bool collisionDetected = CheckForObstacleCollision();

                    // On the first point, RecordLightningPosition uses the current touch as the
                    // previous point, so this first distance is 0.
                    lightningDistanceMoved = GetDistanceFromLastPosition();

                    if (collisionDetected) {
                        // Hitting a spell collider ends the trace the same way running out of
                        // power does.
                        lightningDistanceExceeded = true;
                    }

                    if (lightningDistance <= 0) {
                        lightningDistance = 0;
                        lightningDistanceExceeded = true;
                    }
                }
            }

            //Stop consuming lightning power while the finger is held still.
            if (touch.phase == TouchPhase.Stationary && lightningActive) {
                // A still finger stops the drain that the meter step applies on the next frame.
                lightningDistanceMoved = 0;
                if (lightningDistance <= 0) {
                    lightningDistance = 0;
                    lightningDistanceExceeded = true;
                }
            }
            
            //Cast lightning when user lifts finger.
            if (touch.phase == TouchPhase.Ended || lightningDistanceExceeded) {

                if (holding && lightningActive) {
                    Destroy(overlay);
                    // interactionPos at this point is the finger position stored on the previous
                    // frame by the block below, so the hand turns toward the trace's last point.
                    Vector3 directionToCast = interactionPos - dayne.transform.position;
                    directionToCast.Normalize();
                    Time.timeScale = 1;
                    float angle = Mathf.Atan2(directionToCast.y, directionToCast.x) * Mathf.Rad2Deg;
                    // Subtracting 90 makes rotation 0 face +y; a target straight to the right
                    // gives Atan2 = 0 and a rotation of -90.
                    dayne.transform.rotation = Quaternion.Euler(0, 0, angle - 90);
                    dayneAnim.SetTrigger("castLightning");

                    GameObject spellShoot = (GameObject)Instantiate(Resources.Load("sound_source"));
                    spellShoot.GetComponent<play_sound_effect>().PlaySound(lightningShoot, 1.0f, 2.0f);

                    // The list is handed over first and then cleared, so the next trace starts
                    // empty.
                    clController.ConductChainLightning(lightningPositions);

                    lightningPositions.Clear();

                    holding = false;
                    lightningActive = false;
                    lightningDistanceMoved = 0;
                    lightningDistanceExceeded = false;

                    lightningCastSound.GetComponent<play_sound_effect>().StopSound();
                    
                    //Prevent accidental one-touch lightning
                    lastlightningExecutionTime = Time.time;
                    
                    // Skips the button and fireball checks for this frame, so a lift that releases
                    // lightning is not also read as a tap.
                    lightningReleased = true;
                }
			}

            if (!lightningReleased) {
                interactionPos = Vector3.zero;
                // Refreshed on every frame the touch lasts, so the fireball target follows the
                // finger up to the moment it lifts.
                interactionPos = Camera.main.ScreenToWorldPoint(touch.position);
                interactionPos.z = -1;

                Bounds pauseButtonBounds = pauseButton.collider2D.bounds;
                //Enable pause menu on button click if not already paused.
                if (pauseButtonBounds.Contains(interactionPos) && touch.phase == TouchPhase.Ended && !pauseButtonDisabled) {
                    GameObject buttonClickSound = (GameObject)Instantiate(Resources.Load("sound_source"));
                    buttonClickSound.GetComponent<play_sound_effect>().PlaySound(buttonSound, 1.0f, 2.0f);

                    isPaused = true;

                    pauseButtonDisabled = true;
                    // A time scale of 0 also freezes Time.time, so the cooldowns and the pending
                    // fireball delay stop while paused.
                    Time.timeScale = 0;
                    pauseScreen = (GameObject) Instantiate(Resources.Load("pause_screen"));

                    // Passes this flag, which Start sets to true, on to the pause screen.
                    pauseScreen.GetComponent<pause>().unpauseTimeScaleOne = unpauseTimeScaleOne;
                }
                else {
                    Bounds blastButtonBounds = blastButton.collider2D.bounds;
                    // The blast button is tested before the fireball tap, so a tap on the button
                    // does not also throw a fireball.
                    if (blastButtonBounds.Contains(interactionPos) && touch.phase == TouchPhase.Ended && Time.time - lastBlastCast >= blastCooldown && fireStormEnabled) {
                        GameObject buttonClickSound = (GameObject)Instantiate(Resources.Load("sound_source"));
                        buttonClickSound.GetComponent<play_sound_effect>().PlaySound(buttonSound, 1.0f, 2.0f);

                        Blast();
                        lastBlastCast = Time.time;
                    }
                    //Once user lifts finger, create fireball object.
                    else if (touch.phase == TouchPhase.Ended && !holding && (Time.time - timeOfBeginTouch <= 0.5f) && (Time.time - lastFireballCast >= fireballCooldown) && !playedCastAnim && fireballEnabled) {
    			        createFireball = true;
                    }
                }
            }
		}
        else if (isPaused && Input.touchCount > 0) {
            interactionPos = Vector3.zero;
            interactionPos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
            interactionPos.z = -1;

            Bounds pauseButtonBounds = pauseButton.collider2D.bounds;
            if (pauseButtonBounds.Contains(interactionPos)) {
                if (Input.GetTouch(0).phase == TouchPhase.Ended && !pauseButtonDisabled) {
                    GameObject buttonClickSound = (GameObject)Instantiate(Resources.Load("sound_source"));

                    buttonClickSound.GetComponent<play_sound_effect>().PlaySound(buttonSound, 1.0f, 2.0f);

                    isPaused = false;
                    Time.timeScale = 1;

                    Destroy(pauseScreen);
                }
            }
        }

        //Check if blast cooldown has expired to change button color
        if (Time.time - lastBlastCast >= blastCooldown && fireStormEnabled && !isPaused) {
            blastButton.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f);
            blastCooldownActive = false;
        }
        else if (Time.time - lastBlastCast < blastCooldown && fireStormEnabled && !isPaused) {
            blastButton.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f);
            blastCooldownActive = true;
        }

		//If casting animation hasn't been played, do standard attack.
		if (!playedCastAnim && createFireball) {
			// Step one of two: turn and play the animation now. The fireball spawns after
			// timeBetweenAnimAndCast seconds, aimed at fireballTarget, so later touches leave it alone.
			fireballTarget = interactionPos;
			Vector3 direction = interactionPos - dayne.transform.position;
			direction.Normalize();
			float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

			dayne.transform.rotation = Quaternion.Euler(0, 0, angle - 90);
			dayneAnim.SetTrigger("castFireball");
			playedCastAnim = true;
			createFireball = false;

            // The integer Range excludes its upper bound, so the index runs from 0 to Count - 1.
            int randomNumber = UnityEngine.Random.Range(0, fireballThrowSounds.Count);
			GameObject fireballThrowSound = (GameObject)(Instantiate(Resources.Load("sound_source")));
			fireballThrowSound.GetComponent<play_sound_effect>().PlaySound(fireballThrowSounds[randomNumber], 2.0f, 2.0f);
		}

		//If casting animation has been played, increment time elapsed by the time it takes to cast fireball since animation.
		if (playedCastAnim) {
			timeElapsedSinceAnim += Time.deltaTime;

			//After fireball cast time expires, spawn a fireball.
			if (timeElapsedSinceAnim >= timeBetweenAnimAndCast) {
				// The cooldown counts from the spawn, not from the tap, so the real gap between
				// taps is the cooldown plus timeBetweenAnimAndCast.
				lastFireballCast = Time.time;
				GameObject fireballObj = (GameObject)Instantiate(Resources.Load("fireball"));
                fireballObj.transform.position = dayne.GetComponent<player_data>().GetFireballStartPos(fireballTarget);
				fireballObj.GetComponent<fireball> ().SetImpactPosition(fireballTarget);
				playedCastAnim = false;
				timeElapsedSinceAnim = 0;

				// Cleared so a stale point is not reused as an aim point.
				interactionPos = Vector3.zero;
			}
		}
	}

    /// <summary>
    /// Casting to int truncates, so 9.7 seconds left shows "9" and 0.4 seconds shows "0". A
    /// one-digit label is shifted 15 pixels right, so single and double digits line up.
    /// </summary>
    void OnGUI() {
        //Draw blast cooldown timer.
        if (blastCooldownActive) {
            GUIStyle timerStyle = new GUIStyle();
            timerStyle.fontSize = cooldownFontSize;
            timerStyle.normal.textColor = Color.white;

            string cooldownRemaining = ((int) (blastCooldown - (Time.time - lastBlastCast))).ToString();
            float positionOffset = 0.0f;

            if (cooldownRemaining.Length == 1) {
                positionOffset = 15.0f;
            }

            GUI.Label(new Rect(Screen.width - (blastTimerOffsetX - positionOffset), Screen.height - blastTimerOffsetY, 100, 40), cooldownRemaining, timerStyle);
        }
    }

    /// <summary>
    /// Stores the previous point before appending the current touch, so GetDistanceFromLastPosition
    /// measures only this frame's step. Each point is placed at z 5.
    /// </summary>
    void RecordLightningPosition() {
        if (lightningPositions.Count > 0) {
            lastLightningPosition = lightningPositions[lightningPositions.Count - 1];
        }
        else {
            lastLightningPosition = new Vector3(Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position).x, Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position).y, 5.0f);
        }

        Vector3 currentPosition = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
        currentPosition.z = 5.0f;

        lightningPositions.Add(currentPosition);
    }

    /// <summary>
    /// Raycasts along every consecutive segment of the whole trace on each call and returns at the
    /// first segment whose first hit is tagged spellCollider. Z is dropped in the Vector2
    /// conversion. A list with zero or one point returns false.
    /// </summary>
    bool CheckForObstacleCollision() {
        for (int i = 0; i < lightningPositions.Count; i++) {
            if (i == (lightningPositions.Count - 1)) {
                return false;
            }

            Vector2 rayDirection = lightningPositions[i + 1] - lightningPositions[i];
            rayDirection.Normalize();

            float distance = Vector2.Distance(lightningPositions[i], lightningPositions[i + 1]);

            Vector2 raySource = lightningPositions[i];

            // Raycast reports only the nearest collider, so an untagged collider in front hides a
            // spellCollider behind it on the same segment.
            RaycastHit2D rh = Physics2D.Raycast(raySource, rayDirection, distance);

            if (rh.collider != null) {
                if (rh.collider.gameObject.tag == "spellCollider") {
                    return true;
                }
            }
        }

        return false;
    }

    float GetDistanceFromLastPosition() {
        // Needs at least one recorded point; Update calls it only after RecordLightningPosition
        // has added one.
        return Vector2.Distance(lightningPositions[lightningPositions.Count - 1], lastLightningPosition);
    }

    /// <summary>
    /// Each spawned fireball gets fixed damage, radius, explosion scale and tint, set after
    /// SetImpactPosition.
    /// </summary>
    void Blast() {
        foreach (Vector3 p in firstLayerPos) {
            GameObject fireballObj = (GameObject) Instantiate(Resources.Load("fireball"));
            fireballObj.transform.position = dayne.GetComponent<player_data>().GetFireballStartPos(p);
            fireballObj.GetComponent<fireball>().SetImpactPosition(p);
            fireballObj.GetComponent<fireball>().damage = 20;
            fireballObj.GetComponent<fireball>().blastRadius = 0.8f;
            fireballObj.GetComponent<fireball>().explosionScale = 1.7f;
            fireballObj.GetComponent<SpriteRenderer>().color = new Color(104/255.0f, 0/255.0f, 173/255.0f);
        }

        dayneAnim.SetTrigger("castStorm");
    }

    private GameObject dayne;
    private GameObject overlay;
    private Animator dayneAnim;
    private GameObject pauseButton;
    private GameObject blastButton;
    private Animator lightningBarAnim;
    private GameObject lightningBarBar;

    private float timeElapsedSinceAnim;
    private float lastFireballCast;
    private float lastBlastCast;
    private float lastLightningCast;
    private Vector3 interactionPos;
    private Vector3 fireballTarget;

    private bool playedCastAnim;
    private bool createFireball;
    private bool lightningActive;
    /// <summary>
    /// Public so other components can read the pause state; Update sets it on the pause tap and
    /// clears it on the unpause tap.
    /// </summary>
    public bool isPaused;

    private float lightningDistanceMoved;
    private bool lightningDistanceExceeded;

    public GameObject pauseScreen;

    private float timeOfBeginTouch;
    private Vector2 touchStartPos;
    private chain_lightning clController;

    private List<Vector3> lightningPositions;
    private Vector3 lastLightningPosition;
    private float lastlightningExecutionTime;

    /// <summary>
    /// A trace starts only when the meter is strictly above this; the bar shows full at this value
    /// or more.
    /// </summary>
    public float lightningMininmumPowerRequired;

    public AudioClip buttonSound;
    public AudioClip lightningShoot;
    public AudioClip lightningCast;
    private GameObject lightningCastSound;

    public bool unpauseTimeScaleOne;

    public int cooldownFontSize;


    /// <summary>
    /// One clip is picked at random per fireball throw, so the list must not be empty once
    /// fireballs are enabled.
    /// </summary>
    public List<AudioClip> fireballThrowSounds;
}
