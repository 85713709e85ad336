/*
 * In-game HUD that listens to DataMng between Awake and OnDestroy. Player death opens the fail
 * panel and starts a ten-second countdown that calls ComeBack when it runs out, unless a revival
 * zeroes it first. Game clear sends the run's results to the server, completion shows the complete
 * inventory, and item selection ends through ComeBack. The other methods forward input to the
 * stage player or update progress, toasts, buffs and the temporary inventory.
 */
using UnityEngine;

public class UIInGameMng : MonoBehaviour, IObserver
{
	public UIMng mUiMng;
	public UIInGameTempInventoryMng mUiInGameTempInventoryMng;
	public UIInGameToastMessage mUiInGameToastMessage;
	public UIBuffMng mUiBuffMng;
	public UIPlayerGameFail mUiPlayerGameFail;

	public GameObject mTempInventory;
	public GameObject mFailPanel;
	public GameObject mProgress;
	public GameObject mBackSkillButton;
	public GameObject mBtnAdvertPotion;
	public GameObject[] mBattleSkillButton;
	public GameObject[] mBattleSkillActive;
	public GameObject[] mGradeIcon;
	public GameObject[] mGradeIconOn;

	public UIProgressBar mProgressBar;
	public UILabel mGetItemCount;
	public UILabel mBuffAttackCount;
	public UILabel mBuffDefenseCount;
	public UILabel mToastText;
	public UILabel mRetryCountText;

	/// <summary>
	/// Seconds left before the fail panel leaves the game: set to 10 on death and zeroed when a
	/// revival is chosen, which stops the countdown.
	/// </summary>
	float mRetryTime;

	void Awake()
	{
		// Paired with RemoveObserver in OnDestroy, so DataMng stops notifying this once it is
		// destroyed.
		DataMng.instance.AddObserver(this);
	}

	void OnDestroy()
	{
		DataMng.instance.RemoveObserver(this);
	}

	void Start()
	{
		mTempInventory.SetActive(false);
		mFailPanel.SetActive(false);
		AdvertPotionActiveProc();
		RefreshTempInvenInfo();
		BuffUpdate();
	}

	void Update()
	{
		// The countdown runs only while the fail panel shows and time remains; a revival sets the
		// time to zero, which halts it without calling ComeBack.
		if (mFailPanel.activeSelf && mRetryTime > 0f)
		{
			mRetryTime -= Time.deltaTime;
			// The ceiling shows whole seconds: 9.3 left displays 10, and 0.4 displays 1.
			mRetryCountText.text = Mathf.CeilToInt(mRetryTime).ToString();
			// ComeBack runs once, on the frame the timer crosses zero, because the outer check
			// fails afterwards.
			if (mRetryTime <= 0f)
			{
				ComeBack();
			}
		}
	}

	public void OnNotify(Constant.DataEvent e)
	{
		if (e == Constant.DataEvent.Ingame_PlayerDie)
		{
			mFailPanel.SetActive(true);
			RetryCountStart();
		}
		else if (e == Constant.DataEvent.Ingame_Gameclear)
		{
			GameEnd();
		}
		else if (e == Constant.DataEvent.Ingame_Complete_Finish)
		{
			mUiMng.OnLoading(Constant.LodingMode.Loding, false);
			mTempInventory.SetActive(true);
			mUiInGameTempInventoryMng.ShowCompleteInventory();
		}
		else if (e == Constant.DataEvent.Ingame_Item_Select_Finish)
		{
			ComeBack();
		}
	}

	void GameEnd()
	{
		// The setting info is read before DoCompleteGame. step_count comes from DataMng rather
		// than from this info.
		InGameSetInfo info = UserdataContainer.instance.InGameSettingInfo;
		UserdataContainer.instance.DoCompleteGame();
		WWWForm form = new WWWForm();
		form.AddField("game_no", info.game_no);
		form.AddField("game_mode", info.game_mode);
		form.AddField("game_result", info.game_result);
		form.AddField("step_count", DataMng.instance.GetSteps());
		form.AddField("player_step_count", info.player_step_count);
		form.AddField("n_monster_kill", info.n_monster_kill);
		form.AddField("r_monster_kill", info.r_monster_kill);
		form.AddField("t_monster_kill", info.t_monster_kill);
		form.AddField("b_monster_kill", info.b_monster_kill);
		form.AddField("use_potion_count", info.use_potion_count);
		form.AddField("use_key_count", info.use_key_count);
		mUiMng.OnLoading(Constant.LodingMode.ServerConnect, true);
		NetworkMng.instance.OnServerRequest(Constant.ServerRequestType.GameEnd, form);
	}

	public void OnRevival()
	{
		// Zeroing the timer first keeps Update from ending the game while the revival request is
		// pending.
		mRetryTime = 0f;
		mUiPlayerGameFail.NotInputMaskCtrl(true);
		mUiMng.OnLoading(Constant.LodingMode.ServerConnect, true);
		NetworkMng.instance.OnServerRequest(Constant.ServerRequestType.GameRevival, new WWWForm());
	}

	public void OnAdvertRevival()
	{
		// Zeroing the timer stops the countdown while the advert runs.
		mRetryTime = 0f;
		mUiMng.AdvertStart(2);
	}

	public void OnInputDown(int direction)
	{
		StageMng.instance.Player.InputDown(direction);
	}

	public void OnInputUp(int direction)
	{
		StageMng.instance.Player.InputUp(direction);
	}

	public void OnBattleSkill(int idx)
	{
		StageMng.instance.Player.TrySkill(idx);
	}

	public void OnBackSkill()
	{
		StageMng.instance.Player.TrySkill();
	}

	public void OnAdvertPotion()
	{
		mUiMng.AdvertStart(3);
	}

	public void RetryCountStart()
	{
		// Ten seconds, counted down by Update while the fail panel is visible.
		mRetryTime = 10f;
	}

	public void ComeBack()
	{
		mUiMng.InGameEnd();
	}

	public void HideProgress()
	{
		mProgress.SetActive(false);
	}

	public void SetPlayerProgress(float progress)
	{
		mProgressBar.value = progress;
	}

	public void ResetProgress(int stepCount)
	{
		// Clears the bar, then lights the first stepCount grade icons; with four icons and
		// stepCount 2, icons 0 and 1 light.
		SetPlayerProgress(0f);
		for (int i = 0; i < mGradeIconOn.Length; i++)
		{
			mGradeIconOn[i].SetActive(i < stepCount);
		}
	}

	public void InitGradeIcon(int totalPortalCnt)
	{
		for (int i = 0; i < mGradeIcon.Length; i++)
		{
			// Shows one grade icon per portal and hides any extras. ResetProgress(0) then clears
			// the bar and every lit icon.
			mGradeIcon[i].SetActive(i < totalPortalCnt);
		}
		ResetProgress(0);
	}

	public void ShowToastMessage(int messageId)
	{
		mToastText.text = Constant.LoadLanguageText("Toast_" + messageId.ToString());
		mToastText.gameObject.SetActive(true);
		// Cancelling first gives a new toast its full two seconds instead of letting an earlier
		// pending hide cut it short.
		CancelInvoke("HideToastMessage");
		Invoke("HideToastMessage", 2f);
	}

	public void ShowToastMessage(Constant.ToastMessageType toastMessageType, int level)
	{
		mUiInGameToastMessage.ShowToastMessage(toastMessageType, level);
	}

	void HideToastMessage()
	{
		mToastText.gameObject.SetActive(false);
	}

	public void BuffUpdate()
	{
		// Counts show as multipliers: 3 becomes x3.
		mBuffAttackCount.text = "x" + DataMng.instance.GetBuffAttack().ToString();
		mBuffDefenseCount.text = "x" + DataMng.instance.GetBuffDefense().ToString();
	}

	public void OnActiveBattleSkill(int idx, bool activate)
	{
		mBattleSkillActive[idx].SetActive(activate);
	}

	public void ReactiveBackSkill()
	{
		mBackSkillButton.SetActive(true);
	}

	public void AdvertPotionActiveProc()
	{
		// The advert potion button shows only when advert_flag is exactly 1.
		mBtnAdvertPotion.SetActive(UserdataContainer.instance.PlayerInfo.advert_flag == 1);
	}

	public void OnAdvertPotionProcComplete()
	{
		mUiMng.mTopInfoMng.PlayerInfoRefresh();
	}

	public void RefreshTempInvenInfo()
	{
		// Counts only drops whose g_flag is 1; three drops with two flagged show x2.
		int getItemCount = 0;
		for (int i = 0; i < UserdataContainer.instance.DropItemInfo.Count; i++)
		{
			if (UserdataContainer.instance.DropItemInfo[i].g_flag == 1)
			{
				getItemCount++;
			}
		}
		mGetItemCount.text = "x" + getItemCount.ToString();

		// The inventory is refreshed only while it is open, so its list matches the new count.
		if (mTempInventory.activeSelf)
		{
			mUiInGameTempInventoryMng.OnTempInventoryRefresh();
		}
	}

	public void OnOpenTempInventory()
	{
		SoundMng.instance.PlayEfx(Constant.SoundType.UIButton);
		mTempInventory.SetActive(true);
		mUiInGameTempInventoryMng.ShowTempInventory();
	}

	public void OnCloseTempInventory()
	{
		SoundMng.instance.PlayEfx(Constant.SoundType.UIButton);
		mTempInventory.SetActive(false);
	}
}
