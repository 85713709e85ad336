/*
 * Shows one ranking row, either for a list entry or for the player's own rank. SetRankInfo stores
 * the RankInfo and redraws at once. A null entry swaps in the empty placeholder object. Otherwise
 * the active object gets the nickname, rank text, grade icon and colour, plus the score, time or
 * level fields picked by rank_type. ShowUserEquipInfo hands the stored entry's user_no back to the
 * owning UIRankPopupMng.
 */
using UnityEngine;

public class UIRankListItem : MonoBehaviour {

    public UIRankPopupMng mUiRankPopUpMng;
    public GameObject mEmptyItem;
    public GameObject mActiveItem;

    public UISprite mRankImg;
    public UILabel mUserNickname;
    public UILabel mUserRank;

    
    public UILabel mUserClearFloorText;
    public UILabel mUserClearFloorValue;
    public UILabel mUserClearTimeText;
    public UILabel mUserClearTimeValue;
    public UILabel mUserLevelText;
    public UILabel mUserLevelValue;
    public UILabel mUserCompleteTime;

    /// <summary>
    /// Optional: RefreshRankInfo writes its text only when this reference is assigned.
    /// </summary>
    public UILabel mShowEquipText;

    /// <summary>
    /// Entry currently shown; null means the row is an empty placeholder.
    /// </summary>
    RankInfo mRankInfo;


    public void SetRankInfo(RankInfo rankInfo)
    {
        mRankInfo = rankInfo;
        RefreshRankInfo();
    }

    void RefreshRankInfo()
    {
        if (mRankInfo == null)
        {
            mEmptyItem.SetActive(true);
            mActiveItem.SetActive(false);
        }
        else
        {
            mEmptyItem.SetActive(false);
            mActiveItem.SetActive(true);

            mUserNickname.text = mRankInfo.user_nickname;
            // Unity object comparison, so a row prefab without this label skips the text instead
            // of failing.
            if(mShowEquipText)
            {
                mShowEquipText.text = Constant.LoadLanguageText("RankPopup_10");
            }

            // A rank_no of 0 is shown as a dash instead of a number, and it still falls to the
            // last branch below and gets the fourth grade icon.
            if (mRankInfo.rank_no == 0)
            {
                mUserRank.text = "-";
            }
            else
            {
                mUserRank.text = mRankInfo.rank_no.ToString();
            }
            if (mRankInfo.rank_no == 1)
            {
                mRankImg.spriteName = "icon_grade1";
                // Colour channels are written as 0-255 values divided by 255 because Color takes
                // floats in the 0-1 range.
                mUserRank.color = new Color(219.0f / 255.0f, 185.0f / 255.0f, 101.0f / 255.0f);
            }
            else if (mRankInfo.rank_no == 2)
            {
                mRankImg.spriteName = "icon_grade2";
                mUserRank.color = new Color(159.0f / 255.0f, 159.0f / 255.0f, 159.0f / 255.0f);
            }
            else if (mRankInfo.rank_no == 3)
            {
                mRankImg.spriteName = "icon_grade3";
                mUserRank.color = new Color(158.0f / 255.0f, 138.0f / 255.0f, 95.0f / 255.0f);
            }
            else 
            {
                mRankImg.spriteName = "icon_grade4";
                mUserRank.color = new Color(230.0f / 255.0f, 230.0f / 255.0f, 230.0f / 255.0f);
            }

            // rank_type 1 and 2 share the score and time layout and differ only in the caption
            // key. Type 3 shows battle_score under the level caption. Any other value leaves label
            // visibility as the previous entry left it.
            if(mRankInfo.rank_type == 1)
            {
                mUserClearFloorText.text = Constant.LoadLanguageText("RankPopup_5");
                mUserClearFloorValue.text = mRankInfo.battle_score.ToString();
                mUserClearTimeText.text = Constant.LoadLanguageText("RankPopup_8");
                mUserClearTimeValue.text = mRankInfo.battle_time.ToString();
                mUserClearFloorText.gameObject.SetActive(true);
                mUserClearFloorValue.gameObject.SetActive(true);
                mUserClearTimeText.gameObject.SetActive(true);
                mUserClearTimeValue.gameObject.SetActive(true);

                mUserLevelText.gameObject.SetActive(false);
                mUserLevelValue.gameObject.SetActive(false);
            }
            else if(mRankInfo.rank_type == 2)
            {
                mUserClearFloorText.text = Constant.LoadLanguageText("RankPopup_6");
                mUserClearFloorValue.text = mRankInfo.battle_score.ToString();
                mUserClearTimeText.text = Constant.LoadLanguageText("RankPopup_8");
                mUserClearTimeValue.text = mRankInfo.battle_time.ToString();
                mUserClearFloorText.gameObject.SetActive(true);
                mUserClearFloorValue.gameObject.SetActive(true);
                mUserClearTimeText.gameObject.SetActive(true);
                mUserClearTimeValue.gameObject.SetActive(true);

                mUserLevelText.gameObject.SetActive(false);
                mUserLevelValue.gameObject.SetActive(false);
            }
            else if(mRankInfo.rank_type == 3)
            {
                mUserLevelText.text = Constant.LoadLanguageText("RankPopup_7");
                mUserLevelValue.text = mRankInfo.battle_score.ToString();
                mUserLevelText.gameObject.SetActive(true);
                mUserLevelValue.gameObject.SetActive(true);

                mUserClearFloorText.gameObject.SetActive(false);
                mUserClearFloorValue.gameObject.SetActive(false);
                mUserClearTimeText.gameObject.SetActive(false);
                mUserClearTimeValue.gameObject.SetActive(false);
            }

        }
    }

    /// <summary>
    /// Needs a non-null mRankInfo, so it only works on a row that currently shows an entry.
    /// </summary>
    public void ShowUserEquipInfo()
    {
        mUiRankPopUpMng.ShowUserEquipInfoProc(mRankInfo.user_no);
    }
}
