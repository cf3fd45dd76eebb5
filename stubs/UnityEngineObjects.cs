// Stand-in for the engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized]
        internal bool destroyed;
        string objectName = "";

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        internal static bool Alive(Object o)
        {
            return (object)o != null && !o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if ((object)a == null || (object)b == null)
            {
                return !Alive(a) && !Alive(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return Alive(o);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        internal Object ShallowClone()
        {
            Object copy = (Object)MemberwiseClone();
            copy.destroyed = false;
            return copy;
        }

        public static void Destroy(Object obj)
        {
            Engine.Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            Engine.Destroy(obj, t);
        }

        /// <summary>
        /// Does nothing in this stub. Unity keeps the target's root object alive when a new scene
        /// loads instead of destroying it with the old scene.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static Object Instantiate(Object original)
        {
            return Engine.Clone(original, null, false, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Engine.Clone(original, parent, false, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Engine.Clone(original, parent, instantiateInWorldSpace, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Engine.Clone(original, null, false, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Instantiate((Object)original, parent, worldPositionStays);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        // Scene objects only; inactive ones when asked.
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject g in Engine.sceneObjects.ToArray())
            {
                if (g.destroyed || !(includeInactive || g.activeInHierarchy))
                {
                    continue;
                }
                if (g is T)
                {
                    found.Add((T)(Object)g);
                }
                foreach (Component c in g.components)
                {
                    if (c is T)
                    {
                        found.Add((T)(Object)c);
                    }
                }
            }
            return found.ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>(false);
        }

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
        {
            T[] all = FindObjectsOfType<T>(includeInactive);
            return all.Length > 0 ? all[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectOfType<T>(false);
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized]
        internal GameObject parentGo;
        [NonSerialized]
        internal readonly List<GameObject> children = new List<GameObject>();
        [NonSerialized]
        internal readonly List<Component> components = new List<Component>();
        [NonSerialized]
        internal readonly bool inScene;
        internal bool activeSelfValue = true;
        Transform transformValue;

        /// <summary>
        /// A plain field in this stub, so any string is accepted and nothing checks it. Unity's tag
        /// is a property whose setter throws for a tag that is not defined in the project.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            this.inScene = inScene;
            transformValue = new Transform();
            transformValue.gameObject = this;
            components.Add(transformValue);
            if (inScene)
            {
                Engine.sceneObjects.Add(this);
            }
        }

        public Transform transform
        {
            get { return transformValue; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        internal bool ActiveChain
        {
            get
            {
                for (GameObject g = this; (object)g != null; g = g.parentGo)
                {
                    if (!g.activeSelfValue)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public bool activeInHierarchy
        {
            get { return inScene && !destroyed && ActiveChain; }
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfValue)
            {
                return;
            }
            Engine.ChangeActivation(this, () => activeSelfValue = value);
        }

        // Adds without messages; RectTransform takes the place of the Transform.
        internal Component Attach(Type type)
        {
            if (type == typeof(RectTransform) && !(transformValue is RectTransform))
            {
                RectTransform rt = new RectTransform();
                rt.gameObject = this;
                rt.localPosition = transformValue.localPosition;
                rt.localRotation = transformValue.localRotation;
                rt.localScale = transformValue.localScale;
                transformValue.destroyed = true;
                components[0] = rt;
                transformValue = rt;
                return rt;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return transformValue;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Behaviour b = c as Behaviour;
            if (b != null && inScene)
            {
                Engine.behaviours.Add(b);
            }
            return c;
        }

        /// <summary>
        /// Unlike Unity, no component named by a RequireComponent attribute on the type is added
        /// first: only the asked-for type is attached, and asking for a Transform type hands back
        /// the existing transform.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            Component c = Attach(componentType);
            Behaviour b = c as Behaviour;
            if (b != null && activeInHierarchy)
            {
                b.Wake();
            }
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T)
                {
                    found.Add((T)(object)c);
                }
            }
            return found.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            foreach (GameObject g in Engine.Subtree(this))
            {
                if (includeInactive || g.ActiveChain)
                {
                    found.AddRange(g.GetComponents<T>());
                }
            }
            return found.ToArray();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (GameObject g in Engine.Subtree(this))
            {
                if (includeInactive || g.ActiveChain)
                {
                    T c = g.GetComponent<T>();
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        /// <summary>
        /// Walks from this object up to the root with no activity test, so components on inactive
        /// objects are returned too. Unity's overload without includeInactive returns only
        /// components on active game objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (GameObject g = this; (object)g != null; g = g.parentGo)
            {
                T c = g.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }

        // By name, or by a path of names ("A/B"; a leading '/' means a root); active scene objects only.
        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string[] parts = (rooted ? name.Substring(1) : name).Split('/');
            foreach (GameObject g in Engine.sceneObjects.ToArray())
            {
                if (!g.activeInHierarchy || g.name != parts[parts.Length - 1])
                {
                    continue;
                }
                GameObject p = g;
                int i = parts.Length - 2;
                for (; i >= 0; i--)
                {
                    p = p.parentGo;
                    if ((object)p == null || p.name != parts[i])
                    {
                        break;
                    }
                }
                if (i < 0 && (!rooted || (object)p.parentGo == null))
                {
                    return g;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized]
        internal GameObject gameObjectValue;

        public GameObject gameObject
        {
            get { return gameObjectValue; }
            internal set { gameObjectValue = value; }
        }

        public Transform transform
        {
            get { return gameObjectValue.transform; }
        }

        public override string name
        {
            get { return gameObjectValue.name; }
            set { gameObjectValue.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObjectValue.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObjectValue.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return gameObjectValue.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObjectValue.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return gameObjectValue.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return gameObjectValue.GetComponentInParent<T>();
        }
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;
        [NonSerialized]
        internal bool awoken;
        [NonSerialized]
        internal bool started;
        [NonSerialized]
        bool enableSent;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value)
                {
                    return;
                }
                enabledValue = value;
                if (awoken && !destroyed && gameObject.activeInHierarchy)
                {
                    if (value)
                    {
                        Wake();
                    }
                    else
                    {
                        Sleep();
                    }
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledValue && gameObject.activeInHierarchy; }
        }

        // The object is active: Awake once, then OnEnable if enabled.
        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                Engine.Send(this, "Awake");
            }
            if (enabledValue && !enableSent && !destroyed && gameObject.activeInHierarchy)
            {
                enableSent = true;
                Engine.Send(this, "OnEnable");
            }
        }

        internal void Sleep()
        {
            if (enableSent)
            {
                enableSent = false;
                Engine.Send(this, "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message)
        {
            Debug.Log(message);
        }

        // Runs the routine up to its first yield now, then once a frame.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            Engine.coroutines.Add(c);
            c.Run();
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Engine.coroutines)
            {
                if ((object)c.owner == this)
                {
                    c.done = true;
                }
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        Vector3 localPositionValue;
        Quaternion localRotationValue = Quaternion.identity;
        Vector3 localScaleValue = Vector3.one;

        public Vector3 localPosition
        {
            get { return localPositionValue; }
            set { localPositionValue = value; }
        }

        public Quaternion localRotation
        {
            get { return localRotationValue; }
            set { localRotationValue = value; }
        }

        public Vector3 localScale
        {
            get { return localScaleValue; }
            set { localScaleValue = value; }
        }

        public Transform parent
        {
            get { return (object)gameObject.parentGo == null ? null : gameObject.parentGo.transform; }
            set { SetParent(value, true); }
        }

        public Vector3 position
        {
            get { return (object)parent == null ? localPositionValue : parent.TransformPoint(localPositionValue); }
            set { localPositionValue = (object)parent == null ? value : parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return (object)parent == null ? localRotationValue : parent.rotation * localRotationValue; }
            set { localRotationValue = (object)parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotationValue.eulerAngles; }
            set { localRotationValue = Quaternion.Euler(value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
        }

        public Vector3 lossyScale
        {
            get { return (object)parent == null ? localScaleValue : Vector3.Scale(parent.lossyScale, localScaleValue); }
        }

        internal static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localRotationValue * Vector3.Scale(localScaleValue, p) + localPositionValue;
            return (object)parent == null ? local : parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if ((object)parent != null)
            {
                p = parent.InverseTransformPoint(p);
            }
            return Divide(Quaternion.Inverse(localRotationValue) * (p - localPositionValue), localScaleValue);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotationValue = localRotationValue * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        public int childCount
        {
            get { return gameObject.children.Count; }
        }

        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException here. Unity throws
        /// UnityException with this message instead, so code that catches UnityException will not
        /// catch this.
        /// </summary>
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= gameObject.children.Count)
            {
                throw new ArgumentOutOfRangeException("index", "Transform child out of bounds");
            }
            return gameObject.children[index].transform;
        }

        // A child by name, or a path of names through the children ("A/B"); inactive ones too.
        public Transform Find(string n)
        {
            GameObject g = gameObject;
            foreach (string part in n.Split('/'))
            {
                GameObject next = null;
                foreach (GameObject c in g.children)
                {
                    if (c.name == part)
                    {
                        next = c;
                        break;
                    }
                }
                if ((object)next == null)
                {
                    return null;
                }
                g = next;
            }
            return g.transform;
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            GameObject go = gameObject;
            GameObject np = (object)p == null ? null : p.gameObject;
            if (np == go.parentGo)
            {
                return;
            }
            for (GameObject a = np; (object)a != null; a = a.parentGo)
            {
                if (a == go)
                {
                    Debug.LogError("Cannot make a transform a child of itself or its children.");
                    return;
                }
            }
            Vector3 wp = position;
            Quaternion wr = rotation;
            Vector3 ws = lossyScale;
            Engine.ChangeActivation(go, () =>
            {
                if ((object)go.parentGo != null)
                {
                    go.parentGo.children.Remove(go);
                }
                go.parentGo = np;
                if ((object)np != null)
                {
                    np.children.Add(go);
                }
                if (worldPositionStays)
                {
                    position = wp;
                    rotation = wr;
                    localScale = (object)p == null ? ws : Divide(ws, p.lossyScale);
                }
            });
        }

        public void DetachChildren()
        {
            foreach (GameObject c in gameObject.children.ToArray())
            {
                c.transform.SetParent(null, true);
            }
        }

        List<GameObject> Siblings
        {
            get { return (object)gameObject.parentGo == null ? null : gameObject.parentGo.children; }
        }

        /// <summary>
        /// A root object always reports 0 here. In Unity a root's sibling index is its place among
        /// the scene's root objects.
        /// </summary>
        public int GetSiblingIndex()
        {
            return Siblings == null ? 0 : Siblings.IndexOf(gameObject);
        }

        /// <summary>
        /// Ignored for a root object here, while Unity reorders the root among the scene's root
        /// objects. With a parent, the object is removed first and the index is then clamped into
        /// 0..count. For example, with three siblings, moving the first to index 5 leaves a count
        /// of 2 and inserts it at 2, the end. That clamp is how SetAsLastSibling's int.MaxValue
        /// lands last.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            List<GameObject> s = Siblings;
            if (s == null)
            {
                return;
            }
            s.Remove(gameObject);
            s.Insert(Math.Max(0, Math.Min(index, s.Count)), gameObject);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        // Walks the children by index, as the engine does.
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < childCount; i++)
            {
                yield return GetChild(i);
            }
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public enum Edge
        {
            Left,
            Right,
            Top,
            Bottom
        }

        Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        Vector2 pivotValue = new Vector2(0.5f, 0.5f);
        Vector2 sizeDeltaValue = new Vector2(100f, 100f);

        public Vector2 anchorMin
        {
            get { return anchorMinValue; }
            set { anchorMinValue = value; }
        }

        public Vector2 anchorMax
        {
            get { return anchorMaxValue; }
            set { anchorMaxValue = value; }
        }

        public Vector2 pivot
        {
            get { return pivotValue; }
            set { pivotValue = value; }
        }

        public Vector2 sizeDelta
        {
            get { return sizeDeltaValue; }
            set { sizeDeltaValue = value; }
        }

        Vector2 ParentSize
        {
            get
            {
                RectTransform p = parent as RectTransform;
                return (object)p == null ? Vector2.zero : p.rect.size;
            }
        }

        // Where the anchors put the pivot in the parent's space.
        Vector2 AnchorReference
        {
            get
            {
                RectTransform p = parent as RectTransform;
                if ((object)p == null)
                {
                    return Vector2.zero;
                }
                Rect r = p.rect;
                return new Vector2(
                    r.x + r.width * (anchorMinValue.x + (anchorMaxValue.x - anchorMinValue.x) * pivotValue.x),
                    r.y + r.height * (anchorMinValue.y + (anchorMaxValue.y - anchorMinValue.y) * pivotValue.y));
            }
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 a = AnchorReference;
                return new Vector2(localPosition.x - a.x, localPosition.y - a.y);
            }
            set
            {
                Vector2 a = AnchorReference;
                localPosition = new Vector3(value.x + a.x, value.y + a.y, localPosition.z);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 ps = ParentSize;
                float w = sizeDeltaValue.x + ps.x * (anchorMaxValue.x - anchorMinValue.x);
                float h = sizeDeltaValue.y + ps.y * (anchorMaxValue.y - anchorMinValue.y);
                return new Rect(-pivotValue.x * w, -pivotValue.y * h, w, h);
            }
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0));
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 ps = ParentSize;
            if (axis == Axis.Horizontal)
            {
                sizeDeltaValue.x = size - ps.x * (anchorMaxValue.x - anchorMinValue.x);
            }
            else
            {
                sizeDeltaValue.y = size - ps.y * (anchorMaxValue.y - anchorMinValue.y);
            }
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            bool vertical = edge == Edge.Top || edge == Edge.Bottom;
            bool far = edge == Edge.Top || edge == Edge.Right;
            float anchor = far ? 1f : 0f;
            Vector2 ap = anchoredPosition;
            if (vertical)
            {
                anchorMinValue.y = anchorMaxValue.y = anchor;
                sizeDeltaValue.y = size;
                ap.y = far ? -inset - size * (1 - pivotValue.y) : inset + size * pivotValue.y;
            }
            else
            {
                anchorMinValue.x = anchorMaxValue.x = anchor;
                sizeDeltaValue.x = size;
                ap.x = far ? -inset - size * (1 - pivotValue.x) : inset + size * pivotValue.x;
            }
            anchoredPosition = ap;
        }
    }
}
