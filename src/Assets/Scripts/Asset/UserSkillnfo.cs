/// <summary>
/// Skill record; DataMng finds skills by skill_no and scales their values by skill_level.
/// </summary>
public class UserSkillnfo
{
	public int skill_no;
	public int skill_category;
	public int skill_group;
	public int skill_sub_group;
	public int skill_level;
	public int skill_max_level;
	public int limit_level;
	public int equip_slot;
}
