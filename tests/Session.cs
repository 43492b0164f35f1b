using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One run of the Player from a fresh start, with no saved preferences, driven by typed commands.
public class Session {
  readonly StringWriter output = new StringWriter();
  int mark;

  public Session(bool keepPrefs = false) {
    if (!keepPrefs) File.Delete("PlayerPrefs.txt");
    Console.SetOut(output);
    Program.Start();
  }

  // Runs the commands and returns what the Player printed since the last call.
  public string Do(params string[] commands) {
    foreach (string command in commands) Program.Run(command);
    string printed = output.ToString().Substring(mark);
    mark = output.GetStringBuilder().Length;
    return printed;
  }

  // The screen pixel over a world point.
  public static string Px(float x, float y) => $"{960 + x * 108} {540 + y * 108}";

  // The line of `show` for the first live object of that name.
  public string Line(string name) => Do("show").Split('\n').FirstOrDefault(l => l.StartsWith(name + " "));

  // Through the splash and the title to level select.
  public static Session AtLevelSelect(bool keepPrefs = false) {
    var s = new Session(keepPrefs);
    s.Do("wait 0.5", "click 960 540", "wait 0.6", $"click {Px(0, 1)}", "wait 0.1");
    return s;
  }

  // Level select, then the level button at that world point.
  public static Session Level(float buttonX, bool keepPrefs = false) {
    var s = AtLevelSelect(keepPrefs);
    s.Do($"click {Px(buttonX, 0)}", "wait 0.1");
    return s;
  }

  // Marks every unlock that level select saved as unlocked.
  public static void UnlockAll() {
    Level(-7);
    File.WriteAllLines("PlayerPrefs.txt", File.ReadAllLines("PlayerPrefs.txt").Select(l => l.Replace("=0", "=1")));
  }

  // Runs frames until the condition holds; false if it did not within the seconds given.
  public bool Until(Func<bool> condition, float seconds) {
    for (int i = 0; i < seconds * 50; i++) {
      if (condition()) return true;
      Program.Run("wait 0.02");
    }
    return condition();
  }

  public static GameObject[] Enemies => GameObject.FindGameObjectsWithTag("enemy");
}
