using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Xunit;
using bririlin.unity.ui;
using data;
using game;
using game.map;
using main;

namespace Program.Tests
{
	// The map needs the game's data: the application boots as the player starts it, then a new game begins.
	public class MapTests
	{
		static readonly Lazy<AppData> game_ = new Lazy<AppData>(() =>
		{
			UnityEngine.Application.persistentDataPath = System.IO.Path.Combine(StartTests.Temp, "maptests-" + Guid.NewGuid());
			new UnityEngine.GameObject("Main").AddComponent(typeof(Main));
			for (int f = 0; f < 2000 && !(IApplication.GetCurrentApp().GetFormManager().GetTopForm() is form.TitleForm); f++)
			{
				UnityEngine.MonoBehaviour.StartNew();
				UnityEngine.MonoBehaviour.SendToAll("Update");
				UnityEngine.MonoBehaviour.StepCoroutines();
				System.Threading.Thread.Sleep(5);
			}
			AppData ap = AppData.GetInstance();
			ap.NewGame(0, string.Empty, false, 0, false, null, 0);
			return ap;
		});

		// w x h chips of one base type, without ground; walls = cells with base type NONE
		static Map MakeMap(int w, int h, int baseType, params int[] walls)
		{
			_ = game_.Value;	// UpdataMapInfo reads the game's clock
			StringBuilder sb = new StringBuilder(w + "\t" + h + "\n");
			for (int y = 0; y < h; y++)
			{
				List<string> row = new List<string>();
				for (int x = 0; x < w; x++)
				{
					bool wall = false;
					for (int i = 0; i + 1 < walls.Length; i += 2)
					{
						wall |= walls[i] == x && walls[i + 1] == y;
					}
					row.Add((wall ? MapChip.BASE_TYPE_NONE : baseType) + "\t-1\t-1");
				}
				sb.Append(string.Join("\t", row)).Append('\n');
			}
			Map map = new Map();
			map.UnPack(sb.ToString());
			map.UpdataMapInfo();
			return map;
		}

		static ChipModel Model(int type, int hotelType, int size)
		{
			return Array.Find(game_.Value.chipModelList_, m => m != null && m.type_ == type && m.buildHotelType_ == hotelType && m.width_ == size && m.height_ == size && m.buildCost_ > 0);
		}

		[Fact]
		public void BuildingOccupiesItsCells()
		{
			Map map = MakeMap(6, 6, MapChip.BASE_TYPE_HOTEL);
			ChipModel model = new ChipModel();
			model.type_ = ChipModel.TYPE_HOTEL_BUILD;
			model.width_ = 2;
			model.height_ = 2;
			Assert.True(map.CheckBuild(model, 3, 3, 1));

			LiftSet.Node node = new LiftSet.Node(map.mapchips_[3][3], new LiftSet());
			node.SetArea(map, 2, 2, false);

			Assert.Same(node, map.mapchips_[2][2].building_);
			Assert.False(map.CheckBuild(model, 3, 3, 1));
			Assert.False(map.CheckBuild(model, 2, 2, 1));
			Assert.True(map.CheckBuild(model, 5, 5, 1));
		}

		[Fact]
		public void CustomerWalksAroundAWallToTheShopAndTakesItsPlace()
		{
			AppData ap = game_.Value;
			ChipModel shop = Model(ChipModel.TYPE_HOTEL_BUILD, ChipModel.HOTEL_BUILD_TYPE_TICKET, 1);
			// wall on column 2 except row 4; the shop at (4, 0)
			Map map = MakeMap(5, 5, MapChip.BASE_TYPE_HOTEL, 2, 0, 2, 1, 2, 2, 2, 3);
			map.mapchips_[0][4].Build(shop.id_, 1, 1);
			map.UpdataMapInfo();
			Building building = (Building)map.mapchips_[0][4].building_;
			HumanCustomer h = new HumanCustomer(ap.customerList_[0]);
			h.SetMap(map);
			h.SetPosition(map.GetCellCenter(0, 0), 2);
			ap.humans_[0].Add(h);

			h.GoBuild(map.mapchips_[0][4]);
			for (int i = 0; i < 3000 && building.visitHuman_[0] != h; i++)
			{
				h.UpdateStart(0);
				h.UpdateEnd();
				int[] cell = map.GetCellLocation(h.x_, h.y_);
				Assert.False(cell[0] == 2 && cell[1] < 4);
			}

			Assert.Same(h, building.visitHuman_[0]);
			Assert.Equal(new[] { 4, 0 }, map.GetCellLocation(h.x_, h.y_));
			Assert.Equal(HumanCustomer.SCR_VISIT_BUILD, h.GetFirstScriptID());

			// a sponsor under contract for this shop counts the visit when the customer is done
			Sponsor sponsor = ap.sponsorList_[0];
			int[] builds = sponsor.builds_;
			sponsor.builds_ = new[] { shop.id_ };
			sponsor.contractBuildVisit_ = 0;
			ap.player_.contractSponsor_.Add(sponsor);
			for (int i = 0; i < 3000 && building.visitHuman_[0] == h; i++)
			{
				h.UpdateStart(0);
				h.UpdateEnd();
			}
			ap.player_.contractSponsor_.Remove(sponsor);
			sponsor.builds_ = builds;
			Assert.Equal(1, sponsor.contractBuildVisit_);
		}

		[Fact]
		public void AFacilityWalledOffFromTheEntranceIsADeadEnd()
		{
			AppData ap = game_.Value;
			ChipModel shop = Model(ChipModel.TYPE_HOTEL_BUILD, ChipModel.HOTEL_BUILD_TYPE_TICKET, 1);
			ChipModel door = Array.Find(ap.chipModelList_, m => m != null && m.type_ == ChipModel.TYPE_ENTRANCE);
			foreach (bool gap in new[] { true, false })
			{
				// wall on column 2, open at row 4 or not; the entrance (2x2) at (1, 4), the shop at (4, 0)
				Map map = MakeMap(5, 5, MapChip.BASE_TYPE_HOTEL, 2, 0, 2, 1, 2, 2, 2, 3, 2, gap ? 9 : 4);
				map.mapchips_[4][1].Build(door.id_, 1, 1);
				map.mapchips_[0][4].Build(shop.id_, 1, 1);
				map.UpdataMapInfo();
				Assert.Equal(!gap, ((Building)map.mapchips_[0][4].building_).noWay_);
			}
		}

		[Fact]
		public void NeighboursFormCombosAndFoundSpots()
		{
			AppData ap = game_.Value;
			BuildCombo combo = ap.buildComboList_[0];
			Spot spot = ap.spotList_[0];
			Map map = MakeMap(12, 12, MapChip.BASE_TYPE_HOTEL);
			map.mapchips_[1][1].Build(combo.targetA_[0], 1, 1);
			map.mapchips_[11][11].Build(combo.targetB_[0], 1, 1);
			map.mapchips_[8][4].Build(spot.chips_[0][0], 1, 1);	// a restaurant, with a bench below it (展望台)
			map.mapchips_[10][4].Build(spot.chips_[1][0], 1, 1);
			map.UpdataMapInfo();
			Building room = (Building)map.mapchips_[1][1].building_;
			Building restaurant = (Building)map.mapchips_[8][4].building_;
			Assert.Empty(room.buildCombo_);
			Assert.Empty(restaurant.buildSpot_);	// not found yet

			map.mapchips_[3][3].Build(combo.targetB_[0], 1, 1);	// two cells from the room
			spot.find_ = 0;
			map.UpdataMapInfo();

			object[] c = Assert.Single(room.buildCombo_);
			Assert.Same(combo, c[0]);
			Assert.Equal(combo.targetB_[0], ((ChipModel)c[1]).id_);
			Assert.Same(spot, Assert.Single(restaurant.buildSpot_));
			Assert.True(spot.active_);
			spot.find_ = 1;
		}

		[Fact]
		public void AFacilityServingFoodIsAmongThePlacesTheHungryChooseFrom()
		{
			ChipModel restaurant = Array.Find(game_.Value.chipModelList_, m => m != null && m.CheckHealType(ChipModel.BUILD_FOOD));
			Map map = MakeMap(4, 4, MapChip.BASE_TYPE_HOTEL);
			map.mapchips_[1][1].Build(restaurant.id_, 1, 1);
			map.UpdataMapInfo();

			// HumanCustomer picks from hotelHealTypes_[i] for i = {tired, hungry, thirsty}
			Assert.Contains((Building)map.mapchips_[1][1].building_, map.hotelHealTypes_[1]);
		}

		[Fact]
		public void WorkersFinishingAnAreaOpenItsWholeBlock()
		{
			_ = game_.Value;
			Map map = Map.CreateMap("map_0.map");
			int bx = map.developData_[0].ax_ / 3, by = map.developData_[0].ay_ / 3;

			map.RemoveDevelopData(map.mapchips_[by * 3 + 1][bx * 3 + 1]);	// the chip the player chose

			for (int y = by * 3; y < by * 3 + 3; y++)
			{
				for (int x = bx * 3; x < bx * 3 + 3; x++) Assert.Null(map.mapchips_[y][x].GetDevelopArea());
			}
			Assert.DoesNotContain(map.developData_, d => d.ax_ / 3 == bx && d.ay_ / 3 == by);
		}

		[Fact]
		public void AChipsElevationStaysPutAsTheMapIsUpdated()
		{
			Map map = MakeMap(6, 6, MapChip.BASE_TYPE_PISTE);
			int elevation = map.mapchips_[5][5].GetElevation();

			map.UpdataMapInfo();
			map.UpdataMapInfo();

			Assert.Equal(elevation, map.mapchips_[5][5].GetElevation());
		}

		[Fact]
		public void BuildingAFacilityChargesItsCostAndOccupiesItsCell()
		{
			AppData ap = game_.Value;
			Map map = ap.player_.map_;
			ChipModel model = Model(ChipModel.TYPE_HOTEL_BUILD, ChipModel.HOTEL_BUILD_TYPE_LOCKER, 1);
			MapChip at = null;
			foreach (MapChip[] line in map.mapchips_)
			{
				at = at ?? Array.Find(line, c => map.CheckBuild(model, c.ax_, c.ay_, ap.frmGame_.buildRotate_));
			}
			long money = ap.player_.GetMoney();

			ap.frmGame_.BuildChip(at, model);

			Assert.Equal(money - model.buildCost_, ap.player_.GetMoney());
			Building b = (Building)at.building_;
			Assert.Same(model, b.GetModel());
			Assert.Contains(b, map.buildAll_);
		}

		// A facility that costs materials (the night light: stone) is refused without them and takes them when built.
		[Fact]
		public void AFacilityThatCostsMaterialsNeedsThemAndTakesThem()
		{
			AppData ap = game_.Value;
			Map map = ap.player_.map_;
			ChipModel light = ap.chipModelList_[19];
			Harvest stone = ap.harvestList_[light.buildCostHarvest_[0][0]];
			MapChip at = null;
			foreach (MapChip[] line in map.mapchips_)
			{
				at = at ?? Array.Find(line, c => map.CheckBuild(light, c.ax_, c.ay_, ap.frmGame_.buildRotate_) && map.BuildArea(light, c.ax_, c.ay_, ap.frmGame_.buildRotate_).Count == 0);
			}
			stone.Add(-stone.GetNum());
			Assert.True(ap.frmGame_.BuildCheck(map, light, at));	// refused: 石材が足りません

			stone.Add(light.buildCostHarvest_[0][1]);
			Assert.False(ap.frmGame_.BuildCheck(map, light, at));
			ap.frmGame_.BuildChip(at, light);
			Assert.Equal(0, stone.GetNum());
		}

		[Fact]
		public void AMonthPassingPaysTheRunningCosts()
		{
			AppData ap = game_.Value;
			Map map = ap.player_.map_;
			// every facility's monthly cost, what the lifts ran up, and the lifts' share for the month's last hour
			map.liftRunningCost_ += 100;
			int cost = map.liftRunningCost_;
			foreach (Building b in map.buildAll_) cost += b.GetModel().GetRunningCost();
			foreach (LiftSet l in map.liftSet_) cost += (int)(l.GetRunningCost() / 24f + 0.5f);
			long money = ap.player_.GetMoney();
			int month = ap.save_.ints[2];
			ap.save_.ints[3] = 60 * 60 * 24 - 1;

			ap.frmGame_.ProgressTime(1, 0);

			Assert.Equal(month + 1, ap.save_.ints[2]);
			Assert.Equal(money - cost, ap.player_.GetMoney());
			Assert.Equal(cost, ap.player_.moneyTable_[Player.MONEY_TYPE_RUNNING][Player.MONEY_MONTH][1]);
			Assert.Equal(0, map.liftRunningCost_);	// settled: the next month starts from nothing
			for (int f = 0; f < 60; f++) ap.player_.ProMonthlyReport();	// 月間報告 come in and opened, as the map's frames bring it
			UnityEngine.Frame.Begin();
			ap.player_.DrawMonthlyReport(new bririlin.unity.ui.Graphics(), 240, 0);
			Assert.Contains(UnityEngine.Frame.Texts, t => t.text.Contains(ext.util.Lib.CommaMoney(cost)));	// its 維持費
		}

		// The map's static layer, drawn once and moved as the view scrolls, holds the whole map, not only the chips in view.
		[Fact]
		public void TheMapsStaticLayerHoldsEveryChip()
		{
			Map map = game_.Value.player_.map_;
			int grounds = 0;
			foreach (MapChip[] row in map.mapchips_) foreach (MapChip chip in row) if (chip.groundID_ >= 0) grounds++;
			UnityEngine.Frame.Begin();

			map.DrawOffScreen(Canvas.GetInstance().GetGraphics(), 0, 0, 0, 0, 0, 0);

			Assert.True(grounds <= UnityEngine.Frame.Images, UnityEngine.Frame.Images + " of " + grounds);
		}

		// The hotel's entrance is laid under the people with the resort's door design (MapChip.DrawUnder finds its door part).
		[Fact]
		public void TheEntranceIsLaidWithTheResortsDoor()
		{
			MapChip entrance = game_.Value.player_.map_.entrance_[0].parent_;
			UnityEngine.Frame.Begin();

			entrance.DrawUnder(Canvas.GetInstance().GetGraphics(), 0, 0);

			Assert.Equal(1, UnityEngine.Frame.Images);
		}

		// The frame around chosen chips (a facility, a develop area, a placing) has a corner at each of its four corners.
		[Fact]
		public void TheFrameAroundChosenChipsHasFourCorners()
		{
			MethodInfo frame = typeof(form.GameForm).GetMethod("DrawChipFrame", BindingFlags.NonPublic | BindingFlags.Instance, null,
				new[] { typeof(Graphics), typeof(int), typeof(int), typeof(int), typeof(int), typeof(int), typeof(int), typeof(bool), typeof(bool), typeof(bool) }, null);
			form.GameForm game = game_.Value.frmGame_;	// the boot's frames before the count
			UnityEngine.Frame.Begin();

			frame.Invoke(game, new object[] { Canvas.GetInstance().GetGraphics(), 10, 10, 2, 2, 0, 0, true, false, false });

			Assert.Equal(4, UnityEngine.Frame.Images);
		}

		// Pictures drawn by their parts' kinds: a guest with their face on and what they carry, a skier with their skis,
		// a night light with its glow.
		[Fact]
		public void PartsOfAPictureAreDrawnByTheirKinds()
		{
			AppData ap = game_.Value;
			Graphics g = Canvas.GetInstance().GetGraphics();
			UnityEngine.Frame.Begin();
			ap.customerList_[0].DrawBody(g, 60, 60, 2, 0);
			Assert.Equal(2, UnityEngine.Frame.Images);	// the body, the head
			UnityEngine.Frame.Begin();
			ap.customerList_[0].DrawBody(g, 60, 60, 2, 0, 1, -1, ap.foodList_[0], null, -1, 0, new List<int> { 0 });
			Assert.Equal(4, UnityEngine.Frame.Images);	// and the food bought, the harvest picked

			int[] equip = { Array.FindIndex(ap.skiList_, s => s != null && s.type_ == Ski.TYPE_SKI), -1, -1, -1, Array.FindIndex(ap.skiList_, s => s != null && s.type_ == Ski.TYPE_WEAR), -1, -1, -1 };
			UnityEngine.Frame.Begin();
			ap.customerList_[0].DrawWear(g, 60, 60, 2, 0, equip);
			Assert.Equal(3, UnityEngine.Frame.Images);	// the wear, the head, the skis

			ChipModel lamp = Array.Find(ap.chipModelList_, m => m != null && m.type_ == ChipModel.TYPE_PISTE_BUILD && m.pisteLight_ == 0);
			UnityEngine.Frame.Begin();
			lamp.DrawSample(g, 50, 50, 1, 2);
			Assert.Equal(2, UnityEngine.Frame.Images);	// the lamp, its glow

			UnityEngine.Frame.Begin();
			for (int side = 0; side < 4; side++) ap.resGame_.DrawSeb(g, 50, 50, 55, 0, side);	// placing a hotel facility: the arrow on each open entrance, a part a side
			Assert.Equal(4, UnityEngine.Frame.Images);
		}

		[Fact]
		public void ALiftStationNeedsRoomForItsPillarBesideIt()
		{
			Map map = MakeMap(12, 12, MapChip.BASE_TYPE_PISTE);
			int w = game_.Value.chipModelList_[4].width_;	// the station; its first pillar stands MARGIN chips to its left
			Assert.Empty(form.GameForm.GetLiftSetPos(map, map.mapchips_[5][w - 1], new LiftSet(map), false, false));
			Assert.Single(form.GameForm.GetLiftSetPos(map, map.mapchips_[5][w + LiftSet.Node.MARGIN], new LiftSet(map), false, false));

			// Off the map (no chip) there is no place for the first station; with it placed, the next place comes from it.
			Assert.Empty(form.GameForm.GetLiftSetPos(map, null, new LiftSet(map), false, false));
			LiftSet lift = new LiftSet(map);
			lift.node_.Add(new LiftSet.Node(map.mapchips_[5][w + LiftSet.Node.MARGIN], lift));
			Assert.Single(form.GameForm.GetLiftSetPos(map, null, lift, false, false, false));
		}

		// What a facility holds (its clerks) is drawn before a facility standing in front of it in its row: the building's
		// depth passed on to its objects carries no y, each adds its own.
		[Fact]
		public void AFacilitysClerkIsDrawnBeforeTheFacilityInFrontOfIt()
		{
			AppData ap = game_.Value;
			ap.NewGame(0, string.Empty, false, 0, false, null, 0);
			Map map = ap.player_.map_;
			map.drawChipCount_ = 0;
			map.drawChips_ = new int[map.GetWidthNum() * map.GetHeightNum()][];
			for (int y = 0; y < map.GetHeightNum(); y++) for (int x = 0; x < map.GetWidthNum(); x++) map.drawChips_[map.drawChipCount_++] = new[] { x, y };
			map.RegistZSort(0, 0);
			BindingFlags own = BindingFlags.NonPublic | BindingFlags.Instance;
			int n = ((int[])typeof(AppData).GetField("gameObjectSize_", own).GetValue(ap))[AppData.ZLIST_NORMAL];
			System.Collections.IList list = (System.Collections.IList)((Array)typeof(AppData).GetField("gameObjects_", own).GetValue(ap)).GetValue(AppData.ZLIST_NORMAL);
			Dictionary<object, int> depth = new Dictionary<object, int>();
			for (int i = 0; i < n; i++)
			{
				object o = list[i].GetType().GetField("obj").GetValue(list[i]);
				if (o != null) depth[o] = ((int[])list[i].GetType().GetField("p").GetValue(list[i]))[AppData.GOBJP_DEPTH];
			}
			int pairs = 0;
			foreach (Building back in map.buildAll_)
			{
				foreach (Building front in map.buildAll_)
				{
					if (front.parent_.ay_ != back.parent_.ay_ || front.parent_.ax_ < back.parent_.ax_ + back.width_ || back.clerks_.Count == 0) continue;
					pairs++;
					Assert.All(back.clerks_, c => Assert.True(depth[c] < depth[front], back.GetModel().name_ + " " + front.GetModel().name_));
				}
			}
			Assert.NotEqual(0, pairs);
		}
	}
}
