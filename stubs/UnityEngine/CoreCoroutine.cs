// Stand-in for the engine's coroutine types (UnityEngine): Coroutine and the yield instructions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal const int Running = 0, Frame = 1, Fixed = 2, EndOfFrame = 3, Waiting = 4;
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
        internal int kind, frame;
        internal double until;
        internal bool done;

        internal void Stop() { done = true; owner.routines.Remove(this); }
        internal void Finish()
        {
            Stop();
            foreach (var w in waiters.ToArray()) if (!w.done) EngineCore.Step(w);
            waiters.Clear();
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
}
