/*
 * Drives the splash, the title, the screens behind its buttons and level select through Session,
 * checking which clicks, taps and keys count, after what delay, and which scene or quit they lead
 * to with which sound. Scene 1 is the title, 2 level select, 3 and 4 the next two title buttons'
 * screens, and 5 and 6 the first two levels.
 */
using System.IO;
using System.Linq;
using Xunit;
using static Session;

public class MenuTests {
  // Splash, then the title, ready for a click.
  static Session AtTitle() {
    var s = new Session();
    // The splash takes a click only after 0.5 s, and the title ignores clicks for its first 0.5 s,
    // hence the wait of 0.6.
    s.Do("wait 0.5", "click 960 540", "wait 0.6");
    return s;
  }

  [Fact]
  public void SplashPassesToTheTitleAfterTwoSecondsOrOnAClickAfterHalfASecond() {
    var s = new Session();
    Assert.DoesNotContain("scene 1", s.Do("wait 1.9"));
    // Without input the splash ends between 1.9 and 2.1 s.
    Assert.Contains("scene 1", s.Do("wait 0.2"));

    s = new Session();
    Assert.DoesNotContain("scene 1", s.Do("wait 0.3", "click 960 540"));
    Assert.Equal("sound: button\nscene 1\n", s.Do("wait 0.3", "click 960 540"));
  }

  [Fact]
  public void TitleButtonsLoadTheirScenesWithTheButtonSound() {
    Assert.Equal("sound: button\nscene 2\n", AtTitle().Do($"click {Px(0, 1)}"));
    Assert.Equal("sound: button\nscene 3\n", AtTitle().Do($"click {Px(0, 0)}"));
    Assert.Equal("sound: button\nscene 4\n", AtTitle().Do($"click {Px(0, -1)}"));
    Assert.Equal("sound: button\nquit\n", AtTitle().Do($"click {Px(0, -2)}", "wait 1"));
    Assert.Equal("sound: button\nquit\n", AtTitle().Do("mouse 100 100", "key Escape"));
  }

  [Fact]
  public void TitleIgnoresClicksInItsFirstHalfSecond() {
    var s = new Session();
    s.Do("wait 0.5", "click 960 540");
    // A click at once after reaching the title prints nothing.
    Assert.Equal("", s.Do($"click {Px(0, 1)}"));
  }

  [Fact]
  public void ControlsAndCreditsGoBackOnATapOrClickAfterHalfASecondOnly() {
    var s = AtTitle();
    s.Do($"click {Px(0, 0)}");
    // The tap at once is ignored; after 10 s a tap goes back.
    Assert.Equal("", s.Do("tap 100 100", "wait 10"));
    Assert.Equal("sound: button\nscene 1\n", s.Do("tap 100 100"));

    s = AtTitle();
    s.Do($"click {Px(0, -1)}", "wait 0.5");
    Assert.Equal("sound: button\nscene 1\n", s.Do("click 100 100"));
  }

  [Fact]
  public void LevelSelectLocksLevelsUntilTheirUnlockIsSaved() {
    var s = AtLevelSelect();
    string screen = s.Do("show");
    Assert.Contains("lock_icon(Clone) (0, 0, -1)", screen);
    Assert.Contains("lock_icon(Clone) (4, 0, -1)", screen);
    Assert.Equal("sound: denial\n", s.Do($"click {Px(0, 0)}", "wait 0.5"));
    Assert.Equal("sound: denial\n", s.Do($"click {Px(4, 0)}", "wait 0.5"));
    Assert.Equal("sound: button\nscene 5\n", s.Do($"click {Px(-4, 0)}"));
    Assert.Equal("sound: button\nscene 1\n", AtLevelSelect().Do($"click {Px(-7, 4)}"));

    // Level select saved both keys as locked; level 1's now says unlocked.
    File.WriteAllLines("PlayerPrefs.txt", File.ReadAllLines("PlayerPrefs.txt").Select(l => l.Contains("level1") ? l.Replace("=0", "=1") : l));
    // Only level1 lines flip to =1, so the level at x 4 keeps its lock while x 0 opens scene 6.
    s = AtLevelSelect(keepPrefs: true);
    Assert.Single(s.Do("show").Split('\n'), l => l.StartsWith("lock_icon"));
    Assert.Equal("sound: button\nscene 6\n", s.Do($"click {Px(0, 0)}"));
  }
}
