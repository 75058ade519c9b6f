using System;
using System.Collections.Generic;

namespace bririlin.unity.ui
{
	// Fixed-width font model: a full-width character is the font size wide, a half-width one half of it.
	public class Font
	{
		public const int DEFAULT_SIZE = 12;

		static readonly List<bool> localize_ = new List<bool>();

		internal int size_ = DEFAULT_SIZE;
		internal bool scaled_;

		public Font() { }

		internal Font(int size) { size_ = size; }

		public static void PushLocalizeSetting(bool enable) { localize_.Add(enable); }

		public static void PopLocalizeSetting() { if (localize_.Count > 0) localize_.RemoveAt(localize_.Count - 1); }

		public void SetSize(int size, bool scaled)
		{
			size_ = size;
			scaled_ = scaled;
		}

		public int GetSize() { return size_; }

		public int GetHeight() { return size_; }

		public int StringWidth(string text) { return (int)Math.Ceiling(StringWidthF(text)); }

		public float StringWidthF(string text)
		{
			if (text == null) return 0;
			float max = 0, w = 0;
			foreach (char ch in Plain(text))
			{
				if (ch == '\n') { max = Math.Max(max, w); w = 0; continue; }
				w += IsHalfWidth(ch) ? size_ / 2f : size_;
			}
			return Math.Max(max, w);
		}

		// The text without its colour markup ("<co=r,g,b>" ... "</co>") and control marks (the default resort name's "\b"),
		// which take no room.
		internal static string Plain(string text)
		{
			return System.Text.RegularExpressions.Regex.Replace(text, "<co=[^>]*>|</co>|[\x00-\x09\x0B-\x1F]", "");
		}

		internal static bool IsHalfWidth(char ch)
		{
			return ch < 0x80 || (ch >= 0xFF61 && ch <= 0xFF9F);
		}
	}
}
