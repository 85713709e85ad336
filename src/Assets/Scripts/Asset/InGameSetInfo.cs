/*
 * Maps XML text sent by a server onto plain C# objects. The field classes tie each public field to
 * a short element name through XmlElement. The wrapper classes are all marked XmlRoot("root") and
 * each holds one field or one list. A caller passes response text to a wrapper's static
 * LoadFromText, which runs XmlSerializer over it, and then reads the payload through that
 * wrapper's getter. Element names are only unique within one class: "sc" is step_count in
 * InGameSetInfo, shop_category in ShopItemInfo and sealstone_count in MessageListInfo.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Combines stage settings read under the ingameinfo element with per-run tallies that the client
/// keeps. The tallies are the fields without XmlElement, and PlayerProgressInfoReset clears them.
/// </summary>
public class InGameSetInfo
{
    /// <summary>
    /// The n, r, t and b prefixes keep one naming scheme across the gold, count and kill fields.
    /// Each letter has one field in each group.
    /// </summary>
    [XmlElement("st")]
    public int stage_no;

    [XmlElement("sc")]
    public int step_count;

    [XmlElement("nmg")]
    public int n_monster_gold;

    [XmlElement("rmg")]
    public int r_monster_gold;

    [XmlElement("tmg")]
    public int t_monster_gold;

    [XmlElement("bmg")]
    public int b_monster_gold;

    [XmlElement("ncnt")]
    public int n_monster_count;

    [XmlElement("rcnt")]
    public int r_monster_count;

    [XmlElement("tcnt")]
    public int t_monster_count;

    [XmlElement("bcnt")]
    public int b_monster_count;

    [XmlElement("gn")]
    public int game_no;

    [XmlElement("gm")]      //게임모드
    public int set_game_mode;

    /// <summary>
    /// Has no XmlElement, so XmlSerializer maps it to an element named game_mode.
    /// PlayerProgressInfoReset overwrites it with its argument, and that value is kept apart from
    /// set_game_mode, which comes from "gm".
    /// </summary>
    public int game_mode;

    /// <summary>
    /// PlayerProgressInfoReset sets this to 1, unlike the other per-run fields, which all go back
    /// to 0.
    /// </summary>
    public int game_result;
    public int player_step_count;

    //몬스터 타입별 잡은 수
    public int n_monster_kill;
    public int r_monster_kill;
    public int t_monster_kill;
    public int b_monster_kill;
    public int use_potion_count;
    public int use_key_count;

    //플레이어가 입은 최소, 최대 데미지
    public int player_min_damage;
    public int player_max_damage;

    /// <summary>
    /// Overwrites only the client-side tally fields and game_mode. stage_no, the gold and count
    /// values and set_game_mode keep what the XML supplied, so a freshly loaded object can start a
    /// new run without being parsed again.
    /// </summary>
    public void PlayerProgressInfoReset(int mGameMode)
    {
        game_mode = mGameMode;
        game_result = 1;
        player_step_count = 0;
        n_monster_kill = 0;
        r_monster_kill = 0;
        t_monster_kill = 0;
        b_monster_kill = 0;
        use_potion_count = 0;
        use_key_count = 0;
        player_min_damage = 0;
        player_max_damage = 0;
    }
}

/// <summary>
/// Carries one game's outcome as parsed from the game_result element. It holds level and experience
/// before and after, the number of level-ups and the step, coin and key amounts gained. Any element
/// that is absent leaves its int at 0.
/// </summary>
public class GameResult
{
    [XmlElement("gm")]
    public int game_mode;

    [XmlElement("pc")]
    public int proc_no;

    [XmlElement("lc")]
    public int levelup_count;

    [XmlElement("bl")]
    public int before_level;

    [XmlElement("be")]
    public int before_exp;

    [XmlElement("al")]
    public int after_level;

    [XmlElement("ae")]
    public int after_exp;

    [XmlElement("gs")]
    public int get_step;

    [XmlElement("gc")]
    public int get_coin;

    [XmlElement("gk")]
    public int get_key;

    [XmlElement("ic")]  //is_clear
    public int is_clear;
}

/// <summary>
/// Holds up to ten material slots as numbered field pairs, not as a list. A slot whose mi/mic
/// elements are missing keeps inventory number 0 and count 0, so readers must check each of the ten
/// pairs by name.
/// </summary>
public class GameItemCompleteResult
{
    [XmlElement("gd")]
    public int get_gold;

    [XmlElement("mi1")]
    public int material_inven_no_1;

    [XmlElement("mic1")]
    public int material_item_count_1;

    [XmlElement("mi2")]
    public int material_inven_no_2;

    [XmlElement("mic2")]
    public int material_item_count_2;

    [XmlElement("mi3")]
    public int material_inven_no_3;

    [XmlElement("mic3")]
    public int material_item_count_3;

    [XmlElement("mi4")]
    public int material_inven_no_4;

    [XmlElement("mic4")]
    public int material_item_count_4;

    [XmlElement("mi5")]
    public int material_inven_no_5;

    [XmlElement("mic5")]
    public int material_item_count_5;

    [XmlElement("mi6")]
    public int material_inven_no_6;

    [XmlElement("mic6")]
    public int material_item_count_6;

    [XmlElement("mi7")]
    public int material_inven_no_7;

    [XmlElement("mic7")]
    public int material_item_count_7;

    [XmlElement("mi8")]
    public int material_inven_no_8;

    [XmlElement("mic8")]
    public int material_item_count_8;

    [XmlElement("mi9")]
    public int material_inven_no_9;

    [XmlElement("mic9")]
    public int material_item_count_9;

    [XmlElement("mi10")]
    public int material_inven_no_10;

    [XmlElement("mic10")]
    public int material_item_count_10;
}

/// <summary>
/// One shop entry from the slist array, with price, money type, purchase limits and a tag.
/// </summary>
public class ShopItemInfo
{
    [XmlElement("sn")]
    public int shop_no;

    [XmlElement("sc")]
    public int shop_category;

    [XmlElement("so")]
    public int shop_order;

    [XmlElement("mt")]
    public int money_type;

    [XmlElement("pr")]
    public int item_price; //얼마인지

    [XmlElement("ic")]
    public int item_count;

    /// <summary>
    /// today_max_purchase comes from "tc", the same element name that UserShopPurchaseInfo uses for
    /// today_purchase_count, while the all-time limit comes from "mc".
    /// </summary>
    [XmlElement("tc")]
    public int today_max_purchase;

    [XmlElement("mc")]
    public int total_max_purchase;

    [XmlElement("tg")]
    public int shop_tag;

    [XmlElement("sq")]
    public int seq_no;

    /// <summary>
    /// A remaining time as sent by the server. It is measured from the moment of the response, and
    /// now_time below marks that moment.
    /// </summary>
    [XmlElement("lt")]
    public int shop_table_left_time;

    /// <summary>
    /// Filled from the local clock when the object is constructed, which for a parsed entry is the
    /// moment LoadFromText builds it. It has no XmlElement, so an element named now_time in the XML
    /// would replace it.
    /// </summary>
    public System.DateTime now_time = System.DateTime.Now;
}

/// <summary>
/// One item entry from the sclist array, with up to ten option slots. Each slot pairs an int id
/// ("opN") with a float value ("opvN"), and absent slots stay at id 0 and value 0.
/// </summary>
public class CompletionItemInfo
{
    [XmlElement("sq")]
    public int seq_no;

    [XmlElement("id")]
    public int id;

    [XmlElement("gr")]
    public int grade;

    [XmlElement("pl")]
    public int power_level;

    [XmlElement("it")]
    public int item_type;

    [XmlElement("hc")]
    public int hole_cnt;

    [XmlElement("op1")]
    public int option_id1;

    [XmlElement("opv1")]
    public float option_val1;

    [XmlElement("op2")]
    public int option_id2;

    [XmlElement("opv2")]
    public float option_val2;

    [XmlElement("op3")]
    public int option_id3;

    [XmlElement("opv3")]
    public float option_val3;

    [XmlElement("op4")]
    public int option_id4;

    [XmlElement("opv4")]
    public float option_val4;

    [XmlElement("op5")]
    public int option_id5;

    [XmlElement("opv5")]
    public float option_val5;

    [XmlElement("op6")]
    public int option_id6;

    [XmlElement("opv6")]
    public float option_val6;

    [XmlElement("op7")]
    public int option_id7;

    [XmlElement("opv7")]
    public float option_val7;

    [XmlElement("op8")]
    public int option_id8;

    [XmlElement("opv8")]
    public float option_val8;

    [XmlElement("op9")]
    public int option_id9;

    [XmlElement("opv9")]
    public float option_val9;

    [XmlElement("op10")]
    public int option_id10;

    [XmlElement("opv10")]
    public float option_val10;   
}

/// <summary>
/// Advert state parsed from the "ais" element. goods_coount is read from "gi", and now_time is
/// stamped on construction the same way as in ShopItemInfo.
/// </summary>
public class UserAdvertInfo
{
    [XmlElement("an")]
    public int advert_no;

    [XmlElement("lt")]
    public int left_time;

    [XmlElement("gi")]
    public int goods_coount;

    public System.DateTime now_time = System.DateTime.Now;
}

/// <summary>
/// A per-shop purchase count. shop_no uses the "sn" element and field name that ShopItemInfo uses,
/// so the two records can be matched on that value.
/// </summary>
public class UserShopPurchaseInfo
{
    [XmlElement("sn")]
    public int shop_no;

    [XmlElement("tc")]
    public int today_purchase_count;
}

/// <summary>
/// A quest entry with up to three reward type and quantity pairs. now_count has no XmlElement, so
/// it is read only from an element literally named now_count and otherwise stays 0.
/// </summary>
public class QuestInfo
{
    [XmlElement("qc")]
    public int quest_category;

    [XmlElement("qn")]
    public int quest_no;

    [XmlElement("pt")]	//조건 타입
    public int proc_type;

    [XmlElement("qo")]
    public int quest_order;

    [XmlElement("cc")]
    public int complete_count;

    [XmlElement("cf")]
    public int complete_flag;

    [XmlElement("rt1")]
    public int reward_type_1;

    [XmlElement("rq1")]
    public int reward_quantity_1;

    [XmlElement("rt2")]
    public int reward_type_2;

    [XmlElement("rq2")]
    public int reward_quantity_2;

    [XmlElement("rt3")]
    public int reward_type_3;

    [XmlElement("rq3")]
    public int reward_quantity_3;

    public int now_count;
}

public class MessageListInfo
{
    [XmlElement("mn")]
    public int message_no;

    [XmlElement("mt")]
    public int message_type;

    [XmlElement("qf")]
    public int quick_get_flag;

    [XmlElement("gc")]
    public int gold_count;

    [XmlElement("ge")]
    public int gem_count;

    [XmlElement("sc")]
    public int sealstone_count;

    [XmlElement("ks")]
    public int key_count;

    [XmlElement("ps")]
    public int potion_count;

    [XmlElement("im")]
    public int item_code;

    [XmlElement("ic")]
    public int item_count;

    [XmlElement("lt")]
    public int message_left_time;

    /// <summary>
    /// Builds a new object and copies each of the eleven fields. Every field is an int, so the copy
    /// shares no state with the source, and changing one never affects the other.
    /// </summary>
    public MessageListInfo DeepCopy()
    {
        MessageListInfo mtmp = new MessageListInfo();
        mtmp.message_no = this.message_no;
        mtmp.message_type = this.message_type;
        mtmp.quick_get_flag = this.quick_get_flag;
        mtmp.gold_count = this.gold_count;
        mtmp.gem_count = this.gem_count;
        mtmp.sealstone_count = this.sealstone_count;
        mtmp.key_count = this.key_count;
        mtmp.potion_count = this.potion_count;
        mtmp.item_count = this.item_count;
        mtmp.item_code = this.item_code;
        mtmp.message_left_time = this.message_left_time;

        return mtmp;
    }
}

/// <summary>
/// Purchase data where product_id and shop_no are strings. This differs from the int shop_no in the
/// shop classes.
/// </summary>
public class UserCashItemPurchaseInfo
{
    [XmlElement("tid")]
    public int receipt_no;

    [XmlElement("pid")]
    public string product_id;

    [XmlElement("sid")]
    public string shop_no;

    /// <summary>
    /// The receipt fields start as string.Empty rather than null and have no XmlElement. They keep
    /// that default unless elements with these exact field names appear or code assigns them.
    /// </summary>
    public string receipt_str = string.Empty;

    public string receipt_signature = string.Empty;

    public string receipt_token = string.Empty;
}

public class RankInfo
{
    [XmlElement("rt")]
    public int rank_type;

    [XmlElement("rn")]
    public int rank_no;

    [XmlElement("un")]
    public int user_no;

    [XmlElement("nn")]
    public string user_nickname;

    [XmlElement("bs")]
    public int battle_score;

    [XmlElement("bt")]
    public int battle_time;

    [XmlElement("lt")]
    public int last_refresh_time;

    /// <summary>
    /// Copies all seven fields into a new RankInfo. user_nickname is a string and strings cannot be
    /// changed in place, so sharing that reference still leaves the two objects independent.
    /// </summary>
    public RankInfo DeepCopy()
    {
        RankInfo tmpInfo = new RankInfo();

        tmpInfo.rank_type = this.rank_type;
        tmpInfo.rank_no = this.rank_no;
        tmpInfo.user_no = this.user_no;
        tmpInfo.user_nickname = this.user_nickname;
        tmpInfo.battle_score = this.battle_score;
        tmpInfo.battle_time = this.battle_time;
        tmpInfo.last_refresh_time = this.last_refresh_time;

        return tmpInfo;
    }
}

//==================================================================================================
	[XmlRoot("root")]
	public class ServerResult
	{
	    /// <summary>
	    /// Holds the integer read from the "result" child of root. It is 0 when that element is
	    /// absent.
	    /// </summary>
	    [XmlElement("result")]
	    public int mServerResult;
	
	    /// <summary>
	    /// Builds a new XmlSerializer on every call and reads from a StringReader. Null text makes
	    /// StringReader throw. Malformed XML, or a root element not named "root", makes Deserialize
	    /// throw InvalidOperationException. Unknown elements are ignored, so extra data in the
	    /// response does not fail parsing. The other wrappers below repeat this same pattern.
	    /// </summary>
	    public static ServerResult LoadFromText(string text)
	    {
	        XmlSerializer serializer = new XmlSerializer(typeof(ServerResult));
	        return serializer.Deserialize(new System.IO.StringReader(text)) as ServerResult;
	    }
	
	    /// <summary>
	    /// Returns the parsed code as is, 0 if the response had no result element.
	    /// </summary>
	    public int GetServerResult()
	    {
	        return mServerResult;
	    }
	}

//==================================================================================================
	[XmlRoot("root")]
	public class UserCashItemPurchaseInfos
	{
		/// <summary>
		/// Filled from a single "iap" element and null when the response lacks it.
		/// </summary>
		[XmlElement("iap")]
		public UserCashItemPurchaseInfo mPurchaseInfo;
		
		public static UserCashItemPurchaseInfos LoadFromText(string text)
		{
		    XmlSerializer serializer = new XmlSerializer(typeof(UserCashItemPurchaseInfos));
		    return serializer.Deserialize(new System.IO.StringReader(text)) as UserCashItemPurchaseInfos;
		}
		
		public UserCashItemPurchaseInfo GetPurchaseInfo()
		{
			return mPurchaseInfo;
		}
	}
//==================================================================================================
	[XmlRoot("root")]
	public class UserdataContainerUserInfo
	{
		/// <summary>
		/// The player_info element parsed as PlayerInfo. It is null if that element is absent.
		/// </summary>
		[XmlElement("player_info")]
		public PlayerInfo mPlayerInfo;
		
		    public static UserdataContainerUserInfo LoadFromText(string text)
		    {
		        XmlSerializer serializer = new XmlSerializer(typeof(UserdataContainerUserInfo));
		        return serializer.Deserialize(new System.IO.StringReader(text)) as UserdataContainerUserInfo;
		    }
		    
		    public PlayerInfo GetUserInfo()
		    {
		    	return mPlayerInfo;
		    }
	}
	
//==================================================================================================
	[XmlRoot("root")]
	public class UserdataContainerIventory
	{
		/// <summary>
		/// Expects the form &lt;equips&gt;&lt;equip/&gt;...&lt;/equips&gt;. If equips is missing
		/// the list stays null, and if it is present but empty the list is empty, so callers must
		/// handle both cases.
		/// </summary>
		[XmlArray("equips")]
	    [XmlArrayItem("equip")]
	    public List<Equipment> mEquip;	
	
		    public static UserdataContainerIventory LoadFromText(string text)
		    {
		        XmlSerializer serializer = new XmlSerializer(typeof(UserdataContainerIventory));
		        return serializer.Deserialize(new System.IO.StringReader(text)) as UserdataContainerIventory;
		    }
		    
		    /// <summary>
		    /// Returns the same list instance the container holds, so changes a caller makes to it
		    /// are seen through the container as well.
		    /// </summary>
		    public List<Equipment> GetEquipInfo()
		    {
		    	return mEquip;
		    }
	}
//==================================================================================================
	[XmlRoot("root")]
    public class InGameContainerDropItemInfo
    {
        /// <summary>
        /// Parsed from ditems/ditem pairs. The list is null without a ditems element.
        /// </summary>
        [XmlArray("ditems")]
        [XmlArrayItem("ditem")]
        public List<InGameInfoDropItems> mInGameInfoDropItem;
 
        public static InGameContainerDropItemInfo LoadFromText(string text)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(InGameContainerDropItemInfo));
            return serializer.Deserialize(new System.IO.StringReader(text)) as InGameContainerDropItemInfo;
        }
 
        public List<InGameInfoDropItems> GetDropInfo()
        {
            return mInGameInfoDropItem;
        }
    }
//================================================================================================== 
	[XmlRoot("root")]
	public class InGameContainerInGameSetInfo
	{
		/// <summary>
		/// Filled from "ingameinfo". The client-side tally fields of InGameSetInfo are also read if
		/// the XML happens to carry elements with their field names.
		/// </summary>
		[XmlElement("ingameinfo")]
		public InGameSetInfo mInGameSetInfo;
	
		 public static InGameContainerInGameSetInfo LoadFromText(string text)
		    {
		        XmlSerializer serializer = new XmlSerializer(typeof(InGameContainerInGameSetInfo));
		        return serializer.Deserialize(new System.IO.StringReader(text)) as InGameContainerInGameSetInfo;
		    }
	    
	    public InGameSetInfo GetInGameSetInfo()
	    {
	    	return mInGameSetInfo;
	    }
	}
//==================================================================================================
[XmlRoot("root")]
	public class GetUserSkillInfo
	{
		/// <summary>
		/// Parsed from skills/skill, and null when skills is missing.
		/// </summary>
		[XmlArray("skills")]
		[XmlArrayItem("skill")]
		public List<UserSkillnfo> mUserSkillInfo;
		
		    public static GetUserSkillInfo LoadFromText(string text)
		    {
		        XmlSerializer serializer = new XmlSerializer(typeof(GetUserSkillInfo));
		        return serializer.Deserialize(new System.IO.StringReader(text)) as GetUserSkillInfo;
		    }
		    
		    public List<UserSkillnfo> GetSkillInfo()
		    {
		    	return mUserSkillInfo;
		    }
	}
//==================================================================================================
	[XmlRoot ("root")]
	public class UserGameResult
	{
		/// <summary>
		/// The game_result element here is a whole GameResult object. It is unrelated to the int
		/// game_result field of InGameSetInfo.
		/// </summary>
		[XmlElement("game_result")]
		public GameResult mUserGameResult;
		
		    public static UserGameResult LoadFromText(string text)
		    {
		        XmlSerializer serializer = new XmlSerializer(typeof(UserGameResult));
		        return serializer.Deserialize(new System.IO.StringReader(text)) as UserGameResult;
		    }
		    
		    public GameResult GetUserGameResult()
		    {
		    	return mUserGameResult;
		    }
	}
//==================================================================================================
	[XmlRoot ("root")]
	public class UserGameItemComplete
	{
		 /// <summary>
		 /// Parsed from "gameitem_result" into the ten-slot material result. It is null if the
		 /// element is missing.
		 /// </summary>
		 [XmlElement("gameitem_result")]
		 public GameItemCompleteResult mGameItemResult;
		 
		    public static UserGameItemComplete LoadFromText(string text)
		    {
		        XmlSerializer serializer = new XmlSerializer(typeof(UserGameItemComplete));
		        return serializer.Deserialize(new System.IO.StringReader(text)) as UserGameItemComplete;
		    }
		    
		    public GameItemCompleteResult GetGameItemComplete()
		    {
		    	return mGameItemResult;
		    }
	}

//==================================================================================================
	[XmlRoot("root")]
	public class InGameShopInfo
	{
		/// <summary>
		/// The shop list arrives as slist wrapping "list" items. Each ShopItemInfo gets its own
		/// now_time as it is built during parsing.
		/// </summary>
		[XmlArray("slist")]
	    [XmlArrayItem("list")]
	    public List<ShopItemInfo> mInGameShopList;
	
		    public static InGameShopInfo LoadFromText(string text)
		    {
		        XmlSerializer serializer = new XmlSerializer(typeof(InGameShopInfo));
		        return serializer.Deserialize(new System.IO.StringReader(text)) as InGameShopInfo;
		    }
		    
		    public List<ShopItemInfo> GetShopListInfo()
		    {
		    	return mInGameShopList;
		    }
	}
//==================================================================================================
	[XmlRoot("root")]
	public class ShopCompletionItemInfo
	{
		/// <summary>
		/// Parsed from sclist wrapping cilist items.
		/// </summary>
		[XmlArray("sclist")]
	    [XmlArrayItem("cilist")]
	    public List<CompletionItemInfo> mCompletionItemInfo;
	
		    public static ShopCompletionItemInfo LoadFromText(string text)
		    {
		        XmlSerializer serializer = new XmlSerializer(typeof(ShopCompletionItemInfo));
		        return serializer.Deserialize(new System.IO.StringReader(text)) as ShopCompletionItemInfo;
		    }
		    
		    public List<CompletionItemInfo> GetCompletionItemInfo()
		    {
		    	return mCompletionItemInfo;
		    }
	}
//==================================================================================================
	[XmlRoot("root")]
	public class UserInGameShopPurchaseInfo
	{
		/// <summary>
		/// Parsed from usinfo wrapping uslist items, one per shop_no.
		/// </summary>
		[XmlArray("usinfo")]
	    [XmlArrayItem("uslist")]
	    public List<UserShopPurchaseInfo> mUserShopPurchaseInfo;
		
		    public static UserInGameShopPurchaseInfo LoadFromText(string text)
		    {
		        XmlSerializer serializer = new XmlSerializer(typeof(UserInGameShopPurchaseInfo));
		        return serializer.Deserialize(new System.IO.StringReader(text)) as UserInGameShopPurchaseInfo;
		    }
		    
		    public List<UserShopPurchaseInfo> GetUserShopPurchaseInfo()
		    {
		    	return mUserShopPurchaseInfo;
		    }
	}
//==================================================================================================
	[XmlRoot("root")]
	public class UserQuestInfos
	{
		/// <summary>
		/// Parsed from qls wrapping ql items.
		/// </summary>
		[XmlArray("qls")]
	    [XmlArrayItem("ql")]
	    public List<QuestInfo> mUserQuestInfo;
	    
		    public static UserQuestInfos LoadFromText(string text)
		    {
		        XmlSerializer serializer = new XmlSerializer(typeof(UserQuestInfos));
		        return serializer.Deserialize(new System.IO.StringReader(text)) as UserQuestInfos;
		    }
		    
		    public List<QuestInfo> GetUserQuestInfo()
		    {
		    	return mUserQuestInfo;
		    }
	}
//==================================================================================================
	[XmlRoot("root")]
	public class UserMessageInfos
	{
		/// <summary>
		/// Parsed from mls wrapping ml items. Entries can be duplicated with
		/// MessageListInfo.DeepCopy when an independent copy is needed.
		/// </summary>
		[XmlArray("mls")]
	    [XmlArrayItem("ml")]
	    public List<MessageListInfo> mUserMessageInfo;
	    
		    public static UserMessageInfos LoadFromText(string text)
		    {
		        XmlSerializer serializer = new XmlSerializer(typeof(UserMessageInfos));
		        return serializer.Deserialize(new System.IO.StringReader(text)) as UserMessageInfos;
		    }
		    
		    public List<MessageListInfo> GetUserMessageInfo()
		    {
		    	return mUserMessageInfo;
		    }
	}
//==================================================================================================
	[XmlRoot("root")]
	public class UserAdvertInfos
	{
		/// <summary>
		/// A single advert record from "ais", not a list, despite the plural class name.
		/// </summary>
		[XmlElement("ais")]
	    public UserAdvertInfo mAdvertInfo;
	    
		    public static UserAdvertInfos LoadFromText(string text)
		    {
		        XmlSerializer serializer = new XmlSerializer(typeof(UserAdvertInfos));
		        return serializer.Deserialize(new System.IO.StringReader(text)) as UserAdvertInfos;
		    }
		    
		    public UserAdvertInfo GetAdvertInfo()
		    {
		    	return mAdvertInfo;
		    }	    
	}
//==================================================================================================
	[XmlRoot("root")]
	public class UserRankSearchInfo
	{
		/// <summary>
		/// Parsed from rks wrapping rk items, and null if rks is absent.
		/// </summary>
		[XmlArray("rks")]
	    [XmlArrayItem("rk")]
	    public List<RankInfo> mUserRankSearchInfo;
	
		    public static UserRankSearchInfo LoadFromText(string text)
		    {
		        XmlSerializer serializer = new XmlSerializer(typeof(UserRankSearchInfo));
		        return serializer.Deserialize(new System.IO.StringReader(text)) as UserRankSearchInfo;
		    }
		    
		    /// <summary>
		    /// Returns the held list itself, not a copy. RankInfo.DeepCopy gives independent
		    /// entries when callers need them.
		    /// </summary>
		    public List<RankInfo> GetUserRankSearchInfo()
		    {
		    	return mUserRankSearchInfo;
		    }
	}
