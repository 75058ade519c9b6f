using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class C2GS_Enter_Game_Req
	{
		[ProtoMember(1)]
		public string account;
		[ProtoMember(2)]
		public byte[] sessionKey;
	}
}
