// Stand-in for UniRx (UniRx 5 shape, operators handed to System.Reactive): the frame-driven
// scheduler and the frame loop hook-up. FrameScheduler (UniRx's Scheduler.MainThread) runs the
// time-based operators: its clock is simulated and moves only in EngineHost.AfterLateUpdate, by
// that frame's Time.deltaTime; work that has come due runs then, in due-time order. Frame
// operators (EveryUpdate, TimerFrame, DelayFrame, ...) count the same AfterLateUpdate calls
// (FrameTicker). No thread, timer or wall clock is used. Exceptions escaping scheduled work go to
// EngineHost.ReportException. The module registers a reset with EngineHost.ResetHooks.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using RxScheduler = System.Reactive.Concurrency.IScheduler;
using RxPeriodic = System.Reactive.Concurrency.ISchedulerPeriodic;

namespace UniRx
{
    /// <summary>The simulated-time scheduler of the time-based operators.</summary>
    internal sealed class FrameScheduler : RxScheduler, RxPeriodic, IServiceProvider
    {
        public static readonly FrameScheduler Instance = new FrameScheduler();
        static readonly DateTimeOffset Epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

        readonly WorkQueue queue = new WorkQueue();
        double seconds;

        public DateTimeOffset Now => Epoch.AddTicks(NowTicks);

        long NowTicks => (long)Math.Round(seconds * TimeSpan.TicksPerSecond);

        /// <summary>Moves the clock by one frame and runs what came due, earliest first. Work
        /// scheduled while this runs waits for the next frame even if already due.</summary>
        internal void Advance(double deltaSeconds)
        {
            if (deltaSeconds > 0) seconds += deltaSeconds;
            queue.RunDue(NowTicks);
        }

        internal void Reset()
        {
            queue.Clear();
            seconds = 0;
        }

        IDisposable At(long dueTicks, Func<IDisposable> run) => queue.Enqueue(Math.Max(dueTicks, NowTicks), run);

        static long Ticks(TimeSpan t) => t < TimeSpan.Zero ? 0 : t.Ticks;

        public IDisposable Schedule<TState>(TState state, Func<RxScheduler, TState, IDisposable> action) =>
            At(NowTicks, () => action(this, state));

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<RxScheduler, TState, IDisposable> action) =>
            At(NowTicks + Ticks(dueTime), () => action(this, state));

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<RxScheduler, TState, IDisposable> action) =>
            At((dueTime - Epoch).Ticks, () => action(this, state));

        /// <summary>Periodic work: due every period from now (at most once per frame; missed
        /// periods are skipped). It keeps running when one run throws (the error is reported).</summary>
        public IDisposable SchedulePeriodic<TState>(TState state, TimeSpan period, Func<TState, TState> action) =>
            queue.EnqueuePeriodic(NowTicks + Ticks(period), Ticks(period), () => NowTicks, () => state = action(state));

        public object GetService(Type serviceType) => serviceType == typeof(RxPeriodic) ? this : null;
    }

    /// <summary>Counts frames for the frame operators: one tick per AfterLateUpdate.</summary>
    internal static class FrameTicker
    {
        static readonly WorkQueue queue = new WorkQueue();
        static long tick;

        /// <summary>Runs the action on the n-th tick from now (n >= 1; tick 1 is the end of the
        /// current frame, or of the next Step when called outside a Step).</summary>
        internal static IDisposable Schedule(int ticksFromNow, Action action) =>
            queue.Enqueue(tick + ticksFromNow, () => { action(); return null; });

        internal static IDisposable SchedulePeriodic(int firstTicksFromNow, int periodTicks, Action action) =>
            queue.EnqueuePeriodic(tick + firstTicksFromNow, periodTicks, () => tick, action);

        internal static void Tick()
        {
            tick++;
            queue.RunDue(tick);
        }

        internal static void Reset()
        {
            queue.Clear();
            tick = 0;
        }
    }

    /// <summary>Work ordered by (due, order of scheduling).</summary>
    internal sealed class WorkQueue
    {
        readonly PriorityQueue<Work, (long due, long seq)> queue = new PriorityQueue<Work, (long, long)>();
        long seq;

        public Work Enqueue(long due, Func<IDisposable> run)
        {
            var w = new Work(run);
            queue.Enqueue(w, (due, ++seq));
            return w;
        }

        /// <summary>Runs tick() at firstDue, then every period; exceptions are reported and the
        /// period goes on. A period of 0 means every pass.</summary>
        public IDisposable EnqueuePeriodic(long firstDue, long period, Func<long> now, Action tick)
        {
            var handle = new SerialDisposable();
            long due = firstDue;
            IDisposable Run()
            {
                if (handle.IsDisposed) return null;
                try { tick(); }
                catch (Exception e) { EngineHost.ReportException(e); }
                if (handle.IsDisposed) return null;
                var n = now();
                if (period <= 0) due = n;
                else do { due += period; } while (due <= n);
                handle.Disposable = Enqueue(due, Run);
                return null;
            }
            handle.Disposable = Enqueue(due, Run);
            return handle;
        }

        public void RunDue(long now)
        {
            var limit = seq;
            while (queue.TryPeek(out var w, out var key))
            {
                if (key.due > now || key.seq > limit) break;
                queue.Dequeue();
                if (w.Cancelled) continue;
                try { w.Execute(); }
                catch (Exception e) { EngineHost.ReportException(e); }
            }
        }

        public void Clear() => queue.Clear();

        internal sealed class Work : IDisposable
        {
            readonly Func<IDisposable> run;
            IDisposable result;

            public Work(Func<IDisposable> run)
            {
                this.run = run;
            }

            public bool Cancelled { get; private set; }

            public void Execute()
            {
                var r = run();
                if (Cancelled) r?.Dispose();
                else result = r;
            }

            public void Dispose()
            {
                Cancelled = true;
                var r = result;
                result = null;
                r?.Dispose();
            }
        }
    }

    /// <summary>Hooks the stand-in into the engine's frame loop and reset.</summary>
    internal static class UniRxHost
    {
#pragma warning disable CA2255 // the stand-in library hooks itself into the engine when loaded
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Register()
        {
            EngineHost.AfterLateUpdate += OnFrame;
            EngineHost.ResetHooks += OnReset;
        }

        static void OnFrame()
        {
            FrameTicker.Tick();
            FrameScheduler.Instance.Advance(Time.deltaTime);
        }

        static void OnReset()
        {
            FrameTicker.Reset();
            FrameScheduler.Instance.Reset();
            ObservableWWW.ClearHandlers();
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { EngineHost.ReportException(e); }
        }
    }
}
