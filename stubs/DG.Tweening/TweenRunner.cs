// Stand-in for DOTween's update loop: runs every live tween once a frame on the engine's TweenTick and drops them all
// when the engine resets. A tween linked to a destroyed GameObject (SetLink) or whose target was destroyed is killed.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    internal static class TweenRunner
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        static TweenRunner()
        {
            Engine.TweenTick += Tick;
            Engine.Resetting += () => tweens.Clear();
        }

        internal static void Add(Tween t) => tweens.Add(t);

        internal static void Remove(Tween t) => tweens.Remove(t);

        internal static int KillTarget(object target)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (!ReferenceEquals(t.target, target)) continue;
                Kill(t);
                count++;
            }
            return count;
        }

        private static void Kill(Tween t)
        {
            t.active = false;
            tweens.Remove(t);
        }

        private static bool IsDestroyed(object o) => o is Object u && u == null;

        private static void Tick(float scaledDelta, float unscaledDelta)
        {
            // Tweens made during this tick (in an OnComplete) start on the next one.
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active) continue;
                if (IsDestroyed(t.link) || IsDestroyed(t.target))
                {
                    Kill(t);
                    continue;
                }
                if (t.Advance(t.isIndependentUpdate ? unscaledDelta : scaledDelta))
                {
                    Kill(t);
                    t.CallComplete();
                }
            }
        }
    }
}
