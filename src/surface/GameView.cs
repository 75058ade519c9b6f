using System;
using System.Collections.Generic;
using bririlin.unity.form;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using form;

namespace surface
{
	// ゲーム画面。フォームはここに描き、描く間に登録したタッチ領域がフォームのタッチ値とキー入力になる
	public class GameView : SurfaceBase
	{
		public const int TOUCH_BOX = 1;			// タップ: 値を選ぶ、選択中なら決定
		public const int TOUCH_FULL = 2;		// 画面全体: 決定
		public const int TOUCH_FULL_BACK = 4;	// 画面全体: 決定（ダイアログ送り）
		public const int TOUCH_DECIDE = 5;		// 決定ボタン
		public const int TOUCH_SCROLL_THIN = 12;	// フォームが描く細いバー: 値 {全体, 表示数, 選ぶ種類} の指の高さの所を選ぶ
		public const int TOUCH_AREA = 13;		// 押した所で値を選ぶ、選択中を離すと決定。値 {全体, 表示数, 選択種類} があればスクロール
		public const int TOUCH_SCROLL = 14;		// スクロールバー（描画もここ）
		public const int TOUCH_VOLUME = 15;		// スライダー
		public const int TOUCH_CAMERA = 17;		// ドラッグはフォームが受ける
		public const int TOUCH_RIGHT = 20;		// 値を選び、拡張値のキーを押す
		public const int TOUCH_LEFT = 21;
		public const int TOUCH_KEY_H = 23;		// 押している間、値番目のキーを押す
		public const int TOUCH_KEY_V = 26;
		public const int TOUCH_ENTER = 29;		// タップで選んで決定
		public const int FLAG_VERTICAL_DRAG = 0x100;
		const int TYPE_KEY = 0x10000;			// 拡張値の種類: 下位がキーのビット番号

		public delegate void DelayPaint(Graphics g, float x, float y);

		static GameView instance_;
		static Image[] images_;
		static readonly string[] FILENAMES = { "scroll.png" };
		public static bool scrollBarMargin_;
		public int lastTouchX, lastTouchY;
		readonly List<object[]> delay_ = new List<object[]>();
		bool downSelected_;
		long chosenKey_ = -1;
		int chosenValue_;
		FormBase chosenForm_;

		public static GameView GetInstance()
		{
			if (instance_ == null) instance_ = new GameView();
			return instance_;
		}

		public static void Load(JarInflater jar)
		{
			images_ = new Image[FILENAMES.Length];
			for (int i = 0; i < images_.Length; i++)
			{
				if (jar.GetSize(FILENAMES[i]) != -1) images_[i] = Image.Load(jar.GetData(FILENAMES[i]));
			}
		}

		// ゲーム座標での幅・高さ
		public int GetGameWidth() { return (int)(GetWidth() * 100 / GetScaleRatio()); }

		public int GetGameHeight() { return (int)(GetHeight() * 100 / GetScaleRatio()); }

		public bool IsSideMode() { return GetGameWidth() > GetGameHeight(); }

		// パッドが重なる時、左右のソフトキーが占める幅・高さ
		public int GetSideSoftWidth(bool force)
		{
			GamePad pad = GamePad.GetInstance();
			return force || pad.GetMode() == GamePad.MODE_OVERLAP ? pad.GetSideSize() : 0;
		}

		public int GetSideSoftHeight()
		{
			return GamePad.GetInstance().GetMode() == GamePad.MODE_OVERLAP ? GamePad.TEXTURES[GamePad.TEX_SBUTTON_L][GamePad.T_H] : 0;
		}

		public static void AddTouch(int id)
		{
			GameView v = GetInstance();
			v.AddTouchComponent(id, 0, 0, v.GetGameWidth(), v.GetGameHeight(), 0, null);
		}

		public static void AddTouch(Graphics g, int id, float x, float y, float w, float h)
		{
			AddTouch(g, id, x, y, w, h, 0, null);
		}

		public static void AddTouch(Graphics g, int id, float x, float y, float w, float h, int value)
		{
			AddTouch(g, id, x, y, w, h, value, null);
		}

		public static void AddTouch(Graphics g, int id, float x, float y, float w, float h, int value, TouchOption option)
		{
			if ((id == TOUCH_SCROLL || id == TOUCH_SCROLL_THIN) && scrollBarMargin_)
			{
				option = (option ?? TouchOption.Create()).Margin(8, 0, 8, 0);
			}
			TouchComponent c = GetInstance().AddTouchComponent(id, (int)(x + g.GetOriginX()), (int)(y + g.GetOriginY()), (int)w, (int)h, value, option);
			if (IsScroll(c))
			{
				option.drag_ = true;
			}
		}

		// スプライトの範囲をタッチ領域にして描く
		public static void AddTouch(Graphics g, int id, float x, float y, Seb seb, int frame, int value, TouchOption option)
		{
			seb.DrawFrame(g, x, y, seb.GetManager().img, frame, -1);
			short[] r = seb.GetBoundingRect(frame);
			AddTouch(g, id, x + r[0], y + r[1], r[2], r[3], value, option);
		}

		// 全フォームの後に描く
		public void AddDelayPaintBuffer(Graphics g, ResourceManager res, float x, float y, int seb)
		{
			AddDelayPaintBuffer(g, res, x, y, seb, -1, -1);
		}

		public void AddDelayPaintBuffer(Graphics g, ResourceManager res, float x, float y, int seb, int frame, int layer)
		{
			AddDelayPaintBuffer(g, (r, px, py) => res.DrawSeb(r, px, py, seb, frame < 0 ? res.seb[seb].GetCurFrame() : frame, layer), x, y);
		}

		public void AddDelayPaintBuffer(Graphics g, DelayPaint paint, float x, float y)
		{
			delay_.Add(new object[] { paint, x + g.GetOriginX(), y + g.GetOriginY() });
		}

		public TouchEffect AddEffect(int id, float x, float y, int componentId, object arg)
		{
			TouchComponent c = null;
			foreach (TouchComponent t in components_)
			{
				if (t.id == componentId) c = t;
			}
			return TouchEffectManager.GetInstance().AddEffect(this, id, x, y, c, arg);
		}

		public override void Draw(Graphics g)
		{
			g.SetRenderRect(GetX(), GetY(), GetWidth(), GetHeight());
			g.Scale(GetScaleRatio());
			g.ClearClip();
			g.SetOrigin(0, 0);
			FormManager.GetInstance().DrawAllForms();
			g.SetOrigin(0, 0);
			foreach (object[] d in delay_)
			{
				((DelayPaint)d[0])(g, (float)d[1], (float)d[2]);
			}
			delay_.Clear();
			FormBase form = FormManager.GetInstance().GetTopForm();
			foreach (TouchComponent c in components_)
			{
				if (c.id == TOUCH_SCROLL && form != null && IsScroll(c) && (c.option.flag & 512) == 0) DrawScrollBar(g, c, form);
			}
		}

		void DrawScrollBar(Graphics g, TouchComponent c, FormBase form)
		{
			int[] v = c.option.values_;
			int knob = Math.Max(4, c.height * v[1] / Math.Max(1, v[0]));
			int y = c.y + (c.height - knob) * form.GetTouchValue(c.value, 0) / Math.Max(1, v[0] - v[1]);
			g.SetColor(200, 200, 200);
			g.FillRect(c.x, c.y, c.width, c.height);
			if (images_ != null && images_[0] != null)
			{
				g.DrawScaledImage(images_[0], c.x, y, c.width, knob, 0, 0, images_[0].GetWidth(), images_[0].GetHeight());
				return;
			}
			g.SetColor(90, 110, 200);
			g.FillRect(c.x, y, c.width, knob);
		}

		protected override void OnTouchEvent(TouchEvent e)
		{
			lastTouchX = e.x;
			lastTouchY = e.y;
			FormBase form = FormManager.GetInstance().GetTopForm();
			// A touch held on what is drawn no more (the screen has changed under it) acts no more; letting go still ends it.
			if (e.type != TouchEvent.UP && e.type != TouchEvent.OUT && !components_.Exists(t => t.id == e.component.id && t.value == e.component.value)) return;
			if (form == null || !form.inited_ || !form.OnTouchEvent(e)) return;	// a form opened since the frame was drawn has not started
			try
			{
				Dispatch(form, e);
			}
			catch (UIException)
			{
				// そのフォームが扱わない種類の値
			}
		}

		void Dispatch(FormBase form, TouchEvent e)
		{
			TouchComponent c = e.component;
			bool click = e.type == TouchEvent.CLICK;
			if (click && (form != chosenForm_ || c.GetKey() != chosenKey_)) chosenKey_ = -1;	// 別の物を押したか別のフォームなら、選んだ物は忘れる
			switch (c.id)
			{
				case TOUCH_CAMERA:
					break;
				case TOUCH_KEY_H:
				case TOUCH_KEY_V:
					if (e.type == TouchEvent.DOWN) Canvas.GetInstance().KeyDown(1 << c.value, true);
					if (e.type == TouchEvent.UP || e.type == TouchEvent.OUT) Canvas.GetInstance().KeyUp(1 << c.value);
					break;
				case TOUCH_AREA:
				case TOUCH_SCROLL:
					if (IsScroll(c))
					{
						if (e.type == TouchEvent.DOWN || e.type == TouchEvent.DRAG) Scroll(form, c, e.y);
					}
					else if (e.type == TouchEvent.DOWN)
					{
						downSelected_ = form.GetTouchValue(c.value, 0) == Value(c.value);
						Extend(form, c);
						form.SetTouchValue(c.value, Value(c.value));
					}
					else if (click && downSelected_) Canvas.GetInstance().KeyClick(Canvas.KEY_S3);
					break;
				case TOUCH_SCROLL_THIN:
					if (IsScroll(c) && (e.type == TouchEvent.DOWN || e.type == TouchEvent.DRAG))
						form.SetTouchValue(c.option.values_[2], Math.Max(0, Math.Min(c.option.values_[0] - 1, (e.y - c.y) * c.option.values_[0] / Math.Max(1, c.height))));
					break;
				case TOUCH_VOLUME:
					if (e.type == TouchEvent.DOWN) Extend(form, c);
					if (e.type == TouchEvent.DOWN || e.type == TouchEvent.DRAG)
					{
						int[] a = c.option.dragArea_;
						int step = Math.Max(1, c.option.dragStepX_);
						form.SetTouchValue(c.value, Math.Max(0, Math.Min(step - 1, (e.x - a[0]) * step / Math.Max(1, a[2]))));
					}
					break;
				case TOUCH_FULL:
				case TOUCH_FULL_BACK:
				case TOUCH_DECIDE:
				case TOUCH_ENTER:
					if (!click) break;
					if (c.value != 0) form.SetTouchValue(c.value, Value(c.value));
					Canvas.GetInstance().KeyClick(Canvas.KEY_S3);
					break;
				case TOUCH_RIGHT:
				case TOUCH_LEFT:
					if (!click) break;
					form.SetTouchValue(c.value, Value(c.value));
					Extend(form, c);
					break;
				default:
					if (!click) break;
					Extend(form, c);
					// 値の種類が無い 1〜31 はキーのビット番号: そのキーを押す
					if (0 < c.value && c.value < 32)
					{
						Canvas.GetInstance().KeyClick(1 << c.value);
						break;
					}
					// 選択中（フォームの値が同じか、前に選んだ時のまま）をもう一度押すと決定。リストの項目の値はフォームが行で返すので、前に選んだ時のままの時だけ
					int now = form.GetTouchValue(c.value, 0);
					if ((now == Value(c.value) && (c.value & 0xFFFF0000) != 1966080) || (c.GetKey() == chosenKey_ && now == chosenValue_)) Canvas.GetInstance().KeyClick(Canvas.KEY_S3);
					else
					{
						form.SetTouchValue(c.value, Value(c.value));
						chosenKey_ = c.GetKey();
						chosenValue_ = form.GetTouchValue(c.value, 0);
						chosenForm_ = form;
					}
					break;
			}
		}

		// 値の下位16ビット（符号付き）
		static int Value(int v) { return (short)(v & 0xFFFF); }

		// 拡張値: キーを押すか、もう一つの値を選ぶ
		static void Extend(FormBase form, TouchComponent c)
		{
			int ex = c.option == null ? 0 : c.option.extendValues_;
			if (ex == 0) return;
			if ((ex & 0xFFFF0000) == TYPE_KEY) Canvas.GetInstance().KeyClick(1 << (ex & 0xFFFF));
			else form.SetTouchValue(ex, Value(ex));
		}

		// 値 {全体, 表示数, 選択の種類} を持つスクロール
		static bool IsScroll(TouchComponent c)
		{
			return c.option != null && c.option.values_ != null && 3 <= c.option.values_.Length;
		}

		// 押した高さの所を表示する。選択の種類があれば、フォームは選択が見える所へスクロールするので（ScrollList）、選択を新しい表示範囲の端へ動かす
		static void Scroll(FormBase form, TouchComponent c, int y)
		{
			int[] values = c.option.values_;
			int max = Math.Max(0, values[0] - values[1]);
			int scroll = Math.Max(0, Math.Min(max, (y - c.y) * values[0] / Math.Max(1, c.height) - values[1] / 2));
			int now = form.GetTouchValue(c.value, 0);
			if (values[2] == 0) form.SetTouchValue(c.value, scroll);
			else if (scroll < now) ChooseRow(form, values[2], scroll);
			else if (now < scroll) ChooseRow(form, values[2], scroll + values[1] - 1);
		}

		// 選択の値をフォームは行で返す（一行に複数の項目があるリスト）: 大きな値を入れて読み返すと一行の項目数が分かる。その行の最初の項目を選ぶ
		static void ChooseRow(FormBase form, int type, int row)
		{
			const int PROBE = 1 << 20;
			form.SetTouchValue(type, PROBE);
			form.SetTouchValue(type, row * (PROBE / Math.Max(1, form.GetTouchValue(type, 0))));
		}
	}
}
