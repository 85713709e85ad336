/*
 * Builds the stage selection popup as a recycled scroll list. On Start, StageDBInit collects the
 * stages the player has reached, and then PopupListInit creates a fixed pool of row objects under
 * the wrap content. PopupListInit also registers SetStageChoiceItems, which the wrap content calls
 * to bind stage data to whichever row it moves into place. The data list must be filled before
 * PopupListInit runs, because the scroll bounds are computed from its count. Rows map to data
 * through the absolute value of the wrap content's non-positive real index.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 스테이지 선택 팝업 UI를 관리하는 클래스
/// </summary>
public class UIStageChoicePopupMng : MonoBehaviour
{
    public UIMainLobbyMng mUiMainLobbyMng;
    public UILabel mPopUpTitle;                                         // 팝업 타이틀
    public UIScrollView mStageChoiceScrollView;                          // 스크롤 뷰
    public UIWrapContent mStageChoiceWrapContent;                        // 스크롤 뷰의 랩 컨텐츠, 스크롤 뷰 아이템들의 정보를 관리함
    public GameObject mStageChoiceItem;                                  // 스테이지 선택 아이템 오브젝트
    public UILabel mStageNoti;

    private int mItemNowRowCount;

    /// <summary>
    /// Pool of instantiated row objects; their number stays fixed however many stages exist.
    /// </summary>
    private List<GameObject> mStageChoiceList = new List<GameObject>();  // 화면 출력용 리스트
    /// <summary>
    /// Stages with stage_no up to play_chapter, in reverse of metadata order.
    /// </summary>
    private List<StageInfo> mStageChoiceDB = new List<StageInfo>();      // 플레이 가능한 스테이지 정보

    /// <summary>
    /// Size of the row pool created by PopupListInit.
    /// </summary>
    private int mItemDefaultRowCount = 8;

    // Use this for initialization
    void Start()
    {
        StageDBInit();
        PopupListInit();
        mStageChoiceScrollView.ResetPosition();
    }

    private void StageDBInit()
    {
        mStageChoiceDB.Clear();
        if (MetadataContainer.instance.StageInfo.Count > 0)
        {
            // Walking backwards puts the last metadata entry at index 0, for example metadata
            // stages 1 to 5 with play_chapter 3 give the list 3, 2, 1.
            for (int i = MetadataContainer.instance.StageInfo.Count - 1; i >= 0; i--)
            {
                if (MetadataContainer.instance.StageInfo[i].stage_no <= UserdataContainer.instance.PlayerInfo.play_chapter)
                {
                    mStageChoiceDB.Add(MetadataContainer.instance.StageInfo[i]);
                }
            }
        }
    }
    /// <summary>
    /// 팝업 리스트 초기 설정
    /// </summary>
    public void PopupListInit()
    {
        GameObject tempItem = null;
        mPopUpTitle.text = Constant.LoadLanguageText("UI_StageChoice_1");
        mStageNoti.text = Constant.LoadLanguageText("UI_StageChoice_5");
        int iDefaultRowCount = mItemDefaultRowCount;
        // Registered before WrapContent is called so the initial layout already binds data to
        // rows.
        mStageChoiceWrapContent.onInitializeItem = new UIWrapContent.OnInitializeItem(SetStageChoiceItems);
        mItemNowRowCount = iDefaultRowCount;

        for (int i = 0; i < iDefaultRowCount; i++)
        {
            tempItem = Instantiate(mStageChoiceItem);
            // The index suffix keeps names distinct so SortAlphabetically orders the rows by
            // creation order.
            tempItem.name = string.Format("{0}_{1}", tempItem.name, i);
            tempItem.GetComponent<UIStageChoiceItemMng>().mUiStageChoicePopupMng = this;
            Transform tr = tempItem.transform;
            // Local transform is reset after reparenting so the wrap content alone decides each
            // row's position.
            tr.parent = mStageChoiceWrapContent.transform;
            tr.localPosition = Vector3.zero;
            tr.localRotation = Quaternion.identity;
            tr.localScale = Vector3.one;
            // Every row starts as the empty placeholder until the callback binds a stage.
            tempItem.GetComponent<UIStageChoiceItemMng>().SetStageChoiceInfo(null);
            tempItem.SetActive(false);
            mStageChoiceList.Add(tempItem);
        }
        // Indices run from 0 down to minus count plus one, for example 3 stages give minIndex -2
        // and real indices 0, -1, -2.
        mStageChoiceWrapContent.minIndex = (mStageChoiceDB.Count - 1) * (-1);
        mStageChoiceWrapContent.maxIndex = 0;
        mStageChoiceWrapContent.SortAlphabetically();
        // Lays out the rows, which invokes the registered callback for each of them.
        mStageChoiceWrapContent.WrapContent(false);
    }

    /// <summary>
    /// 각각의 아이템이 보여지기 전에 호출되는 함수
    /// </summary>
    void SetStageChoiceItems(GameObject itemObj, int wrapIndex, int realIndex)
    {
        // Real index -2 becomes list index 2.
        int iIndex = Mathf.Abs(realIndex);
        // With no reachable stages, rows are left as placeholders.
        if (mStageChoiceDB.Count > 0)
        {
            UIStageChoiceItemMng itemMng = itemObj.GetComponent<UIStageChoiceItemMng>();
            // Indices past the list end are drawn empty.
            if (iIndex < mStageChoiceDB.Count)
            {
                itemMng.SetStageChoiceInfo(mStageChoiceDB[iIndex]);
            }
            else
            {
                itemMng.SetStageChoiceInfo(null);
            }
        }
    }

    public void StageStart(int summonLevel)
    {

    }
}
