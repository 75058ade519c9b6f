using System.Globalization;

namespace bririlin.unity.media
{
	// java.util.Locale's part the game reads: the device's locale.
	public class JLocale
	{
		readonly CultureInfo culture_;

		JLocale(CultureInfo culture) { culture_ = culture; }

		public static JLocale GetDefault() { return new JLocale(CultureInfo.CurrentCulture); }

		public string GetCountry()
		{
			string name = culture_.Name;
			int i = name.LastIndexOf('-');
			return i < 0 ? "" : name.Substring(i + 1).ToUpperInvariant();
		}

	}
}
