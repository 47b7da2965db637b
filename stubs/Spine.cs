// Stand-in for the Spine skeletal-animation runtime (Spine and Spine.Unity): a skeleton's data is a
// list of animations, each a name, a duration and named events at given times; AnimationState
// plays them on tracks (set, or queued after the current one) and raises Event when playback
// crosses an event's time. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>Stand-in for Spine's SkeletonAnimation component: advances its state every frame by deltaTime x timeScale.</summary>
public class SkeletonAnimation : MonoBehaviour
{
	public Spine.Unity.SkeletonDataAsset skeletonDataAsset = new Spine.Unity.SkeletonDataAsset();
	public float timeScale = 1f;
	/// <summary>Exists from the moment the component does (before Awake).</summary>
	public Spine.AnimationState state;

	public SkeletonAnimation()
	{
		state = NewState();
	}

	Spine.AnimationState NewState()
	{
		return new Spine.AnimationState(animationName => skeletonDataAsset == null ? null : skeletonDataAsset.FindAnimation(animationName));
	}

	/// <summary>A copy gets its own state, looking up its own data.</summary>
	internal override void ResetState()
	{
		base.ResetState();
		state = NewState();
	}

	void Update()
	{
		state.Update(Time.deltaTime * timeScale);
	}
}

namespace Spine.Unity
{
	/// <summary>Stand-in for Spine's skeleton data: the animations the skeleton has, built in code by the host.</summary>
	public class SkeletonDataAsset
	{
		public List<Animation> animations = new List<Animation>();

		/// <summary>The animation with this name, or null.</summary>
		public Animation FindAnimation(string animationName)
		{
			return animations.Find(a => a.Name == animationName);
		}
	}
}

namespace Spine
{
	/// <summary>A named event at a time (seconds) of an animation.</summary>
	public class EventTime
	{
		public EventData Data { get; private set; }
		public float Time { get; private set; }

		public EventTime(string eventName, float time)
		{
			Data = new EventData(eventName);
			Time = time;
		}
	}

	public class Animation
	{
		public string Name { get; private set; }
		public float Duration { get; private set; }
		public List<EventTime> Events { get; private set; }

		public Animation(string name, float duration, params EventTime[] events)
		{
			Name = name;
			Duration = duration;
			Events = new List<EventTime>(events);
		}
	}

	public class EventData
	{
		public string Name { get; private set; }

		public EventData(string name) { Name = name; }
	}

	/// <summary>What the Event handlers receive: the event's data and its time in the animation.</summary>
	public class Event
	{
		public EventData Data { get; private set; }
		public float Time { get; private set; }

		public Event(float time, EventData data)
		{
			Time = time;
			Data = data;
		}
	}

	/// <summary>One animation playing, or queued, on a track.</summary>
	public class TrackEntry
	{
		public Animation Animation { get; internal set; }
		public int TrackIndex { get; internal set; }
		public bool Loop { get; internal set; }
		/// <summary>Seconds played since this entry started.</summary>
		public float TrackTime { get; internal set; }
		/// <summary>For a queued entry: the previous entry's track time at which this one starts.</summary>
		public float Delay { get; internal set; }
		/// <summary>The entry queued after this one, or null.</summary>
		public TrackEntry Next { get; internal set; }
		internal bool applied;

		/// <summary>Time within the animation: wraps when looping, stops at the end otherwise.</summary>
		public float AnimationTime
		{
			get
			{
				float duration = Animation.Duration;
				if (duration <= 0) return 0;
				return Loop ? TrackTime % duration : Math.Min(TrackTime, duration);
			}
		}

		public override string ToString() { return Animation.Name; }
	}

	public class AnimationState
	{
		public delegate void TrackEntryEventDelegate(AnimationState state, int trackIndex, Spine.Event e);

		/// <summary>Raised when playback crosses an event's time (again on each loop).</summary>
		public event TrackEntryEventDelegate Event;

		readonly Func<string, Animation> findAnimation;
		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		internal AnimationState(Func<string, Animation> findAnimation)
		{
			this.findAnimation = findAnimation;
		}

		/// <summary>What plays on the track, or null.</summary>
		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		/// <summary>Plays the animation on the track from time 0, replacing what played and dropping what was queued.</summary>
		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			TrackEntry entry = NewEntry(trackIndex, animationName, loop);
			while (tracks.Count <= trackIndex) tracks.Add(null);
			tracks[trackIndex] = entry;
			return entry;
		}

		/// <summary>
		/// Queues the animation after the last one of the track: with delay &lt;= 0 it starts when that
		/// one ends (a looping one at the end of its current loop), otherwise delay seconds after that
		/// one started. Plays at once if nothing plays on the track.
		/// </summary>
		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			TrackEntry last = GetCurrent(trackIndex);
			if (last == null) return SetAnimation(trackIndex, animationName, loop);
			TrackEntry entry = NewEntry(trackIndex, animationName, loop);
			while (last.Next != null) last = last.Next;
			float duration = last.Animation.Duration;
			if (delay > 0)
				entry.Delay = delay;
			else if (last.Loop && duration > 0)
				entry.Delay = duration * ((float)Math.Floor(last.TrackTime / duration) + 1);
			else
				entry.Delay = Math.Max(duration, last.TrackTime);
			last.Next = entry;
			return entry;
		}

		TrackEntry NewEntry(int trackIndex, string animationName, bool loop)
		{
			Animation animation = findAnimation(animationName);
			if (animation == null) throw new ArgumentException("Animation not found: " + animationName, "animationName");
			return new TrackEntry { Animation = animation, TrackIndex = trackIndex, Loop = loop };
		}

		/// <summary>Advances every track by delta seconds, starting queued entries and raising events on the way.</summary>
		public void Update(float delta)
		{
			int count = tracks.Count;
			for (int i = 0; i < count; i++)
				Advance(i, delta);
		}

		void Advance(int trackIndex, float delta)
		{
			TrackEntry entry = GetCurrent(trackIndex);
			while (entry != null)
			{
				TrackEntry next = entry.Next;
				float step = next == null ? delta : Math.Min(delta, Math.Max(0, next.Delay - entry.TrackTime));
				float from = entry.TrackTime;
				entry.TrackTime += step;
				delta -= step;
				if (step > 0 || !entry.applied) FireEvents(trackIndex, entry, from, entry.TrackTime);
				// A handler may have replaced the animation or queued another one.
				if (GetCurrent(trackIndex) != entry) return;
				next = entry.Next;
				if (next == null) return;
				if (entry.TrackTime >= next.Delay)
				{
					// Time past the switch point goes to the new entry.
					delta += entry.TrackTime - next.Delay;
					entry.Next = null;
					tracks[trackIndex] = next;
					entry = next;
				}
				else if (delta <= 0) return;
			}
		}

		/// <summary>Events whose time lies in (from, to] of the track's time, each loop of a looping animation; time 0 counts on the first advance.</summary>
		void FireEvents(int trackIndex, TrackEntry entry, float from, float to)
		{
			bool first = !entry.applied;
			entry.applied = true;
			Animation animation = entry.Animation;
			if (animation.Events.Count == 0 || Event == null) return;
			float duration = animation.Duration;
			bool looping = entry.Loop && duration > 0;
			int firstLoop = looping ? (int)Math.Floor(from / duration) : 0;
			int lastLoop = looping ? (int)Math.Floor(to / duration) : 0;
			List<EventTime> events = animation.Events.OrderBy(e => e.Time).ToList();
			for (int loop = firstLoop; loop <= lastLoop; loop++)
			{
				foreach (EventTime e in events)
				{
					if (e.Time > duration) continue;
					float at = loop * duration + e.Time;
					if (at > to || at < from || at == from && !(first && at == 0)) continue;
					if (Event != null) Event(this, trackIndex, new Spine.Event(e.Time, e.Data));
					if (GetCurrent(trackIndex) != entry) return;
				}
			}
		}
	}
}
