using bririlin.unity.ui;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	public class CanvasTests
	{
		[Fact]
		public void KeyPulseLastsOneFrame()
		{
			Canvas cv = Canvas.GetInstance();
			Input.SetKey(KeyCode.Return, true);
			cv.UpdateFrame();
			Assert.True(cv.CheckKeyPulse(Canvas.KEY_S3));
			cv.UpdateFrame();
			Assert.False(cv.CheckKeyPulse(Canvas.KEY_S3));
			Assert.True(cv.CheckKeyState(Canvas.KEY_S3));
			Input.SetKey(KeyCode.Return, false);
			cv.UpdateFrame();
			Assert.False(cv.CheckKeyState(Canvas.KEY_S3));
		}

		[Fact]
		public void RepeatComesAtItsInterval()
		{
			Canvas cv = Canvas.GetInstance();
			cv.SetKeyRepeatInterval(3);
			Input.SetKey(KeyCode.DownArrow, true);
			string seen = "";
			for (int i = 0; i < 7; i++)
			{
				cv.UpdateFrame();
				seen += cv.CheckKeyRepeat(Canvas.KEY_DOWN) ? "R" : ".";
			}
			Input.SetKey(KeyCode.DownArrow, false);
			cv.UpdateFrame();
			Assert.Equal("R..R..R", seen);
		}

		[Fact]
		public void TextOutsideTheClipIsNotDrawn()
		{
			Graphics g = new Graphics();
			Frame.Begin();
			g.PushOrigin(10, 20);
			g.PushClip(0, 0, 100, 30);
			g.DrawString("ab", 50, 0, Graphics.RIGHT);
			g.DrawString("hidden", 0, 40);
			g.PopClip();
			Assert.Single(Frame.Texts);
			Assert.Equal(50 - 12 + 10, Frame.Texts[0].x);
			Assert.Equal(20, Frame.Texts[0].y);
		}

		// A text stands where its anchor puts it: above a BOTTOM point (the boot's label over its gauge), centred in a
		// DrawText's width and shrunk into it (the pad's soft keys), a DrawString2's lines one under the other, a message
		// in the middle of its box.
		[Fact]
		public void TextsStandWhereTheirAnchorsPutThem()
		{
			Graphics g = new Graphics();
			int h = g.GetFont().GetHeight();
			Frame.Begin();
			g.DrawString("ab", 50, 100, Graphics.LEFT | 64);	// BOTTOM, as BootForm writes it
			g.DrawText("ab", 20, 0, 60, Graphics.HCENTER | Graphics.TOP);
			g.DrawText("abcdefghijklmnopqrst", 100, 0, 60, Graphics.HCENTER | Graphics.TOP);
			g.DrawString2("a<br>b", 0, 0);
			TextLayout.Draw(g, "ab", 0, 200, 100, 60, 0, 5, Graphics.LEFT | Graphics.VCENTER);	// an event's message in its box
			Assert.Equal(100 - h, Frame.Texts[0].y);
			Assert.Equal(20 + 30 - 6, Frame.Texts[1].x);
			Assert.InRange(Frame.Texts[2].x, 100, 130);
			Assert.True(Frame.Texts[3].y + h <= Frame.Texts[4].y, Frame.Texts[4].y.ToString());
			Assert.Equal(200 + (60 - h) / 2, Frame.Texts[5].y);
		}

		[Fact]
		public void ColourMarkupTakesNoRoom()
		{
			Graphics g = new Graphics();
			Frame.Begin();
			g.DrawString("<co=255,0,0>ab</co>", 50, 0, Graphics.RIGHT);
			Assert.Equal("ab", Frame.Texts[0].text);
			Assert.Equal(50 - 12, Frame.Texts[0].x);
		}

		[Fact]
		public void TheDefaultResortNamesMarkTakesNoRoom()
		{
			Graphics g = new Graphics();
			Frame.Begin();
			g.DrawString(game.Player.defTeamName, 100, 0, Graphics.RIGHT);
			Assert.Equal("ほがらか高原", Frame.Texts[0].text);
			Assert.Equal(100 - 72, Frame.Texts[0].x);
		}

		[Fact]
		public void ALineStartsWithNoClosingMarkAndAColourTagShowsOnlyWhole()
		{
			TextLayout t = new TextLayout();
			t.SetSize(160, 0);
			t.SetText("週末は大雪になる見込みです。");
			t.Flush();
			Frame.Begin();
			t.Draw(new Graphics(), 0, 0);
			Assert.Equal(new[] { "週末は大雪になる見込みで", "す。" }, Frame.Texts.ConvertAll(x => x.text));
			t.SetText("本部との<co=255,0,0>通信</co>");
			t.SetSpeed(800);
			t.Frame();
			Frame.Begin();
			t.Draw(new Graphics(), 0, 0);
			Assert.Equal("本部との", Frame.Texts[0].text);
		}
	}
}
