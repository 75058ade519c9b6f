// Stand-in for the TalkingData analytics SDK (ext.form callers): records the calls only.
using System.Collections.Generic;

namespace ext.form {
public static class TalkingDataGA {
	public static List<string> calls_ = new List<string>();

	public static void MovieADShow(string name)
	{
		calls_.Add("MovieADShow:" + name);
	}
}
}
