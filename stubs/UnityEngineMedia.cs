// Stand-in for what the engine draws and sounds: Camera, Animator, audio, sprites, materials, renderers, particle systems. They keep the state the scripts set and read back.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    // A fixed orthographic view centred on the camera: orthographicSize is half the view's height in world units.
    public class Camera : Behaviour
    {
        public float orthographicSize = 10f;

        public static Camera main
        {
            get
            {
                foreach (Behaviour b in Engine.behaviours)
                {
                    Camera c = b as Camera;
                    if ((object)c != null && !c.destroyed && c.isActiveAndEnabled && c.gameObject.tag == "MainCamera")
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        internal float aspect
        {
            get { return Screen.width / (float)Screen.height; }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = transform.InverseTransformPoint(position);
            return new Vector3(p.x / (2f * orthographicSize * aspect) + 0.5f, p.y / (2f * orthographicSize) + 0.5f, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }

    public static class RectTransformUtility
    {
        // Without a camera the canvas is in screen space already.
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return (object)cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string state;

        internal AnimatorStateInfo(string state)
        {
            this.state = state;
        }

        /// <summary>
        /// Only an exact match of the stored state name counts; Unity's IsName also accepts the
        /// name with its layer prefix.
        /// </summary>
        public bool IsName(string name)
        {
            return state == name;
        }
    }

    // No state machine: remembers the state played last on each layer and the parameters set. A view's clips,
    // "state:seconds:handler ...", give a state's length and the method its end calls on the object's components.
    public class Animator : Behaviour
    {
        public string clips;
        [NonSerialized]
        readonly Dictionary<int, string> states = new Dictionary<int, string>();
        [NonSerialized]
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized]
        readonly Dictionary<int, KeyValuePair<double, string>> ends = new Dictionary<int, KeyValuePair<double, string>>();

        public void Play(string stateName)
        {
            Play(stateName, -1);
        }

        public void Play(string stateName, int layer)
        {
            // Any negative layer, including the -1 from the one-argument Play, is stored as layer
            // 0; Unity uses -1 to mean the first layer that has the state.
            layer = Math.Max(0, layer);
            states[layer] = stateName;
            ends.Remove(layer);
            foreach (string clip in (clips ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = clip.Split(':');
                if (parts[0] == stateName)
                {
                    ends[layer] = new KeyValuePair<double, string>(Time.now + double.Parse(parts[1], CultureInfo.InvariantCulture), parts[2]);
                }
            }
        }

        void Update()
        {
            foreach (int layer in new List<int>(ends.Keys))
            {
                if (ends[layer].Key <= Time.now + 1e-6)
                {
                    string handler = ends[layer].Value;
                    ends.Remove(layer);
                    foreach (Behaviour b in gameObject.GetComponents<Behaviour>())
                    {
                        Engine.Send(b, handler);
                    }
                }
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            string s;
            states.TryGetValue(layerIndex, out s);
            return new AnimatorStateInfo(s);
        }

        public void SetBool(string name, bool value)
        {
            parameters[name] = value;
        }

        public bool GetBool(string name)
        {
            object v;
            return parameters.TryGetValue(name, out v) && v is bool && (bool)v;
        }

        public void SetInteger(string name, int value)
        {
            parameters[name] = value;
        }

        /// <summary>
        /// The trigger is stored as true and nothing clears it; in Unity a transition that uses a
        /// trigger resets it.
        /// </summary>
        public void SetTrigger(string name)
        {
            parameters[name] = true;
        }
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Only the name is kept; the sample count, channel count, frequency and stream flag are
        /// dropped, unlike Unity's clip, which reports them.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        [NonSerialized]
        bool playing;
        [NonSerialized]
        internal static readonly List<AudioClip> playedAtPoint = new List<AudioClip>();

        /// <summary>
        /// This stays true until Stop, because nothing plays the clip out; in Unity it turns false
        /// once a non-looping clip ends.
        /// </summary>
        public bool isPlaying
        {
            get { return playing; }
        }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        /// <summary>
        /// Only the clip is recorded; the position and volume are ignored, while Unity plays the
        /// clip from a temporary object at that position.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            playedAtPoint.Add(clip);
        }
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        public Color GetColor(string name)
        {
            Color c;
            return colors.TryGetValue(name, out c) ? c : new Color(0, 0, 0, 0);
        }
    }

    public class Renderer : Component
    {
        /// <summary>
        /// This is a plain field; Unity's renderer.material gives the renderer its own copy of the
        /// material on first access.
        /// </summary>
        public Material material;
        public string sortingLayerName = "Default";
        [NonSerialized]
        readonly MaterialPropertyBlock properties = new MaterialPropertyBlock();

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            this.properties.colors.Clear();
            foreach (KeyValuePair<string, Color> kv in properties.colors)
            {
                this.properties.colors[kv.Key] = kv.Value;
            }
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.colors.Clear();
            foreach (KeyValuePair<string, Color> kv in properties.colors)
            {
                dest.colors[kv.Key] = kv.Value;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        internal float startSizeMultiplier = 1f;
        internal MinMaxCurve startSpeed = new MinMaxCurve(5f);
        internal float forceXMultiplier = 1f;
        [NonSerialized]
        bool playing;

        public bool isPlaying
        {
            get { return playing; }
        }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public ForceOverLifetimeModule forceOverLifetime
        {
            get { return new ForceOverLifetimeModule(this); }
        }

        public struct MinMaxCurve
        {
            public float constantMin;
            public float constantMax;

            public MinMaxCurve(float constant)
            {
                constantMin = constant;
                constantMax = constant;
            }

            public MinMaxCurve(float min, float max)
            {
                constantMin = min;
                constantMax = max;
            }
        }

        // Module views write through to their system, as the engine's do.
        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float startSizeMultiplier
            {
                get { return system.startSizeMultiplier; }
                set { system.startSizeMultiplier = value; }
            }

            public MinMaxCurve startSpeed
            {
                get { return system.startSpeed; }
                set { system.startSpeed = value; }
            }
        }

        public struct ForceOverLifetimeModule
        {
            readonly ParticleSystem system;

            internal ForceOverLifetimeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float xMultiplier
            {
                get { return system.forceXMultiplier; }
                set { system.forceXMultiplier = value; }
            }
        }
    }
}
