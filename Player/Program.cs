/*
 * Boots the scenes, then reads one command per input line and turns it into engine frames of 1/60
 * s. `wait` runs a rounded count of frames. `press` runs one frame with the named keys down.
 * `click` sends a method name to every active object's scripts, then runs a frame. `show` prints
 * the game time and the scene. End of input or `quit` ends the loop, and any malformed command
 * prints the usage line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// The start: loads the Home scene and runs frames of 1/60 s from typed commands
const float frame = 1 / 60f;
const string usage = "usage: wait SECONDS | press KEY [KEY...] | click METHOD | show | quit";
Scenes.Boot();
while (true) {
    Console.Write("> ");
    string line = Console.ReadLine();
    if (line == null) {
        break;
    }
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    string command = words.Length > 0 ? words[0].ToLowerInvariant() : "";

    // Keys by KeyCode name, any case
    List<KeyCode> keys = new List<KeyCode>();
    for (int i = 1; command == "press" && i < words.Length; i++) {
        // Enum.TryParse also accepts numbers such as "3", so a word starting with a digit is
        // refused; IsDefined drops numbers outside the enum, such as "-1".
        if (Enum.TryParse(words[i], true, out KeyCode key) && Enum.IsDefined(key) && !char.IsDigit(words[i][0])) {
            keys.Add(key);
        }
    }

    if (command == "quit" && words.Length == 1) {
        break;
    } else if (command == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) && seconds >= 0) {
        // Seconds become a rounded frame count: wait 0.5 gives 0.5 × 60 = 30 frames, while wait
        // 0.005 gives 0.3, which rounds to 0, so no frame runs.
        for (int i = 0; i < Math.Round(seconds / frame); i++) {
            Engine.Frame(frame);
        }
    } else if (command == "press" && keys.Count > 0 && keys.Count == words.Length - 1) {
        Engine.Frame(frame, keys.ToArray());
    } else if (command == "click" && words.Length == 2) {
        Engine.SendAll(words[1]);
        Engine.Frame(frame);
    } else if (command == "show" && words.Length == 1) {
        Console.WriteLine("time " + Engine.time.ToString("0.##", CultureInfo.InvariantCulture) + " s");
        Console.Write(Engine.Print());
    } else {
        Console.WriteLine(usage);
    }
}
