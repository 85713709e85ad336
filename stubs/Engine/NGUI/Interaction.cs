// Stand-in for NGUI's buttons, delegates and layouts (UIButton, EventDelegate, UIScrollView, UIWrapContent, UIGrid, UIProgressBar), written from the game's calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();
	public class Parameter
	{
		public object value;
		public Type expectedType;
	}

	MonoBehaviour mTarget;
	string mMethodName;
	Parameter[] mParameters;

	/// <summary>
	/// This stub drops the callback, so such a delegate never runs, unlike NGUI, which stores and
	/// invokes it.
	/// </summary>
	public EventDelegate(Callback call) { }
	public EventDelegate(MonoBehaviour target, string methodName) { mTarget = target; mMethodName = methodName; }

	public Parameter[] parameters
	{
		get { return mParameters ?? (mParameters = new Parameter[mTarget.GetType().GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetParameters().Length]); }
	}

	public static void Add(List<EventDelegate> list, EventDelegate del) { list.Add(del); }
}

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
}

public class UIScrollView : MonoBehaviour
{
	/// <summary>
	/// Empty in this stub; NGUI moves the content back to its start.
	/// </summary>
	public void ResetPosition() { }
}

public class UIWrapContent : MonoBehaviour
{
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);
	public int itemSize = 100, minIndex, maxIndex;
	public OnInitializeItem onInitializeItem;
	List<Transform> mChildren = new List<Transform>();

	public void SortAlphabetically()
	{
		mChildren = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++) mChildren.Add(transform.GetChild(i));
		mChildren.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		for (int i = 0; i < mChildren.Count; i++)
		{
			mChildren[i].localPosition = new Vector3(0f, -i * itemSize, 0f);
			Init(mChildren[i], i);
		}
	}

	public void WrapContent(bool isMoving)
	{
		int step = transform.childCount > 1 ? (int)Mathf.Round(Mathf.Abs(transform.GetChild(1).localPosition.y - transform.GetChild(0).localPosition.y)) : 0;
		if (step > 0) itemSize = step;
		for (int i = 0; i < mChildren.Count; i++)
		{
			var t = mChildren[i];
			int real = Mathf.FloorToInt(t.localPosition.y / itemSize + .5f);
			bool on = minIndex == maxIndex || minIndex <= real && real <= maxIndex;
			t.gameObject.SetActive(on);
			if (on) Init(t, i);
		}
	}

	void Init(Transform t, int index)
	{
		if (onInitializeItem != null) onInitializeItem(t.gameObject, index, Mathf.FloorToInt(t.localPosition.y / itemSize + .5f));
	}
}

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public int maxPerLine;

	public void Reposition()
	{
		int n = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			var t = transform.GetChild(i);
			if (!t.gameObject.activeSelf) continue;
			t.localPosition = maxPerLine > 0 ? new Vector3(n % maxPerLine * cellWidth, -(n / maxPerLine) * 200f, 0f) : new Vector3(n * cellWidth, 0f, 0f);
			n++;
		}
	}
}

public class UIProgressBar : MonoBehaviour
{
	/// <summary>
	/// A plain field in this stub, with no clamping or change event, unlike NGUI's value, which
	/// clamps to 0-1.
	/// </summary>
	public float value;
	public void Set(float value, bool notify = true) { this.value = Mathf.Clamp01(value); }
}
