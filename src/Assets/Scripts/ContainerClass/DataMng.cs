/*
 * Keeps the in-game player state in one shared instance: equipment option totals, attack and
 * defense buff stacks, HP, MP, steps and flags, plus settings stored in PlayerPrefs. ApplyData
 * rebuilds the equipment totals, and refreshOptions derives the player options from those totals
 * and the buffs. Until ApplyData runs, GetPlayerOptions and ChangeGameState(Playing) see zeros.
 * Observers receive DataEvents through Notify, which several setters call.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataMng
{
	public static DataMng instance = new DataMng();

	public static Color ManaColor = new Color(0.3f, 0.6f, 1f);
	public static int[] LightSteps = { 3, 6, 9, 12 };

	/// <summary>
	/// Each buff stack adds 10% to the buffed option, so two attack stacks multiply MinDmg by 1.2.
	/// </summary>
	const float BUFF_RATE = 0.1f;

	public bool AutoPlayMode;
	public int TutoStep;

	List<IObserver> mObservers = new List<IObserver>();

	float[] mEquipOptions = new float[Constant.OPTION_COUNT];
	float[] mPlayerOptions = new float[Constant.OPTION_COUNT];
	int mBuffAttack;
	int mBuffDefense;

	int mHp;
	int mMp;
	int mSteps;
	int mPortalRetryStep;
	int mIngameItem;
	bool mIsBattle;
	bool mIsTwohand;
	bool mIsBothhand;

	public void AddObserver(IObserver observer)
	{
		// Adding the same observer twice is ignored, so it is notified once per event.
		if (!mObservers.Contains(observer))
			mObservers.Add(observer);
	}

	public void RemoveObserver(IObserver observer)
	{
		mObservers.Remove(observer);
	}

	public void Notify(Constant.DataEvent e)
	{
		// Iterates a snapshot, so an observer may add or remove observers during OnNotify without
		// breaking the loop.
		foreach (IObserver observer in mObservers.ToArray())
			observer.OnNotify(e);
	}

	public void UpdateLoadingState(Constant.DataEvent e)
	{
		// Loading_User_Finish applies equipment first, notifies that event and then notifies None;
		// any other event is notified once, unchanged.
		if (e == Constant.DataEvent.Loading_User_Finish)
		{
			ApplyData(e);
			Notify(e);
			e = Constant.DataEvent.None;
		}
		Notify(e);
	}

	public void ApplyData(Constant.DataEvent e)
	{
		// A fresh zeroed array on each call keeps totals from piling up across calls.
		mEquipOptions = new float[Constant.OPTION_COUNT];
		foreach (Equipment equip in UserdataContainer.instance.Equip)
		{
			if (equip.state > 0 && equip.state < 100)
			{
				addOptions(equip);
				foreach (int componentId in new int[] { equip.component_id1, equip.component_id2, equip.component_id3 })
				{
					Equipment component;
					if (UserdataContainer.instance.PlayerEquipment.TryGetValue(componentId, out component))
						addOptions(component);
				}
			}
		}
		refreshOptions();
	}

	void addOptions(Equipment equip)
	{
		// Each option id is used directly as an index, so an id outside 0 to 24 throws; a slot
		// with id 0 adds into index 0, which no Options member names.
		mEquipOptions[equip.option_id1] += equip.option_val1;
		mEquipOptions[equip.option_id2] += equip.option_val2;
		mEquipOptions[equip.option_id3] += equip.option_val3;
		mEquipOptions[equip.option_id4] += equip.option_val4;
		mEquipOptions[equip.option_id5] += equip.option_val5;
		mEquipOptions[equip.option_id6] += equip.option_val6;
		mEquipOptions[equip.option_id7] += equip.option_val7;
		mEquipOptions[equip.option_id8] += equip.option_val8;
		mEquipOptions[equip.option_id9] += equip.option_val9;
	}

	void refreshOptions()
	{
		// Buffs multiply a copy, so they never compound into the equipment totals: MinDmg 50 with
		// two attack stacks gives 60, and after clearing it is 50 again.
		mPlayerOptions = (float[])mEquipOptions.Clone();
		mPlayerOptions[(int)Constant.Options.MinDmg] *= 1f + BUFF_RATE * mBuffAttack;
		mPlayerOptions[(int)Constant.Options.MinDef] *= 1f + BUFF_RATE * mBuffDefense;
	}

	public float[] GetPlayerOptions()
	{
		// Returns the live array, not a copy; writes by callers last until the next refresh
		// replaces it.
		return mPlayerOptions;
	}

	public float GetPassiveSkillExtra(Constant.PassiveSkill skill)
	{
		UserSkillnfo info = UserdataContainer.instance.SkillInfo.Find(x => x.skill_no == (int)skill);
		if (info == null)
			return 0f;
		// A missing skill gives 0; otherwise the result is (default + growth × level) / 100, read
		// from the VALUE2 tables at skill_no - 1.
		return (Constant.SKILL_DEFAULT_VALUE2[info.skill_no - 1] + Constant.SKILL_GROWTH_VALUE2[info.skill_no - 1] * info.skill_level) / 100f;
	}

	public int GetBuffAttack()
	{
		return mBuffAttack;
	}

	public int GetBuffDefense()
	{
		return mBuffDefense;
	}

	public void AddBuffAttack()
	{
		mBuffAttack++;
		refreshOptions();
	}

	public void AddBuffDefense()
	{
		mBuffDefense++;
		refreshOptions();
	}

	public void ClearBuffAttack()
	{
		mBuffAttack = 0;
		refreshOptions();
	}

	public void ClearBuffDefense()
	{
		mBuffDefense = 0;
		refreshOptions();
	}

	public void AddRandomBuff()
	{
		if (Random.Range(0, 2) == 0)
			AddBuffAttack();
		else
			AddBuffDefense();
	}

	public void DeleteRandomBuff()
	{
		// With only attack stacks, attack drops; with only defense stacks, defense drops; with
		// both, a coin flip decides; with none, nothing changes, but options are still refreshed.
		if (mBuffAttack > 0 && (mBuffDefense == 0 || Random.Range(0, 2) == 0))
			mBuffAttack--;
		else if (mBuffDefense > 0)
			mBuffDefense--;
		refreshOptions();
	}

	public int GetHp()
	{
		return mHp;
	}

	public void SetHp(int hp)
	{
		mHp = hp;
	}

	public int GetMp()
	{
		return mMp;
	}

	public void SetMp(int mp)
	{
		mMp = mp;
	}

	public bool IsBattle()
	{
		return mIsBattle;
	}

	public void SetIsBattle(bool isBattle)
	{
		mIsBattle = isBattle;
		Notify(Constant.DataEvent.Ingame_Battle);
	}

	public int GetSteps()
	{
		return mSteps;
	}

	public void SetSteps(int steps)
	{
		mSteps = steps;
	}

	public void AddSteps(int steps)
	{
		mSteps += steps;
		Notify(Constant.DataEvent.Ingame_Step);
	}

	public bool IsTwohand()
	{
		return mIsTwohand;
	}

	public void SetIsTwohand(bool isTwohand)
	{
		mIsTwohand = isTwohand;
	}

	public bool IsBothhand()
	{
		return mIsBothhand;
	}

	public void SetIsBothhand(bool isBothhand)
	{
		mIsBothhand = isBothhand;
	}

	public int GetPortalRetryStep()
	{
		return mPortalRetryStep;
	}

	public void SetPortalRetryStep(int step)
	{
		mPortalRetryStep = step;
	}

	public void AddPortalRetryStep(int step)
	{
		mPortalRetryStep += step;
	}

	public void SetIngameItem(int count)
	{
		mIngameItem = count;
	}

	public void ClearIngameItem()
	{
		UserdataContainer.instance.ClearDropItemInfo();
		mIngameItem = 0;
	}

	public int AddIngameItem(Constant.ItemRewardType rewardType, int count = 1)
	{
		int grade = -1;
		// Each pick re-queries unclaimed items (g_flag 0) and sorts them by ascending gid. It then
		// takes the first for Worst, the last for Best or a random one otherwise. It stops early
		// when none remain and returns the grade from the last claim, or -1 if nothing was
		// claimed.
		for (int i = 0; i < count; i++)
		{
			List<InGameInfoDropItems> items = UserdataContainer.instance.DropItemInfo.FindAll(x => x.g_flag == 0);
			if (items.Count == 0)
				break;
			items.Sort((a, b) => a.gid - b.gid);
			InGameInfoDropItems item = rewardType == Constant.ItemRewardType.Worst ? items[0]
				: rewardType == Constant.ItemRewardType.Best ? items[items.Count - 1] : items[Random.Range(0, items.Count)];
			grade = UserdataContainer.instance.ChangeDropItemInfo(item.tid, item.id, 1);
			mIngameItem++;
		}
		return grade;
	}

	public void ChangeGameState(Constant.PlayState state)
	{
		if (state == Constant.PlayState.Playing)
		{
			// Playing refills HP and MP to the truncated MaxHp and MaxMp options; any other state
			// notifies Ingame_Gameclear.
			mHp = (int)mPlayerOptions[(int)Constant.Options.MaxHp];
			mMp = (int)mPlayerOptions[(int)Constant.Options.MaxMp];
		}
		else
		{
			Notify(Constant.DataEvent.Ingame_Gameclear);
		}
	}

	public bool GetTutorial()
	{
		// Tutorial counts as on when the key was never saved.
		return PlayerPrefs.GetInt("Tutorial", 1) == 1;
	}

	public void SetTutorial(bool isTutorial)
	{
		PlayerPrefs.SetInt("Tutorial", isTutorial ? 1 : 0);
	}

	public bool GetIsReputation()
	{
		return PlayerPrefs.GetInt("IsReputation", 0) == 1;
	}

	public void SetIsReputation(bool isReputation)
	{
		PlayerPrefs.SetInt("IsReputation", isReputation ? 1 : 0);
	}

	public int GetUseLanguage()
	{
		return PlayerPrefs.GetInt("UseLanguage", 2);
	}

	public void SetUseLanguage(int language)
	{
		PlayerPrefs.SetInt("UseLanguage", language);
	}

	public void SetGuestId(string guestId)
	{
		PlayerPrefs.SetString("GuestId", guestId);
	}

	public string GetGoogleId()
	{
		return PlayerPrefs.GetString("GoogleId", string.Empty);
	}

	public void SetGoogleId(string googleId)
	{
		PlayerPrefs.SetString("GoogleId", googleId);
	}

	public string GetFBId()
	{
		return PlayerPrefs.GetString("FBId", string.Empty);
	}

	public void SetFBId(string fbId)
	{
		PlayerPrefs.SetString("FBId", fbId);
	}
}
