using System;
using System.Collections.Generic;

namespace bririlin.unity.ui
{
	// Text broken into lines that fit a width ("<br>" and "\n" break too), shown letter by letter.
	public class TextLayout
	{
		readonly bool wrap_ = true;
		float width_, height_;
		int lineSpace_ = Graphics.LINE_SPACE;
		int color_ = Graphics.GetColorOfRGB(0, 0, 0);
		int anchor_ = Graphics.LEFT | Graphics.TOP;
		int speed_ = 100;	// letters per frame * 100
		string text_ = "";
		Font font_ = new Font();
		List<string> lines_ = new List<string>();
		int length_, shown_;	// shown_: letters * 100

		public TextLayout() { }

		public TextLayout(bool autoLayout, bool wrap)
		{
			wrap_ = wrap;
			if (!autoLayout) speed_ = int.MaxValue / 2;
		}

		public void SetSize(float width, float height)
		{
			width_ = width;
			height_ = height;
			Layout();
		}

		public void SetLineSpace(int space) { lineSpace_ = space; }

		public void SetColor(int color) { color_ = color; }

		public void SetAnchor(int anchor) { anchor_ = anchor; }

		public void SetSpeed(int speed) { speed_ = speed; }

		public void SetText(string text)
		{
			text_ = text ?? "";
			shown_ = 0;
			Layout();
		}

		void Layout()
		{
			lines_ = Break(text_, font_, wrap_ ? width_ : 0);
			length_ = 0;
			foreach (string l in lines_) length_ += l.Length;
		}

		const string NO_LINE_START = "、。，．」』）！？ーぁぃぅぇぉっゃゅょァィゥェォッャュョ";	// closing marks, ー and small kana start no line

		static List<string> Break(string text, Font font, float width)
		{
			List<string> lines = new List<string>();
			foreach (string para in text.Replace("<br>", "\n").Split('\n'))
			{
				int start = 0;
				for (int i = 1; i <= para.Length; i++)
				{
					if (width > 0 && i - start > 1 && font.StringWidthF(para.Substring(start, i - start)) > width)
					{
						int cut = i - 1;
						if (NO_LINE_START.IndexOf(para[cut]) >= 0 && cut - start > 1) cut--;	// such a letter takes the one before it along
						lines.Add(para.Substring(start, cut - start));
						start = cut;
					}
				}
				lines.Add(para.Substring(start));
			}
			return lines;
		}

		public void Frame()
		{
			if (!IsEnd()) shown_ = (int)Math.Min((long)shown_ + speed_, (long)length_ * 100);
		}

		public void Flush() { shown_ = length_ * 100; }

		public bool IsEnd() { return shown_ >= length_ * 100; }

		public int GetHeight() { return LinesHeight(lines_.Count, font_, lineSpace_); }

		static int LinesHeight(int n, Font font, int lineSpace)
		{
			return n == 0 ? 0 : n * (font.GetHeight() + lineSpace) - lineSpace;
		}

		public void Draw(Graphics g, float x, float y) { Draw(g, x, y, 0); }

		// scrollY: how far the text is scrolled up; only lines wholly inside the height show (all when no height).
		public void Draw(Graphics g, float x, float y, int scrollY)
		{
			g.PushFont(font_);
			int color = g.GetColor();
			g.SetColor(color_);
			DrawLines(g, lines_, shown_ / 100, x, y - scrollY, scrollY, width_, height_, lineSpace_, anchor_);
			g.SetColor(color);
			g.PopFont();
		}

		public static void Draw(Graphics g, string text, float x, float y, float w, float h, int color, int lineSpace)
		{
			Draw(g, text, x, y, w, h, color, lineSpace, Graphics.LEFT | Graphics.TOP);
		}

		// anchor places the block of lines in the box.
		public static void Draw(Graphics g, string text, float x, float y, float w, float h, int color, int lineSpace, int anchor)
		{
			if (text == null) return;
			List<string> lines = Break(text, g.GetFont(), w);
			int bh = LinesHeight(lines.Count, g.GetFont(), lineSpace);
			if ((anchor & Graphics.VCENTER) != 0) y += (h - bh) / 2;
			int old = g.GetColor();
			g.SetColor(color);
			DrawLines(g, lines, int.MaxValue, x, y, 0, w, 0, lineSpace, anchor & ~Graphics.VCENTER);
			g.SetColor(old);
		}

		static void DrawLines(Graphics g, List<string> lines, int letters, float x, float y, int scrollY, float w, float h, int lineSpace, int anchor)
		{
			float lh = g.GetFont().GetHeight() + lineSpace;
			int a = Graphics.TOP;
			if ((anchor & Graphics.HCENTER) != 0) { x += w / 2; a |= Graphics.HCENTER; }
			else if ((anchor & Graphics.RIGHT) != 0) { x += w; a |= Graphics.RIGHT; }
			else a |= Graphics.LEFT;
			for (int i = 0; i < lines.Count && letters > 0; i++)
			{
				string line = lines[i];
				float top = i * lh;
				letters -= line.Length;
				if (top < scrollY || (h > 0 && top + g.GetFont().GetHeight() > scrollY + h)) continue;
				string part = letters < 0 ? line.Substring(0, line.Length + letters) : line;
				int tag = part.LastIndexOf('<');
				if (letters < 0 && tag >= 0 && part.IndexOf('>', tag) < 0) part = part.Substring(0, tag);	// a colour tag shows once whole
				g.DrawString(part, x, y + top, a);
			}
		}
	}
}
