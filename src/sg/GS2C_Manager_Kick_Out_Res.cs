using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class GS2C_Manager_Kick_Out_Res
	{
		[ProtoMember(1)]
		public int errorCode;
	}
}
