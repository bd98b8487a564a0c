/*
 * Drives the game from text: Start registers three scene builders with Engine and loads the title,
 * then each console line goes to Step. Step sets the static Input state, presses any named buttons
 * and runs frames of 1/60 second. After a step that parsed, Screen prints the live texts, the
 * bodies with their life and the camera overlays; a step that did not parse prints only its error
 * and runs no frame. The loop ends at end of input or once Engine.quit is set, for example by
 * Application.Quit. Start must run before Step or Screen, since both read Engine's current scene.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Does the engine's part: builds the three scenes as the engine would load them, runs the frame
/// loop at 60 frames a second on typed steps and prints the screen after each.
/// </summary>
public static class Program
{
    /// <summary>
    /// Tokens accepted as held buttons or keys; one step may hold several at once.
    /// </summary>
    static readonly string[] _buttons = { "Fire1", "Fire2", "Jump", "Escape", "Tab", "F" };
    /// <summary>
    /// Axis names are typed with an underscore so a token holds no space; Step stores Mouse_X under
    /// the axis name Mouse X.
    /// </summary>
    static readonly string[] _axes = { "Vertical", "Horizontal", "Mouse_X", "Mouse_Y" };

    public static void Main()
    {
        Start();
        Console.WriteLine(Screen());
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            // Blank lines are skipped here because Step reads words[0] and would fail on a line
            // with no words.
            if (line.Trim().Length > 0)
                Console.WriteLine(Step(line) ?? Screen());
        }
    }

    /// <summary>Registers the scenes at build indexes 0, 1 and 2 and starts at the title.</summary>
    public static void Start() => Engine.Start(TitleScene, GameScene, GameOverScene);

    /// <summary>Runs "SECONDS [TOKEN ...]"; returns what did not parse, else null.</summary>
    public static string Step(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The step length must be a non-negative number in invariant culture, so 0.5 parses the
        // same on any locale.
        if (!float.TryParse(words[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) || seconds < 0)
            return "not a step: " + line;
        var held = new HashSet<string>();
        var axes = new Dictionary<string, float>();
        var clicks = new List<string>();
        // Every token is checked before any input changes, so one unknown token leaves the
        // previous step's input in place.
        foreach (var token in words.Skip(1))
        {
            var axis = token.Split('=');
            if (token.StartsWith("click:"))
                clicks.Add(token.Substring(6));
            else if (axis.Length == 2 && _axes.Contains(axis[0]) && float.TryParse(axis[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                axes[axis[0].Replace('_', ' ')] = value;
            else if (_buttons.Contains(token))
                held.Add(token);
            else
                return "unknown token: " + token;
        }
        Input.held = held;
        Input.axes = axes;
        // Clearing last makes every held button count as newly pressed in the first frame of this
        // step; Engine.Frame then copies held into last, so the press lasts one frame however long
        // the step is.
        Input.last.Clear();
        foreach (var name in clicks)
        {
            // Clicks happen once, before any frame runs; each name goes to the first live button
            // of that name, and a missing or non-interactable button is passed over silently.
            var button = Engine.Live().Select(o => o.GetComponent<Button>()).FirstOrDefault(b => b != null && b.gameObject.name == name);
            if (button != null && button.interactable)
                button.onClick.Invoke();
        }
        // The frame count is seconds times 60, rounded, and at least one: 0.5 gives 30 frames,
        // while 0 or 0.004 (0.24 rounds to 0) still gives 1. Frames stop early once the game
        // quits.
        for (int frame = 0; frame < Math.Max(1, (int)Math.Round(seconds * 60)) && !Engine.quit; frame++)
            Engine.Frame(1 / 60f);
        return null;
    }

    /// <summary>The screen: visible texts, bodies with their life, and the overlays.</summary>
    public static string Screen()
    {
        var screen = new StringBuilder($"-- frame {Time.frameCount}, scene {Engine.sceneIndex}\n");
        foreach (var o in Engine.Live())
        {
            var text = o.GetComponent<Text>();
            if (text != null && text.enabled && text.color.a > 0)
            {
                // A button's label is its child, so the disabled mark comes from the parent's
                // Button.
                var button = o.transform.parent?.GetComponent<Button>();
                screen.Append($"{o.name}: {text.text.TrimEnd('\n').Replace("\n", " / ")}{(button != null && !button.interactable ? " (disabled)" : "")}\n");
            }
        }
        foreach (var o in Engine.Live())
        {
            // Only Controller and Enemy carry life; objects tagged Prop are listed without a life
            // figure.
            var life = o.GetComponent<Controller>()?.life ?? o.GetComponent<Enemy>()?.life;
            if (life != null || o.tag == "Prop")
                screen.Append($"{o.name} {o.transform.position}{(life == null ? "" : $" life {life:0.0}")}\n");
        }
        // The camera exists only in the game scene, and there the Cursor image made with the
        // player is read too.
        var camera = GameObject.Find("Camera");
        if (camera != null)
            screen.Append($"hurt overlay {camera.GetComponent<HeroFeedbackOnScreen>().intensity:0.00}, vignette {camera.GetComponent<VignetteAndChromaticAberration>().intensity:0.00}, "
                + $"cursor {Cursor.lockState} {GameObject.Find("Cursor").GetComponent<Image>().color}\n");
        return screen.ToString();
    }

    /// <summary>
    /// The position is set before the parent, and setting the parent here only records the link, so
    /// a child keeps the absolute position given.
    /// </summary>
    static GameObject Make(string name, Vector3 position, Transform parent = null)
    {
        var o = new GameObject(name);
        o.transform.position = position;
        o.transform.parent = parent;
        return o;
    }

    static Text Label(string name, string text, Transform parent = null)
    {
        var label = Make(name, Vector3.zero, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// The label takes the button's name as both object name and text, so Screen prints a line such
    /// as Play: Play.
    /// </summary>
    static Button MakeButton(string name, Action click, Transform parent = null)
    {
        var button = Make(name, Vector3.zero, parent).AddComponent<Button>();
        button.onClick.AddListener(click);
        Label(name, name, button.transform);
        return button;
    }

    static AudioSource Sound(GameObject o, string clip, float length)
    {
        var source = o.AddComponent<AudioSource>();
        source.clip = new AudioClip { name = clip, length = length };
        return source;
    }

    /// <summary>
    /// The physics radius is half the largest scale, so a scale of 0.3 gives a radius of 0.15.
    /// </summary>
    static Rigidbody Body(string name, Vector3 position, string layer, Material material, float scale = 1)
    {
        var o = Make(name, position);
        o.layer = LayerMask.NameToLayer(layer);
        o.transform.localScale = new Vector3(scale, scale, scale);
        if (material != null)
            o.AddComponent<MeshRenderer>().material = material;
        return o.AddComponent<Rigidbody>();
    }

    static void TitleScene()
    {
        var title = Make("Title", Vector3.zero).AddComponent<Title>();
        MakeButton("Play", title.Go);
        MakeButton("Quit", title.Quit);
    }

    static void GameScene()
    {
        var standard = new Shader { name = "Standard" };
        // Each Paint call makes a new material, so no two bodies share one color object.
        Material Paint(float r, float g, float b, float a = 1) => new Material(standard) { color = new Color(r, g, b, a) };
        var trans = Paint(1, 1, 1, 0.5f);
        GameObject Prop(string name, Vector3 position)
        {
            var prop = Body(name, position, "Props", Paint(0.6f, 0.4f, 0.2f)).gameObject;
            prop.tag = "Prop";
            return prop;
        }
        // The projectile is built in the scene and then taken out by Prefab, so only its copies
        // update and collide.
        var projectile = Body("Projectile", Vector3.zero, "Projo", Paint(1, 0.5f, 0), 0.3f);
        projectile.useGravity = false;
        projectile.gameObject.AddComponent<ConstantForce>();
        projectile.gameObject.AddComponent<DieOnCollision>();
        Engine.Prefab(projectile.gameObject);
        GameObject Foe(string name, bool shooter, bool flying)
        {
            var foe = Body(name, Vector3.zero, "Bad", Paint(0.3f, 0.3f, 0.8f)).gameObject;
            foe.tag = "Bad";
            Make("Head", Vector3.up * 0.5f, foe.transform).AddComponent<MeshRenderer>().material = Paint(0.3f, 0.3f, 0.8f);
            Sound(foe, "hit", 0.3f);
            var enemy = foe.AddComponent<Enemy>();
            enemy.trans = trans;
            enemy.shooter = shooter;
            enemy.flying = flying;
            enemy.projectile = projectile.gameObject;
            // Each foe becomes a template too; Wavespawn receives templates, not live enemies.
            return Engine.Prefab(foe);
        }

        var score = Label("Score", "").gameObject.AddComponent<ScoreSystem>();
        Label("Combo", "", score.transform);
        score._mText = Label("Money", "");
        var counter = Label("Counter", "");
        Sound(counter.gameObject, "tick", 0.2f);
        var pauseMenu = Label("PauseMenu", "PAUSED").gameObject;
        pauseMenu.SetActive(false);
        var shop = Make("Shop", Vector3.zero);
        shop.SetActive(false);
        // This crate leaves the scene to serve as the Prop upgrade's template; the crates placed
        // at the end stay live.
        var prop = Engine.Prefab(Prop("Crate", Vector3.zero));
        // Each upgrade is a button under the inactive Shop with a Skill holding its price and the
        // score; the listener captures that Skill so the purchase acts on it.
        void Upgrade(string name, int price, Action<Skill> buy)
        {
            var skill = MakeButton(name, null, shop.transform).gameObject.AddComponent<Skill>();
            skill._button = skill.GetComponent<Button>();
            skill._button.onClick.AddListener(() => buy(skill));
            skill.price = price;
            skill.score = score;
        }
        Upgrade("Prop", 10, s => s.AddObject(prop));
        Upgrade("Size", 15, s => s.AddSize());
        Upgrade("Speed", 30, s => s.SanicSpeed());
        Upgrade("Corpse", 50, s => s.CorpsePermanent());

        // The spawner comes first so that its cursor lock runs before the player's Fire2.
        var spawner = Make("Spawner", new Vector3(0, 0.5f, 12));
        // A yaw of 180 degrees gives a forward of (0, 0, -1), so the spawner at z = 12 faces back
        // along z toward the player at the origin.
        spawner.transform.eulerAngles = new Vector3(0, 180, 0);
        spawner.AddComponent<AudioSource>();
        var waves = spawner.AddComponent<Wavespawn>();
        waves.ennemies = new[] { Foe("Chaser", false, false), Foe("Shooter", true, false), Foe("Flyer", true, true) };
        waves.waveText = Label("Wave", "");
        waves.counter = counter;
        waves.score = score;
        waves.shop = shop;
        waves.pauseMenu = pauseMenu;
        waves.ambient = new AudioClip { name = "ambient", length = 60 };
        waves.action = new AudioClip { name = "action", length = 60 };

        var player = Body("Player", new Vector3(0, 0.5f, 0), "Player", null);
        player.freezeRotation = true;
        Sound(player.gameObject, "hurt", 0.5f);
        var controller = player.gameObject.AddComponent<Controller>();
        controller.cursor = Make("Cursor", Vector3.zero).AddComponent<Image>();
        controller.trans = trans;
        controller.solid = Paint(0.6f, 0.4f, 0.2f);
        // The camera starts at the player's position; the parent link alone does not move it
        // afterwards.
        var camera = Make("Camera", player.transform.position, player.transform);
        camera.AddComponent<Camera>();
        Sound(camera, "throw", 0.4f);
        camera.AddComponent<HeroFeedbackOnScreen>();
        camera.AddComponent<VignetteAndChromaticAberration>();
        // These live props stand 2.5 to 3 units ahead of the player along +z.
        Prop("Crate", new Vector3(0, 0.5f, 2.5f));
        Prop("Barrel", new Vector3(-2, 0.5f, 3));
        Prop("Box", new Vector3(2, 0.5f, 3));
    }

    static void GameOverScene()
    {
        var screen = Make("GameOver", Vector3.zero);
        screen.AddComponent<Text>();
        screen.AddComponent<GameOver>();
    }
}
