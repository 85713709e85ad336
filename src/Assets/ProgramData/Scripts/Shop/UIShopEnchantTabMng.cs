/*
 * One option slot in the change screen: it shows an option line, tracks selection as 0 or 1, and
 * forwards clicks to the parent manager, which decides whether to select it.
 */
using UnityEngine;
using Kakera;

public class UIShopEnchantTabMng : MonoBehaviour
{
	public UIShopEnchantMng mUiShopEnchantTabMng;
	public BoxCollider mScrollCollider;
	public UILabel mScrollStatus;
	public UISprite mScrollColor;
	public GameObject mScrollSelect;
	public GameObject mScrollChoice;

	/// <summary>
	/// 1 while the select marker is shown, else 0; the parent reads it through GetIsSelect.
	/// </summary>
	int mIsSelect;

	public void OnScrollSelect ()
	{
		mUiShopEnchantTabMng.OnScrollSelect (gameObject);
	}

	public void ScrollSelect ()
	{
		if (!mScrollSelect.activeSelf) {		
			mScrollSelect.SetActive (true);
			mIsSelect = 1;
		}
	}

	public void ScrollDeSelect ()
	{
		if (mScrollSelect.activeSelf) {
			mScrollSelect.SetActive (false);
			mIsSelect = 0;
		}
	}

	/// <summary>
	/// An optId of 0 or less means an empty slot: the text is cleared, the collider is disabled so
	/// it can't be clicked, and the sprite is greyed at half alpha. Otherwise the text is the
	/// localized status name plus the converted value, and optSelected sets both markers.
	/// </summary>
	public void ScrollRefresh (int optId, float optValue, bool optSelected)
	{
		if (optId > 0) {
			mScrollStatus.text = Constant.LoadLanguageText ("UI_Status_" + optId.ToString ()) + " +" + Constant.ConvertOptionValue (optId, optValue);

			mScrollColor.color = new Color (1, 1, 1, 1);
			mScrollCollider.enabled = true;
			if (optSelected) {
				mScrollSelect.SetActive (true);
				mScrollChoice.SetActive (true);
				mIsSelect = 1;
			} else {
				mScrollSelect.SetActive (false);
				mScrollChoice.SetActive (false);
				mIsSelect = 0;
			}
		} else {
			mIsSelect = 0;
			mScrollSelect.SetActive (false);
			mScrollChoice.SetActive (false);
			mScrollCollider.enabled = false;
			mScrollStatus.text = string.Empty;
			mScrollColor.color = new Color (0.5f, 0.5f, 0.5f, 1);
			mScrollColor.alpha = 0.5f;

		}

	}

	public int GetIsSelect ()
	{
		return mIsSelect; 
	}
}
