// The start: it does the Unity engine's part and no more. It builds each scene's objects as the
// game's scenes hold them, runs frames, and passes on taps, keys, the Android side's messages and
// collisions; at the end it quits as the engine does and prints what a person would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Start
{
    /// <summary>
    /// Commands run in argument order; then Quit runs each live script's OnApplicationQuit and
    /// saves PlayerPrefs before Report prints, so the report shows what quitting changed.
    /// </summary>
    public static void Main(string[] args)
    {
        Launch();
        foreach (var command in args) Do(command);
        Engine.Quit();
        Report();
    }

    public static void Launch()
    {
        // This must be set before Engine.Launch, whose first Step calls BuildScene to fill the
        // home scene.
        Engine.BuildScene = Scenes.Build;
        Engine.Launch(Constant.HomeScreen);
    }

    // Object.Method[:value], wait:S, key:NAME, tap:X,Y or crash:A,B; each is followed by one frame.
    public static void Do(string command)
    {
        // The verb is everything before the first colon and the value everything after it, or null
        // without a colon: "MainMenu.OnLevelPressed:3" gives the value "3", which Engine.Call
        // later converts to the method's parameter type.
        int colon = command.IndexOf(':');
        string verb = colon < 0 ? command : command.Substring(0, colon), value = colon < 0 ? null : command.Substring(colon + 1);
        var pair = value?.Split(',');
        // wait, key and tap return before the Step at the end because they run their own frames;
        // wait:1 runs Math.Round(1 / 0.05) = 20 of them.
        if (verb == "wait") { Engine.Run(float.Parse(value, CultureInfo.InvariantCulture)); return; }
        if (verb == "key") { Engine.Press(Enum.Parse<KeyCode>(value)); return; }
        if (verb == "tap") { Engine.Tap(float.Parse(pair[0], CultureInfo.InvariantCulture), float.Parse(pair[1], CultureInfo.InvariantCulture)); return; }
        if (verb == "crash")
        {
            // Both objects must be active; each then receives the other as its collision partner,
            // the first named object first.
            GameObject a = Find(pair[0]), b = Find(pair[1]);
            if (a && b)
            {
                a.SendMessage("OnCollisionEnter", new Collision(b));
                b.SendMessage("OnCollisionEnter", new Collision(a));
            }
        }
        else
        {
            // Without a dot, dot is -1, so the whole verb becomes the method and the object name
            // is empty.
            int dot = verb.IndexOf('.');
            string method = verb.Substring(dot + 1);
            // Purchases are answered by the billing service alone.
            if (typeof(IGSSInAppPurchases).GetMethod(method) != null)
                Console.WriteLine("refused: " + method + " is the billing service's answer");
            else
                Find(verb.Substring(0, Math.Max(dot, 0)))?.SendMessage(method, value);
        }
        // This is the frame after a crash or a method call; a scene load that the command asked
        // for takes effect in it.
        Engine.Step();
    }

    /// <summary>
    /// GameObject.Find sees only objects active in the hierarchy; a miss is printed and gives null,
    /// which the crash check and the ?. call in Do both skip.
    /// </summary>
    private static GameObject Find(string name)
    {
        var go = GameObject.Find(name);
        if (!go) Console.WriteLine("no active object " + name);
        return go;
    }

    /// <summary>
    /// Prints the active scene, one line per object active in the hierarchy, then the GUI lines
    /// drawn in the last frame's OnGUI.
    /// </summary>
    private static void Report()
    {
        Console.WriteLine("scene " + Engine.ActiveScene);
        foreach (var o in Engine.Objects.Where(o => o.activeInHierarchy))
        {
            var line = o.name + " " + o.transform.position + " y " + o.transform.eulerAngles.y.ToString("0.#", CultureInfo.InvariantCulture);
            var sounds = o.GetComponents<AudioSource>();
            foreach (var c in o.GetComponents<Behaviour>())
            {
                if (c is Text t) line += " text \"" + t.text + "\"";
                if (c is HealthScript h) line += " health " + h.health;
                if (c is Button b && !b.interactable) line += " not-interactable";
                // The index is the source's place among the object's own AudioSources, which tells
                // apart the 38 sources on the Sound object.
                if (c is AudioSource s && s.isPlaying) line += " playing " + Array.IndexOf(sounds, s);
                if (!c.enabled) line += " disabled " + c.GetType().Name;
            }
            Console.WriteLine(line);
        }
        foreach (var d in Engine.Drawn) Console.WriteLine("gui " + d);
    }
}

// Each scene that the code names, as the game's scene holds it.
public static class Scenes
{
    /// <summary>
    /// Menu fields with these names start inactive; every other field's object starts active.
    /// </summary>
    private static readonly string[] Hidden = { "InAppsScreen", "UnlockDialog", "Episode", "LevelupDialog", "rateUs",
        "EpisodeLevel1", "EpisodeLevel2", "EpisodeLevel3", "SettingDown", "SettingBG", "Setting" };

    /// <summary>
    /// Maps each child to its parent; Home re-parents each child, so hiding the parent hides the
    /// child too: SoundON shows only while Setting is active.
    /// </summary>
    private static readonly Dictionary<string, string> Parent = new Dictionary<string, string>
    {
        ["Episode1"] = "Episode", ["Episode2"] = "Episode", ["Episode3"] = "Episode", ["UnlockLevelValue"] = "UnlockDialog",
        ["unlockAllLevelEpisode01"] = "EpisodeLevel1", ["unlockAllLevelEpisode02"] = "EpisodeLevel2",
        ["unlockAllLevelEpisode03"] = "EpisodeLevel3", ["SoundON"] = "Setting", ["SoundOff"] = "Setting",
        ["MusicON"] = "Setting", ["MusicOFF"] = "Setting",
    };

    public static void Build(string scene)
    {
        // Only these three scene names are built; any other leaves the scene holding just the
        // persistent objects.
        if (scene == Constant.HomeScreen) Home();
        else if (scene == Constant.LoadingScreen) Loading();
        else if (scene == Constant.GameplayScreen) Gameplay();
    }

    private static GameObject Obj(string name, Transform parent = null, string tag = "Untagged", bool active = true)
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.SetParent(parent);
        go.SetActive(active);
        return go;
    }

    private static void Home()
    {
        var sound = Obj("Sound", tag: "Sound");
        // The 38 AudioSources sit on the Sound object itself, indexed 0 to 37 in the order they
        // were added.
        sound.AddComponent<SoundManager>().sounds = Enumerable.Range(0, 38).Select(i => sound.AddComponent<AudioSource>()).ToArray();

        // A plain object for each field of the menu, named after it.
        var canvas = Obj("MainMenu");
        var menu = canvas.AddComponent<MainMenuScript>();
        var fields = typeof(MainMenuScript).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        // All objects are made before any re-parenting, since a field's parent may come later in
        // the field order.
        var made = fields.ToDictionary(f => f.Name, f => Obj(f.Name, canvas.transform, active: !Hidden.Contains(f.Name)));
        foreach (var f in fields)
        {
            var go = made[f.Name];
            if (Parent.ContainsKey(f.Name)) go.transform.SetParent(made[Parent[f.Name]].transform);
            // Each field gets what its type asks for: the object, its Transform, a new Text, or
            // otherwise a new Image.
            f.SetValue(menu, f.FieldType == typeof(GameObject) ? go : f.FieldType == typeof(Transform) ? go.transform
                : f.FieldType == typeof(Text) ? go.AddComponent<Text>() : (object)go.AddComponent<Image>());
        }
        made["MenuMusic"].AddComponent<AudioSource>();
        // Only RemoveAds and Episode1 start interactable; Episode2 and Episode3 start locked.
        foreach (var name in new[] { "RemoveAds", "Episode1", "Episode2", "Episode3" })
            made[name].AddComponent<Button>().interactable = name == "RemoveAds" || name == "Episode1";

        // The lock over each level button, inside its episode's level screen: Lock<episode>_<slot>.
        for (int e = 1; e <= 3; e++)
            for (int slot = 1; slot <= 10; slot++)
            {
                var levelLock = Obj("Lock" + e + "_" + slot, made["EpisodeLevel" + e].transform).AddComponent<LockedButtonController>();
                // This is the slot within the episode, 1 to 10, not the overall level; the three
                // flags tell which episode the lock is in.
                levelLock.level = slot;
                levelLock.menu = menu;
                levelLock.IsSmallLevel = e == 1;
                levelLock.IsMediumLevel = e == 2;
                levelLock.IsHighLevel = e == 3;
            }

        var another = Obj("AnotherCar");
        another.transform.position = new Vector3(10, 0, 30);
        var car = Obj("Car");
        car.AddComponent<RCC_AICarController>();
        car.AddComponent<RCC_CarControllerV3>();
        car.AddComponent<MainMenu3D>().AnotherCar = another;
        Obj("Menu", tag: "Menu").AddComponent<Animator>().enabled = false;
        var camera = Obj("Main Camera", tag: "MainCamera");
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 12, -20);
        var follow = camera.AddComponent<SmoothFollowMainMenu>();
        follow.target = new[] { car.transform, another.transform };
        follow.extraTarget = Obj("MenuView").transform;
        follow.extraTarget.position = new Vector3(0, 0, 60);
        Obj("Prop").AddComponent<SimpleRotate>();
    }

    private static void Loading()
    {
        var loading = Obj("Loading").AddComponent<Loading>();
        loading.LoadingFiller = Obj("LoadingFiller", loading.transform).AddComponent<Image>();
    }

    private static void Gameplay()
    {
        var levels = Obj("Levels", active: false);
        var loader = Obj("LevelLoader").AddComponent<LevelLoader>();
        loader.levelsArray = Enumerable.Range(1, 30).Select(i => Obj("Level" + i, levels.transform).transform).ToArray();
        // Level i's player start is (i * 100, 0, 0), so level 3 gives (300, 0, 0).
        loader.PlayerPOs = Enumerable.Range(1, 30).Select(i => new Vector3(i * 100, 0, 0)).ToArray();
        Obj("Player", tag: "Player").AddComponent<HealthScript>();
        var drum = Obj("Drum", tag: "Drum").AddComponent<ProbesDamage>();
        drum.Explosion = Obj("Explosion", drum.transform, active: false);
    }
}
