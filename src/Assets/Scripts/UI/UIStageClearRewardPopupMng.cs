using UnityEngine;

public class UIStageClearRewardPopupMng : MonoBehaviour
{
    public UIMainLobbyMng mUIMainLobbyMng;
    public UISprite mPopupBtn;                                              // 보상 수령 팝업창 버튼
    public UILabel mPopupBtnText;                                           // 보상 수령 팝업창 버튼 텍스트
    public UILabel mPopupClearInfoText;                                     // 보상 수령 팝업창 스테이지 클리어 정보 텍스트
    public UILabel mRewardGetBtnText;                                       // 보상 수령 버튼 텍스트
    public UISprite mRewardGetBtn;                                          // 보상 수령 버튼
    public UIItemDetailInfoMng mItemDetailInfo;                             // 장비 정보창
    public GameObject mRewardEffect;                                        // 획득 이펙트 오브젝트
    public Animator mEffceAnimator;                                         // 획득 이펙트 애니메이션

    private bool mGetRewardFlag;                                            // 보상 수령 가능 여부
    private Equipment mItemInfo;                                            // 획득한 아이템의 정보

    // Use this for initialization
    void Start()
    {
        InitStageReward();                                                 // 보상 수령 여부 체크        
    }

    // Update is called once per frame
    void Update()
    {
        // Polls every frame while the effect is shown. ShowGetItemInfo hides mRewardEffect, which
        // stops this from repeating only if that object is the animator's parent.
        if (mEffceAnimator.transform.parent.gameObject.activeSelf)
        {
            if (mEffceAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)      // 획득 이펙트 애니메이션 재생이 종료되면
            {
                ShowGetItemInfo();                                                      // 획득 아이템 정보창 호출        
            }
        }
    }

    /// <summary>
    /// Rewards for stages 1–9 come every stage, and from 10 on every fifth stage. A reward is
    /// claimable only once its stage is below play_chapter. For example, last 10 with play_chapter
    /// 15 targets stage 15, which is not yet claimable; play_chapter 16 makes it claimable.
    /// </summary>
    public void InitStageReward()
    {
        int nowChapter = UserdataContainer.instance.PlayerInfo.play_chapter;
        int lastGetReward = UserdataContainer.instance.PlayerInfo.last_get_stage_clear_reward;
        int clearStage = 0;
        mGetRewardFlag = false;
        if (lastGetReward < 10)
        {
            if (lastGetReward < (nowChapter - 1))
            {
                mGetRewardFlag = true;
            }
            clearStage = lastGetReward + 1;
        }
        else
        {
            if ((lastGetReward + 5) <= (nowChapter - 1))
            {
                mGetRewardFlag = true;
            }
            clearStage = lastGetReward + 5;
        }

        mPopupBtnText.text = Constant.LoadLanguageText("UI_Reward_Popup_1");
        mRewardGetBtnText.text = Constant.LoadLanguageText("UI_Reward_Popup_5");
        if (mGetRewardFlag)
        {
            mPopupClearInfoText.text = Constant.LoadLanguageText("UI_Reward_Popup_3");
            mPopupBtn.alpha = (float)1.0;
            mRewardGetBtn.alpha = (float)1.0;
        }
        else
        {
            mPopupClearInfoText.text = clearStage.ToString() + Constant.LoadLanguageText("UI_Reward_Popup_4");
            mPopupBtn.alpha = (float)0.3;
            mRewardGetBtn.alpha = (float)0.3;
        }
    }

    public void OnRewardGetProc()
    {
        // The 0.3 alpha only dims the buttons. This flag is what stops a request when nothing is
        // claimable.
        if (mGetRewardFlag)
        {
            WWWForm fm = new WWWForm();
            // The loading overlay is shown before the request goes out.
            mUIMainLobbyMng.mUiMng.OnLoading(Constant.LodingMode.Loding, true);
            NetworkMng.instance.OnServerRequest(Constant.ServerRequestType.StageRewardGet, fm);
        }
    }

    /// <summary>
    /// 아이템 정보 확인 인풋블록 해제 및 획득 아이템의 상세 정보 출력
    /// </summary>
    private void ShowGetItemInfo()
    {
        mRewardEffect.SetActive(false);
        ShowItemDetailInfo();
    }

    private void ShowItemDetailInfo()
    {
        // Second half of the reward sequence: the input mask raised when the effect started is
        // lowered, the item details open, and the reward state is read again from PlayerInfo.
        mUIMainLobbyMng.mNotInputMask.SetActive(false);
        mItemDetailInfo.gameObject.SetActive(true);
        mItemDetailInfo.SetItemDetailInfo(mItemInfo, null, Constant.EquipState.Temp, false);
        InitStageReward();
    }

    /// <summary>
    /// First half of the reward sequence: stores the item and blocks input while the effect plays.
    /// Update finishes the sequence when the animation ends.
    /// </summary>
    private void ShowItemDetailInfo(Equipment itemInfo)
    {
        mItemInfo = itemInfo;
        SoundMng.instance.PlayEfx(Constant.SoundType.UIPurification);
        mUIMainLobbyMng.mNotInputMask.SetActive(true);
        mRewardEffect.SetActive(true);                                           // 아이템 획득 이펙트 출력
    }


    /// <summary>
    /// 아이템 정보 확인
    /// </summary>
    public void OnShowGetReward()
    {
        // The item shown is the PlayerEquipment entry at mGetItemInvenNo.
        ShowItemDetailInfo(UserdataContainer.instance.PlayerEquipment[UserdataContainer.instance.mGetItemInvenNo]);
    }

    /// <summary>
    /// 아이템 상세 정보 확인 창 닫기
    /// </summary>
    public void CloseItemInfo()
    {
        mItemDetailInfo.gameObject.SetActive(false);
    }
}
