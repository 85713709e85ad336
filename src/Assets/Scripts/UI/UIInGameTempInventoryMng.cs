/*
 * Builds a fixed pool of item cards in rows under a wrap content, then fills those rows from the
 * drop list held in UserdataContainer and shows per-grade counts and earned gold. Awake creates
 * the pool, and each Show method switches panels before calling OnTempInventoryRefresh. That
 * refresh rebuilds and sorts mDropItem, sets the wrap index range and installs SetDropItemList as
 * the callback that binds one row at a time. IsComplete is shared state that decides which equip
 * state the bound cards get. After completion the player picks cards, and CheckItemSelectComplete
 * validates the count before OnItemSelectComplete sends the picks to the server.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIInGameTempInventoryMng : MonoBehaviour
{
	private List<InGameInfoDropItems> mDropItem = new List<InGameInfoDropItems>();

	private List<GameObject> mItemList = new List<GameObject>();

	public UIInGameMng mUiInGameMng;

	public GameObject mItemCard;

	public GameObject mItemTable;

	public UIWrapContent mItemWrapContent;

	public GameObject mTempInventory;

	public GameObject mCompleteInventory;

	public GameObject mTopValue;

	public UIScrollView mScrollView;

	public GameObject mCalculatorEffect;

	public Spine.Unity.SkeletonAnimation mCalculatorEffectAnimation;

	public UILabel mLegendItemCountView;

	public UILabel mEpicItemCountView;

	public UILabel mRareItemCountView;

	public UILabel mNormalItemCountView;

	public UILabel mKeyGetCountView;

	public UILabel mPotionGetCountView;

	public UILabel mGoldGetCountView;

	public UILabel mSelectItemCount;

	public GameObject mBtnAutoSelect;

	public ParticleSystemRenderer mEffectParticle;

	public UILabel mTempInventoryText;

	public UILabel mTempInventoryInfoText;

	public UILabel mCompleteInfoText;

	public UILabel mCompleteAutoSelectText;

	public UILabel mCompleteSelectItemText;

	public UILabel mCompleteInfoBtnText;

	public UILabel mNoSelectItemInfoText;

	/// <summary>
	/// With mMaxColumItemCount this sizes the pool at 6 × 5 = 30 cards, reused as rows scroll.
	/// </summary>
	private int mMaxViewRows = 6;

	private int mMaxColumItemCount = 5;

	private int mNowDropItemRowCount;

	private int mSetItemGetCount;

	private int mLegendItemGetCount;

	private int mEpicItemGetCount;

	private int mRareItemGetCount;

	private int mNormaItemGetCount;

	private int mKeyGetCount;

	private int mPotionGetCount;

	private int mGoldGetCount;

	/// <summary>
	/// Set before each refresh: false gives bound cards Inven state, true gives TempStorage.
	/// </summary>
	private bool IsComplete;

	private int mSelectCardCount;

	/// <summary>
	/// Upper limit on picked cards; EnableCompleteInventory also uses it as the starting selection
	/// count.
	/// </summary>
	private int mSelectCardMaxCount = 5;

	private void Awake()
	{
		OnTempInventoryInit();
	}

	private void Start()
	{
		TextSetting();
	}

	private void OnDestroy()
	{
		mDropItem.Clear();
	}

	private void TextSetting()
	{
		mTempInventoryText.text = Constant.LoadLanguageText(mTempInventoryText.text);
		mTempInventoryInfoText.text = Constant.LoadLanguageText(mTempInventoryInfoText.text);
		mCompleteInfoText.text = Constant.LoadLanguageText(mCompleteInfoText.text);
		mCompleteAutoSelectText.text = Constant.LoadLanguageText(mCompleteAutoSelectText.text);
		mCompleteSelectItemText.text = Constant.LoadLanguageText(mCompleteSelectItemText.text);
		mCompleteInfoBtnText.text = Constant.LoadLanguageText(mCompleteInfoBtnText.text);
		mNoSelectItemInfoText.text = Constant.LoadLanguageText(mNoSelectItemInfoText.text);
	}

	/// <summary>
	/// Orders by gid from highest to lowest, so set items (gid 4) come first and normal items (gid
	/// 0) last; List.Sort is unstable, so items of equal grade keep no fixed order.
	/// </summary>
	public void DropItemSort()
	{
		mDropItem.Sort(delegate(InGameInfoDropItems A, InGameInfoDropItems B)
		{
			if (A.gid > B.gid)
			{
				return -1;
			}
			if (A.gid < B.gid)
			{
				return 1;
			}
			return 0;
		});
	}

	/// <summary>
	/// Stacks child rows 105 units apart, e.g. child 2 at y = -210, then re-wraps them.
	/// </summary>
	private void ScrollViewPositionReset()
	{
		for (int i = 0; i < mItemWrapContent.transform.childCount; i++)
		{
			mItemWrapContent.transform.GetChild(i).transform.localPosition = new Vector3(0f, 0 - i * 105, 0f);
		}
		mScrollView.ResetPosition();
		mItemWrapContent.WrapContent(true);
	}

	public bool CheckSelectCard()
	{
		if (0 < mSelectCardCount)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Adds a delta to the count and redraws the label; a delta of 0 only redraws, and
	/// -mSelectCardCount sets the count to zero.
	/// </summary>
	public void SelectGetCard(int setValue)
	{
		mSelectCardCount += setValue;
		mSelectItemCount.text = Constant.LoadLanguageText("UI_InGame_8") + " : " + mSelectCardCount.ToString();
	}

	public void OnTempInventoryInit()
	{
		// The pool is built once; later calls return here, so refresh can call this safely.
		if (mItemList.Count != 0)
		{
			return;
		}
		GameObject go = null;
		int rowNo = 0;
		for (int i = 0; i < mMaxViewRows * mMaxColumItemCount; i++)
		{
			// A new row object starts every 5 cards: cards 0–4 go into row _1, card 5 opens row
			// _2, giving 6 rows.
			if (i % mMaxColumItemCount == 0 || i == 0)
			{
				rowNo++;
				go = Instantiate(mItemTable);
				go.name = $"{go.name}_{rowNo}";
				Transform rowTr = go.transform;
				rowTr.parent = mItemWrapContent.transform;
				rowTr.localPosition = Vector3.zero;
				rowTr.localRotation = Quaternion.identity;
				rowTr.localScale = Vector3.one;
			}
			GameObject card = Instantiate(mItemCard);
			card.name = string.Format("{0}_{1}", card.name, i);
			card.GetComponent<UIItemCardMng>().mUiInGameTempInventoryMng = this;
			card.GetComponent<UIItemCardMng>().SetItemCardInfo(null, Constant.EquipState.Temp);
			Transform cardTr = card.transform;
			cardTr.parent = go.transform;
			cardTr.localPosition = Vector3.zero;
			cardTr.localRotation = Quaternion.identity;
			cardTr.localScale = Vector3.one;
			// Pooled cards start empty and hidden until SetDropItemList binds data to them.
			card.SetActive(false);
			mItemList.Add(card);
		}
		// The range -1..0 is the initial row range; OnTempInventoryRefresh widens it once there
		// are items.
		mItemWrapContent.minIndex = -1;
		mItemWrapContent.maxIndex = 0;
		mItemWrapContent.SortAlphabetically();
		mItemWrapContent.WrapContent(false);
	}

	/// <summary>
	/// Wrap content callback. realIndex is 0 or negative because minIndex is set to a negative
	/// value, so its absolute value picks the row. For example, realIndex -2 gives row 3, which
	/// covers items 10–14. The row object must have at least 5 children, because column indexes its
	/// children.
	/// </summary>
	private void SetDropItemList(GameObject itemObj, int wrapIndex, int realIndex)
	{
		int row = Mathf.Abs(realIndex) + 1;
		int rowEnd = row * mMaxColumItemCount;
		int column = 0;
		for (int itemIdx = rowEnd - mMaxColumItemCount; itemIdx < rowEnd; itemIdx++)
		{
			GameObject card;
			if (itemIdx < mDropItem.Count)
			{
				card = itemObj.transform.GetChild(column).gameObject;
				// Only g_flag 1 entries are shown. Other entries, and slots past the end of the
				// list, are emptied and hidden so a reused row shows no stale card.
				if (mDropItem[itemIdx].g_flag == 1)
				{
					Equipment equipment = new Equipment();
					// array_id keeps the item's position in the sorted mDropItem list.
					equipment.array_id = itemIdx;
					equipment.inven_id = mDropItem[itemIdx].tid;
					equipment.id = mDropItem[itemIdx].id;
					equipment.grade = mDropItem[itemIdx].gid;
					equipment.state = (int)Constant.EquipState.Temp;
					equipment.identify = 1;
					card.GetComponent<UIItemCardMng>().SetItemCardInfo(equipment, IsComplete ? Constant.EquipState.TempStorage : Constant.EquipState.Inven);
					card.SetActive(true);
				}
				else
				{
					card.GetComponent<UIItemCardMng>().SetItemCardInfo(null, Constant.EquipState.Temp);
					card.SetActive(false);
				}
			}
			else
			{
				card = itemObj.transform.GetChild(column).gameObject;
				card.GetComponent<UIItemCardMng>().SetItemCardInfo(null, Constant.EquipState.Temp);
				card.SetActive(false);
			}
			column++;
		}
	}

	public void OnTempInventoryRefresh()
	{
		// Covers the case where the pool is not built yet, e.g. a refresh before Awake has run.
		if (mItemList.Count == 0)
		{
			OnTempInventoryInit();
		}
		// Gold is recomputed before the null check, so its label updates even when there is no
		// drop info.
		OtherItemGetCountRefresh();
		if (UserdataContainer.instance.DropItemInfo == null)
		{
			return;
		}
		if (mDropItem != null)
		{
			mDropItem.Clear();
			mSetItemGetCount = 0;
			mLegendItemGetCount = 0;
			mEpicItemGetCount = 0;
			mRareItemGetCount = 0;
			mNormaItemGetCount = 0;
		}
		for (int i = 0; i < UserdataContainer.instance.DropItemInfo.Count; i++)
		{
			if (UserdataContainer.instance.DropItemInfo[i].g_flag != 1)
			{
				continue;
			}
			InGameInfoDropItems dropItem = UserdataContainer.instance.DropItemInfo[i];
			// Grades 0–3 have labels below. Grade 4 is counted but not displayed, and any other
			// gid is added to the list without being counted.
			switch (dropItem.gid)
			{
			case 0:
				mNormaItemGetCount++;
				break;
			case 1:
				mRareItemGetCount++;
				break;
			case 2:
				mEpicItemGetCount++;
				break;
			case 3:
				mLegendItemGetCount++;
				break;
			case 4:
				mSetItemGetCount++;
				break;
			}
			mDropItem.Add(dropItem);
		}
		mNormalItemCountView.text = "x" + mNormaItemGetCount.ToString();
		mRareItemCountView.text = "x" + mRareItemGetCount.ToString();
		mEpicItemCountView.text = "x" + mEpicItemGetCount.ToString();
		mLegendItemCountView.text = "x" + mLegendItemGetCount.ToString();
		DropItemSort();
		mNowDropItemRowCount = (int)Mathf.Ceil((float)mDropItem.Count / mMaxColumItemCount);
		if (mDropItem.Count > 0)
		{
			mItemWrapContent.onInitializeItem = SetDropItemList;
			// Row indices run from -(rows-1) to 0, e.g. 12 items give ceil(12/5) = 3 rows and
			// minIndex -2. With no items, the old range and callback are left unchanged.
			mItemWrapContent.minIndex = ((int)Mathf.Ceil((float)mDropItem.Count / mMaxColumItemCount) - 1) * -1;
			mItemWrapContent.maxIndex = 0;
			mItemWrapContent.SortAlphabetically();
			mItemWrapContent.WrapContent(true);
		}
	}

	private void OtherItemGetCountRefresh()
	{
		// Keys and potions are always shown as zero here.
		mKeyGetCount = 0;
		mPotionGetCount = 0;
		// Gold is the sum of kills × gold for each of the n, r and t monster kinds, e.g. 10×5 +
		// 2×20 + 1×100 = 190.
		mGoldGetCount = UserdataContainer.instance.InGameSettingInfo.n_monster_kill * UserdataContainer.instance.InGameSettingInfo.n_monster_gold + UserdataContainer.instance.InGameSettingInfo.r_monster_kill * UserdataContainer.instance.InGameSettingInfo.r_monster_gold + UserdataContainer.instance.InGameSettingInfo.t_monster_kill * UserdataContainer.instance.InGameSettingInfo.t_monster_gold;
		mKeyGetCountView.text = "x" + mKeyGetCount.ToString();
		mPotionGetCountView.text = "x" + mPotionGetCount.ToString();
		mGoldGetCountView.text = "x" + mGoldGetCount.ToString();
	}

	public void ShowTempInventory()
	{
		mTempInventory.SetActive(true);
		mTopValue.SetActive(true);
		mCompleteInventory.SetActive(false);
		IsComplete = false;
		OnTempInventoryRefresh();
	}

	public void ShowCompleteInventory()
	{
		mTempInventory.SetActive(false);
		mTopValue.SetActive(false);
		mScrollView.gameObject.SetActive(false);
		mCompleteInventory.SetActive(false);
		mCalculatorEffect.SetActive(true);
		// The call is made by method name after 2.5 s while the calculator effect plays, so
		// renaming EnableCompleteInventory breaks it silently.
		Invoke("EnableCompleteInventory", 2.5f);
	}

	private void EnableCompleteInventory()
	{
		mTopValue.SetActive(true);
		mCompleteInventory.SetActive(true);
		mScrollView.gameObject.SetActive(true);
		mCalculatorEffectAnimation.gameObject.GetComponent<MeshRenderer>().sortingOrder = 0;
		mEffectParticle.sortingOrder = 0;
		// Starts the count at the limit, and SelectGetCard(0) only redraws the label with that
		// value.
		mSelectCardCount = mSelectCardMaxCount;
		SelectGetCard(0);
		// IsComplete must be set before the refresh so the rebound cards get TempStorage state.
		IsComplete = true;
		OnTempInventoryRefresh();
	}

	public void OnItemSelectComplete()
	{
		WWWForm form = new WWWForm();
		int selectedCount = 0;
		for (int i = 0; i < mItemList.Count; i++)
		{
			UIItemCardMng card = mItemList[i].GetComponent<UIItemCardMng>();
			// A card counts only when it is showing, its select marker is active and it holds
			// equipment.
			if (card.gameObject.activeSelf && card.mItemSelect.activeSelf)
			{
				Equipment itemCardInfo = card.GetItemCardInfo();
				if (itemCardInfo != null)
				{
					// Each pick is sent as "inven_id;id;grade" in a repeated array field.
					form.AddField("get_item_str[]", itemCardInfo.inven_id + ";" + itemCardInfo.id + ";" + itemCardInfo.grade);
					selectedCount++;
				}
			}
		}
		form.AddField("game_mode", UserdataContainer.instance.GameCompleteInfo.game_mode);
		form.AddField("proc_no", UserdataContainer.instance.GameCompleteInfo.proc_no);
		// The loading overlay is shown before the request is sent.
		mUiInGameMng.mUiMng.OnLoading(Constant.LodingMode.ServerConnect, true);
		NetworkMng.instance.OnServerRequest(Constant.ServerRequestType.GameItemSelect, form);
	}

	public void CheckItemSelectComplete()
	{
		int selectedCount = 0;
		for (int i = 0; i < mItemList.Count; i++)
		{
			UIItemCardMng card = mItemList[i].GetComponent<UIItemCardMng>();
			if (card.gameObject.activeSelf && card.mItemSelect.activeSelf)
			{
				Equipment itemCardInfo = card.GetItemCardInfo();
				if (itemCardInfo != null)
				{
					selectedCount++;
				}
			}
		}
		// Popup 27 is opened for more than the limit, popup 28 for none, and otherwise the picks
		// are sent.
		if (selectedCount > mSelectCardMaxCount)
		{
			mUiInGameMng.mUiMng.OnPopUpOpen(27, Constant.DataEvent.None, Constant.MoneyType.None, 0, 0, 0f);
		}
		else if (selectedCount == 0)
		{
			mUiInGameMng.mUiMng.OnPopUpOpen(28, Constant.DataEvent.None, Constant.MoneyType.None, 0, 0, 0f);
		}
		else
		{
			OnItemSelectComplete();
		}
	}

	public void ItemAutoSelect()
	{
		// Acts as a toggle: when the button is already active, it is hidden and the selection is
		// left as it is.
		if (mBtnAutoSelect.activeSelf)
		{
			mBtnAutoSelect.SetActive(false);
			return;
		}
		mBtnAutoSelect.SetActive(true);
		SelectGetCard(-mSelectCardCount);
		// Marks the first 5 cards in pool order, i = 0..4, whether or not they are showing; the
		// count label itself was zeroed just before.
		for (int i = 0; i < mItemList.Count; i++)
		{
			mItemList[i].GetComponent<UIItemCardMng>().mItemSelect.SetActive(true);
			if (i + 1 >= mSelectCardMaxCount)
			{
				break;
			}
		}
	}
}
