using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class LS2C_Login_Challenge_Res
	{
		[ProtoMember(1)]
		public int errorCode;
		[ProtoMember(2)]
		public byte[] challenge;
	}
}
