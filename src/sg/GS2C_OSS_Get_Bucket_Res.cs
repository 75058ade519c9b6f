using System.Collections.Generic;
using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class GS2C_OSS_Get_Bucket_Res
	{
		[ProtoMember(1)]
		public int errorCode;
		[ProtoMember(2)]
		public List<UserBucket> userBuckets = new List<UserBucket>();

		[ProtoContract]
		public class UserBucket
		{
			[ProtoMember(1)]
			public int operateId;
			[ProtoMember(2)]
			public int type;
			[ProtoMember(3)]
			public string objKey;
			[ProtoMember(4)]
			public string bucket;
			[ProtoMember(5)]
			public int gold;
			[ProtoMember(6)]
			public string fname;
			[ProtoMember(7)]
			public long saveTime;
			[ProtoMember(8)]
			public string md5;
		}
	}
}
