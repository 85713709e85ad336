// Stand-in for UnityEngine.Purchasing (Unity IAP): the store initializes and answers every purchase as not paid, unless a test sets EngineHost.PaidReceipt.
namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable }

	public enum InitializationFailureReason { PurchasingUnavailable }

	public enum PurchaseFailureReason { PurchasingUnavailable, PaymentDeclined }

	public enum PurchaseProcessingResult { Complete }

	public class Product
	{
		public string receipt;
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct;
	}

	public interface IExtensionProvider { }

	public interface IStoreController
	{
		void InitiatePurchase(string productId);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
		/// <summary>
		/// This stub ignores the id and type; Unity IAP registers the product.
		/// </summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type) { return this; }
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new Store { mListener = listener };
			// Calls OnInitialized at once, inside Initialize, and never OnInitializeFailed,
			// whereas Unity IAP reports later and asynchronously.
			listener.OnInitialized(store, store);
		}
	}

	class Store : IStoreController, IExtensionProvider
	{
		public IStoreListener mListener;

		public void InitiatePurchase(string productId)
		{
			if (EngineHost.PaidReceipt == null) mListener.OnPurchaseFailed(new Product(), PurchaseFailureReason.PaymentDeclined);
			else mListener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = new Product { receipt = EngineHost.PaidReceipt } });
		}
	}
}
