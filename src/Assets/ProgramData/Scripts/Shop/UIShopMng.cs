/*
 * Coordinates the shop screen. The mode passed to OnOpenShop decides which title, icons, dialogue
 * labels and background the opening dialogue menu shows. OnShowShop then hides that menu and
 * activates only the panel for the current mode. mShopMode is the one piece of state these steps
 * share, so it has to be set through OnOpenShop or OnOpenSmithDecomposition before either runs.
 * The remaining public methods forward selections, purchases, refreshes and help requests to the
 * mode sub-managers or to mUiMng, and the mask methods gate input around result popups.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIShopMng : MonoBehaviour {
	
	#region Public Variable
	public UIMng mUiMng;
	public UIShopEnchantMng mUiShopEnchantMng;
	public UIShopSmithMng mUiShopSmithMng;
	public UIShopSkillMng mUiSkillMng;
	public UIShopPurificationMng mUiPurificationMng;
	public UIShopItemMng mUiShopItemMng;
	public UIShopDecomposition mUiShopDecomposition;
	public GameObject mShopTopUI;
	public GameObject mShopMagicEnchantUI;
	public GameObject mShopSmithUI;
	public GameObject mShopSkillManageUI;
	public GameObject mShopPurifyUI;
	public GameObject mShopBuyUI;
	public GameObject mShopSmithDecomposition;
	public UILabel mShopTitle;
	public UISprite mShopTitleIcon;
	public GameObject mDialogueMenu;	
	public UILabel mDialogueTalkLable;
	public UILabel mDialogueShopLable;
	public UISprite mDialogueBtnIcon;
	public GameObject mDialoueShopBtn2;
	public UILabel mDialogueShopLable2;
	public UISprite mDialogueBtnIcon2;
	public UIButton mCloseShop;
	public UILabel mPlayerGold;
	public UILabel mPlayerGem;
	public UISprite mShopListBackground;
	public UILabel mRefreshText;
	public GameObject mEnchantBackground;
	public GameObject mSmithBackground;
	public GameObject mSkillBackground;
	public GameObject mPurificationBackground;
	public GameObject mShopBackground;
	public GameObject mMaks;
	public UIButton mMaskBtn;
	public GameObject mItemDetailInfo;

	public GameObject mNotInputMask;

	#endregion

    #region Private Variable
    /// <summary>
    /// Selected shop mode; read by OnEnabled, OnShowShop and OnTalk, and written only by OnOpenShop
    /// and OnOpenSmithDecomposition.
    /// </summary>
    private Constant.ShopMode mShopMode;
    #endregion

    #region Public Method	

    private void Start()
	{
		// Clearing first drops any handlers assigned in the scene, so the close button only calls
		// mUiMng.CloseShop.
		mCloseShop.onClick.Clear();
		mCloseShop.onClick.Add(new EventDelegate(this.mUiMng.CloseShop));
	}

	/// <summary>
	/// Resets the screen to the dialogue menu for the current mode. Every mode panel and background
	/// is turned off first, then only the header texts, icons and background of mShopMode are
	/// applied, and finally the money labels and list layout are refreshed. Runs from OnOpenShop
	/// after the mode is stored; a mode that matches no branch leaves all backgrounds off.
	/// </summary>
	private void OnEnabled()
	{
		ObjectActiveControll(mShopMagicEnchantUI, false);
		ObjectActiveControll(mShopSmithUI, false);
		ObjectActiveControll(mShopSkillManageUI, false);
		ObjectActiveControll(mShopPurifyUI, false);
        ObjectActiveControll(mShopBuyUI, false);
		ObjectActiveControll(mShopSmithDecomposition, false);
		ObjectActiveControll(mShopTopUI, true);
		ObjectActiveControll(mDialogueMenu, true);
		mEnchantBackground.SetActive(false);
		mSmithBackground.SetActive(false);
		mSkillBackground.SetActive(false);
		mPurificationBackground.SetActive(false);
		mShopBackground.SetActive(false);
		mDialoueShopBtn2.SetActive(false);

		if (mDialogueTalkLable)
		{
            // The label's current text is used as the language key.
            mDialogueTalkLable.text = Constant.LoadLanguageText(mDialogueTalkLable.text);
		}
        if (mShopMode == Constant.ShopMode.MagicEnchantMode)
        {
			if (mDialogueShopLable)
			{
				mDialogueShopLable.text = Constant.LoadLanguageText("UI_Shop_Enchant_1");
			}
			if (mShopTitle) {
				mShopTitle.text = Constant.LoadLanguageText("UI_Shop_Enchant_1");
			}
			if (mShopTitleIcon)
			{
				mShopTitleIcon.spriteName = "titleicon_enchant";
			}
			if (mDialogueBtnIcon)
			{
				mDialogueBtnIcon.spriteName = "icon_enchant";
			}
			mEnchantBackground.SetActive(true);
		}
        else if (mShopMode == Constant.ShopMode.SmithMode || mShopMode == Constant.ShopMode.SmithDecomposition)
        {
			if (mDialogueShopLable)
			{
				mDialogueShopLable.text = Constant.LoadLanguageText("UI_Shop_Smith_2");
			}
            if (mDialogueShopLable2)
            {
                mDialogueShopLable2.text = Constant.LoadLanguageText("UI_Shop_Smith_3");
            }
            if (mShopTitle)
			{
				mShopTitle.text = Constant.LoadLanguageText("UI_Shop_Smith_1");
			}
			if (mShopTitleIcon)
			{
				mShopTitleIcon.spriteName = "titleicon_smith";
			}
			if (mDialogueBtnIcon)
			{
				mDialogueBtnIcon.spriteName = "icon_smith";
			}

            if (mDialogueBtnIcon2)
            {
                mDialogueBtnIcon2.spriteName = "icon_smith_break";
            }

            mSmithBackground.SetActive(true);
			mDialoueShopBtn2.SetActive(true);
		}
        else if (mShopMode == Constant.ShopMode.SkillManagerMode) 
		{
			if (mDialogueShopLable)
			{
				mDialogueShopLable.text = Constant.LoadLanguageText("UI_Shop_Skill_1");
			}
			if (mShopTitle)
			{
				mShopTitle.text = Constant.LoadLanguageText("UI_Shop_Skill_1");
			}
			if (mShopTitleIcon)
			{
				mShopTitleIcon.spriteName = "titleicon_skill";
			}
			if (mDialogueBtnIcon)
			{
				mDialogueBtnIcon.spriteName = "icon_skill";
			}
			mSkillBackground.SetActive(true);

		}
		else if (mShopMode == Constant.ShopMode.ItemPurify)
		{
			if (mDialogueShopLable)
			{
				mDialogueShopLable.text = Constant.LoadLanguageText("UI_Shop_Purification_1");
			}
			if (mShopTitle)
			{
				mShopTitle.text = Constant.LoadLanguageText("UI_Shop_Purification_1");
			}
			if (mShopTitleIcon)
			{
				mShopTitleIcon.spriteName = "titleicon_purification";
			}
			if (mDialogueBtnIcon)
			{
				mDialogueBtnIcon.spriteName = "icon_purification";
			}
			mPurificationBackground.SetActive(true);
		}
		else if (mShopMode == Constant.ShopMode.ShopMode)
		{
			if (mDialogueShopLable)
			{
				mDialogueShopLable.text = Constant.LoadLanguageText("UI_Shop_Item_1");
			}
			if (mShopTitle)
			{
				mShopTitle.text = Constant.LoadLanguageText("UI_Shop_Item_1");
			}
			if (mShopTitleIcon)
			{
				mShopTitleIcon.spriteName = "titleicon_shop";
			}
			if (mDialogueBtnIcon)
			{
				mDialogueBtnIcon.spriteName = "icon_shop";
			}
			mShopBackground.SetActive(true);
		}

		mRefreshText.text = Constant.LoadLanguageText("UI_Shop_Item_8");

		PlayerMoneyInfoRefresh();
		UISizeSetting();
	}

	/// <summary>
	/// Places and sizes the item list background by the value of Constant.CheckScreenSize: 2 gives
	/// y -210 and height 580, 1 gives y -170 and height 500, and any other value gives y -185 and
	/// height 520.
	/// </summary>
	private void UISizeSetting()
	{
        int nScreenSizeType = Constant.CheckScreenSize();
        if (nScreenSizeType == 2)
		{
			mShopListBackground.transform.localPosition = new Vector3(0.0f, -210.0f, 0.0f);
			mShopListBackground.height = 580;
		}
        else if (nScreenSizeType == 1)
		{
			mShopListBackground.transform.localPosition = new Vector3(0.0f, -170.0f, 0.0f);
			mShopListBackground.height = 500;
		}
		else
		{
			mShopListBackground.transform.localPosition = new Vector3(0.0f, -185.0f, 0.0f);
			mShopListBackground.height = 520;
		}
	}

	/// <summary>
	/// Formats gold and gem with thousands grouping, e.g. 1234567 gold shows as "x 1,234,567".
	/// </summary>
	public void PlayerMoneyInfoRefresh()
	{
		mPlayerGold.text = "x " + GetThousandCommaText(UserdataContainer.instance.PlayerInfo.gold);
		mPlayerGem.text = "x " + GetThousandCommaText(UserdataContainer.instance.PlayerInfo.gem);
	}

	/// <summary>
	/// Null-tolerant SetActive that silently skips unassigned objects; the background fields are
	/// toggled directly instead and so must be assigned.
	/// </summary>
	private void ObjectActiveControll(GameObject obj, bool activeOption)
	{
		if (obj) {
			obj.SetActive(activeOption);
		}		
	}

	/// <summary>
	/// Shows the mask with no click handler, so it blocks input without closing. The purification
	/// flow calls this when its effect starts and calls MaskSetBtn once the result info is shown,
	/// which wires MaskOff to the mask.
	/// </summary>
	public void MaskOn()
	{
		mMaskBtn.onClick.Clear();
		mMaks.SetActive(true);
	}

	public void MaskSetBtn()
	{
		mMaskBtn.onClick.Clear();
		mMaskBtn.onClick.Add(new EventDelegate(this.MaskOff));
	}

	/// <summary>
	/// Closes the item detail panel together with the mask.
	/// </summary>
	public void MaskOff()
	{
		mItemDetailInfo.SetActive(false);
		mMaks.SetActive(false);
	}

	/// <summary>
	/// Leaves the dialogue menu for the mode's working panel. All panels are hidden first, so at
	/// most one is active afterwards; none is active if the mode matches no branch or its panel is
	/// unassigned. Decomposition also tells mUiMng to enter decomposition selection.
	/// </summary>
	public void OnShowShop()
	{
		ObjectActiveControll(mDialogueMenu, false);
		ObjectActiveControll(mShopMagicEnchantUI, false);
		ObjectActiveControll(mShopSmithUI, false);
		ObjectActiveControll(mShopSkillManageUI, false);
		ObjectActiveControll(mShopPurifyUI, false);
		ObjectActiveControll(mShopBuyUI, false);
		ObjectActiveControll(mShopSmithDecomposition, false);

		if (mShopMode == Constant.ShopMode.MagicEnchantMode)
		{
			ObjectActiveControll(mShopMagicEnchantUI, true);
		}
		else if (mShopMode == Constant.ShopMode.SmithMode)
		{
			ObjectActiveControll(mShopSmithUI, true);
		}
		else if (mShopMode == Constant.ShopMode.SmithDecomposition)
		{
			ObjectActiveControll(mShopSmithDecomposition, true);
			OnItemDecomposition();
		}
		else if (mShopMode == Constant.ShopMode.SkillManagerMode)
		{
			ObjectActiveControll(mShopSkillManageUI, true);
		}
		else if (mShopMode == Constant.ShopMode.ItemPurify)
		{
			ObjectActiveControll(mShopPurifyUI, true);
		}
		else if (mShopMode == Constant.ShopMode.ShopMode)
		{
			ObjectActiveControll(mShopBuyUI, true);
		}
		SoundMng.instance.PlayEfx(Constant.SoundType.UIButton);
	}

	/// <summary>
	/// Random.Range with int arguments excludes the upper bound, so the roll is 1 to 4 and is added
	/// to the mode's base id; e.g. SmithMode rolling 3 shows dialogue 12003. SmithDecomposition has
	/// no case, so no dialogue appears, but the button sound still plays.
	/// </summary>
	public void OnTalk()
	{
		int nRandomValue = Random.Range(1, 5);
		switch (mShopMode)
		{
			case Constant.ShopMode.MagicEnchantMode:
                mUiMng.ShowDialogue(11000 + nRandomValue, null);
				break;
			case Constant.ShopMode.SmithMode:
                mUiMng.ShowDialogue(12000 + nRandomValue, null);
                break;
			case Constant.ShopMode.SkillManagerMode:
                mUiMng.ShowDialogue(13000 + nRandomValue, null);
                break;
			case Constant.ShopMode.ItemPurify:
                mUiMng.ShowDialogue(14000 + nRandomValue, null);
                break;
			case Constant.ShopMode.ShopMode:
                mUiMng.ShowDialogue(15000 + nRandomValue, null);
                break;
		}
		SoundMng.instance.PlayEfx(Constant.SoundType.UIButton);
	}

    public void OnOpenShop(Constant.ShopMode setShopMode)
    {
		mShopMode = setShopMode;
		OnEnabled();
    }

	/// <summary>
	/// Goes straight to the decomposition panel without running OnEnabled, so the header set by the
	/// last OnOpenShop stays as it was.
	/// </summary>
	public void OnOpenSmithDecomposition()
	{
		mShopMode = Constant.ShopMode.SmithDecomposition;
		OnShowShop();
	}

	/// <summary>
	/// Forwards the slot being filled to mUiMng, which owns the item selection mode.
	/// </summary>
	public void OnItemSelect(Constant.EquipState selectSlot)
	{
		mUiMng.ShopSelectItemMode(selectSlot);
	}

	public void OnItemDecomposition()
	{
		mUiMng.ShopItemDecompositionMode();
	}

    /// <summary>
    /// These entry points pass selections and actions to the sub-manager of the relevant panel
    /// without checking mShopMode.
    /// </summary>
    public void OnEnchantItemSelect(int setInvenId)
    {
        mUiShopEnchantMng.OnMagicEnchantItemShowAbility(setInvenId);
    }

	public void OnSmithItemSelect(int setInvenId)
	{
		mUiShopSmithMng.OnSmithItemShowAbility(setInvenId);
	}

	public void OnSmithMaterialSelect(List<int> materialList)
	{
		mUiShopSmithMng.MaterialSelect(materialList);
	}

	public void OnPurificationItemSelect(int setInvenId)
	{
		mUiPurificationMng.OnPurificationItemShow(setInvenId);
	}

	public void OnQuickPurificationProc()
	{
		mUiPurificationMng.PurificationItemGetProc();
	}

	public void OnShopListRefresh()
	{
		mUiShopItemMng.ShopListRefresh();
	}

	public void OnItemPurchase()
	{
		mUiShopItemMng.OnItemPurchase();
	}

	public void OnShopRefresh()
	{
		mUiShopItemMng.OnShopRefresh();
	}

	public void NotInputMaskCtrl(bool flag)
	{
		mNotInputMask.SetActive(flag);
	}

	/// <summary>
	/// Each help button opens mUiMng's help popup with a fixed index per topic.
	/// </summary>
	public void OnEnchantHelpPopup()
	{
		mUiMng.OpenHelpPopup(4);
	}

	public void OnItemUpgradeHelpPopup()
	{
		mUiMng.OpenHelpPopup(2);
	}

	public void OnItemDecompositionHelpPopup()
	{
		mUiMng.OpenHelpPopup(3);
	}

	public void OnSkillManagerHelpPopup()
	{
		mUiMng.OpenHelpPopup(5);
	}

	public void OnPurificationHelpPopup()
	{
		mUiMng.OpenHelpPopup(6);
	}

	/// <summary>
	/// The #,##0 pattern groups thousands with the current culture's separator and always prints at
	/// least one digit, so 0 gives "0" and -4500 gives "-4,500".
	/// </summary>
	private string GetThousandCommaText(int data)
	{
		return string.Format("{0:#,##0}", data);
	}
	#endregion
}
