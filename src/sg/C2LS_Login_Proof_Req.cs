using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class C2LS_Login_Proof_Req
	{
		[ProtoMember(1)]
		public string account;
		[ProtoMember(2)]
		public byte[] proof;
	}
}
