/*
 * Top bar showing the player's currencies, level and, in game, HP and MP. Each enable refreshes
 * gold, gem, potion, key, name, level and exp from UserdataContainer. MenuPositionSetting shows
 * the in-game block only in InGame mode with isDefault set, and then fills the HP and MP from
 * DataMng.
 */
using UnityEngine;

public class UITopInfoMng : MonoBehaviour
{
	public UIMng mUiMng;

	public GameObject mUserTopInfo;
	public GameObject mInGameInfo;

	public UILabel mNameText;
	public UILabel mLevelText;
	public UILabel mExpText;
	public UILabel mGoldText;
	public UILabel mGemText;
	public UILabel mPotionText;
	public UILabel mKeyText;
	public UILabel mHpText;
	public UILabel mMpText;

	public UIProgressBar mHpBar;
	public UIProgressBar mMpBar;

	void OnEnable()
	{
		PlayerInfoRefresh();
		PlayerLevelInfoRefresh();
	}

	public void MenuPositionSetting(Constant.UiMode setUiMode, bool isDefault)
	{
		mInGameInfo.SetActive(setUiMode == Constant.UiMode.InGame && isDefault);
		// activeSelf is checked after it is set, so the status is computed only while the block is
		// shown.
		if (mInGameInfo.activeSelf)
		{
			PlayerStatusUpdate();
		}
	}

	public void ShowUserTopInfo(bool isShow)
	{
		mUserTopInfo.SetActive(isShow);
	}

	public void PlayerInfoRefresh()
	{
		mGoldText.text = UserdataContainer.instance.PlayerInfo.gold.ToString();
		mGemText.text = UserdataContainer.instance.PlayerInfo.gem.ToString();
		mPotionText.text = UserdataContainer.instance.PlayerInfo.potion.ToString();
		mKeyText.text = UserdataContainer.instance.PlayerInfo.key.ToString();
	}

	public void PlayerLevelInfoRefresh()
	{
		mNameText.text = UserdataContainer.instance.PlayerInfo.name;
		mLevelText.text = "Lv." + UserdataContainer.instance.PlayerInfo.level.ToString();
		mExpText.text = UserdataContainer.instance.PlayerInfo.exp.ToString();
	}

	public void PlayerStatusUpdate()
	{
		// The maximums come from the player option array, indexed by Constant.Options. They
		// display truncated to whole numbers, so 120.7 shows as 120.
		float maxHp = DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MaxHp];
		float maxMp = DataMng.instance.GetPlayerOptions()[(int)Constant.Options.MaxMp];

		mHpText.text = DataMng.instance.GetHp().ToString() + " / " + ((int)maxHp).ToString();
		mMpText.text = DataMng.instance.GetMp().ToString() + " / " + ((int)maxMp).ToString();
		// The bars take a fraction: HP 30 of a maximum of 120 gives 0.25.
		mHpBar.value = DataMng.instance.GetHp() / maxHp;
		mMpBar.value = DataMng.instance.GetMp() / maxMp;
	}

	public void OnPush()
	{
		// Game time stays frozen while popup 10 is open, until something else resets
		// Time.timeScale.
		Time.timeScale = 0f;
		mUiMng.OnPopUpOpen(10, Constant.DataEvent.None, Constant.MoneyType.None, 0);
	}
}
