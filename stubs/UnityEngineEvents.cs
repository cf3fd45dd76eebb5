// Stand-in for the engine's event module (UnityEngine.Events): UnityEvent with runtime listeners and persistent (view-declared) listeners.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public enum UnityEventCallState
    {
        Off,
        EditorAndRuntime,
        RuntimeOnly
    }

    // A listener declared in a view: a method name on a target object.
    [Serializable]
    internal class PersistentCall
    {
        public UnityEngine.Object target;
        public string method;
        public UnityEventCallState state = UnityEventCallState.RuntimeOnly;

        public void Invoke(object[] args)
        {
            if (state == UnityEventCallState.Off || target == null)
            {
                return;
            }
            MethodInfo found = null;
            for (Type t = target.GetType(); t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int n = m.GetParameters().Length;
                    // A method is picked by its name and parameter count alone, and one that takes
                    // the arguments wins over a parameterless one; Unity instead stores each
                    // persistent call's argument mode and types.
                    if (m.Name == method && (n == args.Length || n == 0) && (found == null || n > 0))
                    {
                        found = m;
                    }
                }
            }
            if (found == null)
            {
                throw new MissingMethodException(target.GetType().Name, method);
            }
            try
            {
                found.Invoke(target, found.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField]
        private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized]
        private List<Delegate> m_Listeners;

        private List<PersistentCall> Calls
        {
            get { return m_PersistentCalls ?? (m_PersistentCalls = new List<PersistentCall>()); }
        }

        private List<Delegate> Listeners
        {
            get { return m_Listeners ?? (m_Listeners = new List<Delegate>()); }
        }

        internal void AddPersistentListener(UnityEngine.Object target, string method)
        {
            Calls.Add(new PersistentCall { target = target, method = method });
        }

        public void SetPersistentListenerState(int index, UnityEventCallState state)
        {
            if (index >= 0 && index < Calls.Count)
            {
                Calls[index].state = state;
            }
        }

        // Removes the runtime listeners only; view-declared ones stay.
        public void RemoveAllListeners()
        {
            Listeners.Clear();
        }

        protected void AddCall(Delegate call)
        {
            Listeners.Add(call);
        }

        // Runs the persistent listeners, then hands back a copy of the runtime ones to call.
        protected Delegate[] InvokePersistent(params object[] args)
        {
            Delegate[] listeners = Listeners.ToArray();
            foreach (PersistentCall call in Calls.ToArray())
            {
                call.Invoke(args);
            }
            return listeners;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void Invoke()
        {
            foreach (UnityAction call in InvokePersistent()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in InvokePersistent(arg0)) call(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> call in InvokePersistent(arg0, arg1)) call(arg0, arg1);
        }
    }
}
