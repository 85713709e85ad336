/*
 * Pairs a skill slot's GameObject with its UserSkillnfo record, exposes both, and lets callers set
 * that record's equip_slot value.
 */
using UnityEngine;

struct SkillSlotInfo
{
	GameObject		SlotObject;
	UserSkillnfo 	SkillInfo;

	public void SetObject(GameObject setObj, UserSkillnfo setSkillInfo)
	{
		SlotObject = setObj;
		SkillInfo = setSkillInfo;
	}

	public UserSkillnfo GetSkillInfo()
	{
		return SkillInfo;
	}

	public GameObject GetSlotInfo()
	{
		return SlotObject;
	}

	public void ChangeEquipFlag(int setFlag)
	{
		SkillInfo.equip_slot = setFlag;
	}
}
