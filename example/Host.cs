// The console host: it plays the engine's part. It builds the scene in code, reads one command a line
// from standard input, runs a frame on the stand-in player loop and prints the state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using CnControls;
using DG.Tweening;
using CyneVik.GameConstructor;

public static class Host
{
    const float FrameTime = 0.02f;
    const int PlayerLayer = 8;
    static List<GameObject> built;
    static GameplayManager gm;

    public static void Main(string[] args)
    {
        Build(args.Contains("--test"));
        Run("wait 0");
        string line;
        while ((line = Console.ReadLine()) != null)
            Run(line.Trim());
    }

    // Each object is built inactive and activated once its fields are set, as a loaded scene does.
    static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (parent) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y);
        built.Add(go);
        return go;
    }

    static Text Label(string name, GameObject parent, string text = "")
    {
        var label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static T WithSound<T>(GameObject go, string clip) where T : Component
    {
        go.AddComponent<AudioSource>().clip = new AudioClip { name = clip };
        return go.AddComponent<T>();
    }

    static T Trigger<T>(GameObject go, string clip) where T : Component
    {
        go.AddComponent<BoxCollider>().isTrigger = true;
        return WithSound<T>(go, clip);
    }

    static void Ball(GameObject level)
    {
        var ball = Make("Ball", level);
        ball.tag = "Player";
        ball.layer = PlayerLayer;
        ball.AddComponent<Rigidbody>();
        ball.AddComponent<SphereCollider>().radius = 0.25f;
        ball.AddComponent<PlayerSoundController>();
        WithSound<PlayerController>(ball, "roll");
    }

    static LevelData Level(int number, params float[] targetTimes)
    {
        var level = Make("Level" + number);
        Ball(level);
        return new LevelData { prefab = level, targetTimes = targetTimes };
    }

    static void BuildPieces(GameObject level)
    {
        Trigger<AccelerationArrows>(Make("Arrows", level, 3, 0), "accelerate");

        var bouncer = WithSound<Bouncer>(Make("Bouncer", level, 6, 0), "bounce");
        bouncer.gameObject.AddComponent<SphereCollider>();
        bouncer.active = Make("BouncerLight", bouncer.gameObject);
        bouncer.timeActive = 0.3f;

        var door = Make("Door", level, 2, 3).AddComponent<Door>();
        door.gameObject.AddComponent<BoxCollider>();
        door.mainDoor = door.gameObject.AddComponent<SpriteRenderer>();
        var plate = Trigger<ButtonDoor>(Make("ButtonDoor", level, 0, 3), "button");
        plate.door = new[] { door };
        plate.activeButton = Make("PlatePressed", plate.gameObject);
        plate.activeButton.AddComponent<SpriteRenderer>().color = Color.blue;
        plate.passiveButton = Make("PlateUp", plate.gameObject);
        plate.colorDoor = ColorDoor.Blue;

        var pad = Trigger<ClonePlayer>(Make("ClonePad", level, 0, -3), "clone");
        pad.passive = Make("PadReady", pad.gameObject);
        pad.active = Make("PadUsed", pad.gameObject);

        Make("Dent", level, -3, 0).AddComponent<Dent>().playerMask = 1 << PlayerLayer;
        var hole = Make("BlackArea", level, -6, 0);
        hole.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
        hole.AddComponent<BlackArea>().playerMask = 1 << PlayerLayer;

        Console.WriteLine("Level 1 holds:");
        foreach (var piece in built.Where(go => go.transform.parent == level.transform))
            Console.WriteLine("  " + piece.name + " at " + piece.transform.position);
    }

    public static void Build(bool testMode)
    {
        PlayerLoop.Reset();
        built = new List<GameObject>();

        gm = Make("GameplayManager").AddComponent<GameplayManager>();
        gm.backgroundCanvas = Make("Background");
        gm.mainMenuPanel = Make("MainMenu");
        Label("Title", gm.mainMenuPanel, "Maze").gameObject.AddComponent<Gradient>();
        Label("Subtitle", gm.mainMenuPanel, "Roll the ball").gameObject.AddComponent<NicerOutline>();
        gm.selectLevelPanel = Make("SelectLevel");
        gm.rateUsButtonSelectLevel = Make("RateUsButton", gm.selectLevelPanel);
        gm.inGamePanel = Make("InGame");
        gm.levelNumberTextInLevel = Label("LevelNumber", gm.inGamePanel);
        gm.joystickVisual = Make("Joystick", gm.inGamePanel).AddComponent<SimpleJoystick>();
        gm.pausePanel = Make("Pause");
        gm.finishPanel = Make("Finish");
        gm.totalTimeText = Label("TotalTime", gm.finishPanel);
        gm.targetStarTimeTexts = new Text[3];
        gm.starsFinish = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            gm.targetStarTimeTexts[i] = Label("TargetTime" + (i + 1), gm.finishPanel);
            gm.starsFinish[i] = Make("Star" + (i + 1), gm.finishPanel);
            gm.starsFinish[i].AddComponent<DOTweenAnimation>();
        }
        gm.completeGamePanel = Make("CompleteGame");
        gm.rateUsPanel = Make("RateUs");
        gm.closeRateUsButton = Make("CloseRateUs", gm.rateUsPanel).AddComponent<Button>();
        gm.configPanel = Make("Config");
        gm.joysticGameObject = Make("JoystickButton", gm.configPanel);
        gm.joysticGameObject.AddComponent<Button>();
        gm.accelerometrGameObject = Make("AccelerometerButton", gm.configPanel);
        gm.accelerometrGameObject.AddComponent<Button>();
        gm.eachLevelRateUs = 2;

        var levels = new[] { Level(1, 10, 20, 30), Level(2, 15, 30, 45), Level(3, 20, 40, 60) };
        BuildPieces(levels[0].prefab);
        var lm = Make("LevelManager").AddComponent<LevelManager>();
        lm.levelDatas = levels;
        lm.selectLevelItems = levels.Select((l, i) => Label("Item" + (i + 1), gm.selectLevelPanel).gameObject.AddComponent<Button>()).ToArray();
        var sm = Make("SoundManager");
        sm.AddComponent<AudioSource>();
        var sounds = sm.AddComponent<SoundManager>();
        sounds.clickSound = new AudioClip { name = "click" };
        sounds.finishSound = new AudioClip { name = "finish" };
        Make("GameConstructor").AddComponent<GameConstructor>().testMode = testMode;
        Make("CheatcodeManager").AddComponent<CheatcodeManager>();

        foreach (var go in built.Except(levels.Select(l => l.prefab)))
            go.SetActive(true);
        if (testMode)
            UnityEngine.Object.Instantiate(levels[0].prefab).SetActive(true);
    }

    static GameObject Find(string name) =>
        UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.gameObject.name == name)?.gameObject
        ?? throw new ArgumentException("nothing named " + name + " is on show");

    static Transform FirstBall() =>
        UnityEngine.Object.FindObjectOfType<PlayerController>()?.transform ?? throw new ArgumentException("no ball is in play");

    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    public static void Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        var method = typeof(GameplayManager).GetMethod(words[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        int frames = 1;
        try
        {
            if (Enum.TryParse(words[0], out KeyCode key) && Enum.IsDefined(key))
                PlayerLoop.ReleaseKey(key);
            else if (method != null)
                method.Invoke(gm, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Select(p => p.DefaultValue).ToArray(), null);
            else if (words[0] == "click")
            {
                var button = Find(words[1]).GetComponent<Button>();
                if (button && button.interactable) button.onClick.Invoke();
                else Console.WriteLine(words[1] + " can't be clicked");
            }
            else if (words[0] == "move")
                FirstBall().position = new Vector3(Number(words[1]), Number(words[2]));
            else if (words[0] == "push")
                FirstBall().GetComponent<Rigidbody>().velocity = new Vector3(Number(words[1]), Number(words[2]));
            else if (words[0] == "wait")
                frames = Math.Max(1, (int)Math.Ceiling(Number(words[1]) / FrameTime));
            else if (words[0] == "select")
                Find(words[1]).SendMessage("OnDrawGizmosSelected");
            else if (words[0] == "mesh")
            {
                foreach (var v in Mesh(Find(words[1])))
                    Console.WriteLine($"  vertex {v.position} {(Color)v.color}");
            }
            else
            {
                Console.WriteLine("unknown command: " + line);
                return;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            Console.WriteLine("cannot run '" + line + "': " + e.Message);
            return;
        }
        for (int i = 0; i < frames; i++)
            PlayerLoop.RunFrame(FrameTime);
        PrintState();
    }

    // Rebuilds the graphic as the canvas does: a quad the size of its rectangle through each mesh effect.
    public static List<UIVertex> Mesh(GameObject graphic)
    {
        var corners = new[] { new Vector3(0, 0), new Vector3(0, 30), new Vector3(160, 30), new Vector3(160, 0) };
        var quad = new[] { 0, 1, 2, 2, 3, 0 }.Select(i => new UIVertex { position = corners[i], color = Color.white }).ToList();
        var helper = new VertexHelper();
        helper.AddUIVertexTriangleStream(quad);
        foreach (var effect in graphic.GetComponents<BaseMeshEffect>())
            effect.ModifyMesh(helper);
        helper.GetUIVertexStream(quad);
        return quad;
    }

    static void PrintState()
    {
        var panels = new[] { gm.backgroundCanvas, gm.mainMenuPanel, gm.selectLevelPanel, gm.inGamePanel, gm.pausePanel, gm.finishPanel, gm.completeGamePanel, gm.rateUsPanel, gm.configPanel };
        Console.WriteLine($"state {gm.gameState}, timer {gm.timeGame:0.00}, time scale {Time.timeScale}, panels: " +
            string.Join(" ", panels.Where(p => p.activeSelf).Select(p => p.name)));
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            var button = text.GetComponent<Button>();
            Console.WriteLine($"  {text.name}: {text.text}" + (button && !button.interactable ? " (locked)" : ""));
        }
        if (gm.finishPanel.activeSelf)
            Console.WriteLine("  stars: " + gm.starsFinish.Count(s => s.activeSelf));
        foreach (var p in UnityEngine.Object.FindObjectsOfType<PlayerController>())
            Console.WriteLine($"  {p.name} at {p.transform.position}, velocity {p.GetComponent<Rigidbody>().velocity}" + (p.isAlive ? "" : ", dying"));
        foreach (var door in UnityEngine.Object.FindObjectsOfType<Door>())
            Console.WriteLine($"  {door.name} " + (door.GetComponent<Collider>().enabled ? "closed" : "open"));
        foreach (var bouncer in UnityEngine.Object.FindObjectsOfType<Bouncer>())
            Console.WriteLine($"  {bouncer.name} " + (bouncer.active.activeSelf ? "lit" : "dark"));
    }
}
