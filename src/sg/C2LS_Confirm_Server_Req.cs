using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class C2LS_Confirm_Server_Req
	{
		[ProtoMember(1)]
		public string activeCode;
	}
}
