/*
 * Keeps the player's session data in one static instance, as dictionaries keyed by server ids plus
 * list copies that XML serialization can carry. ServerRequest posts a form and checks the result
 * code, then, for each request type, parses the same response text into whichever parts that type
 * updates; several type checks can match one request, and they run in the order written. The Proc
 * and Get methods fold parsed lists into the dictionaries, some replacing on login, others merging
 * by key, and the inventory and skill ones then rebuild their list forms. Smaller methods adjust
 * in-game counters and drop flags during play.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml.Serialization;
using System.IO;
using UnityEngine.UI;

public class UserdataContainer
{

	/// <summary>
	/// The shared instance; Load returns a new object and does not set this field.
	/// </summary>
	public static UserdataContainer instance = new UserdataContainer();

	public PlayerInfo PlayerInfo = new PlayerInfo();
    //랭킹 조회시 정보
    public PlayerInfo RankUserInfo = new PlayerInfo();

    /// <summary>
    /// XmlSerializer cannot handle Dictionary, so these are skipped; PlayerEquipment is keyed by
    /// inven_id and PlayerSkills by skill_no, and Equip and SkillInfo carry the same data as lists.
    /// </summary>
    [XmlIgnore]
    public Dictionary<int, Equipment> PlayerEquipment = new Dictionary<int, Equipment>();
	[XmlIgnore]
	public Dictionary<int, UserSkillnfo> PlayerSkills = new Dictionary<int, UserSkillnfo>();

	/// <summary>
	/// List snapshot of PlayerEquipment values, rebuilt by PlayerInventoryListRefresh.
	/// </summary>
	public List<Equipment> Equip = new List<Equipment>();
	public List<UserSkillnfo> SkillInfo = new List<UserSkillnfo>();
	public List<InGameInfoDropItems> DropItemInfo = new List<InGameInfoDropItems>();
    public List<ShopItemInfo> mShopInfo = new List<ShopItemInfo>();
    public List<RankInfo> SearchRrankInfo = new List<RankInfo>();
    public List<Equipment> RankUserEquipInfo = new List<Equipment>();

    public UserCashItemPurchaseInfo CashPurchaseInfo = null;

    /// <summary>
    /// Keyed by seq_no, shop_no, quest_no and message_no; only the completion table is cleared on
    /// each update, the rest keep entries the server no longer sends.
    /// </summary>
    [XmlIgnore]
    public Dictionary<int, CompletionItemInfo> mCompletionItemInfo = new Dictionary<int, CompletionItemInfo>();
    [XmlIgnore]
    public Dictionary<int, UserShopPurchaseInfo> mUserShopPurchaseInfo = new Dictionary<int, UserShopPurchaseInfo>();
    [XmlIgnore]
    public Dictionary<int, QuestInfo> UserQuestInfo = new Dictionary<int, QuestInfo>();
    [XmlIgnore]
    public Dictionary<int, MessageListInfo> UserMessageInfo = new Dictionary<int, MessageListInfo>();

    /// <summary>
    /// 0 after every finished request; during a Fail report it briefly holds the server's nonzero
    /// code or -1.
    /// </summary>
    public int mServerResult = 0;
    /// <summary>
    /// inven_id of the last new item from a shop purchase or stage reward.
    /// </summary>
    public int mGetItemInvenNo = 0;
    /// <summary>
    /// inven_id of the last new item merged while b_monster_count is above 0 or game_mode is 3;
    /// GameEnd resets it to 0 first.
    /// </summary>
    public int mBossGetIteInvenNo = 0;

    public InGameSetInfo InGameSettingInfo = new InGameSetInfo();
    public GameResult GameCompleteInfo = new GameResult();
    public GameItemCompleteResult GameCompleteItemInfo = new GameItemCompleteResult();
    public UserAdvertInfo AdvertInfo = new UserAdvertInfo();

    /// <summary>
    /// Throws if the file does not exist. Field initializers still run, so the XmlIgnore
    /// dictionaries come back empty and only the list forms hold loaded data.
    /// </summary>
    public static UserdataContainer Load(string path)
	{        

        var serializer = new XmlSerializer(typeof(UserdataContainer));
        using (var fileStream = new FileStream(path, FileMode.Open))
        {
            return serializer.Deserialize(fileStream) as UserdataContainer;
        }
    }

    /// <summary>
    /// Runs as a coroutine; the loading state moves from Start to Finish or Fail through DataMng.
    /// </summary>
    public static IEnumerator ServerRequest(string url, WWWForm mWWWForm, Constant.ServerRequestType mType)
    {
        DataMng.instance.UpdateLoadingState(Constant.ServerStatus(mType, Constant.ServerConnStatus.Start));
        // Only login goes without the stored user_no and login_token.
        if (mType != Constant.ServerRequestType.UserLogin)
        {
            mWWWForm.AddField("user_no", instance.PlayerInfo.id);
            mWWWForm.AddField("login_token", instance.PlayerInfo.token);
        }

        WWW tWWW = new WWW(url, mWWWForm);
        yield return tWWW; //wait for posting to complete

        // A transport error skips parsing; otherwise the body's result code decides between
        // dispatch and Fail.
        if (tWWW.error == null)
        {
            instance.mServerResult = ServerResult.LoadFromText(tWWW.text).GetServerResult();
            if (instance.mServerResult == 0)
            {
                // Each block below parses the whole response text again for its own part. The
                // blocks are independent ifs, so ShopPurchase, for example, updates player info,
                // then inventory, then purchase records.
                if (mType == Constant.ServerRequestType.GameMetaData)
                {
                    // Metadata replaces the global MetadataContainer instance outright.
                    MetadataContainer.instance = MetadataContainer.LoadFromText(tWWW.text);
                }
                if (mType == Constant.ServerRequestType.UserLogin || mType == Constant.ServerRequestType.UserInfo ||
                    mType == Constant.ServerRequestType.GameStart || mType == Constant.ServerRequestType.GameEnd ||
                    mType == Constant.ServerRequestType.InventoryExtend || mType == Constant.ServerRequestType.ItemPurificatioGet ||
                    mType == Constant.ServerRequestType.ItemUpgrade || mType == Constant.ServerRequestType.OptionChange ||
                    mType == Constant.ServerRequestType.ShopPurchase || mType == Constant.ServerRequestType.ShopRefresh ||
                    mType == Constant.ServerRequestType.UserMessageGet || mType == Constant.ServerRequestType.UserQuestComplete ||
                    mType == Constant.ServerRequestType.ItemSell)
                {
                    // Quests and messages are merged by key, not replaced.
                    instance.PlayerInfo = UserdataContainerUserInfo.LoadFromText(tWWW.text).GetUserInfo();
                    GetQuestInfo(UserQuestInfos.LoadFromText(tWWW.text).GetUserQuestInfo());
                    GetMessageInfo(UserMessageInfos.LoadFromText(tWWW.text).GetUserMessageInfo());
                }
                if (mType == Constant.ServerRequestType.UserLogin || mType == Constant.ServerRequestType.UserInventoryInfo ||
                    mType == Constant.ServerRequestType.OptionChange || mType == Constant.ServerRequestType.itemEquip ||
                    mType == Constant.ServerRequestType.ItemUpgrade || mType == Constant.ServerRequestType.ItemPurification ||
                    mType == Constant.ServerRequestType.ItemPurificatioGet ||  mType == Constant.ServerRequestType.GameItemSelect ||
                    mType == Constant.ServerRequestType.ShopPurchase || mType == Constant.ServerRequestType.ItemSell ||
                    mType == Constant.ServerRequestType.UserMessageGet || mType == Constant.ServerRequestType.ComponuntEquip ||
                    mType == Constant.ServerRequestType.ComponuntRemove || mType == Constant.ServerRequestType.StageRewardGet)
                {
                    // Login replaces the inventory; the other types merge changed rows.
                    UserInventoryProc(mType, UserdataContainerIventory.LoadFromText(tWWW.text).GetEquipInfo());
                }
                if (mType == Constant.ServerRequestType.UserCouponUse)
                {
                    // Coupons only merge messages; player info is not reread.
                    GetMessageInfo(UserMessageInfos.LoadFromText(tWWW.text).GetUserMessageInfo());
                }
                if (mType == Constant.ServerRequestType.ShopInfoLoad || mType == Constant.ServerRequestType.ShopRefresh)
                {
                    // ShopInfoLoad and ShopRefresh replace the shop list and completion table and
                    // merge purchase records; ShopPurchase only merges purchase records below.
                    instance.mShopInfo = InGameShopInfo.LoadFromText(tWWW.text).GetShopListInfo();
                    CompletionItemProc(ShopCompletionItemInfo.LoadFromText(tWWW.text).GetCompletionItemInfo());
                    UserPurchaseInfoProc(UserInGameShopPurchaseInfo.LoadFromText(tWWW.text).GetUserShopPurchaseInfo());
                }
                if(mType == Constant.ServerRequestType.ShopPurchase)
                {
                    UserPurchaseInfoProc(UserInGameShopPurchaseInfo.LoadFromText(tWWW.text).GetUserShopPurchaseInfo());
                }
                // Replaces the drop list and game settings; the GameEnd check and inventory merges
                // later read b_monster_count and game_mode from these settings.
                if (mType == Constant.ServerRequestType.GameStart)
                {
                    instance.DropItemInfo.Clear();
                    instance.DropItemInfo = InGameContainerDropItemInfo.LoadFromText(tWWW.text).GetDropInfo();
                    instance.InGameSettingInfo = InGameContainerInGameSetInfo.LoadFromText(tWWW.text).GetInGameSetInfo();
                    instance.InGameSettingInfo.PlayerProgressInfoReset( instance.InGameSettingInfo.set_game_mode);
                }
                if(mType == Constant.ServerRequestType.UserAdvertComplete || mType == Constant.ServerRequestType.NickNameChange
                    || mType == Constant.ServerRequestType.StageRewardGet || mType == Constant.ServerRequestType.DailyDungeonReset
                    || mType == Constant.ServerRequestType.ComponuntRemove)
                {
                    // These types refresh player info alone, without quests or messages.
                    instance.PlayerInfo = UserdataContainerUserInfo.LoadFromText(tWWW.text).GetUserInfo();
                }
                if(mType == Constant.ServerRequestType.GameItemSelect || mType == Constant.ServerRequestType.ItemSell)
                {
                    // The stored game result is dropped and the drop list emptied, so
                    // GameCompleteInfo stays null until the next GameEnd.
                    instance.GameCompleteItemInfo = null;
                    instance.GameCompleteItemInfo = UserGameItemComplete.LoadFromText(tWWW.text).GetGameItemComplete();
                    instance.GameCompleteInfo = null;
                    instance.DropItemInfo.Clear();
                }
                if (mType == Constant.ServerRequestType.GameEnd)
                {
                    // Reset before the merge so only a new item from this response can set it; the
                    // inventory is merged only when b_monster_count is above 0 or game_mode is 3.
                    instance.mBossGetIteInvenNo = 0;
                    instance.GameCompleteInfo = UserGameResult.LoadFromText(tWWW.text).GetUserGameResult();
                    if((instance.InGameSettingInfo.b_monster_count > 0 || instance.InGameSettingInfo.game_mode == 3))
                    {
                        UserInventoryProc(mType, UserdataContainerIventory.LoadFromText(tWWW.text).GetEquipInfo());
                    }
                }
                if (mType == Constant.ServerRequestType.UserLogin || mType == Constant.ServerRequestType.UserSkillManage)
                {
                    // Login replaces the skill table; UserSkillManage merges into it.
                    UserSkillProc(mType, GetUserSkillInfo.LoadFromText(tWWW.text).GetSkillInfo());
                }
                if (mType == Constant.ServerRequestType.UserAdvertStart || mType == Constant.ServerRequestType.UserAdvertComplete)
                {
                    instance.AdvertInfo = UserAdvertInfos.LoadFromText(tWWW.text).GetAdvertInfo();
                    if(mType == Constant.ServerRequestType.UserAdvertComplete)
                    {
                        // The flag is cleared locally after the new advert info is stored.
                        instance.PlayerInfo.advert_flag = 0;

                    }
                }
                // Runs after the parse above, so a completed advert always leaves advert_no at 0
                // whatever the server sent.
                if(mType == Constant.ServerRequestType.UserAdvertComplete)
                {
                    instance.AdvertInfo.advert_no = 0;
                }
                if (mType == Constant.ServerRequestType.CashPurchaseStart)
                {
                    instance.CashPurchaseInfo = UserCashItemPurchaseInfos.LoadFromText(tWWW.text).GetPurchaseInfo();
                }
                if(mType == Constant.ServerRequestType.UserRankSearch)
                {
                    // Clear also empties the old list object for any code still holding it.
                    instance.SearchRrankInfo.Clear();
                    instance.SearchRrankInfo = UserRankSearchInfo.LoadFromText(tWWW.text).GetUserRankSearchInfo();
                }
                if (mType == Constant.ServerRequestType.UserRankEquipInfo)
                {
                    // Another user's ranking entry fills separate fields and leaves the player's
                    // own data untouched.
                    instance.RankUserInfo = UserdataContainerUserInfo.LoadFromText(tWWW.text).GetUserInfo();
                    instance.RankUserEquipInfo = UserdataContainerIventory.LoadFromText(tWWW.text).GetEquipInfo();
                }
                DataMng.instance.UpdateLoadingState(Constant.ServerStatus(mType, Constant.ServerConnStatus.Finish));
            }
            else
            {
                // A nonzero result code: Fail is reported while the code is still set, then it
                // returns to 0.
                DataMng.instance.UpdateLoadingState(Constant.ServerStatus(mType, Constant.ServerConnStatus.Fail));
                instance.mServerResult = 0;
            }
        }
        else
        {
            // Transport failure: -1 is visible only during the Fail report.
            instance.mServerResult = -1;
            DataMng.instance.UpdateLoadingState(Constant.ServerStatus(mType, Constant.ServerConnStatus.Fail));
            instance.mServerResult = 0;
        }

    }

    /// <summary>
    /// Login rebuilds PlayerEquipment from rows with item_count above 0, and a repeated inven_id
    /// there makes Add throw. Other types replace rows by inven_id, so a zero count removes the
    /// item: stored id 5 with count 2 plus response row 5 with count 0 leaves no id 5.
    /// </summary>
    public static void UserInventoryProc(Constant.ServerRequestType mResponseType, List<Equipment> mResponseData)
    {
        
        if (mResponseType == Constant.ServerRequestType.UserLogin)
        {
            if (instance.PlayerEquipment != null)
                instance.PlayerEquipment.Clear();

            for (int i = 0; i < mResponseData.Count; i++)
            {
                if(mResponseData[i].item_count > 0)
                {
                    instance.PlayerEquipment.Add(mResponseData[i].inven_id, mResponseData[i]);
                }
            }
        }
        else
        {
            for (int i = 0; i < mResponseData.Count; i++) 
            {
                if (instance.PlayerEquipment.ContainsKey(mResponseData[i].inven_id))
                {
                    instance.PlayerEquipment.Remove(mResponseData[i].inven_id);
                    if (mResponseData[i].item_count > 0)
                    {
                        instance.PlayerEquipment.Add(mResponseData[i].inven_id, mResponseData[i]);
                    }
                }

                else
                {
                    // Only rows new to the dictionary mark a gained item; when several are new,
                    // the last one wins.
                    if (mResponseData[i].item_count > 0)
                    {
                        instance.PlayerEquipment.Add(mResponseData[i].inven_id, mResponseData[i]);
                        if (mResponseType ==  Constant.ServerRequestType.ShopPurchase || mResponseType == Constant.ServerRequestType.StageRewardGet)
                        {
                            instance.mGetItemInvenNo = mResponseData[i].inven_id;
                        }
                        if (instance.InGameSettingInfo.b_monster_count > 0 || instance.InGameSettingInfo.game_mode == 3)
                        {
                            instance.mBossGetIteInvenNo = mResponseData[i].inven_id;
                        }
                    }
                }
            }
        }

        if(mResponseData.Count > 0)
        {
            instance.PlayerInventoryListRefresh();
        }
    }
    /// <summary>
    /// Login clears both forms and keeps the first row per skill_no; other types replace or add by
    /// skill_no, so the last row wins.
    /// </summary>
    public static void UserSkillProc(Constant.ServerRequestType mResponseType, List<UserSkillnfo> mResponseData)
    {
        if (mResponseType == Constant.ServerRequestType.UserLogin)
        {
            if (instance.SkillInfo != null)
                instance.SkillInfo.Clear();
            instance.PlayerSkills.Clear();

            for (int i = 0; i < mResponseData.Count; i++)
            {
                if (instance.PlayerSkills.ContainsKey(mResponseData[i].skill_no) == false)
                {
                    instance.PlayerSkills.Add(mResponseData[i].skill_no, mResponseData[i]);
                }
            }
        }
        else
        {
            for (int i = 0; i < mResponseData.Count; i++)
            {
                if (instance.PlayerSkills.ContainsKey(mResponseData[i].skill_no) == true)
                {
                    instance.PlayerSkills.Remove(mResponseData[i].skill_no);
                    instance.PlayerSkills.Add(mResponseData[i].skill_no, mResponseData[i]);
                }
                else
                {
                    instance.PlayerSkills.Add(mResponseData[i].skill_no, mResponseData[i]);
                }
            }
        }

        if (mResponseData.Count > 0)
        {
            instance.PlayerSkillListRefresh();
        }
    }


    /// <summary>
    /// Always starts empty, so the table matches this response; a repeated seq_no keeps the later
    /// row.
    /// </summary>
    public static void CompletionItemProc(List<CompletionItemInfo> mResponseData)
    {
        instance.mCompletionItemInfo.Clear();
        for (int i = 0; i < mResponseData.Count; i++)
        {
            if (instance.mCompletionItemInfo.ContainsKey(mResponseData[i].seq_no))
            {
                instance.mCompletionItemInfo.Remove(mResponseData[i].seq_no);
                instance.mCompletionItemInfo.Add(mResponseData[i].seq_no, mResponseData[i]);
            }
            else
            {
                instance.mCompletionItemInfo.Add(mResponseData[i].seq_no, mResponseData[i]);
            }
        }
    }
    /// <summary>
    /// Merges by shop_no without clearing, so shops missing from a response keep their old record;
    /// GetQuestInfo and GetMessageInfo below follow the same pattern.
    /// </summary>
    public static void UserPurchaseInfoProc(List<UserShopPurchaseInfo> mResponseData)
    {
        for (int i = 0; i < mResponseData.Count; i++)
        {
            if (instance.mUserShopPurchaseInfo.ContainsKey(mResponseData[i].shop_no))
            {
                instance.mUserShopPurchaseInfo.Remove(mResponseData[i].shop_no);
                instance.mUserShopPurchaseInfo.Add(mResponseData[i].shop_no, mResponseData[i]);
            }
            else
            {
                instance.mUserShopPurchaseInfo.Add(mResponseData[i].shop_no, mResponseData[i]);
            }
        }
    }

    public static void GetQuestInfo(List<QuestInfo> mResponseData)
    {
        for (int i = 0; i < mResponseData.Count; i++)
        {
            if (instance.UserQuestInfo.ContainsKey(mResponseData[i].quest_no))
            {
                instance.UserQuestInfo.Remove(mResponseData[i].quest_no);
                instance.UserQuestInfo.Add(mResponseData[i].quest_no, mResponseData[i]);
            }
            else
            {
                instance.UserQuestInfo.Add(mResponseData[i].quest_no, mResponseData[i]);
            }
        }
    }

    public static void GetMessageInfo(List<MessageListInfo> mResponseData)
    {
        for (int i = 0; i < mResponseData.Count; i++)
        {
            if (instance.UserMessageInfo.ContainsKey(mResponseData[i].message_no))
            {
                instance.UserMessageInfo.Remove(mResponseData[i].message_no);
                instance.UserMessageInfo.Add(mResponseData[i].message_no, mResponseData[i]);
            }
            else
            {
                instance.UserMessageInfo.Add(mResponseData[i].message_no, mResponseData[i]);
            }
        }
    }

    /// <summary>
    /// Clear runs on the old list object before the reference moves to a fresh list built from the
    /// dictionary values, in dictionary enumeration order.
    /// </summary>
    public void PlayerSkillListRefresh()
    {
        if (instance.SkillInfo != null)
            instance.SkillInfo.Clear();
        instance.SkillInfo = instance.PlayerSkills.Values.ToList();
    }
    public void PlayerInventoryListRefresh()
    {
       if(instance.Equip != null)
            instance.Equip.Clear();
        instance.Equip = instance.PlayerEquipment.Values.ToList();
    }

    /// <summary>
    /// Types other than the four listed count nothing.
    /// </summary>
    public void AddMonsterKill(Constant.MonsterType type)
    {
        switch (type)
        {
            case Constant.MonsterType.Stand:
                instance.InGameSettingInfo.n_monster_kill++;
                break;
            case Constant.MonsterType.StandBig:
                instance.InGameSettingInfo.r_monster_kill++;
                break;
            case Constant.MonsterType.Escape:
                instance.InGameSettingInfo.t_monster_kill++;
                break;
            case Constant.MonsterType.Boss:
                instance.InGameSettingInfo.b_monster_kill++;
                break;
        }
    }

    /// <summary>
    /// Fails when potion is 0 or below; with potion 1 it drops to 0 and the use counter rises by 1.
    /// </summary>
    public bool UsePotion()
    {
        Debug.Log("potion count:" + instance.PlayerInfo.potion);
        if (instance.PlayerInfo.potion - 1 < 0)
        {
            return false;
        }
        else
        {
            instance.PlayerInfo.potion--;
            instance.InGameSettingInfo.use_potion_count++;
            return true;
        }
    }
    /// <summary>
    /// Key 3 with useCount 2 leaves key 1 and adds 2 to use_key_count; useCount 4 returns false and
    /// changes nothing.
    /// </summary>
    public bool UseKey(int useCount)
    {
        if (instance.PlayerInfo.key - useCount < 0)
        {
            return false;
        }
        else
        {
            instance.PlayerInfo.key -= useCount;
            instance.InGameSettingInfo.use_key_count += useCount;
            return true;
        }
    }

    /// <summary>
    /// Resets every drop's g_flag to 0 without removing entries.
    /// </summary>
    public void ClearDropItemInfo()
    {
        for (int i = 0; i < instance.DropItemInfo.Count; i++)
        {
            instance.DropItemInfo[i].g_flag = 0;
        }
    }

    /// <summary>
    /// Scans the whole list, so when several entries match tid and id the last one is flagged.
    /// Returns its gid, or returns -1 and changes nothing when none matches.
    /// </summary>
    public int ChangeDropItemInfo(int tid, int id, int flag)
    {
        int idx = -1;
        for (int i = 0; i < instance.DropItemInfo.Count; i++)
        {
            if (instance.DropItemInfo[i].tid == tid && instance.DropItemInfo[i].id == id)
            {
                idx = i;
            }
        }
        if (idx == -1)
        {
            return -1;
        }
        instance.DropItemInfo[idx].g_flag = flag;
        return instance.DropItemInfo[idx].gid;
    }

    /// <summary>
    /// Removes by inven_id from the dictionary only; Equip keeps the item until the next inventory
    /// refresh, and a missing id is ignored.
    /// </summary>
    public void DeleteInvenItem(int idx)
    {
        instance.PlayerEquipment.Remove(idx);
    }

    public void DoCompleteGame()
    {
        instance.InGameSettingInfo.game_result = 0;
    }

    /// <summary>
    /// Stores difficulty plus one: difficulty 0 gives a player_step_count of 1.
    /// </summary>
    public void SetDiffculty(int difficulty)
    {
        InGameSettingInfo.player_step_count = difficulty + 1;
    }
}
