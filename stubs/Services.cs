// Stand-in for Unity's engine services: Time, Debug, Screen, Cursor, SystemInfo, Application,
// PlayerPrefs (kept in a file), JsonUtility (handed on to System.Text.Json), Input and Random.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.InputSystem;
using UnityStandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time { get; internal set; }
        internal static int frameCount;
        internal static void Reset() => (deltaTime, time, frameCount) = (0f, 0f, 0);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine($"Warning: {message}");
        public static void LogError(object message) => Console.WriteLine($"Error: {message}");
        public static void LogException(Exception exception) => Console.WriteLine($"Exception: {exception}");
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static void SetResolution(int width, int height, bool fullscreen) => (Screen.width, Screen.height) = (width, height);
        internal static void Reset() => SetResolution(1920, 1080, false);
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        /// <summary>The cursor image last set (stand-in: what the screen shows).</summary>
        public static Texture2D currentTexture { get; private set; }
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => currentTexture = texture;
        internal static void Reset() => currentTexture = null;
    }

    public static class SystemInfo
    {
        // As Unity's player: -nographics gives the null device of a dedicated server.
        public static Rendering.GraphicsDeviceType graphicsDeviceType =>
            Engine.CommandLine.Contains("-nographics") ? Rendering.GraphicsDeviceType.Null : Rendering.GraphicsDeviceType.OpenGLCore;
    }

    public static class Application
    {
        /// <summary>
        /// Always true here; in Unity the value turns false when the player window loses focus.
        /// </summary>
        public static bool isFocused => true;
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, float> values;
        private static Dictionary<string, float> Values => values ??= File.Exists(Engine.PlayerPrefsPath)
            ? JsonSerializer.Deserialize<Dictionary<string, float>>(File.ReadAllText(Engine.PlayerPrefsPath)) : new();

        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out float value) ? value : defaultValue;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(Engine.PlayerPrefsPath)));
            File.WriteAllText(Engine.PlayerPrefsPath, JsonSerializer.Serialize(Values));
        }
        internal static void Reset() => values = null;
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new() { IncludeFields = true };
        /// <summary>
        /// System.Text.Json writes public properties and public fields and skips private
        /// [SerializeField] fields, while Unity's JsonUtility writes public and [SerializeField]
        /// fields and no properties.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public static class Input
    {
        public static Vector3 mousePosition => Mouse.current.position.ReadValue();
    }

    public static class Random
    {
        private static System.Random random = new();
        public static void InitState(int seed) => random = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : random.Next(minInclusive, maxExclusive);
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Null, OpenGLCore }
}
