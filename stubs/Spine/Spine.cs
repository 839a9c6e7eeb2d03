// Stand-in for the Spine runtime (spine-csharp, namespace Spine): skeleton data with named
// animations (durations and events), skins and slots; a Skeleton that holds its skin; and an
// AnimationState that plays animations per track in time: Start when an entry begins, Event as its
// events pass, Complete at the end of each play (each cycle when looping), End when it is
// replaced or its TrackEnd passes. Queued entries (AddAnimation) follow the current one. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>A named animation of a skeleton, with its length in seconds and its events.</summary>
    public class Animation
    {
        /// <summary>Events keyed at times within the animation, in time order.</summary>
        public readonly List<Event> Events = new List<Event>();

        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; private set; }
        public float Duration { get; set; }
    }

    public class EventData
    {
        public EventData(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>An event keyed in an animation at Time seconds.</summary>
    public class Event
    {
        public Event(float time, EventData data)
        {
            Time = time;
            Data = data;
        }

        public float Time { get; }
        public EventData Data { get; }
    }

    public class SlotData
    {
        public string Name { get; }
    }

    public class Skin
    {
        public Skin(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// What a skeleton's exported file holds. The host fills it as the file would: Animations
    /// (new Animation(name, seconds), with Events), Slots and Skins.
    /// </summary>
    public class SkeletonData
    {
        public readonly List<Animation> Animations = new List<Animation>();
        public readonly List<SlotData> Slots = new List<SlotData>();
        public readonly List<Skin> Skins = new List<Skin>();

        /// <summary>The animation of that name, or null if the skeleton has none.</summary>
        public Animation FindAnimation(string animationName)
        {
            return Animations.Find(a => a.Name == animationName);
        }
    }

    public class Slot
    {
        public Slot(SlotData data)
        {
            Data = data;
        }

        public SlotData Data { get; private set; }
    }

    /// <summary>A skeleton instance: its slots and current skin; the pose itself is not computed.</summary>
    public class Skeleton
    {
        public Skeleton(SkeletonData data)
        {
            Data = data;
            Slots = data.Slots.ConvertAll(d => new Slot(d));
        }

        public SkeletonData Data { get; private set; }
        public List<Slot> Slots { get; private set; }
        public Skin Skin { get; private set; }

        /// <summary>Sets the skin by name; a name the data doesn't list still becomes the skin.</summary>
        public void SetSkin(string skinName)
        {
            Skin = Data.Skins.Find(s => s.Name == skinName) ?? new Skin(skinName);
        }

        public void SetToSetupPose()
        {
        }

        public void SetSlotsToSetupPose()
        {
        }
    }

    /// <summary>One animation played (or queued) on a track.</summary>
    public class TrackEntry
    {
        /// <summary>When the track time reaches this (and nothing is queued), the entry ends and the track empties.</summary>
        public float trackEnd = float.MaxValue;
        internal TrackEntry next;
        internal bool applied;

        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
        public float TimeScale { get; set; } = 1f;
        /// <summary>Seconds (in this entry's time) before it starts; for a queued entry, from the start of the one before.</summary>
        public float Delay { get; set; }
        /// <summary>Seconds this entry has played, in its own (time-scaled) time.</summary>
        public float TrackTime { get; set; }
        public float AnimationStart { get; set; }
        public float AnimationEnd { get; set; }

        public float TrackEnd
        {
            get { return trackEnd; }
            set { trackEnd = value; }
        }

        public event AnimationState.TrackEntryDelegate End, Complete;
        public event AnimationState.TrackEntryEventDelegate Event;

        internal void OnEnd()
        {
            if (End != null) End(this);
        }

        internal void OnComplete()
        {
            if (Complete != null) Complete(this);
        }

        internal void OnEvent(Event e)
        {
            if (Event != null) Event(this, e);
        }
    }

    /// <summary>
    /// Plays animations on tracks. Update(seconds) advances every track; the Spine.Unity renderers
    /// call it once a frame with the frame's scaled time.
    /// </summary>
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        /// <summary>Length of an animation that the skeleton data doesn't list.</summary>
        public const float DefaultDuration = 1f;

        private readonly List<TrackEntry> m_Tracks = new List<TrackEntry>();

        public AnimationState(SkeletonData data)
        {
            Data = data;
        }

        public SkeletonData Data { get; private set; }
        public float TimeScale { get; set; } = 1f;

        public event TrackEntryDelegate Start, End, Complete;
        public event TrackEntryEventDelegate Event;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return SetAnimation(trackIndex, FindOrDefault(animationName), loop);
        }

        /// <summary>Plays the animation now, replacing the current entry (which ends) and the queue.</summary>
        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            var entry = NewEntry(animation, loop);
            SetCurrent(trackIndex, entry);
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            return AddAnimation(trackIndex, FindOrDefault(animationName), loop, delay);
        }

        /// <summary>
        /// Queues the animation after the last entry of the track; a delay of 0 or less counts from that
        /// entry's end (a looping one's current cycle). On an empty track it starts now, after the delay.
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            var entry = NewEntry(animation, loop);
            var last = GetCurrent(trackIndex);
            if (last == null)
            {
                entry.Delay = Math.Max(0f, delay);
                SetCurrent(trackIndex, entry);
                return entry;
            }
            while (last.next != null) last = last.next;
            if (delay <= 0f)
            {
                var length = last.AnimationEnd - last.AnimationStart;
                if (length > 0f)
                {
                    delay += last.Loop ? length * (1 + (int)(last.TrackTime / length)) : Math.Max(length, last.TrackTime);
                }
                else
                {
                    delay = last.TrackTime;
                }
            }
            entry.Delay = delay;
            last.next = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < m_Tracks.Count ? m_Tracks[trackIndex] : null;
        }

        /// <summary>Advances every track by delta seconds and raises the events that passed.</summary>
        public void Update(float delta)
        {
            delta *= TimeScale;
            for (var i = 0; i < m_Tracks.Count; i++)
            {
                var current = m_Tracks[i];
                if (current == null) continue;
                var d = delta * current.TimeScale;
                if (current.Delay > 0f)
                {
                    current.Delay -= d;
                    if (current.Delay > 0f) continue;
                    d = -current.Delay;
                    current.Delay = 0f;
                }
                var from = current.applied ? current.TrackTime : -1f;
                current.TrackTime += d;
                current.applied = true;
                RaiseTimedEvents(i, current, from);
                if (m_Tracks[i] != current) continue;
                var next = current.next;
                if (next != null && current.TrackTime >= next.Delay)
                {
                    var over = (current.TrackTime - next.Delay) / current.TimeScale;
                    next.Delay = 0f;
                    SetCurrent(i, next);
                    if (m_Tracks[i] != next) continue;
                    next.TrackTime = over * next.TimeScale;
                    next.applied = true;
                    RaiseTimedEvents(i, next, -1f);
                }
                else if (next == null && current.TrackTime >= current.trackEnd)
                {
                    m_Tracks[i] = null;
                    RaiseEnd(current);
                }
            }
        }

        private Animation FindOrDefault(string animationName)
        {
            return Data.FindAnimation(animationName) ?? new Animation(animationName, DefaultDuration);
        }

        private static TrackEntry NewEntry(Animation animation, bool loop)
        {
            if (animation == null) throw new ArgumentNullException("animation");
            return new TrackEntry { Animation = animation, Loop = loop, AnimationEnd = animation.Duration };
        }

        private void SetCurrent(int index, TrackEntry entry)
        {
            while (m_Tracks.Count <= index) m_Tracks.Add(null);
            var from = m_Tracks[index];
            m_Tracks[index] = entry;
            if (from != null)
            {
                from.next = null;
                RaiseEnd(from);
            }
            if (Start != null) Start(entry);
        }

        private void RaiseEnd(TrackEntry entry)
        {
            entry.OnEnd();
            if (End != null) End(entry);
        }

        /// <summary>Raises the Event and Complete events passed between track time `from` (exclusive,
        /// -1 before the first update) and the entry's track time now.</summary>
        private void RaiseTimedEvents(int index, TrackEntry entry, float from)
        {
            var length = entry.AnimationEnd - entry.AnimationStart;
            var to = entry.TrackTime;
            var cycle = length > 0f ? (int)(Math.Max(0f, from) / length) : 0;
            while (entry.Loop || cycle == 0)
            {
                var cycleStart = cycle * length;
                foreach (var e in entry.Animation.Events.ToArray())
                {
                    if (e.Time < entry.AnimationStart || e.Time > entry.AnimationEnd) continue;
                    var at = cycleStart + e.Time - entry.AnimationStart;
                    if (at > from && at <= to) RaiseEvent(entry, e);
                    if (m_Tracks[index] != entry) return;
                }
                var end = cycleStart + length;
                if (end > to) return;
                if (end > from) RaiseComplete(entry);
                if (m_Tracks[index] != entry || length <= 0f) return;
                cycle++;
            }
        }

        private void RaiseEvent(TrackEntry entry, Event e)
        {
            entry.OnEvent(e);
            if (Event != null) Event(entry, e);
        }

        private void RaiseComplete(TrackEntry entry)
        {
            entry.OnComplete();
            if (Complete != null) Complete(entry);
        }
    }
}
