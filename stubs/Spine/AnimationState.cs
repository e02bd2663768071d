// Stands in for the Spine runtime's Spine.AnimationState: tracks of named animations that each last 1 s.
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);
        public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);

        public event CompleteDelegate Complete;
        public event EventDelegate Event;

        public float TimeScale = 1f;

        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        // Replaces the track's animation and drops what was queued after it.
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            var entry = new TrackEntry(Animation.Named(animationName), loop);
            tracks[trackIndex] = entry;
            return entry;
        }

        // Queues after the last animation of the track; delay <= 0 counts from the end of that animation.
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null) return SetAnimation(trackIndex, animationName, loop);
            while (last.next != null) last = last.next;
            var entry = new TrackEntry(Animation.Named(animationName), loop);
            entry.delay = delay <= 0 ? last.EndTime + delay : delay;
            last.next = entry;
            return entry;
        }

        public void ClearTracks()
        {
            tracks.Clear();
        }

        // Advances every track, raising Event and Complete as their times pass; a queued animation
        // takes over once the time reaches its delay.
        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry entry = tracks[i];
                float left = delta;
                while (entry != null && left > 0)
                {
                    float from = entry.Time, to = from + left;
                    TrackEntry next = entry.next;
                    if (next != null && to >= next.delay)
                    {
                        float until = System.Math.Max(next.delay, from);
                        if (!Advance(i, entry, from, until)) break;
                        tracks[i] = next;
                        left = to - until;
                        entry = next;
                    }
                    else
                    {
                        Advance(i, entry, from, to);
                        break;
                    }
                }
            }
        }

        // Moves the entry's time from 'from' to 'to', raising events then Complete loop by loop.
        // Returns false when a handler replaced or cleared the entry.
        bool Advance(int track, TrackEntry entry, float from, float to)
        {
            entry.Time = to;
            float end = entry.EndTime;
            int lastLoop = entry.Loop ? (int)(to / end) : 0;
            for (int loop = (int)(from / end); loop <= lastLoop; loop++)
            {
                foreach (var e in entry.animation.events)
                {
                    float at = loop * end + e.time;
                    if (at >= from && at < to)
                    {
                        Event?.Invoke(this, track, new Event(e.name));
                        if (GetCurrent(track) != entry) return false;
                    }
                }
                float boundary = (loop + 1) * end;
                if (boundary > from && boundary <= to)
                {
                    Complete?.Invoke(this, track, loop + 1);
                    if (GetCurrent(track) != entry) return false;
                }
            }
            return true;
        }
    }

    public class TrackEntry
    {
        public Animation animation;
        public float Time;
        public bool Loop;
        internal float delay;
        internal TrackEntry next;

        internal TrackEntry(Animation animation, bool loop)
        {
            this.animation = animation;
            Loop = loop;
        }

        public Animation Animation { get { return animation; } }
        public float EndTime { get { return animation.duration; } }
    }

    public class Animation
    {
        public string name;
        internal float duration = 1f;
        internal readonly List<(float time, string name)> events = new List<(float, string)>();

        public string Name { get { return name; } }

        // Every animation lasts 1 s; the placeholder skeleton's only event is the production clip's "product", half-way.
        internal static Animation Named(string name)
        {
            var animation = new Animation { name = name };
            if (name == "pd_001") animation.events.Add((0.5f, "product"));
            return animation;
        }
    }

    public class Event
    {
        readonly string name;

        internal Event(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
