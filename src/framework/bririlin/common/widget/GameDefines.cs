using bririlin.common.cfg;
using bririlin.unity.ad;

namespace bririlin.common.widget
{
	public static class GameDefines
	{
		public const bool ADMOB_ENABLE = Config.ADMOB_ENABLE;

		// Height of the ad banner strip below the game.
		public static int GetAdHeight()
		{
			return AdMobView.GetAdHeight();
		}
	}
}
