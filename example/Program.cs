// The start: does Unity's part for the game. It builds the game's scene in code, fills the serialized
// fields by reflection as the scene loader does, then runs a frame after each command it reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds every object of the scene in code, with each object inactive until the end, so that all
/// serialized fields are filled before any component wakes.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Objects made with active true, in creation order. Build activates them in that order at its
    /// end and then clears the list.
    /// </summary>
    private static readonly List<GameObject> toActivate = new List<GameObject>();

    /// <summary>
    /// Scene 0. Every object is built inactive and woken once its fields are set, in this order, so
    /// AppEventHandler wakes first as in the game's scene.
    /// </summary>
    public static void Build(int index)
    {
        AppEventHandler appEventHandler = Add<AppEventHandler>("AppEventHandler");
        Add<GameAttribute>("GameAttribute");
        PlayerController player = Add<PlayerController>("Player");
        GameController gameController = Add<GameController>("GameController");
        Add<PatternSystem>("PatternSystem");

        // Panels made with active false never enter toActivate, so they stay hidden until
        // something calls SetActive on them.
        GameObject gui = Make("GUI", null, true);
        GameObject mainMenu = Make("MainMenu", gui, true);
        GameObject saveMe = Make("SaveMe", gui, false);
        GameObject pause = Make("Pause", gui, false);
        GameObject tutorial = Make("Tutorial", gui, false);
        // GameController and GUIController get the same MainMenu and SaveMe objects, so a panel
        // that one of them shows or hides is seen by the other.
        Set(gameController, "player", player, "panelIni", mainMenu, "panelSaveMe", saveMe);
        GUIController guiController = gui.AddComponent<GUIController>();
        Set(gui.AddComponent<GUICallbacks>(), "panelPause", pause, "panelSaveMe", saveMe);
        Set(guiController, "panelIni", mainMenu, "panelSaveMe", saveMe, "panelPause", pause, "panelTutorial", tutorial,
            "panelNews", Make("News", gui, false), "panelReward", Make("Reward", gui, false), "panelRateMe", Make("RateMe", gui, false),
            "panelConsumibles", Make("Consumibles", gui, false), "panelResuming", Make("Resuming", gui, false),
            "highScoreLabel", Label("HighScore", mainMenu, "0"), "mailButton", Make("MailButton", mainMenu, true),
            "freeBoxButton", Make("FreeBoxButton", mainMenu, true));
        // Each network gets a hidden button with a UISprite and a reward label inside it. The
        // field name is the network name with its first letter lowered: GooglePlus gives
        // googlePlusButton and googlePlusRewardLabel.
        foreach (string network in new[] { "Facebook", "Twitter", "GooglePlus", "Weibo" })
        {
            GameObject button = Make(network + "Button", mainMenu, false);
            button.AddComponent<UISprite>();
            string field = char.ToLower(network[0]) + network.Substring(1);
            // The label goes into toActivate, but it stays out of the active hierarchy until its
            // button is activated.
            Set(guiController, field + "Button", button, field + "RewardLabel", Label(network + "Reward", button, ""));
        }

        // The banner is made with no parent and left out of toActivate, so it and its components
        // stay asleep until GUIController.ShowBanner switches it on.
        GameObject banner = Make("ShopBoostBanner", null, false);
        Set(guiController, "shopBoostBanner", banner);
        ShopBoostBannerController bannerController = banner.AddComponent<ShopBoostBannerController>();
        GameObject starterPack = Make("StarterPack", banner, true);
        GameObject boostPack = Make("BoostPack", banner, true);
        Set(bannerController, "starterPack", starterPack, "boostPack", boostPack,
            "starterLimitedOfferController", banner.AddComponent<TimerOfferController>(),
            "starterPackPrice", Label("StarterPrice", starterPack, ""), "boostPackPrice", Label("BoostPrice", boostPack, ""));
        // Fills the ten amount fields in pairs. For example, Coins sets starterPackCoinsAmount and
        // boostPackCoinsAmount to labels under their own pack objects.
        foreach (string amount in new[] { "Impulses", "Shields", "Multipliers", "Coins", "Bucks" })
        {
            Set(bannerController, "starterPack" + amount + "Amount", Label("Starter" + amount, starterPack, ""),
                "boostPack" + amount + "Amount", Label("Boost" + amount, boostPack, ""));
        }

        Add<ShopCharacter>("Shop");
        Add<Missions>("Missions");
        SoundManager soundManager = Add<SoundManager>("SoundManager");
        // The sounds array holds one AudioSource, which sits on an active child of the
        // SoundManager object.
        Set(soundManager, "sounds", new[] { Make("BuyClick", soundManager.gameObject, true).AddComponent<AudioSource>() });

        SocialRewardController socialReward = Add<SocialRewardController>("SocialReward");
        Set(socialReward, "rewardClaimedParticles", Make("RewardParticles", socialReward.gameObject, true));
        DebugController debug = Add<DebugController>("Debug");
        Set(debug, "currentLanguageLabel", Label("Language", debug.gameObject, ""));

        CarouselPromotionsViewController carousel = Add<CarouselPromotionsViewController>("Carousel");
        Make("CarouselView", Make("UI Root", carousel.gameObject, true), true).AddComponent<Camera>();

        PoliceSiren siren = Add<PoliceSiren>("PoliceCar");
        // PoliceSiren's light fields are public, so they are assigned directly rather than through
        // Set.
        siren.blueLight = Make("BlueLight", siren.gameObject, true);
        siren.blueLight.AddComponent<LensFlare>();
        siren.redLight = Make("RedLight", siren.gameObject, true);
        siren.redLight.AddComponent<LensFlare>();
        Add<WheelRotation>("Wheel").transform.position = new Vector3(0f, 0f, 10f);

        // Activation runs only after every Set call, so no Awake sees an unset field. Clearing the
        // list keeps a second Build call from activating this call's objects again.
        foreach (GameObject gameObject in toActivate)
        {
            gameObject.SetActive(true);
        }
        toActivate.Clear();
    }

    /// <summary>
    /// Every object starts inactive, so components added to it do not wake yet. The active argument
    /// only decides whether Build switches the object on at the end.
    /// </summary>
    private static GameObject Make(string name, GameObject parent, bool active)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.SetActive(false);
        if (parent != null)
        {
            gameObject.transform.parent = parent.transform;
        }
        if (active)
        {
            toActivate.Add(gameObject);
        }
        return gameObject;
    }

    private static T Add<T>(string name) where T : MonoBehaviour, new()
    {
        return Make(name, null, true).AddComponent<T>();
    }

    private static UILabel Label(string name, GameObject parent, string text)
    {
        UILabel label = Make(name, parent, true).AddComponent<UILabel>();
        label.text = text;
        return label;
    }

    /// <summary>Sets serialized fields, private ones too, by name and value pairs.</summary>
    private static void Set(object component, params object[] fieldsAndValues)
    {
        // Arguments alternate name, value, name, value. GetField looks on the runtime type, so a
        // private field declared in a base class is not found. A name with no match gives null,
        // and the SetValue call on it then throws.
        for (int i = 0; i < fieldsAndValues.Length; i += 2)
        {
            FieldInfo field = component.GetType().GetField((string)fieldsAndValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            field.SetValue(component, fieldsAndValues[i + 1]);
        }
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        // The optional first argument must name a RuntimePlatform member. Enum.Parse throws on any
        // other text before the scene is built.
        if (args.Length > 0)
        {
            Engine.Platform = Enum.Parse<RuntimePlatform>(args[0]);
        }
        Engine.SceneBuilder = Scene.Build;
        Scene.Build(0);
        Engine.Frame();
        string line;
        // QuitRequested is tested before reading, so no further line is read once a command has
        // asked to quit. End of input also ends the loop.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // Blank or all-space lines are skipped without being echoed.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            Console.WriteLine("> " + line);
            try
            {
                Run(words);
            }
            catch (Exception e)
            {
                // A failure in one command is reported and the loop goes on. Exceptions thrown
                // inside a method reached through Invoke arrive wrapped, so the inner message is
                // printed when there is one.
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
        // Sent once, whether the loop ended through quit or at end of input.
        Engine.SendToAll("OnApplicationQuit");
    }

    /// <summary>
    /// Most commands break to the single Engine.Frame at the end. The commands frames, quit and the
    /// help text return without it, so "frames 3" runs exactly three frames.
    /// </summary>
    private static void Run(string[] words)
    {
        switch (words[0])
        {
            case "frames":
                // The count is parsed on every pass, and a missing count throws, which Main
                // reports. The loop stops early if a frame requests quit.
                for (int i = 0; i < int.Parse(words[1]) && !Engine.QuitRequested; i++)
                {
                    Engine.Frame();
                }
                return;
            case "click":
                Click(Find(words[1]), words[2], words.Skip(3).ToArray());
                break;
            case "key":
                Engine.PressKey(Enum.Parse<KeyCode>(words[1]));
                break;
            case "pause":
            case "resume":
                // "pause" sends true and "resume" sends false.
                Engine.SendToAll("OnApplicationPause", words[0] == "pause");
                break;
            case "activate":
            case "deactivate":
                Find(words[1]).SetActive(words[0] == "activate");
                break;
            case "show":
                // Lists the objects that are active in the hierarchy, in SceneObjects order,
                // adding the label text when the object has a UILabel.
                foreach (GameObject gameObject in Engine.SceneObjects.Where(o => o.activeInHierarchy))
                {
                    UILabel label = gameObject.GetComponent<UILabel>();
                    Console.WriteLine("  " + gameObject.name + (label != null ? ": " + label.text : ""));
                }
                break;
            case "quit":
                Engine.QuitRequested = true;
                return;
            default:
                Console.WriteLine("commands: frames N, click OBJECT METHOD [ARGS], key Escape, pause, resume, activate OBJECT, deactivate OBJECT, show, quit");
                return;
        }
        Engine.Frame();
    }

    private static GameObject Find(string name)
    {
        // If several objects share the name, the last one in SceneObjects is taken.
        GameObject found = Engine.SceneObjects.LastOrDefault(o => o.name == name);
        if (found == null)
        {
            throw new ArgumentException("no object " + name);
        }
        return found;
    }

    /// <summary>Calls a public method of a component on the object, as a tapped button does.</summary>
    private static void Click(GameObject gameObject, string methodName, string[] args)
    {
        // The first component, in GetComponents order, with a public method of that name is
        // called, and later components are not tried. For example, "click GUI SetHighScore 42"
        // converts "42" to the int 42 on GUIController and sets the high-score label to "42".
        // Missing arguments take the parameter's default value, and extra ones are ignored.
        foreach (Component component in gameObject.GetComponents<Component>())
        {
            MethodInfo method = component.GetType().GetMethod(methodName);
            if (method != null)
            {
                ParameterInfo[] parameters = method.GetParameters();
                object[] values = parameters.Select((p, i) => i < args.Length ? Parse(args[i], p.ParameterType) : p.DefaultValue).ToArray();
                method.Invoke(component, values);
                return;
            }
        }
        throw new ArgumentException(gameObject.name + " has no method " + methodName);
    }

    private static object Parse(string text, Type type)
    {
        // Enum parameters are matched by member name. Other parameter types convert with the
        // invariant culture, so "1.5" reads as one and a half on any machine.
        return type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
    }
}
