/*
 * Tests that boot the program against the game server and check the title flow by server log
 * lines, container contents, popups and scene changes. They cover the version check, login and
 * user load, nickname choice, loading into the camp, the unreachable-server popup, and retrying
 * after a failure.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TitleTests
{
	public static T Find<T>()
	{
		// Searches from the root objects down, including inactive children, and returns the first
		// match or the type's default when none exists.
		return EngineHost.Objects.Where(g => g.transform.parent == null).SelectMany(g => g.GetComponentsInChildren<T>(true)).FirstOrDefault();
	}

	[Fact]
	public void VersionCheckFillsMetadataAndLeadsToLogin()
	{
		Program.Boot();
		Program.Run("wait 1");
		Assert.Equal(2, MetadataContainer.instance.EquipMetas[802].type);
		Assert.Equal(10, MetadataContainer.instance.StageInfo.Count);
		Assert.StartsWith("version", GameServer.Log[0]);
		// Login must be the second request, sent right after the version check, with the device's
		// unique identifier as the user id.
		Assert.Equal("UserLogin user_id=" + SystemInfo.deviceUniqueIdentifier, GameServer.Log[1]);
	}

	[Fact]
	public void LoginLoadsTheUserAndItsEquipment()
	{
		Program.Boot();
		Program.Run("wait 1");
		Assert.Equal("Aria", UserdataContainer.instance.PlayerInfo.name);
		Assert.Equal(15, UserdataContainer.instance.Equip.Count);
		Assert.Equal(320f, DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MaxHp]);
		Assert.Equal(31f, DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MinDmg]);
	}

	[Fact]
	public void UserWithoutNameChoosesANickname()
	{
		Program.Boot("newuser.xml");
		Program.Run("wait 1");
		var ui = Find<UIMng>();
		Assert.True(ui.mUiNicknamePopup.activeSelf);
		// A blank nickname is rejected locally with popup 37, and no request reaches the server.
		Program.Run("tap UINicknamePopupMng.OnNickNameChange \" \"");
		Assert.Equal(37, ui.mPopupMng.GetPopupIndex());
		Assert.DoesNotContain(GameServer.Log, l => l.StartsWith("NickNameChange"));
		Program.Run("tap UIPopUpMng.OnOk");
		Program.Run("tap UINicknamePopupMng.OnNickNameChange Bram");
		Assert.StartsWith("NickNameChange nickname=Bram", GameServer.Log.Last());
		Program.Run("wait 4");
		Assert.Equal("camp_new", SceneManager.GetActiveScene().name);
		Assert.Equal("Bram", Find<UITopInfoMng>().mNameText.text);
	}

	[Fact]
	public void GameStartLoadsTheCampThroughTheLoadingScreen()
	{
		Program.Boot();
		Program.Run("wait 1");
		Assert.True(Find<UIMng>().mUiLoading.activeSelf);
		Assert.Equal(TitleScene.Name, SceneManager.GetActiveScene().name);
		Program.Run("wait 3");
		Assert.Equal("camp_new", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void UnreachableServerShowsPopup90()
	{
		// Port 1 on the loopback address is unreachable, so the first request fails with popup 90,
		// and OK quits.
		Program.Boot(url: "http://127.0.0.1:1/");
		Program.Run("wait 1");
		var ui = Find<UIMng>();
		Assert.True(ui.mUiPopup.activeSelf);
		Assert.Equal(90, ui.mPopupMng.GetPopupIndex());
		Program.Run("tap UIPopUpMng.OnOk");
		Assert.True(EngineHost.QuitCalled);
	}

	[Fact]
	public void RetryAfterAFailedRequestDoesNotReopenPopup90()
	{
		Program.Boot("newuser.xml");
		Program.Run("wait 1");
		var ui = Find<UIMng>();
		NetworkMng.instance.SetServerUrl("http://127.0.0.1:1/");
		Program.Run("tap UINicknamePopupMng.OnNickNameChange Bram");
		Assert.Equal(90, ui.mPopupMng.GetPopupIndex());
		Program.Run("tap UIPopUpMng.OnOk");
		// The server URL is set back to the working address so the retry succeeds, and popup 90
		// stays closed.
		NetworkMng.instance.SetServerUrl(Program.Url + "game/");
		Program.Run("tap UINicknamePopupMng.OnNickNameChange Bram");
		Assert.False(ui.mUiPopup.activeSelf);
		Assert.Equal("Bram", UserdataContainer.instance.PlayerInfo.name);
	}
}
