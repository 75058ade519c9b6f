using System;
using System.Threading;
using form;
using main;
using PlayBilling;
using system.billing;
using system.billing.ui;
using system.form;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	// The shop of the booted game, against the billing and server stand-ins.
	public class ShopTests : IClassFixture<StartTests.Boot>
	{
		readonly StartTests.Boot boot_;

		public ShopTests(StartTests.Boot boot) { boot_ = boot; }

		internal static bool RunUntil(Func<bool> done)
		{
			for (int f = 0; f < 200 && !done(); f++) {
				MonoBehaviour.StartNew();
				MonoBehaviour.SendToAll("Update");
				MonoBehaviour.StepCoroutines();
				Time.Advance();
				Thread.Sleep(50);
			}
			return done();
		}

		// The fixture can return on the title an earlier boot left on top, before its new Main has started:
		// wait for the boot's service to have set up the billing.
		internal static void WaitBoot()
		{
			Assert.True(RunUntil(() => MyBilling.GetInstance().GetSales().Length > 0 && FormManager.GetInstance().GetTopForm() is TitleForm));
		}

		// A secretary had and a wairo ticket used stay so after the game is started again.
		[Fact]
		public void WhatTheShopGaveIsKeptInTheSystemSave()
		{
			WaitBoot();
			AppData ap = AppData.GetInstance();
			AppData.billingSave_ = true;	// as the map's first start sets it, after LoadBilling
			ap.hisyoList_[1].purchased_ = 1;
			ap.wairoTicket_[0].getFlag_ = 1;
			ap.wairoTicket_[0].useFlag_ = 1;
			data.Billing bought = Array.Find(ap.billingList_, b => b != null);
			bought.consumNum_ = 3;	// an item bought three times
			ap.SaveSystem();
			ap.hisyoList_[1].purchased_ = 0;
			ap.wairoTicket_[0].useFlag_ = 0;
			bought.consumNum_ = 0;

			Assert.True(ap.LoadSystem());
			ap.LoadBilling();

			Assert.True(ap.hisyoList_[1].IsPurchased());
			Assert.True(ap.wairoTicket_[0].IsUse());
			Assert.Equal(3, (int)bought.consumNum_);
			bought.consumNum_ = 0;
		}

		[Fact]
		public void APurchaseFromTheShopEndsUnpaidAndTheItemStaysOnSale()
		{
			WaitBoot();
			AppData ap = AppData.GetInstance();
			ap.NewGame(0, string.Empty, false, 0, false, null, 0);
			BillingItem item = Array.Find(MyBilling.GetInstance().GetSales(), i => i.GetProductId().Contains("highspeed"));
			BillingForm purchase = new BillingForm(BillingForm.TYPE_BILLING_ITEM);
			purchase.item_ = item;
			FormManager.GetInstance().Push(purchase);

			Assert.True(RunUntil(() => !purchase.IsAlive()));
			Assert.Equal(BillingItem.STATE_SALE, item.GetState());
			Assert.False(ap.IsOpenHighSpeed());
			Assert.All(boot_.server_.state_.Users, u => Assert.Empty(u.Pending));
		}

		// The ﾜｲﾛｼｮｯﾌﾟ exchanges a wairo ticket for an item: its first item (高速モード, below the advert's row) decided, its
		// exchange key (7) and はい give the item and use the ticket. The config's 高速 is open only then.
		[Fact]
		public void TheWairoShopExchangesATicketForAnItem()
		{
			WaitBoot();
			AppData ap = AppData.GetInstance();
			ap.NewGame(0, string.Empty, false, 0, false, null, 0);
			data.WairoTicket ticket = ap.wairoTicket_[0];
			data.Billing highSpeed = ap.billingList_[0];
			int open = ap.sysSave_.ints[11];
			ticket.getFlag_ = 1;
			BillingForm shop = new BillingForm(5);
			try {
				Assert.Equal(0, ChooseFastSpeed(ap));	// ｽﾋﾟｰﾄﾞ stays 普通 without 高速モード
				FormManager.GetInstance().Push(shop);
				Func<int> step = () => (int)typeof(BillingForm).GetField("processStep_", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(shop);
				Assert.True(MenuTests.PressUntil(() => step() == 2));	// its clerk's talks turned over: its list, the advert's row first
				MenuTests.Press(KeyCode.DownArrow);
				MenuTests.Press(KeyCode.Return);
				Assert.True(MenuTests.PressUntil(() => step() == 3 && FormManager.GetInstance().GetTopForm() == shop));	// its talk on the item turned over

				MenuTests.Press(KeyCode.Alpha7);
				Assert.True(MenuTests.PressUntil(() => step() == 2 && FormManager.GetInstance().GetTopForm() == shop));	// はい, and what came shown

				Assert.True(ap.IsOpenHighSpeed());
				Assert.True(ticket.IsUse());
				Assert.Equal(0, data.WairoTicket.GetTicketNum());

				// with it, 高速 runs the map's clock at two updates (19 s each) a frame
				FormManager.GetInstance().Pop(shop);
				Assert.Equal(1, ChooseFastSpeed(ap));
				FormManager.GetInstance().ChangeCurrentForm(ap.frmGame_, false);
				MenuTests.TalksTurnedOver(ap);
				long clock = ap.save_.ints[2] * 86400L + ap.save_.ints[3];
				for (int f = 0; f < 10; f++) MenuTests.Frame();
				Assert.True(ap.save_.ints[2] * 86400L + ap.save_.ints[3] - clock >= 10 * 2 * 19);
			} finally {
				ap.save_.ints[AppData.SAVEI_GAME_SPEED] = 0;
				FormManager.GetInstance().ChangeCurrentForm(ap.frmTitle_, false);	// where the boot left it, for the class's next test
				FormManager.GetInstance().Pop(shop);
				ticket.getFlag_ = ticket.useFlag_ = 0;
				highSpeed.purchased_ = highSpeed.consumNum_ = 0;
				ap.sysSave_.ints[11] = open;
				ap.SaveSystem();	// as it was (the exchange saved it)
			}
		}

		// The config's ｽﾋﾟｰﾄﾞ row, the right key on it: the game speed it leaves.
		static int ChooseFastSpeed(AppData ap)
		{
			form.SubForm config = new form.SubForm(form.SubForm.TYPE_CONFIG);
			FormManager.GetInstance().Push(config);
			MenuTests.Frame();
			MenuTests.Frame();
			MenuTests.Press(KeyCode.DownArrow);
			MenuTests.Press(KeyCode.RightArrow);
			FormManager.GetInstance().Pop(config);
			return ap.save_.ints[AppData.SAVEI_GAME_SPEED];
		}

		// A shop that cannot reach the store tells so in its clerk's talks and closes, the first time.
		[Fact]
		public void AShopThatCannotReachTheStoreSaysSoAndCloses()
		{
			WaitBoot();
			AppData.GetInstance().NewGame(0, string.Empty, false, 0, false, null, 0);
			BillingClient.EndConnection();
			try {
				BillingForm shop = new BillingForm(5);
				FormManager.GetInstance().Push(shop);

				Assert.True(MenuTests.PressUntil(() => !shop.IsAlive()));
				Assert.IsType<SubForm>(FormManager.GetInstance().GetTopForm());
				Assert.True(system.BririlinService.GetInstance().Check(65536));
				Assert.True(MenuTests.PressUntil(() => FormManager.GetInstance().GetTopForm() is TitleForm));
			} finally {
				BillingClient.StartConnection("store");
			}
		}
	}
}
