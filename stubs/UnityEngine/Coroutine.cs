// Stand-in for the Unity engine (UnityEngine): coroutines and yield instructions (null, WaitForSeconds
// in scaled time, WaitForEndOfFrame, WaitUntil/WaitWhile, a nested Coroutine or IEnumerator).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator first;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingFor;
        double resumeAt;
        int steppedFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            first = routine;
            stack.Push(routine);
        }

        internal void Stop() { done = true; stack.Clear(); }

        // Whether the current yield lets the routine go on (never in the frame it yielded in).
        internal bool Ready()
        {
            if (Time.frameCount <= steppedFrame) return false;
            try
            {
                switch (waitingFor)
                {
                    case WaitForSeconds _: return Time.timeD >= resumeAt;
                    case CustomYieldInstruction cy: return !cy.keepWaiting;
                    case Coroutine c: return c.done;
                    default: return true;
                }
            }
            catch (Exception e) { EngineHost.ReportException(e); Stop(); return false; }
        }

        internal void Advance()
        {
            steppedFrame = Time.frameCount;
            while (!done)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { EngineHost.ReportException(e); Stop(); return; }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { done = true; return; }
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction)) { stack.Push(nested); continue; }
                waitingFor = current;
                if (current is WaitForSeconds w) resumeAt = Time.timeD + w.seconds;
                return;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone => true;
    }
}
