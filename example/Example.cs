// The start. In Unity the engine loads the game's scenes and runs its scripts; here this program does that part
// on the engine stand-in (stubs/UnityEngine): it builds each scene in code, as its scene file would, runs the
// frames and takes typed commands, one a line: down KEY, up KEY, click METHOD [true|false], wait SECONDS.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// Builds the game's three scenes in code, starts in the first, then hands each line of standard
// input to Run until input ends. A first argument of "car" picks the car over the walking player,
// and a second, if given, is the rewarded video's ad unit id, with "rewarded-video" otherwise. The
// engine clears its key sets after every frame, so a key line counts for the next frame only and
// needs a wait after it to be seen. Wait lines run frames and print a status line, and click lines
// call a method on a live component through reflection.
Example.Start(args.FirstOrDefault() == "car", args.Length > 1 ? args[1] : "rewarded-video");
for (string line; (line = Console.ReadLine()) != null;)
    Example.Run(line);

public static class Example
{
    public static void Start(bool car, string adUnitId)
    {
        Engine.scenes.Clear();
        Engine.scenes.Add(("Preload", () => Preload(adUnitId)));
        Engine.scenes.Add(("Level0", () => Level(car)));
        Engine.scenes.Add(("SplashScene", () => Make("Gallery").AddComponent<RotateGallery>()));
        Engine.Launch();
    }

    public static void Run(string line)
    {
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Enum.TryParse ignores case and also takes numbers, so "down w" and "down 0" both press
        // W; a key that fails to parse falls through to the last branch and is reported.
        if (w.Length == 2 && w[0] == "down" && Enum.TryParse(w[1], true, out KeyCode key))
            Engine.Press(key);
        else if (w.Length == 2 && w[0] == "up" && Enum.TryParse(w[1], true, out key))
            Engine.Release(key);
        else if (w.Length == 2 && w[0] == "wait" && float.TryParse(w[1], out var seconds))
        {
            // Seconds become whole 0.02 s frames: wait 1 runs 50 frames, and wait 0.01 gives 0.5,
            // which rounds to even and runs none. A negative wait also runs none, but the status
            // still prints.
            for (var i = (int) Math.Round(seconds / Time.deltaTime); i > 0; i--)
                Engine.Frame();
            Console.WriteLine(Status());
        }
        else if (w.Length < 2 || w[0] != "click" || !Click(w[1], w.Length > 2 && w[2] == "true"))
            Console.WriteLine("can't read: " + line);
    }

    // What a UI button, an event trigger or an animation event does: calls the method on the component that has it.
    private static bool Click(string method, bool value)
    {
        // Calls the first component on an active object whose own class declares a public instance
        // method of that name with no parameters or only bool ones; DeclaredOnly skips inherited
        // methods, and the result is false when nothing matches.
        foreach (var c in Object.FindObjectsOfType<MonoBehaviour>())
        {
            var m = c.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (m == null || m.GetParameters().Any(p => p.ParameterType != typeof(bool)))
                continue;
            m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { value });
            return true;
        }
        return false;
    }

    private static string Status()
    {
        var status = $"t={Time.time:0.00} scene={Engine.scene}";
        var level = LevelController.Instance;
        var watched = level != null ? level.Dino.transform : Object.FindObjectsOfType<RotateGallery>().FirstOrDefault()?.transform;
        if (level != null)
            status += $" score={level.scoreText.text} counter={level.counterText.text} time={LevelController.currentPlayTime:0.00}" +
                $" bar={level.playTimeBar.rectTransform.sizeDelta.x:0.0} continue={OnOff(level.continuePanel)} complete={OnOff(level.completeImg.gameObject)}";
        if (watched != null)
            status += $" at={watched.position.x:0.00},{watched.position.y:0.00},{watched.position.z:0.00} heading={watched.eulerAngles.y:0.0}";
        if (level != null)
            status += $" speed={level.Dino.GetComponent<DinoMovement>()?.MovSpeed ?? level.Dino.GetComponent<CarMovement>().MovSpeed:0.00}";
        return status;
    }

    private static string OnOff(GameObject obj) => obj.activeSelf ? "on" : "off";

    /// <summary>
    /// The parent is set while the new object is still at the origin, so localPosition then puts it
    /// at the offset within the parent; an inactive object holds back Awake of components added
    /// later.
    /// </summary>
    private static GameObject Make(string name, Vector3 at = default, Transform parent = null, bool active = true)
    {
        var obj = new GameObject(name);
        obj.transform.parent = parent;
        obj.transform.localPosition = at;
        obj.SetActive(active);
        return obj;
    }

    private static void Preload(string adUnitId)
    {
        Make("PreloadGame").AddComponent<PreloadGame>();
        var obj = Make("SoundsManager");
        var sounds = obj.AddComponent<SoundsManager>();
        // Clip names follow the enum names, so PlaySound's lookup by enum value, say boost at
        // index 4, finds the clip named boost.
        sounds.clips = Enum.GetNames(typeof(SoundsManager.sounds)).Select(n => new AudioClip { name = n }).ToArray();
        sounds.alarm = new AudioClip { name = "alarma" };
        sounds.source = obj.AddComponent<AudioSource>();
        sounds.motorSource = obj.AddComponent<AudioSource>();
        sounds.marchaSource = obj.AddComponent<AudioSource>();
        Make("AdsManager").AddComponent<AdsManager>().rewardedVideoId = adUnitId;
    }

    private static void Level(bool car)
    {
        // AddComponent runs LevelController's Awake at once, before the fields below are set, so
        // only Start and later frames see them.
        var level = Make("LevelController").AddComponent<LevelController>();
        level.scoreText = Make("Score").AddComponent<Text>();
        level.scoreText.text = "0";
        level.counterText = Make("Counter").AddComponent<Text>();
        level.destroyImg = Make("Destroy").AddComponent<Image>();
        level.destroyImg.color.a = 1;
        level.completeImg = Make("Complete", default, null, false).AddComponent<Image>();
        level.FadeImage = Make("Fade").AddComponent<Image>();
        level.FadeImage.color.a = 1;
        level.playTimeBar = Make("TimeBar").AddComponent<Image>();
        level.continuePanel = Make("ContinuePanel", default, null, false);

        // A wreck prefab for each item type, and a parked car of that type in the player's way
        var size = new Vector3(2, 1.5f, 4);
        // Each parked car stands at z = 12 + 8 × its enum value, so a value of 2 puts it at 28.
        foreach (LevelController.items item in Enum.GetValues(typeof(LevelController.items)))
        {
            var wreck = Make(item + " wreck", default, null, false);
            wreck.tag = "Trozo";
            wreck.AddComponent<BoxCollider>();
            wreck.AddComponent<Trozo>().particles = new[] { Make("Particles", default, wreck.transform, false) };
            typeof(LevelController).GetField(item.ToString()).SetValue(level, wreck);
            var parked = Make(item.ToString(), new Vector3(0, 0, 12 + 8 * (int) item));
            // Contact boxes are position ± localScale / 2; with the player's 1.5 × 2 × 3 the two
            // touch once their centres are under (4 + 3) / 2 = 3.5 apart on z, e.g. past z = 8.5
            // for a car at 12.
            parked.transform.localScale = size;
            parked.AddComponent<BoxCollider>();
            var destructible = parked.AddComponent<DestructibleObject>();
            destructible.itemType = item;
            destructible.sound = SoundsManager.sounds.boost;
        }

        var walker = Make("Walker", new Vector3(-10, 0, 10)).AddComponent<Character>();
        walker.speed = 3;
        walker.waypoints = new[] { Make("Waypoint", new Vector3(-10, 0, 10)).transform, Make("Waypoint", new Vector3(-10, 0, 20)).transform };
        var person = Make("Person", new Vector3(4, 0, 14)).AddComponent<Character>();
        person.isPerson = true;
        person.waypoints = new Transform[0];

        var player = Make("Player");
        player.tag = "Dino";
        player.transform.localScale = new Vector3(1.5f, 2, 3);
        // The Rigidbody makes the player the body in each contact test; it needs no collider of
        // its own to hit the parked boxes.
        player.AddComponent<Rigidbody>();
        level.Dino = player;
        var cameras = new[] { new Vector3(0, 3, -8), new Vector3(0, 6, -12), new Vector3(0, 1, 1) }
            .Select((at, i) => Make("Camera", at, player.transform, i == 0)).ToArray();
        if (!car)
        {
            player.AddComponent<Animator>();
            var dino = player.AddComponent<DinoMovement>();
            dino.MaxSpeed = 12;
            dino.MinSpeed = -4;
            dino.ChangeSpeedRate = 3;
            dino.Cameras = cameras;
            return;
        }

        // The front pair sits at z 1.5 and the rear pair at −1.5; Take(2) hands only the front
        // pair to Wheels.
        var wheels = new[] { new Vector3(-1, 0, 1.5f), new Vector3(1, 0, 1.5f), new Vector3(-1, 0, -1.5f), new Vector3(1, 0, -1.5f) }
            .Select(at => Make("Wheel", at, player.transform)).ToArray();
        var movement = player.AddComponent<CarMovement>();
        movement.MaxSpeed = 20;
        movement.MinSpeed = -8;
        movement.ChangeSpeedRate = 3;
        movement.Cameras = cameras;
        movement.Wheels = wheels.Take(2).ToArray();
        movement.AllWheels = wheels;
        movement.throttleSprite = new Sprite { name = "throttle" };
        movement.brakeSprite = new Sprite { name = "brake" };
        movement.switcher = Make("Switcher").AddComponent<Image>();
        movement.switcher.sprite = movement.throttleSprite;
        movement.boostButton = Make("BoostButton").AddComponent<Button>();
        movement.boostParticle = Make("BoostParticle", default, player.transform, false);
    }
}
