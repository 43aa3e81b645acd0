using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

// The scene is global, as in the engine, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test as a fresh launch: the scene built through host/'s code, and the game's static
/// state (store controller, run counters) as a new process has it.
/// </summary>
public static class Launch
{
    static readonly Dictionary<FieldInfo, object> initial = Snapshot();

    static Dictionary<FieldInfo, object> Snapshot()
    {
        Dictionary<FieldInfo, object> values = new Dictionary<FieldInfo, object>();
        foreach (Type type in typeof(GameManager).Assembly.GetTypes())
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!field.IsLiteral && !field.IsInitOnly && !type.ContainsGenericParameters)
                {
                    values[field] = field.GetValue(null);
                }
            }
        }
        return values;
    }

    public static Scene Start(RuntimePlatform platform = RuntimePlatform.LinuxPlayer, int seed = 1, string prefsFile = null)
    {
        foreach (KeyValuePair<FieldInfo, object> pair in initial)
        {
            pair.Key.SetValue(null, pair.Value);
        }
        UnityPurchasing.PaysForTests = false;
        Advertisement.ResultForTests = ShowResult.Finished;
        Debug.echo = false;
        Scene scene = Scene.Load(platform, prefsFile);
        scene.gm.rand = new System.Random(seed);
        return scene;
    }

    /// <summary>
    /// Launches and steps until the home screen's buttons have slid up.
    /// </summary>
    public static Scene ToHomeScreen(RuntimePlatform platform = RuntimePlatform.LinuxPlayer, int seed = 1)
    {
        Scene scene = Start(platform, seed);
        Engine.Step(350);
        Assert.Equal(GameManager.GAME_MODE.HOME_SCREEN, scene.gm.mode);
        return scene;
    }

    /// <summary>
    /// Launches to the home screen, puts the named skin on the car when one is given, and drives.
    /// </summary>
    public static Scene Running(string skin = null)
    {
        Scene scene = ToHomeScreen();
        if (skin != null)
        {
            scene.gm.player.SetSkin(skin);
        }
        Drive();
        return scene;
    }

    /// <summary>
    /// Presses above the car on the home screen and lets go, launching a run.
    /// </summary>
    public static void Drive(float x = 540, float y = 1300)
    {
        Input.Press(x, y);
        Engine.Step(3);
        Input.Release();
        Engine.Step(1);
    }

    public static bool Logged(string text)
    {
        return Debug.lines.Exists(line => line.Contains(text));
    }
}
