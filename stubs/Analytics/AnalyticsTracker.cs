// Stand-in for the analytics tracker SDK: records the calls only.
namespace analytics {
public static class AnalyticsTracker {
	public static int dispatchCount_;

	public static void DispatchPageView()
	{
		dispatchCount_++;
	}
}
}
