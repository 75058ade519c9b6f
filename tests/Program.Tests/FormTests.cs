using System.Collections.Generic;
using System.IO;
using System.Reflection;
using bririlin.common.cfg;
using bririlin.unity.form;
using bririlin.unity.io;
using bririlin.unity.surface;
using bririlin.unity.ui;
using ext.ui;
using ext.util;
using form;
using main;
using surface;
using Xunit;

public class FormTests : System.IDisposable
{
	// These tests make managers of their own; the one a popped form's Push falls back to is put back after each.
	static readonly FieldInfo current_ = typeof(FormManagerBase).GetField("current_", BindingFlags.NonPublic | BindingFlags.Static);
	readonly object manager_ = current_.GetValue(null);
	public void Dispose() { current_.SetValue(null, manager_); }

	class Form : FormBase
	{
		public List<string> log_ = new List<string>();
		public Form(int id) : base(id) { }
		public override bool Init() { log_.Add("init"); return true; }
		public override bool Resume() { log_.Add("resume"); return true; }
		public override bool Finish() { log_.Add("finish"); return true; }
	}

	class Surface : SurfaceBase
	{
		public List<TouchEvent> events_ = new List<TouchEvent>();
		protected override void OnTouchEvent(TouchEvent e) { events_.Add(e); }
	}

	[Fact]
	public void PushStacksAndPopUncoversTheFormBelow()
	{
		FormManagerBase fm = new FormManagerBase();
		Form a = new Form(1), b = new Form(2), c = new Form(3);
		fm.Push(a);
		fm.Push(b);
		fm.Push(a, c);
		Assert.Equal(new[] { 1, 3, 2 }, new[] { fm.GetForm(0).GetId(), fm.GetForm(1).GetId(), fm.GetForm(2).GetId() });
		fm.Execute();
		fm.Pop();
		fm.Execute();
		Assert.Same(c, fm.GetTopForm());
		Assert.Equal(new[] { "init", "finish" }, b.log_);
		Assert.False(b.IsAlive());
	}

	[Fact]
	public void ChangeCurrentFormClosesTheOthersAndKeepsTheCurrentOne()
	{
		FormManagerBase fm = new FormManagerBase();
		Form game = new Form(1), menu = new Form(4);
		fm.ChangeCurrentForm(game, false);
		fm.Execute();
		fm.Push(menu);
		fm.Execute();
		fm.ChangeCurrentForm(game, false);
		fm.Execute();
		Assert.Equal(1, fm.GetFormsNum());
		Assert.Same(game, fm.GetTopForm());
		Assert.Equal(new[] { "init", "resume" }, game.log_);
	}

	[Fact]
	public void ATapReachesTheComponentAsEventsInTheSurfacesUnits()
	{
		SurfaceManagerBase sm = new SurfaceManagerBase();
		Surface s = new Surface();
		s.SetLocation(100, 50);
		s.SetSize(200, 200);
		s.SetScaleRatio(200);
		s.AddTouchComponent(7, 10, 10, 20, 20, 0x20003, null);
		sm.surfaceList_.Add(s);
		sm.UpdateTouch(true, 140, 90);
		sm.UpdateTouch(false, 140, 90);
		Assert.Equal(new[] { TouchEvent.DOWN, TouchEvent.CLICK, TouchEvent.UP }, s.events_.ConvertAll(e => e.type));
		Assert.Equal(0x20003, s.events_[0].component.value);
		Assert.Equal(20, s.events_[0].x);
		Assert.Equal(20, s.events_[0].y);
	}

	[Fact]
	public void RecordsSurviveARestart()
	{
		UnityEngine.Application.persistentDataPath = Path.Combine(Program.Tests.StartTests.Temp, "uires-rs-" + System.Guid.NewGuid());
		RecordStore.CreateRecordStore();
		RecordStore rs = RecordStore.OpenRecordStore(0);
		rs.AddRecord(16);
		rs.AddRecord(16);
		rs.WriteRecord(1, new byte[] { 1, 2 }, new byte[] { 3 });
		rs.CloseRecordStore();
		RecordStore again = RecordStore.OpenRecordStore(0);
		Assert.Equal(2, again.GetNumRecords());
		Assert.Equal(new byte[] { 1, 2, 3 }, again.ReadRecord(1));
	}
}

// Touches on the game's own forms, in the booted application.
public class GameTouchTests : IClassFixture<Program.Tests.StartTests.Boot>
{
	static bool booted_;

	static void Frame()
	{
		UnityEngine.MonoBehaviour.StartNew();
		UnityEngine.MonoBehaviour.SendToAll("Update");
		UnityEngine.MonoBehaviour.StepCoroutines();
		UnityEngine.Time.Advance();
		System.Threading.Thread.Sleep(10);
	}

	// The pointer at (x, y) of the game view for a frame.
	static void Mouse(bool down, int x, int y)
	{
		GameView v = GameView.GetInstance();
		float r = (float)UnityEngine.Screen.width / Canvas.GetInstance().GetWidth(), s = v.GetScaleRatio() / 100;
		UnityEngine.Input.SetMouse(down, (v.GetX() + (x + 0.5f) * s) * r, UnityEngine.Screen.height - (v.GetY() + (y + 0.5f) * s) * r);
		Frame();
	}

	static AppData Boot()
	{
		if (!booted_) Program.Tests.ShopTests.WaitBoot();
		booted_ = true;
		return AppData.GetInstance();
	}

	[Fact]
	public void ATapOnTheChosenTitleItemStartsTheGameAndItsDecideKeyStopsThere()
	{
		AppData ap = Boot();
		FormManager.GetInstance().ChangeCurrentForm(ap.frmTitle_, false);
		Frame();
		Frame();
		string item = MyFormBase.LT(ap.frmTitle_.GetTouchValue(0x20000, 0) == 0 ? "はじめから" : "つづきから");
		UnityEngine.Frame.Text t = UnityEngine.Frame.Texts.Find(x => x.text == item);
		Mouse(true, t.x + 2, t.y + 2);
		Mouse(false, t.x + 2, t.y + 2);
		bool passedOn = false;
		for (int f = 0; f < 3; f++) {
			bool game = FormManager.GetInstance().GetTopForm() == ap.frmGame_;
			Frame();
			passedOn |= game && Canvas.GetInstance().CheckKeyPulse(Canvas.KEY_S3);
		}
		Assert.Same(ap.frmGame_, FormManager.GetInstance().GetCurrentForm());
		Assert.False(passedOn);
	}

	[Fact]
	public void AfterAGameStartedTurningFreelyTheConfigCanFixTheScreen()
	{
		AppData ap = Boot();
		ap.NewGame(0, string.Empty, false, 0, false, null, 0);
		ap.sysSave_.ints[AppData.SYSSAVEI_SCREEN_ORIENTATION] = -1;	// 画面回転: 自動
		FormManager.GetInstance().ChangeCurrentForm(ap.frmGame_, true);	// its Init sets the screen as the setting says
		Frame();
		FormManager.GetInstance().Push(new SubForm(SubForm.TYPE_CONFIG));
		Frame();
		Frame();
		for (int i = 0; i < 4; i++) Program.Tests.MenuTests.Press(UnityEngine.KeyCode.DownArrow);
		Program.Tests.MenuTests.Press(UnityEngine.KeyCode.RightArrow);	// 固定
		Assert.NotEqual(-1, ap.sysSave_.ints[AppData.SYSSAVEI_SCREEN_ORIENTATION]);
	}

	[Fact]
	public void ClosingTheLastFormEndsTheApplication()
	{
		AppData ap = Boot();
		FormManager.GetInstance().RemoveAllForms();
		Frame();
		Assert.True(UnityEngine.Application.quitRequested);
		FormManager.GetInstance().ChangeCurrentForm(ap.frmTitle_, false);
		Frame();
	}

	// The map sets its soft keys only once its fade-in is over; a form opened over it before (DebugForm on key 0) gives it
	// back its own keys when it closes, which must read as none, not stop the map's menu key.
	[Fact]
	public void AFormClosedDuringTheMapsFadeInLeavesTheMenuKeyWorking()
	{
		AppData ap = Boot();
		ap.NewGame(0, string.Empty, false, 0, false, null, 0);
		GameForm map = new GameForm();	// as on its first time on screen
		FormManager.GetInstance().ChangeCurrentForm(map, false);
		Frame();
		FormManager.GetInstance().Push(SubForm.MakeDialog("x"));
		for (int f = 0; f < 5; f++) Frame();
		Program.Tests.MenuTests.Press(UnityEngine.KeyCode.Menu);	// 戻る
		for (int i = 0; i < 3; i++) {	// the opening talks
			Assert.True(Program.Tests.MenuTests.PressUntil(() => FormManager.GetInstance().GetTopForm() == map));
			for (int f = 0; f < 30; f++) Frame();
		}
		Program.Tests.MenuTests.Press(UnityEngine.KeyCode.Menu);
		Assert.True(FormManager.GetInstance().GetTopForm() is SubForm menu && menu.type_ == 2);
		FormManager.GetInstance().ChangeCurrentForm(ap.frmGame_, false);
		Frame();
	}

	// A list window of a new game showing 6 of its 20 rows.
	static SubForm ListOfTwentyRows()
	{
		AppData ap = Boot();
		ap.NewGame(0, string.Empty, false, 0, false, null, 0);
		FormManager.GetInstance().ChangeCurrentForm(ap.frmGame_, false);
		SubForm form = new SubForm(SubForm.TYPE_HARVEST_LIST);
		FormManager.GetInstance().Push(form);
		Frame();
		List<object> items = new List<object>();
		for (int i = 0; i < 20; i++) items.Add(ap.harvestList_[i % 4]);
		form.scrollList_ = new ScrollList(items, 6, 22, 1, 0);
		Frame();
		return form;
	}

	[Fact]
	public void DraggingAListsScrollBarToItsEndShowsTheLastRows()
	{
		SubForm form = ListOfTwentyRows();
		GameView v = GameView.GetInstance();
		int x = (v.GetGameWidth() - 224) / 2 + 216, top = (v.GetGameHeight() - 173) / 2 + MyFormBase.WINDOW_OFFSET_Y;
		Mouse(true, x, top + 40);	// the bar runs from 37 to 167 of the window
		Mouse(true, x, top + 165);
		Mouse(false, x, top + 165);
		Assert.Equal(14, form.scrollList_.scrollValue_);
		Assert.InRange(form.scrollList_.select_, 14, 19);
	}

	[Fact]
	public void SlidingAListUpShowsItsLaterRows()
	{
		SubForm form = ListOfTwentyRows();
		GameView v = GameView.GetInstance();
		int x = (v.GetGameWidth() - 224) / 2 + 100, top = (v.GetGameHeight() - 173) / 2 + MyFormBase.WINDOW_OFFSET_Y;
		for (int y = 150; y >= 50; y -= 20) Mouse(true, x, top + y);
		Mouse(false, x, top + 50);
		for (int f = 0; f < 10; f++) Frame();
		Assert.True(0 < form.scrollList_.scrollValue_);
	}

	// The map of a new game shows its money at the top right and its date as number pictures: year 1, month 1, 0:00
	// (GameForm.UpdateOffscreenTopBar).
	[Fact]
	public void TheMapOfANewGameShowsItsMoneyAndItsDate()
	{
		AppData ap = Boot();
		ap.NewGame(0, string.Empty, false, 0, false, null, 0);
		FormManager.GetInstance().ChangeCurrentForm(ap.frmGame_, false);
		for (int f = 0; f < 5; f++) Frame();
		Assert.Contains(UnityEngine.Frame.Texts, t => t.text == "20,000Ｇ");
		List<UnityEngine.Frame.Text> date = UnityEngine.Frame.Pictures.FindAll(t => t.y < 20);
		date.Sort((a, b) => a.x - b.x);
		Assert.Equal(new[] { "1", "1", "0", "00" }, date.ConvertAll(t => t.text));
	}

	// Two fingers spread on the map zoom it in, pinched together zoom it out, each only as far as its scale goes
	// (GameForm's pinch event: pinchScaleValue_ clamped, 40 to 200).
	[Fact]
	public void PinchingTheMapZoomsItWithinItsScale()
	{
		AppData ap = OnTheMap();
		Assert.Equal(100, ap.frmGame_.GetScale());
		Pinch(20, 220);
		Assert.Equal(200, ap.frmGame_.GetScale());
		for (int i = 0; i < 2; i++) Pinch(220, 20);
		Assert.Equal(40, ap.frmGame_.GetScale());
	}

	// A new game with its opening talks turned over, the map on top (as MenuTests.StartOnTheMap).
	static AppData OnTheMap()
	{
		AppData ap = Boot();
		ap.NewGame(0, string.Empty, false, 0, false, null, 0);
		FormManager.GetInstance().ChangeCurrentForm(ap.frmGame_, false);
		return Program.Tests.MenuTests.TalksTurnedOver(ap);
	}

	// Two fingers on a level line across the middle of the game view, moved from one distance apart to another, then lifted.
	static void Pinch(int from, int to)
	{
		GameView v = GameView.GetInstance();
		float r = (float)UnityEngine.Screen.width / Canvas.GetInstance().GetWidth(), s = v.GetScaleRatio() / 100;
		int cx = v.GetGameWidth() / 2, cy = v.GetGameHeight() / 2;
		for (int i = 0; i <= 5; i++) {
			int d = from + (to - from) * i / 5;
			UnityEngine.Input.SetMouse(true, (v.GetX() + (cx - d / 2) * s) * r, UnityEngine.Screen.height - (v.GetY() + cy * s) * r);
			UnityEngine.Input.SetSecondTouch(i > 0, (v.GetX() + (cx + d / 2) * s) * r, UnityEngine.Screen.height - (v.GetY() + cy * s) * r);
			Frame();
		}
		UnityEngine.Input.SetSecondTouch(false, 0, 0);
		Mouse(false, cx, cy);
		Frame();
	}

	// While a boot loads the resources (BootForm's アプリ起動中), its gauge fills: empty at first, a later frame's reads more.
	[Fact]
	public void TheBootsGaugeFillsAsTheResourcesLoad()
	{
		Boot();
		Program.Tests.StartTests.Reboot();
		BootForm boot = AppData.GetInstance().frmBoot_;
		FieldInfo max = typeof(BootForm).GetField("loadMax_", BindingFlags.NonPublic | BindingFlags.Instance);
		List<int> gauge = new List<int>();
		Assert.True(Program.Tests.ShopTests.RunUntil(() => {
			if (UnityEngine.Frame.Texts.Exists(t => t.text.StartsWith(MyFormBase.LT("ｱﾌﾟﾘ起動中")))) gauge.Add(Lib.GetRatio(boot.loadCnt_, (int)max.GetValue(boot)));	// as its LoadBox draws it
			return FormManager.GetInstance().GetTopForm() is TitleForm;
		}));
		Assert.Equal(0, gauge[0]);
		Assert.True(gauge[0] < gauge[gauge.Count - 1]);
	}

	// In a debug build, key 0 on the map opens the debug form (GameForm: Config.DEBUG && KEY_BIT_0 pushes a DebugForm); 戻る closes it.
	[Fact]
	public void KeyZeroOnTheMapOfADebugBuildOpensTheDebugForm()
	{
		AppData ap = OnTheMap();
		Config.DEBUG = true;	// a debug build
		try {
			Program.Tests.MenuTests.Press(UnityEngine.KeyCode.Alpha0);
			Assert.IsType<DebugForm>(FormManager.GetInstance().GetTopForm());
			Program.Tests.MenuTests.Press(UnityEngine.KeyCode.Menu);
			Assert.Same(ap.frmGame_, FormManager.GetInstance().GetTopForm());
		} finally {
			Config.DEBUG = false;
		}
	}
}
