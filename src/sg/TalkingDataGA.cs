// Stand-in for the TalkingData analytics SDK and the OSS client it carries (sg callers): records the calls only.
using System.Collections.Generic;

namespace sg
{
	public static class TalkingDataGA
	{
		public static List<string> calls_ = new List<string>();

		public static void CY_Event(string name)
		{
			calls_.Add("CY_Event:" + name);
		}

		public static void TalkingDataCreatRole(string userId, string name, string level)
		{
			calls_.Add("CreatRole:" + userId + "," + name + "," + level);
		}

		public static void InitOssClient(string endpoint)
		{
			calls_.Add("InitOssClient:" + endpoint);
		}

		public static void DownloadFromOss(string bucket, string objKey)
		{
			calls_.Add("DownloadFromOss:" + bucket + "/" + objKey);
		}
	}
}
