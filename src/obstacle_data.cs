/*
 * Tracks an obstacle's health and death. DoDamageToObstacle lowers health and marks destructible
 * obstacles destroyed at zero. For buildings it also swaps damage sprites at each third of the
 * starting health. Update then either sinks, fades and removes a destroyed obstacle, or deletes
 * its first child once. For non-buildings, Update also drives the Die and Dead animator states
 * and, while updateSprite is set, switches the activated state on whenever any enemy is within
 * speedBuffRadius.
 */
using UnityEngine;

public class obstacle_data : MonoBehaviour {

  public float healthPoints;
  float maxHealthPoints;
  public float timeBeforeFade;
  public float fadeOutDuration;
  public bool isDestructible;
  public bool RemoveAfterDeath;
  public bool hasBuffPowers;
  public float speedMultiplierBuffPerSecond;
  public float speedBuffRadius;
  public Sprite activatedSprite;
  public Sprite SpritePostDeath;
  public bool isBuilding;
  public AudioClip buildingDamageSound;
  public Sprite buildingDamageState0;
  public Sprite buildingDamageState1;
  public Sprite buildingDamageState2;
  public Sprite buildingDamageState3;
  bool isDying;
  public bool updateSprite;
  bool hasDeletedSpellCollider;
  GameObject[] enemies;
  SpriteRenderer spriteRenderer;
  Animator animator;
  bool hasBurned;
  bool isDestroyed;
  float fadeOutElapsedTime;
  void Start() {
    animator = GetComponent<Animator>();
    spriteRenderer = GetComponent<SpriteRenderer>();
    isDestroyed = false;
    hasBurned = false;
    fadeOutElapsedTime = 0;
    isDying = false;
    hasDeletedSpellCollider = false;
    // Captured once at Start; every building damage threshold is measured relative to it.
    maxHealthPoints = healthPoints;
  }
  void Update() {
    if (isDestroyed && RemoveAfterDeath) {
      // Moves the object to z = 6 and removes its collider. It then counts timeBeforeFade down in
      // place and lerps alpha from 1 to 0 over fadeOutDuration before destroying the object.
      transform.position = new Vector3(transform.position.x, transform.position.y, 6);
      Destroy(collider2D);
      timeBeforeFade -= Time.deltaTime;
      if (timeBeforeFade <= 0) {
        spriteRenderer.color = new Color(1, 1, 1, Mathf.Lerp(1, 0, fadeOutElapsedTime / fadeOutDuration));
        fadeOutElapsedTime += Time.deltaTime;
        if (fadeOutElapsedTime >= fadeOutDuration) {
          Destroy(gameObject);
        }
      }
    }
    else if (isDestroyed && !hasDeletedSpellCollider) {
      // Removes the first child once, for destroyed obstacles that stay in the scene.
      Destroy(transform.GetChild(0).gameObject);
      hasDeletedSpellCollider = true;
    }
    if (!isBuilding) {
      AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
      // Once the burn has been triggered and the Death state is reached, the animator's return to
      // Idle sets Dead.
      if (hasBurned && stateInfo.IsName("Death")) {
        isDying = true;
      }
      if (isDying && stateInfo.IsName("Idle")) {
        animator.SetBool("Dead", true);
      }
      ObstacleDeathAnimator();
      if (updateSprite) {
        UpdateSprite();
      }
    }
  }
  public void DoDamageToObstacle(float damage) {
    healthPoints -= damage;
    // Non-destructible obstacles can drop below zero and are never marked destroyed.
    if (healthPoints <= 0 && isDestructible) {
      isDestroyed = true;
      healthPoints = 0;
    }
    if (isBuilding) {
      Sprite currentSprite = GetComponent<SpriteRenderer>().sprite;
      // Example with a maximum of 90: state 3 at 0, state 2 for health in (0, 30], and state 1 for
      // (30, 60]. The Equals checks stop a repeated swap and sound within the same band.
      if (healthPoints == 0 && !currentSprite.Equals(buildingDamageState3)) {
        GetComponent<SpriteRenderer>().sprite = buildingDamageState3;
        GameObject go = (GameObject)Instantiate(Resources.Load("sound_source"));
        go.GetComponent<play_sound_effect>().PlaySound(buildingDamageSound, 1, 2);
      }
      else if (healthPoints > 0 && healthPoints <= (maxHealthPoints - (2 * (maxHealthPoints / 3))) && !currentSprite.Equals(buildingDamageState2)) {
        GetComponent<SpriteRenderer>().sprite = buildingDamageState2;
        GameObject go = (GameObject)Instantiate(Resources.Load("sound_source"));
        go.GetComponent<play_sound_effect>().PlaySound(buildingDamageSound, 1, 2);
      }
      else if (healthPoints <= (maxHealthPoints - (maxHealthPoints / 3)) && !currentSprite.Equals(buildingDamageState1) && healthPoints > (maxHealthPoints - (2 * (maxHealthPoints / 3)))) {
        GetComponent<SpriteRenderer>().sprite = buildingDamageState1;
        GameObject go = (GameObject)Instantiate(Resources.Load("sound_source"));
        go.GetComponent<play_sound_effect>().PlaySound(buildingDamageSound, 1, 2);
      }
    }
  }
  public void UpdateSprite() {
    bool isWithinRange = false;
    // Any object tagged enemy inside the radius activates the obstacle; the search stops at the
    // first match.
    GameObject[] enemyArray = GameObject.FindGameObjectsWithTag("enemy");
    foreach (GameObject go in enemyArray) {
      float distance = Vector2.Distance(transform.position, go.transform.position);
      if (distance < speedBuffRadius) {
        isWithinRange = true;
        break;
      }
    }
    if (isWithinRange) {
      animator.SetBool("isActivated", true);
    }
    else {
      animator.SetBool("isActivated", false);
    }
    if (hasBurned) {
      spriteRenderer.sprite = SpritePostDeath;
    }
  }
  void ObstacleDeathAnimator() {
    // Fires the Die trigger only once and turns off updateSprite, so the enemy range check stops
    // running.
    if (isDestroyed && !hasBurned) {
      animator.SetTrigger("Die");
      hasBurned = true;
      updateSprite = false;
    }
  }
}
