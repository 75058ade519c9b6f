using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using bririlin.common.cfg;
using bririlin.unity.io;
using bririlin.unity.system;
using bririlin.unity.ui;
using form;
using main;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	// The start as the player makes it: the application boots against the server stand-in on Config's address.
	public class StartTests : IClassFixture<StartTests.Boot>
	{
		public class Boot : IDisposable
		{
			public readonly string file_ = Path.Combine(Temp, "start-server-" + Guid.NewGuid() + ".json");
			public GameServer.Server server_;
			readonly GameObject main_;

			public Boot()
			{
				StartServer();
				Application.persistentDataPath = Path.Combine(Temp, "start-" + Guid.NewGuid(), "Android", "data", "Program", "files");	// as on the device
				if (IApplication.GetCurrentApp() == null) {
					ForgetService();
					main_ = new GameObject("Main");
					main_.AddComponent(typeof(Main));
					MonoBehaviour.StartNew();	// its OnCreate puts its boot form on top before the first check
				} else {
					Reboot();
				}
				Assert.True(RunUntil(() => FormManager.GetInstance().GetTopForm() is TitleForm));
			}

			public void StartServer()
			{
				server_ = new GameServer.Server(file_);
				server_.Start(new Uri(Config.URL_SITE).Port);
			}

			public void Dispose()
			{
				server_.Stop();
				if (main_ != null) UnityEngine.Object.Destroy(main_);
			}
		}

		// What the tests write goes under one folder of the system's temp, taken away when the run ends.
		internal static readonly string Temp = Directory.CreateTempSubdirectory("program-tests-").FullName;

		static StartTests()
		{
			AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(Temp, true); } catch (IOException) { } };	// a game thread may still be writing
		}

		readonly Boot boot_;

		public StartTests(Boot boot) { boot_ = boot; }

		static bool RunUntil(Func<bool> done) { return ShopTests.RunUntil(done); }

		// As in a new process: the service knows only what the saves hold (another test may also have set its own service or billing).
		static void ForgetService()
		{
			foreach (Type t in new[] { typeof(BririlinBase), typeof(system.billing.ui.BillingManager) })
				t.GetField("instance_", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}

		// A new boot form, as a new process starts with (an earlier boot may have ended in its error dialog).
		internal static void Reboot()
		{
			ForgetService();
			AppData.GetInstance().frmBoot_ = new BootForm();
			FormManager.GetInstance().ChangeCurrentForm(AppData.GetInstance().frmBoot_, true);
		}

		// The title plays its own music, as the main menu's ゲーム終了 has it on the way back (a BGM, repeating).
		[Fact]
		public void TheTitlePlaysItsOwnMusic()
		{
			AppData ap = AppData.GetInstance();
			ap.frmTitle_.PlayBGM();

			Assert.Equal(SoundPlayer.STATE_PLAY, ((SoundClip)ap.resSound_.sound[AppData.RESSND_BGM_TITLE]).GetState());
		}

		[Fact]
		public void ABootRegistersOnceAndTheNextLogsInAsTheSameUser()
		{
			Reboot();
			Assert.True(RunUntil(() => FormManager.GetInstance().GetTopForm() is TitleForm));
			Assert.Single(boot_.server_.state_.Users);
		}

		// The boot screen's key 1 (BootForm) turns on the debug information (PrintForm), drawn over every form from then on,
		// with its panel (the heap and images) on a screen over 240 high.
		[Fact]
		public void KeyOneOnTheBootScreenShowsTheDebugInformation()
		{
			Reboot();
			try {
				int frames = 0;
				RunUntil(() => ++frames > 3);	// the boot form's keys wait two frames after it opens
				MenuTests.Press(KeyCode.Alpha1);
				Assert.True(RunUntil(() => UnityEngine.Frame.Texts.Exists(t => t.text == "FPS")));
				Assert.Contains(UnityEngine.Frame.Texts, t => t.text == "HEAP");	// the information panel of a screen over 240 high
			} finally {
				Config.SHOW_DEBUG = false;
			}
			Assert.True(RunUntil(() => FormManager.GetInstance().GetTopForm() is TitleForm));
		}

		[Fact]
		public void ABootWithoutTheServerShowsTheGamesErrorDialog()
		{
			boot_.server_.Stop();
			try {
				Reboot();
				Assert.True(RunUntil(() => FormManager.GetInstance().GetTopForm() is SubForm));
				SubForm dialog = (SubForm)FormManager.GetInstance().GetTopForm();
				Assert.IsType<BootForm>(FormManager.GetInstance().GetCurrentForm());
				Assert.Equal(-1, Http.GetErrorCode());
				Assert.Equal(Http.GetErrorText(), dialog.text_);
			} finally {
				boot_.StartServer();
			}
			Reboot();	// the title back on top, as the fixture leaves it (a boot left in its error state ends the next class's boot)
			Assert.True(RunUntil(() => FormManager.GetInstance().GetTopForm() is TitleForm));
		}

		// The packs and maps read their numbers as written wherever the device is (ar-SA writes its minus sign as U+061C and a hyphen).
		[Fact]
		public void ABootAndANewMapReadTheirNumbersWhateverTheDevicesLanguage()
		{
			CultureInfo was = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("ar-SA");
			try {
				Reboot();
				Assert.True(RunUntil(() => FormManager.GetInstance().GetTopForm() is TitleForm));
				AppData ap = AppData.GetInstance();
				ap.NewGame(0, string.Empty, false, 0, false, null, 0);
				Assert.Equal(new[] { 12, 18 }, new[] { ap.player_.map_.GetWidthNum(), ap.player_.map_.GetHeightNum() });
			} finally {
				CultureInfo.CurrentCulture = was;
				CultureInfo.DefaultThreadCurrentCulture = null;
			}
		}

		[Fact]
		public void NewGameStartsWithItsMoneyTheFirstDateAndTheFirstMap()
		{
			AppData ap = AppData.GetInstance();
			ap.NewGame(0, string.Empty, false, 0, false, null, 0);
			Assert.Equal(20000, ap.player_.GetMoney());
			Assert.Equal(new[] { 1, 1, 0 }, new[] { ap.save_.ints[AppData.SAVEI_YEAR], ap.save_.ints[AppData.SAVEI_MONTH], ap.save_.ints[AppData.SAVEI_SEC] });
			Assert.Equal(0, ap.save_.ints[13]);
			Assert.Equal(new[] { 12, 18 }, new[] { ap.player_.map_.GetWidthNum(), ap.player_.map_.GetHeightNum() });
		}

		[Fact]
		public void ASavedGameContinuesAsItWasLeft()
		{
			AppData ap = AppData.GetInstance();
			ap.NewGame(0, string.Empty, false, 0, false, null, 0);
			ap.player_.AddMoney(game.Player.MONEY_TYPE_OTHER, 1234);
			ap.save_.ints[AppData.SAVEI_YEAR] = 2;
			ap.save_.ints[AppData.SAVEI_MONTH] = 3;
			ap.save_.ints[AppData.SAVEI_SEC] = 4567;
			int buildings = ap.player_.map_.buildAll_.Count;
			ap.player_.map_.curX_ = -100;	// the view's cursor, where the player scrolled
			ap.player_.map_.curY_ = 300;
			ap.SaveGame(false);
			ap.NewGame(0, string.Empty, false, 0, false, null, 0);

			Assert.NotEqual(-1, ap.sysSave_.ints[AppData.SYSSAVEI_SAVE1_DATE + ap.sysSave_.ints[AppData.SYSSAVEI_CURRENT_SAVE]]);
			ap.LoadGame(0, false);

			Assert.Equal(20000 + 1234, ap.player_.GetMoney());
			Assert.Equal(new[] { 2, 3, 4567 }, new[] { ap.save_.ints[AppData.SAVEI_YEAR], ap.save_.ints[AppData.SAVEI_MONTH], ap.save_.ints[AppData.SAVEI_SEC] });
			Assert.Equal(buildings, ap.player_.map_.buildAll_.Count);
			Assert.Equal(new[] { -100, 300 }, new[] { ap.player_.map_.curX_, ap.player_.map_.curY_ });
		}

		// ゲーム終了 saves to the slot's auto save: the title's つづきから takes whichever of the two saves was made last.
		// (the one on leaving alone when the player saved none)
		[Fact]
		public void TheTitleContinuesFromTheLaterOfTheSaveAndTheSaveOnLeaving()
		{
			AppData ap = AppData.GetInstance();
			ap.NewGame(0, string.Empty, false, 0, false, null, 0);
			FormManager.GetInstance().ChangeCurrentForm(ap.frmGame_, false);
			ap.SaveGame(false);
			ap.player_.AddMoney(game.Player.MONEY_TYPE_OTHER, 1000);
			FormManager.GetInstance().Push(new SubForm(SubForm.TYPE_AUTO_SAVE));
			Assert.True(RunUntil(() => FormManager.GetInstance().GetTopForm() is GameForm));
			Assert.Equal(21000, Continue(ap));

			Thread.Sleep(1100);
			ap.player_.AddMoney(game.Player.MONEY_TYPE_OTHER, 500);
			ap.SaveGame(false);
			Assert.Equal(21500, Continue(ap));

			ap.sysSave_.ints[AppData.SYSSAVEI_SAVE1_DATE + ap.sysSave_.ints[AppData.SYSSAVEI_CURRENT_SAVE]] = -1;	// none of the player's own
			Assert.Equal(21000, Continue(ap));	// the save on leaving alone continues
		}

		// ｼｽﾃﾑ's ゲーム終了 asks first; はい saves the game on leaving and ends the application, and つづきから takes it up.
		[Fact]
		public void TheMenusGameEndAsksThenSavesAndEndsTheApplication()
		{
			AppData ap = AppData.GetInstance();
			ap.NewGame(0, string.Empty, false, 0, false, null, 0);
			FormManager.GetInstance().ChangeCurrentForm(ap.frmGame_, false);
			MenuTests.TalksTurnedOver(ap);
			ap.sysSave_.ints[AppData.SYSSAVEI_SAVE1_DATE + ap.sysSave_.ints[AppData.SYSSAVEI_CURRENT_SAVE]] = -1;	// none of the player's own
			foreach (int id in new[] { data.EventData.EV_MENU_OPEN, data.EventData.EV_RALLY_ENTRY_GUIDE }) ap.eventList_[id].exeNum_ = 1;	// their talks seen
			ap.player_.AddMoney(game.Player.MONEY_TYPE_OTHER, 1234);
			long money = ap.player_.GetMoney();
			FormManager.GetInstance().Push(new SubForm(SubForm.TYPE_MAIN_MENU));
			for (int f = 0; f < 10; f++) MenuTests.Frame();
			foreach (KeyCode key in new[] { KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return, KeyCode.UpArrow, KeyCode.Return }) {
				MenuTests.Press(key);	// ｼｽﾃﾑ, its last entry
				for (int f = 0; f < 3; f++) MenuTests.Frame();
			}
			Assert.Contains(UnityEngine.Frame.Texts, t => t.text == MyFormBase.LT("ゲームを終了します"));

			MenuTests.Press(KeyCode.LeftArrow);	// はい (いいえ is chosen first)
			Assert.True(MenuTests.PressUntil(() => FormManager.GetInstance().GetFormsNum() == 0));

			Assert.True(UnityEngine.Application.quitRequested);
			Assert.Equal(money, Continue(ap));
		}

		// A month's end in play saves the game by itself (the map screen's next frame after the month closes): つづきから
		// takes up the new month.
		[Fact]
		public void AMonthEndingInPlaySavesTheGameByItself()
		{
			AppData ap = AppData.GetInstance();
			ap.NewGame(0, string.Empty, false, 0, false, null, 0);
			FormManager.GetInstance().ChangeCurrentForm(ap.frmGame_, false);
			ap.sysSave_.ints[AppData.SYSSAVEI_SAVE1_DATE + ap.sysSave_.ints[AppData.SYSSAVEI_CURRENT_SAVE]] = -1;	// none of the player's own
			ap.player_.AddMoney(game.Player.MONEY_TYPE_OTHER, 4321);
			int month = ap.save_.ints[AppData.SAVEI_MONTH];
			ap.save_.ints[AppData.SAVEI_SEC] = 60 * 60 * 24 - 1;

			Assert.True(MenuTests.PressUntil(() => ap.save_.ints[AppData.SAVEI_MONTH] != month && FormManager.GetInstance().GetTopForm() is GameForm));
			MenuTests.Frame();
			long money = ap.player_.GetMoney();

			Assert.Equal(money, Continue(ap));
			Assert.Equal(month + 1, ap.save_.ints[AppData.SAVEI_MONTH]);
		}

		// Ten years on, the ending (event 66) scores the game; its 次へ keeps the score and hands what each table takes over
		// (not the money) to the next game, whose start form (the title's はじめから) then offers the wide map and the hard mode.
		[Fact]
		public void TheEndingAfterTenYearsHandsTheGameToTheNextOne()
		{
			AppData ap = AppData.GetInstance();
			ap.NewGame(0, string.Empty, false, 0, false, null, 0);
			FormManager.GetInstance().ChangeCurrentForm(ap.frmGame_, false);
			ap.player_.AddMoney(game.Player.MONEY_TYPE_OTHER, 1000);
			ap.save_.ints[AppData.SAVEI_YEAR] = 11;
			SubForm score = null;
			Assert.True(MenuTests.PressUntil(() => (score = FormManager.GetInstance().GetTopForm() as SubForm) != null && score.type_ == SubForm.TYPE_CLEAR_POINT));
			Assert.True(MenuTests.PressUntil(() => UnityEngine.Frame.Texts.Exists(t => t.text == MyFormBase.LT("次へ"))));	// its talk over it turned, its points all shown
			int crystals = ap.harvestList_[0].GetNum();
			data.ChipModel kept = ap.player_.map_.buildAll_.ConvertAll(b => b.GetModel()).Find(m => m.type_ != data.ChipModel.TYPE_ENTRANCE && m.type_ != data.ChipModel.TYPE_HOTEL_BUILD && m.noNumLimit_ != 1);
			int keptNum = kept.GetNum() + ap.player_.map_.buildAll_.FindAll(b => b.GetModel() == kept).Count;	// in hand and built
			for (int i = 0; i < 5 && !ap.IsTakeData(); i++) MenuTests.Press(KeyCode.Alpha1);	// 次へ
			Assert.True(ap.IsTakeData());
			Assert.True(0 < ap.sysSave_.lngs[0]);
			Assert.True(RunUntil(() => UnityEngine.Frame.Texts.Exists(t => t.text.Contains(AppData.CommaSeparate(ap.sysSave_.lngs[0]) + "P"))));	// the new record told

			FormManager.GetInstance().ChangeCurrentForm(ap.frmTitle_, false);
			Assert.True(RunUntil(() => UnityEngine.Frame.Texts.Exists(t => t.text == MyFormBase.LT("ハイスコア"))));
			ap.frmTitle_.SetTouchValue(131072, 0);
			MenuTests.Press(KeyCode.UpArrow);	// up from はじめから, round to ハイスコア: the points kept
			MenuTests.Press(KeyCode.Return);
			Assert.True(RunUntil(() => UnityEngine.Frame.Texts.Exists(t => t.text == AppData.CommaSeparate(ap.sysSave_.lngs[0]) + "P")));
			for (int i = 0; i < 5 && !(FormManager.GetInstance().GetTopForm() is TitleForm); i++) MenuTests.Press(KeyCode.Menu);	// 戻る
			Assert.True(FormManager.GetInstance().GetTopForm() is TitleForm);
			ap.frmTitle_.SetTouchValue(131072, 0);	// はじめから
			foreach (KeyCode key in new[] { KeyCode.Return, KeyCode.DownArrow, KeyCode.Return, KeyCode.DownArrow, KeyCode.Return }) {
				int frames = 0;
				RunUntil(() => ++frames > 3);	// a form's keys wait two frames after it opens or changes its step
				MenuTests.Press(key);
			}
			Assert.True(RunUntil(() => FormManager.GetInstance().GetTopForm() is GameForm));
			Assert.Equal(18, ap.player_.map_.GetWidthNum());
			Assert.True(ap.IsHardMode());
			Assert.Equal(20000, ap.player_.GetMoney());
			Assert.Equal(ap.harvestList_[0].firstGet_ + crystals, ap.harvestList_[0].GetNum());	// 雪の結晶 is taken over: added
			Assert.Equal(kept.GetFirstGetNum() + keptNum, kept.GetNum());	// a facility too, those built with those in hand
		}

		static long Continue(AppData ap)
		{
			ap.NewGame(0, string.Empty, false, 0, false, null, 0);
			FormManager.GetInstance().ChangeCurrentForm(ap.frmTitle_, false);
			Assert.True(RunUntil(() => FormManager.GetInstance().GetTopForm() is TitleForm));
			MenuTests.Press(KeyCode.Return);
			Assert.True(RunUntil(() => FormManager.GetInstance().GetTopForm() is GameForm));
			return ap.player_.GetMoney();
		}
	}
}
