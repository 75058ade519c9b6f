using System;
using System.Collections.Generic;
using System.Reflection;
using data;
using form;
using game.map;
using game.race;
using main;
using UnityEngine;
using bririlin.unity.graphics;
using bririlin.unity.ui;
using Xunit;

namespace Program.Tests
{
	// Rallies of the booted game: the entry, the race run to its end and the error report's release gate.
	public class RaceTests : IClassFixture<StartTests.Boot>
	{
		// One frame with key held during it.
		static void Frame(KeyCode key = KeyCode.None)
		{
			if (key != KeyCode.None) Input.SetKey(key, true);
			MonoBehaviour.SendToAll("Update");
			MonoBehaviour.StepCoroutines();
			Time.Advance();
			if (key != KeyCode.None) Input.SetKey(key, false);
		}

		static AppData NewGame()
		{
			AppData ap = AppData.GetInstance();
			ap.NewGame(0, string.Empty, false, 0, false, null, 0);
			FormManager.GetInstance().ChangeCurrentForm(ap.frmGame_, false);
			Frame();
			return ap;
		}

		// An entered rally then leaves the list until the month's end.
		[Fact]
		public void TheRallyListEntersOnlyARallyWithinThePlayersRankOnceAMonth()
		{
			AppData ap = NewGame();
			ap.eventList_[EventData.EV_MENU_OPEN].ExeEvent();	// finds the beginners' cup (rank -1)
			ap.eventList_[EventData.EV_RALLY_ENTRY_GUIDE].exeNum_ = 1;	// its guide seen
			ap.rallyDataList_[1].find_ = 0;	// rank 1: the player has cleared no rank yet
			SubForm list = new SubForm(SubForm.TYPE_RACE);
			FormManager.GetInstance().Push(list);
			Frame();
			Frame();

			Frame(KeyCode.RightArrow);
			Frame(KeyCode.Return);
			Assert.Same(list, FormManager.GetInstance().GetTopForm());
			Frame(KeyCode.LeftArrow);
			Frame(KeyCode.Return);
			Assert.Equal(SubForm.TYPE_STYLE_SELECT, ((SubForm)FormManager.GetInstance().GetTopForm()).type_);

			((Customer)ap.rallyDataList_[0].GetEntrant(true)[0]).SetEquip(ap.skiList_[0]);
			Frame();
			Frame();
			Frame(KeyCode.Return);
			Assert.IsType<RaceForm>(FormManager.GetInstance().GetCurrentForm());
			Assert.False(ap.rallyDataList_[0].IsLineup());
			ap.save_.ints[AppData.SAVEI_SEC] = 60 * 60 * 24 - 1;
			ap.frmGame_.ProgressTime(1, 0);
			Assert.True(ap.rallyDataList_[0].IsLineup());
		}

		// The race list's first opening: its guide talks over the list (what a screen opens as it runs comes right above it).
		[Fact]
		public void TheRaceListsGuideTalksOverIt()
		{
			AppData ap = NewGame();
			ap.rallyDataList_[0].find_ = 0;
			SubForm list = new SubForm(SubForm.TYPE_RACE);
			FormManager.GetInstance().Push(list);

			Frame();
			Frame();

			FormManager forms = FormManager.GetInstance();
			Assert.Same(list, forms.GetForm(forms.GetFormsNum() - 2));
		}

		[Fact]
		public void ARaceRunToItsEndRanksTheRacersByTimeAndPaysThePrize()
		{
			AppData ap = NewGame();
			RallyData rally = ap.rallyDataList_[0];
			Customer c = (Customer)rally.GetEntrant(true)[0];
			Ski ski = Array.Find(ap.skiList_, s => s != null && s.type_ == ap.skiList_[0].type_ && s.GetContractSponsor() != null);
			c.SetEquip(ski);
			Sponsor sponsor = ski.GetContractSponsor();	// under contract: its ski worn in the race
			sponsor.Contract();
			ap.player_.contractSponsor_.Add(sponsor);
			int evaluation = sponsor.evaluation_;
			long money = ap.player_.GetMoney();
			RaceForm race = new RaceForm(rally.id_, c);
			FormManager.GetInstance().ChangeCurrentForm(race, false);
			Frame();
			UnityEngine.Frame.Text toGoal = UnityEngine.Frame.Pictures.Find(t => t.text == AppData.CommaSeparate(rally.GetMeterLength()));	// ゴールまで: the whole course at the start
			Assert.NotNull(toGoal.text);
			bool nearer = false;	// the way left, on the way
			for (int f = 0; f < 2000 && !(FormManager.GetInstance().GetCurrentForm() is GameForm); f++) {
				Frame(f % 40 == 39 ? KeyCode.Alpha2 : f % 8 == 0 ? KeyCode.Return : KeyCode.None);
				nearer |= UnityEngine.Frame.Pictures.Exists(t => t.y == toGoal.y && t.x <= toGoal.x + 20 && int.TryParse(t.text.Replace(",", ""), out int left) && 0 < left && left < rally.GetMeterLength());
			}
			Assert.True(nearer);

			Racer player = race.GetPlayer();
			List<Racer> ranks = (List<Racer>)typeof(RaceForm).GetField("ranks_", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(race);
			Assert.IsType<GameForm>(FormManager.GetInstance().GetCurrentForm());
			Assert.Equal(5, ranks.Count);
			for (int i = 0; i < ranks.Count; i++) {
				Assert.True(ranks[i].goal_);
				Assert.Equal(i, ranks[i].rank_);
				if (i > 0) Assert.True(ranks[i - 1].time_ <= ranks[i].time_);
			}
			Assert.Equal(money + rally.GetResultPrize(player.rank_), ap.player_.GetMoney());
			Assert.Equal(player.time_, rally.clearTime_);
			Assert.Equal(player.rank_, rally.bestRank_);
			Assert.Equal(player.rank_ == 0, rally.IsWin());
			// スポンサー宣伝効果: trick, viewing rate and sponsor item points (100 for its ski), by the rank's rate
			float rate = new[] { 5f, 1f, 0.5f, 0.25f, 0.1f }[Math.Min(player.rank_, 4)];
			int points = (int)((player.trickPoint_ + bririlin.unity.graph.Graph.Easing(50, 1000, 75, rally.GetDifficult(), 0) + 100) * rate + 0.5f);
			Assert.Equal(evaluation + points + points * player.GetSkillValue(3) / 100, sponsor.evaluation_);
		}

		// A racer over the course's jumps lands them for trick points (by the ramp, its height and speed, the racer's charm).
		[Fact]
		public void AJumpLandedScoresTrickPoints()
		{
			AppData ap = NewGame();
			RallyData rally = Array.Find(ap.rallyDataList_, r => 0 < r.courseMiniJump_ + r.courseBigJump_);
			Customer c = (Customer)rally.GetEntrant(true)[0];
			c.SetEquip(ap.skiList_[0]);
			c.lvo_[0].lv_ = c.lvo_[0].lvMax_();	// trained to its stamina's limit
			c.paramCache_[0] = -1;
			RaceForm race = new RaceForm(rally.id_, c);
			FormManager.GetInstance().ChangeCurrentForm(race, false);
			Frame();
			for (int f = 0; f < 2000 && !race.GetPlayer().goal_; f++) Frame(f % 8 == 0 ? KeyCode.Return : KeyCode.None);
			Assert.True(0 < race.GetPlayer().trickPoint_);
		}

		// The race lays its course (the ground and what stands on it) in its offscreen's statics, which the first frame draws
		// once by itself: the race never asks for them.
		[Fact]
		public void TheRacesFirstFrameLaysItsCourse()
		{
			AppData ap = NewGame();
			RallyData rally = ap.rallyDataList_[0];
			RaceForm race = new RaceForm(rally.id_, (Customer)rally.GetEntrant(true)[0]);
			FormManager.GetInstance().ChangeCurrentForm(race, false);
			Frame();
			int laid = 0, images = 0;
			Offscreen screen = Offscreen.CreateOffscreen(race.RenderScreen, (g, o) =>
			{
				UnityEngine.Frame.Begin();
				race.StaticRender(g, o);
				images = UnityEngine.Frame.Images;
				return 0 < ++laid;
			}, (out int w, out int h, out Image.Format format, out Image.Filter filter) => { w = 2000; h = 2000; format = Image.Format.ARGB32; filter = Image.Filter.Point; }, 0);

			Frame();
			Frame();
			screen.Dispose();

			Assert.Equal(1, laid);
			Assert.True(0 < images);	// its chips
		}

		// The course has what the rally's layout asks for: the start gate across the lanes, nets, flag gates and signboards
		// beside them, its rough laid as bumps (こぶ), not as more plain course; a longer rally runs a longer course.
		[Fact]
		public void TheCourseIsLaidAsTheRallyAsks()
		{
			AppData ap = NewGame();
			RallyData rally = ap.rallyDataList_[1], shorter = ap.rallyDataList_[0];
			RaceMap map = new RaceMap(1), shortCourse = new RaceMap(0);
			map.CreateCourse(rally);
			shortCourse.CreateCourse(shorter);
			HashSet<int> laid = new HashSet<int>();
			foreach (RaceChip[] row in map.mapchips_) foreach (RaceChip chip in row) laid.Add(chip.modelID_);
			Assert.Equal(rally.layoutStart_, map.mapchips_[map.startAY_][map.startAX_].modelID_);
			Assert.Superset(new HashSet<int> { RaceMap.NET_MODEL_ID, RaceMap.FLAG_MODEL_ID, RaceMap.SIGNBOARD_MODEL_ID }, laid);
			Assert.True(0 < rally.courseRough_);
			Assert.Equal(rally.courseRough_, map.courseList_[0].FindAll(c => c.GetModel() != null && c.GetModel().name_ == "こぶ").Count);
			Assert.True(shorter.length_ < rally.length_);
			Assert.True(shortCourse.goalAX_ - shortCourse.startAX_ < map.goalAX_ - map.startAX_);
		}

		// The racer list's pages (スキル順 ...): turning one leaves the chosen racer chosen, wherever the cursor stood.
		[Fact]
		public void TurningTheRacerListsPageKeepsTheChosenRacer()
		{
			AppData ap = NewGame();
			RallyData rally = ap.rallyDataList_[0];
			Customer chosen = (Customer)rally.GetEntrant(true)[0];
			SubForm list = (SubForm)typeof(SubForm).GetMethod("CreateRaceEntrant", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { rally, chosen });
			FormManager.GetInstance().Push(list);
			Frame();
			Frame();

			Frame(KeyCode.DownArrow);
			Frame(KeyCode.RightArrow);

			Assert.Same(chosen, typeof(SubForm).GetField("customer_", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list));
		}

		// A winner far ahead who taps through the result opens the ceremony while rivals still run: RaceForm hands them on
		// in start order after the finished ones, and the podium shows each in its running place.
		[Fact]
		public void TheCeremonysPodiumShowsRivalsStillRunningInTheirPlaces()
		{
			AppData ap = NewGame();
			RallyData rally = ap.rallyDataList_[1];
			RaceForm race = new RaceForm(rally.id_, (Customer)rally.GetEntrant(true)[0]);
			FormManager.GetInstance().ChangeCurrentForm(race, false);
			Frame();
			BindingFlags own = BindingFlags.NonPublic | BindingFlags.Instance;
			List<Racer> racers = new List<Racer>((List<Racer>)typeof(RaceForm).GetField("racer_", own).GetValue(race));
			for (int i = 0; i < racers.Count; i++) racers[i].rank_ = (racers.Count - i) % racers.Count;	// the first finished, the rest run in reverse

			SubForm ceremony = SubForm.CreateRallyCeremony(rally, racers);

			List<Racer> podium = (List<Racer>)typeof(SubForm).GetField("racer_", own).GetValue(ceremony);
			for (int k = 0; k < 3; k++) Assert.Equal(k, podium[k].rank_);
		}

		[Fact]
		public void TheEntryDropsARaceItemNoLongerHeld()
		{
			AppData ap = NewGame();
			RallyItem wax = ap.rallyItemList_[1];
			wax.Add(1);
			ap.player_.rallyItem_[0] = wax.id_;
			wax.Add(-1);	// used up in an earlier race
			FormManager.GetInstance().Push(new SubForm(SubForm.TYPE_RACE).CreateStyleSelect(ap.rallyDataList_[0]));
			Frame();
			Assert.Equal(-1, ap.player_.rallyItem_[0]);
		}

		[Fact]
		public void ASkiOnlyCupTakesNoRacerOnABoard()
		{
			AppData ap = NewGame();
			RallyData rally = ap.rallyDataList_[0];
			Assert.Equal(RallyData.GENRE_SKI, rally.genre_);
			((Customer)rally.GetEntrant(true)[0]).SetEquip(ap.skiList_[2]);	// a snowboard
			FormManager.GetInstance().Push(new SubForm(SubForm.TYPE_RACE).CreateStyleSelect(rally));
			Frame();
			Frame();
			Frame(KeyCode.Return);	// the entry opens on its start button
			Frame();
			Assert.IsNotType<RaceForm>(FormManager.GetInstance().GetCurrentForm());
		}

		// 装備変更 lists the wear beside the foot parts (Customer.SetEquip takes both): the racer goes in it, and the entry shows it.
		[Fact]
		public void TheRacerPutsOnWearFromTheEquipmentList()
		{
			AppData ap = NewGame();
			RallyData rally = ap.rallyDataList_[0];
			Customer racer = (Customer)rally.GetEntrant(true)[0];
			UnityEngine.Frame.Begin();
			racer.DrawRallyEquip(new Graphics(), 0, 0, racer.GetRallyWaitSeb(), 0);
			Assert.Equal(1, UnityEngine.Frame.Images);	// its head: no foot part it does not have
			FormManager.GetInstance().Push(new SubForm(SubForm.TYPE_RACE).CreateStyleSelect(rally));
			Frame();
			Frame();
			int undressed = UnityEngine.Frame.Images;
			Frame(KeyCode.UpArrow);
			Frame();
			Frame(KeyCode.UpArrow);
			Frame();
			Frame(KeyCode.Return);	// 装備
			Frame();
			SubForm list = (SubForm)FormManager.GetInstance().GetTopForm();
			Ski wear = list.scrollList_.list_.Find(o => !((Ski)o).IsFootParts()) as Ski;
			Assert.NotNull(wear);
			while (list.scrollList_.GetSelectItem<Ski>() != wear) { Frame(KeyCode.DownArrow); Frame(); }
			Frame(KeyCode.Return);
			Frame();
			Assert.Equal(wear.id_, racer.equip_[wear.type_]);
			Assert.True(undressed < UnityEngine.Frame.Images);
		}

		// The entry's アイテム row opens the race items (SubForm.Race.cs:63): the item chosen there is taken to the race.
		[Fact]
		public void TheEntrysItemRowPutsTheChosenItemInTheEntry()
		{
			AppData ap = NewGame();
			RallyItem wax = ap.rallyItemList_[1];
			wax.find_ = 0;
			wax.Add(1);
			FormManager.GetInstance().Push(new SubForm(SubForm.TYPE_RACE).CreateStyleSelect(ap.rallyDataList_[0]));
			Frame();
			Frame();
			Frame(KeyCode.UpArrow);	// from 出場する to アイテム
			Frame();
			Frame(KeyCode.Return);
			Frame();
			SubForm list = (SubForm)FormManager.GetInstance().GetTopForm();
			Assert.Equal(SubForm.TYPE_RALLY_ITEM_SELECT, list.type_);
			for (int i = 0; i < 10 && list.scrollList_.GetSelectItem<object>() != wax; i++) { Frame(KeyCode.DownArrow); Frame(); }

			Frame(KeyCode.Return);

			Assert.Equal(wax.id_, ap.player_.rallyItem_[0]);
		}

		// The rally's race for its first entrant, on ski 0, run to its start.
		static RaceForm RaceStarted(AppData ap, RallyData rally)
		{
			Customer c = (Customer)rally.GetEntrant(true)[0];
			c.SetEquip(ap.skiList_[0]);
			RaceForm race = new RaceForm(rally.id_, c);
			FormManager.GetInstance().ChangeCurrentForm(race, false);
			Frame();
			for (int f = 0; f < 600 && !race.IsPlayState(); f++) Frame(f % 8 == 0 ? KeyCode.Return : KeyCode.None);	// its start
			return race;
		}

		// A race item taken to the race (スピードワックス, a boost) is used on its key as the racer runs: spent, and the racer
		// boosts.
		[Fact]
		public void ARaceItemIsUsedOnItsKeyInTheRace()
		{
			AppData ap = NewGame();
			RallyData rally = ap.rallyDataList_[0];
			RallyItem wax = ap.rallyItemList_[1];
			wax.Add(1);
			int had = wax.GetNum();
			ap.player_.rallyItem_[0] = wax.id_;	// as the entry's アイテム row puts it
			RaceForm race = RaceStarted(ap, rally);
			Assert.False(race.GetPlayer().IsBoost());

			Frame(KeyCode.Alpha3);	// the first item's key

			Assert.Equal(had - 1, wax.GetNum());
			Assert.True(race.GetPlayer().IsBoost());
		}

		// A racer out of the first three has no ceremony: the rally's result pays that rank's prize and the participation
		// prize (a resource), and the race leaves for the map.
		[Fact]
		public void ARacerOutOfTheFirstThreeGetsTheParticipationPrize()
		{
			AppData ap = NewGame();
			RallyData rally = ap.rallyDataList_[0];
			Harvest prize = ap.harvestList_[rally.prizeForParticipation_[0]];
			int had = prize.GetNum();
			long money = ap.player_.GetMoney();
			RaceForm race = RaceStarted(ap, rally);
			Racer player = race.GetPlayer();
			List<Racer> racers = (List<Racer>)typeof(RaceForm).GetField("racer_", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(race);

			for (int f = 0; f < 4000 && !(FormManager.GetInstance().GetCurrentForm() is GameForm); f++) {
				if (!racers.TrueForAll(r => r == player || r.goal_)) player.accel_ = 0;	// held back till the rivals are in
				Frame(f % 8 == 0 ? KeyCode.Return : KeyCode.None);
			}

			Assert.IsType<GameForm>(FormManager.GetInstance().GetCurrentForm());
			Assert.True(3 <= player.rank_);
			Assert.Equal(money + rally.GetResultPrize(player.rank_), ap.player_.GetMoney());
			Assert.Equal(had + rally.prizeForParticipation_[1], prize.GetNum());
		}

		// 棄権, the race's left soft key, asks first; はい leaves the race for the map, and the rally keeps no result.
		[Fact]
		public void ARaceQuitOnItsSoftKeyLeavesForTheMapWithNoResult()
		{
			AppData ap = NewGame();
			RallyData rally = ap.rallyDataList_[0];
			long best = rally.clearTime_;
			RaceForm race = RaceStarted(ap, rally);

			Frame();	// its soft keys come the frame after
			Frame(KeyCode.Escape);
			Frame();
			Assert.Contains(UnityEngine.Frame.Texts, t => t.text == MyFormBase.LT("棄権しますか"));
			for (int f = 0; f < 100 && FormManager.GetInstance().GetCurrentForm() == race; f++) Frame(f % 8 == 0 ? KeyCode.Return : KeyCode.None);	// はい

			Assert.Same(ap.frmGame_, FormManager.GetInstance().GetCurrentForm());
			Assert.Equal(best, rally.clearTime_);
		}

		// A racer whose rally skill favours its style (スキー) gains that skill's value as a percentage of its own skill.
		[Fact]
		public void ARallySkillForTheRacersStyleRaisesItsSkillByItsPercentage()
		{
			AppData ap = NewGame();
			RallyData rally = ap.rallyDataList_[0];
			Customer c = (Customer)rally.GetEntrant(true)[0];
			c.SetEquip(ap.skiList_[0]);
			c.style_ = 0;
			c.interest_ = c.maxInterest_;
			RallySkill skill = ap.rallySkillList_[c.rallySkill_];
			int type = skill.type_, value = skill.value_;
			skill.type_ = RallySkill.TYPE_SKI;
			skill.value_ = 50;
			try {
				RaceForm race = new RaceForm(rally.id_, c);
				FormManager.GetInstance().ChangeCurrentForm(race, false);
				Frame();
				int plain = c.GetEquipParam(1);	// as the racer took it

				Assert.NotEqual(50, plain * 50 / 100);
				Assert.Equal(plain + plain * 50 / 100, race.GetPlayer().skill_);
			} finally {
				skill.type_ = type;
				skill.value_ = value;
			}
		}

		// A cold rally wears the player's stamina by its weather less the racer's cold skill (type 5), and less its guard.
		[Fact]
		public void AColdRallysDamageIsLessenedByTheRacersColdSkill()
		{
			AppData ap = NewGame();
			RallyData rally = ap.rallyDataList_[0];
			Customer c = (Customer)rally.GetEntrant(true)[0];
			c.SetEquip(ap.skiList_[0]);
			c.interest_ = c.maxInterest_;
			RallySkill skill = ap.rallySkillList_[c.rallySkill_];
			int type = skill.type_, value = skill.value_, weather = rally.weather_;
			skill.type_ = 5;
			skill.value_ = 3;
			rally.weather_ = 8;
			try {
				RaceForm race = new RaceForm(rally.id_, c);
				FormManager.GetInstance().ChangeCurrentForm(race, false);
				Frame();
				Racer player = race.GetPlayer();
				float stamina = player.stamina_;
				player.Play();

				Assert.Equal(stamina - ((8 - 3) * 10 - c.GetColdGuard()) / 10f, player.stamina_);
			} finally {
				skill.type_ = type;
				skill.value_ = value;
				rally.weather_ = weather;
			}
		}

		// The race's speed and distances are in km/h and m until the config turns them to mph and ft.
		[Fact]
		public void TheRacesUnitsAreTheConfigs()
		{
			AppData ap = AppData.GetInstance();
			Assert.Equal(new object[] { 100.0, 100.0, "m" }, new object[] { ext.util.Lib.ChangeMile(100), ext.util.Lib.ChangeFt(100), ext.util.Lib.GetFtUnit() });
			ap.sysSave_.ints[AppData.SYSSAVEI_DISP_SPEED] = ap.sysSave_.ints[AppData.SYSSAVEI_DISP_HEIGHT] = 1;
			try {
				Assert.Equal(new object[] { 62, 328, "ft" }, new object[] { (int)ext.util.Lib.ChangeMile(100), (int)ext.util.Lib.ChangeFt(100), ext.util.Lib.GetFtUnit() });
			} finally {
				ap.sysSave_.ints[AppData.SYSSAVEI_DISP_SPEED] = ap.sysSave_.ints[AppData.SYSSAVEI_DISP_HEIGHT] = 0;
			}
		}

		[Fact]
		public void TheErrorReportClosesAtOnceInAReleaseBuild()
		{
			SpForm report = new SpForm();
			FormManager.GetInstance().Push(report);
			Frame();
			Assert.False(report.IsAlive());
		}
	}
}
