// Stand-in for Unity's serializer: the fields a prefab holds, Instantiate's copy, and blank placeholders for missing content.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

	static class Ser
	{
		static Dictionary<Type, List<FieldInfo>> sF = new Dictionary<Type, List<FieldInfo>>();

		internal static List<FieldInfo> Fields(Type t)
		{
			if (sF.TryGetValue(t, out var l)) return l;
			l = new List<FieldInfo>();
			for (var b = t; b != typeof(MonoBehaviour) && b != typeof(Behaviour) && b != typeof(Component); b = b.BaseType)
				foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Kind(f.FieldType)) l.Add(f);
			return sF[t] = l;
		}

		static bool Kind(Type t)
		{
			if (t.IsArray) return Kind(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Kind(t.GetGenericArguments()[0]);
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace != "System";
		}

		/// <summary>
		/// When refs holds for a game type, unset reference fields get a matching component found
		/// above or a new placeholder child, whereas Unity leaves an unassigned object reference
		/// null.
		/// </summary>
		internal static void Fill(Component c, bool refs)
		{
			refs &= c.GetType().Assembly != typeof(Object).Assembly;
			foreach (var f in Fields(c.GetType()))
			{
				if (f.GetValue(c) != null) continue;
				var t = f.FieldType;
				object v = null;
				if (t == typeof(string)) v = "";
				else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
				else if (t.IsGenericType) v = Activator.CreateInstance(t);
				else if (!refs || f.IsDefined(typeof(HideInInspector))) continue;
				else if (t == typeof(GameObject)) v = EngineHost.Kid(c.transform, f.Name, true);
				else if (t == typeof(Transform)) v = EngineHost.Kid(c.transform, f.Name, true).transform;
				else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
				{
					bool game = t.Assembly != typeof(Object).Assembly;
					v = game ? Above(c, t) : null;
					if (v == null) { var k = EngineHost.Kid(c.transform, f.Name, !game); k.mDepth = c.gameObject.mDepth + (game ? 1 : 0); v = k.AddComponent(t); }
				}
				if (v != null) f.SetValue(c, v);
			}
		}

		static Component Above(Component c, Type t)
		{
			for (var p = c.transform; p; p = p.parent)
				foreach (var x in p.gameObject.mCs) if (x != c && t.IsInstanceOfType(x)) return x;
			return null;
		}

		internal static T Clone<T>(T o, Transform parent, bool place, Vector3 pos, Quaternion rot) where T : Object
		{
			var src = EngineHost.GoOf(o);
			var map = new Dictionary<Object, Object>();
			var g = Copy(src, map);
			foreach (var p in map)
				if (p.Key is Component c && !(c is Transform))
					foreach (var f in Fields(c.GetType())) f.SetValue(p.Value, Dup(f.GetValue(c), map));
			g.name = src.name + "(Clone)";
			if (parent) g.transform.SetParent(parent, false);
			if (place) { g.transform.position = pos; g.transform.rotation = rot; }
			g.mSelf = src.mSelf;
			EngineHost.Sync(g);
			return (T)map[o];
		}

		static GameObject Copy(GameObject s, Dictionary<Object, Object> map)
		{
			var g = new GameObject(s.name) { mSelf = false, mPh = s.mPh, tag = s.tag };
			map[s] = g;
			map[s.transform] = g.transform;
			g.transform.localPosition = s.transform.localPosition;
			g.transform.localRotation = s.transform.localRotation;
			g.transform.localScale = s.transform.localScale;
			foreach (var c in s.mCs)
			{
				if (c is Transform) continue;
				var d = (Component)Activator.CreateInstance(c.GetType());
				d.gameObject = g;
				if (c is Behaviour b) ((Behaviour)d).mEnabled = b.mEnabled;
				g.mCs.Add(d);
				map[c] = d;
			}
			foreach (var k in s.transform.mKids)
			{
				var kg = Copy(k.gameObject, map);
				kg.mSelf = k.gameObject.mSelf;
				kg.transform.SetParent(g.transform, false);
			}
			return g;
		}

		/// <summary>
		/// Values that are neither Objects nor arrays nor lists come back as the same reference, so
		/// a [Serializable] class held in a field is shared by the original and the clone, while
		/// Unity's Instantiate gives the clone its own copy.
		/// </summary>
		static object Dup(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return o && map.TryGetValue(o, out var r) ? r : v;
			if (v is Array a)
			{
				var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Dup(a.GetValue(i), map), i);
				return n;
			}
			if (v is IList l)
			{
				var n = (IList)Activator.CreateInstance(v.GetType());
				foreach (var e in l) n.Add(Dup(e, map));
				return n;
			}
			return v;
		}
	}
}
