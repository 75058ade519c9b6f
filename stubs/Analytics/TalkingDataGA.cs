// Stand-in for the TalkingData analytics SDK (and the OSS client it carries): records the calls only.
// In the global namespace, so that each caller finds it whatever namespace it imports.
using System.Collections.Generic;

public static class TalkingDataGA
{
	public static List<string> calls_ = new List<string>();

	public static void CY_Event(string name) { calls_.Add("CY_Event:" + name); }
	public static void TalkingDataCreatRole(string userId, string name, string level) { calls_.Add("CreatRole:" + userId + "," + name + "," + level); }
	public static void InitOssClient(string endpoint) { calls_.Add("InitOssClient:" + endpoint); }
	public static void DownloadFromOss(string bucket, string objKey) { calls_.Add("DownloadFromOss:" + bucket + "/" + objKey); }
	public static void MovieADShow(string name) { calls_.Add("MovieADShow:" + name); }
	public static void DoCallAD(string name) { calls_.Add("DoCallAD:" + name); }
}
