// Stand-in for UnityEngine's static services: the simulated clock (Time), Debug, Application,
// Screen, Input, XR settings and head tracking, Resources, SceneManager, JsonUtility and
// ScreenCapture. The host (example/) fills what the engine would: paths, scenes and assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeExact;
        internal static float step = 1f / 60f;

        /// <summary>
        /// A fixed step of one sixtieth of a second by default, the same every frame; in Unity
        /// deltaTime is the measured length of the last frame.
        /// </summary>
        public static float deltaTime { get { return step; } }
        public static float time { get { return (float)timeExact; } }
        /// <summary>
        /// This is the same simulated clock as time; in Unity realtimeSinceStartup follows the wall
        /// clock and can differ from time.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)timeExact; } }
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            timeExact += step;
        }

        internal static void Reset()
        {
            timeExact = 0;
            frameCount = 0;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message); }

        public static void LogError(object message) { Console.Error.WriteLine(message); }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine(exception.GetType().Name + ": " + exception.Message + Environment.NewLine + exception.StackTrace);
        }

        // Nothing is rendered, so lines are not drawn.
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    public static class Application
    {
        /// <summary>
        /// Settable here so the host can choose the folders; in Unity both paths are read-only.
        /// </summary>
        public static string persistentDataPath { get; set; }
        public static string streamingAssetsPath { get; set; }
    }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        static bool Landscape { get { return orientation == ScreenOrientation.LandscapeLeft || orientation == ScreenOrientation.LandscapeRight; } }
        /// <summary>
        /// A fixed 1080 by 1920 screen, swapped in landscape; in Unity width and height are the
        /// real display's size.
        /// </summary>
        public static int width { get { return Landscape ? 1920 : 1080; } }
        public static int height { get { return Landscape ? 1080 : 1920; } }
    }

    public enum KeyCode { None, Escape = 27, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12 }

    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    // The player's commands set what the next frame reads: a key held down for one frame, the
    // first touch (moving on to Stationary, or lifted after Ended), the device orientation.
    public static class Input
    {
        internal static readonly HashSet<KeyCode> PendingKeys = new HashSet<KeyCode>();
        internal static Touch? PendingTouch;
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static Touch? touch;

        public static DeviceOrientation deviceOrientation { get; internal set; }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        /// <summary>
        /// At most one touch exists here, unlike Unity, which reports every finger on the screen.
        /// </summary>
        public static int touchCount { get { return touch.HasValue ? 1 : 0; } }

        public static Touch GetTouch(int index)
        {
            if (index != 0 || !touch.HasValue) throw new ArgumentException("Index out of bounds.");
            return touch.Value;
        }

        internal static void BeginFrame()
        {
            down.Clear();
            down.UnionWith(PendingKeys);
            PendingKeys.Clear();
            if (PendingTouch.HasValue)
            {
                touch = PendingTouch;
                PendingTouch = null;
            }
        }

        internal static void EndFrame()
        {
            down.Clear();
            if (!touch.HasValue) return;
            TouchPhase phase = touch.Value.phase;
            if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled) touch = null;
            else touch = new Touch { phase = TouchPhase.Stationary, position = touch.Value.position };
        }

        internal static void Reset()
        {
            PendingKeys.Clear();
            PendingTouch = null;
            touch = null;
            deviceOrientation = DeviceOrientation.Unknown;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        // Host side: a GameObject registered here leaves the scene and becomes a prefab.
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go) Engine.MakeAsset(go);
            assets[path] = asset;
        }

        internal static void Clear() { assets.Clear(); }

        public static Object Load(string path)
        {
            return assets.TryGetValue(path, out Object asset) ? asset : null;
        }

        // A path names one asset or a folder of them.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var found = new List<T>();
            foreach (KeyValuePair<string, Object> pair in assets)
            {
                if ((pair.Key == path || pair.Key.StartsWith(path + "/")) && pair.Value is T asset) found.Add(asset);
            }
            return found.ToArray();
        }
    }

    // Over public and [SerializeField] fields, as Unity's; FromJson makes the object without
    // running a constructor when it has no parameterless one.
    public static class JsonUtility
    {
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))) yield return f;
            }
        }

        public static string ToJson(object obj)
        {
            var json = new JsonObject();
            // Each field value is written by System.Text.Json's default rules, which take a nested
            // object's public properties and skip its fields, unlike Unity, which applies the same
            // field rules at every depth.
            foreach (FieldInfo f in Fields(obj.GetType())) json[f.Name] = JsonSerializer.SerializeToNode(f.GetValue(obj), f.FieldType);
            return json.ToJsonString();
        }

        public static T FromJson<T>(string json)
        {
            JsonObject source = JsonNode.Parse(json).AsObject();
            Type type = typeof(T);
            object result = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
            foreach (FieldInfo f in Fields(type))
            {
                if (source.TryGetPropertyValue(f.Name, out JsonNode value) && value != null) f.SetValue(result, value.Deserialize(f.FieldType));
            }
            return (T)result;
        }
    }

    // No renderer: the capture is a black PNG of the screen's size times superSize.
    public static class ScreenCapture
    {
        /// <summary>
        /// The file is written at once, during the call; Unity captures the screenshot at the end
        /// of the frame.
        /// </summary>
        public static void CaptureScreenshot(string filename, int superSize)
        {
            int width = Screen.width * Math.Max(1, superSize), height = Screen.height * Math.Max(1, superSize);
            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + width * 3];
                for (int y = 0; y < height; y++) zlib.Write(row, 0, row.Length);
            }
            var header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = 2;
            using (FileStream file = File.Create(filename))
            {
                file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
                WriteChunk(file, "IHDR", header);
                WriteChunk(file, "IDAT", pixels.ToArray());
                WriteChunk(file, "IEND", new byte[0]);
            }
        }

        static void WriteInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        static void WriteChunk(Stream stream, string type, byte[] data)
        {
            var chunk = new byte[data.Length + 12];
            WriteInt(chunk, 0, data.Length);
            for (int i = 0; i < 4; i++) chunk[4 + i] = (byte)type[i];
            Array.Copy(data, 0, chunk, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < chunk.Length - 4; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            WriteInt(chunk, chunk.Length - 4, (int)~crc);
            stream.Write(chunk, 0, chunk.Length);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    // Scenes are registered by the host as callbacks that build them; a load replaces the scene
    // at the end of the frame.
    public static class SceneManager
    {
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static string active = string.Empty;

        public static void Register(string name, Action build) { scenes.Add((name, build)); }

        internal static void Clear()
        {
            scenes.Clear();
            active = string.Empty;
        }

        public static Scene GetActiveScene() { return new Scene { name = active }; }

        public static void LoadScene(string sceneName)
        {
            if (scenes.FindIndex(s => s.name == sceneName) < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Engine.PendingScene = sceneName;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= scenes.Count)
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded.");
                return;
            }
            Engine.PendingScene = scenes[sceneBuildIndex].name;
        }

        internal static void Load(string sceneName)
        {
            Engine.UnloadScene();
            Engine.Building = true;
            active = sceneName;
            scenes.Find(s => s.name == sceneName).build();
            Engine.Building = false;
            Engine.AwakeAll(Engine.SceneObjects);
        }
    }
}

namespace UnityEngine.XR
{
    public enum XRNode { CenterEye = 2 }

    public static class XRSettings
    {
        public static bool enabled { get; set; }
        public static string loadedDeviceName { get; private set; } = string.Empty;

        /// <summary>
        /// Only the name is stored, and at once; in Unity the device is loaded at the start of the
        /// next frame.
        /// </summary>
        public static void LoadDeviceByName(string deviceName) { loadedDeviceName = deviceName; }

        internal static void Reset()
        {
            enabled = false;
            loadedDeviceName = string.Empty;
        }
    }

    // The head rotation is what the player was last told with the gyro command.
    public static class InputTracking
    {
        internal static Quaternion HeadRotation = Quaternion.identity;

        /// <summary>
        /// The node argument is ignored, so every node returns the head rotation; in Unity each
        /// node reports its own.
        /// </summary>
        public static Quaternion GetLocalRotation(XRNode node) { return HeadRotation; }
    }
}
