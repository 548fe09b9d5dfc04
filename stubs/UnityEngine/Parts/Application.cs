// Stand-in for Unity's Application, PlayerPrefs and Debug.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Application
    {
        // Set by the host (the player's data folder).
        public static string persistentDataPath { get; set; } = "";
        public static int targetFrameRate = -1;
        public static bool runInBackground;
        // A player build, not the editor.
        public static bool isEditor => false;

        public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL: " + url); }
        public static void Quit() { Console.Out.WriteLine("Application.Quit"); }
    }

    // An in-memory store.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> store = new Dictionary<string, object>();

        public static bool HasKey(string key) => store.ContainsKey(key);
        public static void DeleteKey(string key) { store.Remove(key); }
        public static void DeleteAll() { store.Clear(); }
        public static void SetInt(string key, int value) { store[key] = value; }
        public static void SetString(string key, string value) { store[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) => store.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => store.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
    }
}
