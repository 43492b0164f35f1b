using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One run of the Player from a fresh start, with no saved preferences, driven by typed commands.
public class Session {
  readonly StringWriter output = new StringWriter();

  public Session(bool keepPrefs = false) {
    if (!keepPrefs) File.Delete("PlayerPrefs.txt");
    Console.SetOut(output);
    Program.Start();
  }

  // Runs the commands and returns what the Player printed meanwhile.
  public string Do(params string[] commands) {
    int from = output.GetStringBuilder().Length;
    foreach (string command in commands) Program.Run(command);
    return output.ToString().Substring(from);
  }

  // The screen pixel over a world point.
  public static string Px(float x, float y) => $"{960 + x * 108} {540 + y * 108}";

  // The line of `show` for the first live object of that name.
  public string Line(string name) => Do("show").Split('\n').FirstOrDefault(l => l.StartsWith(name + " "));

  public static GameObject[] Enemies => GameObject.FindGameObjectsWithTag("enemy");
}
