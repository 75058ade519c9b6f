using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class GS2C_OSS_Notify_End_Res
	{
		[ProtoMember(1)]
		public int errorCode;
	}
}
