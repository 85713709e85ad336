/*
 * Runs the shop list. Nine pooled cards are made once under the grid, and each refresh fills them
 * with the cached shop entries whose shop_category equals the current tab. Tab buttons set the
 * tab, recolour the labels and refresh. Buy flows store the chosen shop_no through SetShopNo for
 * OnItemPurchase to send. Random-box results go through ShowItemDetailInfo with isBuying true,
 * which starts an effect that Update watches before showing details. Shop data is requested when
 * the cache is empty at start, or on enable once the list's time window has passed.
 */
using UnityEngine;
using System.Collections.Generic;
using Kakera;
using System;

public class UIShopItemMng : MonoBehaviour
{
	/// <summary>
	/// Pool size: the number of cards made in ShopItemInit and the most a tab can show.
	/// </summary>
	const int mShopListMax = 9;

	public UIShopMng mUiShopMng;
	public GameObject mShopListCard;
	public UIScrollView mShopScrollView;
	public UIGrid mShopGridInfo;
	public GameObject mRefreshBtn;
	/// <summary>
	/// Points at UserdataContainer.instance.mShopInfo after ShopListRefresh. OnItemPurchase and
	/// ItemPurchase index it as shop_no - 1, so shop N is expected at position N-1.
	/// </summary>
	List<ShopItemInfo> mShopItemList;
	List<GameObject> mShopItemCardList = new List<GameObject> ();

	public UILabel mTab1Text;
	public UILabel mTab2Text;
	public UILabel mTab3Text;
	public UILabel mTab4Text;
	public UILabel mTab5Text;
	public UILabel mBtnText;
	public UILabel mPackageText1;
	public UILabel mPackageText2;

	public UIItemDetailInfoMng mItemDetailInfo;
	public GameObject mRandomBoxEffect;
	public Animator mEffceAnimator;
	/// <summary>
	/// Cast to and from shop_category, so each tab value equals the category number it shows. It is
	/// also sent as shop_category on refresh.
	/// </summary>
	Constant.ShopTabs mTabs;

	/// <summary>
	/// The shop number awaiting confirmation; 0 means none, and OnItemPurchase then does nothing.
	/// </summary>
	int mSelectShopNo;
	Equipment mItemInfo;

	public UIPanel mShopListPanel;

	public GameObject mPackageItem1;
	public GameObject mPackageItem2;

	/// <summary>
	/// The pool is built in Awake so it exists before OnEnable, which Unity runs before Start,
	/// refreshes the list.
	/// </summary>
	void Awake ()
	{
		ShopItemInit ();
	}

	void Start ()
	{
		if (mTabs == Constant.ShopTabs.TabNone) {
			mTabs = Constant.ShopTabs.TabItem;
			mTab1Text.color = new Color (1, 1, 1);
			mTab2Text.color = new Color (0.6f, 0.6f, 0.6f);
			mTab3Text.color = new Color (0.6f, 0.6f, 0.6f);
			mTab4Text.color = new Color (0.6f, 0.6f, 0.6f);
			mTab5Text.color = new Color (0.6f, 0.6f, 0.6f);
		}
		// An empty cache triggers a ShopInfoLoad request with the loading indicator shown.
		if (UserdataContainer.instance.mShopInfo.Count == 0) {
			GetShopInfo ();
		}
	}

	void Update ()
	{
		// Polls every frame while the effect's parent is active. A normalizedTime of 1 or more
		// means layer 0 has played its state through once.
		if (mEffceAnimator.gameObject.transform.parent.gameObject.activeSelf) {
			if (mEffceAnimator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1.0f) {
				ShowGetItemInfo ();
			}
		}
	}

	void OnEnable ()
	{
		if (mShopItemList != null) {
			if (mShopItemList.Count > 0) {
			

				// shop_table_left_time is read as seconds and added to the first entry's now_time;
				// for example, 12:00 plus 600 gives 12:10, and enabling after that reloads. The
				// list below is still drawn from the current cache.
				TimeSpan leftTime = new TimeSpan (0, 0, 0, mShopItemList [0].shop_table_left_time);
				if (DateTime.Now > mShopItemList [0].now_time.Add (leftTime)) {
					GetShopInfo ();
				}
			}
		}
		TextSetting();
		ShopListDepthUp ();

        ShopListRefresh ();
	}

	/// <summary>
	/// mPackageItem1 shows only while no purchase record exists for shop 35, and mPackageItem2
	/// shows only while none exists for shop 34.
	/// </summary>
	public void ShowPackageItem ()
	{
		mPackageItem1.SetActive (false);
		mPackageItem2.SetActive (false);
		if (!UserdataContainer.instance.mUserShopPurchaseInfo.ContainsKey (35)) {
			mPackageItem1.SetActive (true);
		}
		if (!UserdataContainer.instance.mUserShopPurchaseInfo.ContainsKey (34)) {
			mPackageItem2.SetActive (true);
		}
	}

	public void ShopListRefresh ()
	{
		int categoryNo;
		int count = 0;
		mShopItemList = UserdataContainer.instance.mShopInfo;
		// Hides every card first so cards from the previous tab don't stay visible.
		for (int i = 0; i < mShopItemCardList.Count; i++) {
			mShopItemCardList [i].SetActive (false);
		}

		if (mTabs == Constant.ShopTabs.TabNone) {
			mTabs = Constant.ShopTabs.TabItem;
		}

		for (int i = 0; i < mShopItemList.Count; i++) {
			categoryNo = mShopItemList [i].shop_category;
			// count advances only on matches, so matching entries fill cards from the top in list
			// order.
			if (mTabs == (Constant.ShopTabs)categoryNo) {
				mShopItemCardList [count].GetComponent<UIShopItemCardMng> ().SetShopItemCard (mShopItemList [i]);
				mShopItemCardList [count].SetActive (true);
				count++;
			}
		}
		// Clearing the pending shop_no means a tab switch drops any unconfirmed purchase.
		mSelectShopNo = 0;
		mShopGridInfo.Reposition ();
		mShopScrollView.ResetPosition ();
	}

	void TextSetting ()
	{
		// Each label's current text is its lookup key, and this runs on every enable.
		mTab1Text.text = Constant.LoadLanguageText (mTab1Text.text);
		mTab2Text.text = Constant.LoadLanguageText (mTab2Text.text);
		mTab3Text.text = Constant.LoadLanguageText (mTab3Text.text);
		mTab4Text.text = Constant.LoadLanguageText (mTab4Text.text);
		mTab5Text.text = Constant.LoadLanguageText (mTab5Text.text);
		mBtnText.text = Constant.LoadLanguageText (mBtnText.text);
		mPackageText1.text = Constant.LoadLanguageText ("item_1100");
		mPackageText2.text = Constant.LoadLanguageText ("item_1101");
	}


	/// <summary>
	/// Each clone is renamed with its index, linked back to this manager, parented under the grid
	/// with a reset transform, and hidden until a refresh fills it.
	/// </summary>
	void ShopItemInit ()
	{
		int i;
		GameObject mgObj;
		Transform tf;
		for (i = 0; i < mShopListMax; i++) {
			mgObj = Instantiate (mShopListCard) as GameObject;
			mgObj.name = string.Format ("{0}_{1}", mgObj.name, i);
			mgObj.GetComponent<UIShopItemCardMng> ().mUiShopItemMng = this;
			tf = mgObj.transform;
			tf.parent = mShopGridInfo.transform;
			tf.localPosition = Vector3.zero;
			tf.localRotation = Quaternion.identity;
			tf.localScale = Vector3.one;
			mgObj.SetActive (false);
			mShopItemCardList.Add (mgObj);
		}
	}

	/// <summary>
	/// With isBuying true, it drops the panel depth, raises the mask, hides the scroll view and
	/// starts the effect, and the details come later through Update and ShowGetItemInfo. With
	/// isBuying false, the details show at once.
	/// </summary>
	public void ShowItemDetailInfo (Equipment itemInfo, bool isBuying)
	{  
		mItemInfo = itemInfo;
		if (isBuying) {
			SoundMng.instance.PlayEfx (Constant.SoundType.UIPurification);
			ShopListDepthDown ();
			mUiShopMng.MaskOn ();
			mRandomBoxEffect.SetActive (true);
			mShopScrollView.gameObject.SetActive (false);
		} else {
			mUiShopMng.MaskOn ();
			ShowItemDetailInfo ();
			mUiShopMng.MaskSetBtn ();
		}
	}

	/// <summary>
	/// Reverses the isBuying steps, then shows the stored mItemInfo.
	/// </summary>
	void ShowGetItemInfo ()
	{
		mRandomBoxEffect.SetActive (false);
		mShopScrollView.gameObject.SetActive (true);
		ShowItemDetailInfo ();
		ShopListDepthUp ();
		mUiShopMng.MaskSetBtn ();
	}

	/// <summary>
	/// Depth 1 and 5 are the two levels used; OnEnable and ShowGetItemInfo restore 5.
	/// </summary>
	public void ShopListDepthDown ()
	{
		mShopListPanel.depth = 1;
	}

	void ShowItemDetailInfo ()
	{
		mItemDetailInfo.gameObject.SetActive (true);                                        
		mItemDetailInfo.SetItemDetailInfo (mItemInfo, null, Constant.EquipState.Temp, false);
	}

	public void ShopListDepthUp ()
	{
		mShopListPanel.depth = 5;		
	}


	void GetShopInfo ()
	{
		WWWForm form = new WWWForm ();
		mUiShopMng.mUiMng.OnLoading (Constant.LodingMode.ServerConnect, true);
		NetworkMng.instance.OnServerRequest (Constant.ServerRequestType.ShopInfoLoad, form);
	}


	public void TabChangeItem ()
	{
		mTabs = Constant.ShopTabs.TabItem;
		mRefreshBtn.SetActive (true);
		ShopListRefresh ();
		mTab1Text.color = new Color (1, 1, 1);
		mTab2Text.color = new Color (0.6f, 0.6f, 0.6f);
		mTab3Text.color = new Color (0.6f, 0.6f, 0.6f);
		mTab4Text.color = new Color (0.6f, 0.6f, 0.6f);
		mTab5Text.color = new Color (0.6f, 0.6f, 0.6f);
	}

	public void TabChangeGameble ()
	{
		mTabs = Constant.ShopTabs.TabRandombox;
		mRefreshBtn.SetActive (true);
		ShopListRefresh ();
		mTab1Text.color = new Color (0.6f, 0.6f, 0.6f);
		mTab2Text.color = new Color (1, 1, 1);
		mTab3Text.color = new Color (0.6f, 0.6f, 0.6f);
		mTab4Text.color = new Color (0.6f, 0.6f, 0.6f);
		mTab5Text.color = new Color (0.6f, 0.6f, 0.6f);
	}

	public void TabChangeGem ()
	{
		mTabs = Constant.ShopTabs.TabGem;
		mRefreshBtn.SetActive (false);
		ShopListRefresh ();
		mTab1Text.color = new Color (0.6f, 0.6f, 0.6f);
		mTab2Text.color = new Color (0.6f, 0.6f, 0.6f);
		mTab3Text.color = new Color (1, 1, 1);
		mTab4Text.color = new Color (0.6f, 0.6f, 0.6f);
		mTab5Text.color = new Color (0.6f, 0.6f, 0.6f);
	}

	public void TabChangeGold ()
	{
		mTabs = Constant.ShopTabs.TabGold;
		mRefreshBtn.SetActive (false);
		ShopListRefresh ();
		mTab1Text.color = new Color (0.6f, 0.6f, 0.6f);
		mTab2Text.color = new Color (0.6f, 0.6f, 0.6f);
		mTab3Text.color = new Color (0.6f, 0.6f, 0.6f);
		mTab4Text.color = new Color (1, 1, 1);
		mTab5Text.color = new Color (0.6f, 0.6f, 0.6f);
	}


	public void TabChangeEtc ()
	{
		mTabs = Constant.ShopTabs.TabEtc;
		mRefreshBtn.SetActive (false);
		ShopListRefresh ();
		mTab1Text.color = new Color (0.6f, 0.6f, 0.6f);
		mTab2Text.color = new Color (0.6f, 0.6f, 0.6f);
		mTab3Text.color = new Color (0.6f, 0.6f, 0.6f);
		mTab4Text.color = new Color (0.6f, 0.6f, 0.6f);
		mTab5Text.color = new Color (1, 1, 1);
	}

	public void SetShopNo (int shopNo)
	{
		mSelectShopNo = shopNo;    
	}

	public int GetShopNo ()
	{
		return mSelectShopNo;
	}
	/// <summary>
	/// Category 1 goes to CashPurchaseStart and any other to ShopPurchase, with the loading
	/// indicator shown first.
	/// </summary>
	public void OnItemPurchase ()
	{
		if (mSelectShopNo > 0) {		
			WWWForm form = new WWWForm ();
			form.AddField ("shop_no", mSelectShopNo);
			mUiShopMng.mUiMng.OnLoading (Constant.LodingMode.ServerConnect, true);
			if (mShopItemList [mSelectShopNo - 1].shop_category == 1) {
				NetworkMng.instance.OnServerRequest (Constant.ServerRequestType.CashPurchaseStart, form);
			} else {
				NetworkMng.instance.OnServerRequest (Constant.ServerRequestType.ShopPurchase, form);
			}
		}
	}

	/// <summary>
	/// Opens popup 13 with a 50-gem price and the Shop_Refresh_Start event; OnShopRefresh repeats
	/// the 50-gem check before sending.
	/// </summary>
	public void ShopRefreshProc ()
	{
		mUiShopMng.mUiMng.OnPopUpOpen (13, Constant.DataEvent.Shop_Refresh_Start, Constant.MoneyType.Gem, 50, 0, 0);
	}


	public void OnShopRefresh ()
	{
		if (UserdataContainer.instance.PlayerInfo.gem >= 50) {
			WWWForm form = new WWWForm ();
			// Sends the current tab value as shop_category.
			form.AddField ("shop_category", (int)mTabs);
			mUiShopMng.mUiMng.OnLoading (Constant.LodingMode.ServerConnect, true);
			NetworkMng.instance.OnServerRequest (Constant.ServerRequestType.ShopRefresh, form);
		} else {
			mUiShopMng.mUiMng.OnPopUpOpen (4, Constant.DataEvent.None, Constant.MoneyType.None, 0, 0, 0);
		}
	}

	/// <summary>
	/// Reads the PlayerEquipment entry at mGetItemInvenNo and takes the effect path.
	/// </summary>
	public void OnShowOpenRandombox ()
	{
		ShowItemDetailInfo (UserdataContainer.instance.PlayerEquipment [UserdataContainer.instance.mGetItemInvenNo], true);
	}

	/// <summary>
	/// The package buttons set the shop_no directly and use this class's own ItemPurchase, which
	/// reads the price and money type from mShopItemList.
	/// </summary>
	public void PackagePurchase1 ()
	{
		mSelectShopNo = 34;

		ItemPurchase ();
	}

	public void PackagePurchase2 ()
	{
		mSelectShopNo = 35;
		ItemPurchase ();
	}



	public void ItemPurchase ()
	{
		SetShopNo (mSelectShopNo);
		int spNo = mSelectShopNo;

		// spNo - 1 indexes the cached list, so shop 34 reads element 33; money_type is cast
		// straight to Constant.MoneyType.
		mUiShopMng.mUiMng.OnPopUpOpen (11, Constant.DataEvent.Item_Purification_Get_Finish, (Constant.MoneyType)mShopItemList [spNo - 1].money_type, mShopItemList [spNo - 1].item_price, 0, 0);
	}

}
