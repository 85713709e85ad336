// Stand-in for UnityEngine.Transform (hierarchy and placement), written from the game's calls.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal List<Transform> mKids = new List<Transform>();
		Transform mParent;
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		Quaternion mRot = Quaternion.identity;

		public Quaternion localRotation { get { return mRot; } set { mRot = value.Norm(); } }
		public Transform parent { get { return mParent; } set { SetParent(value); } }
		public Transform root { get { return mParent ? mParent.root : this; } }
		public int childCount { get { return mKids.Count; } }
		public Vector3 lossyScale { get { return mParent ? Vector3.Scale(mParent.lossyScale, localScale) : localScale; } }
		public Quaternion rotation
		{
			get { return mParent ? mParent.rotation * mRot : mRot; }
			set { localRotation = mParent ? Quaternion.Inverse(mParent.rotation) * value : value; }
		}
		public Vector3 position
		{
			get { return mParent ? mParent.rotation * Vector3.Scale(mParent.lossyScale, localPosition) + mParent.position : localPosition; }
			set { localPosition = mParent ? Unscale(Quaternion.Inverse(mParent.rotation) * (value - mParent.position), mParent.lossyScale) : value; }
		}
		static Vector3 Unscale(Vector3 v, Vector3 s) { return new Vector3(s.x == 0 ? v.x : v.x / s.x, s.y == 0 ? v.y : v.y / s.y, s.z == 0 ? v.z : v.z / s.z); }

		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			if (p == mParent) return;
			Vector3 pos = position, sc = lossyScale;
			Quaternion rot = rotation;
			if (mParent) mParent.mKids.Remove(this); else EngineHost.sRoots.Remove(gameObject);
			mParent = p;
			if (p) p.mKids.Add(this); else EngineHost.sRoots.Add(gameObject);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				localScale = p ? Unscale(sc, p.lossyScale) : sc;
			}
			EngineHost.Sync(gameObject);
		}
		/// <summary>
		/// On a placeholder, an index past the end creates children up to it; Unity throws instead.
		/// </summary>
		public Transform GetChild(int index)
		{
			while (gameObject.mPh && mKids.Count <= index) EngineHost.Kid(this, mKids.Count.ToString(), true);
			return mKids[index];
		}
		/// <summary>
		/// On a placeholder, missing path parts are created; Unity's Find returns null.
		/// </summary>
		public Transform Find(string n)
		{
			var t = this;
			foreach (var s in n.Split('/'))
			{
				var k = t.mKids.Find(x => x.name == s);
				if (!k && t.gameObject.mPh) k = EngineHost.Kid(t, s, true).transform;
				if (!k) return null;
				t = k;
			}
			return t;
		}
	}
}
