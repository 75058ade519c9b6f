using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class C2GS_OSS_Operate_Req
	{
		[ProtoMember(1)]
		public int operateId;
	}
}
