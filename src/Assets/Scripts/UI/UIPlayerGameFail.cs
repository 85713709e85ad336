/*
 * Shows or hides an input mask and keeps a revival count, which each SetRevivalCouont call raises
 * by one and displays.
 */
using UnityEngine;

public class UIPlayerGameFail : MonoBehaviour
{
	public GameObject mNotInputMask;
	public UILabel mRevivalCountText;

	int mRevivalCount;

	public void NotInputMaskCtrl(bool flag)
	{
		mNotInputMask.SetActive(flag);
	}

	public void SetRevivalCouont()
	{
		mRevivalCount++;
		mRevivalCountText.text = mRevivalCount.ToString();
	}
}
