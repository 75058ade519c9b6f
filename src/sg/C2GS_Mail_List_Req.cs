using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class C2GS_Mail_List_Req
	{
		[ProtoMember(1)]
		public int start;
		[ProtoMember(2)]
		public int end;
	}
}
