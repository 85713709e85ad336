/*
 * Drives the camp's lobby screens through Program.Run commands such as "tap Class.Method", "tap
 * ObjectName/Class.Method" and "wait seconds", then checks the visible widgets and the request
 * lines that GameServer.Log records. The constructor boots the game for each test, waits for the
 * camp, caches the UI and lobby managers, and empties the log, so Last and the log counts reflect
 * only that test's taps. Popup reads the shown popup index, or 0 when no popup is up. Playing
 * names the animation that a Spine model completes next.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Xunit;

// The camp's screens (issue 5), run from the camp as the Player does.
public class LobbyTests
{
	/// <summary>
	/// Root UI manager found in the booted scene; the popup, dialogue and rank screens are read
	/// through it.
	/// </summary>
	UIMng mUi;
	/// <summary>
	/// Taken once from mUi and never refreshed, so after the camp reloads it still points at the
	/// old lobby, which the language test checks with NotSame.
	/// </summary>
	UIMainLobbyMng mLobby;

	public LobbyTests()
	{
		Program.Boot();
		// Lets five seconds run so the title flow reaches the camp before the UI manager is looked
		// up.
		Program.Run("wait 5");
		mUi = TitleTests.Find<UIMng>();
		mLobby = mUi.mMainLobbyMng;
		// Clearing the log after boot drops the requests sent while loading, so checks like
		// Assert.Empty(GameServer.Log) see only the test's own requests.
		GameServer.Log.Clear();
	}

	/// <summary>
	/// Collects the active T components on list and below it, in hierarchy order, which the tests
	/// read as the rows' display order.
	/// </summary>
	static T[] Rows<T>(GameObject list) where T : Component { return list.GetComponentsInChildren<T>(); }
	/// <summary>
	/// Enumerable.Last throws on an empty log, so read this only after a tap that should have sent
	/// a request.
	/// </summary>
	static string Last { get { return GameServer.Log.Last(); } }
	/// <summary>
	/// The index is read only while the popup root is active, so 0 means no popup is shown.
	/// </summary>
	int Popup { get { return mUi.mUiPopup.activeSelf ? mUi.mPopupMng.GetPopupIndex() : 0; } }

	/// <summary>
	/// Subscribes to Complete, lets 1.1 seconds run and returns the name of the last animation that
	/// completed in that time, or null if none did.
	/// </summary>
	static string Playing(Spine.AnimationState state)
	{
		string name = null;
		state.Complete += e => name = e.Animation.name;
		Program.Run("wait 1.1");
		return name;
	}

	[Fact]
	public void StageChoiceListsTheOpenStagesAndStartsThePickedOne()
	{
		Program.Run("tap UIMainLobbyMng.OnInGameStart");
		var rows = Rows<UIStageChoiceItemMng>(mLobby.mStageChoicePopup);
		// The stage number is the second space-separated word of each title, so the rows run from
		// stage 6 down to stage 1.
		Assert.Equal(new[] { 6, 5, 4, 3, 2, 1 }, rows.Select(r => int.Parse(r.mStageName.text.Split(' ')[1])));
		// Only the top row, stage 6, has no clear icon.
		Assert.Equal(new[] { false, true, true, true, true, true }, rows.Select(r => r.mClearIcon.activeSelf));
		Assert.Equal("300", rows[3].mGetGoldText.text);
		// Clone names carry an _index suffix; _3 is the fourth row, stage 3, the row whose reward
		// read 300.
		Program.Run("tap mStageChoiceItem(Clone)_3/UIStageChoiceItemMng.OnGameStartProc");
		Program.Run("wait 1");
		Assert.StartsWith("GameStart game_mode=1 play_stage=3 boss_summon_level=0 ", Last);
		// Three more seconds let the scene load finish before the active scene is checked.
		Program.Run("wait 3");
		Assert.Equal("play", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void BossSummonAsksThenStartsThePickedLevel()
	{
		Program.Run("tap UIMainLobbyMng.OnOpenBossPopUp");
		Assert.Equal(new[] { "Boss_Summon_Name_1", "Boss_Summon_Name_2", "?????" }, Rows<UISummonItemMng>(mLobby.mBossPopup).Select(r => r.mBossName.text));
		// _1 is the second row and the request carries boss_summon_level=2, so the level is the
		// row index plus one; the tap only opens the confirmation, and nothing is sent before
		// OnYes.
		Program.Run("tap mSummonItem(Clone)_1/UISummonItemMng.OnBossSummonProc");
		Assert.Equal(16, Popup);
		Program.Run("tap UIPopUpMng.OnYes");
		Program.Run("wait 1");
		Assert.StartsWith("GameStart game_mode=1 play_stage=0 boss_summon_level=2 ", Last);
	}

	[Fact]
	public void DailyDungeonIsResetForGemsThenStarted()
	{
		Program.Run("tap UIMainLobbyMng.OoDailyDungeonGameSetting");
		Assert.Equal(49, Popup);
		Program.Run("tap UIPopUpMng.OnBuy");
		Program.Run("wait 1");
		// [^2] is the second-to-last line: the reset request goes out before the game start.
		Assert.StartsWith("DailyDungeonReset user_no=1001 ", GameServer.Log[^2]);
		Assert.StartsWith("GameStart game_mode=3 play_stage=1 boss_summon_level=0 ", Last);
	}

	[Fact]
	public void StartsAreRefusedWhenLockedFullPoorOrInTheTutorial()
	{
		var player = UserdataContainer.instance.PlayerInfo;
		Program.Run("tap UIMainLobbyMng.OnInGameStart");
		// With play_chapter at 5, the stage 6 row on _0 is refused without any popup.
		player.play_chapter = 5;
		Program.Run("tap mStageChoiceItem(Clone)_0/UIStageChoiceItemMng.OnGameStartProc");
		Assert.Equal(0, Popup);
		// Lowering max_inven to 5 stops both the stage start and the boss summon at NotEmptySlot.
		player.max_inven = 5;
		Program.Run("tap mStageChoiceItem(Clone)_1/UIStageChoiceItemMng.OnGameStartProc");
		Assert.Equal(Constant.PopUpMode.NotEmptySlot, Popup);
		Program.Run("tap UIPopUpMng.OnOk");
		Program.Run("tap UIMainLobbyMng.OnOpenBossPopUp");
		Program.Run("tap UISummonItemMng.OnBossSummonProc");
		Assert.Equal(Constant.PopUpMode.NotEmptySlot, Popup);
		Program.Run("tap UIPopUpMng.OnOk");
		player.max_inven = 40;
		// In tutorial mode the summon passes its confirmation and is then refused with popup 22.
		DataMng.instance.SetTutorial(true);
		Program.Run("tap UISummonItemMng.OnBossSummonProc");
		Program.Run("tap UIPopUpMng.OnYes");
		Assert.Equal(22, Popup);
		Program.Run("tap UIPopUpMng.OnOk");
		// 299 gems is not enough for the reset, so OnBuy ends at popup 4.
		player.gem = 299;
		Program.Run("tap UIMainLobbyMng.OoDailyDungeonGameSetting");
		Program.Run("tap UIPopUpMng.OnBuy");
		Assert.Equal(4, Popup);
		// None of the refused attempts may reach the server.
		Assert.Empty(GameServer.Log);
	}

	[Fact]
	public void MailShowsTimeLeftAndIsClaimedOneByOneOrQuickly()
	{
		Assert.True(mLobby.mMailAlarm.activeSelf);
		Program.Run("tap UIMainLobbyMng.OnOpenMail");
		Program.Run("wait 0.1");
		var rows = Rows<UIMailItemMng>(mLobby.mMailObj);
		// Each left-time text is a count joined to an untranslated key.
		Assert.Equal(new[] { "1UI_MessagePopUp_2", "2UI_MessagePopUp_3" }, rows.Select(r => r.mMailLeftTime.text));
		Assert.Equal("   x 500", rows[0].mGoldCount.text);
		// A gold-only mail hides the parent of the gem count.
		Assert.False(rows[0].mGemCount.transform.parent.gameObject.activeSelf);
		Assert.Equal("item_601", rows[1].mMailItemTypeName.text);
		Program.Run("tap UIMailPopUpMng.OnGetAllMessage");
		Program.Run("wait 0.5");
		// Claim-all sends message_no=0 with quick_get_flag=1 and leaves only message 2 in the box.
		Assert.StartsWith("UserMessageGet message_no=0 quick_get_flag=1 ", Last);
		Assert.Equal(new[] { 2 }, UserdataContainer.instance.UserMessageInfo.Keys);
		// While message 2 remains, a second claim-all sends nothing and the alarm stays lit.
		Program.Run("tap UIMailPopUpMng.OnGetAllMessage");
		Assert.Single(GameServer.Log);
		Assert.True(mLobby.mMailAlarm.activeSelf);
		// A single claim sends its own number with quick_get_flag=0; once the box is empty the
		// empty image shows and the alarm goes out.
		Program.Run("tap UIMailItemMng.GetMessage");
		Program.Run("wait 0.5");
		Assert.StartsWith("UserMessageGet message_no=2 quick_get_flag=0 ", Last);
		Assert.Empty(UserdataContainer.instance.UserMessageInfo);
		Assert.True(mLobby.mUiMailPopUpMng.mEmptyImg.activeSelf);
		Assert.False(mLobby.mMailAlarm.activeSelf);
	}

	[Fact]
	public void QuestsShowProgressAndTheCompleteOneIsClaimed()
	{
		Assert.True(mLobby.mQuestAlarm.activeSelf);
		Program.Run("tap UIMainLobbyMng.OnOpenQuest");
		var rows = Rows<UIQuestItemMng>(mLobby.mQuestObj);
		Assert.Equal(new[] { "Quest_Type_1", "Quest_Type_2", "Quest_Type_3" }, rows.Select(r => r.mQuestTypeText.text));
		Assert.Equal(new[] { "1/1", "42/100", "41/50" }, rows.Select(r => r.mProgressBarText.text));
		Assert.Equal(new[] { true, false, false }, rows.Select(r => r.mCompleteBtn.activeSelf));
		// 42/100 gives a bar value of 0.42, compared to three decimals.
		Assert.Equal(0.42f, rows[1].mProgressBar.value, 3);
		Program.Run("tap UIQuestItemMng.GetQuestComplete");
		Program.Run("wait 0.5");
		Assert.StartsWith("UserQuestComplete quest_no=1 ", Last);
		// rows is the same array as before, so the same row objects now show other quests, and the
		// claimed quest moves to the bottom.
		Assert.Equal(new[] { "Quest_2", "Quest_3", "Quest_1" }, rows.Select(r => r.mQuestTitle.text));
		Assert.True(rows[0].mReward2.gameObject.activeSelf);
		Assert.Equal(" x 2", rows[0].mReward2Count.text);
		Assert.Equal("Quest_Button_2", rows[2].mCompleteBtnText.text);
		// The claimed quest's button shows Quest_Button_2 and its collider is off.
		Assert.False(rows[2].mCompleteBtn.GetComponent<BoxCollider>().enabled);
		Assert.False(mLobby.mQuestAlarm.activeSelf);
		// Giving the row a QuestInfo whose now_count equals its complete_count turns the collider
		// back on.
		rows[2].SetQuestInfo(new QuestInfo { quest_no = 4, quest_category = 1, now_count = 1, complete_count = 1 });
		Assert.True(rows[2].mCompleteBtn.GetComponent<BoxCollider>().enabled);
	}

	[Fact]
	public void RankingTabsAndAnotherUsersEquipment()
	{
		Program.Run("tap UIMainLobbyMng.OnOpenRank");
		Program.Run("wait 0.2");
		// The ranking opens with a battle_type=1 search, and each tab sends its own type.
		Assert.StartsWith("UserRankSearch battle_type=1 ", Last);
		var rank = mUi.mUiRankPopupMng;
		Assert.Equal("Aria 7", rank.mMyRankListItemMng.mUserNickname.text + " " + rank.mMyRankListItemMng.mUserRank.text);
		Assert.Equal(new[] { "Borin", "Cale", "Dara" }, Rows<UIRankListItem>(rank.mRankWarpContent.gameObject).Select(r => r.mUserNickname.text));
		Program.Run("tap UIRankPopupMng.OnTab2Select");
		Program.Run("wait 0.2");
		Assert.StartsWith("UserRankSearch battle_type=2 ", Last);
		Program.Run("tap mRankItem(Clone)_0/UIRankListItem.ShowUserEquipInfo");
		Program.Run("wait 0.2");
		Assert.StartsWith("UserRankEquipInfo target_user_no=2001 ", Last);
		Assert.Equal("Lv 12 Borin", rank.mTargetUserNickname.text);
		Assert.Equal(802, rank.mEquipLeftHand.GetComponent<UIItemCardMng>().GetItemCardInfo().id);
		// Playing waits 1.1 seconds for the target user's model to finish an animation.
		Assert.Equal("Idle_Axe", Playing(rank.mTargetPlayerModel.spineAnimationState));
		Assert.False(DataMng.instance.IsTwohand());
		Program.Run("tap mEquipLeftHand/UIItemCardMng.OnItemCardSelect");
		Assert.Equal("item_802", rank.mUiItemDetailInfoMng.mItemName.text);
		Program.Run("tap UIRankPopupMng.OnTab3Select");
		Program.Run("wait 0.5");
		// Exactly one battle_type=3 search is sent; its result shows - as the own rank and lists
		// no rows.
		Assert.Single(GameServer.Log, l => l.StartsWith("UserRankSearch battle_type=3 "));
		Assert.Equal("Aria -", rank.mMyRankListItemMng.mUserNickname.text + " " + rank.mMyRankListItemMng.mUserRank.text);
		Assert.Empty(Rows<UIRankListItem>(rank.mRankWarpContent.gameObject));
	}

	[Fact]
	public void StageClearRewardIsClaimedAndShown()
	{
		var reward = mLobby.mUiStageClearRewardPopupMng;
		Assert.True(mLobby.mStageClearRewardPopup.activeSelf);
		Assert.Equal("UI_Reward_Popup_3", reward.mPopupClearInfoText.text);
		Program.Run("tap UIStageClearRewardPopupMng.OnRewardGetProc");
		Program.Run("wait 1.5");
		Assert.StartsWith("StageRewardGet user_no=1001 ", Last);
		Assert.Equal("item_401", reward.mItemDetailInfo.mItemName.text);
		// After the claim the text becomes a count joined to the next key.
		Assert.Equal("6UI_Reward_Popup_4", reward.mPopupClearInfoText.text);
		// A second tap sends nothing, so the log keeps its single line.
		Program.Run("tap UIStageClearRewardPopupMng.OnRewardGetProc");
		Assert.Single(GameServer.Log);
	}

	[Fact]
	public void OptionsLinkTheAccountOnlyAfterSignIn()
	{
		Program.Run("tap UIMainLobbyMng.OnOpenOption");
		Assert.True(mLobby.mOptionPopup.activeSelf);
		Program.Run("tap UIOptionMng.OnAccountLink");
		Assert.Equal(19, Popup);
		Program.Run("tap UIPopUpMng.OnYes");
		// Without a social sign-in, OnYes on popup 19 sends nothing.
		Assert.Empty(GameServer.Log);
		// Setting EngineHost.SocialId stands for a sign-in, and the link request carries that
		// value as platform_id.
		EngineHost.SocialId = "g-77";
		Program.Run("tap UIOptionMng.OnAccountLink");
		Program.Run("tap UIPopUpMng.OnYes");
		Program.Run("wait 0.5");
		Assert.StartsWith("UserAccountLink platform_id=g-77 platform_type=1 ", Last);
		Assert.Equal(20, Popup);
		Program.Run("tap UIPopUpMng.OnOk");
		Program.Run("tap UIMainLobbyMng.OnCloseOptionPopup");
		Assert.False(mLobby.mOptionPopup.activeSelf);
	}

	[Fact]
	public void LanguageIsKeptAndTheCampReloadedInIt()
	{
		// Registers a one-entry Korean table so the reloaded camp can be checked for translated
		// text.
		Localization.Set("Korean", new Dictionary<string, string> { { "UI_LanguageSelect_1", "언어" } });
		Program.Run("tap UIMainLobbyMng.OpenLanguageChangePopup");
		Program.Run("tap UILanguageOptionMng.OnSelectKo");
		Program.Run("tap UILanguageOptionMng.OnChangeLanguage");
		Assert.Equal(51, Popup);
		Program.Run("tap UIPopUpMng.OnYes");
		// Confirming stores the choice (GetUseLanguage returns 1) and reloads the camp, so the new
		// lobby has to be looked up again.
		Program.Run("wait 4");
		Assert.Equal(1, DataMng.instance.GetUseLanguage());
		var lobby = TitleTests.Find<UIMng>().mMainLobbyMng;
		Assert.NotSame(mLobby, lobby);
		Assert.Equal("언어", lobby.mLanguageText.text);
		Program.Run("tap UIMainLobbyMng.OpenLanguageChangePopup");
		Assert.True(lobby.mUiLanguageOptionMng.mMarkSelectKo.gameObject.activeSelf);
		Assert.False(lobby.mUiLanguageOptionMng.mMarkSelectEn.gameObject.activeSelf);
	}

	[Fact]
	public void RewardedAdPaysOnlyWhenWatched()
	{
		// With no ad result set, only UserAdvertStart is sent and popup 29 shows.
		Program.Run("tap UIMainLobbyMng.OnAdvertClick");
		Program.Run("wait 0.5");
		Assert.StartsWith("UserAdvertStart ", Last);
		Assert.Equal(29, Popup);
		Program.Run("tap UIPopUpMng.OnOk");
		// A Finished result makes the next click complete the ad, pay 20 and hide the ad icon.
		EngineHost.AdResult = ShowResult.Finished;
		Program.Run("tap UIMainLobbyMng.OnAdvertClick");
		Program.Run("wait 0.5");
		Assert.StartsWith("UserAdvertComplete advert_no=1 advert_type=1 ", Last);
		Assert.Equal(30, Popup);
		Assert.Equal("20", mUi.mPopupMng.mRewardAmount.text);
		Assert.False(mLobby.mAdvertIcon.activeSelf);
		Program.Run("tap UIPopUpMng.OnOk");
		// A third click shows popup 29 again, and the three clicks leave exactly three requests in
		// the log.
		Program.Run("tap UIMainLobbyMng.OnAdvertClick");
		Assert.Equal(29, Popup);
		Assert.Equal(3, GameServer.Log.Count);
	}

	[Fact]
	public void DialogueOpensAndItsAnswersCloseIt()
	{
		Program.Run("tap UIMainLobbyMng.OnOpenShop");
		Program.Run("tap UIShopMng.OnTalk");
		var dialogue = mUi.mDialogueMng;
		Assert.True(mUi.mUiDialogue.activeSelf);
		// The shop talk shows a line that begins with Talk_150 and offers no yes button.
		Assert.StartsWith("Talk_150", dialogue.mTalkText.text);
		Assert.False(dialogue.mBtnYes.activeSelf);
		Program.Run("tap UIDialogueMng.OnCancel");
		Assert.False(mUi.mUiDialogue.activeSelf);
		// Calling ShowDialogue directly with 20011 does offer a yes button; both answers close the
		// dialogue.
		mUi.ShowDialogue(20011);
		Assert.True(dialogue.mBtnYes.activeSelf);
		Program.Run("tap UIDialogueMng.OnYes");
		Assert.False(mUi.mUiDialogue.activeSelf);
	}

	[Fact]
	public void CampPlayerWearsTheEquippedItemsAndChangesWithThem()
	{
		var mini = TitleTests.Find<PlayerMiniCtrl>();
		// The camp model starts in Idle_Sword with no both-hand gear.
		Assert.Equal("Idle_Sword", Playing(mini.spineAnimationState));
		Assert.False(DataMng.instance.IsBothhand());
		Program.Run("tap UIMainLobbyMng.OnOpenInventory");
		Program.Run("wait 1");
		// Quick-equipping the tenth inventory card (_9) switches the model to Idle_AllHand and
		// sets IsBothhand but not IsTwohand.
		Program.Run("tap mItemCard(Clone)_9/UIItemCardMng.OnItemCardSelect");
		Program.Run("tap UIItemCompareMng.OnItemQuickEquip");
		Program.Run("wait 1");
		Assert.Equal("Idle_AllHand", Playing(mini.spineAnimationState));
		Assert.True(DataMng.instance.IsBothhand());
		Assert.False(DataMng.instance.IsTwohand());
	}
}
