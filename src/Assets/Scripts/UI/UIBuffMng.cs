/*
 * Shows buff icons, which are children of mBuffIconTable indexed by BuffInfo value, and hides each
 * one when its countdown in Update runs out.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIBuffMng : MonoBehaviour
{
	public Transform mBuffIconTable;

	Dictionary<int, float> mBuffLeftTime = new Dictionary<int, float>();

	void Update()
	{
		// The keys are copied first because entries are changed and removed during the loop.
		foreach (int buffIdx in new List<int>(mBuffLeftTime.Keys))
		{
			mBuffLeftTime[buffIdx] -= Time.deltaTime;
			if (mBuffLeftTime[buffIdx] <= 0f)
			{
				mBuffIconTable.GetChild(buffIdx).gameObject.SetActive(false);
				mBuffLeftTime.Remove(buffIdx);
			}
		}
	}

	public void SetUserBuff(Constant.BuffInfo buffId, float leftTime)
	{
		mBuffIconTable.GetChild((int)buffId).gameObject.SetActive(true);
		// Setting an active buff again replaces its time rather than adding to it.
		mBuffLeftTime[(int)buffId] = leftTime;
	}
}
