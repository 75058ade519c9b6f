namespace bririlin.unity.native.util
{
	public static class StringUtil
	{
		// A native plugin's answer: tab-separated fields, an empty field standing for null.
		public static string[] GetStrArray(string str)
		{
			if (str == null) return null;
			string[] a = bririlin.unity.util.StringUtil.Split(str, "\t");
			for (int i = 0; i < a.Length; i++) {
				if (a[i].Length == 0) a[i] = null;
			}
			return a;
		}
	}
}
