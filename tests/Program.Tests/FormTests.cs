using System.Collections.Generic;
using System.IO;
using bririlin.unity.form;
using bririlin.unity.io;
using bririlin.unity.surface;
using Xunit;

public class FormTests
{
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
		UnityEngine.Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "uires-rs-" + System.Guid.NewGuid());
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
