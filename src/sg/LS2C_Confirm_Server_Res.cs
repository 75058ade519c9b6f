using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class LS2C_Confirm_Server_Res
	{
		[ProtoMember(1)]
		public int errorCode;
		[ProtoMember(2)]
		public string host;
		[ProtoMember(3)]
		public int port;
	}
}
