namespace system.billing.ui
{
	// An item on sale, from a row of the game's billing table: { id, flags, product id, name, price label, notice, series }.
	// The series ("name,number", empty for none) ties the steps of one item together.
	public class BillingItem
	{
		public const int STATE_SALE = 0;
		public const int STATE_OWNED = 1;

		readonly string productId_;
		internal readonly string name_;
		readonly string seriesName_ = string.Empty;
		readonly int seriesNumber_ = -1;
		internal readonly bool consumable_;
		internal volatile int state_;

		internal BillingItem(string[] row, bool consumable)
		{
			productId_ = row[2];
			name_ = row[3];
			consumable_ = consumable;
			string[] series = row[6].Split(',');
			if (series.Length == 2) {
				seriesName_ = series[0];
				seriesNumber_ = int.Parse(series[1]);
			}
		}

		public string GetProductId() { return productId_; }

		public string GetSeriesName() { return seriesName_; }

		public int GetSeriesNumber() { return seriesNumber_; }

		public int GetState() { return state_; }

		// Owned for good (not consumed), so the game must hold its content.
		public bool CheckProvision() { return state_ == STATE_OWNED && !consumable_; }
	}
}
