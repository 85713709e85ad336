// The parts of the missing "UIShop" prefab that the game's code reaches: each shop's panel carrying its manager, the slots shown in it, the shared detail window, effects and masks that start hidden.
using UnityEngine;
using static InventoryPrefab;

public static class ShopPrefab
{
	public static void Build()
	{
		UIShopMng shop = Resources.Load<GameObject>("UIShop").GetComponent<UIShopMng>();
		if (shop.mShopBuyUI == shop.mUiShopItemMng.gameObject) return;
		shop.mShopMagicEnchantUI = shop.mUiShopEnchantMng.gameObject;
		shop.mShopSmithUI = shop.mUiShopSmithMng.gameObject;
		shop.mShopSkillManageUI = shop.mUiSkillMng.gameObject;
		shop.mShopPurifyUI = shop.mUiPurificationMng.gameObject;
		shop.mShopBuyUI = shop.mUiShopItemMng.gameObject;
		shop.mShopSmithDecomposition = shop.mUiShopDecomposition.gameObject;
		shop.mMaks.SetActive(false);
		shop.mNotInputMask.SetActive(false);

		UIShopItemMng item = shop.mUiShopItemMng;
		item.mEffceAnimator.transform.SetParent(item.mRandomBoxEffect.transform, false);
		item.mRandomBoxEffect.SetActive(false);
		item.mShopGridInfo.transform.SetParent(item.mShopScrollView.transform, false);
		item.mPackageText1.transform.SetParent(item.mPackageItem1.transform, false);
		item.mPackageText2.transform.SetParent(item.mPackageItem2.transform, false);
		GameObject detail = new GameObject("ItemDetail");
		detail.transform.SetParent(shop.transform, false);
		item.mItemDetailInfo.transform.SetParent(detail.transform, false);
		item.mItemDetailInfo.mItemCardMng.gameObject.SetActive(true);
		shop.mItemDetailInfo = item.mItemDetailInfo.gameObject;
		shop.mUiPurificationMng.mItemDetailInfo = item.mItemDetailInfo;

		UIShopEnchantMng enchant = shop.mUiShopEnchantMng;
		foreach (UIShopEnchantTabMng scroll in new[] { enchant.mScroll1, enchant.mScroll2, enchant.mScroll3, enchant.mScroll4, enchant.mScroll5, enchant.mScroll6 })
			scroll.gameObject.SetActive(true);
		InventoryPrefab.Card(enchant.mEnchantSlot.AddComponent<UIItemCardMng>());
		UIShopSmithMng smith = shop.mUiShopSmithMng;
		InventoryPrefab.Card(smith.mUpgradeSlot.AddComponent<UIItemCardMng>());
		foreach (UIItemCardMng slot in new[] { smith.mMaterialSlot1, smith.mMaterialSlot2, smith.mMaterialSlot3, smith.mMaterialSlot4, smith.mMaterialSlot5 })
		{
			InventoryPrefab.Card(slot);
			slot.gameObject.SetActive(true);
		}
		smith.mSmithEffect.SetActive(false);

		UIShopSkillMng skill = shop.mUiSkillMng;
		GameObject[] slots = { skill.mActiveSkill1, skill.mActiveSkill2, skill.mActiveSkill3, skill.mActiveSkill4, skill.mActiveSkill5, skill.mActiveSkill6, skill.mActiveSkill7, skill.mActiveSkill8,
			skill.mPassiveSkill1, skill.mPassiveSkill11, skill.mPassiveSkill12, skill.mPassiveSkill13, skill.mPassiveSkill2, skill.mPassiveSkill21, skill.mPassiveSkill22, skill.mPassiveSkill23,
			skill.mPassiveSkill3, skill.mPassiveSkill31, skill.mPassiveSkill32, skill.mPassiveSkill33 };
		for (int i = 0; i < slots.Length; i++)
		{
			GameObject slot = slots[i];
			slot.transform.SetParent((i < 8 ? skill.mActiveTab : skill.mPassiveTab).transform, false);
			Part(slot, "Select", false);
			slot.AddComponent<UIShopSkillSlotMng>();
			Part(slot, "Icon", false);
			Part(slot, "Lock", false);
		}

		UIShopPurificationMng purify = shop.mUiPurificationMng;
		foreach (UIShopPurificationSlotMng slot in new[] { purify.mSlot1, purify.mSlot2, purify.mSlot3, purify.mSlot4, purify.mSlot5 })
		{
			foreach (Component part in new Component[] { slot.mItemCardInfoSlot, slot.mRemainTime, slot.mRemainTitle, slot.mRemainNeedGem, slot.mRemainIcon })
				part.transform.SetParent(slot.mSlotActive.transform, false);
			slot.mItemCardInfoSlot.gameObject.SetActive(true);
			slot.gameObject.SetActive(true);
		}
		purify.mPurificationEffect.SetActive(false);

		UIShopDecomposition decomposition = shop.mUiShopDecomposition;
		decomposition.mUiItemCompleteMng.transform.SetParent(decomposition.mItemCompletePanel.transform, false);
		decomposition.mUiItemCompleteMng.gameObject.SetActive(true);
		decomposition.mItemCompletePanel.SetActive(false);
	}
}
