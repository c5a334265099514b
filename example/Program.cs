/*
 * Runs the game as a text program. It builds the main menu with one frame, then reads lines whose
 * first word is a frame count and whose other words are the inputs to hold, and runs that many
 * frames. During those frames it prints the race HUD message each time it changes, stamped with
 * the time at the end of that frame, and after each line it prints a status line. Hold and Find
 * are also used by the tests.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The host: loads the main menu, runs frames with the input read from standard input and prints
/// what a player would see.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene(0);
        // A load only takes effect at the end of a frame, so this frame builds the menu; it is not
        // counted in the printed time.
        PlayerLoop.Frame();
        int frames = 0;
        string message = "", line;
        while (!Application.hasQuit && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // A blank line runs nothing; a first word that is not a whole number makes int.Parse
            // throw.
            if (words.Length == 0) continue;
            Hold(words.Skip(1).ToArray());
            // Quitting stops both loops. Example: "50 Thrust=1" as the first line runs 50 frames
            // holding Thrust at 1, then prints a status stamped 1.00s.
            for (int i = int.Parse(words[0]); i > 0 && !Application.hasQuit; i--, frames++)
            {
                PlayerLoop.Frame();
                manager_menu menu = Find<manager_menu>();
                string shown = menu.isRace ? menu.hudMsg[0].text : "";
                if (shown != message) Console.WriteLine($"{(frames + 1) * 0.02f:0.00}s message \"{shown}\"");
                message = shown;
            }
            Console.WriteLine(Status(frames));
        }
    }

    // Holds the axes (Name=value), buttons and keys given, and lets go of all others.
    public static void Hold(params string[] input)
    {
        // Each call replaces all input, so a line's inputs last only for that line's frames; a
        // word such as "a=b=c" splits into three parts and is held as a button name.
        Input.axes.Clear();
        Input.held.Clear();
        foreach (string word in input)
        {
            string[] pair = word.Split('=');
            if (pair.Length == 2) Input.axes[pair[0]] = float.Parse(pair[1], CultureInfo.InvariantCulture);
            else Input.held.Add(word);
        }
    }

    /// <summary>
    /// Only components on active objects are searched; when none matches, a class type gives null.
    /// </summary>
    public static T Find<T>() => Object.FindObjectsOfType<T>().FirstOrDefault();

    static string Status(int frames)
    {
        manager_menu menu = Find<manager_menu>();
        string s = $"{frames * 0.02f:0.00}s scene {SceneManager.loadedScene} | camera {Find<Camera>()?.gameObject.name ?? "-"}";
        if (menu.fader != null) s += $" | fade {menu.fader.color.a:0.00}";
        if (menu.isRace) s += " | hud " + string.Join(" ", menu.hudMsg.Concat(menu.hudTimer).Concat(menu.hudSpeed).Select(t => $"\"{t.text}\""));
        // An item counts as lit only when its image colour equals its hover colour exactly.
        menu_item lit = Object.FindObjectsOfType<menu_item>().FirstOrDefault(i => i.img.color.Equals(i.colorHover));
        s += $" | item {lit?.title ?? "-"}";
        if (menu.menuPause != null) s += menu.menuPause.activeSelf ? " | pause menu shown" : " | pause menu hidden";
        s += $" | cursor ({menu.cur.anchoredPosition3D.x:0}, {menu.cur.anchoredPosition3D.y:0})";
        CarController car = Find<CarController>();
        // The heading is wrapped into 0 to 360 before rounding: -90 gives (-90 + 360) % 360 = 270.
        if (car != null) s += $" | boat {car.transform.position} heading {(car.transform.eulerAngles.y % 360f + 360f) % 360f:0} speed {car.rigidBody.velocity.magnitude:0.0}";
        return s + (Application.hasQuit ? " | quit" : "");
    }
}
