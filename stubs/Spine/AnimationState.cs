// Stand-in for the Spine runtime (spine-csharp): AnimationState and TrackEntry, play-time bookkeeping only.
// Tracks hold an entry (clip, loop flag, track time); Update(delta) advances the time and raises
// Complete each time the clip's duration (one second for every clip) passes (looping clips go on; a
// non-looping clip completes once and then holds, as in Spine, until replaced or a queued clip
// starts). No mixing: a new clip replaces the current one at once.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Spine
{
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public event TrackEntryDelegate Complete;

        private const float Duration = 1f;

        // A float sum of frame times lands a hair below a clip's end; within this it counts as reached.
        private const double Epsilon = 1e-5;

        private readonly SortedDictionary<int, TrackEntry> tracks = new SortedDictionary<int, TrackEntry>();

        public TrackEntry GetCurrent(int trackIndex)
        {
            return tracks.TryGetValue(trackIndex, out TrackEntry entry) ? entry : null;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return tracks[trackIndex] = new TrackEntry(animationName, loop);
        }

        /// <summary>
        /// Queues a clip after the last one of the track. delay: seconds after the previous clip
        /// starts; &lt;= 0 means when it completes (plus delay). On an empty track it starts at once.
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null)
                return SetAnimation(trackIndex, animationName, loop);
            while (last.Next != null) last = last.Next;
            if (delay <= 0)
                delay += last.Loop ? Duration * (1 + (int)(last.TrackTime / Duration)) : Math.Max(Duration, last.TrackTime);
            return last.Next = new TrackEntry(animationName, loop) { Delay = Math.Max(0f, delay) };
        }

        public void ClearTrack(int trackIndex)
        {
            tracks.Remove(trackIndex);
        }

        /// <summary>Advances every track by delta seconds.</summary>
        public void Update(float delta)
        {
            foreach (int trackIndex in tracks.Keys.ToArray())
            {
                TrackEntry entry = GetCurrent(trackIndex);
                Advance(trackIndex, entry, delta);

                // A queued clip starts once the current one has played for the next one's delay.
                while (GetCurrent(trackIndex) == entry && entry.Next != null && entry.TrackTime >= entry.Next.Delay - Epsilon)
                {
                    TrackEntry next = entry.Next;
                    float overshoot = Math.Max(0f, entry.TrackTime - next.Delay);
                    tracks[trackIndex] = next;
                    Advance(trackIndex, next, overshoot);
                    entry = next;
                }
            }
        }

        private void Advance(int trackIndex, TrackEntry entry, float delta)
        {
            if (delta <= 0) return;
            double before = entry.TrackTime;
            entry.trackTime += delta;
            if (entry.Loop)
            {
                long passes = (long)Math.Floor((entry.trackTime + Epsilon) / Duration) - (long)Math.Floor((before + Epsilon) / Duration);
                for (long i = 0; i < passes && GetCurrent(trackIndex) == entry; i++)
                    Complete?.Invoke(entry);
            }
            else if (!entry.completed && entry.trackTime + Epsilon >= Duration)
            {
                entry.completed = true;
                Complete?.Invoke(entry);
            }
        }
    }

    public class TrackEntry
    {
        internal float trackTime;
        internal bool completed;
        internal readonly bool Loop;
        internal float Delay;
        internal TrackEntry Next;

        /// <summary>Seconds of blending from the previous clip (kept, not used: the stand-in does not mix).</summary>
        public float mixDuration = 0.2f;

        internal TrackEntry(string animationName, bool loop)
        {
            Animation = new Animation(animationName);
            Loop = loop;
        }

        public Animation Animation { get; }
        public float MixDuration { get => mixDuration; set => mixDuration = value; }

        /// <summary>Seconds played since the entry started (setting it lets a non-looping clip complete again).</summary>
        public float TrackTime
        {
            get => trackTime;
            set { trackTime = value; completed = false; }
        }
    }
}
