// Stand-in for UniRx (UniRx 5 shape, operators handed to System.Reactive): the schedulers and the
// frame loop hook-up. Scheduler.MainThread is a frame-driven scheduler: its clock is simulated and
// moves only in EngineHost.AfterLateUpdate, by that frame's Time.deltaTime (MainThreadIgnoreTimeScale:
// Time.unscaledDeltaTime); work that has come due runs then, in due-time order. Frame operators (EveryUpdate, TimerFrame, DelayFrame, ...) count the
// same AfterLateUpdate calls. No thread, timer or wall clock is used. Exceptions escaping scheduled
// work go to EngineHost.ReportException. The module registers a reset with EngineHost.ResetHooks.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using RxScheduler = System.Reactive.Concurrency.IScheduler;
using RxPeriodic = System.Reactive.Concurrency.ISchedulerPeriodic;
using RxImmediate = System.Reactive.Concurrency.ImmediateScheduler;
using RxCurrentThread = System.Reactive.Concurrency.CurrentThreadScheduler;

namespace UniRx
{
    /// <summary>UniRx's scheduler interface.</summary>
    public interface IScheduler
    {
        DateTimeOffset Now { get; }
        IDisposable Schedule(Action action);
        IDisposable Schedule(TimeSpan dueTime, Action action);
    }

    public static class Scheduler
    {
        /// <summary>The frame-driven scheduler (simulated clock advanced once per engine Step).</summary>
        public static IScheduler MainThread => FrameScheduler.Instance;

        /// <summary>Like MainThread, but its clock moves by Time.unscaledDeltaTime.</summary>
        public static IScheduler MainThreadIgnoreTimeScale => FrameScheduler.IgnoreTimeScale;

        /// <summary>Runs work at once (waiting for a due time is not possible and throws).</summary>
        public static readonly IScheduler Immediate = new RxBackedScheduler(RxImmediate.Instance);

        /// <summary>Runs work on the calling thread after the current work item (trampoline).</summary>
        public static readonly IScheduler CurrentThread = new RxBackedScheduler(RxCurrentThread.Instance);

        public static class DefaultSchedulers
        {
            public static IScheduler ConstantTimeOperations { get; set; } = Immediate;
            public static IScheduler TimeBasedOperations { get; set; } = MainThread;
            public static IScheduler Iteration { get; set; } = CurrentThread;

            public static void SetDefaultForUnity()
            {
                ConstantTimeOperations = Immediate;
                TimeBasedOperations = MainThread;
                Iteration = CurrentThread;
            }
        }

        internal static RxScheduler ToRx(this IScheduler scheduler) => scheduler switch
        {
            null => throw new ArgumentNullException(nameof(scheduler)),
            IRxBacked backed => backed.Rx,
            _ => throw new NotSupportedException("Only the stand-in's own schedulers are supported."),
        };
    }

    internal interface IRxBacked
    {
        RxScheduler Rx { get; }
    }

    internal sealed class RxBackedScheduler : IScheduler, IRxBacked
    {
        public RxBackedScheduler(RxScheduler rx) { Rx = rx; }
        public RxScheduler Rx { get; }
        public DateTimeOffset Now => Rx.Now;
        public IDisposable Schedule(Action action) => System.Reactive.Concurrency.Scheduler.Schedule(Rx, action);
        public IDisposable Schedule(TimeSpan dueTime, Action action) => System.Reactive.Concurrency.Scheduler.Schedule(Rx, dueTime, action);
    }

    /// <summary>The simulated-time scheduler behind Scheduler.MainThread (and MainThreadIgnoreTimeScale).</summary>
    internal sealed class FrameScheduler : RxScheduler, RxPeriodic, IServiceProvider, IScheduler, IRxBacked
    {
        public static readonly FrameScheduler Instance = new FrameScheduler();
        public static readonly FrameScheduler IgnoreTimeScale = new FrameScheduler();
        static readonly DateTimeOffset Epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

        readonly WorkQueue queue = new WorkQueue();
        double seconds;

        public RxScheduler Rx => this;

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

        public IDisposable Schedule(Action action) => At(NowTicks, () => { action(); return null; });

        public IDisposable Schedule(TimeSpan dueTime, Action action) =>
            At(NowTicks + Ticks(dueTime), () => { action(); return null; });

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
            queue.Enqueue(tick + Math.Max(1, ticksFromNow), () => { action(); return null; });

        internal static IDisposable SchedulePeriodic(int firstTicksFromNow, int periodTicks, Action action) =>
            queue.EnqueuePeriodic(tick + Math.Max(1, firstTicksFromNow), Math.Max(1, periodTicks), () => tick, action);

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
            var w = new Work(due, ++seq, run);
            queue.Enqueue(w, (due, w.Seq));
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
                catch (Exception e) { UniRxHost.Report(e); }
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
                catch (Exception e) { UniRxHost.Report(e); }
            }
        }

        public void Clear() => queue.Clear();

        internal sealed class Work : IDisposable
        {
            readonly Func<IDisposable> run;
            IDisposable result;

            public Work(long due, long seq, Func<IDisposable> run)
            {
                Due = due;
                Seq = seq;
                this.run = run;
            }

            public long Due { get; }
            public long Seq { get; }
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
            FrameScheduler.IgnoreTimeScale.Advance(Time.unscaledDeltaTime);
        }

        static void OnReset()
        {
            FrameTicker.Reset();
            FrameScheduler.Instance.Reset();
            FrameScheduler.IgnoreTimeScale.Reset();
            ObservableWWW.ClearHandlers();
            Scheduler.DefaultSchedulers.SetDefaultForUnity();
        }

        /// <summary>An exception that escaped a subscriber or scheduled work.</summary>
        internal static void Report(Exception e) => EngineHost.ReportException(e);

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Report(e); }
        }
    }
}
