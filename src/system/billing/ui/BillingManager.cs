using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using bririlin.unity.system;
using bririlin.unity.ui;
using bririlin.unity.util;
using java.io;
using java.lang;
using PlayBilling;

namespace system.billing.ui
{
	// In-app purchases: the items on sale (the game's table), the app store's purchases, which are registered
	// with the server, and the apply tasks (of purchases and gifts) waiting to be applied to the game.
	public class BillingManager
	{
		public static SecureString BASE64_PUBLIC_KEY;
		protected static BillingManager instance_;

		BillingItem[] sales_ = new BillingItem[0];
		string ticketProduct_;
		string[] consumables_ = new string[0];
		readonly List<ApplyTask> tasks_ = new List<ApplyTask>();
		List<string> registered_ = new List<string>();	// tokens of store purchases the server has
		List<string> owned_ = new List<string>();		// products owned for good
		List<string> applied_ = new List<string>();		// ids of the tasks applied to the current game
		bool playing_;
		bool registering_;
		volatile bool fetching_;

		public static BillingManager GetInstance() { return instance_; }

		// table: the items on sale; ticketProduct: the product id prefix of the ticket packs; consumables: the other
		// products used up once applied (null: none). Those leave the store when registered, the rest stay owned.
		public void Init(string[][] table, string ticketProduct, string[] consumables)
		{
			ticketProduct_ = ticketProduct;
			consumables_ = consumables ?? new string[0];
			BillingItem[] sales = new BillingItem[table.Length];
			for (int i = 0; i < table.Length; i++) sales[i] = new BillingItem(table[i], IsConsumable(table[i][2]));
			sales_ = sales;
			BillingClient.StartConnection(SecureString.ToString(BASE64_PUBLIC_KEY));
		}

		public void Finish()
		{
			BillingClient.EndConnection();
		}

		bool IsConsumable(string productId)
		{
			return (ticketProduct_ != null && productId.StartsWith(ticketProduct_)) || Array.IndexOf(consumables_, productId) >= 0;
		}

		internal BillingItem FindItem(string productId)
		{
			return Array.Find(sales_, item => item.GetProductId() == productId);
		}

		public BillingItem[] GetSales() { return sales_; }

		static Purchase[] StorePurchases()
		{
			Purchase[] purchases;
			int code = BillingClient.QueryPurchases(out purchases);
			if (code != BillingClient.OK) throw new IOException("store error " + code);
			return purchases;
		}

		// connect: take the owned products from the store; otherwise the states come from what was saved.
		public void UpdateBillingItems(bool connect)
		{
			if (connect) {
				foreach (Purchase p in StorePurchases()) {
					if (!IsConsumable(p.ProductId) && !owned_.Contains(p.ProductId)) owned_.Add(p.ProductId);
				}
			}
			foreach (BillingItem item in sales_) item.state_ = owned_.Contains(item.GetProductId()) ? BillingItem.STATE_OWNED : BillingItem.STATE_SALE;
		}

		// Paid: the purchase is registered and its task applied. False when the buyer did not pay.
		public bool LaunchPurchaseFlow(BillingItem item)
		{
			Purchase purchase;
			int code = BillingClient.LaunchBillingFlow(item.GetProductId(), out purchase);
			if (code == BillingClient.USER_CANCELED) return false;
			if (code != BillingClient.OK) throw new IOException("store error " + code);
			RegistApplyTask(true);
			UpdateApplyTask(true);
			return true;
		}

		// Whether the store holds a purchase still to register or to consume.
		public bool CheckNextConsume()
		{
			Purchase[] purchases;
			if (BillingClient.QueryPurchases(out purchases) != BillingClient.OK) return false;
			foreach (Purchase p in purchases) {
				if (!registered_.Contains(p.Token) || IsConsumable(p.ProductId)) return true;
			}
			return false;
		}

		// Registers the store's purchases with the server, which keeps their tasks until UpdateApplyTask fetches them;
		// consume: the registered consumables leave the store. A connection made meanwhile does not start it again.
		public void RegistApplyTask(bool consume)
		{
			lock (tasks_) {
				if (registering_) return;
				registering_ = true;
			}
			try {
				foreach (Purchase p in StorePurchases()) {
					if (!registered_.Contains(p.Token)) {
						BririlinBase.Connect("billing/purchase.php" + BririlinBase.MakeQuery("product", p.ProductId) + BririlinBase.MakeQuery("token", p.Token) + BririlinBase.MakeQuery("sign", p.Signature ?? string.Empty));
						registered_.Add(p.Token);
					}
					if (consume && IsConsumable(p.ProductId) && BillingClient.Consume(p.Token) == BillingClient.OK) registered_.Remove(p.Token);
				}
			} finally {
				registering_ = false;
			}
		}

		public void ConnectRegistMarketPurchase()
		{
			RegistApplyTask(false);
		}

		public void AddApplyTask(ApplyTask task)
		{
			lock (tasks_) tasks_.Add(task);
		}

		void RemoveApplyTask(ApplyTask task)
		{
			lock (tasks_) tasks_.Remove(task);
		}

		// connect: fetch the tasks the server holds first (on the frame loop's thread in the background, for the
		// next call). While a game is played, the waiting tasks are executed in order.
		public void UpdateApplyTask(bool connect)
		{
			if (connect) {
				IApplication app = IApplication.GetCurrentApp();
				if (app == null || !app.CheckUiThread()) FetchApplyTask();
				else if (!fetching_) {
					fetching_ = true;
					new JThread(delegate() {
						try {
							FetchApplyTask();
						} catch (Exception e) {
							Log.Info("apply task: " + e.Message);
						} finally {
							fetching_ = false;
						}
					}).Start();
				}
			}
			if (!CheckPlayingGame()) return;
			ApplyTask[] tasks;
			lock (tasks_) tasks = tasks_.ToArray();
			foreach (ApplyTask task in tasks) {
				if (task.started_) continue;
				if (applied_.Contains(task.id_)) {
					RemoveApplyTask(task);
					continue;
				}
				task.started_ = true;
				if (!ExecuteApplyTask(task)) {
					task.started_ = false;
					break;
				}
			}
		}

		void FetchApplyTask()
		{
			string res = Encoding.UTF8.GetString(BririlinBase.Connect("billing/apply.php"));
			foreach (string line in res.Split('\n', StringSplitOptions.RemoveEmptyEntries)) {
				ApplyTask task = new ApplyTask(line);
				if (task.Enable()) AddApplyTask(task);
			}
		}

		// False when the task cannot be executed now.
		public virtual bool ExecuteApplyTask(ApplyTask task)
		{
			if (task.type_ == ApplyTask.TYPE_CANCEL) Cancel(task);
			else Provisioning(task);
			return true;
		}

		public virtual void Provisioning(ApplyTask task)
		{
			RemoveApplyTask(task);
			applied_.Add(task.id_);
			if (task.item_ != null && !task.item_.consumable_) {
				if (!owned_.Contains(task.item_.GetProductId())) owned_.Add(task.item_.GetProductId());
				task.item_.state_ = BillingItem.STATE_OWNED;
			}
		}

		public virtual void Cancel(ApplyTask task)
		{
			RemoveApplyTask(task);
			applied_.Add(task.id_);
			if (task.item_ != null) {
				owned_.Remove(task.item_.GetProductId());
				task.item_.state_ = BillingItem.STATE_SALE;
			}
		}

		public virtual bool CheckPlayingGame() { return playing_; }

		// Restores the products owned for good from the store; message tells the result.
		public bool CallRestoreFlow(out string message)
		{
			int before = owned_.Count;
			try {
				UpdateBillingItems(true);
				RegistApplyTask(false);
			} catch (Exception e) {
				Log.Info("restore: " + e.Message);
				message = Language.LT("通信に失敗しました");
				return false;
			}
			message = owned_.Count > before ? Language.LT("購入履歴を復元しました") : Language.LT("復元できる購入履歴はありません");
			return true;
		}

		// ---- saved data: the waiting tasks, registered tokens and owned products (system); the applied tasks (game)
		public void Load(byte[] data)
		{
			ByteArrayInputStream bis = new ByteArrayInputStream(data);
			List<string> lines = ReadList(bis);
			registered_ = ReadList(bis);
			owned_ = ReadList(bis);
			lock (tasks_) {
				tasks_.Clear();
				foreach (string line in lines) {
					ApplyTask task = new ApplyTask(line);
					if (task.Enable()) tasks_.Add(task);
				}
			}
		}

		public byte[] Write()
		{
			List<string> lines = new List<string>();
			lock (tasks_) tasks_.ForEach(t => lines.Add(t.line_));
			ByteArrayOutputStream bos = new ByteArrayOutputStream();
			WriteList(bos, lines);
			WriteList(bos, registered_);
			WriteList(bos, owned_);
			return bos.ToByteArray();
		}

		public void NewGame(bool take)
		{
			playing_ = true;
			applied_ = new List<string>();
		}

		public void LoadGame(byte[] data)
		{
			playing_ = true;
			applied_ = ReadList(new ByteArrayInputStream(data));
		}

		public byte[] WriteGame()
		{
			ByteArrayOutputStream bos = new ByteArrayOutputStream();
			WriteList(bos, applied_);
			return bos.ToByteArray();
		}

		static List<string> ReadList(InputStream ism)
		{
			List<string> list = new List<string>();
			for (int n = StreamUtil.ReadInt(ism); n > 0; n--) list.Add(StreamUtil.ReadString(ism));
			return list;
		}

		static void WriteList(OutputStream os, List<string> list)
		{
			StreamUtil.WriteInt(os, list.Count);
			foreach (string s in list) StreamUtil.WriteString(os, s);
		}
	}
}
