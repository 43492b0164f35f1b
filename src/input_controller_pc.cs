/*
 * Reads mouse and keyboard input each frame to drive three player spells: a fireball thrown at a
 * clicked point, a firestorm blast that launches fireballs at fixed points, and a chain lightning
 * path drawn with the mouse while Space is held. Update is the single driver. Each frame it
 * refreshes sprite tints and the lightning power bar, handles pause and blast input, refills or
 * drains the lightning power pool, and fires any pending fireball once its delay has passed. While
 * Space is held, mouse samples collect in lightningPositions; the list goes to the chain_lightning
 * controller on release and is then cleared. A pause screen spawned here later clears isPaused and
 * pauseButtonDisabled on this component.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
public class input_controller_pc : MonoBehaviour {
  /// <summary>
  /// World points for the firestorm; Blast spawns one fireball aimed at each entry.
  /// </summary>
  public List<Vector3> fireStormPositions;
  public float fireballCooldown;
  /// <summary>
  /// Lightning power pool, measured in world units of path length. It starts at
  /// lightningMaxDistance and is charged lightningInitializationCost when a cast starts. While
  /// drawing, it loses the distance the mouse moves.
  /// </summary>
  private float lightningDistance;
  private bool blastCooldownActive;
  public float blastCooldown;
  public float blastTimerOffsetX;
  public float blastTimerOffsetY;
  public float timeBetweenAnimAndCast;
  public float lightningMaxDistance;
  public float lightningActivationDistance;
  /// <summary>
  /// Added once per Update with no Time.deltaTime scaling, so the refill speed follows the frame
  /// rate.
  /// </summary>
  public float lightningRegenerationPerFrame;

  public float lightningMinimumPowerRequired;
  public bool fireballEnabled;
  public bool lightningEnabled;
  public bool fireStormEnabled;
  public bool pauseButtonDisabled;
  /// <summary>
  /// Seconds since the fireball animation was triggered. It is summed from Time.deltaTime, so it
  /// stops advancing when timeScale is 0.
  /// </summary>
  float timeElapsedSinceAnim;
  float lastFireballCast;
  float lastBlastCast;
  float lastLightningCast;
  Vector3 interactionPos;
  Vector3 fireballTarget;
  Vector3 lastLightningPosition;
  bool playedCastAnim;

  /// <summary>
  /// Set by a click and used later in the same Update. playedCastAnim then stays true from the
  /// animation trigger until the fireball spawns.
  /// </summary>
  bool createFireball;

  bool lightningActive;
  public bool isPaused;
  float lightningDistanceMoved;

  /// <summary>
  /// Forces the lightning release branch to run even while Space is still held.
  /// </summary>
  bool lightningDistanceExceeded;
  public bool unpauseTimeScaleOne;

  float timeOfBeginTouch;

  Vector2 touchStartPos;
  List<Vector3> lightningPositions;
  public float lightningInitializationCost;
  public GameObject pauseScreen;

  chain_lightning lightningController;
  GameObject dayne;
  GameObject overlay;
  Animator dayneAnim;
  public AudioClip buttonSound;
  public AudioClip lightningShoot;
  public AudioClip lightningCast;
  GameObject lightningCastSound;
  public List<AudioClip> fireballThrowSounds;
  GameObject pauseButton;
  GameObject blastButton;
  Animator lightningBarAnim;
  GameObject lightningBarBar;
  public int cooldownFontSize;

  // Use this for initialization
  void Start() {
    unpauseTimeScaleOne = true;

    dayne = GameObject.FindGameObjectWithTag("Player");
    dayneAnim = dayne.GetComponent<Animator>();
    lightningController = GameObject.Find("chain_lightning_controller").GetComponent<chain_lightning>();
    timeElapsedSinceAnim = 0;
    lastFireballCast = 0;
    // Starts negative so that Time.time - lastBlastCast equals blastCooldown at time 0, which
    // makes the blast available at once. Example: with a cooldown of 10, 0 - (-10) = 10, and 10 >=
    // 10 passes.
    lastBlastCast = -blastCooldown;
    lightningDistanceMoved = 0;
    interactionPos = Vector3.zero;
    playedCastAnim = false;
    pauseButton = GameObject.Find("pause_button");
    blastButton = GameObject.Find("blast_button");
    createFireball = false;
    lightningActive = false;
    lightningDistanceExceeded = false;
    isPaused = false;
    lightningPositions = new List<Vector3>();
    lightningDistance = lightningMaxDistance;

    lightningBarAnim = GameObject.Find("bar_anim").GetComponent<Animator>();
    lightningBarBar = GameObject.Find("lightning_bar_bar");
    blastCooldownActive = false;
  }

  // Update is called once per frame
  void Update() {
    // Shows or hides the lightning bar by setting alpha to 1 or 0. The Find calls run again every
    // frame.
    if (!lightningEnabled) {
      SpriteRenderer sr = GameObject.Find("lightning_bar_base").GetComponent<SpriteRenderer>();
      SpriteRenderer sr2 = GameObject.Find("lightning_bar_bar").GetComponent<SpriteRenderer>();
      SpriteRenderer sr3 = GameObject.Find("bar_anim").GetComponent<SpriteRenderer>();
      sr.color = new Color(0, 0, 0, 0);
      sr2.color = new Color(0, 0, 0, 0);
      sr3.color = new Color(0, 0, 0, 0);
    }
    else {
      SpriteRenderer sr = GameObject.Find("lightning_bar_base").GetComponent<SpriteRenderer>();
      SpriteRenderer sr2 = GameObject.Find("lightning_bar_bar").GetComponent<SpriteRenderer>();
      SpriteRenderer sr3 = GameObject.Find("bar_anim").GetComponent<SpriteRenderer>();
      sr.color = new Color(1, 1, 1, 1);
      sr2.color = new Color(1, 1, 1, 1);
      sr3.color = new Color(1, 1, 1, 1);
    }
    if (!fireStormEnabled) {
      SpriteRenderer sr = blastButton.GetComponent<SpriteRenderer>();
      sr.color = new Color(0, 0, 0, 0);
    }
    else {
      SpriteRenderer sr = blastButton.GetComponent<SpriteRenderer>();
      sr.color = new Color(1, 1, 1, 1);
    }
    // The bar's x scale is the filled fraction of the pool. Example: 30 of 60 gives a scale of
    // 0.5.
    lightningBarBar.transform.localScale = new Vector3(lightningDistance / lightningMaxDistance,
                                                       lightningBarBar.transform.localScale.y,
                                                       lightningBarBar.transform.localScale.z);
    // The bar reads full at exactly the minimum, but starting a cast with Space needs strictly
    // more than the minimum.
    if (lightningDistance >= lightningMinimumPowerRequired) {
      lightningBarAnim.SetBool("isFull", true);
    }
    else {
      lightningBarAnim.SetBool("isFull", false);
    }
    if (!lightningActive) {
      lightningDistance += lightningRegenerationPerFrame;
      if (lightningDistance >= lightningMaxDistance) {
        lightningDistance = lightningMaxDistance;
      }
    }
    else if (lightningActive) {
      // While drawing, the drain is the distance the cursor moved in the previous frame's sample,
      // taken once, so frames with no sample (paused) drain nothing.
      lightningDistance -= lightningDistanceMoved;
      lightningDistanceMoved = 0;
    }
    if (isPaused) {
      pauseButton.GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0);
    }
    else {
      pauseButton.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
    }
    // Escape comes through this branch as well. While paused, nothing here runs, and the pause
    // screen handles input instead. The checks run in order (pause, then blast button, then
    // fireball), so a click on a button never also queues a fireball.
    if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Escape)) {
      if (!isPaused) {
        interactionPos = Vector3.zero;
        // z is fixed at -1 before the button tests, because Bounds.Contains checks all three axes.
        interactionPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        interactionPos.z = -1;
        // Escape pauses wherever the mouse is. pauseButtonDisabled stops a second pause screen
        // from spawning until the pause screen clears the flag.
        if ((pauseButton.collider2D.bounds.Contains(interactionPos) || Input.GetKeyDown(KeyCode.Escape)) && !pauseButtonDisabled) {
          GameObject go2 = Instantiate(Resources.Load("sound_source")) as GameObject;
          go2.GetComponent<play_sound_effect>().PlaySound(buttonSound, 1.0f, 2);
          isPaused = true;
          pauseButtonDisabled = true;
          // With timeScale at 0, the scaled Time.time stops, so the cooldown timers measured from
          // it freeze during the pause.
          Time.timeScale = 0;
          pauseScreen = (GameObject)Instantiate(Resources.Load("pause_screen"));
          Debug.Log ("Before set unpauseOne");
          // The pause screen reads this flag to decide whether to set timeScale back to 1 when
          // play continues.
          pauseScreen.GetComponent<pause>().unpauseTimeScaleOne = this.unpauseTimeScaleOne;
          Debug.Log("After set unpauseOne");
        }
        else if (blastButton.collider2D.bounds.Contains(interactionPos) &&
                 Time.time - lastBlastCast >= blastCooldown && fireStormEnabled) {
          Blast();
          lastBlastCast = Time.time;
        }
        else if (!lightningActive &&
            Time.time - lastFireballCast >= fireballCooldown &&
            !playedCastAnim && fireballEnabled) {
          createFireball = true;
        }
      }
    }
    // Shift is a keyboard shortcut for the blast. It uses the same cooldown and timestamp as a
    // click on the blast button.
    if (Input.GetKeyDown(KeyCode.LeftShift) ||
           Input.GetKeyDown(KeyCode.RightShift)) {
      if (Time.time - lastBlastCast >= blastCooldown && fireStormEnabled && !isPaused) {
        Blast();
        lastBlastCast = Time.time;
      }

    }
    if (Input.GetKey(KeyCode.Space) && lightningEnabled && !isPaused) {
      // This runs only on the frame Space goes down. Example: with 60 power and a cost of 10, time
      // slows to 0.15 and 50 power remains.
      if (Input.GetKeyDown(KeyCode.Space) && !lightningActive && lightningDistance > lightningMinimumPowerRequired) {
        overlay = (GameObject)Instantiate(Resources.Load("grey_overlay"));
        lightningActive = true;
        Time.timeScale = 0.15f;
        lightningDistance -= lightningInitializationCost;
        lightningCastSound = Instantiate(Resources.Load("sound_source")) as GameObject;
        lightningCastSound.GetComponent<play_sound_effect>().LoopSound(lightningCast, 1);
      }
      // Each held frame appends a mouse sample and raycasts the whole path again. It also stores
      // this frame's step length, which the next Update subtracts from the pool.
      if (lightningActive) {
        RecordChainLightningPosition();
        bool hitSpellCollider = CheckForObstacleCollision();
        lightningDistanceMoved = GetDistanceFromLastPosition();
        if (hitSpellCollider) {
          lightningDistanceExceeded = true;
        }
        // An empty pool or a path blocked by a spellCollider both force the release branch below
        // to run this same frame.
        if (lightningDistance <= 0) {
          lightningDistance = 0;
          lightningDistanceExceeded = true;
        }
      }
    }
    if (Input.GetKeyUp(KeyCode.Space) || lightningDistanceExceeded) {
      if (lightningActive && !isPaused) {
        Destroy(overlay);
        // Turns the player toward the first sample of the path. The atan2 angle is offset by -90
        // degrees, so a target straight up (90 degrees) gives a rotation of 0.
        Vector3 diff = lightningPositions.First() - dayne.transform.position;
        diff.Normalize();
        float rot_z = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
        dayne.transform.rotation = Quaternion.Euler(0f, 0f, rot_z - 90);
        Time.timeScale = 1f;
        dayneAnim.SetTrigger("castLightning");
        GameObject go = Instantiate(Resources.Load("sound_source")) as GameObject;
        go.GetComponent<play_sound_effect>().PlaySound(lightningShoot, 1.0f, 2);
        lightningController.ConductChainLightning(lightningPositions);
        // The path, the step length and the forced-release flag are reset, so the next Space press
        // starts a new path from its first sample.
        lightningPositions.Clear();
        lightningActive = false;
        lightningDistanceMoved = 0;
        lightningDistanceExceeded = false;
        lightningCastSound.GetComponent<play_sound_effect>().StopSound();
      }
    }
    // Tints the blast button grey while it cools down and white when it is ready. Neither branch
    // runs while paused or when the firestorm is disabled, so the tint is left unchanged in those
    // cases.
    if (Time.time - lastBlastCast >= blastCooldown && fireStormEnabled && !isPaused) {
      blastButton.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1);
      blastCooldownActive = false;
    }
    else if (Time.time - lastBlastCast < blastCooldown && fireStormEnabled && !isPaused) {
      blastButton.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f);
      blastCooldownActive = true;
    }
    // Needs at least one clip in fireballThrowSounds. Random.Range with int arguments excludes the
    // upper bound, so the index always falls within the list.
    if (!playedCastAnim && createFireball) {
      fireballTarget = interactionPos;
      Vector3 diff = interactionPos - dayne.transform.position;
      diff.Normalize();
      float rot_z = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
      dayne.transform.rotation = Quaternion.Euler(0f, 0f, rot_z - 90);
      dayneAnim.SetTrigger("castFireball");
      playedCastAnim = true;
      createFireball = false;
      int randomInt = UnityEngine.Random.Range(0, fireballThrowSounds.Count);
      GameObject go = Instantiate(Resources.Load("sound_source")) as GameObject;
      go.GetComponent<play_sound_effect>().PlaySound(fireballThrowSounds[randomInt], 2, 2);
    }
    // The fireball spawns only after timeBetweenAnimAndCast seconds, at the start position given
    // by player_data for the stored target. The fireball cooldown is measured from this spawn, not
    // from the click.
    if (playedCastAnim) {
      timeElapsedSinceAnim += Time.deltaTime;
      if (timeElapsedSinceAnim >= timeBetweenAnimAndCast) {

        lastFireballCast = Time.time;
        GameObject fireball = (GameObject)Instantiate(Resources.Load("fireball"));
        fireball.transform.position = dayne.GetComponent<player_data>().GetFireballStartPos(fireballTarget);
        fireball.GetComponent<fireball>().SetImpactPosition(fireballTarget);
        playedCastAnim = false;
        timeElapsedSinceAnim = 0;
        interactionPos = Vector3.zero;
      }
    }
  }
  /// <summary>
  /// Draws the seconds left on the blast cooldown, truncated by the int cast. Example: 10 - 3.4 =
  /// 6.6 is shown as "6". A one-digit label is shifted 15 pixels to the right.
  /// </summary>
  void OnGUI() {
    if (blastCooldownActive) {
      GUIStyle myStyle = new GUIStyle();
      myStyle.fontSize = cooldownFontSize;
      myStyle.normal.textColor = Color.white;
      string cooldown = ((int)(blastCooldown - (Time.time - lastBlastCast))).ToString();
      float offsetX = 0;
      if (cooldown.Length == 1) {
        offsetX = 15;
      }
      GUI.Label(new Rect(Screen.width - (blastTimerOffsetX - offsetX),
                         Screen.height - blastTimerOffsetY, 100, 40),
                cooldown, myStyle);

    }
  }
  /// <summary>
  /// On the first sample of a path, the previous position is the current mouse point itself, so the
  /// first step length is 0. All samples are placed at z = 5.
  /// </summary>
  void RecordChainLightningPosition() {
    if (lightningPositions.Count > 0) {
      lastLightningPosition = lightningPositions[lightningPositions.Count - 1];
    }
    else {
      lastLightningPosition = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x,
                                          Camera.main.ScreenToWorldPoint(Input.mousePosition).y, 5);
    }
    Vector3 currentTouchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
    currentTouchPosition.z = 5;
    lightningPositions.Add(currentTouchPosition);
  }
  /// <summary>
  /// Casts a 2D ray along each segment between consecutive samples, each ray as long as its
  /// segment. Only the first collider hit on each segment is checked for the spellCollider tag. An
  /// empty or single-point path returns false.
  /// </summary>
  bool CheckForObstacleCollision() {
    for (int i = 0; i < lightningPositions.Count; i++) {
      if (i == lightningPositions.Count - 1) {
        return false;
      }
      Vector2 castDirection = lightningPositions[i + 1] - lightningPositions[i];
      castDirection.Normalize();
      float distance = Vector2.Distance(lightningPositions[i], lightningPositions[i + 1]);

      Vector2 origin = lightningPositions[i];

      RaycastHit2D hit = Physics2D.Raycast(origin, castDirection, distance);
      if (hit.collider != null && hit.collider.gameObject.tag == "spellCollider") {
        return true;
      }
    }
    return false;
  }
  /// <summary>
  /// Expects at least one sample, which RecordChainLightningPosition adds just before this is
  /// called.
  /// </summary>
  float GetDistanceFromLastPosition() {
    return Vector2.Distance(lightningPositions[lightningPositions.Count - 1], lastLightningPosition);
  }
  /// <summary>
  /// Each firestorm fireball is given fixed stats (damage 20, blast radius 0.8, explosion scale
  /// 1.7) and a fixed tint before the castStorm animation is triggered.
  /// </summary>
  void Blast() {
    foreach (Vector3 firestormPos in fireStormPositions) {
      GameObject fireball = (GameObject)Instantiate(Resources.Load("fireball"));
      fireball.transform.position = dayne.GetComponent<player_data>().GetFireballStartPos(firestormPos);
      fireball.GetComponent<fireball>().SetImpactPosition(firestormPos);
      fireball.GetComponent<fireball>().damage = 20;
      fireball.GetComponent<fireball>().blastRadius = 0.8f;
      fireball.GetComponent<fireball>().explosionScale = 1.7f;

      fireball.GetComponent<SpriteRenderer>().color = new Color(0.4078f, 0f, 0.6784f);
    }
    dayneAnim.SetTrigger("castStorm");
  }
}
