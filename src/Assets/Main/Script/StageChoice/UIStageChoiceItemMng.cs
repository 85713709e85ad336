/*
 * Fills one row of the stage choice list and starts that stage when its button is pressed. The
 * popup manager passes a StageInfo to SetStageChoiceInfo, which stores it and redraws at once, and
 * a null info shows the empty placeholder instead. The player's play_chapter compared with
 * stage_no sets the row to playable, cleared or locked. OnGameStartProc checks the same condition
 * again and checks inventory room before handing the stage number to the lobby manager.
 */
using UnityEngine;

/// <summary>
/// 스테이지 선택 리스트에서 출력되는 아이템 하나 하나의 정보를 관리
/// </summary>
public class UIStageChoiceItemMng : MonoBehaviour
{
    /// <summary>
    /// Assigned by the popup's PopupListInit right after the row is instantiated, and used to reach
    /// the lobby manager.
    /// </summary>
    public UIStageChoicePopupMng mUiStageChoicePopupMng;
    public GameObject mEmptyItem;
    public GameObject mShowItem;
    public GameObject mClearIcon;
    public GameObject mArraow;
    public UILabel mStageName;                                          // 스테이지 명
    public UILabel mStartButtonText;
    public UILabel mGetGoldText;                                        // 획득 가능한 골드
    public UILabel mGetSealStoneText;                                   // 획득 가능한 실링스톤
    public UILabel mGetExpText;                                         // 획득 가능한 경험치

    public BoxCollider mStartButtonCollider;

    /// <summary>
    /// Null means this row is drawn as the empty placeholder.
    /// </summary>
    private StageInfo mStageChoiceInfo;

    public void SetStageChoiceInfo(StageInfo stageChoiceInfo)
    {
        mStageChoiceInfo = stageChoiceInfo;
        RefreshItemInfo();
    }

    public void RefreshItemInfo()
    {
        if (mStageChoiceInfo == null)
        {
            mEmptyItem.SetActive(true);
            mShowItem.SetActive(false);
        }
        else
        {
            mEmptyItem.SetActive(false);
            mShowItem.SetActive(true);
            // Icon, arrow and collider are reset first because the same row object is redrawn for
            // different stages, and older state would otherwise persist.
            mClearIcon.SetActive(false);
            mArraow.SetActive(false);
            if (!mStartButtonCollider.enabled)
                mStartButtonCollider.enabled = true;
            mStageName.text = Constant.LoadLanguageText("UI_StageChoice_4") + " " + mStageChoiceInfo.stage_no.ToString();
            // With play_chapter 5: stage 3 is playable with arrow and clear icon, stage 5 is
            // playable with arrow only, and stage 6 is locked, greyed and unclickable.
            if (UserdataContainer.instance.PlayerInfo.play_chapter >= mStageChoiceInfo.stage_no)
            {
                mStartButtonText.text = Constant.LoadLanguageText("UI_StageChoice_2");
                mStartButtonText.color = new Color(1f, 0.6f, 0.6f, 1f);
                mArraow.SetActive(true);
                if (UserdataContainer.instance.PlayerInfo.play_chapter > mStageChoiceInfo.stage_no)
                {
                    mClearIcon.SetActive(true);
                }
            }
            else
            {
                mStartButtonCollider.enabled = false;
                mStartButtonText.color = new Color(0.57f, 0.57f, 0.57f, 1f);
                mStartButtonText.text = Constant.LoadLanguageText("UI_StageChoice_3");
            }
            mGetGoldText.text = mStageChoiceInfo.clear_gold.ToString();
            mGetSealStoneText.text = mStageChoiceInfo.clear_sealstone.ToString();
            mGetExpText.text = "Exp " + mStageChoiceInfo.clear_exp.ToString();
        }
    }

    public void OnGameStartProc()
    {
        // Counts only equipment whose state is above zero.
        int itemCount = 0;
        for (int i = 0; i < UserdataContainer.instance.Equip.Count; i++)
        {
            if (UserdataContainer.instance.Equip[i].state > 0)
            {
                itemCount++;
            }
        }
        if (UserdataContainer.instance.PlayerInfo.play_chapter >= mStageChoiceInfo.stage_no)
        {
            // Equal counts still pass, for example max_inven 30 with 30 counted items starts the
            // stage, while 31 opens the slot popup.
            if (UserdataContainer.instance.PlayerInfo.max_inven >= itemCount)
            {
                mUiStageChoicePopupMng.mUiMainLobbyMng.OnInGameSetting(mStageChoiceInfo.stage_no, 0);
            }
            else
            {
                mUiStageChoicePopupMng.mUiMainLobbyMng.mUiMng.OnPopUpOpen(Constant.PopUpMode.NotEmptySlot, Constant.DataEvent.None, Constant.MoneyType.None, 0, 0, 0);
            }
        }
    }
}
