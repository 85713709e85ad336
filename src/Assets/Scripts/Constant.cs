/*
 * Shared game constants: enums for events, server requests, equipment slots, options, stuff and
 * effects, plus skill tables and a few helpers. ServerStatus turns a request type and its
 * connection status into a DataEvent. LoadLanguageText resolves a key in the language stored by
 * DataMng, ConvertOptionValue formats option values for display, and CheckScreenSize buckets the
 * aspect ratio. Some enum names double as strings elsewhere, in request URLs and sound paths, so
 * their spelling matters.
 */
using System;
using UnityEngine;

public static class Constant
{
	/// <summary>
	/// Length of DataMng's option arrays, so every option id used as an index must be 0 to 24;
	/// Dmg_PlusP (23) is the highest named option.
	/// </summary>
	public const int OPTION_COUNT = 25;

	/// <summary>
	/// Eight entries, as many as ActiveSkill has values.
	/// </summary>
	public static SkillMeta[] ActiveSkillMetas = new SkillMeta[] {
		new SkillMeta(10, 0, 0f, 0f),
		new SkillMeta(20, 2, 2f, 0.1f),
		new SkillMeta(15, 1, 1f, 0.1f),
		new SkillMeta(30, 2, 0.2f, 0.02f),
		new SkillMeta(15, 1, 0f, 0f),
		new SkillMeta(20, 2, 1.2f, 0.05f),
		new SkillMeta(20, 2, 1.2f, 0.05f),
		new SkillMeta(30, 3, 1.2f, 0.05f)
	};

	public static float[] SKILL_DEFAULT_VALUE1 = new float[20];
	/// <summary>
	/// Growth is 0 for the first eight entries and 1 for the other twelve.
	/// </summary>
	public static float[] SKILL_GROWTH_VALUE1 = { 0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 };
	/// <summary>
	/// DataMng.GetPassiveSkillExtra reads this pair at skill_no - 1, so skill numbers must be 1 to
	/// 20: IncreasePotion (15) has default 0 and growth 2, and at level 3 yields (0 + 2 × 3) / 100
	/// = 0.06.
	/// </summary>
	public static float[] SKILL_DEFAULT_VALUE2 = new float[20];
	public static float[] SKILL_GROWTH_VALUE2 = { 0, 0, 0, 0, 0, 0, 0, 0, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2 };

	public enum UiMode { Main, MainLobby, InGame }

	/// <summary>
	/// Events passed to DataMng observers; ServerStatus maps request outcomes onto these, with None
	/// when no event applies.
	/// </summary>
	public enum DataEvent
	{
		None, Server_Connect_Start, Version_Check_Finish, Loading_Meta_Fail, Loading_User_Finish, Loading_User_Fail,
		User_NickName_Change_Finish, User_NickName_Change_Fail, User_Account_Link_Finish, User_Account_Link_Fail,
		Social_Google_Success, Social_FB_Success, Ads_Show_Reward, Ads_Show_Fail,
		User_Advert_Start_Finish, User_Advert_Start_Fail, User_Advert_Complete_Finish, User_Coupon_Use_Finish, User_Coupon_Use_Fail,
		User_Message_Get_Finish, User_Quest_Complete_Finish, User_Rank_Search_Finish, User_Rank_Equip_Info_Finish,
		User_Skill_Equip_Finish, User_Skill_Equip_Fail, User_Skill_Manage_Finish, Daily_Dungeon_Reset_Finish, Stage_Reward_Get_Finish,
		Item_Equip_Finish, Item_Equip_Skin_Finish, Componunt_Equip_Finish, Componunt_Remove_Finish, Inventory_Extend_Finish, Item_Sell_Finish,
		Item_Upgrade_Finish, Item_Option_Change_Finish, Item_Purification_Finish, Item_Purification_Get_Finish,
		Shop_Info_Load_Finish, Shop_Purchase_Finish, Shop_Purchase_Fail, Shop_Refresh_Start, Shop_Refresh_Finish, Cash_Purchase_Finish,
		Ingame_Setting_Finish, Ingame_Setting_Fail, Ingame_Complete_Finish, Ingame_Complete_Fail, Ingame_Revival_Finish, Ingame_Revival_Fail,
		Ingame_Equip, Ingame_Step, Ingame_Battle, Ingame_PlayerDie, Ingame_Gameclear, Ingame_Item_Select_Finish
	}

	/// <summary>
	/// NetworkMng appends the member name to the server URL, so each name, spelling included, is
	/// part of a request path; renaming one changes the address requested.
	/// </summary>
	public enum ServerRequestType
	{
		GameMetaData, UserLogin, UserInfo, UserInventoryInfo, NickNameChange, UserAccountLink, UserAdvertStart, UserAdvertComplete,
		UserCouponUse, UserMessageGet, UserQuestComplete, UserRankSearch, UserRankEquipInfo, UserSkillEquip, UserSkillManage,
		DailyDungeonReset, StageRewardGet, itemEquip, ComponuntEquip, ComponuntRemove, InventoryExtend, ItemSell, ItemUpgrade,
		OptionChange, ItemPurification, ItemPurificatioGet, ShopInfoLoad, ShopPurchase, ShopRefresh, CashPurchaseStart,
		GameStart, GameEnd, GameItemSelect, GameRevival
	}

	public enum ServerConnStatus { Start, Finish, Fail }

	public enum LodingMode { Loding, ServerConnect, Login }

	public enum MoneyType { None = -1, Cash, Gold, Gem, SealStone }

	/// <summary>
	/// DataMng.ApplyData sums options from items whose state is above 0 and below 100, which covers
	/// every value here below Inven (100).
	/// </summary>
	public enum EquipState
	{
		EquipHead = 1, EquipChest, EquipHands, EquipLegs, EquipNecklace, EquipRing, EquipAmulet, EquipLeftHand, EquipRightHand,
		ShopEnchantSlot, ShopSmithSlot, ShopMaterialSlot, EquipHole, Component, Material,
		Inven = 100, TempStorage = 102, RankPopup,
		ShopPurificationSlot1 = 121, ShopPurificationSlot2, ShopPurificationSlot3, ShopPurificationSlot4, ShopPurificationSlot5,
		Temp = 200
	}

	public enum InventoryMode { InventoryMode, ItemEquipMode, ShopMode, DecompositionMode, ComponuntEquipMode }

	public enum InventoryTab
	{
		All, Weapons, Armors, Accessorys, Materials, Head, Chest, Hands, Legs, Necklace, Ring, Component, Material, Equips, Identifys, NonEquipItem
	}

	public enum ItemSort { Equipment, Rare, Recent }

	public enum ShopMode { MagicEnchantMode, SmithMode, SmithDecomposition, SkillManagerMode, ItemPurify, ShopMode }

	public enum ShopTabs { TabNone, TabGem, TabGold, TabEtc, TabItem, TabRandombox }

	public enum PopupButtonView { IsOK, IsYesNo, IsBuy }

	public static class PopUpMode
	{
		public const int Cost_Error = 3;
		public const int GemLack = 4;
		public const int NotEmptySlot = 5;
		public const int PurificationConfirm = 7;
		public const int Common_Error = 26;
	}

	/// <summary>
	/// SoundMng loads the clip at Sound/ plus the member name, so each name must match a clip under
	/// Resources/Sound.
	/// </summary>
	public enum SoundType
	{
		UIButton, UIPopup, UIEquip, UIBuy, UIEmpty, UIEnchant, UIPurification, UISkillMaster, BlackSmith,
		PlayerHitHeavy, PlayerHitLight, PlayerHurt, PlayerRecover, PlayerPotion, RewardPositive, RewardNegative,
		StuffPortal, StuffChestbox, ItemDrop, MonsterSuicide, BossDeath, BossClear, GameClear
	}

	public enum Tags { Untagged, Undefined, Tile, Block, Monster, Stuff, Unknown, Interaction, Map, Light, Sens, Player }

	/// <summary>
	/// Powers of two, so values combine with | and are tested with &amp;; Kill is bit 16 (65536).
	/// </summary>
	[Flags]
	public enum ActionType
	{
		NormalAttack = 1, MagicAttack = 2, Critical = 4, IgnoreArmor = 8, Stun = 16, Knockback = 32, Bleeding = 64,
		HPAbsorb = 128, MPAbsorb = 256, Reflect = 512, SkillSmash = 1024, SkillThrust = 2048, UseStuff = 4096,
		Request = 8192, Refresh = 16384, Escape = 32768, Kill = 65536
	}

	public enum ActionTypeEx { MPReduce, Nuffdamage, Slow, Stun }

	public enum ActiveSkill { Backstep = 1, Smash, Thrust, Heal, Evade, BlessedWeapon, BlessedArmor, Fury }

	public enum PassiveSkill { IncreasePotion = 15 }

	public enum CharacterState { None, Idle, Walk, SlowWalk, Dash, Attack, Skill, Stuned, Die, Awake, Sleep, Heal }

	public enum Direction { Left, Right }

	/// <summary>
	/// Values are option ids and index DataMng's option arrays: MaxHp 1, MinDmg 7, MinDef 15,
	/// PetResist 20, then a gap up to Dmg_PlusP 23.
	/// </summary>
	public enum Options
	{
		MaxHp = 1, MaxMp, HpRegen, MpRegen, HpDrain, MpDrain, MinDmg, AttackPeriod, CriticalChance, CriticalDmg, IgnoreArmorChance,
		MagicDamage, StunChance, KnockBackChance, MinDef, DefenseChance, Reflect, MagicPen, BleedingChance, PetResist, Dmg_PlusP = 23,
		/// <summary>
		/// Each second spelling is an alias with the same value, e.g. AttackDamage equals MinDmg
		/// (7); Enum.ToString on such a value may return either name.
		/// </summary>
		MaxHP = MaxHp, HPDrain = HpDrain, MPDrain = MpDrain, AttackDamage = MinDmg, AttackSpeed = AttackPeriod, CriticalLux = CriticalChance,
		CriticalAmp = CriticalDmg, BlockPierce = IgnoreArmorChance, Stun = StunChance, Knockback = KnockBackChance, Deffense = MinDef,
		HemoPen = BleedingChance
	}

	public enum EffectList
	{
		None, Guide, Stun, HitMonMagic, HitMonNormal, BlockPierce, Block, Critical, UserBlood, HpAbsorption, MpAbsorption,
		Nuff, Slow, Heal, Die, BossAppear, Reflect, HitUser, Summon, BigMonster, BigMonsterBoss, type_comp
	}

	public enum EffectType { BigMonster = (int)EffectList.BigMonster, BigMonsterBoss = (int)EffectList.BigMonsterBoss }

	public enum ParticleAtt { type_comp = (int)EffectList.type_comp }

	public enum MonsterType { None, Stand, StandBig, Escape, PetAttack, Boss, PetHeal, nomal = Stand }

	/// <summary>
	/// The mimic values -3, -2 and -1 are the same numbers as the chest entries of StuffEx.
	/// </summary>
	public enum MonsterEx { MimicGold = -3, MimicStone, MimicWood, bomber = 1 }

	public enum MapType { m1 = 1, m2 = 2, m5 = 5, light = 6, dungeon = 7 }

	/// <summary>
	/// Event is 3, leaving 2 unused, so Portal is 7, MarbleHP 8, MarbleMP 9 and BuffDefense 11;
	/// StuffPointCtrl splits its pools at MarbleHP, and attackBoost is an alias of MarbleHP.
	/// </summary>
	public enum StuffType
	{
		Obstacle, TreasureChest, Event = 3, Trap, TrapInterval, TrapSummon, Portal, MarbleHP, MarbleMP, BuffAttack, BuffDefense,
		attackBoost = MarbleHP
	}

	/// <summary>
	/// Chest kinds are negative (ChestGold -3, ChestStone -2, ChestWood -1), None is 0 and the
	/// battle entries are 1 to 3; StuffPointCtrl passes a chest value to StuffCtrl.Init as the
	/// stuff id.
	/// </summary>
	public enum StuffEx { ChestGold = -3, ChestStone, ChestWood, None, stuff_battle_01, stuff_battle_02, stuff_battle_03 }

	public enum StuffState { None, Idle, Active, ActiveDestroy, On, Off, Destroy }

	public enum EventRewardType
	{
		None, TakeHp, GiveHp, TakeMp, GiveMp, Bleeding, TakeBuff, GiveBuff, TakePet, GivePet, TakeItem, GiveItem, SummonMon, SummonTrap
	}

	public enum ItemRewardType { Worst, Random, Best }

	public enum BuffInfo { Bleeding, Stun, Poison, Sleep }

	public enum DialogueAnswer { Yes, No, Cancel }

	public enum ToastMessageType { Reward, Portal, Dungeon = 20 }

	public enum IngameCamMode { Move, Battle, Inven }

	/// <summary>
	/// Five values, the same count as the intensities in LightCtrl, which takes an index from 0 to
	/// 4.
	/// </summary>
	public enum IngameLightTimeType { day, DungeonUp, DungeonDown, DungeonNight, Darkest }

	public enum IGGameMode { dungeon = 3 }

	public enum IGMonModeType { boss = 1 }

	public enum DungeonMonsterIndex { bee = 1, kamikaze = 8 }

	public enum PlayState { Playing, Gameclear }

	public enum SortingLayers { Default, OnGround }

	public enum FadeLevel { Count = 6 }

	/// <summary>
	/// Start gives Shop_Refresh_Start for ShopRefresh and Server_Connect_Start for any other type.
	/// For Finish or Fail, the first switch covers the types that have their own fail event. Other
	/// types give None on Fail and their finish event from the second switch on Finish, e.g.
	/// ItemSell gives Item_Sell_Finish or None. UserInfo and UserInventoryInfo are in neither
	/// switch and give None unless the status is Start.
	/// </summary>
	public static DataEvent ServerStatus(ServerRequestType type, ServerConnStatus status)
	{
		if (status == ServerConnStatus.Start)
		{
			return type == ServerRequestType.ShopRefresh ? DataEvent.Shop_Refresh_Start : DataEvent.Server_Connect_Start;
		}

		bool fail = status == ServerConnStatus.Fail;
		switch (type)
		{
			case ServerRequestType.GameMetaData: return fail ? DataEvent.Loading_Meta_Fail : DataEvent.Version_Check_Finish;
			case ServerRequestType.UserLogin: return fail ? DataEvent.Loading_User_Fail : DataEvent.Loading_User_Finish;
			case ServerRequestType.NickNameChange: return fail ? DataEvent.User_NickName_Change_Fail : DataEvent.User_NickName_Change_Finish;
			case ServerRequestType.UserAccountLink: return fail ? DataEvent.User_Account_Link_Fail : DataEvent.User_Account_Link_Finish;
			case ServerRequestType.UserAdvertStart: return fail ? DataEvent.User_Advert_Start_Fail : DataEvent.User_Advert_Start_Finish;
			case ServerRequestType.UserCouponUse: return fail ? DataEvent.User_Coupon_Use_Fail : DataEvent.User_Coupon_Use_Finish;
			case ServerRequestType.UserSkillEquip: return fail ? DataEvent.User_Skill_Equip_Fail : DataEvent.User_Skill_Equip_Finish;
			case ServerRequestType.ShopPurchase: return fail ? DataEvent.Shop_Purchase_Fail : DataEvent.Shop_Purchase_Finish;
			case ServerRequestType.GameStart: return fail ? DataEvent.Ingame_Setting_Fail : DataEvent.Ingame_Setting_Finish;
			case ServerRequestType.GameEnd: return fail ? DataEvent.Ingame_Complete_Fail : DataEvent.Ingame_Complete_Finish;
			case ServerRequestType.GameRevival: return fail ? DataEvent.Ingame_Revival_Fail : DataEvent.Ingame_Revival_Finish;
		}
		if (fail)
		{
			return DataEvent.None;
		}

		switch (type)
		{
			case ServerRequestType.UserAdvertComplete: return DataEvent.User_Advert_Complete_Finish;
			case ServerRequestType.UserMessageGet: return DataEvent.User_Message_Get_Finish;
			case ServerRequestType.UserQuestComplete: return DataEvent.User_Quest_Complete_Finish;
			case ServerRequestType.UserRankSearch: return DataEvent.User_Rank_Search_Finish;
			case ServerRequestType.UserRankEquipInfo: return DataEvent.User_Rank_Equip_Info_Finish;
			case ServerRequestType.UserSkillManage: return DataEvent.User_Skill_Manage_Finish;
			case ServerRequestType.DailyDungeonReset: return DataEvent.Daily_Dungeon_Reset_Finish;
			case ServerRequestType.StageRewardGet: return DataEvent.Stage_Reward_Get_Finish;
			case ServerRequestType.itemEquip: return DataEvent.Item_Equip_Finish;
			case ServerRequestType.ComponuntEquip: return DataEvent.Componunt_Equip_Finish;
			case ServerRequestType.ComponuntRemove: return DataEvent.Componunt_Remove_Finish;
			case ServerRequestType.InventoryExtend: return DataEvent.Inventory_Extend_Finish;
			case ServerRequestType.ItemSell: return DataEvent.Item_Sell_Finish;
			case ServerRequestType.ItemUpgrade: return DataEvent.Item_Upgrade_Finish;
			case ServerRequestType.OptionChange: return DataEvent.Item_Option_Change_Finish;
			case ServerRequestType.ItemPurification: return DataEvent.Item_Purification_Finish;
			case ServerRequestType.ItemPurificatioGet: return DataEvent.Item_Purification_Get_Finish;
			case ServerRequestType.ShopInfoLoad: return DataEvent.Shop_Info_Load_Finish;
			case ServerRequestType.ShopRefresh: return DataEvent.Shop_Refresh_Finish;
			case ServerRequestType.CashPurchaseStart: return DataEvent.Cash_Purchase_Finish;
			case ServerRequestType.GameItemSelect: return DataEvent.Ingame_Item_Select_Finish;
		}
		return DataEvent.None;
	}

	/// <summary>
	/// Indexed by the number from DataMng.GetUseLanguage, whose default 2 picks English; a stored
	/// number outside 0 to 8 makes the lookup throw.
	/// </summary>
	static readonly string[] LANGUAGES = { "", "Korean", "English", "Japanese", "Chinese", "Taiwanese", "Spanish", "Vietnamese", "Thai" };

	/// <summary>
	/// Re-reads the stored language and assigns Localization.language on every call before the
	/// lookup, so this class caches no language.
	/// </summary>
	public static string LoadLanguageText(string key)
	{
		Localization.language = LANGUAGES[DataMng.instance.GetUseLanguage()];
		return Localization.Get(key);
	}

	/// <summary>
	/// Ids 3, 4, 5, 6, 9, 10, 11, 13, 14, 16, 17, 19, 20, 23 and 24 are fractions shown as a
	/// percent with one decimal, e.g. 0.125 becomes 12.5%. Other ids keep up to two decimals, e.g.
	/// 10 stays 10. Both formats use the current culture's decimal separator.
	/// </summary>
	public static string ConvertOptionValue(int optionId, float value)
	{
		switch (optionId)
		{
			case 3: case 4: case 5: case 6: case 9: case 10: case 11: case 13: case 14: case 16: case 17: case 19: case 20: case 23: case 24:
				return (value * 100f).ToString("0.#") + "%";
		}
		return value.ToString("0.##");
	}

	/// <summary>
	/// Buckets height divided by width: 2 or more gives 2, above 1.8 gives 3, below 1.7 gives 1,
	/// and 1.7 to 1.8 gives 0. For example, 2160 high by 1080 wide is 2.0 and gives 2, 1920 by 1080
	/// is about 1.78 and gives 0, and 1280 by 800 is 1.6 and gives 1. A landscape screen is below 1
	/// and also gives 1.
	/// </summary>
	public static int CheckScreenSize()
	{
		float ratio = (float)Screen.height / Screen.width;
		if (ratio >= 2f)
			return 2;
		if (ratio > 1.8f)
			return 3;
		if (ratio < 1.7f)
			return 1;
		return 0;
	}
}
