// Stand-in for the publisher's third-party platform SDK: the account is a id kept in PlayerPrefs, the session a fresh token.
using System;
using UnityEngine;

namespace sg
{
	public static class ThirdPartyPlatform
	{
		public static bool NoticeContralLoginServer = false;
		public static bool needActivtionCode = false;
		public static bool ForbidActiveCode = false;
		public static string AllPowerfulActiveCode = "-1";
		public static int iBuyGameNextPlayer = 0;
		public static bool IsBuyGameNextPlayer = false;
		public static bool IsBuyGameDaZhe = false;
		public static string Session = Guid.NewGuid().ToString("N");

		public static string Uid
		{
			get
			{
				string uid = PlayerPrefs.GetString("ThirdPartyUid");
				if (uid.Length == 0)
				{
					uid = Guid.NewGuid().ToString("N");
					PlayerPrefs.SetString("ThirdPartyUid", uid);
				}
				return uid;
			}
		}
	}
}
