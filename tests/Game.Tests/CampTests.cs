/*
 * Tests of the camp lobby and its popups. The constructor boots the game and runs the "wait"
 * command before every test, and each test then drives the lobby through UIMng. Most tests use
 * Program.Run text commands such as "tap Class.Method" and "key Escape". A few call UIMng methods
 * or set user data directly. The tests check the screens that are shown, the top info texts, popup
 * answers and EngineHost.QuitCalled.
 */
using UnityEngine;
using Xunit;

public class CampTests
{
	UIMng mUi;

	/// <summary>
	/// xUnit builds a new instance for each test, so every test starts from a fresh boot rather
	/// than from the state another test left behind.
	/// </summary>
	public CampTests()
	{
		Program.Boot();
		Program.Run("wait 5");
		// Find comes from TitleTests and must run after the wait, once the camp's UIMng exists.
		mUi = TitleTests.Find<UIMng>();
	}

	[Fact]
	public void CampBuildsEveryScreenAndTheTopInfo()
	{
		Assert.True(mUi.mUiMainLobby.activeSelf);
		Assert.False(mUi.mUiInventory.activeSelf);
		Assert.False(mUi.mUiShop.activeSelf);
		Assert.NotNull(mUi.mPopupMng);
		Assert.NotNull(mUi.mDialogueMng);
		Assert.NotNull(mUi.mUiHelpPopupMng);
		Assert.NotNull(mUi.mUiRankPopupMng);
		Assert.Equal("Lv.3", mUi.mTopInfoMng.mLevelText.text);
		Assert.Equal("1250", mUi.mTopInfoMng.mExpText.text);
		Assert.Equal("12500", mUi.mTopInfoMng.mGoldText.text);
		Assert.Equal("350", mUi.mTopInfoMng.mGemText.text);
	}

	[Fact]
	public void PopupAnswersReachTheGame()
	{
		// Popup 21 here is the quit question: No only closes it, and Yes (asked again below) sets
		// QuitCalled.
		mUi.OnPopUpOpen(21, Constant.DataEvent.None, Constant.MoneyType.None, 0);
		Program.Run("tap UIPopUpMng.OnNo");
		Assert.False(mUi.mUiPopup.activeSelf);
		Assert.False(EngineHost.QuitCalled);
		// 150 gems against a price of 200 cannot pay, so Buy moves on to popup 4 instead of
		// completing.
		UserdataContainer.instance.PlayerInfo.gem = 150;
		mUi.OnPopUpOpen(100, Constant.DataEvent.None, Constant.MoneyType.Gem, 200);
		Program.Run("tap UIPopUpMng.OnBuy");
		Assert.Equal(4, mUi.mPopupMng.GetPopupIndex());
		Program.Run("tap UIPopUpMng.OnOk");
		mUi.OnPopUpOpen(21, Constant.DataEvent.None, Constant.MoneyType.None, 0);
		Program.Run("tap UIPopUpMng.OnYes");
		Assert.True(EngineHost.QuitCalled);
	}

	[Fact]
	public void EscapeClosesWhatIsOpenThenAsksToQuit()
	{
		mUi.mMainLobbyMng.OnOpenMail();
		// Escape is pressed at most five times and the loop stops as soon as a popup shows, so the
		// mail and option layers close one by one whatever their number. The popup that finally
		// opens must be quit question 21.
		for (int i = 0; i < 5 && !mUi.mUiPopup.activeSelf; i++) Program.Run("key Escape");
		Assert.False(mUi.mMainLobbyMng.mMailObj.activeSelf);
		Assert.False(mUi.mMainLobbyMng.mOptionPopup.activeSelf);
		Assert.Equal(21, mUi.mPopupMng.GetPopupIndex());
		Program.Run("key Escape");
		Assert.True(EngineHost.QuitCalled);
	}

	[Fact]
	public void HelpPopupOpensAndCloses()
	{
		Program.Run("tap UIMainLobbyMng.OnLobbyHelpPopupOpen");
		Assert.True(mUi.mUiHelpPopup.activeSelf);
		Assert.Equal("Help_Title_1", mUi.mUiHelpPopupMng.mHelpTitle.text);
		Program.Run("tap UIHelpPopupMng.OnClose");
		Assert.False(mUi.mUiHelpPopup.activeSelf);
	}

	[Fact]
	public void RateTheAppPopupOpensAtLevel3AndCloses()
	{
		// Two more seconds on top of the constructor's five let the rating popup come up for the
		// level 3 user.
		Program.Run("wait 2");
		Assert.True(mUi.mUiReputation.activeSelf);
		Program.Run("tap UIReputationMng.OnNoClick");
		Assert.False(mUi.mUiReputation.activeSelf);
		// Answering No still records the rating as done.
		Assert.True(DataMng.instance.GetIsReputation());
	}
}
