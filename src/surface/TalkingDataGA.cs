// Stand-in for the TalkingData analytics SDK (surface callers): records the calls only.
using System.Collections.Generic;

namespace surface {
public static class TalkingDataGA {
	public static List<string> calls_ = new List<string>();

	public static void MovieADShow(string name)
	{
		calls_.Add("MovieADShow:" + name);
	}

	public static void DoCallAD(string name)
	{
		calls_.Add("DoCallAD:" + name);
	}
}
}
