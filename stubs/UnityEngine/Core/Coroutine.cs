// Stand-in for UnityEngine's coroutine types: Coroutine (what StartCoroutine returns; yielding it waits for its end),
// YieldInstruction, WaitForSeconds (game time, stops while timeScale is 0), WaitForSecondsRealtime (unscaled time)
// and CustomYieldInstruction (waits while keepWaiting). The Engine runs the routines (Engine.Advance).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int lastStepFrame;
        internal object waitFor;   // null: next frame; a Coroutine; a CustomYieldInstruction
        internal double resumeScaled = double.NegativeInfinity;
        internal double resumeUnscaled = double.NegativeInfinity;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        // The Engine waits on unscaled time itself when this is yielded.
        public override bool keepWaiting => false;
    }
}
