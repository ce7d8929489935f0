// The host's part: builds the scene, runs frames at Application.targetFrameRate and takes one
// input line at a time from stdin (see README). The end of input quits through Application.Quit.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Threading;
using MyCode;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Set by the "frames N" input; while it is above zero, each frame only counts it down and
        /// reads no input, so N frames pass before the next line is handled.
        /// </summary>
        static int waitFrames;

        public static void Main()
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            // The reader thread fills this queue from stdin, and the main loop drains it.
            // CompleteAdding at end of input makes IsCompleted true once every queued line has
            // been taken.
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            Scene.Build();
            // The last screen a person saw, as the program quits.
            Application.quitting += Show;
            while (EngineLoop.Frame())
            {
                // With "frames 3", the frame that handles it sets 3, the next three frames count
                // down to 0, and the fourth takes the next line. At most one line is handled per
                // frame.
                if (waitFrames > 0) { waitFrames--; continue; }
                if (lines.TryTake(out string input)) Handle(input);
                else if (lines.IsCompleted) Application.Quit();
            }
            // A Unity player ends its threads at exit; NetNew's are foreground.
            Environment.Exit(0);
        }

        static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        public static void Handle(string line)
        {
            // Splits into at most three words, and the third keeps any further spaces. For
            // example, "click A/B Method" gives click, A/B and Method.
            string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            // Everything after the first word, inner spaces kept. For example, "type hello world"
            // gives "hello world".
            string rest = line.Trim().Substring(words[0].Length).Trim();
            try
            {
                switch (words[0])
                {
                    case "frames": waitFrames = int.Parse(rest); break;
                    case "key": Input.Tap(Key(rest)); break;
                    case "hold": Input.Hold(Key(rest)); break;
                    case "release": Input.Release(Key(rest)); break;
                    case "stick":
                        // With fewer than three words, the index fails with
                        // IndexOutOfRangeException. A bad number fails with FormatException. Both
                        // are caught below.
                        Scene.UI.MoveJoyStick.horizontal = Number(words[1]);
                        Scene.UI.MoveJoyStick.vertical = Number(words[2]);
                        break;
                    // When no object has that name, Find gives null and the call throws
                    // NullReferenceException, which the catch below reports.
                    case "press": GameObject.Find(rest).GetComponent<CButton>().OnPointerDown(null); break;
                    case "unpress": GameObject.Find(rest).GetComponent<CButton>().OnPointerUp(null); break;
                    case "click": GameObject.Find(words[1]).SendMessage(words[2]); break;
                    case "type":
                        // The steps follow the order of an edit: the change notice, then the new
                        // text, then the end of the edit.
                        Scene.Board.OnInputChange();
                        Scene.Board.inputField.text = rest;
                        Scene.Board.OnInputEnd();
                        break;
                    case "set": GameObject.Find(words[1]).GetComponent<Slider>().value = Number(words[2]); break;
                    case "show": Show(); break;
                    default: Console.WriteLine("unknown input: " + line); break;
                }
            }
            catch (Exception e) when (e is NullReferenceException || e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("bad input: " + line + " (" + e.Message + ")");
            }
        }

        /// <summary>
        /// The name match ignores case, so "space" and "Space" give the same KeyCode. An unknown
        /// name throws ArgumentException.
        /// </summary>
        static KeyCode Key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);

        /// <summary>Prints every active Text, then the players, cars and dancers.</summary>
        public static void Show()
        {
            foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>())
                if (text.enabled && !string.IsNullOrEmpty(text.text)) Console.WriteLine("[show] text " + Path(text.transform) + ": " + text.text.Replace("\n", " | "));
            foreach (var p in ManagerGame.PlayerList.Values)
                Console.WriteLine($"[show] player {p.name} at {p.transform.position} yaw {p.transform.eulerAngles.y:F0} skin {p.SkinID} mat {p.MatID} weapon {p.WeaponId} hold {p.Hold} onair {p.OnAir} incar {p.InCar}" +
                    (p.HandR.childCount > 0 ? " holding " + p.HandR.GetChild(0).name : ""));
            foreach (var c in ManagerGame.CarList.Values)
                Console.WriteLine($"[show] car {c.name} at {c.transform.position} yaw {c.transform.eulerAngles.y:F0} control {c.IsControl} engine {c.EngineOn}" +
                    string.Concat(c.doorsDic.Values.Where(d => d.SitePlayer != null).Select(d => $" door{d.doorid}: {d.SitePlayer.name}")));
            foreach (var d in StageManager.only.AllDancer.Values)
                Console.WriteLine($"[show] dancer {d.name} at {d.transform.position} dancing {d.isdancing}");
        }

        /// <summary>
        /// Builds the path from the root down by recursion, for example UIManager/JumpButton.
        /// </summary>
        static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }
}
