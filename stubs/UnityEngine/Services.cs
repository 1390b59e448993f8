// Stand-in for the Unity engine's services (Time, Input, Random, PlayerPrefs, Debug, Handheld, Application, SystemInfo, LayerMask); settings come from the environment or the host.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime, unscaledDeltaTime;
        public static float timeScale = 1f;
    }

    public static class Input
    {
        private static bool held, down, up;
        public static Vector3 mousePosition;
        public static bool multiTouchEnabled = true;

        /// <summary>The host's call: the mouse button's state and the pointer's position for the coming frame.</summary>
        public static void SetMouse(bool pressed, Vector3 position)
        {
            mousePosition = position;
            if (pressed && !held) down = true;
            if (!pressed && held) up = true;
            held = pressed;
        }

        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }

        internal static void EndFrame() { down = false; up = false; }
    }

    public static class Random
    {
        private static System.Random rng = new System.Random(int.TryParse(Environment.GetEnvironmentVariable("GAME_SEED"), out int seed) ? seed : Environment.TickCount);

        public static void InitState(int seed) { rng = new System.Random(seed); }
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        /// <summary>
        /// NextDouble stays below 1, so max itself is never returned. Unity's float Range can
        /// return max.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
    }

    public static class PlayerPrefs
    {
        private static string file = Environment.GetEnvironmentVariable("GAME_PREFS") ?? "game.prefs";
        private static Dictionary<string, int> values;

        /// <summary>The plain file the values are kept in, so progress lasts between runs.</summary>
        public static string path { get { return file; } set { file = value; values = null; } }

        private static Dictionary<string, int> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, int>();
                if (File.Exists(file))
                    foreach (string line in File.ReadAllLines(file))
                    {
                        int eq = line.LastIndexOf('=');
                        if (eq > 0) values[line.Substring(0, eq)] = int.Parse(line.Substring(eq + 1));
                    }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out int v) ? v : defaultValue; }
        /// <summary>
        /// SetInt and DeleteAll write the file at once here. Unity keeps changes in memory until
        /// Save or a normal quit.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value; Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }

        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, int> kv in Values) lines.Add(kv.Key + "=" + kv.Value);
            File.WriteAllLines(file, lines);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Handheld
    {
        public static void Vibrate() { Console.WriteLine("[vibrate]"); }
    }

    public static class Application
    {
        public static void OpenURL(string url) { Console.WriteLine("[open url] " + url); }
    }

    public static class SystemInfo
    {
        /// <summary>256 MB or less is a low-end phone; GAME_LOW_END=1 sets it so.</summary>
        public static int graphicsMemorySize = Environment.GetEnvironmentVariable("GAME_LOW_END") == "1" ? 256 : 2048;
    }

    public struct LayerMask
    {
        public int value;

        public static int NameToLayer(string layerName)
        {
            switch (layerName)
            {
                case "UI": return 5;
                case "Store": return 8;
                default: return -1;
            }
        }
    }
}
