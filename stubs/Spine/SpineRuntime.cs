// Stand-in for the Spine runtime (spine-csharp, namespace Spine): skeleton data, skins and an animation state as plain data, no skeleton art.
using System;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>An animation: a name, a length in seconds and the events keyed at times in it.</summary>
    public class Animation
    {
        public string name;
        public float duration;
        public readonly List<Event> events = new List<Event>();

        public Animation(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
        }

        public string Name { get { return name; } }
        public float Duration { get { return duration; } set { duration = value; } }
    }

    public class EventData
    {
        public EventData(string name) { Name = name; }
        public string Name { get; private set; }
    }

    /// <summary>An event keyed at a time in an animation.</summary>
    public class Event
    {
        public Event(float time, EventData data) { Time = time; Data = data; }
        public float Time { get; private set; }
        public EventData Data { get; private set; }
    }

    public class Attachment
    {
        public Attachment(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class Skin
    {
        internal readonly Dictionary<KeyValuePair<int, string>, Attachment> attachments = new Dictionary<KeyValuePair<int, string>, Attachment>();

        public Skin(string name) { Name = name; }
        public string Name { get; private set; }

        public void AddAttachment(int slotIndex, string name, Attachment attachment)
        {
            attachments[new KeyValuePair<int, string>(slotIndex, name)] = attachment;
        }

        public Attachment GetAttachment(int slotIndex, string name)
        {
            Attachment a;
            attachments.TryGetValue(new KeyValuePair<int, string>(slotIndex, name), out a);
            return a;
        }

        public void Clear()
        {
            attachments.Clear();
        }
    }

    /// <summary>
    /// What an exported skeleton holds, as plain lists (there is no skeleton file here). An animation
    /// asked for by a name the data lacks is added with a length of 1 second.
    /// </summary>
    public class SkeletonData
    {
        public const float DefaultAnimationDuration = 1f;
        public string Name;
        public readonly List<string> slots = new List<string>();
        public readonly List<Skin> skins = new List<Skin>();
        public readonly List<EventData> events = new List<EventData>();
        public readonly List<Animation> animations = new List<Animation>();

        public SkeletonData()
        {
            DefaultSkin = new Skin("default");
            skins.Add(DefaultSkin);
        }

        public Skin DefaultSkin { get; set; }
        public Skin FindSkin(string skinName) { return skins.Find(s => s.Name == skinName); }
        public EventData FindEvent(string eventDataName) { return events.Find(e => e.Name == eventDataName); }
        public int FindSlotIndex(string slotName) { return slots.IndexOf(slotName); }

        internal Animation GetOrAddAnimation(string animationName)
        {
            Animation a = animations.Find(x => x.name == animationName);
            if (a == null)
            {
                a = new Animation(animationName, DefaultAnimationDuration);
                animations.Add(a);
            }
            return a;
        }
    }

    public class Skeleton
    {
        public float R = 1f, G = 1f, B = 1f, A = 1f;

        public Skeleton(SkeletonData data)
        {
            Data = data;
            Skin = data.DefaultSkin;
        }

        public SkeletonData Data { get; private set; }
        public Skin Skin { get; set; }

        public void SetSkin(Skin newSkin)
        {
            // Only the reference changes here; spine-csharp's SetSkin also attaches the new skin's
            // attachments to the slots, taking them from the old skin's or from the setup pose
            // when there was no skin before.
            Skin = newSkin;
        }

        /// <summary>A skin name the data lacks is added as an empty skin.</summary>
        public void SetSkin(string skinName)
        {
            // spine-csharp throws an ArgumentException for a skin name the data lacks; this stub
            // never throws here.
            Skin skin = Data.FindSkin(skinName);
            if (skin == null)
            {
                skin = new Skin(skinName);
                Data.skins.Add(skin);
            }
            SetSkin(skin);
        }

        public void SetSlotsToSetupPose()
        {
            // No slots without skeleton art.
        }
    }

    public class TrackEntry
    {
        internal float delay;
        internal TrackEntry next;
        internal bool isEmpty;

        internal TrackEntry(int trackIndex, Animation animation, bool loop)
        {
            TrackIndex = trackIndex;
            Animation = animation;
            Loop = loop;
        }

        public int TrackIndex { get; private set; }
        public Animation Animation { get; private set; }
        public bool Loop { get; set; }
        public float TrackTime { get; set; }
        public float TimeScale { get; set; } = 1f;

        /// <summary>
        /// spine-csharp's TrackEntry and AnimationState also raise Interrupt and Dispose events;
        /// this stub has neither.
        /// </summary>
        public event AnimationState.TrackEntryDelegate Start, End, Complete;
        public event AnimationState.TrackEntryEventDelegate Event;

        internal void Fire(int kind, Event e)
        {
            AnimationState.TrackEntryDelegate d = kind == 0 ? Start : kind == 1 ? End : Complete;
            if (kind == 3 && Event != null) Event(this, e);
            else if (kind < 3 && d != null) d(this);
        }
    }

    /// <summary>
    /// Plays animations on tracks as time passes: an entry added to a track starts once the one before
    /// it has played through (plus the delay), Complete fires each time an entry reaches the end of its
    /// animation, Start/End as entries begin and are replaced, Event as keyed event times pass.
    /// </summary>
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        const int StartKind = 0, EndKind = 1, CompleteKind = 2, EventKind = 3;
        static readonly Animation emptyAnimation = new Animation("<empty>", 0f);
        readonly SkeletonData data;
        readonly SortedDictionary<int, TrackEntry> tracks = new SortedDictionary<int, TrackEntry>();

        public AnimationState(SkeletonData data)
        {
            this.data = data;
        }

        public event TrackEntryDelegate Start, End, Complete;
        public event TrackEntryEventDelegate Event;

        public float TimeScale { get; set; } = 1f;

        public TrackEntry GetCurrent(int trackIndex)
        {
            TrackEntry e;
            tracks.TryGetValue(trackIndex, out e);
            return e;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            // An unknown name never throws here, unlike spine-csharp, whose SetAnimation and
            // AddAnimation by name throw an ArgumentException when the animation is not found.
            return SetAnimation(trackIndex, data.GetOrAddAnimation(animationName), loop);
        }

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            TrackEntry entry = new TrackEntry(trackIndex, animation, loop);
            SetCurrent(trackIndex, entry);
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            return AddAnimation(trackIndex, data.GetOrAddAnimation(animationName), loop, delay);
        }

        /// <summary>A delay of 0 or less counts from the end of the previous entry's current run.</summary>
        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            TrackEntry entry = new TrackEntry(trackIndex, animation, loop);
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null)
            {
                entry.delay = Math.Max(0f, delay);
                SetCurrent(trackIndex, entry);
                return entry;
            }
            while (last.next != null)
            {
                last = last.next;
            }
            // No mix time is subtracted, unlike spine-csharp, which shortens the delay by the mix
            // duration from AnimationStateData; here a 2 s non-looping previous entry with delay 0
            // gives delay = 0 + 2 * 1 = 2, so the next entry waits the full 2 s of track time.
            if (delay <= 0f)
            {
                float d = last.Animation.duration;
                float runs = last.Loop && d > 0f ? 1 + (int)(last.TrackTime / d) : 1;
                delay = Math.Max(0f, delay + d * runs);
            }
            entry.delay = delay;
            last.next = entry;
            return entry;
        }

        /// <summary>Queues a fade to the setup pose; the track is cleared once it is reached.</summary>
        public TrackEntry AddEmptyAnimation(int trackIndex, float mixDuration, float delay)
        {
            TrackEntry entry = AddAnimation(trackIndex, emptyAnimation, false, delay <= 0f ? delay - mixDuration : delay);
            entry.isEmpty = true;
            return entry;
        }

        public void Update(float delta)
        {
            foreach (int index in new List<int>(tracks.Keys))
            {
                TrackEntry current = GetCurrent(index);
                float d = delta * TimeScale * current.TimeScale;
                if (current.delay > 0f)
                {
                    current.delay -= d;
                    if (current.delay > 0f) continue;
                    d = -current.delay;
                    current.delay = 0f;
                }
                float from = current.TrackTime;
                current.TrackTime += d;
                Play(current, from, current.TrackTime);
                TrackEntry next = current.next;
                if (GetCurrent(index) != current) continue;
                if (next != null && current.TrackTime >= next.delay)
                {
                    float carry = current.TrackTime - next.delay;
                    next.delay = 0f;
                    SetCurrent(index, next);
                    next.TrackTime = carry;
                }
                else if (current.isEmpty)
                {
                    tracks.Remove(index);
                    Fire(EndKind, current, null);
                }
            }
        }

        /// <summary>There are no bones to pose; true when some track is playing.</summary>
        public bool Apply(Skeleton skeleton)
        {
            return tracks.Count > 0;
        }

        void SetCurrent(int index, TrackEntry entry)
        {
            TrackEntry old = GetCurrent(index);
            tracks[index] = entry;
            if (old != null) Fire(EndKind, old, null);
            // Listeners run at once, inside this call; spine-csharp queues track events and drains
            // them after the state change, whereas here a listener that sets a new animation
            // re-enters SetCurrent before this call returns.
            Fire(StartKind, entry, null);
        }

        void Fire(int kind, TrackEntry entry, Event e)
        {
            entry.Fire(kind, e);
            TrackEntryDelegate d = kind == StartKind ? Start : kind == EndKind ? End : Complete;
            if (kind == EventKind && Event != null) Event(entry, e);
            else if (kind != EventKind && d != null) d(entry);
        }

        void Play(TrackEntry entry, float from, float to)
        {
            float dur = entry.Animation.duration;
            int completions = dur <= 0f ? (from <= 0f && to > 0f ? 1 : 0) : from < dur && to >= dur ? 1 : 0;
            int first = 0, last = 0;
            if (dur > 0f && entry.Loop)
            {
                first = (int)Math.Floor(from / dur);
                last = Math.Min((int)Math.Floor(to / dur), first + 1000);
                completions = last - first;
            }
            for (int k = first; k <= last && dur > 0f; k++)
            {
                float a = from - k * dur, b = to - k * dur;
                foreach (Event e in entry.Animation.events.ToArray())
                {
                    if ((e.Time > a || (a == 0f && k == 0 && e.Time == 0f)) && e.Time <= b)
                    {
                        Fire(EventKind, entry, e);
                    }
                }
            }
            for (int i = 0; i < completions; i++)
            {
                Fire(CompleteKind, entry, null);
            }
        }
    }
}
