// Stand-in for EZObjectPools (EZObjectPool): pools of inactive copies of a template, written from the game's calls.
using System.Collections.Generic;
using UnityEngine;

namespace EZObjectPools
{
	public class EZObjectPool : MonoBehaviour
	{
		internal static Dictionary<string, EZObjectPool> sShared = new Dictionary<string, EZObjectPool>();
		public GameObject Template;
		public bool AutoResize;
		public List<GameObject> ObjectList = new List<GameObject>();

		public static EZObjectPool CreateObjectPool(GameObject template, string name, int size, bool autoResize, bool instantiateImmediate, bool shared)
		{
			if (shared && sShared.TryGetValue(name, out var old) && old) return old;
			var p = new GameObject(name).AddComponent<EZObjectPool>();
			p.Template = template;
			p.AutoResize = autoResize;
			for (int i = 0; i < size; i++) p.Add();
			if (shared) sShared[name] = p;
			return p;
		}

		GameObject Add()
		{
			var g = Instantiate(Template, transform);
			g.SetActive(false);
			ObjectList.Add(g);
			return g;
		}

		public bool TryGetNextObject(Vector3 pos, Quaternion rot) { return TryGetNextObject(pos, rot, out _); }
		public bool TryGetNextObject(Vector3 pos, Quaternion rot, out GameObject obj)
		{
			obj = ObjectList.Find(g => g && !g.activeSelf) ?? (AutoResize ? Add() : null);
			if (obj == null) return false;
			obj.transform.position = pos;
			obj.transform.rotation = rot;
			obj.SetActive(true);
			return true;
		}
	}
}
