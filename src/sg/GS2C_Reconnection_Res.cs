using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class GS2C_Reconnection_Res
	{
		[ProtoMember(1)]
		public int errorCode;
	}
}
