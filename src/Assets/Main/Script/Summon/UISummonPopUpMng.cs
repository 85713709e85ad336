/*
 * Builds a recycled list of boss summon entries. Start makes eight copies of mSummonItem under the
 * wrap content, each linked back here, and sets the index range. WrapContent then calls
 * SetSummonItems, which maps each row's index onto BossSummonInfo. BossSummonStart records the
 * chosen boss in the lobby and opens popup 16.
 */
using UnityEngine;

public class UISummonPopUpMng : MonoBehaviour
{
	public UIMainLobbyMng mUiMainLobbyMng;
	public UILabel mPopUpTitle;
	public UIScrollView mSummonScrollView;
	public UIWrapContent mSummonWrapContent;
	public GameObject mSummonItem;

	/// <summary>
	/// Only this many item objects exist; the wrap content reuses them as the list scrolls.
	/// </summary>
	private int mItemDefaultRowCount = 8;

	void Start()
	{
		PopupListInit();
		mSummonScrollView.ResetPosition();
	}

	private void PopupListInit()
	{
		mPopUpTitle.text = Constant.LoadLanguageText("Boss_Summon_UI_2");
		mSummonWrapContent.onInitializeItem = new UIWrapContent.OnInitializeItem(SetSummonItems);

		for (int i = 0; i < mItemDefaultRowCount; i++)
		{
			GameObject tempItem = Instantiate(mSummonItem);
			// The index suffix keeps names distinct, and with single-digit suffixes
			// SortAlphabetically orders the rows as they were created.
			tempItem.name = string.Format("{0}_{1}", tempItem.name, i);
			tempItem.GetComponent<UISummonItemMng>().mUiSummonPopUpMng = this;
			Transform tr = tempItem.transform;
			tr.parent = mSummonWrapContent.transform;
			tr.localPosition = Vector3.zero;
			tr.localRotation = Quaternion.identity;
			tr.localScale = Vector3.one;
			tempItem.GetComponent<UISummonItemMng>().SetSummonInfo(null);
		}
		// Real indexes grow negative downward, so the range is -(Count-1) to 0; with 5 entries,
		// minIndex is -4.
		mSummonWrapContent.minIndex = (MetadataContainer.instance.BossSummonInfo.Count - 1) * (-1);
		mSummonWrapContent.maxIndex = 0;
		mSummonWrapContent.SortAlphabetically();
		mSummonWrapContent.WrapContent(false);
	}

	void SetSummonItems(GameObject itemObj, int wrapIndex, int realIndex)
	{
		// Abs turns the negative real index back into a list position, e.g. -3 becomes entry 3;
		// positions past the list end get a blank item.
		int iIndex = Mathf.Abs(realIndex);
		UISummonItemMng itemMng = itemObj.GetComponent<UISummonItemMng>();
		if (iIndex < MetadataContainer.instance.BossSummonInfo.Count)
		{
			itemMng.SetSummonInfo(MetadataContainer.instance.BossSummonInfo[iIndex]);
		}
		else
		{
			itemMng.SetSummonInfo(null);
		}
	}

	public void BossSummonStart(int bossId)
	{
		mUiMainLobbyMng.SetSummonBossId(bossId);
		mUiMainLobbyMng.mUiMng.OnPopUpOpen(16, Constant.DataEvent.None, Constant.MoneyType.None, 0, 0, 0);
	}
}
