// Stand-in for the Unity player loop: the host side (scenes, frames, keys) that the Player and the tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Advertisements;

namespace UnityEngine
{
	public static class EngineHost
	{
		public const float Step = 1f / 30f;
		public static readonly List<string> Urls = new List<string>();
		public static readonly List<string> Errors = new List<string>();
		public static bool QuitCalled;
		public static string SocialId;
		public static ShowResult AdResult = ShowResult.Skipped;
		public static string PaidReceipt;

		internal static List<GameObject> sRoots = new List<GameObject>();
		internal static List<(Object o, float t)> sKill = new List<(Object, float)>();
		internal static List<Coroutine> sCos = new List<Coroutine>();
		internal static List<Inv> sInv = new List<Inv>();
		internal static List<AsyncOperation> sOps = new List<AsyncOperation>();
		internal static string sScene = "", sNext;
		static HashSet<KeyCode> sKeys = new HashSet<KeyCode>();
		static Dictionary<string, Action> sScenes = new Dictionary<string, Action>();
		static Dictionary<(Type, string, int), MethodInfo> sM = new Dictionary<(Type, string, int), MethodInfo>();

		public static void RegisterScene(string name, Action build) { sScenes[name] = build; }
		public static void MarkPlaceholder(GameObject go, bool placeholder = true)
		{
			go.mPh = placeholder;
			if (placeholder) foreach (var c in go.mCs) if (c is MonoBehaviour m && m.mAwake) Ser.Fill(m, true);
		}
		public static void PressKey(KeyCode key) { sKeys.Add(key); }
		public static void Run(float seconds) { for (int i = (int)Math.Ceiling(seconds / Step - 1e-4); i > 0; i--) Frame(); }
		public static IEnumerable<GameObject> Objects { get { var l = new List<GameObject>(); foreach (var g in sRoots) Walk(g, l); return l; } }
		static void Walk(GameObject g, List<GameObject> l) { l.Add(g); foreach (var k in g.transform.mKids) Walk(k.gameObject, l); }

		/// <summary>
		/// Each call advances time by a fixed 1/30 second times timeScale and steps 2D physics
		/// once, unlike Unity, where deltaTime follows real frame time and physics runs on its own
		/// fixed timestep.
		/// </summary>
		public static void Frame()
		{
			Time.frameCount++;
			Time.deltaTime = Step * Time.timeScale;
			Time.time += Time.deltaTime;
			// A key queued by PressKey reports through Input.GetKeyUp for this one frame only,
			// with no key-down before it, whereas Unity reports GetKeyUp on the frame a held key
			// is released.
			Input.sNow = sKeys;
			sKeys = new HashSet<KeyCode>();
			var bs = Objects.SelectMany(g => g.mCs.OfType<MonoBehaviour>()).Where(b => b.mOn).ToList();
			foreach (var b in bs) if (b.mOn && !b.mStarted) { b.mStarted = true; Msg(b, "Start"); }
			Physics2D.Step();
			foreach (var b in bs) if (b.mOn && b.mStarted) Msg(b, "Update");
			foreach (var i in sInv.Where(i => i.at <= Time.time).OrderBy(i => i.at).ToList())
			{
				if (!sInv.Remove(i) || !i.m) continue;
				var f = Method(i.m.GetType(), i.n, 0);
				if (f == null) Debug.LogError("Trying to Invoke method: " + i.m.GetType().Name + "." + i.n + " couldn't be called.");
				else Call(i.m, f);
			}
			foreach (var c in sCos.ToList()) if (!c.mDone && c.Ready()) c.Step();
			sCos.RemoveAll(c => c.mDone);
			DG.Tweening.DOTween.Step();
			foreach (var k in sKill.Where(k => k.t <= Time.time).ToList()) { sKill.Remove(k); Kill(k.o); }
			if (sNext != null) { var n = sNext; sNext = null; Load(n); }
			foreach (var op in sOps.ToList())
			{
				if (op.mFrame >= Time.frameCount) continue;
				op.progress = Math.Max(op.progress, 0.9f);
				if (op.allowSceneActivation) { sOps.Remove(op); Load(op.mScene); }
			}
		}

		public static void Reset()
		{
			foreach (var g in sRoots.ToList()) Kill(g);
			sKill.Clear(); sCos.Clear(); sInv.Clear(); sOps.Clear(); sKeys.Clear();
			sNext = null; sScene = "";
			Time.time = Time.deltaTime = 0f;
			Time.timeScale = 1f;
			Time.frameCount = 0;
			Random.InitState(0);
			Input.sNow = new HashSet<KeyCode>();
			PlayerPrefs.DeleteAll();
			Resources.sC.Clear();
			Physics2D.sPairs.Clear();
			DG.Tweening.DOTween.sAll.Clear();
			EZObjectPools.EZObjectPool.sShared.Clear();
			Localization.Reset();
			Urls.Clear(); Errors.Clear();
			QuitCalled = false;
			SocialId = null;
			AdResult = ShowResult.Skipped;
			PaidReceipt = null;
		}

		internal static void Load(string name)
		{
			if (!sScenes.TryGetValue(name, out var build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded: no builder registered."); return; }
			foreach (var g in sRoots.ToList()) if (!g.mKeep) Kill(g);
			sScene = name;
			build();
		}

		internal static GameObject GoOf(Object o) { return o as GameObject ?? ((Component)o).gameObject; }

		internal static GameObject Kid(Transform p, string name, bool active)
		{
			var g = new GameObject(name) { mPh = true, mSelf = active };
			g.transform.SetParent(p, false);
			return g;
		}

		internal static void Sync(GameObject g)
		{
			foreach (var c in g.mCs.ToList()) Up(c);
			foreach (var k in g.transform.mKids.ToList()) Sync(k.gameObject);
		}

		internal static void Up(Component c)
		{
			if (!(c is MonoBehaviour m) || m.mDead) return;
			var g = m.gameObject;
			if (!m.mAwake && g.activeInHierarchy)
			{
				m.mAwake = true;
				if (g.mPh) Ser.Fill(m, true);
				Msg(m, "Awake");
			}
			bool on = m.mAwake && m.mEnabled && !m.mDead && g.activeInHierarchy;
			if (on != m.mOn) { m.mOn = on; Msg(m, on ? "OnEnable" : "OnDisable"); }
			if (!g.activeInHierarchy) m.StopAllCoroutines();
		}

		internal static void Kill(Object o)
		{
			if (!o) return;
			if (o is GameObject g)
			{
				Down(g);
				var p = g.transform.parent;
				if (p) p.mKids.Remove(g.transform); else sRoots.Remove(g);
				Dead(g);
			}
			else if (o is Component c && !(c is Transform))
			{
				if (c is MonoBehaviour m) End(m);
				c.gameObject.mCs.Remove(c);
				c.mDead = true;
			}
		}
		static void Down(GameObject g)
		{
			foreach (var c in g.mCs.ToList()) if (c is MonoBehaviour m) End(m);
			foreach (var k in g.transform.mKids.ToList()) Down(k.gameObject);
		}
		static void End(MonoBehaviour m)
		{
			if (m.mOn) { m.mOn = false; Msg(m, "OnDisable"); }
			m.StopAllCoroutines();
			m.CancelInvoke();
			if (m.mAwake) Msg(m, "OnDestroy");
		}
		static void Dead(GameObject g)
		{
			g.mDead = true;
			foreach (var c in g.mCs) c.mDead = true;
			foreach (var k in g.transform.mKids) Dead(k.gameObject);
		}

		internal static MethodInfo Method(Type t, string name, int args)
		{
			var key = (t, name, args);
			if (!sM.TryGetValue(key, out var f))
			{
				for (var b = t; f == null && b != null; b = b.BaseType)
					f = b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
				sM[key] = f;
			}
			return f;
		}

		internal static void Msg(MonoBehaviour m, string name, object arg = null)
		{
			var f = Method(m.GetType(), name, arg == null ? 0 : 1);
			if (f != null) Call(m, f, arg);
		}

		internal static void Call(MonoBehaviour m, MethodInfo f, object arg = null)
		{
			try
			{
				if (f.Invoke(m, arg == null ? null : new[] { arg }) is IEnumerator e) m.StartCoroutine(e);
			}
			catch (TargetInvocationException x) { Fail(x.InnerException); }
		}

		internal static void Fail(Exception x) { Debug.LogError(x.ToString()); }
	}
}
