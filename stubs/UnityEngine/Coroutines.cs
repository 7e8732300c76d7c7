// Stands in for the Unity engine (coroutines and the yield instructions).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public class AsyncOperation : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>A running coroutine: a stack of iterators (a yielded IEnumerator runs nested, at once) and what it waits for.
    /// yield null (or anything else unknown) waits a frame; WaitForSeconds waits on Time.time; WaitForEndOfFrame waits for
    /// the end of this frame; a yielded Coroutine waits until that one ends (and goes on at once when it does).</summary>
    public sealed class Coroutine : YieldInstruction
    {
        enum Wait { Frame, Seconds, EndOfFrame, Routine }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        Wait wait;
        int frame;
        double due;
        Coroutine other, waiter;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (done) return false;
            if (endOfFrame) return wait == Wait.EndOfFrame && Engine.frameCount >= frame;
            switch (wait)
            {
                case Wait.Frame: return Engine.frameCount >= frame;
                case Wait.Seconds: return Engine.frameCount >= frame && Time.now + 1e-6 >= due;
                case Wait.Routine: return other.done;
                default: return false;
            }
        }

        /// <summary>Runs the coroutine up to its next yield.</summary>
        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Engine.LogException(e); done = true; return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count > 0) continue;
                    done = true;
                    if (waiter != null && waiter.other == this && !waiter.done) waiter.Step();   // the waiting coroutine goes on at once
                    return;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                if (y is Coroutine c && c.done) continue;
                frame = Engine.frameCount + 1;
                wait = y is WaitForSeconds ? Wait.Seconds : y is WaitForEndOfFrame ? Wait.EndOfFrame : y is Coroutine ? Wait.Routine : Wait.Frame;
                if (y is WaitForSeconds w) due = Time.now + w.seconds;
                if (y is WaitForEndOfFrame) frame = Engine.frameCount;
                other = y as Coroutine;
                if (other != null) other.waiter = this;
                return;
            }
        }
    }
}
