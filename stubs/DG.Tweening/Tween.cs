// Stand-in for DOTween's Tween, Tweener and Sequence, with TweenCallback, Ease and LoopType.
// A tween runs on the engine's frames (TweenRunner): scaled time, or unscaled time after SetUpdate(true). It takes its
// start value when it first runs, eases towards its end value, loops (-1 = forever; Yoyo runs back on odd loops) and
// calls OnComplete once when it ends. A killed tween calls nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset,
        Linear,
        InQuad,
        OutQuad,
        InOutQuad,
        // A blink between the start and end values; treated here as Linear (the fade still runs and loops).
        Flash,
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
    }

    public abstract class Tween
    {
        internal object target;
        internal GameObject link;
        internal bool isIndependentUpdate;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal float overshoot;
        internal TweenCallback onComplete;
        internal bool active = true;       // false once killed or completed
        internal bool completeCalled;
        private bool started;
        private double elapsed;

        internal Tween()
        {
            TweenRunner.Add(this);
        }

        // Length of one loop (the delay excluded).
        internal abstract float CycleDuration { get; }

        // Delay plus every loop; infinite for endless loops.
        internal float FullDuration => loops < 0 ? float.PositiveInfinity : delay + CycleDuration * Math.Max(loops, 1);

        protected virtual void Startup() { }

        // Sets the animated value for a time within one loop (0 .. CycleDuration).
        protected abstract void Render(float cycleTime);

        internal bool Advance(float dt)
        {
            elapsed += dt;
            return Goto(elapsed);
        }

        // Shows the tween at a time since it began (delay included); true once it has reached its end.
        internal bool Goto(double time)
        {
            time -= delay;
            if (time < 0) return false;
            if (!started)
            {
                started = true;
                Startup();
            }
            float d = CycleDuration;
            int n = loops == 0 ? 1 : loops;
            if (n > 0 && time >= d * (double)n - 1e-5)
            {
                Render(loopType == LoopType.Yoyo && n % 2 == 0 ? 0f : d);
                return true;
            }
            if (d <= 0f)
            {
                Render(d);
                return false;
            }
            long index = (long)(time / d);
            float local = (float)(time - index * (double)d);
            if (loopType == LoopType.Yoyo && index % 2 == 1) local = d - local;
            Render(local);
            return false;
        }

        internal void CallComplete()
        {
            if (completeCalled) return;
            completeCalled = true;
            onComplete?.Invoke();
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.Unset:
                case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
                default: return t;
            }
        }
    }

    // A tween of one float value between the value read at its start and an end value.
    public class Tweener : Tween
    {
        private readonly Func<float> getter;
        private readonly Action<float> setter;
        private readonly float endValue;
        private readonly float duration;
        private float startValue;

        internal Tweener(object target, Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
        }

        internal override float CycleDuration => duration;

        protected override void Startup() => startValue = getter();

        protected override void Render(float cycleTime)
        {
            float p = duration > 0f ? Mathf.Clamp01(cycleTime / duration) : 1f;
            setter(startValue + (endValue - startValue) * Evaluate(ease, p));
        }
    }

    // Steps run one after another: tweens (each calls its own OnComplete when done) and intervals.
    public sealed class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> steps = new List<KeyValuePair<float, Tween>>();
        private float length;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        internal override float CycleDuration => length;

        public Sequence Append(Tween t)
        {
            TweenRunner.Remove(t);
            steps.Add(new KeyValuePair<float, Tween>(length, t));
            length += t.FullDuration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            length += interval;
            return this;
        }

        protected override void Render(float cycleTime)
        {
            foreach (KeyValuePair<float, Tween> step in steps.ToArray())
            {
                if (step.Value.Goto(cycleTime - step.Key)) step.Value.CallComplete();
            }
        }
    }
}
