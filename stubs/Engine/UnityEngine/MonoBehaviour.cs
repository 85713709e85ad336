// Stand-in for UnityEngine.MonoBehaviour (coroutines, Invoke) and the yield instructions, written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool mAwake, mOn, mStarted;
		internal List<Coroutine> mCos = new List<Coroutine>();

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { mOwner = this, mRoot = routine };
			c.mStack.Push(routine);
			mCos.Add(c);
			EngineHost.sCos.Add(c);
			c.Step();
			return c;
		}
		public void StopCoroutine(IEnumerator routine) { StopCoroutine(mCos.Find(c => c.mRoot == routine)); }
		public void StopCoroutine(Coroutine routine)
		{
			if (routine == null) return;
			routine.mDone = true;
			mCos.Remove(routine);
		}
		public void StopAllCoroutines()
		{
			foreach (var c in mCos) c.mDone = true;
			mCos.Clear();
		}

		public void Invoke(string methodName, float time) { EngineHost.sInv.Add(new Inv { m = this, n = methodName, at = Time.time + time }); }
		public void CancelInvoke() { EngineHost.sInv.RemoveAll(i => i.m == (object)this); }
		public void CancelInvoke(string methodName) { EngineHost.sInv.RemoveAll(i => i.m == (object)this && i.n == methodName); }
	}

	class Inv
	{
		public MonoBehaviour m;
		public string n;
		public float at;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float mS;
		public WaitForSeconds(float seconds) { mS = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour mOwner;
		internal IEnumerator mRoot;
		internal Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		internal object mWait;
		internal int mFrame;
		internal float mUntil;
		internal bool mDone;

		internal bool Ready()
		{
			if (mFrame >= Time.frameCount) return false;
			if (mWait is WaitForSeconds) return Time.time >= mUntil;
			if (mWait is Coroutine c) return c.mDone;
			// Any wait not named here, an AsyncOperation among them, counts as done one frame
			// later, whereas Unity resumes after an AsyncOperation only once it is done.
			return true;
		}

		internal void Step()
		{
			while (!mDone)
			{
				var e = mStack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception x) { EngineHost.Fail(x); Stop(); return; }
				if (mDone) return;
				if (!more)
				{
					mStack.Pop();
					if (mStack.Count == 0) Stop();
					continue;
				}
				if (e.Current is IEnumerator n) { mStack.Push(n); continue; }
				mWait = e.Current;
				mFrame = Time.frameCount;
				if (mWait is WaitForSeconds s) mUntil = Time.time + s.mS;
				return;
			}
		}

		void Stop()
		{
			mDone = true;
			mOwner.mCos.Remove(this);
		}
	}
}
