using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class C2LS_Verify_Session_Req
	{
		[ProtoMember(1)]
		public string account;
		[ProtoMember(2)]
		public string session;
	}
}
