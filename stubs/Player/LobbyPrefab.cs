// The parts of the missing camp prefabs ("UIMainLobby", "UIRankPopUp", "UIDialogue") that the game's code reaches: each popup on the object the lobby opens, row prefabs with their parts under the objects that show or hide them.
using UnityEngine;
using static InventoryPrefab;

public static class LobbyPrefab
{
	public static void Build()
	{
		UIMainLobbyMng lobby = Resources.Load<GameObject>("UIMainLobby").GetComponent<UIMainLobbyMng>();
		if (lobby.mMailObj == lobby.mUiMailPopUpMng.gameObject) return;
		lobby.mMailObj = lobby.mUiMailPopUpMng.gameObject;
		lobby.mQuestObj = lobby.mUiQuestPopUpMng.gameObject;
		lobby.mOptionPopup = lobby.mUiOptionMng.gameObject;
		lobby.mStageClearRewardPopup = lobby.mUiStageClearRewardPopupMng.gameObject;
		lobby.mLanguagePopup = lobby.mUiLanguageOptionMng.gameObject;
		foreach (GameObject go in new[] { lobby.mNotInputMask, lobby.mStageChoicePopup, lobby.mBossPopup }) go.SetActive(false);

		UIMailPopUpMng mail = lobby.mUiMailPopUpMng;
		UIMailItemMng m = Row<UIMailItemMng>(mail, mail.mMailItem);
		Put(m.mExists, m.mMailTitle, m.mMailLeftTime, m.mReceiveBtn, m.mMailItemType.transform, m.mMailMoneyType.transform);
		Put(m.mMailItemType, m.mMailItemTypeName, m.mItemInfo);
		m.mItemInfo.gameObject.SetActive(true);
		foreach (UILabel count in new[] { m.mGemCount, m.mGoldCount, m.mKeyCount, m.mPotionCount, m.mSealStoneCount })
			Put(Part(m.mMailMoneyType, count.name.Replace("Count", "Icon")), count);

		UIQuestPopUpMng quest = lobby.mUiQuestPopUpMng;
		UIQuestItemMng q = Row<UIQuestItemMng>(quest, quest.mQuestItem);
		Put(q.mExists, q.mQuestTypeText, q.mQuestTitle, q.mProgressBar, q.mProgressBarText, q.mCompleteBtn.transform, q.mReward1, q.mReward1Count, q.mReward2, q.mReward2Count, q.mReward3, q.mReward3Count);
		Put(q.mCompleteBtn, q.mCompleteBtnText);

		UIStageChoicePopupMng stage = lobby.mStageChoicePopup.AddComponent<UIStageChoicePopupMng>();
		Row<UIStageChoiceItemMng>(stage, stage.mStageChoiceItem);
		UISummonPopUpMng boss = lobby.mBossPopup.AddComponent<UISummonPopUpMng>();
		Row<UISummonItemMng>(boss, boss.mSummonItem);

		UIStageClearRewardPopupMng reward = lobby.mUiStageClearRewardPopupMng;
		Put(reward.mRewardEffect, reward.mEffceAnimator);
		reward.mRewardEffect.SetActive(false);
		Put(Part(reward.gameObject, "ItemDetailPanel", false), reward.mItemDetailInfo);
		reward.mItemDetailInfo.mItemCardMng = Part(reward.mItemDetailInfo.gameObject, "mItemCardMng").AddComponent<UIItemCardMng>();

		UIRankPopupMng rank = Resources.Load<GameObject>("UIRankPopUp").GetComponent<UIRankPopupMng>();
		Row<UIRankListItem>(rank, rank.mRankItem);
		rank.mMyRankListItemMng.gameObject.SetActive(true);
		Put(rank.mRankUserInfo, rank.mEquipHead.transform, rank.mEquipChest.transform, rank.mEquipHands.transform, rank.mEquipLegs.transform, rank.mEquipNecklace.transform, rank.mEquipRing.transform, rank.mEquipAmulet.transform, rank.mEquipLeftHand.transform, rank.mEquipRightHand.transform, rank.mTargetUserNickname, rank.mTargetPlayerModel);
		rank.mTargetPlayerModel.gameObject.SetActive(true);
		rank.mRankUserInfo.SetActive(false);
		rank.mItemDetailInfo = rank.mUiItemDetailInfoMng.gameObject;
		Put(Part(rank.gameObject, "ItemDetailPanel", false), rank.mUiItemDetailInfoMng);
		rank.mItemDetailInfo.SetActive(true);

		UIDialogueMng dialogue = Resources.Load<GameObject>("UIDialogue").GetComponent<UIDialogueMng>();
		Put(dialogue.mBtnYes, dialogue.mBtnYesText);
		Put(dialogue.mBtnNo, dialogue.mBtnNoText);
	}

	// A row prefab: kept under an inactive holder of its list so that it is copied, never shown.
	static T Row<T>(Component list, GameObject row) where T : Component
	{
		row.transform.SetParent(Part(list.gameObject, "Prefabs").transform, false);
		row.transform.parent.gameObject.SetActive(false);
		return row.GetComponent<T>();
	}

	static void Put(GameObject parent, params Component[] parts)
	{
		foreach (Component c in parts) c.transform.SetParent(parent.transform, false);
	}
}
