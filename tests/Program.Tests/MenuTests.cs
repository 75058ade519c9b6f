using System;
using System.Threading;
using bririlin.unity.util;
using data;
using form;
using main;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	// The screens of the main menu, driven by keys in a new game of the booted application.
	public class MenuTests : IClassFixture<StartTests.Boot>
	{
		static void Frame()
		{
			MonoBehaviour.StartNew();
			MonoBehaviour.SendToAll("Update");
			MonoBehaviour.StepCoroutines();
			Time.Advance();
			Thread.Sleep(10);
		}

		// Presses the select key every few frames (it also turns talks over) until done.
		internal static bool PressUntil(Func<bool> done)
		{
			for (int f = 0; f < 400 && !done(); f++) {
				Input.SetKey(KeyCode.Return, f % 4 == 0);
				Frame();
			}
			Input.SetKey(KeyCode.Return, false);
			return done();
		}

		static bool TopIs(int type)
		{
			SubForm top = FormManager.GetInstance().GetTopForm() as SubForm;
			return top != null && top.type_ == type;
		}

		static bool booted_;

		// A new game on the map, as the title starts it, with the screen on top.
		static AppData Start(SubForm screen)
		{
			if (!booted_) ShopTests.WaitBoot();
			booted_ = true;
			AppData ap = AppData.GetInstance();
			ap.NewGame(0, string.Empty, false, 0, false, null, 0);
			FormManager.GetInstance().ChangeCurrentForm(ap.frmGame_, false);
			for (int f = 0; f < 5; f++) Frame();
			if (screen != null) FormManager.GetInstance().Push(screen);
			return ap;
		}

		static int Fans(AppData ap)
		{
			int sum = 0;
			foreach (int[] row in ap.player_.fan_) foreach (int n in row) sum += n;
			return sum;
		}

		[Fact]
		public void AnAdvertIsPaidForAndTheFansItBringsFillTheFeverGauge()
		{
			SubForm list = new SubForm(SubForm.TYPE_ADVERT);
			AppData ap = Start(list);
			Advert advert = ap.advertList_[0];
			long money = ap.player_.GetMoney();
			int fans = Fans(ap);
			long fever = ap.player_.feverExp_.exp_;

			Assert.True(PressUntil(() => advert.exeNum_ == 1));
			Assert.True(PressUntil(() => FormManager.GetInstance().GetTopForm() == list));
			Assert.Equal(money - advert.cost_, ap.player_.GetMoney());
			Assert.True(fans < Fans(ap));
			Assert.Equal(Fans(ap) - fans, ap.player_.feverExp_.exp_ - fever);
		}

		[Fact]
		public void ASponsorPaysOnSigningAndTheContractEndsWithItsPeriod()
		{
			AppData ap = Start(null);
			Sponsor sponsor = ap.sponsorList_[0];
			sponsor.find_ = 0;
			long money = ap.player_.GetMoney();
			FormManager.GetInstance().Push(new SubForm(SubForm.TYPE_SPONSOR));

			Assert.True(PressUntil(() => sponsor.IsContract()));
			Assert.Equal(money + sponsor.donations_, ap.player_.GetMoney());
			Assert.Contains(sponsor, ap.player_.contractSponsor_);
			Assert.Equal(sponsor.contractPeriod_ * 24, sponsor.startMonth_);

			// An hour before the end, the game's clock goes on an hour.
			FormManager.GetInstance().ChangeCurrentForm(ap.frmGame_, false);
			sponsor.startMonth_ = 1;
			ap.frmGame_.ProgressTime(3600, 0);
			Assert.True(TopIs(SubForm.TYPE_CONTRACT_END_SORT) || PressUntil(() => TopIs(SubForm.TYPE_CONTRACT_END_SORT)));
			Assert.True(PressUntil(() => !ap.player_.contractSponsor_.Contains(sponsor)));
			Assert.False(sponsor.IsContract());
		}

		[Fact]
		public void AFinishedResearchHandsOverItsResult()
		{
			AppData ap = Start(null);
			Invention lift = ap.inventionList_[0];	// the new lift: results {36 (a lift), 1}
			Assert.Equal(1, ap.liftModelList_[1].find_);
			lift.StartExe();
			lift.exeTime_ = lift.time_;

			Assert.True(PressUntil(() => ap.liftModelList_[1].find_ == 0));
			Assert.True(PressUntil(() => !lift.IsExe()));
			Assert.Equal(1, lift.exeNum_);
		}

		[Fact]
		public void ProcessingUsesItsMaterialsForTheProduct()
		{
			AppData ap = Start(null);
			Harvest crystal = ap.harvestList_[0], cocoa = ap.harvestList_[3];	// cocoa: 2 crystals each
			cocoa.createOk_ = true;
			int crystals = crystal.GetNum();
			FormManager.GetInstance().Push(new SubForm(SubForm.TYPE_HARVEST_PROCESS));

			Assert.True(PressUntil(() => cocoa.GetNum() == 1));
			Assert.Equal(crystals - 2, crystal.GetNum());
			Assert.Equal(0, cocoa.find_);
		}

		[Fact]
		public void EmptyArgumentsLeaveThePlaceholdersForTheCallerToFill()
		{
			string footer = StringUtil.Replace("<0>以上", string.Empty);
			Assert.Equal("20以上", StringUtil.Replace(footer, "20"));
		}
	}
}
