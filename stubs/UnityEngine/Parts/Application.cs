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
    }

    // An in-memory store.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> store = new Dictionary<string, object>();

        public static void DeleteAll() { store.Clear(); }
    }

    public static class Debug
    {
        // True as in the editor and a development build; a test sets it false to play a release build.
        public static bool isDebugBuild { get; set; } = true;

        public static void Log(object message) { Console.Out.WriteLine(message); }
    }
}
