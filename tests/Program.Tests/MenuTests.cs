using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using com.welmelia.pocketyb_thai;
using data;
using form;
using game.map;
using main;
using surface;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	// The screens of the main menu, driven by keys in a new game of the booted application.
	public class MenuTests : IClassFixture<StartTests.Boot>
	{
		internal static void Frame()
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

		internal static void Press(KeyCode key)
		{
			Input.SetKey(key, true);
			Frame();
			Input.SetKey(key, false);
			Frame();
		}

		// A tap at (x, y) of the game view: down a frame, up the next; the key it presses comes the frame after.
		static void Tap(int x, int y)
		{
			Touch(true, x, y);
			Frame();
			Touch(false, x, y);
			Frame();
			Frame();
		}

		// The finger down or up at (x, y) of the game view.
		static void Touch(bool down, int x, int y)
		{
			GameView v = GameView.GetInstance();
			float r = (float)Screen.width / Canvas.GetInstance().GetWidth(), s = v.GetScaleRatio() / 100;
			Input.SetMouse(down, (v.GetX() + (x + 0.5f) * s) * r, Screen.height - (v.GetY() + (y + 0.5f) * s) * r);
		}

		// The touch areas the game view holds for the frame drawn last.
		static List<TouchComponent> Touches()
		{
			return (List<TouchComponent>)typeof(SurfaceBase).GetField("components_", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameView.GetInstance());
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

		// A new game with its opening talks turned over, the map on top. The talks that come at times the frames' pace decides
		// (the menu's opening and the cups' guide after it, a guest with a booking, the night's opening) are marked seen: each
		// comes over the screen a test has open.
		static AppData StartOnTheMap()
		{
			AppData ap = Start(null);
			foreach (int id in new[] { EventData.EV_MENU_OPEN, EventData.EV_RALLY_ENTRY_GUIDE, EventData.EV_RESERVE_GUEST, EventData.EV_OPEN_NIGHT })
				ap.eventList_[id].exeNum_ = 1;	// before the opening talks, during which the menu's opening may come and find a cup
			return TalksTurnedOver(ap);
		}

		// The opening talks of a new game on the map turned over.
		internal static AppData TalksTurnedOver(AppData ap)
		{
			for (int i = 0; i < 3; i++) {
				Assert.True(PressUntil(() => FormManager.GetInstance().GetTopForm() == ap.frmGame_));
				for (int f = 0; f < 30; f++) Frame();
			}
			return ap;
		}

		static int Fans(AppData ap)
		{
			int sum = 0;
			foreach (int[] row in ap.player_.fan_) foreach (int n in row) sum += n;
			return sum;
		}

		// The secretary chosen in 秘書変更 (ｼｽﾃﾑ's button, its key 7) is named as herself in her talks and as the researches'
		// 依頼人.
		[Fact]
		public void TheSecretaryChosenTalksUnderHerOwnName()
		{
			AppData ap = StartOnTheMap();
			ap.hisyoList_[1].purchased_ = 1;	// as the shop gives her
			try {
				FormManager.GetInstance().Push(new SubForm(SubForm.TYPE_MAIN_MENU));
				for (int f = 0; f < 10; f++) Frame();
				foreach (KeyCode key in new[] { KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return, KeyCode.Alpha7 }) {
					Press(key);	// ｼｽﾃﾑ, then its 秘書変更 button's key
					for (int f = 0; f < 3; f++) Frame();
				}
				Assert.True(TopIs(SubForm.TYPE_HISYO_SELECT));
				Press(KeyCode.RightArrow);
				Press(KeyCode.Return);
				List<string> seen = new List<string>();
				PressUntil(() => { foreach (var t in UnityEngine.Frame.Texts) seen.Add(t.text); return false; });

				Assert.Equal(1, ap.sysSave_.ints[22]);
				Assert.Contains(ap.hisyoList_[1].name_, seen);
				Assert.DoesNotContain(ap.hisyoList_[0].name_, seen);
				Assert.Equal(ap.hisyoList_[1].name_, Array.Find(ap.inventionList_, i => i.clientType_ == Invention.CLIENT_HISYO).GetClientName());
			} finally {
				ap.sysSave_.ints[22] = 0;
				ap.hisyoList_[1].purchased_ = 0;
			}
		}

		[Fact]
		public void AnAdvertIsPaidForAndTheFansItBringsFillTheFeverGauge()
		{
			SubForm list = new SubForm(SubForm.TYPE_ADVERT);
			AppData ap = Start(list);
			Advert advert = ap.advertList_[0];
			advert.exeNum_ = 20;	// a leaflet run many times still brings fans
			long money = ap.player_.GetMoney();
			int fans = Fans(ap);
			long fever = ap.player_.feverExp_.exp_ = ap.player_.feverExp_.lvExp_(1) - 1;	// a fan short of the gauge's next level
			Assert.False(ap.player_.IsFever());

			Assert.True(PressUntil(() => advert.exeNum_ == 21));
			Assert.True(PressUntil(() => FormManager.GetInstance().GetTopForm() == list));
			Assert.Equal(money - advert.cost_, ap.player_.GetMoney());
			Assert.True(fans < Fans(ap));
			Assert.Equal(Fans(ap) - fans, ap.player_.feverExp_.exp_ - fever);
			Assert.True(ap.player_.IsFever());	// the gauge filled: フィーバー
		}

		// Without its price in hand, the pumpkin's item and an advert are refused: the game's お金が足りません, nothing paid.
		[Fact]
		public void APurchaseWithoutItsPriceInHandIsRefused()
		{
			foreach (int type in new[] { SubForm.TYPE_PUMPKIN, SubForm.TYPE_ADVERT }) {
				AppData ap = Start(null);
				ap.pumpkinList_[0].find_ = 0;
				ap.player_.AddMoney(game.Player.MONEY_TYPE_OTHER, 1 - ap.player_.GetMoney());
				int adverts = ap.advertList_[0].exeNum_;
				SubForm shop = new SubForm(type);
				FormManager.GetInstance().Push(shop);

				Assert.True(PressUntil(() => FormManager.GetInstance().GetTopForm() is SubForm top && top.type_ == SubForm.TYPE_DIALOG));

				Frame();
				Assert.Contains(UnityEngine.Frame.Texts, t => t.text == game.Player.GetLowCostText(game.Player.LOW_COST_MONEY));
				Assert.Equal(1, ap.player_.GetMoney());
				Assert.Equal(adverts, ap.advertList_[0].exeNum_);
			}
		}

		[Fact]
		public void ASponsorPaysOnSigningAndTheContractEndsWithItsPeriod()
		{
			AppData ap = Start(null);
			Sponsor sponsor = ap.sponsorList_[0];
			sponsor.find_ = 0;
			long money = ap.player_.GetMoney();
			FormManager.GetInstance().Push(new SubForm(SubForm.TYPE_SPONSOR));
			Frame();
			Assert.True(TopIs(SubForm.TYPE_NEW_TALK));	// its guide first (EV_SPONSOR_OPEN)
			for (int f = 0; f < 60; f++) Frame();
			Assert.Contains(UnityEngine.Frame.Texts, t => t.text.StartsWith("スポンサーと契約すると"));

			// its bonus to a kind of facility (our sponsor gives none): here 8 popularity and 300 to the fee of restaurants
			Building restaurant = ap.player_.map_.buildAll_.Find(b => b.GetModel().buildHotelType_ == ChipModel.HOTEL_BUILD_TYPE_RESTAURANT);
			int popular = restaurant.GetPopular(), fee = restaurant.GetVisitFeeBonus(), type = sponsor.chipEffectType_;
			int[][] effect = sponsor.chipEffect_;
			sponsor.chipEffectType_ = ChipModel.HOTEL_BUILD_TYPE_RESTAURANT;
			sponsor.chipEffect_ = new[] { new[] { 0, 8 }, new[] { 1, 300 } };
			try {
				Assert.True(PressUntil(() => sponsor.IsContract()));
				Frame();
				Assert.Equal(popular + 8, restaurant.GetPopular());
				Assert.Equal(fee - popular / 2 + (popular + 8) / 2 + 300, restaurant.GetVisitFeeBonus());
			} finally {
				sponsor.chipEffectType_ = type;
				sponsor.chipEffect_ = effect;
			}
			Assert.Equal(money + sponsor.donations_, ap.player_.GetMoney());
			Assert.Contains(sponsor, ap.player_.contractSponsor_);
			Assert.Equal(sponsor.contractPeriod_ * 24, sponsor.startMonth_);

			// A guest it served adds five to its friendship at the hour; past 80% its event brings one of its gifts (10,000Ｇ or 5,000Ｇ).
			FormManager.GetInstance().ChangeCurrentForm(ap.frmGame_, false);
			long before = ap.player_.GetMoney();
			sponsor.friendship_ = sponsor.friendshipMax_ * 85 / 100;
			sponsor.contractGuestNum_ = 1;	// a guest it served this hour
			ap.frmGame_.ProgressTime(3600, 0);
			Assert.Equal(sponsor.friendshipMax_ * 85 / 100 + 5, sponsor.friendship_);	// five for the guest
			Func<bool> given = () => ap.player_.GetMoney() == before + 10000 || ap.player_.GetMoney() == before + 5000;
			for (int f = 0; f < 1500 && !given(); f++) {	// its talks turned, the gift comes after the menu's notices
				Input.SetKey(KeyCode.Return, f % 4 == 0 && !(FormManager.GetInstance().GetTopForm() is GameForm));
				Frame();
			}
			Input.SetKey(KeyCode.Return, false);
			Assert.True(given());

			// An hour before the end, the game's clock goes on an hour.
			FormManager.GetInstance().ChangeCurrentForm(ap.frmGame_, false);
			sponsor.startMonth_ = 1;
			sponsor.contractGuestNum_ = 1234;
			ap.frmGame_.ProgressTime(3600, 0);
			Assert.True(TopIs(SubForm.TYPE_CONTRACT_END_SORT) || PressUntil(() => TopIs(SubForm.TYPE_CONTRACT_END_SORT)));
			Assert.True(PressUntil(() => UnityEngine.Frame.Texts.Exists(t => t.text == "1,234")));	// the guests it served: a count
			Assert.True(PressUntil(() => !ap.player_.contractSponsor_.Contains(sponsor)));
			Assert.False(sponsor.IsContract());
		}

		// A harvest given to a facility adds to its fee level: twice as much where it suits the facility, half where it does not.
		[Fact]
		public void AHarvestGivenToAFacilityCountsByHowItSuitsIt()
		{
			AppData ap = Start(null);
			ChipModel restaurant = Array.Find(ap.chipModelList_, m => m != null && m.IsInterestChip() && m.buildHotelType_ == ChipModel.HOTEL_BUILD_TYPE_RESTAURANT);
			Harvest snow = ap.harvestList_[0], wood = ap.harvestList_[1];

			Assert.Equal(2 * snow.buildFee_, FeeExp(restaurant, snow));
			Assert.Equal(wood.buildFee_ / 2, FeeExp(restaurant, wood));
		}

		static long FeeExp(ChipModel model, Harvest harvest)
		{
			long before = model.bonusFeeLv_.exp_;
			SubForm add = (SubForm)typeof(SubForm).GetMethod("CreateChipUpdateEvent2", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { model, new List<object> { new object[] { harvest, new int[] { 1 } } } });
			FieldInfo step = typeof(SubForm).GetField("processStep_", BindingFlags.NonPublic | BindingFlags.Instance);
			FormManager.GetInstance().Push(add);
			for (int f = 0; f < 300 && (int)step.GetValue(add) == 0; f++) Frame();
			FormManager.GetInstance().Pop(add);
			return model.bonusFeeLv_.exp_ - before;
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

		// The arrows drawn beside a number press the keys the screen's Update reads: the processing count (keys 2 and 3),
		// the count of a resource row in the tuning list (the row's arrows, not the row, take the tap) and a lift's speed
		// (left and right).
		[Fact]
		public void TheArrowsBesideANumberTappedChangeIt()
		{
			AppData ap = Start(null);
			Harvest crystal = ap.harvestList_[0];
			ap.harvestList_[3].createOk_ = true;	// cocoa: 2 crystals each
			crystal.Add(4 - crystal.GetNum());
			SubForm form = new SubForm(SubForm.TYPE_HARVEST_PROCESS);
			FormManager.GetInstance().Push(form);
			Assert.True(PressUntil(() => form.value1_ == 1));
			Frame();
			GameView v = GameView.GetInstance();
			int left = (v.GetGameWidth() - 224) / 2, top = (v.GetGameHeight() - 137) / 2 + MyFormBase.WINDOW_OFFSET_Y;
			Tap(left + 147, top + 96);
			Assert.Equal(2, form.value1_);
			Tap(left + 77, top + 96);
			Assert.Equal(1, form.value1_);

			FormManager.GetInstance().ChangeCurrentForm(ap.frmGame_, false);
			FormManager.GetInstance().Push(new SubForm(SubForm.TYPE_TUNE_LIST));
			Assert.True(PressUntil(() => TopIs(0x26)));	// the resources to put into the equipment
			SubForm tune = (SubForm)FormManager.GetInstance().GetTopForm();
			Frame();
			int[] count = (int[])tune.scrollList_.GetSelectItem<object[]>()[1];
			UnityEngine.Frame.Text n = UnityEngine.Frame.Texts.Find(t => t.text == "0");	// the selected row's count
			Tap(n.x + 22, n.y + 4);
			Assert.Equal(1, count[0]);
			Tap(n.x - 18, n.y + 4);
			Assert.Equal(0, count[0]);

			FormManager.GetInstance().ChangeCurrentForm(ap.frmGame_, false);
			Map map = (Map)ap.player_.GetCurrentMap();
			LiftSet lift = new LiftSet(map);
			for (int i = 0; i < 2; i++) {
				LiftSet.Node node = new LiftSet.Node(map.mapchips_[2][2 + 3 * i], lift);
				node.SetArea(map, 2 + 3 * i, 2, false);
				lift.node_.Add(node);
			}
			foreach (LiftModel m in ap.liftModelList_) m.find_ = 0;	// lifts to change it to
			FormManager.GetInstance().Push(SubForm.CreateLiftInfo(map.mapchips_[2][2]));
			Frame();
			Frame();
			n = UnityEngine.Frame.Texts.Find(t => t.text == lift.GetSpeedStr());
			int speed = lift.speedLevel_;
			Tap(n.x + 64, n.y + 4);	// the right arrow, 40 right of the speed's centre
			Assert.Equal(speed + 1, lift.speedLevel_);

			// 変更する with no money: the change's price stays on its button (greyed)
			ap.player_.AddMoney(game.Player.MONEY_TYPE_DEBUG, -ap.player_.GetMoney());
			Press(KeyCode.Return);
			Assert.Contains(UnityEngine.Frame.Texts, t => t.text.EndsWith("Ｇ") && t.text != ext.util.Lib.CommaMoney(0));
		}

		[Fact]
		public void ARowPastTheFootOfItsListTakesNoTap()
		{
			Start(new SubForm(SubForm.TYPE_ALL_INFO));
			SubForm form = (SubForm)FormManager.GetInstance().GetTopForm();
			Frame();
			GameView v = GameView.GetInstance();
			int left = (v.GetGameWidth() - 224) / 2, top = (v.GetGameHeight() - 173) / 2 + MyFormBase.WINDOW_OFFSET_Y;
			Tap(left + 100, top + 40 + 2 * 15 + 7);	// the third row
			Assert.Equal(2, form.scrollList_.select_);
			Tap(left + 100, top + 40 + 8 * 15 + 8);	// under the list (its box ends at 163), where the ninth row goes on
			Assert.Equal(2, form.scrollList_.select_);
		}

		// The develop researches: the chainsaw and the rock drill make the workers clearing trees and rocks faster
		// (event flags 0 and 1), and one more developer raises the develop limit.
		[Fact]
		public void TheDevelopResearchesSpeedUpClearingAndAddADeveloper()
		{
			AppData ap = Start(null);
			int developers = (int)ap.player_.state_[game.Player.ST_DEVELOP_LIMIT_MAX];
			for (int i = 3; i <= 5; i++) {
				Invention inv = ap.inventionList_[i];
				inv.StartExe();
				inv.exeTime_ = inv.time_;
				Assert.True(PressUntil(() => !inv.IsExe() && FormManager.GetInstance().GetTopForm() == ap.frmGame_));	// its result handed over
			}
			Assert.True(ap.player_.CheckEventFlag(0) && ap.player_.CheckEventFlag(1));
			Assert.False(ap.inventionList_[3].IsListup() || ap.inventionList_[4].IsListup());	// the two tools are had once
			Assert.Equal(developers + 1, (int)ap.player_.state_[game.Player.ST_DEVELOP_LIMIT_MAX]);
		}

		// ホテル増築 (a research's result kind 7) opens the first hidden area, the hotel's annex: its chips become floor to build on.
		[Fact]
		public void TheHotelExtensionResearchOpensTheHiddenAnnexAsFloor()
		{
			AppData ap = Start(null);
			List<MapChip> annex = new List<MapChip>();
			foreach (MapChip[] row in ap.player_.map_.mapchips_) annex.AddRange(Array.FindAll(row, c => c.hideID_ == 0));
			Assert.NotEmpty(annex);
			Assert.DoesNotContain(annex, c => c.CheckBuildFloor());
			Invention inv = ap.inventionList_[6];
			inv.StartExe();
			inv.exeTime_ = inv.time_;
			Assert.True(PressUntil(() => !inv.IsExe() && FormManager.GetInstance().GetTopForm() == ap.frmGame_));
			Assert.All(annex, c => Assert.True(c.CheckBuildFloor() && c.groundID_ == ChipModel.EMPTY_FLOOR_ID));
			Assert.Equal(0, ap.hideArea_[0].open_);
			Assert.False(inv.IsListup());	// done once: a second run would open the next hidden area, the summit
		}

		// The build list has two items a row: a tap on the tab shown only shows it (the list stays, nothing is built); with the
		// lobby (item 2, row 1) chosen, a tap on item 1 chooses it, and only a second tap builds it.
		[Fact]
		public void ATapOnAnItemOfATwoColumnListChoosesThatItem()
		{
			AppData ap = Start(null);
			ap.eventList_[EventData.EV_FIRST_OPEN_BUILD].exeNum_ = 1;	// its first talk seen
			SubForm form = new SubForm(SubForm.TYPE_BUILD_2);
			FormManager.GetInstance().Push(form);
			Frame();
			TouchComponent tab = Touches().Find(c => c.value == 1703936);
			Tap(tab.x + tab.width / 2, tab.y + tab.height / 2);
			Assert.Same(form, FormManager.GetInstance().GetTopForm());
			Assert.NotEqual(GameForm.STATE_BUILD, ap.frmGame_.state_);
			form.scrollList_.select_ = 2;
			Frame();
			List<TouchComponent> touches = Touches();
			TouchComponent item = touches.Find(c => c.value == (1966080 | 1));
			ChipModel one = (ChipModel)form.scrollList_.GetSelectItem(1);
			Tap(item.x + item.width / 2, item.y + item.height / 2);
			Assert.Same(form, FormManager.GetInstance().GetTopForm());
			Assert.Equal(1, form.scrollList_.select_);
			Tap(item.x + item.width / 2, item.y + item.height / 2);
			Assert.True(ap.frmGame_.IsBuildState());
			Assert.Equal(one.id_, ap.frmGame_.buildNo_);
		}

		// 建築's rows other than a facility, decided with the select key: 撤去, 移動 and 開拓 (listed once the land may be
		// developed) put the map in their modes, ﾜｲﾛｼｮｯﾌﾟ opens over the list; a lift (ｹﾞﾚﾝﾃﾞ's tab) is built only with its
		// cost in hand and one more lift allowed (none at the start): else the list stays.
		[Fact]
		public void TheBuildListsOtherRowsPutTheMapInTheirModes()
		{
			const int SHOP = -1, STAYS = -2;
			Predicate<object> lift = o => o is LiftModel;
			Func<int, Predicate<object>> row = v => o => o is int[] a && a[0] == v;
			foreach (var (choose, tab, money, allowed, state) in new (Predicate<object>, int, bool, bool, int)[] { (row(-1), 0, true, false, GameForm.STATE_DESTRUCT),
				(row(-2), 0, true, false, GameForm.STATE_REPLACE), (row(-3), 0, true, false, GameForm.STATE_DEVELOP), (row(-4), 0, true, false, SHOP),
				(lift, 3, true, false, STAYS), (lift, 3, false, true, STAYS), (lift, 3, true, true, GameForm.STATE_BUILD_LIFT) }) {
				AppData ap = Start(null);
				ap.eventList_[EventData.EV_FIRST_OPEN_BUILD].exeNum_ = 1;	// its first talk seen
				ap.player_.EventFlagOn(game.Player.FLAG_OPEN_DEVELOP);
				if (!money) ap.player_.AddMoney(game.Player.MONEY_TYPE_OTHER, -ap.player_.GetMoney());
				if (allowed) ap.player_.state_[game.Player.STATE_LIFT_NUM] = (SecureInt)(ap.player_.map_.liftSet_.Count + 1);
				SubForm list = new SubForm(SubForm.TYPE_BUILD_2);
				FormManager.GetInstance().Push(list);
				Frame();
				list.tab_ = tab;
				Frame();
				list.scrollList_.select_ = list.scrollList_.list_.FindIndex(choose);
				Frame();

				Press(KeyCode.Return);

				if (state == SHOP) Assert.True(PressUntil(() => FormManager.GetInstance().GetTopForm() is system.form.BillingForm));	// its clerk's talk turned over
				else if (state == STAYS) Assert.Same(list, FormManager.GetInstance().GetTopForm());
				else Assert.Equal(state, ap.frmGame_.state_);
				while (!(FormManager.GetInstance().GetTopForm() is GameForm)) FormManager.GetInstance().Pop(FormManager.GetInstance().GetTopForm());
			}
		}

		// カーペット, found by its research, is laid as the hotel's floor, over the chips from where the decide key first falls
		// to where it falls again, at its price a chip; 撤去 takes it up the same way.
		[Fact]
		public void ACarpetIsLaidAsTheHotelsFloor()
		{
			AppData ap = StartOnTheMap();
			ChipModel carpet = ap.chipModelList_[9];
			Invention research = ap.inventionList_[2];	// results {10 (a chip), 9, 5}
			Assert.Equal(1, carpet.find_);
			research.StartExe();
			research.exeTime_ = research.time_;
			Assert.True(PressUntil(() => !research.IsExe() && FormManager.GetInstance().GetTopForm() is GameForm));
			Assert.Equal(0, carpet.find_);
			long money = ap.player_.GetMoney();
			ap.frmGame_.BuildMode(carpet.id_);
			for (int f = 0; f < 30; f++) Frame();	// the view goes to the hotel
			int[] center = (int[])ap.frmGame_.GetCursor().Clone();
			MapChip chip = ap.player_.map_.mapchips_.SelectMany(line => line).Where(c => c.CheckBuildFloor() && c.building_ == null)
				.OrderBy(c => Math.Abs(c.GetCellCenter()[0] - center[0]) + Math.Abs(c.GetCellCenter()[1] - center[1])).First();	// free floor near the view
			ap.frmGame_.SetCursor(chip.GetCellCenter()[0], chip.GetCellCenter()[1]);
			Frame();
			Press(KeyCode.Return);
			Press(KeyCode.Return);
			Assert.Equal(carpet.id_, chip.GetCarpetID());
			Assert.Equal(money - carpet.buildCost_, ap.player_.GetMoney());

			ap.frmGame_.DestructMode(0);
			for (int f = 0; f < 30; f++) Frame();
			Assert.Same(chip, ap.frmGame_.GetCursorChip());
			Press(KeyCode.Return);
			Press(KeyCode.Return);
			Assert.Equal(ChipModel.EMPTY_FLOOR_ID, chip.groundID_);
		}

		// 建築's modes on the map, each decided by the select key on the cursor's cell: a facility built there at its cost,
		// then 移動 (the facility chosen, then its new place: moved with its figures), then 撤去 (removed); the same by a
		// facility's own commands.
		[Fact]
		public void AFacilityIsBuiltMovedAndRemovedWithTheSelectKey()
		{
			AppData ap = StartOnTheMap();
			Map map = ap.player_.map_;
			ChipModel bench = ap.chipModelList_[20];
			List<MapChip> free = new List<MapChip>();
			foreach (MapChip[] line in map.mapchips_) free.AddRange(Array.FindAll(line, c => map.CheckBuild(bench, c.ax_, c.ay_, 1) && map.BuildArea(bench, c.ax_, c.ay_, 1).Count == 0));
			long money = ap.player_.GetMoney();
			ap.frmGame_.BuildMode(bench.id_);
			for (int f = 0; f < 30; f++) Frame();	// the view goes where the mode asks
			int[] center = (int[])ap.frmGame_.GetCursor().Clone();
			free = free.OrderBy(c => Math.Abs(c.GetCellCenter()[0] - center[0]) + Math.Abs(c.GetCellCenter()[1] - center[1])).ToList();	// near the view, where the cursor reaches
			MapChip at = free[0], to = free.Find(c => Math.Abs(c.ax_ - at.ax_) + Math.Abs(c.ay_ - at.ay_) > 2);
			DecideOn(ap, at);
			Assert.Same(bench, at.building_.GetModel());
			Assert.Equal(money - bench.buildCost_, ap.player_.GetMoney());

			((Building)at.building_).monthlyProfit_ = 7;
			ap.frmGame_.ReplaceMode(null);
			DecideOn(ap, at);
			DecideOn(ap, to);
			Assert.Null(at.building_);
			Assert.Equal(7, ((Building)to.building_).monthlyProfit_);

			ap.frmGame_.DestructMode(0);
			DecideOn(ap, to);
			Assert.Null(to.building_);

			// the same by its commands on the map: 移動, then the place decided; 撤去
			ap.frmGame_.ChangeState(GameForm.STATE_NONE);
			ap.frmGame_.BuildChip(at, bench, 1, false);
			foreach (var (from, type) in new[] { (at, game.BuildCommand.TYPE_MOVE), (to, game.BuildCommand.TYPE_DESTRUCT) }) {
				DecideOn(ap, from);
				Assert.True(PressUntil(() => ap.frmGame_.buildCommand_ != null && FormManager.GetInstance().GetTopForm() == ap.frmGame_));	// after a talk the place began
				TapCommand(ap, type);
				if (type == game.BuildCommand.TYPE_MOVE) {
					DecideOn(ap, to);
					Assert.Null(at.building_);
					Assert.Same(bench, to.building_.GetModel());
				}
			}
			Assert.Null(to.building_);
		}

		// A facility built over another: without its cost the map says so and nothing is built; with it, the game asks
		// 置き換えますか, and はい removes the one under it and builds the new one for its cost.
		[Fact]
		public void AFacilityBuiltOverAnotherReplacesItAfterTheDialog()
		{
			AppData ap = StartOnTheMap();
			Map map = ap.player_.map_;
			ChipModel bench = ap.chipModelList_[20];
			ap.frmGame_.BuildMode(bench.id_);
			for (int f = 0; f < 30; f++) Frame();	// the view goes where the mode asks
			int[] center = (int[])ap.frmGame_.GetCursor().Clone();
			MapChip at = map.mapchips_.SelectMany(line => line).Where(c => map.CheckBuild(bench, c.ax_, c.ay_, 1) && map.BuildArea(bench, c.ax_, c.ay_, 1).Count == 0)
				.OrderBy(c => Math.Abs(c.GetCellCenter()[0] - center[0]) + Math.Abs(c.GetCellCenter()[1] - center[1])).First();	// near the view
			ap.frmGame_.BuildChip(at, bench, 1, false);
			Building under = (Building)at.building_;
			ap.player_.AddMoney(game.Player.MONEY_TYPE_DEBUG, bench.buildCost_ - 1 - ap.player_.GetMoney());

			DecideOn(ap, at);
			Assert.Same(ap.frmGame_, FormManager.GetInstance().GetTopForm());
			Assert.Contains(UnityEngine.Frame.Texts, t => t.text == game.Player.GetLowCostText(game.Player.LOW_COST_MONEY));
			Assert.Same(under, at.building_);

			ap.player_.AddMoney(game.Player.MONEY_TYPE_DEBUG, 1);
			DecideOn(ap, at);
			Assert.True(TopIs(SubForm.TYPE_DIALOG));
			Assert.True(PressUntil(() => FormManager.GetInstance().GetTopForm() == ap.frmGame_));	// はい
			Frame();
			Assert.NotSame(under, at.building_);
			Assert.DoesNotContain(under, map.buildAll_);
			Assert.Same(bench, at.building_.GetModel());
			Assert.Equal(0, ap.player_.GetMoney());
		}

		// 撤去 refuses the last of a room the hotel needs (its only lobby), and the last lift: the game's dialog says so, and
		// each stands.
		[Fact]
		public void TheHotelsOnlyLobbyAndTheOnlyLiftAreNotRemoved()
		{
			AppData ap = StartOnTheMap();
			Building lobby = Assert.Single(ap.player_.map_.hotelBuildTypes_[ChipModel.HOTEL_BUILD_TYPE_LOBBY]);
			MapChip at = lobby.areaChips_[0][0];
			ap.frmGame_.DestructMode(0);

			DecideOn(ap, at);

			Assert.True(TopIs(SubForm.TYPE_DIALOG));
			Assert.Contains(UnityEngine.Frame.Texts, t => t.text.Contains(MyFormBase.LT("最後の一つは撤去できません")));
			Assert.Same(lobby, at.building_);

			Assert.True(PressUntil(() => FormManager.GetInstance().GetTopForm() == ap.frmGame_));
			LiftSet lift = Assert.Single(ap.player_.map_.liftSet_);
			DecideOn(ap, lift.node_[0].parent_);
			Assert.True(TopIs(SubForm.TYPE_DIALOG));
			Assert.Contains(UnityEngine.Frame.Texts, t => t.text.Contains(MyFormBase.LT("リフトの最後の一つは")));
			Assert.Same(lift, Assert.Single(ap.player_.map_.liftSet_));
		}

		// 雪の畑's crop, grown by the hours, is collected by the select key on the field before the month's end.
		[Fact]
		public void AFieldsGrownCropIsCollectedWithTheSelectKey()
		{
			AppData ap = StartOnTheMap();
			Map map = ap.player_.map_;
			ChipModel field = ap.chipModelList_[21];
			int[] center = (int[])ap.frmGame_.GetCursor().Clone();
			MapChip at = map.mapchips_.SelectMany(line => line).Where(c => map.CheckBuild(field, c.ax_, c.ay_, 1) && map.BuildArea(field, c.ax_, c.ay_, 1).Count == 0)
				.OrderBy(c => Math.Abs(c.GetCellCenter()[0] - center[0]) + Math.Abs(c.GetCellCenter()[1] - center[1])).First();	// near the view
			ap.frmGame_.BuildChip(at, field, 1);
			Building building = map.buildAll_.Find(b => b.GetModel() == field);
			Harvest crop = field.productHarvest_[0];
			int had = crop.GetNum();
			ap.save_.ints[AppData.SAVEI_SEC] = 3600;
			for (int h = 0; h < crop.harvestHour_; h++) ap.frmGame_.ProgressTime(3600, 0);
			Assert.NotNull(building.GetFirstHarvest());

			DecideOn(ap, building.areaChips_[0][0]);
			PressUntil(() => building.GetFirstHarvest() == null);	// after a talk the place began

			Assert.Equal(had + 1, crop.GetNum());
		}

		// 編集, the start lift's command: its top taken off, 切替 to the top, turned as it was, the top decided where it
		// stood. The lift stands again in place of the old one, and the stations it had are not paid for again.
		[Fact]
		public void ALiftIsEditedFromItsCommandsPayingOnlyForStationsAdded()
		{
			AppData ap = StartOnTheMap();
			Map map = ap.player_.map_;
			LiftSet lift = Assert.Single(map.liftSet_);
			MapChip top = lift.node_[lift.node_.Count - 1].parent_;
			long money = ap.player_.GetMoney();

			DecideOn(ap, lift.node_[0].parent_);
			Assert.True(PressUntil(() => ap.frmGame_.buildCommand_ != null && FormManager.GetInstance().GetTopForm() == ap.frmGame_));	// after a talk the place began
			TapCommand(ap, game.BuildCommand.TYPE_EDIT);
			Assert.True(PressUntil(() => FormManager.GetInstance().GetTopForm() == ap.frmGame_));	// the talk on editing
			Assert.Equal(GameForm.STATE_BUILD_LIFT, ap.frmGame_.state_);
			TapCommand(ap, game.BuildCommand.TYPE_MODE_CHANGE);	// 切替
			TapCommand(ap, game.BuildCommand.TYPE_ROTATE);	// it faces the other way
			DecideOn(ap, top);

			LiftSet edited = Assert.Single(map.liftSet_);
			Assert.NotSame(lift, edited);
			Assert.Equal(lift.node_.Select(n => n.parent_), edited.node_.Select(n => n.parent_));
			Assert.Equal(money, ap.player_.GetMoney());
		}

		// A command of the map's panel tapped, the view on its place first.
		static void TapCommand(AppData ap, int type)
		{
			for (int f = 0; f < 30; f++) Frame();
			int touch = ap.frmGame_.buildCommand_.command_.Find(c => c.type_ == type).touch_;
			TouchComponent button = Touches().Find(c => (c.value & 0xFFFF) == touch);
			Tap(button.x + button.width / 2, button.y + button.height / 2);
		}

		// A restaurant sold out shows only 補充 among its commands; tapped, it fills each dish's stock again.
		[Fact]
		public void ASoldOutRestaurantIsRestockedFromItsCommand()
		{
			AppData ap = StartOnTheMap();
			Building shop = ap.player_.map_.buildAll_.Find(b => b.foodStock_ != null);
			for (int i = 0; i < shop.foodStock_.Length; i++) shop.foodStock_[i] = 0;
			ap.player_.UpdataMapInfo();

			DecideOn(ap, shop.areaChips_[0][0]);
			Assert.True(PressUntil(() => ap.frmGame_.buildCommand_ != null && FormManager.GetInstance().GetTopForm() == ap.frmGame_));	// after a talk the place began
			Assert.Equal(new[] { game.BuildCommand.TYPE_SUPPLY }, ap.frmGame_.buildCommand_.command_.Select(c => c.type_));
			TapCommand(ap, game.BuildCommand.TYPE_SUPPLY);

			Assert.All(shop.GetModel().foodList_, id => Assert.Equal(ap.foodList_[id].GetStock(), shop.foodStock_[id]));
		}

		// 強化, a hotel facility's command once the event flag TYPE_HATENO_GEAR is on: the resources put into it are paid for
		// and leave the stock, and its update follows; with less money the game's dialog refuses it and nothing goes.
		[Fact]
		public void AFacilityIsUpgradedWithResourcesFromItsCommand()
		{
			AppData ap = StartOnTheMap();
			Map map = ap.player_.map_;
			ap.player_.EventFlagOn(EventData.TYPE_HATENO_GEAR);
			int[] center = (int[])ap.frmGame_.GetCursor().Clone();
			ChipModel model = null;
			MapChip at = null;
			foreach (ChipModel m in ap.chipModelList_.Where(m => m != null && m.IsInterestChip())) {
				at = map.mapchips_.SelectMany(line => line).Where(c => map.CheckBuild(m, c.ax_, c.ay_, 1) && map.BuildArea(m, c.ax_, c.ay_, 1).Count == 0)
					.OrderBy(c => Math.Abs(c.GetCellCenter()[0] - center[0]) + Math.Abs(c.GetCellCenter()[1] - center[1])).FirstOrDefault();	// near the view
				if (at != null) { model = m; break; }
			}
			ap.frmGame_.BuildChip(at, model, 1);
			Building building = map.buildAll_.Find(b => b.GetModel() == model);
			Harvest h = Array.Find(ap.harvestList_, x => x.find_ != 1 && x.noUse_ == 0 && 0 < x.GetCost(model));
			h.Add(2);
			int had = h.GetNum();
			DecideOn(ap, building.areaChips_[0][0]);
			Assert.True(PressUntil(() => ap.frmGame_.buildCommand_ != null && FormManager.GetInstance().GetTopForm() == ap.frmGame_));	// after a talk the place began
			TapCommand(ap, game.BuildCommand.TYPE_UPDATE);
			Assert.True(TopIs(0x26));	// the resources to put in
			SubForm put = (SubForm)FormManager.GetInstance().GetTopForm();
			for (int f = 0; f < 3; f++) Frame();
			((int[])((object[])put.scrollList_.list_.Find(o => ((object[])o)[0] == h))[1])[0] = 2;
			ap.player_.AddMoney(game.Player.MONEY_TYPE_DEBUG, 2 * h.GetCost(model) - 1 - ap.player_.GetMoney());

			Press(KeyCode.Return);
			Assert.True(TopIs(SubForm.TYPE_DIALOG));
			Assert.Equal(had, h.GetNum());
			Assert.True(PressUntil(() => TopIs(0x26)));
			ap.player_.AddMoney(game.Player.MONEY_TYPE_DEBUG, 1);
			for (int f = 0; f < 3; f++) Frame();
			Press(KeyCode.Return);

			Assert.True(TopIs(SubForm.TYPE_CHIP_UPDATE_EVENT_2));
			Assert.Equal(0, ap.player_.GetMoney());
			Assert.Equal(had - 2, h.GetNum());
		}

		// A lift built in its mode: stations decided at (11,11), (6,10) and (6,7) (戻る takes the last back, and it is decided
		// again), 切替 to its top, the top decided at (3,7); its cost is paid and it stands among the map's lifts. Its details'
		// 変更 then puts another lift found on the same stations for that lift's cost at each, after はい; with less money the
		// game's dialog refuses it. Its 撤去 command takes it down, and the last lift's is refused.
		[Fact]
		public void ALiftIsBuiltStationByStationToItsTopAndChanged()
		{
			AppData ap = StartOnTheMap();
			Map map = ap.player_.map_;
			int lifts = map.liftSet_.Count;
			long money = ap.player_.GetMoney();
			ap.frmGame_.BuildLiftMode(ap.liftModelList_[0]);
			foreach (int[] at in new[] { new[] { 11, 11 }, new[] { 6, 10 }, new[] { 6, 7 } }) DecideOn(ap, map.mapchips_[at[1]][at[0]]);
			TapCommand(ap, game.BuildCommand.TYPE_BACK);	// 戻る takes the last station back
			Assert.Equal(2, ap.frmGame_.editLift_.node_.Count);
			DecideOn(ap, map.mapchips_[7][6]);
			TapCommand(ap, game.BuildCommand.TYPE_MODE_CHANGE);	// 切替
			DecideOn(ap, map.mapchips_[7][3]);
			Assert.Equal(lifts + 1, map.liftSet_.Count);
			Assert.Equal(4, map.liftSet_[lifts].node_.Count);
			Assert.Equal(money - 3 * ap.liftModelList_[0].buildCost_, ap.player_.GetMoney());	// a station's cost for each before the top

			LiftSet lift = map.liftSet_[lifts];
			LiftModel other = ap.liftModelList_[1];
			other.find_ = 0;
			long cost = other.buildCost_ * lift.node_.Count;
			ap.player_.AddMoney(game.Player.MONEY_TYPE_DEBUG, cost - 1 - ap.player_.GetMoney());
			DecideOn(ap, map.mapchips_[11][11]);
			Assert.True(PressUntil(() => TopIs(SubForm.TYPE_LIFT_INFO)));	// its commands, then the select key on it again: its details
			for (int f = 0; f < 3; f++) Frame();
			Press(KeyCode.Return);	// 変更: the lifts to change it to
			Frame();
			Press(KeyCode.Return);
			Assert.True(TopIs(SubForm.TYPE_DIALOG));
			Assert.Equal(cost - 1, ap.player_.GetMoney());
			Assert.True(PressUntil(() => TopIs(SubForm.TYPE_LIFT_INFO)));
			ap.player_.AddMoney(game.Player.MONEY_TYPE_DEBUG, 1);
			Assert.True(PressUntil(() => !map.liftSet_.Contains(lift)));	// はい

			LiftSet changed = map.liftSet_.Find(l => l.modelID_ == other.id_);
			Assert.Equal(lift.node_.Select(n => n.parent_), changed.node_.Select(n => n.parent_));
			Assert.Same(changed, ((LiftSet.Node)map.mapchips_[11][11].building_).liftSet_);
			Assert.Equal(0, ap.player_.GetMoney());

			// its 撤去 command takes it down; the last lift's is refused with the game's dialog
			foreach (LiftSet down in new[] { changed, map.liftSet_[0] }) {
				DecideOn(ap, down.node_[0].parent_);
				Assert.True(PressUntil(() => ap.frmGame_.buildCommand_ != null && FormManager.GetInstance().GetTopForm() == ap.frmGame_));	// after a talk the place began
				TapCommand(ap, game.BuildCommand.TYPE_DESTRUCT);
			}
			Assert.True(TopIs(SubForm.TYPE_DIALOG));
			Assert.Single(map.liftSet_);
			Assert.DoesNotContain(changed, map.liftSet_);
		}

		// The view scrolled to the chip (as a drag does), under the cursor at its middle, and the select key pressed.
		static void DecideOn(AppData ap, MapChip chip)
		{
			GameForm map = ap.frmGame_;
			int[] xy = (int[])chip.GetCellCenter().Clone();
			for (int f = 0; f < 30; f++) Frame();	// the view where the last step left it
			map.SetCursor(xy[0], xy[1]);
			Frame();
			Press(KeyCode.Return);
			for (int f = 0; f < 5; f++) Frame();
		}

		// With a develop area reserved (予約) and the next one's commands opened by the select key, the panel's back button (its second, key 6)
		// takes the last reservation back and opens its commands again.
		[Fact]
		public void TheReservationsBackButtonTakesTheLastOneBack()
		{
			AppData ap = StartOnTheMap();
			ap.eventList_[0].ExeEvent();	// the first event of the map opens the development
			MapChip first = ap.player_.map_.mapchips_[3][9], next = ap.frmGame_.GetDevelopReserveArea(first)[0];
			game.BuildCommand command = new game.BuildCommand(ap.frmGame_);
			Assert.True(command.Init(first));
			command.command_.Find(c => c.type_ == game.BuildCommand.TYPE_RESERVE).func_();
			DecideOn(ap, next);	// the select key on the next area opens its commands, the view on it
			for (int f = 0; f < 30; f++) Frame();
			Assert.True(ap.frmGame_.buildCommand_.CheckObject(next));
			Assert.Equal(game.BuildCommand.TYPE_BACKSPACE, ap.frmGame_.buildCommand_.command_[1].type_);

			Press(KeyCode.Alpha6);

			Assert.Empty(ap.frmGame_.developReserve_);
			Assert.True(ap.frmGame_.buildCommand_.CheckObject(first));
		}

		// 開拓 on the map: in its mode the select key on a develop area's chip (the nearest to the view) opens the area's
		// commands, whose 開拓, tapped, pays its cost, sends a worker to clear it, and leaves the mode.
		[Fact]
		public void AnAreaIsDevelopedFromItsCommandsOnTheMap()
		{
			AppData ap = StartOnTheMap();
			ap.eventList_[0].ExeEvent();	// the first event of the map opens the development
			GameForm game = ap.frmGame_;
			Map map = ap.player_.map_;
			long money = ap.player_.GetMoney();
			int workers = ap.player_.workers_.Count;
			game.DevelopMode();
			Assert.True(PressUntil(() => FormManager.GetInstance().GetTopForm() == game));	// the camera and the talk on developing
			int[] center = (int[])game.GetCursor().Clone();
			MapChip area = map.mapchips_.SelectMany(line => line).Where(c => c.GetDevelopArea() != null && map.CheckDevelop(c))
				.OrderBy(c => Math.Abs(c.GetCellCenter()[0] - center[0]) + Math.Abs(c.GetCellCenter()[1] - center[1])).First();
			DecideOn(ap, area);
			Assert.True(PressUntil(() => game.buildCommand_ != null && FormManager.GetInstance().GetTopForm() == game));	// after a talk the place began
			Assert.True(game.buildCommand_.CheckObject(area));
			for (int f = 0; f < 30; f++) Frame();	// the view on the area, and the panel's commands
			int touch = game.buildCommand_.command_.Find(c => c.type_ == global::game.BuildCommand.TYPE_DEVELOP).touch_;
			TouchComponent develop = Touches().Find(c => (c.value & 0xFFFF) == touch);

			Tap(develop.x + develop.width / 2, develop.y + develop.height / 2);

			Assert.Equal(money - area.GetDevelopArea().GetCost(), ap.player_.GetMoney());
			Assert.Equal(workers + 1, ap.player_.workers_.Count);
			Assert.Equal(GameForm.STATE_NONE, game.state_);
		}

		// The race entry with a row chosen (アイテム): its 出場する button still takes a tap, and the race begins.
		[Fact]
		public void TheRaceEntrysStartButtonTakesATapWithARowChosen()
		{
			AppData ap = StartOnTheMap();
			((Customer)ap.rallyDataList_[0].GetEntrant(true)[0]).SetEquip(ap.skiList_[0]);
			FormManager.GetInstance().Push(new SubForm(SubForm.TYPE_RACE).CreateStyleSelect(ap.rallyDataList_[0]));
			Frame();
			Frame();
			Press(KeyCode.UpArrow);
			for (int tap = 0; tap < 2; tap++)	// the first chooses it, the second decides
			{
				TouchComponent start = Touches().Find(c => c.value == MyFormBase.Tv(131072, 3));
				Tap(start.x + start.width / 2, start.y + start.height / 2);
			}
			for (int f = 0; f < 10 && !(FormManager.GetInstance().GetCurrentForm() is RaceForm); f++) Frame();
			Assert.IsType<RaceForm>(FormManager.GetInstance().GetCurrentForm());
		}

		// A paged window (施設情報 1/4) turns its page on a tap on its right arrow, as on the right key; 収支表's thin bar
		// chooses the year (its foot) and the month (its top).
		[Fact]
		public void APagedWindowsArrowAndAThinBarTakeTaps()
		{
			AppData ap = StartOnTheMap();
			FormManager.GetInstance().Push(SubForm.CreateMapChipInfo(ap.player_.map_.buildAll_.Find(b => b.GetModel().buildHotelType_ == 12).parent_));
			Frame();
			Frame();
			Assert.Contains(UnityEngine.Frame.Texts, t => t.text == "1/4");
			TouchComponent right = Touches().FindLast(c => c.width == 24 && c.height == 32);
			Tap(right.x + right.width - 6, right.y + right.height / 2);	// its outer half: a scroll bar's margin may take the inner one
			Assert.Contains(UnityEngine.Frame.Texts, t => t.text == "2/4");

			FormManager.GetInstance().Pop();
			FormManager.GetInstance().Push(new SubForm(SubForm.TYPE_BALANCE_TABLE));
			Frame();
			Frame();
			TouchComponent bar = Touches().Find(c => c.id == GameView.TOUCH_SCROLL_THIN);
			Tap(bar.x + 1, bar.y + bar.height - 2);
			Assert.Contains(UnityEngine.Frame.Texts, t => t.text.Contains("年"));
			Tap(bar.x + 1, bar.y + 2);
			Assert.DoesNotContain(UnityEngine.Frame.Texts, t => t.text.Contains("年"));
		}

		// A restaurant's menu page writes a dish's cost as a negative number, its minus drawn whatever the device's language
		// (ar-SA writes one as U+061C and a hyphen, sv-SE as U+2212: the number pictures have neither).
		[Fact]
		public void ANegativeNumberIsDrawnWithItsMinusWhateverTheDevicesLanguage()
		{
			AppData ap = StartOnTheMap();
			Building restaurant = ap.player_.map_.buildAll_.Find(b => b.GetModel().buildHotelType_ == 12);
			for (int i = 0; i < restaurant.foodCost_.Length; i++) restaurant.foodCost_[i] = 120;
			System.Globalization.CultureInfo was = System.Globalization.CultureInfo.CurrentCulture;
			System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("sv-SE");
			try {
				FormManager.GetInstance().Push(SubForm.CreateMapChipInfo(restaurant.parent_));
				Frame();
				bool seen = false;
				for (int page = 0; page < 4 && !seen; page++) {
					Press(KeyCode.RightArrow);
					seen = UnityEngine.Frame.Pictures.Exists(p => p.text == "$-120");	// 材料費
				}
				Assert.True(seen);
			} finally {
				System.Globalization.CultureInfo.CurrentCulture = was;
				FormManager.GetInstance().Pop();
			}
		}

		// 入手 of more things than its four rows: a tap on its bar's foot scrolls the list, a tap beside it closes the window.
		[Fact]
		public void TheGotListScrollsOnItsBarAndClosesOnATapBesideIt()
		{
			AppData ap = StartOnTheMap();
			List<int[]> found = new List<int[]>();
			for (int i = 0; i < ap.inventionList_.Length; i++) found.Add(new[] { EventData.EVENT_TYPE_FIND_INVENTION, i });
			SubForm got = SubForm.CreateLinkget(found);
			FormManager.GetInstance().Push(got);
			for (int f = 0; f < 30; f++) Frame();	// its first 20 frames take no decide
			Assert.True(4 < got.scrollList_.list_.Count);
			TouchComponent bar = Touches().Find(c => c.id == GameView.TOUCH_SCROLL);
			Tap(bar.x + 1, bar.y + bar.height - 2);
			Assert.Same(got, FormManager.GetInstance().GetTopForm());
			Assert.True(0 < got.scrollList_.scrollValue_);
			Tap(120, 10);
			Assert.NotSame(got, FormManager.GetInstance().GetTopForm());
		}

		// 売上ランク: each facility's month's sales, grouped by thousands as the other screens write them; the down key moves
		// down its rows, its window's arrow turns its page (来客ランク). A facility's 情報 opens it with that facility chosen.
		[Fact]
		public void TheSalesRankGroupsTheSalesByThousandsAndTurnsOnItsArrow()
		{
			AppData ap = StartOnTheMap();
			foreach (Building b in ap.player_.map_.buildAll_) b.monthlyProfit_ = 12345;
			SubForm rank = new SubForm(SubForm.TYPE_BUILD_RANK);
			FormManager.GetInstance().Push(rank);
			Frame();
			Frame();
			Assert.Contains(UnityEngine.Frame.Pictures, p => p.text == "12,345");
			string title = UnityEngine.Frame.Texts.Find(t => t.text.EndsWith("ランク")).text;
			int row = rank.scrollList_.select_;
			Press(KeyCode.DownArrow);
			Assert.Equal(row + 1, rank.scrollList_.select_);
			Assert.Contains(UnityEngine.Frame.Texts, t => t.text == title);
			TouchComponent right = Touches().FindLast(c => c.width == 24 && c.height == 32);
			Tap(right.x + right.width - 6, right.y + right.height / 2);
			Assert.DoesNotContain(UnityEngine.Frame.Texts, t => t.text == title);

			FormManager.GetInstance().Pop(rank);
			Building restaurant = ap.player_.map_.buildAll_.Find(b => b.GetModel().buildHotelType_ == 12);
			restaurant.monthlyProfit_ = 1;	// last
			FormManager.GetInstance().Push(SubForm.CreateMapChipInfo(restaurant.parent_));
			Frame();
			Frame();
			Press(KeyCode.Escape);	// its 情報's ランク: the rank with that facility chosen
			Assert.True(TopIs(SubForm.TYPE_BUILD_RANK));
			Assert.Same(restaurant, ((SubForm)FormManager.GetInstance().GetTopForm()).scrollList_.GetSelectItem<Building>());
		}

		// A hotel facility chosen to build with the cursor on free hotel floor keeps the view there (no camera command);
		// elsewhere it goes to the hotel's entrance.
		[Fact]
		public void AHotelFacilityChosenOverHotelFloorKeepsTheView()
		{
			AppData ap = StartOnTheMap();
			Map map = ap.player_.map_;
			int no = Array.FindIndex(ap.chipModelList_, m => m != null && m.type_ == ChipModel.TYPE_HOTEL_BUILD && m.buildCost_ > 0);
			MapChip floor = null;
			foreach (MapChip[] line in map.mapchips_) floor = floor ?? Array.Find(line, c => c.building_ == null && c.baseType_ == MapChip.BASE_TYPE_HOTEL && map.CheckBuild(ap.chipModelList_[no], c.ax_, c.ay_, 1));
			int[] xy = (int[])floor.GetCellCenter().Clone();
			ap.frmGame_.SetCursor(xy[0], xy[1], true);
			Frame();
			Assert.Same(floor, ap.frmGame_.GetCursorChip());
			System.Collections.IList script = (System.Collections.IList)typeof(GameForm).GetField("script_", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ap.frmGame_);
			int commands = script.Count;
			ap.frmGame_.BuildMode(no);
			Assert.Equal(commands, script.Count);
		}

		// The map dragged 5 a frame: let go still moving (a flick), it glides on past the finger's 35; held still 10 frames
		// before the finger leaves, it stays where it was left.
		[Fact]
		public void TheMapFlickedGlidesOnAndADragHeldStillStays()
		{
			AppData ap = StartOnTheMap();
			GameForm map = ap.frmGame_;
			int from = map.camX_;
			Touch(true, 150, 200);
			Frame();
			for (int i = 1; i <= 6; i++) { Touch(true, 150 - i * 5, 200); Frame(); }
			Touch(false, 115, 200);
			for (int f = 0; f < 20; f++) Frame();
			Assert.True(35 < map.camX_ - from);

			from = map.camX_;
			Touch(true, 150, 200);
			Frame();
			for (int i = 1; i <= 6; i++) { Touch(true, 150 - i * 5, 200); Frame(); }
			for (int f = 0; f < 10; f++) Frame();
			int held = map.camX_;
			Touch(false, 120, 200);
			for (int f = 0; f < 20; f++) Frame();
			Assert.Equal(held, map.camX_);
		}

		// A stall of some frames is made up by that many updates (19 seconds of the clock each) in the frame after it, and
		// the next frame on time runs one update again.
		[Fact]
		public void TheMapCatchesUpAStallOnceAndThenRunsAtItsPace()
		{
			AppData ap = StartOnTheMap();
			Frame();
			int before = ap.save_.ints[3];
			Thread.Sleep(300);
			Frame();
			int time = ap.save_.ints[3];
			Assert.True(time - before > 19);
			typeof(ext.util.Lib).GetField("lastFrameTime_", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, java.lang.JSystem.CurrentTimeMillis());	// the next frame on time, however slow the host
			Frame();
			Assert.Equal(19, ap.save_.ints[3] - time);
		}

		// The soft keys' labels stay on the pad after its first frame (which ends by drawing the version in a font of its own).
		[Fact]
		public void TheSoftKeysLabelStaysAfterThePadsFirstFrame()
		{
			Start(new SubForm(SubForm.TYPE_CONFIG));
			for (int f = 0; f < 3; f++) Frame();
			UnityEngine.Frame.Begin();
			Frame();
			string label = Language.TranslateSoftLabel(Canvas.GetInstance().GetSoftLabelR());
			Assert.Contains(UnityEngine.Frame.Texts, t => t.text == label);
		}

		// The title's ｻｲﾄ button goes with the title: the map fading in shows no soft keys until it sets its own.
		[Fact]
		public void TheTitlesSoftKeyGoesWithTheTitle()
		{
			AppData ap = Start(null);
			FormManager.GetInstance().ChangeCurrentForm(ap.frmTitle_, false);
			for (int f = 0; f < 3; f++) Frame();
			string site = Canvas.GetInstance().GetSoftLabelL();
			Assert.False(string.IsNullOrEmpty(site));
			ap.NewGame(0, string.Empty, false, 0, false, null, 0);
			FormManager.GetInstance().ChangeCurrentForm(ap.frmGame_, false);
			for (int f = 0; f < 2; f++) Frame();
			Assert.Equal("", Canvas.GetInstance().GetSoftLabelL());
		}

		// The map's soft keys follow the state it turns to: the mini map opened from building a lift shows its ｾｰﾌﾞ.
		[Fact]
		public void TheMapsSoftKeysAreTheNewStates()
		{
			AppData ap = StartOnTheMap();
			ap.frmGame_.ChangeState(GameForm.STATE_BUILD_LIFT);
			Frame();
			Assert.Equal("", Canvas.GetInstance().GetSoftLabelL());

			ap.frmGame_.ChangeState(GameForm.STATE_MINI_MAP);
			Frame();
			Assert.Equal(AppData.softLabels_[7], Canvas.GetInstance().GetSoftLabelL());
		}

		// The mini map, opened and closed by its button, leaves no camera of its picture behind.
		[Fact]
		public void TheMiniMapClosedLeavesNoCameraBehind()
		{
			GameForm map = StartOnTheMap().frmGame_;
			map.SetTouchValue(2097152, 0);
			Frame();
			Assert.Equal(GameForm.STATE_MINI_MAP, map.state_);
			bririlin.unity.graphics.Offscreen mini = (bririlin.unity.graphics.Offscreen)typeof(GameForm).GetField("miniOffScreen_", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(map);
			map.SetTouchValue(2097152, 0);
			Frame();
			Assert.True(mini.gameObject == null);
		}

		// An item tapped in a build list closed since is chosen by the first tap in a new one; the item under the cursor,
		// in the same row, is not built.
		[Fact]
		public void AnItemChosenInAClosedBuildListIsChosenAgainNotItsRowMateBuilt()
		{
			AppData ap = Start(null);
			ap.eventList_[EventData.EV_FIRST_OPEN_BUILD].exeNum_ = 1;	// its first talk seen
			for (int i = 0; i < 2; i++) {
				SubForm list = new SubForm(SubForm.TYPE_BUILD_2);
				FormManager.GetInstance().Push(list);
				Frame();
				TouchComponent item = Touches().Find(t => t.value == (1966080 | 1));
				Tap(item.x + item.width / 2, item.y + item.height / 2);
				Assert.Same(list, FormManager.GetInstance().GetTopForm());
				Assert.Equal(1, list.scrollList_.select_);
				FormManager.GetInstance().Pop(list);
				Frame();
			}
		}

		// Its scroll bar, dragged to the foot, shows the last row.
		[Fact]
		public void TheScrollBarOfATwoColumnListDraggedToItsFootShowsTheLastRow()
		{
			AppData ap = Start(null);
			foreach (ChipModel m in ap.chipModelList_) if (m != null) m.find_ = 0;
			ap.eventList_[EventData.EV_FIRST_OPEN_BUILD].exeNum_ = 1;	// its first talk seen
			SubForm form = new SubForm(SubForm.TYPE_BUILD_2);
			FormManager.GetInstance().Push(form);
			for (int f = 0; f < 3; f++) Frame();
			List<TouchComponent> touches = Touches();
			TouchComponent bar = touches.Find(c => c.id == 14);
			Assert.DoesNotContain(touches, c => (c.value & ~0xFFFF) == 1966080 && bar.y + bar.height < c.y + c.height);	// no row below its foot takes a tap
			Touch(true, bar.x + 1, bar.y + 2);
			Frame();
			Touch(true, bar.x + 1, bar.y + bar.height - 1);
			Frame();
			Touch(false, bar.x + 1, bar.y + bar.height - 1);
			for (int f = 0; f < 5; f++) Frame();
			int rows = (form.scrollList_.list_.Count + 1) / 2;
			Assert.Equal(rows - form.scrollList_.showMax_ / 2, form.scrollList_.scrollValue_ / 2);
		}

		// 資源一覧's rows all stand whole in its list, the last one shown too; a row decided shows that resource.
		[Fact]
		public void TheResourceListsRowsAreAllWhole()
		{
			AppData ap = Start(null);
			foreach (Harvest h in ap.harvestList_) h.find_ = 0;
			FormManager.GetInstance().Push(new SubForm(SubForm.TYPE_HARVEST_LIST));
			for (int f = 0; f < 3; f++) Frame();
			List<TouchComponent> rows = Touches().FindAll(c => (c.value & ~0xFFFF) == 1966080);
			Assert.Equal(6, rows.Count);
			Assert.All(rows, r => Assert.Equal(rows[0].height, r.height));

			// a row decided shows that resource: its count of its most, its seasons, and what it is made from
			Harvest made = Array.Find(ap.harvestList_, h => 0 < h.create_.Length);
			SubForm list = (SubForm)FormManager.GetInstance().GetTopForm();
			list.scrollList_.select_ = list.scrollList_.list_.IndexOf(made);
			Press(KeyCode.Return);
			Frame();
			Assert.True(TopIs(SubForm.TYPE_HARVEST_INFO));
			Assert.Contains(UnityEngine.Frame.Texts, t => t.text == made.name_);
			Assert.Contains(UnityEngine.Frame.Texts, t => t.text == made.GetNum() + "/" + made.GetMaxNum());
			Assert.Contains(UnityEngine.Frame.Texts, t => t.text == "×" + made.create_[0][1]);
			Press(KeyCode.Return);
			Assert.Same(list, FormManager.GetInstance().GetTopForm());
		}

		// A spot's information is sold once: bought, it leaves the list, and the next visit does not offer it.
		[Fact]
		public void ThePumpkinSellsASpotsInformationOnce()
		{
			AppData ap = Start(null);
			ap.pumpkinList_[0].find_ = 0;
			int[] spot = Array.Find(ap.pumpkinList_[0].item_, i => i[0] == 4);
			SubForm shop = new SubForm(SubForm.TYPE_PUMPKIN);
			FormManager.GetInstance().Push(shop);
			for (int i = 0; i < 20 && shop.focus_ == 0; i++) {
				if (FormManager.GetInstance().GetTopForm() == shop) Press(KeyCode.RightArrow);
				else Press(KeyCode.Return);
			}
			Assert.Same(spot, ((object[])shop.list_[shop.focus_])[0]);
			Press(KeyCode.Return);

			Assert.Equal(0, ap.spotList_[spot[2]].find_);
			Assert.DoesNotContain(shop.list_, o => ((object[])o)[0] == spot);
			SubForm next = new SubForm(SubForm.TYPE_PUMPKIN);
			FormManager.GetInstance().Push(next);
			Frame();
			Assert.DoesNotContain(next.list_, o => ((object[])o)[0] == spot);
		}

		// Tuning gives an item no more than its last level, and at it the resources' screen closes with the result: as the
		// list says, no more tuning.
		[Fact]
		public void TuningStopsAtTheItemsLastLevel()
		{
			AppData ap = Start(null);
			Ski goggles = ap.skiList_[5];
			Harvest crystal = ap.harvestList_[0];
			ap.player_.AddMoney(game.Player.MONEY_TYPE_OTHER, 200000);
			crystal.Add(999 - crystal.GetNum());
			SubForm list = new SubForm(SubForm.TYPE_TUNE_LIST);
			FormManager.GetInstance().Push(list);
			for (int f = 0; f < 5; f++) Frame();
			list.scrollList_.select_ = list.scrollList_.list_.IndexOf(goggles);
			Press(KeyCode.Return);
			for (int f = 0; f < 3; f++) Frame();
			SubForm given = (SubForm)FormManager.GetInstance().GetTopForm();
			foreach (object[] row in given.scrollList_.list_) if (row[0] == crystal) ((int[])row[1])[0] = 999;
			Press(KeyCode.Return);
			for (int f = 0; f < 40; f++) Frame();

			Assert.Equal(goggles.lvo_.lvMax_(), goggles.lvo_.lv_);
			Press(KeyCode.Return);
			for (int f = 0; f < 5; f++) Frame();
			Assert.Same(list, FormManager.GetInstance().GetTopForm());
		}

		// A season ended first in sales gives its wairo ticket, once; in the hard mode the normal mode's tickets are not
		// given, and the hard mode's spot ticket is, a spot found.
		[Fact]
		public void FirstInSalesGivesAWairoTicket()
		{
			AppData ap = Start(null);
			WairoTicket sales = Array.Find(ap.wairoTicket_, t => t.script_[0] == WairoTicket.SCR_SALE_RANKING);
			WairoTicket spots = Array.Find(ap.wairoTicket_, t => t.script_[0] == WairoTicket.SCR_SPOT);
			int[] had = { sales.getFlag_, spots.getFlag_ };
			try {
				sales.getFlag_ = 0;
				ap.player_.seasonInfo.moneyProfit_ = 100000000;
				ap.player_.UpdateRanking();
				Assert.True(ap.player_.GetWairoTicket(0));
				Assert.True(sales.IsGet());

				sales.getFlag_ = spots.getFlag_ = 0;
				ap.player_.EventFlagOn(game.Player.FLAG_HARD);
				ap.spotList_[0].active_ = true;
				EventData.AlreadyTermCount();
				Assert.True(ap.player_.GetWairoTicket(0));
				Assert.False(sales.IsGet());
				Assert.True(spots.IsGet());
			} finally {
				sales.getFlag_ = had[0];
				spots.getFlag_ = had[1];
				ap.SaveSystem();	// as it was (a ticket got saved it)
			}
		}

		// An item received from the shop rings its bell (SE 14) as its screen opens.
		[Fact]
		public void AnItemReceivedRingsAsItsScreenOpens()
		{
			AppData ap = Start(null);
			long rung = ap.playSeTime_[14];
			Thread.Sleep(20);
			FormManager.GetInstance().Push(SubForm.CreateReceiveBilling(ap.billingList_[0]));
			for (int f = 0; f < 3; f++) Frame();
			Assert.NotEqual(rung, ap.playSeTime_[14]);
		}

		// A shop item's talk (its ﾍﾙﾌﾟ) shows each time it is asked for, not only the first.
		[Fact]
		public void AShopItemsHelpTalksEachTime()
		{
			AppData ap = StartOnTheMap();
			EventData help = ap.eventList_[ap.billingList_[0].GetEventID()];
			help.ExeEvent(-99, 0, string.Empty);
			Assert.True(PressUntil(() => FormManager.GetInstance().GetTopForm() == ap.frmGame_));

			help.ExeEvent(-99, 0, string.Empty);
			for (int f = 0; f < 3; f++) Frame();

			Assert.NotSame(ap.frmGame_, FormManager.GetInstance().GetTopForm());
		}

		// A resource got: its message names it, its box shows the count beside the picture, both drawn twice as large about where they stand.
		[Fact]
		public void AGotResourcesBoxShowsItsCount()
		{
			Start(SubForm.CreateGetEvent(new[] { 1, 0, 37 }));
			for (int f = 0; f < 40; f++) Frame();
			UnityEngine.Frame.Text count = UnityEngine.Frame.Pictures.Find(t => t.text == "37");
			Assert.Equal("37", count.text);
			Assert.InRange(count.x, 0, GameView.GetInstance().GetGameWidth() - 16);
			Assert.Contains(UnityEngine.Frame.Texts, t => t.text.Contains(AppData.GetInstance().harvestList_[0].name_));	// its message names it

			FormManager.GetInstance().Push(SubForm.CreateGetEvent(new[] { game.Get.TYPE_MONEY, 1500 }));
			Assert.True(PressUntil(() => UnityEngine.Frame.Pictures.Exists(t => t.text == "$1,500")));	// money got: no sign
		}

		// The first touch on a facility with a clerk: the clerk welcomes the player to it by its name.
		[Fact]
		public void TouchingAFacilityFirstLetsItsClerkWelcomeThePlayer()
		{
			AppData ap = StartOnTheMap();
			Building restaurant = ap.player_.map_.buildAll_.Find(b => b.GetModel().buildHotelType_ == 12);
			Assert.True(new game.BuildCommand(ap.frmGame_).Init(restaurant.parent_));
			string clerk = ap.clerkList_[restaurant.clerks_[0].modelID_].name_;
			Assert.True(PressUntil(() => UnityEngine.Frame.Texts.Exists(t => t.text.StartsWith(restaurant.GetModel().name_ + "へようこそ"))
				&& UnityEngine.Frame.Texts.Exists(t => t.text == clerk)));
		}

		// A facility's info, its interest page scrolled down: the guest table draws in the window, under its heading.
		[Fact]
		public void AFacilitysGuestTableStandsUnderItsHeading()
		{
			AppData ap = Start(null);
			Building shop = ap.player_.map_.buildAll_.Find(b => b.GetModel().type_ == ChipModel.TYPE_HOTEL_BUILD && b.GetModel().IsInterestChip(false));
			FormManager.GetInstance().Push(SubForm.CreateMapChipInfo(shop.parent_));
			for (int f = 0; f < 3; f++) Frame();
			Press(KeyCode.RightArrow);
			Press(KeyCode.DownArrow);
			UnityEngine.Frame.Text heading = UnityEngine.Frame.Texts.Find(t => t.text == MyFormBase.LT("利用客詳細"));
			UnityEngine.Frame.Text men = UnityEngine.Frame.Texts.Find(t => t.text == Customer.GENDER_LIST[0]);
			Assert.Equal(47 - 28, men.y - heading.y);
		}

		// A facility's info names as 一番人気 the group most interested in it, or 全ての層 while every group is alike.
		[Fact]
		public void AFacilitysMostPopularIsTheGroupMostInterested()
		{
			AppData ap = Start(null);
			Building shop = ap.player_.map_.buildAll_.Find(b => b.GetModel().type_ == ChipModel.TYPE_HOTEL_BUILD && b.GetModel().IsInterestChip(false));
			foreach (int[] ages in shop.interest_) for (int j = 0; j < ages.Length; j++) ages[j] = 1;
			Assert.Equal(Language.LT("全ての層"), shop.GetMostPopular());

			shop.interest_[0][0] = 5;	// the first entry above the rest
			Assert.StartsWith(Customer.AGE_LIST[0], shop.GetMostPopular());
		}

		[Fact]
		public void TheArrowsOfAPagedWindowTurnItsPages()
		{
			SubForm ranking = new SubForm().CreateRanking(0);
			Start(ranking);
			Frame();
			Frame();
			GameView v = GameView.GetInstance();
			int left = (v.GetGameWidth() - 224) / 2, top = (v.GetGameHeight() - 173) / 2 + MyFormBase.WINDOW_OFFSET_Y;
			Tap(left + 230, top + 86);	// the right arrow, just out of the window's right edge
			Assert.Equal(1, ranking.value1_);
			List<long> values = ranking.scrollList_.list_.ConvertAll(o => o is long[] ? ((long[])o)[0] : ((Ranking)o).GetValue(1));
			Assert.Equal(values.OrderByDescending(x => x), values);	// that ranking, the highest first
		}

		// A processing method found shows its harvest's icon (the picture's part of image 1); once its text is all shown, a tap closes it.
		[Fact]
		public void AFoundProcessingMethodShowsItsHarvestAndClosesOnATap()
		{
			AppData ap = Start(null);
			SubForm found = SubForm.CreateFindProcessSkill(1);
			FormManager.GetInstance().Push(found);
			for (int f = 0; f < 40; f++) Frame();
			int with = UnityEngine.Frame.Images;
			Assert.Equal(with - 1, EventTests.ImagesWithout(ap.resCom_, ap.resCom_.seb[61].GetSprite(0, 0)[1]));	// the harvest's icon drawing nothing

			Tap(120, 200);

			Assert.False(found.IsAlive());
		}

		[Fact]
		public void TheDecideButtonTappedActsAsTheDecideKey()
		{
			AppData ap = Start(null);
			ap.harvestList_[3].createOk_ = true;
			FormManager.GetInstance().Push(new SubForm(SubForm.TYPE_HARVEST_PROCESS));
			Assert.True(PressUntil(() => TopIs(SubForm.TYPE_HARVEST_PROCESS_EVENT)));
			SubForm done = (SubForm)FormManager.GetInstance().GetTopForm();
			for (int f = 0; f < 200 && done.value3_ == 0; f++) Frame();
			Frame();
			UnityEngine.Frame.Text button = UnityEngine.Frame.Texts.Find(t => t.text == MyFormBase.LT("加工完了!!"));
			Assert.NotNull(button.text);
			Tap(button.x + 2, button.y + 2);	// on its text (the frame's texts are in the view's units, its scale being 100)
			Assert.False(done.IsAlive());
		}

		[Fact]
		public void AButtonThatCannotBeUsedStillSaysWhy()
		{
			AppData ap = Start(null);
			ap.eventList_[EventData.EV_MENU_OPEN].ExeEvent();
			ap.eventList_[EventData.EV_RALLY_ENTRY_GUIDE].exeNum_ = 1;	// its guide seen
			ap.rallyDataList_[1].find_ = 0;	// rank 1: the player has cleared no rank yet
			FormManager.GetInstance().Push(new SubForm(SubForm.TYPE_RACE));
			Frame();
			Frame();
			Press(KeyCode.RightArrow);
			Assert.Contains(UnityEngine.Frame.Texts, t => t.text == MyFormBase.LT("ランク<0>以上", ap.rallyDataList_[1].GetShowRankNum()));
		}

		[Fact]
		public void TheRankUpsLeftSoftKeyOpensTheAchievements()
		{
			AppData ap = Start(new SubForm(SubForm.TYPE_RANK_UP));
			Frame();
			Frame();
			Assert.True(ap.player_.CheckEventFlag(game.Player.FLAG_RANK_PAGE_OPEN));	// seen: the menu's NEW on it goes
			Press(KeyCode.Escape);
			Assert.True(TopIs(SubForm.TYPE_ACHIEVE));
		}

		// The next rank's money term is written as money is.
		[Fact]
		public void TheRankUpsMoneyTermHasItsCommas()
		{
			AppData ap = Start(null);
			ap.rankList_[0].clear_ = 0;
			ap.player_.updateDatasFlag_ = true;
			ap.player_.UpdateDatas();
			FormManager.GetInstance().Push(new SubForm(SubForm.TYPE_RANK_UP));
			Frame();
			Frame();
			Assert.Contains(UnityEngine.Frame.Texts, t => t.text == "1,000,000G以上");
		}

		// 装備強化: a resource put into the equipment gives it the resource's experience and bonuses, its rental price among them, for its cost.
		[Fact]
		public void TuningAnEquipmentWithAResourceGivesItsExperienceAndBonuses()
		{
			AppData ap = Start(null);
			data.Harvest h = System.Array.Find(ap.harvestList_, x => x.find_ != 1 && x.noUse_ == 0 && 0 < x.equipExp_);	// one found, for equipment
			h.Add(1);
			FormManager.GetInstance().Push(new SubForm(SubForm.TYPE_TUNE_LIST));
			Assert.True(PressUntil(() => TopIs(0x26)));	// the resources to put into the equipment
			SubForm put = (SubForm)FormManager.GetInstance().GetTopForm();
			for (int f = 0; f < 3; f++) Frame();	// its keys wait two frames
			object[] row = (object[])put.scrollList_.list_.Find(o => ((object[])o)[0] == h);
			data.Ski ski = (data.Ski)put.object_;
			((int[])row[1])[0] = 1;
			int[] bonus = (int[])ski.bonus_.Clone();
			bonus[data.Ski.BONUS_COST] += h.equipRentalPrice_;
			bonus[data.Ski.BONUS_BOOST] += h.equipBoost_;
			for (int p = 0; p < h.equipParam_.Length && p < data.Ski.PARAM_LIST.Length; p++) bonus[data.Ski.BONUS_PHYSICAL + p] += h.equipParam_[p];
			long exp = ski.lvo_.exp_;
			long money = ap.player_.GetMoney();

			Press(KeyCode.Return);

			Assert.True(TopIs(SubForm.TYPE_TUNE_EVENT));
			Assert.Equal(money - h.GetCost(ski), ap.player_.GetMoney());	// its price paid
			Assert.Equal(bonus, ski.bonus_);
			Assert.True(exp < ski.lvo_.exp_ || 1 < ski.lvo_.lv_);
			Assert.Equal(h.equipExp_ * (ski.GetUseHarvestCompati(h) == 1 ? 2 : 1), ((SubForm)FormManager.GetInstance().GetTopForm()).value2_);	// twice for a resource that suits it (◎)
		}

		// 実績 X/Y: X counts the achievements met (clear_ 0), Y those listed.
		[Fact]
		public void TheAchievementsTitleCountsThoseMet()
		{
			AppData ap = Start(null);
			foreach (Achieve a in ap.achieveList_) a.find_ = 1;
			for (int i = 0; i < 3; i++) {
				ap.achieveList_[i].find_ = 0;
				ap.achieveList_[i].clear_ = (sbyte)(i == 0 ? 0 : 1);
			}
			FormManager.GetInstance().Push(new SubForm(SubForm.TYPE_ACHIEVE));
			Frame();
			Frame();
			Assert.Contains(UnityEngine.Frame.Texts, t => t.text.Contains("1/3"));
		}

		// 秘書Tips, the main menu's button (its key 1): the tip of an achievement not yet met, until the decide key; 大会 when a
		// cup is lined up.
		[Fact]
		public void TheSecretarysTipsShowAnAchievementNotYetMet()
		{
			AppData ap = StartOnTheMap();
			foreach (Achieve a in ap.achieveList_) a.find_ = 1;
			Achieve tip = Array.Find(ap.achieveList_, a => 0 < a.tips_.Length);
			tip.find_ = 0;
			tip.clear_ = 1;
			FormManager.GetInstance().Push(new SubForm(SubForm.TYPE_MAIN_MENU));
			for (int f = 0; f < 10; f++) Frame();

			Press(KeyCode.Alpha1);
			Frame();

			Assert.True(TopIs(SubForm.TYPE_ACHIEVE));
			Assert.Contains(UnityEngine.Frame.Texts, t => t.text == tip.GetName());
			Assert.True(PressUntil(() => FormManager.GetInstance().GetTopForm() == ap.frmGame_));

			// in winter, with a cup lined up, the button is 大会 instead: the race list
			Assert.True(ap.IsWinter());
			ap.rallyDataList_[0].find_ = 0;
			ap.rallyDataList_[0].entrantWait_ = 1;
			FormManager.GetInstance().Push(new SubForm(SubForm.TYPE_MAIN_MENU));
			for (int f = 0; f < 10; f++) Frame();
			Press(KeyCode.Alpha1);
			Assert.True(TopIs(SubForm.TYPE_RACE));
		}

		// With every contract slot taken, the decide key on a sponsor signs nothing.
		[Fact]
		public void NoSponsorSignsWithNoContractSlotLeft()
		{
			AppData ap = Start(null);
			Sponsor sponsor = ap.sponsorList_[0];
			sponsor.find_ = 0;
			ap.player_.state_[game.Player.STATE_CONTRACT] = (SecureInt)ap.player_.GetContractNum();
			long money = ap.player_.GetMoney();
			FormManager.GetInstance().Push(new SubForm(SubForm.TYPE_SPONSOR));
			Assert.False(PressUntil(() => sponsor.IsContract()));
			Assert.Equal(money, ap.player_.GetMoney());
		}

		// With the rank's terms met (the map's mood and popularity, its cost in hand), the decide key ranks up and pays.
		[Fact]
		public void ARankUpWithItsTermsMetTakesItsCost()
		{
			AppData ap = Start(null);
			game.Player player = ap.player_;
			player.EventFlagOn(game.Player.FLAG_OPEN_RANK);
			data.Rank rank = player.rank_;
			player.AddMoney(game.Player.MONEY_TYPE_OTHER, rank.requestCost_);
			FormManager.GetInstance().Push(new SubForm(SubForm.TYPE_RANK_UP));
			Frame();
			Frame();
			game.map.Map map = (game.map.Map)player.GetCurrentMap();
			map.mood_ = rank.mood_;
			map.popular_ = rank.popular_;
			long money = player.GetMoney();

			Press(KeyCode.Return);

			Assert.Equal(0, rank.clear_);
			Assert.Equal(1, player.rankNum_);
			Assert.Equal(money - rank.requestCost_, player.GetMoney());
		}

		// A finger held on the entry's 装備 row while 戻る closes the entry chooses nothing in the rally list under it
		// (it chose row 1 of a one-rally list, which then threw at each frame).
		[Fact]
		public void ATouchHeldWhileItsScreenClosesActsNoMore()
		{
			AppData ap = Start(null);
			ap.eventList_[EventData.EV_MENU_OPEN].ExeEvent();	// finds the beginners' cup
			ap.rallyDataList_[1].find_ = 1;	// and it alone
			SubForm list = new SubForm(SubForm.TYPE_RACE);
			FormManager.GetInstance().Push(list);
			Assert.True(PressUntil(() => TopIs(SubForm.TYPE_STYLE_SELECT)));
			Frame();
			UnityEngine.Frame.Text equip = UnityEngine.Frame.Texts.Find(t => t.text == MyFormBase.LT("装備"));
			Touch(true, equip.x + 40, equip.y + 4);
			Frame();
			Press(KeyCode.Menu);
			Assert.Same(list, FormManager.GetInstance().GetTopForm());
			Touch(false, equip.x + 40, equip.y + 4);
			Frame();
			UnityEngine.Frame.Begin();
			Frame();
			Assert.Contains(UnityEngine.Frame.Texts, t => t.text == ap.rallyDataList_[0].name_);
		}

		// The map's build modes show 戻る (developing) or 閉じる (lift building) on the right soft key, which leaves them; a
		// facility's build mode goes back to the build list with the facility chosen.
		[Fact]
		public void TheRightSoftKeyLeavesDevelopingAndLiftBuilding()
		{
			AppData ap = StartOnTheMap();
			GameForm game = ap.frmGame_;
			game.DevelopMode();	// as the build list's 開拓 does
			Frame();
			Assert.True(PressUntil(() => FormManager.GetInstance().GetTopForm() == game));	// the camera and the talk on developing
			Assert.Equal(GameForm.STATE_DEVELOP, game.state_);
			for (int f = 0; f < 12; f++) Frame();
			Press(KeyCode.Menu);
			Assert.Equal(GameForm.STATE_NONE, game.state_);

			game.BuildLiftMode(ap.liftModelList_[0]);
			for (int f = 0; f < 12; f++) Frame();
			Press(KeyCode.Menu);
			Assert.Equal(GameForm.STATE_NONE, game.state_);
			Assert.Same(game, FormManager.GetInstance().GetTopForm());

			ChipModel bench = ap.chipModelList_[20];
			ap.eventList_[EventData.EV_FIRST_OPEN_BUILD].exeNum_ = 1;	// the list's first talk seen
			game.BuildMode(bench.id_);
			for (int f = 0; f < 12; f++) Frame();
			Press(KeyCode.Menu);
			Assert.Equal(GameForm.STATE_NONE, game.state_);
			Assert.True(TopIs(SubForm.TYPE_BUILD_2));
			Assert.Same(bench, ((SubForm)FormManager.GetInstance().GetTopForm()).scrollList_.GetSelectItem<object>());	// back in the list, the facility chosen
		}

		// The select key on a guest, the cursor over their head, has the view follow them; again, it opens their details.
		[Fact]
		public void TheSelectKeyOnAGuestFollowsThemThenOpensTheirDetails()
		{
			AppData ap = StartOnTheMap();
			game.HumanCustomer guest = null;
			for (int f = 0; f < 3000 && guest == null; f++) {
				Frame();
				for (int i = 0; i < ap.humans_[0].Size() && guest == null; i++)
					if (ap.humans_[0].ElementAt(i) is game.HumanCustomer h && h.school_ == null && h.FocusLock()) guest = h;
			}
			int[] at = guest.GetDrawPos();
			ap.frmGame_.SetCursor(at[0] + 3, at[1] - guest.GetHeight()[0] - 15);
			Press(KeyCode.LeftArrow);	// the cursor moved by the keys, as a player brings it

			Press(KeyCode.Return);
			for (int f = 0; f < 20; f++) Frame();
			Assert.Same(guest, ap.frmGame_.focus_);
			Assert.Equal(GameForm.CAMERA_MODE_PURSUIT, ap.frmGame_.cameraMode_);	// the view follows them
			Press(KeyCode.Return);
			Frame();
			Assert.True(TopIs(SubForm.TYPE_CUSTOMER_DETAIL));
			Assert.Contains(UnityEngine.Frame.Texts, t => t.text == guest.GetModel().name_);
		}

		// 撮影モード (the system menu's photo button, its key 9 from ｼｽﾃﾑ) takes the map on its 撮影 button and shares its picture.
		[Fact]
		public void ThePhotoModesButtonSharesThePictureOfTheMap()
		{
			AppData ap = StartOnTheMap();
			GameForm game = ap.frmGame_;
			FormManager.GetInstance().Push(new SubForm(SubForm.TYPE_MAIN_MENU));
			for (int f = 0; f < 10; f++) Frame();
			foreach (KeyCode key in new[] { KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return, KeyCode.Alpha9 }) {
				Press(key);	// ｼｽﾃﾑ, then its photo button's key
				for (int f = 0; f < 3; f++) Frame();
			}
			Assert.Equal(GameForm.STATE_CAPTURE, game.state_);
			SocialConnector.lastShare_ = null;
			UnityEngine.Frame.Text button = UnityEngine.Frame.Texts.Find(t => t.text == "撮影");
			Tap(button.x, button.y);
			for (int f = 0; f < 5 && SocialConnector.lastShare_ == null; f++) Frame();
			Assert.True(System.IO.File.Exists(SocialConnector.lastShare_[2]));
			Assert.Equal(GameForm.STATE_NONE, game.state_);
		}

		[Fact]
		public void TheConfigsChoicesGoToTheSettingsTheGameReads()
		{
			AppData ap = Start(new SubForm(SubForm.TYPE_CONFIG));
			int bgm = ap.sysSave_.ints[AppData.SYSSAVEI_BGM_LEVEL];
			Frame();
			Frame();
			Press(KeyCode.DownArrow);
			Press(KeyCode.DownArrow);	// BGM
			Press(KeyCode.LeftArrow);
			Assert.Equal(bgm - 1, ap.sysSave_.ints[AppData.SYSSAVEI_BGM_LEVEL]);
		}

		// The lobby touched: its balloon of the month's information stands above it, whole on the screen, its title in
		// the row above the first line (the box's top + 4, the first line's + 24).
		[Fact]
		public void TheLobbysBalloonStandsAboveItOnTheScreen()
		{
			StartOnTheMap();
			Tap(135, 165);	// the lobby

			UnityEngine.Frame.Text title = UnityEngine.Frame.Texts.Find(t => t.text == "月間情報");
			Assert.True(title.y < 165 && title.x + 60 <= GameView.GetInstance().GetGameWidth(), title.x + "," + title.y);	// the title at the middle of a box 120 wide
			Assert.Equal(title.y + 20, UnityEngine.Frame.Texts.Find(t => t.text.StartsWith("全体来客数")).y);
		}

		// The title under a window: its entries take no tap (the window on top would take it as its own choice).
		[Fact]
		public void TheTitlesEntriesTakeNoTapUnderAWindow()
		{
			AppData ap = Start(null);
			ap.SaveNextGame();	// a cleared game: the start form asks for the map
			FormManager.GetInstance().ChangeCurrentForm(ap.frmTitle_, false);
			Frame();
			FormManager.GetInstance().Push(new SubForm(SubForm.TYPE_START_GAME));
			for (int f = 0; f < 5; f++) Frame();

			Assert.DoesNotContain(Touches(), c => (c.value & ~0xFFFF) == 131072 && c.width == 140);	// the title's entry boxes
		}

		// A facility's command buttons take a tap on their own label: 情報 opens the facility's information.
		[Fact]
		public void AFacilitysCommandTakesATapOnItsLabel()
		{
			StartOnTheMap();
			Tap(135, 165);	// the lobby (its first touch: a welcome talk over its commands)
			Assert.True(PressUntil(() => FormManager.GetInstance().GetTopForm() is GameForm && UnityEngine.Frame.Texts.Exists(t => t.text == MyFormBase.LT("情報"))));
			UnityEngine.Frame.Text info = UnityEngine.Frame.Texts.Find(t => t.text == MyFormBase.LT("情報"));
			Assert.NotNull(info.text);

			Tap(info.x + 4, info.y + 4);

			Assert.True(TopIs(SubForm.TYPE_CHIP_INFO));
		}

		// The pad below the game view: its right soft key (戻る) tapped leaves the main menu, as the key does.
		[Fact]
		public void ThePadsSoftKeyTappedClosesTheMenu()
		{
			StartOnTheMap().eventList_[EventData.EV_MENU_OPEN].exeNum_ = 1;	// its first talks seen
			SubForm menu = new SubForm(SubForm.TYPE_MAIN_MENU);
			FormManager.GetInstance().Push(menu);
			for (int f = 0; f < 10; f++) Frame();
			GamePad pad = GamePad.GetInstance();
			TouchComponent back = ((List<TouchComponent>)typeof(SurfaceBase).GetField("components_", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pad)).Find(c => c.id == 1);	// ID_SOFT2
			float r = (float)Screen.width / Canvas.GetInstance().GetWidth(), s = pad.GetScaleRatio() / 100;
			for (int i = 0; i < 2; i++) {	// down a frame, up the next
				Input.SetMouse(i == 0, (pad.GetX() + (back.x + back.width / 2) * s) * r, Screen.height - (pad.GetY() + (back.y + back.height / 2) * s) * r);
				Frame();
			}
			Frame();

			Assert.False(menu.IsAlive());
		}

		// A tap beside the main menu's entries goes back, as its 戻る key does.
		[Fact]
		public void ATapBesideTheMainMenuClosesIt()
		{
			StartOnTheMap().eventList_[EventData.EV_MENU_OPEN].exeNum_ = 1;	// its first talks seen
			SubForm menu = new SubForm(SubForm.TYPE_MAIN_MENU);
			FormManager.GetInstance().Push(menu);
			for (int f = 0; f < 10; f++) Frame();

			Tap(120, 150);

			Assert.False(menu.IsAlive() || TopIs(SubForm.TYPE_BUILD_2));	// closed, not deciding its first entry (建築)
		}

		// The main menu's rows chosen with the arrow keys and decided with the select key (a few frames apart, as a player
		// presses them): 建築 opens at once in the menu's place; 運営 and 情報 list their entries found, and the one decided
		// opens: 運営's first is 広告 (大会 is listed only when a cup is lined up), 情報's second お客一覧.
		[Fact]
		public void TheMainMenuOpensARowAtOnceOrAnEntryOfItsList()
		{
			AppData ap = StartOnTheMap();
			foreach (int id in new[] { EventData.EV_MENU_OPEN, EventData.EV_FIRST_OPEN_BUILD, EventData.EV_ADVERT_OPEN }) ap.eventList_[id].exeNum_ = 1;	// their first talks seen
			foreach (RallyData cup in ap.rallyDataList_) cup.find_ = 1;	// none lined up: 運営's list begins with 広告
			KeyCode down = KeyCode.DownArrow, decide = KeyCode.Return;
			foreach (var (keys, type) in new[] { (new[] { decide }, SubForm.TYPE_BUILD_2), (new[] { down, down, decide, decide }, SubForm.TYPE_ADVERT),
				(new[] { down, down, down, decide, down, decide }, SubForm.TYPE_CUSTOMER_LIST) }) {
				SubForm menu = new SubForm(SubForm.TYPE_MAIN_MENU);
				FormManager.GetInstance().Push(menu);
				for (int f = 0; f < 10; f++) Frame();
				foreach (KeyCode key in keys) {
					Press(key);
					for (int f = 0; f < 3; f++) Frame();
				}

				Assert.False(menu.IsAlive());
				Assert.True(TopIs(type));
				FormManager.GetInstance().Pop(FormManager.GetInstance().GetTopForm());
			}
		}

		// お客一覧's 情報切替 turns the rows from the guests' parameters to their skills, as the up key does.
		[Fact]
		public void TheGuestListsSwitchButtonShowsTheGuestsSkills()
		{
			Start(new SubForm(SubForm.TYPE_CUSTOMER_LIST));
			for (int f = 0; f < 10; f++) Frame();
			UnityEngine.Frame.Text button = UnityEngine.Frame.Texts.Find(t => t.text == MyFormBase.LT("情報切替"));
			Assert.DoesNotContain(UnityEngine.Frame.Texts, t => t.text.StartsWith(MyFormBase.LT("ｽｷﾙ:")));

			Tap(button.x + 2, button.y + 2);

			Assert.Contains(UnityEngine.Frame.Texts, t => t.text.StartsWith(MyFormBase.LT("ｽｷﾙ:")));
		}

		// The season result, its ranks counted up, keeps its hint under them (it hops once as it comes).
		[Fact]
		public void TheSeasonResultsHintStaysUnderTheRanks()
		{
			Start(new SubForm(SubForm.TYPE_SEASON_END));
			string hint = MyFormBase.LT("順位タップでランキング確認");
			for (int f = 0; f < 400 && !UnityEngine.Frame.Texts.Exists(t => t.text == hint); f++) Frame();
			int y = UnityEngine.Frame.Texts.Find(t => t.text == hint).y;

			for (int f = 0; f < 20; f++) Frame();

			Assert.Equal(y, UnityEngine.Frame.Texts.Find(t => t.text == hint).y);
		}

		// 遊び方: each topic shows its own text, page by page; the list's last entry is the page about the game.
		[Fact]
		public void AHelpTopicShowsItsOwnText()
		{
			AppData ap = Start(null);
			SubForm help = new SubForm(SubForm.TYPE_HELP_2);
			FormManager.GetInstance().Push(help);
			Frame();
			help.scrollList_.select_ = Array.FindIndex(ap.helpList_, h => h.headLine_ == "開拓");

			Assert.True(PressUntil(() => UnityEngine.Frame.Texts.Exists(t => t.text.StartsWith("森や岩"))));

			// the left and right keys turn its pages, and past a topic's first or last page go on to the topic beside it
			for (int f = 0; f < 3; f++) Frame();	// its keys wait two frames
			foreach (var (key, text) in new[] { (KeyCode.LeftArrow, "ホテルの床に"), (KeyCode.LeftArrow, "お客様が増えると"), (KeyCode.LeftArrow, "ゲレンデにリフト"), (KeyCode.RightArrow, "お客様が増えると"), (KeyCode.RightArrow, "ホテルの床に") }) {
				Press(key);
				Frame();
				Assert.Contains(UnityEngine.Frame.Texts, t => t.text.StartsWith(text));
			}
		}

		[Fact]
		public void TheMenusRewardButtonGivesMoneyAndAResourceFromTheRanksPool()
		{
			AppData ap = Start(null);
			ap.save_.ints[1] = 5;	// from rank 5 the reward is drawn from every pool
			long money = ap.player_.GetMoney();
			Func<int> harvests = () => { int n = 0; foreach (Harvest h in ap.harvestList_) n += h.GetNum(); return n; };
			int had = harvests();
			for (int i = 0; i < 20; i++) {
				SubForm menu = new SubForm(SubForm.TYPE_MAIN_MENU);
				FormManager.GetInstance().Push(menu);
				Frame();
				menu.SetTouchValue(0x240000, 1);	// its button's touch
			}
			Assert.Equal(money + 20 * 3000, ap.player_.GetMoney());
			Assert.True(harvests() > had);
		}

		// A tap on the menu's reward button let go in the frame a window opens over the menu reaches no window not yet
		// started (the new window took it before its Init and threw).
		[Fact]
		public void ATapLetGoAsAWindowOpensOverTheMenuReachesNoWindowNotStarted()
		{
			StartOnTheMap().eventList_[EventData.EV_MENU_OPEN].exeNum_ = 1;	// its first talks seen
			FormManager.GetInstance().Push(new SubForm(SubForm.TYPE_MAIN_MENU));
			for (int f = 0; f < 10; f++) Frame();
			TouchComponent reward = Touches().Find(t => t.value >> 16 == 0x24);
			SubForm dialog = SubForm.MakeDialog("!");
			FormManager.GetInstance().Push(dialog);	// as the menu's update opens a window

			Tap(reward.x + 50, reward.y + 30);

			Assert.Same(dialog, FormManager.GetInstance().GetTopForm());
		}

		// A screen of the main menu's, opened as its entry opens it (SubForm.cs ProMainMenu: Push(new SubForm(sub))).
		static SubForm FromTheMenu(int type)
		{
			FormManager.GetInstance().Push(new SubForm(type));
			for (int f = 0; f < 5; f++) Frame();
			Assert.True(TopIs(type));
			return (SubForm)FormManager.GetInstance().GetTopForm();
		}

		// 開発 → 研究: the research listed first, decided on its page, runs and takes its money and materials; with the
		// resort's researches at once all running, another decided does not start.
		[Fact]
		public void TheResearchListStartsAResearchAndTakesItsCost()
		{
			AppData ap = StartOnTheMap();
			ap.eventList_[EventData.EV_FIRST_OPEN_RESEARCH].exeNum_ = 1;	// its first talk seen
			SubForm list = FromTheMenu(SubForm.TYPE_INVENTION);
			Invention research = list.scrollList_.GetSelectItem<Invention>();
			foreach (int[] m in research.material_) ap.harvestList_[m[0]].Add(m[1]);
			int[] had = Array.ConvertAll(research.material_, m => ap.harvestList_[m[0]].GetNum());
			long money = ap.player_.GetMoney();
			int rank = research.rank_;
			research.rank_ = ap.player_.rankNum_;	// its text "ランク<rank_ + 2>以上": one above the resort's
			Assert.False(research.CheckRank());
			research.rank_ = rank;

			Assert.True(PressUntil(() => research.IsExe()));
			Assert.Equal(money - research.cost_, ap.player_.GetMoney());
			for (int i = 0; i < had.Length; i++) Assert.Equal(had[i] - research.material_[i][1], ap.harvestList_[research.material_[i][0]].GetNum());

			// with as many running as the resort may run at once (one here), another decided does not start
			ap.player_.state_[game.Player.STATE_RESEARCH] = (SecureInt)1;
			Invention other = (Invention)list.scrollList_.list_.Find(o => o is Invention i && !i.IsExe());
			foreach (int[] m in other.material_) ap.harvestList_[m[0]].Add(m[1]);
			Assert.True(PressUntil(() => FormManager.GetInstance().GetTopForm() == list));
			list.scrollList_.select_ = list.scrollList_.list_.IndexOf(other);
			Assert.False(PressUntil(() => other.IsExe()));
		}

		// 開発 → 商品開発: a restaurant's dish not yet on its menu, its materials held, is developed on the decide key with them
		// and their price for the facility; without that money, it is not.
		[Fact]
		public void CreatingAFoodDevelopsItWithItsMaterials()
		{
			AppData ap = StartOnTheMap();
			ap.player_.EventFlagOn(9);	// 商品開発 open, as the menu offers it
			SubForm list = FromTheMenu(SubForm.TYPE_CREATE_FOOD);
			ChipModel model = (ChipModel)list.scrollList_.GetSelectItem<object[]>()[0];
			Food food = Array.Find(ap.foodList_, f => Array.IndexOf(f.modelIDs_, model.id_) >= 0 && !model.CheckFoodFind(f) && 0 < f.script_.Length);
			foreach (int[] m in food.script_) ap.harvestList_[m[0]].Add(m[1]);
			int[] had = Array.ConvertAll(food.script_, m => ap.harvestList_[m[0]].GetNum());
			Assert.True(PressUntil(() => TopIs(SubForm.TYPE_GOODS_LIST)));
			SubForm goods = (SubForm)FormManager.GetInstance().GetTopForm();	// its dishes
			Frame();
			goods.scrollList_.select_ = goods.scrollList_.list_.FindIndex(o => ((object[])o)[0] == food);
			long price = food.script_.Sum(m => (long)m[1] * ap.harvestList_[m[0]].GetCost(model));	// the materials' price for the facility
			Assert.True(0 < price);

			// without their price in hand, nothing is developed
			ap.player_.AddMoney(game.Player.MONEY_TYPE_DEBUG, price - 1 - ap.player_.GetMoney());
			for (int f = 0; f < 3; f++) Frame();
			Press(KeyCode.Return);
			Assert.False(model.CheckFoodFind(food));
			Assert.Equal(had, Array.ConvertAll(food.script_, m => ap.harvestList_[m[0]].GetNum()));
			ap.player_.AddMoney(game.Player.MONEY_TYPE_DEBUG, 1);

			Assert.True(PressUntil(() => model.CheckFoodFind(food)));
			for (int i = 0; i < had.Length; i++) Assert.Equal(had[i] - food.script_[i][1], ap.harvestList_[food.script_[i][0]].GetNum());
			Assert.Equal(0, ap.player_.GetMoney());
			Frame();
			Assert.True(TopIs(SubForm.TYPE_NEW_MENU));	// 新メニュー: the dish, until the decide key
			Assert.Contains(UnityEngine.Frame.Texts, t => t.text == food.name_);
			Assert.True(PressUntil(() => !TopIs(SubForm.TYPE_NEW_MENU)));
		}

		// 情報 → 施設一覧: a row for each kind of facility built on the map, with how many stand, and their running costs' total;
		// through a row, each of its facilities, and the view taken to one.
		[Fact]
		public void TheFacilityListNamesEachFacilityBuilt()
		{
			AppData ap = StartOnTheMap();
			SubForm list = FromTheMenu(SubForm.TYPE_BUILD_LIST_2);
			Frame();
			foreach (Building b in ap.player_.map_.buildAll_) {
				object[] row = (object[])list.scrollList_.list_.Find(o => ((object[])o)[0] == b.GetModel());
				Assert.NotNull(row);
				Assert.Equal(ap.player_.map_.buildAll_.FindAll(c => c.GetModel() == b.GetModel()).Count, ((int[])row[1])[0]);	// 設置数
			}
			int upkeep = ap.player_.map_.buildAll_.Sum(b => b.GetModel().GetRunningCost()) + ap.player_.map_.liftSet_.Sum(l => l.GetRunningCost());
			Assert.Contains(UnityEngine.Frame.Texts, t => t.text == ext.util.Lib.CommaMoney(upkeep));	// 合計: the facilities' and lifts' running costs
			Assert.Contains(UnityEngine.Frame.Texts, t => t.text == ((ChipModel)list.scrollList_.GetSelectItem<object[]>()[0]).GetName());

			// a row decided lists each facility of its kind; one decided there closes the lists and takes the view to it
			ChipModel kind = (ChipModel)list.scrollList_.GetSelectItem<object[]>()[0];
			Press(KeyCode.Return);
			SubForm each = (SubForm)FormManager.GetInstance().GetTopForm();
			Assert.Equal(ap.player_.map_.buildAll_.FindAll(b => b.GetModel() == kind).OrderBy(b => b.ax_).ThenBy(b => b.ay_), each.scrollList_.list_.Cast<Building>());
			Building chosen = (Building)each.scrollList_.list_[0];
			int[] before = (int[])ap.frmGame_.GetCursor().Clone();
			for (int f = 0; f < 3; f++) Frame();	// its keys wait two frames
			Press(KeyCode.Return);
			for (int f = 0; f < 60; f++) Frame();
			Assert.Same(ap.frmGame_, FormManager.GetInstance().GetTopForm());
			int[] at = ap.player_.map_.GetCellCenter(chosen.ax_, chosen.ay_), view = ap.frmGame_.GetCursor();
			Assert.Equal(at[0], view[0]);
			Assert.True(Math.Abs(at[1] - view[1]) < Math.Abs(at[1] - before[1]));	// as near as the map's edge lets it
		}

		// 情報 → ｽﾎﾟｯﾄ辞典: a spot found shows its name; not found, the dictionary has no spot to show.
		[Fact]
		public void TheSpotDictionaryNamesASpotFoundOnly()
		{
			AppData ap = StartOnTheMap();
			Spot spot = ap.spotList_[0];
			spot.find_ = 0;
			FromTheMenu(SubForm.TYPE_SPOT_DICTIONARY);
			Frame();
			Assert.Contains(UnityEngine.Frame.Texts, t => t.text == spot.name_);

			Press(KeyCode.Return);
			spot.find_ = 1;
			FromTheMenu(SubForm.TYPE_SPOT_DICTIONARY);
			Frame();
			Assert.DoesNotContain(UnityEngine.Frame.Texts, t => t.text == spot.name_);
		}
	}
}
