/*
 * Walks the camp's shop screens as a player would, driving taps through Program.Run and checking
 * the shop widgets and the request lines in GameServer.Log. Run executes its commands in order and
 * then waits one more second, giving the UI time to respond before an assertion. Cards, Pick and
 * Buy read the live hierarchy at call time, so the right screen or tab has to be showing when they
 * run. The constructor leaves the boot requests in the log, so assertions match requests by
 * prefix, by Last or against a count taken during the test, never against the total.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The camp's shops (issue 7), opened from the camp as the Player does.
public class ShopTests
{
	UIMng mUi;
	/// <summary>
	/// One shop manager serves every shop type; the loop test opens all five through this same
	/// object.
	/// </summary>
	UIShopMng mShop;

	public ShopTests()
	{
		Program.Boot();
		Program.Run("wait 5");
		mUi = TitleTests.Find<UIMng>();
		mShop = mUi.mShopMng;
	}

	/// <summary>
	/// The one-second wait is added after the given commands, so a call with no commands still
	/// waits.
	/// </summary>
	void Run(params string[] commands)
	{
		foreach (var c in commands) Program.Run(c);
		Program.Run("wait 1");
	}

	/// <summary>
	/// Active shop cards under the grid, read again on each access so that tab changes and
	/// refreshes show up.
	/// </summary>
	UIShopItemCardMng[] Cards { get { return mShop.mUiShopItemMng.mShopGridInfo.GetComponentsInChildren<UIShopItemCardMng>(); } }
	PlayerInfo Player { get { return UserdataContainer.instance.PlayerInfo; } }
	int Popup { get { return mUi.mUiPopup.activeSelf ? mUi.mPopupMng.GetPopupIndex() : 0; } }
	static string Last { get { return GameServer.Log.Last(); } }

	void Pick(int invenId)
	{
		// Finds the inventory card that holds invenId, skipping cards without item info through
		// the null-conditional, and taps it by its object name; First throws if no card matches.
		var card = mUi.mInventoryMng.mItemListWarpContent.GetComponentsInChildren<UIItemCardMng>().First(c => c.GetItemCardInfo()?.inven_id == invenId);
		Program.Run("tap " + card.name + "/UIItemCardMng.OnItemCardSelect");
	}

	void Buy(string tab, int card)
	{
		// All three strings are built before Run executes any of them, so Cards[card].name comes
		// from the grid shown before the tab switch, and the tap then resolves that name on the
		// new tab.
		Run("tap UIShopItemMng." + tab, "tap " + Cards[card].name + "/UIShopItemCardMng.ItemPurchase", "tap UIPopUpMng.OnBuy");
	}

	void OpenItemShop()
	{
		// The lobby button opens the shop screen, and OnShowShop then shows the goods.
		Run("tap UIMainLobbyMng.OnOpenShop", "tap UIShopMng.OnShowShop");
	}

	[Fact]
	public void EachShopOpensFromTheCampTalksHelpsAndCloses()
	{
		// Each tuple holds the lobby button, the title key, the dialogue icon, the base talk
		// number, the help button and the help page.
		var shops = new[] { ("OnOpenShopMagicEnchant", "UI_Shop_Enchant_1", "icon_enchant", 11000, "OnEnchantHelpPopup", 4),
			("OnOpenSmith", "UI_Shop_Smith_1", "icon_smith", 12000, "OnItemUpgradeHelpPopup", 2), ("OnOpenSkillManage", "UI_Shop_Skill_1", "icon_skill", 13000, "OnSkillManagerHelpPopup", 5),
			("OnOpenItemPurify", "UI_Shop_Purification_1", "icon_purification", 14000, "OnPurificationHelpPopup", 6), ("OnOpenShop", "UI_Shop_Item_1", "icon_shop", 15000, "OnItemDecompositionHelpPopup", 3) };
		foreach (var (open, title, icon, talk, help, page) in shops)
		{
			Run("tap UIMainLobbyMng." + open);
			Assert.False(mUi.mUiMainLobby.activeSelf);
			Assert.Equal(title, mShop.mShopTitle.text);
			Assert.Equal(icon, mShop.mDialogueBtnIcon.spriteName);
			// Only the smith shows the second dialogue button.
			Assert.Equal(icon == "icon_smith", mShop.mDialoueShopBtn2.activeSelf);
			Assert.Equal("x 12,500", mShop.mPlayerGold.text);
			Run("tap UIShopMng.OnTalk");
			// The talk number starts at the sixth character; it must fall between talk+1 and
			// talk+4, so each shop chooses from four lines.
			int line = int.Parse(mUi.mDialogueMng.mTalkText.text.Substring(5));
			Assert.InRange(line, talk + 1, talk + 4);
			Run("tap UIDialogueMng.OnCancel", "tap UIShopMng." + help);
			Assert.Equal("Help_Title_" + page, mUi.mUiHelpPopupMng.mHelpTitle.text);
			// The item shop (help page 3) is closed with Escape and the others with CloseShop, so
			// both ways back are covered.
			Run("tap UIHelpPopupMng.OnClose", page == 3 ? "key Escape" : "tap UIMng.CloseShop");
			Assert.False(mUi.mUiShop.activeSelf);
			Assert.True(mUi.mUiMainLobby.activeSelf);
		}
	}

	[Fact]
	public void ItemShopListsEachTabWithPricesAndLimits()
	{
		OpenItemShop();
		// Opening the item shop loads the shop info from the server once.
		Assert.Contains(GameServer.Log, l => l.StartsWith("ShopInfoLoad user_no=1001"));
		Assert.Equal(new[] { "item_301", "item_101", "item_201", "item_401", "item_501", "item_601", "item_801", "item_901", "item_802" }, Cards.Select(c => c.mItemName.text));
		Assert.Equal("50,000", Cards[3].mItemAmount.text);
		Assert.Equal("Sealstone", Cards[8].mMoneyTypeIcon.spriteName);
		// The first card is sold out and the second is not.
		Assert.True(Cards[0].mSoldoutMask.activeSelf);
		Assert.False(Cards[1].mSoldoutMask.activeSelf);
		Run("tap UIShopItemMng.TabChangeEtc");
		Assert.Equal(new[] { "key_01", "key_02", "key_03", "potion_01", "potion_02", "potion_03" }, Cards.Select(c => c.mIconImage.spriteName));
		// The etc tab has no refresh button.
		Assert.False(mShop.mUiShopItemMng.mRefreshBtn.activeSelf);
		Run("tap UIShopItemMng.TabChangeGem");
		Assert.Equal("$ 29.99", Cards[5].mItemAmount.text);
		Assert.Equal("jewel_06", Cards[5].mIconImage.spriteName);
		// Reopening while time is left reuses the cached shop info; setting shop_table_left_time
		// to 0 forces a second ShopInfoLoad.
		Run("tap UIMng.CloseShop", "tap UIMainLobbyMng.OnOpenShop", "tap UIShopMng.OnShowShop");
		Assert.Single(GameServer.Log, l => l.StartsWith("ShopInfoLoad"));
		UserdataContainer.instance.mShopInfo[0].shop_table_left_time = 0;
		Run("tap UIMng.CloseShop", "tap UIMainLobbyMng.OnOpenShop", "tap UIShopMng.OnShowShop");
		Assert.Equal(2, GameServer.Log.Count(l => l.StartsWith("ShopInfoLoad")));
	}

	[Fact]
	public void BuyingConfirmsWithPopup11ThenShowsPopup89()
	{
		OpenItemShop();
		Run("tap UIShopItemMng.TabChangeEtc", "tap " + Cards[0].name + "/UIShopItemCardMng.ItemPurchase");
		// The purchase first asks with popup 11 at price 300; only OnBuy sends ShopPurchase, after
		// which popup 89 shows and the loading screen is gone.
		Assert.Equal(11, Popup);
		Assert.Equal("300", mUi.mPopupMng.mBuyPrice.text);
		Run("tap UIPopUpMng.OnBuy");
		Assert.StartsWith("ShopPurchase shop_no=13 user_no=1001", Last);
		Assert.Equal(89, Popup);
		Assert.False(mUi.mUiLoading.activeSelf);
	}

	[Fact]
	public void RandomBoxRevealsTheItemItGave()
	{
		OpenItemShop();
		// After the gamble purchase, the new item's inventory number stays in mGetItemInvenNo and
		// its detail shows with no popup; MaskOff hides that detail.
		Run("tap UIShopItemMng.TabChangeGameble", "tap " + Cards[0].name + "/UIShopItemCardMng.ItemPurchase", "tap UIPopUpMng.OnBuy", "wait 1");
		Assert.StartsWith("ShopPurchase shop_no=28 ", Last);
		Assert.Equal(16, UserdataContainer.instance.mGetItemInvenNo);
		Assert.Equal(0, Popup);
		Assert.True(mShop.mItemDetailInfo.activeSelf);
		Assert.Equal("35", mShop.mUiShopItemMng.mItemDetailInfo.mItemOption1Value.text);
		Assert.False(mShop.mUiShopItemMng.mRandomBoxEffect.activeSelf);
		Run("tap UIShopMng.MaskOff");
		Assert.False(mShop.mItemDetailInfo.activeSelf);
	}

	[Fact]
	public void PurchaseLimitsAndMissingMoneyEndInTheirPopups()
	{
		OpenItemShop();
		// The first card is sold out, so the tap gives popup 12 and leaves the shop number at 0.
		Run("tap " + Cards[0].name + "/UIShopItemCardMng.ItemPurchase");
		Assert.Equal(12, Popup);
		Run("tap UIPopUpMng.OnOk");
		Assert.Equal(0, mShop.mUiShopItemMng.GetShopNo());
		// The fourth item tab card (price 50,000) is sent as shop_no=22 and ends in popup 91 with
		// text Popup_6, with loading hidden.
		Buy("TabChangeItem", 3);
		Assert.StartsWith("ShopPurchase shop_no=22 ", Last);
		Assert.Equal(91, Popup);
		Assert.Equal("Popup_6", mUi.mPopupMng.mPopupText.text);
		Assert.False(mUi.mUiLoading.activeSelf);
		Run("tap UIPopUpMng.OnOk");
		// 40 gems is below the 50-gem refresh price, so OnBuy stops at popup 4 before any
		// ShopRefresh goes out.
		Player.gem = 40;
		Run("tap UIShopItemMng.ShopRefreshProc", "tap UIPopUpMng.OnBuy");
		Assert.Equal(4, Popup);
		Assert.DoesNotContain(GameServer.Log, l => l.StartsWith("ShopRefresh"));
	}

	[Fact]
	public void RefreshCostsGemsAndReloadsTheTab()
	{
		OpenItemShop();
		Run("tap UIShopItemMng.ShopRefreshProc");
		// Refresh asks with popup 13 at 50 gems, sends shop_category=4 for the item tab, reloads
		// the grid and shows x 300 gems.
		Assert.Equal(13, Popup);
		Assert.Equal("50", mUi.mPopupMng.mBuyPrice.text);
		Run("tap UIPopUpMng.OnBuy");
		Assert.StartsWith("ShopRefresh shop_category=4 ", Last);
		Assert.Equal("item_802", Cards[0].mItemName.text);
		Assert.Equal("x 300", mShop.mPlayerGem.text);
	}

	[Fact]
	public void GemPacksGoThroughTheStoreWhichPaysOnlyWhenATestSaysSo()
	{
		OpenItemShop();
		Buy("TabChangeGem", 0);
		// A gem pack starts a cash purchase; with no paid receipt it ends at popup 38 with both
		// the IAP and the UI loading off.
		Assert.StartsWith("CashPurchaseStart shop_no=1 ", Last);
		Assert.Equal(38, Popup);
		// IAPMng is found under the parent of the UI root.
		Assert.False(mUi.transform.parent.GetComponentInChildren<IAPMng>().GetIsLoading());
		Assert.False(mUi.mUiLoading.activeSelf);
		Run("tap UIPopUpMng.OnOk");
		// Setting EngineHost.PaidReceipt makes the next attempt send that receipt with
		// ShopPurchase and end at popup 32.
		EngineHost.PaidReceipt = "receipt-1";
		Buy("TabChangeGem", 0);
		Assert.StartsWith("ShopPurchase shop_no=1 receipt_no=1 receipt=receipt-1 ", Last);
		Assert.Equal(32, Popup);
	}

	[Fact]
	public void PackageButtonsBuyTheirPackageOnce()
	{
		OpenItemShop();
		var items = mShop.mUiShopItemMng;
		Assert.True(items.mPackageItem1.activeSelf);
		Run("tap UIShopItemMng.PackagePurchase2");
		// Package 2 costs 500; once it is bought, the first package button hides and the second
		// shows.
		Assert.Equal("500", mUi.mPopupMng.mBuyPrice.text);
		Run("tap UIPopUpMng.OnBuy");
		Assert.StartsWith("ShopPurchase shop_no=35 ", Last);
		Assert.Equal(89, Popup);
		Assert.False(items.mPackageItem1.activeSelf);
		Assert.True(items.mPackageItem2.activeSelf);
	}

	[Fact]
	public void EnchantChangesOneOptionForGoldOrAllForGems()
	{
		// Slot select opens the inventory on the equipment tab, and Pick(13) with OnBtnClick loads
		// item 13 into the enchant.
		Run("tap UIMainLobbyMng.OnOpenShopMagicEnchant", "tap UIShopMng.OnShowShop", "tap UIShopEnchantMng.ShopEnchantSlotSelect");
		Assert.Equal(Constant.InventoryTab.Equips, mUi.mInventoryMng.GetInventoryTab());
		Pick(13);
		Run("tap UIInventoryMng.OnBtnClick");
		var enchant = mShop.mUiShopEnchantMng;
		Assert.Equal("UI_Status_3 +5%", enchant.mScroll1.mScrollStatus.text);
		Assert.Equal("", enchant.mScroll4.mScrollStatus.text);
		// With scroll 1 selected, a one-option change sends select_opt=3 and costs gold: 12,500 at
		// open falls to 11,000, a cost of 1,500.
		Run("tap mScroll1/UIShopEnchantTabMng.OnScrollSelect", "tap UIShopEnchantMng.OnChangeOneStatus");
		Assert.StartsWith("OptionChange inven_no=13 select_opt=3 ", Last);
		Assert.Equal("UI_Status_3 +8%", enchant.mScroll1.mScrollStatus.text);
		Assert.True(enchant.mScroll1.mScrollChoice.activeSelf);
		Assert.Equal("x 11,000", mShop.mPlayerGold.text);
		Run("tap mScroll2/UIShopEnchantTabMng.OnScrollSelect");
		// Scroll 2 stays unselected (GetIsSelect 0) after that tap.
		Assert.Equal(0, enchant.mScroll2.GetIsSelect());
		Run("tap UIShopEnchantMng.OnChangeAllStatusBtnClick");
		// Changing all options asks with popup 34, sends select_opt=0 and lifts the input mask
		// afterwards.
		Assert.Equal(34, Popup);
		Run("tap UIPopUpMng.OnBuy");
		Assert.StartsWith("OptionChange inven_no=13 select_opt=0 ", Last);
		Assert.False(mShop.mNotInputMask.activeSelf);
	}

	[Fact]
	public void EnchantRefusesWithoutItemOptionOrMoney()
	{
		Run("tap UIMainLobbyMng.OnOpenShopMagicEnchant", "tap UIShopMng.OnShowShop", "tap UIShopEnchantMng.OnChangeOneStatus");
		// With no item chosen, both change buttons give popup 26.
		Assert.Equal(26, Popup);
		Run("tap UIPopUpMng.OnOk", "tap UIShopEnchantMng.OnChangeAllStatusBtnClick");
		Assert.Equal(26, Popup);
		Run("tap UIPopUpMng.OnOk");
		// OnEnchantItemSelect(13) loads the item without the inventory; with no scroll picked, the
		// one-option change gives popup 25.
		mShop.OnEnchantItemSelect(13);
		Run("tap UIShopEnchantMng.OnChangeOneStatus");
		Assert.Equal(25, Popup);
		// 1,499 gold is one short of the 1,500 cost, giving popup 3; 299 gems is not enough for
		// the all-options change, giving popup 4.
		Player.gold = 1499;
		Run("tap UIPopUpMng.OnOk", "tap mScroll1/UIShopEnchantTabMng.OnScrollSelect", "tap UIShopEnchantMng.OnChangeOneStatus");
		Assert.Equal(3, Popup);
		Player.gem = 299;
		Run("tap UIPopUpMng.OnOk", "tap UIShopEnchantMng.OnChangeAllStatusBtnClick", "tap UIPopUpMng.OnBuy");
		Assert.Equal(4, Popup);
		Assert.DoesNotContain(GameServer.Log, l => l.StartsWith("OptionChange"));
		Assert.False(mShop.mNotInputMask.activeSelf);
	}

	[Fact]
	public void SmithUpgradesAnItemWithMaterialsAndShowsTheGain()
	{
		Run("tap UIMainLobbyMng.OnOpenSmith", "tap UIShopMng.OnShowShop", "tap UIShopSmithMng.ShopSmithSlotSelect");
		Pick(13);
		Run("tap UIInventoryMng.OnBtnClick");
		var smith = mShop.mUiShopSmithMng;
		Assert.Equal("Chain Mail", smith.mItemName.text);
		// With no material the cost reads 300; after the material picks it reads 1800.
		Assert.Equal("300", smith.mUpgradeAmount.text);
		Run("tap UIShopSmithMng.AddMaterial");
		Assert.Equal(Constant.InventoryTab.Material, mUi.mInventoryMng.GetInventoryTab());
		for (int i = 0; i < 6; i++) Pick(11);
		Run("tap UIInventoryMng.OnBtnClick");
		Assert.Equal("1800", smith.mUpgradeAmount.text);
		Assert.Equal(11, smith.mMaterialSlot5.GetInvenId());
		Run("tap UIShopSmithMng.OnItemUpgradeProc");
		// The request lists inventory 11 in each of material slots 1 to 5.
		Assert.StartsWith("ItemUpgrade inven_no=13 m_inven_no_1=11 m_inven_no_2=11 m_inven_no_3=11 m_inven_no_4=11 m_inven_no_5=11 user_no", Last);
		// The upgraded item shows level 4 and option 1 at 180 with a gain of 30 and its arrow;
		// option 2 has no arrow and the material slots are cleared.
		Assert.Equal("Lv 4", smith.mItemLevel.text);
		Assert.Equal("180", smith.mItemOption1Value.text);
		Assert.Equal("30", smith.mItemOption1AddValue.text);
		Assert.True(smith.mItemOption1Arrow.activeSelf);
		Assert.False(smith.mItemOption2Arrow.activeSelf);
		Assert.Null(smith.mMaterialSlot1.GetItemCardInfo());
	}

	[Fact]
	public void SmithRefusesWithoutItemOrGold()
	{
		Run("tap UIMainLobbyMng.OnOpenSmith", "tap UIShopMng.OnShowShop", "tap UIShopSmithMng.AddMaterial");
		// AddMaterial with no item chosen does not open the inventory, and the upgrade gives popup
		// 26.
		Assert.False(mUi.mUiInventory.activeSelf);
		Run("tap UIShopSmithMng.OnItemUpgradeProc");
		Assert.Equal(26, Popup);
		// 299 gold is one short of the 300 shown for item 13, so the upgrade gives popup 3 and no
		// ItemUpgrade is sent.
		Player.gold = 299;
		mShop.OnSmithItemSelect(13);
		Run("tap UIPopUpMng.OnOk", "tap UIShopSmithMng.OnItemUpgradeProc");
		Assert.Equal(3, Popup);
		Assert.DoesNotContain(GameServer.Log, l => l.StartsWith("ItemUpgrade"));
	}

	[Fact]
	public void DecompositionSellsThePickedItemsAndShowsWhatWasGained()
	{
		Run("tap UIMainLobbyMng.OnOpenSmith", "tap UIShopMng.OnOpenSmithDecomposition");
		var parts = mShop.mUiShopDecomposition;
		Assert.Equal(Constant.InventoryMode.DecompositionMode, mUi.mInventoryMng.GetInventoryMode());
		Run("tap UIInventoryMng.OnBtnClick");
		// Confirming with nothing picked gives popup 18.
		Assert.Equal(18, Popup);
		Run("tap UIPopUpMng.OnOk");
		Pick(5);
		Pick(9);
		// Two picks read 2 / 20, and the sale sends both numbers in one inven_no[] list.
		Assert.Equal("2 / 20", parts.mSelectCountText.text);
		Run("tap UIInventoryMng.OnBtnClick");
		Assert.StartsWith("ItemSell inven_no[]=5,9 user_no", Last);
		Assert.True(parts.mItemCompletePanel.activeSelf);
		// The result shows 120 gold and one material card (inventory 11, +2) with the second slot
		// hidden; item 5 leaves the equipment and the counter resets.
		Assert.Equal("120", parts.mUiItemCompleteMng.mGetGoldText.text);
		var got = parts.mUiItemCompleteMng.mItemTable.GetChild(0).GetComponent<UIItemCardMng>();
		Assert.Equal(11, got.GetInvenId());
		Assert.Equal("+2", got.mItemCount.text);
		Assert.False(parts.mUiItemCompleteMng.mItemTable.GetChild(1).gameObject.activeSelf);
		Assert.False(UserdataContainer.instance.PlayerEquipment.ContainsKey(5));
		Assert.Equal("0 / 20", parts.mSelectCountText.text);
		Run("tap UIShopDecomposition.ClosePopup");
		Assert.False(parts.mItemCompletePanel.activeSelf);
	}

	[Fact]
	public void PurificationFillsASlotThenCollectsFinishedOrQuickForGems()
	{
		Run("tap UIMainLobbyMng.OnOpenItemPurify", "tap UIShopMng.OnShowShop");
		var pure = mShop.mUiPurificationMng;
		// Slot 2 already holds item 15 when the shop opens, and slot 1 is empty.
		Assert.Equal(15, pure.mSlot2.GetItemInfo().inven_id);
		Assert.Equal("UI_Shop_Purification_3", pure.mSlot2.mRemainTitle.text);
		Assert.False(pure.mSlot1.mSlotActive.activeSelf);
		Run("tap mSlot1/UIShopPurificationSlotMng.OnSelectItem");
		Assert.Equal(Constant.InventoryTab.Identifys, mUi.mInventoryMng.GetInventoryTab());
		Pick(14);
		Run("tap UIInventoryMng.OnBtnClick");
		// Item 14 goes to slot_no=121, and the slot then shows a 60-gem quick price and a time
		// starting at 00:59:.
		Assert.StartsWith("ItemPurification inven_no=14 slot_no=121 ", Last);
		Assert.Equal(14, pure.mSlot1.GetItemInfo().inven_id);
		Assert.Equal("60", pure.mSlot1.mRemainNeedGem.text);
		Assert.StartsWith("00:59:", pure.mSlot1.mRemainTime.text);
		Run("tap mSlot2/UIShopPurificationSlotMng.OnGetItem", "wait 1");
		// Collecting the finished slot 2 (slot_no=122) sends quick_complete_flag=0, empties the
		// slot, sets item 15's identify to 0 and shows its detail.
		Assert.StartsWith("ItemPurificatioGet inven_no=15 slot_no=122 quick_complete_flag=0 ", Last);
		Assert.Null(pure.mSlot2.GetItemInfo());
		Assert.Equal(0, UserdataContainer.instance.PlayerEquipment[15].identify);
		Assert.True(mShop.mItemDetailInfo.activeSelf);
		Run("tap UIShopMng.MaskOff", "tap mSlot1/UIShopPurificationSlotMng.OnGetItem");
		// Collecting the unfinished slot 1 asks 60 gems with popup 7; 59 gems gives popup 4, while
		// exactly 60 sends quick_complete_flag=1 and sets item 14's state to 100.
		Assert.Equal(7, Popup);
		Assert.Equal("60", mUi.mPopupMng.mBuyPrice.text);
		Player.gem = 59;
		Run("tap UIPopUpMng.OnBuy");
		Assert.Equal(4, Popup);
		Player.gem = 60;
		Run("tap UIPopUpMng.OnOk", "tap mSlot1/UIShopPurificationSlotMng.OnGetItem", "tap UIPopUpMng.OnBuy");
		Assert.StartsWith("ItemPurificatioGet inven_no=14 slot_no=121 quick_complete_flag=1 ", Last);
		Assert.Equal(100, UserdataContainer.instance.PlayerEquipment[14].state);
	}

	[Fact]
	public void SkillsLevelUpAndEquipIntoSlots()
	{
		Run("tap UIMainLobbyMng.OnOpenSkillManage", "tap UIShopMng.OnShowShop");
		var skills = mShop.mUiSkillMng;
		// The shop starts at zero skill points with active_02 in the main slot.
		Assert.Equal("UI_Shop_Skill_4 : 0", skills.mSkillPointInfo.text);
		Assert.Equal("active_02", skills.mActiveMainSlot.transform.GetChild(1).GetComponent<UISprite>().spriteName);
		Run("tap UIShopSkillMng.OnEnablePassiveTab", "tap UIShopSkillMng.OnClick 8", "tap UIShopSkillMng.OnSkillLeveIpProc", "wait 1");
		// Passive slot 8 is skill_no 9 (slot index plus one); after the level-up it shows level 2
		// and 1 point.
		Assert.StartsWith("UserSkillManage manage_type=1 skill_no=9 ", Last);
		Assert.Equal("2", skills.mPassiveSkill1.GetComponent<UIShopSkillSlotMng>().mSkillLevel.text);
		Assert.Equal("UI_Shop_Skill_4 : 1", skills.mSkillPointInfo.text);
		Run("tap UIShopSkillMng.OnEnableActiveTab", "tap UIShopSkillMng.OnClick 3", "tap UIShopSkillMng.OnMainSkillEquip");
		// Equipping active slot 3 (skill 4) as main removes skill 2 and hides the sub slot's
		// image; skill 2 ends at equip_slot 0 and skill 4 at 1.
		Assert.StartsWith("UserSkillEquip equip_skill_no=4 remove_skill_no=2 equip_slot=1 ", Last);
		Assert.Equal("active_04", skills.mActiveMainSlot.transform.GetChild(1).GetComponent<UISprite>().spriteName);
		Assert.False(skills.mActiveSubSlot.transform.GetChild(1).gameObject.activeSelf);
		Assert.Equal(new[] { 0, 1 }, new[] { 2, 4 }.Select(n => UserdataContainer.instance.PlayerSkills[n].equip_slot));
		// Against the count taken here, re-equipping the main skill and equipping slot 0 as sub
		// send nothing.
		int sent = GameServer.Log.Count;
		Run("tap UIShopSkillMng.OnClick 3", "tap UIShopSkillMng.OnMainSkillEquip", "tap UIShopSkillMng.OnClick 0", "tap UIShopSkillMng.OnSubSkillEquip");
		Assert.Equal(sent, GameServer.Log.Count);
	}

	[Fact]
	public void SkillRulesPickThePopupAndTheCostsComeFromSkillMeta()
	{
		// English templates make the explanations show their substituted {v1} and {v2} values.
		Localization.Set("English", new Dictionary<string, string> { { "UI_Skill_2", "MP {v1} dmg {v2}" }, { "UI_Skill_10", "+{v2}" } });
		Run("tap UIMainLobbyMng.OnOpenSkillManage", "tap UIShopMng.OnShowShop", "tap UIShopSkillMng.OnClick 1");
		var skills = mShop.mUiSkillMng;
		var meta = Constant.ActiveSkillMetas[1];
		// Before is level 1 and after is level 2: MP is MpBase plus level times MpByLv, and damage
		// is ValBase plus level times ValByLv, times 100.
		Assert.Equal("MP " + (meta.MpBase + meta.MpByLv) + " dmg " + (meta.ValBase * 100f + meta.ValByLv * 100f), skills.mBeforeExplain.text);
		Assert.Equal("MP " + (meta.MpBase + 2 * meta.MpByLv) + " dmg " + (meta.ValBase * 100f + meta.ValByLv * 200f), skills.mAfterExplain.text);
		Run("tap UIShopSkillMng.OnEnablePassiveTab", "tap UIShopSkillMng.OnClick 9");
		// Passive 9's next value is its default plus one growth step.
		Assert.Equal("+" + (Constant.SKILL_DEFAULT_VALUE2[9] + Constant.SKILL_GROWTH_VALUE2[9]), skills.mAfterExplain.text);
		// Passive slots 9 and 16 are refused with popups 14 and 46, and active slot 0 with popup
		// 6.
		foreach (var (slot, popup) in new[] { (9, 14), (16, 46) })
		{
			Run("tap UIShopSkillMng.OnClick " + slot, "tap UIShopSkillMng.OnSkillLeveIpProc");
			Assert.Equal(popup, Popup);
			Run("tap UIPopUpMng.OnOk");
		}
		Run("tap UIShopSkillMng.OnEnableActiveTab", "tap UIShopSkillMng.OnClick 0", "tap UIShopSkillMng.OnSkillLeveIpProc");
		Assert.Equal(6, Popup);
		// With skill 2 at level 10, slot 1 is refused with popup 47 and its next-level text
		// becomes UI_Shop_Skill_11.
		UserdataContainer.instance.PlayerSkills[2].skill_level = 10;
		Run("tap UIPopUpMng.OnOk", "tap UIShopSkillMng.OnClick 1", "tap UIShopSkillMng.OnSkillLeveIpProc");
		Assert.Equal(47, Popup);
		Assert.Equal("UI_Shop_Skill_11", skills.mAfterExplain.text);
		Assert.DoesNotContain(GameServer.Log, l => l.StartsWith("UserSkillManage"));
	}
}
