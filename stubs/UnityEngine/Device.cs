// Part of the stand-in for the Unity engine: Application, Screen, Input, SystemInfo (device state settable by the host or tests).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public static class Application
    {
        static string dataDir = Path.Combine(Path.GetTempPath(), "unity-standin");
        // Exists once asked for, as on a device.
        public static string persistentDataPath { get { Directory.CreateDirectory(dataDir); return dataDir; } set => dataDir = value; }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        // Stand-in: Quit is recorded, OpenURL keeps the last address.
        public static bool quitRequested { get; set; }
        public static string lastOpenedURL { get; set; }
        public static void Quit() { quitRequested = true; }
        public static void OpenURL(string url) { lastOpenedURL = url; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1024;
        public static int height { get; set; } = 768;
    }


    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    // Stand-in: tests and the host set the state; GetMouseButtonDown reports a press made by SetMouseButton until the next frame.
    public static class Input
    {
        static readonly bool[] buttons = new bool[3];
        static readonly int[] downFrame = { -1, -1, -1 };
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];

        // A change takes effect for the next frame (Engine.frame + 1) when set between frames.
        static int Next => Engine.frame + 1;
        public static void SetMouseButton(int button, bool down)
        {
            if (buttons[button] == down) return;
            buttons[button] = down;
            if (down) downFrame[button] = Next;
        }
        public static bool GetMouseButton(int button) => buttons[button];
        public static bool GetMouseButtonDown(int button) => downFrame[button] == Time.frameCount;

        public static void SetAxis(string name, float value) => axes[name] = value;
        public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0f;

        // Clears all input state (Engine.Reset calls it).
        public static void Reset()
        {
            for (int i = 0; i < 3; i++) { buttons[i] = false; downFrame[i] = -1; }
            axes.Clear();
            mousePosition = Vector3.zero; touches = new Touch[0];
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; } = "standin-device-0001";
    }
}
