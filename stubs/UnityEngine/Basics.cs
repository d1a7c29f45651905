// Stand-in for the Unity engine: value types, time, input, screen, application and logging.
using System;
using System.IO;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) : this(x, y, 0) { }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        /// <summary>
        /// Unity's Vector3.Lerp clamps t to the 0..1 range, but this stub does not, so t = 2 from
        /// (0,0,0) to (1,0,0) gives (2,0,0).
        /// </summary>
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
        public override bool Equals(object o) => o is Vector3 v && this == v;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => $"({x:F1}, {y:F1})";
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color black => new Color(0, 0, 0);
        public static Color red => new Color(1, 0, 0);
        public static Color clear => new Color(0, 0, 0, 0);
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public static class ColorUtility
    {
        public static bool TryParseHtmlString(string s, out Color color)
        {
            color = default;
            // Only #RRGGBB and #RRGGBBAA pass here. Unity also accepts the short #RGB and #RGBA
            // forms and named colors such as red, which this stub rejects.
            if (s == null || !s.StartsWith("#") || (s.Length != 7 && s.Length != 9)) return false;
            var v = new float[4] { 1, 1, 1, 1 };
            for (int i = 0; i < (s.Length - 1) / 2; i++)
            {
                if (!int.TryParse(s.AsSpan(1 + 2 * i, 2), System.Globalization.NumberStyles.HexNumber, null, out int n)) return false;
                v[i] = n / 255f;
            }
            color = new Color(v[0], v[1], v[2], v[3]);
            return true;
        }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public static float Pow(float f, float p) => MathF.Pow(f, p);
        public static float Abs(float f) => MathF.Abs(f);
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static void InitState(int seed) => rng = new System.Random(seed);
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }

    public static class Screen
    {
        /// <summary>
        /// This is a fixed 1080 by 1920 portrait size, where Unity reports the real screen or
        /// window.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        /// <summary>
        /// Host.Step advances this by the simulated step, so it tracks Time.time rather than real
        /// elapsed time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get; internal set; }
    }

    public enum KeyCode
    {
        None, Return, Escape, Space,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Vector3 rotationRateUnbiased => Host.GyroRate;
    }

    public static class Input
    {
        public static Gyroscope gyro { get; } = new Gyroscope();
        public static bool GetKeyDown(KeyCode key) => Host.keys.Contains(key);
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => Host.DeviceId;
        public static bool supportsGyroscope => true;
    }

    public enum RuntimePlatform { WindowsEditor, WindowsPlayer, Android, IPhonePlayer }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void ClearLog() => logMessageReceived = null;
        internal static void Raise(string c, LogType t) => logMessageReceived?.Invoke(c, "", t);

        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string persistentDataPath { get { Directory.CreateDirectory(Host.PersistentDataPath); return Host.PersistentDataPath; } }
        /// <summary>
        /// This only prints and sets Host.QuitRequested; unlike Unity, the program keeps running.
        /// </summary>
        public static void Quit() { Host.Print("[quit]"); Host.QuitRequested = true; }
        /// <summary>
        /// This prints the URL instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) => Host.Print("[open url] " + url);
    }

    public static class Debug
    {
        static void Write(object message, LogType type, string prefix)
        {
            string s = message?.ToString() ?? "Null";
            Host.Print(prefix + s);
            Application.Raise(s, type);
        }
        public static void Log(object message) => Write(message, LogType.Log, "");
        public static void LogError(object message) => Write(message, LogType.Error, "[error] ");
    }
}
