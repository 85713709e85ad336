/// <summary>
/// Plain record of account values, currencies and play counters, held as public fields with no
/// behaviour of its own.
/// </summary>
public class PlayerInfo
{
	public int id;
	public string token;
	public string gid;
	public string name;
	public int level;
	public int exp;
	public int gold;
	public int gem;
	public int key;
	public int potion;
	public int max_inven;
	public int advert_flag;
	public int play_chapter;
	public int boss_chapter;
	public int last_get_stage_clear_reward;
	public int daily_dungeon_flag;
	public int daily_dungeon_left_time;

	/// <summary>
	/// Counters come in today, weekly and total triples; nothing in the class resets them or
	/// derives one from another.
	/// </summary>
	public int today_play_count;
	public int weekly_play_count;
	public int total_play_count;
	public int today_moster_kill_count;
	public int weekly_moster_kill_count;
	public int total_moster_kill_count;
	public int today_boss_kill_count;
	public int weekly_boss_kill_count;
	public int total_boss_kill_count;
	public int today_item_upgrade_count;
	public int weekly_item_upgrade_count;
	public int total_item_upgrade_count;
	public int today_item_purification_count;
	public int weekly_item_purification_count;
	public int total_item_purification_count;
	public int today_item_enchant_count;
	public int weekly_item_enchant_count;
	public int total_item_enchant_count;
	public int total_epic_item_get_count;
	public int total_legend_item_get_count;

	/// <summary>
	/// Stamped with the local clock when the instance is constructed, not when its other fields are
	/// filled.
	/// </summary>
	public System.DateTime now_time = System.DateTime.Now;
}
