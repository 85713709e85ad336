/*
 * Draws one quest row. With no quest it shows the empty placeholder; otherwise it shows the
 * category, title, up to three rewards and either a progress bar or a completion button.
 * SetQuestInfo stores the quest and redraws the row, and the completion button hands the quest
 * number to the quest popup manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIQuestItemMng : MonoBehaviour {
	public UIQuestPopUpMng mUiQuestPopUpMng;
	public GameObject mExists;
	public GameObject mNotExists;
	public UILabel mQuestTypeText;
	public UILabel mQuestTitle;
	public UIProgressBar mProgressBar;
	public UILabel mProgressBarText;
	public GameObject mCompleteBtn;
	public UILabel mCompleteBtnText;
	public UISprite mReward1;
	public UILabel mReward1Count;
	public UISprite mReward2;
	public UILabel mReward2Count;
	public UISprite mReward3;
	public UILabel mReward3Count;

	private QuestInfo mQuestInfo;

    private void Start() {
        
    }

    public void SetQuestInfo(QuestInfo questInfo) {
		mQuestInfo = questInfo;
		RefreshQuestInfo();
	}

	/// <summary>
	/// Null switches the row to the placeholder, so the same row can stand for an empty slot.
	/// </summary>
	private void RefreshQuestInfo() {
		if(mQuestInfo == null) {
			mExists.SetActive(false);
			mNotExists.SetActive(true);
		} else {
			mExists.SetActive(true);
			mNotExists.SetActive(false);

			mQuestTypeText.text = Constant.LoadLanguageText("Quest_Type_" + mQuestInfo.quest_category.ToString());

            string TitleString = "Quest_" + mQuestInfo.quest_no.ToString();
            mQuestTitle.text = Constant.LoadLanguageText(TitleString);
            // The button text is reset to the first label before the completed-flag check, so a
            // reused row does not keep the text of an earlier claimed quest.
            mCompleteBtnText.text = Constant.LoadLanguageText("Quest_Button_1");
			// A reward type of 0 or less hides both icon and count for that slot. A positive type
			// shows its icon through SetRewardIcon and a count such as " x 100".
			if(mQuestInfo.reward_type_1 > 0) {
				SetRewardIcon(mReward1, mQuestInfo.reward_type_1);
				mReward1Count.text = " x " + mQuestInfo.reward_quantity_1.ToString();
				mReward1Count.gameObject.SetActive(true);
			} else {
				mReward1.gameObject.SetActive(false);
				mReward1Count.gameObject.SetActive(false);
			}
			if(mQuestInfo.reward_type_2 > 0) {
				SetRewardIcon(mReward2, mQuestInfo.reward_type_2);
				mReward2Count.text = " x " + mQuestInfo.reward_quantity_2.ToString();
				mReward2Count.gameObject.SetActive(true);
			} else {
				mReward2.gameObject.SetActive(false);
				mReward2Count.gameObject.SetActive(false);
			}
			if(mQuestInfo.reward_type_3 > 0) {
				SetRewardIcon(mReward3, mQuestInfo.reward_type_3);
				mReward3Count.text = " x " + mQuestInfo.reward_quantity_3.ToString();
				mReward3Count.gameObject.SetActive(true);
			} else {
				mReward3.gameObject.SetActive(false);
				mReward3Count.gameObject.SetActive(false);
			}

			mProgressBarText.text = mQuestInfo.now_count.ToString() + "/" + mQuestInfo.complete_count.ToString();
			// Once now_count reaches complete_count, the button replaces the bar: 5/5 shows the
			// button, and 3/5 shows the bar at 0.6. With complete_count 0 and a non-negative count
			// this branch is taken, so the division below never sees zero.
			if(mQuestInfo.now_count >= mQuestInfo.complete_count) {
				mProgressBar.gameObject.SetActive(false);
				mCompleteBtn.SetActive(true);
				mCompleteBtn.GetComponent<BoxCollider>().enabled = true;
				// complete_flag 2 keeps the button visible but disables its collider so it cannot
				// be clicked, and switches it to the second label.
				if(mQuestInfo.complete_flag == 2) {
					mCompleteBtn.GetComponent<BoxCollider>().enabled = false;
					mCompleteBtnText.text = Constant.LoadLanguageText("Quest_Button_2");
				}
			} else {
				mProgressBar.gameObject.SetActive(true);
                mProgressBar.value = (float)mQuestInfo.now_count / (float)mQuestInfo.complete_count;
				mCompleteBtn.SetActive(false);
			}
		}
	}

	public void GetQuestComplete() {
		// Uses the stored quest, so SetQuestInfo must first have been called with a non-null
		// quest.
		mUiQuestPopUpMng.OnGetQuestComplete(mQuestInfo.quest_no);
	}

	//1→골드, 2→젬, 3→스톤, 4→봉인석, 5→봉인석 열쇠, 6→소환석
	private void SetRewardIcon(UISprite targetObject, int rewardType) {
		// The sprite is activated first; a reward type not listed keeps the previous sprite name.
		targetObject.gameObject.SetActive(true);
		switch(rewardType) {
			case 1:
				targetObject.spriteName = "Icon_Gold";
				break;
			case 2:
				targetObject.spriteName = "Icon_Jewel";
				break;
			case 3:
				targetObject.spriteName = "Icon_Jewel";
				break;
			case 4:
				targetObject.spriteName = "SealStone";
				break;
			case 5:
				targetObject.spriteName = "icon_Key";
				break;
			case 6:
				targetObject.spriteName = "iconpostion";
				break;
		}
	}
}
