using System.IO;
using System.Text;

namespace java.net
{
	public static class URLDecoder
	{
		// '+' is a space, %XX a byte; the bytes are read as UTF-8.
		public static string Decode(string s)
		{
			MemoryStream bytes = new MemoryStream();
			int i = 0;
			while (i < s.Length) {
				if (s[i] == '%') {
					bytes.WriteByte(System.Convert.ToByte(s.Substring(i + 1, 2), 16));
					i += 3;
				} else if (s[i] == '+') {
					bytes.WriteByte((byte)' ');
					i++;
				} else {
					int j = i;
					while (j < s.Length && s[j] != '%' && s[j] != '+') j++;
					byte[] b = Encoding.UTF8.GetBytes(s.Substring(i, j - i));
					bytes.Write(b, 0, b.Length);
					i = j;
				}
			}
			return Encoding.UTF8.GetString(bytes.ToArray());
		}
	}
}
