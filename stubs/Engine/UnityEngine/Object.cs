// Stand-in for UnityEngine's object model (Object, GameObject, Component, Behaviour), written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int sId;
		internal int mId = ++sId;
		internal bool mDead;
		string mName = "";
		public virtual string name { get { return mName; } set { mName = value; } }
		public int GetInstanceID() { return mId; }
		public override int GetHashCode() { return mId; }
		public override bool Equals(object o) { return (o == null || o is Object) && this == (Object)o; }
		public static implicit operator bool(Object o) { return o is not null && !o.mDead; }
		public static bool operator ==(Object a, Object b) { return a ? (object)a == (object)b : !b; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static T Instantiate<T>(T original) where T : Object { return Ser.Clone(original, null, false, default, default); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return Ser.Clone(original, parent, false, default, default); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Ser.Clone(original, null, true, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return Ser.Clone(original, parent, true, position, rotation); }
		public static void Destroy(Object obj, float t = 0f) { EngineHost.sKill.Add((obj, Time.time + t)); }
		/// <summary>
		/// Unity accepts only root objects or components on them here and warns otherwise; this
		/// stub instead marks the root of whatever hierarchy holds the target, so the whole tree
		/// survives scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { EngineHost.GoOf(target).transform.root.gameObject.mKeep = true; }
	}

	public sealed class GameObject : Object
	{
		internal List<Component> mCs = new List<Component>();
		internal bool mSelf = true, mPh, mAsset, mKeep;
		internal int mDepth;
		public string tag = "Untagged";
		public Transform transform { get; }
		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			mCs.Add(transform);
			EngineHost.sRoots.Add(this);
		}
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return mSelf; } }
		public bool activeInHierarchy { get { return mSelf && !mDead && (transform.parent ? transform.parent.gameObject.activeInHierarchy : !mAsset); } }
		public void SetActive(bool value)
		{
			if (mSelf == value) return;
			mSelf = value;
			EngineHost.Sync(this);
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			mCs.Add(c);
			Ser.Fill(c, mPh && !activeInHierarchy && mDepth <= 2);
			EngineHost.Up(c);
			return c;
		}
		internal Component Find(Type t)
		{
			foreach (var c in mCs) if (t.IsInstanceOfType(c)) return c;
			return null;
		}
		internal Component Make(Type t)
		{
			return mPh && t != typeof(Component) && !t.IsAbstract && !t.IsInterface && typeof(Component).IsAssignableFrom(t) ? AddComponent(t) : null;
		}
		/// <summary>
		/// On a placeholder object a missing component is added and returned, whereas Unity's
		/// GetComponent returns null when none is found.
		/// </summary>
		public T GetComponent<T>() { return (T)(object)(Find(typeof(T)) ?? Make(typeof(T))); }
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			var l = GetComponentsInChildren<T>(includeInactive);
			return l.Length > 0 ? l[0] : (T)(object)Make(typeof(T));
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var l = new List<T>();
			Collect(this, l, includeInactive);
			return l.ToArray();
		}
		static void Collect<T>(GameObject g, List<T> l, bool all)
		{
			if (!all && !g.activeInHierarchy) return;
			foreach (var c in g.mCs) if (c is T t) l.Add(t);
			foreach (var k in g.transform.mKids.ToArray()) Collect(k.gameObject, l, all);
		}
		public T GetComponentInParent<T>()
		{
			for (var t = transform; t; t = t.parent)
				if (t.gameObject.activeInHierarchy && t.gameObject.Find(typeof(T)) is T r) return r;
			return default;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool mEnabled = true;
		public bool enabled { get { return mEnabled; } set { if (mEnabled == value) return; mEnabled = value; EngineHost.Up(this); } }
		public bool isActiveAndEnabled { get { return mEnabled && gameObject.activeInHierarchy; } }
	}
}
