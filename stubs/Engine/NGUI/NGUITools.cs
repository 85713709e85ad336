// Stand-in for NGUI's NGUITools, Localization and the HUD Text add-on (HUDRoot, HUDText, UIFollowTarget), written from the game's calls.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// NGUI also gives the copy its parent's layer; this stub does not.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		var go = Object.Instantiate(prefab, parent.transform);
		go.name = prefab.name;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		return go;
	}
}

public static class Localization
{
	static Dictionary<string, Dictionary<string, string>> sTables = new Dictionary<string, Dictionary<string, string>>();
	public static string language = "English";
	public static void Set(string languageName, Dictionary<string, string> dictionary) { sTables[languageName] = dictionary; }
	public static string Get(string key)
	{
		return sTables.TryGetValue(language, out var t) && t.TryGetValue(key, out var v) ? v : key;
	}
	internal static void Reset()
	{
		sTables.Clear();
		language = "English";
	}
}

public class HUDRoot : MonoBehaviour
{
	public static GameObject go;
	void Awake() { go = gameObject; }
}

public class HUDText : MonoBehaviour
{
	public void Add(object obj, Color c, float stayDuration)
	{
		var g = new GameObject("HUD");
		g.transform.SetParent(transform, false);
		var l = g.AddComponent<UILabel>();
		l.text = obj + "";
		l.color = c;
		Destroy(g, stayDuration + 1f);
	}
}

/// <summary>
/// HUD Text keeps this over its target each frame; the stub moves nothing.
/// </summary>
public class UIFollowTarget : MonoBehaviour
{
	public Transform target;
}
