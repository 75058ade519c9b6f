using bririlin.unity.ui;

namespace ext.util
{
	public static class TenKey
	{
		public static readonly int KEY_UP = Canvas.KEY_UP;
		public static readonly int KEY_DOWN = Canvas.KEY_DOWN;
		public const int KEY_5 = 1048576;
	}
}
