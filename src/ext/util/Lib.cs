using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using java.io;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.surface;
using main;
using surface;

namespace ext.util
{
	public static class Lib
	{
		public delegate double SortJudge(object o);
		public delegate int SortCompare(object o1, object o2);
		public delegate void DrawScaled(float x, float y);

		public sealed class DIR3
		{
			public static readonly DIR3 RIGHT = new DIR3(0);
			public static readonly DIR3 UNDER = new DIR3(1);
			public static readonly DIR3 LEFT = new DIR3(2);
			public static readonly DIR3 UPPER = new DIR3(3);
			private readonly int ordinal_;
			private DIR3(int ordinal) { ordinal_ = ordinal; }
			public int ordinal() { return ordinal_; }
		}

		public static readonly int[][] DIR_LIST = { new[] { 0, -1 }, new[] { 1, 0 }, new[] { 0, 1 }, new[] { -1, 0 } };
		public static readonly int[] DIR_BITS = { 1, 2, 4, 8 };
		public static int DrawCommaNumSeb_ = 36;

		private static System.Random rand_ = new System.Random();
		private static string host_;
		private static int fpsSkip_;
		private static long lastFrameTime_;
		private static int loadCount_;
		private static int[] alphaStack_ = new int[0];

		// --- numbers -----------------------------------------------------

		public static int Random(int n)
		{
			return n <= 0 ? 0 : rand_.Next(n);
		}

		public static T Random<T>(List<T> list)
		{
			return list[Random(list.Count)];
		}

		public static T Random<T>(T[] array)
		{
			return array[Random(array.Length)];
		}

		public static int GetRand(int min, int max)
		{
			if (max < min) { int t = min; min = max; max = t; }
			return min + rand_.Next(max - min + 1);
		}

		public static int[] GetRandTable(int n)
		{
			int[] table = new int[n];
			for (int i = 0; i < n; i++) table[i] = i;
			for (int i = n - 1; i > 0; i--) {
				int j = rand_.Next(i + 1);
				int t = table[i]; table[i] = table[j]; table[j] = t;
			}
			return table;
		}

		public static int[] GetRandTable(int min, int max)
		{
			int[] table = GetRandTable(max - min + 1);
			for (int i = 0; i < table.Length; i++) table[i] += min;
			return table;
		}

		public static int GetRatio(long value, long max)
		{
			if (max <= 0) return 0;
			return (int)(value * 100 / max);
		}

		public static int GetRatio(float value, float max)
		{
			if (max <= 0) return 0;
			return (int)(value * 100 / max);
		}

		public static int GetPageMax(int num, int perPage)
		{
			return Math.Max(1, (num + perPage - 1) / perPage);
		}

		public static int GetNumWidth(long value)
		{
			return Math.Abs(value).ToString().Length;
		}

		// base to the power n (FixFloat: the scale of n decimal places)
		public static int Pow(int n, int b)
		{
			int r = 1;
			for (int i = 0; i < n; i++) r *= b;
			return r;
		}

		public static float Sin(int degree)
		{
			return (float)Math.Sin(degree * Math.PI / 180.0);
		}

		public static float Cos(int degree)
		{
			return (float)Math.Cos(degree * Math.PI / 180.0);
		}

		// The quadratic Bezier point at t, t in 4096ths (4096 = the end; past it, the end).
		public static int Bezier(int p0, int p1, int p2, int t)
		{
			return (int)Bezier((long)p0, p1, p2, t);
		}

		public static long Bezier(long p0, long p1, long p2, long t)
		{
			t = Math.Max(0, Math.Min(4096, t));
			long u = 4096 - t;
			return (u * u * p0 + 2 * u * t * p1 + t * t * p2) / (4096 * 4096);
		}

		public static long Length(int x1, int y1, int x2, int y2)
		{
			long dx = x2 - x1, dy = y2 - y1;
			return dx * dx + dy * dy;
		}

		public static float Length(float x1, float y1, float x2, float y2)
		{
			float dx = x2 - x1, dy = y2 - y1;
			return dx * dx + dy * dy;
		}

		public static int Length(Array array)
		{
			return array == null ? 0 : array.Length;
		}

		public static bool CheckLength(Array array, int index)
		{
			return array != null && 0 <= index && index < array.Length;
		}

		public static bool CheckLength<T>(List<T> list, int index)
		{
			return list != null && 0 <= index && index < list.Count;
		}

		public static bool CheckLength<T>(T[][] array, int x, int y)
		{
			return CheckLength(array, y) && CheckLength(array[y], x);
		}

		// op: 0 "=", 1 ">=", 2 "<=", 3 ">", 4 "<", 5 "!=" (EventData's terms give the value, then the op)
		public static bool Comp(long value, int op, long target)
		{
			switch (op) {
			case 0: return target == value;
			case 1: return target >= value;
			case 2: return target <= value;
			case 3: return target > value;
			case 4: return target < value;
			default: return target != value;
			}
		}

		public static int GetLvParam(int lv, int maxLv, int min, int max)
		{
			if (maxLv <= 1) return max;
			return min + (int)((long)(max - min) * (Math.Min(lv, maxLv) - 1) / (maxLv - 1));
		}

		// Money as the game writes it ("20,000Ｇ"); the bare grouped number is AppData.CommaSeparate.
		public static string CommaMoney(long value)
		{
			return Language.LT("<0>Ｇ", AppData.CommaSeparate(value));
		}

		// The units the player chose (the config's speed and height display; 0: km/h and m).
		public static bool IsMile()
		{
			return AppData.GetInstance().sysSave_.ints[AppData.SYSSAVEI_DISP_SPEED] != 0;
		}

		private static bool IsFt()
		{
			return AppData.GetInstance().sysSave_.ints[AppData.SYSSAVEI_DISP_HEIGHT] != 0;
		}

		public static double ChangeFt(double meter)
		{
			return IsFt() ? meter * 3.2808 : meter;
		}

		public static double ChangeMile(double kmh)
		{
			return IsMile() ? kmh * 0.62137 : kmh;
		}

		public static string GetFtUnit()
		{
			return IsFt() ? "ft" : "m";
		}

		public static string GetFt(int meter)
		{
			return (int)ChangeFt(meter) + GetFtUnit();
		}

		// --- sorting -----------------------------------------------------

		public static void Sort<T>(bool large, List<T> list, SortJudge judge)
		{
			Sort(large, list, (object a, object b) => judge(a).CompareTo(judge(b)));
		}

		// A comparison of the list's own type (a float result, so that (object, object) ones still take SortCompare),
		// whose own order stands: HumanCustomer.ChoiceBuild passes large with a comparison that puts larger first.
		public static List<T> Sort<T>(bool large, List<T> list, Func<T, T, float> comp)
		{
			Sort(false, list, new SortCompare((a, b) => Math.Sign(comp((T)a, (T)b))));
			return list;
		}

		public static void Sort<T>(bool large, List<T> list, SortCompare comp)
		{
			for (int i = 1; i < list.Count; i++) {
				T v = list[i];
				int j = i - 1;
				while (j >= 0 && (large ? comp(list[j], v) < 0 : comp(list[j], v) > 0)) {
					list[j + 1] = list[j];
					j--;
				}
				list[j + 1] = v;
			}
		}

		// --- strings -----------------------------------------------------

		public static string LT(string text)
		{
			return system.BririlinText.LT(text);
		}

		// Translates every text of the tables in place.
		public static void LT(string[][] tables)
		{
			foreach (string[] t in tables) {
				for (int i = 0; i < t.Length; i++) t[i] = LT(t[i]);
			}
		}

		public static string GetEraseTagStr(string str, string replace)
		{
			StringBuilder sb = new StringBuilder();
			int i = 0;
			while (i < str.Length) {
				int s = str.IndexOf('<', i);
				if (s < 0) { sb.Append(str, i, str.Length - i); break; }
				int e = str.IndexOf('>', s);
				if (e < 0) { sb.Append(str, i, str.Length - i); break; }
				sb.Append(str, i, s - i);
				string tag = str.Substring(s + 1, e - s - 1);
				sb.Append(tag == "br" ? "\n" : replace);
				i = e + 1;
			}
			return sb.ToString();
		}

		public static int TagStringWidth(Graphics g, string str, string replace)
		{
			int w = 0;
			foreach (string line in GetEraseTagStr(str, replace).Split('\n')) {
				w = Math.Max(w, g.GetFont(null).StringWidth(line));
			}
			return w;
		}

		// --- streams -----------------------------------------------------

		public static void WriteIntArray(OutputStream os, int[] a)
		{
			StreamUtil.WriteInt(os, a == null ? -1 : a.Length);
			if (a != null) foreach (int v in a) StreamUtil.WriteInt(os, v);
		}

		public static int[] ReadIntArray(InputStream ism)
		{
			int n = StreamUtil.ReadInt(ism);
			if (n < 0) return null;
			int[] a = new int[n];
			for (int i = 0; i < n; i++) a[i] = StreamUtil.ReadInt(ism);
			return a;
		}

		public static void WriteIntDoubleArray(OutputStream os, int[][] a)
		{
			StreamUtil.WriteInt(os, a == null ? -1 : a.Length);
			if (a != null) foreach (int[] v in a) WriteIntArray(os, v);
		}

		public static int[][] ReadIntDoubleArray(InputStream ism)
		{
			int n = StreamUtil.ReadInt(ism);
			if (n < 0) return null;
			int[][] a = new int[n][];
			for (int i = 0; i < n; i++) a[i] = ReadIntArray(ism);
			return a;
		}

		public static void WriteLongArray(OutputStream os, long[] a)
		{
			StreamUtil.WriteInt(os, a == null ? -1 : a.Length);
			if (a != null) foreach (long v in a) StreamUtil.WriteLong(os, v);
		}

		public static long[] ReadLongArray(InputStream ism)
		{
			int n = StreamUtil.ReadInt(ism);
			if (n < 0) return null;
			long[] a = new long[n];
			for (int i = 0; i < n; i++) a[i] = StreamUtil.ReadLong(ism);
			return a;
		}

		public static void WriteLongDoubleArray(OutputStream os, long[][] a)
		{
			StreamUtil.WriteInt(os, a == null ? -1 : a.Length);
			if (a != null) foreach (long[] v in a) WriteLongArray(os, v);
		}

		public static long[][] ReadLongDoubleArray(InputStream ism)
		{
			int n = StreamUtil.ReadInt(ism);
			if (n < 0) return null;
			long[][] a = new long[n][];
			for (int i = 0; i < n; i++) a[i] = ReadLongArray(ism);
			return a;
		}

		public static void WriteByteArray(OutputStream os, sbyte[] a)
		{
			StreamUtil.WriteInt(os, a == null ? -1 : a.Length);
			if (a != null) foreach (sbyte v in a) StreamUtil.WriteByte(os, v);
		}

		public static sbyte[] ReadByteArray(InputStream ism)
		{
			int n = StreamUtil.ReadInt(ism);
			if (n < 0) return null;
			sbyte[] a = new sbyte[n];
			for (int i = 0; i < n; i++) a[i] = StreamUtil.ReadByte(ism);
			return a;
		}

		public static void WriteExIntArray(OutputStream os, SecureInt[] a)
		{
			StreamUtil.WriteInt(os, a == null ? -1 : a.Length);
			if (a != null) foreach (SecureInt v in a) StreamUtil.WriteInt(os, v.Get());
		}

		public static SecureInt[] ReadExIntArray(InputStream ism)
		{
			int n = StreamUtil.ReadInt(ism);
			if (n < 0) return null;
			SecureInt[] a = new SecureInt[n];
			for (int i = 0; i < n; i++) a[i] = new SecureInt(StreamUtil.ReadInt(ism));
			return a;
		}

		public static void WriteIntList(OutputStream os, List<int> list)
		{
			StreamUtil.WriteInt(os, list == null ? -1 : list.Count);
			if (list != null) foreach (int v in list) StreamUtil.WriteInt(os, v);
		}

		public static List<int> ReadIntList(InputStream ism)
		{
			int n = StreamUtil.ReadInt(ism);
			if (n < 0) return null;
			List<int> list = new List<int>(n);
			for (int i = 0; i < n; i++) list.Add(StreamUtil.ReadInt(ism));
			return list;
		}

		// --- runtime -----------------------------------------------------

		public static void SetHost(string host)
		{
			host_ = host;
		}

		public static string GetNotesUrl()
		{
			return "https://" + host_ + "/notes/";
		}

		public static void Log()
		{
			Log(new System.Diagnostics.StackTrace(1, false).ToString());
		}

		public static void Log(string text)
		{
			if (bririlin.common.cfg.Config.PRINT) {
				bririlin.unity.util.Log.Info(text);
			}
		}

		public static void ShowDialog(string text)
		{
			Dialog dialog = new Dialog(0, LT("メッセージ"));
			dialog.SetText(text);
			dialog.Show();
		}

		public static void Gc()
		{
			GC.Collect();
		}

		public static void LoadCount()
		{
			loadCount_++;
			AppData apdat = AppData.GetInstance();
			if (apdat.frmBoot_ != null) apdat.frmBoot_.loadCnt_++;
		}

		// Profiler marks, as Unity's Profiler outside the profiler: nothing is kept (an event begun in GameForm ends no sample).
		public static void BeginSample(string name)
		{
		}

		public static void EndSample()
		{
		}

		public static void InitFpsBoost()
		{
			fpsSkip_ = 0;
			lastFrameTime_ = 0;
		}

		// A frame that took over two frames' time (a GC pause) lets the game skip drawing to catch up.
		public static void CheckFpsBoost()
		{
			long now = java.lang.JSystem.CurrentTimeMillis();
			long frame = 1000 / Math.Max(1, global::form.FormManager.GetInstance().GetTargetFps());
			if (lastFrameTime_ != 0 && now - lastFrameTime_ > frame * 2) {
				fpsSkip_ = (int)Math.Min(4, (now - lastFrameTime_) / frame - 1);
			} else {
				fpsSkip_ = 0;
			}
			lastFrameTime_ = now;
		}

		// The game's updates for this frame: its own and one for each frame to catch up.
		public static int GetFpsSkipNum()
		{
			return fpsSkip_ + 1;
		}

		// FormManager's hook each frame for work other threads hand over: no code hands any.
		public static void process()
		{
		}

		// --- drawing -----------------------------------------------------

		public static int GetColorOfRGB(int r, int g, int b)
		{
			return Graphics.GetColorOfRGB(r, g, b);
		}

		public static void SetAlpha(Graphics g, int alpha)
		{
			Array.Resize(ref alphaStack_, alphaStack_.Length + 1);
			alphaStack_[alphaStack_.Length - 1] = alpha;
			g.PushRenderMode(Graphics.RENDER_MODE_NORMAL, alpha, 255 - alpha);
		}

		public static void ClearAlpha(Graphics g)
		{
			if (alphaStack_.Length == 0) return;
			Array.Resize(ref alphaStack_, alphaStack_.Length - 1);
			g.PopRenderMode();
		}

		public static void SetCenterOrigin(Graphics g)
		{
			SetCenterOrigin(g, 240, 240);
		}

		public static void SetCenterOrigin(Graphics g, int w, int h)
		{
			GameView v = GameView.GetInstance();
			g.SetOrigin((v.GetGameWidth() - w) / 2, (v.GetGameHeight() - h) / 2);
		}

		public static int[] ClipArea(Graphics g, float fx, float fy, int w, int h)
		{
			GameView v = GameView.GetInstance();
			int x = (int)fx, y = (int)fy, ox = g.GetOriginX(), oy = g.GetOriginY();
			int l = Math.Max(x + ox, 0), t = Math.Max(y + oy, 0);
			int r = Math.Min(x + ox + w, v.GetGameWidth()), b = Math.Min(y + oy + h, v.GetGameHeight());
			float[] c = g.GetClip();	// and to the clip its caller set (a list's area)
			if (c != null)
			{
				l = Math.Max(l, (int)Math.Ceiling(c[0])); t = Math.Max(t, (int)Math.Ceiling(c[1]));
				r = Math.Min(r, (int)(c[0] + c[2])); b = Math.Min(b, (int)(c[1] + c[3]));
			}
			if (r <= l || b <= t) return null;
			return new[] { l - ox, t - oy, r - l, b - t };
		}

		public static void FillAlpha(Graphics g, int color, int x, int y, int w, int h)
		{
			SetAlpha(g, 128);
			g.SetColor(color);
			g.FillRect(x, y, w, h);
			ClearAlpha(g);
		}

		// frame: how dark, max = black (RaceForm fades in from 24 to 0; the hotel's extension darkens to 10 and back).
		public static void FillFade(Graphics g, int frame, int max)
		{
			int alpha = GetRatio(Math.Min(frame, max), max) * 255 / 100;
			if (alpha <= 0) return;
			GameView v = GameView.GetInstance();
			SetAlpha(g, alpha);
			g.SetColor(0, 0, 0);
			g.FillRect(0, 0, v.GetGameWidth(), v.GetGameHeight());
			ClearAlpha(g);
		}

		public static void DrawString2(Graphics g, string str, int x, int y, int anchor, int lineSpace)
		{
			string[] lines = GetEraseTagStr(str, "").Split('\n');
			int h = g.GetFont(null).GetHeight() + lineSpace;
			int top = (anchor & Graphics.VCENTER) != 0 ? y - (h * lines.Length - lineSpace) / 2 : y;
			for (int i = 0; i < lines.Length; i++) {
				g.DrawString(lines[i], x, top + i * h, anchor & ~Graphics.VCENTER);
			}
		}

		public static void DrawSprite(Graphics g, ResourceManager res, int[] sprite)
		{
			DrawSprite(g, res, sprite, 0f, 0f, 1f);
		}

		public static void DrawSprite(Graphics g, ResourceManager res, int[] sprite, float x, float y)
		{
			DrawSprite(g, res, sprite, x, y, 1f);
		}

		public static void DrawSprite(Graphics g, ResourceManager res, int[] sprite, float x, float y, float scale)
		{
			DrawSprite(g, res.img, sprite, x, y, scale);
		}

		public static void DrawSprite(Graphics g, Image[] imgs, int[] s, float x, float y, float scale)
		{
			int id = s[ResourceManager.SEB_SPRITE_ID];
			if (id < 0 || imgs == null || imgs.Length <= id) return;
			DrawSprite(g, imgs[id], s, x, y, scale);
		}

		public static void DrawSprite(Graphics g, Image img, int[] s, float x, float y)
		{
			DrawSprite(g, img, s, x, y, 1f);
		}

		// The sprite part s cut from img (in place of the pack's image).
		public static void DrawSprite(Graphics g, Image img, int[] s, float x, float y, float scale)
		{
			if (img == null) return;
			int w = s[ResourceManager.SEB_SPRITE_WIDTH], h = s[ResourceManager.SEB_SPRITE_HIGHT];
			g.DrawScaledImage(img, x + s[ResourceManager.SEB_SPRITE_SX] * scale, y + s[ResourceManager.SEB_SPRITE_SY] * scale,
				w * scale, h * scale, s[2], s[3], w, h);
		}

		public static void DrawAnchorSeb(Graphics g, ResourceManager res, int x, int y, int seb, int anchor)
		{
			int[] r = res.seb[seb].GetBoundingRect();
			int dx = (anchor & Graphics.HCENTER) != 0 ? r[2] / 2 : (anchor & Graphics.RIGHT) != 0 ? r[2] : 0;
			res.DrawSeb(g, x - dx - r[0], y - r[1], seb);
		}

		public static void DrawCenterSeb(Graphics g, ResourceManager res, int x, int y, int w, int h, int seb, int frame)
		{
			short[] r = res.seb[seb].GetBoundingRect(frame);
			res.DrawSeb(g, x + (w - r[2]) / 2 - r[0], y + (h - r[3]) / 2 - r[1], seb, frame);
		}

		// Calls draw at the spot that centres an sw x sh picture, scaled to fit w x h (at most maxScale), in the box.
		public static void DrawScaleCenter(Graphics g, int x, int y, int w, int h, int sw, int sh, float maxScale, DrawScaled draw)
		{
			float scale = Math.Min(maxScale, Math.Min((float)w / Math.Max(1, sw), (float)h / Math.Max(1, sh)));
			float dx = x + (w - sw * scale) / 2f, dy = y + (h - sh * scale) / 2f;
			draw(dx, dy);
		}

		// A bar drawn by stretching frame 1 (the body) of a seb over frame 0 (the frame) by ratio %.
		public static void DrawMater(Graphics g, int seb, float x, float y, int ratio)
		{
			DrawMater(g, AppData.GetInstance().resCom_, seb, x, y, ratio, null);
		}

		public static void DrawMater(Graphics g, int seb, float x, float y, int ratio, int[] color)
		{
			DrawMater(g, AppData.GetInstance().resCom_, seb, x, y, ratio, color);
		}

		public static void DrawMater(Graphics g, ResourceManager res, int seb, float x, float y, int ratio, int[] color)
		{
			ratio = Math.Max(0, Math.Min(100, ratio));
			short[] r = res.seb[seb].GetBoundingRect(0);
			res.DrawSeb(g, x, y, seb, 0);
			if (color != null) {
				g.SetColor(color[0], color[1], color[2]);
				g.FillRect(x + r[0] + 1, y + r[1] + 1, (r[2] - 2) * ratio / 100, r[3] - 2);
				return;
			}
			if (res.seb[seb].GetMaxFrame() > 1 && ratio > 0) {
				g.PushClip(x + r[0], y + r[1], r[2] * ratio / 100, r[3]);
				res.DrawSeb(g, x, y, seb, 1);
				g.PopClip();
			}
		}

		public static void DrawHeight(Graphics g, ResourceManager res, int seb, int x, int y, int h)
		{
			short[] top = res.seb[seb].GetBoundingRect(0);
			int step = Math.Max(1, (int)top[3]);
			for (int yy = 0; yy < h; yy += step) {
				res.DrawSeb(g, x, y + yy, seb, yy == 0 ? 0 : Math.Min(1, res.seb[seb].GetMaxFrame() - 1));
			}
		}

		public static void DrawWide(Graphics g, ResourceManager res, int seb, int x, int y, int w)
		{
			DrawWide(g, res, seb, x, y, w, -1, 0, 0);
		}

		// Frames 0, 1, 2 of the seb are the left end, the repeated middle and the right end.
		public static void DrawWide(Graphics g, ResourceManager res, int seb, int x, int y, int w, int h, int frame, int flag)
		{
			Seb s = res.seb[seb];
			int fl = frame, fm = Math.Min(frame + 1, s.GetMaxFrame() - 1), fr = Math.Min(frame + 2, s.GetMaxFrame() - 1);
			int lw = s.GetBoundingRect(fl)[2], rw = s.GetBoundingRect(fr)[2], mw = Math.Max(1, (int)s.GetBoundingRect(fm)[2]);
			res.DrawSeb(g, x, y, seb, fl);
			g.PushClip(x + lw, y - 1000, Math.Max(0, w - lw - rw), 2000);
			for (int xx = x + lw; xx < x + w - rw; xx += mw) res.DrawSeb(g, xx, y, seb, fm);
			g.PopClip();
			res.DrawSeb(g, x + w - rw, y, seb, fr);
		}

		public static void DrawRepeatBox(Graphics g, ResourceManager res, int seb, int x, int y, int w, int h, float alpha)
		{
			if (0f < alpha && alpha < 1f) SetAlpha(g, (int)(255 * alpha));
			int[] r = res.seb[seb].GetBoundingRect();
			int sw = Math.Max(1, r[2]), sh = Math.Max(1, r[3]);
			if (h < 0) h = sh;
			g.PushClip(x, y, w, h);
			for (int yy = y; yy < y + h; yy += sh)
				for (int xx = x; xx < x + w; xx += sw) res.DrawSeb(g, xx - r[0], yy - r[1], seb);
			g.PopClip();
			if (0f < alpha && alpha < 1f) ClearAlpha(g);
		}

		// The seb's first part is one cell of an icon sheet: draws the cell u across, v down (from image when given).
		public static void DrawSebUV(Graphics g, ResourceManager res, int seb, float x, float y, int u, int v, int flag, Image image)
		{
			int[] s = res.seb[seb].GetSprite(0, 0);
			int id = s[ResourceManager.SEB_SPRITE_ID];
			Image img = image ?? (0 <= id && id < res.img.Length ? res.img[id] : null);
			if (img == null) return;
			int w = s[ResourceManager.SEB_SPRITE_WIDTH], h = s[ResourceManager.SEB_SPRITE_HIGHT];
			g.DrawImage(img, x + s[ResourceManager.SEB_SPRITE_SX], y + s[ResourceManager.SEB_SPRITE_SY], s[2] + u * w, s[3] + v * h, w, h);
		}

		// A copy of the seb's frames (each part's numbers), to change without touching the pack.
		public static int[][][] GetCopySeb(Seb seb)
		{
			int[][][] copy = new int[seb.GetMaxFrame()][][];
			for (int f = 0; f < copy.Length; f++) {
				int[][] parts = seb.GetSprites(f);
				copy[f] = new int[parts.Length][];
				for (int p = 0; p < parts.Length; p++) copy[f][p] = (int[])parts[p].Clone();
			}
			return copy;
		}

		public static void DrawVerticalScroll(Graphics g, int x, int y, int h, int value, int maximum, int largeChange, bool touch)
		{
			if (maximum < largeChange) return;
			g.SetColor(200, 200, 200);
			g.FillRect(x, y, 3, h);
			int barH = Math.Max(6, h * largeChange / Math.Max(1, maximum + 1));
			int barY = y + (h - barH) * Math.Min(value, maximum - largeChange + 1) / Math.Max(1, maximum - largeChange + 1);
			g.SetColor(90, 110, 200);
			g.FillRect(x, barY, 3, barH);
			if (touch) {
				GameView.AddTouch(g, GameView.TOUCH_AREA, x - 6, y, 15, h, 262144, TouchOption.Create(new int[] { maximum + 1, largeChange, 131072 }));
			}
		}

		// A number hopping by the table's offset at frame (flag: with commas); gives {x, y, w, h} of it.
		public static int[] DrawNumAnime(Graphics g, long value, int x, int y, int anchor, int seb, int space, int[] table, int frame, int flag)
		{
			int dy = table == null || table.Length == 0 ? 0 : table[Math.Max(0, Math.Min(frame, table.Length - 1))];
			int[] rect = new int[4];
			AppData.GetInstance().DrawNumImage(g, seb < 0 ? DrawCommaNumSeb_ : seb, flag != 0 ? AppData.CommaSeparate(value) : value.ToString(CultureInfo.InvariantCulture), x, y + dy, space, anchor, rect);
			return rect;
		}

		// Gives the left and right ends of the number drawn.
		private static int[] DrawNum(Graphics g, string num, float x, float y, int anchor, int seb)
		{
			int[] rect = new int[4];
			AppData.GetInstance().DrawNumImage(g, seb, num, x, y, 0, anchor, rect);
			return new[] { rect[0], rect[0] + rect[2] };
		}

		public static void DrawCommaNum(Graphics g, long value, float x, float y)
		{
			DrawCommaNum(g, value, x, y, Graphics.LEFT);
		}

		public static void DrawCommaNum(Graphics g, long value, float x, float y, int anchor)
		{
			DrawNum(g, AppData.CommaSeparate(value), x, y, anchor, DrawCommaNumSeb_);
		}

		public static void DrawCommaNum(Graphics g, long value, float x, float y, int anchor, int seb)
		{
			DrawNum(g, AppData.CommaSeparate(value), x, y, anchor, seb < 2 ? DrawCommaNumSeb_ : seb);
		}

		// No sign: RaceForm's distance to the goal and trick points pass 1, 1; the sales rank's sales 1, 0.
		public static void DrawCommaNum(Graphics g, long value, float x, float y, int anchor, int comma, int flag)
		{
			DrawNum(g, comma != 0 ? AppData.CommaSeparate(value) : value.ToString(CultureInfo.InvariantCulture), x, y, anchor, DrawCommaNumSeb_);
		}

		public static int[] DrawCommaNum(Graphics g, long value, float x, float y, int anchor, int money, int sign, int comma)
		{
			string s = comma != 0 ? AppData.CommaSeparate(value) : value.ToString(CultureInfo.InvariantCulture);
			if (sign != 0 && value >= 0) s = "+" + s;
			if (money != 0) s = "$" + s;
			return DrawNum(g, s, x, y, anchor, DrawCommaNumSeb_);
		}

		public static void DrawMoney(Graphics g, long value, float x, float y, int anchor)
		{
			DrawMoney(g, value, x, y, anchor, 1);
		}

		// The last of DrawCommaNum's flags (the game's purses, prices and running costs pass 1: no sign is drawn).
		public static void DrawMoney(Graphics g, long value, float x, float y, int anchor, int comma)
		{
			DrawCommaNum(g, value, x, y, anchor, 1, 0, comma);
		}

		// The number in the seb led by its frame head (a sign or "×" the caller picks).
		public static void DrawSignNum(Graphics g, long value, float x, float y, int anchor, int seb, int head)
		{
			int[] r = DrawNum(g, " " + Math.Abs(value), x, y, anchor, seb);
			AppData.GetInstance().resCom_.DrawSeb(g, r[0], y, seb, head);
		}

		public static void DrawMiniNum(Graphics g, long value, float x, float y, int anchor, bool sign)
		{
			DrawNum(g, (sign && value >= 0 ? "+" : "") + value.ToString(CultureInfo.InvariantCulture), x, y, anchor, AppData.RESCOM_SEB_NUM_MINI);
		}
	}
}
