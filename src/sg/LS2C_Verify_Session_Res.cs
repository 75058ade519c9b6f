using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class LS2C_Verify_Session_Res
	{
		[ProtoMember(1)]
		public int errorCode;
	}
}
