// Stand-in for Unity's API, written for this game's calls: time, input, quitting, logs, screen, scenes and PlayerPrefs.
// The host presses keys and sets the mouse; PlayerPrefs live in a file whose path the host may set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public enum KeyCode { Tab, Escape, Plus, KeypadPlus, A, D, Q, S, V, W, Z, F1, F2, F3 }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        // For the host: a key pressed before a step is down in it and held after; released, it is up in the next step.
        public static void Press(KeyCode key) { pressed.Add(key); }
        public static void Release(KeyCode key) { released.Add(key); }

        internal static void beginStep()
        {
            down.Clear(); up.Clear();
            foreach (KeyCode k in pressed) if (held.Add(k)) down.Add(k);
            foreach (KeyCode k in released) if (held.Remove(k)) up.Add(k);
            pressed.Clear(); released.Clear();
        }

        internal static void reset()
        {
            held.Clear(); down.Clear(); up.Clear(); pressed.Clear(); released.Clear();
            mousePosition = Vector3.zero;
            acceleration = Vector3.zero;
        }
    }

    public static class Application
    {
        public static bool isPlaying => true;
        public static bool quitRequested { get; internal set; }
        public static void Quit() { quitRequested = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 direction) { }
        public static void Break() { }
    }

    // Only the editor draws gizmos; nothing is drawn here.
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "Program", "PlayerPrefs.json");

        // Not Unity's: where the prefs are kept. The tests point it at a temporary file.
        public static string path { get { return file; } set { file = value; values = null; } }

        static Dictionary<string, string> all =>
            values ??= File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();

        static void save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            File.WriteAllText(file, JsonSerializer.Serialize(all));
        }

        public static bool HasKey(string key) => all.ContainsKey(key);
        public static int GetInt(string key) => all.TryGetValue(key, out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : 0;
        public static float GetFloat(string key) => all.TryGetValue(key, out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : 0;
        public static string GetString(string key) => all.TryGetValue(key, out string v) ? v : string.Empty;
        public static void SetInt(string key, int value) { all[key] = value.ToString(CultureInfo.InvariantCulture); save(); }
        public static void SetFloat(string key, float value) { all[key] = value.ToString("R", CultureInfo.InvariantCulture); save(); }
        public static void SetString(string key, string value) { all[key] = value; save(); }
        public static void DeleteKey(string key) { all.Remove(key); save(); }
        public static void DeleteAll() { all.Clear(); save(); }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Loaded at the end of the step: objects not kept by DontDestroyOnLoad go, the host's builder makes the scene.
        public static void LoadScene(int sceneBuildIndex) { Engine.sceneToLoad = sceneBuildIndex; }
    }
}
