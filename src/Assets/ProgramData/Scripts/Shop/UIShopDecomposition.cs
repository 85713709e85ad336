/*
 * Shows a count of selected entries against a fixed limit of 20, and a localized info line.
 * SelectCountUpdate adds a signed delta to the running count, and ClosePopup only hides the
 * completion panel.
 */
using UnityEngine;



public class UIShopDecomposition : MonoBehaviour
{

	public UIShopMng mUiShopMng;
	public UIInGameItemCompleteMng mUiItemCompleteMng;
	public UILabel mInfoText;
	public UILabel mSelectCountText;
	public GameObject mItemCompletePanel;

	int mSelectCount;
	// Use this for initialization
	void Start ()
	{
		mInfoText.text = Constant.LoadLanguageText ("UI_Inventory_23");
		mSelectCountText.text = "0" +" / " +"20";
		mSelectCount = 0;
	}

	/// <summary>
	/// The delta is not clamped, so adding -1 at zero shows "-1 / 20".
	/// </summary>
	public void SelectCountUpdate (int addCunt)
	{
		mSelectCount += addCunt;
		mSelectCountText.text = mSelectCount.ToString () + " / " +"20";
	}

	public void ClosePopup ()
	{
		mItemCompletePanel.SetActive (false);
	}
}
