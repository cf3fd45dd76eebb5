// Stand-in for the engine's Android bridge (AndroidJavaObject/AndroidJavaClass, recording each call) and the on-screen keyboard (TouchScreenKeyboard).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        // Every Call/CallStatic made through the bridge, in order.
        public static readonly List<(string className, string method, object[] args)> calls = new List<(string, string, object[])>();

        // Height of the window's visible frame (what the on-screen keyboard leaves); -1: the whole Screen.height.
        public static int visibleDisplayHeight = -1;

        public readonly string className;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public T Get<T>(string fieldName)
        {
            return Value<T>(fieldName);
        }

        public T GetStatic<T>(string fieldName)
        {
            return Value<T>(fieldName);
        }

        public void Call(string methodName, params object[] args)
        {
            Record(methodName, args);
            if (methodName == "getWindowVisibleDisplayFrame" && args.Length == 1 && args[0] is AndroidJavaObject rect)
            {
                rect.values["height"] = visibleDisplayHeight >= 0 ? visibleDisplayHeight : Screen.height;
            }
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Record(methodName, args);
            return Value<T>(methodName);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Record(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Record(methodName, args);
            return Value<T>(methodName);
        }

        public void Dispose()
        {
        }

        private void Record(string methodName, object[] args)
        {
            calls.Add((className, methodName, args));
        }

        // A member answers what was stored under its name; an object-typed member answers its own Java object.
        private T Value<T>(string name)
        {
            object value;
            if (!values.TryGetValue(name, out value))
            {
                if (typeof(T) != typeof(AndroidJavaObject)) return default(T);
                value = new AndroidJavaObject(className + "." + name);
                values[name] = value;
            }
            return (T)value;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    public enum TouchScreenKeyboardType
    {
        Default
    }

    // The device keyboard: the user's side (text, done) is set by whoever plays the user.
    public class TouchScreenKeyboard
    {
        public static TouchScreenKeyboard lastOpened;

        public string text { get; set; }
        public bool active { get; set; }
        public bool done { get; set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure)
        {
            lastOpened = new TouchScreenKeyboard { text = text, active = true };
            return lastOpened;
        }
    }
}
