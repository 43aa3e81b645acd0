// The start: builds the scene, then runs the engine stand-in's loop from commands typed one a line:
// step N, press X Y, release, click Type.Method, lanes, quit. A status line follows each command.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        // The first argument names a RuntimePlatform member in any letter case, such as
        // linuxplayer; a name outside the enum makes Enum.Parse throw before any scene is built.
        // Without arguments the scene runs as LinuxPlayer.
        RuntimePlatform platform = args.Length > 0 ? Enum.Parse<RuntimePlatform>(args[0], true) : RuntimePlatform.LinuxPlayer;
        Scene scene = Scene.Load(platform, "playerprefs.txt");
        Console.WriteLine(Status(scene));
        string line;
        // ReadLine returns null at end of input, which ends the loop and the program just as quit
        // does.
        while ((line = Console.ReadLine()) != null)
        {
            // RemoveEmptyEntries lets words be separated by several spaces; a blank line gives no
            // words and is skipped without a status line.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            switch (words[0])
            {
                case "step":
                    // A bare step advances one step; a count that is not an integer throws.
                    Engine.Step(words.Length > 1 ? int.Parse(words[1], CultureInfo.InvariantCulture) : 1);
                    break;
                case "press":
                    // Both coordinates are required and use a dot as decimal separator; press with
                    // fewer than two numbers throws.
                    Input.Press(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                    break;
                case "release":
                    Input.Release();
                    break;
                case "click":
                    Click(scene, words[1]);
                    break;
                case "lanes":
                    Console.WriteLine(Lanes(scene.gm));
                    break;
                case "quit":
                    return;
                default:
                    Console.WriteLine("commands: step N, press X Y, release, click Type.Method, lanes, quit");
                    // Only unknown words reach here; continue skips the status line, while every
                    // other command, lanes included, breaks out of the switch to print it.
                    continue;
            }
            Console.WriteLine(Status(scene));
        }
    }

    /// <summary>
    /// Calls a method of the scene's component, as a UI button linked in the inspector does.
    /// </summary>
    static void Click(Scene scene, string target)
    {
        string[] parts = target.Split('.');
        // The target must hold exactly one dot, the type name must be a key that Scene.Add
        // registered, and that type must have a public method of that name with no parameters;
        // otherwise the miss is reported instead of thrown.
        if (parts.Length != 2 || !scene.scripts.TryGetValue(parts[0], out MonoBehaviour script) || script.GetType().GetMethod(parts[1], Type.EmptyTypes) == null)
        {
            Console.WriteLine("no such button: " + target);
            return;
        }
        script.GetType().GetMethod(parts[1], Type.EmptyTypes).Invoke(script, null);
    }

    /// <summary>
    /// Each live lane in order: its tag, z and its items counted by name.
    /// </summary>
    public static string Lanes(GameManager gm)
    {
        List<string> rows = new List<string>();
        foreach (GameObject lane in gm.lanes)
        {
            // Names lose (Clone) so copies group under their template's name, e.g. two copies of
            // compact print compact x2.
            IEnumerable<string> items = lane.GetComponent<ItemManager>().items.GroupBy(item => item.name.Replace("(Clone)", ""))
                .Select(group => group.Key + " x" + group.Count());
            rows.Add(string.Format(CultureInfo.InvariantCulture, "{0} z={1:0.0} {2}", lane.tag, lane.transform.position.z, string.Join(", ", items)));
        }
        return string.Join("\n", rows);
    }

    public static string Status(Scene scene)
    {
        GameManager gm = scene.gm;
        // Label only ever adds Text or TextMeshProUGUI, so any text that is not Text is read as
        // TextMeshProUGUI.
        IEnumerable<string> texts = scene.texts.Where(text => text.gameObject.activeInHierarchy)
            .Select(text => text.name + " \"" + (text is Text t ? t.text : ((TextMeshProUGUI)text).text) + "\"");
        IEnumerable<string> screens = scene.screens.Where(screen => screen.activeInHierarchy).Select(screen => screen.name);
        return string.Format(CultureInfo.InvariantCulture, "t={0:0.00} mode={1} player={2} at {3} timeScale={4} | {5} | {6}",
            Time.time, gm.mode, gm.player.mode, gm.player.transform.position, Time.timeScale, string.Join(", ", texts), string.Join(", ", screens));
    }
}
