using bririlin.unity.ui;

namespace ext.util
{
	public static class TenKey
	{
		// page up and down (売上ランク's pages): its window's arrows, left and right; the list's rows take the up and down keys
		public static readonly int KEY_UP = Canvas.KEY_LEFT;
		public static readonly int KEY_DOWN = Canvas.KEY_RIGHT;
		public const int KEY_5 = 1048576;
	}
}
