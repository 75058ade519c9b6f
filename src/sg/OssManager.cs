using System;
using System.Collections.Generic;

namespace sg
{
	// Cloud saves: the STS keys the server hands out and the list of the player's saves (scords) in the OSS buckets.
	public class OssManager
	{
		public class OssStru
		{
			public string accessKeyId;
			public string accessKeySecret;
			public string securityToken;
		}

		public class ScordStru
		{
			public int operatId;
			public int _type;
			public string objKey;
			public string bucket;
			public int gold;
			public string fname;
			public long saveTime;
			public string md5;
		}

		public static bool FirstDownloadSys = false;
		// STS keys last an hour from when they came.
		private const double KEY_LIFE_SECONDS = 3600;

		private OssStru upLoadOss_ = new OssStru();
		private OssStru downLoadOss_ = new OssStru();
		private Dictionary<int, ScordStru> scordDic_ = new Dictionary<int, ScordStru>();
		private DateTime keyTime_ = DateTime.MinValue;

		public void ResetTimer()
		{
			keyTime_ = DateTime.Now;
		}

		public void UpdateUpLoadOssStru(string accessKeyId, string accessKeySecret, string securityToken)
		{
			Set(upLoadOss_, accessKeyId, accessKeySecret, securityToken);
		}

		public void UpdateDownLoadOssStru(string accessKeyId, string accessKeySecret, string securityToken)
		{
			Set(downLoadOss_, accessKeyId, accessKeySecret, securityToken);
		}

		private static void Set(OssStru s, string accessKeyId, string accessKeySecret, string securityToken)
		{
			s.accessKeyId = accessKeyId;
			s.accessKeySecret = accessKeySecret;
			s.securityToken = securityToken;
		}

		public void UpdateScordDic(int operateId, int type, string objKey, string bucket, int gold, string fname, long saveTime, string md5)
		{
			ScordStru s = new ScordStru();
			s.operatId = operateId;
			s._type = type;
			s.objKey = objKey;
			s.bucket = bucket;
			s.gold = gold;
			s.fname = fname;
			s.saveTime = saveTime;
			s.md5 = md5;
			scordDic_[operateId] = s;
		}

		public Dictionary<int, ScordStru> GetScordList()
		{
			return scordDic_;
		}

		public void DelOneScore(int operateId)
		{
			scordDic_.Remove(operateId);
		}

		public void DownLoadFromOss(int operateId)
		{
			ScordStru s;
			if (scordDic_.TryGetValue(operateId, out s) && downLoadOss_.accessKeyId != null && (DateTime.Now - keyTime_).TotalSeconds < KEY_LIFE_SECONDS)
			{
				TalkingDataGA.DownloadFromOss(s.bucket, s.objKey);
			}
		}
	}
}
