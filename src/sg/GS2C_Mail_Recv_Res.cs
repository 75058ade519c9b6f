using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class GS2C_Mail_Recv_Res
	{
		[ProtoMember(1)]
		public int errorCode;
		[ProtoMember(2)]
		public Mail_Proto mail;
	}
}
