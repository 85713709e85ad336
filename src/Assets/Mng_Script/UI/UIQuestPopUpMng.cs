using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Quest 목록 창 Mnager
/// </summary>
public class UIQuestPopUpMng : MonoBehaviour {

    public UIMainLobbyMng mUiMainLobbyMng;

    private List<GameObject> mQuestItemList = new List<GameObject>();
    private List<QuestInfo> mPlayerQuestDB = new List<QuestInfo>();

    // Item 확장 컨테스트
    public GameObject mQuestItem;
    public UIScrollView mQuestScrollView;
    public UIWrapContent mQuestWarpContent;

    private int mItemDefaultRowCount = 8;      // 8줄을 생성.
    private int mItemNowRowCount;               // 현재 생성 된 Row 카운트. (행이 추가 될 때 마다 늘어남.

    private int mGetQuestNo;  

    private int mCompleteCount;

    /// <summary>
    /// Order matters. The quest DB must be loaded before QuestListInit sizes the wrap range from
    /// its count, and the rows must exist before QuestListRefresh fills them.
    /// </summary>
    void Start()
    {
        QuestDBRefresh();
		QuestListInit();
        QuestListRefresh();
	}

    /// <summary>
    /// Unity calls OnEnable before Start, so on the first enable the row list is still empty and
    /// Start does the first fill. Later enables only reload the DB and rescroll.
    /// </summary>
    void OnEnable()
    {
        if(mQuestItemList.Count > 0)
        {
            QuestDBRefresh();
            QuestListScrollRefresh();
        }
    }

    private void QuestDBRefresh()
    {
        if(mPlayerQuestDB.Count > 0)
        {
            mPlayerQuestDB.Clear();
        }
        
        mPlayerQuestDB = UserdataContainer.instance.UserQuestInfo.Values.ToList();
        // 퀘스트 정렬 방식
        // 1. 퀘스트 번호 마다 구분한다.
        // 2. 퀘스트 번호 별 Step 별 정렬 한다.
        // 3. 완료 가능한 퀘스트는 앞쪽에 정렬한다.

        mCompleteCount = 0;
        // complete_flag 1 means still in progress and 0 means ready to claim. A quest whose
        // progress reaches complete_count is flipped to 0 here, and mCompleteCount counts the 0s.
        for(int i = 0; i < mPlayerQuestDB.Count; i++)
        {
            // 진행도
            mPlayerQuestDB[i].now_count = GetNowCount(mPlayerQuestDB[i].quest_category, mPlayerQuestDB[i].proc_type);

            if (mPlayerQuestDB[i].now_count >= mPlayerQuestDB[i].complete_count && mPlayerQuestDB[i].complete_flag == 1)
            {
                mPlayerQuestDB[i].complete_flag = 0; // 퀘스트 완료 조건 갱신
            }
            
            if (mPlayerQuestDB[i].complete_flag == 0)
            {
                mCompleteCount++;
            }

        }

        // Sort key example: quest_no 3, step 2 gives 32 when ready and 1000032 when in progress.
        // Ready quests come first, then by quest number and step.
        mPlayerQuestDB.Sort((A, B) => (A.quest_no * 10 + A.quest_order + A.complete_flag * 1000000).CompareTo(B.quest_no * 10 + B.quest_order + B.complete_flag * 1000000));
    }

    public void QuestListRefresh()
    {
        QuestDBRefresh();

        // 퀘스트의 리스트가 비어있느냐를 체크.
        if (mQuestItemList != null && mQuestItemList.Count > 0)
        {
            UIQuestItemMng mQuestItemMng;

            for (int i = 0; i < mQuestItemList.Count; i++)
            {
                mQuestItemMng = mQuestItemList[i].GetComponent<UIQuestItemMng>();

                // Pooled rows past the quest count are cleared and hidden so they show no stale
                // quest.
                if (i < mPlayerQuestDB.Count)
                {
                    mQuestItemMng.SetQuestInfo(mPlayerQuestDB[i]);
                    mQuestItemMng.gameObject.SetActive(true);
                }
                else
                {
                    mQuestItemMng.SetQuestInfo(null);
                    mQuestItemMng.gameObject.SetActive(false);
                }
            }

            QuestListScrollRefresh();
        }
    }

    /// <summary>
    /// minIndex runs from 0 down to -(count-1). With 5 quests it is -4 while maxIndex stays 0,
    /// which is why SetQuestItems takes the absolute value of realIndex.
    /// </summary>
    private void QuestListScrollRefresh()
    {
        mQuestWarpContent.minIndex = (mPlayerQuestDB.Count - 1) * -1;

        // SortBasedOnScrollMovement를 하기 전에 컨테이너 아이템의 바탕의 위치 값으로 초기화 해주고 시작해야한다.
        for (int i = 0; i < mQuestWarpContent.transform.childCount; i++)
        {
            // Rows are laid out 125 units apart from the top before wrapping, so wrapping starts
            // from a known layout rather than the scrolled one.
            mQuestWarpContent.transform.GetChild(i).transform.localPosition = new Vector3(0, 0 - (i * 125), 0);
        }
        mQuestScrollView.ResetPosition();
        mQuestWarpContent.WrapContent(true);
    }

    /// <summary>
    /// 퀘스트 목록 초기화
    /// </summary>
    public void QuestListInit()
    {
        Transform containerTr = mQuestWarpContent.transform;

        // 지정된 개수만큼의 Row를 미리 생성한다. ( default 8개 )
        GameObject ItemRow = null;
        GameObject ItemObj;
        Transform Item;
        int RowCnt = mItemDefaultRowCount;

        // 항목이 서로 다르기 때문에 초기화 루틴을 따로 둔다.
        mQuestWarpContent.onInitializeItem = SetQuestItems;

        // 미리 항목을 추가해준다.
        mItemNowRowCount = RowCnt;
        for (int i = 0; i < RowCnt; i++)
        {
            ItemObj = Instantiate(mQuestItem);
            // Names end in _0 to _7, so SortAlphabetically keeps list order, and SetQuestItems
            // relies on this when it indexes by wrapIndex. At ten or more rows, "_10" would sort
            // before "_2".
            ItemObj.name = string.Format("{0}_{1}", ItemObj.name, i);

            ItemObj.GetComponent<UIQuestItemMng>().mUiQuestPopUpMng = this;

            Item = ItemObj.transform;
            Item.parent = mQuestWarpContent.transform;
            Item.localPosition = Vector3.zero;
            Item.localRotation = Quaternion.identity;
            Item.localScale = Vector3.one;

            ItemObj.GetComponent<UIQuestItemMng>().SetQuestInfo(null);
            ItemObj.SetActive(false);
            mQuestItemList.Add(ItemObj);
        }

        // Uses the count loaded in Start, so QuestDBRefresh must have run before this.
        mQuestWarpContent.minIndex = (mPlayerQuestDB.Count - 1) * -1;
        mQuestWarpContent.maxIndex = 0;
        mQuestWarpContent.SortAlphabetically();
        mQuestWarpContent.WrapContent(false);
    }

    // 여러가지 정보 Type를 이곳에서 초기화 해준다. 
    // 이미 만들어진 리스트의 바탕으로 초기화 해준다.
    // 이 때 실제 Data의 바탕을 생성해주는게 아니기 때문에, 컨테이너의 사이즈를 생각해서, 원하는 위치에 표시할 수 있게한다.
    /// <summary>
    /// 퀘스트 목록 셋팅 함수.
    /// </summary>
    /// <param name="itemObj"></param>
    /// <param name="wrapIndex">스크롤뷰에서 말하는 순서 index 값 ( 정렬된 순서 기준 )</param>
    /// <param name="realIndex">실제 Item의 순서 index 값 ( Hierarchy 위의 순서로 보면 됨 ) 
    ///                         절대 값”: 이 값을 빼야 0부터 표시된다. 
    ///                         리스트의 경우 0부터 시작하면서 절대값( 음수에서 양수로 바꾸는 작업)을 해야 한다. >>>> mathf absolute 함수 사용</param>
    void SetQuestItems(GameObject itemObj, int wrapIndex, int realIndex)
    {
        // 팝업 씬에서는 넘어오는 index 값이 이상함.
        int realFloor = Mathf.Abs(realIndex);

        // 생성 된 카드들에 UI 카드들의 정보를 셋팅해 줄 때.
        if (mPlayerQuestDB.Count > 0)
        {
            UIQuestItemMng questItemMng = itemObj.GetComponent<UIQuestItemMng>();

            // Indices past the end of the quest list get null so the row shows nothing.
            if (realFloor < mPlayerQuestDB.Count)
            {
                mQuestItemList[wrapIndex].GetComponent<UIQuestItemMng>().SetQuestInfo(mPlayerQuestDB[realFloor]);
            }
            else
            {
                mQuestItemList[wrapIndex].GetComponent<UIQuestItemMng>().SetQuestInfo(null);
            }
        }
    }

 

    /// <summary>
    /// 가지고있는 퀘스트를 완료처리한다.
    /// </summary>
    public void OnGetQuestComplete(int questNo)
    {
        WWWForm form = new WWWForm();
        // mGetQuestNo keeps the requested quest number after this returns. The loading overlay is
        // raised before the request is sent.
        mGetQuestNo = questNo;

        form.AddField("quest_no", mGetQuestNo);
        mUiMainLobbyMng.mUiMng.OnLoading(Constant.LodingMode.ServerConnect, true);
        NetworkMng.instance.OnServerRequest(Constant.ServerRequestType.UserQuestComplete, form);
    }

    /// <summary>
    /// 퀘스트 종류별 진행도 리턴
    /// </summary>
    /// <param name="questCategory">퀘스트 종류</param>
    /// <param name="procType">진행형태</param>
    /// <returns></returns>
    int GetNowCount(int questCategory, int procType)
    {
        // An unknown procType, or a category outside 1 to 3, leaves the count at 0.
        int nowCount = 0;
        // 처리 방식의 종류
        switch (procType)
        {
            // The attendance type always reports 1.
            case 0: // 퀘스트 타입이 출석 형으로 되어있는 퀘스트.
				nowCount = 1;
                break;
            case 1: // 출석 퀘스트를 제외한 모든 퀘스트는 무조건 player data를 참조하도록 한다.
                switch (questCategory)
                {
                    case 1: // 일일
                        nowCount = UserdataContainer.instance.PlayerInfo.today_play_count;
                        break;
                    case 2: // 주간
                        nowCount = UserdataContainer.instance.PlayerInfo.weekly_play_count;
                        break;
                    case 3: // 계정 시작
                        nowCount = UserdataContainer.instance.PlayerInfo.total_play_count;
                        break;
                }
                break;
            case 2: // 보스 처치
                switch (questCategory)
                {
                    case 1: // 일일
                        nowCount = UserdataContainer.instance.PlayerInfo.today_boss_kill_count;
                        break;
                    case 2: // 주간
                        nowCount = UserdataContainer.instance.PlayerInfo.weekly_boss_kill_count;
                        break;
                    case 3: // 계정 시작
                        nowCount = UserdataContainer.instance.PlayerInfo.total_boss_kill_count;
                        break;
                }
                break;
            case 3: // 몬스터 처치
                switch (questCategory)
                {
                    case 1: // 일일
                        nowCount = UserdataContainer.instance.PlayerInfo.today_moster_kill_count;
                        break;
                    case 2: // 주간
                        nowCount = UserdataContainer.instance.PlayerInfo.weekly_moster_kill_count;
                        break;
                    case 3: // 계정 시작
                        nowCount = UserdataContainer.instance.PlayerInfo.total_moster_kill_count;
                        break;
                }
                break;
            case 4: // 장비 강화
                switch (questCategory)
                {
                    case 1: // 일일
                        nowCount = UserdataContainer.instance.PlayerInfo.today_item_upgrade_count;
                        break;
                    case 2: // 주간
                        nowCount = UserdataContainer.instance.PlayerInfo.weekly_item_upgrade_count;
                        break;
                    case 3: // 계정 시작
                        nowCount = UserdataContainer.instance.PlayerInfo.total_item_upgrade_count;
                        break;
                }
                break;
            case 5: // 장비 정제.
                switch (questCategory)
                {
                    case 1: // 일일
                        nowCount = UserdataContainer.instance.PlayerInfo.today_item_purification_count;
                        break;
                    case 2: // 주간
                        nowCount = UserdataContainer.instance.PlayerInfo.weekly_item_purification_count;
                        break;
                    case 3: // 계정 시작
                        nowCount = UserdataContainer.instance.PlayerInfo.total_item_purification_count;
                        break;
                }
                break;
            case 6: // 장비 부가
                switch (questCategory)
                {
                    case 1: // 일일
                        nowCount = UserdataContainer.instance.PlayerInfo.today_item_enchant_count;
                        break;
                    case 2: // 주간
                        nowCount = UserdataContainer.instance.PlayerInfo.weekly_item_enchant_count;
                        break;
                    case 3: // 계정 시작
                        nowCount = UserdataContainer.instance.PlayerInfo.total_item_enchant_count;
                        break;
                }
                break;
            // Types 7 to 9 ignore questCategory.
            case 7: // 에픽 소지 여부
                nowCount = UserdataContainer.instance.PlayerInfo.total_epic_item_get_count;
                break;
            case 8: // 전설 소지 여부
                nowCount = UserdataContainer.instance.PlayerInfo.total_legend_item_get_count;
                break;
            case 9: // 레벨 도달
                nowCount = UserdataContainer.instance.PlayerInfo.level;
                break;
        }
        return nowCount;
    }

    public int GetCompleteCount()
    {
        // Rebuilds and re-sorts mPlayerQuestDB as a side effect. Rows already on screen are not
        // rebound.
        QuestDBRefresh();
        return mCompleteCount; 
    }
}
