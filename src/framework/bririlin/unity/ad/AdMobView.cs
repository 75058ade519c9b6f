// Stand-in behaviour for the AdMob banner: no ad is ever loaded, so the banner takes no room.
namespace bririlin.unity.ad
{
	public class AdMobView
	{
		bool started_;

		public static int GetAdHeight() { return 0; }

		public void Start() { started_ = true; }

		public bool IsStart() { return started_; }

		public bool IsLoad() { return false; }
	}
}
