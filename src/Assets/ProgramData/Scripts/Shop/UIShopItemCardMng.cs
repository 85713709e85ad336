/*
 * Fills one shop list card from a ShopItemInfo and handles its buy click. Entries with seq_no 0
 * show an icon chosen by shop_category and shop_order. Other entries build a preview Equipment
 * from the completion item table and show it through the item card. The price label and money type
 * come from money_type, and a sold-out mask appears once the day's purchase limit is reached.
 * ItemPurchase stores the shop_no on the owning UIShopItemMng and opens the confirm popup with the
 * price.
 */
using UnityEngine;
using Kakera;
using System.Globalization;


public class UIShopItemCardMng : MonoBehaviour
{
	public UIShopItemMng mUiShopItemMng;

	public UILabel mItemName;
	public UILabel mItemCount;
	public UIItemCardMng mItemCardMng;
	public UISprite mMoneyTypeIcon;

	public UILabel mItemAmount;
	public UISprite mIconImage;


	public GameObject mSoldoutMask;

	/// <summary>
	/// Set by SetShopItemCard and read by ItemPurchase and CheckPurchaseCount, so SetShopItemCard
	/// must run first.
	/// </summary>
	ShopItemInfo mShopItemInfo;
	CompletionItemInfo mCompletionItemInfo;
	/// <summary>
	/// Allocated once and overwritten field by field on each SetShopItemCard call for a seq_no
	/// entry; OnItemDetailInfo passes this same object.
	/// </summary>
	Equipment mItemEquipmentInfo = new Equipment ();

	Constant.MoneyType mMoneyType;
	int mItemPrice;
	/// <summary>
	/// Set only for cash entries whose shop_no is 1 to 6.
	/// </summary>
	float mCashItemPrice;

	public void SetShopItemCard (ShopItemInfo setShopItemInfo)
	{
		mItemName.text = string.Empty;
		mItemCount.text = string.Empty;

		mShopItemInfo = setShopItemInfo; 
		// A seq_no of 0 marks a non-equipment entry, and any other value indexes the completion
		// item table.
		if (setShopItemInfo.seq_no == 0) {
			mItemCardMng.gameObject.SetActive (false);
			mIconImage.gameObject.SetActive (true);

			mItemName.text = Constant.LoadLanguageText ("shop_" + setShopItemInfo.shop_no);
			mItemCount.text = "x" + setShopItemInfo.item_count.ToString ();

			switch (setShopItemInfo.shop_category) {
			case 1:
				// Sprite names join a prefix with shop_order; for example, gold_0 plus 3 gives
				// gold_03.
				mIconImage.spriteName = "jewel_0" + setShopItemInfo.shop_order.ToString ();
				break;
			case 2:
				mIconImage.spriteName = "gold_0" + setShopItemInfo.shop_order.ToString ();
				break;
			case 3:
				switch (setShopItemInfo.shop_order) {
				case 1: 
					mIconImage.spriteName = "key_01";				
					break;
				case 2: 
					mIconImage.spriteName = "key_02";				
					break;
				case 3: 
					mIconImage.spriteName = "key_03";				
					break;
				case 4: 
					mIconImage.spriteName = "potion_01";				
					break;
				case 5: 
					mIconImage.spriteName = "potion_02";				
					break;
				case 6: 
					mIconImage.spriteName = "potion_03";				
					break;
				}
				break;


			// Category 4 shows no icon.
			case 4:
				mIconImage.gameObject.SetActive (false);
				break;
			case 5:
				mIconImage.spriteName = "randombox_0" + setShopItemInfo.shop_order.ToString ();
				break;
			}



		} else {
			mItemCardMng.gameObject.SetActive (true);
			mIconImage.gameObject.SetActive (false);
			// Indexed by seq_no, so the table must hold an entry for it.
			mCompletionItemInfo = UserdataContainer.instance.mCompletionItemInfo [setShopItemInfo.seq_no];
			// Builds a preview item with no inventory slot (inven_id 0), level 0, a count of 1 and
			// state 200. Its grade, type, holes and all seven option pairs are copied from the
			// table entry.
			mItemEquipmentInfo.array_id = 0;
			mItemEquipmentInfo.inven_id = 0;          
			mItemEquipmentInfo.id = mCompletionItemInfo.id;
			mItemEquipmentInfo.grade = mCompletionItemInfo.grade;
			mItemEquipmentInfo.level = 0;
			mItemEquipmentInfo.max_level = 0;
			mItemEquipmentInfo.power_level = mCompletionItemInfo.power_level;
			mItemEquipmentInfo.item_type = mCompletionItemInfo.item_type;
			mItemEquipmentInfo.hole_cnt = mCompletionItemInfo.hole_cnt;
			mItemEquipmentInfo.item_count = 1;
			mItemEquipmentInfo.state = 200;
			mItemEquipmentInfo.option_id1 = mCompletionItemInfo.option_id1;
			mItemEquipmentInfo.option_val1 = mCompletionItemInfo.option_val1;
			mItemEquipmentInfo.option_id2 = mCompletionItemInfo.option_id2;
			mItemEquipmentInfo.option_val2 = mCompletionItemInfo.option_val2;
			mItemEquipmentInfo.option_id3 = mCompletionItemInfo.option_id3;
			mItemEquipmentInfo.option_val3 = mCompletionItemInfo.option_val3;
			mItemEquipmentInfo.option_id4 = mCompletionItemInfo.option_id4;
			mItemEquipmentInfo.option_val4 = mCompletionItemInfo.option_val4;
			mItemEquipmentInfo.option_id5 = mCompletionItemInfo.option_id5;
			mItemEquipmentInfo.option_val5 = mCompletionItemInfo.option_val5;
			mItemEquipmentInfo.option_id6 = mCompletionItemInfo.option_id6;
			mItemEquipmentInfo.option_val6 = mCompletionItemInfo.option_val6;
			mItemEquipmentInfo.option_id7 = mCompletionItemInfo.option_id7;
			mItemEquipmentInfo.option_val7 = mCompletionItemInfo.option_val7;
			mItemEquipmentInfo.change_option = 0;
			mItemEquipmentInfo.identify = 0;
			mItemEquipmentInfo.identify_time = 0;
			mItemEquipmentInfo.component_id1 = 0;
			mItemEquipmentInfo.component_id2 = 0;
			mItemEquipmentInfo.component_id3 = 0;
			mItemName.text = Constant.LoadLanguageText ("item_" + mCompletionItemInfo.id);
			mItemCount.text = "x1";
			mItemCardMng.SetItemCardInfo (mItemEquipmentInfo, Constant.EquipState.Temp);

		}



		// money_type values 0 to 3 map to Cash, Gold, Gem and SealStone. Any other value keeps the
		// previous icon and mMoneyType.
		switch (setShopItemInfo.money_type) {

		case 0:
			mMoneyTypeIcon.spriteName = string.Empty;
			mMoneyType = Constant.MoneyType.Cash;
			break;               
		case 1:
			mMoneyTypeIcon.spriteName = "Icon_Gold";
			mMoneyType = Constant.MoneyType.Gold;
			break;              
		case 2:
			mMoneyTypeIcon.spriteName = "Icon_Jewel";
			mMoneyType = Constant.MoneyType.Gem;
			break;
		case 3: 
			mMoneyTypeIcon.spriteName = "Sealstone";
			mMoneyType = Constant.MoneyType.SealStone;
			break;
		}

		NumberFormatInfo numberFormat = new CultureInfo ("ko-KR", false).NumberFormat;
		mItemPrice = setShopItemInfo.item_price;
		// Cash prices come from shop_no, not item_price; for example, shop_no 4 shows "$ 9.99".
		if (setShopItemInfo.money_type == 0) {
			switch (mShopItemInfo.shop_no) {

			case 1:
				mCashItemPrice = 0.99f;
				break;
			case 2:
				mCashItemPrice = 2.99f;
				break;
			case 3:
				mCashItemPrice = 4.99f;
				break;

			case 4:
				mCashItemPrice = 9.99f;
				break;
			case 5:
				mCashItemPrice = 19.99f;
				break;
			case 6:
				mCashItemPrice = 29.99f;
				break;
			}														

            mItemAmount.text = "$ " + mCashItemPrice.ToString();
        } else {
			// The #,##0 format groups thousands in the current culture, so 12500 becomes 12,500
			// under a comma-grouping culture.
			mItemAmount.text = GetThousandCommaText (mItemPrice);
		}
		if (CheckPurchaseCount ()) {
			mSoldoutMask.SetActive (false);
		} else {
			mSoldoutMask.SetActive (true);
		}

	}

	string GetThousandCommaText (int data)
	{
		return string.Format ("{0:#,##0}", data);
	}

	/// <summary>
	/// Passes false, so the detail view opens at once without the random-box effect.
	/// </summary>
	public void OnItemDetailInfo ()
	{
		mUiShopItemMng.ShowItemDetailInfo (mItemEquipmentInfo, false);
	
	}

	/// <summary>
	/// Within the limit, the shop_no is stored for OnItemPurchase. Shop numbers 1 to 6 pass the
	/// dollar price as the last popup argument, and others pass item_price. At the limit, 0 is
	/// stored, so OnItemPurchase sends nothing, and popup 12 opens.
	/// </summary>
	public void ItemPurchase ()
	{
		if (CheckPurchaseCount ()) {
			mUiShopItemMng.SetShopNo (mShopItemInfo.shop_no);
			if (mShopItemInfo.shop_no <= 6) {
				mUiShopItemMng.mUiShopMng.mUiMng.OnPopUpOpen (11, Constant.DataEvent.Item_Purification_Get_Finish, mMoneyType, 0, 0, mCashItemPrice);
			} else {
				mUiShopItemMng.mUiShopMng.mUiMng.OnPopUpOpen (11, Constant.DataEvent.Item_Purification_Get_Finish, mMoneyType, mItemPrice, 0, 0);
			}
		} else {
			mUiShopItemMng.SetShopNo (0);
			mUiShopItemMng.mUiShopMng.mUiMng.OnPopUpOpen (12, Constant.DataEvent.Item_Purification_Get_Finish, mMoneyType, mItemPrice, 0, 0);
		}
	}

	/// <summary>
	/// Only categories 4 and 5 are limited, and only once a purchase record exists for the shop_no;
	/// for example, a count of 3 against a today_max_purchase of 3 returns false. Every other card
	/// counts as purchasable.
	/// </summary>
	bool CheckPurchaseCount ()
	{
		bool isRes = true;
		if (mShopItemInfo.shop_category == 4 || mShopItemInfo.shop_category == 5) {
			if (UserdataContainer.instance.mUserShopPurchaseInfo.ContainsKey (mShopItemInfo.shop_no)) {
				if (UserdataContainer.instance.mUserShopPurchaseInfo [mShopItemInfo.shop_no].today_purchase_count >= mShopItemInfo.today_max_purchase) {
					isRes = false;
				} else {
					isRes = true;
				}
			}
		}

		return isRes;
	}

}
