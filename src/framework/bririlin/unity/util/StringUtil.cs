using System;
using System.Collections.Generic;
using System.Text;

namespace bririlin.unity.util
{
	public static class StringUtil
	{
		public static string[] Split(string str, string sep)
		{
			return Split(str, sep, false, false, false);
		}

		public static string[] Split(string str, string sep, bool trim)
		{
			return Split(str, sep, trim, false, false);
		}

		// Every field is kept, empty ones too, unless skipEmpty (all) or skipLastEmpty (trailing ones) says otherwise.
		public static string[] Split(string str, string sep, bool trim, bool skipEmpty, bool skipLastEmpty)
		{
			List<string> list = new List<string>();
			int start = 0;
			while (true) {
				int end = str.IndexOf(sep, start, StringComparison.Ordinal);
				string s = end < 0 ? str.Substring(start) : str.Substring(start, end - start);
				if (trim) s = s.Trim();
				if (!skipEmpty || s.Length > 0) list.Add(s);
				if (end < 0) break;
				start = end + sep.Length;
			}
			if (skipLastEmpty) {
				while (list.Count > 0 && list[list.Count - 1].Length == 0) list.RemoveAt(list.Count - 1);
			}
			return list.ToArray();
		}

		public static string Replace(string str, string from, string to)
		{
			return str.Replace(from, to, StringComparison.Ordinal);
		}

		// Replaces <0>, <1>, ... with the tab-separated fields of args; empty args replace nothing (callers fill the text in later),
		// and an empty text is its args as they are (the game's LT("", name) shows the name).
		public static string Replace(string str, string args)
		{
			if (str.Length == 0) return args;
			if (args.Length == 0) return str;
			string[] arg = Split(args, "\t");
			for (int i = 0; i < arg.Length; i++) str = Replace(str, "<" + i + ">", arg[i]);
			return str;
		}

		public static string FormatString(string str, int len, char pad)
		{
			return str.PadLeft(len, pad);
		}

		public static string[] LoadStringArray(JarInflater jar, string name)
		{
			return LoadStringArray(jar, name, false);
		}

		// Lines of a text entry (null if there is none); skipEmpty leaves out blank lines.
		public static string[] LoadStringArray(JarInflater jar, string name, bool skipEmpty)
		{
			byte[] data = jar.GetData(name);
			if (data == null) return null;
			string text = new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
			string[] lines = Split(text.Replace("\r\n", "\n"), "\n", false, skipEmpty, true);
			return lines;
		}
	}
}
