/*
 * Shows one or two item detail panels side by side for comparison and passes their button actions
 * (quick equip, compare, socket equip or removal) back to the inventory manager. SetItemInfo
 * decides from the inventory mode and the items present which panels are visible. It slides them
 * in from off-screen with DOTween only while mCompareWindowActive is false. Actions that close or
 * change the view reset that flag, so the next SetItemInfo animates again. Socket removal takes
 * two calls: OnComponuntRemove opens a gold-cost popup, and OnComponuntRemoveProc later sends the
 * server request.
 */
using DG.Tweening;
using UnityEngine;

public class UIItemCompareMng : MonoBehaviour
{
	private struct ItemOptionInfo
	{
		public int option_id;

		public float option_value;
	}

	public UIInventoryMng mUiInventoryMng;

	public GameObject mCompareArrow;

	public UIItemDetailInfoMng mBeforeItemDetailInfo;

	public UIItemDetailInfoMng mAfterItemDetailInfo;

	private Equipment mBeforeItemInfo;

	private Equipment mAfterItemInfo;

	/// <summary>
	/// True once the panels have slid in. Later SetItemInfo calls then only update the panel
	/// contents.
	/// </summary>
	private bool mCompareWindowActive;

	/// <summary>
	/// Holds the cost passed to the latest OnComponuntRemove call.
	/// </summary>
	private int mComponuntRemoveGold;

	private void Awake()
	{
		mCompareWindowActive = false;
	}

	public void SetItemInfo(Equipment setBeforeInfo, Equipment setAfterInfo)
	{
		bool btnView = false;
		Constant.InventoryMode inventoryMode = mUiInventoryMng.GetInventoryMode();
		mBeforeItemInfo = setBeforeInfo;
		mAfterItemInfo = setAfterInfo;
		// The right-hand panel shows the new item, using the current item as its baseline. In the
		// two equip modes it is shown even when the new item is null.
		if (mAfterItemInfo != null || inventoryMode == Constant.InventoryMode.ItemEquipMode || inventoryMode == Constant.InventoryMode.ComponuntEquipMode)
		{
			mAfterItemDetailInfo.SetItemDetailInfo(mAfterItemInfo, mBeforeItemInfo, Constant.EquipState.Temp, false);
			mCompareArrow.SetActive(true);
			mAfterItemDetailInfo.gameObject.SetActive(true);
		}
		else
		{
			if (inventoryMode != Constant.InventoryMode.ItemEquipMode)
			{
				mCompareArrow.SetActive(false);
				mAfterItemDetailInfo.gameObject.SetActive(false);
			}
			// The right-hand panel is cleared with nulls whether or not it stays visible.
			mAfterItemDetailInfo.SetItemDetailInfo(null, null, Constant.EquipState.Temp, false);
		}
		if (mBeforeItemInfo != null || inventoryMode == Constant.InventoryMode.ItemEquipMode || inventoryMode == Constant.InventoryMode.ComponuntEquipMode)
		{
			mBeforeItemDetailInfo.gameObject.SetActive(true);
			// In InventoryMode, the outer test passed only because mBeforeItemInfo is non-null, so
			// the metadata lookup has an item. btnView both shows the button and chooses Temp over
			// EquipHead as the panel state.
			if (inventoryMode == Constant.InventoryMode.InventoryMode && MetadataContainer.instance.EquipMetas[mBeforeItemInfo.id].category < 10 && mBeforeItemInfo.identify == 0)
			{
				btnView = true;
			}
			if (inventoryMode == Constant.InventoryMode.ComponuntEquipMode)
			{
				mBeforeItemDetailInfo.SetItemDetailInfo(mBeforeItemInfo, mAfterItemInfo, Constant.EquipState.EquipHole, btnView);
			}
			else
			{
				mBeforeItemDetailInfo.SetItemDetailInfo(mBeforeItemInfo, mAfterItemInfo, btnView ? Constant.EquipState.Temp : Constant.EquipState.EquipHead, btnView);
			}
		}
		else if (inventoryMode == Constant.InventoryMode.ShopMode)
		{
			mBeforeItemDetailInfo.gameObject.SetActive(false);
			mCompareWindowActive = false;
		}
		// With two panels, they start at x = ±800 and slide over 0.2 s to -375 and 0. A single
		// panel slides from -800 to -180. Either path sets the flag.
		if (mBeforeItemDetailInfo.gameObject.activeSelf && mAfterItemDetailInfo.gameObject.activeSelf && !mCompareWindowActive)
		{
			mBeforeItemDetailInfo.gameObject.transform.localPosition = new Vector3(-800f, 325f, 0f);
			mAfterItemDetailInfo.gameObject.transform.localPosition = new Vector3(800f, 325f, 0f);
			mBeforeItemDetailInfo.gameObject.transform.DOLocalMove(new Vector3(-375f, 325f, 0f), 0.2f, true);
			mAfterItemDetailInfo.gameObject.transform.DOLocalMove(new Vector3(0f, 325f, 0f), 0.2f, true);
			SetWindowAceive(true);
		}
		else if (mBeforeItemDetailInfo.gameObject.activeSelf && !mAfterItemDetailInfo.gameObject.activeSelf && !mCompareWindowActive)
		{
			mBeforeItemDetailInfo.gameObject.transform.localPosition = new Vector3(-800f, 325f, 0f);
			mBeforeItemDetailInfo.gameObject.transform.DOLocalMove(new Vector3(-180f, 325f, 0f), 0.2f, true);
			SetWindowAceive(true);
		}
	}

	public void SetWindowAceive(bool setBool)
	{
		mCompareWindowActive = setBool;
	}

	/// <summary>
	/// The item's category number is cast straight to EquipState and used as the target slot. The
	/// switch fetches the item already in that slot so the inventory manager can swap it. Any
	/// category not listed (for example 7) leaves a new, empty Equipment rather than null.
	/// </summary>
	public void OnItemQuickEquip()
	{
		Equipment setItemCardInfo = new Equipment();
		Equipment necklaceCardInfo = new Equipment();
		Constant.EquipState setSlotType = (Constant.EquipState)MetadataContainer.instance.EquipMetas[mBeforeItemInfo.id].category;
		switch (MetadataContainer.instance.EquipMetas[mBeforeItemInfo.id].category)
		{
		case 1:
			setItemCardInfo = mUiInventoryMng.mEquipHead.GetComponent<UIItemCardMng>().GetItemCardInfo();
			break;
		case 2:
			setItemCardInfo = mUiInventoryMng.mEquipChest.GetComponent<UIItemCardMng>().GetItemCardInfo();
			break;
		case 3:
			setItemCardInfo = mUiInventoryMng.mEquipHands.GetComponent<UIItemCardMng>().GetItemCardInfo();
			break;
		case 4:
			setItemCardInfo = mUiInventoryMng.mEquipLegs.GetComponent<UIItemCardMng>().GetItemCardInfo();
			break;
		case 5:
			setItemCardInfo = mUiInventoryMng.mEquipNecklace.GetComponent<UIItemCardMng>().GetItemCardInfo();
			break;
		case 6:
			setItemCardInfo = mUiInventoryMng.mEquipRing.GetComponent<UIItemCardMng>().GetItemCardInfo();
			// If the ring slot is occupied and the necklace slot is empty, the target becomes the
			// necklace slot with a null current item.
			if (setItemCardInfo != null)
			{
				necklaceCardInfo = mUiInventoryMng.mEquipNecklace.GetComponent<UIItemCardMng>().GetItemCardInfo();
				if (necklaceCardInfo == null)
				{
					setItemCardInfo = necklaceCardInfo;
					setSlotType = Constant.EquipState.EquipNecklace;
				}
			}
			break;
		case 8:
			setItemCardInfo = mUiInventoryMng.mEquipLeftHand.GetComponent<UIItemCardMng>().GetItemCardInfo();
			break;
		case 9:
			setItemCardInfo = mUiInventoryMng.mEquipRightHand.GetComponent<UIItemCardMng>().GetItemCardInfo();
			break;
		}
		SetWindowAceive(false);
		mUiInventoryMng.OnQuickEquipChange(setItemCardInfo, setSlotType);
	}

	/// <summary>
	/// With no socketed component this starts the equip flow. Otherwise removal costs the
	/// component's level × 5000, so level 3 costs 15000 gold.
	/// </summary>
	public void OnComponuntEquip()
	{
		if (mBeforeItemInfo.component_id1 == 0)
		{
			SetWindowAceive(false);
			mUiInventoryMng.OnComponuntEquipProc(mBeforeItemInfo);
		}
		else
		{
			int needGold = UserdataContainer.instance.PlayerEquipment[mBeforeItemInfo.component_id1].level * 5000;
			OnComponuntRemove(needGold);
		}
	}

	public void OnComponuntRemove(int needGold)
	{
		mComponuntRemoveGold = needGold;
		// Short on gold opens popup 3. Otherwise popup 50 opens with the gold cost.
		if (UserdataContainer.instance.PlayerInfo.gold < needGold)
		{
			mUiInventoryMng.mUiMng.OnPopUpOpen(3, Constant.DataEvent.None, Constant.MoneyType.None, 0, 0, 0f);
		}
		else
		{
			mUiInventoryMng.mUiMng.OnPopUpOpen(50, Constant.DataEvent.None, Constant.MoneyType.Gold, needGold, 0, 0f);
		}
	}

	/// <summary>
	/// Sends the item's inven_id as "inven_no" and shows the loading overlay while the request
	/// runs.
	/// </summary>
	public void OnComponuntRemoveProc()
	{
		WWWForm form = new WWWForm();
		form.AddField("inven_no", mBeforeItemInfo.inven_id);
		mUiInventoryMng.mUiMng.OnLoading(Constant.LodingMode.Loding, true);
		NetworkMng.instance.OnServerRequest(Constant.ServerRequestType.ComponuntRemove, form);
	}

	/// <summary>
	/// Uses the same slot lookup as quick equip, but without the ring-to-necklace fallback. It then
	/// resets the flag, plays the click sound and asks for an equip change.
	/// </summary>
	public void OnItemCompare()
	{
		Equipment setItemCardInfo = new Equipment();
		Constant.EquipState setSlotType = (Constant.EquipState)MetadataContainer.instance.EquipMetas[mBeforeItemInfo.id].category;
		switch (MetadataContainer.instance.EquipMetas[mBeforeItemInfo.id].category)
		{
		case 1:
			setItemCardInfo = mUiInventoryMng.mEquipHead.GetComponent<UIItemCardMng>().GetItemCardInfo();
			break;
		case 2:
			setItemCardInfo = mUiInventoryMng.mEquipChest.GetComponent<UIItemCardMng>().GetItemCardInfo();
			break;
		case 3:
			setItemCardInfo = mUiInventoryMng.mEquipHands.GetComponent<UIItemCardMng>().GetItemCardInfo();
			break;
		case 4:
			setItemCardInfo = mUiInventoryMng.mEquipLegs.GetComponent<UIItemCardMng>().GetItemCardInfo();
			break;
		case 5:
			setItemCardInfo = mUiInventoryMng.mEquipNecklace.GetComponent<UIItemCardMng>().GetItemCardInfo();
			break;
		case 6:
			setItemCardInfo = mUiInventoryMng.mEquipRing.GetComponent<UIItemCardMng>().GetItemCardInfo();
			break;
		case 8:
			setItemCardInfo = mUiInventoryMng.mEquipLeftHand.GetComponent<UIItemCardMng>().GetItemCardInfo();
			break;
		case 9:
			setItemCardInfo = mUiInventoryMng.mEquipRightHand.GetComponent<UIItemCardMng>().GetItemCardInfo();
			break;
		}
		SetWindowAceive(false);
		SoundMng.instance.PlayEfx(Constant.SoundType.UIButton);
		mUiInventoryMng.OnEquipItemChange(setItemCardInfo, setSlotType);
	}
}
