using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class C2GS_Redeem_Code_Exchange_Req
	{
		[ProtoMember(1)]
		public string code;
	}
}
