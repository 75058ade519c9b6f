using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class C2GS_Mail_Send_Req
	{
		[ProtoMember(1)]
		public string receiverName;
		[ProtoMember(2)]
		public string title;
		[ProtoMember(3)]
		public string context;
	}
}
