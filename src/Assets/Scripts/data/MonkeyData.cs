using System.Collections;
using System.IO;
using bririlin.common.cfg;
using sg;
using UnityEngine;

namespace Assets.Scripts.data
{
	// The game's side of the cloud saves.
	public static class MonkeyData
	{
		// A save fetched over HTTP (the web server's "store/") is kept as HighLevelPlayer in the data folder, where
		// SpForm's received save goes (MonkeyForBanhao.SaveStreamDownloadData); then the login is done.
		public static void DownloadPlayerNetData(string fileName)
		{
			Globals.Instance.MGSNetManager.StartCoroutine(Download(Config.URL_SITE + "store/" + fileName));
		}

		private static IEnumerator Download(string url)
		{
			WWW www = new WWW(url);
			yield return www;
			byte[] bytes = www.bytes;
			if (bytes.Length > 0)
			{
				File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "HighLevelPlayer"), bytes);
			}
			GameDefines.loginFinish = true;
		}

		// The server made room for a save: whoever uploads saves hears it from NetReceiverPublisher.
		public static void OnOssPutBucketRes(GS2C_OSS_Put_Bucket_Res res)
		{
			new NetReceiverPublisher().NotifySaveScordToOss(res.operateId, res.bucketName, res.bucketKey);
		}
	}
}
