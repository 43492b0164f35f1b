/*
 * Plays levels through Session to check fireballs by click or tap, the fire storm by its button,
 * LeftShift or a tap, chain lightning drawn with Space held or a swipe, and the pause screen.
 * Still pins the first enemy at a point with zero speed so a spell's target stays put. Lines and
 * Bolt pick object lines out of show output by name prefix. Later levels need UnlockAll with kept
 * preferences.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Session;

public class SpellTests {
  static bool Attacking(GameObject e) => e.GetComponent<enemy_movement>().isCollidingWithCastle;

  // A live enemy held still at a point.
  static GameObject Still(Session s, float x, float y) {
    // Waits up to 5 s for a spawn; z 5 matches the spawn depth.
    s.Until(() => Enemies.Length > 0, 5);
    GameObject e = Enemies[0];
    e.GetComponent<enemy_movement>().speed = 0;
    e.transform.position = new Vector3(x, y, 5);
    return e;
  }

  static string[] Lines(string text, string start) => text.Split('\n').Where(l => l.StartsWith(start)).ToArray();
  static string[] Bolt(string screen) => Lines(screen, "lightning_pivot").Concat(Lines(screen, "lightning_filler")).ToArray();

  [Fact]
  public void FireballsFlyFromTheWandAndHitEnemiesInTheBlastOnce() {
    var s = Level(-4);
    foreach (string input in new[] { "click", "tap" }) {
      // An attacking enemy not already dying, so the tap round skips the one the click round
      // killed.
      Assert.True(s.Until(() => Enemies.Any(e => Attacking(e) && !e.GetComponent<enemy_data>().isDying), 40));
      GameObject pig = Enemies.First(e => Attacking(e) && !e.GetComponent<enemy_data>().isDying);
      Vector3 at = pig.transform.position;
      s.Do("wait 0.6");
      // The throw sound plays at once; the fireball follows 0.17 to 0.21 s later.
      Assert.Matches(@"^sound: throw[12]\n$", s.Do($"{input} {Px(at.x, at.y)}"));
      Assert.Contains("rotation", s.Line("wizard"));
      float clicked = Time.time;
      // Another click or tap before the throw leaves its target alone.
      s.Do($"{input} {Px(-6, 3)}");
      Assert.True(s.Until(() => GameObject.Find("fireball(Clone)") != null, 0.5f));
      Assert.InRange(Time.time - clicked, 0.17f, 0.21f);
      // The wand tip, 0.58 from the wizard.
      Assert.InRange(Vector2.Distance(GameObject.Find("fireball(Clone)").transform.position, new Vector3(0, -3.8f)), 0.57f, 0.59f);
      // A further click while the fireball flies throws nothing, and the pig dies within 2 s.
      string heard = s.Do($"{input} {Px(at.x, at.y)}");
      Assert.DoesNotContain("throw", heard);
      Assert.True(s.Until(() => pig == null, 2));
      heard += s.Do();
      Assert.Contains("sound: explosion", heard);
      Assert.Matches("sound: monster[1-4]", heard);
    }
  }

  [Fact]
  public void AFireballIntoASpellColliderSparesTheEnemiesButHitsTheObstacle() {
    var s = Level(-4);
    // The pig at (4.6, 1) sits beside the rock at (4, 1); a click on the rock leaves both at 10
    // health.
    enemy_data pig = Still(s, 4.6f, 1).GetComponent<enemy_data>();
    obstacle_data rock = GameObject.FindGameObjectsWithTag("obstacle").First(o => o.transform.position.x == 4).GetComponent<obstacle_data>();
    Assert.Contains("sound: explosion", s.Do($"click {Px(4, 1)}", "wait 1.5"));
    Assert.Equal(10, pig.healthPoints);
    Assert.Equal(10, rock.healthPoints);
  }

  [Fact]
  public void FireStormThrowsPurpleFireballsAtEveryStormPositionThenCoolsDown() {
    UnlockAll();
    foreach (string command in new[] { $"click {Px(8, -4.2f)}", "key LeftShift", $"tap {Px(8, -4.2f)}" }) {
      var s = Level(4, keepPrefs: true);
      s.Do("wait 0.5", command);
      string screen = s.Do("wait 0.02", "show");
      string[] storm = Lines(screen, "fireball(Clone)");
      // One storm is five purple fireballs of 20 damage each, with a label showing 9.
      Assert.Equal(5, storm.Length);
      Assert.All(storm, l => Assert.Contains("colour (0.41, 0, 0.68, 1)", l));
      Assert.Equal(20, GameObject.Find("fireball(Clone)").GetComponent<fireball>().damage);
      Assert.Contains("label \"9\"", screen);
      if (command != $"tap {Px(8, -4.2f)}") Assert.Contains("blast_button (8, -4.2, -1) sprite blast_button colour (0.5, 0.5, 0.5, 1)", screen);
      // A second use 3 s later throws nothing and the first storm is gone; after 10 s in all the
      // label and the grey clear and the storm works again.
      s.Do("wait 3", command, "wait 0.02");
      Assert.Empty(Lines(s.Do("show"), "fireball(Clone)"));
      screen = s.Do("wait 7", "show");
      Assert.DoesNotContain("label \"", screen.Replace("label \"50\"", ""));
      Assert.Contains("blast_button (8, -4.2, -1) sprite blast_button\n", screen);
      Assert.Equal(5, Lines(s.Do(command, "wait 0.02", "show"), "fireball(Clone)").Length);
    }
    var tutorial = Level(-4);
    // On the first level the button is fully transparent and LeftShift throws no fireballs.
    Assert.Contains("blast_button (8, -4.2, -1) sprite blast_button colour (0, 0, 0, 0)", tutorial.Do("wait 0.5", "key LeftShift", "show"));
    Assert.Empty(Lines(tutorial.Do("wait 0.3", "show"), "fireball(Clone)"));
  }

  [Fact]
  public void ChainLightningIsDrawnInSlowMotionThenHurtsEachEnemyOnItsPathOnce() {
    UnlockAll();
    var s = Level(0, keepPrefs: true);
    GameObject pig = Still(s, 2, -1);
    // Space held with the pointer at (-2, -1) starts the draw; moving through the pig at (2, -1)
    // to (3, -1) extends the path.
    s.Do("wait 0.5", $"mouse {Px(-2, -1)}");
    Assert.Equal("sound: lightning_cast\n", s.Do("hold Space"));
    s.Do($"mouse {Px(0, -1)}", $"mouse {Px(2, -1)}", $"mouse {Px(3, -1)}");
    string screen = s.Do("wait 0.02", "show");
    // While drawing, time runs at 0.15 under a grey overlay and the meter drops below 0.8.
    Assert.Contains("time scale 0.15", screen);
    Assert.Contains("grey_overlay(Clone)", screen);
    Assert.Matches(@"lightning_bar_bar \(-7, 4, 0\) sprite lightning_bar scale \(0\.[0-7]", screen);
    // Release shoots, sets the pig dying and restores time scale 1.
    Assert.Matches(@"^sound: lightning_shoot\nsound: monster[1-4]\n$", s.Do("release Space"));
    Assert.True(pig.GetComponent<enemy_data>().isDying);
    screen = s.Do("wait 0.02", "show");
    Assert.Contains("time scale 1", screen);
    Assert.DoesNotContain("grey_overlay", screen);
    Assert.NotEmpty(Lines(screen, "lightning_pivot(Clone)"));
    // The bolt has over 20 filler segments, fades by 0.2 s and is gone by 0.6 s.
    Assert.True(Lines(screen, "lightning_filler(Clone)").Length > 20);
    Assert.Contains("colour (1, 1, 1, 0.", s.Do("wait 0.2", "show"));
    Assert.Empty(Bolt(s.Do("wait 0.4", "show")));
    Assert.Contains("lightning_bar_bar (-7, 4, 0) sprite lightning_bar\n", s.Do("wait 8", "show"));

    // A swipe on the touch controller.
    GameObject chicken = Still(s, 2, -1);
    s.Do("wait 0.5");
    string heard = s.Do($"swipe {Px(-2, -1)} {Px(3, -1)}");
    Assert.Contains("sound: lightning_cast\nsound: lightning_shoot\n", heard);
    Assert.True(chicken.GetComponent<enemy_data>().isDying);
  }

  [Fact]
  public void ChainLightningStopsAtTheFirstObstacleOrAnEmptyMeter() {
    UnlockAll();
    var s = Level(0, keepPrefs: true);
    obstacle_data rock = GameObject.FindGameObjectsWithTag("obstacle").First(o => o.transform.position.x == 0).GetComponent<obstacle_data>();
    // Paused while drawing, the meter keeps its level until continue and release.
    s.Do("wait 0.5", $"mouse {Px(-2, -1)}", "hold Space", $"mouse {Px(2, -1)}", "key Escape", "wait 1");
    Assert.Matches(@"lightning_bar_bar \(-7, 4, 0\) sprite lightning_bar scale \(0\.7", s.Do("show"));
    // Escape again continues, then the release shoots.
    Assert.StartsWith("sound: button\nsound: lightning_shoot\n", s.Do("key Escape", "release Space"));

    s.Do("wait 0.5", $"mouse {Px(-3, 1.5f)}", "hold Space");
    // The path through the rock's spell collider ends the draw at once.
    Assert.Equal("sound: lightning_shoot\n", s.Do($"mouse {Px(3, 1.5f)}", "wait 0.02"));
    Assert.Equal(10, rock.healthPoints);
    string[] bolt = Bolt(s.Do("show"));
    Assert.NotEmpty(bolt);
    // The first x of each bolt line must lie short of the rock near x 0: "lightning_pivot(Clone)
    // (-1.2, 1.5, 0) ..." splits at " (" into the name and "-1.2, 1.5, 0) ...", whose text before
    // the comma is -1.2.
    Assert.All(bolt, l => Assert.True(float.Parse(l.Split(" (")[1].Split(',')[0]) < 0.5f));
    s.Do("release Space", "wait 10");

    // A path from x -8 to 8 and back empties the meter; the shot comes on the next frame, not at
    // once.
    Assert.DoesNotContain("lightning_shoot", s.Do($"mouse {Px(-8, -1)}", "hold Space", $"mouse {Px(8, -1)}", $"mouse {Px(-8, -1)}"));
    Assert.Contains("sound: lightning_shoot", s.Do("wait 0.02"));
  }

  [Fact]
  public void PauseFreezesTheGameUntilContinueAndOffersRestartAndExit() {
    var s = Level(-4);
    foreach (string input in new[] { "click", "tap" }) {
      s.Do("wait 0.5");
      // The pause button at (8.3, 4.5) and continue at (0, 0.5), by click or by tap.
      Assert.Equal("sound: button\n", s.Do($"{input} {Px(8.3f, 4.5f)}"));
      string screen = s.Do("wait 0.02", "show");
      Assert.Contains("time scale 0", screen);
      Assert.Contains("pause_screen(Clone)", screen);
      Assert.Equal("sound: button\n", s.Do($"{input} {Px(0, 0.5f)}"));
      screen = s.Do("wait 0.02", "show");
      Assert.Contains("time scale 1", screen);
      Assert.DoesNotContain("pause_screen", screen);
    }
    s.Do("mouse 100 100", "key Escape");
    Assert.Contains("time scale 0", s.Do("show"));
    s.Do("key Escape");
    Assert.DoesNotContain("pause_screen", s.Do("show"));
    Assert.Contains("time scale 1", s.Do("show"));

    s.Do("key Escape");
    // From pause, (0, -0.5) restarts into scene 5 and (0, -1.5) exits to scene 2.
    Assert.Equal("sound: button\nscene 5\n", s.Do($"click {Px(0, -0.5f)}"));
    s.Do("wait 0.5", "key Escape");
    Assert.Equal("sound: button\nscene 2\n", s.Do($"click {Px(0, -1.5f)}"));
  }
}
