using System.Collections.Generic;

namespace sg
{
	// Receives the pay SDK's answers; the orders the server made wait here until their status comes.
	public class CYReceiver
	{
		public static bool PayFailed = false;
		public static bool RealTimeError = false;

		private Dictionary<string, int> payingOrders_ = new Dictionary<string, int>();

		public void GetPayOrderIDSucess(string orderId, int goodsId, string extra)
		{
			payingOrders_[orderId] = goodsId;
			PayFailed = false;
		}

		public void FinishPayOrder(string orderId)
		{
			payingOrders_.Remove(orderId);
		}
	}
}
