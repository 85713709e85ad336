/*
 * Runs the lobby (camp) screen. On Start it wires each menu button and NPC to a handler and
 * translates the labels. It also sets the mail and quest alarm icons and may open the stage-reward
 * popup or schedule the tutorial. Most handlers only toggle a popup object or forward to UIMng.
 * Game starts and the daily-dungeon reset build a WWWForm and send it through NetworkMng with the
 * loading screen shown. The toast message is driven by ShowToastMessage, DelayToastMessageFlag and
 * FadeInToastMessage, which share mToastMessageFlag and the widget's alpha.
 */
using UnityEngine;
using DG.Tweening;

public class UIMainLobbyMng : MonoBehaviour
{
    public UIMng mUiMng;
    public UIMailPopUpMng mUiMailPopUpMng;
    public UIQuestPopUpMng mUiQuestPopUpMng;
    public UIOptionMng mUiOptionMng;
    public UIStageClearRewardPopupMng mUiStageClearRewardPopupMng;
    public UILanguageOptionMng mUiLanguageOptionMng;
    //Button
    public UIButton mOpenEnchant;
    public UIButton mOpenSmith;
    public UIButton mOpenSkill;
    public UIButton mOpenPurify;
    public UIButton mOpenShop;
    public UIButton mGameStart;
    public UIButton mGameStartBoss;
    public UIButton mMail;
    public UIButton mQuest;
    public UIButton mOption;
    public UIButton mRank;
    public UIButton mTip;

    public UIButton mNpcSmith;
    public UIButton mNpcShopper;
    public UIButton mNpcPurificator;
    public UIButton mNpcSkillMaster;
    public UIButton mNpcMagician;
    public UIButton mPlayer;

    public UIButton mCouponUse;

    public GameObject mMailObj;
    public GameObject mQuestObj;

    public GameObject mNotInputMask;
    public GameObject mBossPopup;
    public GameObject mOptionPopup;
    public GameObject mStageChoicePopup;

    public GameObject mCouponUsePopup;
    public GameObject mStageClearRewardPopup;

    public GameObject mMailAlarm;
    public GameObject mQuestAlarm;

    public GameObject mAdvertIcon;

    public UISprite mDailyRewardComponuntImg;
    public GameObject mDailyDungeonClearImg;
    public GameObject mLanguagePopup;

    public UILabel mTextGameStart;
    public UILabel mTextBosstart;
    public UILabel mTextEnchant;
    public UILabel mTextSmith;
    public UILabel mTextSkillManager;
    public UILabel mTextPurification;
    public UILabel mTextShop;
    public UILabel mTextMailTitle;
    public UILabel mTextMailAllGetBtn;
    public UILabel mTextQuestTitle;
    public UILabel mTextCouponText;
    public UILabel mStageTitleDaily;
    public UILabel mStageTitleNormal;
    public UILabel mDailyDungeonTitleText;
    public UILabel mDailyDungeonRewardText;
    public UILabel mDailyDungeonStartBtnText;

    public UILabel mLanguageText;


    /// <summary>
    /// Set by SetSummonBossId and checked by BossSummonProc, which accepts only 1 to 21.
    /// </summary>
    private int mSelectBossId;

    /// <summary>
    /// True while the toast is fading out; set by the delayed DelayToastMessageFlag and cleared
    /// when the fade finishes.
    /// </summary>
    private bool mToastMessageFlag;
    public UIWidget mToastMessage;
    public UILabel mToastMessageText;
    /// <summary>
    /// Index of the next tip key, cycled 0 to 8 by OnOpenTip.
    /// </summary>
    public int mToastTempIdx;
    

    // Use this for initialization
    private void Start()
    {
        // Buttons are wired first, so every handler is in place before any popup can open.
        CampUiInit();
        TextSetting();
        // GetMailCount refreshes the mail popup's data from UserdataContainer, so this works
        // before the mail popup has ever been opened.
        MailAlaramCheck();
        QuestAlarmCheck();
        mToastTempIdx = 0;

        AdvertShowFlag();

        // The tutorial starts 2 s later through Invoke by name, so StartTutorial must keep that
        // exact name.
        if (DataMng.instance.GetTutorial())
        {
            Invoke("StartTutorial", 2.0f);
        }

        // The nested ifs open the popup only when last_get_stage_clear_reward is below 9 and
        // play_chapter - 1 exceeds it. For example, play_chapter 4 with last reward 2 gives 3 > 2
        // and opens it; last reward 3 does not.
        if(UserdataContainer.instance.PlayerInfo.last_get_stage_clear_reward <9)
        if (UserdataContainer.instance.PlayerInfo.play_chapter - 1 > UserdataContainer.instance.PlayerInfo.last_get_stage_clear_reward)
        {
                OpenStageRewardPopup();
        }
    }

    /// <summary>
    /// TextSetting runs on every enable as well as in Start. The first eleven labels are looked up
    /// using their own current text as the key.
    /// </summary>
    void OnEnable()
    {
        TextSetting();
    }
    

    // Update is called once per frame
    void Update ()
    {
        // The toast fade advances once per frame.
        FadeInToastMessage();
    }

    /// <summary>
    /// Invoked by name from Start; starts stage 1 with boss level 0.
    /// </summary>
    private void StartTutorial()
    {
        OnInGameSetting(1, 0);
    }

    /// <summary>
    /// Once the flag is set, alpha drops by deltaTime each frame. From 1.0 it falls below 0.1 after
    /// about 0.9 s, then snaps to 0 and clears the flag, which lets ShowToastMessage run again.
    /// </summary>
    private void FadeInToastMessage()
    {
        if (mToastMessageFlag)
        {
            if (mToastMessage.color.a > 0.1f)
            {
                mToastMessage.alpha -= Time.deltaTime;
            }
            else
            {
                mToastMessageFlag = false;
                mToastMessage.alpha = 0.0f;
            }
        }
    }

    /// <summary>
    /// Starts only when no fade is running and alpha is exactly 0, so a request during an active
    /// toast is dropped. The toast appears at full alpha at y 340 and glides to y 380 over 3 s. The
    /// fade begins after 2 s.
    /// </summary>
    private void ShowToastMessage(string textId)
    {
        if (!mToastMessageFlag && mToastMessage.alpha == 0.0f)
        {
            mToastMessageText.text = Constant.LoadLanguageText(textId);
            mToastMessage.alpha = 1.0f;
            mToastMessage.gameObject.transform.localPosition = new Vector3(0, 340, 0);
            mToastMessage.gameObject.transform.DOLocalMove(new Vector3(0, 380, 0), 3.0f, true);
            // Called by name, so DelayToastMessageFlag must keep that name.
            Invoke("DelayToastMessageFlag", 2.0f);
        }
    }

    private void DelayToastMessageFlag()
    {
        mToastMessageFlag = true;
    }

    //캠프씬 UI초기화
    private void CampUiInit()
    {
        // The buttons are wired only when UIMng holds a lobby reference.
        if (mUiMng.mUiMainLobby != null)
        {
            UIButtonSetting();
        }

    }

    //캠프씬 버튼 초기화
    private void UIButtonSetting()
    {
        // Each list is cleared before adding, so running this again does not stack duplicate
        // handlers. Each NPC button shares a handler with its menu button.
        mOpenEnchant.onClick.Clear();
        mOpenEnchant.onClick.Add(new EventDelegate(OnOpenShopMagicEnchant));
        mNpcMagician.onClick.Clear();
        mNpcMagician.onClick.Add(new EventDelegate(OnOpenShopMagicEnchant));

        mOpenSmith.onClick.Clear();
        mOpenSmith.onClick.Add(new EventDelegate(OnOpenSmith));
        mNpcSmith.onClick.Clear();
        mNpcSmith.onClick.Add(new EventDelegate(OnOpenSmith));

        mOpenSkill.onClick.Clear();
        mOpenSkill.onClick.Add(new EventDelegate(OnOpenSkillManage));
        mNpcSkillMaster.onClick.Clear();
        mNpcSkillMaster.onClick.Add(new EventDelegate(OnOpenSkillManage));

        mOpenPurify.onClick.Clear();
        mOpenPurify.onClick.Add(new EventDelegate(OnOpenItemPurify));
        mNpcPurificator.onClick.Clear();
        mNpcPurificator.onClick.Add(new EventDelegate(OnOpenItemPurify));

        mOpenShop.onClick.Clear();
        mOpenShop.onClick.Add(new EventDelegate(OnOpenShop));
        mNpcShopper.onClick.Clear();
        mNpcShopper.onClick.Add(new EventDelegate(OnOpenShop));

        mPlayer.onClick.Clear();
        mPlayer.onClick.Add(new EventDelegate(OnOpenInventory));

        mGameStart.onClick.Clear();
        mGameStart.onClick.Add(new EventDelegate(OnInGameStart));
        mGameStartBoss.onClick.Clear();
        mGameStartBoss.onClick.Add(new EventDelegate(OnOpenBossPopUp));

        mMail.onClick.Clear();
        mMail.onClick.Add(new EventDelegate(OnOpenMail));
        mQuest.onClick.Clear();
        mQuest.onClick.Add(new EventDelegate(OnOpenQuest));

        mOption.onClick.Clear();
        mOption.onClick.Add(new EventDelegate(OnOpenOption));
        mRank.onClick.Clear();
        mRank.onClick.Add(new EventDelegate(OnOpenRank));
        mTip.onClick.Clear();
        mTip.onClick.Add(new EventDelegate(OnLobbyHelpPopupOpen));

        mCouponUse.onClick.Clear();
        mCouponUse.onClick.Add(new EventDelegate(OnCouponUsePopupOpen));

        // NPC and player positions are set last, after all handlers are in place.
        UIPositionInit();



    }

    private void UIPositionInit()
    {
        // A result of 2 uses the higher set of y positions; any other value uses the lower set.
        if (Constant.CheckScreenSize() == 2)
        {
            mNpcSmith.gameObject.transform.localPosition = new Vector3(-190, 1000, 0);
            mNpcShopper.gameObject.transform.localPosition = new Vector3(240, 1050, 0);
            mNpcPurificator.gameObject.transform.localPosition = new Vector3(240, 460, 0);
            mNpcSkillMaster.gameObject.transform.localPosition = new Vector3(-240, 475, 0);
            mNpcMagician.gameObject.transform.localPosition = new Vector3(155, 755, 0);
            mPlayer.gameObject.transform.localPosition = new Vector3(-120, 720, 0);
        }
        else
        {
            mNpcSmith.gameObject.transform.localPosition = new Vector3(-190, 830, 0);
            mNpcShopper.gameObject.transform.localPosition = new Vector3(240, 890, 0);
            mNpcPurificator.gameObject.transform.localPosition = new Vector3(240, 410, 0);
            mNpcSkillMaster.gameObject.transform.localPosition = new Vector3(-240, 410, 0);
            mNpcMagician.gameObject.transform.localPosition = new Vector3(155, 650, 0);
            mPlayer.gameObject.transform.localPosition = new Vector3(-150, 610, 0);
        }
    }

    public void TextSetting()
    {
        mTextGameStart.text = Constant.LoadLanguageText(mTextGameStart.text);
        mTextBosstart.text = Constant.LoadLanguageText(mTextBosstart.text);
        mTextEnchant.text = Constant.LoadLanguageText(mTextEnchant.text);
        mTextSmith.text = Constant.LoadLanguageText(mTextSmith.text);
        mTextSkillManager.text = Constant.LoadLanguageText(mTextSkillManager.text);
        mTextPurification.text = Constant.LoadLanguageText(mTextPurification.text);
        mTextShop.text = Constant.LoadLanguageText(mTextShop.text);
        mTextMailTitle.text = Constant.LoadLanguageText(mTextMailTitle.text);
        mTextMailAllGetBtn.text = Constant.LoadLanguageText(mTextMailAllGetBtn.text);
        mTextQuestTitle.text = Constant.LoadLanguageText(mTextQuestTitle.text);
        mTextCouponText.text = Constant.LoadLanguageText(mTextCouponText.text);
        mStageTitleDaily.text = Constant.LoadLanguageText("UI_StageChoice_6");
        mStageTitleNormal.text = Constant.LoadLanguageText("UI_StageChoice_7");
        mLanguageText.text = Constant.LoadLanguageText("UI_LanguageSelect_1");

        // Keys append the day index from GetDayOfWeek. For example, Wednesday (2) gives
        // "UI_StageChoice_12" for the title and "UI_StageChoice_22" for the reward.
        mDailyDungeonTitleText.text = Constant.LoadLanguageText("UI_StageChoice_1" + GetDayOfWeek().ToString());
        mDailyDungeonRewardText.text = Constant.LoadLanguageText("UI_StageChoice_2" + GetDayOfWeek().ToString()) + " " + Constant.LoadLanguageText("UI_StageChoice_8");
        mDailyDungeonStartBtnText.text = Constant.LoadLanguageText("UI_StageChoice_2");

        // The sprite uses the day index plus one, so Wednesday shows "item_rune03".
        mDailyRewardComponuntImg.spriteName = "item_rune0" + (GetDayOfWeek() + 1).ToString();

        // When the flag is 0 and the current time is past now_time plus daily_dungeon_left_time
        // seconds, the shared PlayerInfo flag is set to 1 locally. 1 is the state
        // OoDailyDungeonGameSetting allows to start.
        if (UserdataContainer.instance.PlayerInfo.daily_dungeon_flag == 0 && System.DateTime.Now > UserdataContainer.instance.PlayerInfo.now_time.AddSeconds(UserdataContainer.instance.PlayerInfo.daily_dungeon_left_time) )
        {
            UserdataContainer.instance.PlayerInfo.daily_dungeon_flag = 1;
        }

        // The clear image shows only while the flag is still 0.
        if (UserdataContainer.instance.PlayerInfo.daily_dungeon_flag == 0)
        {
            mDailyDungeonClearImg.SetActive(true);
        }
        else
        {
            mDailyDungeonClearImg.SetActive(false);
        }
    }
    //////////////////////////////////////////////////////////////////////////////
    //캠프 UI버튼 이벤트
    //////////////////////////////////////////////////////////////////////////////

    private int GetDayOfWeek()
    {
        // Maps Monday to 0 through Sunday to 6, unlike System.DayOfWeek where Sunday is 0.
        int tempDay = 0;

        switch (System.DateTime.Now.DayOfWeek)
        {
            case System.DayOfWeek.Monday:
                tempDay = 0;
                    break;
            case System.DayOfWeek.Tuesday:
                tempDay = 1;
                break;
            case System.DayOfWeek.Wednesday:
                tempDay = 2;
                break;
            case System.DayOfWeek.Thursday:
                tempDay = 3;
                break;
            case System.DayOfWeek.Friday:
                tempDay = 4;
                break;
            case System.DayOfWeek.Saturday:
                tempDay = 5;
                break;
            case System.DayOfWeek.Sunday:
                tempDay = 6;
                break;
        }

        return tempDay;
    }
  
    //인벤토리 열기
    public void OnOpenInventory()
    {
        mUiMng.OnOpenInventory();
    }

    //상점-마법서 열기
    public void OnOpenShopMagicEnchant()
    {
        mUiMng.OpenShop(Constant.ShopMode.MagicEnchantMode);
    }

    //상점-대장간 열기
    public void OnOpenSmith()
    {
        mUiMng.OpenShop(Constant.ShopMode.SmithMode);
    }

    //상점-스킬 관리 열기
    public void OnOpenSkillManage()
    {
        mUiMng.OpenShop(Constant.ShopMode.SkillManagerMode);
    }

    //상점-아이템 정제 열기
    public void OnOpenItemPurify()
    {
        mUiMng.OpenShop(Constant.ShopMode.ItemPurify);
    }

    //상점 열기
    public void OnOpenShop()
    {
        mUiMng.OpenShop(Constant.ShopMode.ShopMode);
    }

    //우편함 버튼
    public void OnOpenMail()
    {
        // Activating the mail object lets the popup's Start build and fill the list on first open.
        SoundMng.instance.PlayEfx(Constant.SoundType.UIButton);
        mMailObj.SetActive(true);
    }

    //퀘스트 버튼
    public void OnOpenQuest()
    {
        SoundMng.instance.PlayEfx(Constant.SoundType.UIButton);
        mQuestObj.SetActive(true);
    }

    //옵션 버튼
    public void OnOpenOption()
    {
        SoundMng.instance.PlayEfx(Constant.SoundType.UIButton);
        mOptionPopup.SetActive(true);
    }

    //Tip 버튼
    public void OnOpenTip()
    {
        // The index advances even when ShowToastMessage drops the request, and wraps from 8 back
        // to 0, so tips "Tip_0" to "Tip_8" are used.
        ShowToastMessage("Tip_" + mToastTempIdx);
        mToastTempIdx++;

        if (mToastTempIdx > 8)
        {
            mToastTempIdx = 0;
        }
                
    }

    //캠프씬 유저 랭킹 버튼
    public void OnOpenRank()
    {
        mUiMng.OnRankPopupOpen();
    }


    //우편함 닫기
    public void OnCloseMail()
    {
        SoundMng.instance.PlayEfx(Constant.SoundType.UIButton);
        mMailObj.SetActive(false);
    }

    //퀘스트 창 닫기
    public void OnCloseQuest()
    {
        SoundMng.instance.PlayEfx(Constant.SoundType.UIButton);
        mQuestObj.SetActive(false);
    }

    //보스소환 팝업 닫기
    public void OnCloseBossPopup()
    {
        SoundMng.instance.PlayEfx(Constant.SoundType.UIButton);
        mBossPopup.SetActive(false);
    }

    //옵션 창 닫기
    public void OnCloseOptionPopup()
    {
        SoundMng.instance.PlayEfx(Constant.SoundType.UIButton);
        mOptionPopup.SetActive(false);
    }

    //스테이지 선택 팝업 닫기
    public void OnCloseStageChoicePopup()
    {
        SoundMng.instance.PlayEfx(Constant.SoundType.UIButton);
        mStageChoicePopup.SetActive(false);
    }


    //인게임씬 시작
    public void OnInGameStart()
    {
        // Only opens the stage chooser; the server request is sent by OnInGameSetting.
        mStageChoicePopup.SetActive(true);
    }

    //임시 팝업창
    public void OnPopupOpen()
    {
        mUiMng.OnPopUpOpen(1, Constant.DataEvent.None, Constant.MoneyType.None, 0,0, 0);
    }

    //인게임씬 서버 통신
    public void OnInGameSetting(int stageNo, int bossLevel)
    {
        // The input mask is raised before the request is sent; NotInputMaskControl is the public
        // way to change it.
        mNotInputMask.SetActive(true);

        WWWForm Common = new WWWForm();
        // The normal path sends game_mode 1; the daily dungeon path sends 3 with stage 1 and boss
        // level 0.
        Common.AddField("game_mode", 1);
        Common.AddField("play_stage", stageNo);
        Common.AddField("boss_summon_level", bossLevel);

        mUiMng.OnLoading(Constant.LodingMode.Loding, true);

        //서버로 처리 요청.
        NetworkMng.instance.OnServerRequest(Constant.ServerRequestType.GameStart, Common);
    }

    public void OoDailyDungeonGameSetting()
    {
        // The daily dungeon starts only with flag 1. Otherwise popup 49 is opened with Gem and
        // 300, the same amount OnDailyDungeonReset checks.
        if(UserdataContainer.instance.PlayerInfo.daily_dungeon_flag == 1)
        {
            mNotInputMask.SetActive(true);

            WWWForm Common = new WWWForm();
            Common.AddField("game_mode", 3);
            Common.AddField("play_stage", 1);
            Common.AddField("boss_summon_level", 0);

            mUiMng.OnLoading(Constant.LodingMode.Loding, true);

            //서버로 처리 요청.
            NetworkMng.instance.OnServerRequest(Constant.ServerRequestType.GameStart, Common);
        }
        else
        {
            mUiMng.OnPopUpOpen(49, Constant.DataEvent.None, Constant.MoneyType.Gem, 300, 0, 0);
        }

        
    }

    public void OnDailyDungeonReset()
    {
        // Gems are checked locally against 300 before an empty form is sent; with fewer gems,
        // popup 4 opens and nothing is sent.
        if (UserdataContainer.instance.PlayerInfo.gem >= 300)
        {
            WWWForm Common = new WWWForm();
            mUiMng.OnLoading(Constant.LodingMode.Loding, true);
            NetworkMng.instance.OnServerRequest(Constant.ServerRequestType.DailyDungeonReset, Common);
        }
        else
        {
            mUiMng.OnPopUpOpen(4, Constant.DataEvent.None, Constant.MoneyType.None, 0, 0, 0);
        }
        
    }

    //우편함 닫기
    public void CloseMailBox()
    {
        SoundMng.instance.PlayEfx(Constant.SoundType.UIButton);
        mMailObj.SetActive(false);
    }

    //캠프씬 터치방자처리
    public void NotInputMaskControl(bool activeFlag)
    {
        mNotInputMask.SetActive(activeFlag);
    }

    //캠프씬 보스 소환 팝업 오픈
    public void OnOpenBossPopUp()
    {
        SoundMng.instance.PlayEfx(Constant.SoundType.UIButton);
        mBossPopup.SetActive(true);
    }

    //캠프씬 보스 소환 처리
    public void BossSummonProc()
    {
        // Ids outside 1 to 21 are rejected with popup 17. During the tutorial, popup 22 opens
        // instead of a start. Otherwise the game starts with stage 0 and the boss id as the summon
        // level.
        if (mSelectBossId == 0 || mSelectBossId > 21 )
        {
            mUiMng.OnPopUpOpen(17, Constant.DataEvent.None, Constant.MoneyType.None, 0, 0, 0);
        }
        else
        {
            if (DataMng.instance.GetTutorial())
            {
                mUiMng.OnPopUpOpen(22, Constant.DataEvent.None, Constant.MoneyType.None, 0, 0, 0);
            }
            else
            {
                OnInGameSetting(0, mSelectBossId);
            }
            
        }

       
    }

    //캠프씬 보스 소환 레벨 설정
    public void SetSummonBossId(int summonBossId)
    {
        mSelectBossId = summonBossId;
    }

    //캠프씬 옵션창-계정연동 팝업 쪽 처리
    public void OnAccountLinkProc()
    {
        mUiOptionMng.AccountLinkProc();
    }

    //광고 버튼 클릭
    public void OnAdvertClick()
    {
        mUiMng.AdvertStart(1);
    }

    //우편함 알림
    public void MailAlaramCheck()
    {
        // GetMailCount re-reads the shared message dictionary, so the alarm follows its current
        // size.
        if (mUiMailPopUpMng.GetMailCount() > 0)
        {
            mMailAlarm.SetActive(true);
        }
        else
        {
            mMailAlarm.SetActive(false);
        }
    }

    //퀘스트 알림
    public void QuestAlarmCheck()
    {
        // The quest alarm shows while at least one quest reports complete.
        if (mUiQuestPopUpMng.GetCompleteCount() > 0)
        {
            mQuestAlarm.SetActive(true);
        }
        else
        {
            mQuestAlarm.SetActive(false);
        }
    }

    //로비 도움말
    public void OnLobbyHelpPopupOpen()
    {
        mUiMng.OpenHelpPopup(1);
    }
    
    //쿠폰 사용 팝업 
    private void OnCouponUsePopupOpen()
    {
        mCouponUsePopup.SetActive(true);
    }

    public void AdvertShowFlag()
    {
        // Hidden first, then shown only when advert_flag is exactly 1.
        mAdvertIcon.SetActive(false);
        if(UserdataContainer.instance.PlayerInfo.advert_flag == 1)
        {
            mAdvertIcon.SetActive(true);
        }
    }

    public void OpenStageRewardPopup()
    {
        mStageClearRewardPopup.SetActive(true);
    }

    public void CloseStageRewardPopup()
    {
        mStageClearRewardPopup.SetActive(false);
    }

    public void OpenLanguageChangePopup()
    {
        mLanguagePopup.SetActive(true);
    }
}
