// Stand-in for UnityEngine.Purchasing (Unity IAP): the store answers every purchase as not paid, unless a test sets UnityPurchasing.Paid to the product it pays with.
namespace UnityEngine.Purchasing
{
	public enum PurchaseFailureReason { PaymentDeclined }

	public enum PurchaseProcessingResult { Complete }

	public class Product
	{
		public string receipt;
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct;
	}

	public interface IStoreListener
	{
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public static class UnityPurchasing
	{
		public static Product Paid;

		public static void InitiatePurchase(IStoreListener listener, string productId)
		{
			if (Paid == null) listener.OnPurchaseFailed(new Product(), PurchaseFailureReason.PaymentDeclined);
			else listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = Paid });
		}
	}
}
