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
		public struct AttachmentKeyTuple
		{
			public readonly int slotIndex;
			public readonly string name;
			public AttachmentKeyTuple(int slotIndex, string name) { this.slotIndex = slotIndex; this.name = name; }
		}
		public string Name { get; }
		public Dictionary<AttachmentKeyTuple, Attachment> Attachments { get; } = new Dictionary<AttachmentKeyTuple, Attachment>();
		public Skin(string name) { Name = name; }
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
		internal bool mBlank;
		Dictionary<string, object> mMade = new Dictionary<string, object>();
		public List<Animation> Animations { get; } = new List<Animation>();
		public List<Skin> Skins { get; } = new List<Skin>();

		public Animation FindAnimation(string animationName)
		{
			return Animations.Find(a => a.name == animationName) ?? (Animation)Made("a:" + animationName, () => new Animation(animationName, 1f));
		}
		public Skin FindSkin(string skinName) { return Skins.Find(s => s.Name == skinName) ?? (Skin)Made("s:" + skinName, () => new Skin(skinName)); }
		object Made(string key, Func<object> make)
		{
			if (!mBlank) return null;
			if (!mMade.TryGetValue(key, out var o)) mMade[key] = o = make();
			return o;
		}
	}

	public class Skeleton
	{
		public SkeletonData data;
		public Skin Skin { get; private set; }
		public float R = 1f, G = 1f, B = 1f, A = 1f;
		public Skeleton(SkeletonData data) { this.data = data; }
		public void SetSkin(Skin newSkin) { Skin = newSkin; }
		public void SetSlotsToSetupPose() { }
	}

	public class TrackEntry
	{
		public Animation Animation { get; internal set; }
		public bool Loop { get; internal set; }
		public float timeScale = 1f;
		public float TimeScale { get { return timeScale; } set { timeScale = value; } }
		public float TrackTime { get; internal set; }
		public event AnimationState.TrackEntryDelegate Interrupt, End, Complete;
		public event AnimationState.TrackEntryEventDelegate Event;
		internal void OnInterrupt() { Interrupt?.Invoke(this); }
		internal void OnEnd() { End?.Invoke(this); }
		internal void OnComplete() { Complete?.Invoke(this); }
		internal void OnEvent(Event e) { Event?.Invoke(this, e); }
	}

	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);
		public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);
		public event TrackEntryDelegate End, Complete;
		public event TrackEntryEventDelegate Event;
		SkeletonData mData;
		Dictionary<int, TrackEntry> mTracks = new Dictionary<int, TrackEntry>();

		public AnimationState(SkeletonData data) { mData = data; }

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			var a = mData.FindAnimation(animationName) ?? throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
			if (mTracks.TryGetValue(trackIndex, out var old)) { old.OnInterrupt(); Ended(old); }
			return mTracks[trackIndex] = new TrackEntry { Animation = a, Loop = loop };
		}

		public bool Apply(Skeleton skeleton) { return true; }

		void Ended(TrackEntry e) { e.OnEnd(); End?.Invoke(e); }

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
						if (Current(p.Key) == e) { mTracks.Remove(p.Key); Ended(e); }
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
		public SkeletonDataAsset() { }
		public SkeletonDataAsset(SkeletonData data) { mData = data; }
		public SkeletonData GetSkeletonData(bool quiet) { return mData ?? (mData = new SkeletonData { mBlank = true }); }
	}

	public class SkeletonAnimation : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		public Skeleton skeleton;
		public Spine.AnimationState state;
		public float timeScale = 1f;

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
			state.Update(Time.deltaTime * timeScale);
			state.Apply(skeleton);
		}
	}

	public static class SkeletonExtensions
	{
		public static void SetColor(this Skeleton skeleton, Color color)
		{
			skeleton.R = color.r;
			skeleton.G = color.g;
			skeleton.B = color.b;
			skeleton.A = color.a;
		}
	}
}

namespace Spine.Unity.Modules
{
	public class SkeletonGhost : MonoBehaviour
	{
		public bool ghostingEnabled = true;
	}
}
