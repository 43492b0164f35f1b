/*
 * Plays levels through Session, checking enemy spawns and paths, castle hits, defeat and victory
 * screens, damage to enemies, rocks and buildings, spire boosts and the frame counter. Level
 * enters from level select and wipes saved preferences unless keepPrefs is passed, so later levels
 * need UnlockAll first. Time moves in frames of 0.02 s, so the timing bounds leave about a frame
 * of slack. Health rereads the health of the object tagged Player on each use.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Session;

public class LevelTests {
  static float Health => GameObject.FindGameObjectWithTag("Player").GetComponent<player_data>().playerHealth;

  [Fact]
  public void SpawnersSendEnemiesFromTheEdgesOnScheduleThenReportDone() {
    var s = Level(-4);
    // The spawner has run 0.1 s by now.
    float start = Time.time - 0.1f;
    var seen = new List<(GameObject enemy, float time, Vector3 at)>();
    // 700 frames of 0.02 s make 14 s: enemies due near 2, 6 and 10 s all appear, leaving 4 s in
    // which a fourth would show.
    for (int frame = 0; frame < 700; frame++) {
      s.Do("wait 0.02");
      foreach (GameObject e in Enemies.Where(e => seen.All(x => x.enemy != e)))
        seen.Add((e, Time.time, e.transform.position));
    }
    Assert.Equal(3, seen.Count);
    // Each enemy is logged at the end of the frame it appears in, so up to a frame late.
    Assert.InRange(seen[0].time - start, 1.99f, 2.03f);
    Assert.True(seen[1].time - seen[0].time > 3.9f && seen[1].time - seen[0].time < 4.1f);
    Assert.True(seen[2].time - seen[1].time > 3.9f && seen[2].time - seen[1].time < 4.1f);
    foreach (var (_, _, at) in seen) {
      Assert.Equal(5, at.z);
      // Spawns lie on the side edges at x of -9 or 9, or on the top at y 5.75.
      Assert.True(at.x == -9 || at.x == 9 || at.y == 5.75f);
    }
    Assert.True(GameObject.FindGameObjectWithTag("spawner").GetComponent<spawner_script>().isDone);
  }

  [Fact]
  public void EnemiesGoRoundAnObstacleToTheCastle() {
    var s = Level(-4);
    s.Until(() => Enemies.Length > 0, 3);
    GameObject pig = Enemies[0];
    // Straight to the castle from here runs through the rock at (4, 1).
    pig.transform.position = new Vector3(4.2f, 2, 5);
    // The castle at (0, -4.2) minus the new spot (4.2, 2) gives this heading, normalised to
    // compare with the velocity.
    Vector2 straight = new Vector2(-4.2f, -6.2f);
    straight.Normalize();
    float turned = 0;
    bool inRock = false;
    Assert.True(s.Until(() => {
      Vector2 v = pig.rigidbody2D.velocity;
      v.Normalize();
      Vector3 p = pig.transform.position;
      // Only above y 1.5, before the rock's height, does the chord between the two unit headings
      // count as turning.
      if (p.y > 1.5f) turned = System.Math.Max(turned, Vector2.Distance(v, straight));
      inRock |= System.Math.Abs(p.x - 4) < 0.5f && System.Math.Abs(p.y - 1) < 0.5f;
      return pig.GetComponent<enemy_movement>().isCollidingWithCastle;
    }, 40));
    // A chord of 0.35 is a turn of 20 degrees.
    Assert.True(turned > 0.35f);
    Assert.False(inRock);
  }

  [Fact]
  public void AnEnemyAtTheCastleStopsAndHitsItOnceASecond() {
    var s = Level(-4);
    Assert.True(s.Until(() => Enemies.Any(e => e.GetComponent<enemy_movement>().isCollidingWithCastle), 40));
    GameObject pig = Enemies.First(e => e.GetComponent<enemy_movement>().isCollidingWithCastle);
    Vector3 at = pig.transform.position;
    float before = Health;
    // A 1.02 s wait spans one hit: health falls by 5 and the pig stays put.
    s.Do("wait 1.02");
    Assert.Equal(at, pig.transform.position);
    Assert.Equal(before - 5, Health);
    // The bar's x scale is health over 100 with two decimals at most, so 95 health shows 0.95.
    Assert.Contains($"health_bar_bar (-7, 4.6, 0) sprite health_bar scale ({Health / 100:0.##}, 1, 1)", s.Do("show"));

    // An empty Do drops what was printed so far, so the next call holds only new output.
    s.Do();
    Assert.True(s.Until(() => Health < 75, 40));
    Assert.Contains("sound: cry", s.Do());
    Assert.Contains("castle (0, -4.2, 0) sprite castle_75", s.Do("show"));
  }

  [Fact]
  public void DefeatStopsTheGameAndOffersRestartAndExit() {
    var s = Level(-4);
    Assert.True(s.Until(() => Health == 0, 120));
    var pc = GameObject.Find("spell_controller").GetComponent<input_controller_pc>();
    Assert.False(pc.fireballEnabled || pc.lightningEnabled || pc.fireStormEnabled);
    s.Do("wait 2.1");
    string screen = s.Do("show");
    // By 2.1 s after defeat, time is frozen and the defeat screen is up.
    Assert.Contains("scene 5, time scale 0", screen);
    Assert.Contains("castle (0, -4.2, 0) sprite castle_0", screen);
    Assert.Contains("wizard (0, -3.8, 0) sprite wizard colour (1, 1, 1, 0) scale (0, 0, 1)", screen);
    Assert.Contains("defeat_screen(Clone)", screen);
    s.Do("wait 1");
    // The button at (0, 0.5) restarts into scene 5, this level; (0, -0.5) exits to level select.
    Assert.Equal("sound: button\nscene 5\n", s.Do($"click {Px(0, 0.5f)}"));

    s = Level(-4);
    s.Until(() => Health == 0, 120);
    s.Do("wait 3.2");
    Assert.Equal("sound: button\nscene 2\n", s.Do($"click {Px(0, -0.5f)}"));
  }

  // Kills each enemy as it comes, the way a fireball hits it, until the victory screen shows.
  static void Win(Session s) {
    Assert.True(s.Until(() => {
      // Each frame every live enemy takes 100 damage until victory shows or 120 s pass.
      foreach (GameObject e in Enemies) e.GetComponent<enemy_data>().DoDamageToEnemy(100);
      return GameObject.Find("victory_screen(Clone)") != null;
    }, 120));
  }

  [Fact]
  public void VictoryUnlocksTheNextLevelAndOffersContinueRestartAndExit() {
    var s = Level(-4);
    Win(s);
    Assert.True(GameObject.FindGameObjectsWithTag("spawner").All(x => x.GetComponent<spawner_script>().isDone));
    s.Do("wait 1.1");
    // Continue at (0, 0.5) opens scene 6, the second level.
    Assert.Equal("sound: button\nscene 6\n", s.Do($"click {Px(0, 0.5f)}"));

    // Preferences are kept so the unlock saved by the win lets this button load.
    s = Level(0, keepPrefs: true);
    Assert.Contains("scene 6", s.Do("show"));
    Win(s);
    s.Do("wait 1.1");
    // Here (0, -0.5) restarts into scene 6 and (0, -1.5) exits.
    Assert.Equal("sound: button\nscene 6\n", s.Do($"click {Px(0, -0.5f)}"));
    Win(s);
    s.Do("wait 1.1");
    Assert.Equal("sound: button\nscene 2\n", s.Do($"click {Px(0, -1.5f)}", "wait 0.1"));
    Assert.DoesNotContain(s.Do("show").Split('\n'), l => l.StartsWith("lock_icon"));
  }

  [Fact]
  public void VictoryWaitsForTheLastEnemyAndTheDelay() {
    var s = Level(-4);
    GameObject last = null;
    s.Until(() => {
      foreach (GameObject e in Enemies.Where(e => e != last)) {
        // Once the spawner is done, the next enemy met is spared as the last one; earlier ones
        // die.
        if (GameObject.FindGameObjectWithTag("spawner").GetComponent<spawner_script>().isDone) last = e;
        else e.GetComponent<enemy_data>().DoDamageToEnemy(100);
      }
      return last != null;
    }, 30);
    Assert.False(s.Until(() => GameObject.Find("victory_screen(Clone)") != null, 5));
    last.GetComponent<enemy_data>().DoDamageToEnemy(100);
    // Victory comes between 2.9 and about 3.1 s after the last kill.
    Assert.False(s.Until(() => GameObject.Find("victory_screen(Clone)") != null, 2.9f));
    Assert.True(s.Until(() => GameObject.Find("victory_screen(Clone)") != null, 0.2f));
  }

  [Fact]
  public void EnemiesAreHurtByAHitBelowTheirHealthAndDieAtZero() {
    var s = Level(-4);
    s.Until(() => Enemies.Length > 0, 3);
    s.Do("wait 0.5");
    enemy_data pig = Enemies[0].GetComponent<enemy_data>();
    // 4 damage only hurts, for under 0.4 s; 6 more makes 10, enough to start its death.
    pig.DoDamageToEnemy(4);
    Assert.True(pig.isHurt);
    s.Do("wait 0.4");
    Assert.False(pig.isHurt);
    s.Do();
    pig.DoDamageToEnemy(6);
    Assert.True(pig.isDying);
    Assert.Matches(@"^sound: monster[1-4]\n$", s.Do());
    Vector3 at = pig.transform.position;
    // The dying pig stays put for 0.9 s and is gone by 1.02 s.
    s.Do("wait 0.9");
    Assert.Equal(at, pig.transform.position);
    Assert.NotNull((Object)pig);
    s.Do("wait 0.12");
    Assert.True(pig == null);
  }

  [Fact]
  public void DestructibleRocksBurnSinkFadeAndGo() {
    var s = Level(-4);
    s.Do("wait 0.5");
    // Two fireballs, 0.5 s apart, at the rock at (-4, 1.5).
    GameObject rock = GameObject.FindGameObjectsWithTag("obstacle").First(o => o.transform.position.x == -4);
    // The first fireball explodes but leaves the rock at z 0; the second sinks it to z 6 and drops
    // its collider.
    Assert.Contains("sound: explosion", s.Do($"click {Px(-4, 1.5f)}", "wait 1.5"));
    Assert.Equal(0, rock.transform.position.z);
    s.Do($"click {Px(-4, 1.5f)}");
    Assert.True(s.Until(() => rock.transform.position.z == 6, 2));
    Assert.Null(rock.collider2D);
    Assert.Contains("rock (-4, 1.5, 6) sprite rock colour (1, 1, 1, 0.", s.Do("wait 1.5", "show"));
    s.Do("wait 1");
    Assert.True(rock == null);
  }

  [Fact]
  public void BuildingsShowTheirDamageAndSpiresSpeedUpEnemiesInReach() {
    UnlockAll();
    var s = Level(4, keepPrefs: true);
    obstacle_data building = GameObject.Find("building").GetComponent<obstacle_data>();
    building.DoDamageToObstacle(29);
    // 29 damage keeps the undamaged sprite; the newline rules out a numbered suffix.
    Assert.Contains("building (-2, 0.5, 0) sprite building\n", s.Do("show"));
    // The fireball pushes damage past the first stage, with one damage sound.
    Assert.Single(s.Do($"click {Px(-2, 0.5f)}", "wait 1.5").Split('\n'), l => l == "sound: building_damage");
    Assert.Contains("building (-2, 0.5, 0) sprite building_1", s.Do("show"));
    building.DoDamageToObstacle(30);
    Assert.Contains("building (-2, 0.5, 0) sprite building_2", s.Do("wait 0.02", "show"));
    building.DoDamageToObstacle(30);
    Assert.Contains("building (-2, 0.5, 0) sprite building_3", s.Do("wait 0.02", "show"));
    building.DoDamageToObstacle(10);
    // Ten more at the last stage changes nothing, shows no damage effect and leaves no children.
    string screen = s.Do("wait 0.02", "show");
    Assert.Contains("building (-2, 0.5, 0) sprite building_3", screen);
    Assert.DoesNotContain("building_damage", screen);
    Assert.Equal(0, GameObject.Find("building").transform.childCount);

    s.Until(() => Enemies.Length > 0, 3);
    GameObject pig = Enemies[0];
    enemy_movement movement = pig.GetComponent<enemy_movement>();
    // At (2.5, 3.5), in the spire's reach, the pig is boosted past 1.2 times; at (-7, 4) the boost
    // ends.
    pig.transform.position = new Vector3(2.5f, 3.5f, 5);
    s.Do("wait 0.5");
    Assert.Contains("[isActivated]", s.Line("spire"));
    Assert.True(movement.hasSpeedBoost && movement.speedMultiplier > 1.2f);
    pig.transform.position = new Vector3(-7, 4, 5);
    s.Do("wait 0.1");
    Assert.Equal(1, movement.speedMultiplier);
    Assert.DoesNotContain("isActivated", s.Line("spire"));
  }

  [Fact]
  public void FrameCounterShowsFifty() {
    Assert.Contains("label \"50\" at (1200, 10)", Level(-4).Do("show"));
  }
}
