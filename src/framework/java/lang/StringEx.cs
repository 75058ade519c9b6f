using System;
using System.Text;

namespace java.lang
{
	public static class StringEx
	{
		public static int Length(string s)
		{
			return s.Length;
		}

		public static char CharAt(string s, int index)
		{
			return s[index];
		}

		public static byte[] GetBytes(string s)
		{
			return Encoding.UTF8.GetBytes(s);
		}

		// Java's substring: end index, not length.
		public static string SubstringJ(this string s, int begin)
		{
			return s.Substring(begin);
		}

		public static string SubstringJ(this string s, int begin, int end)
		{
			return s.Substring(begin, end - begin);
		}

		public static bool EqualsIgnoreCase(this string s, string other)
		{
			return string.Equals(s, other, StringComparison.OrdinalIgnoreCase);
		}
	}
}
