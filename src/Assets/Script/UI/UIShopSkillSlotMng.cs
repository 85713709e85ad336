/*
 * Shows one skill slot's level label: MAX once the level reaches the maximum, the number
 * otherwise, hidden while the level is 0 or below.
 */
using UnityEngine;

public class UIShopSkillSlotMng : MonoBehaviour {
	
	public UIShopSkillMng	mUiShopSkillMng;
	public UILabel			mSkillLevel;
	private UserSkillnfo	mSkillSlotInfo;

	public void SetSlotInfo(UserSkillnfo setSkillInfo) 
	{
		mSkillSlotInfo = setSkillInfo;
		(mSkillLevel).text = (setSkillInfo.skill_level >= setSkillInfo.skill_max_level) ? "MAX" : setSkillInfo.skill_level.ToString();
		((mSkillLevel).gameObject).SetActive(setSkillInfo.skill_level > 0 ? true : false);
	}
}
