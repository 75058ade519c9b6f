using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class GS2C_OSS_Put_Bucket_Res
	{
		[ProtoMember(1)]
		public int errorCode;
		[ProtoMember(2)]
		public int operateId;
		[ProtoMember(3)]
		public string bucketName;
		[ProtoMember(4)]
		public string bucketKey;
	}
}
