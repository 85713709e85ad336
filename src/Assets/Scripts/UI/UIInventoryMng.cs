/*
 * Runs the inventory screen. It rebuilds per-category index lists from the user's equipment, fills
 * a pooled grid of item cards, and sends the one action button to equipping, component fitting,
 * shop selection, material selection or decomposition according to the mode. InventoryDBRefresh
 * sorts the shared Equip list, copies the listed entries into mPlayerInventoryDB and stores each
 * entry's position as array_id, and every int list holds those positions. TabChangeRefresh sizes
 * the wrap content for the current tab, and SetItemCards, the wrap callback, fills each six-card
 * row from that tab's list. Server calls go through NetworkMng behind a loading overlay.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Awake builds the 30-card pool, OnEnable reapplies mode panels, texts and panel size on every
/// showing, and Start loads the data and picks the first tab. Unity runs them in that order on
/// first activation.
/// </summary>
public class UIInventoryMng : MonoBehaviour
{
    /// <summary>
    /// Receives loading overlays, popups, shop selections and the decomposition pick count from
    /// this screen.
    /// </summary>
    public UIMng mUiMng;
    /// <summary>
    /// Comparison window: OnItemCompareProc fills and shows it, and the reload and clear paths hide
    /// it.
    /// </summary>
    public UIItemCompareMng mItemCompareMng;
    public UIInventoryStatusMng mStatusMng;
    /// <summary>
    /// Each equip slot object must carry a UIItemCardMng, which ChangeEquipInfo and the weapon
    /// checks in OnEquipChange fetch with GetComponent.
    /// </summary>
    public GameObject mEquipHead;
    public GameObject mEquipChest;
    public GameObject mEquipHands;
    public GameObject mEquipLegs;
    public GameObject mEquipNecklace;
    public GameObject mEquipRing;
    public GameObject mEquipAmulet;
    public GameObject mEquipLeftHand;
    public GameObject mEquipRightHand;
    public GameObject mPlayerEquipArea;
    /// <summary>
    /// InventoryModeChange moves this between two heights to make room for the equip-mode header.
    /// </summary>
    public GameObject mPlayerInventoryArea;
    /// <summary>
    /// Shown only in InventoryMode. Every other mode hides the tab strip and shows mEquipModeBtn
    /// instead.
    /// </summary>
    public GameObject mInventoryTabs;
    /// <summary>
    /// InventoryUIReload switches these four panels on and off by mode and tab.
    /// </summary>
    public GameObject mPlayerEquipAreaTopInfo;
    public GameObject mPlayerEquipAreaEquipInfo;
    public GameObject mPlayerEquipAreaStateInfo;
    public GameObject mMaterialSlotInfo;

    /// <summary>
    /// Five shop material slots. Slot N shows entry N-1 of mMaterialSelectDB, which holds at most
    /// five entries.
    /// </summary>
    public UIItemCardMng mMaterialSlot1;
    public UIItemCardMng mMaterialSlot2;
    public UIItemCardMng mMaterialSlot3;
    public UIItemCardMng mMaterialSlot4;
    public UIItemCardMng mMaterialSlot5;
    /// <summary>
    /// Card prefab, instantiated 30 times in ItemInventoryInit. SetItemCards reads a row's cards by
    /// child position, so each row must hold six.
    /// </summary>
    public GameObject mItemCard;
    /// <summary>
    /// Row prefab. One instance is made for every six cards and parented to the wrap content.
    /// </summary>
    public GameObject mItemListTable;

    /// <summary>
    /// UISizeSetting sets its bottom anchor.
    /// </summary>
    public UIPanel mItemListPanel;
    public UIScrollView mScrollView;
    /// <summary>
    /// Recycles the five row objects while scrolling. minIndex is recomputed for each tab and
    /// maxIndex stays 0, so row indexes run from 0 downward.
    /// </summary>
    public UIWrapContent mItemListWarpContent;
    /// <summary>
    /// InventoryReflash writes the All-list count over max_inven here.
    /// </summary>
    public UILabel mItemCountInfo;

    /// <summary>
    /// Current sort label. InventoryItemSort copies the chosen option's text into it.
    /// </summary>
    public UILabel mSortText;
    public GameObject mSortList;
    public UILabel mSort1Text;
    public UILabel mSort2Text;
    public UILabel mSort3Text;
    
    public UILabel mBtnChange;
    /// <summary>
    /// Action button label, chosen by mode in TextSetting.
    /// </summary>
    public UILabel mBtnSelect;
    public UILabel mBtnCancel;
    public GameObject mEquipModeBtn;

    /// <summary>
    /// InventoryModeChange places this at the origin in InventoryMode and raises it by 100 in shop,
    /// decomposition and component modes.
    /// </summary>
    public UISprite mCompareMask;

    /// <summary>
    /// Tab labels. The active one is white (1,1,1) and the rest are grey (0.6); Start and
    /// OnTabChange set them.
    /// </summary>
    public UILabel mTab1Text;
    public UILabel mTab2Text;
    public UILabel mTab3Text;
    public UILabel mTab4Text;
    public UILabel mTab5Text;



    /// <summary>
    /// The pool is 5 rows by 6 columns, so 30 cards. The column count also sets how many list
    /// positions each wrap row covers.
    /// </summary>
    private int mItemDefaultRowCount = 5;
    private int mItemDefaultColumCount = 6;

    private int mItemNowRowCount;

    /// <summary>
    /// Pooled card objects in creation order: indexes 0-5 belong to row 1, 6-11 to row 2, and so
    /// on.
    /// </summary>
    private List<GameObject> mItemList = new List<GameObject>();

    /// <summary>
    /// Decides which panels show, what the button does and how picks are handled.
    /// InventoryModeChange sets it, except OnQuickEquipChange, which writes it directly.
    /// </summary>
    private Constant.InventoryMode mInventoryMode;
    
//FOR DB
    private int mIsStarted = 0;
    /// <summary>
    /// Sort key for the comparer in InventoryDBRefresh. InventoryItemSort changes it.
    /// </summary>
    private Constant.ItemSort mItemSort;
    private Constant.InventoryTab mInventoryTab;

    /// <summary>
    /// Listed Equip entries in sorted order. An entry's index here equals its array_id, and all int
    /// lists below store these indexes.
    /// </summary>
    private List<Equipment> mPlayerInventoryDB = new List<Equipment>();

    /// <summary>
    /// Lists for the main tab strip. Each holds positions in mPlayerInventoryDB in sorted order.
    /// </summary>
    private List<int> mAllInventoryDB = new List<int>();
    private List<int> mWeaponInventoryDB = new List<int>();
    private List<int> mArmorInventoryDB = new List<int>();
    private List<int> mAcceInventoryDB = new List<int>();
    private List<int> mMaterialInventoryDB = new List<int>();

    /// <summary>
    /// Filter lists opened by the equip, shop and decomposition flows. InventoryDBRefresh rebuilds
    /// each from scratch.
    /// </summary>
    private List<int> mHeadItemDB = new List<int>();
    private List<int> mChestItemDB = new List<int>();
    private List<int> mHandsItemDB = new List<int>();
    private List<int> mLegsItemDB = new List<int>();
    private List<int> mNecklaceItemDB = new List<int>();
    private List<int> mRingItemDB = new List<int>();
    private List<int> mComponentItemDB = new List<int>();
    private List<int> mMaterialItemDB = new List<int>();
    private List<int> mEquipItemDB = new List<int>();
    /// <summary>
    /// Positions of the materials chosen for the shop, at most five. Every data refresh clears this
    /// list.
    /// </summary>
    private List<int> mMaterialSelectDB = new List<int>();
    /// <summary>
    /// Positions of entries with a nonzero identify value. These entries are kept out of every
    /// category list.
    /// </summary>
    private List<int> mIdentifySelectDB = new List<int>();
    private List<int> mNonEquipItemDB = new List<int>();
    /// <summary>
    /// Unlike the other lists, this holds inven_id values, not positions. It survives data
    /// refreshes until InventoryUIReload clears it in decomposition mode.
    /// </summary>
    private List<int> mDecompositionInfo = new List<int>();

    /// <summary>
    /// Number of pooled cards that InventoryReflash walks. It must not exceed mItemList.Count,
    /// which ItemInventoryInit sets to 30.
    /// </summary>
    private int mInventorySize = 30;

    /// <summary>
    /// EquipState of the slot being changed. OnEquipChange sends it as the new state of the picked
    /// item.
    /// </summary>
    private Constant.EquipState mEquipTargetSlot;

    /// <summary>
    /// Positions in mPlayerInventoryDB. A value of -1 means nothing is picked, or the target slot
    /// is empty.
    /// </summary>
    private int mSelectItemArrayIndex = -1;
    private int mEquipItemArrayIndex = -1;


    /// <summary>
    /// Builds the card pool here so it exists before OnEnable and Start refresh the grid.
    /// </summary>
    private void Awake()
    {
        ItemInventoryInit();
    }

    /// <summary>
    /// Runs once, after the first OnEnable. It blanks the equip and material cards, loads the data
    /// and chooses the first tab.
    /// </summary>
    private void Start()
    {
        EquipSlotInit();
        MaterialSlotInit();
        mEquipItemArrayIndex = -1;
        // From here on, InventoryUIReload and ItemListReset also refresh the tab. The first
        // OnEnable ran before this point and skipped that step because the flag was still 0.
        mIsStarted = 1;

        // Builds every index list. TabChangeRefresh below needs their counts to size the wrap
        // content.
        InventoryReflash(true);

        mEquipModeBtn.SetActive(false);
        // Plain inventory mode is forced onto the All tab. Any other mode keeps its tab, and
        // InventoryUIReload, now past the start flag, redraws it.
        if (mInventoryMode == Constant.InventoryMode.InventoryMode)
        {
            mInventoryTab = Constant.InventoryTab.All;
            TabChangeRefresh();
        }
        else
        {
            InventoryUIReload();
        }

        TextSetting();

        // Matches the label colours to the All tab, which is active after Start.
        mTab1Text.color = new Color(1.0f, 1.0f, 1.0f);
        mTab2Text.color = new Color(0.6f, 0.6f, 0.6f);
        mTab3Text.color = new Color(0.6f, 0.6f, 0.6f);
        mTab4Text.color = new Color(0.6f, 0.6f, 0.6f);
        mTab5Text.color = new Color(0.6f, 0.6f, 0.6f);
    }

    /// <summary>
    /// Runs on every showing, so a mode set while the screen was hidden takes effect when it opens.
    /// </summary>
    private void OnEnable()
    {
        
        InventoryUIReload();
        TextSetting();
        UISizeSetting();
    }

    private void UISizeSetting()
    {
        // A CheckScreenSize result of 2 gets a bottom offset of -520; any other result gets -440.
        if (Constant.CheckScreenSize() == 2)
        {
            mItemListPanel.bottomAnchor.absolute = -520;
        }
        else
        {
            mItemListPanel.bottomAnchor.absolute = -440;
        }
    }

    /// <summary>
    /// Blanks all eight shown slots. InventoryDBRefresh then refills only the slots with an
    /// equipped entry, so an emptied slot does not keep its old card.
    /// </summary>
    private void EquipSlotInit()
    {
        ChangeEquipInfo(Constant.EquipState.EquipHead, null);
        ChangeEquipInfo(Constant.EquipState.EquipChest, null);
        ChangeEquipInfo(Constant.EquipState.EquipHands, null);
        ChangeEquipInfo(Constant.EquipState.EquipLegs, null);
        ChangeEquipInfo(Constant.EquipState.EquipNecklace, null);
        ChangeEquipInfo(Constant.EquipState.EquipRing, null);
        ChangeEquipInfo(Constant.EquipState.EquipLeftHand, null);
        ChangeEquipInfo(Constant.EquipState.EquipRightHand, null);
    }

    /// <summary>
    /// Passes each label's current text through LoadLanguageText, then picks the action button text
    /// by mode.
    /// </summary>
    private void TextSetting()
    {
        mSort1Text.text = Constant.LoadLanguageText(mSort1Text.text);
        mSort2Text.text = Constant.LoadLanguageText(mSort2Text.text);
        mSort3Text.text = Constant.LoadLanguageText(mSort3Text.text);

        mTab1Text.text = Constant.LoadLanguageText(mTab1Text.text);
        mTab2Text.text = Constant.LoadLanguageText(mTab2Text.text);
        mTab3Text.text = Constant.LoadLanguageText(mTab3Text.text);
        mTab4Text.text = Constant.LoadLanguageText(mTab4Text.text);
        mTab5Text.text = Constant.LoadLanguageText(mTab5Text.text);

        mSortText.text = Constant.LoadLanguageText(mSortText.text);
        // Shop mode, decomposition mode and every other mode each get their own button text key.
        if (mInventoryMode == Constant.InventoryMode.ShopMode)
        {
            mBtnSelect.text = Constant.LoadLanguageText("UI_Inventory_15");
        }
        else if (mInventoryMode == Constant.InventoryMode.DecompositionMode)
        {
            mBtnSelect.text = Constant.LoadLanguageText("UI_Inventory_22");
        }
        else
        {
            mBtnSelect.text = Constant.LoadLanguageText("UI_Inventory_14");
        }
        mBtnCancel.text = Constant.LoadLanguageText(mBtnCancel.text);
        mStatusMng.StatusInfoInit();
    }

    /// <summary>
    /// Blanks the five material cards, then shows the stored picks, reading each from
    /// UserdataContainer.instance.Equip at the stored index.
    /// </summary>
    private void MaterialSlotInit()
    {
        mMaterialSlot1.SetItemCardInfo(null, Constant.EquipState.ShopMaterialSlot);
        mMaterialSlot2.SetItemCardInfo(null, Constant.EquipState.ShopMaterialSlot);
        mMaterialSlot3.SetItemCardInfo(null, Constant.EquipState.ShopMaterialSlot);
        mMaterialSlot4.SetItemCardInfo(null, Constant.EquipState.ShopMaterialSlot);
        mMaterialSlot5.SetItemCardInfo(null, Constant.EquipState.ShopMaterialSlot);

        for(int i = 0; i < mMaterialSelectDB.Count; i++)
        {
            // A negative entry leaves its slot blank. The slot number is the entry's position in
            // the list, so removing an entry shifts the later ones up.
            if (mMaterialSelectDB[i] >= 0)
            {
                switch (i)
                {
                    case 0:
                        mMaterialSlot1.SetItemCardInfo(UserdataContainer.instance.Equip[mMaterialSelectDB[i]], Constant.EquipState.ShopMaterialSlot);
                        break;
                    case 1:
                        mMaterialSlot2.SetItemCardInfo(UserdataContainer.instance.Equip[mMaterialSelectDB[i]], Constant.EquipState.ShopMaterialSlot);
                        break;
                    case 2:
                        mMaterialSlot3.SetItemCardInfo(UserdataContainer.instance.Equip[mMaterialSelectDB[i]], Constant.EquipState.ShopMaterialSlot);
                        break;
                    case 3:
                        mMaterialSlot4.SetItemCardInfo(UserdataContainer.instance.Equip[mMaterialSelectDB[i]], Constant.EquipState.ShopMaterialSlot);
                        break;
                    case 4:
                        mMaterialSlot5.SetItemCardInfo(UserdataContainer.instance.Equip[mMaterialSelectDB[i]], Constant.EquipState.ShopMaterialSlot);
                        break;
                }
                
            }
        }


    }

    /// <summary>
    /// Hides the compare window, chooses the side panels by mode and tab, clears the pick and,
    /// after Start, redraws the current tab.
    /// </summary>
    public void InventoryUIReload()
    {
        mItemCompareMng.gameObject.SetActive(false);
        // Shop mode shows only the material slot panel, and only on the Material tab, where the
        // slots are also redrawn.
        if (mInventoryMode == Constant.InventoryMode.ShopMode && mInventoryTab != Constant.InventoryTab.Material)
        {
            mPlayerEquipAreaTopInfo.SetActive(false);
            mPlayerEquipAreaEquipInfo.SetActive(false);
            mPlayerEquipAreaStateInfo.SetActive(false);
            mMaterialSlotInfo.SetActive(false);
        }
        else if (mInventoryMode == Constant.InventoryMode.ShopMode && mInventoryTab == Constant.InventoryTab.Material)
        {
            mPlayerEquipAreaTopInfo.SetActive(false);
            mPlayerEquipAreaEquipInfo.SetActive(false);
            mPlayerEquipAreaStateInfo.SetActive(false);
            mMaterialSlotInfo.SetActive(true);
            MaterialSlotInit();
        }
        else if (mInventoryMode == Constant.InventoryMode.ItemEquipMode)
        {
            mPlayerEquipAreaTopInfo.SetActive(true);
            mPlayerEquipAreaEquipInfo.SetActive(true);
            mPlayerEquipAreaStateInfo.SetActive(true);
            mMaterialSlotInfo.SetActive(false);
        }
        else if (mInventoryMode == Constant.InventoryMode.DecompositionMode)
        {
            mPlayerEquipAreaTopInfo.SetActive(false);
            mPlayerEquipAreaEquipInfo.SetActive(false);
            mPlayerEquipAreaStateInfo.SetActive(false);
            mMaterialSlotInfo.SetActive(false);
            // Decomposition always opens on the NonEquipItem list.
            mInventoryTab = Constant.InventoryTab.NonEquipItem;
            // Each AddDecompositionItem reported +1 to mUiMng, so sending minus the count undoes
            // them before the list is cleared. With three picks this sends -3.
            mUiMng.DecompositionSelectItem(-mDecompositionInfo.Count);
            mDecompositionInfo.Clear();
        }
        else
        {
            // Any other mode, including ComponuntEquipMode and InventoryMode itself, falls back to
            // InventoryMode and its list position.
            InventoryModeChange(Constant.InventoryMode.InventoryMode);
            mPlayerEquipAreaTopInfo.SetActive(true);
            mPlayerEquipAreaEquipInfo.SetActive(true);
            mPlayerEquipAreaStateInfo.SetActive(true);
            mMaterialSlotInfo.SetActive(false);
        }
        // Clears the pick so no card stays highlighted after the panels change.
        SetSelectItemArrayIndex(-1);

        // Before Start the index lists are empty, so sizing the tab is left to Start.
        if(mIsStarted == 1)
        {
            TabChangeRefresh();
        }
    }

    /// <summary>
    /// Puts the wrap rows back in a column 105 units apart (row 0 at y 0, row 2 at y -210). It then
    /// resets the scroll position and wraps again, so the rows are filled from the top of the new
    /// list.
    /// </summary>
    private void ScrollViewPositionReset()
    {
        for (int i = 0; i < mItemListWarpContent.transform.childCount; i++)
        {
            mItemListWarpContent.transform.GetChild(i).transform.localPosition = new Vector3(0, (0.0f - i*105.0f),0);            
        }
        mScrollView.ResetPosition();
        mItemListWarpContent.WrapContent(true);

    }

    /// <summary>
    /// Sends an entry to the slot card that matches the state; null blanks the card. EquipAmulet,
    /// and any state without a case, changes nothing.
    /// </summary>
    private void ChangeEquipInfo(Constant.EquipState mEquipState, Equipment mEquipInfo)
    {
        switch (mEquipState)
        {
            case Constant.EquipState.EquipHead:
                UIItemCardMng mHeadCardMng = mEquipHead.GetComponent<UIItemCardMng>();
                mHeadCardMng.SetItemCardInfo(mEquipInfo, Constant.EquipState.EquipHead);
                break;
            case Constant.EquipState.EquipChest:
                UIItemCardMng mChestCardMng = mEquipChest.GetComponent<UIItemCardMng>();
                mChestCardMng.SetItemCardInfo(mEquipInfo, Constant.EquipState.EquipChest);
                break;
            case Constant.EquipState.EquipHands:
                UIItemCardMng mHandsCardMng = mEquipHands.GetComponent<UIItemCardMng>();
                mHandsCardMng.SetItemCardInfo(mEquipInfo, Constant.EquipState.EquipHands);
                break;
            case Constant.EquipState.EquipLegs:
                UIItemCardMng mLegsCardMng = mEquipLegs.GetComponent<UIItemCardMng>();
                mLegsCardMng.SetItemCardInfo(mEquipInfo, Constant.EquipState.EquipLegs);
                break;
            case Constant.EquipState.EquipNecklace:
                UIItemCardMng mNecklaceCardMng = mEquipNecklace.GetComponent<UIItemCardMng>();
                mNecklaceCardMng.SetItemCardInfo(mEquipInfo, Constant.EquipState.EquipNecklace);
                break;
            case Constant.EquipState.EquipRing:
                UIItemCardMng mRingCardMng = mEquipRing.GetComponent<UIItemCardMng>();
                mRingCardMng.SetItemCardInfo(mEquipInfo, Constant.EquipState.EquipRing);
                break;
            case Constant.EquipState.EquipAmulet:
                break;
            case Constant.EquipState.EquipLeftHand:
                UIItemCardMng mLeftHandCardMng = mEquipLeftHand.GetComponent<UIItemCardMng>();
                mLeftHandCardMng.SetItemCardInfo(mEquipInfo, Constant.EquipState.EquipLeftHand);
                break;
            case Constant.EquipState.EquipRightHand:
                UIItemCardMng mRightHandCardMng = mEquipRightHand.GetComponent<UIItemCardMng>();
                mRightHandCardMng.SetItemCardInfo(mEquipInfo, Constant.EquipState.EquipRightHand);
                break;
        }
    }

    /// <summary>
    /// Sorts the shared Equip list, then rebuilds mPlayerInventoryDB and every index list in one
    /// pass.
    /// </summary>
    public void InventoryDBRefresh()
    {
        Equipment mRefreshInfo = new Equipment();

        int mInvenCount = 0;

        // The weights put each field in its own decimal band so one sum can compare several keys:
        // state outranks identify, which outranks item_type, which outranks grade.
        int stateWeight = 1000000;
        int identifyWeight = 100000;
        int typeWeight = 10000;
        int rareWeight = 1000;
        // Recent mode divides inven_id by this so it only breaks ties below the state and identify
        // bands; inven_id 123 adds 0.000000123.
        decimal invenWeight = 1000000000;

        if(mPlayerInventoryDB != null)
        {
            mPlayerInventoryDB.Clear();
            mWeaponInventoryDB.Clear();
            mArmorInventoryDB.Clear();
            mAcceInventoryDB.Clear();
            mMaterialInventoryDB.Clear();
            mAllInventoryDB.Clear();

            mHeadItemDB.Clear();
            mChestItemDB.Clear();
            mHandsItemDB.Clear();
            mLegsItemDB.Clear();
            mNecklaceItemDB.Clear();
            mRingItemDB.Clear();
            mComponentItemDB.Clear();
            mMaterialItemDB.Clear();
            mEquipItemDB.Clear();
            mMaterialSelectDB.Clear();
            mIdentifySelectDB.Clear();
            mNonEquipItemDB.Clear();
        }


        if (UserdataContainer.instance.Equip != null)
        {
            // Sorts the user's Equip list in place, so other readers of
            // UserdataContainer.instance.Equip also see this order. List.Sort is not stable, so
            // entries with equal keys may change order between refreshes.
            UserdataContainer.instance.Equip.Sort(delegate (Equipment A, Equipment B){
                
                if(mItemSort == Constant.ItemSort.Equipment)
                {
                    // Ascending key: state*1,000,000 + identify*100,000 + item_type*10,000 -
                    // grade*1,000 + inven_id. Example: state 100, identify 0, item_type 2, grade 3
                    // and inven_id 40 give 100,000,000 + 20,000 - 3,000 + 40 = 100,017,040, so a
                    // higher grade sorts earlier.
                    if (A.state * stateWeight + A.identify * identifyWeight 
                        + A.item_type * typeWeight - A.grade * rareWeight + A.inven_id > B.state * stateWeight + B.identify * identifyWeight + B.item_type * typeWeight - B.grade * rareWeight + B.inven_id) return 1;
                    if (A.state * stateWeight + A.identify * identifyWeight 
                        + A.item_type * typeWeight - A.grade * rareWeight + A.inven_id < B.state * stateWeight + B.identify * identifyWeight + B.item_type * typeWeight - B.grade * rareWeight + B.inven_id) return - 1;
                    else return 0;
                }
                else if(mItemSort == Constant.ItemSort.Rare)
                {
                    // Rare order drops the item_type band. Grade decides after state and identify,
                    // and item_type only breaks ties.
                    if (A.state * stateWeight + A.identify * identifyWeight 
                        - A.grade * rareWeight + A.item_type > B.state * stateWeight + B.identify * identifyWeight - B.grade * rareWeight + B.item_type) return 1;
                    if (A.state * stateWeight + A.identify * identifyWeight 
                        - A.grade * rareWeight + A.item_type < B.state * stateWeight + B.identify * identifyWeight - B.grade * rareWeight + B.item_type) return - 1;
                    else return 0;
                }
                else if (mItemSort == Constant.ItemSort.Recent)
                {
                    // Recent order uses only state and identify, with the scaled inven_id as a
                    // tie-break that puts lower ids first.
                    if (A.state * stateWeight + A.identify * identifyWeight 
                        + A.inven_id/invenWeight > B.state * stateWeight + B.identify * identifyWeight + B.inven_id/invenWeight) return 1;
                    if (A.state * stateWeight + A.identify * identifyWeight 
                        + A.inven_id/invenWeight < B.state * stateWeight + B.identify * identifyWeight + B.inven_id/invenWeight) return - 1;
                    else return 0;
                }
                else
                {
                    // Any other sort value makes every pair compare equal.
                    return 0;
                }
            });

            for (int i = 0; i < UserdataContainer.instance.Equip.Count; i++)
            {
                // Entries with state above 100 are skipped entirely. They get no position and
                // appear in no list.
                if (UserdataContainer.instance.Equip[i].state <= 100)
                {
                    
                    //장착 아이템인 경우 추가 처리
                    if (UserdataContainer.instance.Equip[i].state < 100)
                    {
                        // States below 100 are equipped, and the state value is cast directly to
                        // the slot that shows the entry.
                        ChangeEquipInfo((Constant.EquipState)UserdataContainer.instance.Equip[i].state, UserdataContainer.instance.Equip[i]);
                    }

                    // The position is also written into the shared entry, so array_id values read
                    // from it later index mPlayerInventoryDB. OnEquipChange reads them this way
                    // through the slot cards, and OnEquipItemChange through targetItemInfo.
                    UserdataContainer.instance.Equip[i].array_id = mInvenCount;
                    mRefreshInfo = UserdataContainer.instance.Equip[i].DeepCopy();
                    
                    // Only entries with identify 0 are sorted into categories; the rest go to
                    // mIdentifySelectDB.
                    if (mRefreshInfo.identify == 0)
                    {
                        switch (mRefreshInfo.item_type)
                        {
                            // item_type 1-4 feed the head, chest, hands and legs lists plus the
                            // armor and equip lists. Types 5 and 7 feed the necklace list and type
                            // 6 the ring list, and all three also feed the accessory list.
                            case 1:
                                mHeadItemDB.Add(mRefreshInfo.array_id);
                                mArmorInventoryDB.Add(mRefreshInfo.array_id);
                                mEquipItemDB.Add(mRefreshInfo.array_id);
                                break;
                            case 2:
                                mChestItemDB.Add(mRefreshInfo.array_id);
                                mArmorInventoryDB.Add(mRefreshInfo.array_id);
                                mEquipItemDB.Add(mRefreshInfo.array_id);
                                break;
                            case 3:
                                mHandsItemDB.Add(mRefreshInfo.array_id);
                                mArmorInventoryDB.Add(mRefreshInfo.array_id);
                                mEquipItemDB.Add(mRefreshInfo.array_id);
                                break;
                            case 4:
                                mLegsItemDB.Add(mRefreshInfo.array_id);
                                mArmorInventoryDB.Add(mRefreshInfo.array_id);
                                mEquipItemDB.Add(mRefreshInfo.array_id);
                                break;
                            case 5:
                            case 7:
                                mNecklaceItemDB.Add(mRefreshInfo.array_id);
                                mAcceInventoryDB.Add(mRefreshInfo.array_id);
                                mEquipItemDB.Add(mRefreshInfo.array_id);
                                break;
                            case 6:
                                mRingItemDB.Add(mRefreshInfo.array_id);
                                mAcceInventoryDB.Add(mRefreshInfo.array_id);
                                mEquipItemDB.Add(mRefreshInfo.array_id);
                                break;
                            // Types 8 and 9 share the weapon list and have no per-slot list.
                            case 8:
                            case 9:
                                mWeaponInventoryDB.Add(mRefreshInfo.array_id);
                                mEquipItemDB.Add(mRefreshInfo.array_id);
                                break;
                            case 10:
                                // Type 10 is listed only when its state is above 0.
                                if (mRefreshInfo.state > 0)
                                {
                                    mComponentItemDB.Add(mRefreshInfo.array_id);
                                    mMaterialInventoryDB.Add(mRefreshInfo.array_id);
                                }
                                break;
                            // Type 100 goes to the material lists but never to mEquipItemDB.
                            case 100:
                                mMaterialItemDB.Add(mRefreshInfo.array_id);
                                mMaterialInventoryDB.Add(mRefreshInfo.array_id);
                                break;
                        }
                        // Given the state <= 100 filter, this keeps unequipped entries (state
                        // exactly 100) with a type below 100. An unequipped chest piece is listed
                        // here; an unequipped material is not.
                        if (mRefreshInfo.state >= 100 && mRefreshInfo.item_type < 100)
                        {
                            mNonEquipItemDB.Add(mRefreshInfo.array_id);
                        }
                    }
                    else
                    {
                        mIdentifySelectDB.Add(mRefreshInfo.array_id);
                    }
                    

                    


                    // State 0 entries keep a position but are left out of the All list, and so out
                    // of the count label.
                    if (mRefreshInfo.state > 0)
                    {
                        mAllInventoryDB.Add(mRefreshInfo.array_id);                        
                    }

                    // The entry's index here equals mInvenCount, which matches the array_id just
                    // assigned.
                    mPlayerInventoryDB.Add(mRefreshInfo);
                    mInvenCount++;
                }
            }

        }


    }

    /// <summary>
    /// Picks the tab by the clicked object's name. An unknown name greys every label and refreshes
    /// the current tab unchanged.
    /// </summary>
    public void OnTabChange(GameObject tabObject)
    {
        mTab1Text.color = new Color(0.6f, 0.6f, 0.6f);
        mTab2Text.color = new Color(0.6f, 0.6f, 0.6f);
        mTab3Text.color = new Color(0.6f, 0.6f, 0.6f);
        mTab4Text.color = new Color(0.6f, 0.6f, 0.6f);
        mTab5Text.color = new Color(0.6f, 0.6f, 0.6f);

        switch (tabObject.name)
        {
            case "AllTab":
                mInventoryTab = Constant.InventoryTab.All;
                mTab1Text.color = new Color(1.0f, 1.0f, 1.0f);
                break;
            case "WeaponTab":
                mInventoryTab = Constant.InventoryTab.Weapons;
                mTab2Text.color = new Color(1.0f, 1.0f, 1.0f);
                break;
            case "ArmorTab":
                mInventoryTab = Constant.InventoryTab.Armors;
                mTab3Text.color = new Color(1.0f, 1.0f, 1.0f);
                break;
            case "AcceTab":
                mInventoryTab = Constant.InventoryTab.Accessorys;
                mTab4Text.color = new Color(1.0f, 1.0f, 1.0f);
                break;
            case "MaterialTab":
                mInventoryTab = Constant.InventoryTab.Materials;
                mTab5Text.color = new Color(1.0f, 1.0f, 1.0f);
                break;
        }
        TabChangeRefresh();
    }

    /// <summary>
    /// Sets minIndex to -(ceil(count / 6) - 1) for the tab's list, then resets the scroll. Example:
    /// 14 weapons give ceil(2.33) = 3 rows, so minIndex is -2 and the rows are 0, -1 and -2.
    /// </summary>
    private void TabChangeRefresh()
    {
        switch (mInventoryTab)
        {
            case Constant.InventoryTab.All:
                // The All tab counts up to the larger of the item count and max_inven, so empty
                // slots are shown. With max_inven 30 and 12 items this gives minIndex -4, which is
                // five rows.
                if(mAllInventoryDB.Count > UserdataContainer.instance.PlayerInfo.max_inven)
                {
                    mItemListWarpContent.minIndex = ((int)Mathf.Ceil((float)mAllInventoryDB.Count / (float)mItemDefaultColumCount) - 1) * -1;
                }
                else
                {
                    mItemListWarpContent.minIndex = ((int)Mathf.Ceil((float)UserdataContainer.instance.PlayerInfo.max_inven / (float)mItemDefaultColumCount) - 1) * -1;
                }
                break;
            case Constant.InventoryTab.Weapons:
                mItemListWarpContent.minIndex = ((int)Mathf.Ceil((float)mWeaponInventoryDB.Count / (float)mItemDefaultColumCount) - 1) * -1;
                break;
            case Constant.InventoryTab.Armors:
                mItemListWarpContent.minIndex = ((int)Mathf.Ceil((float)mArmorInventoryDB.Count / (float)mItemDefaultColumCount) - 1) * -1;
                break;
            case Constant.InventoryTab.Accessorys:
                mItemListWarpContent.minIndex = ((int)Mathf.Ceil((float)mAcceInventoryDB.Count / (float)mItemDefaultColumCount) - 1) * -1;
                break;
            case Constant.InventoryTab.Materials:
                mItemListWarpContent.minIndex = ((int)Mathf.Ceil((float)mMaterialInventoryDB.Count / (float)mItemDefaultColumCount) - 1) * -1;
                break;
            case Constant.InventoryTab.Head:
                mItemListWarpContent.minIndex = ((int)Mathf.Ceil((float)mHeadItemDB.Count / (float)mItemDefaultColumCount) - 1) * -1;
                break;
            case Constant.InventoryTab.Chest:
                mItemListWarpContent.minIndex = ((int)Mathf.Ceil((float)mChestItemDB.Count / (float)mItemDefaultColumCount) - 1) * -1;
                break;
            case Constant.InventoryTab.Hands:
                mItemListWarpContent.minIndex = ((int)Mathf.Ceil((float)mHandsItemDB.Count / (float)mItemDefaultColumCount) - 1) * -1;
                break;
            case Constant.InventoryTab.Legs:
                mItemListWarpContent.minIndex = ((int)Mathf.Ceil((float)mLegsItemDB.Count / (float)mItemDefaultColumCount) - 1) * -1;
                break;
            case Constant.InventoryTab.Necklace:
                mItemListWarpContent.minIndex = ((int)Mathf.Ceil((float)mNecklaceItemDB.Count / (float)mItemDefaultColumCount) - 1) * -1;
                break;
            case Constant.InventoryTab.Ring:
                mItemListWarpContent.minIndex = ((int)Mathf.Ceil((float)mRingItemDB.Count / (float)mItemDefaultColumCount) - 1) * -1;
                break;
            case Constant.InventoryTab.Component:
                mItemListWarpContent.minIndex = ((int)Mathf.Ceil((float)mComponentItemDB.Count / (float)mItemDefaultColumCount) - 1) * -1;
                break;
            case Constant.InventoryTab.Material:
                mItemListWarpContent.minIndex = ((int)Mathf.Ceil((float)mMaterialItemDB.Count / (float)mItemDefaultColumCount) - 1) * -1;
                break;
            case Constant.InventoryTab.Equips:
                mItemListWarpContent.minIndex = ((int)Mathf.Ceil((float)mEquipItemDB.Count / (float)mItemDefaultColumCount) - 1) * -1;
                break;
            case Constant.InventoryTab.Identifys:
                mItemListWarpContent.minIndex = ((int)Mathf.Ceil((float)mIdentifySelectDB.Count / (float)mItemDefaultColumCount) - 1) * -1;
                break;
            case Constant.InventoryTab.NonEquipItem:
                mItemListWarpContent.minIndex = ((int)Mathf.Ceil((float)mNonEquipItemDB.Count / (float)mItemDefaultColumCount) - 1) * -1;
                break;
        }

        // Outside InventoryMode the tab strip is hidden, since the tab comes from the calling
        // mode.
        if(mInventoryMode == Constant.InventoryMode.InventoryMode)
        {
            mInventoryTabs.SetActive(true);
            mEquipModeBtn.SetActive(false);
        }
        else
        {
            mInventoryTabs.SetActive(false);
            mEquipModeBtn.SetActive(true);
        }
        // Needed after minIndex changes, so the rows are placed from the top and refilled.
        ScrollViewPositionReset();
    }

    /// <summary>
    /// Optionally rebuilds the data and updates the count label. It then writes mPlayerInventoryDB
    /// positions 0-29 into the pooled cards in pool order, blanking cards past the end of the list.
    /// </summary>
    public void InventoryReflash(bool IsDataRefresh)
    {
        UIItemCardMng mRefreshCard;

        int regNum = 0;

        if (IsDataRefresh)
        {
            // Blanks the slot cards first so the refresh can refill only the equipped ones.
            EquipSlotInit();
            InventoryDBRefresh();
        }
        mItemCountInfo.text = mAllInventoryDB.Count + " / " + UserdataContainer.instance.PlayerInfo.max_inven;


        // Walks mInventorySize cards. This must not exceed the pool built in ItemInventoryInit, or
        // mItemList[i] throws.
        regNum = mInventorySize;

        if(mItemList != null && mItemList.Count > 0)
        {
            for (int i = 0; i < regNum; i++)
            {
                mRefreshCard = mItemList[i].GetComponent<UIItemCardMng>();

                // This fill ignores the tab. SetItemCards overwrites the visible rows with the
                // current tab's items on the next wrap.
                if (i < mPlayerInventoryDB.Count)
                {
                    mRefreshCard.ChangeItemCardInfo(mPlayerInventoryDB[i]);
                }
                else
                {
                    mRefreshCard.ChangeItemCardInfo(null);
                }
            }
        }


        
    }

    /// <summary>
    /// Creates the pool: five row objects with six cards each under the wrap content, and each card
    /// is given this manager as mUiInventoryMng.
    /// </summary>
    public void ItemInventoryInit()
    {
        GameObject mItemListTablePool = null;
        GameObject itemCardPool;
        Transform mItemTableTrans;

        Transform mCardTrans;
        Transform mWarpContent = mItemListWarpContent.transform;

        int rowCount = 0;
        int regNum = mItemDefaultRowCount * mItemDefaultColumCount;

        // Registered before the rows exist, so every later wrap of a row calls SetItemCards.
        mItemListWarpContent.onInitializeItem = SetItemCards;

        // mPlayerInventoryDB is still empty when Awake calls this, so the row count is set to 5.
        if(mPlayerInventoryDB.Count < 30)
        {
            mItemNowRowCount = 5;
        }
        else
        {
            mItemNowRowCount = (int)Mathf.Ceil((float)(mPlayerInventoryDB.Count / mItemDefaultColumCount));
        }

        for (int i = 0; i < regNum; i++)
        {
            // A new row starts at i = 0, 6, 12, 18 and 24, named with suffixes 1 to 5, and the
            // next six cards are parented to it.
            if (i % mItemDefaultColumCount == 0 || i == 0)
            {
                rowCount++;

                mItemListTablePool = Instantiate(mItemListTable);
                mItemListTablePool.name = string.Format("{0}_{1}", mItemListTablePool.name, rowCount);

                mItemTableTrans = mItemListTablePool.transform;
                mItemTableTrans.parent = mWarpContent.transform;
                mItemTableTrans.localPosition = Vector3.zero;
                mItemTableTrans.localRotation = Quaternion.identity;
                mItemTableTrans.localScale = Vector3.one;
            }

            itemCardPool = Instantiate(mItemCard);
            itemCardPool.name = string.Format("{0}_{1}", itemCardPool.name, i);

            itemCardPool.GetComponent<UIItemCardMng>().mUiInventoryMng = this;

            mCardTrans = itemCardPool.transform;
            mCardTrans.parent = mItemListTablePool.transform;
            mCardTrans.localPosition = Vector3.zero;
            mCardTrans.localRotation = Quaternion.identity;
            mCardTrans.localScale = Vector3.one;

            // Cards start blank in the Inven state until a wrap or InventoryReflash fills them.
            itemCardPool.GetComponent<UIItemCardMng>().SetItemCardInfo(null, Constant.EquipState.Inven);
            itemCardPool.SetActive(true);
            mItemList.Add(itemCardPool);
        }

        // This first sizing counts the raw Equip entries, including skipped ones. TabChangeRefresh
        // later recomputes it from the filtered lists.
        if(UserdataContainer.instance.Equip.Count > UserdataContainer.instance.PlayerInfo.max_inven)
        {
            mItemListWarpContent.minIndex = ((int)Mathf.Ceil((float)UserdataContainer.instance.Equip.Count / (float)mItemDefaultColumCount) - 1) * -1;
        }
        else
        {
            mItemListWarpContent.minIndex = ((int)Mathf.Ceil((float)UserdataContainer.instance.PlayerInfo.max_inven / (float)mItemDefaultColumCount) - 1) * -1;
        }

        

        // maxIndex 0 with a negative minIndex makes rows run 0, -1, -2 down the list. SetItemCards
        // turns realIndex -n into list positions 6n to 6n+5.
        mItemListWarpContent.maxIndex = 0;
        // Orders the rows by name. The suffixes 1-5 sort the same alphabetically and numerically,
        // which would no longer hold past nine rows.
        mItemListWarpContent.SortAlphabetically();
        mItemListWarpContent.WrapContent(false);

    }

    /// <summary>
    /// Wrap callback that fills the six cards of one row with the current tab's list positions for
    /// that row.
    /// </summary>
    private void SetItemCards(GameObject itemCardObj, int wrapIndex, int realIndex)
    {
        int rangeMax;
        int childNum = 0;
        UIItemCardMng mRefreshCard;

        List<int> tabItemDB = new List<int>();

        // A tab without a case keeps the new empty list, so all six cards are hidden.
        switch (mInventoryTab)
        {
            case Constant.InventoryTab.All:
                tabItemDB = mAllInventoryDB;
                break;
            case Constant.InventoryTab.Weapons:
                tabItemDB = mWeaponInventoryDB;
                break;
            case Constant.InventoryTab.Armors:
                tabItemDB = mArmorInventoryDB;
                break;
            case Constant.InventoryTab.Accessorys:
                tabItemDB = mAcceInventoryDB;
                break;
            case Constant.InventoryTab.Materials:
                tabItemDB = mMaterialInventoryDB;
                break;
            case Constant.InventoryTab.Head:
                tabItemDB = mHeadItemDB;
                break;
            case Constant.InventoryTab.Chest:
                tabItemDB = mChestItemDB;
                break;
            case Constant.InventoryTab.Hands:
                tabItemDB = mHandsItemDB;
                break;
            case Constant.InventoryTab.Legs:
                tabItemDB = mLegsItemDB;
                break;
            case Constant.InventoryTab.Necklace:
                tabItemDB = mNecklaceItemDB;
                break;
            case Constant.InventoryTab.Ring:
                tabItemDB = mRingItemDB;
                break;
            case Constant.InventoryTab.Component:
                tabItemDB = mComponentItemDB;
                break;
            case Constant.InventoryTab.Material:
                tabItemDB = mMaterialItemDB;
                break;
            case Constant.InventoryTab.Equips:
                tabItemDB = mEquipItemDB;
                break;
            case Constant.InventoryTab.Identifys:
                tabItemDB = mIdentifySelectDB;
                break;

            case Constant.InventoryTab.NonEquipItem:
                tabItemDB = mNonEquipItemDB;
                break;
        }

        // realIndex -2 gives rangeMax 18, so positions 12-17 go into child cards 0-5.
        rangeMax = (Mathf.Abs(realIndex) + 1) * mItemDefaultColumCount;

        for (int i = rangeMax - mItemDefaultColumCount; i < rangeMax; i++)
        {
            mRefreshCard = itemCardObj.transform.GetChild(childNum).gameObject.GetComponent<UIItemCardMng>();
            if (i < tabItemDB.Count)
            {
                // The tab list stores positions, so the entry is read through mPlayerInventoryDB.
                // Each card is deselected first because a recycled row may still hold an old
                // highlight.
                mRefreshCard.ChangeItemCardInfo(mPlayerInventoryDB[tabItemDB[i]]);
                mRefreshCard.OnItemCardDeSelect();
                mRefreshCard.gameObject.SetActive(true);
                if (mInventoryMode == Constant.InventoryMode.DecompositionMode)
                {
                    if (mDecompositionInfo.Count > 0)
                    {
                        // Decomposition marks every picked card, matched by inven_id because
                        // mDecompositionInfo stores ids.
                        if (mDecompositionInfo.Contains(mPlayerInventoryDB[tabItemDB[i]].inven_id))
                        {
                            mRefreshCard.OnItemCardSelect();
                        }
                    }
                }
                else
                if (mSelectItemArrayIndex >= 0 && mPlayerInventoryDB[tabItemDB[i]].inven_id == mPlayerInventoryDB[mSelectItemArrayIndex].inven_id)
                {
                    // Other modes mark only the single picked card, compared by inven_id rather
                    // than by position.
                    mRefreshCard.OnItemCardSelect();
                }
            }
            else if (i < UserdataContainer.instance.PlayerInfo.max_inven && mInventoryTab == Constant.InventoryTab.All)
            {
                // Only the All tab shows blank cards, and only up to max_inven. Past that, and on
                // every other tab, cards beyond the list are hidden.
                mRefreshCard.ChangeItemCardInfo(null);
                mRefreshCard.gameObject.SetActive(true);
            }
            else
            {
                mRefreshCard.gameObject.SetActive(false);
            }
            childNum++;
        }
    }

    public int GetSelectItemArrayIndex()
    {
        return mSelectItemArrayIndex;
    }

    /// <summary>
    /// The Material tab and decomposition mode handle picks elsewhere, so the call is ignored
    /// there. Otherwise it deselects the old card, stores the new position and updates the
    /// comparison.
    /// </summary>
    public void SetSelectItemArrayIndex(int setArrayIndex)
    {
        UIItemCardMng mRefreshCard;
        Equipment equipInfo = null;
        if (mInventoryTab == Constant.InventoryTab.Material || mInventoryMode == Constant.InventoryMode.DecompositionMode)
        {
            //재료 선택 방식은 별도 처리
        }
        else
        {
            // The old card is deselected when switching to a different item or clearing the pick;
            // picking the same item again skips this.
            if ((mSelectItemArrayIndex >= 0 && setArrayIndex >= 0 && mSelectItemArrayIndex != setArrayIndex)
                || (mSelectItemArrayIndex >= 0 && setArrayIndex < 0))
            {
                // Searches the whole pool for the card showing the old position, skipping cards
                // with no item.
                for (int i = 0; i < mItemList.Count; i++)
                {
                    mRefreshCard = mItemList[i].GetComponent<UIItemCardMng>();
                    if (mRefreshCard.GetItemCardInfo() != null && mRefreshCard.GetArrayIndex() == mSelectItemArrayIndex)
                    {
                        mRefreshCard.OnItemCardDeSelect();
                        break;
                    }
                }
            }
            mSelectItemArrayIndex = setArrayIndex;
            if (mSelectItemArrayIndex >= 0)
            {
                // Equip modes compare the item now in the slot (before) with the pick (after);
                // other modes show the pick alone.
                if (mInventoryMode == Constant.InventoryMode.ItemEquipMode || mInventoryMode == Constant.InventoryMode.ComponuntEquipMode)
                {
                    equipInfo = mEquipItemArrayIndex >= 0 ? mPlayerInventoryDB[mEquipItemArrayIndex] : null;

                    OnItemCompareProc(equipInfo, mPlayerInventoryDB[mSelectItemArrayIndex]);
                }
                else
                {   
                    OnItemCompareProc(mPlayerInventoryDB[mSelectItemArrayIndex], null);
                }
                
            }
            else
            {
                // Clearing in InventoryMode closes the comparison. Other modes fall back to
                // showing the slot's current item.
                if (mInventoryMode == Constant.InventoryMode.InventoryMode)
                {
                    OnItemCompareProc(null, null);
                    mItemCompareMng.gameObject.SetActive(false);
                    mItemCompareMng.SetWindowAceive(false);
                }
                else
                {   
                    equipInfo = mEquipItemArrayIndex >= 0 ? mPlayerInventoryDB[mEquipItemArrayIndex] : null;

                    OnItemCompareProc(equipInfo, null);
                }
            }
        }
    }

    public void OnCloseInventory()
    {
        mUiMng.OnCloseInventory();
    }

    /// <summary>
    /// In ItemEquipMode a missing after-item is filled from the current pick. The window is then
    /// shown in every case.
    /// </summary>
    private void OnItemCompareProc(Equipment beforeItemInfo, Equipment afterItemInfo)
    {
        if(mInventoryMode == Constant.InventoryMode.ItemEquipMode)
        {
            if(afterItemInfo == null && mSelectItemArrayIndex >= 0)
            {
                afterItemInfo = mPlayerInventoryDB[mSelectItemArrayIndex];
            }
        }
        mItemCompareMng.SetItemInfo(beforeItemInfo, afterItemInfo);
        mItemCompareMng.gameObject.SetActive(true);
    }

    public Constant.InventoryMode GetInventoryMode()
    {
        return mInventoryMode;
    }

    public Constant.InventoryTab GetInventoryTab()
    {
        return mInventoryTab;
    }

    /// <summary>
    /// Equips or unequips at once. It sets ItemEquipMode without moving any panels and runs
    /// OnEquipChange with whatever is picked now; with nothing picked and a filled slot, the slot's
    /// item is taken off.
    /// </summary>
    public void OnQuickEquipChange(Equipment targetItemInfo,  Constant.EquipState targetSlot)
    {
        mInventoryMode = Constant.InventoryMode.ItemEquipMode;
        mEquipTargetSlot = targetSlot;

        if (targetItemInfo == null)
        {
            mEquipItemArrayIndex = -1;
        }
        else
        {
            // array_id indexes mPlayerInventoryDB, so targetItemInfo must come from the current
            // refresh.
            mEquipItemArrayIndex = targetItemInfo.array_id;
        }

        OnEquipChange();
    }

    /// <summary>
    /// Opens the Component list to fit a component into targetItemInfo. targetItemInfo is
    /// dereferenced here, so it must not be null. The comparison shows it before
    /// mEquipItemArrayIndex is set.
    /// </summary>
    public void OnComponuntEquipProc(Equipment targetItemInfo)
    {
        InventoryModeChange(Constant.InventoryMode.ComponuntEquipMode);
        OnItemCompareProc(targetItemInfo, null);
        mEquipItemArrayIndex = targetItemInfo.array_id;
        mInventoryTab = Constant.InventoryTab.Component;
        TabChangeRefresh();

    }
    //Equip Change Function

    public void OnEquipItemChange(Equipment targetItemInfo, Constant.EquipState targetSlot)
    {
        // Enters ItemEquipMode for one slot. It remembers the slot and its current item, shows
        // that item in the comparison, and opens the list that fits the slot.
        InventoryModeChange(Constant.InventoryMode.ItemEquipMode);
        mEquipTargetSlot = targetSlot;

        if(targetItemInfo == null)
        {
            mEquipItemArrayIndex = -1;
        }
        else
        {
            mEquipItemArrayIndex = targetItemInfo.array_id;
        }

        OnItemCompareProc(targetItemInfo, null);

        switch(targetSlot)
        {
            case Constant.EquipState.EquipHead:
                mInventoryTab = Constant.InventoryTab.Head;
                break;
            case Constant.EquipState.EquipChest:
                mInventoryTab = Constant.InventoryTab.Chest;
                break;
            case Constant.EquipState.EquipHands:
                mInventoryTab = Constant.InventoryTab.Hands;
                break;
            case Constant.EquipState.EquipLegs:
                mInventoryTab = Constant.InventoryTab.Legs;
                break;
            // Necklace, ring and amulet slots all open the Ring list, and both hand slots open
            // Weapons. A slot without a case keeps the current tab.
            case Constant.EquipState.EquipNecklace:
            case Constant.EquipState.EquipRing:
            case Constant.EquipState.EquipAmulet:
                mInventoryTab = Constant.InventoryTab.Ring;
                break;
            case Constant.EquipState.EquipLeftHand:
            case Constant.EquipState.EquipRightHand:
                mInventoryTab = Constant.InventoryTab.Weapons;
                break;
            case Constant.EquipState.Component:
                mInventoryTab = Constant.InventoryTab.Component;
                break;
            case Constant.EquipState.Material:
                mInventoryTab = Constant.InventoryTab.Material;
                break;
        }

        TabChangeRefresh();
    }

    /// <summary>
    /// Places the list at y -420 in InventoryMode and at -315 in other modes, one 105-unit row
    /// higher. ItemEquipMode leaves the mask where it was.
    /// </summary>
    private void InventoryModeChange(Constant.InventoryMode setInventoryMode)
    {
        Vector3 mNormalPos = new Vector3(0, -420, 0);
        Vector3 mEquipmodePos = new Vector3 (0, -315, 0);

        mInventoryMode = setInventoryMode;

        if (mInventoryMode == Constant.InventoryMode.InventoryMode)
        {
            mPlayerInventoryArea.transform.localPosition = mNormalPos;
            mCompareMask.transform.localPosition = new Vector3(0,0,0);
        }
        else
        {
            mPlayerInventoryArea.transform.localPosition = mEquipmodePos;
            if (mInventoryMode != Constant.InventoryMode.ItemEquipMode)
            {
                mCompareMask.transform.localPosition = new Vector3(0,100,0);
            }
        }
    }

    /// <summary>
    /// Action button handler. It dispatches by mode, and in shop mode also by tab; InventoryMode
    /// does nothing.
    /// </summary>
    public void OnBtnClick()
    {
        if(mInventoryMode == Constant.InventoryMode.ItemEquipMode)
        {
            OnEquipChange();
        }
        else if (mInventoryMode == Constant.InventoryMode.ShopMode && mInventoryTab != Constant.InventoryTab.Material)
        {
            OnItemSelect();
        }
        else if (mInventoryMode == Constant.InventoryMode.ShopMode && mInventoryTab == Constant.InventoryTab.Material)
        {
            OnMaterialSelect();
        }
        else if (mInventoryMode == Constant.InventoryMode.DecompositionMode)
        {
            OnItemDecomposition();
        }
        else if (mInventoryMode == Constant.InventoryMode.ComponuntEquipMode)
        {
            OnItemEquipComponunt();
        }

    }

    /// <summary>
    /// Needs both a pick and a target. The pick must be item_type 10 and the target below 10;
    /// otherwise popup 26 is opened. Local lists are not changed here.
    /// </summary>
    private void OnItemEquipComponunt()
    {
        if (mSelectItemArrayIndex >= 0 && mEquipItemArrayIndex >= 0)
        {
            if (mPlayerInventoryDB[mSelectItemArrayIndex].item_type == 10 && mPlayerInventoryDB[mEquipItemArrayIndex].item_type < 10)
            {
                WWWForm mWwwForm = new WWWForm();
                // Both fields carry inven_id values, not positions.
                mWwwForm.AddField("inven_no", mPlayerInventoryDB[mEquipItemArrayIndex].inven_id);
                mWwwForm.AddField("componunt_inven_no", mPlayerInventoryDB[mSelectItemArrayIndex].inven_id);

                mUiMng.OnLoading(Constant.LodingMode.ServerConnect, true);

                NetworkMng.instance.OnServerRequest(Constant.ServerRequestType.ComponuntEquip, mWwwForm);
            }
            else
            {
                mUiMng.OnPopUpOpen(26, Constant.DataEvent.None, Constant.MoneyType.None, 0, 0, 0.0f);
            }
        }
        else
        {
            mUiMng.OnPopUpOpen(26, Constant.DataEvent.None, Constant.MoneyType.None, 0, 0, 0.0f);
        }
    }

    /// <summary>
    /// Sends every picked inven_id as a repeated inven_no[] field under the ItemSell request. With
    /// nothing picked it opens popup 18.
    /// </summary>
    private void OnItemDecomposition()
    {
        if(mDecompositionInfo.Count > 0)
        {
            WWWForm mWwwForm = new WWWForm();
            for(int i = 0; i < mDecompositionInfo.Count; i ++)
            {
                mWwwForm.AddField("inven_no[]", mDecompositionInfo[i]);
            }

            mUiMng.OnLoading(Constant.LodingMode.ServerConnect, true);

            NetworkMng.instance.OnServerRequest(Constant.ServerRequestType.ItemSell, mWwwForm);
        }
        else
        {
            mUiMng.OnPopUpOpen(18, Constant.DataEvent.None, Constant.MoneyType.None, 0, 0, 0.0f);
        }
    }

    /// <summary>
    /// Drops the picked ids from PlayerEquipment, then rebuilds the user list and this screen.
    /// InventoryUIReload comes last because in decomposition mode it clears mDecompositionInfo,
    /// which the loop needs.
    /// </summary>
    public void RemoveInventoryItem()
    {
        for (int i = 0; i < mDecompositionInfo.Count; i++)
        {
            if(UserdataContainer.instance.PlayerEquipment.ContainsKey(mDecompositionInfo[i]))
            {
                UserdataContainer.instance.PlayerEquipment.Remove(mDecompositionInfo[i]);
            }
        }

        UserdataContainer.instance.PlayerInventoryListRefresh();

        // The data refresh comes first so the reload sizes the tab from the new lists.
        InventoryReflash(true);
        InventoryUIReload();

    }

    /// <summary>
    /// Hands the shop the picked entry's inven_id; does nothing without a pick.
    /// </summary>
    private void OnItemSelect()
    {
        if (mSelectItemArrayIndex >= 0)
        {
            mUiMng.OnShopItemSelect(mPlayerInventoryDB[mSelectItemArrayIndex].inven_id);
        }
    }

    /// <summary>
    /// Passes the list object itself rather than a copy, so any reference the receiver keeps
    /// reflects later changes here, including the Clear in the next data refresh.
    /// </summary>
    private void OnMaterialSelect()
    {
        if (mMaterialSelectDB.Count > 0)
        {
            mUiMng.OnShopMaterialSelect(mMaterialSelectDB);
        }
    }

    /// <summary>
    /// Builds one equip request. The slot's current item goes out to state 100, the pick goes in
    /// with the slot state, and some weapon cases add a third item to take out. States in
    /// mPlayerInventoryDB are updated before the request is sent.
    /// </summary>
    private void OnEquipChange()
    {
        WWWForm mWwwForm = new WWWForm();
        int mOutState = -1;
        int mInState = -1;

        int mOutIdx = -1;
        int mInIdx = -1;
        int mAddInIdx = -1;

        if (mInventoryMode == Constant.InventoryMode.InventoryMode)
        {
            return;
        }

        // Out is the slot's item. In is the pick with the target slot's state, or the Inven state
        // when nothing is picked, which makes this an unequip.
        mOutIdx = mEquipItemArrayIndex;
        mOutState = mEquipItemArrayIndex >= 0 ? mPlayerInventoryDB[mEquipItemArrayIndex].state : -1;

        mInIdx = mSelectItemArrayIndex >= 0 ? mSelectItemArrayIndex : -1;
        mInState = mSelectItemArrayIndex >= 0 ? (int)mEquipTargetSlot : (int)Constant.EquipState.Inven;

        // There is nothing to do if the pick is already in that slot or both sides are empty, so
        // it only leaves the mode.
        if((mOutIdx == mInIdx && mOutState == mInState) || (mOutIdx == -1 && mInIdx == -1))
        {
            OnCancel();
            return;
        }

        if(mInIdx >=0)
        {
            // 두손 무기 체킹
            if(mPlayerInventoryDB[mInIdx].item_type == 8 || mPlayerInventoryDB[mInIdx].item_type == 9)
            {
                // The current left and right hand items are read from the slot cards, not from the
                // lists.
                UIItemCardMng mLeftCard = mEquipLeftHand.GetComponent<UIItemCardMng>();
                UIItemCardMng mRightCard  = mEquipRightHand.GetComponent<UIItemCardMng>();

                // Type 8 going into state 9: if either the left item or the pick has meta type 2,
                // the left item is the one taken out and the pick goes to state 8 instead.
                if (mPlayerInventoryDB[mInIdx].item_type == 8 && mInState == 9)
                {
                    //양손 + 한손 -> 한손 무기 교체
                    if(mLeftCard.GetItemCardInfo() != null)
                    {
                        if(MetadataContainer.instance.EquipMetas[mLeftCard.GetItemCardInfo().id].type== 2 
                            || MetadataContainer.instance.EquipMetas[mPlayerInventoryDB[mInIdx].id].type == 2)
                        {
                            mOutIdx = mLeftCard.GetItemCardInfo().array_id;
                            mInState = 8;
                        }
                    }

                    // A type 8 pick whose meta category is 8 also moves to state 8 when the left
                    // card is empty.
                    if(MetadataContainer.instance.EquipMetas[mPlayerInventoryDB[mInIdx].id].category == 8
                       && mInState == 9 && mLeftCard.GetItemCardInfo()==null)
                    {
                        mInState = 8;
                    }

                }
                else if (mPlayerInventoryDB[mInIdx].item_type == 9)
                {
                    // Type 9: a left item with meta type 2 is marked for removal. If the pick is
                    // aimed at state 8, it goes to state 9 instead and the right item is marked.
                    if(mLeftCard.GetItemCardInfo() != null && MetadataContainer.instance.EquipMetas[mLeftCard.GetItemCardInfo().id].type == 2)
                    {
                        mAddInIdx = mLeftCard.GetItemCardInfo().array_id;
                    }
                    if(mInState == 8)
                    {
                        if (mRightCard.GetItemCardInfo() != null)
                        {
                            mAddInIdx = mRightCard.GetItemCardInfo().array_id;
                        }
                        mInState = 9;
                    }
                }
                // A pick with meta type 2 clears the other hand: the right item when going to
                // state 8, otherwise the left item. This can replace a mark set above.
                if (MetadataContainer.instance.EquipMetas[mPlayerInventoryDB[mInIdx].id].type == 2)
                {
                    if(mInState == 8)
                    {
                        if (mRightCard.GetItemCardInfo() != null)
                        {
                            mAddInIdx = mRightCard.GetItemCardInfo().array_id;
                        }
                    }
                    else
                    if(mLeftCard.GetItemCardInfo() != null)
                    {
                        mAddInIdx = mLeftCard.GetItemCardInfo().array_id;
                    }
                }
            }
        }
        else
        {
            // mOutIdx is valid here because the early return handled the case where both sides are
            // empty. Unequipping a type 8 item from state 8 while a type 8 item is on the right
            // moves that right item into state 8.
            if(mPlayerInventoryDB[mOutIdx].item_type == 8 && mOutState == 8)
            {
                UIItemCardMng mRightCard = mEquipRightHand.GetComponent<UIItemCardMng>();
                if(mRightCard.GetItemCardInfo() != null)
                {
                    if (mRightCard.GetItemCardInfo().item_type == 8)
                    {
                        mInIdx = mRightCard.GetItemCardInfo().array_id;
                        mInState = 8;
                    }
                }
            }

        }

        // Each side is added only if present. The server gets inven_id values, and the matching
        // mPlayerInventoryDB entry's state is updated to match.
        if(mOutIdx >= 0)
        {
            mWwwForm.AddField("equip_inven_no", mPlayerInventoryDB[mOutIdx].inven_id);
            mWwwForm.AddField("equip_state", 100);
            InventoryDBUpdate(mOutIdx, 100);
        }
        if (mInIdx >=0)
        {
            mWwwForm.AddField("change_inven_no", mPlayerInventoryDB[mInIdx].inven_id);
            mWwwForm.AddField("change_state", mInState);
            InventoryDBUpdate(mInIdx, mInState);
        }
        if (mAddInIdx >= 0)
        {
            // The extra item is sent without a state and set to 100 locally.
            mWwwForm.AddField("remove_inven_no", mPlayerInventoryDB[mAddInIdx].inven_id);
            InventoryDBUpdate(mAddInIdx, 100);
        }

        mUiMng.OnLoading(Constant.LodingMode.ServerConnect, true);

        NetworkMng.instance.OnServerRequest(Constant.ServerRequestType.itemEquip, mWwwForm);

        // Returns to InventoryMode right after sending; the response is not awaited here.
        OnCancel();
    }


    /// <summary>
    /// Backs out of the current mode. Equip modes return to the plain inventory on the All tab,
    /// shop mode hides this screen, and decomposition closes the shop.
    /// </summary>
    public void OnCancel()
    {
        if(mInventoryMode == Constant.InventoryMode.ItemEquipMode || mInventoryMode == Constant.InventoryMode.ComponuntEquipMode)
        {
            InventoryModeChange(Constant.InventoryMode.InventoryMode);
            SetSelectItemArrayIndex(-1);
            ItemListReset();
        }
        else if (mInventoryMode == Constant.InventoryMode.ShopMode)
        {
            gameObject.SetActive(false);
        }
        else
        if (mInventoryMode == Constant.InventoryMode.DecompositionMode)
        {
            mUiMng.mShopMng.mShopSmithDecomposition.SetActive(false);
            mUiMng.CloseShop();
        }
    }


    /// <summary>
    /// Tapping the mask clears the pick only in InventoryMode; other modes keep it.
    /// </summary>
    public void OnMaskClick()
    {
        if(mInventoryMode == Constant.InventoryMode.InventoryMode)
        {
            SetSelectItemArrayIndex(-1);
        }
    }

    /// <summary>
    /// Changes only the state of the mPlayerInventoryDB entry; no index lists or cards are rebuilt
    /// here.
    /// </summary>
    public void InventoryDBUpdate(int itemArrayIndex, int changeEquipValue)
    {
        mPlayerInventoryDB[itemArrayIndex].state = changeEquipValue;   
    }

    /// <summary>
    /// Below 255 slots it opens popup 100 with a Gem cost of 200. At 255 or more it opens popup 45.
    /// </summary>
    public void InventoryExtend()
    {
        if(UserdataContainer.instance.PlayerInfo.max_inven < 255)
        {
            mUiMng.OnPopUpOpen(100, Constant.DataEvent.None, Constant.MoneyType.Gem, 200, 0, 0.0f);
        }
        else
        {
            mUiMng.OnPopUpOpen(45, Constant.DataEvent.None, Constant.MoneyType.None, 0, 0, 0.0f);
        }
    }

    //
    // Sort Function
    //

    public void OpenSortList()
    {
        if (mSortList.activeSelf)
        {
            mSortList.SetActive(false);
        }
        else
        {
            mSortList.SetActive(true);
        }
    }

    /// <summary>
    /// Re-sorts through a full data refresh, which also clears mMaterialSelectDB, then redraws the
    /// panels and the tab.
    /// </summary>
    private void ChangeInventorySort()
    {
        InventoryReflash(true);
        InventoryUIReload();
    }

    /// <summary>
    /// Picks the sort by the clicked label's name, copies that option's text into mSortText, closes
    /// the dropdown and re-sorts. An unknown name keeps the old sort but still re-sorts.
    /// </summary>
    public void InventoryItemSort(GameObject selectObj)
    {
        switch (selectObj.name)
        {
            case "Label(Setting1)":
                mItemSort = Constant.ItemSort.Equipment;
                mSortText.text = Constant.LoadLanguageText(mSort1Text.text);
                break;
            case "Label(Setting2)":
                mItemSort = Constant.ItemSort.Rare;
                mSortText.text = Constant.LoadLanguageText(mSort2Text.text);
                break;
            case "Label(Setting3)":
                mItemSort = Constant.ItemSort.Recent;
                mSortText.text = Constant.LoadLanguageText(mSort3Text.text);
                break;
        }
        mSortList.SetActive(false);

        ChangeInventorySort();
    }

    /// <summary>
    /// Refreshes the status panel, then returns the list to the All tab when in InventoryMode.
    /// </summary>
    public void StatusInfoRefresh()
    {
        mStatusMng.RefreshStatus();
        ItemListReset();
    }

    /// <summary>
    /// Acts only in InventoryMode, and only after Start.
    /// </summary>
    private void ItemListReset()
    {
        if(mInventoryMode == Constant.InventoryMode.InventoryMode)
        {
            if(mIsStarted == 1)
            {
                mInventoryTab = Constant.InventoryTab.All;
                TabChangeRefresh();
            }
        }
    }

    /// <summary>
    /// Sets the mode and chooses the opening tab from the slot that opened the inventory. Both
    /// positions are reset directly, without deselecting any cards. Nothing is redrawn here, so the
    /// tab takes effect at the next refresh, such as InventoryUIReload on enable.
    /// </summary>
    public void SetIventoryMode(Constant.InventoryMode setMode, Constant.EquipState selectSlot)
    {
        InventoryModeChange(setMode);
        mSelectItemArrayIndex = -1;
        mEquipItemArrayIndex = -1;
        // Enchant and smith slots open the Equips list, the material slot opens the Material list,
        // and the five purification slots open the Identifys list. Other slots keep the current
        // tab.
        switch (selectSlot)
        {
            case Constant.EquipState.Inven:
                mInventoryTab = Constant.InventoryTab.All;
                break;
            case Constant.EquipState.ShopEnchantSlot:
            case Constant.EquipState.ShopSmithSlot:
                mInventoryTab = Constant.InventoryTab.Equips;
                break;
            case Constant.EquipState.ShopMaterialSlot:
                mInventoryTab = Constant.InventoryTab.Material;
                break;
            case Constant.EquipState.ShopPurificationSlot1:
            case Constant.EquipState.ShopPurificationSlot2:
            case Constant.EquipState.ShopPurificationSlot3:
            case Constant.EquipState.ShopPurificationSlot4:
            case Constant.EquipState.ShopPurificationSlot5:
                mInventoryTab = Constant.InventoryTab.Identifys;
                break;
        }
    }
    
    /// <summary>
    /// Adds a position and redraws the five slots, or returns false and changes nothing once five
    /// are chosen. A negative arrayId adds nothing and only redraws, which is how
    /// RemoveMaterialSelectItem uses it.
    /// </summary>
    public bool AddMaterialSelectItem(int arrayId)
    {
        if(mMaterialSelectDB.Count < 5)
        {
            if (arrayId >= 0)
            {
                mMaterialSelectDB.Add(arrayId);
            }

            // MaterialSlotInit redraws from Equip. The loop below then overwrites each filled slot
            // with the mPlayerInventoryDB entry at the same position.
            MaterialSlotInit();
            for (int i = 0; i < mMaterialSelectDB.Count; i++)
            {
                if (mMaterialSelectDB[i] >= 0)
                {
                    switch (i)
                    {
                        case 0:
                            mMaterialSlot1.SetItemCardInfo(mPlayerInventoryDB[mMaterialSelectDB[i]], Constant.EquipState.ShopMaterialSlot);
                            break;
                        case 1:
                            mMaterialSlot2.SetItemCardInfo(mPlayerInventoryDB[mMaterialSelectDB[i]], Constant.EquipState.ShopMaterialSlot);
                            break;
                        case 2:
                            mMaterialSlot3.SetItemCardInfo(mPlayerInventoryDB[mMaterialSelectDB[i]], Constant.EquipState.ShopMaterialSlot);
                            break;
                        case 3:
                            mMaterialSlot4.SetItemCardInfo(mPlayerInventoryDB[mMaterialSelectDB[i]], Constant.EquipState.ShopMaterialSlot);
                            break;
                        case 4:
                            mMaterialSlot5.SetItemCardInfo(mPlayerInventoryDB[mMaterialSelectDB[i]], Constant.EquipState.ShopMaterialSlot);
                            break;
                    }

                }
            }
            return true;
        }
        else
        {
            return false;
        }

    }

    /// <summary>
    /// Ignores ids of 0 or less. It removes the first pick with this inven_id, gives the grid card
    /// its count back and redraws, so later picks shift up: with picks a, b and c, removing b
    /// leaves a and c and blanks slot 3.
    /// </summary>
    public void RemoveMaterialSelectItem(int invenId)
    {
        if(invenId > 0)
        {
            for (int i = 0; i < mMaterialSelectDB.Count; i++)
            {
                if (mPlayerInventoryDB[mMaterialSelectDB[i]].inven_id == invenId)
                {
                    mMaterialSelectDB.RemoveAt(i);
                    break;
                }
            }
            // Runs even when no pick matched.
            ItemCountUpdate(invenId);
            AddMaterialSelectItem(-1);
        }
    }

    /// <summary>
    /// Finds the first active pool card showing this inven_id and raises its count. Hidden cards
    /// are skipped.
    /// </summary>
    private void ItemCountUpdate(int invenId)
    {
        UIItemCardMng mRefreshCard;

        for(int i = 0; i < mItemList.Count; i++)
        {
            if(mItemList[i].activeSelf)
            {
                mRefreshCard = mItemList[i].GetComponent<UIItemCardMng>();
                if (mRefreshCard.GetItemCardInfo().inven_id == invenId)
                {
                    mRefreshCard.AddItemCount();
                    break;
                }
            }
        }

    }

    /// <summary>
    /// Drops all material picks and reloads the data. With no picks it does nothing.
    /// </summary>
    public void MaterialSelectInfoRefresh()
    {
        if(mMaterialSelectDB.Count > 0)
        {
            mMaterialSelectDB.Clear();

            InventoryReflash(true);
        }
    }

    /// <summary>
    /// Sends the extension request with an empty form behind a loading overlay.
    /// </summary>
    public void SrvInventoryExtendProc()
    {
        WWWForm mWwwForm = new WWWForm();

        mUiMng.OnLoading(Constant.LodingMode.ServerConnect, true);

        NetworkMng.instance.OnServerRequest(Constant.ServerRequestType.InventoryExtend, mWwwForm);
    }

    //Dicomposition

    public void AddDecompositionItem(int invenId)
    {
        // Ignores an id that is already picked, so mUiMng's count only moves by +1 for new picks.
        if (!mDecompositionInfo.Contains(invenId))
        {
            mDecompositionInfo.Add(invenId);
            mUiMng.DecompositionSelectItem(1);
        }
    }

    /// <summary>
    /// Removes the entry equal to invenId and reports -1 to mUiMng for it. AddDecompositionItem
    /// keeps the ids unique.
    /// </summary>
    public void RemoveDecompositionItem(int invenId)
    {
        for (int i=0; i < mDecompositionInfo.Count; i++)
        {
            if (mDecompositionInfo[i].Equals(invenId))
            {
                mDecompositionInfo.RemoveAt(i);
                mUiMng.DecompositionSelectItem(-1);
            }
        }
    }
}
