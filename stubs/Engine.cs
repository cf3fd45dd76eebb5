// Stand-in for the engine's player loop: frames (Engine.Tick), life-cycle messages, coroutines, destroys and cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        // One frame.
        public static void Tick(float seconds)
        {
            Time.Advance(seconds);
            sceneObjects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);

            bool started = true;
            while (started)
            {
                started = false;
                foreach (Behaviour b in behaviours.ToArray())
                {
                    if (!b.started && b.awoken && !b.destroyed && b.isActiveAndEnabled)
                    {
                        b.started = true;
                        started = true;
                        Send(b, "Start");
                    }
                }
            }
            // Each frame this stub sends only Start, Update and LateUpdate by name; Unity also
            // sends FixedUpdate on its physics steps, but no FixedUpdate is ever sent here, so a
            // script that moves things in FixedUpdate stays still.
            RunMessage("Update");
            foreach (Coroutine c in coroutines.ToArray())
            {
                c.Run();
            }
            coroutines.RemoveAll(c => c.done);
            RunMessage("LateUpdate");
            DG.Tweening.DOTween.EngineUpdate(seconds);
            for (int i = 0; i < pendingDestroys.Count; i++)
            {
                if (pendingDestroys[i].Value <= Time.now + 1e-6)
                {
                    Object o = pendingDestroys[i].Key;
                    pendingDestroys.RemoveAt(i--);
                    DestroyNow(o);
                }
            }
        }

        // Destroys every scene object at once and resets the clock.
        public static void Clear()
        {
            for (int pass = 0; pass < 10 && sceneObjects.Exists(g => !g.destroyed); pass++)
            {
                foreach (GameObject g in sceneObjects.ToArray())
                {
                    if (!g.destroyed && (object)g.parentGo == null)
                    {
                        DestroyNow(g);
                    }
                }
            }
            sceneObjects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            Time.Reset();
            DG.Tweening.DOTween.EngineClear();
        }

        static void RunMessage(string name)
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b.started && !b.destroyed && b.isActiveAndEnabled)
                {
                    Send(b, name);
                }
            }
        }

        static MethodInfo FindMessage(Type type, string name)
        {
            Dictionary<string, MethodInfo> found;
            if (!messages.TryGetValue(type, out found))
            {
                messages[type] = found = new Dictionary<string, MethodInfo>();
            }
            MethodInfo m;
            if (!found.TryGetValue(name, out m))
            {
                for (Type t = type; m == null && t != null && t != typeof(Object); t = t.BaseType)
                {
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                found[name] = m;
            }
            return m;
        }

        // Calls a message method if the object has one; an exception is logged, as the engine does.
        internal static void Send(Behaviour target, string name)
        {
            MethodInfo m = FindMessage(target.GetType(), name);
            if (m == null)
            {
                return;
            }
            try
            {
                object r = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
                IEnumerator routine = r as IEnumerator;
                MonoBehaviour mb = target as MonoBehaviour;
                if (routine != null && mb != null)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void Destroy(Object o, float delay)
        {
            if ((object)o == null || o.destroyed)
            {
                return;
            }
            pendingDestroys.Add(new KeyValuePair<Object, double>(o, Time.now + delay));
        }

        internal static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            AddSubtree(root, list);
            return list;
        }

        static void AddSubtree(GameObject g, List<GameObject> list)
        {
            list.Add(g);
            foreach (GameObject c in g.children)
            {
                AddSubtree(c, list);
            }
        }

        // Runs a hierarchy change and sends the activation messages it causes.
        internal static void ChangeActivation(GameObject root, Action change)
        {
            List<GameObject> objs = Subtree(root);
            bool[] before = new bool[objs.Count];
            for (int i = 0; i < objs.Count; i++)
            {
                before[i] = objs[i].activeInHierarchy;
            }
            change();
            for (int i = 0; i < objs.Count; i++)
            {
                if (before[i] && !objs[i].activeInHierarchy)
                {
                    Deactivated(objs[i]);
                }
            }
            for (int i = 0; i < objs.Count; i++)
            {
                if (!before[i])
                {
                    Activated(objs[i]);
                }
            }
        }

        internal static void Activated(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null && !g.destroyed && g.activeInHierarchy)
                {
                    b.Wake();
                }
            }
        }

        static void Deactivated(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null)
                {
                    b.Sleep();
                    if (b is MonoBehaviour)
                    {
                        ((MonoBehaviour)b).StopAllCoroutines();
                    }
                }
            }
        }

        internal static void DestroyNow(Object o)
        {
            if ((object)o == null || o.destroyed)
            {
                return;
            }
            GameObject go = o as GameObject;
            Component comp = o as Component;
            if (go != null)
            {
                List<GameObject> objs = Subtree(go);
                foreach (GameObject g in objs)
                {
                    if (g.activeInHierarchy)
                    {
                        Deactivated(g);
                    }
                }
                foreach (GameObject g in objs)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        EndComponent(c);
                    }
                }
                foreach (GameObject g in objs)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components)
                    {
                        c.destroyed = true;
                    }
                }
                if ((object)go.parentGo != null)
                {
                    go.parentGo.children.Remove(go);
                }
            }
            else if (comp != null)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Destroying the transform component is not allowed.");
                    return;
                }
                if (comp is Behaviour)
                {
                    ((Behaviour)comp).Sleep();
                }
                EndComponent(comp);
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
            }
            else
            {
                o.destroyed = true;
            }
        }

        static void EndComponent(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null)
            {
                return;
            }
            if (b is MonoBehaviour)
            {
                ((MonoBehaviour)b).StopAllCoroutines();
            }
            if (b.awoken)
            {
                Send(b, "OnDestroy");
            }
        }

        // Instantiate: clones the hierarchy, copies the serialized fields, re-points references into the clone, then wakes it.
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, bool pose, Vector3 position, Quaternion rotation)
        {
            if ((object)original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject srcRoot = original as GameObject;
            if ((object)srcRoot == null && original is Component)
            {
                srcRoot = ((Component)original).gameObject;
            }
            if ((object)srcRoot == null)
            {
                Object copy = original.ShallowClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CloneTree(srcRoot, null, map, pairs);
            clone.name = srcRoot.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> p in pairs)
            {
                CopyFields(p.Key, p.Value, p.Key.GetType(), map, 0);
            }
            Transform t = clone.transform;
            Transform src = srcRoot.transform;
            if ((object)parent != null)
            {
                clone.parentGo = parent.gameObject;
                parent.gameObject.children.Add(clone);
                if (worldPositionStays)
                {
                    t.position = src.position;
                    t.rotation = src.rotation;
                    t.localScale = Transform.Divide(src.lossyScale, parent.lossyScale);
                }
            }
            else
            {
                t.localPosition = src.position;
                t.localRotation = src.rotation;
                t.localScale = src.lossyScale;
            }
            if (pose)
            {
                t.position = position;
                t.rotation = rotation;
            }
            foreach (GameObject g in Subtree(clone))
            {
                if (g.activeInHierarchy)
                {
                    Activated(g);
                }
            }
            return original is GameObject ? clone : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, GameObject parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject g = new GameObject(src.name, true);
            g.activeSelfValue = src.activeSelf;
            g.tag = src.tag;
            map[src] = g;
            foreach (Component c in src.components)
            {
                Component d = c is Transform ? g.transform : g.Attach(c.GetType());
                if (c is RectTransform && !(d is RectTransform))
                {
                    d = g.Attach(typeof(RectTransform));
                }
                map[c] = d;
                pairs.Add(new KeyValuePair<Component, Component>(c, d));
            }
            if ((object)parent != null)
            {
                g.parentGo = parent;
                parent.children.Add(g);
            }
            foreach (GameObject child in src.children)
            {
                CloneTree(child, g, map, pairs);
            }
            return g;
        }

        static bool EngineType(Type t)
        {
            return t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
        }

        // Fields the engine serializes: on engine types all but [NonSerialized]; on script types public or [SerializeField].
        static bool Serialized(FieldInfo f)
        {
            if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType))
            {
                return false;
            }
            if (EngineType(f.DeclaringType))
            {
                return true;
            }
            return !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value;
                    if (Serialized(f) && TryCopy(f.GetValue(src), f.FieldType, map, depth, out value))
                    {
                        f.SetValue(dst, value);
                    }
                }
            }
        }

        internal static bool SerializableClass(Type t)
        {
            if (t.IsValueType || t.IsAbstract || t.IsArray || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || typeof(Delegate).IsAssignableFrom(t) || t.IsGenericType || (t.Namespace != null && t.Namespace.StartsWith("System")))
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false) || EngineType(t);
        }

        internal static object NewInstance(Type t)
        {
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        static bool TryCopy(object v, Type declared, Dictionary<object, object> map, int depth, out object result)
        {
            result = null;
            if (depth > 10)
            {
                return false;
            }
            if (v == null)
            {
                if (SerializableClass(declared))
                {
                    result = NewInstance(declared);
                }
                return true;
            }
            Type t = v.GetType();
            if (v is Object)
            {
                object mapped;
                result = map.TryGetValue(v, out mapped) ? mapped : v;
                return true;
            }
            if (v is string || t.IsPrimitive || t.IsEnum || t.IsValueType)
            {
                result = v;
                return true;
            }
            if (v is Delegate)
            {
                return false;
            }
            Array array = v as Array;
            if (array != null)
            {
                Type et = t.GetElementType();
                Array copy = Array.CreateInstance(et, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object e;
                    if (!TryCopy(array.GetValue(i), et, map, depth + 1, out e))
                    {
                        return false;
                    }
                    copy.SetValue(e, i);
                }
                result = copy;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v)
                {
                    object e;
                    if (!TryCopy(item, et, map, depth + 1, out e))
                    {
                        return false;
                    }
                    list.Add(e);
                }
                result = list;
                return true;
            }
            if (SerializableClass(t))
            {
                object copy = NewInstance(t);
                CopyFields(v, copy, t, map, depth + 1);
                result = copy;
                return true;
            }
            return false;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        int resumeFrame;
        double resumeTime;
        Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }

        // Runs the routine up to its next yield if what it waits for is over.
        internal void Run()
        {
            while (!done)
            {
                if (owner.destroyed)
                {
                    done = true;
                    return;
                }
                if (waitFor != null)
                {
                    if (!waitFor.done)
                    {
                        return;
                    }
                    waitFor = null;
                }
                if (Time.frameCount < resumeFrame || Time.now + 1e-6 < resumeTime)
                {
                    return;
                }
                if (stack.Count == 0)
                {
                    done = true;
                    return;
                }
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    stack.Push((IEnumerator)y);
                    continue;
                }
                resumeFrame = Time.frameCount + 1;
                if (y is WaitForSeconds)
                {
                    resumeTime = Time.now + ((WaitForSeconds)y).seconds;
                }
                else if (y is Coroutine)
                {
                    waitFor = (Coroutine)y;
                    resumeFrame = 0;
                }
                return;
            }
        }
    }
}
