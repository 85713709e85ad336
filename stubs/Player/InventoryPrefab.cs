// The parts of the missing "UIInventory" prefab that the game's code reaches: buttons found by name, panels that hold the slots and the status, the detail windows' cards.
using System.Reflection;
using UnityEngine;

public static class InventoryPrefab
{
	public static void Build()
	{
		GameObject ui = Resources.Load<GameObject>("UIInventory");
		UIInventoryMng inv = ui.GetComponent<UIInventoryMng>();
		if (inv.mStatusMng.gameObject.activeSelf) return;
		UILabel[] tabs = { inv.mTab1Text, inv.mTab2Text, inv.mTab3Text, inv.mTab4Text, inv.mTab5Text };
		string[] names = { "AllTab", "WeaponTab", "ArmorTab", "AcceTab", "MaterialTab" };
		for (int i = 0; i < 5; i++) tabs[i].transform.SetParent(Part(inv.mInventoryTabs, names[i]).transform, false);
		UILabel[] sorts = { inv.mSort1Text, inv.mSort2Text, inv.mSort3Text };
		for (int i = 0; i < 3; i++)
		{
			sorts[i].name = "Label(Setting" + (i + 1) + ")";
			sorts[i].transform.SetParent(inv.mSortList.transform, false);
		}
		inv.mSortList.SetActive(false);
		foreach (GameObject slot in new[] { inv.mEquipHead, inv.mEquipChest, inv.mEquipHands, inv.mEquipLegs, inv.mEquipNecklace, inv.mEquipRing, inv.mEquipLeftHand, inv.mEquipRightHand })
		{
			slot.transform.SetParent(inv.mPlayerEquipAreaEquipInfo.transform, false);
			Card(slot.AddComponent<UIItemCardMng>());
		}
		foreach (UIItemCardMng slot in new[] { inv.mMaterialSlot1, inv.mMaterialSlot2, inv.mMaterialSlot3, inv.mMaterialSlot4, inv.mMaterialSlot5 })
		{
			slot.transform.SetParent(inv.mMaterialSlotInfo.transform, false);
			slot.gameObject.SetActive(true);
			Card(slot);
		}
		Card(inv.mItemCard.AddComponent<UIItemCardMng>());
		inv.mItemCard.SetActive(false);
		inv.mStatusMng.transform.SetParent(inv.mPlayerEquipAreaStateInfo.transform, false);
		inv.mStatusMng.gameObject.SetActive(true);
		foreach (UIItemDetailInfoMng d in new[] { inv.mItemCompareMng.mBeforeItemDetailInfo, inv.mItemCompareMng.mAfterItemDetailInfo })
		{
			foreach (FieldInfo f in typeof(UIItemDetailInfoMng).GetFields())
				if (f.GetValue(d) is UIWidget w && w != d.mNoItemSelectText) w.transform.SetParent(d.mItemDeatilInfo.transform, false);
			d.UIQuickChangeLabel.transform.SetParent(d.UIQuickChangeBtn.transform, false);
			d.UICompateBtnLabel.transform.SetParent(d.UICompateBtn.transform, false);
			d.UIComponuntLabel.transform.SetParent(d.UIComponuntBtn.transform, false);
			foreach (GameObject b in new[] { d.UIQuickChangeBtn, d.UICompateBtn, d.UIComponuntBtn })
				b.transform.SetParent(d.mButtonGrid.transform, false);
			Card(d.mItemCardMng = Part(d.mItemDeatilInfo, "mItemCardMng").AddComponent<UIItemCardMng>());
		}
	}

	// A card shows either its item's parts or its empty-slot image.
	public static void Card(UIItemCardMng c)
	{
		foreach (Component p in new Component[] { c.mItemLevel, c.mItemImg, c.mItemBackground, c.mItemEquipImg.transform, c.mComponent1, c.mComponent2, c.mComponent3, c.mItemCount, c.mIdentify.transform })
			p.transform.SetParent(c.mItemExist.transform, false);
		c.mEmptyImg.transform.SetParent(c.mItemEmpty.transform, false);
		c.mEquipSlotImg.transform.SetParent(c.mItemEmpty.transform, false);
	}

	public static GameObject Part(GameObject parent, string name, bool placeholder = true)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		EngineHost.MarkPlaceholder(go, placeholder);
		return go;
	}
}
