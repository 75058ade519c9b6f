using System;
using System.Collections.Generic;
using System.Linq;
using bririlin.unity.surface;
using data;
using game;
using game.map;
using main;
using Xunit;

namespace Program.Tests
{
	// The resort of a new game running as the map screen runs it: each frame the data, the map, the people, then the clock.
	public class ResortTests : IClassFixture<StartTests.Boot>, IDisposable
	{
		// The talks the events push go, leaving the title on top as the boot left it.
		public void Dispose()
		{
			form.FormManager forms = form.FormManager.GetInstance();
			while (1 < forms.GetFormsNum() && !(forms.GetTopForm() is form.TitleForm)) forms.Pop();
		}

		static AppData NewGame()
		{
			ShopTests.WaitBoot();
			// the guests' choices are random, and what a test waits for comes after a long tail of frames: one seed, one run
			typeof(ext.util.Lib).GetField("rand_", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, new Random(1));
			AppData ap = AppData.GetInstance();
			ap.NewGame(0, string.Empty, false, 0, false, null, 0);
			return ap;
		}

		// A customer riding a lift, or null.
		static HumanCustomer Rider(AppData ap)
		{
			for (int i = 0; i < ap.humans_[0].Size(); i++)
			{
				HumanCustomer h = ap.humans_[0].ElementAt(i) as HumanCustomer;
				if (h != null && h.liftState_ == HumanCustomer.LIFT_STATE_RIDE) return h;
			}
			return null;
		}

		static void Frames(AppData ap, int n, Func<bool> done)
		{
			for (int f = 0; f < n && !done(); f++)
			{
				ap.player_.updateDatasFlag_ = true;	// set by the map screen, read by the form manager before each frame
				ap.player_.UpdateDatas();
				ap.player_.MapFrame(0);
				foreach (java.util.Vector<HumanBase> list in ap.humans_)
				{
					for (int i = list.Size() - 1; 0 <= i; i--) list.ElementAt(i).Control(i);
					for (int i = list.Size() - 1; 0 <= i; i--)
					{
						if (!list.ElementAt(i).Update(i)) list.RemoveElementAt(i);
					}
				}
				ap.frmGame_.ProgressTime(19, 0);
			}
		}

		[Fact]
		public void AGuestWhoLovesSkiingLeavesTheBagBuysATicketAndRidesTheLift()
		{
			AppData ap = NewGame();
			HumanCustomer rider = null;

			Frames(ap, 20000, () => (rider = Rider(ap)) != null);

			Assert.NotNull(rider);
			Assert.True(rider.ticket_);
			Building locker = (Building)rider.GetBaseChip().building_;
			Assert.Equal(ChipModel.HOTEL_BUILD_TYPE_LOCKER, locker.GetModel().buildHotelType_);
			Assert.True(0 < locker.monthlyProfit_);	// the bag's place is paid for
			Assert.Contains(ap.player_.map_.liftSet_[0].lift_, l => l.humans_.Contains(rider));
		}

		// The map draws each lift's chairs, and a chair each of its riders in their own seat (riders are hidden from their own drawing while they ride).
		[Fact]
		public void AChairOfTheLiftIsDrawnWithItsRiders()
		{
			AppData ap = NewGame();
			HumanCustomer rider = null;
			Frames(ap, 20000, () => (rider = Rider(ap)) != null);
			LiftSet.Lift chair = ap.player_.map_.liftSet_[0].lift_.Find(l => l.humans_.Contains(rider));
			HumanCustomer second = Walkers(ap).Find(h => !chair.humans_.Contains(h));	// a second rider in the pair's other seat
			second.liftState_ = HumanCustomer.LIFT_STATE_RIDE;
			chair.humans_.Add(second);

			int both = Pictures(ap), first, none;
			chair.humans_.Remove(second);
			first = Pictures(ap);
			chair.humans_.Clear();
			none = Pictures(ap);

			Assert.True(first < both, both + " pictures with two riders, " + first + " with the first");
			Assert.True(none < first, first + " pictures with the rider, " + none + " without");
		}

		// A lift's chairs go up on one wire and come down on another (wire points 0 and 3 of every station and pillar).
		[Fact]
		public void ALiftsChairsGoUpAndComeDownOnTwoWires()
		{
			AppData ap = NewGame();
			foreach (LiftSet.Node n in ap.player_.map_.liftSet_[0].node_)
				foreach (bool front in new[] { true, false }) {
					int[][] w = n.GetWirePos(front, 0, 0);
					Assert.False(w[0][0] == w[3][0] && w[0][1] == w[3][1], "node of type " + n.type_ + ": up and down meet at " + w[0][0] + "," + w[0][1]);
				}
		}

		// The pictures of the map drawn once.
		static int Pictures(AppData ap)
		{
			UnityEngine.Frame.Begin();
			ap.ClearZSortObjects();	// as the map screen does before it
			ap.frmGame_.DrawMainMap(bririlin.unity.ui.Canvas.GetInstance().GetGraphics(), ap.player_.map_, null, 0, 0);
			return UnityEngine.Frame.Images;
		}

		// Guests walking in everyday clothes leave footprints in the winter's snow.
		[Fact]
		public void GuestsWalkingLeaveFootprintsInTheSnow()
		{
			AppData ap = NewGame();
			Assert.True(ap.IsWinter());

			Frames(ap, 6000, () => Walkers(ap).Exists(h => h.footprints_.Exists(f => 0 <= f.seb_)));

			Assert.Contains(Walkers(ap), h => h.footprints_.Exists(f => 0 <= f.seb_));
		}

		static List<HumanCustomer> Walkers(AppData ap)
		{
			List<HumanCustomer> list = new List<HumanCustomer>();
			for (int i = 0; i < ap.humans_[0].Size(); i++) if (ap.humans_[0].ElementAt(i) is HumanCustomer h) list.Add(h);
			return list;
		}

		// The rental shop charges the rental prices of what the customer takes, and books that as its sales.
		[Fact]
		public void ARentalShopChargesThePricesOfWhatIsRented()
		{
			AppData ap = NewGame();
			Map map = ap.player_.map_;
			Building shop = map.buildAll_.Find(b => b.GetModel().type_ == 7 && b.GetModel().buildHotelType_ == ChipModel.HOTEL_BUILD_TYPE_RENTAL);
			HumanCustomer h = new HumanCustomer(ap.customerList_[0], HumanCustomer.TYPE_CUSTOMER);
			h.SetMap(map);
			h.SetPosition(map.entrance_[0].parent_.GetCellCenter(), 2);
			ap.humans_[0].Add(h);
			h.GoBuild(shop.parent_, -1, 0);

			Frames(ap, 3000, () => 0 < h.visitBuildHistory_.Count);

			int price = shop.GetVisitFeeBonus();
			foreach (int id in h.equip_) if (id != -1) price += ap.skiList_[id].GetRentalPrice();
			Assert.Equal(price, shop.monthlyProfit_);
		}

		// A guest who comes to a restaurant sold out since they chose it is served nothing and pays nothing.
		[Fact]
		public void ARestaurantSoldOutBeforeTheGuestCameTakesNoMoney()
		{
			AppData ap = NewGame();
			Map map = ap.player_.map_;
			Building shop = map.buildAll_.Find(b => b.foodStock_ != null);
			HumanCustomer h = new HumanCustomer(ap.customerList_[0], HumanCustomer.TYPE_CUSTOMER);
			h.SetMap(map);
			h.SetPosition(map.entrance_[0].parent_.GetCellCenter(), 2);
			ap.humans_[0].Add(h);
			h.GoBuild(shop.parent_, -1, 0);
			for (int i = 0; i < shop.foodStock_.Length; i++) shop.foodStock_[i] = 0;
			long money = h.money_;

			Frames(ap, 3000, () => 0 < h.visitBuildHistory_.Count);

			Assert.NotEmpty(h.visitBuildHistory_);
			Assert.Equal(money, h.money_);
			Assert.Equal(0, shop.monthlyProfit_);
		}

		// A guest trained to their limits is no longer a beginner (初心者), and a lift whose top suits their class is theirs.
		[Fact]
		public void AGuestTrainedToTheirLimitsOutgrowsTheBeginnersAndALiftSuitsTheirClass()
		{
			AppData ap = NewGame();
			Customer c = ap.customerList_[0];
			foreach (var lvo in c.lvo_) lvo.lv_ = lvo.lvMax_.Invoke();
			c.interest_ = c.maxInterest_;
			for (int t = 0; t < c.paramCache_.Length; t++) c.paramCache_[t] = -1;

			HumanCustomer h = new HumanCustomer(c, HumanCustomer.TYPE_CUSTOMER);
			Assert.True(1 <= h.GetClassLevel());
			Assert.True(ap.player_.map_.liftSet_[0].CheckRank(h.GetClassLevel()));
		}

		// Out of winter a guest goes hiking in the forest, finds there what the area gives hikers and brings it home.
		[Fact]
		public void AHikerBringsHomeWhatTheForestGave()
		{
			AppData ap = NewGame();
			HumanCustomer finder = null;
			Frames(ap, 20000, () => { ap.save_.ints[AppData.SAVEI_MONTH] = 7; return (finder = Walkers(ap).Find(h => 0 < h.hikingGetHarvest_.Count)) != null; });
			Assert.NotNull(finder);
			Harvest found = ap.harvestList_[finder.hikingGetHarvest_[0]];
			long had = found.GetNum();

			Frames(ap, 3000, () => { ap.save_.ints[AppData.SAVEI_MONTH] = 7; return finder.hikingGetHarvest_.Count == 0; });
			Assert.True(had < found.GetNum());
		}

		// The slope's cold tires skiers in winter, but a run from the lift's top ends with its experience (a fall loses it).
		[Fact]
		public void AWinterRunDownTheSlopeEndsWithItsExperience()
		{
			AppData ap = NewGame();
			Assert.True(ap.IsWinter());

			Frames(ap, 9000, () => Array.Exists(ap.customerList_, c => c != null && 0 < c.lvo_[0].exp_));

			Assert.Contains(ap.customerList_, c => c != null && 0 < c.lvo_[0].exp_);
		}

		// A tired skier passing a bench (休憩地点) stops by it for a rest (SCR_BREAK), the run's experience still theirs, and
		// goes on with half their strength, resting there once a run.
		[Fact]
		public void ATiredSkierRestsAtABenchOnTheWayDown()
		{
			AppData ap = NewGame();
			Map map = ap.player_.map_;
			ChipModel bench = ap.chipModelList_[20];
			HumanCustomer skier = null;
			Func<HumanCustomer> skiing = () => {	// one on the way down (past the first node), two nodes and more still ahead
				for (int i = 0; i < ap.humans_[0].Size(); i++)
					if (ap.humans_[0].ElementAt(i) is HumanCustomer c && c.GetFirstScriptID() == HumanCustomer.SCR_SKI_TRICK
						&& 0 < c.GetFirstScript()[1] && c.GetFirstScript()[1] + 2 < c.skiNode_.Count) return c;
				return null;
			};
			Frames(ap, 20000, () => (skier = skiing()) != null);
			MapChip at = null;
			for (int j = skier.GetFirstScript()[1] + 1; j < skier.skiNode_.Count && at == null; j++) {
				int[] node = (int[])map.GetCellLocation(skier.skiNode_[j].x_, skier.skiNode_[j].y_).Clone();	// where the skier stops
				for (int y = node[1] - 1; y <= node[1] + 1 && at == null; y++)
					for (int x = node[0] - 1; x <= node[0] + 1 && at == null; x++)
						if (map.CheckBuild(bench, x, y, 1)) at = map.GetMapChip(x, y);
			}
			ap.frmGame_.BuildChip(at, bench, 1);

			Frames(ap, 3000, () => {
				skier.physical_ = Math.Min(skier.physical_, skier.GetPhysicalMax() * 3 / 10);	// tired all the way
				return skier.GetFirstScriptID() == HumanCustomer.SCR_BREAK;
			});
			float x0 = skier.x_, y0 = skier.y_;
			Frames(ap, 60, () => false);
			Assert.Equal(new[] { HumanCustomer.SCR_BREAK, x0, y0 }, new[] { skier.GetFirstScriptID(), skier.x_, skier.y_ });
			int[] cell = skier.GetCellLocation();
			Assert.True(Math.Abs(cell[0] - at.ax_) <= 1 && Math.Abs(cell[1] - at.ay_) <= 1);
			Assert.NotEqual(0, skier.GetSkiTrickExp()[0]);
			Frames(ap, 200, () => skier.GetFirstScriptID() != HumanCustomer.SCR_BREAK);
			Assert.True(skier.GetPhysicalMax() / 2 <= skier.physical_);
			Frames(ap, 3000, () => {	// tired again by the same bench: no second rest this run
				skier.physical_ = Math.Min(skier.physical_, skier.GetPhysicalMax() * 3 / 10);
				return skier.GetFirstScriptID() != HumanCustomer.SCR_SKI_TRICK;
			});
			Assert.NotEqual(HumanCustomer.SCR_BREAK, skier.GetFirstScriptID());
		}

		// A game saved in play (a guest skiing down and guests on a bus, a worker clearing an area; later a guest with lifts
		// to ride planned) and loaded saves again to the same record.
		[Fact]
		public void AGameSavedInPlayLoadsToTheSameSave()
		{
			AppData ap = NewGame();
			Func<bool> skiing = () => Enumerable.Range(0, ap.humans_[0].Size()).Any(i => 0 < ((HumanCustomer)ap.humans_[0].ElementAt(i)).skiNode_.Count);
			Func<bool> riding = () => Enumerable.Range(0, ap.humans_[1].Size()).Any(i => 0 < ((Vehicle)ap.humans_[1].ElementAt(i)).passenger_.Count);
			Func<bool> lifts = () => Enumerable.Range(0, ap.humans_[0].Size()).Any(i => 0 < ((HumanCustomer)ap.humans_[0].ElementAt(i)).liftInfo_.Count);
			Func<bool>[] moments = { () => skiing() && riding(), lifts };
			for (int m = 0; m < moments.Length; m++) {
				Frames(ap, 20000, moments[m]);
				Assert.True(moments[m]());
				if (m == 0) ap.player_.AddWorker(ap.player_.map_.mapchips_[3][9]);

				ap.SaveGame(false);
				byte[] saved = bririlin.unity.io.RecordStore.ReadRecord(0, 1);	// slot 1's record
				ap.LoadGame(0, false);
				ap.SaveGame(false);

				Assert.Equal(saved, bririlin.unity.io.RecordStore.ReadRecord(0, 1));
			}
		}

		// 雪の畑, built on the piste, grows its crop hour by hour in its season and gives it when the month ends.
		[Fact]
		public void ASnowFieldGivesItsCropAtTheMonthsEnd()
		{
			AppData ap = NewGame();
			Map map = ap.player_.map_;
			ChipModel field = ap.chipModelList_[21];
			MapChip at = null;
			foreach (MapChip[] line in map.mapchips_) at = at ?? Array.Find(line, c => map.CheckBuild(field, c.ax_, c.ay_, 1) && map.BuildArea(field, c.ax_, c.ay_, 1).Count == 0);
			ap.frmGame_.BuildChip(at, field, 1);
			Harvest crop = field.productHarvest_[0];
			int had = crop.GetNum(), month = ap.save_.ints[2];
			ap.save_.ints[AppData.SAVEI_SEC] = (24 - crop.harvestHour_) * 3600;

			for (int h = 0; h < crop.harvestHour_; h++) ap.frmGame_.ProgressTime(3600, 0);

			Assert.Equal(month + 1, ap.save_.ints[2]);
			Assert.Equal(had + 1, crop.GetNum());
		}

		// A bench built: the score panel counts the resort's popularity and mood from the old values to the new.
		[Fact]
		public void BuildingABenchShowsTheScoresChangeOnThePanel()
		{
			AppData ap = NewGame();
			Map map = ap.player_.map_;
			MapChip at = null;
			foreach (MapChip[] line in map.mapchips_) at = at ?? Array.Find(line, c => map.CheckBuild(ap.chipModelList_[20], c.ax_, c.ay_, ap.frmGame_.buildRotate_));
			map.SaveOldScore();
			int popular = map.popular_, mood = map.mood_;

			ap.frmGame_.BuildChip(at, ap.chipModelList_[20], 1);
			map.CreateScoreEffect();	// as the build mode does

			Assert.True(popular != map.popular_ || mood != map.mood_);
			Assert.Equal(new[] { 0, 0, popular, map.popular_ - popular, mood, map.mood_ - mood }, ap.frmGame_.pisteScoreEffect_);
			UnityEngine.Frame.Begin();
			ap.frmGame_.DrawPisteScore(bririlin.unity.ui.Canvas.GetInstance().GetGraphics());	// the panel, at the screen's right edge
			Assert.NotEmpty(UnityEngine.Frame.Texts);
			Assert.All(UnityEngine.Frame.Texts, t => Assert.InRange(t.x, 0, surface.GameView.GetInstance().GetGameWidth() - 1));
		}

		// 編集 of the start lift: its top can go back where it stood (the lift being edited is hidden, not in its own way),
		// as the first commit's placement rule lays it.
		[Fact]
		public void AnEditedLiftsTopCanGoBackWhereItStood()
		{
			AppData ap = NewGame();
			Map map = ap.player_.map_;
			LiftSet lift = map.liftSet_[0];
			MapChip top = lift.node_[lift.node_.Count - 1].parent_;

			ap.frmGame_.EditLiftMode((LiftSet.Node)lift.node_[0]);

			Assert.Contains(top, form.GameForm.GetLiftSetPos(map, null, ap.frmGame_.editLift_, true, true, true));
		}

		// At night the map is tinted dark blue, and round a lamp its light is added to that blue (DebugForm's light page),
		// the mini map draws those cells lit, and the lamp shows its glow.
		[Fact]
		public void AtNightALampAddsItsLightToTheNightsBlue()
		{
			AppData ap = NewGame();
			Map map = ap.player_.map_;
			Building lamp = map.buildAll_.Find(b => b.GetModel().IsLighting());
			int[] light = lamp.GetModel().GetLightColor();
			System.Reflection.MethodInfo draw = typeof(AppData).GetMethod("DrawGameObject", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			int[] place = new int[32];
			ap.save_.ints[AppData.SAVEI_SEC] = 12 * 3600;
			UnityEngine.Frame.Begin();
			draw.Invoke(ap, new object[] { new bririlin.unity.ui.Graphics(), 0, place, lamp });
			int byDay = UnityEngine.Frame.Images;
			ap.save_.ints[AppData.SAVEI_SEC] = 20 * 3600;

			ap.player_.UpdataMapInfo();
			UnityEngine.Frame.Begin();
			draw.Invoke(ap, new object[] { new bririlin.unity.ui.Graphics(), 0, place, lamp });

			Assert.Equal(byDay + 1, UnityEngine.Frame.Images);
			Assert.NotEqual(0, map.mapchips_[lamp.parent_.ay_][lamp.parent_.ax_].lightArea_);
			Assert.Equal(0, map.mapchips_[0][map.mapchips_[0].Length - 1].lightArea_);

			UnityEngine.Color dark = map.lightMap_[0][map.lightMap_[0].Length - 1], lit = map.lightMap_[lamp.parent_.ay_][lamp.parent_.ax_];
			Assert.Equal(new[] { 0, 17, 126 }, new[] { (int)Math.Round(dark.r * 255), (int)Math.Round(dark.g * 255), (int)Math.Round(dark.b * 255) });
			Assert.Equal(new[] { Math.Min(255, light[0]), Math.Min(255, 17 + light[1]), Math.Min(255, 126 + light[2]) }, new[] { (int)Math.Round(lit.r * 255), (int)Math.Round(lit.g * 255), (int)Math.Round(lit.b * 255) });
		}

		// 移動: the facility over its own place is in nobody's way (no 置き換え, which would remove it and lose its figures).
		[Fact]
		public void AFacilityBeingMovedIsNotInItsOwnWay()
		{
			AppData ap = NewGame();
			MapChip restaurant = ap.player_.map_.buildAll_.Find(b => b.GetModel().buildHotelType_ == ChipModel.HOTEL_BUILD_TYPE_RESTAURANT).parent_;

			ap.frmGame_.ReplaceMode(restaurant);

			Assert.Empty(ap.player_.map_.BuildArea(restaurant.building_.GetModel(), restaurant.ax_, restaurant.ay_, ap.frmGame_.buildRotate_));	// what GameForm's 置き換え removes
		}

		// Touching the lobby shows the month's information: the guests of this month and the month's profit.
		[Fact]
		public void TheLobbysTouchShowsTheMonthsGuests()
		{
			AppData ap = NewGame();
			Building lobby = ap.player_.map_.buildAll_.Find(b => b.GetModel().type_ == 7 && b.GetModel().buildHotelType_ == ChipModel.HOTEL_BUILD_TYPE_LOBBY);
			ap.player_.count_[Player.COUNT_MONTH_GUEST] = 12;
			ap.player_.count_[Player.COUNT_TOTAL_GUEST] = 345;
			BuildCommand command = new BuildCommand(ap.frmGame_);

			Assert.True(command.Init(lobby.parent_));
			Assert.Equal(12, ((int[])command.buildInfo_[0][1])[1]);
		}

		[Fact]
		public void WorkersSentToTheForestClearItAndTheAreaJoinsThePiste()
		{
			AppData ap = NewGame();
			ap.eventList_[0].ExeEvent();	// the first event of the map opens the development
			MapChip forest = ap.player_.map_.mapchips_[3][9];
			long money = ap.player_.GetMoney();
			int cost = forest.GetDevelopArea().GetCost();
			BuildCommand command = new BuildCommand(ap.frmGame_);
			Assert.True(command.Init(forest));

			ap.player_.EventFlagOn(Player.FLAG_CHAIN_SAW);
			command.command_.Find(c => c.type_ == BuildCommand.TYPE_DEVELOP).func_();
			Assert.Equal(money - cost, ap.player_.GetMoney());
			bool sawing = false;	// the researched チェーンソー cuts the trees
			Frames(ap, 2000, () => (sawing |= ap.player_.workers_.Exists(m => m.workers_.Exists(w => w.workLv_ == 1))) && ap.player_.workers_.Count == 0);

			Assert.True(sawing);
			Assert.Null(forest.GetDevelopArea());
		}

		// A develop area with an uncleared one beside it can be reserved (予約); 開拓 on that one then pays for both and sends
		// the workers, who clear both.
		[Fact]
		public void AReservedDevelopAreaIsClearedWithTheNextOne()
		{
			AppData ap = NewGame();
			ap.eventList_[0].ExeEvent();	// the first event of the map opens the development
			MapChip first = ap.player_.map_.mapchips_[3][9], next = ap.frmGame_.GetDevelopReserveArea(first)[0];
			long money = ap.player_.GetMoney();
			int cost = first.GetDevelopArea().GetCost() + next.GetDevelopArea().GetCost();
			BuildCommand command = new BuildCommand(ap.frmGame_);
			Assert.True(command.Init(first));
			command.command_.Find(c => c.type_ == BuildCommand.TYPE_RESERVE).func_();
			command = ap.frmGame_.buildCommand_ = new BuildCommand(ap.frmGame_);	// as the map's reserving opens it
			Assert.True(command.Init(next));

			command.command_.Find(c => c.type_ == BuildCommand.TYPE_DEVELOP).func_();

			Assert.Equal(money - cost, ap.player_.GetMoney());
			Frames(ap, 8000, () => first.GetDevelopArea() == null && next.GetDevelopArea() == null);
			Assert.Null(first.GetDevelopArea());
			Assert.Null(next.GetDevelopArea());
		}

		[Fact]
		public void TheEntrancesCommandChangesItsDoorAndWallsToTheNextOnes()
		{
			AppData ap = NewGame();
			MapChip entrance = ap.player_.map_.entrance_[0].parent_;
			int door = (int)ap.player_.state_[Player.ST_EXIT_ID];
			BuildCommand command = new BuildCommand(ap.frmGame_);
			Assert.True(command.Init(entrance));

			command.command_.Find(c => c.type_ == BuildCommand.TYPE_MODE_CHANGE).func_();

			int next = (int)ap.player_.state_[Player.ST_EXIT_ID];
			Assert.NotEqual(door, next);
			Assert.Equal(WallDoor.TYPE_DOOR, ap.wallDoorList_[next].type_);
			Assert.Equal(WallDoor.TYPE_IN_WALL, ap.wallDoorList_[(int)ap.player_.state_[Player.ST_IN_DOOR_ID]].type_);	// the walls change with it, each from its own kind
			Assert.Equal(WallDoor.TYPE_OUT_WALL, ap.wallDoorList_[(int)ap.player_.state_[Player.ST_OUT_DOOR_ID]].type_);
		}

		// Entrances are needed one of each way (in, dir 1; out, the others): with two ways out built where the build mode
		// offers them (the lowest, by x 1 and 3), the destruct mode removes one.
		[Fact]
		public void AnEntranceGoesWhileOneOfEachWayStays()
		{
			AppData ap = NewGame();
			Map map = ap.player_.map_;
			ChipModel model = ap.chipModelList_[10];
			ap.frmGame_.DestructChip(map.buildAll_.Find(b => b.foodStock_ != null).parent_, false);	// the restaurant makes room
			MapChip built = null;
			foreach (int x in new[] { 1, 3 }) ap.frmGame_.BuildChip(built = map.GetEntranceBuildPos(model, 0).FindLast(c => c.ax_ == x), model, 1);
			Assert.Equal(2, map.entrance_.FindAll(e => e.dir_ != 1).Count);
			Assert.False(ap.frmGame_.DestructCheck(map.entrance_.Find(e => e.dir_ == 1).parent_));

			Assert.True(ap.frmGame_.DestructCheck(built) && ap.frmGame_.DestructChip(built, true));
			Assert.Equal(2, map.entrance_.Count);
		}

		[Fact]
		public void TheBusStopsAndItsGroupGetsOffAsHotelGuests()
		{
			AppData ap = NewGame();
			for (int i = 0; i < 100 && ap.humans_[1].Size() == 0; i++) ap.player_.AddBus();
			Vehicle bus = (Vehicle)ap.humans_[1].ElementAt(0);
			int group = bus.passenger_[0][0];

			Frames(ap, 2000, () => bus.passenger_.Count == 0 && ap.humans_[1].Size() == 0);

			Assert.Empty(bus.passenger_);
			Assert.Equal(0, ap.humans_[1].Size());
			bool stays = false;
			Frames(ap, 600, () =>
			{
				for (int i = 0; i < ap.humans_[0].Size(); i++)
				{
					HumanCustomer h = ap.humans_[0].ElementAt(i) as HumanCustomer;
					stays |= h != null && h.groupID_ == group && h.lodging_;
				}
				return stays;
			});
			Assert.True(stays);
		}

		[Fact]
		public void AHotelGuestsCheckInEndsTheirReservation()
		{
			AppData ap = NewGame();
			for (int i = 0; i < 100 && ap.humans_[1].Size() == 0; i++) ap.player_.AddBus();
			int group = ((Vehicle)ap.humans_[1].ElementAt(0)).passenger_[0][0];
			HumanCustomer guest = null;

			Frames(ap, 4000, () =>
			{
				for (int i = 0; i < ap.humans_[0].Size(); i++)
				{
					HumanCustomer h = ap.humans_[0].ElementAt(i) as HumanCustomer;
					if (h != null && h.groupID_ == group && !h.lodging_ && h.playSkiInterest_) guest = h;	// no bedroom: the check-in turns them into day guests
				}
				return guest != null;
			});

			Assert.NotNull(guest);
			Assert.False(guest.reserve_);
			Frames(ap, 2000, () => guest.GetBaseChip() != null);
			Assert.Equal(-1, guest.bag_);	// a skier's bag goes in a locker, as a day guest's does
		}

		// A guest of a group staying at the hotel takes the free bed of a room built; each sleep there pays the room's fee,
		// and after the second they leave it for home.
		[Fact]
		public void AHotelGuestTakesTheFreeBedOfABuiltRoom()
		{
			AppData ap = NewGame();
			Map map = ap.player_.map_;
			ChipModel model = Array.Find(ap.chipModelList_, m => m != null && m.type_ == ChipModel.TYPE_HOTEL_BUILD && m.buildHotelType_ == ChipModel.HOTEL_BUILD_TYPE_BEDROOM);
			Assert.Equal(0, model.find_);	// in the build list from the start
			MapChip at = null;
			foreach (MapChip[] line in map.mapchips_) at = at ?? Array.Find(line, c => map.CheckBuild(model, c.ax_, c.ay_, ap.frmGame_.buildRotate_));
			ap.frmGame_.BuildChip(at, model, 1);
			Building room = (Building)at.building_;
			for (int i = 0; i < 100 && ap.humans_[1].Size() == 0; i++) ap.player_.AddBus();
			int group = ((Vehicle)ap.humans_[1].ElementAt(0)).passenger_[0][0];

			Frames(ap, 4000, () => room.visitHuman_[0] != null);

			HumanCustomer guest = room.visitHuman_[0];
			Assert.True(guest.groupID_ == group && guest.lodging_);
			Assert.Equal(0, guest.roomBedIndex_);

			// each sleep pays the room's fee; after the second they leave for home, and the bed is free again
			Frames(ap, 40000, () => room.visitHuman_[0] != guest);
			Assert.Equal(2, guest.sleepCount_);
			Assert.Equal(2 * room.GetVisitFee(), room.monthlyProfit_);
			Assert.Null(room.visitHuman_[0]);
			Assert.Equal(-1, guest.roomAx_);
		}

		// Each place's chance is its rate over the best one's (ChoiceBuild), so the liked shop is chosen most.
		[Fact]
		public void ACustomerChoosesTheShopTheyLikeMoreOftenThanOneTheyDoNot()
		{
			AppData ap = NewGame();
			Map map = ap.player_.map_;
			List<MapChip> free = new List<MapChip>();
			foreach (MapChip[] line in map.mapchips_) free.AddRange(Array.FindAll(line, c => map.CheckBuild(ap.chipModelList_[16], c.ax_, c.ay_, ap.frmGame_.buildRotate_)));
			List<Building> shops = new List<Building>();
			foreach (MapChip at in new MapChip[] { free[0], free[free.Count - 1] })
			{
				ap.frmGame_.BuildChip(at, ap.chipModelList_[16], 1);
				shops.Add((Building)at.building_);
			}
			Frames(ap, 2, () => false);	// the shops open
			HumanCustomer h = new HumanCustomer(ap.customerList_[0], HumanCustomer.TYPE_CUSTOMER);
			h.SetMap(map);
			shops[0].interest_[h.GetModel().age_][h.GetModel().gender_] = 100;
			shops[1].interest_[h.GetModel().age_][h.GetModel().gender_] = 1;
			System.Reflection.MethodInfo choice = typeof(HumanCustomer).GetMethod("ChoiceBuild", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			int[] chosen = new int[2];
			for (int n = 0; n < 1000; n++)
			{
				h.ClearScript();
				if (!(bool)choice.Invoke(h, new object[] { new List<Building>(shops) })) continue;
				int[] go = h.GetFirstScript();
				chosen[go[1] == shops[0].parent_.ax_ && go[2] == shops[0].parent_.ay_ ? 0 : 1]++;
			}

			Assert.True(chosen[1] * 3 < chosen[0], chosen[0] + " : " + chosen[1]);
		}

		[Fact]
		public void EveryGuestShortOfMoneyWithNoCashMachineIsCounted()
		{
			AppData ap = NewGame();
			Map map = ap.player_.map_;
			for (int n = 0; n < 2; n++)
			{
				HumanCustomer h = new HumanCustomer(ap.customerList_[0], HumanCustomer.TYPE_CUSTOMER);
				h.SetMap(map);
				h.SetPosition(map.entrance_[0].parent_.GetCellCenter(), 2);
				h.money_ = 0;
				h.playSkiInterest_ = true;
				h.Control(0);
			}

			Assert.Equal(2, ap.player_.fewMoneyCustomer_.Count);
		}

		// The season's result then ranks the resort's popularity and mood as the winter left them.
		[Fact]
		public void TheLastWinterMonthEndingTurnsTheSeasonToSpringWithItsPictures()
		{
			AppData ap = NewGame();
			ap.save_.ints[AppData.SAVEI_MONTH] = 4;
			ap.save_.ints[AppData.SAVEI_SEC] = 60 * 60 * 24 - 2;
			ap.frmGame_.ProgressTime(1, 0);
			Assert.True(ap.IsSkiSeason());
			bririlin.unity.ui.ResourceManager winter = ap.resSeason_;
			long[] score = { ap.player_.map_.popular_, ap.player_.map_.mood_ };
			Assert.True(0 < score[0] && 0 < score[1]);

			ap.frmGame_.ProgressTime(1, 0);

			Assert.Equal(0, ap.GetSeason());
			Assert.False(ap.IsSkiSeason());
			Assert.NotSame(winter, ap.resSeason_);
			Assert.Equal(score, new[] { ap.player_.seasonInfo.GetValue(Ranking.TYPE_POPULAR), ap.player_.seasonInfo.GetValue(Ranking.TYPE_MOOD) });
		}

		// Out of the ski season a month's end calls a volunteer through the rental shop's clerk, then closes the month.
		[Fact]
		public void ASummerMonthEndingCallsTheRentalClerkAndClosesTheMonth()
		{
			AppData ap = NewGame();
			Building rental = ap.player_.map_.hotelBuildTypes_[ChipModel.HOTEL_BUILD_TYPE_RENTAL][0];
			Assert.Equal(3, Assert.Single(rental.clerks_).modelID_);	// レンタル係
			ap.save_.ints[AppData.SAVEI_MONTH] = 7;
			ap.save_.ints[AppData.SAVEI_SEC] = 60 * 60 * 24 - 1;
			ap.player_.count_[1] = 5;	// the month's guests

			ap.frmGame_.ProgressTime(1, 0);

			List<int[]> script = (List<int[]>)typeof(form.GameForm).GetField("script_", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ap.frmGame_);
			Assert.Contains(script, c => c[0] == 1 && c[1] == 21 && c[2] == 3 && c[3] == 3);	// the volunteer's event, at the clerk
			Assert.Equal(new[] { 0, 5 }, new[] { ap.player_.count_[1], ap.player_.count_[5] });
		}

		[Fact]
		public void TheFirstNightHourWithALiftStandingOpensNightSkiing()
		{
			AppData ap = NewGame();
			ap.save_.ints[AppData.SAVEI_SEC] = 60 * 60 * 19 - 1;
			Assert.False(ap.player_.CheckEventFlag(Player.FLAG_OPEN_NIGHT));

			ap.frmGame_.ProgressTime(1, 0);

			Assert.True(ap.player_.CheckEventFlag(Player.FLAG_OPEN_NIGHT));
		}

		// A lift leads up only to lifts whose tops stand higher: a second lift built with its station by the first lift's top
		// and its top by the first's does not make the two each other's way up, and a beginner's search for a lift ends.
		// Its ムード counts in the resort's.
		[Fact]
		public void LiftsLeadUpOnlyToHigherTopsAndCountInTheMood()
		{
			AppData ap = NewGame();
			Map map = ap.player_.map_;
			LiftSet second = LiftSet.UnPack(map, "3\t3\t11\t8\t1\t3\t6\t7\t1\t3\t3\t7\t1");	// station (11,8), pillar (6,7), top (3,7)
			second.AdjustShaftHead();
			second.UpdateLiftRoot();
			map.liftSet_.Add(second);
			map.UpdataMapInfo();
			Assert.Equal(map.GetLiftMood() + map.buildAll_.ConvertAll(b => b.GetPisteMood()).Sum(), map.mood_);	// the resort's ムード counts each lift's
			Assert.True(second.GetMood() > 0);

			foreach (LiftSet lift in map.liftSet_) foreach (LiftSet up in lift.riseLink_) Assert.DoesNotContain(lift, up.riseLink_);
			foreach (LiftSet lift in map.liftSet_) lift.CheckRank(0);
		}

		// A skier heading for the top of a chain A -> B -> C starts at its bottom lift A, whichever search ran before.
		[Fact]
		public void TheWayToATopLiftStartsAtTheChainsBottomLift()
		{
			Map map = NewGame().player_.map_;
			int h = map.mapchips_.Length;
			Func<int, MapChip> row = y => map.mapchips_[y][map.mapchips_[y].Length / 2];
			Func<int, LiftSet> lift = y =>
			{
				LiftSet set = new LiftSet { liftLink_ = new[] { new List<LiftSet>(), new List<LiftSet>() } };
				set.node_.Add(new LiftSet.Node(row(y), set));
				set.node_.Add(new LiftSet.Node(row(y - 4), set));
				return set;
			};
			LiftSet a = lift(h - 2), b = lift(h - 7), c = lift(h - 12);
			a.riseLink_.Add(b); b.downLink_.Add(a); b.riseLink_.Add(c); c.downLink_.Add(b);
			map.liftSet_.AddRange(new[] { a, b, c });

			Assert.Same(a, c.GetLink()[0]);
			Assert.Same(a, b.GetLink()[0]);
			Assert.Same(a, c.GetLink()[0]);	// again, after the search from b

			// a skier's rank that only the top of the lift right above reaches still finds the bottom lift
			LiftSet low = lift(h - 2), high = lift(h - 7);
			high.node_[1] = new LiftSet.Node(map.mapchips_[0][0], high);	// the map's top corner
			low.node_[1] = new LiftSet.Node(row(h - 1), low);
			low.riseLink_.Add(high);
			int rank = high.node_[1].parent_.GetElevationRank();
			Assert.True(1 < rank - low.node_[1].parent_.GetElevationRank());
			Assert.True(low.CheckRank(rank));
		}

		// Removing a lift sends home everyone riding it, two to a chair as well.
		[Fact]
		public void RemovingALiftSendsHomeEveryoneRidingIt()
		{
			AppData ap = NewGame();
			Map map = ap.player_.map_;
			LiftSet lift = map.liftSet_[0];
			for (int i = 0; i < 8; i++)
			{
				HumanCustomer skier = new HumanCustomer(ap.customerList_[0]) { ticket_ = true, wearEquip_ = 0 };
				skier.SetMap(map);
				skier.SetPosition(map.GetCellCenter(7, 11), 2);
				skier.equip_[0] = Array.Find(ap.skiList_, s => s != null && s.type_ == 0).id_;
				ap.humans_[0].Add(skier);
				skier.GoLifts();
			}
			Frames(ap, 3000, () => lift.lift_.Exists(chair => 2 <= chair.humans_.Count));
			List<HumanCustomer> riders = new List<HumanCustomer>();
			foreach (LiftSet.Lift chair in lift.lift_) riders.AddRange(chair.humans_);
			Assert.True(2 <= riders.Count);

			ap.frmGame_.DestructChip(lift.parent_, false);

			Assert.All(riders, h => Assert.Equal(HumanCustomer.LIFT_STATE_NONE, h.liftState_));
		}

		// はじめの一歩 asks for 1,000,000Ｇ saved, にぎわうホテル for a guest room, 記念日 the second year: each hour's check
		// meets none in a new game.
		[Fact]
		public void AchievementsAreMetOnlyWhenTheirTermsHold()
		{
			AppData ap = NewGame();
			ap.player_.updateDatasFlag_ = true;	// the map counts its buildings for the terms each frame before the clock moves
			ap.player_.UpdateDatas();
			ap.frmGame_.ProgressTime(1, 0);
			Assert.Equal(new sbyte[] { 1, 1, 1 }, new[] { ap.achieveList_[0].clear_, ap.achieveList_[1].clear_, ap.achieveList_[2].clear_ });

			ap.player_.AddMoney(Player.MONEY_TYPE_OTHER, 1000000 - ap.player_.GetMoney());
			ap.save_.ints[1] = 2;
			ap.frmGame_.ProgressTime(1, 0);
			Assert.Equal(0, ap.achieveList_[0].clear_);
			Assert.Equal(0, ap.achieveList_[2].clear_);
			int popups = ap.player_.achievePopup_.Count;
			ap.frmGame_.ProgressTime(1, 0);
			Assert.Equal(popups, ap.player_.achievePopup_.Count);	// met once, told once
		}

		// A guest touched on the map: its command's 情報 (BuildCommand.cs:385, CreateCustomerDetail) shows that guest's name and purse.
		[Fact]
		public void AGuestTouchedOnTheMapShowsTheirNameAndMoney()
		{
			AppData ap = NewGame();
			HumanCustomer guest = null;
			Frames(ap, 2000, () => (guest = Walkers(ap).Find(h => h.school_ == null && 0 < h.money_)) != null);
			form.FormManager forms = form.FormManager.GetInstance();
			forms.ChangeCurrentForm(ap.frmGame_, false);
			try {
				BuildCommand command = new BuildCommand(ap.frmGame_);
				Assert.True(command.Init(guest));

				command.command_.Find(c => c.type_ == BuildCommand.TYPE_INFO).func_();
				MenuTests.Frame();
				MenuTests.Frame();

				Assert.Contains(UnityEngine.Frame.Texts, t => t.text == guest.GetModel().name_);
				Assert.Contains(UnityEngine.Frame.Pictures, t => t.text == "$" + AppData.CommaSeparate(guest.money_));	// the number font's money sign
			} finally {
				forms.ChangeCurrentForm(ap.frmTitle_, false);	// the title again, as the other tests start from it
			}
		}

		// A guest's balloon stands over their head (28 above the point they are drawn at, where DrawOpt puts their gauges),
		// its text clear of the tail (5) that points down at it.
		[Fact]
		public void AGuestsBalloonStandsOverTheirHead()
		{
			AppData ap = NewGame();
			HumanCustomer guest = null;
			Frames(ap, 2000, () => (guest = Walkers(ap).Find(h => h.slowBalloon_ == -1)) != null);
			guest.SetFukidashi(BalloonData.LIFT_RIDE, 100, true);
			UnityEngine.Frame.Begin();
			guest.DrawOpt(new bririlin.unity.ui.Graphics(), 0, 0);

			UnityEngine.Frame.Text balloon = UnityEngine.Frame.Texts.Find(t => t.text == ap.fukidashiList_[BalloonData.LIFT_RIDE].text_);
			Assert.NotNull(balloon.text);
			Assert.True(balloon.y + 10 <= guest.GetDrawPos()[1] - 28 - 5, balloon.y + " over " + guest.GetDrawPos()[1]);
		}

		// The map's ｾｰﾌﾞ (left soft key, GameForm.cs:1274) saves the game in its slot: the slot's date is set, and loading
		// the slot gives back the money saved.
		[Fact]
		public void TheMapsSaveKeySavesTheGameToLoadAsItWas()
		{
			AppData ap = NewGame();
			form.FormManager forms = form.FormManager.GetInstance();
			forms.ChangeCurrentForm(ap.frmGame_, false);
			try {
				MenuTests.TalksTurnedOver(ap);
				ap.player_.AddMoney(Player.MONEY_TYPE_OTHER, 1234);
				long money = ap.player_.GetMoney();
				int slot = ap.sysSave_.ints[AppData.SYSSAVEI_CURRENT_SAVE];
				ap.sysSave_.ints[AppData.SYSSAVEI_SAVE1_DATE + slot] = -1;

				MenuTests.Press(UnityEngine.KeyCode.Escape);
				Assert.Equal(form.SubForm.TYPE_SAVE, ((form.SubForm)forms.GetTopForm()).type_);
				Assert.True(MenuTests.PressUntil(() => forms.GetTopForm() == ap.frmGame_));

				Assert.NotEqual(-1, ap.sysSave_.ints[AppData.SYSSAVEI_SAVE1_DATE + slot]);
				ap.NewGame(0, string.Empty, false, 0, false, null, 0);
				ap.LoadGame(slot, false);
				Assert.Equal(money, ap.player_.GetMoney());
			} finally {
				forms.ChangeCurrentForm(ap.frmTitle_, false);	// the title again, as the other tests start from it
			}
		}

		// A save that cannot be written says so, not that it is done.
		[Fact]
		public void ASaveThatCannotBeWrittenSaysSo()
		{
			AppData ap = NewGame();
			form.FormManager forms = form.FormManager.GetInstance();
			forms.ChangeCurrentForm(ap.frmGame_, false);
			int slot = ap.sysSave_.ints[AppData.SYSSAVEI_CURRENT_SAVE];
			string record = System.IO.Path.Combine(bririlin.unity.io.PathKit.GetDataPath(), "rs", "0" + (1 + slot).ToString("D3"));
			byte[] saved = System.IO.File.ReadAllBytes(record);
			System.IO.File.Delete(record);
			System.IO.Directory.CreateDirectory(record);	// where the slot's record would be written
			try {
				MenuTests.TalksTurnedOver(ap);
				MenuTests.Press(UnityEngine.KeyCode.Escape);
				form.SubForm save = (form.SubForm)forms.GetTopForm();
				string saving = save.text_;
				for (int f = 0; f < 20 && save.text_ == saving; f++) MenuTests.Frame();

				Assert.StartsWith(form.MyFormBase.LT("セーブに失敗しました【<0>】<1>", ap.saveErrLine_ + "\t"), save.text_);
			} finally {
				System.IO.Directory.Delete(record);
				System.IO.File.WriteAllBytes(record, saved);
				forms.ChangeCurrentForm(ap.frmTitle_, false);
			}
		}

		// Two fingers on a surface: the one the first went down on gets the change of their distance.
		class Pad : SurfaceBase
		{
			public float pinch_;
			protected override void OnTouchEvent(TouchEvent e) { if (e.type == TouchEvent.PINCH) pinch_ += e.pinch; }
		}

		[Fact]
		public void SpreadingTwoFingersPinchesTheSurfaceTheFirstTouched()
		{
			SurfaceManagerBase manager = new SurfaceManagerBase();
			Pad pad = new Pad();
			pad.SetSize(240, 360);
			pad.SetScaleRatio(50);
			pad.AddTouchComponent(17, 0, 0, 480, 720, 0, TouchOption.Drag(1, 1));
			manager.surfaceList_.Add(pad);

			manager.UpdateTouch(true, 100, 100);
			manager.UpdatePinch(true, 100, 100, 120, 100);
			manager.UpdatePinch(true, 90, 100, 150, 100);

			Assert.Equal(80f, pad.pinch_);
		}
	}
}
