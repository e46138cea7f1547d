/*
 * Simulates a fresh launch of the app and gives tests short helpers to run frames, find scene
 * objects, read labels, fake bridge answers and put the game into a run. Start clears the engine,
 * the bridge, the saved prefs and three private statics of the game, so each launch begins as if
 * it were the first one in the process. Engine, Bridge and PlayerPrefs are shared statics, so the
 * assembly turns off parallel test runs.
 */
using System;
using System.Linq;
using System.Reflection;
using AlleTro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as a new launch of the app would, through the example's scene builder.</summary>
public static class Play
{
    /// <summary>
    /// The before callback runs after every reset but ahead of the scene build, so it can seed
    /// saved data, prices or paid marks for startup to read; keepData skips only the prefs wipe.
    /// </summary>
    public static void Start(RuntimePlatform platform = RuntimePlatform.Android, Action before = null, bool keepData = false)
    {
        Engine.Clear();
        Bridge.Reset();
        if (!keepData)
        {
            PlayerPrefs.DeleteAll();
        }
        SetStatic(typeof(AppEventHandler), "listnersAddedBilling", false);
        SetStatic(typeof(AppEventHandler), "totalTime", 0f);
        SetStatic(typeof(Purchases.PurchasesManager), "instance", null);
        Engine.Platform = platform;
        Engine.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Engine.QuitRequested = false;
        if (before != null)
        {
            before();
        }
        // Storing the builder lets a later reload rebuild the scene, and the one frame run after
        // the build lets first-frame startup work happen before the test checks anything.
        Engine.SceneBuilder = Scene.Build;
        Scene.Build(0);
        Engine.Frame();
    }

    static void SetStatic(Type type, string field, object value)
    {
        // GetField returns null when no such private static field exists, so SetValue then throws.
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame();
        }
    }

    public static GameObject Find(string name)
    {
        // Takes the last match, so after a reload the newest copy is found; returns null when no
        // object has the name.
        return Engine.SceneObjects.LastOrDefault(o => o.name == name);
    }

    public static string Text(string name)
    {
        // Unlike Find, this throws when the object is absent.
        return Find(name).GetComponent<UILabel>().text;
    }

    /// <summary>The store, sign-in or ad network answering: raises the bridge's event.</summary>
    public static void Store(string bridgeEvent, params object[] args)
    {
        ((Delegate)typeof(Bridge).GetField(bridgeEvent, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).DynamicInvoke(args);
    }

    public static void Playing(bool saveMe = false)
    {
        GameAttribute.gameAttribute.isPlaying = true;
        // Life 0 with the save-me screen open is the state the save-me tests begin from.
        GameAttribute.gameAttribute.life = saveMe ? 0f : 1f;
        Find("MainMenu").SetActive(false);
        Find("SaveMe").SetActive(saveMe);
    }

    public static int Calls(string call)
    {
        // Matches by prefix, so a short call string counts every call that begins with it.
        return Bridge.Calls.Count(c => c.StartsWith(call));
    }
}
