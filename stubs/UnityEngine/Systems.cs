// Stand-ins for the engine's device and platform services: Time, Input, PlayerPrefs (in memory), Screen, Cursor,
// Application (Quit and OpenURL recorded), SceneManager (loads recorded), AudioSettings (DSP clock), Debug.
// The host sets input and reads what was recorded; Host.Step advances the clocks.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
        /// <summary>
        /// This counts from the first use of Time, whereas Unity counts from application start.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_Clock.Elapsed.TotalSeconds;
        internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = timeSinceLevelLoad = 0; timeScale = 1; }
        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt; unscaledTime += dt;
            deltaTime = dt * timeScale; time += deltaTime; timeSinceLevelLoad += deltaTime;
        }
        internal static void LevelLoaded() { timeSinceLevelLoad = 0; }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Minus, Equals, Plus, Comma, Period, Slash,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        KeypadPlus, KeypadMinus, KeypadEnter, UpArrow, DownArrow, LeftArrow, RightArrow, LeftShift, RightShift,
        LeftControl, RightControl, Mouse0, Mouse1, Mouse2
    }

    /// <summary>Input stand-in: axes by name, and buttons, keys and mouse buttons down/held/up per frame, set by the host.</summary>
    public static class Input
    {
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static readonly HashSet<string> s_Held = new HashSet<string>(), s_Down = new HashSet<string>(), s_Up = new HashSet<string>();
        static readonly HashSet<KeyCode> s_KeyHeld = new HashSet<KeyCode>(), s_KeyDown = new HashSet<KeyCode>(), s_KeyUp = new HashSet<KeyCode>();

        public static void ClearAll() { s_Axes.Clear(); s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); s_KeyHeld.Clear(); s_KeyDown.Clear(); s_KeyUp.Clear(); }
        internal static void EndFrame() { s_Down.Clear(); s_Up.Clear(); s_KeyDown.Clear(); s_KeyUp.Clear(); }

        public static void SetAxis(string name, float value) { s_Axes[name] = value; }
        /// <summary>The button goes down in the coming frame and stays held until released.</summary>
        public static void PressButton(string name) { if (s_Held.Add(name)) s_Down.Add(name); }
        public static void ReleaseButton(string name) { if (s_Held.Remove(name)) s_Up.Add(name); }
        public static void PressKey(KeyCode key) { if (s_KeyHeld.Add(key)) s_KeyDown.Add(key); }
        public static void ReleaseKey(KeyCode key) { if (s_KeyHeld.Remove(key)) s_KeyUp.Add(key); }

        /// <summary>
        /// The stored value is returned as set, with none of the smoothing Unity applies to
        /// keyboard axes.
        /// </summary>
        public static float GetAxis(string name) => s_Axes.TryGetValue(name, out float v) ? v : 0;
        /// <summary>
        /// This gives the same value as GetAxis, whereas Unity returns the unsmoothed input.
        /// </summary>
        public static float GetAxisRaw(string name) => GetAxis(name);
        public static bool GetButton(string name) => s_Held.Contains(name);
        public static bool GetButtonDown(string name) => s_Down.Contains(name);
        public static bool GetButtonUp(string name) => s_Up.Contains(name);
        public static bool GetKey(KeyCode k) => s_KeyHeld.Contains(k);
        public static bool GetKeyDown(KeyCode k) => s_KeyDown.Contains(k);
        public static bool GetKeyUp(KeyCode k) => s_KeyUp.Contains(k);
        public static bool GetMouseButtonDown(int b) => GetKeyDown(KeyCode.Mouse0 + b);
        public static bool anyKeyDown => s_Down.Count > 0 || s_KeyDown.Count > 0;
    }

    /// <summary>PlayerPrefs kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_Prefs = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) => s_Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => s_Prefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => s_Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) { s_Prefs[key] = value; }
        public static void SetFloat(string key, float value) { s_Prefs[key] = value; }
        public static void SetString(string key, string value) { s_Prefs[key] = value; }
        public static bool HasKey(string key) => s_Prefs.ContainsKey(key);
        public static void DeleteAll() { s_Prefs.Clear(); }
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        /// <summary>
        /// The change is applied at once, whereas Unity switches resolution only when the current
        /// frame is finished.
        /// </summary>
        public static void SetResolution(int w, int h, FullScreenMode mode) { width = w; height = h; fullScreenMode = mode; }
        public static void SetResolution(int w, int h, bool full) { SetResolution(w, h, full ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed); }
        internal static void Reset() { width = 1920; height = 1080; fullScreenMode = FullScreenMode.FullScreenWindow; }
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class Application
    {
        public static bool QuitRequested { get; private set; }
        public static readonly List<string> OpenedUrls = new List<string>();
        public static void Quit() { QuitRequested = true; }
        public static void OpenURL(string url) { OpenedUrls.Add(url); }
        internal static void Reset() { QuitRequested = false; OpenedUrls.Clear(); Cursor.visible = true; Cursor.lockState = CursorLockMode.None; }
    }

    public static class AudioSettings
    {
        /// <summary>The audio DSP clock: runs in real time whatever the time scale.</summary>
        public static double dspTime { get; private set; }
        internal static void Advance(float dt) { dspTime += dt; }
        internal static void Reset() { dspTime = 0; }
    }

    public static class Debug
    {
        public static bool Quiet = false;
        public static readonly List<string> Logs = new List<string>();
        static void Write(string kind, object m) { string s = kind + (m?.ToString() ?? "Null"); Logs.Add(s); if (!Quiet) Console.WriteLine(s); }
        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        /// <summary>
        /// Draws nothing, whereas Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b, Color c = default, float d = 0) { }
        public static void DrawRay(Vector3 a, Vector3 dir, Color c = default, float d = 0) { }
    }

    public static class Gizmos
    {
        public static void DrawWireCube(Vector3 c, Vector3 s) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    /// <summary>Scene loading is recorded: the active scene's name changes, the objects stay (the host builds scenes).</summary>
    public static class SceneManager
    {
        static Scene s_Active;
        public static readonly List<string> Loaded = new List<string>();
        public static Scene GetActiveScene() => s_Active;
        public static void LoadScene(string name) { s_Active = new Scene { name = name, buildIndex = -1 }; Loaded.Add(name); Time.LevelLoaded(); }
        /// <summary>
        /// The scene is named "#" plus the index, whereas Unity reports the scene's real name.
        /// </summary>
        public static void LoadScene(int index) { s_Active = new Scene { name = "#" + index, buildIndex = index }; Loaded.Add(s_Active.name); Time.LevelLoaded(); }
        public static AsyncOperation LoadSceneAsync(string name) { LoadScene(name); return new AsyncOperation { progress = 1 }; }
        internal static void Reset(string name) { s_Active = new Scene { name = name, buildIndex = 0 }; Loaded.Clear(); }
    }
}

namespace UnityEngine
{
    /// <summary>The load runs at once: progress 1.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }
    }
}
