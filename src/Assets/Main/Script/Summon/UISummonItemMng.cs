/*
 * Shows one boss summon entry and forwards the summon request. SetSummonInfo stores the info and
 * redraws at once, and null shows the empty placeholder. The player's boss_chapter compared with
 * boss_id decides between showing the boss's name, cost and image, or question marks with a
 * black-tinted image. OnBossSummonProc checks inventory capacity against the total equipment count
 * before asking the popup manager to start the summon.
 */
using UnityEngine;

/// <summary>
/// 보스 소환 리스트에서 출력되는 아이템 하나 하나의 정보를 관리
/// </summary>
public class UISummonItemMng : MonoBehaviour
{
    public UISummonPopUpMng mUiSummonPopUpMng;
    public GameObject mEmptyItem;
    public GameObject mShowItem;
    public UISprite mBossImage;                                        // 보스 이미지
    public UILabel mBossName;                                          // 보스 이름
    public UILabel mBattlePointText;                                   // 소환 전투력
    public UILabel mBattlePointVale;                                   // 필요 전투력
    public UILabel mNeedSealStoneCount;                                // 필요 소환서
    public UILabel mStartBntText;                                      // 시작 버튼 텍스트

    /// <summary>
    /// Null means the entry is drawn as the empty placeholder.
    /// </summary>
    private BossSummonInfo BossSummonInfo;

    // Use this for initialization
    void Start()
    {

    }

    public void SetSummonInfo(BossSummonInfo bossSummonInfo)
    {
        this.BossSummonInfo = bossSummonInfo;
        RefreshItemInfo();
    }

    public void RefreshItemInfo()
    {
        if (this.BossSummonInfo == null)
        {
            mEmptyItem.SetActive(true);
            mShowItem.SetActive(false);
        }
        else
        {
            mEmptyItem.SetActive(false);
            mShowItem.SetActive(true);
            // The same sprite name is used whether the boss is revealed or hidden; the hidden case
            // is darkened by color instead.
            mBossImage.spriteName = "boss_img_" + this.BossSummonInfo.boss_id.ToString() + "_open";
            mBattlePointText.text = Constant.LoadLanguageText("Boss_Summon_UI_1") + ":";
            // With boss_chapter 3, boss 3 is revealed and boss 4 is shown with question marks.
            if (UserdataContainer.instance.PlayerInfo.boss_chapter >= this.BossSummonInfo.boss_id)
            {
                mBossName.text = Constant.LoadLanguageText("Boss_Summon_Name_" + this.BossSummonInfo.boss_id.ToString());
                mStartBntText.text = Constant.LoadLanguageText("Boss_Summon_UI_3");
                mBattlePointVale.text = this.BossSummonInfo.battle_point.ToString();
                mNeedSealStoneCount.text = "x " + this.BossSummonInfo.need_seal_stone.ToString();
                // White tint is set explicitly so a black tint from an earlier hidden draw does
                // not stay on the image.
                mBossImage.color = new Color(1f, 1f, 1f, 1f);
            }
            else
            {
                mBossName.text = "?????";
                mStartBntText.text = Constant.LoadLanguageText("Boss_Summon_UI_4");
                mBattlePointVale.text = "???";
                mNeedSealStoneCount.text = "x ??";
                mBossImage.color = new Color(0f, 0f, 0f, 1f);
            }
        }
    }

    public void OnBossSummonProc()
    {
        // Counts every equipment entry regardless of state, for example max_inven 50 with 50 items
        // still summons.
        if (UserdataContainer.instance.PlayerInfo.max_inven >= UserdataContainer.instance.Equip.Count)
            mUiSummonPopUpMng.BossSummonStart(this.BossSummonInfo.boss_id);
        else
            mUiSummonPopUpMng.mUiMainLobbyMng.mUiMng.OnPopUpOpen(Constant.PopUpMode.NotEmptySlot, Constant.DataEvent.None, Constant.MoneyType.None, 0, 0, 0);
    }
}
