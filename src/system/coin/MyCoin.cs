using System.Collections.Generic;
using System.Text;
using bririlin.unity.system;
using bririlin.unity.util;
using java.io;
using java.lang;
using system.billing.ui;

namespace system.coin
{
	// The medals (the paid currency) of the current game, and the payment record: each medal pack bought,
	// kept in the system data until the server has it.
	public class MyCoin
	{
		static MyCoin instance_;

		SecureInt medal_ = new SecureInt(0);
		readonly List<string> records_ = new List<string>();	// time, medals, product id (tab separated)

		public static MyCoin GetInstance()
		{
			if (instance_ == null) instance_ = new MyCoin();
			return instance_;
		}

		public void Init()
		{
			lock (records_) records_.Clear();
			medal_ = new SecureInt(0);
		}

		// Medals given to the game; bought with item (null for a gift), they join the payment record.
		public void Add(int medals, BillingItem item)
		{
			medal_ = new SecureInt(medal_.Get() + medals);
			if (item != null) {
				lock (records_) records_.Add(JSystem.CurrentTimeMillis() + "\t" + medals + "\t" + item.GetProductId());
			}
		}

		// background: sent from a worker thread, a failure keeping the record for the next time.
		public void SendPaymentRecord(bool background)
		{
			string[] records;
			lock (records_) records = records_.ToArray();
			if (records.Length == 0) return;
			if (background) {
				new JThread(delegate() {
					try {
						SendPaymentRecord(false);
					} catch (System.Exception e) {
						Log.Info("payment record: " + e.Message);
					}
				}).Start();
				return;
			}
			BririlinBase.Connect("coin/payment.php", Encoding.UTF8.GetBytes(string.Join("\n", records)), false);
			lock (records_) records_.RemoveRange(0, records.Length);
		}

		public void Load(byte[] data)
		{
			ByteArrayInputStream bis = new ByteArrayInputStream(data);
			lock (records_) {
				records_.Clear();
				for (int n = StreamUtil.ReadInt(bis); n > 0; n--) records_.Add(StreamUtil.ReadString(bis));
			}
		}

		public byte[] Write()
		{
			ByteArrayOutputStream bos = new ByteArrayOutputStream();
			lock (records_) {
				StreamUtil.WriteInt(bos, records_.Count);
				foreach (string r in records_) StreamUtil.WriteString(bos, r);
			}
			return bos.ToByteArray();
		}

		public void NewGame(bool take)
		{
			medal_ = new SecureInt(0);
		}

		public void LoadGame(byte[] data)
		{
			medal_ = new SecureInt(StreamUtil.ReadInt(new ByteArrayInputStream(data)));
		}

		public byte[] WriteGame()
		{
			ByteArrayOutputStream bos = new ByteArrayOutputStream();
			StreamUtil.WriteInt(bos, medal_.Get());
			return bos.ToByteArray();
		}
	}
}
