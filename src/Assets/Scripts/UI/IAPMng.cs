/*
 * Runs one consumable purchase per call. BuyProductID shows the loading panel, remembers the id
 * and initializes Unity IAP with that product alone; OnInitialized then starts the purchase. A
 * result stores the receipt in CashPurchaseInfo and posts it to the server, while an
 * initialization or purchase failure hides loading and opens popup 38.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPMng : MonoBehaviour, IStoreListener
{
	public GameObject mLoadingPanel;

	/// <summary>
	/// True from BuyProductID until a result or failure arrives, as read through GetIsLoading.
	/// </summary>
	bool mIsLoading;
	string mProductId;

	public bool GetIsLoading()
	{
		return mIsLoading;
	}

	public void HideLoadingPanel()
	{
		mIsLoading = false;
		mLoadingPanel.SetActive(false);
	}

	public void BuyProductID(string productId)
	{
		mIsLoading = true;
		mLoadingPanel.SetActive(true);
		// Kept because OnInitialized starts the purchase later, by this id.
		mProductId = productId;
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		builder.AddProduct(productId, ProductType.Consumable);
		UnityPurchasing.Initialize(this, builder);
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		controller.InitiatePurchase(mProductId);
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		// An initialization failure takes the purchase-failure path, so both show the same popup.
		OnPurchaseFailed(null, PurchaseFailureReason.PurchasingUnavailable);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		HideLoadingPanel();
		UserCashItemPurchaseInfo info = UserdataContainer.instance.CashPurchaseInfo;
		info.receipt_str = e.purchasedProduct.receipt;
		WWWForm form = new WWWForm();
		form.AddField("shop_no", info.shop_no);
		form.AddField("receipt_no", info.receipt_no);
		form.AddField("receipt", info.receipt_str);
		NetworkMng.instance.OnServerRequest(Constant.ServerRequestType.ShopPurchase, form);
		// Complete is returned as soon as the request is sent, without waiting for the server's
		// reply.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		HideLoadingPanel();
		// The parent or one of its descendants must hold a UIMng.
		UIMng uiMng = transform.parent.GetComponentInChildren<UIMng>();
		uiMng.OnLoading(Constant.LodingMode.ServerConnect, false);
		uiMng.OnPopUpOpen(38, Constant.DataEvent.None, Constant.MoneyType.None, 0);
	}
}
