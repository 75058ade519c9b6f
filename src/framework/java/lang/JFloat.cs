using System.Globalization;

namespace java.lang
{
	public static class JFloat
	{
		// Java accepts a trailing type suffix ("1.5f", "2d") and surrounding blanks.
		public static float ParseFloat(string s)
		{
			return float.Parse(s.Trim().TrimEnd('f', 'F', 'd', 'D'), NumberStyles.Float, CultureInfo.InvariantCulture);
		}
	}
}
