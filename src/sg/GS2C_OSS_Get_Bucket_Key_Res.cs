using System.Collections.Generic;
using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class GS2C_OSS_Get_Bucket_Key_Res
	{
		[ProtoMember(1)]
		public int errorCode;
		[ProtoMember(2)]
		public List<UserBucketKey> userBucketKeys = new List<UserBucketKey>();

		[ProtoContract]
		public class UserBucketKey
		{
			[ProtoMember(1)]
			public int keyType;
			[ProtoMember(2)]
			public string accessKeyId;
			[ProtoMember(3)]
			public string accessKeySecret;
			[ProtoMember(4)]
			public string securityToken;
			[ProtoMember(5)]
			public string endpoint;
		}
	}
}
