// Stand-in for the Unity player: builds the scene, runs frames in real time and takes the player's taps and keys typed on stdin.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class Program
    {
        /// <summary>
        /// Each frame advances game time by a fixed 1/30 s and the loop sleeps to keep pace with
        /// the wall clock, whereas Unity's Time.deltaTime follows the measured length of each
        /// frame.
        /// </summary>
        const float FrameTime = 1f / 30;

        public static int Main(string[] args)
        {
            string server = "", data = Path.Combine(Path.GetTempPath(), "lifegame-data"), installed = "";
            bool grant = false;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--server": server = args[++i]; break;
                    case "--data": data = args[++i]; break;
                    case "--grant": grant = true; break;
                    case "--installed": installed = args[++i]; break;
                    default: Console.Error.WriteLine("usage: Player --server URL [--data DIR] [--grant] [--installed pkg,pkg]"); return 2;
                }
            }
            Directory.CreateDirectory(data);
            Scene.Build(server, data, grant, installed.Split(',', StringSplitOptions.RemoveEmptyEntries));

            BlockingCollection<string> input = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) input.Add(line);
                input.CompleteAdding();
            }) { IsBackground = true }.Start();

            Stopwatch clock = Stopwatch.StartNew();
            double now = 0, waitUntil = 0;
            GameObject held = null;
            while (!Host.QuitRequested)
            {
                if (now >= waitUntil)
                {
                    if (held != null)
                    {
                        Host.PointerUp(held);
                        held = null;
                    }
                    if (input.TryTake(out string line))
                    {
                        string[] words = line.Trim().Split(' ', 2);
                        string arg = words.Length > 1 ? words[1].Trim() : "";
                        switch (words[0])
                        {
                            case "": break;
                            case "wait": waitUntil = now + float.Parse(arg); break;
                            case "click": Target(arg, Host.Click); break;
                            case "hold":
                                int space = arg.LastIndexOf(' ');
                                Target(arg.Substring(0, space), go => { Host.PointerDown(go); held = go; });
                                waitUntil = now + float.Parse(arg.Substring(space + 1));
                                break;
                            case "key": Host.KeyDown(Enum.Parse<KeyCode>(arg)); break;
                            case "tilt": Host.GyroRate = new Vector3(0, float.Parse(arg), 0); break;
                            case "pause": Host.Pause(true); break;
                            case "resume": Host.Pause(false); break;
                            case "show": Show(arg); break;
                            case "quit": Application.Quit(); break;
                            default: Console.WriteLine("unknown command: " + words[0]); break;
                        }
                        continue;
                    }
                    if (input.IsCompleted) break;
                }
                Host.Step(FrameTime);
                now += FrameTime;
                int ahead = (int)(now * 1000 - clock.ElapsedMilliseconds);
                if (ahead > 0) Thread.Sleep(ahead);
            }
            Host.Quit();
            // Unlike the Unity player, which ends after Application.Quit, this keeps stepping
            // frames until no requests are pending or 300 frames have run, with a 10 ms sleep
            // after each.
            for (int i = 0; i < 300 && Host.PendingRequests > 0; i++)
            {
                Host.Step(FrameTime);
                Thread.Sleep(10);
            }
            return 0;
        }

        /// <summary>Finds an object by its path; "name#2" is the third of the siblings so named.</summary>
        public static GameObject Find(string path)
        {
            Transform t = null;
            foreach (string part in path.Split('/'))
            {
                string[] p = part.Split('#');
                int n = p.Length > 1 ? int.Parse(p[1]) : 0;
                var all = t == null ? Host.Roots.Select(r => r.transform) : Enumerable.Range(0, t.childCount).Select(t.GetChild);
                t = all.Where(c => c.name == p[0]).Skip(n).FirstOrDefault();
                if (t == null) return null;
            }
            return t.gameObject;
        }

        static void Target(string path, Action<GameObject> act)
        {
            GameObject go = Find(path);
            if (go == null) Console.WriteLine("no object at " + path);
            else if (!go.activeInHierarchy) Console.WriteLine(path + " is not active");
            else act(go);
        }

        static string PathOf(Transform t)
        {
            if (t.parent == null) return t.name;
            var siblings = Enumerable.Range(0, t.parent.childCount).Select(t.parent.GetChild).Where(c => c.name == t.name).ToList();
            int n = siblings.IndexOf(t);
            return PathOf(t.parent) + "/" + t.name + (n > 0 ? "#" + n : "");
        }

        /// <summary>Prints the object at path (its place, scale, sprite and colour), then each active Text, Slider and Toggle under it (the whole scene when empty).</summary>
        static void Show(string path)
        {
            GameObject top = path == "" ? null : Find(path);
            if (path != "" && top == null)
            {
                Console.WriteLine("no object at " + path);
                return;
            }
            if (top != null)
            {
                Image image = top.GetComponent<Image>();
                Console.WriteLine(PathOf(top.transform) + ": position " + Vec(top.transform.localPosition) + " scale " + Vec(top.transform.localScale)
                    + (image == null ? "" : " sprite " + (image.sprite == null ? "none" : image.sprite.name) + " colour " + image.color));
            }
            foreach (GameObject root in top == null ? Host.Roots.ToArray() : new[] { top }) Show(root.transform);
        }

        static string Vec(Vector3 v) => FormattableString.Invariant($"({v.x:0.###}, {v.y:0.###}, {v.z:0.###})");

        static void Show(Transform t)
        {
            if (!t.gameObject.activeInHierarchy) return;
            Text text = t.GetComponent<Text>();
            if (text != null && text.text != "") {
                string line = text.text.Replace("\n", " / ");
                Console.WriteLine(PathOf(t) + ": " + (line.Length > 200 ? "..." + line.Substring(line.Length - 200) : line));
            }
            Slider slider = t.GetComponent<Slider>();
            if (slider != null) Console.WriteLine(PathOf(t) + ": " + slider.value + "/" + slider.maxValue);
            Toggle toggle = t.GetComponent<Toggle>();
            if (toggle != null) Console.WriteLine(PathOf(t) + ": " + (toggle.isOn ? "on" : "off") + (toggle.interactable ? "" : " (locked)"));
            for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i));
        }
    }
}
