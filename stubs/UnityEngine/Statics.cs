// Stand-in for the game engine's static services: time, screen, log, application, input that a host
// feeds frame by frame, a raycast against box colliders, resources read from the Resources folder
// beside the build, and JsonUtility over System.Text.Json (public fields, enums as numbers).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Fixed at one sixtieth of a second in this stub, where Unity reports the real length of
        /// each frame.
        /// </summary>
        public static float deltaTime => 1f / 60f;
    }

    public static class Screen
    {
        /// <summary>
        /// These are plain fields fixed at a 1080 by 1920 portrait size, while Unity's Screen.width
        /// and height are read-only and follow the real display.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        static string dataPath = Path.Combine(AppContext.BaseDirectory, "save");

        /// <summary>The host stops once this is set.</summary>
        public static bool isQuitting { get; internal set; }
        /// <summary>
        /// Only sets the flag the host watches, while Unity's Quit shuts the player down.
        /// </summary>
        public static void Quit() => isQuitting = true;

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set => dataPath = value;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public enum KeyCode { None, Escape }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>One finger, as on a phone: a touch also sets mouse button 0 and the mouse position.</summary>
    public static class Input
    {
        static Vector2? finger, lastFinger;
        static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>(), nextKeysUp = new HashSet<KeyCode>();
        static bool mouseDown, mouseUp;

        public static Touch[] touches { get; private set; } = new Touch[0];
        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);

        /// <summary>The finger's screen position for the next frames, or null once it is lifted.</summary>
        public static void SetFinger(Vector2? position) => finger = position;

        /// <summary>The key counts as released in the next frame.</summary>
        public static void ReleaseKey(KeyCode key) => nextKeysUp.Add(key);

        internal static void Reset()
        {
            finger = lastFinger = null;
            nextKeysUp.Clear();
            BeginFrame();
        }

        internal static void BeginFrame()
        {
            keysUp.Clear();
            keysUp.UnionWith(nextKeysUp);
            nextKeysUp.Clear();
            mouseDown = finger != null && lastFinger == null;
            mouseUp = finger == null && lastFinger != null;
            Vector2? at = finger ?? lastFinger;
            if (at == null)
            {
                touches = new Touch[0];
            }
            else
            {
                TouchPhase phase = mouseDown ? TouchPhase.Began : mouseUp ? TouchPhase.Ended
                    : at.Value.x == lastFinger.Value.x && at.Value.y == lastFinger.Value.y ? TouchPhase.Stationary : TouchPhase.Moved;
                touches = new[] { new Touch { fingerId = 0, position = at.Value, phase = phase } };
                mousePosition = at.Value;
            }
            lastFinger = finger;
        }
    }

    public static class Physics
    {
        /// <summary>The nearest active BoxCollider whose unit box, placed by its transform, the ray meets.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float nearest = float.MaxValue;
            foreach (GameObject o in Engine.Objects.ToList())
            {
                BoxCollider box = o.GetComponent<BoxCollider>();
                if (box == null || !o.activeInHierarchy) continue;
                Vector3 from = o.transform.InverseTransformPoint(ray.origin);
                Vector3 dir = o.transform.InverseTransformPoint(ray.origin + ray.direction) - from;
                if (Slab(from, dir, out float distance) && distance < nearest)
                {
                    nearest = distance;
                    hitInfo = new RaycastHit { point = ray.origin + ray.direction * distance, collider = box };
                }
            }
            return hitInfo.collider != null;
        }

        static bool Slab(Vector3 from, Vector3 dir, out float enter)
        {
            float[] o = { from.x, from.y, from.z }, d = { dir.x, dir.y, dir.z };
            enter = 0;
            float exit = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0)
                {
                    if (o[i] < -0.5f || o[i] > 0.5f) return false;
                    continue;
                }
                // Since enter starts at 0, a ray starting inside a box hits it at distance 0,
                // while Unity's Raycast skips colliders the ray starts inside.
                float a = (-0.5f - o[i]) / d[i], b = (0.5f - o[i]) / d[i];
                enter = Math.Max(enter, Math.Min(a, b));
                exit = Math.Min(exit, Math.Max(a, b));
            }
            return enter <= exit;
        }
    }

    public static class Resources
    {
        static readonly string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>The file at that path under Resources, whatever its extension; null when missing.</summary>
        public static Object Load(string path, Type type)
        {
            string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(dir)
                ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
                : null;
            if (file == null) return null;
            // Types other than TextAsset and ScriptableObject come back as a new empty instance
            // that never reads the file, unlike Unity, which loads the asset.
            Object asset = type == typeof(TextAsset) ? new TextAsset { text = File.ReadAllText(file) }
                : typeof(ScriptableObject).IsAssignableFrom(type) ? (Object)JsonUtility.FromJson(File.ReadAllText(file), type)
                : (Object)Activator.CreateInstance(type);
            asset.name = Path.GetFileName(path);
            return asset;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Read-write properties are written here too, which Unity's JsonUtility skips.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, IgnoreReadOnlyProperties = true };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
        public static object FromJson(string json, Type type) => JsonSerializer.Deserialize(json, type, options);
    }
}
