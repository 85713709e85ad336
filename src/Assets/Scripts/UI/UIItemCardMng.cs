/*
 * Drives one item slot card. When an equipment entry is set, the card shows its sprite, upgrade
 * level, stack count, grade tint, socket icons, and equipped and identify marks. When no entry is
 * set, it shows a placeholder chosen by slot type. SetItemCardInfo sets both the entry and the
 * slot type, while ChangeItemCardInfo swaps only the entry; both redraw through
 * OnRefreshItemCardInfo. Clicks go to OnItemCardSelect, which routes by slot type to the
 * inventory, temp-storage or rank-popup manager and toggles the mItemSelect highlight. The card
 * keeps the Equipment object itself, so count changes made here are written to that shared object.
 */
using UnityEngine;

public class UIItemCardMng : MonoBehaviour
{
	public UIInventoryMng mUiInventoryMng;

	public UIInGameTempInventoryMng mUiInGameTempInventoryMng;

	public UIRankPopupMng mUiRankPopupMng;

	public GameObject mItemExist;

	public GameObject mItemEmpty;

	public UILabel mItemLevel;

	public UISprite mItemImg;

	public UISprite mItemBackground;

	public GameObject mItemEquipImg;

	public GameObject mItemSelect;

	public UISprite mComponent1;

	public UISprite mComponent2;

	public UISprite mComponent3;

	public UISprite mEmptyImg;

	public UISprite mEquipSlotImg;

	public UILabel mItemCount;

	public UIAtlas mItemEquipAtlas;

	public UIAtlas mItemMaterialAtlas;

	public BoxCollider mItemCollider;

	public GameObject mIdentify;

	/// <summary>
	/// A null entry means the slot is empty and the placeholder is shown.
	/// </summary>
	private Equipment mItemCardInfo;

	/// <summary>
	/// Compared numerically throughout. In OnItemCardSelect, values below 10 are forwarded to
	/// OnEquipItemChange even when the card is empty.
	/// </summary>
	private Constant.EquipState mSlotType;

	/// <summary>
	/// Clears only the level, image, background, highlight and socket references; the other fields
	/// keep theirs.
	/// </summary>
	private void OnDestroy()
	{
		mItemLevel = null;
		mItemImg = null;
		mItemBackground = null;
		mItemSelect = null;
		mComponent1 = null;
		mComponent2 = null;
		mComponent3 = null;
	}

	public void SetItemCardInfo(Equipment setItemCardInfo, Constant.EquipState setSlotType)
	{
		mItemCardInfo = setItemCardInfo;
		mSlotType = setSlotType;
		OnRefreshItemCardInfo();
	}

	/// <summary>
	/// Keeps the slot type from the last SetItemCardInfo call.
	/// </summary>
	public void ChangeItemCardInfo(Equipment setItemCardInfo)
	{
		mItemCardInfo = setItemCardInfo;
		OnRefreshItemCardInfo();
	}

	/// <summary>
	/// Redraws the whole card from mItemCardInfo and mSlotType.
	/// </summary>
	private void OnRefreshItemCardInfo()
	{
		if (mItemCardInfo != null)
		{
			int id = mItemCardInfo.id;
			// The entry's id must exist in EquipMetas; both the sprite and the category come from
			// that record.
			string img_name = MetadataContainer.instance.EquipMetas[id].img_name;
			int category = MetadataContainer.instance.EquipMetas[id].category;
			if (mItemCardInfo.identify == 1)
			{
				mIdentify.SetActive(true);
			}
			else
			{
				mIdentify.SetActive(false);
			}
			// Refreshing a card in any of these slot types clears its highlight. Cards in other
			// slot types keep their current highlight state.
			if (mSlotType == Constant.EquipState.Temp || mSlotType == Constant.EquipState.EquipHead || mSlotType == Constant.EquipState.EquipChest || mSlotType == Constant.EquipState.EquipHands || mSlotType == Constant.EquipState.EquipLegs || mSlotType == Constant.EquipState.EquipRing || mSlotType == Constant.EquipState.EquipAmulet || mSlotType == Constant.EquipState.EquipNecklace || mSlotType == Constant.EquipState.EquipLeftHand || mSlotType == Constant.EquipState.EquipRightHand || mSlotType == Constant.EquipState.ShopEnchantSlot || mSlotType == Constant.EquipState.ShopMaterialSlot || mSlotType == Constant.EquipState.ShopSmithSlot || mSlotType == Constant.EquipState.ShopPurificationSlot1 || mSlotType == Constant.EquipState.ShopPurificationSlot2 || mSlotType == Constant.EquipState.ShopPurificationSlot3 || mSlotType == Constant.EquipState.ShopPurificationSlot4 || mSlotType == Constant.EquipState.ShopPurificationSlot5 || mSlotType == Constant.EquipState.TempStorage || mSlotType == Constant.EquipState.RankPopup)
			{
				mItemSelect.SetActive(false);
			}
			// The equipped badge is shown only when the item's state is below Inven and the slot
			// is either numerically below 10 or Inven itself. For example, an equipped item drawn
			// in the Inven slot passes both tests and shows the badge.
			if (mItemCardInfo.state >= (int)Constant.EquipState.Inven || ((int)mSlotType >= 10 && mSlotType != Constant.EquipState.Inven))
			{
				mItemEquipImg.SetActive(false);
			}
			else
			{
				mItemEquipImg.SetActive(true);
			}
			// Category 100 draws from the material atlas; every other category uses the equipment
			// atlas.
			if (category != 100)
			{
				mItemImg.atlas = mItemEquipAtlas;
			}
			else
			{
				mItemImg.atlas = mItemMaterialAtlas;
			}
			mItemImg.spriteName = img_name;
			// Shows the level as "+3" for level 3, but only when item_type is below 10.
			if (mItemCardInfo.level > 0 && mItemCardInfo.item_type < 10)
			{
				mItemLevel.text = "+" + mItemCardInfo.level.ToString();
			}
			else
			{
				mItemLevel.text = string.Empty;
			}
			// Non-material items hide the count and tint the background by grade 0 to 3. Any other
			// grade keeps the previous color.
			if (category != 100)
			{
				mItemCount.text = string.Empty;
				switch (mItemCardInfo.grade)
				{
				case 0:
					mItemBackground.color = new Color(0.7372549f, 0.7372549f, 0.7372549f);
					break;
				case 1:
					mItemBackground.color = new Color(0.7882353f, 0.7882353f, 0.13333334f);
					break;
				case 2:
					mItemBackground.color = new Color(0.6862745f, 0.23137255f, 0.8f);
					break;
				case 3:
					mItemBackground.color = new Color(0.64705884f, 0.36078432f, 0.07450981f);
					break;
				}
			}
			else if (mSlotType == Constant.EquipState.ShopSmithSlot || mSlotType == Constant.EquipState.ShopMaterialSlot)
			{
				mItemCount.text = string.Empty;
			}
			else
			{
				// Materials outside smith and material shop slots show their stack as "+N".
				mItemCount.text = "+" + mItemCardInfo.item_count;
			}
			// Sockets are reset first, so a card reused for an item with fewer holes hides the
			// extra ones. For example, hole_cnt 2 enables the first two sockets.
			mComponent1.enabled = false;
			mComponent2.enabled = false;
			mComponent3.enabled = false;
			if (mItemCardInfo.hole_cnt > 0)
			{
				mComponent1.enabled = true;
			}
			if (mItemCardInfo.hole_cnt > 1)
			{
				mComponent2.enabled = true;
			}
			if (mItemCardInfo.hole_cnt > 2)
			{
				mComponent3.enabled = true;
			}
			// component_id1 is a key into PlayerEquipment; that entry's id then selects the
			// sprite. Only the first socket gets a sprite and alpha here.
			if (mItemCardInfo.component_id1 > 0)
			{
				mComponent1.spriteName = MetadataContainer.instance.EquipMetas[UserdataContainer.instance.PlayerEquipment[mItemCardInfo.component_id1].id].img_name;
				mComponent1.alpha = 1f;
			}
			else
			{
				mComponent1.spriteName = "socket_empty";
				mComponent1.alpha = 0.6f;
			}
			mItemExist.SetActive(true);
			mItemEmpty.SetActive(false);
		}
		else
		{
			// The empty state chooses its art by slot type. Equipment slots below Inven get a
			// silhouette in mEquipSlotImg, and everything else uses mEmptyImg.
			mItemExist.SetActive(false);
			mItemEmpty.SetActive(true);
			if (mSlotType < Constant.EquipState.Inven)
			{
				if (mSlotType == Constant.EquipState.EquipHead)
				{
					mEquipSlotImg.spriteName = "empty_helmet";
				}
				else if (mSlotType == Constant.EquipState.EquipChest)
				{
					mEquipSlotImg.spriteName = "empty_body";
				}
				else if (mSlotType == Constant.EquipState.EquipHands)
				{
					mEquipSlotImg.spriteName = "empty_guntlet";
				}
				else if (mSlotType == Constant.EquipState.EquipLegs)
				{
					mEquipSlotImg.spriteName = "empty_shoes";
				}
				else if (mSlotType == Constant.EquipState.EquipNecklace)
				{
					mEquipSlotImg.spriteName = "empty_ring";
				}
				else if (mSlotType == Constant.EquipState.EquipRing)
				{
					mEquipSlotImg.spriteName = "empty_ring";
				}
				else if (mSlotType == Constant.EquipState.EquipAmulet)
				{
					mEquipSlotImg.spriteName = "empty_amulet";
				}
				else if (mSlotType == Constant.EquipState.EquipLeftHand)
				{
					mEquipSlotImg.spriteName = "empty_glove";
				}
				else if (mSlotType == Constant.EquipState.EquipRightHand)
				{
					mEquipSlotImg.spriteName = "empty_glove";
					// The right-hand slot reuses the glove sprite, mirrored by a negative x scale.
					mEquipSlotImg.transform.localScale = new Vector3(-1f, 1f, 1f);
				}
				else if (mSlotType == Constant.EquipState.ShopEnchantSlot || mSlotType == Constant.EquipState.ShopSmithSlot)
				{
					mEmptyImg.spriteName = "slotplus";
					mEmptyImg.depth = 4;
				}
				else if (mSlotType == Constant.EquipState.ShopMaterialSlot)
				{
					mEmptyImg.spriteName = "enhanceweapon_empty";
					mEmptyImg.depth = 3;
				}
			}
			else
			{
				// Inventory and later slot types share one generic empty frame.
				mEmptyImg.spriteName = "inventoryslot";
				mEmptyImg.depth = 2;
			}
		}
	}

	/// <summary>
	/// This getter and GetInvenId dereference the entry, so they need a non-empty card.
	/// </summary>
	public int GetArrayIndex()
	{
		return mItemCardInfo.array_id;
	}

	public Equipment GetItemCardInfo()
	{
		return mItemCardInfo;
	}

	public int GetInvenId()
	{
		return mItemCardInfo.inven_id;
	}

	/// <summary>
	/// Routes a click by slot type. A sound plays on every path.
	/// </summary>
	public void OnItemCardSelect()
	{
		if ((int)mSlotType < 10)
		{
			mUiInventoryMng.OnEquipItemChange(mItemCardInfo, mSlotType);
		}
		else if (mItemCardInfo != null)
		{
			if (mSlotType <= Constant.EquipState.Inven)
			{
				// In shop material mode, each click on an inventory card moves one unit into the
				// selection, but only if AddMaterialSelectItem accepts it. A count of 1 drops to 0
				// and shows "0". Cards in other slot types at or below Inven remove their entry by
				// inven_id instead.
				if (mUiInventoryMng.GetInventoryMode() == Constant.InventoryMode.ShopMode && mUiInventoryMng.GetInventoryTab() == Constant.InventoryTab.Material)
				{
					if (mSlotType == Constant.EquipState.Inven)
					{
						if (mItemCardInfo.item_count > 0)
						{
							if (mUiInventoryMng.AddMaterialSelectItem(mItemCardInfo.array_id))
							{
								mItemCardInfo.item_count--;
								if (mItemCardInfo.item_count > 0)
								{
									mItemCount.text = "+" + mItemCardInfo.item_count;
								}
								else
								{
									mItemCount.text = "0";
								}
							}
						}
					}
					else
					{
						mUiInventoryMng.RemoveMaterialSelectItem(mItemCardInfo.inven_id);
					}
				}
				else if (mItemSelect.activeSelf)
				{
					mItemSelect.SetActive(false);
					if (mUiInventoryMng != null)
					{
						mUiInventoryMng.SetSelectItemArrayIndex(-1);
					}
					if (mUiInventoryMng.GetInventoryMode() == Constant.InventoryMode.DecompositionMode)
					{
						mUiInventoryMng.RemoveDecompositionItem(mItemCardInfo.inven_id);
					}
				}
				else
				{
					mItemSelect.SetActive(true);
					if (mUiInventoryMng != null)
					{
						mUiInventoryMng.SetSelectItemArrayIndex(mItemCardInfo.array_id);
					}
					if (mUiInventoryMng.GetInventoryMode() == Constant.InventoryMode.DecompositionMode)
					{
						mUiInventoryMng.AddDecompositionItem(mItemCardInfo.inven_id);
					}
				}
			}
			else if (mSlotType == Constant.EquipState.RankPopup)
			{
				if (mUiRankPopupMng)
				{
					mUiRankPopupMng.ItemDetailInfo(mItemCardInfo);
				}
			}
			else if (mSlotType == Constant.EquipState.TempStorage)
			{
				if (mItemSelect.activeSelf)
				{
					mItemSelect.SetActive(false);
					mUiInGameTempInventoryMng.SelectGetCard(1);
				}
				else if (mUiInGameTempInventoryMng.CheckSelectCard())
				{
					mItemSelect.SetActive(true);
					mUiInGameTempInventoryMng.SelectGetCard(-1);
					Debug.Log(mItemCardInfo.inven_id + " " + mItemCardInfo.id + " " + mItemCardInfo.grade);
				}
			}
		}
		else if (mSlotType != Constant.EquipState.RankPopup)
		{
			mUiInventoryMng.SetSelectItemArrayIndex(-1);
		}
		SoundMng.instance.PlayEfx(Constant.SoundType.UIButton);
	}

	public void OnItemCardDeSelect()
	{
		mItemSelect.SetActive(false);
	}

	/// <summary>
	/// Puts back one unit taken by the material selection. A count going from 0 to 1 shows "+1",
	/// and a count of 0 or below shows "0".
	/// </summary>
	public void AddItemCount()
	{
		mItemCardInfo.item_count++;
		if (mItemCardInfo.item_count > 0)
		{
			mItemCount.text = "+" + mItemCardInfo.item_count;
		}
		else
		{
			mItemCount.text = "0";
		}
	}
}
