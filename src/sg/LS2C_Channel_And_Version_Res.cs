using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class LS2C_Channel_And_Version_Res
	{
		[ProtoMember(1)]
		public int errorCode;
	}
}
