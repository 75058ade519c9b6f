using System.Globalization;
using System.Text;

namespace java.lang
{
	public static class JString
	{
		public static string New(byte[] bytes)
		{
			return Encoding.UTF8.GetString(bytes);
		}

		public static string ValueOf(int i)
		{
			return i.ToString(CultureInfo.InvariantCulture);
		}

		public static string ValueOf(long l)
		{
			return l.ToString(CultureInfo.InvariantCulture);
		}
	}
}
