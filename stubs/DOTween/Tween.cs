// Stand-in for DOTween (DG.Tweening): tweens, tweeners and sequences that really run in the engine's
// frame loop. A tween waits out its delay, takes its start value, sets the value over its duration
// (scaled time, or unscaled after SetUpdate(true)), loops if asked, then calls OnComplete and dies.
// A tween whose target object was destroyed stops. Sequences play their parts one after another.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        OutQuad,
        OutBack,
        OutBounce
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public abstract class Tween
    {
        internal float duration;
        internal float delay;
        internal float elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool unscaled;
        internal bool started;
        internal bool completed;
        internal bool killed;
        internal bool sequenced;
        internal float sequenceStart;
        internal UnityEngine.Object target;
        internal TweenCallback onComplete;

        internal bool TargetGone
        {
            get { return !ReferenceEquals(target, null) && !target; }
        }

        /// <summary>Full playing time: every loop; infinite for endless loops.</summary>
        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
        }

        internal void Launch()
        {
            EngineLoop.AddTicker(() =>
            {
                if (killed || sequenced) return false;
                if (TargetGone)
                {
                    killed = true;
                    return false;
                }
                Advance(unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
                return !killed;
            });
        }

        private void Advance(float dt)
        {
            if (delay > 0f)
            {
                delay -= dt;
                if (delay > 0f) return;
                dt = -delay;
                delay = 0f;
            }
            elapsed = Math.Min(elapsed + dt, FullDuration);
            Render(elapsed);
            if (elapsed >= FullDuration) Finish();
        }

        /// <summary>Sets the value for a time in [0, FullDuration], starting the tween if it hasn't.</summary>
        internal void Render(float time)
        {
            if (!started)
            {
                started = true;
                Startup();
            }
            if (TargetGone) return;
            if (duration <= 0f)
            {
                ApplyAt(0f);
                return;
            }
            var loop = (int)(time / duration);
            var local = time - loop * duration;
            if (loops >= 0 && loop >= loops)
            {
                loop = loops - 1;
                local = duration;
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) local = duration - local;
            ApplyAt(local);
        }

        internal void Finish()
        {
            killed = true;
            if (completed) return;
            completed = true;
            if (onComplete != null) onComplete();
        }

        internal virtual void Startup()
        {
        }

        /// <summary>Sets the value for a time within one loop.</summary>
        internal abstract void ApplyAt(float time);
    }

    public abstract class Tweener : Tween
    {
        internal Ease ease = Ease.OutQuad;

        internal float Eased(float t)
        {
            switch (ease)
            {
                case Ease.OutQuad:
                    return 1f - (1f - t) * (1f - t);
                case Ease.OutBack:
                    const float s = 1.70158f;
                    t -= 1f;
                    return t * t * ((s + 1f) * t + s) + 1f;
                case Ease.OutBounce:
                    if (t < 1f / 2.75f) return 7.5625f * t * t;
                    if (t < 2f / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
                    if (t < 2.5f / 2.75f) return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
                    return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
                default:
                    return t;
            }
        }
    }

    /// <summary>A tweener of one value reached through a getter and a setter.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly Func<T> m_Get;
        private readonly Action<T> m_Set;
        private readonly Func<T, T, float, T> m_Lerp;
        private readonly T m_End;
        private T m_Start;

        internal ValueTweener(UnityEngine.Object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            this.target = target;
            this.duration = duration;
            m_Get = get;
            m_Set = set;
            m_End = end;
            m_Lerp = lerp;
            Launch();
        }

        internal override void Startup()
        {
            m_Start = m_Get();
        }

        internal override void ApplyAt(float time)
        {
            m_Set(m_Lerp(m_Start, m_End, duration > 0f ? Eased(time / duration) : 1f));
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<Tween> m_Parts = new List<Tween>();

        internal Sequence()
        {
            Launch();
        }

        /// <summary>Adds a tween at the end of the sequence (its delay comes first); it stops running alone.</summary>
        public Sequence Append(Tween t)
        {
            t.sequenced = true;
            t.sequenceStart = duration + t.delay;
            t.delay = 0f;
            if (t.loops < 0) t.loops = 1;
            duration = t.sequenceStart + t.FullDuration;
            m_Parts.Add(t);
            return this;
        }

        internal override void ApplyAt(float time)
        {
            foreach (var part in m_Parts)
            {
                if (time < part.sequenceStart && !part.started) break;
                var local = Math.Max(0f, Math.Min(time - part.sequenceStart, part.FullDuration));
                part.Render(local);
                if (local >= part.FullDuration && !part.completed)
                {
                    part.completed = true;
                    if (part.onComplete != null) part.onComplete();
                }
            }
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }

    /// <summary>Settings and controls of tweens (DOTween's TweenSettingsExtensions and TweenExtensions).</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tweener
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!t.started) t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        /// <summary>True: runs on unscaled time, so it goes on while the game is paused.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.unscaled = isIndependentUpdate;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        /// <summary>Stops the tween; with complete it first jumps to the end and calls OnComplete.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            if (complete && !t.TargetGone)
            {
                t.Render(t.loops < 0 ? t.duration : t.FullDuration);
                t.Finish();
            }
            t.killed = true;
        }

        /// <summary>Tweens play forward from the moment they are made and nothing here pauses or reverses
        /// them, so a tween is already playing forward: nothing to change.</summary>
        public static void PlayForward(this Tween t)
        {
        }
    }
}
