// The example's entry point: loads a scene by name, runs frames at 60 a second, plays an input file and prints dumps.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Reads command-line arguments into a scene name, a random seed, a frame count and an optional
    /// input file, and turns each input line into an action tied to a frame number. After Host
    /// boots the scene (which itself runs frame 1), the loop visits f = 1, 2, … up to the frame
    /// count. At each f it stops if the game has quit, fires that frame's actions, then runs one
    /// more frame unless the count is reached. So actions for frame f act in frame f + 1, and the
    /// default of 600 means Boot's frame plus 599 more. A final dump and the number of frames run
    /// are printed, while argument and input errors go to stderr with exit code 2.
    /// </summary>
    public static class Program
    {
        const string Usage = "usage: Example [Scene] [--seed N] [--frames N] [--input FILE]";

        /// <summary>Exit codes: 0 ran (also when the scene has no setup yet), 2 bad arguments or input file.</summary>
        public static int Main(string[] args)
        {
            // These defaults hold when no scene or option is given; a second scene name is
            // rejected rather than overriding the first.
            string scene = "Mobile_TitleScreen", input = null;
            int seed = 1, frames = 600;
            bool sceneGiven = false;
            for (int i = 0; i < args.Length; i++)
            {
                string a = args[i];
                // Each option takes the next argument as its value, so i is advanced past it and
                // that value is never read as a scene name.
                if (a == "--seed" || a == "--frames" || a == "--input")
                {
                    // An option with nothing after it is rejected here, so args[++i] below stays
                    // in range.
                    if (i + 1 >= args.Length) return Fail(a + " needs a value\n" + Usage);
                    string v = args[++i];
                    if (a == "--input") input = v;
                    else if (!int.TryParse(v, out int n) || (a == "--frames" && n < 1)) return Fail(a + " needs a whole number" + (a == "--frames" ? " of at least 1" : "") + ", not '" + v + "'");
                    else if (a == "--seed") seed = n; else frames = n;
                }
                else if (a.StartsWith("-") || sceneGiven) return Fail("unexpected argument '" + a + "'\n" + Usage);
                else { scene = a; sceneGiven = true; }
            }

            // Several events may share a frame; Where keeps file order, so they fire in the order
            // the file lists them.
            var events = new List<(int frame, Action act)>();
            if (input != null)
            {
                if (!File.Exists(input)) return Fail("input file '" + input + "' not found");
                string[] lines = File.ReadAllLines(input);
                for (int n = 0; n < lines.Length; n++)
                {
                    string error = ParseLine(lines[n], events);
                    // Errors report the 1-based line number and the trimmed line, and the run
                    // stops before booting anything.
                    if (error != null) return Fail(input + ":" + (n + 1) + ": " + error + ": '" + lines[n].Trim() + "'");
                }
            }

            // Sets the prefs file variable to player.prefs beside the program only when the
            // environment leaves it unset or empty.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_PREFS_FILE")))
                Environment.SetEnvironmentVariable("GAME_PREFS_FILE", Path.Combine(AppContext.BaseDirectory, "player.prefs"));

            Host.Boot(scene, seed);
            // An unknown scene is not an error: the run still goes on and exits 0, after listing
            // the known scenes or "(none)".
            if (!Engine.HasScene(scene))
                Console.WriteLine("no setup for scene '" + scene + "' yet; known scenes: " + string.Join(", ", Host.KnownScenes().DefaultIfEmpty("(none)")));
            // At the top of pass f, exactly f frames have run, so on quitting, setting frames to f
            // makes the count printed below match.
            for (int f = 1; ; f++)
            {
                // The game quit (Application.Quit) in the frame just run: the run ends there, as the player does.
                if (Application.hasQuit) { frames = f; break; }
                // Events for a frame past the last one visited never fire, and frame 0 lines were
                // moved to 1 when parsed.
                foreach (var e in events.Where(e => e.frame == f)) e.act();
                // Breaking before Run keeps the total at frames: with --frames 1, only Boot's
                // frame runs, and frame-1 events still fire before the dump.
                if (f >= frames) break;
                Host.Run(1);
            }
            Console.Write(Host.Dump());
            if (Application.hasQuit) Console.WriteLine("the game quit");
            Console.WriteLine("ran " + frames + " frames");
            return 0;
        }

        /// <summary>Reads `&lt;frame&gt; press|release &lt;KeyCode&gt;`, `&lt;frame&gt; click [x y]`, `&lt;frame&gt; pad &lt;InputControlType&gt;`, `&lt;frame&gt; dump`; returns an error or null.</summary>
        static string ParseLine(string line, List<(int, Action)> events)
        {
            // Text after '#' is dropped, and a null separator array splits on any whitespace, with
            // runs of it collapsed.
            string[] words = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Blank and comment-only lines add nothing and are not errors.
            if (words.Length == 0) return null;
            if (!int.TryParse(words[0], out int frame) || frame < 0) return "the line must start with a frame number";
            // Frame 0 becomes 1, the first frame the main loop checks.
            frame = Math.Max(frame, 1);
            string cmd = words.Length > 1 ? words[1].ToLowerInvariant() : "";
            // Example: "30 click 12 8" has four words, so args is 2; "30 click" has none and
            // passes only through the click check below; "30 click 12" has args 0 and three words,
            // so the length check rejects it.
            int args = cmd == "press" || cmd == "release" || cmd == "pad" ? 1 : cmd == "click" && words.Length == 4 ? 2 : 0;
            if (cmd != "dump" && cmd != "click" && args == 0) return "unknown command (use press, release, click, pad or dump)";
            if (words.Length != 2 + args) return cmd + (args == 1 ? " takes one name" : cmd == "click" ? " takes nothing or a point x y" : " takes nothing more");
            if (cmd == "dump") events.Add((frame, () => Console.Write(Host.Dump())));
            else if (cmd == "click")
            {
                Vector2? at = null;
                if (args == 2)
                {
                    // Invariant culture makes "1.5" parse as one and a half whatever the machine's
                    // locale.
                    if (!float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                        || !float.TryParse(words[3], NumberStyles.Float, CultureInfo.InvariantCulture, out float y)) return "click takes a point x y in numbers";
                    at = new Vector2(x, y);
                }
                events.Add((frame, () => Host.Click(at)));
            }
            else if (cmd == "pad")
            {
                if (!TryName(words[2], out InControl.InputControlType c)) return "unknown InputControlType '" + words[2] + "'";
                events.Add((frame, () => Host.Pad(c)));
            }
            else
            {
                if (!TryName(words[2], out KeyCode k)) return "unknown KeyCode '" + words[2] + "'";
                // A pressed key stays down until a later release line, unlike click and pad, which
                // let go by themselves.
                events.Add((frame, cmd == "press" ? () => Host.Press(k) : () => Host.Release(k)));
            }
            return null;
        }

        /// <summary>
        /// Names match ignoring case; "32" or "-1" would parse as values, so leading digits and
        /// minus are refused, and undefined values fail. name[0] exists because words never holds
        /// empty entries.
        /// </summary>
        static bool TryName<T>(string name, out T value) where T : struct, Enum
            => Enum.TryParse(name, true, out value) && !char.IsDigit(name[0]) && name[0] != '-' && Enum.IsDefined(value);

        /// <summary>
        /// Prints the message to stderr and yields exit code 2 for Main to return.
        /// </summary>
        static int Fail(string message)
        {
            Console.Error.WriteLine(message);
            return 2;
        }
    }
}
