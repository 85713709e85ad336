// Stand-in for UnityEngine's 2D physics (colliders and trigger messages), written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Behaviour { }
	public class BoxCollider : Collider { }
	public class Rigidbody2D : Component { }

	public abstract class Collider2D : Behaviour
	{
		public Vector2 offset;
		internal Vector2 mC;
		internal float mR, mW, mH;
		internal Rigidbody2D mBody;

		internal void Place()
		{
			var s = transform.lossyScale;
			mC = transform.position + Vector3.Scale(offset, s);
			if (this is BoxCollider2D b) { mW = Math.Abs(b.size.x * s.x) / 2f; mH = Math.Abs(b.size.y * s.y) / 2f; }
			else mW = mH = mR = ((CircleCollider2D)this).radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
			mBody = GetComponentInParent<Rigidbody2D>();
		}

		internal bool Hits(Collider2D o)
		{
			if (mBody && mBody == o.mBody) return false;
			if (mR > 0f && o.mR > 0f) return Vector2.Distance(mC, o.mC) < mR + o.mR;
			if (mR == 0f && o.mR == 0f) return Math.Abs(mC.x - o.mC.x) < mW + o.mW && Math.Abs(mC.y - o.mC.y) < mH + o.mH;
			Collider2D b = mR > 0f ? o : this, c = mR > 0f ? this : o;
			var p = new Vector2(Math.Clamp(c.mC.x, b.mC.x - b.mW, b.mC.x + b.mW), Math.Clamp(c.mC.y, b.mC.y - b.mH, b.mC.y + b.mH));
			return Vector2.Distance(p, c.mC) < c.mR;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = .5f;
	}

	static class Physics2D
	{
		internal static HashSet<(Collider2D, Collider2D)> sPairs = new HashSet<(Collider2D, Collider2D)>();

		/// <summary>
		/// Any two overlapping enabled colliders on different objects get trigger messages, without
		/// Unity's need for a trigger collider and a Rigidbody2D, and boxes ignore rotation.
		/// </summary>
		internal static void Step()
		{
			var cs = EngineHost.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.mCs.OfType<Collider2D>()).Where(c => c.mEnabled).ToList();
			foreach (var c in cs) c.Place();
			cs.Sort((a, b) => (a.mC.x - a.mW).CompareTo(b.mC.x - b.mW));
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < cs.Count; i++)
				for (int j = i + 1; j < cs.Count && cs[j].mC.x - cs[j].mW <= cs[i].mC.x + cs[i].mW; j++)
					if (cs[i].gameObject != cs[j].gameObject && cs[i].Hits(cs[j]))
						now.Add(cs[i].mId < cs[j].mId ? (cs[i], cs[j]) : (cs[j], cs[i]));
			var gone = sPairs.Where(p => !now.Contains(p)).ToList();
			var come = now.Where(p => !sPairs.Contains(p)).ToList();
			sPairs = now;
			foreach (var p in gone) { Send(p.Item1, p.Item2, "OnTriggerExit2D"); Send(p.Item2, p.Item1, "OnTriggerExit2D"); }
			foreach (var p in come) { Send(p.Item1, p.Item2, "OnTriggerEnter2D"); Send(p.Item2, p.Item1, "OnTriggerEnter2D"); }
		}

		static void Send(Collider2D to, Collider2D other, string message)
		{
			if (to) foreach (var m in to.gameObject.mCs.OfType<MonoBehaviour>().ToList()) EngineHost.Msg(m, message, other);
		}
	}
}
