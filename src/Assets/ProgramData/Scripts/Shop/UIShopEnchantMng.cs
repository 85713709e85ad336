/*
 * Drives the option-change screen for one selected equipment item. Five tab controls show its
 * option slots 3 through 7, and the sixth tab is always refreshed blank. OnChangeOneStatus needs
 * one chosen tab and at least 1500 gold, while OnChangeAllStatus needs 300 gems and sends option
 * 0. Both register this object as a data observer before sending the OptionChange request.
 * OnNotify redraws from the updated item and unregisters after Item_Option_Change_Finish. The
 * input mask raised for a single change stays up until EffectOn's delayed call lowers it 1.5
 * seconds later.
 */
using UnityEngine;
using System;
using Kakera;
using UnityEngine.SceneManagement;

public class UIShopEnchantMng : MonoBehaviour, IObserver
{
	public UIShopMng mUiShopMng;
	public GameObject mEnchantSlot;

	public UIShopEnchantTabMng mScroll1;
	public UIShopEnchantTabMng mScroll2;
	public UIShopEnchantTabMng mScroll3;
	public UIShopEnchantTabMng mScroll4;
	public UIShopEnchantTabMng mScroll5;
	public UIShopEnchantTabMng mScroll6;

	public GameObject mEnchantEffect;

	public UILabel mTextItemSelect;
	public UILabel mTextBtn1;
	public UILabel mTextBtn2;

	/// <summary>
	/// Null until an item is chosen, and reset to null on every enable. It is then replaced by the
	/// UserdataContainer Equip entry whose inven_id matches.
	/// </summary>
	Equipment mSelectitemInfo;


	void Start ()
	{
		EnchantSlotInit ();
	}


	void OnEnable ()
	{
		EnchantSlotInit ();
		UIPositionInit ();
	}


	void EnchantSlotInit ()
	{
		mEnchantSlot.GetComponent<UIItemCardMng> ().SetItemCardInfo (null, Constant.EquipState.ShopEnchantSlot);
		mSelectitemInfo = null;
		mEnchantEffect.SetActive (false);

		// Each label's current text is the lookup key, and the label is overwritten with the
		// result, so later enables pass the converted text back in as the key.
		mTextItemSelect.text = Constant.LoadLanguageText (mTextItemSelect.text);
		mTextBtn1.text = Constant.LoadLanguageText (mTextBtn1.text);
		mTextBtn2.text = Constant.LoadLanguageText (mTextBtn2.text);

		// -1 blanks all six tabs without touching mSelectitemInfo.
		OnMagicEnchantItemShowAbility (-1);
	}
	void UIPositionInit ()
	{
		// The effect's vertical offset depends on the screen-size class and is re-applied on every
		// enable.
		if (Constant.CheckScreenSize () == 2) {
			mEnchantEffect.transform.localPosition = new Vector3 (0, -100, 0);
		} else if (Constant.CheckScreenSize () == 3) {
			mEnchantEffect.transform.localPosition = new Vector3 (0, -60.0f, 0);			
		} else {	
			mEnchantEffect.transform.localPosition = new Vector3 (0, -20, 0);
		}
	}	

	/// <summary>
	/// Only Item_Option_Change_Finish is handled, and any other event leaves the observer
	/// registered. It re-reads the item by inven_id so the tabs show the new values, then
	/// unregisters so a later request must register again.
	/// </summary>
	public void OnNotify (Constant.DataEvent e)
	{
		if (e.Equals (Constant.DataEvent.Item_Option_Change_Finish)) {
			mUiShopMng.mUiMng.OnLoading (Constant.LodingMode.ServerConnect, false);
			SoundMng.instance.PlayEfx (Constant.SoundType.UIEnchant);
			EffectOn ();
			OnMagicEnchantItemShowAbility (mSelectitemInfo.inven_id);
			DataMng.instance.RemoveObserver (this);
		}
	}

	/// <summary>
	/// Scans Equip for the matching inven_id, and if none matches, mSelectitemInfo keeps its
	/// previous value. Tab N gets option pair N+2 and shows as selected when change_option equals
	/// that slot; for example, change_option 5 marks mScroll3.
	/// </summary>
	public void OnMagicEnchantItemShowAbility (int targetInvenId)
	{
		if (targetInvenId == -1) {	
			mScroll1.ScrollRefresh (0, 0, false);
			mScroll2.ScrollRefresh (0, 0, false);
			mScroll3.ScrollRefresh (0, 0, false);
			mScroll4.ScrollRefresh (0, 0, false);
			mScroll5.ScrollRefresh (0, 0, false);
			mScroll6.ScrollRefresh (0, 0, false);
		} else {
			for (int i = 0; i < UserdataContainer.instance.Equip.Count; i++) {			
				if (UserdataContainer.instance.Equip [i].inven_id == targetInvenId) {
					mSelectitemInfo = UserdataContainer.instance.Equip [i];
					break;
				}
			}
			mScroll1.ScrollRefresh (mSelectitemInfo.option_id3, mSelectitemInfo.option_val3, mSelectitemInfo.change_option == 3 ? true : false);
			mScroll2.ScrollRefresh (mSelectitemInfo.option_id4, mSelectitemInfo.option_val4, mSelectitemInfo.change_option == 4 ? true : false);
			mScroll3.ScrollRefresh (mSelectitemInfo.option_id5, mSelectitemInfo.option_val5, mSelectitemInfo.change_option == 5 ? true : false);
			mScroll4.ScrollRefresh (mSelectitemInfo.option_id6, mSelectitemInfo.option_val6, mSelectitemInfo.change_option == 6 ? true : false);
			mScroll5.ScrollRefresh (mSelectitemInfo.option_id7, mSelectitemInfo.option_val7, mSelectitemInfo.change_option == 7 ? true : false);
			mScroll6.ScrollRefresh (0, 0, false);
			mEnchantSlot.GetComponent<UIItemCardMng> ().SetItemCardInfo (mSelectitemInfo, Constant.EquipState.ShopEnchantSlot);
		}


	}
	/// <summary>
	/// Clicks are ignored once change_option is nonzero. Clearing all six tabs first keeps at most
	/// one selected.
	/// </summary>
	public void OnScrollSelect (GameObject obj)
	{
		if (mSelectitemInfo.change_option == 0) {
			mScroll1.ScrollDeSelect ();
			mScroll2.ScrollDeSelect ();
			mScroll3.ScrollDeSelect ();
			mScroll4.ScrollDeSelect ();
			mScroll5.ScrollDeSelect ();
			mScroll6.ScrollDeSelect ();

			obj.GetComponent<UIShopEnchantTabMng> ().ScrollSelect ();
		}

	}

	public void OnChangeOneStatus ()
	{
		WWWForm form = new WWWForm ();
		int selectNo = 0;
		if (mSelectitemInfo != null) {
			mUiShopMng.NotInputMaskCtrl (true);
			// The checks run in order, so if more than one tab reports selected, the last one
			// wins. Tab k maps to slot k+2, and mScroll6 maps to 8.
			if (mScroll1.GetIsSelect () == 1) {
				selectNo = 3;
			}
			if (mScroll2.GetIsSelect () == 1) {
				selectNo = 4;
			}
			if (mScroll3.GetIsSelect () == 1) {
				selectNo = 5;
			}
			if (mScroll4.GetIsSelect () == 1) {
				selectNo = 6;
			}
			if (mScroll5.GetIsSelect () == 1) {
				selectNo = 7;
			}
			if (mScroll6.GetIsSelect () == 1) {
				selectNo = 8;
			}

			// A selectNo of 0 means no tab was chosen, so the mask is lowered and popup 25 opens.
			if (selectNo > 0) {
				// 1500 골드
				if (UserdataContainer.instance.PlayerInfo.gold < 1500) {
					mUiShopMng.NotInputMaskCtrl (false);
					mUiShopMng.mUiMng.OnPopUpOpen (3, Constant.DataEvent.None, Constant.MoneyType.None, 0, 0, 0);
					return;
				}
				// The observer is registered only after the gold check passes, so a refused
				// request leaves none behind. The mask raised above stays up until DelayMaksOff
				// runs after the finish event.
				DataMng.instance.AddObserver (this);
				form.AddField ("inven_no", mSelectitemInfo.inven_id);
				form.AddField ("select_opt", selectNo);
				NetworkMng.instance.OnServerRequest (Constant.ServerRequestType.OptionChange, form);
			} else {
				mUiShopMng.NotInputMaskCtrl (false);
				mUiShopMng.mUiMng.OnPopUpOpen (25, Constant.DataEvent.None, Constant.MoneyType.None, 0, 0, 0);
			}
		} else {
			mUiShopMng.NotInputMaskCtrl (false);
			mUiShopMng.mUiMng.OnPopUpOpen (26, Constant.DataEvent.None, Constant.MoneyType.None, 0, 0, 0);
		}
	}

	/// <summary>
	/// Expects mSelectitemInfo to be set; OnChangeAllStatusBtnClick checks it before showing popup
	/// 34 with a 300-gem price. Unlike the single change, this shows the loading indicator, which
	/// OnNotify hides. select_opt 0 distinguishes this request from the single-slot values 3 to 8.
	/// </summary>
	public void OnChangeAllStatus ()
	{
		WWWForm form = new WWWForm ();
		if (UserdataContainer.instance.PlayerInfo.gem < 300) {
			mUiShopMng.mUiMng.OnPopUpOpen (4, Constant.DataEvent.None, Constant.MoneyType.None, 0, 0, 0);
			return;
		}

		DataMng.instance.AddObserver (this);
		form.AddField ("inven_no", mSelectitemInfo.inven_id);
		form.AddField ("select_opt", 0);
		mUiShopMng.mUiMng.OnLoading (Constant.LodingMode.ServerConnect, true);
		NetworkMng.instance.OnServerRequest (Constant.ServerRequestType.OptionChange, form);
	}

	public void OnChangeAllStatusBtnClick ()
	{
		if (mSelectitemInfo != null) {
			mUiShopMng.mUiMng.OnPopUpOpen (34, Constant.DataEvent.None, Constant.MoneyType.Gem, 300, 0, 0);
		} else {
			mUiShopMng.mUiMng.OnPopUpOpen (26, Constant.DataEvent.None, Constant.MoneyType.None, 0, 0, 0);
		}

	}

	/// <summary>
	/// Deactivating an already active effect first makes the following SetActive(true) restart it.
	/// The mask-off is scheduled by method name through Invoke, so renaming DelayMaksOff breaks it.
	/// </summary>
	void EffectOn ()
	{
		if (mEnchantEffect.activeSelf) {
			mEnchantEffect.SetActive (false);
		}
		Invoke ("DelayMaksOff", 1.5f);
		mEnchantEffect.SetActive (true);
	}

	void DelayMaksOff ()
	{
		mUiShopMng.NotInputMaskCtrl (false);
	}

	public void ShopEnchantSlotSelect ()
	{
		mUiShopMng.OnItemSelect (Constant.EquipState.ShopEnchantSlot);
	}

}
