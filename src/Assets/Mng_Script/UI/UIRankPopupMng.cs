/*
 * Runs the ranking popup with three tabs, each filled from the server once and then served from a
 * per-tab cache. Selecting a tab calls TabChange, which sets the tab labels and calls DataRefresh.
 * An unloaded tab sends a rank search request, and SetRankData later files the reply into that
 * tab's cache, marks it loaded and calls DataRefresh again. A loaded tab is deep-copied into
 * mRankList, sorted and pushed into a fixed pool of rows that a UIWrapContent recycles through
 * SetRankItems. The popup also shows another user's equipment and skin and slides an item detail
 * panel in and out with tweens.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class UIRankPopupMng : MonoBehaviour {

    public UIMng mUiMng;
    public UIItemDetailInfoMng mUiItemDetailInfoMng;
    /// <summary>
    /// Row that shows the player's own rank, kept apart from the scrolling list.
    /// </summary>
    public UIRankListItem mMyRankListItemMng;

    public AnotherSkinCtrl mTargetPlayerModel;

    // Item 확장 컨테스트
    private List<GameObject> mRankItemList = new List<GameObject>();
    /// <summary>
    /// Working list for the selected tab. It is rebuilt from a cache on each DataRefresh, so
    /// sorting it leaves the caches untouched.
    /// </summary>
    private List<RankInfo> mRankList = new List<RankInfo>();

    /// <summary>
    /// Per-tab caches for tabs 1, 2 and 3, filled only by SetRankData.
    /// </summary>
    private List<RankInfo> mRankList1 = new List<RankInfo>();
    private List<RankInfo> mRankList2 = new List<RankInfo>();
    private List<RankInfo> mRankList3 = new List<RankInfo>();

    public GameObject mRankItem;
    public UIScrollView mRankScrollView;
    public UIWrapContent mRankWarpContent;

    private int mItemDefaultRowCount = 7;      // 7줄을 생성.
    private int mItemNowRowCount;               // 현재 생성 된 Row 카운트. (행이 추가 될 때 마다 늘어남.

    private int mTabIndex;
    /// <summary>
    /// Indexed directly by tab number 1 to 3, hence four slots; slot 0 is not used by any tab.
    /// </summary>
    private bool[] mRankLoaded = new bool[4];

    public UILabel mPopupTitle;
    public UILabel mPopupExplain;
    public UILabel mPopupTabText1;
    public UILabel mPopupTabText2;
    public UILabel mPopupTabText3;
    public UILabel mPopupTabText1NonSelect;
    public UILabel mPopupTabText2NonSelect;
    public UILabel mPopupTabText3NonSelect;

    /// <summary>
    /// Player's own entry for the selected tab. mMyRank1 to mMyRank3 are the per-tab caches it is
    /// copied from.
    /// </summary>
    private RankInfo mMyRank;
    private RankInfo mMyRank1;
    private RankInfo mMyRank2;
    private RankInfo mMyRank3;

    public GameObject mRankUserInfo;
    public GameObject mEquipHead;
    public GameObject mEquipChest;
    public GameObject mEquipHands;
    public GameObject mEquipLegs;
    public GameObject mEquipNecklace;
    public GameObject mEquipRing;
    public GameObject mEquipAmulet;
    public GameObject mEquipLeftHand;
    public GameObject mEquipRightHand;
    public UILabel mTargetUserNickname;
    /// <summary>
    /// User whose equipment was last requested; asking again for the same user reuses the data
    /// already in UserdataContainer.
    /// </summary>
    private int mSearchUserNo;

    public GameObject mItemDetailInfo;

    void Start()
    {
        mPopupTitle.text = Constant.LoadLanguageText("RankPopup_1");
        mPopupExplain.text = Constant.LoadLanguageText("RankPopup_9");

        mPopupTabText1.text = Constant.LoadLanguageText("RankPopup_2");
        mPopupTabText2.text = Constant.LoadLanguageText("RankPopup_3");
        mPopupTabText3.text = Constant.LoadLanguageText("RankPopup_4");
        mPopupTabText1NonSelect.text = Constant.LoadLanguageText("RankPopup_2");
        mPopupTabText2NonSelect.text = Constant.LoadLanguageText("RankPopup_3");
        mPopupTabText3NonSelect.text = Constant.LoadLanguageText("RankPopup_4");

        // Set before RankListInit and TabChange so the first refresh targets tab 1. RankListInit
        // runs first so the row pool exists when DataRefresh fills it.
        mTabIndex = 1;

        RankListInit();
        TabChange();
    }

    /// <summary>
    /// Hides all six tab labels, then shows the selected caption for the current tab and the
    /// unselected captions for the other two. A tab index outside 1 to 3 leaves all six hidden.
    /// </summary>
    void TabChange( )
    {
        mPopupTabText1.gameObject.SetActive(false);
        mPopupTabText2.gameObject.SetActive(false);
        mPopupTabText3.gameObject.SetActive(false);

        mPopupTabText1NonSelect.gameObject.SetActive(false);
        mPopupTabText2NonSelect.gameObject.SetActive(false);
        mPopupTabText3NonSelect.gameObject.SetActive(false);

        switch( mTabIndex )
        {
            case 1:
                mPopupTabText1.gameObject.SetActive(true);
                mPopupTabText2NonSelect.gameObject.SetActive(true);
                mPopupTabText3NonSelect.gameObject.SetActive(true);
                break;
            case 2:
                mPopupTabText2.gameObject.SetActive(true);
                mPopupTabText1NonSelect.gameObject.SetActive(true);
                mPopupTabText3NonSelect.gameObject.SetActive(true);
                break;
            case 3:
                mPopupTabText3.gameObject.SetActive(true);
                mPopupTabText1NonSelect.gameObject.SetActive(true);
                mPopupTabText2NonSelect.gameObject.SetActive(true);
                break;
        }

        DataRefresh();
    }

    private void DataRefresh()
    {
        // An unloaded tab only starts a request here; the rows are filled when SetRankData calls
        // back into this method.
        if( mRankLoaded[mTabIndex] == false )
        {
            RankDataSearchProc();
        }
        else
        {
            mMyRank = null;
            mRankList.Clear();

            switch (mTabIndex)
            {
                case 1:
                    // Deep copies keep the cached entries unchanged while the working list is
                    // sorted and shown.
                    mMyRank = mMyRank1 == null ? null : mMyRank1.DeepCopy();
                    for (int i = 0; i < mRankList1.Count; i++)
                    {
                        mRankList.Add(mRankList1[i].DeepCopy());
                    }
                    break;
                case 2:
                    mMyRank = mMyRank2 == null ? null : mMyRank2.DeepCopy();
                    for (int i = 0; i < mRankList2.Count; i++)
                    {
                        mRankList.Add(mRankList2[i].DeepCopy());
                    }
                    break;
                case 3:
                    mMyRank = mMyRank3 == null ? null : mMyRank3.DeepCopy();
                    for (int i = 0; i < mRankList3.Count; i++)
                    {
                        mRankList.Add(mRankList3[i].DeepCopy());
                    }
                    break;
            }
            // Ascending rank_no, so entries with rank 0 come before rank 1.
            mRankList.Sort((A, B) => (A.rank_no).CompareTo(B.rank_no));
            mMyRankListItemMng.SetRankInfo(mMyRank);

            

            // 랭킹의 리스트가 비어있느냐를 체크.
            if (mRankItemList != null && mRankItemList.Count > 0)
            {

                UIRankListItem mRankItemMng;

                // Rows beyond the entry count get null and are hidden; with 5 entries and the 7
                // pooled rows, rows 5 and 6 are hidden.
                for (int i = 0; i < mRankItemList.Count; i++)
                {
                    mRankItemMng = mRankItemList[i].GetComponent<UIRankListItem>();

                    if (i < mRankList.Count)
                    {
                        mRankItemMng.SetRankInfo(mRankList[i]);
                        mRankItemMng.gameObject.SetActive(true);
                    }
                    else
                    {
                        mRankItemMng.SetRankInfo(null);
                        mRankItemMng.gameObject.SetActive(false);
                    }
                }

                // With 20 entries minIndex becomes -19 and maxIndex stays 0. The wrap content then
                // hands out realIndex 0 down to -19, which SetRankItems turns into list positions
                // 0 to 19 with Mathf.Abs.
                mRankWarpContent.minIndex = (mRankList.Count - 1) * -1;

                // SortBasedOnScrollMovement를 하기 전에 컨테이너 아이템의 바탕의 위치 값으로 초기화 해주고 시작해야한다.
                for (int i = 0; i < mRankWarpContent.transform.childCount; i++)
                {
                    // Children are stacked 150 units apart from y 0 before ResetPosition and
                    // WrapContent(true), so the wrap content recomputes positions from a known
                    // layout after the list changes.
                    mRankWarpContent.transform.GetChild(i).transform.localPosition = new Vector3(0, 0 - (i * 150), 0);
                }
                mRankScrollView.ResetPosition();
                mRankWarpContent.WrapContent(true);
            }
        }
    }

    /// <summary>
    /// 랭킹 목록 초기화
    /// </summary>
    public void RankListInit()
    {
        Transform containerTr = mRankWarpContent.transform;

        // 지정된 개수만큼의 Row를 미리 생성한다. ( default 7개 )
        GameObject ItemRow = null;
        GameObject ItemObj;
        Transform Item;
        int RowCnt = mItemDefaultRowCount;

        // 항목이 서로 다르기 때문에 초기화 루틴을 따로 둔다.
        mRankWarpContent.onInitializeItem = SetRankItems;

        // 미리 항목을 추가해준다.
        mItemNowRowCount = RowCnt;
        // Creates mItemDefaultRowCount rows up front (7), each empty and inactive until
        // DataRefresh fills it. The wrap content then recycles these rows instead of one object
        // per entry.
        for (int i = 0; i < RowCnt; i++)
        {
            ItemObj = Instantiate(mRankItem);
            // Names end in _0 to _6, so SortAlphabetically below keeps the children in creation
            // order. This matches the order of mRankItemList, which SetRankItems indexes by
            // wrapIndex.
            ItemObj.name = string.Format("{0}_{1}", ItemObj.name, i);

            // Back reference used by the row's ShowUserEquipInfo.
            ItemObj.GetComponent<UIRankListItem>().mUiRankPopUpMng = this;

            Item = ItemObj.transform;
            Item.parent = mRankWarpContent.transform;
            Item.localPosition = Vector3.zero;
            Item.localRotation = Quaternion.identity;
            Item.localScale = Vector3.one;

            ItemObj.GetComponent<UIRankListItem>().SetRankInfo(null);
            ItemObj.SetActive(false);

            mRankItemList.Add(ItemObj);
        }

        mRankWarpContent.minIndex = (mRankList.Count - 1) * -1;
        mRankWarpContent.maxIndex = 0;
        mRankWarpContent.SortAlphabetically();
        mRankWarpContent.WrapContent(false);
    } // end of RankListInit()

    /// <summary>
    /// Callback the wrap content runs when it repositions a row. wrapIndex selects the pooled row
    /// and the absolute value of realIndex selects the entry, so realIndex -3 shows mRankList[3].
    /// Past the end the row is set empty, and with an empty list nothing changes.
    /// </summary>
    void SetRankItems(GameObject itemObj, int wrapIndex, int realIndex)
    {
        // 팝업 씬에서는 넘어오는 index 값이 이상함.
        int realFloor = Mathf.Abs(realIndex);
        Debug.Log(itemObj.name + " " + wrapIndex + " " + realIndex);

        // 생성 된 카드들에 UI 카드들의 정보를 셋팅해 줄 때.
        if (mRankList.Count > 0)
        {
            UIRankListItem rankItemMng = itemObj.GetComponent<UIRankListItem>();

            if (realFloor < mRankList.Count)
            {
                mRankItemList[wrapIndex].GetComponent<UIRankListItem>().SetRankInfo(mRankList[realFloor]);
            }
            else
            {
                mRankItemList[wrapIndex].GetComponent<UIRankListItem>().SetRankInfo(null);
            }
        }
    }

    private void RankDataSearchProc()
    {
        WWWForm form = new WWWForm();
        // The tab number is sent as battle_type, so tab 2 asks for battle_type 2.
        form.AddField("battle_type", mTabIndex);

        // Shows the loading overlay while the request is pending.
        mUiMng.OnLoading(Constant.LodingMode.Loding, true);
        NetworkMng.instance.OnServerRequest(Constant.ServerRequestType.UserRankSearch, form);           // 순위를 가져온다.
    }

    /// <summary>
    /// Expects SearchRrankInfo to hold the player's own entry first and the ranking entries after
    /// it, and files them under the tab selected at call time. An empty reply leaves the caches as
    /// they are but still marks the tab loaded, so that tab is not requested again.
    /// </summary>
    public void SetRankData()
    {
        if (UserdataContainer.instance.SearchRrankInfo.Count > 0)
        {
            switch (mTabIndex)
            {
                case 1:
                    mMyRank1 = UserdataContainer.instance.SearchRrankInfo[0].DeepCopy();
                    break;
                case 2:
                    mMyRank2 = UserdataContainer.instance.SearchRrankInfo[0].DeepCopy();
                    break;
                case 3:
                    mMyRank3 = UserdataContainer.instance.SearchRrankInfo[0].DeepCopy();
                    break;
            }
            for (int i = 1; i < UserdataContainer.instance.SearchRrankInfo.Count; i++)
            {
                switch (mTabIndex)
                {
                    case 1:
                        mRankList1.Add(UserdataContainer.instance.SearchRrankInfo[i].DeepCopy());
                        break;
                    case 2:
                        mRankList2.Add(UserdataContainer.instance.SearchRrankInfo[i].DeepCopy());
                        break;
                    case 3:
                        mRankList3.Add(UserdataContainer.instance.SearchRrankInfo[i].DeepCopy());
                        break;
                }
            }
        }
        mRankLoaded[mTabIndex] = true;

        DataRefresh();
    }

    public void OnClosePopup()
    {
        this.gameObject.SetActive(false);
    }


    public void OnTab1Select()
    {
        mTabIndex = 1; 
        TabChange();
    }
    public void OnTab2Select()
    {
        mTabIndex = 2;
        TabChange();
    }
    public void OnTab3Select()
    {
        mTabIndex = 3;
        TabChange();
    }

    /// <summary>
    /// A different user triggers an equipment request and becomes mSearchUserNo. The same user as
    /// last time is redrawn straight from the data already held in UserdataContainer.
    /// </summary>
    public void ShowUserEquipInfoProc(int searchUserNo)
    {
        if(searchUserNo != mSearchUserNo)
        {
            mSearchUserNo = searchUserNo;

            WWWForm form = new WWWForm();
            form.AddField("target_user_no", mSearchUserNo);

            mUiMng.OnLoading(Constant.LodingMode.Loding, true);
            NetworkMng.instance.OnServerRequest(Constant.ServerRequestType.UserRankEquipInfo, form);
        }
        else
        {
            ShowTargetUserEquipInfo();
        }
    }

    public void ShowTargetUserEquipInfo()
    {
        Debug.Log(UserdataContainer.instance.RankUserEquipInfo.Count);
        if (UserdataContainer.instance.RankUserEquipInfo != null)
        {
            // The eight slots are first set to null so that slots missing from the new user's list
            // don't keep the previous user's items.
            ChangeEquipInfo(Constant.EquipState.EquipHead, null);
            ChangeEquipInfo(Constant.EquipState.EquipChest, null);
            ChangeEquipInfo(Constant.EquipState.EquipHands, null);
            ChangeEquipInfo(Constant.EquipState.EquipLegs, null);
            ChangeEquipInfo(Constant.EquipState.EquipNecklace, null);
            ChangeEquipInfo(Constant.EquipState.EquipRing, null);
            ChangeEquipInfo(Constant.EquipState.EquipLeftHand, null);
            ChangeEquipInfo(Constant.EquipState.EquipRightHand, null);

            for (int i = 0; i < UserdataContainer.instance.RankUserEquipInfo.Count; i++)
            {
                // Each item's state value is cast to an EquipState, which picks the slot card it
                // is shown on.
                ChangeEquipInfo((Constant.EquipState)UserdataContainer.instance.RankUserEquipInfo[i].state, UserdataContainer.instance.RankUserEquipInfo[i]);
            }
        }

        // Caption is Lv, the level, then the name, for example Lv 35 followed by the user's name.
        mTargetUserNickname.text = "Lv " + UserdataContainer.instance.RankUserInfo.level.ToString() + " " + UserdataContainer.instance.RankUserInfo.name;
        mRankUserInfo.SetActive(true);

        mTargetPlayerModel.GenerateSkin(UserdataContainer.instance.RankUserEquipInfo);
    }

    public void CloseTargetUserEquipInfo()
    {
        mRankUserInfo.SetActive(false);
        ItemDetailInfoClose();
    }


    /// <summary>
    /// Maps a slot to its item card and passes the item, or null, with the RankPopup mode.
    /// EquipAmulet and any other value are ignored.
    /// </summary>
    private void ChangeEquipInfo(Constant.EquipState mEquipState, Equipment mEquipInfo)
    {
        switch (mEquipState)
        {
            case Constant.EquipState.EquipHead:
                UIItemCardMng forEquipHead = mEquipHead.GetComponent<UIItemCardMng>();
                forEquipHead.SetItemCardInfo(mEquipInfo, Constant.EquipState.RankPopup);
                break;
            case Constant.EquipState.EquipChest:
                UIItemCardMng forEquipChest = mEquipChest.GetComponent<UIItemCardMng>();
                forEquipChest.SetItemCardInfo(mEquipInfo, Constant.EquipState.RankPopup);
                break;
            case Constant.EquipState.EquipHands:
                UIItemCardMng forEquipHands = mEquipHands.GetComponent<UIItemCardMng>();
                forEquipHands.SetItemCardInfo(mEquipInfo, Constant.EquipState.RankPopup);
                break;
            case Constant.EquipState.EquipLegs:
                UIItemCardMng forEquipLegs = mEquipLegs.GetComponent<UIItemCardMng>();
                forEquipLegs.SetItemCardInfo(mEquipInfo, Constant.EquipState.RankPopup);
                break;
            case Constant.EquipState.EquipNecklace:
                UIItemCardMng forEquipNecklace = mEquipNecklace.GetComponent<UIItemCardMng>();
                forEquipNecklace.SetItemCardInfo(mEquipInfo, Constant.EquipState.RankPopup);
                break;
            case Constant.EquipState.EquipRing:
                UIItemCardMng forEquipRing = mEquipRing.GetComponent<UIItemCardMng>();
                forEquipRing.SetItemCardInfo(mEquipInfo, Constant.EquipState.RankPopup);
                break;
            case Constant.EquipState.EquipAmulet:
                break;
            case Constant.EquipState.EquipLeftHand:
                UIItemCardMng forEquipLeftHand = mEquipLeftHand.GetComponent<UIItemCardMng>();
                forEquipLeftHand.SetItemCardInfo(mEquipInfo, Constant.EquipState.RankPopup);
                break;
            case Constant.EquipState.EquipRightHand:
                UIItemCardMng forEquipRightHand = mEquipRightHand.GetComponent<UIItemCardMng>();
                forEquipRightHand.SetItemCardInfo(mEquipInfo, Constant.EquipState.RankPopup);
                break;
        }
    }

    #region 아이템 상세 정보 관련
    // 아이템 상세 정보를 출력하는 함수
    public void ItemDetailInfo(Equipment itemInfo)
    {
        // A different item refreshes the panel first. If the panel is not parked at x -900, it is
        // slid away and reopened after 0.2 seconds, the length of the closing tween.
        if (itemInfo != mUiItemDetailInfoMng.GetEquipItemInfo())
        {
            mUiItemDetailInfoMng.SetItemDetailInfo(itemInfo, null, Constant.EquipState.RankPopup, false);
            if (mItemDetailInfo.transform.localPosition.x != -900)
            {
                ItemDetailInfoClose();
                Invoke("ItemDetailInfoOpen", 0.2f);
            }
            else
            {
                ItemDetailInfoOpen();
            }
            
        }
        else
        {
            // The same item reopens only when the panel sits at -900 or at the closed position
            // 600, so a click while it is shown or mid-tween does nothing.
            if (mItemDetailInfo.transform.localPosition.x == -900 || mItemDetailInfo.transform.localPosition.x == 600)
            {
                mUiItemDetailInfoMng.SetItemDetailInfo(itemInfo, null, Constant.EquipState.RankPopup, false);
                ItemDetailInfoOpen();
            }
        }
    }

    // 아이템 상세 정보를 보여주는 함수
    private void ItemDetailInfoOpen()
    {
        // Snaps to the start position x -900 before tweening to x -190, so the panel always slides
        // in from the same side.
        if(mItemDetailInfo.transform.localPosition.x != -900)
        {
            mItemDetailInfo.transform.localPosition = new Vector3(-900, -240, 0);
        }
        mItemDetailInfo.transform.DOLocalMove(new Vector3(-190, -240, 0f), 0.2f, true);
    }

    // 아이템 상세 정보를 닫는 함수
    private void ItemDetailInfoClose()
    {
        // Slides to x 600 over 0.2 seconds; ItemDetailInfo treats that position as closed.
        mItemDetailInfo.transform.DOLocalMove(new Vector3(600, -240, 0f), 0.2f, true);
    }

    #endregion
}
