// Stand-in for the Unity engine's runtime services: Time, Screen, Input (keys and touches fed by
// StandIn.Host), PlayerPrefs (kept in a file), Application, Debug (to standard error), the
// inspector attributes, and the Camera, Animator, ParticleSystem, AudioSource, AudioClip and Sprite
// components, which record what they are told and draw or play nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Unity's unscaledDeltaTime ignores Time.timeScale. This stub has no timeScale, so it
        /// always equals deltaTime.
        /// </summary>
        public static float unscaledDeltaTime => deltaTime;
        public static int frameCount { get; internal set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 here, while Unity reports the real window or display size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static int sleepTimeout { get; set; }
    }

    public enum KeyCode
    {
        Escape,
        UpArrow,
        DownArrow,
        RightArrow,
        LeftArrow
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly List<Touch> touchList = new List<Touch>();

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        public static int touchCount => touchList.Count;

        public static Touch[] touches => touchList.ToArray();
    }

    /// <summary>
    /// Kept in a text file, a line a key, and written on every change so that it survives a
    /// restart. The file is $PLAYERPREFS_FILE, or else ~/.config/unity3d/standin/playerprefs.txt.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;
        internal static string filePath = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "standin", "playerprefs.txt");

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(filePath))
                    {
                        foreach (string line in File.ReadAllLines(filePath))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0)
                                values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                        }
                    }
                }
                return values;
            }
        }

        internal static void Reload()
        {
            values = null;
        }

        private static void Write()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
            File.WriteAllLines(filePath, Values.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value)));
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        /// <summary>
        /// Every value is stored as text. Unlike Unity, which keeps ints and strings apart,
        /// GetString on an int key gives its digits, and GetInt on a string key holding a number
        /// gives that number.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Write();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Write();
        }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        IPhonePlayer
    }

    public static class Application
    {
        /// <summary>
        /// Always LinuxPlayer here, so code that tests for IPhonePlayer takes its other branch.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    /// <summary>A screen-space camera: world units are screen pixels.</summary>
    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Returns the first Camera on an active object, without the MainCamera tag or enabled
        /// check that Unity's Camera.main makes.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault();

        public Vector3 WorldToScreenPoint(Vector3 position) => position;
    }

    /// <summary>Records the triggers and bools it is given; there is no animation graph.</summary>
    public sealed class Animator : Behaviour
    {
        public readonly List<string> told = new List<string>();
        public readonly HashSet<string> pendingTriggers = new HashSet<string>();
        public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetTrigger(string name)
        {
            pendingTriggers.Add(name);
            told.Add(name);
        }

        public void ResetTrigger(string name)
        {
            pendingTriggers.Remove(name);
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
            told.Add(name + "=" + value);
        }
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public sealed class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    /// <summary>Records the clips it plays, unless muted.</summary>
    public sealed class AudioSource : Behaviour
    {
        public bool mute;
        public readonly List<string> played = new List<string>();

        public void PlayOneShot(AudioClip clip)
        {
            if (!mute)
                played.Add(clip.name);
        }
    }

    /// <summary>Blank placeholder art.</summary>
    public sealed class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }
}
