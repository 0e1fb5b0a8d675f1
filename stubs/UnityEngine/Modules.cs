// A plain stand-in for the Unity engine: time, input, logging, saved prefs, the camera, and plain
// state where nothing can be seen or heard here (no rendering, sound or real physics).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    /// <summary>
    /// What the player does; the host sets it, and presses last one frame.
    /// </summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static float scroll;

        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButtonUp(int button) => up[button];
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        /// <summary>
        /// Any axis name other than the scroll wheel gives 0 in this stub, unlike Unity, which
        /// throws for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? scroll : 0f;

        public static void SetMouseButton(int button, bool pressed)
        {
            if (held[button] == pressed)
                return;
            held[button] = pressed;
            (pressed ? down : up)[button] = true;
        }

        public static void PressKey(KeyCode key) => keys.Add(key);
        public static void Scroll(float value) => scroll = value;

        internal static void EndFrame()
        {
            Array.Clear(down);
            Array.Clear(up);
            keys.Clear();
            scroll = 0f;
        }
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        // Set by Quit; the host ends the program when it sees it.
        public static bool quitRequested;

        public static void Quit()
        {
            Debug.Log("Application.Quit called");
            quitRequested = true;
        }
    }

    /// <summary>
    /// Keeps ints in a file of key=value lines, so they outlive the run.
    /// </summary>
    public static class PlayerPrefs
    {
        static string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PlayerPrefs.txt");
        static Dictionary<string, int> values;

        public static string path
        {
            get => file;
            set
            {
                file = value;
                values = null;
            }
        }

        static Dictionary<string, int> Values => values ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            File.WriteAllLines(file, Values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is always 800 by 600 here, where Unity reports the real window size.
        /// </summary>
        public const int width = 800, height = 600;
    }

    /// <summary>
    /// A perspective camera on the fixed screen, looking along its transform's forward.
    /// </summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        // World units per pixel at depth.
        float UnitsPerPixel(float depth) => depth * MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2f) / (Screen.height / 2f);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float u = UnitsPerPixel(local.z);
            return new Vector3(Screen.width / 2f + local.x / u, Screen.height / 2f + local.y / u, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float u = UnitsPerPixel(position.z);
            return transform.position + transform.rotation * new Vector3((position.x - Screen.width / 2f) * u, (position.y - Screen.height / 2f) * u, position.z);
        }
    }

    public class Renderer : Component
    {
        /// <summary>
        /// The box is sized by the local scale alone, unlike Unity, which bounds the rendered mesh
        /// in world space.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.localScale);

        // True while the main camera has the object's centre in front of it and on the screen.
        public bool isVisible
        {
            get
            {
                Vector3 p = Camera.main?.WorldToScreenPoint(transform.position) ?? default;
                return p.z > 0.3f && p.x >= 0f && p.x <= Screen.width && p.y >= 0f && p.y <= Screen.height;
            }
        }
    }

    // A box from the object's position and scale.
    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public class AudioClip : Object
    {
    }

    public static class AudioListener
    {
        public static bool pause;
    }

    public class AudioSource : Behaviour
    {
        public bool loop;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop, unlike Unity, where it turns false once a clip that
        /// does not loop ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        // Nothing is heard here.
        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    public class ParticleSystem : Component
    {
        public MainModule main;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop, unlike Unity, where a system that does not loop stops
        /// playing once its particles are done.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        public struct MainModule
        {
            public float duration;
            public MinMaxCurve startLifetime;
        }

        public struct MinMaxCurve
        {
            public float constantMax;
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}
