/*
 * Runs the five purification slots against the server and the local equipment list. A slot tap
 * stores the slot and asks for an item, and OnPurificationItemShow then sends an ItemPurification
 * request. Collecting a slot goes through GetItemProc and PurificationItemGetProc to an
 * ItemPurificatioGet request. Before sending, each request registers this object with DataMng and
 * shows a loading screen; OnNotify undoes both when the matching finish event arrives, reloads
 * mPlayerPurificationDB and refills the slots. A successful collection plays an effect, and Update
 * watches for its end to open the detail panel for the collected item.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIShopPurificationMng : MonoBehaviour, IObserver {
	public UIShopMng mUiShopMng;
	public UIShopPurificationSlotMng mSlot1;
	public UIShopPurificationSlotMng mSlot2;
	public UIShopPurificationSlotMng mSlot3;
	public UIShopPurificationSlotMng mSlot4;
	public UIShopPurificationSlotMng mSlot5;
	public UIItemDetailInfoMng mItemDetailInfo;
	public UILabel mTextItemSelect;
	public GameObject mPurificationEffect;
	public GameObject mMaks;
	public UIButton mMaskBtn;

	#region Private Variable
	/// <summary>
	/// Deep copies of equipment whose state is above 120 and below 130, rebuilt by
	/// InventoryDataRefresh; PurificationInit places them into slots by state.
	/// </summary>
	private List<Equipment> mPlayerPurificationDB = new List<Equipment>();
	/// <summary>
	/// Item being purified or collected. It is set by selection or by a slot's GetItemProc, and
	/// InventoryDataRefresh replaces it with a fresh copy so the result panel shows server-updated
	/// data.
	/// </summary>
	private Equipment mSelectItemInfo;
	private Constant.EquipState mSelectSlot;
    private int mNeedGem;
    /// <summary>
    /// 0 for a normal collection and 1 for a quick one paid with mNeedGem gems; sent to the server
    /// as quick_complete_flag.
    /// </summary>
    private int mIsQuickComplete;
	private Animator mEffceAnimator;
	#endregion

	void Start () {
		InventoryDataRefresh();
		PurificationInit();
		mEffceAnimator = mPurificationEffect.GetComponent<Animator>();
	}

	void OnEnable()
	{
		PurificationInit();
	}

	/// <summary>
	/// Once the effect animation on layer 0 reaches the end of its state (normalizedTime at least
	/// 1), the collected item's details are shown. The check runs every frame and relies on
	/// mEffceAnimator having been set in Start.
	/// </summary>
	void Update()
	{
		if (mEffceAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
		{			
			ShowGetItemInfo();
		}
	}

	/// <summary>
	/// Places purification items into their matching slots, but only into slots that are still
	/// empty, so a slot already holding an item keeps it. That is why the collection path empties
	/// the collected slot before calling this. Only when no items exist at all are all five slots
	/// cleared. Runs on Start after the inventory copy is built, and again on every enable.
	/// </summary>
	private void PurificationInit()
	{
		if (mPlayerPurificationDB.Count > 0)
		{
			for (int i = 0; i < mPlayerPurificationDB.Count; ++i)
			{
				switch (mPlayerPurificationDB[i].state)
				{
					case (int)Constant.EquipState.ShopPurificationSlot1:
						if (mSlot1.GetItemInfo() == null) {
							mSlot1.SetSlotInfo(mPlayerPurificationDB[i], Constant.EquipState.ShopPurificationSlot1);
						}
						break;
					case (int)Constant.EquipState.ShopPurificationSlot2:
						if (mSlot2.GetItemInfo() == null) {
							mSlot2.SetSlotInfo(mPlayerPurificationDB[i], Constant.EquipState.ShopPurificationSlot2);
						}
						break;
					case (int)Constant.EquipState.ShopPurificationSlot3:
						if (mSlot3.GetItemInfo() == null) {
							mSlot3.SetSlotInfo(mPlayerPurificationDB[i], Constant.EquipState.ShopPurificationSlot3);
						}
						break;
					case (int)Constant.EquipState.ShopPurificationSlot4:
						if (mSlot4.GetItemInfo() == null) {
							mSlot4.SetSlotInfo(mPlayerPurificationDB[i], Constant.EquipState.ShopPurificationSlot4);
						}
						break;
					case (int)Constant.EquipState.ShopPurificationSlot5:
						if (mSlot5.GetItemInfo() == null) {
							mSlot5.SetSlotInfo(mPlayerPurificationDB[i], Constant.EquipState.ShopPurificationSlot5);
						}
						break;
				}
			}
		}
		else
		{
			mSlot1.SetSlotInfo(null, Constant.EquipState.ShopPurificationSlot1);
			mSlot2.SetSlotInfo(null, Constant.EquipState.ShopPurificationSlot2);
			mSlot3.SetSlotInfo(null, Constant.EquipState.ShopPurificationSlot3);
			mSlot4.SetSlotInfo(null, Constant.EquipState.ShopPurificationSlot4);
			mSlot5.SetSlotInfo(null, Constant.EquipState.ShopPurificationSlot5);
		}
		mItemDetailInfo.gameObject.SetActive(false);
		// The label's current text is passed as the language key.
		mTextItemSelect.text = Constant.LoadLanguageText(mTextItemSelect.text);
	}

	/// <summary>
	/// Both finish events stop observing and hide the loading screen; other events are ignored. For
	/// a collection, the slot is emptied before PurificationInit so it is not skipped as occupied,
	/// and the effect and mask start only after the data is reloaded.
	/// </summary>
	public void OnNotify(Constant.DataEvent e)
	{
		if (e.Equals(Constant.DataEvent.Item_Purification_Finish) || e.Equals(Constant.DataEvent.Item_Purification_Get_Finish))
		{
			DataMng.instance.RemoveObserver(this);
			mUiShopMng.mUiMng.OnLoading(Constant.LodingMode.ServerConnect, false);
			if (e.Equals(Constant.DataEvent.Item_Purification_Get_Finish))
			{
				switch (mSelectSlot)
				{
					case Constant.EquipState.ShopPurificationSlot1:
						mSlot1.SetSlotInfo(null, Constant.EquipState.ShopPurificationSlot1);
						break;
					case Constant.EquipState.ShopPurificationSlot2:
						mSlot2.SetSlotInfo(null, Constant.EquipState.ShopPurificationSlot2);
						break;
					case Constant.EquipState.ShopPurificationSlot3:
						mSlot3.SetSlotInfo(null, Constant.EquipState.ShopPurificationSlot3);
						break;
					case Constant.EquipState.ShopPurificationSlot4:
						mSlot4.SetSlotInfo(null, Constant.EquipState.ShopPurificationSlot4);
						break;
					case Constant.EquipState.ShopPurificationSlot5:
						mSlot5.SetSlotInfo(null, Constant.EquipState.ShopPurificationSlot5);
						break;
				}
			}
			InventoryDataRefresh();
			PurificationInit();
			if (e.Equals(Constant.DataEvent.Item_Purification_Get_Finish))
			{
				mPurificationEffect.SetActive(true);
				SoundMng.instance.PlayEfx(Constant.SoundType.UIPurification);
				mUiShopMng.MaskOn();
			}
		}
	}

	/// <summary>
	/// Rebuilds the list from UserdataContainer; a null Equip list leaves it empty.
	/// </summary>
	private void InventoryDataRefresh()
	{
		Equipment item = new Equipment();
		if (mPlayerPurificationDB.Count > 0)
		{
			mPlayerPurificationDB.Clear();
		}
		if (UserdataContainer.instance.Equip != null)
		{
			for(int i = 0; i < UserdataContainer.instance.Equip.Count; ++i)
			{
				if (UserdataContainer.instance.Equip[i].state > 120 && UserdataContainer.instance.Equip[i].state < 130)
				{
					item = UserdataContainer.instance.Equip[i].DeepCopy();
					mPlayerPurificationDB.Add(item);
				}
				if (mSelectItemInfo != null)
				{
					if (UserdataContainer.instance.Equip[i].inven_id == mSelectItemInfo.inven_id)
					{
						item = UserdataContainer.instance.Equip[i].DeepCopy();
						mSelectItemInfo = item;
					}
				}
			}
		}
	}

	private void ShowGetItemInfo()
	{
		mItemDetailInfo.gameObject.SetActive(true);
		mItemDetailInfo.SetItemDetailInfo(mSelectItemInfo, null, mSelectSlot, false);
		mPurificationEffect.SetActive(false);
		mUiShopMng.MaskSetBtn();
	}

    public void GetItemProc(Equipment setItemInfo, int isQuickFlag, Constant.EquipState setSlot, int setNeedGem)
    {
		mSelectItemInfo = setItemInfo;
        mIsQuickComplete = isQuickFlag;
        mSelectSlot = setSlot;
        mNeedGem = setNeedGem;
       
        // A finished slot is collected at once, while a quick collection opens a
        // PurificationConfirm popup showing mNeedGem instead of sending anything.
        if (mIsQuickComplete == 0)
        {
            PurificationItemGetProc();
        }
        else
        {
			mUiShopMng.mUiMng.OnPopUpOpen(Constant.PopUpMode.PurificationConfirm,
			                              Constant.DataEvent.None, Constant.MoneyType.Gem, mNeedGem, 0, 0.0f);
        }
    }

	public void PurificationItemGetProc()
	{
		if (mSelectItemInfo != null)
		{
			WWWForm form = new WWWForm();
            form.AddField("inven_no", mSelectItemInfo.inven_id);
            form.AddField("slot_no", (int)mSelectSlot);
            form.AddField("quick_complete_flag", mIsQuickComplete);

            // A quick collection needs at least mNeedGem gems; e.g. 30 gems against a cost of 31
            // opens GemLack and returns before the observer is added, so nothing is left waiting
            // for a reply.
            if (mIsQuickComplete == 1 && UserdataContainer.instance.PlayerInfo.gem < mNeedGem)
            {
                mUiShopMng.mUiMng.OnPopUpOpen(Constant.PopUpMode.GemLack, Constant.DataEvent.None, Constant.MoneyType.None, 0, 0, 0.0f);
                return;
            }

            // The observer is registered before the request so the finish event reaches OnNotify.
            DataMng.instance.AddObserver(this);
			mUiShopMng.mUiMng.OnLoading(Constant.LodingMode.ServerConnect, true);

            NetworkMng.instance.OnServerRequest(Constant.ServerRequestType.ItemPurificatioGet, form);
		}
	}

	/// <summary>
	/// An id of -1 means no item was chosen and leaves mSelectItemInfo null. A found item is held
	/// directly from UserdataContainer, not copied. The request is sent only when mSelectSlot, set
	/// earlier by OnSelectItem, is one of the five purification slots.
	/// </summary>
	public void OnPurificationItemShow(int setInvenId)
	{
		mSelectItemInfo = null;
		if (setInvenId != -1)
		{
			for (int i = 0; i < UserdataContainer.instance.Equip.Count; ++i)
			{
				if (UserdataContainer.instance.Equip[i].inven_id == setInvenId)
				{
					mSelectItemInfo = UserdataContainer.instance.Equip[i];
					break;
				}
			}
			if (mSelectItemInfo != null)
			{
				if (mSelectSlot == Constant.EquipState.ShopPurificationSlot1 ||
				    mSelectSlot == Constant.EquipState.ShopPurificationSlot2 ||
				    mSelectSlot == Constant.EquipState.ShopPurificationSlot3 ||
				    mSelectSlot == Constant.EquipState.ShopPurificationSlot4 ||
				    mSelectSlot == Constant.EquipState.ShopPurificationSlot5)
				{
					WWWForm form = new WWWForm();
					form.AddField("inven_no", mSelectItemInfo.inven_id);
					form.AddField("slot_no", (int)mSelectSlot);

					DataMng.instance.AddObserver(this);
					mUiShopMng.mUiMng.OnLoading(Constant.LodingMode.ServerConnect, true);
					NetworkMng.instance.OnServerRequest(Constant.ServerRequestType.ItemPurification, form);
				}
			}
		}
	}

	/// <summary>
	/// The slot is stored first because the item chosen afterwards is sent with mSelectSlot.
	/// </summary>
	public void OnSelectItem(Constant.EquipState setSlot)
	{
		mSelectSlot = setSlot;
		mUiShopMng.OnItemSelect(mSelectSlot);
	}
}
