/*
 * Tests of the inventory screen, driven as a player would drive it through Program.Run commands:
 * "tap Class.Method", "tap object/Class.Method" and "tap Class.Method child/path". The constructor
 * boots, waits and opens the inventory from the lobby before every test. Helpers read the item
 * cards in the grid, find a card by inven_id and tap it. Run lets a batch of commands settle with
 * one wait. Assertions compare the grid, the equip slots and the texts with UserdataContainer, the
 * popup index and the requests in GameServer.Log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The inventory (issue 6), opened from the camp as the Player does.
public class InventoryTests
{
	UIMng mUi;
	UIInventoryMng mInv;

	/// <summary>
	/// xUnit makes a new instance per test, so every test starts with a fresh boot and the
	/// inventory just opened.
	/// </summary>
	public InventoryTests()
	{
		Program.Boot();
		Program.Run("wait 5");
		mUi = TitleTests.Find<UIMng>();
		mInv = mUi.mInventoryMng;
		Program.Run("tap UIMainLobbyMng.OnOpenInventory");
		Program.Run("wait 1");
	}

	List<Equipment> Grid()
	{
		// Only cards holding an item count; empty cells give null and are dropped.
		return mInv.mItemListWarpContent.GetComponentsInChildren<UIItemCardMng>().Select(c => c.GetItemCardInfo()).Where(e => e != null).ToList();
	}

	UIItemCardMng Card(int invenId)
	{
		// The ?. lets empty cards compare as null instead of throwing. First throws if no card has
		// the id.
		return mInv.mItemListWarpContent.GetComponentsInChildren<UIItemCardMng>().First(c => c.GetItemCardInfo()?.inven_id == invenId);
	}

	void Tap(int invenId)
	{
		// The command names the card's object as well as the handler, so the select reaches that
		// one card.
		Program.Run("tap " + Card(invenId).name + "/UIItemCardMng.OnItemCardSelect");
	}

	void Run(params string[] commands)
	{
		foreach (var c in commands) Program.Run(c);
		// A single wait follows all the commands, not each one.
		Program.Run("wait 1");
	}

	static bool Sent(string start) { return GameServer.Log.Any(l => l.StartsWith(start)); }
	/// <summary>
	/// Item types 8 and 9 with identify 0 and state up to 100: the count the weapon tab and the
	/// compare grid must show.
	/// </summary>
	static int Weapons { get { return UserdataContainer.instance.Equip.Count(e => e.item_type >= 8 && e.item_type <= 9 && e.identify == 0 && e.state <= 100); } }
	static Equipment Item(int invenId) { return UserdataContainer.instance.PlayerEquipment[invenId]; }
	static Equipment Slot(GameObject slot) { return slot.GetComponent<UIItemCardMng>().GetItemCardInfo(); }

	[Fact]
	public void OpenShowsTheBagTheSlotsAndTheMarksThenCloses()
	{
		var cam = mUi.mMainCamera;
		Assert.False(mUi.mUiMainLobby.activeSelf);
		Assert.Equal(3.5f, cam.orthographicSize);
		Assert.Equal(new Vector3(-1.25f, -1.2f, -10f), cam.transform.localPosition);
		// Items with state 1 to 100 form the bag. Inven 12 is not among them, and the count is
		// shown against 40 slots.
		var bag = UserdataContainer.instance.Equip.Where(e => e.state > 0 && e.state <= 100).Select(e => e.inven_id).OrderBy(i => i);
		Assert.Equal(bag, Grid().Select(e => e.inven_id).OrderBy(i => i));
		Assert.DoesNotContain(Grid(), e => e.inven_id == 12);
		Assert.Equal(bag.Count() + " / 40", mInv.mItemCountInfo.text);
		Assert.Equal(1, Slot(mInv.mEquipHead).inven_id);
		Assert.Null(Slot(mInv.mEquipRightHand));
		Assert.True(Card(1).mItemEquipImg.activeSelf);
		Assert.Equal(new Color(0.7882353f, 0.7882353f, 0.13333334f), Card(1).mItemBackground.color);
		Assert.False(Card(8).mItemEquipImg.activeSelf);
		Assert.Equal("+5", Card(11).mItemCount.text);
		Run("tap UIInventoryMng.OnCloseInventory");
		Assert.False(mUi.mUiInventory.activeSelf);
		Assert.True(mUi.mUiMainLobby.activeSelf);
		Assert.Equal(5f, cam.orthographicSize);
	}

	[Fact]
	public void TabsFilterAndSortOrdersHoldTheirKeys()
	{
		Program.Run("tap UIInventoryMng.OnTabChange mInventoryTabs/WeaponTab");
		Assert.All(Grid(), e => Assert.Contains(e.item_type, new[] { 8, 9 }));
		Assert.Equal(Weapons, Grid().Count);
		Program.Run("tap UIInventoryMng.OnTabChange mInventoryTabs/AllTab");
		// Each sort setting must leave the grid ascending in its key. Setting 1 orders by state,
		// identify, item_type, higher grade first, then inven_id. Setting 2 puts grade before
		// item_type. Setting 3 goes by inven_id. The weights keep a field above the next only
		// while the lower fields stay small, e.g. grade under 10 and inven_id under 1000.
		Func<Equipment, double>[] keys = {
			e => e.state * 1e6 + e.identify * 1e5 + e.item_type * 1e4 - e.grade * 1e3 + e.inven_id,
			e => e.state * 1e6 + e.identify * 1e5 - e.grade * 1e3 + e.item_type,
			e => e.state * 1e6 + e.identify * 1e5 + e.inven_id / 1e3 };
		for (int i = 1; i <= 3; i++)
		{
			Program.Run("tap UIInventoryMng.InventoryItemSort mSortList/Label(Setting" + i + ")");
			var k = Grid().Select(keys[i - 1]).ToList();
			Assert.Equal(k.OrderBy(x => x), k);
		}
		// Picking a sort closes the sort list.
		Assert.False(mInv.mSortList.activeSelf);
	}

	[Fact]
	public void SelectShowsDetailsAndComparesWithTheEquipped()
	{
		var before = mInv.mItemCompareMng.mBeforeItemDetailInfo;
		var after = mInv.mItemCompareMng.mAfterItemDetailInfo;
		// A tap on item 3 fills only the before panel; the after panel stays hidden until a second
		// item is compared.
		Tap(3);
		Assert.Equal("item_801", before.mItemName.text);
		Assert.Equal("25", before.mItemOption1Value.text);
		Assert.Equal("gem_02", before.mItemComponent.spriteName);
		Assert.Equal("UI_Inventory_31", before.UIComponuntLabel.text);
		Assert.True(before.UIQuickChangeBtn.activeSelf);
		Assert.False(after.gameObject.activeSelf);
		// Comparing 8 switches to equip mode with equipped 3 before and 8 after. The green arrow
		// marks 8's first option as the better one.
		Tap(8);
		Program.Run("tap UIItemCompareMng.OnItemCompare");
		Assert.Equal(Constant.InventoryMode.ItemEquipMode, mInv.GetInventoryMode());
		Assert.Equal(3, before.GetEquipItemInfo().inven_id);
		Assert.Equal(8, after.GetEquipItemInfo().inven_id);
		Assert.Equal(new Color(0.3f, 1f, 0.5f, 1f), after.mItemOption1Arrow.color);
		Assert.Equal(Weapons, Grid().Count);
		Program.Run("tap UIInventoryMng.OnCancel");
		Assert.False(mInv.mItemCompareMng.gameObject.activeSelf);
	}

	[Fact]
	public void QuickEquipAndSlotUnequipReachTheServerAndRefresh()
	{
		Tap(8);
		Run("tap UIItemCompareMng.OnItemQuickEquip");
		// Quick equip sends 3 back to the bag (state 100) and 8 to state 8. Attack rises to 48,
		// and 8 counts as two-handed.
		Assert.True(Sent("itemEquip equip_inven_no=3 equip_state=100 change_inven_no=8 change_state=8 user_no"));
		Assert.Equal(8, Slot(mInv.mEquipLeftHand).inven_id);
		Assert.Equal("48", mInv.mStatusMng.mAttack.text);
		Assert.True(DataMng.instance.IsTwohand());
		// Selecting the head slot and pressing the button unequips item 1. It is sent with state
		// 100, its slot empties and it reappears in the grid.
		Run("tap mEquipHead/UIItemCardMng.OnItemCardSelect", "tap UIInventoryMng.OnBtnClick");
		Assert.StartsWith("itemEquip equip_inven_no=1 equip_state=100 user_no", GameServer.Log.Last());
		Assert.Null(Slot(mInv.mEquipHead));
		Assert.Equal(100, Item(1).state);
		Assert.Contains(Grid(), e => e.inven_id == 1);
	}

	[Fact]
	public void TwoHandRulesFreeTheOtherHand()
	{
		Tap(9);
		Run("tap UIItemCompareMng.OnItemQuickEquip");
		Tap(8);
		Run("tap UIItemCompareMng.OnItemQuickEquip");
		// Equipping two-handed 8 while 9 is held also sends remove 9. Equipping 9 again sends
		// remove 8 and leaves the left hand empty.
		Assert.True(Sent("itemEquip equip_inven_no=3 equip_state=100 change_inven_no=8 change_state=8 remove_inven_no=9 "));
		Assert.Null(Slot(mInv.mEquipRightHand));
		Tap(9);
		Run("tap UIItemCompareMng.OnItemQuickEquip");
		Assert.True(Sent("itemEquip change_inven_no=9 change_state=9 remove_inven_no=8 "));
		Assert.Null(Slot(mInv.mEquipLeftHand));
		// Selecting the right-hand slot and then 3 swaps 9 out for 3, which goes to the left hand
		// (state 8).
		Program.Run("tap mEquipRightHand/UIItemCardMng.OnItemCardSelect");
		Tap(3);
		Run("tap UIInventoryMng.OnBtnClick");
		Assert.True(Sent("itemEquip equip_inven_no=9 equip_state=100 change_inven_no=3 change_state=8 user_no"));
		Assert.Equal(3, Slot(mInv.mEquipLeftHand).inven_id);
	}

	[Fact]
	public void ComponentGoesIntoASocketAndComesOutForGold()
	{
		Tap(8);
		Program.Run("tap UIItemCompareMng.OnComponuntEquip");
		// Socketing into 8 narrows the grid to component 10. Pressing the button with nothing
		// chosen gives popup 26.
		Assert.Equal(new[] { 10 }, Grid().Select(e => e.inven_id));
		Program.Run("tap UIInventoryMng.OnBtnClick");
		Assert.Equal(26, mUi.mPopupMng.GetPopupIndex());
		Program.Run("tap UIPopUpMng.OnOk");
		Tap(10);
		Run("tap UIInventoryMng.OnBtnClick");
		Assert.StartsWith("ComponuntEquip inven_no=8 componunt_inven_no=10 ", GameServer.Log.Last());
		Assert.Equal(10, Item(8).component_id1);
		Assert.DoesNotContain(Grid(), e => e.inven_id == 10);
		// 4999 gold cannot pay for a removal, so popup 3 opens. With 12500, popup 50 asks and Buy
		// sends ComponuntRemove, leaving 12500 - 5000 = 7500. The freed component then shows up as
		// inven 12.
		UserdataContainer.instance.PlayerInfo.gold = 4999;
		Tap(3);
		Program.Run("tap UIItemCompareMng.OnComponuntEquip");
		Assert.Equal(3, mUi.mPopupMng.GetPopupIndex());
		Program.Run("tap UIPopUpMng.OnOk");
		UserdataContainer.instance.PlayerInfo.gold = 12500;
		Program.Run("tap UIItemCompareMng.OnComponuntEquip");
		Assert.Equal(50, mUi.mPopupMng.GetPopupIndex());
		Run("tap UIPopUpMng.OnBuy");
		Assert.StartsWith("ComponuntRemove inven_no=3 ", GameServer.Log.Last());
		Assert.Equal(0, Item(3).component_id1);
		Assert.Contains(Grid(), e => e.inven_id == 12);
		Assert.Equal("7500", mUi.mTopInfoMng.mGoldText.text);
	}

	[Fact]
	public void ExtendingNeeds200GemsAndStopsAt255()
	{
		// 199 gems is one short of 200, so popup 4 opens and nothing is sent. 350 gems give popup
		// 100, then popup 2, with 45 slots and 150 gems left. At 255 slots, popup 45 answers
		// instead.
		UserdataContainer.instance.PlayerInfo.gem = 199;
		Run("tap UIInventoryMng.InventoryExtend", "tap UIPopUpMng.OnBuy");
		Assert.Equal(4, mUi.mPopupMng.GetPopupIndex());
		Assert.False(Sent("InventoryExtend"));
		Program.Run("tap UIPopUpMng.OnOk");
		UserdataContainer.instance.PlayerInfo.gem = 350;
		Program.Run("tap UIInventoryMng.InventoryExtend");
		Assert.Equal(100, mUi.mPopupMng.GetPopupIndex());
		Run("tap UIPopUpMng.OnBuy");
		Assert.StartsWith("InventoryExtend user_no", GameServer.Log.Last());
		Assert.Equal(2, mUi.mPopupMng.GetPopupIndex());
		Assert.EndsWith(" / 45", mInv.mItemCountInfo.text);
		Assert.Equal("150", mUi.mTopInfoMng.mGemText.text);
		Program.Run("tap UIPopUpMng.OnOk");
		UserdataContainer.instance.PlayerInfo.max_inven = 255;
		Program.Run("tap UIInventoryMng.InventoryExtend");
		Assert.Equal(45, mUi.mPopupMng.GetPopupIndex());
	}

	[Fact]
	public void StatusPanelShowsTheAppliedOptions()
	{
		var s = mInv.mStatusMng;
		// The status panel shows the options applied from the loaded equipment.
		Assert.Equal("31", s.mAttack.text);
		Assert.Equal("22", s.mDefence.text);
		Assert.Equal("5%", s.mStatus_val_2.text);
		Assert.Equal("20%", s.mStatus_val_3.text);
		// Item 4's second option becomes 16. After re-applying the data and refreshing, status
		// slot 9 shows it through ConvertOptionValue, while slot 10 stays at 0%.
		Item(4).option_id2 = 16;
		DataMng.instance.ApplyData(Constant.DataEvent.None);
		mInv.StatusInfoRefresh();
		Assert.Equal(Constant.ConvertOptionValue(16, Item(4).option_val2), s.mStatus_val_9.text);
		Assert.Equal("0%", s.mStatus_val_10.text);
	}

	[Fact]
	public void ShopsPickAnItemAndMaterials()
	{
		// Choosing the smith's slot opens the equips tab with the UI_Inventory_15 button. Picking
		// 2 closes the inventory and puts 2 in the upgrade slot.
		Run("tap UIInventoryMng.OnCloseInventory", "tap UIMainLobbyMng.OnOpenSmith", "tap UIShopMng.OnShowShop", "tap UIShopSmithMng.ShopSmithSlotSelect");
		Assert.Equal(Constant.InventoryTab.Equips, mInv.GetInventoryTab());
		Assert.Equal("UI_Inventory_15", mInv.mBtnSelect.text);
		Tap(2);
		Run("tap UIInventoryMng.OnBtnClick");
		Assert.False(mUi.mUiInventory.activeSelf);
		var smith = mUi.mShopMng.mUiShopSmithMng;
		Assert.Equal(2, smith.mUpgradeSlot.GetComponent<UIItemCardMng>().GetInvenId());
		Run("tap UIShopSmithMng.AddMaterial");
		// Only item 11 is offered as material. Two taps take two of its count (+5 to +3), and
		// tapping material slot 2 gives one back (+4) and empties that slot.
		Assert.Equal(new[] { 11 }, Grid().Select(e => e.inven_id));
		Tap(11);
		Tap(11);
		Assert.Equal("+3", Card(11).mItemCount.text);
		Program.Run("tap mMaterialSlot2/UIItemCardMng.OnItemCardSelect");
		Assert.Equal("+4", Card(11).mItemCount.text);
		Assert.Null(mInv.mMaterialSlot2.GetItemCardInfo());
		Run("tap UIInventoryMng.OnBtnClick");
		Assert.Equal(11, smith.mMaterialSlot1.GetInvenId());
		Assert.False(mUi.mUiInventory.activeSelf);
	}

	[Fact]
	public void DecompositionPicksAndCountsItems()
	{
		Run("tap UIInventoryMng.OnCloseInventory", "tap UIMainLobbyMng.OnOpenSmith", "tap UIShopMng.OnOpenSmithDecomposition");
		Assert.Equal("UI_Inventory_22", mInv.mBtnSelect.text);
		// Only items in the bag (state 100) with item_type under 100 are offered. Pressing the
		// button with none chosen gives popup 18.
		Assert.All(Grid(), e => Assert.True(e.state == 100 && e.item_type < 100));
		Program.Run("tap UIInventoryMng.OnBtnClick");
		Assert.Equal(18, mUi.mPopupMng.GetPopupIndex());
		Program.Run("tap UIPopUpMng.OnOk");
		Tap(5);
		Tap(6);
		// A second tap on 5 deselects it, leaving only 6: 1 / 20.
		Tap(5);
		Assert.Equal("1 / 20", mUi.mShopMng.mUiShopDecomposition.mSelectCountText.text);
		Run("tap UIInventoryMng.OnBtnClick");
		// Selling sends 6 and resets the count.
		Assert.StartsWith("ItemSell inven_no[]=6 ", GameServer.Log.Last());
		Assert.Equal("0 / 20", mUi.mShopMng.mUiShopDecomposition.mSelectCountText.text);
		// A selection that is then cancelled is gone when decomposition is opened again.
		Tap(5);
		Run("tap UIInventoryMng.OnCancel", "tap UIMainLobbyMng.OnOpenSmith", "tap UIShopMng.OnOpenSmithDecomposition");
		Assert.Equal("0 / 20", mUi.mShopMng.mUiShopDecomposition.mSelectCountText.text);
	}
}
