// Stand-in for the Unity engine (UnityEngine): coroutines and yield instructions (null, WaitForSeconds
// in scaled time, WaitUntil, a nested Coroutine).
using System;
using System.Collections;

namespace UnityEngine
{
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        object waitingFor;
        double resumeAt;
        int steppedFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal void Stop() => done = true;

        // Whether the current yield lets the routine go on (never in the frame it yielded in).
        internal bool Ready()
        {
            if (Time.frameCount <= steppedFrame) return false;
            try
            {
                switch (waitingFor)
                {
                    case WaitForSeconds _: return Time.timeD >= resumeAt;
                    case WaitUntil w: return w.predicate();
                    case Coroutine c: return c.done;
                    // Any other yielded value, an IEnumerator included, just waits one frame;
                    // Unity runs a yielded IEnumerator as a nested coroutine.
                    default: return true;
                }
            }
            catch (Exception e) { EngineHost.ReportException(e); Stop(); return false; }
        }

        internal void Advance()
        {
            steppedFrame = Time.frameCount;
            try { if (!routine.MoveNext()) done = true; }
            catch (Exception e) { EngineHost.ReportException(e); Stop(); return; }
            waitingFor = routine.Current;
            if (waitingFor is WaitForSeconds w) resumeAt = Time.timeD + w.seconds;
        }
    }
}
