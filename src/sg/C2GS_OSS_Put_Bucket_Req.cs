using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class C2GS_OSS_Put_Bucket_Req
	{
		[ProtoMember(1)]
		public int type;
		[ProtoMember(2)]
		public string fname;
		[ProtoMember(3)]
		public int gold;
		[ProtoMember(4)]
		public string md5;
	}
}
