// Stand-in for the Spine runtime (spine-csharp): AnimationState and TrackEntry, play-time bookkeeping only.
// Tracks hold an entry (clip, loop flag, track time); Update(delta) advances the time and raises
// Complete each time the clip's duration passes (looping clips go on; a non-looping clip completes
// once and then holds, as in Spine, until replaced or a queued clip starts). Start is raised when
// an entry becomes current, End when it is replaced or cleared (at once: no mixing). Events are
// queued and handed out after each change, so handlers may set animations themselves.
// Unknown animation names are created on demand with the skeleton's default duration (lenient).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Spine
{
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public event TrackEntryDelegate Start;
        public event TrackEntryDelegate End;
        public event TrackEntryDelegate Complete;

        private enum EventKind { Start, End, Complete }

        // A float sum of frame times lands a hair below a clip's end; within this it counts as reached.
        private const double Epsilon = 1e-5;

        private readonly Func<SkeletonData> dataSource;
        private readonly SortedDictionary<int, TrackEntry> tracks = new SortedDictionary<int, TrackEntry>();
        private readonly List<(TrackEntry entry, EventKind kind)> queue = new List<(TrackEntry, EventKind)>();
        private bool draining;

        internal AnimationState(Func<SkeletonData> dataSource)
        {
            this.dataSource = dataSource;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return tracks.TryGetValue(trackIndex, out TrackEntry entry) ? entry : null;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry(trackIndex, FindAnimation(animationName), loop);
            SetCurrent(trackIndex, entry);
            Drain();
            return entry;
        }

        /// <summary>
        /// Queues a clip after the last one of the track. delay: seconds after the previous clip
        /// starts; &lt;= 0 means when it completes (plus delay). On an empty track it starts at once
        /// and waits delay seconds before its time runs.
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var entry = new TrackEntry(trackIndex, FindAnimation(animationName), loop);
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null)
            {
                entry.Delay = Math.Max(0f, delay);
                SetCurrent(trackIndex, entry);
                Drain();
                return entry;
            }
            while (last.Next != null) last = last.Next;
            if (delay <= 0)
            {
                float duration = last.Animation.Duration;
                if (duration > 0)
                    delay += last.Loop ? duration * (1 + (int)(last.TrackTime / duration)) : Math.Max(duration, last.TrackTime);
                else
                    delay += last.TrackTime;
            }
            entry.Delay = Math.Max(0f, delay);
            last.Next = entry;
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            if (!tracks.TryGetValue(trackIndex, out TrackEntry current)) return;
            tracks.Remove(trackIndex);
            current.Next = null;
            queue.Add((current, EventKind.End));
            Drain();
        }

        public void ClearTracks()
        {
            foreach (int trackIndex in tracks.Keys.ToArray()) ClearTrack(trackIndex);
        }

        /// <summary>Advances every track by delta seconds (times the entry's TimeScale).</summary>
        public void Update(float delta)
        {
            foreach (int trackIndex in tracks.Keys.ToArray())
            {
                TrackEntry entry = GetCurrent(trackIndex);
                if (entry == null) continue;
                float entryDelta = delta * entry.TimeScale;
                if (entry.Delay > 0)
                {
                    entry.Delay -= entryDelta;
                    if (entry.Delay > 0) continue;
                    entryDelta = -entry.Delay;
                    entry.Delay = 0;
                }
                Advance(entry, entryDelta);

                // A queued clip starts once the current one has played for the next one's delay.
                while (GetCurrent(trackIndex) == entry && entry.Next != null && entry.TrackTime >= entry.Next.Delay - Epsilon)
                {
                    TrackEntry next = entry.Next;
                    float overshoot = Math.Max(0f, entry.TrackTime - next.Delay);
                    next.Delay = 0;
                    SetCurrent(trackIndex, next);
                    Drain();
                    Advance(next, overshoot);
                    entry = next;
                }
            }
            Drain();
        }

        private void Advance(TrackEntry entry, float delta)
        {
            if (delta <= 0) return;
            double before = entry.TrackTime;
            entry.trackTime += delta;
            double duration = entry.Animation.Duration;
            if (entry.Loop)
            {
                long passes = duration <= 0
                    ? 1
                    : (long)Math.Floor((entry.trackTime + Epsilon) / duration) - (long)Math.Floor((before + Epsilon) / duration);
                for (long i = 0; i < passes && GetCurrent(entry.TrackIndex) == entry; i++)
                {
                    queue.Add((entry, EventKind.Complete));
                    Drain();
                }
            }
            else if (!entry.completed && entry.trackTime + Epsilon >= duration)
            {
                entry.completed = true;
                queue.Add((entry, EventKind.Complete));
                Drain();
            }
        }

        private void SetCurrent(int trackIndex, TrackEntry entry)
        {
            TrackEntry old = GetCurrent(trackIndex);
            tracks[trackIndex] = entry;
            if (old != null)
            {
                old.Next = null; // what was queued after the old entry is dropped
                queue.Add((old, EventKind.End));
            }
            queue.Add((entry, EventKind.Start));
        }

        private Animation FindAnimation(string animationName)
        {
            if (animationName == null) throw new ArgumentNullException(nameof(animationName));
            SkeletonData data = dataSource?.Invoke();
            return data != null ? data.FindOrAddAnimation(animationName) : new Animation(animationName, 1f);
        }

        private void Drain()
        {
            if (draining) return;
            draining = true;
            try
            {
                for (int i = 0; i < queue.Count; i++)
                {
                    var (entry, kind) = queue[i];
                    switch (kind)
                    {
                        case EventKind.Start: entry.RaiseStart(); Start?.Invoke(entry); break;
                        case EventKind.End: entry.RaiseEnd(); End?.Invoke(entry); break;
                        default: entry.RaiseComplete(); Complete?.Invoke(entry); break;
                    }
                }
            }
            finally
            {
                queue.Clear();
                draining = false;
            }
        }
    }

    public class TrackEntry
    {
        internal float trackTime;
        internal bool completed;

        /// <summary>Seconds of blending from the previous clip (kept, not used: the stand-in does not mix).</summary>
        public float mixDuration = 0.2f;

        internal TrackEntry(int trackIndex, Animation animation, bool loop)
        {
            TrackIndex = trackIndex;
            Animation = animation;
            Loop = loop;
        }

        public event AnimationState.TrackEntryDelegate Start;
        public event AnimationState.TrackEntryDelegate End;
        public event AnimationState.TrackEntryDelegate Complete;

        public int TrackIndex { get; }
        public Animation Animation { get; }
        public bool Loop { get; set; }
        public float TimeScale { get; set; } = 1f;
        public float Delay { get; set; }
        internal TrackEntry Next;
        public float MixDuration { get => mixDuration; set => mixDuration = value; }

        /// <summary>Seconds played since the entry started (setting it lets a non-looping clip complete again).</summary>
        public float TrackTime
        {
            get => trackTime;
            set { trackTime = value; completed = false; }
        }

        public bool IsComplete => trackTime >= Animation.Duration;

        internal void RaiseStart() => Start?.Invoke(this);
        internal void RaiseEnd() => End?.Invoke(this);
        internal void RaiseComplete() => Complete?.Invoke(this);

        public override string ToString() => Animation.Name;
    }
}
