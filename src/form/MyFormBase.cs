using System;
using System.Collections.Generic;
using bririlin.unity.form;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using ext.ui;
using main;
using surface;

namespace form
{
	// The base of every form of the game: shared state, windows, buttons, touch areas and text helpers.
	public class MyFormBase : FormBase
	{
		public class Button
		{
			public delegate int[] Area(object obj);
			public delegate void Render(Graphics g, float x, float y, object obj);
			public delegate void Action(object obj);
			public delegate void Active(ref bool active, ref bool light, object obj);

			private readonly MyFormBase parent_;
			public object object_;
			private Area area_;
			private Render render_;
			private Action action_;
			private Active active_;

			public Button(MyFormBase parent, object obj)
			{
				parent_ = parent;
				object_ = obj;
			}

			public void SetArea(Area area) { area_ = area; }
			public void SetRender(Render render) { render_ = render; }
			public void SetAction(Action action) { action_ = action; }
			public void SetActive(Active active) { active_ = active; }

			public void PushAction()
			{
				if (action_ != null) action_(object_);
			}

			// Draws the button at (x, y) for obj; an inactive one is greyed and takes no touch, a lit one blinks.
			public void Draw(Graphics g, float x, float y, int[] touch, object obj)
			{
				bool active = true, light = false;
				if (active_ != null) active_(ref active, ref light, obj);
				if (!active) ext.util.Lib.SetAlpha(g, 128);
				if (render_ != null) render_(g, x, y, obj);
				if (!active) ext.util.Lib.ClearAlpha(g);
				if (light && parent_.loopCounter_ / 4 % 2 == 0) {
					ext.util.Lib.SetAlpha(g, 96);
					if (render_ != null) render_(g, x, y, obj);
					ext.util.Lib.ClearAlpha(g);
				}
				int[] r = area_ == null ? null : area_(obj);
				if (r != null && active) parent_.AddTouch(g, (int)x + r[0], (int)y + r[1], r[2], r[3], touch);
			}
		}

		public static AppData apdat_;
		public static GameView view_;
		public static int WINDOW_OFFSET_Y;

		public const int STATE_NONE = 0;	// the map form back in its main state (GameForm.STATE_MAIN)
		public const int RESULT_YES = 0;
		public const int RESULT_NO = 1;
		public const int SL_NONE = 0;
		public const int SL_RIGHT = 3;
		public const int FT_GET = 8;
		public const int FT_INFO_SHOW = 20;

		public static readonly int SP_SPRITE_INDEX = ResourceManager.SEB_SPRITE_ID;
		public static readonly int SP_MARGIN_LEFT = ResourceManager.SEB_SPRITE_SX;
		public static readonly int SP_MARGIN_TOP = ResourceManager.SEB_SPRITE_SY;
		public static readonly int SP_WIDTH = ResourceManager.SEB_SPRITE_WIDTH;
		public static readonly int SP_HEIGHT = ResourceManager.SEB_SPRITE_HIGHT;
		public static readonly int SP_DEST_COLOR = ResourceManager.SEB_SPRITE_DEST_COLOR;
		public static readonly int SP_DEST_BLEND = ResourceManager.SEB_SPRITE_DEST_BLEND;

		public const int WNDFLAG_BOX = 1;
		public const int WNDFLAG_LEFT_ARW = 2;
		public const int WNDFLAG_RIGHT_ARW = 4;
		public const int WNDRET_LEFT = 0;
		public const int WNDRET_TOP = 1;
		public const int WNDRET_RIGHT = 2;
		public const int WNDRET_BOTTOM = 3;
		public const int WNDRET_BOX_LEFT = 4;
		public const int WNDRET_BOX_TOP = 5;
		public const int WNDRET_BOX_RIGHT = 6;
		public const int WNDRET_BOX_BOTTOM = 7;
		public const int WNDRET_BOX_END = 8;

		// Touch specs made by Click (a tap) and Drug (a slide over a row of choices): {kind, value, enable, se}.
		private const int TOUCH_CLICK = 0;
		private const int TOUCH_DRUG = 1;
		// A touch value under 32 is the bit of the key it presses (GameView): the decide key and the page arrows' left and right keys.
		private const int KEY_BIT_S3 = 20, KEY_BIT_LEFT = 16, KEY_BIT_RIGHT = 18;

		public Canvas canvas_;
		public FormManager formMan_;
		public IApplication app_;
		public SubForm dialog_;
		public ScrollList scrollList_;
		public GamePad pad_;
		public MyFormBase parent_;
		public int loopCounter_;
		public int result_ = -1;
		public bool backAlpha_ = true;
		public bool DrawWindowLRTouch_ = true;	// a paged window's arrows press left and right: 施設情報 and 全体情報 turn only on those keys
		protected ScrollList.SetList vf;
		protected ScrollList.SetList vg;

		private readonly string[] softLabels_ = { "", "", null, null };	// none until the form sets them
		private readonly Dictionary<int, int> touchValues_ = new Dictionary<int, int>();

		public MyFormBase(int id) : base(id)
		{
			apdat_ = AppData.GetInstance();
			view_ = GameView.GetInstance();
		}

		public override bool Init()
		{
			apdat_ = AppData.GetInstance();
			view_ = GameView.GetInstance();
			canvas_ = Canvas.GetInstance();
			formMan_ = FormManager.GetInstance();
			app_ = IApplication.GetCurrentApp();
			pad_ = GamePad.GetInstance();
			loopCounter_ = 0;
			if (formMan_.GetTopForm() == this) ApplySoftLabels();	// a form that sets none shows none (PrintForm starts off the stack)
			return true;
		}

		public override bool Update()
		{
			return true;
		}

		public override void Draw(Graphics g)
		{
		}

		public override bool Resume()
		{
			ApplySoftLabels();
			return true;
		}

		public override bool Finish()
		{
			return true;
		}

		public virtual bool CheckMainWindow()
		{
			return true;
		}

		public bool Push(string text)
		{
			return Push(text, string.Empty);
		}

		public bool Push(string text, string buttons)
		{
			dialog_ = SubForm.MakeDialog(text, buttons);
			return Push(dialog_);
		}

		// ---- soft labels

		public void SetSoftLabel(int left, int right)
		{
			SetSoftLabel(AppData.softLabels_[left], AppData.softLabels_[right], null, null);
		}

		public void SetSoftLabel(string left, string right)
		{
			SetSoftLabel(left, right, null, null);
		}

		public void SetSoftLabel(string left, string right, string third, string fourth)
		{
			softLabels_[0] = left;
			softLabels_[1] = right;
			softLabels_[2] = third;
			softLabels_[3] = fourth;
			ApplySoftLabels();
		}

		private void ApplySoftLabels()
		{
			if (canvas_ == null) return;
			for (int i = 0; i < softLabels_.Length; i++) canvas_.SetSoftLabel(i, softLabels_[i]);
		}

		// ---- text

		public static string LT(string text)
		{
			return system.BririlinText.LT(text);
		}

		public static string LT(string text, string args)
		{
			return StringUtil.Replace(LT(text), args);
		}

		public static string LT(string text, long arg)
		{
			return LT(text, arg.ToString());
		}

		// The arguments, each a tab-separated run of <n> values, put one after another.
		public static string LT(string text, object[] args)
		{
			return LT(text, string.Join("\t", args));
		}

		public static string LF(string format)
		{
			return format;
		}

		public static bool Jp()
		{
			return Language.Japanese();
		}

		public static bool En()
		{
			return Language.English();
		}

		public string YEN(long value)
		{
			return Jp() ? main.AppData.CommaSeparate(value) + "円" : "\\" + main.AppData.CommaSeparate(value);
		}

		public bool IsHalfDay()
		{
			return DateTime.Now.DayOfWeek == DayOfWeek.Sunday;
		}

		public static int GetBoxFooterY(int boxBottom)
		{
			return boxBottom + 4;
		}

		// ---- touch

		public static int[] Click(int value)
		{
			return Click(value, 1, 1);
		}

		// The sound comes before the switch here (the photo button's and the point box's Click(value, 0, 1) are live).
		public static int[] Click(int value, int se, int enable)
		{
			return new[] { TOUCH_CLICK, value, enable, se };
		}

		public static int[] Drug(int value, int enable, int se)
		{
			return new[] { TOUCH_DRUG, value, enable, se };
		}

		public static int Tv(int type, int value)
		{
			return (int)((uint)type & 0xFFFF0000) | (value & 0xFFFF);
		}

		public int[] AddTouch(Graphics g, int[] rect, int[] touch)
		{
			if (rect != null) AddTouch(g, rect[0], rect[1], rect[2], rect[3], touch);
			return rect;
		}

		public void AddTouch(Graphics g, int x, int y, int w, int h, int[] touch)
		{
			if (touch == null || touch[2] == 0) return;
			GameView.AddTouch(g, touch[0] == TOUCH_CLICK ? GameView.TOUCH_BOX : GameView.TOUCH_AREA, x, y, w, h, touch[1]);
		}

		// The whole screen presses the right soft key, where the menus put 戻る.
		public void AddTouchFullBack()
		{
			GameView v = GameView.GetInstance();
			v.AddTouchComponent(GameView.TOUCH_BOX, 0, 0, v.GetGameWidth(), v.GetGameHeight(), 22, null);
		}

		public int GetTouchValue(int type)
		{
			return GetTouchValue(type, 0);
		}

		public override int GetTouchValue(int type, int index)
		{
			int v;
			int[] slot = Setting(type);
			if (slot != null) return slot[0] == 0 ? apdat_.save_.ints[slot[1]] : apdat_.sysSave_.ints[slot[1]];
			return touchValues_.TryGetValue((int)((uint)type & 0xFFFF0000), out v) ? v : 0;
		}

		public override void SetTouchValue(int type, int value)
		{
			int[] slot = Setting(type);
			if (slot == null) touchValues_[(int)((uint)type & 0xFFFF0000)] = value;
			else if (slot[0] == 0) apdat_.save_.ints[slot[1]] = value;
			else apdat_.sysSave_.ints[slot[1]] = value;
		}

		// The config's settings by their touch type: {0: the game's save / 1: the system save, its slot}.
		private static int[] Setting(int type)
		{
			switch ((int)((uint)type & 0xFFFF0000)) {
			case 0x60000: return new[] { 0, AppData.SAVEI_QUALITY };
			case 0x70000: return new[] { 0, AppData.SAVEI_GAME_SPEED };
			case 0x80000: return new[] { 1, AppData.SYSSAVEI_BGM_LEVEL };
			case 0x90000: return new[] { 1, AppData.SYSSAVEI_SE_LEVEL };
			case 0xB0000: return new[] { 1, AppData.SYSSAVEI_SCREEN_ORIENTATION };
			case 0x210000: return new[] { 1, AppData.SYSSAVEI_DISP_SPEED };
			case 0x220000: return new[] { 1, AppData.SYSSAVEI_DISP_HEIGHT };
			}
			return null;
		}

		public override bool OnTouchEvent(TouchEvent e)
		{
			return true;
		}

		// ---- windows

		internal static void Frame(Graphics g, int x, int y, int w, int h, int outer, int inner, int fill)
		{
			g.SetColor(outer);
			g.DrawRect(x, y, w - 1, h - 1);
			g.SetColor(inner);
			g.DrawRect(x + 1, y + 1, w - 3, h - 3);
			g.SetColor(fill);
			g.FillRect(x + 2, y + 2, w - 4, h - 4);
		}

		internal static void DrawTitle(Graphics g, string title, int cx, int y)
		{
			if (string.IsNullOrEmpty(title)) return;
			int tw = g.GetFont(null).StringWidth(title) + 16;
			Frame(g, cx - tw / 2, y - 8, tw, 17, Graphics.GetColorOfRGB(40, 60, 140), Graphics.GetColorOfRGB(255, 255, 255), Graphics.GetColorOfRGB(70, 100, 200));
			g.SetColor(255, 255, 255);
			g.DrawString(title, cx, y - 6, Graphics.HCENTER | Graphics.TOP);
		}

		private void DimBack(Graphics g, int alpha)
		{
			if (!backAlpha_ || alpha <= 0) return;
			ext.util.Lib.SetAlpha(g, alpha);
			g.SetColor(0, 0, 0);
			g.FillRect(-g.GetOriginX(), -g.GetOriginY(), view_.GetGameWidth(), view_.GetGameHeight());
			ext.util.Lib.ClearAlpha(g);
		}

		public int[] DrawWindow(Graphics g, int width, int height, int x, int y, string title)
		{
			return DrawWindow(g, width, height, x, y, title, 0, 1, DrawWindowLRTouch_);
		}

		public int[] DrawWindow(Graphics g, int width, int height, int x, int y, string title, int page, int pageMax)
		{
			return DrawWindow(g, width, height, x, y, title, page, pageMax, DrawWindowLRTouch_);
		}

		// A window centred on the screen moved by (x, y), with its title and, over several pages, "page/max" and arrows that turn it.
		public int[] DrawWindow(Graphics g, int width, int height, int x, int y, string title, int page, int pageMax, bool lrTouch)
		{
			int flag = WNDFLAG_BOX | (pageMax > 1 ? WNDFLAG_LEFT_ARW | WNDFLAG_RIGHT_ARW : 0);
			int[] ret = WindowRect(width, height, x, y, 6, 6, 6);
			DimBack(g, 128);
			DrawFrame(g, ret, title, flag);
			if (pageMax > 1) {
				g.SetColor(255, 255, 255);
				g.DrawString((page + 1) + "/" + pageMax, ret[WNDRET_RIGHT] - 8, ret[WNDRET_TOP] - 6, Graphics.RIGHT | Graphics.TOP);
				if (lrTouch) {
					int cy = (ret[WNDRET_TOP] + ret[WNDRET_BOTTOM]) / 2;
					GameView.AddTouch(g, GameView.TOUCH_BOX, ret[WNDRET_LEFT] - 12, cy - 16, 24, 32, KEY_BIT_LEFT);
					GameView.AddTouch(g, GameView.TOUCH_BOX, ret[WNDRET_RIGHT] - 12, cy - 16, 24, 32, KEY_BIT_RIGHT);
				}
			}
			// What follows is drawn in the window's coordinates.
			g.SetOrigin(g.GetOriginX() + ret[WNDRET_LEFT], g.GetOriginY() + ret[WNDRET_TOP]);
			return ret;
		}

		public int[] DrawWindow(Graphics g, int width, int height, string title, int frameW, int frameH, int bottom, int flag)
		{
			return DrawWindow(g, width, height, title, frameW, frameH, bottom, 128, flag);
		}

		// A window with an inner box: the result gives the window and box edges (WNDRET_*).
		public int[] DrawWindow(Graphics g, int width, int height, string title, int frameW, int frameH, int bottom, int backAlpha, int flag)
		{
			int[] ret = WindowRect(width, height, 0, WINDOW_OFFSET_Y, frameW, frameH, bottom);
			DimBack(g, backAlpha);
			DrawFrame(g, ret, title, flag);
			return ret;
		}

		private int[] WindowRect(int width, int height, int x, int y, int frameW, int frameH, int bottom)
		{
			int[] ret = new int[WNDRET_BOX_END];
			ret[WNDRET_LEFT] = (view_.GetGameWidth() - width) / 2 + x;
			ret[WNDRET_TOP] = (view_.GetGameHeight() - height) / 2 + y;
			ret[WNDRET_RIGHT] = ret[WNDRET_LEFT] + width;
			ret[WNDRET_BOTTOM] = ret[WNDRET_TOP] + height;
			ret[WNDRET_BOX_LEFT] = ret[WNDRET_LEFT] + frameW;
			ret[WNDRET_BOX_RIGHT] = ret[WNDRET_RIGHT] - frameW;
			ret[WNDRET_BOX_TOP] = ret[WNDRET_TOP] + frameH;
			ret[WNDRET_BOX_BOTTOM] = ret[WNDRET_BOTTOM] - bottom;
			return ret;
		}

		private void DrawFrame(Graphics g, int[] r, string title, int flag)
		{
			int w = r[WNDRET_RIGHT] - r[WNDRET_LEFT], h = r[WNDRET_BOTTOM] - r[WNDRET_TOP];
			Frame(g, r[WNDRET_LEFT], r[WNDRET_TOP], w, h, Graphics.GetColorOfRGB(40, 60, 140), Graphics.GetColorOfRGB(255, 255, 255), Graphics.GetColorOfRGB(110, 150, 230));
			if ((flag & WNDFLAG_BOX) != 0) {
				g.SetColor(250, 248, 240);
				g.FillRect(r[WNDRET_BOX_LEFT], r[WNDRET_BOX_TOP], r[WNDRET_BOX_RIGHT] - r[WNDRET_BOX_LEFT], r[WNDRET_BOX_BOTTOM] - r[WNDRET_BOX_TOP]);
			}
			int cy = r[WNDRET_TOP] + h / 2;
			if ((flag & WNDFLAG_LEFT_ARW) != 0) DrawArrow(g, r[WNDRET_LEFT] - 2, cy, -1);
			if ((flag & WNDFLAG_RIGHT_ARW) != 0) DrawArrow(g, r[WNDRET_RIGHT] + 2, cy, 1);
			DrawTitle(g, title, (r[WNDRET_LEFT] + r[WNDRET_RIGHT]) / 2, r[WNDRET_TOP]);
		}

		private void DrawArrow(Graphics g, int x, int y, int dir)
		{
			int shift = loopCounter_ / 3 % 2 * dir;
			g.SetColor(255, 210, 40);
			for (int i = 0; i < 6; i++) g.FillRect(x + shift + dir * i, y - 6 + i, 1, 12 - i * 2);
		}

		// Arrows at x and x + width that press the left and right keys, which the caller's Update reads.
		public void DrawLRArrow(Graphics g, int x, int y, int width)
		{
			DrawLRPanel(g, x + 8, y, width - 16, KEY_BIT_LEFT, KEY_BIT_RIGHT, 1);
		}

		// Arrows either side of the width from x (the caller draws the value between them); a tap on one presses the key
		// of bit leftKey or rightKey, which the caller's Update reads (se goes to the touch as Click takes it).
		public void DrawLRPanel(Graphics g, int x, int y, int width, int leftKey, int rightKey, int se)
		{
			DrawArrow(g, x - 8, y, -1);
			DrawArrow(g, x + width + 8, y, 1);
			AddTouch(g, x - 20, y - 10, 20, 20, Click(leftKey, se, 1));
			AddTouch(g, x + width, y - 10, 20, 20, Click(rightKey, se, 1));
		}

		public int[] DrawBoard(Graphics g, int x, int y, int frame, int width)
		{
			int h = 44;
			Frame(g, x, y, width, h, Graphics.GetColorOfRGB(120, 100, 70), Graphics.GetColorOfRGB(250, 240, 210), Graphics.GetColorOfRGB(235, 220, 180));
			return new[] { x + 4, y + 4, width - 8, h - 8 };
		}

		private int[] DrawButtonBox(Graphics g, string text, int x, int y, int w, int h, bool active, bool cursor, int[] touch)
		{
			int fill = !active ? Graphics.GetColorOfRGB(170, 170, 170) : cursor ? Graphics.GetColorOfRGB(255, 150, 40) : Graphics.GetColorOfRGB(70, 120, 220);
			Frame(g, x, y, w, h, Graphics.GetColorOfRGB(40, 40, 60), Graphics.GetColorOfRGB(255, 255, 255), fill);
			g.SetColor(255, 255, 255);
			g.DrawString(text, x + w / 2, y + (h - g.GetFont(null).GetHeight()) / 2, Graphics.HCENTER | Graphics.TOP);
			int[] rect = { x, y, w, h };
			if (active) AddTouch(g, rect, touch);
			return rect;
		}

		public int[] DrawDecideButton(Graphics g, string text, int x, int y, bool active)
		{
			return DrawDecideButton(g, text, x, y, active, active, true, Click(KEY_BIT_S3));
		}

		// Always shown: an inactive one (its text says why) is greyed.
		public int[] DrawDecideButton(Graphics g, string text, int x, int y, bool active, bool light)
		{
			return DrawDecideButton(g, text, x, y, light, active, true, Click(KEY_BIT_S3));
		}

		// The centred decide button at (x, y); with no touch given it stands for the decide key. The price buttons pass
		// (ok, ok, true): one the player cannot pay for stays, greyed.
		public int[] DrawDecideButton(Graphics g, string text, int x, int y, bool cursor, bool active, bool visible, int[] touch)
		{
			if (!visible) return null;
			int w = Math.Max(80, g.GetFont(null).StringWidth(text) + 24);
			return DrawButtonBox(g, text, x - w / 2, y, w, 22, active, cursor && active && loopCounter_ / 4 % 2 == 0, touch ?? Click(KEY_BIT_S3));
		}

		public int[] DrawSelectBox(Graphics g, string text, int x, int y, int w, int anchor, bool active, bool cursor, int[] touch)
		{
			int[] p = Graphics.GetAnchorPosition(x, y, w, 20, anchor);
			return DrawButtonBox(g, text, p[0], p[1], w, 20, active, cursor, touch);
		}

		public void FillCommandArea(Graphics g, bool select, int x, int y, int w, int h, bool cursor, int touchValue)
		{
			FillCommandArea(g, select, x, y, w, h, cursor, Click(touchValue));
		}

		public void FillCommandArea(Graphics g, bool select, int x, int y, int w, int h, bool cursor, int[] touch)
		{
			g.SetColor(select ? Graphics.GetColorOfRGB(255, 230, 150) : Graphics.GetColorOfRGB(245, 245, 235));
			g.FillRect(x, y, w, h);
			if (select && cursor) {
				g.SetColor(255, 150, 40);
				g.DrawRect(x, y, w - 1, h - 1);
			}
			AddTouch(g, x, y, w, h, touch);
		}

		public void DrawSubCommandBox(Graphics g, string title, string[] items, int select, int touchType, int[] colors, string[] notes, int anchor)
		{
			int w = 0;
			foreach (string s in items) w = Math.Max(w, g.GetFont(null).StringWidth(s));
			w += 40;
			int h = items.Length * 22 + 30;
			int x = (view_.GetGameWidth() - w) / 2, y = (view_.GetGameHeight() - h) / 2 + WINDOW_OFFSET_Y;
			Frame(g, x, y, w, h, Graphics.GetColorOfRGB(40, 60, 140), Graphics.GetColorOfRGB(255, 255, 255), Graphics.GetColorOfRGB(110, 150, 230));
			DrawTitle(g, title, x + w / 2, y);
			for (int i = 0; i < items.Length; i++) {
				int iy = y + 16 + i * 22;
				FillCommandArea(g, i == select, x + 6, iy, w - 12, 20, true, Tv(touchType, i));
				g.SetColor(colors != null ? colors[i] : Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawString(items[i], x + w / 2, iy + 3, Graphics.HCENTER | Graphics.TOP);
			}
		}

		public void DrawMark(Graphics g, int x, int y, string text, bool active)
		{
			int w = g.GetFont(null).StringWidth(text) + 8;
			g.SetColor(active ? Graphics.GetColorOfRGB(230, 60, 60) : Graphics.GetColorOfRGB(150, 150, 150));
			g.FillRect(x, y, w, 14);
			g.SetColor(255, 255, 255);
			g.DrawString(text, x + w / 2, y + 1, Graphics.HCENTER | Graphics.TOP);
		}

		public void DrawNewMark(Graphics g, float x, float y)
		{
			DrawNewMark(g, x, y, true);
		}

		public virtual void DrawNewMark(Graphics g, float x, float y, bool shining)
		{
			bool lit = !shining || loopCounter_ / 4 % 2 == 0;
			g.SetColor(lit ? Graphics.GetColorOfRGB(255, 40, 40) : Graphics.GetColorOfRGB(200, 30, 30));
			g.FillRect(x, y, 22, 11);
			g.SetColor(255, 255, 255);
			g.DrawString("NEW", x + 11, y, Graphics.HCENTER | Graphics.TOP);
		}

		public void DrawMenuFont(Graphics g, string text, int x, int y, bool focus, int anchor)
		{
			g.SetColor(focus ? Graphics.GetColorOfRGB(255, 240, 80) : Graphics.GetColorOfRGB(255, 255, 255));
			g.DrawString(text, x, y, anchor);
		}

		public void DrawMapChangeButton(Graphics g, int x, int y, int index, int type, bool active, int frame)
		{
			int dy = Math.Min(0, frame * 4 - 24);
			DrawButtonBox(g, type == 1 ? LT("メイン") : LT("サブ"), x, y + dy, 70, 20, active, index == 0, null);
		}
	}
}
