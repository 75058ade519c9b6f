using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class LS2C_Account_Bind_Res
	{
		[ProtoMember(1)]
		public int errorCode;
	}
}
