using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class GS2C_Create_Player_Res
	{
		[ProtoMember(1)]
		public int errorCode;
		[ProtoMember(2)]
		public Player_Role playerRole;
	}
}
