using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class C2LS_Login_Challenge_Req
	{
		[ProtoMember(1)]
		public string account;
	}
}
