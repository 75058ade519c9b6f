using System.Collections.Generic;
using UnityEngine;

namespace bririlin.unity.util
{
	// Texts are keyed by their Japanese form (column 0 of a table row); column Get() holds the device language's form.
	public static class Language
	{
		public const int JAPANESE = 0;
		public const int ENGLISH = 1;

		private static int language_ = -1;
		private static Dictionary<string, string[]> textTable_ = new Dictionary<string, string[]>();
		private static Dictionary<string, string[]> softLabelTable_ = new Dictionary<string, string[]>();

		public static int Get()
		{
			if (language_ < 0) language_ = Application.systemLanguage == SystemLanguage.Japanese ? JAPANESE : ENGLISH;
			return language_;
		}

		public static bool Japanese()
		{
			return Get() == JAPANESE;
		}

		public static bool English()
		{
			return Get() == ENGLISH;
		}

		public static void SetTextTable(string[][] table)
		{
			textTable_ = ToMap(table);
		}

		public static void SetSoftLabelTable(string[][] table)
		{
			softLabelTable_ = ToMap(table);
		}

		private static Dictionary<string, string[]> ToMap(string[][] table)
		{
			Dictionary<string, string[]> map = new Dictionary<string, string[]>();
			foreach (string[] row in table) {
				if (row.Length > 0) map[row[0]] = row;
			}
			return map;
		}

		private static string Translate(Dictionary<string, string[]> map, string text, bool keep)
		{
			string[] row;
			int lang = Get();
			if (text != null && map.TryGetValue(text, out row) && lang < row.Length && row[lang].Length > 0) return row[lang];
			return keep ? text : null;
		}

		// keep: give back the text itself when the table has no translation of it (otherwise null).
		public static string TranslateText(string text, bool keep)
		{
			return Translate(textTable_, text, keep);
		}

		public static string TranslateSoftLabel(string label)
		{
			return Translate(softLabelTable_, label, true);
		}

		public static string LT(string text)
		{
			return TranslateText(text, true);
		}

		public static string LT(string text, string arg)
		{
			return StringUtil.Replace(LT(text), arg);
		}

		public static string LT(string text, long arg)
		{
			return LT(text, arg.ToString());
		}
	}
}
