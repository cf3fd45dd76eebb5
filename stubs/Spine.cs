// Stand-in for the Spine skeletal animation runtime (Spine, Spine.Unity): animation tracks, queues, events and timing; nothing is drawn.
// Placeholder rule: no skeleton data ship. A SkeletonAnimation's view may list durations, e.g.
// `SkeletonAnimation(animations="appear:0.5 idle:1")`; any other animation name answers a blank
// animation of 1 second. Every skin and bone name answers a blank skin / a bone at the origin.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Spine
{
    public class Animation
    {
        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; private set; }
        public float Duration { get; set; }
    }

    public class Skin
    {
        public Skin(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class Bone
    {
        public float WorldX { get; set; }
        public float WorldY { get; set; }
    }

    public class SkeletonData
    {
        public const float PlaceholderDuration = 1f;

        private readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();
        private readonly Dictionary<string, Skin> skins = new Dictionary<string, Skin>();

        // durations: "name:seconds name:seconds ..."
        public SkeletonData(string durations)
        {
            foreach (string item in (durations ?? "").Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = item.Split(':');
                animations[parts[0]] = new Animation(parts[0], float.Parse(parts[1], CultureInfo.InvariantCulture));
            }
        }

        public Animation FindAnimation(string animationName)
        {
            Animation animation;
            // Spine's FindAnimation returns null for an unknown name; this stub makes and caches a
            // placeholder animation instead, so a caller's null check after it never fires.
            if (!animations.TryGetValue(animationName, out animation))
            {
                animation = new Animation(animationName, PlaceholderDuration);
                animations[animationName] = animation;
            }
            return animation;
        }

        public Skin FindSkin(string skinName)
        {
            Skin skin;
            // Spine returns null here too, while the stub always yields a blank skin with the
            // asked-for name.
            if (!skins.TryGetValue(skinName, out skin))
            {
                skin = new Skin(skinName);
                skins[skinName] = skin;
            }
            return skin;
        }
    }

    public class Skeleton
    {
        public SkeletonData data;
        public bool flipX;
        private readonly Dictionary<string, Bone> bones = new Dictionary<string, Bone>();

        public Skeleton(SkeletonData data, string skinName)
        {
            this.data = data;
            Skin = data.FindSkin(skinName);
        }

        public Skin Skin { get; private set; }

        /// <summary>
        /// Spine throws when the skin name is unknown; here any name succeeds.
        /// </summary>
        public void SetSkin(string skinName)
        {
            Skin = data.FindSkin(skinName);
        }

        /// <summary>
        /// Empty: no bones or slots are reset, unlike in Spine.
        /// </summary>
        public void SetToSetupPose()
        {
        }

        public Bone FindBone(string boneName)
        {
            Bone bone;
            // Spine gives null for a missing bone; here a bone at the origin is created and kept
            // under that name.
            if (!bones.TryGetValue(boneName, out bone))
            {
                bone = new Bone();
                bones[boneName] = bone;
            }
            return bone;
        }
    }

    public class TrackEntry
    {
        public int TrackIndex { get; internal set; }
        public Animation Animation { get; internal set; }
        public bool Loop { get; internal set; }
        internal float TrackTime;
        // For a queued entry: the time on the previous entry at which this one starts.
        internal float Delay;
        internal bool completed;
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        /// <summary>
        /// Only these two events exist; Spine's AnimationState also raises Interrupt, End, Dispose
        /// and user Event callbacks.
        /// </summary>
        public event TrackEntryDelegate Start;
        public event TrackEntryDelegate Complete;

        private readonly SkeletonData data;
        private readonly Dictionary<int, TrackEntry> current = new Dictionary<int, TrackEntry>();
        private readonly Dictionary<int, List<TrackEntry>> queued = new Dictionary<int, List<TrackEntry>>();

        public AnimationState(SkeletonData data)
        {
            this.data = data;
        }

        private TrackEntry GetCurrent(int trackIndex)
        {
            TrackEntry entry;
            current.TryGetValue(trackIndex, out entry);
            return entry;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Queue(trackIndex).Clear();
            TrackEntry entry = NewEntry(trackIndex, animationName, loop);
            SetCurrent(entry);
            return entry;
        }

        // A delay <= 0 starts the entry when the previous one ends (its current loop), plus the delay.
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            List<TrackEntry> queue = Queue(trackIndex);
            TrackEntry last = queue.Count > 0 ? queue[queue.Count - 1] : GetCurrent(trackIndex);
            if (last == null)
            {
                return SetAnimation(trackIndex, animationName, loop);
            }
            TrackEntry entry = NewEntry(trackIndex, animationName, loop);
            if (delay <= 0f)
            {
                float duration = last.Animation.Duration;
                int loopsDone = duration > 0f ? (int)(last.TrackTime / duration) : 0;
                delay = Math.Max(0f, duration * (1 + (last.Loop ? loopsDone : 0)) + delay);
            }
            entry.Delay = delay;
            queue.Add(entry);
            return entry;
        }

        public void Update(float delta)
        {
            foreach (int trackIndex in new List<int>(current.Keys))
            {
                TrackEntry entry = current[trackIndex];
                float before = entry.TrackTime;
                entry.TrackTime += delta;
                float duration = entry.Animation.Duration;
                if (entry.Loop)
                {
                    if (duration > 0f)
                    {
                        for (int n = (int)(entry.TrackTime / duration) - (int)(before / duration); n > 0; n--)
                        {
                            Fire(Complete, entry);
                        }
                    }
                }
                else if (!entry.completed && entry.TrackTime >= duration)
                {
                    entry.completed = true;
                    Fire(Complete, entry);
                }
                List<TrackEntry> queue = Queue(trackIndex);
                if (current[trackIndex] == entry && queue.Count > 0 && entry.TrackTime >= queue[0].Delay)
                {
                    TrackEntry next = queue[0];
                    queue.RemoveAt(0);
                    float overflow = entry.TrackTime - next.Delay;
                    SetCurrent(next);
                    next.TrackTime = overflow;
                }
            }
        }

        private TrackEntry NewEntry(int trackIndex, string animationName, bool loop)
        {
            return new TrackEntry { TrackIndex = trackIndex, Animation = data.FindAnimation(animationName), Loop = loop };
        }

        private void SetCurrent(TrackEntry entry)
        {
            current[entry.TrackIndex] = entry;
            Fire(Start, entry);
        }

        private List<TrackEntry> Queue(int trackIndex)
        {
            List<TrackEntry> queue;
            if (!queued.TryGetValue(trackIndex, out queue))
            {
                queue = new List<TrackEntry>();
                queued[trackIndex] = queue;
            }
            return queue;
        }

        private static void Fire(TrackEntryDelegate handler, TrackEntry entry)
        {
            if (handler != null)
            {
                handler(entry);
            }
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : UnityEngine.MonoBehaviour
    {
        // "name:seconds ..." durations of the skeleton's animations (see the top of this file).
        public string animations;
        public string initialSkinName = "default";
        public float timeScale = 1f;

        private Spine.Skeleton skeletonValue;
        private Spine.AnimationState stateValue;

        public Spine.Skeleton skeleton
        {
            get
            {
                if (skeletonValue == null)
                {
                    skeletonValue = new Spine.Skeleton(new Spine.SkeletonData(animations), initialSkinName);
                }
                return skeletonValue;
            }
        }

        public Spine.AnimationState state
        {
            get
            {
                if (stateValue == null)
                {
                    stateValue = new Spine.AnimationState(skeleton.data);
                }
                return stateValue;
            }
        }

        /// <summary>
        /// Only advances track times and fires events; no animation is applied to the skeleton, so
        /// bone positions change only when callers set them.
        /// </summary>
        private void Update()
        {
            state.Update(UnityEngine.Time.deltaTime * timeScale);
        }
    }
}
