/*
 * Calls apply once at Start. If Loop is set, it then checks ThemeNumber once per second and calls
 * apply again only when the value has changed since the last check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ThemeCtrl : MonoBehaviour
{
	public int ThemeNumber;
	public bool Loop;
	int prevNumber;
	
	void Start()
	{
		prevNumber = 0;
		apply();

		if(Loop == true)
		{
			StartCoroutine(CheckChange());
		}
	}

	void apply()
	{
	}

	IEnumerator CheckChange()
	{
		yield return new WaitForSeconds(1f);

		if(ThemeNumber != prevNumber)
		{
			prevNumber = ThemeNumber;
			apply();
		}

		// Each check starts a fresh coroutine, so polling repeats for as long as the object lives.
		StartCoroutine(CheckChange());
	}

	void Update()
	{
		
	}
}
