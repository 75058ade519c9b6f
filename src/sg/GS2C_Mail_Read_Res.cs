using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class GS2C_Mail_Read_Res
	{
		[ProtoMember(1)]
		public int errorCode;
	}
}
