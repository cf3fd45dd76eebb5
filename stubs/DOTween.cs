// Stand-in for the DOTween tweening library (DG.Tweening): tweens, sequences and delayed calls advanced by the engine stand-in's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        InCirc
    }

    public abstract class Tween
    {
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal bool autoKill = true;
        internal TweenCallback onComplete;
        internal UnityEngine.Object target;
        internal bool inSequence;
        internal bool playing = true;
        internal bool started;
        internal bool completed;
        internal bool killed;
        private float elapsed;
        private float delayElapsed;
        private int loopsDone;

        // Rewinds to the start values and plays again.
        public void Restart(bool includeDelay = true)
        {
            if (killed)
            {
                return;
            }
            completed = false;
            OnNewLoop();
            if (started)
            {
                Render(0f);
            }
            elapsed = 0f;
            loopsDone = 0;
            delayElapsed = includeDelay ? 0f : delay;
            playing = true;
        }

        internal void Kill()
        {
            killed = true;
            playing = false;
        }

        // A tween whose target the engine has destroyed is dropped (as DOTween's safe mode does).
        internal virtual bool TargetGone()
        {
            return (object)target != null && target == null;
        }

        // Sets up the start values from the target's current state.
        internal virtual void Startup()
        {
        }

        // Applies the state at a time inside one loop (0..duration).
        internal abstract void Render(float time);

        internal virtual void OnNewLoop()
        {
        }

        internal void Advance(float dt)
        {
            if (!playing || killed)
            {
                return;
            }
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay)
                {
                    return;
                }
                dt = delayElapsed - delay;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            elapsed += dt;
            while (elapsed >= duration)
            {
                Render(duration);
                loopsDone++;
                if (loops >= 0 && loopsDone >= Math.Max(loops, 1))
                {
                    playing = false;
                    completed = true;
                    if (autoKill)
                    {
                        Kill();
                    }
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                    return;
                }
                if (duration <= 0f)
                {
                    elapsed = 0f;
                    return;
                }
                elapsed -= duration;
                OnNewLoop();
            }
            Render(elapsed);
        }

        // Used by a sequence: plays this nested tween at a time since its place in the sequence.
        internal void GotoInSequence(float time)
        {
            if (time < 0f || completed || TargetGone())
            {
                return;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            if (time >= duration)
            {
                Render(duration);
                completed = true;
                if (onComplete != null)
                {
                    onComplete();
                }
                return;
            }
            Render(time);
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InQuad:
                    return t * t;
                case Ease.OutQuad:
                    return -t * (t - 2f);
                case Ease.InCirc:
                    return -((float)Math.Sqrt(1f - t * t) - 1f);
                default:
                    return t;
            }
        }
    }

    public class Tweener : Tween
    {
        private readonly Action startup;
        private readonly Action<float> apply;

        // apply gets the eased progress 0..1 (or the plain progress for punch and shake tweens).
        internal Tweener(UnityEngine.Object target, float duration, Action startup, Action<float> apply, bool eased)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            this.apply = apply;
            if (!eased)
            {
                ease = Ease.Linear;
            }
        }

        internal override void Startup()
        {
            if (startup != null)
            {
                startup();
            }
        }

        internal override void Render(float time)
        {
            if (apply != null)
            {
                apply(Evaluate(ease, duration > 0f ? Mathf.Clamp01(time / duration) : 1f));
            }
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<Tween> tweens = new List<Tween>();
        private readonly List<float> positions = new List<float>();
        private float lastPosition;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        public Sequence Append(Tween t)
        {
            return Insert(duration, t);
        }

        public Sequence Join(Tween t)
        {
            return Insert(lastPosition, t);
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.Remove(t);
            t.inSequence = true;
            tweens.Add(t);
            positions.Add(atPosition + t.delay);
            lastPosition = atPosition;
            // Only one loop of the nested tween counts toward the sequence length, and
            // GotoInSequence plays it once, while DOTween plays all of a nested tween's loops
            // inside the sequence.
            duration = Math.Max(duration, atPosition + t.delay + t.duration);
            return this;
        }

        internal override bool TargetGone()
        {
            foreach (Tween t in tweens)
            {
                if (t.TargetGone())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sequence time is passed on without easing, so SetEase has no effect on a sequence in
        /// this stub, while DOTween eases a whole sequence's timeline.
        /// </summary>
        internal override void Render(float time)
        {
            for (int i = 0; i < tweens.Count; i++)
            {
                tweens[i].GotoInSequence(time - positions[i]);
            }
        }

        internal override void OnNewLoop()
        {
            foreach (Tween t in tweens)
            {
                t.completed = false;
            }
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        internal static T Add<T>(T t) where T : Tween
        {
            tweens.Add(t);
            return t;
        }

        internal static void Remove(Tween t)
        {
            tweens.Remove(t);
        }

        // Called by the engine stand-in once a frame.
        internal static void EngineUpdate(float dt)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.killed && t.TargetGone())
                {
                    t.Kill();
                }
                t.Advance(dt);
            }
            tweens.RemoveAll(t => t.killed);
        }

        internal static void EngineClear()
        {
            foreach (Tween t in tweens)
            {
                t.Kill();
            }
            tweens.Clear();
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            // ignoreTimeScale is ignored here, so the delay advances like any other tween. DOTween
            // counts unscaled time when it is true.
            Tweener t = new Tweener(null, delay, null, null, false);
            t.onComplete = callback;
            return DOTween.Add(t);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        // -1 loops forever.
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        private static readonly System.Random shakeRandom = new System.Random(0);

        private static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float start = 0f;
            return DOTween.Add(new Tweener(target, duration, () => start = target.localPosition.y, t =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(p.x, start + (endValue - start) * t, p.z);
            }, true));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = Vector3.zero;
            return DOTween.Add(new Tweener(target, duration, () => start = target.localScale, t => target.localScale = Lerp(start, endValue, t), true));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Turns the euler angles from where they are to endValue.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            // Euler angles are interpolated component by component, so a turn from 350 to 10
            // degrees goes back through 180. DOTween's default rotate mode takes the shortest
            // route.
            Vector3 start = Vector3.zero;
            return DOTween.Add(new Tweener(target, duration, () => start = target.eulerAngles, t => target.eulerAngles = Lerp(start, endValue, t), true));
        }

        // Swings the scale by punch and back, vibrato times, damped to the start value at the end;
        // elasticity (0..1) is how far it swings past the start.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 start = Vector3.zero;
            return DOTween.Add(new Tweener(target, duration, () => start = target.localScale, t =>
            {
                float wave = (float)Math.Sin(t * Math.PI * (vibrato + 1));
                if (wave < 0f)
                {
                    wave *= Mathf.Clamp01(elasticity);
                }
                target.localScale = start + punch * (wave * (1f - t));
            }, false));
        }

        // Shakes the local rotation by up to strength degrees, back at the start value at the end.
        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Vector3 start = Vector3.zero;
            return DOTween.Add(new Tweener(target, duration, () => start = target.localEulerAngles, t =>
            {
                float amount = t >= 1f ? 0f : strength * (fadeOut ? 1f - t : 1f);
                // randomness and vibrato are ignored in this stub, which draws a fresh random
                // offset at every render. DOTween uses them to set the shake's directions and
                // frequency.
                Vector3 offset = new Vector3((float)shakeRandom.NextDouble() * 2f - 1f, (float)shakeRandom.NextDouble() * 2f - 1f, (float)shakeRandom.NextDouble() * 2f - 1f);
                target.localEulerAngles = start + offset * amount;
            }, false));
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float start = 0f;
            return DOTween.Add(new Tweener(target, duration, () => start = target.alpha, t => target.alpha = start + (endValue - start) * t, true));
        }

        public static Tweener DOColor(this UnityEngine.UI.Outline target, Color endValue, float duration)
        {
            Color start = Color.clear;
            return DOTween.Add(new Tweener(target, duration, () => start = target.effectColor, t => target.effectColor = new Color(
                start.r + (endValue.r - start.r) * t,
                start.g + (endValue.g - start.g) * t,
                start.b + (endValue.b - start.b) * t,
                start.a + (endValue.a - start.a) * t), true));
        }
    }
}
