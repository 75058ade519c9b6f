// Stand-in for the app store's billing service (Google Play Billing). The store is reachable, but no
// payment ever completes on this device: every purchase flow ends as cancelled and nothing is owned.
namespace PlayBilling
{
	public class Purchase
	{
		public string ProductId;
		public string Token;
		public string Signature;
	}

	public static class BillingClient
	{
		public const int OK = 0;
		public const int USER_CANCELED = 1;
		public const int SERVICE_UNAVAILABLE = 2;
		public const int ITEM_NOT_OWNED = 8;

		static bool connected_;

		public static bool StartConnection(string publicKey)
		{
			connected_ = !string.IsNullOrEmpty(publicKey);
			return connected_;
		}

		public static void EndConnection() { connected_ = false; }

		public static int LaunchBillingFlow(string productId, out Purchase purchase)
		{
			purchase = null;
			return connected_ ? USER_CANCELED : SERVICE_UNAVAILABLE;
		}

		// The purchases owned and not consumed.
		public static int QueryPurchases(out Purchase[] purchases)
		{
			purchases = new Purchase[0];
			return connected_ ? OK : SERVICE_UNAVAILABLE;
		}

		public static int Consume(string token) { return ITEM_NOT_OWNED; }
	}
}
