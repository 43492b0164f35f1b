// Stand-in for the Unity player: lays out the scenes and prefabs the scripts look up, with the values
// the inspector would hold, runs frames, and takes typed commands from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program {
  const int Enemies = 8, Spells = 9, Obstacles = 10, UI = 5;
  static Dictionary<string, Sprite> sprites;
  static Dictionary<string, AudioClip> clips;

  public static void Main() {
    Start();
    string line;
    while (!Engine.quit && (line = Console.ReadLine()) != null) Run(line);
  }

  // A fresh start at scene 0.
  public static void Start() {
    Engine.Reset();
    sprites = new Dictionary<string, Sprite>();
    clips = new Dictionary<string, AudioClip>();
    LayerMask.layers["UI"] = UI;
    LayerMask.layers["Enemies"] = Enemies;
    LayerMask.layers["Spells"] = Spells;
    LayerMask.layers["Obstacles"] = Obstacles;
    Physics2D.IgnoreLayerCollision(Spells, Enemies);
    Physics2D.IgnoreLayerCollision(Enemies, Enemies);
    Physics2D.IgnoreLayerCollision(UI, Enemies);
    Prefabs();
    Engine.buildScene = Build;
    Engine.Load(0);
  }

  public static void Run(string line) {
    string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (w.Length == 0) return;
    float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
    switch (w[0]) {
      // "wait" turns seconds into whole frames of Engine.FrameTime, so game time moves in fixed
      // 0.02 s steps, unlike the Unity player, whose frame length varies. For example, "wait 0.05"
      // gives Math.Round(2.5), which is 2 frames, because Math.Round rounds halves to even.
      case "wait": Frames((int)Math.Round(F(1) / Engine.FrameTime)); break;
      case "mouse": Input.mousePosition = new Vector3(F(1), F(2)); Frames(1); break;
      case "click":
        Input.mousePosition = new Vector3(F(1), F(2));
        // A click takes two frames: the button goes down in the first and up in the second, both
        // at the same mouse position.
        Input.mouseDown = true; Frames(1);
        Input.mouseUp = true; Frames(1);
        break;
      case "key": Key(w[1], true); Key(w[1], false); break;
      case "hold": Key(w[1], true); break;
      case "release": Key(w[1], false); break;
      case "tap":
        Touch(new Vector2(F(1), F(2)), TouchPhase.Began);
        Touch(new Vector2(F(1), F(2)), TouchPhase.Ended);
        break;
      case "swipe":
        Vector2 from = new Vector2(F(1), F(2)), to = new Vector2(F(3), F(4));
        Touch(from, TouchPhase.Began);
        // A swipe always takes 12 frames: Began, then 10 evenly spaced Moved steps, then Ended.
        // Each frame carries exactly one touch, so several fingers cannot be imitated, unlike on a
        // real device.
        for (int i = 1; i <= 10; i++) Touch(from + (to - from) * (i / 10f), TouchPhase.Moved);
        Touch(to, TouchPhase.Ended);
        break;
      case "show": Show(); break;
      default: Console.WriteLine($"unknown command: {w[0]}"); break;
    }
  }

  static void Key(string name, bool press) {
    if (!Enum.TryParse(name, out KeyCode key)) { Console.WriteLine($"unknown key: {name}"); return; }
    // A key pressed here counts as down only for the frame that Key runs, because Input.NextFrame
    // clears the down and up sets after every frame.
    if (press) { Input.held.Add(key); Input.down.Add(key); }
    else { Input.held.Remove(key); Input.up.Add(key); }
    Frames(1);
  }

  static void Touch(Vector2 position, TouchPhase phase) {
    Input.touch = new Touch { position = position, phase = phase };
    Frames(1);
  }

  static void Frames(int n) {
    for (int i = 0; i < n && !Engine.quit; i++) {
      Engine.Frame();
      if (Engine.quit) Console.WriteLine("quit");
    }
  }

  static void Show() {
    Console.WriteLine($"scene {Application.loadedLevel}, time scale {Time.timeScale:0.##}");
    foreach (GameObject go in Engine.objects.Where(o => !o.destroyed)) {
      string s = $"{go.name} {go.transform.position}";
      float angle = go.transform.rotation.eulerZ;
      if (Math.Abs(angle) > 0.01f) s += $" rotation {angle:0.#}";
      SpriteRenderer r = go.GetComponent<SpriteRenderer>();
      if (r?.sprite != null) s += $" sprite {r.sprite.name}";
      if (r != null && !r.color.Equals(Color.white)) s += $" colour {r.color}";
      if (!go.transform.localScale.Equals(Vector3.one)) s += $" scale {go.transform.localScale}";
      Animator a = go.GetComponent<Animator>();
      if (a != null && a.bools.Any(b => b.Value)) s += " [" + string.Join(" ", a.bools.Where(b => b.Value).Select(b => b.Key)) + "]";
      Console.WriteLine(s);
    }
    foreach (var label in Engine.labels) Console.WriteLine($"label \"{label.text}\" at ({label.rect.x:0.#}, {label.rect.y:0.#})");
  }

  static Sprite S(string name) => name == null ? null : sprites.TryGetValue(name, out Sprite s) ? s : sprites[name] = new Sprite(name);
  static AudioClip A(string name) => clips.TryGetValue(name, out AudioClip c) ? c : clips[name] = new AudioClip(name);

  static GameObject Make(string name, float x, float y, float z, string sprite = null, string tag = "Untagged", int layer = 0, GameObject parent = null) {
    var go = new GameObject(name) { tag = tag, layer = layer };
    go.transform.position = new Vector3(x, y, z);
    if (sprite != null) go.AddComponent<SpriteRenderer>().sprite = S(sprite);
    if (parent != null) go.transform.parent = parent.transform;
    return go;
  }

  static T Add<T>(GameObject go, Action<T> set = null) where T : Component, new() {
    T c = go.AddComponent<T>();
    set?.Invoke(c);
    return c;
  }

  static GameObject Box(GameObject go, float w, float h, bool trigger = false) {
    Add<BoxCollider2D>(go, b => { b.size = new Vector2(w, h); b.isTrigger = trigger; });
    return go;
  }

  static void Buttons(GameObject screen, params string[] names) {
    float y = 0.5f;
    foreach (string name in names) { Box(Make(name, 0, y, -1, name, layer: UI, parent: screen), 3, 0.8f); y -= 1; }
  }

  static void Prefabs() {
    GameObject sound = new GameObject("sound_source");
    Add<AudioSource>(sound);
    Add<play_sound_effect>(sound);
    Engine.Prefab(sound, "sound_source");
    Engine.Prefab(Make("lock_icon", 0, 0, -1, "lock"), "lock_icon");
    GameObject overlay = Make("grey_overlay", 0, 0, -2, "grey_overlay");
    overlay.GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0.5f);
    overlay.transform.localScale = new Vector3(18, 10, 1);
    Engine.Prefab(overlay, "grey_overlay");

    GameObject fire = Make("fireball", 0, 0, -1, "fireball", layer: Spells);
    Add<fireball>(fire, f => { f.speed = 8; f.damage = 10; f.blastRadius = 0.5f; f.explosionScale = 1; f.explosionDuration = 0.5f; f.explosionSound = A("explosion"); });
    Add<Animator>(fire);
    Add<Rigidbody2D>(fire);
    Add<CircleCollider2D>(fire, c => { c.radius = 0.15f; c.isTrigger = true; });
    Engine.Prefab(fire, "fireball");

    GameObject pauseScreen = Make("pause_screen", 0, 0, -1, "pause_screen");
    Add<pause>(pauseScreen, p => { p.buttonSound = A("button"); p.exitScene = 2; });
    Buttons(pauseScreen, "play_button", "restart_button", "exit_button");
    Engine.Prefab(pauseScreen, "pause_screen");

    GameObject victoryScreen = Make("victory_screen", 0, 0, -1, "victory_screen");
    Add<victory>(victoryScreen, v => { v.buttonSound = A("button"); v.exitScene = 2; });
    Buttons(victoryScreen, "play_button", "restart_button", "exit_button");
    Engine.Prefab(victoryScreen, "victory_screen");

    GameObject defeatScreen = Make("defeat_screen", 0, 0, -1, "defeat_screen");
    Add<defeat>(defeatScreen, d => { d.buttonSound = A("button"); d.exitScene = 2; });
    Buttons(defeatScreen, "restart_button", "exit_button");
    Engine.Prefab(defeatScreen, "defeat_screen");
  }

  // The scene table: 0 splash, 1 title, 2 level select, 3 controls, 4 credits, 5-7 the levels.
  static bool Build(int n) {
    switch (n) {
      case 0: case 3: case 4:
        string screen = n == 0 ? "splash" : n == 3 ? "controls" : "credits";
        Add<switch_scene>(Make(screen, 0, 0, 0, screen), s => { s.levelToLoad = 1; s.buttonSound = A("button"); s.waitForTap = n != 0; });
        return true;
      case 1:
        Add<title_menu>(Make("title_menu", 0, 0, 0, "title"), t => {
          t.startScene = 2; t.controlsScene = 3; t.creditsScene = 4; t.buttonSound = A("button"); t.debugSound = A("debug");
        });
        string[] names = { "start_button", "controls_button", "credits_button", "exit_button" };
        for (int i = 0; i < names.Length; i++) Box(Make(names[i], 0, 1 - i, 0, names[i]), 3, 0.8f);
        Box(Make("DebugButton", 7.5f, -4.5f, 0), 1, 1);
        return true;
      case 2:
        Add<level_select>(Make("level_select", 0, 0, 0, "level_select"), l => {
          l.backScene = 1; l.tutorialScene = 5; l.level1Scene = 6; l.level2Scene = 7; l.buttonSound = A("button"); l.denialSound = A("denial");
        });
        Box(Make("back_button", -7, 4, -1, "back_button"), 2, 1);
        Box(Make("tutorial_button", -4, 0, -1, "tutorial_button"), 2, 2);
        Box(Make("level_1_button", 0, 0, -1, "level_1_button"), 2, 2);
        Box(Make("level_2_button", 4, 0, -1, "level_2_button"), 2, 2);
        return true;
      case 5: case 6: case 7:
        Level(n);
        return true;
    }
    return false;
  }

  static GameObject Enemy(string name, float health, float speed) {
    GameObject e = Make(name, 0, 0, 5, name, "enemy", Enemies);
    Add<enemy_data>(e, d => { d.healthPoints = health; d.attackDamagePerSecond = 5; d.hurtDuration = 0.3f; d.dyingDuration = 1; });
    Add<enemy_movement>(e, m => {
      m.defaultSpeed = speed; m.degreesBetweenWhiskers = 30; m.whiskerLength = 1.5f; m.timeBetweenDirCheck = 0.5f; m.timeBetweenCollisionCheck = 1;
    });
    Add<enemy_melee>(e);
    Add<Animator>(e);
    Add<Rigidbody2D>(e);
    Add<CircleCollider2D>(e, c => c.radius = 0.3f);
    return Engine.Prefab(e);
  }

  static void Spawner(GameObject enemy, int max, float start, float between) =>
    Add<spawner_script>(Make("spawner", 0, 0, 0, tag: "spawner"), s => {
      s.enemyPrefab = enemy; s.maxNumEnemies = max; s.spawnStartTime = start; s.timeBetweenSpawns = between;
      s.sound1 = A("monster1"); s.sound2 = A("monster2"); s.sound3 = A("monster3"); s.sound4 = A("monster4");
    });

  // An obstacle, with its spell collider as first child.
  static obstacle_data Obstacle(string name, float x, float y, float size, string tag, Action<obstacle_data> set) {
    GameObject o = Box(Make(name, x, y, 0, name, tag, Obstacles), size, size);
    Add<Animator>(o);
    Box(Make("spell_collider", x, y, -1, tag: "spellCollider", layer: Spells, parent: o), size * 1.2f, size * 1.2f);
    return Add(o, set);
  }

  static void Rock(float x, float y) => Obstacle("rock", x, y, 1, "obstacle", r => {
    r.healthPoints = 20; r.isDestructible = true; r.RemoveAfterDeath = true; r.timeBeforeFade = 1; r.fadeOutDuration = 1; r.SpritePostDeath = S("rock_burnt");
  });

  static void Level(int n) {
    bool lightning = n >= 6, storm = n == 7;
    Box(Make("castle", 0, -4.2f, 0, "castle"), 4, 1.2f, true);
    Add<player_data>(Make("wizard", 0, -3.8f, 0, "wizard", "Player"), p => {
      p.maxPlayerHealth = 100; p.castleDamageSound = A("cry");
      p.damageSprite75 = S("castle_75"); p.damageSprite50 = S("castle_50"); p.damageSprite25 = S("castle_25"); p.damageSprite0 = S("castle_0");
    }).gameObject.AddComponent<Animator>();
    Make("health_bar_bar", -7, 4.6f, 0, "health_bar");

    var storms = new List<Vector3> { new Vector3(-6, 1.5f, -1), new Vector3(-3, 2, -1), new Vector3(0, 2.5f, -1), new Vector3(3, 2, -1), new Vector3(6, 1.5f, -1) };
    var throws = new List<AudioClip> { A("throw1"), A("throw2") };
    GameObject controller = new GameObject("spell_controller");
    Add<input_controller>(controller, c => {
      c.firstLayerPos = storms; c.fireballCooldown = 0.5f; c.blastCooldown = 10; c.timeBetweenAnimAndCast = 0.2f;
      c.lightningMaxDistance = 20; c.lightningActivationDistance = 50; c.lightningRegenerationPerFrame = 0.05f; c.lightningMininmumPowerRequired = 5;
      c.lightningInitializationCost = 2; c.fireballEnabled = true; c.lightningEnabled = lightning; c.fireStormEnabled = storm;
      c.blastTimerOffsetX = 120; c.blastTimerOffsetY = 120; c.cooldownFontSize = 45;
      c.buttonSound = A("button"); c.lightningShoot = A("lightning_shoot"); c.lightningCast = A("lightning_cast"); c.fireballThrowSounds = throws;
    });
    Add<input_controller_pc>(controller, c => {
      c.fireStormPositions = storms; c.fireballCooldown = 0.5f; c.blastCooldown = 10; c.timeBetweenAnimAndCast = 0.2f;
      c.lightningMaxDistance = 20; c.lightningActivationDistance = 50; c.lightningRegenerationPerFrame = 0.05f; c.lightningMinimumPowerRequired = 5;
      c.lightningInitializationCost = 2; c.fireballEnabled = true; c.lightningEnabled = lightning; c.fireStormEnabled = storm;
      c.blastTimerOffsetX = 120; c.blastTimerOffsetY = 120; c.cooldownFontSize = 45;
      c.buttonSound = A("button"); c.lightningShoot = A("lightning_shoot"); c.lightningCast = A("lightning_cast"); c.fireballThrowSounds = throws;
    });
    Add<chain_lightning>(new GameObject("chain_lightning_controller"), c => {
      c.chainLightningPivot = Engine.Prefab(Make("lightning_pivot", 0, 0, 5, "lightning_pivot"));
      c.chainLightningFiller = Engine.Prefab(Make("lightning_filler", 0, 0, 5, "lightning_filler"));
      c.stayOnScreenDuration = 0.5f; c.fadeOutDuration = 0.5f; c.lightningRadius = 0.15f;
      c.chainLightningPigDamage = 10; c.chainLightningChickenDamage = 20; c.chainLightningObstacleDamage = 10;
    });
    Box(Make("pause_button", 8.3f, 4.5f, -1, "pause_button", layer: UI), 0.8f, 0.8f);
    Box(Make("blast_button", 8, -4.2f, -1, "blast_button", layer: UI), 1, 1);
    Make("lightning_bar_base", -7, 4, 0, "lightning_bar_base");
    Make("lightning_bar_bar", -7, 4, 0, "lightning_bar");
    Add<Animator>(Make("bar_anim", -7, 4, 0, "bar_anim"));

    GameObject pig = Enemy("pig", 10, 1), chicken = Enemy("chicken", 20, 1.5f);
    Rock(-4, 1.5f);
    Rock(4, 1);
    if (n == 5) Spawner(pig, 3, 2, 4);
    if (n == 6) {
      Spawner(pig, 4, 2, 5);
      Spawner(chicken, 3, 6, 6);
      Rock(0, 1.5f);
    }
    if (n == 7) {
      Spawner(pig, 5, 2, 5);
      Spawner(chicken, 4, 4, 6);
      Obstacle("building", -2, 0.5f, 1.5f, "obstacle", b => {
        b.healthPoints = 90; b.isDestructible = true; b.isBuilding = true; b.buildingDamageSound = A("building_damage");
        b.buildingDamageState0 = S("building"); b.buildingDamageState1 = S("building_1"); b.buildingDamageState2 = S("building_2"); b.buildingDamageState3 = S("building_3");
      });
      Obstacle("spire", 2.5f, 2, 0.8f, "spire", s => {
        s.healthPoints = 50; s.hasBuffPowers = true; s.speedBuffRadius = 2.5f; s.speedMultiplierBuffPerSecond = 0.5f; s.updateSprite = true;
        s.activatedSprite = S("spire_lit"); s.SpritePostDeath = S("spire_burnt");
      });
    }
    Add<game_win_check>(new GameObject("game_win_check"), g => {
      g.WinSceneToLoad = n == 7 ? 2 : n + 1; g.levelToUnlock = n == 5 ? 1 : n == 6 ? 2 : 0; g.timeBeforeShowingVictoryScreen = 2;
    });
    Add<fps>(new GameObject("fps"));
  }
}
