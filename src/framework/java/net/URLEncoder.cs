using System.Text;

namespace java.net
{
	// application/x-www-form-urlencoded as Java writes it: unreserved "a-zA-Z0-9.-*_", space as '+', the rest %XX.
	public static class URLEncoder
	{
		public static string Encode(string s, string enc)
		{
			StringBuilder sb = new StringBuilder();
			foreach (byte b in Encoding.GetEncoding(enc).GetBytes(s)) {
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '.' || c == '-' || c == '*' || c == '_') sb.Append(c);
				else if (c == ' ') sb.Append('+');
				else sb.Append('%').Append(b.ToString("X2"));
			}
			return sb.ToString();
		}
	}
}
