// Stand-in for the Spine runtime (Spine, Spine.Unity, Spine.Unity.Modules), written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Spine
{
	public class EventData
	{
		public string Name { get; }
		public EventData(string name) { Name = name; }
	}

	public class Event
	{
		public EventData Data { get; }
		public float Time { get; }
		public Event(float time, EventData data) { Time = time; Data = data; }
	}

	public class Attachment { }

	public class Skin
	{
		public struct AttachmentKeyTuple { }
		public Dictionary<AttachmentKeyTuple, Attachment> Attachments { get; } = new Dictionary<AttachmentKeyTuple, Attachment>();
		public Skin(string name) { }
	}

	public class Animation
	{
		public string name;
		public float duration;
		internal Event[] mEvents;
		public Animation(string name, float duration, params Event[] events)
		{
			this.name = name;
			this.duration = duration;
			mEvents = events.OrderBy(e => e.Time).ToArray();
		}
	}

	public class SkeletonData
	{
		Dictionary<string, object> mMade = new Dictionary<string, object>();
		public List<Animation> Animations { get; } = new List<Animation>();

		public Animation FindAnimation(string animationName)
		{
			// For an unknown name this stub returns a cached one-second animation with no events;
			// Spine returns null.
			return Animations.Find(a => a.name == animationName) ?? (Animation)Made("a:" + animationName, () => new Animation(animationName, 1f));
		}
		/// <summary>
		/// Any name yields a cached empty skin here; Spine returns null for a missing skin.
		/// </summary>
		public Skin FindSkin(string skinName) { return (Skin)Made("s:" + skinName, () => new Skin(skinName)); }
		object Made(string key, Func<object> make)
		{
			if (!mMade.TryGetValue(key, out var o)) mMade[key] = o = make();
			return o;
		}
	}

	public class Skeleton
	{
		public SkeletonData data;
		public Skeleton(SkeletonData data) { this.data = data; }
		/// <summary>
		/// This stub ignores skin and setup-pose changes, which Spine applies to the slots.
		/// </summary>
		public void SetSkin(Skin newSkin) { }
		public void SetSlotsToSetupPose() { }
	}

	public class TrackEntry
	{
		public Animation Animation { get; internal set; }
		public bool Loop { get; internal set; }
		public float timeScale = 1f;
		public float TimeScale { set { timeScale = value; } }
		public float TrackTime { get; internal set; }
		public event AnimationState.TrackEntryDelegate Interrupt, Complete;
		public event AnimationState.TrackEntryEventDelegate Event;
		internal void OnInterrupt() { Interrupt?.Invoke(this); }
		internal void OnComplete() { Complete?.Invoke(this); }
		internal void OnEvent(Event e) { Event?.Invoke(this, e); }
	}

	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);
		public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);
		public event TrackEntryDelegate Complete;
		public event TrackEntryEventDelegate Event;
		SkeletonData mData;
		Dictionary<int, TrackEntry> mTracks = new Dictionary<int, TrackEntry>();

		public AnimationState(SkeletonData data) { mData = data; }

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			if (mTracks.TryGetValue(trackIndex, out var old)) old.OnInterrupt();
			return mTracks[trackIndex] = new TrackEntry { Animation = mData.FindAnimation(animationName), Loop = loop };
		}

		/// <summary>
		/// Poses nothing in this stub; Spine applies the tracks' animations to the skeleton.
		/// </summary>
		public bool Apply(Skeleton skeleton) { return true; }

		TrackEntry Current(int track) { return mTracks.TryGetValue(track, out var e) ? e : null; }

		internal void Update(float delta)
		{
			foreach (var p in mTracks.ToList())
			{
				var e = p.Value;
				if (Current(p.Key) != e) continue;
				float from = e.TrackTime, to = from + delta * e.timeScale, d = e.Animation.duration;
				e.TrackTime = to;
				for (int n = d > 0f ? (int)(from / d) : 0; Current(p.Key) == e; n++)
				{
					foreach (var ev in e.Animation.mEvents)
					{
						float t = n * d + ev.Time;
						if (from <= t && t < to) { e.OnEvent(ev); Event?.Invoke(e, ev); }
					}
					if (d > 0f && (n + 1) * d > to) break;
					e.OnComplete();
					Complete?.Invoke(e);
					if (!e.Loop)
					{
						if (Current(p.Key) == e) mTracks.Remove(p.Key);
						break;
					}
					if (d <= 0f) break;
				}
			}
		}
	}
}

namespace Spine.Unity
{
	public class SkeletonDataAsset : UnityEngine.Object
	{
		SkeletonData mData;
		public SkeletonData GetSkeletonData(bool quiet) { return mData ?? (mData = new SkeletonData()); }
	}

	public class SkeletonAnimation : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		public Skeleton skeleton;
		public Spine.AnimationState state;

		public Skeleton Skeleton { get { Initialize(); return skeleton; } }
		public Spine.AnimationState AnimationState { get { Initialize(); return state; } }

		void Initialize()
		{
			if (state != null) return;
			var d = (skeletonDataAsset ?? (skeletonDataAsset = new SkeletonDataAsset())).GetSkeletonData(false);
			skeleton = new Skeleton(d);
			state = new Spine.AnimationState(d);
		}
		void Awake() { Initialize(); }
		void Update()
		{
			state.Update(Time.deltaTime);
			state.Apply(skeleton);
		}
	}

	public static class SkeletonExtensions
	{
		/// <summary>
		/// This stub ignores the colour; Spine tints the skeleton.
		/// </summary>
		public static void SetColor(this Skeleton skeleton, Color color) { }
	}
}

namespace Spine.Unity.Modules
{
	public class SkeletonGhost : MonoBehaviour
	{
		public bool ghostingEnabled;
	}
}
