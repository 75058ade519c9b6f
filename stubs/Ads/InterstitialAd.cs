// Stand-in for the ad SDK's interstitial (full-screen) ad, under the name the game imports: no ad is ever loaded.
namespace bririlin.common.img
{
	public class InterstitialAd
	{
	}
}
