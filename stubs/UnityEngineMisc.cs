// Stand-in for the engine's small services: Time, Debug, Input (+location), Screen, PlayerPrefs, ScriptableObject, attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now;
        static double real;

        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }

        public static float time
        {
            get { return (float)now; }
        }

        /// <summary>
        /// This advances only through Advance, in step with game time; Unity's value follows the
        /// real clock.
        /// </summary>
        public static float realtimeSinceStartup
        {
            get { return (float)real; }
        }

        internal static void Advance(float seconds)
        {
            deltaTime = seconds;
            now += seconds;
            real += seconds;
            frameCount++;
        }

        internal static void Reset()
        {
            deltaTime = 0f;
            now = 0;
            real = 0;
            frameCount = 0;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Fixed at false; in the Unity editor this is true.
        /// </summary>
        public static bool isDebugBuild
        {
            get { return false; }
        }

        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("Exception: " + exception);
        }
    }

    public enum KeyCode
    {
        None = 0,
        X = 120,
        Z = 122
    }

    public enum LocationServiceStatus
    {
        Stopped,
        Initializing,
        Running,
        Failed
    }

    public struct LocationInfo
    {
        public float latitude;
        public float longitude;
    }

    // The device's location service: keeps what is set on it.
    public class LocationService
    {
        public bool isEnabledByUser { get; set; }
        public LocationServiceStatus status { get; set; }
        public LocationInfo lastData { get; set; }

        /// <summary>
        /// The status goes straight to Running, or stays as it was when isEnabledByUser is false;
        /// Unity passes through Initializing first.
        /// </summary>
        public void Start()
        {
            if (isEnabledByUser)
            {
                status = LocationServiceStatus.Running;
            }
        }

        public void Stop()
        {
            status = LocationServiceStatus.Stopped;
        }
    }

    // No keyboard or mouse on this machine: nothing is ever pressed.
    public static class Input
    {
        static readonly LocationService locationService = new LocationService();

        public static LocationService location
        {
            get { return locationService; }
        }

        public static bool GetKey(KeyCode key)
        {
            return false;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
    }

    // A portrait phone screen.
    public static class Screen
    {
        public static int width
        {
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
        }
    }

    // Kept in memory.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        static T Get<T>(string key, T defaultValue)
        {
            object v;
            return values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static void DeleteAll()
        {
            values.Clear();
        }
    }

    public class ScriptableObject : Object
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public abstract class PropertyAttribute : Attribute
    {
    }

    public sealed class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;

        public TooltipAttribute(string tooltip)
        {
            this.tooltip = tooltip;
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }
}
