using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class GS2C_Multiple_Login_Res
	{
		[ProtoMember(1)]
		public int errorCode;
	}
}
